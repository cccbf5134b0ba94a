/*
 * Draws a fixed half-transparent green callout: a 100 by 80 box with rounded corners and a pointer
 * below it. The geometry is rendered once, at construction, into a DrawingVisual. The element
 * hosts that visual through a VisualCollection and the two visual-child overrides, which is how
 * WPF finds and renders it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    public class MarkingSharpTip : FrameworkElement
    {
        /// <summary>
        /// The VisualCollection makes the DrawingVisual a child of this element.
        /// </summary>
        private VisualCollection childs;
        DrawingVisual dv = new DrawingVisual();
        Brush bl = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0xFF, 0x00));
        Pen p = new Pen(new SolidColorBrush(Color.FromArgb(0xFF,0x00, 0xFF, 0x00)), 1);
        public MarkingSharpTip()
        {
            // Opacity is set before Freeze because a frozen pen and its brush can no longer
            // change. bl itself is left unfrozen.
            bl.Opacity = 0.5;
            p.Brush.Opacity = 0.5;
            p.Freeze();
            childs = new VisualCollection(this);
            using (DrawingContext dc = dv.RenderOpen())
            {
                List<PathFigure> pathList = new List<PathFigure>();


                PathFigure pp = new PathFigure();
                // The outline is traced clockwise from the left edge; each ArcSegment of size 20
                // rounds one corner with radius 20.
                pp.StartPoint = new Point(0, 20);
                pp.Segments.Add(new ArcSegment(new Point(20, 0), new Size(20, 20), 90, false, SweepDirection.Clockwise, true));

                pp.Segments.Add(new LineSegment(new Point(80, 0), true));
                pp.Segments.Add(new ArcSegment(new Point(100, 20), new Size(20, 20), 90, false, SweepDirection.Clockwise, true));
                pp.Segments.Add(new LineSegment(new Point(100, 60), true));
                pp.Segments.Add(new ArcSegment(new Point(80, 80), new Size(20, 20), 90, false, SweepDirection.Clockwise, true));

                // The pointer runs (48,80) to (40,100) to (32,80): 16 wide and 20 deep, with its
                // tip at x 40 rather than the box's center of 50.
                pp.Segments.Add(new LineSegment(new Point(48, 80), true));
                pp.Segments.Add(new LineSegment(new Point(40, 100), true));
                pp.Segments.Add(new LineSegment(new Point(32, 80), true));


                pp.Segments.Add(new LineSegment(new Point(20, 80), true));
                pp.Segments.Add(new ArcSegment(new Point(0, 60), new Size(20, 20), 90, false, SweepDirection.Clockwise, true));

                pp.IsClosed = true;
                pathList.Add(pp);
                Geometry g = new PathGeometry(pathList);

                dc.DrawGeometry(bl, p, g);
            }
            this.childs.Add(dv);
        }
       

        protected override int VisualChildrenCount
        {
            // There is only one child here: the single DrawingVisual added in the constructor.
            get { return childs.Count; }
        }
        protected override Visual GetVisualChild(int index)
        {
            return childs[index];
        }
    }
}
