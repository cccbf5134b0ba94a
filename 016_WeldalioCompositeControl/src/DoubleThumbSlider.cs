using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// A slider with two thumbs that picks a range (MinValue to MaxValue) between Minimum and
    /// Maximum; each thumb's value is written under it in LabelStringFormat. With
    /// RightOverLimitUseInfinity, the right thumb at the right end means "no upper bound": its value
    /// goes over Maximum (by one, as the watch-assist defaults store it) and reads "∞".
    /// </summary>
    public class DoubleThumbSlider : UserControl
    {
        public static readonly DependencyProperty MinValueDependencyProperty = DependencyProperty.Register("MinValue",
            typeof(double), typeof(DoubleThumbSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MaxValueDependencyProperty = DependencyProperty.Register("MaxValue",
            typeof(double), typeof(DoubleThumbSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private const double ThumbWidth = 10;
        private readonly Canvas _canvas = new Canvas { Height = 38 };
        private readonly Border _track = new Border { Height = 4 };
        private readonly Border _range = new Border { Height = 4 };
        private readonly Thumb _leftThumb = new Thumb { Width = ThumbWidth, Height = 16 };
        private readonly Thumb _rightThumb = new Thumb { Width = ThumbWidth, Height = 16 };
        private readonly TextBlock _leftLabel = new TextBlock();
        private readonly TextBlock _rightLabel = new TextBlock();

        public DoubleThumbSlider()
        {
            _track.SetBackgroundKey(BrushKeys.L2);
            _range.SetBackgroundKey(BrushKeys.C4);
            _leftLabel.SetForegroundKey(BrushKeys.C2);
            _rightLabel.SetForegroundKey(BrushKeys.C2);
            foreach (var element in new FrameworkElement[] { _track, _range, _leftThumb, _rightThumb, _leftLabel, _rightLabel })
            {
                _canvas.Children.Add(element);
            }
            Canvas.SetTop(_track, 6);
            Canvas.SetTop(_range, 6);
            Canvas.SetTop(_leftLabel, 20);
            Canvas.SetTop(_rightLabel, 20);

            _leftThumb.DragDelta += (sender, e) =>
                MinValue = Math.Min(ValueAt(PositionOf(MinValue) + e.HorizontalChange), MaxValue);
            _rightThumb.DragDelta += (sender, e) =>
            {
                double x = PositionOf(MaxValue) + e.HorizontalChange;
                MaxValue = RightOverLimitUseInfinity && x >= TrackWidth
                    ? Maximum + 1
                    : Math.Max(ValueAt(x), MinValue);
            };
            SizeChanged += (sender, e) => Place();
            Content = _canvas;
        }

        public double Minimum { get; set; }

        public double Maximum { get; set; } = 1;

        public string LabelStringFormat { get; set; } = string.Empty;

        public bool RightOverLimitUseInfinity { get; set; }

        public double MinValue
        {
            get => (double)GetValue(MinValueDependencyProperty);
            set => SetValue(MinValueDependencyProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueDependencyProperty);
            set => SetValue(MaxValueDependencyProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((DoubleThumbSlider)d).Place();

        private double TrackWidth => Math.Max(ActualWidth - ThumbWidth, 0);

        private double PositionOf(double value)
        {
            if (Maximum <= Minimum)
            {
                return 0;
            }
            double clamped = Math.Max(Minimum, Math.Min(Maximum, value));
            return (clamped - Minimum) / (Maximum - Minimum) * TrackWidth;
        }

        private double ValueAt(double x)
        {
            if (TrackWidth <= 0)
            {
                return Minimum;
            }
            double fraction = Math.Max(0, Math.Min(1, x / TrackWidth));
            return Minimum + fraction * (Maximum - Minimum);
        }

        private string Label(double value) => RightOverLimitUseInfinity && value > Maximum
            ? "∞"
            : value.ToString(LabelStringFormat);

        private void Place()
        {
            double left = PositionOf(MinValue);
            double right = PositionOf(MaxValue);
            _track.Width = TrackWidth;
            Canvas.SetLeft(_track, ThumbWidth / 2);
            _range.Width = Math.Max(right - left, 0);
            Canvas.SetLeft(_range, left + ThumbWidth / 2);
            Canvas.SetLeft(_leftThumb, left);
            Canvas.SetLeft(_rightThumb, right);
            _leftLabel.Text = Label(MinValue);
            _rightLabel.Text = Label(MaxValue);
            Canvas.SetLeft(_leftLabel, left);
            Canvas.SetLeft(_rightLabel, right);
        }
    }
}
