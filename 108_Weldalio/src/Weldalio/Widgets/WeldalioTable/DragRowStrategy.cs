/*
 * Saves a new favourite-stock order by passing the two securities from Args1 and Args2 to
 * UpdateSecurityOrder on a new FavouriteStocksFunction, and always returns false.
 */
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 只在自选股面板使用
    /// </summary>
    public class DragRowStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            var securityProvider = new FavouriteStocksFunction();
            securityProvider.UpdateSecurityOrder(args.Args1 as Security, args.Args2 as Security);
            return false;
        }
    }
}
