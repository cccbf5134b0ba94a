using Weldalio.Core;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The community (LGT) window that pages open: one window, which a later ask loads with the new
    /// address while it is open.
    /// </summary>
    public class LGTInstance
    {
        private static readonly LGTInstance instance = new LGTInstance();

        public static LGTInstance get_instance()
        {
            return instance;
        }

        /// <summary>Shows the community page at the address (no address, no window).</summary>
        public void ShowLgtWindow(string url)
        {
            var window = WebWindowControl.OpenWebWindow(WebKeys.Lgt, url);
            if (window == null)
            {
                return;
            }
            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Shows the security's community page (UrlType.CommunityUrl: its code, name and market).
        /// </summary>
        public void on_show_lgt(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            string name = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName) ?? "";
            ShowLgtWindow(string.Format(HttpManager.GetReplaceUrl(UrlType.CommunityUrl), security.Code, System.Uri.EscapeDataString(name), security.Market.OldIdOrNewMarket));
        }
    }
}
