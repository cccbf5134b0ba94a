/*
 * Draws a horizontal line for each resting futures order of the current security on the master
 * chart, each with a text label and a border. The order list arrives in LoadRestingLine through
 * the order helper service's RestingNotify event. LoadRestingLine is also re-run with the last
 * received list when the plot area resizes or a paint ends, so the lines follow the price scale.
 * Chart events and config changes call InitVisual, which attaches the visuals to the chart once,
 * and RequestPositionAndResting. Pens and on/off switches come from three ChartShowConfig entries:
 * long opening, short opening and closing orders.
 */
using Flight.Base;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class QuamevikPositionLine : ChartFunction
    {
        /// <summary>
        /// Starts as BadSecurity, so no request or drawing happens until a SecurityChanged event
        /// supplies a real security.
        /// </summary>
        private Weldalio.Core.Security security { get; set; } = Weldalio.Core.Security.BadSecurity;
        /// <summary>
        /// Guards InitVisual so the visuals are added to the chart only once; RemoveComponent sets
        /// it back to false.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Holds the last argument passed to LoadRestingLine, so resize and repaint events can
        /// redraw the same orders at their new Y positions.
        /// </summary>
        private object lastRestingArg;
        public override ComponentType componentType { get; } = ComponentType.QuamevikPositionLine;
        public override List<EventType> NeededEvents { get; set; } = new List<EventType> { EventType.CustomizedEvent, EventType.SecurityChanged, EventType.IsVisibleChanged, EventType.LoadInstrumentInfo, EventType.SetAppearanceProperties, EventType.LoadHistroyTrend, EventType.EndPaintDrawingVisual, EventType.PlotAreaSizeChanged };
        // 限价单
        private StraightLineVisual _restVisual = new StraightLineVisual();
        // 限价单文本
        private FormattedTextVisual _restTextVisual = new FormattedTextVisual();
        // 限价单背景框
        private RectVisual _restRectVisual = new RectVisual();
        // 文本X方向的间距
        private const double TextXMargin = 4;
        // 相对文本高度
        private const double TextYOffset = 3;
        // 文本X轴的内边距
        private const double BorderXPadding = 2;
        // 文本Y轴的内边距
        private const double BorderYPadding = 1;

        /// <summary>
        /// Set from IsVisibleChanged. While it is false, orders are not requested and
        /// LoadRestingLine stops before drawing.
        /// </summary>
        private bool mainChartVisible = false;

        public override List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            var quoteFields = new List<QuoteField>();
            return quoteFields;
        }

        public QuamevikPositionLine()
        {

        }


        // 配置修改的监听
        private void ConfigChangedEvent()
        {
            // Runs for any of the five subscribed settings. Pens, on/off switches, axis flip and
            // position setting all affect how or where lines appear, so the visuals are ensured
            // and orders are requested again.
            if (mainChartVisible)
            {
                this.InitVisual();
            }
            this.RequestPositionAndResting();
        }

        // 重写订阅事件
        public override void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    this.security = ((SecurityChangedArgs)e).NewSecurity;
                    // The old lines belong to the previous security, so they are cleared and
                    // replotted empty straight away.
                    this.ClearLines();
                    break;
                case EventType.IsVisibleChanged:
                    this.mainChartVisible = ((IsVisibleChangedArgs)e).IsVisible;
                    if (this.mainChartVisible)
                    {
                        this.InitVisual();
                    }
                    // This runs even when the chart turns hidden, but RequestPositionAndResting
                    // itself does nothing unless the chart is visible.
                    this.RequestPositionAndResting();
                    break;
                case EventType.CustomizedEvent:
                case EventType.LoadHistroyTrend:
                case EventType.LoadInstrumentInfo:
                    this.InitVisual();
                    this.RequestPositionAndResting();
                    break;
                case EventType.PlotAreaSizeChanged:
                case EventType.EndPaintDrawingVisual:
                    // No new request is made here. The cached list is redrawn because Y
                    // coordinates depend on the current scale and plot size.
                    this.LoadRestingLine(this.lastRestingArg);
                    break;
                default:
                    return;
            }
        }

        private void ClearLines()
        {
            // 清空限价单的数据
            _restVisual.ListLineParameter.Clear();
            _restTextVisual.DataParameter.Clear();
            _restRectVisual.RectParamter.Clear();
            // Replots each visual from its now-empty parameter list.
            _restVisual.DoPlot();
            _restTextVisual.DoPlot();
            _restRectVisual.DoPlot();
        }






        // 请求持仓和挂单
        private void RequestPositionAndResting()
        {
            // Orders are requested only for a visible chart and a valid security that allows
            // futures orders; the request uses the related security returned by IsForbidQuamevikOrder.
            if (this.mainChartVisible && !Weldalio.Core.Security.IsNullOrBad(this.security) && !this.security.IsForbidQuamevikOrder(out var relaSecurity))
            {
                // This only sends the request; the order list itself is handled when RestingNotify
                // calls LoadRestingLine.
                AppService.GetService<IFutureOrderHelperService>().RequestOpenOrder(relaSecurity.ToDto());
            }
        }

        private void LoadRestingLine(object arg)
        {
            // Stored before any check, so even a null or empty argument replaces the cached one
            // used by later redraws.
            this.lastRestingArg = arg;
            this._restVisual.ListLineParameter.Clear();
            this._restTextVisual.DataParameter.Clear();
            this._restRectVisual.RectParamter.Clear();

            // A null, non-list or empty argument leaves all three lists empty and replots them,
            // which removes every drawn order line.
            if (!(arg is List<FutureRestingOrder> positions) || positions.Count == 0)
            {
                this._restVisual.DoPlot();
                this._restTextVisual.DoPlot();
                this._restRectVisual.DoPlot();
                return;
            }

            // When the chart is hidden, the lists are already cleared but nothing is replotted.
            if (!mainChartVisible)
            {
                return;
            }

            // Follows the same rule as RequestPositionAndResting: a bad security, or one with
            // futures orders forbidden, draws nothing. relaSecurity is not used on this path.
            if (!Weldalio.Core.Security.IsNullOrBad(this.security) && !this.security.IsForbidQuamevikOrder(out var relaSecurity))
            {
                // This is the pen for the label borders; it is added to _restVisual after the
                // three order pens.
                LineParameter textRectLineParameter = new LineParameter()
                {
                    LinePen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L2, 1, null),
                };

                // 限价挂单的设置-挂单
                LineParameter restMarketLinePar = new LineParameter()
                {
                    LinePen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLine.BrushKey, AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLine.Opacity), AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLine.LineThickness, ChartConfigManager.GetDashStyle(AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLine.LineType)),
                };

                // 限价挂单的设置-多/空
                LineParameter restMoneyLinePar = new LineParameter()
                {
                    LinePen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineSellShort.BrushKey, AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineSellShort.Opacity), AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineSellShort.LineThickness, ChartConfigManager.GetDashStyle(AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineSellShort.LineType)),
                };

                // 限价挂单的设置-平仓
                LineParameter restColorLinePar = new LineParameter()
                {
                    LinePen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineCloseOut.BrushKey, AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineCloseOut.Opacity), AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineCloseOut.LineThickness, ChartConfigManager.GetDashStyle(AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineCloseOut.LineType)),
                };

                // Each order pen is built from a config entry's brush key with its opacity,
                // thickness and dash style. The three pens collect lines by order type below: long
                // opening, short opening and closing.
                this._restVisual.ListLineParameter.Add(restMarketLinePar);
                this._restVisual.ListLineParameter.Add(restMoneyLinePar);
                this._restVisual.ListLineParameter.Add(restColorLinePar);

                // 为了调整层级
                this._restVisual.ListLineParameter.Add(textRectLineParameter);


                // Each order is filtered to the chart's security and turned into a Y coordinate.
                // If its type is enabled, it becomes a full-width line on that type's pen and then
                // gets a label and a border.
                foreach (var position in positions)
                {
                    // 必要时需转换代码
                    if (this.security.Code.ToString().Contains("9999"))
                    {
                        // When the chart's code contains 9999, the order's code is compared with
                        // the security returned by GetMainSecurity instead of the chart's own
                        // code.
                        var tmpSecurity = MainContractClass.Getinstance().GetMainSecurity(this.security);
                        if (!position.Code.Equals(tmpSecurity.Code.ToString()))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!position.Code.Equals(this.security.Code.ToString()))
                        {
                            continue;
                        }
                    }

                    double yValuePos = 0;
                    // Uses the trend collection when there is one, otherwise the candle
                    // collection. An order whose price cannot be mapped to a Y coordinate is
                    // skipped, with no line and no label.
                    if (!(this.DataProvider.TrendDataCollection != null ? this.DataProvider.TrendDataCollection.GetMouseYbyYValue(position.Price, out yValuePos) : this.DataProvider.CandleDataCollection.GetMouseYbyYValue(position.Price, out yValuePos)))
                    {
                        continue;
                    }

                    // Each line spans the plot area from Left to Left + Width at the order's Y.
                    var plotArea = this.Containers.MasterChart.GetPlotAreaData().GetPlotArea();
                    // 开仓
                    if (position.Direction.Equals("K"))
                    {
                        // 多仓限价
                        if (position.PosSide.Equals("B"))
                        {
                            // 限价未启用
                            if (!AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLine.HanfingSingleLineStatus)
                            {
                                // A disabled type skips the whole order, so neither its line nor
                                // its label is drawn.
                                continue;
                            }

                            restMarketLinePar.Lines.Add(new LinePoint(new Point(plotArea.Left, yValuePos),
                                new Point(plotArea.Left + plotArea.Width, yValuePos)));
                        }
                        // 空仓限价
                        else
                        {
                            // 限价未启用
                            if (!AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineSellShort.HanfingSingleLineStatus)
                            {
                                continue;
                            }

                            restMoneyLinePar.Lines.Add(new LinePoint(new Point(plotArea.Left, yValuePos),
                                new Point(plotArea.Left + plotArea.Width, yValuePos)));
                        }
                    }
                    // 平仓
                    else
                    {
                        // 限价未启用
                        if (!AppService.ConfigAccessor.Get<ChartShowConfig>().HanfingSingleLineCloseOut.HanfingSingleLineStatus)
                        {
                            continue;
                        }
                        restColorLinePar.Lines.Add(new LinePoint(new Point(plotArea.Left, yValuePos),
                            new Point(plotArea.Left + plotArea.Width, yValuePos)));
                    }

                    // 图的框框一直画
                    {
                        // Labels start TextXMargin to the right of the plot's left edge and sit
                        // just above the line. Their top is the line's Y minus the height of a
                        // size-10 sample text minus TextYOffset. hasVolume decides whether the
                        // label is then moved to the right edge; for candle data it stays false.
                        bool hasVolume = false;

                        // 默认的Y轴
                        double hearYvalue = yValuePos;

                        if (this.DataProvider.TrendDataCollection != null)
                        {
                            // Both values are today's date at the given clock time, so the test
                            // compares the current time of day. At or before 11:30, or at or after
                            // 15:15, hasVolume is set; between those times labels stay on the
                            // left.
                            DateTime timemorning = Convert.ToDateTime("11:30");
                            DateTime timeAfternoon = Convert.ToDateTime("15:15");

                            // 过了收盘时间的显示在右侧
                            hasVolume = !(DateTime.Now > timemorning) || !(DateTime.Now < timeAfternoon);
                        }

                        // X轴的间隔
                        double textStartX = plotArea.Left + TextXMargin;
                        // Y轴的间隔
                        double textStartY = hearYvalue - ChartHelpers.GetFormattedText("初始化", Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Blue5], 10).Height - TextYOffset;


                        // 显示的文本列表
                        List<FormattedTextPoint> textList = new List<FormattedTextPoint>();

                        // 如果是模拟
                        if (position.IsMoNi)
                        {
                            var fmStr = new FormattedTextPoint()
                            {
                                drawPoint = new Point(textStartX, textStartY),
                                formattedText = ChartHelpers.GetFormattedText("模拟", Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Blue5], 10),
                            };

                            // The simulated tag comes first, so the main text starts after the
                            // tag's width plus another margin.
                            textStartX = textStartX + fmStr.formattedText.Width + TextXMargin;
                            textList.Add(fmStr);
                        }

                        // 买入开仓style
                        string directoryStr = position.Direction.Equals("K") ? (position.PosSide.Equals("B") ? "多" : "空") : (position.PosSide.Equals("B") ? "空" : "多");

                        // The text reads volume, 手, 开 or 平, then the side and the price. For
                        // example, Volumn 2, Direction K, PosSide B and Price 3500 give "2手开多
                        // 3500". For closing orders the side is flipped, so PosSide B shows 空.
                        var fm = new FormattedTextPoint()
                        {
                            drawPoint = new Point(textStartX, textStartY),
                            formattedText = ChartHelpers.GetFormattedText($"{position.Volumn}手{(position.Direction.Equals("K") ? "开" : "平")}{directoryStr}  {position.Price}", Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.C2], 10),
                        };

                        textList.Add(fm);

                        // The texts are added to the text visual's points before the right shift
                        // below is applied to textList.
                        this._restTextVisual.DataParameter.points.AddRange(textList);

                        // 分时会移动最大值
                        if (hasVolume)
                        {
                            // 文本总长度
                            double totalWidth = 0;
                            textList.ForEach(text => { totalWidth += text.formattedText.Width; });


                            // 重新处理显示的文本x坐标轴
                            textList.ForEach(text =>
                            {
                                // Every text moves by the same amount so the group ends near the
                                // right edge. With widths 24 and 80, two texts and a plot width of
                                // 600, each X grows by 600 - (104 + 8 + 2) = 486.
                                text.drawPoint.X = text.drawPoint.X + plotArea.Width - (totalWidth + TextXMargin * textList.Count + BorderXPadding);
                            });
                        }






                        // 计算需要画框框的范围
                        FormattedTextPoint firstTextPoint = textList[0];
                        // The border spans from the first text to the last, using positions after
                        // any shift. textList always holds the main text, so it is never empty
                        // here.
                        FormattedTextPoint lastTestPoint = textList[textList.Count - 1];

                        // 创建矩形的左上角和右下角点
                        Point topLeft = new Point(firstTextPoint.drawPoint.X - BorderXPadding, firstTextPoint.drawPoint.Y - BorderYPadding);
                        // The corners are padded by BorderXPadding horizontally and BorderYPadding
                        // vertically around the text.
                        Point bottomRight = new Point(lastTestPoint.drawPoint.X + lastTestPoint.formattedText.Width + BorderXPadding, lastTestPoint.drawPoint.Y + lastTestPoint.formattedText.Height + BorderYPadding);

                        // 边框的四个边
                        textRectLineParameter.Lines.Add(new LinePoint(topLeft, new Point(bottomRight.X, topLeft.Y)));
                        // The four edges are drawn as separate segments on the border pen, which
                        // lives in _restVisual rather than _restRectVisual.
                        textRectLineParameter.Lines.Add(new LinePoint(new Point(bottomRight.X, topLeft.Y), bottomRight));
                        textRectLineParameter.Lines.Add(new LinePoint(bottomRight, new Point(topLeft.X, bottomRight.Y)));
                        textRectLineParameter.Lines.Add(new LinePoint(new Point(topLeft.X, bottomRight.Y), topLeft));
                    }
                }


                // 重新画
                this._restVisual.DoPlot();
                // Replots once after all orders are processed, including _restRectVisual, whose
                // list stays empty on this path.
                this._restTextVisual.DoPlot();
                this._restRectVisual.DoPlot();
            }
        }



        // 初始化可视化组件
        public void InitVisual()
        {
            // Adds all three visuals at the AfterPlotDrawings level once per registration.
            // Containers.MasterChart must be set before this runs.
            if (!this.isInit)
            {
                this.Containers.MasterChart.AdjustVisuals(this._restVisual, VisualType.Custom, VisualLevelType.AfterPlotDrawings, CurdType.AddNew);
                this.Containers.MasterChart.AdjustVisuals(this._restRectVisual, VisualType.Custom, VisualLevelType.AfterPlotDrawings, CurdType.AddNew);
                this.Containers.MasterChart.AdjustVisuals(this._restTextVisual, VisualType.Custom, VisualLevelType.AfterPlotDrawings, CurdType.AddNew);

                this.isInit = true;
            }
        }



        public override void RegistComponent()
        {
            // Unsubscribing first stops a repeated RegistComponent from adding each handler twice.
            // It also deletes the visuals, which InitVisual then adds again.
            RemoveComponent();
            // 订阅-挂单
            AppService.GetService<IFutureOrderHelperService>().RestingNotify += LoadRestingLine;
            // Five config entries share one handler. Every change re-inits the visuals when the
            // chart is visible and requests orders again.
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, HanfingSingleLine>(s => s.HanfingSingleLine, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, HanfingSingleLine>(s => s.HanfingSingleLineSellShort, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, HanfingSingleLine>(s => s.HanfingSingleLineCloseOut, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, bool>(s => s.KLineAxisOverTurn, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.KLinePositionSetting, ConfigChangedEvent);

            this.InitVisual();
        }

        public override void RemoveComponent()
        {
            // 取消-挂单
            AppService.GetService<IFutureOrderHelperService>().RestingNotify -= LoadRestingLine;
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, HanfingSingleLine>(s => s.HanfingSingleLine, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, HanfingSingleLine>(s => s.HanfingSingleLineSellShort, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, HanfingSingleLine>(s => s.HanfingSingleLineCloseOut, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, bool>(s => s.KLineAxisOverTurn, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.KLinePositionSetting, ConfigChangedEvent);

            // The visuals are detached and isInit is reset so the next InitVisual adds them again.
            this.Containers.MasterChart.AdjustVisuals(this._restVisual, VisualType.Custom, VisualLevelType.AfterPlotDrawings, CurdType.Delete);
            this.Containers.MasterChart.AdjustVisuals(this._restTextVisual, VisualType.Custom, VisualLevelType.AfterPlotDrawings, CurdType.Delete);
            this.Containers.MasterChart.AdjustVisuals(this._restRectVisual, VisualType.Custom, VisualLevelType.AfterPlotDrawings, CurdType.Delete);

            this.isInit = false;
        }
    }
}
