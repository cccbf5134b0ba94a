/*
 * Provides a borderless WPF window base that can join the Win32 clipboard viewer chain and turn on
 * a blurred background through SetWindowCompositionAttribute. The constructor removes the standard
 * frame and subscribes HandleSourceInitialized, because the message hook and clipboard calls need
 * the native handle, which exists only from that point. Only the application's main window joins
 * the chain; WpfWindowPreProc then relays chain messages to nextHwnd, and a Closed handler takes
 * the window back out. Caption-bar members read the template part "title_bar", so they work only
 * after the template is applied.
 */
using Weldalio.UI.Theming;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;

namespace Weldalio.UI.Controls
{
    #region windows: modern style of WeldalioFullWindow, as Window
    public class WeldalioFullWindow : Window
    {
        #region properties

        public bool has_show_layer = false;

        /// <summary>
        /// Marshal.StructureToPtr writes this to unmanaged memory, so field order and types define
        /// the native layout that WCA_ACCENT_POLICY reads.
        /// </summary>
        internal struct AccentPolicy
        {
            public AccentState AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }
        /// <summary>
        /// Values are numbered from 0 and passed as those integers, so reordering them changes what
        /// is sent.
        /// </summary>
        internal enum AccentState
        {
            ACCENT_DISABLED = 0,
            ACCENT_ENABLE_GRADIENT,
            ACCENT_ENABLE_TRANSPARENTGRADIENT,
            ACCENT_ENABLE_BLURBEHIND,
            ACCENT_INVALID_STATE
        }

        internal struct POINT
        {
            internal int x;
            internal int y;
        }

        internal struct MINMAXINFO
        {
            internal POINT ptReserved;
            internal POINT ptMaxSize;
            internal POINT ptMaxPosition;
            internal POINT ptMinTrackSize;
            internal POINT ptMaxTrackSize;
        }

        static bool IsRdLoaded = false;

        /// <summary>
        /// Returns null when the hosting window is not a WeldalioFullWindow or there is none.
        /// </summary>
        public static WeldalioFullWindow GetParentWindow(DependencyObject dependencyObject)
        {
            var win = GetWindow(dependencyObject);
            var r = win as WeldalioFullWindow;
            return r;
        }


        public static string LogoResourceKey { get; set; }

        /// <summary>
        /// nextHwnd is the next clipboard viewer, set from SetClipboardViewer and updated on
        /// WM_CHANGECBCHAIN; zero means nothing is forwarded.
        /// </summary>
        public nint nextHwnd = new nint();
        public nint thisHwnd = new nint();
        public string title = string.Empty;

        #endregion

        #region constructor
        public WeldalioFullWindow(bool is_need_resize_border = false, bool need_aero = false)
        {
            KillFrame(is_need_resize_border);

            this.SourceInitialized += this.HandleSourceInitialized;
        }


        /// <summary>
        /// CaptionBar is null until the template is applied, so calling this or the button
        /// properties earlier throws NullReferenceException.
        /// </summary>
        public void SetTitleContentByKey(string content_key)
        {
            this.CaptionBar.SetContentByKey(content_key);
        }

        public void SetTitleContent(object content)
        {
            this.CaptionBar.SetContent(content);
        }

        public SystemButton CloseButton
        {
            get
            {
                return CaptionBar.SystemButtons.CloseButton;
            }
        }

        public SystemButton MaximizeButton
        {
            get
            {
                return CaptionBar.SystemButtons.MaximizeButton;
            }
        }

        public SystemButton MinimizeButton
        {
            get
            {
                return this.CaptionBar.SystemButtons.MinimizeButton;
            }
        }

        /// <summary>
        /// Any exception is swallowed, so if a step fails the steps before it stay applied and the
        /// caller is not told.
        /// </summary>
        public void EnableAero()
        {
            try
            {
                EnableBlur(this);
                this.WindowStyle = WindowStyle.None;
                this.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Turns the accent off and binds Background to the Transparent brush resource; failures
        /// are swallowed as in EnableAero.
        /// </summary>
        public void DisableEaro()
        {

            try
            {
                SetAccentState(this, AccentState.ACCENT_DISABLED);
                this.SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Every instance adds the hook, but only the main window registers as a viewer;
        /// SetClipboardViewer returns the previous first viewer, which becomes the next link.
        /// </summary>
        public void HandleSourceInitialized(object sender, EventArgs e)
        {
            var window_handle = new WindowInteropHelper(this).Handle;
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WpfWindowPreProc);
            if (this == Application.Current.MainWindow) //如果是主窗口
            {
                this.nextHwnd = Weldalio.UI.Theming.WinApi.SetClipboardViewer(window_handle);  //加入剪贴板列表
                this.thisHwnd = window_handle;
                // Removes the window from the chain by passing its successor to
                // ChangeClipboardChain, so the viewers after it stay linked.
                this.Closed += (object sender1, EventArgs e1) =>
                {
                    try
                    {
                        Weldalio.UI.Theming.WinApi.ChangeClipboardChain(this.thisHwnd, this.nextHwnd);  //退出后恢复原来状态
                    }
                    catch (Exception)
                    {
                    }
                };
            }

            this.InvalidateVisual();
        }

        /// <summary>
        /// Never sets handled and always returns zero, so WPF still processes every message after
        /// this hook.
        /// </summary>
        public IntPtr WpfWindowPreProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // The clipboard changed; the notice is passed on so later viewers see it too.
                case 0x0308: // WM_DRAWCLIPBOARD
                    if (this.nextHwnd != IntPtr.Zero)
                    {
                        Weldalio.UI.Theming.WinApi.SendMessage(this.nextHwnd, msg, wParam, lParam);
                    }
                    break;
                // wParam is the viewer leaving the chain and lParam its successor. If it is our
                // next link, link to the successor; otherwise pass the message along.
                case 0x030D: // WM_CHANGECBCHAIN
                    if (wParam == this.nextHwnd)
                    {
                        this.nextHwnd = lParam;
                    }
                    else if (this.nextHwnd != IntPtr.Zero)
                    {
                        Weldalio.UI.Theming.WinApi.SendMessage(this.nextHwnd, msg, wParam, lParam);
                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        public static WindowProc CustomWindowProc
        {
            get;
            set;
        }



        /// <summary>
        /// Each call adds another subscription, and DisableDragging removes one per call.
        /// </summary>
        public void EnableDragging()
        {
            this.MouseDown += this.HandleMouseDown;
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so both the event's button and the
            // live button state are checked.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        public void DisableDragging()
        {
            MouseDown -= HandleMouseDown;

        }

        /// <summary>
        /// Waits for Loaded, when the template part exists; the handler runs on every Loaded and
        /// collapses the bar again each time.
        /// </summary>
        public void HideCaptionBar()
        {
            Loaded += (sender, e) =>
            {
                CaptionBar.Visibility = Visibility.Collapsed;
            };
        }

        /// <summary>
        /// Filled lazily; while GetTemplateChild returns null nothing is cached, so later reads
        /// look the part up again.
        /// </summary>
        public WindowCaptionBar _CaptionBar;
        public WindowCaptionBar CaptionBar
        {
            get
            {
                if (_CaptionBar == null)
                {
                    _CaptionBar = this.GetTemplateChild("title_bar") as WindowCaptionBar;
                }
                return _CaptionBar;
            }
        }

        public void ExchangeState()
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Removes the standard frame and system resizing. If a WindowChrome is attached, it clears
        /// the glass frame and sets a 6-pixel resize border.
        /// </summary>
        public void KillFrame(bool is_need_resize_border = false)
        {
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            WindowChrome chrome = WindowChrome.GetWindowChrome(this);
            if (chrome != null)
            {
                if (is_need_resize_border)
                {
                    chrome.ResizeBorderThickness = new Thickness(6);
                }
                else
                {
                    chrome.ResizeBorderThickness = new Thickness(6);
                }
                chrome.GlassFrameThickness = new Thickness(0);
            }

        }

        public Popup keyboard_elf_popup { get; set; }

        public bool has_keyboard_elf = false;
        #endregion

        #region UI helper event
        public delegate void PageChangingEventHandler(object sender, EventArgs e);
        public delegate void PageChangedEventHandler(object sender, EventArgs e);
        public event PageChangedEventHandler LastSecuritiesChanged;
        public event PageChangedEventHandler MultiStockCountChanged;
        public event PageChangedEventHandler MultiStockPeriodChanged;


        #endregion






        /// <summary>
        /// Maps each type to its event; SecurityChanged and unknown values raise nothing, and an
        /// event with no subscribers is skipped.
        /// </summary>
        public void WeldalioRaiseEvent(RaseEventType type, EventArgs args)
        {
            switch (type)
            {
                case RaseEventType.SecurityChanged:
                    break;
                case RaseEventType.LastSecuritesChanged:
                    this.LastSecuritiesChanged?.Invoke(this, args);
                    break;
                case RaseEventType.MultiStockCountChanged:
                    this.MultiStockCountChanged?.Invoke(this, args);
                    break;
                case RaseEventType.MultiStockPeriodChanged:
                    this.MultiStockPeriodChanged?.Invoke(this, args);
                    break;
                default:
                    break;
            }
        }



        public enum RaseEventType
        {
            LastSecuritesChanged,
            MultiStockCountChanged,
            MultiStockPeriodChanged,
            SecurityChanged
        }

        #region helper function


        /// <summary>
        /// The handle is zero until the native window exists, and it is narrowed from nint to int.
        /// </summary>
        public int GetWin32Handle() => (int)(new WindowInteropHelper(this).Handle);

        /// <summary>
        /// Copies a blur-behind AccentPolicy into newly allocated unmanaged memory, passes the
        /// pointer and size to SetWindowCompositionAttribute, then frees it. The struct holds no
        /// references, so nothing else needs releasing.
        /// </summary>
        internal static void EnableBlur(Window win)
        {
            var windowHelper = new WindowInteropHelper(win);

            var accent = new AccentPolicy();
            accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;

            var accentStructSize = Marshal.SizeOf(accent);

            var accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);

            var data = new WinApi.WindowCompositionAttributeData();
            data.Attribute = WinApi.WindowCompositionAttribute.WCA_ACCENT_POLICY;
            data.SizeOfData = accentStructSize;
            data.Data = accentPtr;

            WinApi.SetWindowCompositionAttribute(windowHelper.Handle, ref data);

            Marshal.FreeHGlobal(accentPtr);
        }

        /// <summary>
        /// Same steps as EnableBlur, but the caller chooses the accent state; ACCENT_DISABLED turns
        /// the effect off.
        /// </summary>
        internal static void SetAccentState(Window win, AccentState accentStatus)
        {
            var windowHelper = new WindowInteropHelper(win);

            var accent = new AccentPolicy();
            accent.AccentState = accentStatus;

            var accentStructSize = Marshal.SizeOf(accent);

            var accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);

            var data = new WinApi.WindowCompositionAttributeData();
            data.Attribute = WinApi.WindowCompositionAttribute.WCA_ACCENT_POLICY;
            data.SizeOfData = accentStructSize;
            data.Data = accentPtr;

            WinApi.SetWindowCompositionAttribute(windowHelper.Handle, ref data);

            Marshal.FreeHGlobal(accentPtr);
        }
        #endregion
    }
    #endregion
}
