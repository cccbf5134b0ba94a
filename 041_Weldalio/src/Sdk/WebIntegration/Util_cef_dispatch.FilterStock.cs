/*
 * Answers a web page's stock search. Query options come from the script-supplied object, and the
 * data center is asked for securities matching the filter text, limited to markets when any are
 * given. The results are narrowed by stock class through composed predicates, capped in number,
 * serialized to JSON and handed to the page's success callback. Any exception is reported through
 * CallError instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Core;
using CefSharp;
using CefSharp.Wpf;
using Weldalio.Core.Interfaces;
using static Weldalio.Core.DataCenterExtension;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Being async void, the caller cannot await this method, so failures reach the page only
        /// through the catch block below.
        /// </summary>
        public async void filterStock(dynamic dic = null)
        {
            try
            {
                string filter = cefWebCenter.instance.getProperty<string>(dic, "filter");
                string stockclass = cefWebCenter.instance.getProperty<string>(dic, "stockclass");
                int count = cefWebCenter.instance.getProperty<int>(dic, "count");
                bool retmarket = cefWebCenter.instance.getProperty<bool>(dic, "retmarket");
                // Markets may arrive as a script array or as a comma-separated string; the
                // fallback splits the string. For example, "1,,2" yields three entries, and the
                // empty middle one is dropped further down.
                List<object> markets = cefWebCenter.instance.getArrayProperty(dic, "markets");
                if (markets == null)
                {
                    string marketText = cefWebCenter.instance.getProperty<string>(dic, "markets");
                    markets = marketText.Split(new string[] { "," }, StringSplitOptions.None).ToList().ConvertAll<object>(it => it);
                }
                List<string> stockclasss_list = new List<string>();
                if (!string.IsNullOrEmpty(stockclass))
                {
                    // Entries are trimmed, so "A, B" yields the class names "A" and "B".
                    stockclasss_list = stockclass.Split(new string[] { "," }, StringSplitOptions.None).Select(it => it.Trim()).ToList();
                }
                IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                // Without a live success callback, no query is sent and no reply is produced.
                if (callback != null && !callback.IsDisposed)
                {
                    List<CodeListItem> items = null;
                    string reply = string.Empty;
                    // An empty or all-blank market list falls through to the unrestricted query
                    // below.
                    IEnumerable<object> validMarkets = markets.Where(it => !string.IsNullOrEmpty(it.ToString()));
                    IEnumerable<CodeListItemWrapper> wrappers;
                    if (validMarkets.Any())
                    {
                        IEnumerable<string> marketCodes = validMarkets.Select(it =>
                        {
                            string shortName;
                            // When a market has no entry in JianXie, shortName stays null and the
                            // Where that follows drops it. If every market is dropped, an empty
                            // code list is still sent to the market-restricted query.
                            JianXie.TryGetValue(Market.ParseFromOldID(cefWebCenter.instance.getValue<short>(it)), out shortName);
                            return shortName;
                        }).Where(it => !string.IsNullOrEmpty(it));
                        items = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesWithMarketV2(filter, string.Join(",", marketCodes), "", null)).data;
                    }
                    else
                    {
                        items = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(filter, "", null)).data;
                    }
                    // The parsed Market is used by the class predicates and supplies the old ID in
                    // the market-tagged reply.
                    wrappers = items.Select(it => new CodeListItemWrapper { Item = it, Market = Market.Parse(it.market_str) });
                    if (!string.IsNullOrEmpty(stockclass))
                    {
                        List<Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>> selected = new List<Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>>();
                        foreach (string cls in stockclasss_list)
                        {
                            Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>> func;
                            // Class names with no entry in filterFuncs are skipped without error.
                            if (filterFuncs.TryGetValue(cls, out func))
                            {
                                selected.Add(func);
                            }
                        }
                        // The base predicate rejects everything, and each selected function wraps
                        // the predicate built so far. If no requested class name matched, invoker
                        // stays false and the reply is an empty array rather than the unfiltered
                        // list.
                        Func<CodeListItemWrapper, bool> invoker = it => false;
                        foreach (Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>> wrap in selected)
                        {
                            invoker = wrap(invoker);
                        }
                        wrappers = wrappers.Where(it => invoker(it));
                    }
                    // The limit applies after the class filter, so the page gets up to count
                    // matches, or ten when no positive count is given. The LINQ chain runs lazily,
                    // only when the result is serialized below.
                    wrappers = wrappers.Take(count > 0 ? count : 10);
                    if (retmarket)
                    {
                        // The market field carries the market's old numeric ID as text. In both
                        // reply shapes py is always empty and pyjc repeats the code.
                        reply = JsonSerializer.Serialize(wrappers.Select(it => new ElfWithMarket
                        {
                            market = it.Market.Info.OldID.ToString(),
                            name = it.Item.name,
                            py = "",
                            pyjc = it.Item.code,
                            showcode = it.Item.code_display,
                            stock = it.Item.code
                        }));
                    }
                    else
                    {
                        reply = JsonSerializer.Serialize(wrappers.Select(it => new ElfBase
                        {
                            name = it.Item.name,
                            py = "",
                            pyjc = it.Item.code,
                            showcode = it.Item.code_display,
                            stock = it.Item.code
                        }));
                    }
                    // The full JSON reply is logged before it is sent.
                    Weldalio.Core.Protocols.Logger.Debug("filterStock给服务端回复: " + reply, true);
                    // The page receives the reply as a single JSON string argument.
                    await callback.ExecuteAsync(new object[] { reply });
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is passed back to the page.
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
    }
}
