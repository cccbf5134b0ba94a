/*
 * Implements the mouse-driven drawing tools for a chart. Each Tool subclass receives mouse down,
 * move, up and double-click events for its CurChartFunction, turns the cursor position into shape
 * key points, and steps the chart's CurrentState through ButtonClickNotStart, Drawing,
 * DrawingThirdPoint, DrawingFourthPoint and OverAndSelected. The base Tool corrects the press
 * point in StartMouseDown, builds the shape matching CurToolType in GreateGraphics, and adds it to
 * GraphicsList through AddNewVisual; later mouse moves drag that shape's next handle. The shape in
 * progress is always looked up as the first IsSelected item of GraphicsList, so selection doubles
 * as the marker for the current shape. ToolEraser deletes a hit shape, ToolGraffitiLine draws
 * while the button is held, and ToolPathLine adds a vertex per click until a double-click ends it;
 * several of these paths save through SaveDataToXml or hand control back to the Pointer tool via
 * the DrawlineManager singleton.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Interface.Chart;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.CompositeControl;
using Weldalio.Interface.Quote;
using Weldalio.Api.Quotes;
using System.Windows.Media.Animation;
using System.IO;
using Newtonsoft.Json;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    #region 不能撤销的画线工具

    /// <summary>
    /// 通常画线系列工具
    /// </summary>
    public class NormalTool : Tool
    {
        /// <summary>
        /// 通常画线系列工具构造函数
        /// ellipse:为椭圆，其他全为通常线系列工具
        /// </summary>
        /// <param name="tool">工具</param>
        /// <param name="handleCount">用于表示该图形有几个图形线</param>
        public NormalTool(ToolType tool, int handleCount)
        {
            CurToolType = tool;
            // HandleCount decides how many presses MouseDownStateChanged expects before the shape
            // is complete: 2 finishes on the second press, 3 on the third, and any other value
            // runs on through DrawingFourthPoint.
            HandleCount = handleCount;
            // The cursor depends only on CurToolType. TrueCircle loads the Ellipse resource, and
            // any other value passed to this constructor loads the Line resource.
            if (CurToolType == ToolType.TrueCircle)
            {
                // The Cursor is built from an in-memory stream over the resource bytes, and the
                // stream is closed as soon as the Cursor constructor has returned.
                MemoryStream ms_circle = new MemoryStream(DrawLineResource.Ellipse);
                ToolCursor = new Cursor(ms_circle);
                ms_circle.Close();
            }
            else
            {
                MemoryStream ms = new MemoryStream(DrawLineResource.Line);
                ToolCursor = new Cursor(ms);
                ms.Close();
            }
        }
    }
    #endregion

    #region 橡皮擦
    
    /// <summary>
    /// 橡皮檫
    /// </summary>
    public class ToolEraser : Tool
    {
        /// <summary>
        /// This cursor is shown while the pointer is over a shape. It stays null if the resource
        /// fails to load, because the constructor swallows the exception.
        /// </summary>
        private Cursor hitCursor;
        /// <summary>
        /// 橡皮檫构造函数
        /// </summary>
        public ToolEraser()
        {
            // Any failure while building the hit cursor is ignored, so the eraser is still
            // created. ToolCursor is not assigned anywhere in this class.
            try
            {
                MemoryStream ms_handle = new MemoryStream(DrawLineResource.eraser_hit);
                hitCursor = new Cursor(ms_handle);
                ms_handle.Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 橡皮檫对应的鼠标左键按下事件
        /// </summary>
        /// <param name="e">鼠标左键按下事件的EventArgs</param>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Walks GraphicsList from the last item back to the first, so the most recently added
            // shape wins when several shapes overlap the point. A MakeHitTest result of 0 is
            // treated as a hit.
            Point p = e.GetPosition(CurChartFunction.CurrentCanvas);
            GraphicsBase selectedShape = null;
            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; --i)
            {
                GraphicsBase shape = (GraphicsBase)CurChartFunction.GraphicsList[i];
                // The loop stops at the first hit even when that shape is Locked. A locked top
                // shape therefore only shows the unlock tip, and nothing underneath it is erased
                // by this click.
                if (shape.MakeHitTest(p) == 0)
                {
                    if (shape.Locked)
                    {
                        DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                    }
                    else
                    {
                        selectedShape = shape;
                    }
                    break;
                }
            }
            // A delete removes the shape from GraphicsList, switches the manager back to Pointer
            // and saves through SaveDataToXml with all three flags true. The eraser therefore
            // removes one shape per activation.
            if (selectedShape != null)
            {
                CurChartFunction.GraphicsList.Remove(selectedShape);

                // This happens only after a successful delete. A miss, or a hit on a locked shape,
                // leaves the eraser active for another try.
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                //保存
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
            }
        }

        /// <summary>
        /// 橡皮檫对应的鼠标移动事件
        /// </summary>
        /// <param name="e">鼠标移动事件的EventArgs</param>
        public override void OnMouseMove(ChartEventArgs e)
        {
            // Uses the same back-to-front hit test as OnMouseDown but ignores Locked. A locked
            // shape still shows hitCursor even though a click on it erases nothing.
            Point p = ((MouseEventArgs)e.RealEventArgs).GetPosition(CurChartFunction.CurrentCanvas);
            GraphicsBase overShape = null;
            //查找鼠标是否在线图形中
            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; --i)
            {
                GraphicsBase shape = (GraphicsBase)CurChartFunction.GraphicsList[i];
                if (shape.MakeHitTest(p) == 0)
                {
                    overShape = shape;
                    break;
                }
            }
            
            //如果鼠标在线图形中，显示Eraser.cur
            if (overShape != null)
            {
                // SetCursor is called on every move, switching between hitCursor over a shape and
                // ToolCursor anywhere else.
                CurChartFunction.SetCursor(hitCursor);
            }
            else
            {
                CurChartFunction.SetCursor(ToolCursor);
            }
        }
    }
    #endregion

    #region 画线工具基类

    /// <summary>
    /// 画线工具基类
    /// </summary>
    public abstract class Tool
    {
        /// <summary>
        /// 最后的一个鼠标坐标
        /// </summary>
        public Point LastPoint { get; set; }
        /// <summary>
        /// 当前鼠标状态
        /// </summary>
        public ToolType CurToolType { get; set; }
        /// <summary>
        /// 画线工具所在chart
        /// </summary>
        public DrawLineChartFunction CurChartFunction { get; set; }
        /// <summary>
        /// 鼠标形状
        /// </summary>
        public Cursor ToolCursor { get; set; }
        /// <summary>
        /// 画线工具的图形线数目
        /// </summary>
        public int HandleCount { get; set; } = 2;

        /// <summary>
        /// 画票按下开始前的鼠标位置计算。需要根据需求，重载该方法
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public Point StartMouseDown(MouseButtonEventArgs e)
        {
            // Turns the raw press position into the first key point in five steps. The point is
            // clamped into the plot area, optionally moved by GetCixiPoint, aligned by FixPointX,
            // pushed to PlotAreaWidth when no time maps to it, and capped at the last data X for
            // cross-period or RegressionTrend drawing.
            Point p = e.GetPosition(CurChartFunction.CurrentCanvas);

            // LastPoint keeps the unadjusted canvas position, captured before any of the
            // corrections below.
            LastPoint = p;
            //检测鼠标位置。鼠标此时绝对不能在图形外。
            Rect rectPlotArea = CurChartFunction.PlotAreaData().GetPlotArea();
            // Clamping puts the point just inside the plot rectangle: one pixel in from Left or
            // Top, and two pixels in from Right or Bottom. For Left=0 and Right=500, a press at
            // X=-7 becomes 1 and a press at X=520 becomes 498.
            if (p.X < rectPlotArea.Left)
            {
                p.X = rectPlotArea.Left + 1;
            }
            else if (p.X > rectPlotArea.Right)
            {
                p.X = rectPlotArea.Right - 2;
            }
            // Y is clamped independently of X, so a press outside a corner is corrected on both
            // axes.
            if (p.Y < rectPlotArea.Top)
            {
                p.Y = rectPlotArea.Top + 1;
            }
            else if (p.Y > rectPlotArea.Bottom)
            {
                p.Y = rectPlotArea.Bottom - 2;
            } 

            //尝试吸附线的处理，修改起点。
            if (DrawlineManager.GetInstance().IsCixiState)
            {
                // This step runs after clamping, so GetCixiPoint starts from an in-area point. The
                // press then calls DrawCiXiLine with true, while OnMouseMove calls it with false.
                p = CurChartFunction.GetCixiPoint(p);

                CurChartFunction.DrawCiXiLine(p, true);
            }

            //将鼠标画线的起点X修正为容易计算的数值
            p.X = CurChartFunction.FixPointX(p.X);

            /* 将鼠标画线的起点转换时间，超出最大时间的，设置起点为禁用
             */
            DateTime time_mouse = CurChartFunction.GetDatetimeByMouseX(p.X);
            // A Year of 1 matches default(DateTime), which the code treats as the X having no time
            // on the axis. The point is then moved to PlotAreaWidth.
            if (time_mouse.Year == 1)
            {
                p.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
            }

            //跨周期画线或回归趋势线时，起点不能超过最后一个数据的位置
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline || CurToolType == ToolType.RegressionTrend)
            {
                // Graffiti points are never capped here, even when cross-period drawing is
                // enabled.
                if (CurToolType != ToolType.Graffiti)
                {
                    double maxX;
                    // On candle charts the cap is the X of index GetXAxisCount()-1. Other charts
                    // use the X of the last cached trend reply point, for example index 239 when
                    // 240 points are cached, or the full PlotAreaWidth when no trend data is
                    // cached.
                    if (CurChartFunction.IsCandle())
                    {
                        maxX = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 1);
                    }
                    else
                    {
                        Weldalio.Core.TrendReplyData trendData = CurChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                        if (trendData != null)
                        {
                            int lastIndex = trendData.data.Count - 1;
                            maxX = CurChartFunction.DataProvider.trendDataCollection.GetMouseXByIndex(lastIndex);
                        }
                        else
                        {
                            maxX = CurChartFunction.PlotAreaData().PlotAreaWidth;
                        }
                    }
                    // Only a point to the right of maxX is pulled back; points to its left keep
                    // their X.
                    if (p.X > maxX)
                    {
                        p.X = maxX;
                    }
                }
            }

            return p;
        }

        /// <summary>
        /// Creates the shape for CurToolType at the point and marks it selected so later moves and
        /// presses can find it. It then records key point 0 in cross-period or normal form, appends
        /// the shape to GraphicsList and redraws.
        /// </summary>
        public GraphicsBase AddNewVisual(Point point)
        {
            //按钮消失之后才能创建新的图形。
            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            
            GraphicsBase graphics = GreateGraphics(point);
            graphics.ChartFunction = CurChartFunction;
            // IsSelected is how every later step finds the shape being drawn: OnMouseMove,
            // OnMouseDown and the subclasses all Find the first selected item in GraphicsList.
            graphics.IsSelected = true;

            //决定是否为跨周期画线对象
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline && CurToolType != ToolType.Graffiti)
            {
                // Cross-period shapes store point 0 with KeyPointToXmlPointCrossPeriod and record
                // the real period id as text. Graffiti always takes the normal branch, even when
                // cross-period drawing is on.
                graphics.IsCrossPeriodLine = true;
                graphics.KeyPointToXmlPointCrossPeriod(0);
                graphics.PeriodID = CurChartFunction.GetPeriod().GetRealId().ToString();
            }

            else
            {
                graphics.IsCrossPeriodLine = false;
                graphics.KeyPointToXmlPoint(0);
            }

            // The shape is appended only after its first key point is recorded, and RefreshDrawing
            // shows it at once.
            CurChartFunction.GraphicsList.Add(graphics);
            CurChartFunction.RefreshDrawing();
            return graphics;
        }

        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        /// <param name="e">鼠标左键按下事件的EventArgs</param>
        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            //获取按下鼠标左键时的point点
            Point p = StartMouseDown(e);

            // The state is advanced before the branches below, so they see the state left by this
            // press. A first press turns ButtonClickNotStart into Drawing and so creates the
            // shape. A second press on a two-handle tool ends in OverAndSelected, or in
            // ButtonClickNotStart under continue state, and stores -1.
            MouseDownStateChanged();

            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // Being in Drawing right after the state change means this press has just started
                // a new shape.
                AddNewVisual(p);
            }
            else
            {
                if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    // Reaching DrawingThirdPoint means this press fixed the second point, so index
                    // 1 is stored; in the same way, DrawingFourthPoint stores index 2.
                    GraphicsBase third = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                    if (third != null)
                    {
                        // The early return only skips the normal-form call. Each branch stores one
                        // index, in exactly one of the two forms.
                        if (third.IsCrossPeriodLine)
                        {
                            third.KeyPointToXmlPointCrossPeriod(1);
                            return;
                        }
                        third.KeyPointToXmlPoint(1);
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    GraphicsBase fourth = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                    if (fourth != null)
                    {
                        if (fourth.IsCrossPeriodLine)
                        {
                            fourth.KeyPointToXmlPointCrossPeriod(2);
                            return;
                        }
                        fourth.KeyPointToXmlPoint(2);
                    }
                }
                //如果到了第三个或者第四个点了，并且按钮是按住状态。那么清除按钮按住的状态，表示按钮不保持点按状态了。
                else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected ||
                         (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsContinueState))
                {
                    // -1 is passed once the shape is finished, whether it reached OverAndSelected
                    // or returned to ButtonClickNotStart under continue state.
                    GraphicsBase shape = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                    if (shape != null)
                    {
                        if (shape.IsCrossPeriodLine)
                        {
                            shape.KeyPointToXmlPointCrossPeriod(-1);
                            return;
                        }
                        shape.KeyPointToXmlPoint(-1);
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标左键释放按钮
        /// </summary>
        /// <param name="e">鼠标左键释放按钮事件的EventArgs</param>
        public virtual void OnMouseUp(MouseButtonEventArgs e)
        { }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="e">鼠标移动事件的EventArgs</param>
        public virtual void OnMouseMove(ChartEventArgs e)
        {
            // While a shape is in progress the raw position is used, with none of the clamping or
            // alignment done in StartMouseDown. It is applied to handle 2, 3 or 4 according to the
            // state, so the handle being dragged is numbered one above the index stored by the
            // next press.
            Point p = ((MouseEventArgs)e.RealEventArgs).GetPosition(CurChartFunction.CurrentCanvas);

            //确定线的第二、三、四个端点
            if (CurChartFunction.CurrentState == DrawLineState.Drawing || CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint
                || CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                GraphicsBase shape = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                if (shape == null)
                {
                    return;
                }

                // Drawing keeps the default handle of 2.
                int handle = 2;
                switch (CurChartFunction.CurrentState)
                {
                    case DrawLineState.DrawingThirdPoint:
                        handle = 3;
                        break;
                    case DrawLineState.DrawingFourthPoint:
                        handle = 4;
                        break;
                }
                shape.MoveHandleTo(p, handle);
                CurChartFunction.RefreshDrawing();
            }

            // Before the first press, with IsCixiState set, every move calls DrawCiXiLine with
            // false.
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart
                && DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(p, false);
            }
        }

        /// <summary>
        /// 鼠标左键按下或者双击状态变迁
        /// </summary>
        public virtual void MouseDownStateChanged()
        {
            // Holds two state machines. Without continue state, finishing calls DrawlineCompleted,
            // which leaves OverAndSelected and switches to the Pointer tool; with continue state,
            // finishing returns to ButtonClickNotStart so the same tool starts another shape. For
            // HandleCount 3 without continue state, the presses give Drawing, then
            // DrawingThirdPoint, then OverAndSelected.
            if (DrawlineManager.GetInstance().IsContinueState == false)
            {
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    // Only 2 and 3 are tested. Any other HandleCount passes through
                    // DrawingFourthPoint, which completes on the next press.
                    if (HandleCount == 2)
                    {
                        DrawlineCompleted();
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    if (HandleCount == 3)
                    {
                        DrawlineCompleted();
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    DrawlineCompleted();
                }

                //没有画成，再次按下左键，作废画图
                else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
                {
                    // Without continue state, a further press after completion drops the state to
                    // None instead of starting a new shape.
                    CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
            else
            {
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
                {
                    // Before entering Drawing in continue state, IsSelected is cleared on every
                    // shape. The Find calls then pick up only the shape AddNewVisual is about to
                    // add, not the previous finished one.
                    foreach (GraphicsBase item in CurChartFunction.GraphicsList)
                    {
                        item.IsSelected = false;
                    }

                    CurChartFunction.CurrentState = DrawLineState.Drawing;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    if (HandleCount == 2)
                    {
                        // Returning to ButtonClickNotStart keeps this tool active for the next
                        // shape. The finished shape stays selected until the next press clears it.
                        CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    if (HandleCount == 3)
                    {
                        CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.DrawingFourthPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
            }
        }

        /// <summary>
        /// 鼠标双击
        /// </summary>
        /// <param name="e">鼠标双击的EventArgs</param>
        public virtual void OnMouseDoubleClick(ChartEventArgs e)
        { }


        /// <summary>
        /// 创建图形
        /// </summary>
        /// <param name="point">鼠标按下鼠标按钮点</param>
        /// <returns></returns>
        GraphicsBase GreateGraphics(Point point)
        {
            // The candle check reads DrawlineManager's CurrentFunc, not CurChartFunction. The
            // second point is offset from the press so the new shape has a non-zero size before
            // the mouse moves.
            DrawLineChartFunction curFuc = DrawlineManager.GetInstance().CurrentFunc;
           
            // The offset defaults to 5. On candle charts it is GetStickInterval()+GetStickWidth();
            // for example, interval 2 and width 6 give 8, so the second point starts 8 pixels
            // right and 8 down.
            double interval = 5;

            // 只有在K线图表下，才启用
            if (curFuc.IsCandle())
            {
                interval = curFuc.GetStickInterval() + curFuc.GetStickWidth();
            }
            //画线位置的横坐标最大值
            if (this.CurToolType == ToolType.HalfLine)
            {
                return new GraphicsHalfLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (this.CurToolType == ToolType.Line)
            {
                // Line, PathLine, ArrowLine and the Lang3, Lang5 and Lang8 lines use a fixed
                // offset of 5 regardless of the chart type.
                return new GraphicsLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (this.CurToolType == ToolType.PathLine)
            {
                return new GraphicsPathLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (this.CurToolType == ToolType.PeriodLine)
            {
                return new GraphicsPeriodLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.StraightLine)
            {
                return new GraphicsStraightLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.TimeRuler)
            {
                return new GraphicsTimeRuler(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.ArrowLine)
            {
                return new GraphicsArrowLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.Lang3Line)
            {
                return new Graphics3LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.Lang5Line)
            {
                return new Graphics5LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.Lang8Line)
            {
                return new Graphics8LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            else if (CurToolType == ToolType.AmplitudeRuler)
            {
                return new GraphicsAmplitudeRuler(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.JiangEnAngleLine)
            {
                return new GraphicsJiangEnAngleLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.SpeedResistance)
            {
                return new GraphicsSpeedResistance(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.GoldenSectionLine)
            {
                return new GraphicsGoldenSectionLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.FibPeriodLine)
            {
                return new GraphicsFibPeriodLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.TargetMeasureLine)
            {
                return new GraphicsTargetMeasureLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.ResistanceArchLine)
            {
                return new GraphicsResistanceArchLine(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.TrueCircle)
            {
                return new GraphicsTrueCircle(point, new Point(point.X + interval, point.Y + interval));
            }
            else if (CurToolType == ToolType.AndrewPichforkLine)
            {
                // AndrewPichforkLine, ChannelLine, FenceLine, ParallelLine and Triangle put their
                // second point level with the press and pass (-1, -1) as the third point.
                // WaveRuler instead offsets its second point on both axes.
                return new GraphicsAndrewPichForkLine(point, new Point(point.X + interval, point.Y),
                                                      new Point(-1, -1));
            }
            else if (CurToolType == ToolType.ArrowMarkDown)
            {
                // Marker and text shapes take an empty string and the press point. ArrowMarker and
                // Callout add second points at fixed offsets of 30 and 10.
                return new GraphicsArrowMarkDown(string.Empty, point);
            }
            else if (CurToolType == ToolType.ArrowMarker)
            {
                return new GraphicsArrowMarker(string.Empty, point,
                                               new Point(point.X + 30, point.Y + 30));
            }
            else if (CurToolType == ToolType.ArrowMarkUp)
            {
                return new GraphicsArrowMarkUp(string.Empty, point);
            }
            else if (CurToolType == ToolType.Callout)
            {
                return new GraphicsCallout(string.Empty, point, new Point(point.X + 10, point.Y + 10));
            }
            else if (CurToolType == ToolType.ChannelLine)
            {
                return new GraphicsChannelLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.FenceLine)
            {
                return new GraphicsFenceLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.ParallelLine)
            {
                return new GraphicsParallelLine(point, new Point(point.X + interval, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.Text)
            {
                return new GraphicsText(string.Empty, point);
            }
            else if (CurToolType == ToolType.HorizonLine)
            {
                return new GraphicsHorizonLine(point);
            }
            else if (CurToolType == ToolType.VerticalLine)
            {
                return new GraphicsVerticalLine(point);
            }
            else if (CurToolType == ToolType.WaveRuler)
            {
                return new GraphicsWaveRuler(point, new Point(point.X + interval, point.Y+interval), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.Rectangle)
            {
                // Rectangle, Ellipse and NewBoxLine receive their two corners as four separate
                // coordinates.
                return new GraphicsRectangle(point.X, point.Y, point.X + interval, point.Y + interval);
            }
            else if (CurToolType == ToolType.Ellipse)
            {
                return new GraphicsEllipse(point.X, point.Y, point.X + interval, point.Y + interval);
            }
            else if (CurToolType == ToolType.NewBoxLine)
            {
                return new GraphicsNewBoxLine(point.X, point.Y, point.X + interval, point.Y + interval);
            }
            else if (CurToolType == ToolType.RegressionTrend)
            {
                return new GraphicsRegressionTrend(point, new Point(point.X + interval, point.Y));
            }
            else if (CurToolType == ToolType.Graffiti)
            {
                // Graffiti starts with both points at the press position and also receives curFuc.
                return new GraphicsGraffitiLine(point, point, curFuc);
            }
            else if (CurToolType == ToolType.PercentageLine)
            {
                return new GraphicsPercentageLine(point, new Point(point.X + interval, point.Y));
            }
            else if (CurToolType == ToolType.Triangle)
            {
                return new GraphicsTriangle(point, new Point(point.X + interval, point.Y), new Point(-1, -1));
            }
            else if (CurToolType == ToolType.BullProfitLine)
            {
                return new GraphicsBullProfitLossLine(point, new Point(point.X + interval, point.Y));
            }
            else if (CurToolType == ToolType.BearProfitLine)
            {
                return new GraphicsBearProfitLossLine(point, new Point(point.X + interval, point.Y));
            }
            else if (CurToolType == ToolType.FlagChannelLine)
            {
                // FlagChannelLine is the only shape here given two (-1, -1) points.
                return new GraphicsFlagChannelLine(point, new Point(point.X + interval, point.Y + interval), new Point(-1, -1), new Point(-1, -1));
            }
            // Any CurToolType not listed above, such as Pointer, yields null.
            return null;
        }

        /// <summary>
        /// 画线完整。工具不能再创建和处理原来画线。需要选择其他工具
        /// </summary>
        private void DrawlineCompleted()
        {
            // Setting OverAndSelected lets OnMouseDown store the final -1 key point during the
            // same press. The tool then calls UnCheckZiZhuButton with an empty string and switches
            // ToolType to Pointer.
            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            //本身选择工具已经不再有效，还原成标准工具。准备消失
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
        }

        #endregion
    }

    #region 随意画线工具
    
    /// <summary>
    /// 随意线工具
    /// </summary>
    class ToolGraffitiLine : Tool
    {
        /// <summary>
        /// 实时取消画线状态提示条
        /// </summary>
        public static readonly RectangleTipPopup CancelTipPopup = new RectangleTipPopup("按下【ESC】，取消自由画线状态")
        {
            HorizontalOffset = 300,
            VerticalOffset = 50
        };

        /// <summary>
        /// This flag is public and static, so all instances share it. The Closed handler acts only
        /// while both this flag and PopupConfigVisible are true.
        /// </summary>
        public static bool PopupCurrentVisible = true;

        /// <summary>
        /// Static, so once the tip is turned off, either by the setting or by its first close,
        /// every later ToolGraffitiLine also sees it off; nothing in this class sets it back to
        /// true.
        /// </summary>
        private static bool PopupConfigVisible = true;

        /// <summary>
        /// 随意线工具构造函数
        /// </summary>
        public ToolGraffitiLine()
        {
            CurToolType = ToolType.Graffiti;
            MemoryStream ms = new MemoryStream(DrawLineResource.Line);
            ToolCursor = new Cursor(ms);
            // A GraffitiEndTipVisible setting of "false" turns the tip off. Any other returned
            // value hooks the Closed handler instead.
            if (DrawlineConfigSetting.GetInitProfile("GraffitiEndTipVisible") == "false")
            {
                PopupConfigVisible = false;
            }
            else
            {
                CancelTipPopup.Closed += CancelTipPopup_Closed;
            }
        }

        /// <summary>
        /// 取消画线状态提示条关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CancelTipPopup_Closed(object sender, EventArgs e)
        {
            // The first close while both flags are true turns the tip off for good: both flags go
            // false, the setting is written as "false", and the handler unhooks itself.
            if (PopupConfigVisible && PopupCurrentVisible)
            {
                PopupConfigVisible = false;
                PopupCurrentVisible = false;
                DrawlineConfigSetting.SaveInitProfile("GraffitiEndTipVisible", "false");
                CancelTipPopup.Closed -= CancelTipPopup_Closed;
            }
        }

        /// <summary>
        /// 随意线工具对应的鼠标左键按下事件
        /// </summary>
        /// <param name="e">鼠标左键按下事件的EventArgs</param>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Base handling runs first, so on the first press the shape already exists in Drawing
            // state. Capturing the mouse then keeps move and up events going to the source element
            // while the button is held, even when the pointer leaves it.
            base.OnMouseDown(e);
            (e.Source as UIElement).CaptureMouse();
        }

        /// <summary>
        /// 随意线工具对应的鼠标左键释放按钮事件
        /// </summary>
        /// <param name="e">鼠标左键释放按钮事件的EventArgs</param>
        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            // Releasing the button ends a stroke. A shape in Drawing has its key points stored
            // with -1 and reloaded, and the state returns to ButtonClickNotStart so the next press
            // starts a new stroke with the same tool.
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                GraphicsBase shape = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                shape.KeyPointToXmlPoint(-1);
                shape.ReloadKeyPointsList();

                // If DrawlineAllToolPopup reports its graffiti popup as visible, that popup is
                // hidden on release.
                if (DrawlineAllToolPopup.GetInstance().PupopCurrentVisible)
                {
                    DrawlineAllToolPopup.GetInstance().HideGraffitiPopup();
                }

                // 取消画线窗体
                if (PopupConfigVisible)
                {
                    // While the tip is enabled, it reopens over the current canvas after every
                    // stroke. PopupCurrentVisible is set first so that closing the tip can switch
                    // it off.
                    PopupCurrentVisible = true;
                    CancelTipPopup.PlacementTarget = CurChartFunction.CurrentCanvas;
                    CancelTipPopup.IsOpen = true;
                }
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                // A release in OverAndSelected only resets the state to None.
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }
    }
    #endregion

    #region 折线工具
    
    /// <summary>
    /// 折线工具
    /// </summary>
    class ToolPathLine : Tool
    {
        /// <summary>
        /// 折线工具构造函数
        /// </summary>
        public ToolPathLine()
        {
            CurToolType = ToolType.PathLine;
            MemoryStream ms = new MemoryStream(DrawLineResource.Line);
            ToolCursor = new Cursor(ms);
            ms.Close();
        }

        /// <summary>
        /// 折线工具对应的鼠标左键按下事件
        /// </summary>
        /// <param name="e">鼠标左键按下事件的EventArgs</param>
        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Presses with ClickCount above 1 are ignored, so the second press of a double-click
            // adds no vertex; OnMouseDoubleClick finishes the line instead.
            if (e.ClickCount > 1) //如果是左鍵點了兩下
                return;

            Point p = StartMouseDown(e);
            // This tool sets the state itself and never calls MouseDownStateChanged. The first
            // press creates the shape, enters Drawing, and returns before the vertex code below.
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                AddNewVisual(p);
                CurChartFunction.CurrentState = DrawLineState.Drawing;
                return;
            }
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // Each later press in Drawing appends p as a vertex and stores it at
                // KeyPoints.Count-1, the last index after the append, in cross-period or normal
                // form to match the shape.
                GraphicsBase shape = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                if (shape != null && shape is GraphicsPathLine)
                {
                    ((GraphicsPathLine)shape).AddLinePoint(p);
                    if (shape.IsCrossPeriodLine)
                    {
                        shape.KeyPointToXmlPointCrossPeriod(((GraphicsPathLine)shape).KeyPoints.Count - 1);
                    }
                    else
                    {
                        shape.KeyPointToXmlPoint(((GraphicsPathLine)shape).KeyPoints.Count - 1);
                    }
                }
            }
            // A press in OverAndSelected only resets the state to None.
            if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }

        /// <summary>
        /// 折线工具对应的鼠标移动事件
        /// </summary>
        /// <param name="e">鼠标移动事件的EventArgs</param>
        public override void OnMouseMove(ChartEventArgs e)
        {
            Point p = ((MouseEventArgs)e.RealEventArgs).GetPosition(CurChartFunction.CurrentCanvas);

            //确定线的第二个端点
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase shape = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });

                // The trailing point is dragged only when the selected shape is a
                // GraphicsPathLine, using shape.HandleCount as the last handle's number.
                if (shape == null || !(shape is GraphicsPathLine))
                {
                    return;
                }
                int handle = shape.HandleCount;

                shape.MoveHandleTo(p, handle);
                CurChartFunction.RefreshDrawing();
            }

            //吸附
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart
                && DrawlineManager.GetInstance().IsCixiState)
            {
                // Before the first press, with IsCixiState set, every move calls DrawCiXiLine with
                // false, as the base tool does.
                CurChartFunction.DrawCiXiLine(p, false);
            }
        }
       
        /// <summary>
        /// 鼠标双击
        /// </summary>
        /// <param name="e">鼠标双击的EventArgs</param>
        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                Point p = ((MouseButtonEventArgs)e.RealEventArgs).GetPosition(CurChartFunction.CurrentCanvas);
                // GetCixiPoint is applied here only on candle charts, and its result is kept only
                // when its X is not negative.
                if (DrawlineManager.GetInstance().IsCixiState && CurChartFunction.IsCandle())
                {
                    //吸附线的处理，修改起点。
                    Point temp = CurChartFunction.GetCixiPoint(p);
                    if (temp.X >= 0)
                    {
                        p = temp;
                    }
                }
                // LastPoint records the position after the GetCixiPoint step but before the
                // plot-area clamping that follows.
                LastPoint = p;
                Rect rectPlotArea = CurChartFunction.PlotAreaData().GetPlotArea();
                if (p.X < rectPlotArea.Left)
                {
                    p.X = rectPlotArea.Left + 1;
                }
                else if (p.X > rectPlotArea.Right)
                {
                    p.X = rectPlotArea.Right;
                }
                if (p.Y < rectPlotArea.Top)
                {
                    p.Y = rectPlotArea.Top;
                }
                else if (p.Y > rectPlotArea.Bottom)
                {
                    p.Y = rectPlotArea.Bottom;
                }

                /* 将鼠标画线的起点转换时间，超出最大时间的，设置起点为禁用
                 */
                DateTime time_mouse = CurChartFunction.GetDatetimeByMouseX(p.X);
                // As in StartMouseDown, a Year of 1 from GetDatetimeByMouseX moves X to
                // PlotAreaWidth.
                if (time_mouse.Year == 1)
                {
                    p.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
                }

                GraphicsBase shape = CurChartFunction.GraphicsList.Find(delegate (GraphicsBase item) { return item.IsSelected; });
                if (shape == null || !(shape is GraphicsPathLine))
                {
                    return;
                }
                ((GraphicsPathLine)shape).RemoveLastLinePoint();
                // RemoveLastLinePoint drops the path's final vertex, and the redraw shows the
                // shortened path.
                CurChartFunction.RefreshDrawing();
                // In continue state the tool stays active and the finished path is deselected, so
                // a new press starts a fresh shape. Otherwise the state goes to None,
                // UnCheckZiZhuButton is called, and control returns to the Pointer tool; both
                // branches then save the list.
                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;

                    //解决连续画线状态下不能移动折线
                    shape.IsSelected = false;
                }
                else
                {
                    CurChartFunction.CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
                //保存
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
                // IsDone is set only on this finishing path. A double-click outside Drawing, or
                // without a selected GraphicsPathLine, leaves it unset.
                e.IsDone = true;
            }
        }
    }
    #endregion
}
