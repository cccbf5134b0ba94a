/*
 * Builds a panel that lists recently resumed stocks in a security grid, with a description label,
 * a count strip that starts collapsed, and a loading tip and no-result tip stacked over the grid.
 * StartDataFeed and MarketChanged call DoRequestNew and restart a ten-minute timer whose tick
 * handler does nothing. DoRequestNew sends a selection query and switches which overlay is
 * visible. On the first empty reply it schedules one retry after three seconds, using the shared
 * is_first_request flag. PoolWidget and the retry timer's handler are set up only in
 * CreateDefaultLayout, so the reply handlers depend on it having run first.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using SearchLikeSecurityReplyData = Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;
using WencaiSelectedSecuritiesReplyData = Weldalio.Sdk.Quotes.WencaiSelectedSecuritiesReplyData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;

namespace Module.TorteLio
{
    public class MultitrayStockPoolWidget : Widget
    {
        /// <summary>
        /// Security-grid widget created in CreateDefaultLayout; it stays null until then, and every
        /// reply handler reads it.
        /// </summary>
        private Widget PoolWidget;
        /// <summary>
        /// Holds the latest CalcData result from the JSON path so the same value can be read again
        /// after it is pushed to the grid.
        /// </summary>
        private RealtimeReplyData calcdata;
        /// <summary>
        /// Ten-minute timer restarted by StartDataFeed and MarketChanged and stopped by
        /// StopDataFeed; its Tick handler has an empty body.
        /// </summary>
        DispatcherTimer RequestTimer = new DispatcherTimer();
        /// <summary>
        /// Receives the number of securities found in the JSON path; the strip that holds it is
        /// collapsed when the layout is built.
        /// </summary>
        private Label CountLabel = new Label()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(0, 1, 0, 0),
        };
        /// <summary>
        /// Starts collapsed and is shown only when a request yields nothing on the second try or
        /// fails while being sent, with the grid collapsed at the same time.
        /// </summary>
        private DockPanel NoResultTipDoc = new DockPanel { VerticalAlignment = VerticalAlignment.Center, LastChildFill = true, Visibility = Visibility.Collapsed };
        /// <summary>
        /// Visible from the start, so the loading tip covers the grid until DoRequestNew finishes
        /// or gives up; the retry path leaves it showing.
        /// </summary>
        private DockPanel LodeingTipDoc = new DockPanel { VerticalAlignment = VerticalAlignment.Center, LastChildFill = true };
        private LoadingTip loading_tip = new LoadingTip { Height = 100, Width = 280, VerticalAlignment = VerticalAlignment.Center };
        private Label CountSubLabelTitle = new Label()
        {
            Content = "选出股票",
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(2, 0, 0, 0),
            Padding = new Thickness(4, 4, 2, 4),
            BorderThickness = new Thickness(1, 1, 0, 0)
        };
        private Label CountSubLabelEnd = new Label()
        {
            Content = "只",
            VerticalContentAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(0, 1, 1, 0)
        };
        Requestor security_list_requestor;
        /// <summary>
        /// True only until the first empty or not-cached reply. It allows exactly one delayed retry
        /// and is never set back to true, so later empty replies, even after a market change, go
        /// straight to the no-result tip.
        /// </summary>
        private bool is_first_request = true;
        /// <summary>
        /// One-shot retry timer; its interval and Tick handler are set in CreateDefaultLayout, not
        /// here.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        public MultitrayStockPoolWidget(ViewableModule parent_module) : base(parent_module)
        {
            // TimeSpan(days, hours, minutes, seconds), so 0,0,10,0 is ten minutes.
            this.RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            this.RequestTimer.Tick += new EventHandler(HandlerRequestTick);
        }
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            DockPanel mainDoc = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            var grid = new System.Windows.Controls.Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            Label label = new Label
            {
                Content = "利用人工智能技术分析公告，自动筛选出近日复牌的股票。",
                Padding = new Thickness(15, 10, 0, 10),
            };
            // The path is built from the application base directory, so res/no_result.png must sit
            // beside the executable for the image to load.
            var image = new Image { Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/no_result.png")), VerticalAlignment = VerticalAlignment.Center,HorizontalAlignment = HorizontalAlignment.Center, MaxHeight = 200,Width = 150 };
            Label no_result_label = new Label() { Content = "暂无相关选股结果!",HorizontalAlignment = HorizontalAlignment.Center,VerticalAlignment = VerticalAlignment.Center,};
            NoResultTipDoc.AddChild(image, Dock.Top);
            NoResultTipDoc.AddChild(no_result_label, Dock.Top);
            LodeingTipDoc.AddChild(loading_tip, Dock.Top);            
            this.CountSubLabelTitle.SetBorderBrushKey("Brush.ContainerBorder");
            this.CountLabel.SetBorderBrushKey("Brush.ContainerBorder");
            this.CountSubLabelEnd.SetBorderBrushKey("Brush.ContainerBorder");
            DockPanel CountSubLabelDockPanel = new DockPanel()
            {
                Visibility = Visibility.Collapsed,
            };
            CountSubLabelDockPanel.AddChild(CountSubLabelTitle, Dock.Left);
            CountSubLabelDockPanel.AddChild(this.CountLabel, Dock.Left);
            CountSubLabelDockPanel.AddChild(this.CountSubLabelEnd, Dock.Left);
            // The casts below use "as"; if the created widget lacks one of these interfaces, the
            // cast gives null and the member access throws.
            this.PoolWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (PoolWidget as IBlockSettable).block = Blocks.MultitrayStock_pool;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.open;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.hot_keys; (PoolWidget as IBoardTypeSettable).SetBoardType(board_type.market_c);
            this.PoolWidget.CastGroup = WidgetGroups.InLayout; 
            this.PoolWidget.Margin = new Thickness(2, 0, 0, 2); 
            this.PoolWidget.Name = "复牌股票池";
            this.PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);
            // Three seconds between an empty first reply and the retry.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            // The handler stops the timer before requesting, so each Start produces exactly one
            // retry.
            dispatcherTimer.Tick += (sender, e) => {
                dispatcherTimer.Stop();
                DoRequestNew();
            };
            // All three children share the grid's single cell and overlap; the Visibility toggles
            // in the reply handlers decide which one shows.
            grid.Children.Add(PoolWidget);
            grid.Children.Add(LodeingTipDoc);
            grid.Children.Add(NoResultTipDoc);
            mainDoc.AddChild(label, Dock.Top);
            mainDoc.AddChild(CountSubLabelDockPanel, Dock.Top);
            mainDoc.AddChild(grid, Dock.Top);
            NoResultTipDoc.Visibility = Visibility.Collapsed;
            layout.Content = mainDoc;
            return layout;
        }
        /// <summary>
        /// Empty body: ticks of the ten-minute timer trigger no request.
        /// </summary>
        private void HandlerRequestTick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 请求1600
        /// </summary>
        private void DoRequestNotUse()
        {
            // Fixed query that names the selection, the markets and an id in the query string.
            http_RequestArgs req = new http_RequestArgs("http://pool.example/?querykey=近日复牌股票&market=USHA,USZA,USHT&id=1600");
            DataService.Current.Provider.SendRequest(req).DoneUI((e, data) => {
                try
                {
                    var tmp_res = (data as http_ReplyData).data;
                    // Each finished request is passed to GC_Timer_Instance; every reply handler in
                    // this class does the same.
                    GC_Timer_Instance.GetInstance().AddNewRequest(e);
                    JObject jo = JObject.Parse(tmp_res);
                    // Each child of "codevalue" is read as a pair: its first value is the stock
                    // code and its last is the message text.
                    var avoid_code = jo["codevalue"];
                    try
                    {
                        // If "notcached" starts with "1" on the first request, one retry is
                        // scheduled and the handler returns without touching the UI. A missing key
                        // throws inside this inner try, and that exception is caught so parsing
                        // continues.
                        if (jo["notcached"].Children().First().Value<string>() == "1" && is_first_request)
                        {
                            is_first_request = false;
                            dispatcherTimer.Start();
                            return;
                        }
                    }
                    catch
                    {

                    }
                    // If a code appears twice, the later entry overwrites the earlier one.
                    Dictionary<string, MultitrayStockPoolItem> jObjKeys = new Dictionary<string, MultitrayStockPoolItem>();
                    foreach (var item in avoid_code.Children())
                    {
                        jObjKeys[item.First.Value<string>()] = new MultitrayStockPoolItem() { MessageData = item.Last.Value<string>() };
                    }
                    // Each entry is wrapped as ResumeBrandDate only, so StopBrandDate stays null.
                    // DataJobj always has as many keys as jObjKeys.
                    Dictionary<string, DataItem> DataJobj = new Dictionary<string, DataItem>();
                    foreach (var item in jObjKeys)
                    {
                        DataJobj[item.Key] = new DataItem { ResumeBrandDate = item.Value, };
                    }
                    // With no codes, the no-result tip replaces the grid. This branch leaves the
                    // loading tip's visibility unchanged.
                    if (DataJobj.Count == 0)
                    {
                        NoResultTipDoc.Visibility = Visibility.Visible;
                        PoolWidget.Visibility = Visibility.Collapsed;
                        return;
                    }
                    NoResultTipDoc.Visibility = Visibility.Collapsed;
                    PoolWidget.Visibility = Visibility.Visible;
                    // Looks up the securities for the collected codes; the nested reply fills the
                    // count, the grid's list and the extra fields.
                    SearchLikeSecurityRequestArgs req_sec = new SearchLikeSecurityRequestArgs(DataJobj.Keys.ToList());
                    DataService.Current.Provider.SendRequest(req_sec).DoneUI((__, listdata) =>
                    {
                        var tmp_q = listdata as SearchLikeSecurityReplyData;
                        GC_Timer_Instance.GetInstance().AddNewRequest(__);
                       
                        // Counts the securities returned by the lookup, which can be fewer than
                        // the codes that were sent.
                        CountLabel.Content = tmp_q.securities.Count();
                       (PoolWidget as ILocalSecuritiesSettable).local_securities = tmp_q.securities;                        
                        // CalcData attaches per-stock values only to securities whose code is a
                        // key in jObjKeys.
                        calcdata = CalcData(tmp_q.securities, jObjKeys);
                        (PoolWidget as ISetStockPoolDataSettable).StockPoolData = calcdata;

                    });
                }
                catch (Exception)
                {

                }
            });
        }       
        private void DoRequestNew()
        {
            try
            {
                // Sends a natural-language selection query; the reply's data list holds the
                // selected securities directly, so no second lookup is made.
                WencaiSelectedRequestArgs req = new WencaiSelectedRequestArgs("近日复牌股票上市天数大于3天");
                security_list_requestor = DataService.Current.Provider.SendRequest(req);
                security_list_requestor.DoneUI((e, data) =>
                {
                    var tmp_res = data as WencaiSelectedSecuritiesReplyData;
                    GC_Timer_Instance.GetInstance().AddNewRequest(e);
                    // Trace: first StartDataFeed gets an empty list, so is_first_request becomes
                    // false and the retry timer starts while the loading tip stays. Three seconds
                    // later DoRequestNew runs again, and if the list is still empty the no-result
                    // tip replaces the grid.
                    if (tmp_res.data.Count <= 0)
                    {
                        try
                        {
                            if (is_first_request)
                            {
                                is_first_request = false;
                                dispatcherTimer.Start();
                                return;
                            }
                            LodeingTipDoc.Visibility = Visibility.Collapsed;
                            NoResultTipDoc.Visibility = Visibility.Visible;
                            PoolWidget.Visibility = Visibility.Collapsed;
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        (PoolWidget as ILocalSecuritiesSettable).local_securities = tmp_res.data;
                        // A non-empty list hides both tips and shows the grid; CountLabel is not
                        // updated on this path.
                        LodeingTipDoc.Visibility = Visibility.Collapsed;
                        NoResultTipDoc.Visibility = Visibility.Collapsed;
                        PoolWidget.Visibility = Visibility.Visible;
                    }
                });
            }
            catch
            {
                // Reached when building or sending the request throws; the no-result tip is shown
                // instead of the grid.
                LodeingTipDoc.Visibility = Visibility.Collapsed;
                NoResultTipDoc.Visibility = Visibility.Visible;
                PoolWidget.Visibility = Visibility.Collapsed;
            }
            
        }
        /// <summary>
        /// Stopping before requesting and starting afterwards makes the ten-minute interval count
        /// from this request.
        /// </summary>
        public override void MarketChanged(string market)
        {
            RequestTimer.Stop();
            DoRequestNew();
            RequestTimer.Start();
        }
        /// <summary>
        /// 拼接股票代码
        /// </summary>
        /// <param name="CodeList">股票代码的List</param>
        /// <returns>股票代码 , 分割后的string</returns>
        public string CombineCodeString(List<string> CodeList)
        {
            // Joins the codes with commas and no trailing comma: ["600000","000001"] gives
            // "600000,000001", one code gives that code alone, and an empty list gives
            // string.Empty.
            string Final = string.Empty;
            for (int i = 0; i < CodeList.Count; i++)
            {
                if (i != CodeList.Count - 1)
                {
                    Final += CodeList[i] + ",";
                }
                else
                {
                    Final += CodeList[i];
                }
            }
            return Final;
        }
        /// <summary>
        /// Same sequence as MarketChanged: an immediate request, then the ten-minute timer
        /// restarts.
        /// </summary>
        public override void StartDataFeed()
        {
            RequestTimer.Stop();
            DoRequestNew();
            RequestTimer.Start();
        }
        /// <summary>
        /// 把二者Jo部分筛掉 得到最终的key值
        /// </summary>
        public Dictionary<string, MultitrayStockPoolItem> CombineJObject(Dictionary<string, MultitrayStockPoolItem> ResumeJObject, Dictionary<string, MultitrayStockPoolItem> StopJObject)
        {
            // Keeps a resume entry only if its key also exists in StopJObject, the stop value is
            // not "-", and the stop number is below the resume number. Example: resume "20" with
            // stop "15" is kept; stop "-" or a missing key drops it. Convert.ToInt32 turns null
            // into 0 and throws FormatException on text that is not numeric.
            Dictionary<string, MultitrayStockPoolItem> FinalJArray = new Dictionary<string, MultitrayStockPoolItem>();
            foreach (var item in ResumeJObject)
            {
                if (StopJObject.Keys.Contains(item.Key))
                {
                    if (StopJObject[item.Key].MessageData != "-")
                    {
                        if (Convert.ToInt32(StopJObject[item.Key].MessageData) < Convert.ToInt32(item.Value.MessageData))
                        {
                            FinalJArray[item.Key] = item.Value;
                        }
                    }
                }
            }
            return FinalJArray;
        }
        public override void StopDataFeed()
        {
            // Stops only the ten-minute timer; a retry already scheduled on dispatcherTimer still
            // fires.
            RequestTimer.Stop();
        }
        private RealtimeReplyData CalcData(List<Security> securities, Dictionary<string, MultitrayStockPoolItem> pooldata)
        {

            // For each security, the pool is scanned linearly for an entry whose key equals the
            // code's string form.
            Dictionary<Security, Dictionary<Field, FieldValue>> datas = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var sec in securities)
            {
                var keyAndValue = pooldata.FirstOrDefault(i => i.Key == sec.Code.ToString());
                // With no match, FirstOrDefault returns a default pair whose Key is null, so this
                // comparison is what confirms that a match was found.
                if (keyAndValue.Key == sec.Code.ToString())
                {
                    Dictionary<Field, FieldValue> fields = new Dictionary<Field, FieldValue>();
                    QuoteField fieldOwnIndustry = QuoteField.FromID(900007);
                    QuoteField ResumptionRisePectage = QuoteField.FromID(900006);
                    // The first field takes MessageData; the second takes ResumptionRisePectage,
                    // which the JSON path never fills, so that value is built from null there.
                    fields[fieldOwnIndustry] = new FieldValue(keyAndValue.Value.MessageData);
                    fields[ResumptionRisePectage] = new FieldValue(keyAndValue.Value.ResumptionRisePectage);
                    datas[sec] = fields;
                }
            }
            // Only securities with a matching pool entry appear in the result; the others get no
            // extra fields.
            return new RealtimeReplyData(datas);
        }
        /// <summary>
        /// Disinct sorts newest ctime first and then removes duplicates using PoolComparer.
        /// Distinct keeps the first occurrence in sequence order, so of any duplicates the one with
        /// the latest ctime survives.
        /// </summary>
        public class MultitrayStockPoolData
        {

            public List<Poolitem> result = new List<Poolitem>();
            public MultitrayStockPoolData()
            {
            }
            public void Disinct()
            {
                result = result.OrderByDescending(re => re.ctime).ToList();
                result = result.Distinct(new PoolComparer()).ToList();
            }
        }

        public class DataItem
        {
            /// <summary>
            /// Never assigned in the shown paths; only ResumeBrandDate is filled.
            /// </summary>
            public MultitrayStockPoolItem StopBrandDate;
            public MultitrayStockPoolItem ResumeBrandDate;
        }
        /// <summary>
        /// Plain string holder: MessageData carries the text paired with a code, and CombineJObject
        /// compares it as an integer.
        /// </summary>
        public class MultitrayStockPoolItem
        {
            public string MessageData;
            public string OwnIndustry;
            public string ResumptionRisePectage;
        }
    }
}
