/*
 * Draws a single order-price line on the master chart for the security currently shown, and keeps
 * its position current. A console draw-order-line event arms drawing through _keepDrawing and
 * selects the price source. A custom price is drawn at once; for other price types a one-off
 * realtime request fetches the latest price. A SecurityChange event starts a realtime subscription
 * whose pushes feed UpdatePrice, which then redraws. Every redraw goes through ShowOrderLine and
 * requires _keepDrawing, a visible chart and the OrderLineStatus config flag. RegistComponent
 * creates the control and hooks the app events; RemoveComponent unhooks them. _subscribeVersion,
 * shared by StopDataFeed and SubscribQuotation, drops subscriptions that finish after a later
 * stop.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using System.Collections.Generic;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;
using System;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Table;

namespace Weldalio.DataVisualization
{
    public class OrderLineChartFunction : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Created in RegistComponent and null before that, so every call on it goes through ?. and
        /// is skipped until registration.
        /// </summary>
        private Component.OrderLine.OrderLineControl _orderLine;

        /// <summary>
        /// Set by the draw event. Only ClosePrice lets UpdatePrice overwrite _price; with Custom,
        /// _price keeps the value from the event.
        /// </summary>
        private OrderPriceType _priceType;

        /// <summary>
        /// Stays NaN until a custom price or a quote arrives, and is passed to the control
        /// unchanged.
        /// </summary>
        private double _price = double.NaN;
        /// <summary>
        /// 是否需要绘制，在订阅线路端触发订阅行情，端口后会置为false
        /// </summary>
        private bool _keepDrawing;
        /// <summary>
        /// 订阅行情接口需要的字段
        /// </summary>
        private List<QuoteField> _subscribeFields = new List<QuoteField> { QuoteFields.latest };
        /// <summary>
        /// 使用请求数据接口需要的字段
        /// </summary>
        private List<QuoteField> _requestFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.latest };
        /// <summary>
        /// Holds the jobs of the current subscription only; StopDataFeed stops and clears them
        /// before any new subscription is made.
        /// </summary>
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();
        /// <summary>
        /// Raised by every StopDataFeed. SubscribQuotation reads it before its await and compares
        /// it afterwards. For example, it captures 3, a stop during the await makes it 4, so the
        /// late jobs are stopped and never hooked.
        /// </summary>
        private int _subscribeVersion;
        public ComponentType componentType => ComponentType.OrderLine;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() {
           EventType.SecurityChange,//切换窗体，包括切换商品周期，通常用于切换合约后订阅行情
           EventType.CompleteDraw,
           EventType.SecurityChanged,//商品切换
           EventType.ResetMasterChart,
           EventType.ThemeChanged,
           EventType.ControlUnLoaded//空高组件显示隐藏切换
        };

        /// <summary>
        /// 是否是逆周期配置
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = false;

        /// <summary>
        /// The explicit IChartFunction properties above forward to this provider, and
        /// GetMouseYbyYValue reads it, so it must be assigned before either is used.
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; } = null;
        /// <summary>
        /// 当前商品
        /// </summary>
        private Core.Security CurrentSecurity { get; set; } = Core.Security.BadSecurity;

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 收到订阅的行情主推消息
        /// </summary>
        /// <param name="pushJob">主推订阅任务</param>
        /// <param name="rspV2">响应</param>
        private void QuotationPushed(DataPushJob pushJob, DataResponse rspV2)
        {
            // Pushes can still arrive after a stop or unload; they are ignored once drawing is
            // disarmed or no valid security is set.
            if (!_keepDrawing || CurrentSecurity == Core.Security.BadSecurity)
            {
                return;
            }
            // A push can report changes for securities other than the one charted; only changes
            // for CurrentSecurity move the line.
            if (!(rspV2 as DataResponseV2).AsPushChanged().ContainsKey(CurrentSecurity))
            {
                return;
            }
            Dictionary<Core.Field, object> datalist = new GenericSubscribePushData(rspV2 as DataResponseV2, _subscribeFields).FindDataBySecurity(CurrentSecurity);
            if (datalist == null)
            {
                return;
            }
            UpdatePrice(datalist);
        }

        public Rect PlotArea => Containers.MasterChart.GetPlotAreaData().GetPlotArea();

        public bool IsChartVisible => Canvas.IsVisible;

        /// <summary>
        /// 移除所有图表上的订单线
        /// </summary>
        private void HideOrderLine()
        {
            _orderLine?.HideOrderLine();
        }

        System.Windows.Controls.Canvas _currentCanvas = null;
        /// <summary>
        /// Uses the canvas cached by the Containers setter, and otherwise looks the mask canvas up
        /// again, which needs Containers to be set.
        /// </summary>
        public System.Windows.Controls.Canvas Canvas
        {
            get
            {
                if (_currentCanvas == null)
                    return Containers.MasterChart.GetElementMask().AsCanvas();

                return _currentCanvas;
            }
        }

        /// <summary>
        /// The order line asks for no chart quote fields; its price comes from its own request and
        /// subscription.
        /// </summary>
        public List<Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<Core.QuoteField>();
        }

        /// <summary>
        /// Hooks the draw-order-line event, trader connection changes and the OrderPriceLine config
        /// after the control exists, because each handler draws through it.
        /// </summary>
        public void RegistComponent()
        {
            _orderLine = new Component.OrderLine.OrderLineControl(this);
            AppService.ConsoleEvent.DrawOrderLineEvent += ConsoleEvents_DrawOrderLineEvent;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += TradeCallerManager_TraderChanged;
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, OrderPriceLine>(s => s.OrderPriceLine, OrderLineConfigChanged);
        }

        public void RemoveComponent()
        {
            // Disarming comes first, so pushes that land during teardown return early in
            // QuotationPushed.
            _keepDrawing = false;
            StopDataFeed();
            HideOrderLine();
            AppService.ConsoleEvent.DrawOrderLineEvent -= ConsoleEvents_DrawOrderLineEvent;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= TradeCallerManager_TraderChanged;
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, OrderPriceLine>(s => s.OrderPriceLine, OrderLineConfigChanged);
        }

        public IGetContainer Containers
        {
            get
            {
                return containers;
            }
            set
            {
                // Caching the mask canvas here saves the Canvas getter a container lookup on each
                // visibility check.
                containers = value;
                if (containers != null)
                {
                    _currentCanvas = Containers.MasterChart.GetElementMask().AsCanvas();
                }
            }
        }

        private IGetContainer containers = null;

        public void OnNotifyCustomizedEvent(EventType type, System.EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    // Only records the new security. The subscription for it starts on
                    // SecurityChange, and a pending draw request is matched against it later.
                    var nsecurity = e as SecurityChangedArgs;
                    CurrentSecurity = nsecurity.NewSecurity;
                    break;
                case EventType.CompleteDraw:
                case EventType.ResetMasterChart:
                case EventType.MasterChartSliding:
                case EventType.MasterChartZommed:
                    // Redraws at the stored _price, so the line follows redraws, resets, sliding
                    // and zooming without a new quote.
                    ShowOrderLine();
                    break;
                case EventType.SecurityChange:
                    // No subscription is made while the chart grid is hidden.
                    if (Containers.ChartGrid.IsVisible)
                    {
                        SubscribQuotation();
                    }
                    break;
                case EventType.ControlUnLoaded:
                    // Disarms, stops the feed and hides the line when the control unloads, so
                    // nothing redraws on a hidden chart.
                    _keepDrawing = false;
                    StopDataFeed();
                    HideOrderLine();
                    break;
                case EventType.ThemeChanged:
                    //订单线的变化通过theme改色和配置的修改来进行并重新绘制的
                    _orderLine?.UpdateLineStyle();
                    ShowOrderLine();
                    break;
                default:
                    break;
            }
        }

        public bool GetMouseYbyYValue(double price, out double pointY)
        {
            pointY = 0;
            // Candle data is tried before trend data. If neither exists, pointY stays 0 and the
            // method returns true; it returns false only when the provider yields NaN.
            if (DataProvider.CandleDataCollection != null)
            {
                DataProvider.CandleDataCollection.GetMouseYbyYValue(price, out pointY);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                DataProvider.TrendDataCollection.GetMouseYbyYValue(price, out pointY);
            }
            if (double.IsNaN(pointY)) return false;
            return true;
        }

        /// <summary>
        /// 订单线配置改变的时候更新线样式
        /// </summary>
        public void OrderLineConfigChanged()
        {
            // The style is refreshed even when the line is then hidden, so it is current when the
            // line is shown again.
            _orderLine?.UpdateLineStyle();

            // Showing still depends on _keepDrawing, so turning the setting on does not show a
            // line that was never requested.
            if (AppService.ConfigAccessor.Get<ChartShowConfig>().OrderPriceLine.OrderLineStatus)
            {
                ShowOrderLine();
            }
            else
            {
                HideOrderLine();
            }
        }

        /// <summary>
        /// 画订单线消息
        /// </summary>
        /// <param name="startDrawing"></param>
        /// <param name="orderPriceType"></param>
        /// <param name="price"></param>
        /// <param name="market"></param>
        /// <param name="code"></param>
        private void ConsoleEvents_DrawOrderLineEvent(bool startDrawing, Interface.OrderPriceType orderPriceType, double price, string market, string code)
        {
            if (startDrawing && IsChartVisible && AppService.ConfigAccessor.Get<ChartShowConfig>().OrderPriceLine.OrderLineStatus)
            {
                // A code containing "9999" is resolved through MainContractClass first, so the
                // comparison below uses the resolved contract rather than the code shown on the
                // chart.
                Security currContract = CurrentSecurity;
                //说明是主力合约
                if (CurrentSecurity.Code.ToString().Contains("9999"))
                {
                    currContract = MainContractClass.Getinstance().GetMainSecurity(CurrentSecurity);
                }
                Security security = new Security(market, code);
                // The request is honoured only for the charted contract; an order for another
                // market or code hides any line already drawn.
                if (!Security.IsNullOrBad(currContract) && currContract.Equals(security))
                {
                    _keepDrawing = true;
                    _priceType = orderPriceType;
                    if (_priceType == OrderPriceType.Custom)
                    {
                        _price = price;
                        ShowOrderLine();
                    }
                    else
                    {
                        // For non-custom types the first price comes from a one-off request; later
                        // moves come from the subscription started on SecurityChange.
                        RequestQuotation();
                    }
                }
                else if (_keepDrawing)
                {
                    _keepDrawing = false;
                    HideOrderLine();
                }

            }
            else if (_keepDrawing)
            {
                _keepDrawing = false;
                HideOrderLine();
            }
        }

        /// <summary>
        /// 交易连接状态变化
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="connect"></param>
        private void TradeCallerManager_TraderChanged(BrokerAccount arg1, bool connect)
        {
            // Only disconnects act: the feed stops and drawing is disarmed, and connects change
            // nothing.
            if (!connect)
            {
                StopDataFeed();
                _keepDrawing = false;
                //切换界面，防止前面紧跟后面切换成功导致订单线没隐藏
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    HideOrderLine();
                });

            }
        }

        /// <summary>
        /// 请求最新的行情更新线的位置
        /// </summary>
        /// <returns></returns>
        private async Task RequestQuotation()
        {
            // One-off request for name and latest price of CurrentSecurity, used when a draw
            // request needs a market price.
            IEnumerable<DataResponseV2> rsps = await DataCenterWrap.RequestRealtimeV2(CurrentSecurity, _requestFields);
            RealtimeReplyData result = new RealtimeReplyData(rsps, _requestFields);
            rsps.Reset();//主推角标归0
            // If the reply has no entry for CurrentSecurity, the line is left where it was.
            if (result.data != null && result.data.TryGetValue(CurrentSecurity, out var datalist))
            {
                UpdatePrice(datalist);
            }
        }

        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="datalist"></param>
        private void UpdatePrice(Dictionary<Core.Field, object> datalist)
        {
            //如果没数据，则为NaN
            var latest = datalist.ContainsKey(QuoteFields.latest) ? datalist[QuoteFields.latest].ValueAsDouble() : double.NaN;
            // For example, with ClosePrice and a latest of 12.5 the line moves to 12.5; with
            // Custom, _price keeps the value from the event and a push only redraws.
            if (_priceType == OrderPriceType.ClosePrice)
            {
                //收盘价（行情最新数据）
                _price = latest;
            }

            //模拟xaml事件线程，保持和原先代码一致
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                ShowOrderLine();
            });
        }
        /// <summary>
        /// 显示订单线
        /// </summary>
        private void ShowOrderLine()
        {
            // All three gates are checked on each call, so callers can ask to show the line
            // freely.
            if (_keepDrawing && IsChartVisible && AppService.ConfigAccessor.Get<ChartShowConfig>().OrderPriceLine.OrderLineStatus)
            {
                _orderLine?.ShowOrderLine(_price);
            }
        }

        /// <summary>
        /// 订阅行情，在推送的时候更新价格
        /// </summary>
        /// <returns></returns>
        private async Task SubscribQuotation()
        {
            StopDataFeed();//防止重复订阅
            // Read after StopDataFeed has raised the counter, so only a stop that happens during
            // the await below makes it stale.
            var version = _subscribeVersion;
            if (CurrentSecurity != Core.Security.BadSecurity)
            {
                IEnumerable<DataPushJob> jobs = await DataCenterWrap.SubscribeRealtimeV2(new List<Core.Security>() { CurrentSecurity }, _subscribeFields);
                // A newer stop ran while waiting, so these jobs belong to an outdated request and
                // are stopped unhooked.
                if (version != _subscribeVersion)
                {
                    jobs.Stop();
                    return;
                }
                foreach (var job in jobs)
                {
                    job.Pushed += QuotationPushed;
                }
                _pushJobs?.AddRange(jobs);
            }
        }
        /// <summary>
        /// 停止行情订阅
        /// </summary>
        private void StopDataFeed()
        {
            // Bumping the version first makes any subscription still awaiting discard its jobs
            // when it resumes.
            _subscribeVersion++;
            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }
    }
}
