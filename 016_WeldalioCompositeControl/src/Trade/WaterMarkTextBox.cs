/*
 * A text box with a watermark label, built like the password variant but on TextBoxHotKeyControl.
 * The box takes the TxtLogin style from the trade resources, has undo turned off, and is drawn at
 * MainOpacity while empty. TextChanged shows the label and dims the box when the text is empty,
 * and hides the label and makes the box opaque otherwise. Setting Text goes through the same
 * handler, and IntegrateInto switches both parts to borderless, theme-keyed brushes.
 */
using Weldalio.Interface;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.Trade
{
    public class WaterMarkTextBox : UserControl, Integrate
    {
        #region 私有属性
        Grid root = new Grid();
        ColumnDefinition column = new ColumnDefinition();

        RowDefinition row = new RowDefinition();
        #endregion
        #region 公共属性
        double _opacity = 0.7;
        public double MainOpacity
        {
            get { return _opacity; }
            set
            {
                // Applied at once, even to a box that already holds text; the empty-state handler
                // reuses the stored value later.
                TxtMain.Opacity = value;
                _opacity = value;
            }
        }
        public int MaxLength
        {
            get { return TxtMain.MaxLength; }
            set { TxtMain.MaxLength = value; }
        }
        double _width;
        public double MainWidth
        {
            get { return _width; }
            set
            {
                // Column, label and box share one width, so the watermark lines up with the input.
                column.Width = new GridLength(value);
                LbAssist.Width = value;
                TxtMain.Width = value;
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
                LbAssist.Height = value;
                TxtMain.Height = value;
                _height = value;
            }
        }
        public TextBoxHotKeyControl TxtMain = new TextBoxHotKeyControl
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            IsUndoEnabled = false,
            FontSize = 14
        };
        public Label LbAssist = new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 0, 0),
            FontSize = 14
        };
        #endregion
        #region 构造函数
        public WaterMarkTextBox(string waterMark_key)
        {
            // The box's look comes from the TxtLogin style, while the label is made borderless,
            // transparent and theme-keyed directly.
            TxtMain.SetValue(StyleProperty, UI.ResourcesManager.Current.TradeResources["TxtLogin"]);
            LbAssist.BorderThickness = new Thickness(0);
            LbAssist.SetBackgroundKey(UI.BrushKeys.Transparent);
            LbAssist.SetForegroundKey(UI.BrushKeys.C3);
            root.ColumnDefinitions.Add(column);
            root.RowDefinitions.Add(row);

            root.AddChildFLight(LbAssist, 0, 1);
            LbAssist.IsHitTestVisible = false;//响应鼠标事件更友好

            // The text box is added after the label, so it is drawn over it.
            root.AddChildFLight(TxtMain, 0, 0);
            TxtMain.Opacity = _opacity;

            LbAssist.Content = waterMark_key;
            LbAssist.IsHitTestVisible = false;//响应鼠标事件更友好
            TxtMain.TextChanged += (sender, e) =>
            {
                // Empty text restores the watermark and the dimmed box; any text hides the label
                // and makes the box fully opaque.
                if (TxtMain.Text == "")
                {
                    TxtMain.Opacity = _opacity;
                    LbAssist.Visibility = Visibility.Visible;
                }
                else
                {
                    TxtMain.Opacity = 1;
                    LbAssist.Visibility = Visibility.Hidden;
                }

            };
            Content = root;
        }
        #endregion
        #region 公共方法
        public string Text
        {
            get
            {
                return TxtMain.Text;
            }
            set
            {
                // Setting Text raises TextChanged, so the watermark follows changes made in code
                // too.
                TxtMain.Text = value;
            }
        }
        public void SetFocus()
        {
            TxtMain.Focus();
        }
        public void SetMarkContent(string value)
        {
            LbAssist.Content = value;
        }
        #region 变更字体颜色
#pragma warning disable CS0109 // 成员显式地隐藏了继承的成员
        public DependencyProperty CaretBrush { get; }
#pragma warning restore CS0109 // 成员显式地隐藏了继承的成员
        #endregion
        #region 一体化样式
        public void IntegrateInto()
        {
            // Drops the borders and applies a transparent background with theme foreground keys to
            // both parts; the label already has these from the constructor.
            TxtMain.BorderThickness = new Thickness(0);
            LbAssist.BorderThickness = new Thickness(0);
            TxtMain.SetBackgroundKey(UI.BrushKeys.Transparent);//不要输入框背景了；
            TxtMain.SetForegroundKey(UI.BrushKeys.C2);
            LbAssist.SetBackgroundKey(UI.BrushKeys.Transparent);
            LbAssist.SetForegroundKey(UI.BrushKeys.C3);
        }
        #endregion
        #endregion
    }

}
