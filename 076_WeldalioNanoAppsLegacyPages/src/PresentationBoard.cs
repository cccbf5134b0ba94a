/*
 * Draws a decorative frame around one child, which is laid out inside Padding. GetPoints turns
 * each entry of Positions into a short polyline at one corner of the padded box. OnRender strokes
 * those polylines as open marks and also joins all their points into one closed polygon that clips
 * the background fill. A column of square dots is then drawn in the left padding.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.NanoApps.LegacyPages
{
    public class PresentationBoard : Decorator
    {
        /// <summary>
        /// Only Padding is registered to re-measure, re-arrange and re-render on change; the
        /// properties below use plain metadata.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(PresentationBoard), new FrameworkPropertyMetadata(new Thickness(10), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        public new Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(PresentationBoard), new PropertyMetadata(Brushes.Transparent));

        public new Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(PresentationBoard), new PropertyMetadata(Brushes.Red));

        public new Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }



        /// <summary>
        /// An integer, used as the pen thickness for the corner marks.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(int), typeof(PresentationBoard), new PropertyMetadata(1));

        public int BorderThickness
        {
            get { return (int)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// Sets the x offset of the dot column and is subtracted twice from Padding.Left to give
        /// the dot size; see OnRender.
        /// </summary>
        public static readonly DependencyProperty DotDisProperty = DependencyProperty.Register("DotDis", typeof(double), typeof(PresentationBoard), new PropertyMetadata((double)5));

        public double DotDis
        {
            get { return (double)GetValue(DotDisProperty); }
            set { SetValue(DotDisProperty, value); }
        }

        public static readonly DependencyProperty DotNumProperty = DependencyProperty.Register("DotNum", typeof(int), typeof(PresentationBoard), new PropertyMetadata(7));

        public int DotNum
        {
            get { return (int)GetValue(DotNumProperty); }
            set { SetValue(DotNumProperty, value); }
        }

        /// <summary>
        /// Order matters: OnRender joins the shapes' points in list order into the clip polygon,
        /// and this order traces the outline clockwise.
        /// </summary>
        public List<PositionShape> Positions = new List<PositionShape> { PositionShape.TriangleLeftTop, PositionShape.QuadrangleRightTop, PositionShape.TriangleRightButtom, PositionShape.QuadrangleLeftButtom };

        override protected Size MeasureOverride(Size constraint)
        {
            var p = Padding;
            var s = new Size();
            if (Child != null)
            {
                // The child is measured against the whole constraint, and the padding is then
                // added to its desired size.
                Child.Measure(constraint);
                s.Width = Child.DesiredSize.Width + p.Left + p.Right;
                s.Height = Child.DesiredSize.Height + p.Top + p.Bottom;

            }
            return s;
        }

        override protected Size ArrangeOverride(Size arrangeSize)
        {
            var p = Padding;
            var s = new Size();
            if (Child != null)
            {
                // The child sits at the top-left padding offset at its desired size; the arrange
                // size passed in is used for neither the child nor the result.
                Child.Arrange(new Rect(new System.Windows.Point(p.Left, p.Top), Child.DesiredSize));
                s.Width = Child.DesiredSize.Width + p.Left + p.Right;
                s.Height = Child.DesiredSize.Height + p.Top + p.Bottom;
            }


            return s;
        }

        /// <summary>
        /// Points are built in units of width / 40 across and height / 20 down. For a 400 by 200
        /// box both units are 10: TriangleLeftTop gives (0,20), (0,0), (20,0), and
        /// QuadrangleRightTop gives (370,0), (390,0), (400,10), (400,30). Any other shape value
        /// gives an empty list.
        /// </summary>
        private List<System.Windows.Point> GetPoints(PositionShape ps, double width, double height)
        {

            var YVector = new Vector(0, height / 20);
            var XVector = new Vector(width / 40, 0);

            var zeroPoint = new System.Windows.Point(0, 0);
            var widthPoint = new System.Windows.Point(width, 0);
            var heigthPoint = new System.Windows.Point(0, height);
            var wherePoint = new System.Windows.Point(width, height);

            var points = new List<System.Windows.Point>();
            switch (ps)
            {
                case PositionShape.TriangleLeftTop:
                    points.Add(zeroPoint + 2 * YVector);
                    points.Add(zeroPoint);
                    points.Add(zeroPoint + 2 * XVector);

                    break;
                case PositionShape.TriangleRightButtom:
                    points.Add(wherePoint - 2 * YVector);
                    points.Add(wherePoint);
                    points.Add(wherePoint - 2 * XVector);
                    break;
                case PositionShape.QuadrangleRightTop:
                    points.Add(widthPoint - 3 * XVector);
                    points.Add(widthPoint - 1 * XVector);
                    points.Add(widthPoint + 1 * YVector);
                    points.Add(widthPoint + 3 * YVector);
                    break;
                case PositionShape.QuadrangleLeftButtom:
                    points.Add(heigthPoint + 3 * XVector);
                    points.Add(heigthPoint + 1 * XVector);
                    points.Add(heigthPoint - 1 * YVector);
                    points.Add(heigthPoint - 3 * YVector);
                    break;
            }
            return points;
        }
        override protected void OnRender(DrawingContext drawingContext)
        {
            if (Child != null)
            {
                var h = Child.DesiredSize.Height + Padding.Top + Padding.Bottom;
                var w = Child.DesiredSize.Width + Padding.Left + Padding.Right;
                var sg = new StreamGeometry();
                var allPoints = new List<Point>();
                using (var context = sg.Open())
                {
                    foreach (var po in Positions)
                    {
                        var points = GetPoints(po, w, h);
                        allPoints.AddRange(points);
                        if (points.Count > 0)
                        {
                            // Figures are neither filled nor closed, so each corner mark is
                            // stroked as an open line.
                            context.BeginFigure(points[0], false, false);
                            context.PolyLineTo(points, true, true);
                        }

                    }
                }
                var clip = new StreamGeometry();
                if (allPoints.Count > 0)
                    using (var context = clip.Open())
                    {

                        // In the 400 by 200 case the polygon keeps the top-left and bottom-right
                        // corners square and cuts the top-right and bottom-left ones diagonally,
                        // so the background shows only inside that outline.
                        context.BeginFigure(allPoints[0], true, true);
                        context.PolyLineTo(allPoints, true, true);
                    }
                drawingContext.PushClip(clip);

                drawingContext.DrawRectangle(Background, new Pen(Background, 0), new Rect(new System.Windows.Point(0, 0), new System.Windows.Size(w, h)));
                // The clip is popped here, so the dots and corner marks are not clipped.
                drawingContext.Pop();


                // Dots appear only if two gaps fit in the left padding. With Padding.Left 30 and
                // DotDis 11 the side is 8, giving DotNum squares of 8 by 8 at x = 11, starting at
                // Padding.Top and stepping 16 down.
                if (DotDis * 2 < Padding.Left)
                {
                    Vector orignVector = new Vector(DotDis, Padding.Top);
                    Point startPoint = new Point(orignVector.X, orignVector.Y);
                    double offset = Padding.Left - DotDis * 2;
                    Vector ves = new Vector(offset, offset);
                    for (int i = 0; i < DotNum; i++)
                    {
                        drawingContext.DrawRectangle(BorderBrush, new Pen(Background, 0), new Rect((startPoint + (2 * i * new Vector(0, offset))), ves));
                    }
                }


                // The corner marks are drawn last, over the background and the dots.
                drawingContext.DrawGeometry(BorderBrush, new Pen(BorderBrush, BorderThickness), sg);
            }
        }
    }
}
