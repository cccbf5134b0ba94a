/*
 * Draws a horizontal progress bar as one stroked path segment whose end point is animated from
 * left to right. Processing turns a dictionary of target x positions and durations into chained
 * point animations on one storyboard. Completed stops that storyboard and runs a second one that
 * moves the end to the full control width. Reset clears the segment and the remembered position.
 * The three dependency properties call these methods when bound values change, and the line stays
 * vertically centred because its thickness follows the control's height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System;
using System.Windows.Markup;

namespace Product.B2B.BaseControl
{
    public class LoadingProcess : UserControl
    {
        /// <summary>
        /// Stroke width, which also equals the control height; core is its half, the y of the
        /// line's centre, e.g. height 2 gives y 1.
        /// </summary>
        private double thickness { get; set; }

        private double core => thickness / 2;

        private Path CanvasPath { get; }


        /// <summary>
        /// storyboard runs the Processing steps and storyboard2 the completion; with HoldEnd both
        /// keep the line end at its final point after finishing.
        /// </summary>
        private Storyboard storyboard { get; } = new Storyboard();
        public Storyboard storyboard2 { get; } = new Storyboard();

        private LineSegment lineTo { get; } = new LineSegment();

        private PathFigure pathFigure { get; } = new PathFigure { IsClosed = false };

        public LoadingProcess()
            : this(2)
        {
        }

        public LoadingProcess(double thicknesss)
        {
            storyboard2.FillBehavior = FillBehavior.HoldEnd;
            storyboard.FillBehavior = FillBehavior.HoldEnd;
            this.thickness = thicknesss;
            this.Height = thickness;
            //容器
            var container = new Canvas();
            this.Content = container;
            // A name scope on this control lets "LineTo2" be registered and resolved when the
            // storyboards are begun with this as the container.
            NameScope.SetNameScope(this, new NameScope());

            CanvasPath = new Path
            {
                StrokeThickness = thickness
            };
            CanvasPath.SetResourceReference(Shape.StrokeProperty, LoginBrushKeys.Foreground1);

            CanvasPath.Effect = new System.Windows.Media.Effects.BlurEffect
            {
                Radius = 2,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Performance,
                KernelType = System.Windows.Media.Effects.KernelType.Gaussian
            };

            PathGeometry pathGeometry = new PathGeometry
            {
                FillRule = FillRule.Nonzero,
            };
            pathGeometry.Figures.Add(pathFigure);



            RegisterName("LineTo2", lineTo);   //一定要注册该名称才行
            // Start and end begin at the same point, so nothing is drawn until an animation moves
            // the end.
            lineTo.Point = new Point(0, core);

            pathFigure.StartPoint = new Point(0, core);
            // Processing adds this segment again on every call, which restores it after Reset has
            // cleared the segments.
            pathFigure.Segments.Add(lineTo);
            CanvasPath.Data = pathGeometry;
            container.Children.Add(CanvasPath);
            SizeChanged += LoadingProcess_SizeChanged;
        }

        private void LoadingProcess_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the stroke as thick as the control and re-centres both points at half the new
            // height, with x reset to 0.
            this.thickness = e.NewSize.Height;
            CanvasPath.StrokeThickness = thickness;
            lineTo.Point = new Point(0, core);

            pathFigure.StartPoint = new Point(0, core);
        }

        public void Reset()
        {
            // The next Processing starts animating from the left edge again.
            lastPointx = 0;
            pathFigure.Segments.Clear();
        }

        public void Processing(Dictionary<double, double> xpoints)
        {
            pathFigure.Segments.Add(lineTo);
            storyboard.Children.Clear();
            double beginTime = 0;
            // Steps run in the dictionary's enumeration order, each starting when the previous
            // ends. Example: {100: 500, 300: 1000} moves x from 0 to 100 over 0–500 ms, then from
            // 100 to 300 over 500–1500 ms. lastPointx carries over, so a later call continues from
            // the last key.
            foreach (var point in xpoints)
            {
                AddAnimation(storyboard, core, lastPointx, point.Key, point.Value, beginTime);
                beginTime = beginTime + point.Value;
                lastPointx = point.Key;
            }
            // Begun as controllable so Completed can stop and remove it.
            storyboard.Begin(this, true);
        }

        private double lastPointx;

        private void AddAnimation(Storyboard story, double height, double fromPoint, double toPointx, double interval, double beginTime)
        {
            // Both interval and beginTime are in milliseconds; y stays at the given height so only
            // x moves.
            var swirlAnimation = new PointAnimation(new Point(fromPoint, height), new Point(toPointx, height), new Duration(TimeSpan.FromMilliseconds(interval)));
            Storyboard.SetTargetName(swirlAnimation, "LineTo2");

            Storyboard.SetTargetProperty(swirlAnimation, new PropertyPath(LineSegment.PointProperty));

            swirlAnimation.BeginTime = TimeSpan.FromMilliseconds(beginTime);

            // 冻结动画,提升动画性能
            swirlAnimation.Freeze();
            story.Children.Add(swirlAnimation);
        }

        public void Completed(double during)
        {
            storyboard2.Children.Clear();
            // Starts from the segment's current end point, which includes the running animation's
            // value, and ends at the full rendered width.
            AddAnimation(storyboard2, core, lineTo.Point.X, ActualWidth, during, 0);
            storyboard.Stop(this);
            // Removing releases the first storyboard's hold on the point so the completion
            // animation alone drives it.
            storyboard.Remove(this);
            storyboard2.Begin(this, false);
        }

        private static void ProcessDictionaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var process = d as LoadingProcess;
            if (process != null)
            {
                // A null value is ignored; because the callback fires only on a new value,
                // changing the same dictionary instance starts nothing.
                var xpoints = e.NewValue as Dictionary<double, double>;
                if (xpoints != null)
                {
                    process.Processing(xpoints);
                }
            }
        }

        private static void IsResetValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var process = d as LoadingProcess;
            // Only a change to true resets, so the property must return to false before it can
            // trigger again.
            if (process != null && e.NewValue is bool isReset && isReset)
            {
                process.Reset();
            }
        }

        private static void CompleteValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var process = d as LoadingProcess;
            if (process != null && e.NewValue is bool isReset && isReset)
            {
                // A zero duration makes the line jump straight to the full width.
                process.Completed(0);
            }
        }


        public Dictionary<double, double> ProcessDictionary
        {
            get => (Dictionary<double, double>)GetValue(ProcessDictionaryProperty);
            set => SetValue(ProcessDictionaryProperty, value);
        }
        public bool IsReset
        {
            get => (bool)GetValue(IsResetProperty);
            set => SetValue(IsResetProperty, value);
        }

        public bool IsComplete
        {
            get => (bool)GetValue(IsCompleteProperty);
            set => SetValue(IsCompleteProperty, value);
        }

        public static readonly DependencyProperty ProcessDictionaryProperty
              = DependencyProperty.Register("ProcessDictionary", typeof(Dictionary<double, double>),
              typeof(LoadingProcess), new FrameworkPropertyMetadata(null, ProcessDictionaryChanged));

        public static readonly DependencyProperty IsResetProperty
           = DependencyProperty.Register("IsReset", typeof(bool),
           typeof(LoadingProcess), new FrameworkPropertyMetadata(false, IsResetValueChanged));

        public static readonly DependencyProperty IsCompleteProperty
           = DependencyProperty.Register("IsComplete", typeof(bool),
           typeof(LoadingProcess), new FrameworkPropertyMetadata(false, CompleteValueChanged));

    }
}
