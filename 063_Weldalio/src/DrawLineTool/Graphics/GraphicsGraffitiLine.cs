/*
 * Draws a freehand stroke that stays aligned with the chart as the chart rescales. As the mouse
 * moves, each accepted point becomes a new line segment in one open PathFigure, so the geometry
 * keeps the coordinates it was drawn in. The constructor records the pixel size of one x step and
 * one y unit, and the axis-flip setting, at creation time. Later, ReSetKeyPoints calls
 * ScaleTransform, which sets a translate-then-scale TransformGroup from the ratio of current to
 * original sizes, and DragWholeDrawline adds to the translation. A visibility flag set by
 * ReSetKeyPoints controls whether Draw and Contains do anything.
 */
using Flight.Base;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Util;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using static Jalsavan.Sdk.AppService;
using static Weldalio.DataVisualization.Component.DrawLineTool.DrawLineChartFunction;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 涂鸦线
    /// </summary>
    class GraphicsGraffitiLine : GraphicsCommon
    {
        #region ============ 成员变量 ============
        /// <summary>
        /// 记录起始点
        /// </summary>
        Point _lastPoint;

        /// <summary>
        /// 当前是否可见
        /// </summary>
        bool _currentVisible = true;

        /// <summary>
        /// 变换矩阵（平移和缩放相结合）
        /// </summary>
        TransformGroup _transformGroup = new TransformGroup();
        /// <summary>
        /// 缩放变换
        /// </summary>
        ScaleTransform _scaleTransform = new ScaleTransform(1.0, 1.0);
        /// <summary>
        /// 平移变换
        /// </summary>
        TranslateTransform _translateTransform = new TranslateTransform(0.0, 0.0);
        #endregion

        #region ============ 构造函数 ============

        /// <summary>
        /// ID
        /// </summary>
        public override int ID => 105;

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name => "自由画线";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsGraffitiLine() : this(new Point(), new Point(), DrawlineManager.GetInstance().CurrentFunc)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="cf"></param>
        public GraphicsGraffitiLine(Point start, Point end, DrawLineChartFunction cf) : base(start, end)
        {
            // _lastPoint is the last point appended to the path; MoveHandleTo measures its minimum
            // spacing from here.
            _lastPoint = start;

            // The figure is open and unfilled, so only the stroke is drawn and hit-tested. Its
            // StartPoint is also the scale centre used by ScaleTransform.
            PathFigure drawlinePathLine = new PathFigure
            {
                StartPoint = start,
                IsClosed = false,
                IsFilled = false
            };
            GraffitiPath.Figures.Add(drawlinePathLine);
            //根据系统配置获取k线轴是否翻转
            InitOverTurnState = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn;
            // Children apply in order: translate first, then scale about the figure start.
            // ScaleTransform and DragWholeDrawline divide translations by the scale ratio because
            // of this order.
            _transformGroup.Children.Add(_translateTransform);
            _transformGroup.Children.Add(_scaleTransform);
            GraffitiPath.Transform = _transformGroup;

            // Pen defaults come from the freehand-line entry of the shared default properties.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.DashLineType;

            //记录初始宽高比：用于在拖动时根据是否改变宽比进行缩放
            if (cf != null)
            {
                // These baselines are the denominators of the ratios in ScaleTransform and
                // DragWholeDrawline. Without a chart function they stay 0, which makes those
                // ratios infinite.
                OriginXUnitWidth = GetXUnitWidth(cf);
                OriginYUnitHeight = GetYUnitHeight(cf);
            }
        }

        #endregion

        #region ============ 公共方法 ============

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // The flag is recalculated only in ReSetKeyPoints; a stroke wholly outside the plot
            // area is skipped here.
            if (!_currentVisible)
            {
                return;
            }

            // The path's Transform is applied when it is drawn, so the stored original-coordinate
            // points appear at their current scaled position.
            drawingContext.DrawGeometry(null, _normalPen, GraffitiPath);
            //判断包围盒是否与绘图区相交
            Rect graphicsBounds = GraffitiPath.GetRenderBounds(_normalPen);
            // Shareable is only ever set to true here, when the pen-widened bounds overlap the
            // plot area; this method never resets it.
            if (DrawlineUtil.IsRectCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), graphicsBounds))
            {
                Shareable = true;
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 点击区域碰撞检测
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // (0,0) in _firstPoint is treated as "not yet placed", so an unplaced line never
            // reports a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            if (!_currentVisible)
            {
                return false;
            }
            // The hit test uses the hit-test pen widened by LineHitTestWidth, with tolerance
            // measured in absolute units.
            if (GraffitiPath.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 移动手柄
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Moves shorter than the line thickness add no segment. For example, with thickness 2,
            // a move of 1.5 px from the last point is ignored. This limits how many segments one
            // stroke accumulates.
            if ((point - _lastPoint).Length < LineThickness)
            {
                return;
            }

            _lastPoint = point;
            // handleNumber is not used: every accepted move extends the same single figure.
            GraffitiPath.Figures[0].Segments.Add(new LineSegment(point, true) { IsSmoothJoin = true });

            // _secondPoint follows the newest point, so the key points record the stroke's start
            // and its current end.
            _secondPoint = point;

            ReloadKeyPointsList();
        }

        /// <summary>
        /// 平移整条线
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Only the x positions of the two key points are checked by CanMove; if it refuses,
            // nothing moves.
            var xes = new List<double> { _firstPoint.X, _secondPoint.X };
            if (!CanMove(xes, deltaX, true))
            {
                return;
            }


            //获取翻转系数，起始点用的仍然是mouse2y : 0(顶部)--400(底部)，翻转后也是如此
            double overTurn = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn ? -1 : 1;


            //获取原始k线翻转系数
            double initOverTurn = InitOverTurnState ? -1 : 1;

            // This ratio is the current x step divided by the step at creation. For example, 20 px
            // now over 10 px then gives 2.
            double XWidthRatio = CurrentKlineWidth / OriginXUnitWidth;

            //注：这里乘以 => 初始翻转系数 * overTurn翻转系数  
            double YHeightRatio = CurrentYHeight / OriginYUnitHeight * overTurn * initOverTurn;

            // The translation is multiplied by the scale afterwards, so it is divided first. With
            // ratio 2, a 10 px drag adds 5, which moves the stroke 10 px on screen.
            _translateTransform.X += deltaX / XWidthRatio;
            _translateTransform.Y += deltaY / YHeightRatio;

            // The key points move by the raw screen delta, because they are already in current
            // chart coordinates.
            _firstPoint.X += deltaX;
            _firstPoint.Y += deltaY;
            _secondPoint.X += deltaX;
            _secondPoint.Y += deltaY;

            ReloadKeyPointsList();
        }

        /// <summary>
        /// 重设关键点
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // Only when the base class can place the key points is the transform refreshed and
            // visibility checked. Otherwise the stroke is hidden.
            if (base.ReSetKeyPoints())
            {
                //修改状态时设置转换系数
                ScaleTransform();

                _currentVisible = GraphicsInsidePlotArea();

                return true;
            }

            _currentVisible = false;

            return false;
        }

        /// <summary>
        /// 锚点光标
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1 and 2 get the move cursor; any other handle number gets the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeAll;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }
        #endregion

        #region ============ 成员属性 ============

        /// <summary>
        /// 路径
        /// </summary>
        public PathGeometry GraffitiPath { get; set; } = new PathGeometry();

        /// <summary>
        /// 原始K线宽度
        /// </summary>
        public double OriginXUnitWidth { get; set; }

        /// <summary>
        /// 原始y轴的高度
        /// </summary>
        public double OriginYUnitHeight { get; set; }


        /// <summary>
        /// Records whether the k-line axis was flipped when the stroke was created. It is compared
        /// with the current setting to decide whether y must be mirrored.
        /// </summary>
        public bool InitOverTurnState { get; set; }
        /// <summary>
        /// 当前K线宽度
        /// </summary>
        public double CurrentKlineWidth => GetXUnitWidth(ChartFunction);

        /// <summary>
        /// 当前y轴的高度
        /// </summary>
        public double CurrentYHeight => GetYUnitHeight(ChartFunction);
        #endregion

        #region ============ 成员方法 ============
        
        /// <summary>
        /// 获取X单位宽度
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private double GetXUnitWidth(DrawLineChartFunction cf)
        {
            // For candle charts, one x step is the gap plus the candle width. For other charts it
            // is the plot width split evenly between scale marks; for example, 600 px over 61
            // marks gives 600 / 60 = 10 px.
            if (cf.IsCandle())
            {
                return cf.GetStickInterval() + cf.GetStickWidth();
            }
            else
            {
                var xCount = cf.DataProvider.TrendDataCollection.XAxisDataHandler.GetScalesCount();
                return cf.PlotAreaData().PlotAreaWidth / (xCount - 1);
            }
        }

        /// <summary>
        /// 获取y单位高度
        /// </summary>
        /// <returns></returns>
        private double GetYUnitHeight(DrawLineChartFunction cf)
        {
            // The result is pixels per unit of y value. Deputy charts use the first range of the
            // indicator y axis.
            if (cf.IsDeputyChart)
            {
                var maxY = ((ContinousAxis<double>)cf.DataProvider.IndicatorCollection.GetYAxis()).ranges[0].max;
                var minY = ((ContinousAxis<double>)cf.DataProvider.IndicatorCollection.GetYAxis()).ranges[0].min;
                return cf.PlotAreaData().GetPlotArea().Height / (maxY - minY);
            }
            if (cf.IsCandle())
            {
                // For candle charts, the y values at mouse y 0 and at the bottom height are
                // sampled. For example, 400 px height with values 12 and 10 gives 400 / 2 = 200 px
                // per unit.
                double y1 = cf.GetYValueByMouseY(0);
                double y2 = cf.GetYValueByMouseY(cf.PlotAreaData().BottomHeight);
                return cf.PlotAreaData().GetPlotArea().Height / Math.Abs(y1 - y2);
            }
            else
            {
                // Other charts use the first range of the trend data's y axis.
                var maxY = ((ContinousAxis<double>)cf.DataProvider.TrendDataCollection.GetYAxis()).ranges[0].max;
                var minY = ((ContinousAxis<double>)cf.DataProvider.TrendDataCollection.GetYAxis()).ranges[0].min;
                return cf.PlotAreaData().PlotAreaHeight / (maxY - minY);
            }

        }

        /// <summary>
        /// 缩放变换
        /// </summary>
        void ScaleTransform()
        {
            //(锁定绘图时可被restore时)Transform未被赋值问题
            if (GraffitiPath.Transform == null)
            {
                // The transform group is put back if the path's Transform is empty, so the scale
                // and translation set below take effect.
                GraffitiPath.Transform = _transformGroup;
            }

            // A path with no segments yet has nothing to scale, and the transform is left
            // unchanged.
            if (GraffitiPath == null || GraffitiPath.Figures.Count <= 0 || GraffitiPath.Figures[0].Segments.Count <= 0)
            {
                return;
            }

            //注1：只针对 y 轴进行翻转进行处理，x轴的翻转在绘图区里面进行处理
            //获取翻转系数，起始点用的仍然是mouse2y : 0(顶部)--400(底部)，翻转后也是如此
            //overTurn = -1 表示翻转
            double overTurn = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn ? -1 : 1;

            //获取原始K线的翻转系数
            double InitOverTurn = InitOverTurnState ? -1 : 1;

            double XWidthRatio = CurrentKlineWidth / OriginXUnitWidth;
            // When the flip setting differs from the one at creation, one factor is -1 and the
            // other 1, so the ratio is negative. The stroke is then mirrored vertically about its
            // start point.
            double YHeightRatio = (CurrentYHeight / OriginYUnitHeight) * overTurn * InitOverTurn;

            // Scaling about the figure start keeps that point fixed by the scale. The translation
            // below then moves it onto _firstPoint.
            _scaleTransform.CenterX = GraffitiPath.Figures[0].StartPoint.X;
            _scaleTransform.CenterY = GraffitiPath.Figures[0].StartPoint.Y;
            _scaleTransform.ScaleX = XWidthRatio;
            _scaleTransform.ScaleY = YHeightRatio;

            var firstP = GraffitiPath.Figures[0].StartPoint;
            var distanceX = _firstPoint.X - firstP.X;
            var distanceY = _firstPoint.Y - firstP.Y;

            // The offset is divided by the ratio so that, after scaling, the start lands exactly
            // on _firstPoint. For example, start x 100, _firstPoint x 130, ratio 2 gives 15, and
            // (100 + 15 - 100) * 2 + 100 = 130.
            _translateTransform.X = distanceX / XWidthRatio;
            _translateTransform.Y = distanceY / YHeightRatio;
        }

        /// <summary>
        /// 绘图是否在绘图区内，允许出现边界
        /// </summary>
        /// <returns></returns>
        bool GraphicsInsidePlotArea()
        {
            // Bounds are measured with the hit-test pen, so stroke width counts toward the
            // overlap.
            var graph = GraffitiPath.GetRenderBounds(_hitTestPen);
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            //图形左边不小于画布右边，图形在画布右方
            if (graph.Left >= plotArea.Right)
            {
                // Each check uses >= or <=, so a stroke that only touches a plot edge counts as
                // outside. Any overlap on both axes counts as inside.
                return false;
            }

            //图形右边不大于画布左边，图形在画布左方
            if (graph.Right <= plotArea.Left)
            {
                return false;
            }

            //图形上边不小于画布下边，图形在画布下方
            if (graph.Top >= plotArea.Bottom)
            {
                return false;
            }

            //图形下边不大于画布上边，图形在画布上方
            if (graph.Bottom <= plotArea.Top)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
