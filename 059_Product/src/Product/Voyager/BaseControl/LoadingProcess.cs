/*
 * Draws a thin, blurred horizontal line inside a canvas and grows it from the left by animating
 * the end point of its single line segment. The constructor builds the path and registers the
 * segment by name so storyboards can target it. Processing queues a chain of timed moves, and
 * Completed runs the line out to the control's full width. Reset empties the figure so that a new
 * run can start again from x = 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 加载效果的进度条线
    /// </summary>
    public class LoadingProcess : UserControl
    {
        private double thickness = 10.0;
        private Path path;
        private PathFigure pathFigure;
        private PathGeometry geometry;
        Storyboard storyboard;
        public Storyboard storyboard2 = new Storyboard();
        LineSegment lineTo = new LineSegment();
        /// <summary>
        /// Vertical centre of the stroke. Height equals thickness, so a line at y = thickness / 2
        /// fills the control exactly; for example, thickness 2 gives y = 1.
        /// </summary>
        double core => thickness / 2;
        /// <summary>
        /// Right end reached by the last queued animation, so the next Processing call continues
        /// from there rather than from zero.
        /// </summary>
        double lastPointx;
        public LoadingProcess(double thicknesss = 2)
        {
            storyboard2.FillBehavior = FillBehavior.HoldEnd;
            thickness = thicknesss;
            this.Height = thickness;
            Canvas canvas = new Canvas();
            this.Content = canvas;
            // The control gets its own name scope so that RegisterName has somewhere to store
            // "LineTo2", and the animations that target that name can resolve it when a storyboard
            // begins on this control.
            NameScope.SetNameScope(this, new NameScope());
            this.path = new Path();
            this.path.StrokeThickness = thickness;
            this.path.SetResourceReference(Shape.StrokeProperty, "BaseBrush.Main");
            this.path.Effect = new BlurEffect()
            {
                Radius = 2.0,
                RenderingBias = RenderingBias.Performance,
                KernelType = KernelType.Gaussian
            };
            this.geometry = new PathGeometry()
            {
                FillRule = FillRule.Nonzero
            };
            this.pathFigure = new PathFigure()
            {
                IsClosed = false
            };
            this.geometry.Figures.Add(this.pathFigure);
            this.RegisterName("LineTo2", this.lineTo);
            this.lineTo.Point = new Point(0.0, core);
            this.pathFigure.StartPoint = new Point(0.0, core);
            this.pathFigure.Segments.Add(this.lineTo);
            this.path.Data = this.geometry;
            canvas.Children.Add(this.path);
        }

        public void Reset()
        {
            this.lastPointx = 0.0;
            this.pathFigure.Segments.Clear();
        }

        /// <summary>
        /// Each entry maps a target x to a duration in milliseconds, and the animations play back
        /// to back in enumeration order. For {100: 200, 300: 500}, the end moves from 0 to 100
        /// during the first 200 ms, then from 100 to 300 between 200 ms and 700 ms, leaving
        /// lastPointx at 300.
        /// </summary>
        public void Processing(Dictionary<double, double> xpoints)
        {
            this.pathFigure.Segments.Add(this.lineTo);
            double beginTime = 0;
            Storyboard storyboard = new Storyboard();
            storyboard.FillBehavior = FillBehavior.HoldEnd;
            foreach (KeyValuePair<double, double> xpoint in xpoints)
            {
                this.AddAnimation(storyboard, core, this.lastPointx, xpoint.Key, xpoint.Value, beginTime);
                beginTime += xpoint.Value;
                this.lastPointx = xpoint.Key;
            }

            storyboard.Freeze();
            this.storyboard = storyboard;
            // Begun as controllable so that Completed can later stop and remove it.
            this.storyboard.Begin(this, true);
        }

        private PointAnimation AddAnimation(Storyboard story, double height, double fromPoint, double toPointx, double interval, double beginTime)
        {
            var pointAnimation = new PointAnimation(new Point(fromPoint, height), new Point(toPointx, height), new Duration(TimeSpan.FromMilliseconds(interval)));

            Storyboard.SetTargetName(pointAnimation, "LineTo2");

            Storyboard.SetTargetProperty(pointAnimation, new PropertyPath(LineSegment.PointProperty));


            pointAnimation.BeginTime = new TimeSpan?(TimeSpan.FromMilliseconds(beginTime));
            pointAnimation.Freeze();
            story.Children.Add(pointAnimation);
            return pointAnimation;
        }

        /// <summary>
        /// Must follow Processing, which assigns storyboard. The current x is read before Stop,
        /// while the animated value is still in effect; stopping first would drop the point back to
        /// its base value, and the final run would start from zero.
        /// </summary>
        public void Completed(double during)
        {
            this.AddAnimation(this.storyboard2, core, this.lineTo.Point.X, (double)this.ActualWidth, during,0);
            this.storyboard.Stop(this);
            this.storyboard.Remove(this);
            this.storyboard2.Begin(this,false);
        }
    }
}
