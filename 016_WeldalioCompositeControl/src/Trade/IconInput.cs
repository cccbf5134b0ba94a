/*
 * Wraps a given input control in a DockPanel, with an optional icon label on the left (header) and
 * right (tail). It clears the input's border and highlights the header icon while the input has
 * keyboard focus. RepaintByImageKey builds the labels from image keys and hands them to Repaint,
 * which does the layout and replaces Content. The parameterless constructor leaves Content empty
 * until one of these methods is called.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl.Trade
{
    /// <summary>
    /// 带ICON图标的输入框
    /// </summary>
    public class IconInput : UserControl
    {
        /// <summary>
        /// Header and Tail persist across calls. RepaintByImageKey replaces them only when it is
        /// given a non-empty key, so a later call with an empty key reuses the earlier element.
        /// </summary>
        public UIElement Header;
        public UIElement Tail;
        WeldalioIcon HeaderIcon;


        public IconInput()
        {
        }

        public IconInput(Control input, string headerImageKey = "", string tailImageKey = "")
        {
            RepaintByImageKey(input, headerImageKey, tailImageKey);
        }

        /// <summary>
        /// A write-only property forwarded to HeaderIcon.IsForceHover. It has no effect when no
        /// header icon was built, for example when Repaint is called with a custom header element.
        /// </summary>
        public bool IsHeaderHover
        {
            set
            {
                if (HeaderIcon != null)
                    HeaderIcon.IsForceHover = value;
            }
        }

        /// <summary>
        /// 装饰控件
        /// </summary>
        public void RepaintByImageKey(Control input, string headerImageKey = "", string tailImageKey = "")
        {
            if (!string.IsNullOrEmpty(headerImageKey))
            {
                // The two brush keys are passed to WeldalioIcon as given; HeaderIcon is kept so
                // focus changes can toggle its hover look.
                HeaderIcon = new WeldalioIcon(headerImageKey, "BaseBrush.Icon", "BaseBrush.Main") { Width = 15 };
                Header = new Label
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 5, 0),
                    Content = HeaderIcon
                };
            }
            if (!string.IsNullOrEmpty(tailImageKey))
            {
                Tail = new Label
                {
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    Margin = new Thickness(0, 0, 5, 0),
                    Content = new WeldalioIcon(tailImageKey) { Width = 11 }
                };
            }
            Repaint(input, Header, Tail);
        }

        /// <summary>
        /// 装饰控件
        /// </summary>
        public void Repaint(Control input, UIElement header, UIElement tail)
        {
            DockPanel grid = new DockPanel();
            //初始分割线
            Separator separator = new Separator();
            separator.Height = 1;
            if (header != null)
            {
                // Header and tail are docked before the input. The input is added last, so by
                // DockPanel's default last-child fill it takes the remaining width even though it
                // is docked left.
                grid.AddChildFLight(header, Dock.Left);
            }
            if (tail != null)
            {
                grid.AddChildFLight(tail, Dock.Right);
            }
            // Focus on the input drives the header highlight through IsHeaderHover.
            input.GotFocus += (sender, e) =>
            {
                IsHeaderHover = true;
            };
            input.LostFocus += (sender, e) =>
            {
                IsHeaderHover = false;
            };
            // Inputs implementing Integrate apply their own skin first; the transparent border
            // brush and zero thickness set below come after it.
            Integrate user_input = input as Integrate;
            user_input?.IntegrateInto();

            grid.AddChildFLight(input, Dock.Left);
            input.SetBorderBrushKey(BrushKeys.Transparent);
            input.BorderThickness = new Thickness(0);
            this.Content = grid;
        }
    }
}
