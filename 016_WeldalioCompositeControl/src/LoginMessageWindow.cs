/*
 * Builds a borderless message window with an icon on the left and a text column beside it. The
 * column holds a 15pt message and, when given, a dimmer 11pt second message. button_dock is an
 * empty row along the bottom right that callers can fill through the public field. The panels are
 * public fields, so callers can change the layout after construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public class LoginMessageWindow : WeldalioWindow
    {
        public DockPanel dock_panel = new DockPanel();
        public DockPanel body_dock_panel = new DockPanel();
        public StackPanel text_dock_panel = new StackPanel() { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Top };
        public TextBlock message_textblock = new TextBlock() { FontSize = 15.0, TextWrapping = TextWrapping.Wrap, Padding = new Thickness(0, 0, 24, 5) };
        public TextBlock message_textblock2 = new TextBlock() { FontSize = 11.0, TextWrapping = TextWrapping.Wrap, Opacity = 0.5 };
        public DockPanel button_dock = new DockPanel() { Margin = new Thickness(0, 0, 16, 16), HorizontalAlignment = HorizontalAlignment.Right };
        WeldalioIconConst image; 
        /// <summary>
        /// Icon returns the image created in the constructor. The constructor assigns image before
        /// anything reads Icon.
        /// </summary>
        public WeldalioIconConst Icon
        {
            get
            {
                return image;
            }
        }

        /// <summary>
        /// The two false arguments go to WeldalioWindow's constructor unchanged.
        /// </summary>
        public LoginMessageWindow(string message, string picKey, string shortMessage = "") : base(false, false)
        {
            // WindowStyle.None removes the system title bar and border.
            WindowStyle = WindowStyle.None;
            this.Content = dock_panel;
            // The outer panel is inset 36 on the left and 24 on top. Right-side spacing comes from
            // the text padding (24) and the button row margin (16).
            dock_panel.Margin = new Thickness(36, 24, 0, 0);
            this.message_textblock.Text = message;
            string path = AppDomain.CurrentDomain.BaseDirectory;
            this.image = new WeldalioIconConst(picKey)
            {
                Margin = new Thickness(0, 0, 15, 0),
                Height = 40,
                Width = 40
            };
            Icon.Width = 40;
            // With Stretch.None, the icon is drawn at its natural size inside the 40 by 40 box.
            Icon.Stretch = Stretch.None;
            DockPanel.SetDock(this.Icon, Dock.Left);
            this.Icon.VerticalAlignment = VerticalAlignment.Top;
            this.body_dock_panel.Children.Add(this.Icon);
            DockPanel.SetDock(this.text_dock_panel, Dock.Right);
            this.body_dock_panel.Children.Add(this.text_dock_panel);
            // As the last child, the text column fills the space beside the icon even though it is
            // docked right.
            this.body_dock_panel.LastChildFill = true;
            this.text_dock_panel.Children.Add(this.message_textblock);
            // The second line is added only when there is text for it, so no empty 11pt line takes
            // up room.
            if (!string.IsNullOrEmpty(shortMessage))
            {
                this.message_textblock2.Text = shortMessage;
                this.text_dock_panel.Children.Add(this.message_textblock2);
            }
            // The button row is added first and docked bottom, so it sits at the very bottom. The
            // body, added last, fills the remaining space above it.
            this.dock_panel.AddChild(this.button_dock, Dock.Bottom);
            DockPanel.SetDock(this.body_dock_panel, Dock.Bottom);
            this.dock_panel.Children.Add(this.body_dock_panel);
            this.SetShowInTaskbar(false);
        }
    }
}
