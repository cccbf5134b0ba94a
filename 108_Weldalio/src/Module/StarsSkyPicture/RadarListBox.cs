/*
 * Draws an animated radar scope. A RadarElement fills the whole 500 by 500 control with rings,
 * spokes and degree labels. A filled wedge Path in the top-right cell is turned about the grid
 * centre by a storyboard that also pulses its opacity. The storyboard is filled once, on the first
 * Loaded. After that it is only restarted on Loaded or when the loaded control becomes visible,
 * and it is stopped when the control is hidden.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows;

namespace Module.StarsSkyPicture
{
    public class RadarListBox : UserControl
    {
        Grid grid = new Grid();
        RadarElement radar = new RadarElement();
        Path path = new Path();
        /// <summary>
        /// Filled only by AddStoaryBoard, so an empty Children collection means the animations have
        /// not been built yet.
        /// </summary>
        Storyboard storyboard = new Storyboard();

        public RadarListBox()
        {
            this.Height = 500;
            this.Width = 500;

            var row1 = new RowDefinition();
            var row2 = new RowDefinition();
            grid.RowDefinitions.Add(row1);
            grid.RowDefinitions.Add(row2);

            var col1 = new ColumnDefinition();
            var col2 = new ColumnDefinition();
            grid.ColumnDefinitions.Add(col1);
            grid.ColumnDefinitions.Add(col2);

            AddRadarElement();
            AddRadarPath();
            this.Content = grid;

            // The first Loaded builds and starts the animations, and a later Loaded only restarts
            // them, so the timelines are never added twice.
            this.Loaded += async (sender, e) => {

                if (storyboard.Children.Count == 0)
                {
                    AddStoaryBoard();
                }
                else
                {
                    storyboard.Begin();
                }
            };
            // Before the first Loaded the storyboard is still empty, so showing the control
            // restarts it only once IsLoaded is true.
            this.IsVisibleChanged += async (sender, e) => {
                if (this.IsVisible)
                {
                    if (this.IsLoaded)
                    {
                        storyboard.Begin();
                    }
                }
                else
                {
                    storyboard.Stop();
                }

            };
        }
        private void AddStoaryBoard()
        {
            #region
            // Spins the wedge from 0 to 359.99 degrees every 5 seconds, forever. It can only
            // resolve RenderTransform.Angle because AddRadarPath gives the path a RotateTransform.
            var dabb = new DoubleAnimation();
            Storyboard.SetTarget(dabb, path);
            Storyboard.SetTargetProperty(dabb, new PropertyPath("RenderTransform.Angle"));
            dabb.From = 0;
            dabb.To = 359.99d;
            dabb.Duration = new Duration(TimeSpan.FromSeconds(5));
            dabb.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(dabb);
            #endregion
            #region 
            // Opacity runs linearly from 0.1 up to 0.5 at the midpoint and back to 0.1 in 2.5
            // seconds, which is two pulses per turn of the sweep.
            var doubleAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(doubleAnimation, path);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Opacity"));

            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(2.5));
            var linearDouble1 = new LinearDoubleKeyFrame()
            {
                KeyTime = KeyTime.FromPercent(0),
                Value = 0.1d
            };
            var linearDouble2 = new LinearDoubleKeyFrame()
            {
                KeyTime = KeyTime.FromPercent(0.5),
                Value = 0.5d
            };
            var linearDouble3 = new LinearDoubleKeyFrame()
            {
                KeyTime = KeyTime.FromPercent(1),
                Value = 0.1
            };
            doubleAnimation.KeyFrames.Add(linearDouble1);
            doubleAnimation.KeyFrames.Add(linearDouble2);
            doubleAnimation.KeyFrames.Add(linearDouble3);

            storyboard.Children.Add(doubleAnimation);

            #endregion
            storyboard.Begin();
        }
        private void AddRadarElement()
        {
            // Spanning both rows and columns puts the radar's centre at the grid centre, which is
            // where the sweep pivots.
            grid.Children.Add(radar);
            Grid.SetColumn(radar, 0); Grid.SetRow(radar, 0); Grid.SetRowSpan(radar, 2); Grid.SetColumnSpan(radar, 2);
            // At 45 degrees OnRender draws 360 / 45 = 8 spokes, labels and inner rings.
            radar.DeltaAngle = 45d;
            radar.Opacity = 0.75d;
            radar.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#42ff00")));
        }
        private void AddRadarPath()
        {
            grid.Children.Add(path);
            // Left-aligned and uniformly stretched in the top-right cell, the wedge's bottom-left
            // corner meets the grid centre. RenderTransformOrigin (0,1) makes that corner the
            // pivot.
            Grid.SetColumn(path, 1); Grid.SetRow(path, 0);
            path.Name = "SweepLine";
            path.StrokeThickness = 0d;
            path.Stretch = System.Windows.Media.Stretch.Uniform;
            path.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            path.RenderTransformOrigin = new Point(0, 1);

            path.Data = Geometry.Parse("M 0,0 L 0,1 L 0.382683432,0.0761204675 S 0.100,0 0,0 Z");

            path.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#42ff00")));

            path.RenderTransform = new RotateTransform();
        }

    }

    public class RadarElement : FrameworkElement
    {
        Pen _pen;
        Brush _brush;
        public Brush Foreground
        {
            get { return _brush; }
            set
            {
                _brush = value;
                _pen = new Pen(_brush, 1);
            }
        }

        /// <summary>
        /// This is the number of degrees between spokes; OnRender draws 360 / DeltaAngle spokes and
        /// drops the fraction, so a value of 50 gives 7.
        /// </summary>
        public double DeltaAngle { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            int count = (int)(360d / DeltaAngle);

            var center = new Point(RenderSize.Width / 2d, RenderSize.Height / 2d);

            // Half the render width serves as both radii, so the outer rim is a circle.
            dc.DrawEllipse(null, _pen, center, RenderSize.Width / 2d, RenderSize.Width / 2d);

            for (int i = 0; i < count; i++)
            {
                double angle = i * DeltaAngle;
                Point p = GetPoint(angle, null);

                dc.DrawLine(_pen, center, p);

                // Inner ring radii step up from 0. With count 8 and width 500 they are 0, 31.25
                // and so on up to 218.75, and the rim drawn above closes the set.
                double l = RenderSize.Width * 0.5 * i / count;
                dc.DrawEllipse(null, _pen, center, l, l);

                var text = new FormattedText((i * DeltaAngle).ToString(),
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight, new Typeface("Verdana"), 12d, this.Foreground);
                // The point is pushed past the rim by half the label's larger side, then shifted
                // back by half its size, so the centred label clears the circle.
                var p1 = GetPoint(angle, text);
                p1.X -= text.Width / 2d;
                p1.Y -= text.Height / 2d;
                dc.DrawText(text, p1);
            }
        }

        /// <summary>
        /// Converts degrees to a point at radius half the width. Because y is subtracted, 0 degrees
        /// points right and 90 points up; at 500 by 500, 90 gives (250, 0).
        /// </summary>
        private Point GetPoint(double angle, FormattedText text)
        {
            Point center = new Point(RenderSize.Width / 2d, RenderSize.Height / 2d);
            double newRadiu = RenderSize.Width / 2d;

            double dangle = angle * Math.PI / 180d;

            if (text != null) newRadiu += Math.Max(text.Width / 2d, text.Height / 2d);

            double x = center.X + newRadiu * Math.Cos(dangle);
            double y = center.Y - newRadiu * Math.Sin(dangle);

            return new Point(x, y);
        }
    }
}
