/*
 * Maps an EntrustType to a resource key for its label, a brush key for its text colour and a
 * numeric request code. Buy has its own value in each method, and every other value falls to the
 * default branch.
 */
using Weldalio.UI;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public static class EntrustTypeExtension
    {
        public static string GetNameKey(this EntrustType type)
        {
            switch (type)
            {
                case EntrustType.Buy:
                    return "Level2OneByTenWidget.WeiBuy";
                default:
                    return "Level2OneByTenWidget.WeiSell";
            }
        }

        public static string GetForeColorKey(this EntrustType type)
        {
            switch (type)
            {
                case EntrustType.Buy:
                    return Weldalio.UI.BrushKeys.Red6;
                default:
                    return Weldalio.UI.BrushKeys.Green6;
            }
        }

        public static int GetRequestType(this EntrustType type)
        {
            switch (type)
            {
                case EntrustType.Buy:
                    return 1;
                default:
                    // Any value other than Buy falls through to 2 here, just as it falls to the
                    // sell keys above.
                    return 2;
            }
        }
    }
}
