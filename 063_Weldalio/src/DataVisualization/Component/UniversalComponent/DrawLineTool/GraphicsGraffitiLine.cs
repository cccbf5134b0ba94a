/*
 * Records a freehand stroke as one open WPF path figure and keeps it aligned with the chart as it
 * pans, zooms or flips. While drawing, MoveHandleTo appends a line segment for each pointer
 * position far enough from the previous one. The pixel sizes of one bar and one price unit are
 * captured at creation. ReSetKeyPoints later rescales the path by current-over-original ratios
 * through a translate-then-scale transform anchored at the figure's start point, and
 * DragWholeDrawline shifts the same translation. Visibility comes from comparing the transformed
 * path bounds with the plot area.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using System.Xml.Serialization;
using Weldalio.DataObject.Output.ChartObject.ChartElement;
using static Weldalio.UI.Theme;
using Weldalio.UI;
using Weldalio.DataVisualization.Component.UniversalComponent;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsGraffitiLine : TwoPointGraphicsBase
    {
        public override int ID
        {
            get
            {
                return 105;
            }
        }

        public override string Name
        {
            get { return "自由画线"; }
        }
        /// <summary>
        /// Last point accepted into the stroke; MoveHandleTo measures the spacing of new points
        /// from it.
        /// </summary>
        private Point _lastPoint = new Point();
        public GraphicsGraffitiLine() : this(new Point(), new Point(), DrawlineManager.GetInstance().CurrentFunc)
        {
        }
        /// <summary>
        /// Holds one open, unfilled figure starting at the construction start point. Segments are
        /// appended in MoveHandleTo, and its Transform is the translate-then-scale group below.
        /// </summary>
        public PathGeometry GraffitiPath { get; set; } = new PathGeometry();
        /// <summary>
        /// Set by ReSetKeyPoints; while false, Draw paints nothing and Contains reports no hit.
        /// </summary>
        private bool _currentVisible = true;
        //初始的主图数据是否翻转
        public bool InitOverTurnState { get; set; }

        /// <summary>
        /// WPF applies TransformGroup children in order. The translation, added first in the
        /// constructor, therefore acts in unscaled path units before the scale.
        /// </summary>
        private TransformGroup _transformGroup = new TransformGroup();
        private ScaleTransform _scaleTransform = new ScaleTransform(1, 1);
        private TranslateTransform _translateTransform = new TranslateTransform(0, 0);
        public double OriginXUnitWidth { get; set; }//原始的X轴每个点的宽度，用于做缩放
        /// <summary>
        /// Pixels per price unit at creation; with OriginXUnitWidth it forms the denominator of the
        /// current scale ratios.
        /// </summary>
        public double OriginYUnitHeight { get; set; }

        /// <summary>
        /// Recomputed from ChartFunction on every read, so it reflects the current zoom.
        /// </summary>
        public double CurrentKlineWidth//实时的宽度
        {
            get
            {
                return GetXUnitWidth(ChartFunction);
            }
        }
        public double CurrentYHeight//实时的高度
        {
            get
            {
                return GetYUnitHeight(ChartFunction);
            }
        }

        public GraphicsGraffitiLine(Point start, Point end, DrawLineChartFunction cf) : base(start, end)
        {
            // Starting _lastPoint at the start point means the first segment needs to be at least
            // LineThickness away from it.
            _lastPoint = start;
            var figure = new PathFigure
            {
                StartPoint = start,
                IsClosed = false,
                IsFilled = false
            };
            this.GraffitiPath.Figures.Add(figure);

            // The axis flip state at creation is kept so the Y scale can be negated later when the
            // current state differs.
            this.InitOverTurnState = ChartConfigManager.ChartShowConfig.KLineAxisOverTurn;
            _transformGroup.Children.Add(_translateTransform);
            _transformGroup.Children.Add(_scaleTransform);
            GraffitiPath.Transform = _transformGroup;

            //设置样式
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.DashLineType;

            // With no chart function, both origin unit sizes stay at zero.
            if (cf != null)
            {
                this.OriginXUnitWidth = this.GetXUnitWidth(cf);
                this.OriginYUnitHeight = this.GetYUnitHeight(cf);
            }

        }
        public override void Draw(DrawingContext drawingContext)
        {
            if (!this._currentVisible)
                return;

            drawingContext.DrawGeometry(null, GetPen(), this.GraffitiPath);
            // GetRenderBounds with the pen includes the stroke thickness in the bounds given to
            // VertifyShareable.
            Rect geometryBounds = this.GraffitiPath.GetRenderBounds(GetPen());
            this.VertifyShareable(geometryBounds);
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // A start at (0,0), the point the parameterless constructor passes, is treated as not
            // placed.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;
            if (!this._currentVisible)
                return false;

            // Hit testing follows the transformed stroke, using _hitTestPen and a tolerance of
            // LineHitTestWidth in absolute units.
            if (GraffitiPath.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }
            return false;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Thins the stroke: with LineThickness 2, a move of 1.5 px from the last accepted
            // point adds nothing.
            if ((point - this._lastPoint).Length < LineThickness)
                return;

            this._lastPoint = point;

            //该方法仅适用于自由画线
            PathFigure figure = GraffitiPath.Figures[0];
            // IsSmoothJoin smooths the join between this segment and the previous one.
            LineSegment seg = new LineSegment(point, true)
            {
                IsSmoothJoin = true
            };
            figure.Segments.Add(seg);

            // handleNumber is ignored; the end point simply follows the latest accepted point.
            _lineEnd = point;
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // If CanMove rejects the horizontal shift of the two X values, neither the path nor
            // the points move.
            if (!this.CanMove(new List<double> { _lineStart.X, _lineEnd.X }, deltaX, true))
                return;

            // The two signs multiply to -1 only when the current axis flip differs from the one at
            // creation, which mirrors the path vertically.
            double overTurn = ChartConfigManager.ChartShowConfig.KLineAxisOverTurn ? -1 : 1;
            double initOverTurn = this.InitOverTurnState ? -1 : 1;
            double xScale = this.CurrentKlineWidth / this.OriginXUnitWidth;
            double yScale = this.CurrentYHeight / this.OriginYUnitHeight * overTurn * initOverTurn;

            // The translation sits before the scale, so a screen shift must be divided by the
            // scale. Example: xScale 2 and deltaX 10 add 5 to X, which becomes 10 px after
            // scaling.
            this._translateTransform.X += deltaX / xScale;
            this._translateTransform.Y += deltaY / yScale;

            // The key points move by the unscaled screen delta so they stay on the drawn stroke.
            _lineStart.X += deltaX;
            _lineStart.Y += deltaY;

            _lineEnd.X += deltaX;
            _lineEnd.Y += deltaY;

            ReloadKeyPointsList();
        }


        public override bool ReSetKeyPoints()
        {
            // A failed base reset hides the stroke until a later reset succeeds.
            if (base.ReSetKeyPoints())
            {
                this.ScaleTransform();
                this._currentVisible = GraphicsInsidePlotArea();
                return true;
            }
            _currentVisible = false;
            return false;
        }
        /// <summary>
        /// 修改图标样式
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Both handles show the move cursor; any other handle number gets the default cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeAll;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }
        /// <summary>
        /// Pixels per bar: on a candle chart this is bar spacing plus bar width; otherwise the plot
        /// width is divided by the number of gaps between X-axis scales.
        /// </summary>
        private double GetXUnitWidth(DrawLineChartFunction cf)
        {
            if (cf.IsCandle())
            {
                return cf.GetStickInterval() + cf.GetStickWidth();
            }
            else
            {
                var count = cf.DataProvider.trendDataCollection.XAxisDataHandler.GetScalesCount();
                return cf.PlotAreaData().PlotAreaWidth / (count - 1);
            }
        }

        /// <summary>
        /// Pixels per price unit from the first Y range of the relevant collection. Example: 300 px
        /// of plot height over a range of 100 to 130 gives 10. The deputy-chart check comes first,
        /// so it wins over the candle check.
        /// </summary>
        private double GetYUnitHeight(DrawLineChartFunction cf)
        {
            if (cf.IsDeputyChart)
            {
                var max = cf.DataProvider.indicatorCollection.GetYAxis().ranges[0].max;
                var min = cf.DataProvider.indicatorCollection.GetYAxis().ranges[0].min;
                return cf.PlotAreaData().GetPlotArea().Height / (max - min);
            }

            if (cf.IsCandle())
            {
                var max = cf.DataProvider.candleDataCollection.GetYAxis().ranges[0].max;
                var min = cf.DataProvider.candleDataCollection.GetYAxis().ranges[0].min;
                return cf.PlotAreaData().GetPlotArea().Height / (max - min);
            }
            else
            {
                var max = cf.DataProvider.trendDataCollection.GetYAxis().ranges[0].max;
                var min = cf.DataProvider.trendDataCollection.GetYAxis().ranges[0].min;
                return cf.PlotAreaData().PlotAreaHeight / (max - min);
            }
        }
        /// <summary>
        /// 该方法仅适用于自由画线
        /// </summary>
        private void ScaleTransform()
        {
            // Restores the transform group if something cleared it, so the ratios below take
            // effect.
            if (GraffitiPath.Transform == null)
                GraffitiPath.Transform = _transformGroup;

            // With no segments yet, the transform is left as it is.
            if (GraffitiPath != null && GraffitiPath.Figures.Count > 0 && GraffitiPath.Figures[0].Segments.Count > 0)
            {
                double overTurn = ChartConfigManager.ChartShowConfig.KLineAxisOverTurn ? -1 : 1;
                double initOverTurn = this.InitOverTurnState ? -1 : 1;
                double xScale = this.CurrentKlineWidth / this.OriginXUnitWidth;
                double yScale = this.CurrentYHeight / this.OriginYUnitHeight * overTurn * initOverTurn;

                // Scaling about the figure's start point keeps that point fixed while the rest of
                // the stroke stretches.
                _scaleTransform.CenterX = GraffitiPath.Figures[0].StartPoint.X;
                _scaleTransform.CenterY = GraffitiPath.Figures[0].StartPoint.Y;
                _scaleTransform.ScaleX = xScale;
                _scaleTransform.ScaleY = yScale;

                var firstPoint = GraffitiPath.Figures[0].StartPoint;

                // A start point S maps to S + t·scale, so t = (_lineStart − S) / scale puts the
                // figure's start exactly on _lineStart.
                var deltaX = _lineStart.X - firstPoint.X;
                var deltaY = _lineStart.Y - firstPoint.Y;
                _translateTransform.X = deltaX / xScale;
                _translateTransform.Y = deltaY / yScale;
            }
        }

        private bool GraphicsInsidePlotArea()
        {
            // The stroke is hidden when its bounds lie entirely beyond any one side of the plot
            // area; touching an edge counts as outside.
            Rect geometryBounds = this.GraffitiPath.GetRenderBounds(_hitTestPen);
            Rect plotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
            if ((geometryBounds.Left >= plotAreaRect.Right || geometryBounds.Right <= plotAreaRect.Left) ||
                (geometryBounds.Top >= plotAreaRect.Bottom || geometryBounds.Bottom <= plotAreaRect.Top))
                return false;//不绘制

            return true;
        }

    }
}
