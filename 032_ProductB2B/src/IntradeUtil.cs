/*
 * Declares a point struct for native interop, and a trade-account manager whose login state is
 * true when IntradeAccountManager reports any account logged in.
 */
using Weldalio.Sdk;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Product.B2B
{
    /// <summary>
    /// Sequential layout keeps x then y as two 32-bit integers when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        internal int x;
        internal int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class TradeAccountMangerB2B : Weldalio.Sdk.TradeAccountManger
    {
        public override bool IsTradeAccountLogin
        {
            get
            {
                return IntradeAccountManager.Instanse.HasAnyLoggedIn();
            }
        }
    }
}
