/*
 * Groups minimize, maximize and close buttons in a horizontal row and wires their clicks to the
 * TradeWindow that hosts the group. The host is found lazily through parent_window, because at
 * construction time the control is not yet in any window. Every handler skips its work while no
 * TradeWindow is found. When the maximize button loads, it subscribes to the window's StateChanged
 * event so its icon follows the maximized state.
 */
using Weldalio.CompositeControl;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    public class FlightSystemButtonGroup : UserControl
    {
        public readonly StackPanel panel;
        public FlightSystemButton MinimizeButton;
        public FlightSystemButton MaximizeButton;
        public FlightSystemButton CloseButton;
        /// <summary>
        /// Caches the host window; it is cleared after closing so that the next lookup resolves the
        /// window again.
        /// </summary>
        TradeWindow _parent_window;
        /// <summary>
        /// When true, clicking the close button does nothing.
        /// </summary>
        private bool _closeModule=false;

        public FlightSystemButtonGroup()
        {
            MinimizeButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.Minimize };
            MaximizeButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.Maximize };
            CloseButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.Close };
            // Handlers are attached as soon as the buttons exist, before they go into the panel;
            // the initializers have already set ButtonType, so each button already has its icon.
            this.as_parent_window_group();
            panel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal, Children = { MinimizeButton, MaximizeButton, CloseButton }
            };
            this.Content = panel;
        }

        TradeWindow parent_window
        {
            get
            {
                // Stays null, and is retried on each access, while the group has no window or its
                // window is not a TradeWindow.
                if ((_parent_window == null))
                {
                    _parent_window = Window.GetWindow(this) as TradeWindow;
                }
                return _parent_window;
            }
        }

        public bool CloseModule
        {
            get { return _closeModule; }
            set { _closeModule = value; }
        }


        public void as_parent_window_group()
        {
            this.MinimizeButton.Click += (sender, e) =>
            {
                if (parent_window != null)
                {
                    // Toggles the state: a minimized window goes back to Normal and any other
                    // state goes to Minimized, so a maximized window ends up Normal after two
                    // clicks.
                    if (parent_window.WindowState != WindowState.Minimized)
                    {
                        parent_window.WindowState = WindowState.Minimized;
                    }
                    else
                    {
                        parent_window.WindowState = WindowState.Normal;
                    }
                }
            };
            this.MaximizeButton.Loaded += (sender, e) =>
            {
                if (parent_window != null)
                {
                    parent_window.StateChanged += on_parent_window_state_changed;
                    // Runs once right away, with the group as sender, so the icon matches the
                    // window's current state. Window.GetWindow maps the group to its window; on
                    // later StateChanged calls the sender is the window itself, which maps to
                    // itself.
                    on_parent_window_state_changed(this, null);
                }
            };
            this.MaximizeButton.Click += (sender, e) =>
            {
                if (parent_window != null)
                {
                    parent_window.ExchangeState();
                }
            };
            this.CloseButton.Click += (sender, e) =>
            {
                if (_closeModule == false)
                {
                    if (parent_window != null)
                    {
                        parent_window.IsCloseButtonOver = true;

                        parent_window.Owner?.Focus();
                        //防止模态子窗口关闭会导致父窗口激活，主程序下到后台。

                        parent_window.Close();
                        _parent_window = null;
                    }
                }
            };
        }

        void on_parent_window_state_changed(object sender, EventArgs e)
        {
            // Maximized shows the restore icon, while Normal and Minimized show the maximize icon;
            // each call builds a new icon through SetContentIcon.
            if (Window.GetWindow(sender as DependencyObject).WindowState == WindowState.Maximized)
            {
                this.MaximizeButton.SetContentIcon(FlightSystemButton.RestoreIconKey);
            }
            else
            {
                this.MaximizeButton.SetContentIcon(FlightSystemButton.MaximizeIconKey);
            }
        }
    }
}
