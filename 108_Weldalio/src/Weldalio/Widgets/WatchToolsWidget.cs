/*
 * Shows a scrolling list of market-change entries. The list is rebuilt from a JSON file that is
 * fetched at start and then every 30 seconds. RequestData fetches the file and HandleRequestData
 * splits it into objects. DealData turns each object into a timed row of SecurityTag controls.
 * Codes not yet cached are resolved through a fuzzy security lookup in RepliedDoUi. Once the
 * security-to-tags map is filled, STStartDataFeedAsync does a one-off snapshot (Dorefresh) and
 * subscribes to pushes (DoSubScribe, Item_Pushed); both write rise percentages into the tags on
 * the UI thread. These steps share the per-reply lists, the map, the long-lived code cache and the
 * last raw reply, which lets an unchanged file skip a rebuild.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using PrefabComponent.Business;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using PushJobsExtension = Weldalio.Table.PushJobsExtension;


namespace Weldalio.Widgets
{
    public class WatchToolsWidget : Widget,IWatchToolWidget
    {
        /// <summary>
        /// Fields for the one-off snapshot in Dorefresh. The name is included so Set can also fill
        /// in security names.
        /// </summary>
        static List<Weldalio.Core.QuoteField> requestFields = new List<Weldalio.Core.QuoteField>
        {
            QuoteFields.rise_percentage,//涨跌幅
            QuoteFields.security_name,
        };
        /// <summary>
        /// Fields for push subscriptions; the same list is used to decode each push in Item_Pushed.
        /// </summary>
        static List<Weldalio.Core.QuoteField> subscribeFields = new List<Weldalio.Core.QuoteField>
        {
            QuoteFields.rise_percentage,//涨跌幅

        };
        public WatchToolsWidget(Weldalio.Sdk.ModuleModel.ViewableModule parentmodule)
            : base(parentmodule)
        {
            // Each tick re-runs RequestData. StartDataFeed restarts the timer so the next tick
            // comes 30 seconds after its own fetch.
            timers.Interval = new TimeSpan(0, 0, 30);
            // Layout: panel docks Title at the top and scrollViewer below it, and scrollViewer
            // hosts listBox.
            scrollViewer.Content = listBox;
            Child = panel;

            Weldalio.UI.Controls.ModuleBlock mo = new Weldalio.UI.Controls.ModuleBlock("大盘异动", Date);
            mo.Set_Ui_Text("WatchTool.Yidong");
            Date.Margin = new Thickness(0, 2, 8, 0);
            DockPanelExtension.SetBackgroundKey(Title, BrushKeys.F1);
            Date.SetFontSizeKey(FontKeys.Smaller);
            Date.SetForegroundKey(BrushKeys.C2);
            DockPanelExtension.AddChild(Title, mo, Dock.Left);
            DockPanelExtension.AddChild(panel, Title, Dock.Top);


            DockPanelExtension.AddChild(panel, scrollViewer, Dock.Bottom);

            timers.Tick += Timers_Tick;
            // The new args keep the original device, timestamp and delta, so the scroll distance
            // is unchanged.
            listBox.PreviewMouseWheel += (sender, e) =>
             {
                 //需要转化一下，之前的 e 是基于滑动到ListBox外部事件的设定，需要换成对ListBox内部事件逻辑的设定
                 var newargs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                 {
                    RoutedEvent = MouseWheelEvent,
                    Source= sender
                 };
                 listBox.RaiseEvent(newargs);
             };

            // Before the first layout ActualWidth is 0, so this starts at 2 columns.
            column_count = GetColumn();
            // Rows are rebuilt only when the column count changes, e.g. a width change from 300 to
            // 400 moves from 2 to 3. isSizeChanged makes HandleRequestData rebuild even when the
            // file is identical.
            SizeChanged += (sender, e) =>
            {
                var columncount = GetColumn();
                if (columncount != column_count)
                {
                    column_count = columncount;
                    isSizeChanged = true;
                    StartDataFeed();
                }
                // The header block follows the widget width on every resize, even when the column
                // count stays the same.
                mo.Width = e.NewSize.Width;
            };
        }

        /// <summary>
        /// The task returned by RequestData is not awaited, so the timer does not wait for the
        /// fetch to finish.
        /// </summary>
        private void Timers_Tick(object? sender, EventArgs e)
        {
            RequestData();
        }

        public void HiddenTitle(bool isHidden=true)
        {
            Title.Visibility = isHidden ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The raw data of the last fully processed reply. It is compared on each fetch, and it is
        /// reset to null after a failure so the next fetch rebuilds.
        /// </summary>
        string old_reply;
        bool isSizeChanged;
        /// <summary>
        /// The file reply is wrapped on the thread pool. HandleRequestData then continues without
        /// returning to the captured context.
        /// </summary>
        public async Task RequestData()
        {
            var rsp_v2 = await Sdk.NewProtocol.DataCenter.RequestInfoServerFileV2("/zx/freeclient/homepage/marketchange.json");
            var info_file_reply_data = await Task.Run(() => new InfoServerFileReplyData(rsp_v2));
            await HandleRequestData(info_file_reply_data).ConfigureAwait(false);
        }
        async Task HandleRequestData(InfoServerFileReplyData reply_data)
        {
            try
            {
                // Unchanged data and no resize means no rebuild. The feed is restarted only when
                // the widget is visible, securities are known and no push jobs are live, e.g.
                // after StopDataFeed cleared them.
                if (old_reply != null && isSizeChanged == false && old_reply == reply_data.data)
                {
                    if (IsVisible && RecommendSecuritiesRisePercent.Count > 0 && RealtimePushSecuritiesJobs.Count == 0)
                    {
                        STStartDataFeedAsync();
                    }
                    return;
                }
                // All per-reply state is cleared before the rebuild. The code cache in dictionary
                // is kept, so codes resolved earlier skip the lookup.
                isSizeChanged = false;
                old_reply = reply_data.data;
                listBox.Items.Clear();
                code_list.Clear();
                SecurityTagList.Clear(); //9-30 : 针对第一次处理数据时，回调函数，调用 SetData 时，找不到 SecurityTagList 集合中的任意一个pair；故，每次请求都刷新 SecurityTagList
                RecommendSecuritiesRisePercent.Clear();

                list_ListBoxItem.Clear();
                var content = reply_data.data;
                // Drops the first and last characters, then splits on '}'. For example, [{a},{b}]
                // becomes {a},{b}, giving the pieces "{a", ",{b" and "".
                content = content.Substring(1);
                content = content.Substring(0, content.Length - 1);
                var alllist = content.Split('}');
                for (int i = 0; i < alllist.Length; i++)
                {
                    // The trailing empty piece is skipped. A leading comma is removed and the
                    // brace taken away by Split is appended, so "{a" becomes "{a}" before parsing.
                    if (alllist[i].Length > 0)
                    {
                        if (alllist[i][0] == ',')
                        {
                            alllist[i] = alllist[i].Substring(1);
                        }
                        if (alllist[i][alllist[i].Length - 1] != '}')
                        {
                            alllist[i] += "}";
                        }
                        DealData(alllist[i]);
                    }
                }

                //日期排序，最新日期在最上面
                var _ListBoxItem = list_ListBoxItem.OrderBy(a => a.Tag);
                var datecount = 0;
                foreach (var item in _ListBoxItem)
                {
                    listBox.Items.Insert(0, item);
                    datecount++;
                }

                // Registers the tags whose security was already filled from the cache in DealData.
                // A list is kept per security because one security can appear in several rows.
                foreach (var item in SecurityTagList)
                {
                    var s = item.Security;
                    if (!Weldalio.Core.Security.IsNullOrBad(s))
                    {
                        if (!RecommendSecuritiesRisePercent.ContainsKey(s))
                        {
                            RecommendSecuritiesRisePercent[s] = new List<SecurityTag>();
                        }
                        RecommendSecuritiesRisePercent[s].Add(item);
                    }
                }
                
                //请求股票的全代码用于订阅
                if (code_list.Count > 0)
                {
                    var full_security_reply_data = new SearchLikeSecurityReplyData(await Sdk.NewProtocol.DataCenter.RequestFuzzySecurityV2(code_list));
                    RepliedDoUi(full_security_reply_data);
                }
                // The snapshot and subscription start only when at least one code has resolved to
                // a valid security.
                if (RecommendSecuritiesRisePercent.Count > 0)
                {
                    STStartDataFeedAsync();
                }
            }
            catch (Exception e)
            {
                Core.Protocols.Logger.Info("异常数据", true);
                old_reply = null;
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo
                {
                    WidgetName = nameof(WatchToolsWidget),
                    Business = nameof(HandleRequestData),
                    Message = "处理大盘异动消息",

                }, e);
            }
            
        }
        /// <summary>
        /// Caches each returned security under its code string, keeping the first one on
        /// duplicates. It then assigns cached securities to tags whose Tag code matches and adds
        /// the valid ones to the security-to-tags map.
        /// </summary>
        void RepliedDoUi(SearchLikeSecurityReplyData reply_data)
        {
            if (code_list.Count == 0)
            {
                return;
            }
            foreach (var item in reply_data.securities)
            {
                if (!dictionary.ContainsKey(item.Code.ToString()))
                {
                    dictionary.Add(item.Code.ToString(), item);
                }
            }
            foreach (var item in SecurityTagList)
            {
                if (dictionary.ContainsKey(item.Tag.ToString()))
                {
                    item.Security = dictionary[item.Tag.ToString()];

                }
                var s = item.Security;
                if (!Weldalio.Core.Security.IsNullOrBad(s))
                {
                    if (!RecommendSecuritiesRisePercent.ContainsKey(s))
                    {
                        RecommendSecuritiesRisePercent[s] = new List<SecurityTag>();

                    }
                    RecommendSecuritiesRisePercent[s].Add(item);
                }
            }
        }
        /// <summary>
        /// Up to 350 gives 2 columns, 351–450 gives 3 and 451–550 gives 4. Anything wider falls
        /// back to 2, e.g. 500 gives 4 and 600 gives 2.
        /// </summary>
        int GetColumn ()
        {
            if(ActualWidth <= 350)
            {
                return 2;
            }
            else if (ActualWidth > 350 && ActualWidth <= 450)
            {
                return 3;
            }
            else if (ActualWidth > 450 && ActualWidth <= 550)
            {
                return 4;
            }
            return 2;
        }
        public override bool isLogicSealMember { get ; set ; }

        /// <summary>
        /// 解析返回数据
        /// </summary>
        /// <param name="data"></param>
        public void DealData(string data)
        {
            using var doc = System.Text.Json.JsonDocument.Parse(data);
            System.Text.Json.JsonElement a = doc.RootElement;
            a = a.GetProperty("maintitle");
            var title = a.ToString();
            a = doc.RootElement;
            a = a.GetProperty("stocklist");
            var stocklist = a.ToString();
            a = doc.RootElement;
            a=a.GetProperty("rtime");
            var _date = Sdk.Misc.converter.to_datetime(a.GetInt64()); 
            // The header date changes whenever an entry's date differs from the one shown. After
            // the loop it therefore shows the date of the last processed entry.
            if (_date.Date != showdate)
            {
                Date.Content = _date.Date.ToString("yyyy-MM-dd");
                showdate = _date.Date;
            }

            // Title and stock list were copied out as strings, so nothing reads the document after
            // this.
            doc.Dispose();
            // Tag keeps the full DateTime that the ordering in HandleRequestData relies on.
            ListBoxItem listBoxItem = new ListBoxItem()
            {
                Tag = _date
            };
            list_ListBoxItem.Add(listBoxItem);
            Grid grid = new Grid()
            {
                Margin = new Thickness(2, 1, 0, 2)
            };
            grid.AddColumnsRows(2, 2);
            // Row 0 holds the HH:mm time in column 0 and the title in column 1. Row 1, column 1,
            // holds the grid of stock tags.
            var textBlock = new TextBlock
            {
                Text = _date.ToString("HH:mm"),
                Margin = new Thickness(0, 0, 4, 0),
                Foreground = System.Windows.Media.Brushes.Gray

            };
            textBlock.SetForegroundKey(BrushKeys.Gray9);
            textBlock.SetFontSizeKey(FontKeys.Smaller);
            grid.Children.Add(textBlock);
            Grid.SetColumn(textBlock, 0);
            Grid.SetRow(textBlock, 0);
            textBlock = new TextBlock
            {
                Text = title
            };

            textBlock.SetForegroundKey(BrushKeys.Gray9);
            textBlock.SetFontSizeKey(FontKeys.Smaller);
            grid.Children.Add(textBlock);
            Grid.SetColumn(textBlock, 1);
            Grid.SetRow(textBlock, 0);

            // Uses the column count current at build time. A later change only takes effect
            // through the rebuild started from SizeChanged.
            var uniformGrid = new UniformGrid()
            {
                Columns = column_count
            };
            // Each comma-separated piece must be exactly "code:value", e.g. "600000:1.2" gives tag
            // "600000". Pieces without exactly one colon are skipped.
            var stocklistgroup = stocklist.Split(',');
            // Cleared for each entry, so after a reply it holds only the last entry's panels.
            dockpanellist.Clear();
            foreach (var item in stocklistgroup)
            {
                var tags = item.Split(':');

                if (tags.Length == 2)
                {

                    string tag = tags[0];
                    var error_proportionn = tags[1];

                    // Starts with BadSecurity. The real security comes from the cache right away,
                    // or later from RepliedDoUi by matching the code string kept in Tag.
                    SecurityTag securityTag = new SecurityTag(Core.Security.BadSecurity, Weldalio.Sdk.ModuleModel.FieldValueFormat.General, Weldalio.Sdk.ModuleModel.FieldValueColor.RedOrGreen, true)
                    {
                        MinWidth = 107,
                        Height = 18,
                        Tag = tag
                    };

                    SecurityTagList.Add(securityTag);
                    if (!dictionary.ContainsKey(tag))
                    {
                        code_list.Add(tag);
                    }
                    else
                    {
                        securityTag.Security = dictionary[tag];
                    }



                    var dotkpanel = new DockPanel
                    {
                        Margin = new Thickness(0, 4, 8, 0)
                    };
                    dotkpanel.Children.Clear();
                    DockPanelExtension.AddChild(dotkpanel, securityTag, Dock.Left);

                    uniformGrid.Children.Add(dotkpanel);
                    dockpanellist.Add(dotkpanel);
                }
            };
            grid.Children.Add(uniformGrid);
            Grid.SetColumn(uniformGrid, 1);
            Grid.SetRow(uniformGrid, 1);

            listBoxItem.Content = grid;
        }

        /// <summary>
        /// Makes one snapshot request for all given securities. Each result is sent to the UI
        /// thread at Loaded priority; securities missing from the map are ignored, and a null Data
        /// does nothing.
        /// </summary>
        async Task Dorefresh(List<Weldalio.Core.Security> securities)
        {
            var reply_data = new RealtimeReplyDataWithCache(await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, requestFields), requestFields);


            if (reply_data.Data == null)
            {
                return;
            }
            foreach (var item in reply_data.Data)
            {
                if (RecommendSecuritiesRisePercent.TryGetValue(item.Key, out var SecurityTagslist))
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<Dictionary<Field, object>>(i => Set(SecurityTagslist,i)), item.Value);
                }
            }
        }
        /// <summary>
        /// Writes the rise percentage and the name to every tag that shows this security. Either
        /// field is skipped when absent from the result.
        /// </summary>
        private void Set (List<SecurityTag> list, Dictionary<Field, object> item)
        {
            object valueObj;
            if (item.TryGetValue(QuoteFields.rise_percentage, out valueObj))
            {
                foreach (var tb in list)
                {
                    tb.SetData(QuoteFields.rise_percentage, valueObj.ValueAsDouble(), item);
                }
            }
            object value_name;
            if (item.TryGetValue(QuoteFields.security_name, out value_name))
            {
                foreach (var tb in list)
                {
                    tb.SetSecurityName(value_name.ValueAsString());
                }
            }
        }
        /// <summary>
        /// While hidden, existing jobs are left untouched. Otherwise old jobs are stopped and
        /// dropped before subscribing, so only one set stays live. The second check leaves no jobs
        /// if the widget became hidden meanwhile.
        /// </summary>
        void DoSubScribe(List<Weldalio.Core.Security> securities)
        {
            if (!IsVisible)
            {
                return;
            }
            PushJobsExtension.Stop(RealtimePushSecuritiesJobs);
            RealtimePushSecuritiesJobs.Clear();
            if (!IsVisible)
            {
                return;
            }

            foreach (var realtime in Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(securities, subscribeFields))
            {
                realtime.Pushed += Item_Pushed;
                RealtimePushSecuritiesJobs.Add(realtime);
            }
        }
        /// <summary>
        /// A row is applied only if it carries both full_code and rise_percentage and its security
        /// is in the map. Each tag update is sent to the UI thread.
        /// </summary>
        private void Item_Pushed(Weldalio.Core.Protocols.DataPushJob pushJob, Weldalio.Core.Protocols.DataResponse data_response)
        {
            var client = new Api.Quotes.GenericSubscribePushData(data_response as Core.Protocols.DataResponseV2, subscribeFields);
            var data = client.data;
            foreach (var item in data)
            {
                if (item.TryGetValue(QuoteFields.full_code, out var full_code_obj))
                {
                    
                    Weldalio.Core.Security s = Weldalio.Core.Security.FromString(full_code_obj.ValueAsString());

                    
                    if (item.TryGetValue(QuoteFields.rise_percentage, out var value_obj))
                    {
                        if (RecommendSecuritiesRisePercent.TryGetValue(s, out var list))
                        {
                            foreach (var tb in list)
                            {
                                // The one-element array fills the dispatcher's params argument
                                // list, so the lambda receives value_obj and this row's
                                // dictionary.
                                base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<object, Dictionary<Field, object>>((o, d) =>
                                {
                                    tb.SetData(Weldalio.Core.QuoteFields.rise_percentage, o, d);
                                }), value_obj, new[] { item });
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Stops pushes only. The refresh timer keeps running, so the next tick can resubscribe
        /// through HandleRequestData.
        /// </summary>
        public void STStopDataFeed()
        {
            PushJobsExtension.Stop(RealtimePushSecuritiesJobs);
            RealtimePushSecuritiesJobs.Clear();
        }

        /// <summary>
        /// Takes the keys of the map at this moment. Dorefresh is not awaited, so the subscription
        /// starts without waiting for the snapshot.
        /// </summary>
        public void STStartDataFeedAsync()
        {
            var list = RecommendSecuritiesRisePercent.Select(t => t.Key).ToList();
            Dorefresh(list);
            this.DoSubScribe(list);
        }

        public override void StartDataFeed()
        {
            timers.Stop();
            RequestData();
            timers.Start();
        }

        /// <summary>
        /// Stops pushes and the timer. A fetch already in flight still completes and is processed.
        /// </summary>
        public override void StopDataFeed()
        {
            STStopDataFeed();
            timers.Stop();
        }

        /// <summary>
        /// Only market strings exactly two characters long trigger a restart.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                RestartDataFeed();
            }
        }
        int column_count = 2;

        System.Windows.Threading.DispatcherTimer timers = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Code-to-security cache. It is never cleared, so it lasts across replies and size
        /// changes.
        /// </summary>
        Dictionary<string, Weldalio.Core.Security> dictionary = new Dictionary<string, Weldalio.Core.Security>();
        List<string> code_list = new List<string>();
        /// <summary>
        /// Rows built for the current reply, sorted and inserted into listBox when parsing
        /// finishes.
        /// </summary>
        List<ListBoxItem> list_ListBoxItem = new List<ListBoxItem>();
        List<DockPanel> dockpanellist = new List<DockPanel>();
        /// <summary>
        /// Live push subscriptions, replaced as a whole in DoSubScribe and emptied in
        /// STStopDataFeed.
        /// </summary>
        List<Weldalio.Core.Protocols.DataPushJob> RealtimePushSecuritiesJobs = new List<Weldalio.Core.Protocols.DataPushJob>();
        /// <summary>
        /// Maps each security to all tags showing it; cleared and rebuilt for each changed reply.
        /// </summary>
        ConcurrentDictionary<Weldalio.Core.Security, List<SecurityTag>> RecommendSecuritiesRisePercent = new ConcurrentDictionary<Weldalio.Core.Security, List<SecurityTag>>();
        /// <summary>
        /// Every tag built for the current reply, in parse order. RepliedDoUi scans it to assign
        /// resolved securities.
        /// </summary>
        List<SecurityTag> SecurityTagList = new List<SecurityTag>();


        System.Windows.Controls.ScrollViewer scrollViewer = new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
        };
        System.Windows.Controls.DockPanel panel = new System.Windows.Controls.DockPanel();
        System.Windows.Controls.DockPanel Title = new System.Windows.Controls.DockPanel
        {
            LastChildFill = false
        };
        System.Windows.Controls.ListBox listBox = new System.Windows.Controls.ListBox();
        System.Windows.Controls.Label Date = new System.Windows.Controls.Label();
        /// <summary>
        /// Date last written to the header. Its default value means the first parsed entry normally
        /// sets the header.
        /// </summary>
        DateTime showdate;
    }

}
