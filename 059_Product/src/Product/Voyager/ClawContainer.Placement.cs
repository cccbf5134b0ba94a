using System;
using System.Windows;

namespace Product.Voyager
{
    public partial class ClawContainer
    {
        private const int WM_MOVE = 0x0003;
        private const int WM_SIZE = 0x0005;
        private const int WM_WINDOWPOSCHANGED = 0x0047;

        /// <summary>
        /// The host follows the panel's size, and the embedded window fills the host.
        /// </summary>
        private void OnContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_containerHwnd == IntPtr.Zero || !_embedContainer.IsVisible) return;
            UpdateContainerBounds();
            SyncChildSize();
        }

        /// <summary>
        /// A layout pass can move the panel without resizing it: the host is moved when the panel's
        /// place in the main window changed since the last time.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (_containerHwnd == IntPtr.Zero || !_embedContainer.IsVisible) return;
            if (PresentationSource.FromVisual(_embedContainer) == null) return;
            var pos = _embedContainer.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
            int x = (int)pos.X;
            int y = (int)pos.Y;
            if (_hasLastContainerPos && x == _lastContainerX && y == _lastContainerY) return;
            _lastContainerX = x;
            _lastContainerY = y;
            _hasLastContainerPos = true;
            UpdateContainerBounds();
        }

        /// <summary>
        /// The host window is shown with the panel and hidden with it.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_containerHwnd == IntPtr.Zero || _childHwnd == IntPtr.Zero) return;
            if ((bool)e.NewValue)
            {
                UpdateContainerBounds();
                ClawHelper.ShowHwnd(_containerHwnd);
                ForceContainerResize();
            }
            else
            {
                ClawHelper.HideHwnd(_containerHwnd);
            }
        }

        /// <summary>
        /// The embedded window was shown or hidden by its own program: shown again, it is sized to the
        /// host once more.
        /// </summary>
        private void OnVisibilityChanged(bool visible)
        {
            if (!visible) return;
            Dispatcher.BeginInvoke(new Action(ForceContainerResize));
        }

        /// <summary>
        /// The main window's moves and resizes move the host with the panel.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if ((msg == WM_MOVE || msg == WM_SIZE || msg == WM_WINDOWPOSCHANGED) && _containerHwnd != IntPtr.Zero)
            {
                _hasLastContainerPos = false;
                OnLayoutUpdated(null, EventArgs.Empty);
            }
            return IntPtr.Zero;
        }
    }
}
