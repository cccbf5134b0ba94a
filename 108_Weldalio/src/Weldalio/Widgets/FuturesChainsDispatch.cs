/*
 * Turns a list of market and code dictionaries, passed in through COM, into Security objects, then
 * gives them to a futures chain widget and starts its update. A call whose argument is not a list
 * does nothing. Entries that are not dictionaries are skipped. Entries whose code or market is
 * empty are dropped. If the widget is of any other type, the collected list is discarded.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class FuturesChainsDispatch
    {
        private Widget _widget;
        public FuturesChainsDispatch(Widget widget)
        {
            _widget = widget;
        }
        public void subscribeQuotation(object dic)
        {
            if (dic is List<object> targetList)
            {
                List<Security> codes = new List<Security>();
                foreach (var item in targetList)
                {
                    if (item is IDictionary<string, object> itemDic)
                    {
                        // The indexer reads the key directly, so each dictionary entry needs both
                        // a market and a code key.
                        var marketName = itemDic["market"].ValueAsString();
                        var code = itemDic["code"].ValueAsString();
                        if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(marketName))
                        {
                            codes.Add(new Security(marketName, code));
                        }
                    }
                }
                if (_widget is FuturesProductChainsWidget targetWidget)
                {
                    // The list is assigned before StartUpdateAsync runs, so the update uses these
                    // securities.
                    targetWidget.WebChainsSecurities = codes;
                    targetWidget.StartUpdateAsync();
                }
            }
        }
    }
}
