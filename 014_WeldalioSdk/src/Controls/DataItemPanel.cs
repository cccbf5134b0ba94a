/*
 * Shows one named row: the name sits on the left at a fixed width, and the right side holds either
 * a plus icon or an added marker. Left clicks anywhere on the row go to an optional handler.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 面板菜单条
    /// </summary>
    public class DataItemPanel : UserControl
    {
        private RoutedEventHandler ClickHandler;
        /// <summary>
        /// 显示“+”
        /// </summary>
        private WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
        public Label ImgLab = new Label { Margin = new Thickness(0, 0, 15, 0), VerticalAlignment = VerticalAlignment.Center };
        private bool _IsMinsImge = false;
        public bool IsMinsImge
        {
            get { return _IsMinsImge; }
            set
            {
                _IsMinsImge = value;
                // The label stays empty until IsMinsImge is first assigned, because only this
                // setter fills it.
                ImgLab.Content = _IsMinsImge ? "已添加" : addimage as object;
            }
        }
        public string name = "";

        /// <summary>
        /// 加_IsMinsImge是因为控件中的数据绑定会丢失事件
        /// </summary>
        /// <param name="name1"></param>
        public DataItemPanel(string name1, RoutedEventHandler handler = null)
        {
            VerticalAlignment = VerticalAlignment.Center;
            DockPanel mainpanel = new DockPanel() { LastChildFill = false };
            name = name1;
            ClickHandler = handler;

            mainpanel.AddChild(new ShowTipTextBlock() { Text = name, Width = 116 }, Dock.Left);
            mainpanel.AddChild(ImgLab, Dock.Right);

            // The preview (tunnelling) event fires before child controls handle the press, so
            // clicks on the name or the icon also reach the handler, which receives this panel as
            // sender.
            this.PreviewMouseLeftButtonDown += (sender, e) => { ClickHandler?.Invoke(this, e); };
            this.Loaded += (sender, e) => { Width = 180; };

            // A transparent background, rather than null, makes the empty space between the name
            // and the icon respond to the mouse.
            Background = Brushes.Transparent;
            Content = mainpanel;
        }

    }

}
