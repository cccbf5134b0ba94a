/*
 * Draws a parallel-line tool from three points kept by ThreePointGraphicsBase. The first two
 * points fix a line extended across the plot area, and once the third point is set a second line
 * with the same slope magnitude is drawn through it. Contains rebuilds the same two segments for
 * hit testing, so what can be clicked matches what is drawn. A third point of (-1, -1) means it is
 * not yet placed.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 平行线
    /// </summary>
    public class GraphicsParallelLine : ThreePointGraphicsBase
    {
        #region Public Properties

        public override int ID => 36;

        public override string Name => "平行线";

        #endregion Public Properties

        /// <summary>
        /// 创建个默认线
        /// </summary>
        public GraphicsParallelLine() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsParallelLine(Point point1, Point point2, Point point3) : base(point1, point2, point3)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.DashLineType;
        }

        /// <summary>
        /// 画自己
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            Pen linePen = GetPen();
            // The copies are passed by ref, so GetSeglineByTwoPoints can write the extended
            // endpoints without changing the stored points.
            Point _firstDrawPoint = _firstPoint;
            Point _secondDrawPoint = _secondPoint;
            var rcPlot = ChartFunction.GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(rcPlot, _firstPoint, _secondPoint, ref _firstDrawPoint, ref _secondDrawPoint);
            DrawTwoPointLine(drawingContext, linePen, _firstDrawPoint, _secondDrawPoint);
            VertifyShareable(_firstDrawPoint, _secondDrawPoint, false);

            if (_thirdPoint.X != -1 && _thirdPoint.Y != -1)
            {
                // These copies first supply the base line's points for the slope and are then
                // overwritten with the parallel's extended endpoints.
                var _firstPointp = _firstPoint;
                var _secondPointp = _secondPoint;
                // GetSeglineByOnePointAndK takes the slope's size and reads its direction from the
                // two points, so the absolute value is passed. Vertical first lines divide by zero,
                // giving infinity.
                var _lineK = Math.Abs((_firstPointp.Y - _secondPointp.Y) / (_firstPointp.X - _secondPointp.X));
                //过别的点
                DrawlineUtil.GetSeglineByOnePointAndK(rcPlot, _lineK, _thirdPoint, ref _firstPointp, ref _secondPointp);

                DrawTwoPointLine(drawingContext, linePen, _firstPointp, _secondPointp);
                VertifyShareable(_firstPointp, _secondPointp, false);
            }


            DrawThreeKeyPointIndex(drawingContext);

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0, 0) marks an unplaced line, which never reports a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            Point _firstDrawPoint = _firstPoint;
            Point _secondDrawPoint = _secondPoint;

            Point _firstDrawPointp = _firstDrawPoint;
            Point _secondDrawPointp = _secondDrawPoint;
            var rcPlot = ChartFunction.GetPlotArea();
            // Extends the segment the same way Draw does, so the hit area covers the full drawn
            // length.
            DrawlineUtil.GetSeglineByTwoPoints(rcPlot, _firstPoint, _secondPoint, ref _firstDrawPointp, ref _secondDrawPointp);
            // The shared _lineGeometry serves both segments, so after a call it holds whichever
            // segment was tested last.
            _lineGeometry.StartPoint = _firstDrawPointp;
            _lineGeometry.EndPoint = _secondDrawPointp;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // The parallel is hit-tested only once the third point is set, as it is not drawn
            // before then.
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1)
            {
                return false;
            }
            var _firstPointp = _firstPoint;
            var _secondPointp = _secondPoint;
            // Both differences are made absolute before dividing, which gives the same magnitude
            // as Draw. Example: points (0, 0) and (10, -5) give 5 / 10 = 0.5.
            var _lineK = Math.Abs(_firstPointp.Y - _secondPointp.Y) / Math.Abs(_firstPointp.X - _secondPointp.X);
            DrawlineUtil.GetSeglineByOnePointAndK(rcPlot, _lineK, _thirdPoint, ref _firstPointp, ref _secondPointp);

            _lineGeometry.StartPoint = _firstPointp;
            _lineGeometry.EndPoint = _secondPointp;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }
    }
}
