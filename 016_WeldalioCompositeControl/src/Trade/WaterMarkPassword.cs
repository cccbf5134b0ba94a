/*
 * A password box with a watermark label behind it in the same grid cell. While the password is
 * empty the label is visible and the box is drawn at MainOpacity, so the label shows through; any
 * input makes the box opaque and hides the label. MainWidth and MainHeight size the cell and both
 * children together, and IntegrateInto switches both to borderless, theme-keyed brushes.
 */
using Weldalio.Interface;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.Trade
{
    /// <summary>
    /// 密码框permanent
    /// </summary>
    public class WaterMarkPassword : UserControl, Integrate
    {
        #region 私有属性
        Grid root = new Grid();
        ColumnDefinition column = new ColumnDefinition();
        RowDefinition row = new RowDefinition();
        #endregion
        #region 公共属性
        /// <summary>
        /// Opacity of the box while the password is empty.
        /// </summary>
        double _opacity = 0.5;
        public double MainOpacity
        {
            get { return _opacity; }
            set
            {
                // Applied at once even if the box holds text; the empty-state handler reuses the
                // stored value later.
                tb_main.Opacity = value;
                _opacity = value;
            }
        }

        double _width;
        public double MainWidth
        {
            get { return _width; }
            set
            {
                // Column, label and box share one width, so the watermark lines up with the input.
                column.Width = new GridLength(value);
                tb_assist.Width = value;
                tb_main.Width = value;
                _width = value;
            }
        }
        double _height;
        public double MainHeight
        {
            get { return _height; }
            set
            {
                row.Height = new GridLength(value);
                tb_assist.Height = value;
                tb_main.Height = value;
                _height = value;
            }
        }
        public int MaxLength
        {
            get { return tb_main.MaxLength; }
            set { tb_main.MaxLength = value; }
        }
        /// <summary>
        /// 密码文本
        /// </summary>
        public System.Windows.Controls.PasswordBox tb_main = new System.Windows.Controls.PasswordBox
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 14
        };
        private Label tb_assist = new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 0, 0),
            FontSize = 14
        };
        #endregion
        #region 构造函数
        public WaterMarkPassword(string waterMark_key)
        {

            root.ColumnDefinitions.Add(column);
            root.RowDefinitions.Add(row);
            // The label is added first, so the password box added after it sits on top in the
            // shared cell.
            root.AddChildFLight(tb_assist, 0, 0);
            // Disabled and not hit-testable, so clicks over the watermark reach the password box.
            tb_assist.IsEnabled = false;
            tb_assist.IsHitTestVisible = false;
            root.AddChildFLight(tb_main, 0, 0);
            tb_main.Opacity = _opacity;
            tb_assist.Content = waterMark_key;
            tb_assist.IsHitTestVisible = false;

            tb_main.PasswordChanged += (sender, e) =>
            {
                // An empty password restores the watermark and the dimmed box; anything else makes
                // the box fully opaque and hides the label.
                if (tb_main.Password == "")
                {
                    tb_main.Opacity = _opacity;
                    tb_assist.Visibility = Visibility.Visible;
                }
                else
                {
                    tb_main.Opacity = 1;
                    tb_assist.Visibility = Visibility.Hidden;
                }

            };
            Content = root;
        }
        #endregion
        #region 公共方法
        /// <summary>
        /// 获取输入的文本
        /// </summary>
        public string Password
        {
            get
            {
                return tb_main.Password;
            }
            set
            {
                // Setting the password raises PasswordChanged, so the watermark follows changes
                // made in code too.
                tb_main.Password = value;
            }
        }

        /// <summary>
        /// 设置焦点
        /// </summary>
        public void SetFocus()
        {
            tb_main.Focus();
        }

        public void SetMarkContent(string value)
        {
            tb_assist.Content = value;
        }
        #region 一体化样式
        public void IntegrateInto()
        {
            // Removes the borders and binds both parts to theme brush keys, with a transparent
            // background for each.
            tb_main.BorderThickness = new Thickness(0);
            tb_assist.BorderThickness = new Thickness(0);
            tb_main.SetBackgroundKey(UI.BrushKeys.Transparent);//不要输入框背景了；
            tb_main.SetForegroundKey(UI.BrushKeys.C2);
            tb_assist.SetBackgroundKey(UI.BrushKeys.Transparent);
            tb_assist.SetForegroundKey(UI.BrushKeys.C3);
        }
        #endregion
        #endregion
    }
}
