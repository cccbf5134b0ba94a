/*
 * Embeds an external native window, whose handle is supplied through SetActiveWindow, inside this
 * WPF element by making it a borderless child and reparenting it under the host's HWND.
 * BuildWindowCore does the first reparenting, so the handle must be set before the element is
 * built. show_window and hide_window then toggle visibility and element height. While hidden, the
 * host's private layout handler is detached and position changes are ignored. When the
 * application's main window closes without being cancelled, the child is asked to close.
 */
using Weldalio.UI;
using Weldalio.UI.Theming;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Product.Voyager
{
    public class TradeClientHost : HwndHost
    {
        private const int GWL_STYLE = (-16);
        private const int WS_CHILD = 0x40000000;
        private const int WS_BORDER = 0x800000; //边框 
        private const int WM_CLOSE = 16; //关闭消息
        private const int SW_SHOW = 5;
        /// <summary>
        /// Host HWND recorded in BuildWindowCore; show_window reparents to it again.
        /// </summary>
        private IntPtr parent_window;
        private IntPtr active_window;
        private IntPtr old_parent_window; //原来的父句柄  
        private bool isShow;
        /// <summary>
        /// True while the HwndHost layout handler is detached; show_window and hide_window check it
        /// so each transition adds or removes the handler once.
        /// </summary>
        private bool isRemoveLayoutHandle;
        /// <summary>
        /// Delegate taken from HwndHost's private field and cached so it can be subscribed again
        /// later.
        /// </summary>
        private EventHandler LayoutPosHandler;

        public IntPtr GetActiveWindow()
        {
            return active_window;
        }

        public void SetActiveWindow(IntPtr hwnd)
        {
            this.active_window = hwnd;
        }

        public void show_window(IntPtr hwnd, double height)
        {
            if (isRemoveLayoutHandle)
            {
                AddLayoutUpdated();
            }
            // NaN lets layout size the element again after hide_window set the height to 0.
            Height = float.NaN;
            isShow = true;
            Focus();
            active_window = hwnd;
            int wndStyle = WinApi.GetWindowLong(active_window, GWL_STYLE);
            // The OR sets the child flag and the AND mask clears the border bit, so a style of
            // 0x00800000 becomes 0x40000000.
            WinApi.SetWindowLong(active_window, GWL_STYLE, (wndStyle | WS_CHILD) & (~WS_BORDER));

            old_parent_window = WinApi.SetParent(active_window, parent_window);

            if (Visibility != Visibility.Visible)
            {
                Visibility = Visibility.Visible;
                WinApi.ShowWindow(hwnd, SW_SHOW);
            }

            if(Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
            }
        }

        public void hide_window(IntPtr hwnd)
        {
            if (!isRemoveLayoutHandle)
            {
                RemoveLayoutUpdated();
            }
            isShow = false;
            int wndStyle = WinApi.GetWindowLong(active_window, GWL_STYLE);
            WinApi.ShowWindow(hwnd, (int)WinApi.enShowState.SW_HIDE);
            MinHeight = 0;
            Height = 0;
        }

        internal void RemoveLayoutUpdated()
        {
            if (LayoutPosHandler == null)
            {
                // Reads a non-public HwndHost field by name; if it is not found, nothing is
                // detached and isRemoveLayoutHandle stays false.
                System.Reflection.FieldInfo info = typeof(System.Windows.Interop.HwndHost).GetField("_handlerLayoutUpdated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (info != null)
                {
                    object obj = info.GetValue(this);
                    if (obj != null)
                        LayoutPosHandler = obj as EventHandler;
                }
            }

            if (LayoutPosHandler != null)
            {
                this.LayoutUpdated -= LayoutPosHandler;
                isRemoveLayoutHandle = true;
            }
        }

        internal void AddLayoutUpdated()
        {
            if (LayoutPosHandler != null)
            {
                this.LayoutUpdated += LayoutPosHandler;
                isRemoveLayoutHandle = false;
            }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            dpi_X = Weldalio.Util.OS.dpi_scale;
            // A main window must exist when the host is built.
            Application.Current.MainWindow.Closing += OnMainWindowClosing;
            //去除由DllImport引入的DLL窗口的标囿
            int wndStyle = WinApi.GetWindowLong(active_window, GWL_STYLE);
            WinApi.SetWindowLong(active_window, GWL_STYLE, (wndStyle | WS_CHILD) & (~WS_BORDER));
            old_parent_window = WinApi.SetParent(active_window, hwndParent.Handle);
            parent_window = hwndParent.Handle;
            return new HandleRef(this, active_window);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
        }


        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            if (e.Cancel == true) { return; }
            if (!WinApi.IsWindow(active_window))
            { return; }
            if (WinApi.IsWindow(this.active_window))
            {
                int result = 0;
                // Waits at most 100 ms and gives up on a window that is not responding, so closing
                // the main window is not held up.
                WinApi.SendMessageTimeoutA(this.active_window.ToInt32(), WM_CLOSE, 0, 0, (int)WinApi.SMTO.ABORTIFHUNG, 100, out result);
            }

        }


        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            // While hidden, skipping the base call keeps the child from being moved or resized to
            // the zero-height bounds.
            if (isShow)
            {
                base.OnWindowPositionChanged(rcBoundingBox);
            }
        }

        /// <summary>
        /// Set from the OS DPI scale when the window is built; 1 until then.
        /// </summary>
        public double dpi_X = 1;

    }
}
