/*
 * Records a freehand stroke as a path and keeps it aligned with the chart as the chart rescales.
 * Each handle move at least LineThickness away from the last accepted point appends a line segment
 * to the path's single figure, and the end anchor follows the pointer. The X and Y unit sizes at
 * creation are stored. On relocation, ScaleTransform scales the path by the ratio of the current
 * unit sizes to those stored sizes, around the figure's start. It then translates the path so that
 * the start lands on the relocated first anchor. Dragging shifts that translation and both
 * anchors, and visibility is recomputed against the plot area whenever key points are reset.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows;
using static Weldalio.UI.Theme;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Interface.Const;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsGraffitiLine : TwoPointGraphicsBase
    {
        #region fields

        /// <summary>
        /// The last point accepted into the path, used to measure how far the pointer moved before
        /// the next segment is added.
        /// </summary>
        Point _lastPoint;
        /// <summary>
        /// Set by ReSetKeyPoints. When false, the stroke is neither drawn nor hit.
        /// </summary>
        bool _currentVisible = true;
        /// <summary>
        /// The translation is applied before the scale, so an offset T moves the figure's start by
        /// T multiplied by the scale factor.
        /// </summary>
        TransformGroup _transformGroup = new TransformGroup();
        ScaleTransform _scaleTransform = new ScaleTransform(1, 1);
        TranslateTransform _translateTransform = new TranslateTransform(0, 0);
        #endregion

        #region public properties
        public override int ID
        {
            get
            {
                return 105;
            }
        }

        public override string Name
        {
            get
            {
                return "自由画线";
            }
        }


        /// <summary>
        /// The path points stay in the coordinates where they were drawn; chart changes only alter
        /// the transform.
        /// </summary>
        public PathGeometry GraffitiPath { get; set; } = new PathGeometry();

        /// <summary>
        /// Whether the price axis was flipped when the stroke was drawn. This is compared with the
        /// current flip state to mirror Y when the two differ.
        /// </summary>
        public bool InitOverTurnState { get; set; }

        public double OriginXUnitWidth { get; set; }

        public double OriginYUnitHeight { get; set; }

        /// <summary>
        /// Read again from the chart on every access, so it always reflects the current zoom.
        /// </summary>
        public double CurrentKlineWidth
        {
            get
            {
                return this.GetXUnitWidth(ChartFunction);
            }
        }

        public double CurrentYHeight
        {
            get
            {
                return this.GetYUnitHeight(ChartFunction);
            }
        }

        #endregion

        #region Constructor

        public GraphicsGraffitiLine()
            :this(new Point(),new Point(),DrawlineManager.GetInstance().CurrentFunc)
        {

        }

        public GraphicsGraffitiLine(Point start, Point end,DrawLineChartFunction cf)
            : base(start, end)
        {
            _lastPoint = start;
            PathFigure path=new PathFigure
            {
                StartPoint = start,
                IsClosed = false,
                IsFilled = false
            };

            GraffitiPath.Figures.Add(path);
            InitOverTurnState = ChartConfigManager.ChartShowConfig.KLineAxisOverTurn;
            
            this._transformGroup.Children.Add(this._translateTransform);

            this._transformGroup.Children.Add(this._scaleTransform);

            this.GraffitiPath.Transform = this._transformGroup;

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Graffiti.DashLineType;

            if (cf != null)
            {
                // Without a chart function the origin unit sizes stay at zero.
                this.OriginXUnitWidth = this.GetXUnitWidth(cf);
                this.OriginYUnitHeight = this.GetYUnitHeight(cf);
            }
        }

        #endregion

        #region OverrideMethod
        public override void Draw(DrawingContext drawingContext)
        {
            if (!_currentVisible)
                return;

            drawingContext.DrawGeometry(null, GetPen(), this.GraffitiPath);

            base.Draw(drawingContext);
        }


        public override bool Contains(Point point)
        {
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            if (!_currentVisible)
                return false;

            if (this.GraffitiPath.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute))
                return true;

            return false;
        }


        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Moves shorter than the line thickness are dropped to limit the segment count. With
            // thickness 2, a 1.5-pixel move adds nothing.
            if ((point - _lastPoint).Length < LineThickness)
                return;

            _lastPoint = point;

            PathFigure fig = this.GraffitiPath.Figures[0];
            LineSegment newSegment = new LineSegment(point,true) { IsSmoothJoin = true };
            fig.Segments.Add(newSegment);

            _lineEnd = point;

            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            var points = new List<double> { _lineStart.X, _lineEnd.X };
            // If the move is rejected for the anchors' X values, the stroke is left in place.
            if (!CanMove(points, deltaX, true))
                return;

            double initOverTurnZoom = ChartConfigManager.ChartShowConfig.KLineAxisOverTurn ? -1 : 1;
            double currentOverTurnZoom = this.InitOverTurnState ? -1 : 1;

            double currentScaleWidth = (this.CurrentKlineWidth / this.OriginXUnitWidth);
            double currentScaleHeight = (this.CurrentYHeight / this.OriginYUnitHeight) * initOverTurnZoom * currentOverTurnZoom;

            // The offset is divided by the current scale because the scale is applied after the
            // translation, so the on-screen shift equals exactly deltaX and deltaY.
            this._translateTransform.X += (deltaX / currentScaleWidth);
            this._translateTransform.Y += (deltaY / currentScaleHeight);

            this._lineStart.X += deltaX;
            this._lineStart.Y += deltaY;

            this._lineEnd.X += deltaX;
            this._lineEnd.Y += deltaY;

            ReloadKeyPointsList();
        }
        #endregion

        #region Other Method

        //重定位函数（在IChartFunction对象Resume之后调用）
        public override bool ReSetKeyPoints()
        {
            if (base.ReSetKeyPoints())
            {
                // The path is rescaled first, because the visibility test uses the transformed
                // render bounds.
                this.ScaleTransform();
                this._currentVisible = GraphicsInsidePlotArea();
                return true;
            }
            else
            {
                // If the base class cannot relocate the key points, the stroke is hidden until a
                // later reset succeeds.
                _currentVisible = false;
                return false;
            }
        }

        //控制点的光标显示
        public override Cursor GetHandleCursor(int handleNumber)
        {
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
        /// 获取当前一个K线x轴宽度
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private double GetXUnitWidth(DrawLineChartFunction cf)
        {
            if (cf.IsCandle())
            {
                return cf.GetStickInterval() + cf.GetStickWidth();
            }
            else
            {
                int count = cf.DataProvider.trendDataCollection.XAxisDataHandler.GetScalesCount();
                return cf.PlotAreaData().PlotAreaWidth / (count - 1);
            }
        }

        /// <summary>
        /// 获取当前y轴竖直高度
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private double GetYUnitHeight(DrawLineChartFunction cf)
        {
            if (cf.IsDeputyChart)
            {
                double max = cf.DataProvider.indicatorCollection.GetYAxis().ranges[0].max;
                double min = cf.DataProvider.indicatorCollection.GetYAxis().ranges[0].min;
                return (cf.PlotAreaData().GetPlotArea().Height / (max - min));
            }
            else
            {
                if (cf.IsCandle())
                {
                    double max = cf.DataProvider.candleDataCollection.GetYAxis().ranges[0].max;
                    double min = cf.DataProvider.candleDataCollection.GetYAxis().ranges[0].min;
                    return (cf.PlotAreaData().GetPlotArea().Height / (max - min));
                }
                else
                {
                    double max = cf.DataProvider.trendDataCollection.GetYAxis().ranges[0].max;
                    double min = cf.DataProvider.trendDataCollection.GetYAxis().ranges[0].min;
                    return (cf.PlotAreaData().PlotAreaHeight / (max - min));
                }
            }
        }


        /// <summary>
        /// helper method to scale this graphics
        /// </summary>
        private void ScaleTransform()
        {
            if (this.GraffitiPath.Transform == null)
                this.GraffitiPath.Transform = this._transformGroup;

            if (this.GraffitiPath != null && this.GraffitiPath.Figures.Count > 0 && this.GraffitiPath.Figures[0].Segments.Count > 0)
            {
                double initOverTurnZoom = ChartConfigManager.ChartShowConfig.KLineAxisOverTurn ? -1 : 1;
                double currentOverTurnZoom = this.InitOverTurnState ? -1 : 1;

                double currentScaleWidth = (this.CurrentKlineWidth / this.OriginXUnitWidth);
                // Both flip factors are -1 or 1, and their product is -1 only when the current
                // axis flip differs from the state at creation, which mirrors the stroke
                // vertically.
                double currentScaleHeight = (this.CurrentYHeight / this.OriginYUnitHeight) * initOverTurnZoom * currentOverTurnZoom;

                this._scaleTransform.CenterX = this.GraffitiPath.Figures[0].StartPoint.X;
                this._scaleTransform.CenterY = this.GraffitiPath.Figures[0].StartPoint.Y;

                this._scaleTransform.ScaleX = currentScaleWidth;
                this._scaleTransform.ScaleY = currentScaleHeight;

                Point point = this.GraffitiPath.Figures[0].StartPoint;

                // The translation is chosen so that the figure's start lands on the first anchor.
                // Start X 100, anchor X 160 and scale 2 give a translation of 30, and 100 + 30 × 2
                // = 160.
                double tempX = this._lineStart.X - point.X;
                double tempY = this._lineStart.Y - point.Y;
                this._translateTransform.X = tempX / currentScaleWidth;
                this._translateTransform.Y = tempY / currentScaleHeight;
            }
        }


        /// <summary>
        /// Uses bounds widened by the hit-test pen. A stroke that only touches a plot edge, or lies
        /// wholly beyond any one edge, counts as outside.
        /// </summary>
        private bool GraphicsInsidePlotArea()
        {
            Rect renderBound = this.GraffitiPath.GetRenderBounds(_hitTestPen);
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (renderBound.Left >= plotArea.Right || renderBound.Right <= plotArea.Left ||
              renderBound.Top >= plotArea.Bottom || renderBound.Bottom <= plotArea.Top)
                return false;

            return true;
        }
        #endregion
    }
}
