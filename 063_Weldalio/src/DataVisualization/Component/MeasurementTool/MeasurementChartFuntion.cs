/*
 * Links the measurement graphic to one main or deputy chart as an IChartFunction: it takes chart
 * events in OnNotifyCustomizedEvent, turns mouse input into the two points and redraws.
 * CurrentState goes to Ready when the tool is switched on and to DrawingType when a left press
 * sets the first point. It becomes Drawed when a release lands elsewhere, and returns to Ready on
 * the next press, which hides the shape. Points are kept both as pixels on the graphic and as
 * price/time anchors, so ReDraw can place them again after a reload. Conversions between pixels
 * and values use whichever indicator, candle or trend collection DataProvider holds.
 */
using Flight.Base;
using Flight.Sdk;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineTool.Model;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Weldalio.UI;
using Weldalio.Resource.Cursors;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using ChartFunctionManager = Weldalio.DrawLineLib.ChartFunctionManager;
using ChartFunctionName = Weldalio.DrawLineLib.ChartFunctionManager.ChartFunctionName;

namespace Weldalio.DataVisualization.Component.MeasurementTool
{
    public class MeasurementChartFuntion : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        #region 字段

        private Cursor _whiteCursor;
        private Cursor _blackCursor;
        /// <summary>
        /// Uses the black ruler cursor on a dark theme and the white one otherwise; each is loaded
        /// once and cached until RemoveComponent clears both.
        /// </summary>
        private Cursor _currentCursor
        {
            get
            {
                if (DrawlineUtil.IsDarkThemeColor)
                {
                    if (_blackCursor == null)
                    {
                        _blackCursor = CursorManager.RulerBlack;
                    }
                    return _blackCursor;
                }
                else
                {
                    if (_whiteCursor == null)
                    {
                        _whiteCursor = CursorManager.RulerWhite;
                    }
                    return _whiteCursor;
                }
            }
        }
        private IGetContainer _containers;
        public IOuterDataProvider DataProvider { get; set; }
        /// <summary>
        /// The graphic belongs to this chart function alone; it joins the master chart's drawline
        /// canvas when Containers is set.
        /// </summary>
        MeasureToolGraphic _measureToolGraphic = new MeasureToolGraphic();
        private Canvas _currentCanvas;

        #endregion

        #region 成员属性
        public IGetContainer Containers
        {
            get { return _containers; }
            set
            {
                // A non-null container registers the graphic visual with the master chart and
                // caches its element mask canvas. A null value detaches nothing; removal happens
                // in RemoveComponent.
                _containers = value;
                if (_containers != null)
                {
                    _containers.MasterChart.AdjustVisuals(_measureToolGraphic, VisualType.DrawlineInKLine, VisualLevelType.OnDrawlineCanvas, CurdType.Create);
                    _currentCanvas = Containers.MasterChart.GetElementMask().AsCanvas();
                }
            }
        }
        public ComponentType componentType
        {
            get { return ComponentType.特定图形工具; }
        }
        public string IndicatorKey { get; set; }
        /// <summary>
        /// Events shared by main and deputy charts; the constructor adds the mouse, reload and
        /// sub-chart events for the chart kind.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.OpenSubChart,
            EventType.CloseSubChart,
            EventType.MasterReloadCompleted,
            EventType.Sync,
            EventType.MouseMove,
            EventType.DrawlineChartMouseUp,
        };
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public bool IsNeedReverseNotify { get; set; } = true;
        public bool IsDeputyChart { get; set; }
        public DrawLineState CurrentState { get; set; }

        public Canvas CurCanvas
        {
            get
            {
                // Falls back to reading the mask canvas from Containers when none is cached, so
                // Containers must be set before this is read.
                if (_currentCanvas == null)
                {
                    return Containers.MasterChart.GetElementMask().AsCanvas();
                }
                else
                {
                    return _currentCanvas;
                }
            }
        }

        /// <summary>
        /// Deputy charts subscribe to ChartMouseDown/Up and the Deputy reload and sub-chart events.
        /// Main charts subscribe to plain MouseDown/Up, ReloadCompleted and SubChartChanged. Both
        /// get KeyPress.
        /// </summary>
        public MeasurementChartFuntion(bool isDeputyChart)
        {
            IsDeputyChart = isDeputyChart;
            if (isDeputyChart)
            {
                NeededEvents.Add(EventType.ChartMouseDown);
                NeededEvents.Add(EventType.ChartMouseUp);
                NeededEvents.Add(EventType.DeputyReloadCompleted);
                NeededEvents.Add(EventType.DeputySubChartChanged);
                NeededEvents.Add(EventType.Sync);
            }
            else
            {
                NeededEvents.Add(EventType.MouseDown);
                NeededEvents.Add(EventType.MouseUp);
                NeededEvents.Add(EventType.ReloadCompleted);
                NeededEvents.Add(EventType.SubChartChanged);
            }
            NeededEvents.Add(EventType.KeyPress);
            // Links the graphic back for value conversion, and registers with the manager so this
            // chart is switched along with all others.
            _measureToolGraphic.ChartFunction = this;
            MeasureToolManager.GetInstance().MeasureChartfuntions.Add(this);
        }
        #endregion

        #region 成员方法
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // The measurement needs no quote fields.
            return new List<QuoteField>();
        }
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.ReloadCompleted:
                case EventType.DeputyReloadCompleted:
                case EventType.MasterReloadCompleted:
                    // After any reload the stored price/time anchors are projected again, so the
                    // shape follows the new scale.
                    ReDraw();
                    break;
                case EventType.OpenSubChart:
                case EventType.CloseSubChart:
                case EventType.SubChartChanged:
                case EventType.DeputySubChartChanged:
                    CancelMeasureTool();/*打开其他子图后，关闭测量工具*/
                    break;
                case EventType.MouseDown:
                case EventType.ChartMouseDown:
                    // Mouse input is handled only while measurement or no chart function is
                    // active, so presses meant for another drawing tool are left alone.
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Measurement || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Null)
                    {
                        ChartMouseDown(e);
                    }
                    break;
                case EventType.MouseMove:
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Measurement || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Null)
                    {
                        ChartMouseMove(e);
                    }
                    break;
                case EventType.MouseUp:
                case EventType.ChartMouseUp:
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Measurement || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Null)
                    {
                        ChartMouseUp(e);
                    }
                    break;
                case EventType.KeyPress:
                    if (e == null)
                    {
                        return;
                    }
                    KeyResultArgs realArgs = e as KeyResultArgs;
                    // Only a key press aimed at this component type and arriving while measurement
                    // is active switches the tool off. IsDone makes the first chart function that
                    // handles it the only one to act; every later one returns.
                    if (realArgs != null && realArgs.ComponentType == ComponentType.特定图形工具 && ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionName.Measurement)
                    {
                        if (realArgs.IsDone)
                        {
                            return;
                        }
                        MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
                        realArgs.IsDone = true;
                    }
                    break;
                case EventType.DrawlineChartMouseUp:
                    if (e != null)
                    {
                        ChartEventArgs eventArgs = e as ChartEventArgs;
                        if (eventArgs != null)
                        {
                            // Each registered chart function may receive the same args. Marking
                            // them done before toggling stops a second instance from toggling the
                            // tool straight back.
                            if (eventArgs != null && eventArgs.IsDone == false)
                            {
                                eventArgs.IsDone = true;
                                MeasureToolManager.GetInstance().MeasureBtnIsChecked = !MeasureToolManager.GetInstance().MeasureBtnIsChecked;
                                string operation = MeasureToolManager.GetInstance().MeasureBtnIsChecked ? "开启" : "关闭";
                                BratenorControl.SendActionInPage(0x01, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "测量工具", operation);
                            }
                        }
                    }
                    break;
            }
        }
        public void RegistComponent()
        {

        }
        /// <summary>
        /// Detaches the visual, leaves the manager's list, and releases CurrentFunc if it points
        /// here, so a removed chart left in DrawingType cannot block input on other charts.
        /// </summary>
        public void RemoveComponent()
        {
            if (_containers != null)
            {
                _containers.MasterChart.AdjustVisuals(_measureToolGraphic, VisualType.DrawlineInKLine, VisualLevelType.OnDrawlineCanvas, CurdType.Remove);
            }
            MeasureToolManager.GetInstance().MeasureChartfuntions.Remove(this);
            if (MeasureToolManager.GetInstance().CurrentFunc == this)
            {
                MeasureToolManager.GetInstance().CurrentFunc = null;
            }
            _blackCursor = null;
            _whiteCursor = null;
        }
        private void CancelMeasureTool()
        {
            // Goes through the manager so every chart's measurement is cleared, not just this one.
            MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
        }
        private void ChartMouseDown(EventArgs e)
        {
            // Another chart is mid-drag, so this chart leaves the press alone.
            if (MeasureToolManager.GetInstance().CurrentFunc != null
                && MeasureToolManager.GetInstance().CurrentFunc != this
                && MeasureToolManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingType)
            {
                return;
            }
            MouseButtonEventArgs realEventArgs = e as MouseButtonEventArgs;
            // Only a single left press inside this chart's plot area starts or clears a
            // measurement; double clicks and other buttons pass through.
            if (realEventArgs.ChangedButton != MouseButton.Left
                || realEventArgs.ClickCount > 1
                || InsideCurrentChart(realEventArgs) == false)
            {
                return;
            }
            // This chart becomes CurrentFunc even when the press neither starts nor clears a
            // measurement.
            MeasureToolManager.GetInstance().CurrentFunc = this;
            // Ready: the press sets the first point, snapped to a candle or trend centre, and
            // stores its price and time for later redraws.
            if (CurrentState == DrawLineState.Ready)
            {
                CurrentState = DrawLineState.DrawingType;
                Point mousePoint = realEventArgs.GetPosition(CurCanvas);
                mousePoint.X = FixPointX(mousePoint.X);
                // 将偏离中心的点进行平移
                _measureToolGraphic.FirstPoint = mousePoint;
                _measureToolGraphic.FirstKeyPoint.Price = GetYValueByMouseY(mousePoint.Y);
                _measureToolGraphic.FirstKeyPoint.RealTime = GetDatetimeByMouseX(mousePoint.X);
                // SecondPoint returns to (0,0), which RefreshDrawing treats as unset, so no old
                // shape flashes before the mouse moves.
                _measureToolGraphic.SecondPoint = new Point();
                _measureToolGraphic.Visible = true;
                NotifyCrossLine();
                return;
            }
            // Drawed: the press hides the finished measurement and goes back to Ready, so a new
            // measurement takes one more press.
            if (CurrentState == DrawLineState.Drawed)
            {
                CurrentState = DrawLineState.Ready;
                _measureToolGraphic.Visible = false;
                _measureToolGraphic.RefreshDrawing();
                NotifyCrossLine();
                return;
            }
            return;
        }
        private void ChartMouseMove(EventArgs e)
        {
            if (MeasureToolManager.GetInstance().CurrentFunc != null
                && MeasureToolManager.GetInstance().CurrentFunc != this
                && MeasureToolManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingType)
            {
                return;
            }
            ChartEventArgs chartEventArgs = e as ChartEventArgs;
            // Args may come wrapped in a ChartEventArgs whose RealEventArgs holds the mouse data,
            // or arrive as mouse args directly.
            MouseEventArgs mouseArgs = (chartEventArgs != null ? chartEventArgs.RealEventArgs : e) as MouseEventArgs;
            if (InsideCurrentChart(mouseArgs) == false)
            {
                return;
            }
            Point mosePoint = mouseArgs.GetPosition(CurCanvas);
            // Only during DrawingType does the second point follow the snapped cursor; wrapped
            // args are marked done so the chart does no further work on this move.
            if (CurrentState == DrawLineState.DrawingType)
            {
                mosePoint.X = FixPointX(mosePoint.X);
                _measureToolGraphic.SecondPoint = mosePoint;
                _measureToolGraphic.RefreshDrawing();
                if (chartEventArgs != null)
                    chartEventArgs.IsDone = true;
            }
        }
        private void ChartMouseUp(EventArgs e)
        {
            if (MeasureToolManager.GetInstance().CurrentFunc != null
                    && MeasureToolManager.GetInstance().CurrentFunc != this
                    && MeasureToolManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingType)
            {
                return;
            }
            MouseButtonEventArgs realEvent = e as MouseButtonEventArgs;
            // No button check here, so a left or right release can finish the measurement.
            if (realEvent.ClickCount > 1 || InsideCurrentChart(realEvent) == false)
            {
                return;
            }
            if (CurrentState == DrawLineState.DrawingType)
            {
                if (_measureToolGraphic.SecondPoint.X != 0 || _measureToolGraphic.SecondPoint.Y != 0)/*鼠标第一次弹起没数据；右键或左键第二次弹起*/
                {
                    // A release at the first point itself keeps DrawingType. A click without
                    // moving therefore keeps the drag going: the mouse moves, and the next release
                    // finishes it, because a press in DrawingType changes nothing.
                    if (_measureToolGraphic.SecondPoint.X != _measureToolGraphic.FirstPoint.X || _measureToolGraphic.SecondPoint.Y != _measureToolGraphic.FirstPoint.Y)
                    {
                        // Finishing restores the ruler cursor and stores the second point's price
                        // and time so ReDraw can place it again.
                        SetCursor(_currentCursor);
                        _measureToolGraphic.SecondKeyPoint.Price = GetYValueByMouseY(_measureToolGraphic.SecondPoint.Y);
                        _measureToolGraphic.SecondKeyPoint.RealTime = GetDatetimeByMouseX(_measureToolGraphic.SecondPoint.X);
                        // State becomes Drawed and the graphic stays visible, so the measurement is
                        // shown until the next click.
                        CurrentState = DrawLineState.Drawed;
                        _measureToolGraphic.RefreshDrawing();
                        NotifyCrossLine();
                        if (realEvent.ChangedButton == MouseButton.Right)
                        {
                            // Marks a right-button release handled so it goes no further once it
                            // has finished a measurement.
                            realEvent.Handled = true;
                        }
                    }
                }
            }
        }
        private bool InsideCurrentChart(MouseEventArgs e)
        {
            // A point counts as inside only with non-null args, attached containers, a visible
            // canvas and a position within the plot area.
            if (e == null || Containers == null)
            {
                return false;
            }
            if (CurCanvas.IsVisible == false)
            {
                return false;
            }
            Point plotPoint = e.GetPosition(CurCanvas);
            if (GetPlotArea().Contains(plotPoint) == false)
            {
                return false;
            }
            return true;
        }
        private void ReDraw()
        {
            // On a hidden canvas the pixel positions are left as they are and only the visual is
            // refreshed.
            if (CurCanvas.IsVisible == false)
            {
                _measureToolGraphic.RefreshDrawing();
                return;
            }
            // A zero-height plot area cannot map prices to pixels, so the points are recomputed
            // only when it has height.
            if (GetPlotArea().Height > 0)
            {
                double X1 = GetMouseXByDatetime(_measureToolGraphic.FirstKeyPoint.RealTime);
                double Y1 = GetMouseYbyData(_measureToolGraphic.FirstKeyPoint.Price);
                _measureToolGraphic.FirstPoint = new Point(X1, Y1);
                double X2 = GetMouseXByDatetime(_measureToolGraphic.SecondKeyPoint.RealTime);
                double Y2 = GetMouseYbyData(_measureToolGraphic.SecondKeyPoint.Price);
                _measureToolGraphic.SecondPoint = new Point(X2, Y2);
            }

            _measureToolGraphic.RefreshDrawing();
        }
        public double FixPointX(double x)
        {
            // Snaps X to a candle centre on a candle chart, otherwise uses the trend collection's
            // cross-line centring; one of the two must be present.
            if (DataProvider.CandleDataCollection == null)
            {
                return DataProvider.TrendDataCollection.AddCrossLineToCenter(x);
            }
            else
            {
                return DataProvider.CandleDataCollection.FixPointToKLineCenter(x);
            }
        }
        public void NotifyCrossLine()
        {
            // Asks the host to update the price line, with no sender and no args.
            NotifyHostEvent?.Invoke(EventType.ChangePriceLineInKLine
                                  , null, null);
        }
        public void SetCursor(Cursor cursor)
        {
            NotifyHostEvent?.Invoke(EventType.ChangeMouseCursor, this, new CursorArgs(cursor));
        }


        public Rect GetPlotArea()
        {
            return Containers.MasterChart.GetPlotAreaData().GetPlotArea();
        }

        #region 给ChartFuntion做接口

        internal void StartDrawGraphic()
        {
            // Called by the manager when the tool is switched on, so the next left press starts a
            // measurement.
            CurrentState = DrawLineState.Ready;
            SetCursor(_currentCursor);
        }

        internal void RemoveGraphic()
        {
            // UnDrawing is neither Ready nor Drawed, so presses are ignored until the tool is
            // switched on again.
            CurrentState = DrawLineState.UnDrawing;
            _measureToolGraphic.Visible = false;
            _measureToolGraphic.RefreshDrawing();
            SetCursor(Cursors.Arrow);
        }
        #endregion

        #region 主内外图切换封装
        /// <summary>
        /// An indicator collection does its own conversion. Otherwise the ratio is measured up from
        /// the plot bottom and the axis turns it into a price; with no collection the result is 0.
        /// </summary>
        public double GetYValueByMouseY(double mouseY)
        {
            double y = 0;
            if (DataProvider.IndicatorCollection != null)
            {
                return DataProvider.IndicatorCollection.GetYValueByMouseY(mouseY);
            }
            else if (DataProvider.CandleDataCollection != null)
            {
                // Example: plot top 50, height 200 and mouse Y 100 give 1 - 50 / 200 = 0.75, three
                // quarters of the way up the axis.
                double ratio = 1 - (mouseY - GetPlotArea().TopLeft.Y) / GetPlotArea().Height;
                y = DataProvider.CandleDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                double ratio = 1 - (mouseY - GetPlotArea().TopLeft.Y) / GetPlotArea().Height;
                y = DataProvider.TrendDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            return y;
        }
        /// <summary>
        /// 用K线数据换取相应的时间
        /// </summary>
        /// <param name="ptX"></param>
        /// <returns></returns>
        public DateTime GetDatetimeByMouseX(double ptX)
        {
            if (DataProvider.CandleDataCollection != null)
            {
                return DataProvider.CandleDataCollection.GetDatetimeByMouseX(ptX);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                return DataProvider.TrendDataCollection.GetDatetimeByMouseX(ptX);
            }
            // Returns the default DateTime when neither candle nor trend data is present.
            return new DateTime();
        }
        /// <summary>
        /// 根据时间获取X坐标
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public double GetMouseXByDatetime(DateTime dateTime)
        {
            if (DataProvider.CandleDataCollection != null)
            {
                return DataProvider.CandleDataCollection.GetMouseXByDatetime(dateTime);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                return DataProvider.TrendDataCollection.GetMouseXByDatetime(dateTime);
            }
            // Returns 0 when neither candle nor trend data is present.
            return 0;
        }
        /// <summary>
        /// Inverse of GetYValueByMouseY: it maps a price or value to a pixel Y through the same
        /// collection order, giving 0 when none is present.
        /// </summary>
        public double GetMouseYbyData(double yData)
        {
            double y = 0;
            if (DataProvider.IndicatorCollection != null)
            {
                DataProvider.IndicatorCollection.GetMouseYbyYValue(yData, out y);
            }
            else if (DataProvider.CandleDataCollection != null)
            {
                DataProvider.CandleDataCollection.GetMouseYbyYValue(yData, out y);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                // A trend value outside the axis range is extrapolated linearly from the first
                // range. Example: max 110, min 90 and height 200 give 10 px per unit, so 115 maps
                // to 50 px above the plot top.
                if (DataProvider.TrendDataCollection.GetYAxis().is_in_range(yData) == false
                    && ((ContinousAxis<double>)DataProvider.TrendDataCollection.GetYAxis()).ranges.Count > 0)
                {
                    double max = ((ContinousAxis<double>)DataProvider.TrendDataCollection.GetYAxis()).ranges[0].max;
                    double min = ((ContinousAxis<double>)DataProvider.TrendDataCollection.GetYAxis()).ranges[0].min;
                    double plotY = GetPlotArea().Height / (max - min);
                    return (GetPlotArea().Top - (yData - max) * plotY);
                }
                double ratio = ((ContinousAxis<double>)DataProvider.TrendDataCollection.GetYAxis()).ConvertValueToRatio(yData, Double.NaN, false);
                // Turns the axis ratio back into pixels: ratio 1 is the plot top and ratio 0 the
                // bottom.
                y = (1 - ratio) * GetPlotArea().Height + GetPlotArea().TopLeft.Y;
            }
            return y;
        }
        /// <summary>
        /// Checks indicator, then trend, then candle data; with none present it falls back to two
        /// decimals.
        /// </summary>
        public string GetDigit()
        {
            if (DataProvider.IndicatorCollection != null)
            {
                return DataProvider.IndicatorCollection.GetDigit();
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                return DataProvider.TrendDataCollection.GetDigit();
            }
            else if (DataProvider.CandleDataCollection != null)
            {
                return DataProvider.CandleDataCollection.GetDigit();
            }
            return "F2";
        }

        #endregion
        #endregion
    }
}
