/*
 * Shows an AI-screened stock pool inside an embedded security grid, under a tip line, a count row
 * and a no-result panel. StartDataFeed and MarketChanged call DoRequest. DoRequest sends an HTTP
 * query, reads its "codevalue" JSON into a code-to-value map, then sends a second request that
 * resolves those codes into securities. The second reply sets the count label, the grid's
 * securities and the per-security values built by CalcData. DoRequest uses PoolWidget, so
 * CreateDefaultLayout must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Threading;
using System.Windows.Controls;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using SearchLikeSecurityReplyData = Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;

namespace Module.TorteLio
{
    /// <summary>
    /// Holds the refresh timer and the labels that are shared between layout building and the
    /// request callbacks.
    /// </summary>
    public class AchievementExpectedIncreaselPoolWidget : Widget
    {
        private Widget PoolWidget;
        
        private DispatcherTimer RequestTimer = new DispatcherTimer();
        private Label CountLabel = new Label() { VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0, 1, 0, 0) };
        private DockPanel NoResultTipDoc = new DockPanel() { VerticalAlignment = VerticalAlignment.Center, Visibility = System.Windows.Visibility.Collapsed };
        private Label CountSubLabelTitle = new Label() { Content = "选出股票", VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0), Padding = new Thickness(4, 4, 2, 4), BorderThickness = new Thickness(1, 1, 0, 0) };
        private Label CountSubLabelEnd = new Label() { Content = "只", VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0, 1, 1, 0) };
        

        public AchievementExpectedIncreaselPoolWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // The TimeSpan arguments are days, hours, minutes and seconds, so the interval is 10
            // minutes.
            RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            RequestTimer.Tick += HandlerRequestTick;
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout res = new WidgetLayout();

            DockPanel content = new DockPanel();

            Label tip_lbl = new Label() { Content = "业绩预增股票池，利用人工智能技术分析公告，自动筛选出近20个交易日出现业绩预增的股票。", Padding = new Thickness(15,10,0,10) };
            CountSubLabelTitle.SetBorderBrushKey("Brush.ContainerBorder");
            CountLabel.SetBorderBrushKey("Brush.ContainerBorder");

            CountSubLabelEnd.SetBorderBrushKey("Brush.ContainerBorder");

            var count_panel = new DockPanel() { Visibility = System.Windows.Visibility.Collapsed };

            Image pic = new Image() {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Height = 200,
                Width = 150,
                Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/no_result.png"))
            };
            Label lb = new Label() { Content = "暂无相关选股结果!", HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            NoResultTipDoc.AddChild(pic, System.Windows.Controls.Dock.Top);
            NoResultTipDoc.AddChild(lb,  System.Windows.Controls.Dock.Top);
            

            count_panel.AddChild(CountSubLabelTitle, Dock.Left);
            count_panel.AddChild(CountLabel        , Dock.Left);
            count_panel.AddChild(CountSubLabelEnd  , Dock.Left);
            
            

            // The grid comes from the host module, and the casts that follow assume it implements
            // each settable interface; a missing one gives null and a NullReferenceException.
            PoolWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (PoolWidget as IBlockSettable).block = Blocks.AchievementStock_pool;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.HF_AchievementProfitUpList;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.HF_AchievementProfitInfo;
            (PoolWidget as IBoardTypeSettable).SetBoardType(board_type.THIRD_PARTY);
            
            PoolWidget.CastGroup = WidgetGroups.InLayout;
            PoolWidget.Margin = new Thickness(2, 0, 0, 2);
            PoolWidget.Name = "业绩预增股票池";
            PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);

            content.AddChild(tip_lbl,     Dock.Top);
            content.AddChild(count_panel, Dock.Top);
            content.AddChild(NoResultTipDoc, Dock.Top);
            content.AddChild(PoolWidget, Dock.Top);
            res.Content = content;

            return res;
        }

        private void HandlerRequestTick(object sender, EventArgs e)
        {
            
        }

        private void DoRequest()
        {
            string url = "http://btx.10jqka.com.cn/?querykey=预告净利润变动排名前20且业绩预增&market=USHA,USZA,USHT&id=1600";
            http_RequestArgs arg = new http_RequestArgs(url); // 调iwencai deep learning 技术接口， 获取代码列表
            // Runs when the first reply arrives; the second request is sent from inside it, so the
            // two lookups always happen in sequence.
            DataService.Current.Provider.SendRequest(arg).DoneUI((Requestor r, ReplyData data) =>
            {
                try
                {
                    string s = (data as http_ReplyData).data;
                    GC_Timer_Instance.GetInstance().AddNewRequest(r);
                    // Each child of "codevalue" is read as a pair: its first token becomes the
                    // stock code and its last token the value shown in the grid.
                    var codevalue = JObject.Parse(s)["codevalue"];
                    
                    Dictionary<string, string> jObjKeys = new Dictionary<string, string>();
                    foreach (var item in codevalue.Children())
                    {
                        // The indexer overwrites, so a code that appears twice keeps only its last
                        // value.
                        jObjKeys[item.First.Value<string>()] = item.Last.Value<string>();
                    }
                    List<string> stock_list = new List<string>();
                    foreach (var pair in jObjKeys)
                    {
                        stock_list.Add(pair.Key);
                    }

                    // Sends only the codes; the values stay in jObjKeys and are joined back to the
                    // securities by CalcData.
                    SearchLikeSecurityRequestArgs arg1 = new SearchLikeSecurityRequestArgs(stock_list); // 股票代码去hevo匹配名字
                    DataService.Current.Provider.SendRequest(arg1).DoneUI((Requestor __, ReplyData listdata) =>
                    {
                        var result2 = listdata as SearchLikeSecurityReplyData;
                        GC_Timer_Instance.GetInstance().AddNewRequest(__);
                        // Counts the securities that came back, which can be fewer than the codes
                        // sent if some failed to match.
                        CountLabel.Content = result2.securities.Count();
                        (PoolWidget as ILocalSecuritiesSettable).local_securities = result2.securities;
                        // constuct the result
                        var result3 = CalcData(result2.securities, jObjKeys);
                        (PoolWidget as ISetStockPoolDataSettable).StockPoolData = result3;
                    });
                }
                catch (Exception e)
                {
                    // Parse or cast failures in the first reply are shown to the user instead of
                    // being thrown.
                    MessageBox.Show(e.Message);
                }
            });
        }

        public override void MarketChanged(string market)
        {
            // The timer is stopped before the request and restarted after it, so the next
            // 10-minute interval is measured from this refresh.
            RequestTimer.Stop();
            // 增加请求
            DoRequest();
            RequestTimer.Start();
        }

        public override void StartDataFeed()
        {
                // Uses the same stop, request and restart order as MarketChanged.
                RequestTimer.Stop();
                // 增加请求
                DoRequest();
                RequestTimer.Start();
        }

        /// <summary>
        /// Joins the codes with commas and no trailing comma, e.g. ["A","B","C"] becomes "A,B,C";
        /// an empty list gives an empty string.
        /// </summary>
        public string CombineCodeString(List<string> CodeList)
        {
            string res = string.Empty;
            for (int i = 0; i < CodeList.Count; i++)
            {
                if (i != CodeList.Count - 1)
                {
                    res += CodeList[i] + ",";
                }
                else 
                {
                    res += CodeList[i];
                }
            }
            return res;
        }

        public override void StopDataFeed()
        {
            RequestTimer.Stop();
        }

        /// <summary>
        /// Builds one field map per security that has a matching code; securities with no entry in
        /// pooldata are left out of the reply.
        /// </summary>
        private RealtimeReplyData CalcData(List<Security> securities, Dictionary<string, string> pooldata)
        {
            Dictionary<Security, Dictionary<Field, FieldValue>> data = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (Security sec in securities)
            {
                // When no key matches, FirstOrDefault returns a default pair whose Key is null, so
                // the check below fails and the security is skipped.
                var rightpair = pooldata.FirstOrDefault(i => i.Key == sec.Code.ToString());
                if (rightpair.Key == sec.Code.ToString()) 
                {
                    var temp = new Dictionary<Field, FieldValue>();
                    temp[QuoteField.FromID(900005)] = new FieldValue(rightpair.Value); // 业绩预告
                    data[sec] = temp;
                }
            }
            return new RealtimeReplyData(data);
        }

        public class MultitrayStockPoolData
        {
            public List<Poolitem> result = new List<Poolitem>();
            public MultitrayStockPoolData() { }

            /// <summary>
            /// Sorting by ctime newest first before Distinct means that, for items PoolComparer
            /// treats as equal, the one kept is the most recent, because Distinct keeps the first
            /// occurrence.
            /// </summary>
            public void Disinct()
            {
                result = result.OrderByDescending(re => re.ctime).ToList();
                result = result.Distinct(new PoolComparer()).ToList();
            }
        }
    }
}
