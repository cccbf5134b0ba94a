using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;

namespace Weldalio.UI.Controls
{
    /// <remarks>
    /// 1.自定义操作表操作模式定义
    /// FlowOutFromStart 输出模式左中停靠按钮，从最上面那行开始向下遍历处理
    /// FlowOutFromEnd   输出模式左下停靠按钮，从列表靠后行开始向上遍历处理
    /// FlowInFromEnd    输入模式右下停靠按钮，从列表靠后行开始向下遍历处理
    /// FlowInFromStart  输入模式右中停靠按钮，从最上面那行开始向下遍历处理
    /// 2.找到当前输入位置相邻的上下左右不同最近的退出遍历。找工作是从用户鼠标所在的顶点开始
    /// FlowOutFromStart输出：上左，FlowOutFromEnd输出：下左
    /// FlowInFromEnd  输入：下右，FlowInFromStart  输入：上右
    /// </remarks>
    public enum FlowType
    {
        /// <summary>
        /// Explicit values keep the numbering fixed if members are reordered or the values are
        /// stored.
        /// </summary>
        FlowOutFromStart = 0,
        FlowOutFromEnd = 1,
        FlowInFromEnd = 2,
        FlowInFromStart = 3,
    }
    public enum ArrowRadioButtonType
    {
        /// <summary>
        /// Left extends outward, Middel hides the middle, Right tucks inward; keep the spelling
        /// Middel as callers use it.
        /// </summary>
        Left,//往左邊延伸出去
        Middel,//隱藏中間
        Right//往右邊內縮進來
    }

    public enum DragCursor
    {
        Grab,
        Grabbing
    }

    public interface IDragMoveAble
    {
        bool dragable { get; set; }
        FrameworkElement DragControl { get; }
    }

    public delegate void ActivateHandler(WeldalioWindow window, object sender, EventArgs e);

    public delegate void CloseHandler(WeldalioWindow window);

    /// <summary>
    /// Set handled to true to stop further processing of the window message.
    /// </summary>
    public delegate IntPtr WindowProc(WeldalioWindow window, IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

    /// <summary>
    /// The application's framed window: no system frame, a WindowChrome that keeps resizing, and a
    /// caption bar (logo, title, minimize/maximize/close) above the content. Content set on the
    /// window (in XAML or code) lands in <see cref="Child"/> under the caption bar. Every window is
    /// registered with <see cref="WindowsControlCenter"/> while it is open, so theme changes reach it.
    /// </summary>
    public class WeldalioWindow : Window
    {
        private readonly DockPanel frame = new DockPanel { LastChildFill = true };
        private readonly Grid root = new Grid();
        private readonly Border layer = new Border { Visibility = Visibility.Collapsed, Background = new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0)) };

        /// <param name="is_need_resize_border">the window can be resized at its edges</param>
        /// <param name="need_aero">the window shows the blurred, translucent backdrop</param>
        /// <param name="needMinimizeButton">false hides the caption bar's minimize button</param>
        /// <param name="needMaximizeButton">false hides the caption bar's maximize button</param>
        /// <param name="title">the window's title, when given</param>
        /// <param name="enableTransparent">the window draws with per-pixel transparency</param>
        /// <param name="topmost">the window stays above other windows</param>
        /// <param name="autoSizeToContent">the window takes the size of its content</param>
        /// <param name="shrink_title">the caption bar is the low one (20) of the small tool windows</param>
        public WeldalioWindow(bool is_need_resize_border = false, bool need_aero = false, bool needMinimizeButton = true,
            bool needMaximizeButton = true, string title = null, bool enableTransparent = false, bool topmost = false, bool autoSizeToContent = false,
            bool shrink_title = false)
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = enableTransparent;
            Topmost = topmost;
            if (autoSizeToContent)
            {
                SizeToContent = SizeToContent.WidthAndHeight;
            }
            if (title != null)
            {
                Title = title;
            }
            BorderThickness = new Thickness(1);
            ResizeMode = is_need_resize_border ? ResizeMode.CanResize : ResizeMode.NoResize;
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                ResizeBorderThickness = new Thickness(is_need_resize_border ? 6 : 0),
                UseAeroCaptionButtons = false,
            });
            if (need_aero)
            {
                SourceInitialized += (sender, e) => EnableAero();
            }
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.SetForegroundKey(BrushKeys.C2);

            CaptionBar = new WindowCaptionBar { IsDragMove = true };
            // The caption shows the window's Title until SetTitleContent gives it other content.
            CaptionBar.Title.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding(nameof(Title)) { Source = this });
            DockPanel.SetDock(CaptionBar, Dock.Top);
            frame.Children.Add(CaptionBar);
            if (shrink_title)
            {
                CaptionBar.Height = 20;
            }
            if (!needMinimizeButton)
            {
                HideMInBtn();
            }
            if (!needMaximizeButton)
            {
                HideMaxBtn();
            }
            frame.Children.Add(Child);
            root.Children.Add(frame);
            root.Children.Add(layer);
            Content = root;

            Loaded += (sender, e) => WindowsControlCenter.Instance.AddWindow(this);
            Closed += (sender, e) => WindowsControlCenter.Instance.RemoveWindow(this);
            PreviewKeyDown += OnPreviewKeyDown;
            Closing += (sender, e) => e.Cancel |= !Enable_close_window;
            SourceInitialized += (sender, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(HookProc);
        }

        /// <summary>
        /// Content given to the window goes under the caption bar; the frame itself stays the
        /// window's content.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (ReferenceEquals(newContent, root))
            {
                return;
            }
            Content = root;
            Child.Children.Clear();
            if (newContent != null)
            {
                Child.Children.Add(newContent as UIElement ?? new ContentPresenter { Content = newContent });
            }
        }

        /// <summary>
        /// The window that holds the element, when that window is a WeldalioWindow; else null.
        /// </summary>
        public static WeldalioWindow GetParentWindow(DependencyObject dependencyObject)
        {
            return dependencyObject == null ? null : GetWindow(dependencyObject) as WeldalioWindow;
        }

        /// <summary>
        /// Hook for raw window messages, shared by every WeldalioWindow.
        /// </summary>
        public static WindowProc CustomWindowProc { get; set; }

        private IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == Weldalio.Sdk.CopyData.WM_COPYDATA && (func_handle != null || FuncHandle != null))
            {
                // wParam is the sending window; the record is read before the sender frees it.
                var data = Weldalio.Sdk.CopyData.Read(lParam);
                func_handle?.Invoke(wParam.ToInt32(), (int)data.dwData, data);
                FuncHandle?.Invoke(wParam.ToInt32(), (int)data.dwData, data);
                handled = true;
                return IntPtr.Zero;
            }
            return CustomWindowProc?.Invoke(this, hwnd, msg, wParam, lParam, ref handled) ?? IntPtr.Zero;
        }

        /// <summary>
        /// The one handler of the WM_COPYDATA messages that this window receives (a sign-in box sets it).
        /// </summary>
        public Weldalio.Sdk.handle_copydata_function func_handle;

        /// <summary>
        /// Raised for each WM_COPYDATA message that this window receives.
        /// </summary>
        public event Weldalio.Sdk.handle_copydata_function FuncHandle;

        public WindowCaptionBar CaptionBar { get; }

        /// <summary>
        /// The panel under the caption bar that holds the window's content.
        /// </summary>
        public DockPanel Child { get; } = new DockPanel { LastChildFill = true };

        public string title = string.Empty;

        public SystemButton MinimizeButton => CaptionBar.SystemButtons.MinimizeButton;

        public SystemButton MaximizeButton => CaptionBar.SystemButtons.MaximizeButton;

        public SystemButton CloseButton => CaptionBar.SystemButtons.CloseButton;

        public void SetTitleContent(object content)
        {
            title = content as string ?? title;
            CaptionBar.SetContent(content);
        }

        public void SetTitleContentByKey(string content_key)
        {
            CaptionBar.SetContentByKey(content_key);
        }

        public void HideCaptionBar() => CaptionBar.Visibility = Visibility.Collapsed;

        public void HideLogoImage()
        {
            if (CaptionBar.logo_image_box != null)
            {
                CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            }
        }

        public void HideMaxBtn() => MaximizeButton.Visibility = Visibility.Collapsed;

        public void HideMInBtn() => MinimizeButton.Visibility = Visibility.Collapsed;

        public void HideMaxAndMinBtn()
        {
            HideMaxBtn();
            HideMInBtn();
        }

        public void SetShowInTaskbar(bool show) => ShowInTaskbar = show;

        /// <summary>
        /// Keeps the element clickable where it lies inside the window chrome's caption area.
        /// </summary>
        public static void SetCanHitInTitle(IInputElement element) => WindowChrome.SetIsHitTestVisibleInChrome(element, true);

        public void ExchangeState()
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        public void CenterScreen()
        {
            Left = (SystemParameters.WorkArea.Width - ActualOrDesired(ActualWidth, Width)) / 2 + SystemParameters.WorkArea.Left;
            Top = (SystemParameters.WorkArea.Height - ActualOrDesired(ActualHeight, Height)) / 2 + SystemParameters.WorkArea.Top;
        }

        private static double ActualOrDesired(double actual, double desired) => actual > 0 ? actual : (double.IsNaN(desired) ? 0 : desired);

        /// <summary>
        /// Keeps the window inside the work area of the screen.
        /// </summary>
        public void LimitWindowSize()
        {
            MaxWidth = SystemParameters.WorkArea.Width;
            MaxHeight = SystemParameters.WorkArea.Height;
        }

        /// <summary>
        /// Shows the window with the primary screen as its area: centred there when it has no owner.
        /// </summary>
        public void ShowPrimaryCompatible()
        {
            if (Owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                CenterScreen();
            }
            Show();
        }

        public void ShowWithNoFocus()
        {
            ShowActivated = false;
            Show();
        }

        /// <summary>
        /// Shows the window modally while a dark layer covers its owner.
        /// </summary>
        public bool? ShowDialogWithLayer()
        {
            var owner = Owner as WeldalioWindow;
            if (owner != null)
            {
                owner.layer.Visibility = Visibility.Visible;
            }
            try
            {
                return ShowDialog();
            }
            finally
            {
                if (owner != null)
                {
                    owner.layer.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Hides the window and the layer over its owner.
        /// </summary>
        public void HideLayer()
        {
            if (Owner is WeldalioWindow owner)
            {
                owner.layer.Visibility = Visibility.Collapsed;
            }
            Hide();
        }

        #region Escape and closing

        /// <summary>
        /// Escape closes the window, or raises EscCloseWindowEvent instead when it has handlers.
        /// </summary>
        public bool CanEscapeClose { get; set; }

        public EventHandler EscCloseWindowEvent;

        public void EnableEscapeQuit() => CanEscapeClose = true;

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (CanEscapeClose)
            {
                HandleEscape(sender, e);
            }
        }

        /// <summary>
        /// Closes the window on Escape (or raises EscCloseWindowEvent); windows that always close
        /// on Escape add it to their PreviewKeyDown.
        /// </summary>
        public void HandleEscape(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                return;
            }
            e.Handled = true;
            if (EscCloseWindowEvent != null)
            {
                EscCloseWindowEvent(this, EventArgs.Empty);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// False while closing is refused (see UnEnableClosing).
        /// </summary>
        public bool Enable_close_window = true;

        public void UnEnableClosing() => Enable_close_window = false;

        #endregion

        #region Dragging

        public void EnableDragging(bool enable = true)
        {
            MouseLeftButtonDown -= HandleMouseDown;
            if (enable)
            {
                MouseLeftButtonDown += HandleMouseDown;
            }
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        #endregion

        #region Focus

        public bool isHasFocusdTextBox;

        public bool isHasFocusdRichTextBox;

        public bool HasFocusedTextbox() => FocusManager.GetFocusedElement(this) is TextBox;

        public bool HasFocusedRichTextbox() => FocusManager.GetFocusedElement(this) is RichTextBox;

        #endregion

        public int GetWin32Handle() => (int)new WindowInteropHelper(this).Handle;

        public IEnumerable<T> FindLogicChildren<T>() where T : class => WindowsControlCenter.find_logic_children<T>(this);

        /// <summary>
        /// Disposes every IDisposable element in the logical tree under the element.
        /// </summary>
        public static void DisposeAllInWidget(DependencyObject element)
        {
            foreach (var item in WindowsControlCenter.find_logic_children<IDisposable>(element).ToList())
            {
                item.Dispose();
            }
        }

        #region Animations and backdrop

        /// <summary>
        /// The storyboard of the last registered show animation; it runs each time the window loads.
        /// </summary>
        public Storyboard storyboard { get; private set; }

        public void registe_opacity_animation(double seconds, bool from_zero)
        {
            var animation = new DoubleAnimation(from_zero ? 0 : Opacity, 1, TimeSpan.FromSeconds(seconds));
            Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));
            RegisterStoryboard(animation);
        }

        /// <summary>
        /// Fades the opacity mask in over the given milliseconds after the given delay.
        /// </summary>
        public void regist_gradually_flow_in(LinearGradientBrush mask, int milliseconds, int delay)
        {
            mask.GradientStops.Add(new GradientStop(Colors.Black, 0));
            mask.GradientStops.Add(new GradientStop(Colors.Transparent, 0));
            OpacityMask = mask;
            var animation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(milliseconds)) { BeginTime = TimeSpan.FromMilliseconds(delay) };
            Storyboard.SetTargetProperty(animation, new PropertyPath("OpacityMask.GradientStops[1].Offset"));
            RegisterStoryboard(animation);
        }

        private void RegisterStoryboard(Timeline animation)
        {
            storyboard = new Storyboard();
            Storyboard.SetTarget(animation, this);
            storyboard.Children.Add(animation);
            var board = storyboard;
            Loaded += (sender, e) => board.Begin();
        }

        /// <summary>
        /// Blurs what lies behind the window and makes its background translucent.
        /// </summary>
        public void EnableAero()
        {
            WeldalioFullWindow.EnableBlur(this);
            this.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
        }

        public void DisableEaro()
        {
            WeldalioFullWindow.SetAccentState(this, WeldalioFullWindow.AccentState.ACCENT_DISABLED);
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
        }

        #endregion

        #region Window events

        public delegate void PageChangedEventHandler(object sender, EventArgs e);

        public event PageChangedEventHandler LastSecuritiesChanged;

        public event PageChangedEventHandler MultiStockCountChanged;

        public event PageChangedEventHandler MultiStockPeriodChanged;

        /// <summary>
        /// Kinds of window-wide events; the names the callers raise with are grouped onto the
        /// three window events.
        /// </summary>
        public enum RaseEventType
        {
            SecurityChanged,
            LastSecuritesChanged,
            LastSecurities,
            LastSecuritySet,
            ListChanged,
            MultiStockCountChanged,
            MultiStockCountChange,
            MutiStockCountChange,
            CountChange,
            MultiStockPeriodChanged,
            MutiStockPeriodChange,
            OnMaximizeWindow,
            WeldalioClosing,
            PageChange,
            CrossChange,
            RaiseSecurityCaches,
            icon_stocklist_seletedchanged,
            icon_stocklist_last,
            // The tables' name for the last securities' change (the same event).
            LastChange = LastSecuritesChanged,
            // The paint grid's multi-stock menu's names: the list the multi-stock page shows, and its grid size
            // (the same events).
            ShowLastPage = LastSecurities,
            ToMultiStockCountPage = MultiStockCountChanged,
        }

        public void WeldalioRaiseEvent(RaseEventType type, EventArgs args)
        {
            switch (type)
            {
                case RaseEventType.LastSecuritesChanged:
                case RaseEventType.LastSecurities:
                case RaseEventType.LastSecuritySet:
                case RaseEventType.ListChanged:
                    LastSecuritiesChanged?.Invoke(this, args);
                    break;
                case RaseEventType.MultiStockCountChanged:
                case RaseEventType.MultiStockCountChange:
                case RaseEventType.MutiStockCountChange:
                case RaseEventType.CountChange:
                    MultiStockCountChanged?.Invoke(this, args);
                    break;
                case RaseEventType.MultiStockPeriodChanged:
                case RaseEventType.MutiStockPeriodChange:
                    MultiStockPeriodChanged?.Invoke(this, args);
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
