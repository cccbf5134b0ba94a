using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    public class AiTopBottomCircleVisual : DrawingVisual, IPaintDrawingVisual
    {
        private TextCircleParameter _circleParameter;

        /// <summary>
        /// Top-left corner of the circle's bounding square, not its centre; the centre is this
        /// point plus _radius on both axes.
        /// </summary>
        private Point _circlePoint;

        public TextCircleParameter CircleParameter
        {
            get => _circleParameter;
            set
            {
                _circleParameter = value;
                // A null value is stored but leaves the old line and circle layout in place;
                // DoPlot then draws nothing because it checks for null.
                if (CircleParameter != null)
                {
                    UpdateDrawParameter();
                }
            }
        }

        /// <summary>
        /// Holds two points once UpdateDrawParameter has run: the anchor point and the line end
        /// that touches the circle.
        /// </summary>
        private List<Point> _linePoints = new List<Point>();

        private readonly double _radius = 8;


        public Geometry EllipseGeometry { get; private set; }

        public Point MouseHoverPoint { get; set; }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            if (IsHoverCircle(MouseHoverPoint))
            {
                DoFillPlot();
                return;
            }
            var dc = RenderOpen();
            try
            {
                // Returning here still runs the finally block, so the visual is left empty rather
                // than showing the old drawing.
                if (CircleParameter == null) return;
                var pen = new Pen(CircleParameter.NormalBrush, 0);
                var geometry = Application.Current.TryFindResource(CircleParameter.IsTop ? "DrawingGroup.AiTop" : "DrawingGroup.AiBottom") as Geometry;
                var clone = geometry.Clone();
                // Moves the resource geometry so the top-left of its bounding box lands on
                // _circlePoint, whatever offset it has in the resource.
                clone.Transform = new TranslateTransform(_circlePoint.X - clone.Bounds.X, _circlePoint.Y - clone.Bounds.Y);
                dc.DrawGeometry(pen.Brush, pen, clone);
                // The transparent fill leaves the look unchanged but makes the whole disc count in
                // WPF hit testing of this visual.
                dc.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Transparent], pen, EllipseGeometry);

                var linePen = new Pen(CircleParameter.NormalBrush, 1) { DashStyle = new DashStyle(new List<double> { 2, 3 }, 0) };
                dc.DrawLine(linePen, _linePoints[0], _linePoints[1]);
            }
            catch (Exception)
            {
            }
            finally
            {
                dc.Close();
            }
        }

        public void DoFillPlot()
        {
            var dc = RenderOpen();
            try
            {
                if (CircleParameter == null) return;
                var pen = new Pen(CircleParameter.FillBrush, 0);
                var geometry = Application.Current.TryFindResource(CircleParameter.IsTop ? "DrawingGroup.AiTopFill" : "DrawingGroup.AiBottomFill") as Geometry;
                var clone = geometry.Clone();
                clone.Transform = new TranslateTransform(_circlePoint.X - clone.Bounds.X, _circlePoint.Y - clone.Bounds.Y);
                dc.DrawGeometry(pen.Brush, pen, clone);
                dc.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Transparent], pen, EllipseGeometry);

                var linePen = new Pen(CircleParameter.FillBrush, 1) { DashStyle = new DashStyle(new List<double> { 2, 3 }, 0) };
                dc.DrawLine(linePen, _linePoints[0], _linePoints[1]);


            }
            catch (Exception)
            {
            }
            finally
            {
                dc.Close();
            }
        }


        public bool IsHoverCircle(Point point)
        {
            var circle = new Point(_circlePoint.X + _radius, _circlePoint.Y + _radius);
            // Inclusive distance check against the circle centre; with the centre at (100,18), the
            // point (108,18) is exactly 8 away and counts as a hover.
            if (Math.Pow(point.X - circle.X, 2) + Math.Pow(point.Y - circle.Y, 2) <= Math.Pow(_radius, 2)) return true;
            return false;
        }

        private void UpdateDrawParameter()
        {
            _linePoints.Clear();
            _linePoints.Add(CircleParameter.Point);
            if (_circleParameter.IsLineBelowCircle)
            {
                var lineBottomY = CircleParameter.Point.Y-24;
                _linePoints.Add(new Point(CircleParameter.Point.X, lineBottomY));
                // The line goes up. With Point (100,50) it ends at (100,26), and the circle's
                // top-left is (92,10), so the circle sits above the line end with its centre at
                // (100,18).
                _circlePoint = new Point(CircleParameter.Point.X - _radius, lineBottomY - 2 * _radius);
            }
            else
            {
                // The line goes down, and the circle's top edge sits on the line end.
                var lineBottomY = CircleParameter.Point.Y + 24;
                _linePoints.Add(new Point(CircleParameter.Point.X, lineBottomY));
                _circlePoint = new Point(CircleParameter.Point.X - _radius, lineBottomY);
            }
            var ellipseGeometryCenter = new Point(_circlePoint.X + _radius, _circlePoint.Y + _radius);
            EllipseGeometry = new EllipseGeometry(ellipseGeometryCenter, _radius, _radius);
        }
    }
}
