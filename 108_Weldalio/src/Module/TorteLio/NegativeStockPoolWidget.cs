/*
 * Fetches a list of flagged stocks over HTTP and shows them in an embedded security grid with
 * per-stock string fields. DoRequest runs on StartDataFeed and MarketChanged and on each
 * ten-minute RequestTimer tick, then passes the reply to handle_requestor. The reply is parsed
 * into Poolitem records collected in a PoolData and into a parallel list of Security objects. The
 * securities go to the grid and the de-duplicated records become field rows through CalcData. A
 * failed or non-zero reply leaves whatever the grid already shows.
 */
using Weldalio.Core;
using Weldalio.Core.Actions;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Widgets.CustomePanel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Module.TorteLio
{
    public class NegativeStockPoolWidget : Widget
    {
        private Widget PoolWidget;

        public override bool isLogicSealMember { get => false; set { } }

        /// <summary>
        /// Each tick calls DoRequest, so the pool refreshes every interval while the feed runs.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer RequestTimer = new System.Windows.Threading.DispatcherTimer();
        private Label CountLabel = new Label
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(0, 1, 0, 0)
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


        public NegativeStockPoolWidget(ViewableModule parent_module) : base(parent_module)
        {

            // (0, 0, 10, 0) is days, hours, minutes, seconds, so the pool refreshes every ten
            // minutes.
            RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            RequestTimer.Tick += new EventHandler(HandlerRequestTick);
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            var container = new WidgetLayout();

            // Default LastChildFill is true, so PoolWidget, added last, fills the space below the
            // header and count row.
            var doc_main = new DockPanel();
            var header = new Label() { Content = "利空股票池，基于同花顺人工智能技术自动筛选最近有利空的股票。仅供参考，不构成投资建议", Padding = new Thickness(15, 10, 0, 10) };

            this.CountSubLabelTitle.SetBorderBrushKey(BrushKeys.ContainerBorder);
            this.CountLabel.SetBorderBrushKey(BrushKeys.ContainerBorder);
            this.CountSubLabelEnd.SetBorderBrushKey(BrushKeys.ContainerBorder);

            // The count row starts collapsed, although CountLabel is updated on every successful
            // reply.
            var doc_countsub = new DockPanel
            {
                Visibility = Visibility.Collapsed
            };
            doc_countsub.AddChild(CountSubLabelTitle, Dock.Left);
            doc_countsub.AddChild(CountLabel, Dock.Left);
            doc_countsub.AddChild(CountSubLabelEnd, Dock.Left);

            // The "as" casts yield null if the widget lacks an interface, and the call then
            // throws. The second weldalio_func assignment replaces the first, leaving five flags
            // set.
            PoolWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (PoolWidget as IBlockSettable).block = Blocks.stock_pool;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.f_dde_read_ndx | weldalio_function.f_realtime | weldalio_function.f_dde_rtd;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.f_dde_read_ndx | weldalio_function.f_realtime | weldalio_function.f_dde_rtd | weldalio_function.f_modifier_http_tab | weldalio_function.f_push;
            (PoolWidget as IBoardTypeSettable).SetBoardType(board_type.custom_tracking_and_set_unlimited_count);
            PoolWidget.CastGroup = WidgetGroups.InLayout;
            PoolWidget.Margin = new Thickness(2, 0, 0, 2);
            PoolWidget.Name = "利空股票池";
            PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);

            doc_main.AddChild(header, Dock.Top);
            doc_main.AddChild(doc_countsub, Dock.Top);
            doc_main.AddChild(PoolWidget, Dock.Top);

            container.Content = doc_main;

            return container;
        }

        void HandlerRequestTick(object sender, EventArgs e)
        {
            DoRequest();
        }

        /// <summary>
        /// Started from the UI thread, so after the await handle_requestor runs on the dispatcher
        /// and can update controls directly.
        /// </summary>
        async private void DoRequest()
        {
            string symbols = string.Empty;
            string s = await Globals.HttpGetStringAsync("http://ai.10jqka.com.cn/transfer/transfer/get?unique=1&allfields=1&level=A");
            handle_requestor(s);
        }

        private void handle_requestor(string str_reply)
        {
            try
            {
                PoolData poolData = new PoolData();
                JObject jsonStock = JObject.Parse(str_reply);
                // A missing errorcode throws inside the try, and the catch leaves the grid
                // unchanged. Only the string "0" lets rows through.
                string error = jsonStock["errorcode"].ToString();
                JToken jcodevalue = jsonStock["result"]; //股票信息
                List<Security> securities = new List<Security>();
                if (error == "0")
                {
                    // Every entry must carry all eight fields, because ToString on a missing one
                    // throws and discards the whole reply.
                    foreach (JToken js in jcodevalue)
                    {
                        string sturckCode = js["stock"].ToString();
                        string time = js["ctime"].ToString();
                        string reason = js["avoid_reason"].ToString();
                        string avoid_reason_detail = js["avoid_reason_detail"].ToString();
                        string cycle = js["avoid_cycle"].ToString();
                        string stock_name = js["stock_name"].ToString();
                        string remain_avoid_cycle = js["remain_avoid_cycle"].ToString();
                        string market = js["market"].ToString();

                        poolData.result.Add(new Poolitem(sturckCode, market, time, reason, avoid_reason_detail, cycle, stock_name, remain_avoid_cycle));
                        securities.Add(new Security(market, sturckCode));
                    }

                    // De-duplication applies only to poolData. securities keeps every raw entry,
                    // so the count and the grid list include repeated codes.
                    poolData.Disinct();
                    this.CountLabel.Content = securities.Count;
                    (PoolWidget as ILocalSecuritiesSettable).local_securities = securities;
                    // Field rows are built from the de-duplicated records, so a repeated code
                    // shows its entry with the largest ctime.
                    RealtimeReplyData calcdata = CalcData(securities, poolData);
                    (PoolWidget as ISetStockPoolDataSettable).StockPoolData = calcdata;
                }
            }
            catch (Exception exception)
            {
                return;
            }
        }

        public override void MarketChanged(string market)
        {
            // Requests at once, then Stop followed by Start restarts the ten-minute countdown.
            RequestTimer.Stop();
            DoRequest();
            RequestTimer.Start();

        }


        public override void StartDataFeed()
        {
            RequestTimer.Stop();
            DoRequest();
            RequestTimer.Start();
        }

        public override void StopDataFeed()
        {
            RequestTimer.Stop();
        }


        private RealtimeReplyData CalcData(List<Security> securities, PoolData pooldata)
        {
            List<Poolitem> dicts = pooldata.result;

            var rt_datas = new Dictionary<Security, Dictionary<Field, FieldValue>>();

            foreach (Security sec in securities)
            {
                // Find returns the first record with this code, and the market is not compared.
                // After Disinct, that record is the one with the largest ctime.
                var item = dicts.Find(i => i.Stock == sec.Code.ToString());

                if (item != null)
                {
                    if (item.Stock == sec.Code.ToString())
                    {
                        // Five string fields per matched security. A security with no record gets
                        // no row.
                        var datas = new Dictionary<Field, FieldValue>
                        {
                            [new QuoteField(900000u, "", FieldDataType.String)] = new FieldValue(item.avoid_reason),
                            [new QuoteField(900001u, "", FieldDataType.String)] = new FieldValue(item.remain_avoid_cycle),
                            [new QuoteField(900002u, "", FieldDataType.String)] = new FieldValue(item.avoid_cycle),
                            [new QuoteField(900003u, "", FieldDataType.String)] = new FieldValue(item.ctime),
                            [new QuoteField(900015u, "", FieldDataType.String)] = new FieldValue(item.avoid_reason_detail),
                        };
                        rt_datas[sec] = datas;
                    }
                }
            }
            return new RealtimeReplyData(rt_datas);
        }
    }
}
