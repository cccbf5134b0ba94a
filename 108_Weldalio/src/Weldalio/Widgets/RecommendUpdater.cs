/*
 * Fetches hot-topic lists over HTTP and writes them into a SmartStockPickVM's observable
 * collections on the WPF dispatcher. UpdateDisplayHints is the entry point: it maps the section
 * number to an endpoint and routes the reply to a parser for that section. Recommend, industry and
 * concept replies are fetched first and then posted to the UI thread, where each list is cleared
 * and refilled with at most ten entries. Indicators and market data are fetched inside the
 * dispatcher callback and loaded only once, while the view model has none yet.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 智能选股动态更新器
    /// </summary>
    public class RecommendUpdater
    {
        /* 智能选股获取信息的url */
        private static readonly string _hotConceptUrl    = "http://hotplate.example/open/api/hot_list/v1/hot_plate/concept/data.txt";
        private static readonly string _hotIndustryUrl   = "http://hotplate.example/open/api/hot_list/v1/hot_plate/industry/data.txt";
        private static readonly string _hotRecommendUrl  = "https://gateway.example/proxy/api/hot/questions/list";
        private static readonly string _hotIndicatorsUrl = "https://gateway.example/proxy/robotmeta/getconfig?config_type=normal&config_name=shouchaoWencaiIndex";
        private static readonly string _marketUrl        = "https://gateway.example/proxy/robotmeta/getconfig?config_type=normal&config_name=shouchaoWencaiMarket";

        /// <summary>
        /// The numeric values are what callers pass as sectionType.
        /// </summary>
        private enum HotSectionType
        {
            hstRecommend = 0,  // 热门推荐
            hstIndustry  = 1,  // 热门行业
            hstConcept   = 2,  // 热门概念
            hstIndicators = 3, // 热门指标
            hstMarket = 4,     // 热门市场
        }

        /// <summary>
        /// Every enum member has an entry, so the lookups below never miss a key.
        /// </summary>
        private static Dictionary<HotSectionType, string> RequestUrlDic = new Dictionary<HotSectionType, string>()
        {
            { HotSectionType.hstRecommend, _hotRecommendUrl },
            { HotSectionType.hstConcept, _hotConceptUrl },
            { HotSectionType.hstIndustry, _hotIndustryUrl },
            { HotSectionType.hstIndicators, _hotIndicatorsUrl },
            { HotSectionType.hstMarket, _marketUrl },
        };

        /// <summary>
        /// Caps each hint list; items skipped for empty text do not count toward it.
        /// </summary>
        private const int MAXDISPLAYNUM = 10;

        public static IWeldalioContext context => WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// 更新热门条件的显示提示
        /// </summary>
        public static async Task UpdateDisplayHints(SmartStockPickVM sspViewModel, object sectionType)
        {
            string reply = string.Empty;

            // The object is unboxed to int before the enum cast, so a caller passes a boxed int (2
            // selects concepts); values outside 0–4 match no case and nothing is requested.
            switch ((HotSectionType)(int)sectionType)
            {
                case HotSectionType.hstRecommend: // 热门推荐
                    // The three list sections await their fetch here, and the update itself is
                    // only queued, so the returned task can finish before the list changes.
                    reply = await Globals.HttpGetStringAsync(RequestUrlDic[HotSectionType.hstRecommend]);
                    UpdateHotRecommend(sspViewModel.HotRecommends, reply);
                    break;
                case HotSectionType.hstIndustry: // 热门行业
                    reply = await Globals.HttpGetStringAsync(RequestUrlDic[HotSectionType.hstIndustry]);
                    UpdateHotConceptOrIndustry(sspViewModel.HotIndustrys, reply);
                    break;
                case HotSectionType.hstConcept: // 热门概念
                    reply = await Globals.HttpGetStringAsync(RequestUrlDic[HotSectionType.hstConcept]);
                    UpdateHotConceptOrIndustry(sspViewModel.HotConcepts, reply);
                    break;
                case HotSectionType.hstIndicators: // 热门指标
                    // Indicators and market fetch inside their dispatcher callbacks and are not
                    // awaited, so this task completes before their data arrives.
                    UpdateHotIndex(sspViewModel, HotSectionType.hstIndicators);
                    break;
                case HotSectionType.hstMarket: // 热门市场
                    UpdateMarketData(sspViewModel, HotSectionType.hstMarket);  
                    break;
            }
        }

        /// <summary>
        /// 更新热门推荐
        /// </summary>
        static private void UpdateHotRecommend(ObservableCollection<string> displayItems, string reply)
        {
            /// 热门推荐更新
            Application.Current.Dispatcher.BeginInvoke(()=>
            {
                // An empty reply clears the list rather than leaving old hints on screen.
                if (string.IsNullOrEmpty(reply))
                {
                    displayItems.Clear();
                    return;
                }

                try
                {
                    SmartStockHotRecommendModel recommends = null;
                    if (JsonHelper.DeserializeObject(reply, ref recommends)
                        && recommends != null
                        && recommends.StatusCode == 0
                        && recommends.Result != null)
                    {
                        // The list is cleared only after a parse with status code 0, so an
                        // unparsable or failed reply keeps the previous entries.
                        displayItems.Clear();

                        // Stops once ten items are added; e.g. 15 results with 3 empty questions
                        // still yield 10 entries, read in order.
                        for (int i = 0; i < recommends.Result.Count && displayItems.Count < MAXDISPLAYNUM; ++i)
                        {
                            if (!string.IsNullOrEmpty(recommends.Result[i]?.Questions))
                            {
                                string query = Languages.GetCurrentLanguageText(recommends.Result[i].Questions);
                                displayItems.Add(query);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Exceptions are logged and not rethrown, so a bad reply does not reach the
                    // dispatcher.
                    Logger.Error("UpdateHotRecommend, " + exp.Message);
                }

            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 更新热门行业和概念
        /// </summary>
        static private void UpdateHotConceptOrIndustry(ObservableCollection<string> displayItems, string reply)
        {
            // Queued with Send priority so the bound collection is changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (string.IsNullOrEmpty(reply)) { displayItems.Clear(); return; }

                SmartStockHotPlateModel hotPlate = null;
                if (JsonHelper.DeserializeObject(reply, ref hotPlate)
                        && hotPlate != null
                        && hotPlate.StatusCode == 0
                        && hotPlate.Data != null)
                {
                    displayItems.Clear();
                    var plates = hotPlate.Data.PlateDatas;
                    // A valid reply with no plate list leaves the collection empty after the clear
                    // above.
                    if (plates != null)
                    {
                        for (int i = 0; i < plates.Count && displayItems.Count < MAXDISPLAYNUM; ++i)
                        {
                            if (!string.IsNullOrEmpty(plates[i].Name))
                            {
                                string name = Languages.GetCurrentLanguageText(plates[i].Name);
                                displayItems.Add(name);
                            }
                        }
                    }
                }
                else
                {
                    // Only logs; the list keeps its previous entries, and hotPlate may be null
                    // here, hence the null-conditional access.
                    Logger.Info($@"HotConceptOrIndustry {hotPlate?.StatusMsg}, status_code: {hotPlate?.StatusCode}");
                }

            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 更新热门指标
        /// </summary>
        static private void UpdateHotIndex(SmartStockPickVM sspViewModel, HotSectionType secType)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                // Loads once: if indicators are already set, no request is made.
                if (sspViewModel.HotIndex != null) return;
                // The lambda is async, so the dispatcher callback returns at this await and the
                // rest resumes on the UI thread later.
                string reply = await Globals.HttpGetStringAsync(RequestUrlDic[secType]);
                if (string.IsNullOrEmpty(reply)) { return; }
                
                SmartStockIndexWebModel index = null;
                // Whatever the parse yields is stored, even if only partly filled.
                if (JsonHelper.DeserializeObject(reply, ref index))
                {
                    sspViewModel.HotIndex = index;
                }
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// 更新市场数据
        /// </summary>
        static private void UpdateMarketData(SmartStockPickVM sspViewModel, HotSectionType secType)
        {
            Application.Current.Dispatcher.BeginInvoke(async() =>
            {
                // The market list is requested only while the collection is empty.
                if (sspViewModel.MarketCollection.Any()) return;
                string reply = await Globals.HttpGetStringAsync(RequestUrlDic[secType]);
                if (string.IsNullOrEmpty(reply)) { return; }

                SmartStockMarketWebModel market = null;
                // Emptiness is checked again after the await, since another call that passed the
                // first check may have filled the collection meanwhile, which would duplicate
                // names.
                if (JsonHelper.DeserializeObject(reply, ref market) && market != null && !sspViewModel.MarketCollection.Any())
                {
                    sspViewModel.MarketDatas = market;
                    // A missing Data or List yields no names, yet MarketDatas is still replaced.
                    foreach (var mark in market.Data?.List ?? Enumerable.Empty<SmartStockMarket>())
                    {
                        sspViewModel.MarketCollection.Add(mark.Name);
                    }
                }
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

    }
}
