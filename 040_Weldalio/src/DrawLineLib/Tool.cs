/*
 * Holds the mouse behaviour that the chart drawing tools share, turning clicks and moves into a
 * shape on the chart. Each mouse down first runs StartMouseDown to get a clamped, snapped point,
 * then MouseDownStateChanged to advance CurChartFunction.CurrentState, and only then acts on the
 * new state. The first click creates and selects a graphic through AddNewVisual and
 * GreateGraphics, and later clicks record key point 1, key point 2 or the final key point on it.
 * Between clicks OnMouseMove drags the handle that matches the state. No field holds the shape
 * being drawn; each step finds it again as the first selected item in GraphicsList.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// 工具基类：鼠标按下创建图形，移动，点击完成（或者再拖拽且双击完成）。
    /// </summary>
    public abstract class Tool
    {
        protected Tool()
        {
        }
        /// <summary>
        /// Number of points the tool needs, 2 by default. MouseDownStateChanged completes the shape
        /// after the second click when this is 2, after the third when it is 3, and after the
        /// fourth for any other value.
        /// </summary>
        private int handleCount = 2;
        public int HandleCount
        {
            get
            {
                return this.handleCount;
            }
            set
            {
                this.handleCount = value;
            }
        }
        /// <summary>
        /// Raw canvas position of the last mouse down, stored before any clamping or snapping.
        /// </summary>
        public Point LastPoint { get; set; }
        public ToolType CurToolType { get; set; } = default!;
        /// <summary>
        /// Chart whose positions, state and graphics list the tool reads and changes. Every mouse
        /// handler dereferences it, so it must be set before the first mouse event.
        /// </summary>
        public IDrawLineChartFunction CurChartFunction { get; set; } = default!;
        public System.Windows.Input.Cursor ToolCursor { get; set; } = default!;
        /// <summary>
        /// 鼠标按下转换坐标点
        /// </summary>
        /// <param name="e">鼠标按下事件参数</param>
        /// <returns>转换后的坐标点</returns>
        public Point StartMouseDown(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);

            // LastPoint keeps the unclamped position; only the returned point is adjusted.
            LastPoint = point;
            Rect plotAreaRect = CurChartFunction.GetPlotArea();

            // Clamps the point inside the plot area, one pixel in from the left or top edge and
            // two pixels in from the right or bottom edge. Example: with Left 10 and Right 500, x
            // 3 becomes 11 and x 600 becomes 498.
            if (point.X < plotAreaRect.Left)
                point.X = plotAreaRect.Left + 1;
            else if (point.X > plotAreaRect.Right)
                point.X = plotAreaRect.Right - 2;
            if (point.Y < plotAreaRect.Top)
                point.Y = plotAreaRect.Top + 1;
            else if (point.Y > plotAreaRect.Bottom)
                point.Y = plotAreaRect.Bottom - 2;

            //十字光标
            if (DrawlineManager.GetInstance().IsCixiState)
            {
                // In cross-hair mode the point is replaced by the chart's snapped point, and the
                // cross-hair is drawn there with true as the second argument, where OnMouseMove
                // passes false.
                point = CurChartFunction.GetCixiPoint(point);
                CurChartFunction.DrawCiXiLine(point, true);
            }

            //修复提前十个周期
            point.X = CurChartFunction.FixPointX(point.X);
            //日期为min，解决最右边
            var tempDateT = CurChartFunction.GetDatetimeByMouseX(point.X);
            // A date whose year equals the year of DateTime.MinValue is read as no date under this
            // x, and x is moved to the plot area width.
            if (tempDateT.Year == DateTime.MinValue.Year)
            {
                point.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
            }

            //画线位置
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline ||
                CurToolType == ToolType.RegressionTrend)
            {
                // Graffiti never gets the last-point clamp, even with cross-period drawing on.
                // Regression trend always gets it, even with cross-period drawing off.
                if (CurToolType != ToolType.Graffiti)
                {
                    // This stays -1 when no last x is found, which skips the clamp below.
                    double lastVisibleXpoint = -1;
                    if (CurChartFunction.IsCandle())
                    {
                        //当前最大值集合
                        lastVisibleXpoint = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 1);
                    }
                    else //非Candle
                    {
                        // On non-candle charts the last entry of AllDateTimes sets the limit. An
                        // empty list yields DateTime.MinValue and leaves the limit at -1.
                        var lastDateTime = CurChartFunction.AllDateTimes.LastOrDefault();
                        if (lastDateTime != DateTime.MinValue)
                        {
                            lastVisibleXpoint = CurChartFunction.GetMouseXByDatetime(lastDateTime, false);
                        }
                    }

                    // Example: with a last visible x of 480, a point at x 495 becomes 480, while x
                    // 470 is left unchanged.
                    if (lastVisibleXpoint >= 0 && point.X > lastVisibleXpoint)
                    {
                        point.X = lastVisibleXpoint;
                    }
                }
            }

            return point;
        }

        /// <summary>
        /// 添加图形
        /// </summary>
        /// <param name="point">坐标点</param>
        /// <returns>图形对象</returns>
        public GraphicsBase AddNewVisual(Point point)
        {
            // The hover toolbar is hidden before the new graphic appears.
            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            var newObj = GreateGraphics(point);
            // The chart is attached to the graphic before key point 0 is recorded below.
            newObj.ChartFunction = CurChartFunction;
            // Selection is how every later mouse handler finds this graphic again through
            // GraphicsList.Find.
            newObj.IsSelected = true;

            //判断是否开启跨周期画线
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline && CurToolType != ToolType.Graffiti)
            {
                // A cross-period shape records key point 0 through the cross-period variant and
                // stores the real id of the chart's current period. Every other shape records it
                // through KeyPointToXmlPoint.
                newObj.IsCrossPeriodLine = true;
                newObj.KeyPointToXmlPointCrossPeriod(0);

                newObj.PeriodID = CurChartFunction.GetPeriod().GetRealId().ToString();
            }
            else
            {
                newObj.IsCrossPeriodLine = false;
                newObj.KeyPointToXmlPoint(0);
            }
            
            // The graphic is appended to the end of the list, and the chart is then redrawn.
            CurChartFunction.GraphicsList.Add(newObj);

            CurChartFunction.RefreshDrawing();
            return newObj;
        }

        /// <summary>
        /// Returns the seconds from 1 January 1970 to time. The epoch goes through
        /// TimeZone.ToLocalTime, which converts a date of unspecified kind from UTC to local time,
        /// so time is read as local. The cast drops the fractional seconds.
        /// </summary>
        public static long ToTimestamp(DateTime time)
        {
            TimeSpan ts = (time - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)));
            return (long)ts.TotalSeconds;
        }

        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            // The point is taken before the state changes, and the branches below see the state
            // after this click. Example with HandleCount 3 and continue mode off: the first click
            // moves ButtonClickNotStart to Drawing and creates the graphic. The second moves
            // Drawing to DrawingThirdPoint and records key point 1. The third completes the shape
            // to OverAndSelected and records the final key point with -1.
            Point point = StartMouseDown(e);
            MouseDownStateChanged();
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                AddNewVisual(point);
            }
            else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
            {
                // Only the index of the key point is passed here; the clicked point itself is not.
                GraphicsBase curObj = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curObj != null)
                {
                    if (curObj.IsCrossPeriodLine)
                        curObj.KeyPointToXmlPointCrossPeriod(1);
                    else
                        curObj.KeyPointToXmlPoint(1);
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                GraphicsBase curObj = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curObj != null)
                {
                    if (curObj.IsCrossPeriodLine)
                        curObj.KeyPointToXmlPointCrossPeriod(2);
                    else
                        curObj.KeyPointToXmlPoint(2);
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected 
                     || (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsContinueState))
            {
                // Index -1 records the final point. This runs right after completion, and in
                // continue mode after the last click, when the state has gone back to
                // ButtonClickNotStart rather than to OverAndSelected.
                GraphicsBase curObj = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curObj != null)
                {
                    if (curObj.IsCrossPeriodLine)
                        curObj.KeyPointToXmlPointCrossPeriod(-1);
                    else
                        curObj.KeyPointToXmlPoint(-1);
                }
            }
        }

        public virtual void OnMouseUp(MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Uses the raw mouse position, without the clamping done in StartMouseDown, and always
        /// returns false.
        /// </summary>
        public virtual bool OnMouseMove(MouseEventArgs e)
        {
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);
            if (CurChartFunction.CurrentState == DrawLineState.Drawing || CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint || CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                GraphicsBase curObj = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curObj == null) return false;
                // Selects the handle to drag: 2 while placing the second point, 3 for the third
                // and 4 for the fourth.
                int k = 2;
                switch (CurChartFunction.CurrentState)
                {
                    case DrawLineState.DrawingThirdPoint:
                        k = 3;
                        break;
                    case DrawLineState.DrawingFourthPoint:
                        k = 4;
                        break;
                }
                curObj.MoveHandleTo(point, k);

                CurChartFunction.RefreshDrawing();
            }

            // When no shape is being drawn and cross-hair mode is on, only the cross-hair follows
            // the mouse, drawn with false as the second argument.
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(point, false);
            }

            return false;
        }

        /// <summary>
        /// Advances CurrentState for one mouse down. With continue mode off, the last required
        /// click calls DrawlineCompleted, and a further click on the completed shape sets None. In
        /// continue mode the last click returns the state to ButtonClickNotStart, so the next click
        /// starts a new shape with the same tool.
        /// </summary>
        public virtual void MouseDownStateChanged()
        {
            if (!DrawlineManager.GetInstance().IsContinueState)
            {
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 2)
                        DrawlineCompleted();
                    else
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    if (HandleCount == 3)
                        DrawlineCompleted();
                    else
                        CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    // The fourth point always completes the shape, so a tool never places more
                    // than four points.
                    DrawlineCompleted();
                }
                else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    // A click after completion clears the drawing state, and OnMouseDown then
                    // matches none of its branches.
                    CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
            else
            {
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // In continue mode all graphics are deselected before a new shape starts, so
                    // the graphic this click creates is the only one Find can return.
                    CurChartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    CurChartFunction.CurrentState = HandleCount == 2 ? DrawLineState.ButtonClickNotStart : DrawLineState.DrawingThirdPoint;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    CurChartFunction.CurrentState = HandleCount == 3 ? DrawLineState.ButtonClickNotStart : DrawLineState.DrawingFourthPoint;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
            }
        }

        public virtual bool OnMouseDoubleClick(MouseEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// 创建图形对象
        /// </summary>
        /// <param name="point">创建坐标点.</param>
        /// <returns>图形对象</returns>
        private GraphicsBase? GreateGraphics(Point point)
        {
            // Builds the graphic for CurToolType with its first point at the click. The chart is
            // read from the manager's current function rather than from CurChartFunction.
            IDrawLineChartFunction function = DrawlineManager.GetInstance().CurrentFunc;
            // Offset for the second point: 5 pixels, or on candle charts the stick interval plus
            // the stick width. Example: an interval of 3 and a width of 7 give x 10, so a half
            // line clicked at (100, 50) gets its second point at (110, 60).
            double x = 5;
            if (function.IsCandle())
            {
                x = function.GetStickInterval() + function.GetStickWidth();
            }

            if (CurToolType == ToolType.HalfLine)
            {
                return new GraphicsHalfLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.Line)
            {
                // Line, path line, arrow line and the Lang lines always use a fixed 5-pixel
                // offset, whatever the chart type.
                return new GraphicsLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.PathLine)
            {
                return new GraphicsPathLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.PeriodLine)
            {
                return new GraphicsPeriodLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.StraightLine)
            {
                return new GraphicsStraightLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.TimeRuler)
            {
                return new GraphicsTimeRuler(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.ArrowLine)
            {
                return new GraphicsArrowLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.Lang3Line)
            {
                return new Graphics3LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.Lang5Line)
            {
                return new Graphics5LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.Lang8Line)
            {
                return new Graphics8LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.AmplitudeRuler)
            {
                return new GraphicsAmplitudeRuler(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.JiangEnAngleLine)
            {
                return new GraphicsJiangEnAngleLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.SpeedResistance)
            {
                return new GraphicsSpeedResistance(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.GoldenSectionLine)
            {
                return new GraphicsGoldenSectionLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.FibPeriodLine)
            {
                return new GraphicsFibPeriodLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.TargetMeasureLine)
            {
                return new GraphicsTargetMeasureLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.ResistanceArchLine)
            {
                return new GraphicsResistanceArchLine(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.TrueCircle)
            {
                return new GraphicsTrueCircle(point, new Point(point.X + x, point.Y + x));
            }
            if (CurToolType == ToolType.AndrewPichforkLine)
            {
                // Pitchfork, channel, fence, parallel, triangle and wave ruler shapes are created
                // with a third point of (-1, -1), and the flag channel with a third and a fourth.
                // Most of them place the second point on the first point's y.
                return new GraphicsAndrewPichForkLine(point, new Point(point.X + x, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.ArrowMarkDown)
            {
                // Arrow marks and text take an empty string and the click point only. The arrow
                // marker and the callout also get a second point, offset by 30 and 10 pixels.
                return new GraphicsArrowMarkDown(string.Empty, point);
            }
            if (CurToolType == ToolType.ArrowMarker)
            {
                return new GraphicsArrowMarker(string.Empty, point,
                    new Point(point.X + 30, point.Y + 30));
            }
            if (CurToolType == ToolType.ArrowMarkUp)
            {
                return new GraphicsArrowMarkUp(string.Empty, point);
            }
            if (CurToolType == ToolType.Callout)
            {
                return new GraphicsCallout(string.Empty, point, new Point(point.X + 10, point.Y + 10));
            }
            if (CurToolType == ToolType.ChannelLine)
            {
                return new GraphicsChannelLine(point,
                    new Point(point.X + x, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.FenceLine)
            {
                return new GraphicsFenceLine(point, new Point(point.X + x, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.ParallelLine)
            {
                return new GraphicsParallelLine(point, new Point(point.X + x, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.Text)
            {
                return new GraphicsText(string.Empty, point);
            }
            if (CurToolType == ToolType.HorizonLine)
            {
                return new GraphicsHorizonLine(point);
            }
            if (CurToolType == ToolType.VerticalLine)
            {
                return new GraphicsVerticalLine(point);
            }
            if (CurToolType == ToolType.WaveRuler)
            {
                return new GraphicsWaveRuler(point, new Point(point.X + x, point.Y + x),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.Rectangle)
            {
                // Rectangle, ellipse and box line take corner coordinates: the click, and the
                // click shifted by x on both axes.
                return new GraphicsRectangle(point.X, point.Y, point.X + x, point.Y + x);
            }
            if (CurToolType == ToolType.Ellipse)
            {
                return new GraphicsEllipse(point.X, point.Y, point.X + x, point.Y + x);
            }

            if (CurToolType == ToolType.NewBoxLine)
            {
                return new GraphicsNewBoxLine(point.X, point.Y, point.X + x, point.Y + x);
            }

            if (CurToolType == ToolType.RegressionTrend)
            {
                return new GraphicsRegressionTrend(point, new Point(point.X + x, point.Y));
            }

            if (CurToolType == ToolType.Graffiti)
            {
                // Graffiti starts with both points at the click and also receives the chart
                // function.
                return new GraphicsGraffitiLine(point, point, function);
            }

            if (CurToolType == ToolType.PercentageLine)
            {
                return new GraphicsPercentageLine(point, new Point(point.X + x, point.Y));
            }

            if (CurToolType == ToolType.Triangle)
            {
                return new GraphicsTriangle(point, new Point(point.X + x, point.Y), new Point(-1, -1));
            }
            if (CurToolType == ToolType.BullProfitLine)
            {
                return new GraphicsBullProfitLossLine(point, new Point(point.X + x, point.Y));
            }
            if (CurToolType == ToolType.BearProfitLine)
            {
                return new GraphicsBearProfitLossLine(point, new Point(point.X + x, point.Y));
            }

            if (CurToolType == ToolType.FlagChannelLine)
            {
                return new GraphicsFlagChannelLine(point, new Point(point.X + x, point.Y + x), new Point(-1, -1), new Point(-1, -1));
            }
            // Any tool type not listed gives null.
            return null;
        }

        /// <summary>
        /// 画线绘制结束
        /// </summary>
        private void DrawlineCompleted()
        {
            // The finished shape stays selected, the toolbar button is unchecked with an empty
            // argument, and the manager switches back to the pointer tool.
            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
        }
    }
}
