/*
 * Wraps a given input control in a DockPanel with an optional leading icon, an optional trailing
 * icon and a one-pixel underline separator, and removes the input's own border. RepaintByImageKey
 * builds the header and tail Labels from icon keys and hands them to Repaint, which lays out the
 * panel and wires focus handlers. On focus the separator turns to the main brush and the header
 * icon is forced into its hover state through IsHeaderHover. Header, Tail and HeaderIcon are
 * fields that persist between calls, so a later call with an empty key reuses the element built by
 * an earlier call.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 带小图标的输入框架 继承自UserControl
    /// </summary>
    public class IconInput : UserControl
    {
        /// <summary>
        /// 头部
        /// </summary>
        public UIElement Header;
        /// <summary>
        /// 尾部
        /// </summary>
        public UIElement Tail;
        /// <summary>
        /// 头部ICON
        /// </summary>
        WeldalioIcon HeaderIcon;

        /// <summary>
        /// 构造函数
        /// </summary>
        public IconInput()
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="input">内容</param>
        /// <param name="headerImageKey">添加在内容头部的image图标Key</param>
        /// <param name="tailImageKey">添加在内容尾部的image图标Key</param>
        public IconInput(Control input, string headerImageKey = "", string tailImageKey = "")
        {
            // The parameterless constructor leaves Content empty; this one builds the layout at
            // once, with no icons when both keys are empty.
            RepaintByImageKey(input, headerImageKey, tailImageKey);
        }

        /// <summary>
        /// 标记Header 当前子控件是否获得焦点 获得焦点后 控件会有微弱的颜色显示表示获得焦点
        /// </summary>
        public bool IsHeaderHover
        {
            set
            {
                // The property has only a setter, and when no header key was ever given HeaderIcon
                // is null and setting it does nothing.
                if (HeaderIcon != null)
                {
                    HeaderIcon.IsForceHover = value;
                }
            }
        }


        /// <summary>
        /// 通过Key绘制图标
        /// 
        /// </summary>
        /// <param name="input"></param>
        /// <param name="headerImageKey"></param>
        /// <param name="tailImageKey"></param>
        /// <param name="iconSizePattern"></param>
        public void RepaintByImageKey(Control input, string headerImageKey = "", string tailImageKey = "", IconSizePattern iconSizePattern = IconSizePattern.Large)
        {
            if (!string.IsNullOrEmpty(headerImageKey))
            {
                // HeaderIcon is kept in a field so IsHeaderHover can later toggle its forced
                // hover; the tail icon is created inline and not kept.
                HeaderIcon = new WeldalioIcon(headerImageKey, "BaseBrush.Icon", "BaseBrush.Main");
                HeaderIcon.SizePattern = iconSizePattern;

                Header = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 5, 0),
                    Content = HeaderIcon
                };

            }

            // An empty tail key leaves Tail as it was, which is null on the first call or the tail
            // from a previous call.
            if (!string.IsNullOrEmpty(tailImageKey))
            {
                Tail = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Bottom,
                    VerticalContentAlignment = VerticalAlignment.Bottom,
                    Margin = new Thickness(0, 0, 5, 0),
                    Content = new WeldalioIcon(tailImageKey) { SizePattern = IconSizePattern.Small }
                };
            }

            // The fields are passed rather than fresh locals, so a header or tail built by an
            // earlier call is docked again.
            Repaint(input, Header, Tail);
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="input"></param>
        public void Repaint(Control input, UIElement header, UIElement tail)
        {
            var dock = new DockPanel();

            var separator = new Separator() { Height = 1 };
            separator.SetForegroundKey("BaseBrush.Border");
            separator.SetBackgroundKey("BaseBrush.Border");
            // The separator is added first so it takes the whole bottom edge beneath both icons
            // and the input.
            dock.AddChild(separator, Dock.Bottom);


            if (header != null)
                dock.AddChild(header);
            if (tail != null)
                dock.AddChild(tail, Dock.Right);

            // Each Repaint call adds another GotFocus and LostFocus pair to the same input, and
            // each pair captures its own separator.
            input.GotFocus += (sender, e) =>
            {
                IsHeaderHover = true;
                separator.SetBackgroundKey("BaseBrush.Main");
            };
            input.LostFocus += (sender, e) =>
            {
                IsHeaderHover = false;
                separator.SetBackgroundKey("BaseBrush.Border");
            };
            // Inputs that implement Integrate are prepared with IntegrateInto before they are
            // docked.
            if (input is Weldalio.Sdk.Integrate)
                ((Weldalio.Sdk.Integrate)input).IntegrateInto();
            // The input is added last, so with DockPanel's default LastChildFill it takes the
            // space left after the icons and separator.
            dock.AddChild(input);

            this.Background = System.Windows.Media.Brushes.Transparent;
            // With the input's border made transparent and zero-width, the separator is the only
            // visible underline.
            input.SetBorderBrushKey(BrushKeys.Transparent);
            input.BorderThickness = ThickNessHelper.zero;


            Content = dock;
        }

    }
}
