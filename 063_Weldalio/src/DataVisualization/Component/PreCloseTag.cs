/*
 * Draws one horizontal line at the previous close price across the master chart's plot area,
 * extended over the right tag strip. Registering adds the line visual to the master chart and
 * subscribes to three chart display settings, and removing undoes both. Chart events drive the
 * rest: a security change clears the stored price, data-init and plot-finish events re-read it
 * from the data provider's extra quote fields, and most handled events call Replot. Replot leaves
 * the visual empty when the setting is off, the price is NaN, or the price cannot be mapped to a y
 * coordinate.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using static Jalsavan.Sdk.AppService;
namespace Weldalio.DataVisualization.Component {
    /// <summary>
    /// 昨收价线
    /// </summary>
    public class PreCloseTag : IChartFunction {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.PreCloseTag;

        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 是否需要反射通知宿主（暂不用）
        /// </summary>
        public bool IsNeedReverseNotify { get; set; }

        /// <summary>
        /// 目前证券
        /// </summary>
        private Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// 线参数
        /// </summary>
        private LineParameter lineParam = new LineParameter();

        /// <summary>
        /// Guards InitVisual so the visual is added to the master chart once per registration;
        /// RemoveComponent resets it so the next RegistComponent adds it again.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// 线的 Visual
        /// </summary>
        private StraightLineVisual lineVisual = new StraightLineVisual();

        /// <summary>
        /// 昨收价
        /// </summary>
        private double preClose = double.NaN;

        /// <summary>
        /// 线段长度
        /// </summary>
        private double lineLenth = 4;

        /// <summary>
        /// 主图是否可见
        /// </summary>
        private bool mainChartVisible = false;

        /// <summary>
        /// 要订阅的消息
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() {
            EventType.SecurityChange,
            EventType.MasterChartDataInit,
            EventType.MasterChartDataUpdatePart,
            EventType.MasterChartDataUpdateComplete,
            EventType.FinishPlotHistory,
            EventType.ReferLineVisualChange,
            EventType.KGundChartChange,
            EventType.MasterChartPlotFinish,
            EventType.IndicatorChecked//策略
        };
        /// <summary>
        /// IGetContainer
        /// </summary>
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// 获取要订阅的行情字段
        /// </summary>
        /// <returns></returns>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes) {
            List<QuoteField> quoteFields = new List<QuoteField>();
            // With isOnlySubQuotes true the returned list is empty; otherwise it holds only
            // prev_close, which GetPreClose later reads back from the extra field data.
            if (!isOnlySubQuotes) {
                quoteFields.Add(QuoteFields.prev_close);
            }

            return quoteFields;
        }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 注册组件
        /// </summary>
        public void RegistComponent() {
            // Removing first means a second registration undoes the first before adding the visual
            // and handlers again; Containers must already be set because both paths reach the
            // master chart through it.
            RemoveComponent();
            this.InitVisual();
            ConfigAccessor.Subscribe<ChartShowConfig, CloseingPrice>(s => s.CloseingPrice, CloseingPriceConfigChangedEvent);
            ConfigAccessor.Subscribe<ChartShowConfig, bool>(s => s.KLineAxisOverTurn, CloseingPriceConfigChangedEvent);
            ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.KLinePositionSetting, CloseingPriceConfigChangedEvent);

        }
        /// <summary>
        /// 删除组件
        /// </summary>
        public void RemoveComponent() {
            // Deletes the visual at the same type and level InitVisual adds it with, then detaches
            // the line parameter so a later InitVisual attaches it afresh.
            this.Containers.MasterChart.AdjustVisuals(lineVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_DELETE);
            lineVisual.ListLineParameter.Remove(lineParam);
            isInit = false;

            ConfigAccessor.Unsubscribe<ChartShowConfig, CloseingPrice>(s => s.CloseingPrice, CloseingPriceConfigChangedEvent);
            ConfigAccessor.Unsubscribe<ChartShowConfig, bool>(s => s.KLineAxisOverTurn, CloseingPriceConfigChangedEvent);
            ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.KLinePositionSetting, CloseingPriceConfigChangedEvent);
        }

        public async void OnNotifyCustomizedEvent(EventType type, EventArgs e) {
            switch (type) {
                case EventType.SecurityChange:
                    // SecurityChange is expected to carry SecurityChangedArgs. The price is
                    // cleared without a replot, so the next Replot draws nothing until GetPreClose
                    // reads a price for the new security.
                    security = (e as SecurityChangedArgs).NewSecurity;
                    preClose = double.NaN;
                    break;
                case EventType.KGundChartChange: //换底图，改变了X轴坐标
                    // Only the x layout changes here, so the stored price is kept and just
                    // redrawn.
                    this.InitVisual();
                    this.Replot();
                    break;
                case EventType.MasterChartDataInit:
                    // InitVisual runs before Replot so the line parameter is attached to the
                    // visual when DoPlot draws it.
                    this.InitVisual();
                    this.GetPreClose();
                    this.Replot();
                    break;

                /*数据初始化一次性加载完成*/
                case EventType.MasterChartDataUpdateComplete:
                // These two only redraw with the price already held.
                case EventType.FinishPlotHistory:
                    this.InitVisual();
                    this.Replot();
                    break;
                // These cases and the ones below are not in NeededEvents and do nothing.
                case EventType.ProductChanged:
                    break;
                case EventType.MasterChartMouseHover:
                    break;
                case EventType.MasterChartMouseLeave:
                    break;

                case EventType.ReferLineVisualChange:
                    break;
                case EventType.MasterChartPlotFinish:
                    // Re-reads the price after each master chart plot so the line follows the
                    // current data.
                    GetPreClose();
                    this.Replot();
                    break;
                case EventType.MasterChartMouseMove:
                case EventType.Painter_AddNewPainter_CoordChange:
                case EventType.Painter_AddNewPainter_Change_Complete:
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化(一次性的)
        /// </summary>
        private void InitVisual() {
            if (!isInit) {
                isInit = true;
                this.Containers.MasterChart.AdjustVisuals(lineVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_ADD);
                // The Contains check keeps lineParam from being listed twice on the visual.
                if (!lineVisual.ListLineParameter.Contains(lineParam)) {
                    lineVisual.ListLineParameter.Add(lineParam);
                }
            }
        }

        /// <summary>
        /// 昨收价配置发生改变
        /// </summary>
        private void CloseingPriceConfigChangedEvent() {
            // Any of the three subscribed settings triggers this: the line's own on/off and style,
            // the axis flip, which changes the y mapping, and the K-line position.
            this.Replot();
        }
        /// <summary>
        /// 获取昨收价
        /// </summary>
        private void GetPreClose() {
            // For a null or bad security the previous value is left as it is.
            if (security.IsNullOrBad()) {
                return;
            }

            // Reset before the lookup so a missing prev_close field yields NaN instead of a stale
            // price.
            preClose = double.NaN;

            Dictionary<QuoteField, object> componentExtFields = this.DataProvider.CurDataCollection.GetComponentExtFieldData();
            if (componentExtFields.ContainsKey(QuoteFields.prev_close)) {
                this.preClose = componentExtFields[QuoteFields.prev_close].ValueAsDouble();
            }

            // On daily candles the line is suppressed by forcing NaN, even when the field is
            // present.
            if (this.DataProvider.IsCandle && CandleConfig.CurrentKLineType == KLineType.Daily)
                preClose = double.NaN;
        }
        /// <summary>
        /// 重画
        /// </summary>
        private void Replot() {
            // Clearing first means each replot leaves at most one segment in the parameter.
            lineParam.Lines.Clear();
            System.Windows.Rect plotData = this.Containers.MasterChart.GetPlotAreaData().GetPlotArea();
            // The clip is widened by RightTagWidth to match the line's right end; for a plot area
            // at left 0, width 800 and a tag width of 60, the clip is 860 wide and the line runs
            // from x 0 to 860.
            this.lineVisual.Clip = new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(plotData.Left, plotData.Top, plotData.Width + this.Containers.MasterChart.GetPlotAreaData().RightTagWidth, plotData.Height));
            double left = plotData.Left;
            double right = plotData.Right + this.Containers.MasterChart.GetPlotAreaData().RightTagWidth;
            // Drawing needs the setting enabled, a real price, and a successful price-to-y
            // mapping; if any fails the lines stay empty.
            if (ConfigAccessor.Get<ChartShowConfig>().CloseingPrice.CloseingPriceStatus && !double.IsNaN(preClose) && this.GetMouseYByYValue(preClose, out double mouseY)) {
                // The pen is rebuilt from the current config on every replot, so colour, opacity,
                // thickness and dash changes show without re-registering.
                lineParam.LinePen = Pens.MakePen(SolidColorBrushes.MakeOpacityBrushKey(ConfigAccessor.Get<ChartShowConfig>().CloseingPrice.BrushKey, ConfigAccessor.Get<ChartShowConfig>().CloseingPrice.Opacity), ConfigAccessor.Get<ChartShowConfig>().CloseingPrice.LineThickness, ChartConfigManager.GetDashStyle(ConfigAccessor.Get<ChartShowConfig>().CloseingPrice.LineType));
                lineParam.Lines.Add(new LinePoint(new System.Windows.Point(left, mouseY), new System.Windows.Point(right, mouseY)));
            }

            // DoPlot runs even when no line was added, so a previously drawn line is cleared from
            // the chart.
            this.lineVisual.DoPlot();
        }
        /// <summary>
        /// 根据数值获取y坐标
        /// </summary>
        private bool GetMouseYByYValue(double yValue, out double mouseY) {
            // The first non-null collection is used, in the order candle, tick, trend; if all are
            // null the result is false with mouseY 0, and Replot draws no line.
            bool result = false;
            mouseY = 0;
            if (this.DataProvider.candleDataCollection != null) {
                result = this.DataProvider.candleDataCollection.GetMouseYbyYValue(yValue, out mouseY);
            } else if (this.DataProvider.tickDataCollection != null) {
                result = this.DataProvider.tickDataCollection.GetMouseYbyYValue(yValue, out mouseY);
            } else if (this.DataProvider.trendDataCollection != null) {
                result = this.DataProvider.trendDataCollection.GetMouseYbyYValue(yValue, out mouseY);
            }

            return result;
        }
    }
}
