/*
 * Shows the calendar feed as a scrollable stack of InfoRecord rows, one per date key, then scrolls
 * to the nearest trading day. GetInfoData parses the JSON reply, rebuilds RecordList and the grid
 * rows in key order, then sends a second request for the latest trading day. That reply decides
 * which row to highlight and scroll to. When the panel is not yet loaded, the scroll is parked in
 * the DealLocation event and fired once by the Loaded handler of the last row. The isfirst flag
 * makes the automatic scroll happen at most once for the panel's lifetime.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Module.ForwardLooking 
{
    public class InfoPanel : UserControl
    {

        private DockPanel MainInfoPanel = new DockPanel();//整个控件
        private Grid ScrollAndNewsGrid = new Grid();
        private Label CurrentImage = new Label();
        private Grid RecordListBox = new Grid();
        /// <summary>
        /// Kept in the same order as the grid rows and the sorted date keys, so an index into the
        /// keys picks the matching record.
        /// </summary>
        public List<InfoRecord> RecordList = new List<InfoRecord>();
        ScrollViewer MainScroll = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };


        /// <summary>
        /// Set to false after the first automatic scroll; no later reply scrolls the view again.
        /// </summary>
        bool isfirst = true;

        public InfoPanel()
        {
            InitPanel();
            Content = MainInfoPanel;
        }

        private void InitPanel()
        {
            //控件布局
            RecordListBox.set_grid_column_row(1, 0);
            MainScroll.Content = RecordListBox;
            ScrollAndNewsGrid.Children.Add(MainScroll);

            Panel.SetZIndex(MainScroll, 0);
            DockPanel.SetDock(ScrollAndNewsGrid, Dock.Top);
            MainInfoPanel.Children.Add(ScrollAndNewsGrid);
            // DealLocation always holds one empty handler, so its invocation list grows past one
            // only after regist_location adds a real scroll.
            DealLocation = () => { };
        }

        public void GetInfoData(ReplyData e)
        {
            try
            {

                var dat = e as http_ReplyData;
                // An empty body is skipped; a null e or null data throws and is caught by the
                // outer catch, leaving the panel unchanged.
                if(dat.data.Length > 0) {
                    JObject sw = JObject.Parse(dat.data);
                    // Only an errorcode of "0" is treated as success; anything else leaves the old
                    // rows in place.
                    if (sw["errorcode"] != null && sw["errorcode"].ToString() == "0")
                    {
                        JToken data = sw["result"];
                        if(data != null && !string.IsNullOrEmpty(data.ToString()))
                        {
                            // The result object maps each key to a list of entries, for example
                            // {"K1":[...],"K2":[...]} gives two rows.
                            Dictionary<string,List<InfoData>> dicData = JsonConvert.DeserializeObject<Dictionary<string,List<InfoData>>>(data.ToString());
                             if (dicData != null)
                             {
                                 // Rows are cleared only after deserialization succeeds, so a
                                 // malformed reply never blanks the list.
                                 RecordListBox.Children.Clear();
                                 RecordList.Clear();
                                //按日期key排序
                                dicData = dicData.OrderBy(it => it.Key).ToDictionary(it => it.Key, it => it.Value);

                                // 往列表里面传值
                                int icount = 0;
                                InfoRecord today_record = null;
                                // Taken after sorting, so curr_day is the greatest key; with keys
                                // K0 < K1 < K2 it is K2.
                                string curr_day = dicData.Last().Key;
                                
                                foreach (var item in dicData)
                                {
                                    var a = item.Value;
                                    KeyValuePair<string, List<InfoData>> tmp = new KeyValuePair<string, List<InfoData>>(item.Key, a);

                                    InfoRecord record = new InfoRecord();
                                    if (curr_day.Equals(item.Key))
                                    {
                                        today_record = record;
                                    }
                                    // today_record is set only on the last pass, when item.Key
                                    // equals curr_day, so only the last row gets this Loaded
                                    // handler.
                                    if (today_record != null)
                                    {
                                        today_record.Loaded += (sender, ee) =>
                                        {
                                            if (isfirst)
                                            {
                                                // A count above one means regist_location has parked
                                                // a scroll; after firing, the event is reset to the
                                                // single empty handler so it cannot fire twice.
                                                if (DealLocation != null && DealLocation.GetInvocationList().Count() > 1)
                                                {
                                                    DealLocation();
                                                    DealLocation = () => { };
                                                    isfirst = false;
                                                }
                                            }
                                            
                                        };
                                    }
                                    RecordList.Add(record);
                                    // Each record gets its own auto-height row, and icount keeps
                                    // row numbers in step with RecordList indexes.
                                    RecordListBox.AddRow(GridLength.Auto);//添加新行
                                    Grid.SetRow(record, icount);
                                    Grid.SetColumn(record, 0);
                                    RecordListBox.Children.Add(record);


                                    apply_data(record, tmp);
                                    ++icount;

                                }
                                 // Forces layout so the rows have positions before the trading-day
                                 // reply tries to translate a row's point into the scroll viewer.
                                 RecordListBox.UpdateLayout();

                                //请求最近交易日
                                http_RequestArgs args = new http_RequestArgs("http://sp.10jqka.com.cn/api/tradeday/get/");
                                 DataService.Current.Provider.SendRequest(args)
                                            .DoneUI((a, dat2) =>
                                            {
                                                var dd = dat2 as http_ReplyData;
                                                try
                                                {
                                                    GC_Timer_Instance.GetInstance().AddNewRequest(a);

                                                    string path = dd.data;
                                                    // The trading day is read by text search, not JSON
                                                    // parsing: the 11 characters of "result":[" are
                                                    // skipped and the next 8 taken as the date string.
                                                    int begin = path.IndexOf("\"result\":[\"");
                                                    if (begin > 0)
                                                    {
                                                        string ot = path.Substring(begin + 11, 8);
                                                        string today = ot;
                                                        MainScroll.UpdateLayout();
                                                        // The date must then match a key exactly; with keys
                                                        // K0, K1, K2 and a trading day equal to K1,
                                                        // today_index is 1.
                                                        if (today.Length == 8)
                                                        {
                                                            //获取最近交易日 定位到那一天 有可能没有当前日 或者过了当天
                                                        var key_date = dicData.Keys.ToList();
                                                        int today_index = key_date.IndexOf(today);
                                                             if (today_index >= 0 && today_index <= RecordList.Count - 1 && today_index <= RecordListBox.Children.Count - 1)
                                                             {
                                                           
                                                            var today_record2 = RecordList.ElementAt(today_index);
                                                            today_record2.UpdateLayout();
                                                             // Only an exact match is highlighted; the fallback
                                                             // branch below scrolls without highlighting.
                                                             SetRecordHighLight(today_record2);
                                                            // With isfirst already false nothing scrolls. A
                                                            // panel not yet loaded leaves the scroll to the
                                                            // latest day's Loaded handler.
                                                            if (isfirst && this.IsLoaded)
                                                            {
                                                                loaction(today_record2,true);
                                                                   isfirst = false;
                                                             }
                                                            else if (isfirst)
                                                            {
                                                                   regist_location(today_record2, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            //如果当天没数据 则判断最近交易日
                                                            List<string> li_key = dicData.Keys.ToList();
                                                        // Picks the greatest key below the trading day: with
                                                        // keys K0 < K1 < K2 and a day between K1 and K2,
                                                        // last_key is K1 at index 1. If no key is smaller,
                                                        // Last throws and the catch below ends the callback
                                                        // without scrolling.
                                                        string last_key = li_key.Last(it => it.CompareTo(today) < 0);
                                                        int last_index = li_key.IndexOf(last_key);
                                                        var last_record = RecordList.ElementAt(last_index);
                                                        last_record.UpdateLayout();
                                                        // Same rule as the exact-match case: scroll now if
                                                        // loaded, otherwise park the scroll for the last
                                                        // row's Loaded handler.
                                                        if (isfirst && this.IsLoaded)
                                                        {
                                                                    loaction(last_record,false);
                                                                    isfirst = false;
                                                         }
                                                        else if (isfirst)
                                                        {
                                                                regist_location(last_record, false);
                                                        }
                                                        }
                                                    }
                                                }
                                                }
                                                catch
                                                {
                                                }

                                            });
                            }

                        }

                    }
                }
                }
                catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resets the event to one empty handler before adding the scroll, so the invocation list
        /// has exactly two entries and earlier parked scrolls are dropped.
        /// </summary>
        private void regist_location(InfoRecord today_record,bool iscurrent)
        {
            DealLocation = () => { };
            DealLocation += () =>
                {
                    loaction(today_record, iscurrent);

                };
        }

        private void loaction(InfoRecord today_record, bool iscurrent)
        {
            // The record's top-left corner translated into MainScroll's coordinates gives the
            // vertical offset that puts the row at the top of the view; iscurrent does not change
            // the result.
            var point = today_record.TranslatePoint(new Point(0, 0), MainScroll);
            MainScroll.ScrollToVerticalOffset(point.Y);
        }

        private void SetRecordHighLight(InfoRecord record)
        {
            record.HighLight();
        }
        private void apply_data(InfoRecord record, KeyValuePair<string, List<InfoData>> data)
        {
            
            // Setting CurrentInfoData passes the key and its entries to the record, which draws
            // them itself.
            record.CurrentInfoData = data;
        }

       
        delegate void Location();
        /// <summary>
        /// Holds the deferred scroll; invoked only from the last row's Loaded handler in
        /// GetInfoData.
        /// </summary>
        private event Location DealLocation;
    }
}
