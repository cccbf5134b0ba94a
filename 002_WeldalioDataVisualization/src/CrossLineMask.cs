/*
 * Draws a crosshair on a transparent canvas that ignores hit testing: a horizontal and a vertical
 * line, a bottom label for X, and left and right labels for Y. Line thickness, dash, opacity and
 * brush come from TrendConfig.CrossLine and are applied again whenever a CrosshairsEvent is
 * published. ReSetLocation stores the point, stretches the lines between the axis widths and the
 * title bar, and places each label at its line's end. It hides the vertical or the horizontal part
 * when that coordinate is negative. A size change repeats ReSetLocation with the last point, so
 * the lines follow the new width and height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Config;

namespace Weldalio.DataVisualization
{
    public class CrossLineMask : Canvas
    {
        Point currentPoint;

        public TextBlock slider_x;
        public TextBlock slider_y;
        public TextBlock slider_ya;

        private Line cross_line_x;
        private Line cross_line_y;
        private bool _IsMiniMode;
        /// <summary>
        /// The setter swaps label alignment and axis widths but moves nothing. The change appears
        /// only at the next ReSetLocation or size change.
        /// </summary>
        public bool IsMiniMode
        {
            set
            {
                _IsMiniMode = value;
                if (value)
                {
                    slider_y.TextAlignment = TextAlignment.Left;
                    slider_ya.TextAlignment = TextAlignment.Right;
                    RightAxisWidth = ChartHelpers.MiniRightAxisWidth;
                    LeftAxisWidth = ChartHelpers.MiniLeftAxisWidth;
                }
                else
                {
                    slider_y.TextAlignment = TextAlignment.Right;
                    slider_ya.TextAlignment = TextAlignment.Left;
                    RightAxisWidth = ChartHelpers.RightAxisWidth;
                    LeftAxisWidth = ChartHelpers.LeftAxisWidth;
                }
            }
            get
            {
                return _IsMiniMode;
            }
        }
        double RightAxisWidth;
        double LeftAxisWidth;

        public CrossLineMask()
        {
            currentPoint = new Point(0, 0);

            // Thickness and dash set here are overwritten by SetCrossLine at the end of the
            // constructor. Both lines start collapsed until ShowAll or ReSetLocation runs.
            cross_line_x = new Line();
            cross_line_x.StrokeThickness = 1.0;
            cross_line_x.StrokeDashArray = new DoubleCollection { 5, 6 };
            cross_line_x.Visibility = Visibility.Collapsed;
            cross_line_y = new Line();
            cross_line_y.StrokeThickness = 1.0;
            cross_line_y.StrokeDashArray = new DoubleCollection { 5, 6 };
            cross_line_y.Visibility = Visibility.Collapsed;
            RightAxisWidth = ChartHelpers.RightAxisWidth;
            LeftAxisWidth = ChartHelpers.LeftAxisWidth;

            SnapsToDevicePixels = true;
            this.Background = Brushes.Transparent;
            this.IsHitTestVisible = false;
            slider_x = MakeSlider(TextAlignment.Center);
            slider_y = MakeSlider(TextAlignment.Right);
            slider_ya = MakeSlider(TextAlignment.Left);

            // Labels start 200 px left of the canvas, out of view, until the first ReSetLocation
            // places them.
            Canvas.SetLeft(slider_x, -200);
            Canvas.SetLeft(slider_y, -200);
            Canvas.SetLeft(slider_ya, -200);

            this.Children.Add(cross_line_x);
            this.Children.Add(cross_line_y);
            this.Children.Add(slider_x);
            this.Children.Add(slider_y);
            this.Children.Add(slider_ya);
            SetCrossLine();
            this.SizeChanged += new SizeChangedEventHandler(CrossLineMask_SizeChanged);
            // Subscribing here lets crosshair style changes restyle both lines without rebuilding
            // the mask.
            AggregatorInstance.EventAggregator.Subscribe<CrosshairsEvent>(CrosshairsChanged);
        }
        private void CrosshairsChanged(CrosshairsEvent argEvent)
        {
            SetCrossLine();
        }
        private void SetCrossLine()
        {
            cross_line_x.StrokeThickness = TrendConfig.CrossLine.LineThickness;
            // If GetDashStyle returns null, the null-conditional yields a null dash array, and WPF
            // then draws a solid line.
            cross_line_x.StrokeDashArray = ChartConfigManager.GetDashStyle(TrendConfig.CrossLine.LineType)?.Dashes;
            cross_line_x.Opacity = TrendConfig.CrossLine.Opacity;
            // A resource reference, so a theme change updates the stroke brush without another
            // call.
            cross_line_x.SetResourceReference(Shape.StrokeProperty, TrendConfig.CrossLine.BrushKey);

            cross_line_y.StrokeThickness = TrendConfig.CrossLine.LineThickness;
            cross_line_y.StrokeDashArray = ChartConfigManager.GetDashStyle(TrendConfig.CrossLine.LineType)?.Dashes;
            cross_line_y.Opacity = TrendConfig.CrossLine.Opacity;
            cross_line_y.SetResourceReference(Shape.StrokeProperty, TrendConfig.CrossLine.BrushKey);
        }

        private void CrossLineMask_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A stored point of (0,0) is treated as never placed, so a real point at the origin is
            // not replayed on resize either.
            if (currentPoint == new Point() || !IsShowCrossLine())
            {
                return;
            }

            ReSetLocation(currentPoint);
        }

        /// <summary>
        /// slider_x and cross_line_x stand for their groups. IsVisible is false whenever the mask
        /// itself is hidden, so the Visible values may be set again with no effect.
        /// </summary>
        public void ShowAll()
        {
            if (!slider_x.IsVisible)
            {
                slider_x.Visibility = Visibility.Visible;
                slider_y.Visibility = Visibility.Visible;
                slider_ya.Visibility = Visibility.Visible;
            }
            if (!cross_line_x.IsVisible)
            {
                cross_line_x.Visibility = Visibility.Visible;
                cross_line_y.Visibility = Visibility.Visible;
            }


        }


        public void HideAll()
        {
            if (slider_x.IsVisible)
            {
                slider_x.Visibility = Visibility.Collapsed;
            }
            if (slider_y.IsVisible)
            {
                slider_y.Visibility = Visibility.Collapsed;
            }
            if (slider_ya.IsVisible)
            {
                slider_ya.Visibility = Visibility.Collapsed;
            }
            if (cross_line_x.IsVisible)
            {
                cross_line_x.Visibility = Visibility.Collapsed;
            }
            if (cross_line_y.IsVisible)
            {
                cross_line_y.Visibility = Visibility.Collapsed;
            }



        }

        /// <summary>
        /// Every label starts LeftAxisWidth wide. ReSetSliderContent later resizes only the bottom
        /// label.
        /// </summary>
        private TextBlock MakeSlider(TextAlignment style)
        {
            var label = new TextBlock
            {
                FontSize = ChartHelpers.LabelFontSize,
                Width = ChartHelpers.LeftAxisWidth,
                Height = ChartHelpers.SliderHeight,
                TextAlignment = style,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0, 2, 0, 0),
                Visibility = Visibility.Collapsed
            };
            label.SetForegroundKey(BrushKeys.C2);
            label.SetBackgroundKey(BrushKeys.T2);
            return label;
        }

        public void ReSetSliderContent(string left, string right, string bottom)
        {
            slider_y.Text = left;
            slider_ya.Text = right;
            // The bottom label is 9 px wide per character: "09:30" gives 45. The width is assigned
            // only when it differs.
            if (slider_x.Width != (bottom.Length * 9))
            {
                slider_x.Width = (bottom.Length * 9);
            }

            slider_x.Text = bottom;
        }

        public void ReSetLocation(Point point)
        {
            // When the mask is not visible, the point is not stored, so a later resize replays the
            // previous point.
            if (!IsVisible)
                return;
            currentPoint = point;
            ShowAll();
            // In non-mini mode with a width of 800 and both axis widths 60, the horizontal line
            // runs from x 60 to 740. The vertical line runs from the title bar height down to the
            // top of the bottom label.
            cross_line_x.X1 = LeftAxisWidth;
            cross_line_x.Y1 = ChartHelpers.fix_delta_value(point.Y);
            cross_line_x.X2 = ActualWidth - RightAxisWidth;
            cross_line_x.Y2 = ChartHelpers.fix_delta_value(point.Y);

            cross_line_y.X1 = ChartHelpers.fix_delta_value(point.X);
            cross_line_y.Y1 = ChartHelpers.TitleBarHeight;
            cross_line_y.X2 = ChartHelpers.fix_delta_value(point.X);
            cross_line_y.Y2 = ActualHeight - slider_x.ActualHeight;


            // The bottom label is centred on the vertical line. The Y labels are centred on the
            // horizontal line; in mini mode the right label ends at the line's end instead of
            // starting there.
            Canvas.SetLeft(slider_x, cross_line_y.X1 - slider_x.ActualWidth / 2);
            Canvas.SetTop(slider_x, ActualHeight - slider_x.ActualHeight);

            Canvas.SetLeft(slider_y, IsMiniMode ? RightAxisWidth : 0);
            Canvas.SetTop(slider_y, cross_line_x.Y1 - slider_y.ActualHeight / 2);

            Canvas.SetLeft(slider_ya, IsMiniMode ? cross_line_x.X2 - slider_ya.ActualWidth : cross_line_x.X2);
            Canvas.SetTop(slider_ya, cross_line_x.Y1 - slider_y.ActualHeight / 2);

            // A negative coordinate hides its own half: X < 0 leaves only the horizontal line and
            // the Y labels, and Y < 0 leaves only the vertical line and the bottom label.
            if (point.X < 0)
            {
                slider_x.Visibility = Visibility.Collapsed;
                cross_line_y.Visibility = Visibility.Collapsed;
            }
            else
            {
                slider_x.Visibility = Visibility.Visible;
                cross_line_y.Visibility = Visibility.Visible;
            }

            if (point.Y < 0)
            {
                cross_line_x.Visibility = Visibility.Collapsed;
                slider_y.Visibility = Visibility.Collapsed;
                slider_ya.Visibility = Visibility.Collapsed;
            }
            else
            {
                cross_line_x.Visibility = Visibility.Visible;
                slider_y.Visibility = Visibility.Visible;
                slider_ya.Visibility = Visibility.Visible;
            }

        }

        public Point GetCurrentPoint()
        {
            return currentPoint;
        }

        public bool IsShowCrossLine()
        {
            // True if either line shows, so a crosshair with only one line showing still counts.
            return cross_line_x.IsVisible || cross_line_y.IsVisible;
        }

        public bool IsShowDateLine()
        {
            return cross_line_y.IsVisible;
        }
    }
}
