/*
 * Builds a tooltip-like bubble and places it beside a target element. The bubble has a title row,
 * scrollable text, a row of link buttons, an optional close button and an arrow, all held in a
 * panel. That panel is put into a ContentControl container and placed by setting the container's
 * top-left Margin inside the container's parent. The constructor finds the container, builds the
 * layout once and wires the close triggers; Show hands the bubble to a shared static sequence
 * manager, while ShowNow and InternalShow display it directly. While shown, layout, visibility and
 * window-size changes re-run UpdatePosition, which measures the panel, computes a side and
 * alignment offset, may flip or slide it to fit the parent, and rebuilds the arrow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// This is not a control itself: it owns the visuals of one bubble and drives a ContentControl
    /// that is passed in or found at construction. Initialize, AddEventHandler, RemoveEventHandler
    /// and UpdatePosition return early when the container or the target is null; Show, InternalShow
    /// and Close check only the container.
    /// </summary>
    public class BubbleWrapper
    {
        /// <summary>
        /// Shared across all instances. The constructor does its setup only while this is below
        /// MaxBubbleCount, and the value after the increment becomes that instance's _bubbleIndex.
        /// </summary>
        private static int s_bubbleCount = 0;
        /// <summary>
        /// Shared by all instances; Show enqueues this wrapper here, so the timing of the display
        /// is left to this manager rather than decided in this class.
        /// </summary>
        private static BubbleSequenceManager s_bubbleSequenceManager = new BubbleSequenceManager();
        /// <summary>
        /// Gap between the target's edge and the bubble on the chosen side, used by every
        /// Get*RelativePosition helper.
        /// </summary>
        private const double MarginOfPopupAndElement = 4;
        /// <summary>
        /// Caps s_bubbleCount: because the count starts at 0, the first five constructions pass,
        /// and the sixth and later ones leave every field at its default, so those wrappers stay
        /// inert.
        /// </summary>
        private const int MaxBubbleCount = 5;

        /// <summary>
        /// Three rows: row 0 is the title panel (auto height), row 1 the text scroller (fills the
        /// rest), row 2 the link panel (auto height); the close button spans all three.
        /// </summary>
        private Grid _contentGrid = new Grid();
        private DockPanel _titlePanel = new DockPanel();
        /// <summary>
        /// Default body text. SetText(UIElement) collapses its scroller instead of removing it from
        /// the grid.
        /// </summary>
        private TextBlock _textBlock = new TextBlock();
        private ScrollViewer _contentScroll = new ScrollViewer();
        /// <summary>
        /// Holds link buttons. It stays collapsed until AddLinkButton shows it, and changes to its
        /// visibility re-adjust the text margins.
        /// </summary>
        private DockPanel _bottomPanel = new DockPanel();

        /// <summary>
        /// Stays -1 when construction found no free slot; otherwise it is the 1-based count at that
        /// moment.
        /// </summary>
        private int _bubbleIndex = -1;
        /// <summary>
        /// Side the caller asked for. AdjustPosition may choose the opposite side on an update
        /// without changing this field.
        /// </summary>
        private PositionType _bubblePosition;
        /// <summary>
        /// Alignment along the chosen side: Top or Bottom for Left/Right placement, Left or Right
        /// for Top/Bottom placement; any other value centres the bubble.
        /// </summary>
        private PositionType _alignType;
        /// <summary>False keeps the bubble on the side and at the place asked (bubbles placed by exact offsets, as cell notes are).</summary>
        private bool _adjustPosition;
        /// <summary>
        /// Its Content becomes _outterPanel on show, and its Margin places the bubble; its parent
        /// FrameworkElement is the coordinate space for all positioning.
        /// </summary>
        private ContentControl _bubbleContainer;
        private FrameworkElement _placementTargetElement;
        /// <summary>
        /// While shown, this window's SizeChanged forces a reposition.
        /// </summary>
        private Window _parentWindow;
        private TextBlock _titleBlock;
        /// <summary>
        /// Created by ShowCloseButton the first time it is set true; until then it is null, which
        /// the handler code checks.
        /// </summary>
        private Button _btnClose;
        /// <summary>
        /// Root of the bubble visuals: holds the bordered content and the arrow; AddArrow switches
        /// its Orientation.
        /// </summary>
        private StackPanelWrapper _outterPanel = new StackPanelWrapper();
        /// <summary>
        /// The last arrow added, kept so the next AddArrow can remove it before inserting a new
        /// one.
        /// </summary>
        private Path _arrowPath;
        /// <summary>
        /// A combination of flags. Change it only through CloseType, so subscriptions for the old
        /// flags are removed first.
        /// </summary>
        private BubbleCloseType _closeType;
        /// <summary>
        /// Exists only while OnTimeout is set and handlers are attached; RemoveEventHandler stops
        /// it and drops it.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// The int cast in AddEventHandler drops fractions of a millisecond: for example, 1.0004
        /// gives 1000 ms.
        /// </summary>
        public double TimeoutValue = 0;
        /// <summary>
        /// Container origin relative to the target at the last repositioning.
        /// UpdatePositionIfNeeded compares against it, and OnParentWindowSizeChanged sets it to
        /// int.MaxValue so the next comparison always differs.
        /// </summary>
        private Point _lastRelativePt;
        /// <summary>
        /// Custom title element inserted by SetTitle(UIElement), kept so the next call can remove
        /// it.
        /// </summary>
        private UIElement _customTitle;
        /// <summary>
        /// Custom body element inserted by SetText(UIElement), kept so the next call can remove it.
        /// </summary>
        private UIElement _customText;

        private bool _showCloseButton;
        public const double LinkButtonMargin = 8;

        /// <summary>
        /// When no container is passed, an IGlobalBubble found from the target supplies one. If
        /// neither exists, the container stays null and the wrapper does nothing visible.
        /// </summary>
        public BubbleWrapper(FrameworkElement placementTargetElement, ContentControl bubbleContainer = null, PositionType bubblePostion = PositionType.Bottom, PositionType alignType = PositionType.Center, bool adjustPosition = true)
        {
            if (s_bubbleCount < MaxBubbleCount)
            {
                if (bubbleContainer == null && placementTargetElement != null)
                {
                    var globalBubble = placementTargetElement.get_nearest_parent_with_type<IGlobalBubble>();

                    if (globalBubble != null)
                    {
                        bubbleContainer = globalBubble.BubbleContainer;
                    }
                }
                _bubbleContainer = bubbleContainer;
                _placementTargetElement = placementTargetElement;
                _bubblePosition = bubblePostion;
                _alignType = alignType;
                _adjustPosition = adjustPosition;
                // The window is needed because InternalShow and Close subscribe to and unsubscribe
                // from its SizeChanged.
                _parentWindow = placementTargetElement.get_nearest_parent_with_type<Window>();
                // Runs before CloseType is assigned, so the layout exists when AddEventHandler
                // looks for close triggers. _btnClose is still null here, so ShowCloseButton wires
                // the close-button trigger later.
                Initialize();
                // Going through the setter subscribes the target's MouseLeave right away, before
                // the bubble is shown.
                CloseType = BubbleCloseType.OnLeaveTarget;
                s_bubbleCount++;
                _bubbleIndex = s_bubbleCount;
            }
        }

        #region Public Properties

        /// <summary>
        /// Each assignment re-wires the handlers: subscriptions for the old flags are removed
        /// before those for the new flags are added.
        /// </summary>
        public BubbleCloseType CloseType
        {
            get { return _closeType; }
            set
            {
                RemoveEventHandler();
                _closeType = value;
                AddEventHandler();
            }
        }

        public Cursor CursorStyle
        {
            get { return _outterPanel.Cursor; }
            set { _outterPanel.Cursor = value; }
        }

        /// <summary>
        /// Subscribes one handler for each flag set in _closeType. Flags combine: for example,
        /// OnLeaveTarget together with OnClick adds both the target's MouseLeave and the panel's
        /// PreviewMouseDown. Every one of these handlers ends in Close.
        /// </summary>
        private void AddEventHandler()
        {
            if (_bubbleContainer == null || _placementTargetElement == null)
            {
                return;
            }

            if (_closeType.HasFlag(BubbleCloseType.OnLeaveTarget))
            {
                _placementTargetElement.MouseLeave += OnMouseLeaveTarget;
            }

            if (_closeType.HasFlag(BubbleCloseType.OnClick))
            {
                _outterPanel.PreviewMouseDown += OnMouseDownOutterPanel;
            }

            // The close-button trigger needs the button to exist; when the button is created
            // later, ShowCloseButton makes this subscription itself.
            if (_closeType.HasFlag(BubbleCloseType.OnClickCloseBtn) && _btnClose != null)
            {
                _btnClose.Click += OnClickCloseBtn;
            }

            // A new timer is made on each call; only InternalShow starts it.
            if (_closeType.HasFlag(BubbleCloseType.OnTimeout))
            {
                _timer = new DispatcherTimer();
                // TimeoutValue is in seconds and is read only at this point, that is when CloseType
                // is assigned and when the bubble is shown. For example, 2.5 gives a 2500 ms
                // interval, and 0 gives a zero interval.
                _timer.Interval = new TimeSpan(0, 0, 0, 0, (int)(TimeoutValue * 1000));
                _timer.Tick += OnTimeout;
            }
        }

        /// <summary>
        /// Mirror of AddEventHandler, keyed on the same current _closeType, so it has to run before
        /// _closeType changes.
        /// </summary>
        private void RemoveEventHandler()
        {
            if (_bubbleContainer == null || _placementTargetElement == null)
            {
                return;
            }

            if (_closeType.HasFlag(BubbleCloseType.OnLeaveTarget))
            {
                _placementTargetElement.MouseLeave -= OnMouseLeaveTarget;
            }

            if (_closeType.HasFlag(BubbleCloseType.OnClick))
            {
                _outterPanel.PreviewMouseDown -= OnMouseDownOutterPanel;
            }

            if (_closeType.HasFlag(BubbleCloseType.OnClickCloseBtn) && _btnClose != null)
            {
                _btnClose.Click -= OnClickCloseBtn;
            }

            // Stopping the timer before dropping it means no pending tick can call Close after the
            // handlers are gone.
            if (_closeType.HasFlag(BubbleCloseType.OnTimeout) && _timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        private void OnMouseLeaveTarget(object sender, MouseEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Raised by the PreviewMouseDown handler set up in CreateLayout for presses on the bubble,
        /// except presses inside a visible close button.
        /// </summary>
        public event EventHandler MouseDown;

        /// <summary>
        /// Because this is a preview (tunnelling) handler on the outer panel, a press anywhere
        /// inside the bubble closes it, including presses on its child buttons.
        /// </summary>
        private void OnMouseDownOutterPanel(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void OnClickCloseBtn(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>Raised when the bubble closes on its timeout.</summary>
        public event EventHandler EventTimeout;

        /// <summary>
        /// EventTimeout is raised before Close, so its subscribers run while the bubble is still
        /// shown, and Closed follows afterwards.
        /// </summary>
        private void OnTimeout(object sender, EventArgs e)
        {
            EventTimeout?.Invoke(this, e);
            Close();
        }

        /// <summary>
        /// Pins the container to the top-left so that its Margin acts as absolute X/Y offsets
        /// within its parent.
        /// </summary>
        private void Initialize()
        {
            if (_bubbleContainer == null || _placementTargetElement == null)
            {
                return;
            }

            _bubbleContainer.HorizontalAlignment = HorizontalAlignment.Left;
            _bubbleContainer.VerticalAlignment = VerticalAlignment.Top;

            // The returned root is discarded here; CreateLayout fills _outterPanel, which is what
            // InternalShow puts into the container.
            CreateLayout();
        }

        /// <summary>
        /// A cheap guard for LayoutUpdated, which fires on any layout pass. It repositions only
        /// when the container has moved relative to the target by at least 1e-5 on either axis. For
        /// example, a last point of (10,20) and a current point of (10,20.000001) count as
        /// unchanged.
        /// </summary>
        private void UpdatePositionIfNeeded()
        {
            var pt = _bubbleContainer.TranslatePoint(new Point(), _placementTargetElement);

            if (Math.Abs(_lastRelativePt.X - pt.X) < 1e-05 && Math.Abs(_lastRelativePt.Y - pt.Y) < 1e-05)
            {
                return;
            }

            UpdatePosition();
            // The point is recorded after UpdatePosition, so the next LayoutUpdated compares
            // against the state that followed this repositioning.
            _lastRelativePt = _bubbleContainer.TranslatePoint(new Point(), _placementTargetElement);
        }
        private void OnPlacementTargetElementLayoutUpdated(object sender, EventArgs e)
        {
            UpdatePositionIfNeeded();
        }

        private void OnPlacementTargetElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ShowBubbleAccordingToTarget();
        }

        private void OnParentWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize can change the parent's bounds, which AdjustPosition checks against,
            // without moving the container relative to the target. Setting an impossible last
            // point makes the comparison fail, so the update runs.
            _lastRelativePt.X = int.MaxValue;
            _lastRelativePt.Y = int.MaxValue;
            UpdatePositionIfNeeded();
        }

        /// <summary>
        /// Does not display anything directly; it enqueues the wrapper with the shared manager.
        /// ShowNow bypasses the queue.
        /// </summary>
        public void Show()
        {
            if (_bubbleContainer == null)
            {
                return;
            }

            s_bubbleSequenceManager.Enqueue(this);
        }

        /// <summary>Shows the bubble at once, without waiting its turn in the shared sequence.</summary>
        public void ShowNow()
        {
            InternalShow();
        }

        /// <summary>Horizontal shift of the bubble from its computed place.</summary>
        public double XOffset { get; set; }

        /// <summary>Vertical shift of the bubble from its computed place.</summary>
        public double YOffset { get; set; }

        /// <summary>
        /// Raised at the end of InternalShow, after the timeout timer has started.
        /// </summary>
        public event EventHandler Showed;

        public bool IsShowed { get; private set; }

        /// <summary>
        /// Puts the panel into the container and defers UpdatePosition through the dispatcher
        /// rather than calling it inline. It then matches the container's visibility to the target
        /// and subscribes the triggers that keep the bubble following the target.
        /// </summary>
        public void InternalShow()
        {
            if (_bubbleContainer == null)
            {
                return;
            }

            _bubbleContainer.Content = _outterPanel;
            _bubbleContainer.Dispatcher.BeginInvoke(new Action(UpdatePosition));
            ShowBubbleAccordingToTarget();
            // Close removes these same three subscriptions.
            _placementTargetElement.LayoutUpdated += OnPlacementTargetElementLayoutUpdated;
            _placementTargetElement.IsVisibleChanged += OnPlacementTargetElementIsVisibleChanged;

            _parentWindow.SizeChanged += OnParentWindowSizeChanged;

            // The close handlers are attached again here, because Close detaches them and drops the
            // timer. The timer exists only when OnTimeout was set while both the container and the
            // target were present.
            RemoveEventHandler();
            AddEventHandler();
            // The timer that exists at this point was just created by AddEventHandler, so the
            // countdown starts from this moment of display.
            if (_closeType.HasFlag(BubbleCloseType.OnTimeout))
            {
                _timer.Start();
            }
            IsShowed = true;
            Showed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses Collapsed rather than Hidden, so a bubble whose target is invisible takes no layout
        /// space in the parent.
        /// </summary>
        private void ShowBubbleAccordingToTarget()
        {
            _bubbleContainer.Visibility = _placementTargetElement.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public event EventHandler Closed;

        /// <summary>
        /// Does nothing when the container is empty. Content is cleared only if it is still this
        /// wrapper's panel, so a wrapper sharing the same container that showed since is left
        /// alone. The unsubscriptions and Closed still run in that case.
        /// </summary>
        public void Close()
        {
            if (_bubbleContainer == null || _bubbleContainer.Content == null)
            {
                return;
            }

            RemoveEventHandler();

            if (_bubbleContainer.Content == _outterPanel)
            {
                _bubbleContainer.Content = null;
                _bubbleContainer.Visibility = Visibility.Collapsed;
            }

            _placementTargetElement.LayoutUpdated -= OnPlacementTargetElementLayoutUpdated;
            _placementTargetElement.IsVisibleChanged -= OnPlacementTargetElementIsVisibleChanged;
            _parentWindow.SizeChanged -= OnParentWindowSizeChanged;

            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs once. A Border (at most 256 by 254, corner radius 2) holds the grid, and the outer
        /// panel holds the Border and later the arrow. The title and link rows start collapsed, so
        /// a bubble given only text shows just the text.
        /// </summary>
        private UIElement CreateLayout()
        {
            _contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _contentGrid.RowDefinitions.Add(new RowDefinition());
            _contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _titlePanel.Visibility = Visibility.Collapsed;
            _titlePanel.Margin = new Thickness(8.0, 8.0, 8.0, 0.0);
            _titleBlock = new TextBlock
            {
                FontWeight = FontWeights.Bold,
                MaxWidth = 224,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // _titleFontSize already holds FontKeys.Normal here, because field initializers run
            // before the constructor body calls Initialize.
            _titleBlock.SetFontSizeKey(_titleFontSize);
            _titleBlock.SetForegroundKey(BrushKeys.C1);
            _titlePanel.Children.Add(_titleBlock);

            _contentGrid.Children.Add(_titlePanel);

            _textBlock.TextWrapping = TextWrapping.Wrap;
            _textBlock.SetFontSizeKey(FontKeys.Smaller);
            _textBlock.SetForegroundKey(BrushKeys.C1);
            _contentScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _contentScroll.Margin = new Thickness(8.0, 4.0, 8.0, 8.0);
            _contentScroll.Content = _textBlock;
            _contentGrid.Children.Add(_contentScroll);

            Grid.SetRow(_contentScroll, 1);

            _bottomPanel.Visibility = Visibility.Collapsed;
            _bottomPanel.LastChildFill = false;
            _contentGrid.Children.Add(_bottomPanel);
            Grid.SetRow(_bottomPanel, 2);
            // The text margins depend on whether the link row is visible, so they are recomputed
            // whenever that row appears or disappears.
            _bottomPanel.IsVisibleChanged += OnBottomPanelVisibleChanged;

            var popUpContent = new Border()
            {
                MaxWidth = 256,
                MaxHeight = 254,
                CornerRadius = new CornerRadius(2)
            };
            popUpContent.SetBackgroundKey(BrushKeys.F4);
            popUpContent.Child = _contentGrid;
            _outterPanel.Children.Add(popUpContent);
            // A DropShadowEffect with zero depth draws a glow around every edge rather than an
            // offset shadow.
            AddBlurEffect(_outterPanel);
            _outterPanel.DropShadowColor = BrushKeys.Blue1;
            // This handler only raises MouseDown and is separate from the OnClick close handler
            // that AddEventHandler manages. Presses inside a visible close button are skipped, so
            // a click on the button is not also reported as a press on the bubble.
            _outterPanel.PreviewMouseDown += (sender, args) =>
            {
                if (_btnClose != null && _btnClose.Visibility == Visibility.Visible)
                {
                    // The bounds use the button's own coordinates, which matches what
                    // Mouse.GetPosition(_btnClose) returns.
                    var rect = new Rect(0, 0, _btnClose.ActualWidth, _btnClose.ActualHeight);
                    var pos = Mouse.GetPosition(_btnClose);
                    if (rect.Contains(pos))
                    {
                        return;
                    }
                }
                MouseDown?.Invoke(this, EventArgs.Empty);
            };

            return _outterPanel;
        }

        /// <summary>
        /// When the link row is visible, the text's bottom margin shrinks from 8 to 4, because the
        /// link row carries its own bottom margin of 8. Setting the scroller margin resets its
        /// right side, so HandleCloseButtonPosition has to run afterwards.
        /// </summary>
        private void OnBottomPanelVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_contentScroll.IsVisible)
            {
                _contentScroll.Margin = _bottomPanel.IsVisible ? new Thickness(8.0, 4.0, 8.0, 4.0) : new Thickness(8.0, 4.0, 8.0, 8.0);
            }
            _bottomPanel.Margin = new Thickness(8.0, 0.0, 8.0, 8.0);
            HandleCloseButtonPosition();
        }

        private void AddBlurEffect(UIElement uIElement)
        {
            uIElement.Effect = new DropShadowEffect
            {
                Direction = 315,
                ShadowDepth = 0
            };
        }

        /// <summary>
        /// 添加指向目标元素的箭头
        /// </summary>
        /// <param name="outterPanel">Popup弹窗上Back的Panel</param>
        /// <param name="positionType">箭头朝向（相对于弹窗）</param>
        /// <param name="arrowOffset">箭头相对目标元素中心的偏移</param>
        private Path AddArrow(StackPanel outterPanel, PositionType positionType, Point arrowOffset)
        {
            // Shifting by 5, half the arrow's 10-wide base, makes the offset mark the arrow's
            // centre; the value is then clamped between 5 and the panel's measured size minus 10.
            // For example, on a panel 200 wide, an offset of 2 becomes -3 and then 5, and an
            // offset of 300 becomes 295 and then 190.
            arrowOffset.X -= 5;
            arrowOffset.Y -= 5;

            arrowOffset.X = Math.Max(arrowOffset.X, 5);
            arrowOffset.X = Math.Min(arrowOffset.X, outterPanel.DesiredSize.Width - 10);
            arrowOffset.Y = Math.Max(arrowOffset.Y, 5);
            arrowOffset.Y = Math.Min(arrowOffset.Y, outterPanel.DesiredSize.Height - 10);

            // Removing the previous arrow first keeps a single arrow in the panel across repeated
            // updates.
            outterPanel.Children.Remove(_arrowPath);

            var arrow = new Path();
            arrow.SetFillKey(BrushKeys.F4);

            // The arrow goes before the content for Left and Top and after it for Right and
            // Bottom, and the panel orientation is set to match. Its margin offsets it only along
            // the shared edge. For any other value no case runs: the old arrow is removed, and the
            // new Path is stored without being added.
            switch (positionType)
            {
                case PositionType.Left:
                    arrow.Data = Geometry.Parse("M 6,0 L 0,5 L 6,10");
                    arrow.Margin = new Thickness(0, arrowOffset.Y, 0, 0);
                    outterPanel.Orientation = Orientation.Horizontal;
                    outterPanel.Children.Insert(0, arrow);
                    break;
                case PositionType.Top:
                    arrow.Data = Geometry.Parse("M 0,6 L 5,0 L 10,6");
                    arrow.Margin = new Thickness(arrowOffset.X, 0, 0, 0);
                    outterPanel.Orientation = Orientation.Vertical;
                    outterPanel.Children.Insert(0, arrow);
                    break;
                case PositionType.Right:
                    arrow.Data = Geometry.Parse("M 0,0 L 6,5 L 0,10");
                    arrow.Margin = new Thickness(0, arrowOffset.Y, 0, 0);
                    outterPanel.Orientation = Orientation.Horizontal;
                    outterPanel.Children.Add(arrow);
                    break;
                case PositionType.Bottom:
                    arrow.Data = Geometry.Parse("M 0,0 L 5,6 L 10,0");
                    arrow.Margin = new Thickness(arrowOffset.X, 0, 0, 0);
                    outterPanel.Orientation = Orientation.Vertical;
                    outterPanel.Children.Add(arrow);
                    break;
            }

            _arrowPath = arrow;

            return arrow;
        }

        /// <summary>
        /// Acts only while this wrapper's panel is the container's content and the container sits
        /// in a FrameworkElement parent, because every offset is in that parent's coordinates.
        /// </summary>
        public void UpdatePosition()
        {
            if (_bubbleContainer == null || _placementTargetElement == null)
            {
                return;
            }

            if (_bubbleContainer.Content != _outterPanel)
            {
                return;
            }

            var bubbleParent = _bubbleContainer.Parent as FrameworkElement;

            if (bubbleParent == null)
            {
                return;
            }

            // Measuring with unlimited space makes DesiredSize the panel's natural size, capped by
            // the Border's maximum size; every offset calculation below reads it.
            _outterPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            //计算初始位置
            Point pt, ptArrow;
            PositionType arrowPos = PositionType.Invalid;

            UpdatePositionCore(_bubblePosition, bubbleParent, out pt, out ptArrow, out arrowPos);

            //将弹窗位置调整到合理区域
            Point alignOffset = new Point();

            // With adjustment off, alignOffset stays (0,0) and the requested side is kept, so the
            // bubble may extend past the parent.
            var positionType = _adjustPosition ? AdjustPosition(bubbleParent, pt, _bubblePosition, out alignOffset) : _bubblePosition;

            // A flipped side needs a new base point and a new arrow side.
            if (_bubblePosition != positionType)
            {
                UpdatePositionCore(positionType, bubbleParent, out pt, out ptArrow, out arrowPos);
            }

            // Final margin = base point + slide from AdjustPosition + the caller's
            // XOffset/YOffset. The arrow moves opposite to the slide so it keeps pointing at the
            // same spot on the target: for example, a bubble pushed 30 up (alignOffset.Y = -30)
            // moves its arrow 30 down inside the bubble.
            _bubbleContainer.Margin = new Thickness(pt.X + alignOffset.X + XOffset, pt.Y + alignOffset.Y + YOffset, 0, 0);
            ptArrow.X -= alignOffset.X;
            ptArrow.Y -= alignOffset.Y;
            AddArrow(_outterPanel, arrowPos, ptArrow);
        }

        /// <summary>
        /// 更新Popup的位置
        /// </summary>
        /// <param name="bubblePosition">Popup的位置：Top, Bottom, Left, Right</param>
        private void UpdatePositionCore(PositionType bubblePosition, UIElement bubbleParent, out Point ptBubbleOffset, out Point ptArrowOffset, out PositionType arrowPos)
        {
            var w1 = _outterPanel.DesiredSize.Width;  //popup自身坐标系下的大小
            var h1 = _outterPanel.DesiredSize.Height;
            var w2 = _placementTargetElement.ActualWidth; //目标元素的自身大小
            var h2 = _placementTargetElement.ActualHeight;

            ptBubbleOffset = new Point();
            ptArrowOffset = new Point();
            arrowPos = PositionType.Invalid;

            // The arrow sits on the side facing the target, which is opposite the side the bubble
            // is placed on.
            switch (bubblePosition)
            {
                case PositionType.Left:
                    arrowPos = PositionType.Right;
                    GetLeftRelativePosition(w1, h1, w2, h2, out ptBubbleOffset, out ptArrowOffset);
                    break;
                case PositionType.Top:
                    arrowPos = PositionType.Bottom;
                    GetTopRelativePosition(w1, h1, w2, h2, out ptBubbleOffset, out ptArrowOffset);
                    break;
                case PositionType.Right:
                    arrowPos = PositionType.Left;
                    GetRightRelativePosition(w1, h1, w2, h2, out ptBubbleOffset, out ptArrowOffset);
                    break;
                case PositionType.Bottom:
                    arrowPos = PositionType.Top;
                    GetBottomRelativePosition(w1, h1, w2, h2, out ptBubbleOffset, out ptArrowOffset);
                    break;
                default:
                    return;
            }

            // Converts the offset from target coordinates to parent coordinates, which is the form
            // the container Margin needs. An unknown side has already returned with (0,0)
            // unconverted and arrowPos set to Invalid.
            ptBubbleOffset = _placementTargetElement.TranslatePoint(ptBubbleOffset, bubbleParent);
        }

        /// <summary>
        /// 找到合适位置
        /// </summary>
        private PositionType AdjustPosition(FrameworkElement bubbleParent, Point ptOffsetRelativeToWindow, PositionType currentPosition, out Point alignOffset)
        {
            // Here w2 and h2 are the parent's size, not the target's as in UpdatePositionCore. The
            // side flips only when the bubble overflows the parent edge it faces; for example, a
            // Bottom bubble whose bottom passes h2 moves to Top.
            var w1 = _outterPanel.DesiredSize.Width;
            var h1 = _outterPanel.DesiredSize.Height;
            var w2 = bubbleParent.ActualWidth;
            var h2 = bubbleParent.ActualHeight;

            var adjustedDirection = currentPosition;

            switch (currentPosition)
            {
                case PositionType.Left:
                    if (ptOffsetRelativeToWindow.X < 0)
                    {
                        adjustedDirection = PositionType.Right;
                    }
                    break;
                case PositionType.Top:
                    if (ptOffsetRelativeToWindow.Y < 0)
                    {
                        adjustedDirection = PositionType.Bottom;
                    }
                    break;
                case PositionType.Right:
                    if (ptOffsetRelativeToWindow.X + w1 > w2)
                    {
                        adjustedDirection = PositionType.Left;
                    }
                    break;
                case PositionType.Bottom:
                    if (ptOffsetRelativeToWindow.Y + h1 > h2)
                    {
                        adjustedDirection = PositionType.Top;
                    }
                    break;
            }

            // The bubble then slides along the edge it shares with the target to stay inside the
            // parent. For example, with Top placement, a parent 500 wide, x = 420 and w1 = 200,
            // the right edge is at 620, so alignOffset.X = -120. The left-edge test runs second,
            // so when the bubble is wider than the parent, fitting the left edge wins.
            alignOffset = new Point();
            switch (adjustedDirection)
            {
                case PositionType.Left:
                case PositionType.Right:
                    //超出底端
                    if (ptOffsetRelativeToWindow.Y + h1 > h2)
                    {
                        alignOffset.Y = h2 - (ptOffsetRelativeToWindow.Y + h1);
                    }
                    //超出顶部
                    if (ptOffsetRelativeToWindow.Y < 0)
                    {
                        alignOffset.Y = -ptOffsetRelativeToWindow.Y;
                    }
                    break;
                case PositionType.Top:
                case PositionType.Bottom:
                    //超出右边界
                    if (ptOffsetRelativeToWindow.X + w1 > w2)
                    {
                        alignOffset.X = w2 - (ptOffsetRelativeToWindow.X + w1);
                    }
                    //超出左边界
                    if (ptOffsetRelativeToWindow.X < 0)
                    {
                        alignOffset.X = -ptOffsetRelativeToWindow.X;
                    }
                    break;
            }

            //确定Position 返回

            return adjustedDirection;
        }

        /// <summary>
        /// 弹窗在左侧时，弹窗和箭头的位置
        /// </summary>
        private void GetLeftRelativePosition(double w1, double h1, double w2, double h2, out Point ptBubbleOffset, out Point ptArrowOffset)
        {
            // The bubble's right edge sits MarginOfPopupAndElement to the left of the target. Top
            // lines up the top edges and aims the arrow at the target's mid-height, capped at the
            // bubble's height; Bottom lines up the bottom edges; the default centres both. Example
            // with Bottom, h1 = 80, h2 = 30: Y = -50, and the arrow sits at 80 - 15 = 65 from the
            // bubble's top, which is the target's middle.
            ptBubbleOffset = new Point();
            ptArrowOffset = new Point();
            switch (_alignType)
            {
                case PositionType.Top:
                    ptBubbleOffset.X = -w1 - MarginOfPopupAndElement;
                    ptBubbleOffset.Y = 0;
                    ptArrowOffset.Y = Math.Min(h2 / 2, h1);
                    break;
                case PositionType.Bottom:
                    ptBubbleOffset.X = -w1 - MarginOfPopupAndElement;
                    ptBubbleOffset.Y = h2 - h1;
                    ptArrowOffset.Y = Math.Max(h1 - h2 / 2, 0);
                    break;
                default:
                    ptBubbleOffset.X = -w1 - MarginOfPopupAndElement;
                    ptBubbleOffset.Y = (h2 - h1) / 2;
                    ptArrowOffset.Y = h1 / 2;
                    break;
            }
        }

        /// <summary>
        /// 弹窗在右侧时，弹窗和箭头的位置
        /// </summary>
        private void GetRightRelativePosition(double w1, double h1, double w2, double h2, out Point ptBubbleOffset, out Point ptArrowOffset)
        {
            // Same vertical rules as the left case; only X differs, placing the bubble's left edge
            // 4 past the target's right edge.
            ptBubbleOffset = new Point();
            ptArrowOffset = new Point();
            switch (_alignType)
            {
                case PositionType.Top:
                    ptBubbleOffset.X = w2 + MarginOfPopupAndElement;
                    ptBubbleOffset.Y = 0;
                    ptArrowOffset.Y = Math.Min(h2 / 2, h1);
                    break;
                case PositionType.Bottom:
                    ptBubbleOffset.X = w2 + MarginOfPopupAndElement;
                    ptBubbleOffset.Y = h2 - h1;
                    ptArrowOffset.Y = Math.Max(h1 - h2 / 2, 0);
                    break;
                default:
                    ptBubbleOffset.X = w2 + MarginOfPopupAndElement;
                    ptBubbleOffset.Y = (h2 - h1) / 2;
                    ptArrowOffset.Y = h1 / 2;
                    break;
            }
        }

        /// <summary>
        /// 弹窗在上侧时，弹窗和箭头的位置
        /// </summary>
        private void GetTopRelativePosition(double w1, double h1, double w2, double h2, out Point ptBubbleOffset, out Point ptArrowOffset)
        {
            // Horizontal counterpart of the side cases: the bubble's bottom sits 4 above the
            // target. Example when centred, with w1 = 200 and w2 = 60: X = -70, and the arrow at
            // 100 lands 30 into the target, which is its middle.
            ptBubbleOffset = new Point();
            ptArrowOffset = new Point();
            switch (_alignType)
            {
                case PositionType.Left:
                    ptBubbleOffset.X = 0;
                    ptBubbleOffset.Y = -(h1 + MarginOfPopupAndElement);
                    ptArrowOffset.X = Math.Min(w2 / 2, w1);
                    break;
                case PositionType.Right:
                    ptBubbleOffset.X = w2 - w1;
                    ptBubbleOffset.Y = -(h1 + MarginOfPopupAndElement);
                    ptArrowOffset.X = Math.Max(w1 - w2 / 2, 0);
                    break;
                default:
                    ptBubbleOffset.X = (w2 - w1) / 2;
                    ptBubbleOffset.Y = -(h1 + MarginOfPopupAndElement);
                    ptArrowOffset.X = w1 / 2;
                    break;
            }
        }

        /// <summary>
        /// 弹窗在下侧时，弹窗和箭头的位置
        /// </summary>
        private void GetBottomRelativePosition(double w1, double h1, double w2, double h2, out Point ptBubbleOffset, out Point ptArrowOffset)
        {
            // As in GetTopRelativePosition, except that the bubble's top sits 4 below the target's
            // bottom edge.
            ptBubbleOffset = new Point();
            ptArrowOffset = new Point();
            switch (_alignType)
            {
                case PositionType.Left:
                    ptBubbleOffset.X = 0;
                    ptBubbleOffset.Y = h2 + MarginOfPopupAndElement;
                    ptArrowOffset.X = Math.Min(w2 / 2, w1);
                    break;
                case PositionType.Right:
                    ptBubbleOffset.X = w2 - w1;
                    ptBubbleOffset.Y = h2 + MarginOfPopupAndElement;
                    ptArrowOffset.X = Math.Max(w1 - w2 / 2, 0);
                    break;
                default:
                    ptBubbleOffset.X = (w2 - w1) / 2;
                    ptBubbleOffset.Y = h2 + MarginOfPopupAndElement;
                    ptArrowOffset.X = w1 / 2;
                    break;
            }
        }

        /// <summary>
        /// The title row starts collapsed in CreateLayout, so making it visible is what reveals the
        /// title.
        /// </summary>
        public void SetTitle(string strTitle)
        {
            if (_titleBlock != null)
            {
                _titleBlock.Text = strTitle;
                _titlePanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The custom element goes to the front (index 0) of the title panel and replaces any
        /// earlier custom title. The text block is collapsed but kept, so SetTitle(string) still
        /// has somewhere to write.
        /// </summary>
        public void SetTitle(UIElement uiTitle)
        {
            if (_titleBlock != null)
            {
                _titleBlock.Visibility = Visibility.Collapsed;
            }
            _titlePanel.Visibility = Visibility.Visible;
            _titlePanel.Children.Remove(_customTitle);
            _titlePanel.Children.Insert(0, uiTitle);
            _customTitle = uiTitle;
        }

        public void SetTitleByKey(string strTitleKey)
        {
            if (_titleBlock != null)
            {
                _titleBlock.SetTextKey(strTitleKey);
                _titlePanel.Visibility = Visibility.Visible;
            }
        }

        public void SetText(string strText)
        {
            if (_textBlock != null)
            {
                _textBlock.Text = strText;
            }
        }

        /// <summary>
        /// Collapses the scroller and inserts the element at the scroller's index in the grid, in
        /// row 1, so it takes the text's place; any earlier custom element is removed first. If the
        /// scroller is not in the grid, it is still collapsed but nothing is inserted.
        /// </summary>
        public void SetText(UIElement uiTitle)
        {
            if (_contentScroll != null)
            {
                _contentScroll.Visibility = Visibility.Collapsed;
            }
            var index = _contentGrid.Children.IndexOf(_contentScroll);
            if (index == -1)
            {
                return;
            }
            _contentGrid.Children.Remove(_customText);
            _contentGrid.Children.Insert(index, uiTitle);
            _customText = uiTitle;
            Grid.SetRow(uiTitle, 1);
        }

        public void SetTextByKey(string strTextKey)
        {
            if (_textBlock != null)
            {
                _textBlock.SetTextKey(strTextKey);
            }
        }

        /// <summary>
        /// Null until ShowCloseButton is first set true.
        /// </summary>
        public Button CloseButton => _btnClose;

        private string _titleFontSize = FontKeys.Normal;

        /// <summary>
        /// The font size key of the title (FontKeys.Normal unless a caller sets another).
        /// </summary>
        public string TitleFontSize
        {
            get { return _titleFontSize; }
            set
            {
                _titleFontSize = value;
                // Null-conditional because the title block exists only after Initialize, which a
                // wrapper constructed past MaxBubbleCount never runs.
                _titleBlock?.SetFontSizeKey(value);
            }
        }

        /// <summary>
        /// The button is created the first time this is set true; later changes only switch its
        /// visibility. It sits top-right in the grid across all rows, and the title and text
        /// margins are widened to leave room for it.
        /// </summary>
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                if (_showCloseButton == value)
                {
                    return;
                }
                _showCloseButton = value;
                if (_showCloseButton && _btnClose == null)
                {
                    _btnClose = new TransparentButton
                    {
                        Width = 16,
                        Height = 16,
                        Padding = new Thickness(0),
                        Margin = new Thickness(0, 4, 4, 0),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top,
                        Content = new WeldalioIcon("DrawingGroup.Window.Close")
                    };
                    DockPanel.SetDock(_btnClose, Dock.Right);
                    _contentGrid.Children.Add(_btnClose);
                    Grid.SetRowSpan(_btnClose, 3);
                    // AddEventHandler could not subscribe the button earlier, because the button
                    // did not exist yet.
                    if (_closeType.HasFlag(BubbleCloseType.OnClickCloseBtn))
                    {
                        _btnClose.Click += OnClickCloseBtn;
                    }
                }
                if (_btnClose != null)
                {
                    _btnClose.Visibility = _showCloseButton ? Visibility.Visible : Visibility.Collapsed;
                }

                // Changes to the title row's visibility re-run the margin layout.
                _titlePanel.IsVisibleChanged += (sender, args) => { HandleCloseButtonPosition(); };

                HandleCloseButtonPosition();
            }
        }

        /// <summary>
        /// Reads the Visibility property rather than IsVisible. With no title row, the button
        /// overlaps the text, so the text's right margin grows from 8 to 24. With a title row, the
        /// title text gets a right margin of 16 instead, and the text keeps 8.
        /// </summary>
        private void HandleCloseButtonPosition()
        {
            if (_btnClose == null)
            {
                return;
            }
            var margin = _contentScroll.Margin;
            if (_btnClose.Visibility == Visibility.Visible && _titlePanel.Visibility == Visibility.Collapsed)
            {
                margin.Right = 24;
            }
            else
            {
                margin.Right = 8;
            }
            _contentScroll.Margin = margin;

            margin = _titleBlock.Margin;
            if (_btnClose.Visibility == Visibility.Visible && _titlePanel.Visibility == Visibility.Visible)
            {
                margin.Right = 16;
            }
            else
            {
                margin.Right = 0;
            }
            _titleBlock.Margin = margin;
        }

        /// <summary>
        /// NaN means the margin was not given. If both margins are NaN, the button keeps its
        /// default margin; if either is given, the other becomes 0. For example, leftMargin 8 with
        /// rightMargin NaN gives Thickness(8,0,0,0). Showing the bottom panel triggers the margin
        /// update in OnBottomPanelVisibleChanged.
        /// </summary>
        public UIElement AddLinkButton(string strLinkText, Dock dock = Dock.Left, double leftMargin = double.NaN, double rightMargin = double.NaN)
        {
            var linkButton = new WeldalioLinkButton()
            {
                Content = strLinkText
            };
            _bottomPanel.Children.Add(linkButton);
            DockPanel.SetDock(linkButton, dock);
            _bottomPanel.Visibility = Visibility.Visible;

            if (!double.IsNaN(leftMargin) || !double.IsNaN(rightMargin))
            {
                linkButton.Margin = new Thickness(double.IsNaN(leftMargin) ? 0 : leftMargin, 0, double.IsNaN(rightMargin) ? 0 : rightMargin, 0);
            }
            return linkButton;
        }

        /// <summary>
        /// Takes the element returned by AddLinkButton; the bottom row's visibility is left as it
        /// is.
        /// </summary>
        public void RemoveLinkButton(UIElement button)
        {
            _bottomPanel.Children.Remove(button);
        }
        #endregion
    }
}
