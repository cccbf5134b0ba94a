using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A small borderless tip window beside a target element: an icon, a text and an optional
    /// operation button. OpenTip places it on the DirectionType side of the target, moved by
    /// Offset (x, y); it closes through CloseTip or as CloseType says (OnTimeout after
    /// AutoCloseDuration seconds, 0 keeping it open; a click on it; the mouse leaving the target;
    /// its close button). Closed is raised however it closes.
    /// </summary>
    public class MildTip : Window
    {
        private const double GapToTarget = 4;

        private readonly FrameworkElement _target;
        private readonly Border _border;
        private readonly DockPanel _panel;
        private readonly WeldalioIcon _icon;
        private readonly TextBlock _textBlock;
        private Button _operationButton;
        private Button _closeButton;
        private DispatcherTimer _timer;
        private bool _opened;
        private bool _closed;

        public MildTip() : this(null)
        {
        }

        public MildTip(FrameworkElement target)
        {
            _target = target;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;

            _icon = new WeldalioIcon { Margin = new Thickness(0, 0, 6, 0), Visibility = Visibility.Collapsed };
            _textBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 };
            _textBlock.SetForegroundKey(BrushKeys.C2);
            _panel = new DockPanel { LastChildFill = true };
            _panel.AddChild(_icon, Dock.Left);
            _panel.AddChild(_textBlock, Dock.Left);
            _border = new Border { Padding = new Thickness(12, 6, 12, 6), CornerRadius = new CornerRadius(2), Child = _panel };
            _border.SetBackgroundKey(BrushKeys.Gray3);
            _border.SetBorderBrushKey(BrushKeys.L4);
            Content = _border;
            Closed += (s, e) =>
            {
                _closed = true;
                _timer?.Stop();
                if (_target != null)
                    _target.MouseLeave -= OnTargetMouseLeave;
            };
        }

        public string Text
        {
            get => _textBlock.Text;
            set => _textBlock.Text = value;
        }

        /// <summary>
        /// The text follows the language resource under this key.
        /// </summary>
        public string TextKey
        {
            set => _textBlock.SetTextKey(value);
        }

        public void SetTextKey(string textKey)
        {
            TextKey = textKey;
        }

        /// <summary>
        /// Resource key of the icon's drawing; null or empty shows no icon.
        /// </summary>
        public string IconGeometryKey
        {
            get => _icon.IconGeometryKey;
            set
            {
                _icon.IconGeometryKey = value;
                _icon.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The icon by kind: the tip drawings of each kind; NoIcon shows none.
        /// </summary>
        public TipIconType TipTypeKey
        {
            set
            {
                switch (value)
                {
                    case TipIconType.Success: IconGeometryKey = "DrawingGroup.SuccessTip"; break;
                    case TipIconType.Failure: IconGeometryKey = "DrawingGroup.FailureTip"; break;
                    case TipIconType.Normal: IconGeometryKey = "DrawingGroup.NormalTip"; break;
                    case TipIconType.Warn: case TipIconType.BigWarning: case TipIconType.WarnDarkCircleFilled: IconGeometryKey = "DrawingGroup.WarningTip"; break;
                    case TipIconType.CommonTip: IconGeometryKey = "DrawingGroup.NormalTip"; break;
                    case TipIconType.SMSErrors: IconGeometryKey = "DrawingGroup.FailureTip"; break;
                    default: IconGeometryKey = null; break;
                }
            }
        }

        /// <summary>
        /// A button shown after the text (a link such as "view details"); the caller handles its
        /// Click.
        /// </summary>
        public Button OperationButton
        {
            get => _operationButton;
            set
            {
                if (_operationButton != null)
                    _panel.Children.Remove(_operationButton);
                _operationButton = value;
                if (value != null)
                {
                    value.Margin = new Thickness(8, 0, 0, 0);
                    value.VerticalAlignment = VerticalAlignment.Center;
                    DockPanel.SetDock(value, Dock.Right);
                    _panel.Children.Insert(0, value);
                }
            }
        }

        public CornerRadius CornerRadius
        {
            get => _border.CornerRadius;
            set => _border.CornerRadius = value;
        }

        public new Thickness BorderThickness
        {
            get => _border.BorderThickness;
            set => _border.BorderThickness = value;
        }

        public DirectionType DirectionType { get; set; } = DirectionType.Top;

        /// <summary>
        /// Moves the placed tip right (x) and down (y).
        /// </summary>
        public (double, double) Offset { get; set; }

        /// <summary>
        /// Seconds until an OnTimeout tip closes; 0 keeps it open.
        /// </summary>
        public int AutoCloseDuration { get; set; } = 3;

        public BubbleCloseType CloseType { get; set; } = BubbleCloseType.OnTimeout;

        /// <summary>
        /// The window the tip stays above.
        /// </summary>
        public Window TipOwnerWindow
        {
            get => Owner;
            set => Owner = value;
        }

        public bool IsOpen
        {
            get => _opened && !_closed;
            set
            {
                if (value)
                    OpenTip();
                else
                    CloseTip();
            }
        }

        public void OpenTip()
        {
            if (_opened || _closed)
                return;
            _opened = true;
            if (Owner == null && _target != null)
            {
                var window = GetWindow(_target);
                if (window != null && window != this && window.IsLoaded)
                    Owner = window;
            }
            if (CloseType.HasFlag(BubbleCloseType.OnClickCloseBtn))
            {
                _closeButton = new Button { Content = "×", Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent, VerticalAlignment = VerticalAlignment.Top };
                _closeButton.SetResourceReference(ForegroundProperty, BrushKeys.C2);
                _closeButton.Click += (s, e) => CloseTip();
                DockPanel.SetDock(_closeButton, Dock.Right);
                _panel.Children.Insert(0, _closeButton);
            }
            if (CloseType.HasFlag(BubbleCloseType.OnClick))
                PreviewMouseLeftButtonDown += OnTipMouseDown;
            if (CloseType.HasFlag(BubbleCloseType.OnLeaveTarget) && _target != null)
                _target.MouseLeave += OnTargetMouseLeave;
            Place();
            Show();
            if (CloseType.HasFlag(BubbleCloseType.OnTimeout) && AutoCloseDuration > 0)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(AutoCloseDuration) };
                _timer.Tick += (s, e) => CloseTip();
                _timer.Start();
            }
        }

        public void CloseTip()
        {
            _timer?.Stop();
            if (_opened && !_closed)
                Close();
        }

        private void OnTipMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the operation or close button runs its own handler.
            if (e.OriginalSource is DependencyObject source && IsInButton(source))
                return;
            CloseTip();
        }

        private bool IsInButton(DependencyObject source)
        {
            for (var node = source; node != null && node != this; node = VisualTreeHelper.GetParent(node))
            {
                if (node == _operationButton || node == _closeButton)
                    return true;
            }
            return false;
        }

        private void OnTargetMouseLeave(object sender, MouseEventArgs e)
        {
            CloseTip();
        }

        /// <summary>
        /// Places the tip on its side of the target in device-independent screen units; with no
        /// target shown on screen it opens centred over its owner, or the screen.
        /// </summary>
        private void Place()
        {
            var source = _target == null ? null : PresentationSource.FromVisual(_target);
            if (source?.CompositionTarget == null)
            {
                WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
                return;
            }
            var origin = source.CompositionTarget.TransformFromDevice.Transform(_target.PointToScreen(new Point(0, 0)));
            _border.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = _border.DesiredSize;
            var position = PlaceBeside(new Rect(origin, new Size(_target.ActualWidth, _target.ActualHeight)), size, DirectionType);
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = position.X + Offset.Item1;
            Top = position.Y + Offset.Item2;
        }

        /// <summary>
        /// The top-left corner of a tip of the given size on the given side of the target:
        /// outside it for Top/Bottom/Left/Right (TopRight: above it, flush with its right edge; DownRight: below it, flush with its right edge; LeftTop: left of it, flush with its top), inside its top or bottom edge for
        /// InnerTop/InnerBottom, over its middle for Center.
        /// </summary>
        private static Point PlaceBeside(Rect target, Size tip, DirectionType direction)
        {
            var centreX = target.Left + (target.Width - tip.Width) / 2;
            var centreY = target.Top + (target.Height - tip.Height) / 2;
            switch (direction)
            {
                case DirectionType.Top: return new Point(centreX, target.Top - tip.Height - GapToTarget);
                case DirectionType.TopRight: return new Point(target.Right - tip.Width, target.Top - tip.Height - GapToTarget);
                case DirectionType.Bottom: return new Point(centreX, target.Bottom + GapToTarget);
                case DirectionType.DownRight: return new Point(target.Right - tip.Width, target.Bottom + GapToTarget);
                case DirectionType.Left: return new Point(target.Left - tip.Width - GapToTarget, centreY);
                case DirectionType.LeftTop: return new Point(target.Left - tip.Width - GapToTarget, target.Top);
                case DirectionType.Right: return new Point(target.Right + GapToTarget, centreY);
                case DirectionType.InnerTop: return new Point(centreX, target.Top + GapToTarget);
                case DirectionType.InnerBottom: return new Point(centreX, target.Bottom - tip.Height - GapToTarget);
                default: return new Point(centreX, centreY);
            }
        }
    }
}
