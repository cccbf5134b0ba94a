/*
 * Shows a scrolling timeline of daily news records and, once per panel, scrolls to the current
 * trading day. GetInfoData parses a JSON reply whose result maps day keys to news lists. It
 * rebuilds one InfoRecord per day, in key order, inside a grid held by a scroll viewer. It then
 * reads today's day key, from a fixed reply string in debug mode and over HTTP otherwise. A
 * matching record is highlighted and scrolled to; without a match the nearest earlier day is
 * scrolled to. If the panel is not loaded yet, the scroll is parked in DealLocation and run by the
 * newest record's Loaded handler, and isfirst limits all this to a single scroll.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Input;
using System.Text.Json;

namespace Weldalio.Widgets
{
    public class InfoPanel : UserControl
    {
        DockPanel MainInfoPanel = new DockPanel(); //主面板

        Grid ScrollAndNewsGrid = new Grid(); //新闻加滚动条
        ScrollViewer MainScroll = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto }; //主滚动条
        Grid RecordListBox = new Grid(); //新闻容器
        public List<InfoRecord> RecordList = new List<InfoRecord>(); //日期新闻条数标记列表
        /// <summary>
        /// Cleared once a scroll has run, either immediately or through the pending DealLocation
        /// handler; after that, later replies rebuild the records but never move the scroll
        /// position.
        /// </summary>
        bool isfirst = true; 

        public InfoPanel()
        {
            InitPanel();
            this.Content = MainInfoPanel;
        }

        private void InitPanel()
        {
            RecordListBox.set_grid_column_row(1, 0);
            MainScroll.Content = RecordListBox;
            ScrollAndNewsGrid.Children.Add(MainScroll); Panel.SetZIndex(MainScroll, 0);

            DockPanel.SetDock(ScrollAndNewsGrid, Dock.Bottom);
            MainInfoPanel.Children.Add(ScrollAndNewsGrid);

            // DealLocation starts as one empty delegate, so its invocation list has length one;
            // the Loaded handler below reads a length above one as "a scroll is pending".
            DealLocation = new Location(() =>
            {

            });
        }

        //等待滚动
        private event Location DealLocation;
        private delegate void Location();

        /// <summary>
        /// Each accepted reply clears and rebuilds every record. Failures are swallowed by the
        /// catch blocks, and a failure before the rebuild leaves the old records in place.
        /// </summary>
        public async void GetInfoData(string str_reply)
        {
            try
            {
                if (str_reply.Length > 0)
                {
                    using var doc = JsonDocument.Parse(@str_reply);
                    var root = doc.RootElement;
                    // code.ToString() yields the raw text for a JSON number and the value for a
                    // JSON string, so both 0 and "0" pass this check.
                    if (root.TryGetProperty("errorcode", out var code) && code.ToString() == "0"
                        && root.TryGetProperty("result", out var result)
                        && !string.IsNullOrEmpty(result.ToString()))
                    {
                        // The result element's text is deserialized again, as a map from day key
                        // to that day's news items.
                        var data = JsonSerializer.Deserialize<Dictionary<string, List<InfoData>>>(result.ToString());
                        if (data != null)
                        {
                            RecordListBox.Children.Clear();
                            RecordList.Clear();
                            // Ascending key order puts the newest day last; for eight-digit
                            // yyyyMMdd keys, string order matches date order. The rest of the
                            // method relies on the rebuilt dictionary enumerating in this order,
                            // so a record's row and its RecordList index equal its position in
                            // data.Keys.
                            data = data.OrderBy(it => it.Key).ToDictionary(it => it.Key, it => it.Value);
                            int count = 0;
                            InfoRecord today_record = null; //当天的
                            // data.Last() throws on an empty result; the outer catch absorbs that,
                            // after the old records have already been cleared.
                            string key = data.Last().Key;
                            foreach (var datas in data)
                            {
                                var item = datas.Value;
                                KeyValuePair<string, List<InfoData>> api = new KeyValuePair<string, List<InfoData>>(datas.Key, item);
                                InfoRecord record = new InfoRecord(); //新闻模块实例化
                                if (key.Equals(datas.Key))
                                {
                                    today_record = record;
                                }
                                // today_record is assigned only on the final iteration, so only
                                // the newest record gets this Loaded handler.
                                if (today_record != null)
                                {
                                    today_record.Loaded += (object sender, RoutedEventArgs ee) =>
                                    { 
                                        // Runs the pending scroll only if regist_location added
                                        // one, then resets DealLocation to the empty delegate and
                                        // clears isfirst, so the handler acts once.
                                        if(isfirst && DealLocation != null && DealLocation.GetInvocationList().Length > 1)
                                        {
                                            DealLocation();
                                            DealLocation = new Location(() => {  });
                                            isfirst = false;
                                        }
                                    };
                                }
                                RecordList.Add(record);
                                // Each record gets its own auto-height row at index count, so
                                // records stack top to bottom in key order.
                                RecordListBox.AddRow(GridLength.Auto);
                                Grid.SetRow(record, count);
                                Grid.SetColumn(record, 0);
                                RecordListBox.Children.Add(record);

                                apply_data(record, api); //加载数据
                                count++;
                            }
                            // Forcing layout gives the records real positions before
                            // TranslatePoint is used for scrolling.
                            RecordListBox.UpdateLayout();


                            // The debug branch takes the day key from a fixed reply string instead
                            // of the network, repeats the HTTP branch's logic, and returns before
                            // the fetch.
                            if (NewProtocol.IsDebugMode)
                            {
                                try
                                {
                                    string aaa = "callback({\"errorcode\":0,\"errormsg\":\"\",\"result\":[\"20171113\"]});";
                                    // The day key is the 8 characters after the 11-character
                                    // marker "result":[" (quote, result, quote, colon, bracket,
                                    // quote), so it is the first element of the result array.
                                    int dex_str = aaa.IndexOf("\"result\":[\"");
                                    if (dex_str > 0)
                                    {
                                        string today = aaa.Substring(dex_str + 11, 8);
                                        MainScroll.UpdateLayout();
                                        if (today.Length == 8)
                                        {
                                            int index_today = data.Keys.ToList().IndexOf(today);
                                            // The day must exist in both RecordList and the grid's
                                            // children; otherwise it counts as absent and the
                                            // fallback branch runs.
                                            if (index_today >= 0 && index_today <= RecordList.Count - 1 && index_today <= RecordListBox.Children.Count - 1)
                                            {
                                                InfoRecord today_record_ = RecordList.ElementAt(index_today);
                                                today_record_.UpdateLayout();
                                                SetRecordHighLight(today_record_);
                                                //滚动到今日的新闻(其他地方先不要调用滚动函数)
                                                if (isfirst && this.IsLoaded)
                                                {
                                                    // Already loaded, so positions are valid and the
                                                    // scroll can happen now; otherwise it is registered
                                                    // to run when the newest record loads.
                                                    loaction(today_record_, true);
                                                    isfirst = false;
                                                }
                                                else
                                                {
                                                    if (isfirst) regist_location(today_record_, true);
                                                }
                                            }
                                            else
                                            {
                                                List<String> list = data.Keys.ToList();
                                                // Picks the greatest key below today. With keys A <
                                                // B < C and today between B and C, this gives B; if
                                                // today is past every key, it gives the newest. If
                                                // no key is earlier, Last throws and the catch
                                                // returns without scrolling.
                                                String last = list.Last(it => it.CompareTo(today) < 0);
                                                int index_last = list.IndexOf(last);
                                                InfoRecord last_record_ = RecordList.ElementAt(index_last);
                                                last_record_.UpdateLayout();
                                                if (isfirst && this.IsLoaded)
                                                {
                                                    //滚动到最近的一天的新闻
                                                    loaction(last_record_, false);
                                                    isfirst = false;
                                                }
                                                else
                                                {
                                                    if (isfirst) regist_location(last_record_, false);
                                                }
                                            }
                                        }
                                    }
                                    return;
                                }catch { return; }
                            }
                            // The fetch sits outside the inner try, so a network failure reaches
                            // the outer catch and nothing is highlighted or scrolled.
                            string str = await Globals.HttpGetStringAsync("http://tradeday.example/api/tradeday/get/");
                            try
                            {
                                // Same parsing as the debug branch: 8 characters taken after the
                                // 11-character marker; dex_str > 0 requires the marker to be
                                // found.
                                int dex_str = str.IndexOf("\"result\":[\"");
                                if (dex_str > 0)
                                {
                                    string today = str.Substring(dex_str + 11, 8);
                                    MainScroll.UpdateLayout();
                                    if(today.Length == 8)
                                    {
                                        int index_today = data.Keys.ToList().IndexOf(today);
                                        // Both bounds are checked because the index is later used
                                        // with RecordList, and records were also added to the grid
                                        // in the same order.
                                        if (index_today >= 0 && index_today <= RecordList.Count - 1 && index_today <= RecordListBox.Children.Count - 1)
                                        {
                                            InfoRecord today_record_ = RecordList.ElementAt(index_today);
                                            today_record_.UpdateLayout();
                                            SetRecordHighLight(today_record_);
                                            //滚动到今日的新闻(其他地方先不要调用滚动函数)
                                            if (isfirst && this.IsLoaded)
                                            {
                                                loaction(today_record_, true);
                                                isfirst = false;
                                            }
                                            else
                                            {
                                                if (isfirst) regist_location(today_record_, true);
                                            }
                                        }
                                        else
                                        {
                                            List<String> list = data.Keys.ToList();
                                            // Fallback when today has no record: the greatest
                                            // earlier key is chosen, and an exception when none
                                            // exists ends in the catch.
                                            String last = list.Last(it => it.CompareTo(today) < 0);
                                            int index_last = list.IndexOf(last);
                                            InfoRecord last_record_ = RecordList.ElementAt(index_last);
                                            last_record_.UpdateLayout();
                                            if (isfirst && this.IsLoaded)
                                            {
                                                //滚动到最近的一天的新闻
                                                loaction(last_record_, false);
                                                isfirst = false;
                                            }
                                            else
                                            {
                                                if (isfirst) regist_location(last_record_, false);
                                            }
                                        }
                                    }
                                }
                                return;
                            }catch { return; }
                        }
                    }
                    return;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces any earlier pending scroll: it resets to the empty delegate, then adds one
        /// handler, giving an invocation list of two that the Loaded handler detects.
        /// </summary>
        private void regist_location(InfoRecord today_record, bool iscurrent)
        {
            DealLocation = new Location(() => { });
            DealLocation += (() => {
                loaction(today_record, iscurrent);
            });
        }

        /// <summary>
        /// Converts the record's top-left corner into MainScroll coordinates and scrolls vertically
        /// to that Y value.
        /// </summary>
        private void loaction(InfoRecord today_record, bool iscurrent)
        {
            Point parent_point = today_record.TranslatePoint(new Point(0, 0), MainScroll);
            MainScroll.ScrollToVerticalOffset(parent_point.Y);
        }

        private void SetRecordHighLight(InfoRecord record)
        {
            record.HighLight();
        }
        /// <summary>
        /// Hands the day key and its items to the record's CurrentInfoData setter, which builds all
        /// of its visible content.
        /// </summary>
        private void apply_data(InfoRecord record, KeyValuePair<string, List<InfoData>> data)
        {
            record.CurrentInfoData = data;
        }
    }
}
