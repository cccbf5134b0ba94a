/*
 * Wraps a given input control in a one-pixel bordered DockPanel with optional icon labels on its
 * left and right, and highlights the border and header icon while the input has keyboard focus.
 * RepaintByImageKey builds the header and tail labels from image keys, stores the input and hands
 * everything to Repaint, which lays out the panel, hooks the focus events and removes the input's
 * own border. The MarkContent dependency property passes its text on to the wrapped input only if
 * it is a WaterMarkPassword or WaterMarkTextBox. That forwarding relies on inputControl, which
 * only RepaintByImageKey sets.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.CompositeControl;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Product.B2B.BaseControl
{
    /// <summary> 系统登录图标头 </summary>
    public class IconInput : UserControl
    {
        /// <summary> 输入框的控件 </summary>
        private Control inputControl;

        /// <summary> 头部Icon </summary>
        private WeldalioIcon HeaderIcon;

        /// <summary>
        /// Set by RepaintByImageKey only when the matching key is non-empty; an empty key leaves
        /// whatever value the property already had.
        /// </summary>
        public UIElement Header { get; set; }
        public UIElement Tail { get; set; }

        public IconInput()
        {
        }

        /// <summary>
        /// Builds the layout at once, whereas the parameterless constructor leaves the control
        /// empty until RepaintByImageKey or Repaint is called.
        /// </summary>
        public IconInput(Control input, string headerImageKey = "", string tailImageKey = "")
        {
            RepaintByImageKey(input, headerImageKey, tailImageKey);
        }

        /// <summary> 设置是否被包裹控件的鼠标移动 </summary>
        public void SetIsHeaderHover(bool value)
        {
            // HeaderIcon exists only when a header key was given, so without a header the focus
            // handlers change only the border.
            if (HeaderIcon != null)
            {
                HeaderIcon.IsForceHover = value;
            }
        }

        /// <summary> 通过图片名称接收 </summary>
        public void RepaintByImageKey(Control input, string headerImageKey = "", string tailImageKey = "")
        {
            // Stored so MarkContentChanged can reach the input later; calling Repaint directly
            // does not set this field.
            inputControl = input;
            if (!string.IsNullOrEmpty(headerImageKey))
            {
                HeaderIcon = new WeldalioIcon(headerImageKey, LoginBrushKeys.Foreground3, LoginBrushKeys.Foreground1);
                Header = new Label

                {
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 5, 0),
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
                    Content = new WeldalioIcon(tailImageKey) { SizePattern = IconSizePattern.P1 }
                };
            }
            // Passes the Header and Tail properties, so a label built by an earlier call is reused
            // when its key is now empty.
            Repaint(input, Header, Tail);
        }

        /// <summary> 包裹图标 </summary>
        public void Repaint(Control input, UIElement header, UIElement tail)
        {
            // The resting border is Line1; the focus handlers below switch between Foreground1
            // while focused and Line1 after.
            this.BorderThickness = new Thickness(1);
            this.SetBorderBrushKey( LoginBrushKeys.Line1);
            var dock = new DockPanel();
            if (header != null)
            {
                // The input is added after header and tail, so as the DockPanel's last child it
                // fills the space between them.
                dock.AddChild(header, Dock.Left);
            }
            if (tail != null)
            {
                dock.AddChild(tail, Dock.Right);
            }
            // Each Repaint call attaches another pair of handlers to the same input.
            input.GotFocus += delegate
            {
                SetIsHeaderHover(true);
                this.SetBorderBrushKey(LoginBrushKeys.Foreground1);
            };
            input.LostFocus += delegate
            {
                SetIsHeaderHover(false);
                this.SetBorderBrushKey(LoginBrushKeys.Line1);
            };
            var integrate = input as Integrate;
            if (integrate != null)
            {
                integrate.IntegrateInto();
            }
            dock.AddChild(input, Dock.Left);
            Background = Brushes.Transparent;
            // The input's own border is hidden so only this wrapper's border changes colour on
            // focus.
            input.SetBorderBrushKey("Brush.Transparent");
            input.BorderThickness = ThickNessHelper.zero;
            Content = dock;
        }


        /// <summary> 标记符 </summary>
        public string MarkContent
        {
            get { return (string)GetValue(MarkContentProperty); }
            set { SetValue(MarkContentProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string; the callback runs only when the value changes.
        /// </summary>
        public static readonly DependencyProperty MarkContentProperty
            = DependencyProperty.Register("MarkContent", typeof(string), typeof(IconInput), new FrameworkPropertyMetadata("", MarkContentChanged));

        private static void MarkContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var icon = d as IconInput;
            if (icon != null)
            {
                var newValue = e.NewValue as string;
                // A null value is ignored, and the password type is checked first, so at most one
                // SetMarkContent call is made.
                if (newValue != null)
                {

                    var password = icon.inputControl as WaterMarkPassword;
                    if (password != null)
                    {
                        password.SetMarkContent(newValue);
                    }
                    else
                    {
                        var waterMarkTextBox = icon.inputControl as WaterMarkTextBox;
                        if (waterMarkTextBox != null)
                        {
                            waterMarkTextBox.SetMarkContent(newValue);
                        }
                    }

                }
            }
        }
    }
}
