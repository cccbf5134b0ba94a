/*
 * Reorders the favourites list by asking the registered ISelfStockFun service to place one
 * security directly before another.
 */
using Weldalio.Core;
using Jalsavan.Sdk;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.WeldalioTable
{
    public class FavouriteStocksFunction
    {
        public void UpdateSecurityOrder(Security targetSecurity, Security beforeThisSecurity)
        {
            // The service moves a batch, so the single security is wrapped in an array.
            AppService.GetService<ISelfStockFun>().MoveSecuritiesBefore(beforeThisSecurity, new Security[] { targetSecurity });
        }
    }
}
