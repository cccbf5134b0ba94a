/*
 * Builds a borderless window that is kept out of the taskbar. It shows a 40-pixel icon beside a
 * wrapped message, an optional smaller and dimmer second line, and an empty right-aligned button
 * strip along the bottom. The panels and text blocks are exposed as read-only properties, so
 * callers can add buttons to ButtonDpn or change text after construction.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 登录多窗口
    /// </summary>
    public class LoginMessageWindow : WeldalioWindow
    {
        public StackPanel TextSpn { get; }
        public DockPanel MainDpn { get; }
        public DockPanel ButtonDpn { get; }
        public WeldalioIconConst Image { get; }
        public DockPanel BodyDpn { get; }
        public TextBlock MessageTbk { get; }
        public TextBlock MessageTbk2 { get; }

        public LoginMessageWindow(string message, string picKey, string shortMessage = "") : base(false, false)
        {
            TextSpn = new StackPanel() { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Top };
            MainDpn = new DockPanel();
            ButtonDpn = new DockPanel() { Margin = new Thickness(0, 0, 16, 16), HorizontalAlignment = HorizontalAlignment.Right };
            BodyDpn = new DockPanel();
            MessageTbk = new TextBlock() { FontSize = 15, TextWrapping = TextWrapping.Wrap, Padding = new Thickness(0, 0, 24, 5) };
            MessageTbk2 = new TextBlock() { FontSize = 11, TextWrapping = TextWrapping.Wrap, Opacity = 0.5 };

            WindowStyle = WindowStyle.None;
            Content = MainDpn;

            MainDpn.Margin = new Thickness(36, 24, 0, 0);
            //登录窗口显示的Message
            MessageTbk.Text = message;
            //登录窗口关闭的icon
            Image = new WeldalioIconConst(picKey)
            {
                Margin = new Thickness(0, 0, 15, 0),
                Height = 40,
                Width = 40,
                Stretch = Stretch.None,
                VerticalAlignment = VerticalAlignment.Top
            };
            BodyDpn.AddChild(Image, Dock.Left);
            BodyDpn.AddChild(TextSpn, Dock.Right);
            // With LastChildFill on, TextSpn is the last child added and takes the width left over
            // beside the icon.
            BodyDpn.LastChildFill = true;

            TextSpn.Children.Add(MessageTbk);
            // MessageTbk2 is always created, but it joins the layout only when shortMessage is
            // non-empty.
            if (!string.IsNullOrEmpty(shortMessage))
            {
                MessageTbk2.Text = shortMessage;
                TextSpn.Children.Add(MessageTbk2);
            }
            // Order matters here. ButtonDpn is added first and claims the bottom edge. BodyDpn is
            // the last child, so under DockPanel's default LastChildFill it fills the remaining
            // space.
            MainDpn.AddChild(ButtonDpn, Dock.Bottom);
            MainDpn.AddChild(BodyDpn, Dock.Bottom);

            ShowInTaskbar = false;
        }
    }
}
