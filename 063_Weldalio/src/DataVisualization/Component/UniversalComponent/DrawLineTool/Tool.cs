/*
 * Holds the base drawing tool, the eraser and the list of tool types. A chart forwards mouse
 * events to the active Tool. OnMouseDown first normalizes the click with StartMouseDown, then
 * advances CurChartFunction.CurrentState through MouseDownStateChanged, and only then acts on the
 * new state: it creates the figure on entering Drawing, or records key point 1, 2 or -1 as later
 * clicks land. The figure being drawn is never held in a field; every handler looks it up again as
 * the first selected item in GraphicsList. Between clicks, OnMouseMove drags the handle of the
 * point being placed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Core.DataModel;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Selects which figure GreateGraphics builds and which cursor a subclass loads. Members with
    /// no branch in GreateGraphics, such as Pointer or WaveTime, produce no figure there.
    /// </summary>
    public enum ToolType
    {
        Graffiti, //涂鸦线 最新要求涂鸦画线移到线画线中去
        Line, //线画线
        Rectangle, //矩形
        HorizonLine, //水平线
        VerticalLine, //垂直线
        Triangle, //三角形
        BullProfitLine,//多方盈亏线
        BearProfitLine,//空方盈亏线
        ParallelLine,//平行线
        ChannelLine,//轨道线
        FenceLine,//棚型
        FlagChannelLine,//旗型线
        Ellipse,//椭圆
        Text, //文本
        SpeedResistance,//压力线
        PathLine,//折线
        PeriodLine,//周期线
        WaveRuler,//波动率尺
        HalfLine,//射线
        StraightLine,//直线
        Callout,//引线标注
        ArrowMarker,//箭头标记
        Lang3Line,//2/3线
        Lang5Line,//2/4线
        Lang8Line,//2/5线
        TargetMeasureLine,//目标衡量线
        AndrewPichforkLine,//安德鲁斯叉线
        TimeRuler,//时间价格尺
        PercentageLine,//百分比线
        NewBoxLine,//箱体线
        WaveTime,//波动时差
        AmplitudeRuler,//振幅周期尺
        GoldenSectionLine,//黄金分割线
        JiangEnAngleLine,//江恩角度线
        TrueCircle,//真圆
        FibPeriodLine,//斐波那契周期
        ArrowLine,//箭头线
        ArrowMarkUp,//向上箭头
        ArrowMarkDown,//向下箭头
        ResistanceArchLine,//阻力拱线
        RegressionTrend,//回归趋势线
		Pointer,//选择
        FibRetracementLine,//斐波那契回调线
        FibTimeZoneLine,//斐波那契时间线
        FibCircleLine,//斐波那契周期线
		MarkColor,//点色
		WaveLine, //波动线
		EqualPeriodLine, //等周期线
		IndependentChannel, //艾略特独立通道线
		TrendChannelLine, //艾略特趋势通道线
		ProportionalMark //艾略特比例标尺
    }

    /// <summary>
    /// Deletes a drawn figure on click instead of drawing one. It overrides both mouse-down and
    /// mouse-move, so the base state machine never runs for it.
    /// </summary>
    public class ToolEraser : Tool
    {
        /// <summary>
        /// Shown while the pointer is over any figure; ToolCursor is shown everywhere else.
        /// </summary>
        Cursor hitCursor;
        public ToolEraser()
        {
            hitCursor = CommonHelpers.GetCursorByResource(DrawLineResource.eraser_hit);
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point Position = e.GetPosition(this.CurChartFunction.CurrentCanvas);
            GraphicsBase selectedItem = null;
            //画线优先级 最近画的线优先级最高
            for (int i = this.CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsBase item = CurChartFunction.GraphicsList[i];
                // MakeHitTest returns 0 for a hit. Only the topmost hit counts: if it is locked,
                // the unlock tip is shown and the loop stops, so an unlocked figure beneath it is
                // not erased.
                if (item.MakeHitTest(Position) == 0)
                {
                    if (!item.Locked)
                    {
                        selectedItem = item;
                        break;
                    }
                    else
                    {
                        DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                        break;
                    }
                }
            }
            if (selectedItem != null)
            {
                // After removal the manager switches back to the pointer tool, so one eraser
                // activation deletes at most one figure. The remaining drawings are saved at once.
                this.CurChartFunction.GraphicsList.Remove(selectedItem);
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                //在线变化时需要保存
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
            }
        }

        public override void OnMouseMove(ChartEventArgs e)
        {
            Point Position = (e.RealEventArgs as System.Windows.Input.MouseEventArgs).GetPosition(this.CurChartFunction.CurrentCanvas);

            GraphicsBase selectedItem = null;
            // Uses the same newest-first hit test as OnMouseDown but without the lock check, so
            // the hit cursor also appears over locked figures.
            for (int i = this.CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsBase item = CurChartFunction.GraphicsList[i];
                if (item.MakeHitTest(Position) == 0)
                {
                    selectedItem = item;
                    break;
                }
            }
            if (selectedItem != null)
            {
                this.CurChartFunction.SetCursor(this.hitCursor);
            }
            else
            {
                this.CurChartFunction.SetCursor(this.ToolCursor);
            }
        }
    }


    /// <summary>
    /// Shared base for drawing tools. CurChartFunction must be set before any handler runs, because
    /// every method reads the canvas, plot area, state and GraphicsList from it.
    /// </summary>
    public abstract class Tool
    {
        
        /// <summary>
        /// Number of points the figure needs. MouseDownStateChanged compares it only with 2 and 3,
        /// so any other value behaves like 4.
        /// </summary>
        public int HandleCount { get; set; } = 2;

        /// <summary>
        /// Raw canvas position of the latest click, stored before StartMouseDown clamps, adjusts or
        /// aligns it.
        /// </summary>
        public Point LastPoint { get; set; }
        public ToolType CurToolType { get; set; }

        public DrawLineChartFunction CurChartFunction { get; set; }

        public Cursor ToolCursor { get; set; }

        /// <summary>
        /// Turns the raw click into the point stored for the figure, in this order: clamp into the
        /// plot area, apply the optional GetCixiPoint adjustment, align with FixPointX, then cap at
        /// the last data point for cross-period drawing or regression trends. Clamping leaves a
        /// 1-pixel margin at the left and top and a 2-pixel margin at the right and bottom. For a
        /// plot area spanning X 50 to 650, a click at X 20 becomes 51 and a click at X 700 becomes
        /// 648.
        /// </summary>
        public Point StartMouseDown(MouseButtonEventArgs e)
        {
            Point Position = e.GetPosition(this.CurChartFunction.CurrentCanvas);

            LastPoint = Position;
            Rect plotArea = this.CurChartFunction.PlotAreaData().GetPlotArea();
            if (Position.X < plotArea.Left)
            {
                Position.X = plotArea.Left + 1;
            }
            else if (Position.X > plotArea.Right)
            {
                Position.X = plotArea.Right - 2;
            }
            if (Position.Y < plotArea.Top)
            {
                Position.Y = plotArea.Top + 1;
            }
            else if (Position.Y > plotArea.Bottom)
            {
                Position.Y = plotArea.Bottom - 2;
            }
            if (DrawlineManager.GetInstance().IsCixiState)
            {
                Position = CurChartFunction.GetCixiPoint(Position);
                // The adjusted point is passed to DrawCiXiLine with true before the X alignment
                // below runs on it.
                CurChartFunction.DrawCiXiLine(Position, true);
            }

            Position.X = CurChartFunction.FixPointX(Position.X); // 校正画线坐标为固定值，使得画线坐标点均在蜡烛图的边界点上
            if (CurChartFunction.GetDatetimeByMouseX(Position.X).Year == 1)//1是当前系统未识别的时间值
            {
                // This fallback X is still subject to the data cap that follows.
                Position.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
            }

            // Regression trends are capped even when cross-period drawing is off; graffiti is
            // never capped.
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline || CurToolType == ToolType.RegressionTrend)
            {
                //非涂鸦线
                if (CurToolType != ToolType.Graffiti)
                {
                    double maxX;
                    // On candle charts the cap is the X of the last axis index. Otherwise it is
                    // the X of the last cached trend entry plus AuctionWidth. Example: if the last
                    // candle sits at X 600, a click clamped to 648 is pulled back to 600.
                    if (CurChartFunction.IsCandle())
                    {
                        maxX = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 1);
                    }
                    else
                    {
                        int index = CurChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData().data.Count - 1;
                        maxX = CurChartFunction.DataProvider.trendDataCollection.GetMouseXByIndex(index) + CurChartFunction.DataProvider.trendDataCollection.AuctionWidth;
                    }
                    if (Position.X > maxX)
                    {
                        Position.X = maxX;
                    }
                }
            }

            return Position;
        }

        /// <summary>
        /// Hides the hover toolbar, creates the figure for the current tool and marks it selected
        /// so later handlers can find it. It then records key point 0, appends the figure to
        /// GraphicsList and redraws. Cross-period figures record key point 0 through the
        /// cross-period variant and store the real id of the chart's current period.
        /// </summary>
        public GraphicsBase AddNewVisual(Point point)
        {
            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            GraphicsBase grpLine = GreateGraphics(point);
            grpLine.ChartFunction = CurChartFunction;
            grpLine.IsSelected = true;
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline && CurToolType != ToolType.Graffiti)
            {
                grpLine.IsCrossPeriodLine = true;
                grpLine.KeyPointToXmlPointCrossPeriod(0);
                grpLine.PeriodID = CurChartFunction.GetPeriod().GetRealId().ToString();
            }
            else
            {
                grpLine.IsCrossPeriodLine = false;
                grpLine.KeyPointToXmlPoint(0);
            }
            // The figure is appended last, so the eraser's newest-first hit test treats it as
            // topmost.
            this.CurChartFunction.GraphicsList.Add(grpLine);
            CurChartFunction.RefreshDrawing();

            return grpLine;
        }

        /// <summary>
        /// The state switch below tests the state after MouseDownStateChanged has run. For a
        /// 2-handle tool outside continuous mode, the first click moves ButtonClickNotStart to
        /// Drawing and creates the figure; the second click completes it, reaching OverAndSelected,
        /// and stores key point -1. With HandleCount 3, the second click enters DrawingThirdPoint
        /// and stores key point 1 instead, and the third click completes the figure.
        /// </summary>
        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            Point position = StartMouseDown(e);
            this.MouseDownStateChanged();

            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
               AddNewVisual(position);
            }
            else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
            {
                // Key point 1 is the second point, which mouse moves dragged as handle 2 before
                // this click.
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics != null)
                {
                    if (tempGraphics.IsCrossPeriodLine)
                    {
                        tempGraphics.KeyPointToXmlPointCrossPeriod(1);
                    }
                    else
                    {
                        tempGraphics.KeyPointToXmlPoint(1);
                    }
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                // Key point 2 is the third point, which was dragged as handle 3.
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics != null)
                {
                    if (tempGraphics.IsCrossPeriodLine)
                    {
                        tempGraphics.KeyPointToXmlPointCrossPeriod(2);
                    }
                    else
                    {
                        tempGraphics.KeyPointToXmlPoint(2);
                    }
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected || (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart) && DrawlineManager.GetInstance().IsContinueState)
            {
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics != null)
                {
                    if (tempGraphics.IsCrossPeriodLine)
                    {
                        tempGraphics.KeyPointToXmlPointCrossPeriod(-1);
                    }
                    else
                    {
                        tempGraphics.KeyPointToXmlPoint(-1);
                    }
                }
            }
        }

        /// <summary>
        /// Empty by default; only tools that track the release, such as the graffiti tool, override
        /// it.
        /// </summary>
        public virtual void OnMouseUp(MouseButtonEventArgs e)
        {

        }

        public virtual void OnMouseMove(ChartEventArgs e)
        {
            // Uses the raw cursor position, not clamped by StartMouseDown, so the preview may
            // leave the plot area until the click fixes the point.
            Point Position = (e.RealEventArgs as System.Windows.Input.MouseEventArgs).GetPosition(this.CurChartFunction.CurrentCanvas);
            if (this.CurChartFunction.CurrentState == DrawLineState.Drawing ||
                this.CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint ||
                this.CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                GraphicsBase tempGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (tempGraphics == null)
                    return;
                // The handle number matches the point being placed: 2 while in Drawing, 3 and 4 in
                // the later states.
                int handleIndex = 2;
                switch (this.CurChartFunction.CurrentState)
                {
                    case DrawLineState.DrawingThirdPoint:
                        handleIndex = 3;
                        break;
                    case DrawLineState.DrawingFourthPoint:
                        handleIndex = 4;
                        break;
                }
                tempGraphics.MoveHandleTo(Position, handleIndex);
                CurChartFunction.RefreshDrawing();
            }
            else if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(Position);
            }
        }

        /// <summary>
        /// Advances the drawing state on each mouse down. In continuous mode, a figure's last point
        /// returns to ButtonClickNotStart so the next click starts a new figure, and starting
        /// deselects every figure first so the new one is the only selected item. Otherwise the
        /// last point calls DrawlineCompleted, and a click in OverAndSelected resets the state to
        /// None.
        /// </summary>
        public virtual void MouseDownStateChanged()
        {
            if (DrawlineManager.GetInstance().IsContinueState)
            {
                if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    CurChartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    this.CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 2)
                        this.CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    else
                        this.CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {

                    if (HandleCount == 3)
                        this.CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    else
                        this.CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
            }
            else
            {
                if (this.CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 2)
                        DrawlineCompleted();
                    else
                        this.CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    if (HandleCount == 3)
                        DrawlineCompleted();
                    else
                        this.CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    DrawlineCompleted();
                }
                else if (this.CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    this.CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
        }

        /// <summary>
        /// Empty by default; the path-line tool uses it to finish a figure.
        /// </summary>
        public virtual void OnMouseDoubleClick(ChartEventArgs e)
        {

        }

        //根据不同tool来创建相应的实例
        private GraphicsBase GreateGraphics(Point point)
        {
            // Builds the figure for CurToolType from the clicked point plus a provisional second
            // point down and to the right, which later mouse moves drag. The offset is 5 pixels,
            // or on candle charts one stick interval plus stick width; for example, interval 2 and
            // width 6 give (x+8, y+8). Spacing is read from the manager's CurrentFunc, not from
            // CurChartFunction. A type with no branch returns null.
            DrawLineChartFunction func = DrawlineManager.GetInstance().CurrentFunc;  
            double interval = 5;
            if (func.IsCandle())
            {
                interval = func.GetStickInterval() + func.GetStickWidth();
            }

            if (this.CurToolType == ToolType.HalfLine)
            {
                return new GraphicsHalfLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.Line)
            {

                // Line, PathLine, ArrowLine and the Lang lines use a fixed 5-pixel offset whatever
                // the chart type.
                return new GraphicsLine(point, new Point(point.X + 5, point.Y + 5));

            }
            else if (this.CurToolType == ToolType.PathLine)
            {
                return new GraphicsPathLine(point, new Point(point.X + 5, point.Y + 5));

            }
            else if (this.CurToolType == ToolType.PeriodLine)
            {
                return new GraphicsPeriodLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.StraightLine)
            {
                return new GraphicsStraightLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.TimeRuler)
            {
                return new GraphicsTimeRuler(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.ArrowLine)
            {
                return new GraphicsArrowLine(point, new Point(point.X + 5, point.Y + 5));

            }
            else if (this.CurToolType == ToolType.Lang3Line)
            {
                return new Graphics3LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if(this.CurToolType == ToolType.Lang5Line)
            {
                return new Graphics5LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if(this.CurToolType == ToolType.Lang8Line)
            {
                return new Graphics8LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (this.CurToolType == ToolType.AmplitudeRuler)
            {
                return new GraphicsAmplitudeRuler(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.JiangEnAngleLine)
            {
                return new GraphicsJiangEnAngleLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.SpeedResistance)
            {
                return new GraphicsSpeedResistance(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.GoldenSectionLine)
            {
                return new GraphicsGoldenSectionLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.FibPeriodLine)
            {
                return new GraphicsFibPeriodLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.TargetMeasureLine)
            {
                return new GraphicsTargetMeasureLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
            else if (this.CurToolType == ToolType.ResistanceArchLine)
            {
                return new GraphicsResistanceArchLine(point, new Point(point.X + interval, (point.Y + interval)));

            }
			else if (this.CurToolType == ToolType.TrueCircle)
			{
				return new GraphicsTrueCircle(point, new Point(point.X + interval, (point.Y + interval)));
			}
			else if (this.CurToolType == ToolType.AndrewPichforkLine)
            {
                // Three-point figures start with the second point level with the first and (-1,
                // -1) as the third.
                return new GraphicsAndrewPichForkLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));

            }
            else if (this.CurToolType == ToolType.ArrowMarkDown)
            {
                // Marker and text figures take an empty string and the point; ArrowMarker and
                // Callout add a second point 30 or 10 pixels away.
                return new GraphicsArrowMarkDown(string.Empty, point);

            }
            else if (this.CurToolType == ToolType.ArrowMarker)
            {
                return new GraphicsArrowMarker(string.Empty, point, new Point(point.X + 30, point.Y + 30));

            }
            else if (this.CurToolType == ToolType.ArrowMarkUp)
            {
                return new GraphicsArrowMarkUp(string.Empty, point);

            }
            else if (this.CurToolType == ToolType.Callout)
            {
                return new GraphicsCallout(string.Empty, point, new Point(point.X + 10, point.Y + 10));

            }
            else if (this.CurToolType == ToolType.ChannelLine)
            {
                return new GraphicsChannelLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));
            }
            else if (this.CurToolType == ToolType.FenceLine)
            {
                return new GraphicsFenceLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));

            }
            else if (this.CurToolType == ToolType.ParallelLine)
            {
                return new GraphicsParallelLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));

            }
            else if (this.CurToolType == ToolType.Text)
            {
                return new GraphicsText(string.Empty, point);

            }            
            else if (this.CurToolType == ToolType.HorizonLine)
            {
                // Horizontal and vertical lines take only the clicked point.
                return new GraphicsHorizonLine(point);

            }
            else if (this.CurToolType == ToolType.VerticalLine)
            {
                return new GraphicsVerticalLine(point);

            }
            else if (this.CurToolType == ToolType.WaveRuler)
            {
                return new GraphicsWaveRuler(point, new Point(point.X + interval, point.Y + interval), new Point(-1,-1));

            }
            else if (this.CurToolType == ToolType.Rectangle)
            {
                // Box-shaped figures take corner coordinates rather than points.
                return new GraphicsRectangle(point.X, point.Y, point.X + interval, point.Y + interval);

            }
            else if (this.CurToolType == ToolType.Ellipse)
            {
                return new GraphicsEllipse(point.X, point.Y, point.X + interval, point.Y + interval);

            }
            else if (this.CurToolType == ToolType.NewBoxLine)
            {
                return new GraphicsNewBoxLine(point.X, point.Y, point.X + interval, point.Y + interval);

            }
            else if (this.CurToolType == ToolType.RegressionTrend)
            {
                return new GraphicsRegressionTrend(point, new Point(point.X + interval, point.Y));

            }
            else if (this.CurToolType == ToolType.Graffiti)
            {
                // Graffiti starts with both points at the click and also receives the chart
                // function.
                return new GraphicsGraffitiLine(point, point, func);
            }
            else if (this.CurToolType == ToolType.PercentageLine)
            {
                return new GraphicsPercentageLine(point, new Point(point.X + interval, point.Y));
            }
            else if (this.CurToolType == ToolType.Triangle)
            {
                return new GraphicsTriangle(point, new Point(point.X + interval, point.Y), new Point(-1, -1));

            }
            else if (this.CurToolType == ToolType.BullProfitLine)
            {
                return new GraphicsBullProfitLossLine(point, new Point(point.X + interval, point.Y));
            }
            else if (this.CurToolType == ToolType.BearProfitLine)
            {
                return new GraphicsBearProfitLossLine(point, new Point(point.X + interval, point.Y));
            }
            else if (this.CurToolType == ToolType.FlagChannelLine)
            {
                // FlagChannelLine gets two (-1, -1) points after its first two.
                return new GraphicsFlagChannelLine(point, new Point(point.X + interval, point.Y + interval), new Point(-1, -1), new Point(-1, -1));
            }

            return null;
        }

        private void DrawlineCompleted()
        {
            // The finished figure stays selected in OverAndSelected, and the manager's button is
            // unchecked and its tool switched back to Pointer.
            this.CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            DrawlineManager.GetInstance().UnCheckZiZhuButton();
            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
        }
    }
}
