/*
 * Searches securities for a key typed in the embedded browser page and returns at most ten matches
 * as JSON through a JavaScript callback. Arguments are read from the dynamic request object, and
 * old market ids are mapped through JianXie into a market list for the query. Each result is
 * wrapped with its parsed Market and kept only if it passes a predicate chained from filterFuncs.
 * Any exception is reported as its message to the "error" callback.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using Jalsavan.Sdk;
using System.Linq;
using Weldalio.Core;
using Weldalio.Util;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Being async void, callers cannot await this; results reach the page only through the
        /// "success" or "error" callbacks.
        /// </summary>
        public async void filterStock(dynamic dic = null)
        {
            try
            {
                string key = cefWebCenter.instance.getProperty<string>(dic, "filter");
                string stockclass = cefWebCenter.instance.getProperty<string>(dic, "stockclass");
                bool retmarket = cefWebCenter.instance.getProperty<bool>(dic, "retmarket");
                List<object> markets = cefWebCenter.instance.GetArrayProperty(dic, "markets");
                // Markets may arrive as an array or as a comma-separated string, so "1,2" becomes
                // the entries "1" and "2".
                if (markets == null)
                {
                    markets = ((string)cefWebCenter.instance.getProperty<string>(dic, "markets")).Split(new string[] { "," }, StringSplitOptions.None).ToList().ConvertAll(it => (object)it);
                }
                List<string> stockclasss_list = null;
                if (!string.IsNullOrEmpty(stockclass))
                {
                    // Each class name is trimmed, so "a, b" yields "a" and "b".
                    stockclasss_list = stockclass.Split(new string[] { "," }, StringSplitOptions.None).Select(it => it.Trim()).ToList();
                }
                IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                // Without a live success callback nothing is queried and no reply is sent.
                if (callback != null && (!callback.IsDisposed))
                {

                    List<CodeListItem> data = null;
                    string str = string.Empty;

                    // Blank market entries are dropped, and if none remain the search runs across
                    // all markets.
                    var oldids = ((IEnumerable<object>)markets).Where(it => !string.IsNullOrEmpty(it.ToString()));

                    if (oldids.Any())
                    {
                        var strs = oldids.Select(it =>
                        {
                            // Each old id is read as a short and parsed to a Market. Ids with no
                            // JianXie entry give null and are removed by the following Where.
                            JianXie.TryGetValue(Market.ParseFromOldID(cefWebCenter.instance.getValue<short>(it)), out var cpys);
                            return cpys;
                        }).Where(it => !string.IsNullOrEmpty(it));

                        data = new CodeListReplyData(await DataCenterWrap.RequestQuerySecuritiesWithMarketV2(key, string.Join(",", strs))).data;
                    }
                    else
                    {
                        data = new CodeListReplyData(await DataCenterWrap.RequestQuerySecuritiesV2(key)).data;

                    }

                    //filter market
                    var query = data.Select(it => new CodeListItemWrapper { 
                        Item=it,
                        Market=Market.Parse(it.market_str),
                    });

                    // Each entry wraps the predicate built so far and returns a new predicate.
                    List<Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>> action_list = new List<Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>>();
                    if (stockclasss_list != null)
                    {
                        foreach (var it in stockclasss_list)
                        {
                            if (filterFuncs.TryGetValue(it, out var outfunc))
                            {
                                action_list.Add(outfunc);
                            }
                        }
                    }

                    // The seed rejects every item, so when no requested class is found in
                    // filterFuncs the reply is an empty list.
                    Func<CodeListItemWrapper, bool> invoker = (it) => {
                        return false; };

                    foreach (var item in action_list)
                    {
                        // Wrappers are applied in list order, so the last class given ends up
                        // outermost.
                        invoker = item(invoker);
                    }

                    // The query is lazy, so parsing, filtering and the ten-item cap all run while
                    // the result is serialized.
                    query = query.Where(it => invoker(it)).Take(10);

                    // When retmarket is set, each item also carries its market's old id as a
                    // string.
                    if (retmarket)
                    {
                        var elfList = query.Select(it => new ElfWithMarket
                        {
                            market = it.Market.Info.OldID.ToString(),
                            name = it.Item.name,
                            py = "",
                            pyjc = it.Item.code,
                            showcode = it.Item.code_display,
                            stock = it.Item.code,
                        });
                        str = JsonParser.Instanse.Serialize(elfList);
                    }
                    else
                    {
                        // Here py is always empty and pyjc repeats the code.
                        var elfList = query.Select(it => new ElfBase
                        {
                            name = it.Item.name,
                            py = "",
                            pyjc = it.Item.code,
                            showcode = it.Item.code_display,
                            stock = it.Item.code,
                        });
                        str = JsonParser.Instanse.Serialize(elfList);
                    }

                    await callback.ExecuteAsync(str);
                }
            }
            catch (Exception cx)
            {
                // With no live error callback the exception is swallowed and the page gets no
                // reply.
                IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (callback != null && (!callback.IsDisposed))
                {
                    await callback.ExecuteAsync(cx.Message);
                }
            }
        }

        /// <summary>
        /// Shape of each result item sent when retmarket is false.
        /// </summary>
        public class ElfBase
        {
            public string name { get; set; }
            public string stock { get; set; }
            public string py { get; set; }
            public string pyjc { get; set; }
            public string showcode { get; set; }
        }

        /// <summary>
        /// Adds the market old id for replies made with retmarket set.
        /// </summary>
        public class ElfWithMarket : ElfBase
        {
            public string market { get; set; }
        }
    }
}
