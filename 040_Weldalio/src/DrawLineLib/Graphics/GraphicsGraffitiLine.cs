/*
 * Records a freehand stroke as one open PathFigure of line segments, kept in the screen
 * coordinates where it was drawn. It stays aligned with the chart through a translate-then-scale
 * transform instead of rewriting those points. The chart's unit width and unit height at creation
 * are stored; on ReSetKeyPoints the ratio of the current units to the original units becomes the
 * scale, and the translate moves the figure start onto the current _lineStart. Dragging adds to
 * the translate and to both anchors, and visibility follows whether the transformed path still
 * overlaps the plot area.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsGraffitiLine : TwoPointGraphicsBase
    {
        public override int ID
        {
            get { return 105; }
        }

        public override string Name
        {
            get { return "自由画线"; }
        }

        /// <summary>
        /// Set by ReSetKeyPoints; while it is false, Draw paints nothing and Contains reports no
        /// hit.
        /// </summary>
        private bool _currentVisible = true;
        /// <summary>
        /// Last recorded stroke point, used as the reference for the minimum-distance filter in
        /// MoveHandleTo.
        /// </summary>
        private Point _lastPoint;

        /// <summary>
        /// The points stay in creation-time screen coordinates; only the Transform changes where
        /// they appear.
        /// </summary>
        public PathGeometry GraffitiPath { get; set; } = new PathGeometry();

        /// <summary>
        /// 绘制图形，翻过来反向绘制
        /// </summary>
        public bool InitOverTurnState { get; set; }

        //绘制时的基准宽度，绘制时的基准长度
        public double OriginXUnitWidth { get; set; }

        /// <summary>
        /// Both origins are set only when the constructor receives a chart function.
        /// </summary>
        public double OriginYUnitHeight { get; set; }

        /// <summary>
        /// Translate is added before scale, so each point is shifted first and then scaled around
        /// the figure start; the translate values are therefore kept in original, unscaled units.
        /// </summary>
        private readonly TransformGroup _transformGroup = new TransformGroup();
        private readonly ScaleTransform _scaleTransform = new ScaleTransform(1, 1);
        private readonly TranslateTransform _translateTransform = new TranslateTransform(0, 0);

        //当前刷新的宽度
        public double CurrentKlineWidth => GetXUnitWidth(ChartFunction);

        //当前Y重绘的长度
        public double CurrentYHeight => GetYUnitHeight(ChartFunction);

        public GraphicsGraffitiLine() : this(new Point(0, 0), new Point(0, 0), DrawlineManager.GetInstance().CurrentFunc)
        {
        }

        public GraphicsGraffitiLine(Point start, Point end, IDrawLineChartFunction cf)
            : base(start, end)
        {
            // The first segment is only recorded once the pointer is at least LineThickness away
            // from the start.
            _lastPoint = start;
            var figure = new PathFigure()
            {
                StartPoint = start,
                IsClosed = false,
                IsFilled = false,
            };
            GraffitiPath.Figures.Add(figure);
            // Records whether the axis was flipped at creation; false when there is no chart
            // function.
            InitOverTurnState = cf == null ? false : cf.KLineAxisOverTurn;
            _transformGroup.Children.Add(_translateTransform);
            _transformGroup.Children.Add(_scaleTransform);
            GraffitiPath.Transform = _transformGroup;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.DashLineType;
            if (cf != null)
            {
                OriginXUnitWidth = GetXUnitWidth(cf);
                OriginYUnitHeight = GetYUnitHeight(cf);
            }
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (!_currentVisible)
            {
                return;
            }
            //planArea填null图形绘制不了
            drawingContext.DrawGeometry(null, GetPen(), GraffitiPath);
            var rect = GraffitiPath.GetRenderBounds(GetPen());
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            //GraffitiPath不会执行到，因为在两点一线只点击到线段才会触发绘制；排除掉初始绘制时选中相当于没有点击到线段
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            // Hit testing uses the stroke geometry with LineHitTestWidth as an absolute tolerance.
            return _currentVisible && GraffitiPath.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute);
        }

        //自由画线X坐标和Y坐标都随着鼠标移动更新
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            //自由画线每次画的点都要进行判断，小于线的宽度时，不进行收集，因为有时候轨迹点太小的话，绘制会堵塞
            if ((point - _lastPoint).Length < LineThickness)
            {
                return;
            }
            _lastPoint = point;
            var figure = GraffitiPath.Figures[0];
            // The segment is stroked, and smooth joins soften the corners between short segments.
            var line = new LineSegment(point, true)
            {
                IsSmoothJoin = true,
            };
            figure.Segments.Add(line);

            //保证记录最后的点是更新的，在鼠标松开时，可能是最后一次move，如果这时候没有更新lineEnd，则会导致整体拖动不是最新的轨迹
            _lineEnd = point;
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            //绘制自由线要注意，绘制时求出的位移是鼠标的拖拽距离，所以要注意对应的坐标位移系数
            if (!CanMove(new List<double>() { _lineStart.X, _lineEnd.X }, deltaX))
            {
                return;
            }

            double overTurnCoeX = ChartFunction.KLineAxisOverTurn ? -1 : 1;
            double overTurnCoeY = InitOverTurnState ? -1 : 1;

            // Same coefficients as in ScaleTransform. Example: original unit 10, current unit 20
            // gives 2, so a 30 px drag adds 15 to the translate, which the scale turns back into
            // 30 px on screen.
            double transCoeX = CurrentKlineWidth / OriginXUnitWidth;

            // The sign is flipped when exactly one of the current flip state and the creation flip
            // state is set.
            double transCoeY = CurrentYHeight / OriginYUnitHeight * overTurnCoeX * overTurnCoeY;
            //统一Y使用方向性统一，都是依据屏幕坐标增加，屏幕坐标增加，是价格减小
            //  DrawLine方法里，PIXEL=Node*CO+TranslateY;  CO = 1 / RateY;  RateY = dataDelta / plotAreaHeight; 类似X再做一次总结；
            //Node是原始点的屏幕坐标，Pixel是当前画的屏幕坐标
            _translateTransform.X += deltaX / transCoeX;
            _translateTransform.Y += deltaY / transCoeY;

            // The anchors move by the raw pixel delta, while the path moves through the transform.
            _lineStart.X += deltaX;
            _lineStart.Y += deltaY;
            _lineEnd.X += deltaX;
            _lineEnd.Y += deltaY;

            ReloadKeyPointsList();
        }

        public override bool ReSetKeyPoints()
        {
            //旧版立即执行调用ConvertToPath，在调用转化方法时，直接抢占了最终绘制的更新，调整了非立即执行的方法，让立即执行的方法先 执行图像调整，再执行旧版ConvertToPath函数
            //这样后执行的就会基于先执行后的版本继续转化，符合预期；旧版暴露的问题就是转化依据立即执行的先执行调用，转化方法虽然先调用，但是依据的还是未调整的父类关键点
            if (base.ReSetKeyPoints())
            {
                // The base recomputes the anchors first, and ScaleTransform then aligns the path
                // to the new _lineStart.
                ScaleTransform();
                _currentVisible = GraphicsInsidePlotArea();
                return true;
            }
            _currentVisible = false;
            return false;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Both handles use the move-all cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeAll;

                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        //变化KLine的宽度比 ；倍量线内部各个图元的坐标和Kline图的坐标使用了不同的映射系数，Kline是用Scale方法获取的，图元是用Pixel技术的公式获取的
        private double GetXUnitWidth(IDrawLineChartFunction cf)
        {
            if (cf.IsCandle())
            {
                // For candles, one bar step is the interval plus the stick width; otherwise the
                // plot width is split into scale-count minus one gaps, so 500 px with 11 scales
                // gives 50.
                return cf.GetStickInterval() + cf.GetStickWidth();
            }

            int xAxisScaleCount = cf.GetXAxisScalesCount();

            return cf.PlotAreaData().PlotAreaWidth / (xAxisScaleCount - 1);
        }

        //变化KLine的Y轴比  倍量线内部各个图元的坐标和Kline图的坐标使用了不同的映射系数，Kline是用Scale方法获取的，图元是用Pixel技术的公式获取的
        private double GetYUnitHeight(IDrawLineChartFunction cf)
        {
            var (axisMin, axisMax) = cf.GetYAxisRange();
            if (cf.IsDeputyChart)
            {
                // Pixels per value unit. In the candle branch, height 400 with prices 120 and 80
                // at the top and bottom gives 400 / 40 = 10.
                return cf.GetPlotArea().Height / (axisMax - axisMin);
            }

            if (cf.IsCandle())
            {
                // 不直接取值Height，是为了和DrawLine的PIXEL公式保持完全一致
                var height = cf.PlotAreaData().GetPlotArea().Height;
                var basePrice = cf.GetYValueByMouseY(0);
                var offsetPrice = cf.GetYValueByMouseY(height);
                return height / Math.Abs(basePrice - offsetPrice);
            }

            //使用指标区的时候 // 不直接取值PlotAreaData().PlotAreaHeight，是为了和DrawLine的PIXEL公式保持完全一致
            return cf.PlotAreaData().PlotAreaHeight / (axisMax - axisMin);
        }

        //变化图形:(1)按照比例变化(距离);  (2)按照初次和再次缩放经过的反转来做一次叠加来做一次最后状态控制;(3)缩放后需要有一次整体10%移动
        private void ScaleTransform()
        {
            // Restores the transform group if the Transform was cleared.
            if (GraffitiPath.Transform == null)
            {
                GraffitiPath.Transform = _transformGroup;
            }
            // A stroke that still has no segments keeps its previous transform.
            if (GraffitiPath != null && GraffitiPath.Figures.Count > 0 && GraffitiPath.Figures[0].Segments.Count > 0)
            {
                double overTurnCoeX = ChartFunction.KLineAxisOverTurn ? -1 : 1;
                double overTurnCoeY = InitOverTurnState ? -1 : 1;

                double transCoeX = CurrentKlineWidth / OriginXUnitWidth;

                double transCoeY = CurrentYHeight / OriginYUnitHeight * overTurnCoeX * overTurnCoeY;

                // Scaling around the figure start keeps that start fixed while the rest of the
                // stroke stretches.
                _scaleTransform.CenterX = GraffitiPath.Figures[0].StartPoint.X;
                _scaleTransform.CenterY = GraffitiPath.Figures[0].StartPoint.Y;
                _scaleTransform.ScaleX = transCoeX;
                _scaleTransform.ScaleY = transCoeY;

                //平移图形,存储的Start和End不变,Path上的点变了,Pixel上的点还是和上次一样
                var startPoint = GraffitiPath.Figures[0].StartPoint;
                var offsetX = _lineStart.X - startPoint.X;
                var offsetY = _lineStart.Y - startPoint.Y;

                // Division by the scale is needed because the scale applies after the translate:
                // the start moves to start + scale * (offset / scale) = _lineStart. Example:
                // offset 40 with scale 2 gives a translate of 20, which becomes 40 on screen.
                _translateTransform.X = offsetX / transCoeX;

                //统一大方向：整体都是往Y高度增加，开始时的增加缩小或者增大；或者是当前Kline的增加缩小或者增大
                //TransY：在初始创建时的整体偏离，当前原始点值
                _translateTransform.Y = offsetY / transCoeY;
            }
        }

        //类似父类的ReValue方法，判定正常
        private bool GraphicsInsidePlotArea()
        {
            var rect = GraffitiPath.GetRenderBounds(_hitTestPen);
            var plotRect = ChartFunction.GetPlotArea();
            // A strict overlap test between the render bounds and the plot area; bounds that only
            // touch an edge count as outside.
            return rect.Left < plotRect.Right && rect.Right > plotRect.Left && rect.Top < plotRect.Bottom && rect.Bottom > plotRect.Top;
        }
    }
}
