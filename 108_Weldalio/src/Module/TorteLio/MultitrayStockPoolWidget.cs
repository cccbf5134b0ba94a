/*
 * Shows an embedded security grid, with a loading panel and an empty-result panel stacked over it
 * in one grid cell. StartDataFeed and MarketChanged call DoRequestNew, which fills the grid from a
 * data-center stock query. If the first reply is empty, a one-shot 3-second dispatcherTimer
 * retries once. A later empty reply, or any exception, shows the empty-result panel instead.
 * CreateDefaultLayout has to run before any request, because it creates PoolWidget and attaches
 * the retry timer's handler. is_first_request is shared by both request methods, so only one retry
 * happens over the widget's lifetime.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Actions;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk.Widgets.CustomePanel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Module.TorteLio
{
    public class MultitrayStockPoolWidget : Widget
    {

        private Widget PoolWidget;
        /// <summary>
        /// Holds the field rows last built by CalcData from the codevalue reply. It is assigned
        /// together with the grid's StockPoolData.
        /// </summary>
        private RealtimeReplyData calcdata;

        /// <summary>
        /// Always reads false, and the setter discards any value.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { } }


        /// <summary>
        /// Periodic timer that StartDataFeed and MarketChanged restart and StopDataFeed stops. Its
        /// Tick goes to HandlerRequestTick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer RequestTimer = new System.Windows.Threading.DispatcherTimer();


        private Label CountLabel = new Label
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(0, 1, 0, 0)
        };

        /// <summary>
        /// Starts collapsed and is shown in place of the grid when a reply has no rows or a request
        /// throws.
        /// </summary>
        private DockPanel NoResultTipDoc = new DockPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            LastChildFill = true,
            Visibility = Visibility.Collapsed
        };

        /// <summary>
        /// Starts visible so the spinner covers the grid until DoRequestNew reaches a final
        /// outcome. It stays visible during the first-empty retry.
        /// </summary>
        private DockPanel LodeingTipDoc = new DockPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            LastChildFill = true
        };

        private LoadingTip loading_tip = new LoadingTip
        {
            Height = 100,
            Width = 280,
            VerticalAlignment = VerticalAlignment.Center,
        };


        private Label CountSubLabelTitle = new Label
        {
            Content = "选出股票",
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(2, 0, 0, 0),
            Padding = new Thickness(4, 4, 2, 4),
            BorderThickness = new Thickness(1, 1, 0, 0)
        };
        private Label CountSubLabelEnd = new Label
        {
            Content = "只",
            VerticalContentAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(0, 1, 1, 0)
        };


        public MultitrayStockPoolWidget(ViewableModule parent_module) : base(parent_module)
        {

            // TimeSpan(days, hours, minutes, seconds) with (0, 0, 10, 0) gives a ten-minute
            // interval.
            RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            RequestTimer.Tick += new EventHandler(HandlerRequestTick);
        }

        public class MultitrayStockPoolData
        {
            public List<Poolitem> result = new List<Poolitem>();

            /// <summary>
            /// Sorts by ctime descending, then keeps the first item per Stock using PoolComparer,
            /// so each code keeps its largest ctime. For example, A@"2" and A@"1" leave only A@"2".
            /// ctime is compared as a string, so the result is only chronological if the strings
            /// sort that way.
            /// </summary>
            public void Disinct()
            {
                result = result.OrderByDescending(re => re.ctime).ToList();
                result = result.Distinct(new PoolComparer()).ToList();
            }
        }

        /// <summary>
        /// Pairs two items per code. The codevalue path fills only ResumeBrandDate.
        /// </summary>
        public class DataItem
        {
            public MultitrayStockPoolItem StopBrandDate;
            public MultitrayStockPoolItem ResumeBrandDate;
        }

        public class MultitrayStockPoolItem
        {
            public string MessageData;
            public string OwnIndustry;
            public string ResumptionRisePectage;
        }


        /// <summary>
        /// Cleared on the first empty or not-cached reply and never set again, so at most one
        /// delayed retry is ever scheduled.
        /// </summary>
        private bool is_first_request = true;

        public override WidgetLayout CreateDefaultLayout()
        {
            var container = new WidgetLayout();

            var doc_main = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            var header = new Label() { Content = "利用人工智能技术分析公告，自动筛选出近日复牌的股票。", Padding = new Thickness(15, 10, 0, 10) };

            var emptyResult = new Image()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                MaxHeight = 200,
                Width =150,
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/no_result.png"))
            };

            var noResultMsg = new Label()
            {
                Content = "暂无相关选股结果!" ,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center

            };
            // Both children dock at the top, so the image sits above the message text.
            NoResultTipDoc.AddChild(emptyResult, Dock.Top);
            NoResultTipDoc.AddChild(noResultMsg, Dock.Top);

            LodeingTipDoc.AddChild(loading_tip, Dock.Top);

            this.CountSubLabelTitle.SetBorderBrushKey(BrushKeys.ContainerBorder);
            this.CountLabel.SetBorderBrushKey(BrushKeys.ContainerBorder);
            this.CountSubLabelEnd.SetBorderBrushKey(BrushKeys.ContainerBorder);



            // The count row starts collapsed. CountLabel is still updated by the codevalue path,
            // so showing this row later would display the count.
            var doc_countsub = new DockPanel
            {
                Visibility = Visibility.Collapsed
            };
            doc_countsub.AddChild(CountSubLabelTitle, Dock.Left);
            doc_countsub.AddChild(CountLabel, Dock.Left);
            doc_countsub.AddChild(CountSubLabelEnd, Dock.Left);

            // The grid comes from the security-grid module, and each "as" cast yields null if the
            // widget lacks that interface, which would throw. The second weldalio_func assignment
            // replaces the first, so the grid ends with all five flags.
            PoolWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (PoolWidget as IBlockSettable).block = Blocks.MultitrayStock_pool;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.f_dde_read_ndx | weldalio_function.f_realtime | weldalio_function.f_dde_rtd;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.f_dde_read_ndx | weldalio_function.f_realtime | weldalio_function.f_dde_rtd | weldalio_function.f_modifier_http_tab | weldalio_function.f_push;
            (PoolWidget as IBoardTypeSettable).SetBoardType(board_type.custom_set_unlimited_count);
            PoolWidget.CastGroup = WidgetGroups.InLayout;
            PoolWidget.Margin = new Thickness(2, 0, 0, 2);
            PoolWidget.Name = "复牌股票池";
            PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);

            // The handler stops the timer before requesting, so each Start yields exactly one
            // retry three seconds later. It must be attached here, before any DoRequestNew can
            // call Start.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3); //3s
            dispatcherTimer.Tick += (sender, e) =>
            {
                dispatcherTimer.Stop();
                DoRequestNew();
            };

            doc_main.AddChild(header, Dock.Top);
            doc_main.AddChild(doc_countsub, Dock.Top);

            Grid doc_table = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            // Children in one Grid cell overlap, and later ones draw on top. Visibility toggles on
            // the two tip panels decide whether the grid shows through.
            doc_table.Children.Add(PoolWidget);
            doc_table.Children.Add(LodeingTipDoc);
            doc_table.Children.Add(NoResultTipDoc);

            doc_main.AddChild(doc_table, Dock.Top);
            NoResultTipDoc.Visibility = Visibility.Collapsed;


            container.Content = doc_main;

            return container;
        }

        void HandlerRequestTick(object sender, EventArgs e)
        {
        }

        async private void DoRequestNotUse()
        {
            // The reply's codevalue holds one array per security. Its first element becomes the
            // dictionary key and its last element becomes MessageData.
            string s = await Globals.HttpGetStringAsync("http://btx.10jqka.com.cn/?querykey=近日复牌股票&market=USHA,USZA,USHT&id=1600");
            try
            {
                JObject jsonStock = JObject.Parse(s);
                JToken jcodevalue = jsonStock["codevalue"]; //股票信息
                try
                {
                    // A reply flagged as not cached on the first request defers to the 3-second
                    // retry instead of being shown. A missing or malformed notcached field throws,
                    // the inner catch swallows it, and parsing continues.
                    if (jsonStock["notcached"].Children().First().Value<string>() == "1" && is_first_request)
                    {
                        is_first_request = false;
                        dispatcherTimer.Start();
                        return;
                    }
                }
                catch { }
                Dictionary<string, MultitrayStockPoolItem> jObjKeys = new Dictionary<string, MultitrayStockPoolItem>();
                foreach (JToken js in jcodevalue.Children())
                {
                    // Assigning by key means a repeated code overwrites the earlier entry, so the
                    // last one wins.
                    jObjKeys[js.First.Value<string>()] = new MultitrayStockPoolItem()
                    {
                        MessageData = js.Last.Value<string>(),
                    };
                }
                var  result= new Dictionary<string, DataItem>();
                foreach (var js in jObjKeys)
                {
                    result[js.Key] = new DataItem()
                    {
                        ResumeBrandDate = js.Value,
                    };
                };
                // No codes means the grid is hidden and the empty-result panel shown. Nothing else
                // is requested.
                if (result.Count == 0)
                {
                    NoResultTipDoc.Visibility = Visibility.Visible;
                    PoolWidget.Visibility = Visibility.Collapsed;
                    return;
                }

                NoResultTipDoc.Visibility = Visibility.Collapsed;
                PoolWidget.Visibility = Visibility.Visible;

                // The codes are resolved to Security objects through the data center. The count
                // shows how many resolved, which can differ from result.Count.
                var lsr = new SearchLikeSecurityReplyData(await DataCenter.RequestFuzzySecurityV2(result.Keys));
                this.CountLabel.Content = lsr.securities.Count;
                (PoolWidget as ILocalSecuritiesSettable).local_securities = lsr.securities;

                // Field rows are built only for resolved securities whose code appears in
                // jObjKeys.
                calcdata = CalcData(lsr.securities, jObjKeys);
                (PoolWidget as ISetStockPoolDataSettable).StockPoolData = calcdata;

            }
            catch (Exception exception)
            {
            }
        }


        async private void DoRequestNew()
        {
            try
            {
                // The reply is wrapped so that data.data lists the returned securities. Any
                // failure from the request or the wrapping lands in the outer catch.
                var data = new WencaiSelectedSecuritiesReplyData(await DataCenter.RequestWencaiStocksV2("近日复牌股票上市天数大于3天"));
                if (data.data.Count <= 0)
                {
                    try
                    {
                      
                        // The first empty reply keeps the loading panel up and schedules one retry
                        // through dispatcherTimer.
                        if (is_first_request)
                        {
                            is_first_request = false;
                            dispatcherTimer.Start();
                            return;
                        }
                        // A second empty reply ends loading and swaps the grid for the
                        // empty-result panel.
                        this.LodeingTipDoc.Visibility = Visibility.Collapsed;
                     
                        NoResultTipDoc.Visibility = Visibility.Visible;

                        PoolWidget.Visibility = Visibility.Collapsed;
                        return;
                    }
                    catch
                    {
                        return;
                    }

                }
                (PoolWidget as ILocalSecuritiesSettable).local_securities = data.data;
                // Rows were found, so the grid is shown with both tip panels hidden.
                this.LodeingTipDoc.Visibility = Visibility.Collapsed;
                NoResultTipDoc.Visibility = Visibility.Collapsed;
                PoolWidget.Visibility = Visibility.Visible;
            }
            catch
            {
                // Any exception gets the same display as an empty result: loading hidden and the
                // no-result panel shown.
                this.LodeingTipDoc.Visibility = Visibility.Collapsed;
                NoResultTipDoc.Visibility = Visibility.Visible;
                PoolWidget.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Field initializers run before the constructor whatever their position, so this timer
        /// exists by the time CreateDefaultLayout attaches its handler.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        public override void MarketChanged(string market)
        {
            // Requests at once, then Stop followed by Start restarts the ten-minute countdown from
            // now rather than keeping the old schedule.
            RequestTimer.Stop();
            DoRequestNew();
            RequestTimer.Start();

        }

        public string CombineCodeString(List<string> CodeList)
        {
            string str = string.Empty;

            // Joins with commas and no trailing separator. ["a","b","c"] gives "a,b,c", and an
            // empty list gives an empty string.
            for (int i = 0; i < CodeList.Count; i++)
            {
                if (i != CodeList.Count - 1)
                {
                    str = str + CodeList[i] + ",";
                }
                else
                {
                    str = str + CodeList[i];
                }
            }

            return str;
        }

        public override void StartDataFeed()
        {
            RequestTimer.Stop();
            DoRequestNew();
            RequestTimer.Start();
        }

        public Dictionary<string, MultitrayStockPoolItem> CombineJObject(Dictionary<string, MultitrayStockPoolItem> ResumeJObject, Dictionary<string, MultitrayStockPoolItem> StopJObject)
        {

            Dictionary<string, MultitrayStockPoolItem> combineItem = new Dictionary<string, MultitrayStockPoolItem>();

            // Keeps a resume entry only when the same code exists in StopJObject with a numeric
            // MessageData smaller than the resume value. For example, stop "5" and resume "8" is
            // kept, stop "9" and resume "8" is dropped, and stop "-" is dropped.
            foreach (KeyValuePair<string, MultitrayStockPoolItem> item in ResumeJObject)
            {
                // The && short-circuit skips parsing when the stop value is "-". Any other
                // non-numeric MessageData on either side makes Convert.ToInt32 throw
                // FormatException.
                if (StopJObject.Keys.Contains(item.Key) && StopJObject[item.Key].MessageData != "-"
                    && Convert.ToInt32(StopJObject[item.Key].MessageData) < Convert.ToInt32(item.Value.MessageData))
                {
                    combineItem[item.Key] = item.Value;
                }
            }
            return combineItem;
        }
        public override void StopDataFeed()
        {
            // Only the periodic timer is stopped. A pending one-shot retry on dispatcherTimer can
            // still fire.
            RequestTimer.Stop();
        }


        private RealtimeReplyData CalcData(List<Security> securities, Dictionary<string, MultitrayStockPoolItem> pooldata)
        {
            var rt_datas = new Dictionary<Security, Dictionary<Field, FieldValue>>();

            foreach (Security sec in securities)
            {
                // On a miss, FirstOrDefault on a dictionary returns a default pair whose Key is
                // null, so the key comparison below filters out unmatched securities.
                var item = pooldata.FirstOrDefault(i => i.Key == sec.Code.ToString());

                if (item.Key == sec.Code.ToString())
                {
                    // Each matched security gets two string fields. Securities without a pool
                    // entry get no row at all.
                    var datas = new Dictionary<Field, FieldValue>
                    {
                        [new QuoteField(900007u, "", FieldDataType.String)] = new FieldValue(item.Value.MessageData),
                        [new QuoteField(900006u, "", FieldDataType.String)] = new FieldValue(item.Value.ResumptionRisePectage),
                    };
                    rt_datas[sec] = datas;
                }
            }

            return new RealtimeReplyData(rt_datas);
        }

    }
}
