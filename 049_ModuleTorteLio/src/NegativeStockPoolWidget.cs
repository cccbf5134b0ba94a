/*
 * Shows a pool of stocks with recent negative news in a security grid, under a description label
 * and a count strip that starts collapsed. StartDataFeed, MarketChanged and every tick of a
 * ten-minute timer call DoRequest. DoRequest fetches an info-server file, deserializes it into
 * PoolData, and removes duplicates keeping the newest entries. It then looks up securities for the
 * remaining codes and gives the grid both the security list and the per-stock values built by
 * CalcData. StopDataFeed halts the timer.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using SearchLikeSecurityReplyData = Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;
using InfoServerFileReplyData = Weldalio.Sdk.Quotes.InfoServerFileReplyData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;

namespace Module.TorteLio
{
    public class NegativeStockPoolWidget : Widget
    {
        /// <summary>
        /// Created in CreateDefaultLayout; the reply handlers in DoRequest write to it, so the
        /// layout must be built first.
        /// </summary>
        private Widget PoolWidget;
        /// <summary>
        /// Ten-minute interval; unlike the other pool widget, each tick here sends a new request.
        /// </summary>
        DispatcherTimer RequestTimer = new DispatcherTimer();
        private Label CountLabel = new Label()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(0, 1, 0, 0),
        };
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
        public NegativeStockPoolWidget(ViewableModule parent_module) : base(parent_module)
        {
            // TimeSpan(days, hours, minutes, seconds): ten minutes.
            this.RequestTimer.Interval = new TimeSpan(0, 0, 10, 0);
            this.RequestTimer.Tick += new EventHandler(HandlerRequestTick);
        }
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            DockPanel mainDoc = new DockPanel();
            Label label = new Label
            {
                Content = "利空股票池，基于星图人工智能技术自动筛选最近有利空的股票。仅供参考，不构成投资建议",
                Padding = new Thickness(15, 10, 0, 10),
            };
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
            // The interface casts below use "as", so a widget missing one of them gives null and
            // the next member access throws.
            this.PoolWidget = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (PoolWidget as IBlockSettable).block = Blocks.stock_pool;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.open;
            (PoolWidget as IFunctionSettable).weldalio_func = weldalio_function.hot_keys; (PoolWidget as IBoardTypeSettable).SetBoardType(board_type.market_b);
            this.PoolWidget.CastGroup = WidgetGroups.InLayout;
            this.PoolWidget.Margin = new Thickness(2, 0, 0, 2);
            this.PoolWidget.Name = "利空股票池";
            this.PoolWidget.BorderThickness = new Thickness(1, 1, 1, 1);
            mainDoc.AddChild(label, Dock.Top);
            mainDoc.AddChild(CountSubLabelDockPanel, Dock.Top);
            mainDoc.AddChild(PoolWidget, Dock.Top);
            layout.Content = mainDoc;
            return layout;
        }
        /// <summary>
        /// Periodic refresh: each tick sends a full new request.
        /// </summary>
        private void HandlerRequestTick(object sender, EventArgs e)
        {
            DoRequest();
        }
        private void DoRequest()
        {
            // Default-constructed request; its reply text is expected to be JSON shaped like
            // PoolData.
            InfoTextRequestArgs req_avoid_risk = new InfoTextRequestArgs();
            DataService.Current.Provider.SendRequest(req_avoid_risk).DoneUI((e, _data) => {
                try
                {
                    var tmp_res = ((_data as InfoServerFileReplyData)).data;
                    GC_Timer_Instance.GetInstance().AddNewRequest(e);
                    // Fields absent from the JSON keep their initializers, so result defaults to
                    // an empty list rather than null.
                    var pooldata = JsonConvert.DeserializeObject<PoolData>(tmp_res);
                    // Deduplicates before codes are collected, so each stock is looked up with its
                    // newest entry.
                    pooldata.Disinct();
                    List<string> codelist = new List<string>();
                    foreach (Poolitem item in pooldata.result)
                    {
                        codelist.Add(item.Stock);
                    }
                    // Looks up Security objects for the codes; the nested reply sets the count,
                    // the grid's list and the field values.
                    SearchLikeSecurityRequestArgs req_sec = new SearchLikeSecurityRequestArgs(codelist);
                    DataService.Current.Provider.SendRequest(req_sec).DoneUI((__, listdata) => {
                        var tmp_q = listdata as SearchLikeSecurityReplyData;
                        GC_Timer_Instance.GetInstance().AddNewRequest(__);
                        // Counts the securities found, which can be fewer than the codes sent.
                        CountLabel.Content = tmp_q.securities.Count();
                        (PoolWidget as ILocalSecuritiesSettable).local_securities = tmp_q.securities;
                        var calcdata = CalcData(tmp_q.securities, pooldata);
                        (PoolWidget as ISetStockPoolDataSettable).StockPoolData = calcdata;
                    });
                }
                catch (Exception)
                {

                }
            });
        }
        /// <summary>
        /// Stops, refreshes at once, then restarts so the next tick is ten minutes after this
        /// request.
        /// </summary>
        public override void MarketChanged(string market)
        {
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
        /// <summary>
        /// Builds per-security field values. Each security is matched to the first result entry
        /// with the same code, which after Disinct is its newest entry; securities with no entry
        /// are left out.
        /// </summary>
        private RealtimeReplyData CalcData(List<Security> securities, PoolData pooldata)
        {
            var re_data = pooldata.result;
            Dictionary<Security, Dictionary<Field, FieldValue>> datas = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (var sec in securities)
            {
                var pooldata_item = re_data.Find(i => i.Stock == sec.Code.ToString());
                if (pooldata_item != null)
                {
                    if (pooldata_item.Stock == sec.Code.ToString())
                    {
                        Dictionary<Field, FieldValue> fields = new Dictionary<Field, FieldValue>();
                        // Four pool values are stored under fixed quote-field IDs: reason,
                        // remaining cycle, cycle and ctime.
                        QuoteField avoid_risk_reason = QuoteField.FromID(900000);
                        QuoteField remain_avoid_cycle = QuoteField.FromID(900001);
                        QuoteField avoid_cycle = QuoteField.FromID(900002);
                        QuoteField ctime = QuoteField.FromID(900003);
                        fields[avoid_risk_reason] = new FieldValue(pooldata_item.avoid_reason);
                        fields[remain_avoid_cycle] = new FieldValue(pooldata_item.remain_avoid_cycle);
                        fields[avoid_cycle] = new FieldValue(pooldata_item.avoid_cycle);
                        fields[ctime] = new FieldValue(pooldata_item.ctime);
                        datas[sec] = fields;
                    }
                }
            }
            return new RealtimeReplyData(datas);
        }
    }
    /// <summary>
    /// Deserialization target for the info-server reply. errorcode and errormsg default to empty
    /// strings when absent and are not read in the shown code.
    /// </summary>
    public class PoolData
    {
        public string errorcode = string.Empty;
        public string errormsg = string.Empty;
        public List<Poolitem> result = new List<Poolitem>();
        public PoolData()
        {
        }
        /// <summary>
        /// Sorts by ctime descending, then applies Distinct with PoolComparer; since Distinct keeps
        /// first occurrences, the newest duplicate survives.
        /// </summary>
        public void Disinct()
        {
            result = result.OrderByDescending(re => re.ctime).ToList();
            result = result.Distinct(new PoolComparer()).ToList();
        }
    }
}
