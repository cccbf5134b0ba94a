/*
 * Draws a horizontal line at the price of the current security's pending trend order and lets the
 * user drag it to a new price. Host events enter through OnNotifyCustomizedEvent. A left press
 * within 9 pixels of the line starts a drag, each mouse move redraws the line at the pointer, and
 * a release after movement converts the y position into a price sent through trade_commands.
 * PlotLine rebuilds three reused visuals each time: the line, a label box and the label text.
 * InitVisual must run once before drawing to layer those visuals and register them with
 * Containers. MouseY is the state shared between drawing and hit testing, and IsShow gates both;
 * ConditionOrderReplotEvent from the aggregator also triggers a refresh.
 */
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    public class TrendOrderLine : IChartFunction
    {
        /// <summary>
        /// Y of the line on the mask canvas as last computed by PlotLine, whether from the order
        /// price or from a drag; IsSelected hit-tests against it.
        /// </summary>
        private double MouseY;

        private Security CurrentSecurity { get; set; } = Security.BadSecurity;

        private bool MainChartVisible { get; set; }

        /// <summary>
        /// The last cursor sent to the host, so SetCursor only notifies when the cursor changes.
        /// </summary>
        private Cursor CurrentCursor;

        /// <summary>
        /// Set when a qualifying left press hits the line; cleared on release.
        /// </summary>
        private bool IsDraged { get; set; }

        /// <summary>
        /// Set by any move during a drag; a release without movement submits nothing.
        /// </summary>
        private bool IsMoved { get; set; }

        /// <summary>
        /// Set while hovering: true when the pointer is right of the plot's horizontal center,
        /// which puts the label at the left edge, and false puts it at the right edge.
        /// </summary>
        private bool IsShowLeft { get; set; }

        /// <summary>
        /// One-time guard for InitVisual.
        /// </summary>
        private bool IsInit { get; set; }

        /// <summary>
        /// True only when the user setting is "true" and the manager holds order data for
        /// CurrentSecurity; recomputed by RefreshIsShow.
        /// </summary>
        private bool IsShow { get; set; }

        public ChartFamily ChartFamily { get; set; }

        /// <summary>
        /// Stored separately; this class reads trend data through DataProvider.trendDataCollection.
        /// </summary>
        public ITrendOuterDataProvider trendDataCollection { get; set; }

        public ICandleOuterDataProvider candleDataCollection { get; set; }

        public ITickOuterDataProvider tickDataCollection { get; set; }

        public IGetContainer Containers { get; set; }

        public ComponentType componentType { get; } = ComponentType.TrendOrderLine;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.SecurityChanged, EventType.ChartVisibleChanged, EventType.ChartRefreshEnd, EventType.ChartRefreshBegin,
                                                                                        EventType.PreviewMouseLeftButtonDown, EventType.ChartMouseMove, EventType.PreviewMouseLeftButtonUp};


        public IOuterDataProvider DataProvider { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// The three visuals are created once and reused; each PlotLine clears their parameters
        /// before adding new ones.
        /// </summary>
        private readonly RectVisual positionRectVisual = new RectVisual();

        private readonly StraightLineVisual positionVisual = new StraightLineVisual();

        private readonly FormattedTextVisual positionTextVisual = new FormattedTextVisual();

        public TrendOrderLine()
        {
            // Any replot request from the aggregator recomputes IsShow and redraws the line
            // without its label.
            Sdk.AggregatorInstance.EventAggregator.Subscribe<ConditionOrderReplotEvent>(ConditionOrderChanged);
        }

        private void RefreshIsShow()
        {
            var value = personal_center.instance.GetValue("function_set/information/show_TradeEntrust_line_trend");
            IsShow = value == "true" && Sdk.TrendOrderLineManager.Instanse.GetTrendOrderData(CurrentSecurity) != null;
        }

        private void ConditionOrderChanged(ConditionOrderReplotEvent argEvent)
        {
            RefreshIsShow();
            PlotLine(false);
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    // The arguments must be SecurityChangedArgs; the new security can change
                    // IsShow, so it is recomputed before plotting.
                    CurrentSecurity = (e as SecurityChangedArgs).NewSecurity;
                    RefreshIsShow();
                    PlotLine(false);
                    break;
                case EventType.ChartVisibleChanged:
                    MainChartVisible = (e as IsVisibleChangedArgs).IsVisible;
                    // Visuals are registered the first time the chart becomes visible; PlotLine
                    // runs either way, which erases the line when the chart is hidden.
                    if (MainChartVisible)
                    {
                        InitVisual();
                    }
                    PlotLine(false);
                    break;
                case EventType.ChartRefreshEnd:
                    // Ensures the visuals exist; when IsShow is false the line is not replotted
                    // here.
                    InitVisual();
                    if (!IsShow)
                    {
                        break;
                    }
                    PlotLine(false);
                    break;
                case EventType.PreviewMouseLeftButtonDown:
                    MouseButtonEventArgs mouseArgs = e as MouseButtonEventArgs;
                    if (mouseArgs == null)
                    {
                        break;
                    }
                    // A press already handled by another element does not start a drag.
                    if (mouseArgs.Handled)
                    {
                        break;
                    }
                    if (mouseArgs.LeftButton != MouseButtonState.Pressed)
                    {
                        break;
                    }
                    if (!IsShow || !MainChartVisible)
                    {
                        break;
                    }
                    // Position relative to the mask canvas, the same space as MouseY.
                    Point point = GetMousePoint(e);
                    if (!IsSelected(point))
                    {
                        break;
                    }
                    // IsMoved is reset, so a press followed by a release without movement only
                    // ends the drag.
                    IsMoved = false;
                    IsDraged = true;
                    break;
                case EventType.ChartMouseMove:
                    ChartMouseMove(e);
                    break;
                case EventType.PreviewMouseLeftButtonUp:
                    if (!IsDraged)
                    {
                        break;
                    }
                    if (!IsMoved)
                    {
                        IsDraged = false;
                        break;
                    }
                    // The new price comes from the release position, not from the last drawn
                    // MouseY.
                    Point releasePoint = GetMousePoint(e);
                    UpdateTrendOrderPrice(releasePoint);
                    IsDraged = false;
                    break;
                case EventType.ChartRefreshBegin:
                    // Passes the login state as showinformation, so the label box and SizeAll
                    // cursor appear on refresh only while logged in.
                    PlotLine(trader_instance.instance.is_loging);
                    break;
                default:
                    break;
            }
        }

        private void ChartMouseMove(EventArgs e)
        {
            if (!IsShow)
            {
                return;
            }
            Point point = GetMovingPoint(e);
            if (IsDraged)
            {
                IsMoved = true;
                // During a drag the line follows the pointer's y, and PlotLine stores that y in
                // MouseY.
                PlotLine(true, point.Y);
            }
            else
            {
                if (IsSelected(point))
                {
                    // The side is fixed at hover time and kept for the whole drag that follows.
                    IsShowLeft = point.X > (Containers.GetPlotAreaData().GetPlotArea().Left + Containers.GetPlotAreaData().GetPlotArea().Right) / 2;
                    PlotLine(true);
                }
                else
                {
                    PlotLine(false);
                }
            }
        }

        private bool IsSelected(Point point)
        {
            // Hit tolerance is strictly under 9 pixels: with MouseY 200, a pointer at 208.9 hits
            // and one at 209 does not.
            return Math.Abs(point.Y - MouseY) < 9;
        }

        private Point GetMousePoint(EventArgs e)
        {
            MouseEventArgs mouseArgs = e as MouseEventArgs;
            if (mouseArgs == null)
            {
                // Non-mouse arguments give (0,0), which only hits a line within 9 pixels of the
                // top.
                return new Point();
            }
            return mouseArgs.GetPosition(Containers.GetElementMask().AsCanvas());
        }

        private Point GetMovingPoint(EventArgs e)
        {
            // Mouse-move events arrive wrapped in ChartEventArgs; the real mouse arguments are
            // unwrapped from RealEventArgs.
            ChartEventArgs chartArgs = e as ChartEventArgs;
            if (chartArgs != null)
            {
                MouseEventArgs mouseArgs = chartArgs.RealEventArgs as MouseEventArgs;
                return mouseArgs.GetPosition(Containers.GetElementMask().AsCanvas());
            }
            return new Point();
        }


        /// <summary>
        /// All three visuals are cleared first and plotted last in every case, so a hidden, invalid
        /// or unmappable state erases whatever was drawn before.
        /// </summary>
        private void PlotLine(bool showinformation, double movingY = double.NaN)
        {
            positionVisual.ListLineParameter.Clear();
            positionTextVisual.DataParameter.Clear();
            positionRectVisual.rectParamter.Clear();
            if (IsShow && MainChartVisible && !Weldalio.Core.Security.IsNullOrBad(CurrentSecurity))
            {
                bool check = false;
                // NaN means the line goes at the stored order price; any other value is a drag
                // position used as given.
                if (double.IsNaN(movingY))
                {
                    var trendOrderData = Sdk.TrendOrderLineManager.Instanse.GetTrendOrderData(CurrentSecurity);
                    if (trendOrderData != null)
                    {
                        // As an out argument, MouseY is assigned by the call even when it returns
                        // false, in which case nothing is drawn.
                        check = DataProvider.trendDataCollection.GetMouseYbyYValue(trendOrderData.Price, out MouseY);
                    }
                }
                else
                {
                    MouseY = movingY;
                    check = true;
                }
                if (check)
                {
                    // The line spans the plot width. It is solid while information is shown and
                    // otherwise dashed: 3 units on, 6 off, offset 2.
                    positionVisual.ListLineParameter.Add(new LineParameter(Theme.Pens.MakePen(BrushKeys.Gray9, 1, showinformation ? DashStyles.Solid : new DashStyle(new List<double>() { 3, 6 }, 2)),
                                                                            new Point(Containers.GetPlotAreaData().GetPlotArea().Left, MouseY),
                                                                            new Point(Containers.GetPlotAreaData().GetPlotArea().Right, MouseY)));
                    if (showinformation)
                    {
                        SetCursor(Cursors.SizeAll);
                        // The label is 16 high and centered on the line. If its bottom plus 1
                        // would pass the plot bottom, it is pinned to bottom − 16: with a bottom
                        // of 400 and MouseY 395, 387+17 > 400 gives TopY 384. The top is never
                        // clamped.
                        double TopY = MouseY - 8;
                        if (TopY + 16 + 1 > Containers.GetPlotAreaData().GetPlotArea().Bottom)
                        {
                            TopY = Containers.GetPlotAreaData().GetPlotArea().Bottom - 16;
                        }
                        // A 70-wide box at the chosen edge of the plot area.
                        Point leftPoint = new Point(IsShowLeft ? Containers.GetPlotAreaData().GetPlotArea().Left : (Containers.GetPlotAreaData().GetPlotArea().Right - 70), TopY);
                        Point rigthPoint = new Point(IsShowLeft ? (Containers.GetPlotAreaData().GetPlotArea().Left + 70) : Containers.GetPlotAreaData().GetPlotArea().Right, TopY + 16);

                        positionRectVisual.rectParamter.Add(new RectParameter
                        {
                            rect = new Rect(leftPoint, rigthPoint),
                            pen = new Pen(Theme.Brushes[BrushKeys.Gray9], 1),
                            brush = Theme.Brushes[BrushKeys.Gray9]
                        });
                        // The text starts at the box's top-left and shows a fixed label followed
                        // by the price for the current MouseY.
                        positionTextVisual.DataParameter.points.Add(new FormattedTextPoint
                        (new Point(IsShowLeft ? Containers.GetPlotAreaData().GetPlotArea().Left : Containers.GetPlotAreaData().GetPlotArea().Right - 70, TopY),
                                    Theme.Fonts.MakeFormattedText("价格:" + GetOrderPrice(MouseY), Theme.SolidColorBrushes[BrushKeys.Gray1], ChartHelpers.LabelFontSize)));
                    }
                    else
                    {
                        // The plain dashed line restores the default cursor.
                        SetCursor(HelperFunctions.DefaultCursor);
                    }
                }
            }
            positionVisual.DoPlot();
            positionRectVisual.DoPlot();
            positionTextVisual.DoPlot();
        }

        /// <summary>
        /// Sets the three visuals to the order-line z-index, adds them to Containers as chart
        /// objects, and computes IsShow. It runs once, so Containers must already be set on the
        /// first call.
        /// </summary>
        public void InitVisual()
        {
            if (!IsInit)
            {
                CanvasLayered.SetZIndex(positionVisual.AsDrawingVisual(), TrendCandleZIndexValue.orderLineZIndexValue);
                CanvasLayered.SetZIndex(positionRectVisual.AsDrawingVisual(), TrendCandleZIndexValue.orderLineZIndexValue);
                CanvasLayered.SetZIndex(positionTextVisual.AsDrawingVisual(), TrendCandleZIndexValue.orderLineZIndexValue);
                Containers.AdjustVisuals(positionVisual, VisualType.chartObject, CurdType.paintElement);
                Containers.AdjustVisuals(positionRectVisual, VisualType.chartObject, CurdType.paintElement);
                Containers.AdjustVisuals(positionTextVisual, VisualType.chartObject, CurdType.paintElement);
                RefreshIsShow();
                IsInit = true;
            }
        }

        public void RemoveComponent()
        {
        }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// Notifies the host only when the cursor changes, which keeps repeated mouse moves from
        /// sending the same cursor again.
        /// </summary>
        public void SetCursor(Cursor cursor)
        {
            if (CurrentCursor == cursor)
            {
                return;
            }
            CurrentCursor = cursor;
            NotifyHostEvent?.Invoke(EventType.SetCursor, this, new CursorArgs(cursor));
        }

        /// <summary>
        /// Looks up the order again at release time; if it no longer exists, no order is sent. The
        /// order's direction is kept and only the price changes.
        /// </summary>
        public void UpdateTrendOrderPrice(Point point)
        {
            var trendOrderData = Sdk.TrendOrderLineManager.Instanse.GetTrendOrderData(CurrentSecurity);
            if (trendOrderData != null)
            {
                string orderPrice = GetOrderPrice(point.Y);
                trade_commands.instance.DoTrendOrder(CurrentSecurity, trendOrderData.Direction, orderPrice);
            }
        }

        /// <summary>
        /// Maps the y coordinate to a chart value and formats it with the string from GetDigit as
        /// the format. For instance, if GetDigit returned "F2", 12.3456 would become "12.35".
        /// </summary>
        private string GetOrderPrice(double mouseY)
        {
            double value = DataProvider.trendDataCollection.GetYValueByMouseY(mouseY);
            string digit = DataProvider.trendDataCollection.GetDigit();
            return value.ToString(digit);
        }

        /// <summary>
        /// Contributes no quote fields; returns a new empty list on each call.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }
    }
}
