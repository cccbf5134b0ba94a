/*
 * Builds a 32-pixel-high caption strip for popups: a DockPanel holds a rounded logo box docked
 * left, then a close button docked right, then the title label, which as the last child fills the
 * width left between them. All colors come from theme brush keys rather than fixed brushes. The
 * close button and dock panel are public fields, and SetContent replaces the title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public class PopupCaptionBar : UserControl
    {
        /// <summary>
        /// Public because the constructor attaches no Click handler; whatever closes the popup must
        /// be wired through this field.
        /// </summary>
        public Button close_button;
        Border logo_image_box;
       WeldalioIcon logo_image = new WeldalioIcon("logo", "Brush.Logo", BrushKeys.C4);//皮肤key是“Brush.Logo”
        public DockPanel dock_panel = new DockPanel();
         public readonly Label Title = new Label()
        {
            Padding = ThickNessHelper.zero,
            Margin = ThickNessHelper.zero,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center
        };

         public SystemButtonGroup SystemButtons = new SystemButtonGroup();   //系统按钮控件封装类
        /// <summary>
        /// 页面标题栏构造函数。
        /// </summary>
        public PopupCaptionBar()
        {
            // Only the bottom edge gets a 1-pixel border, drawn with the L3 key set below,
            // separating the bar from the popup body.
            this.BorderThickness = new Thickness(0, 0, 0, 1);
            this.Padding = ThickNessHelper.zero;
            this.SetForegroundKey(BrushKeys.C2);
            this.SetBorderBrushKey(BrushKeys.L3);
            this.SetBackgroundKey(BrushKeys.F2);
            this.Height = 32;
            dock_panel.LastChildFill = true;
            this.Content = dock_panel;
            // The title shows a single space until SetContent replaces it.
            Title.Content = " ";
            Title.SetForegroundKey(BrushKeys.C2);
            // The 24x24 box plus its 3+3 vertical margin totals 30, which fits inside the 32-pixel
            // bar height; the 18-pixel right margin spaces the logo from the title.
            logo_image_box = new Border
            {
                Child = logo_image,
                CornerRadius = new CornerRadius(5),
                Height = 24,
                Width = 24,
                Padding = new Thickness(1.5, 1.2, 1.5, 1.5),
                Margin = new Thickness(4, 3, 18, 3)
            };
            logo_image_box.SetBackgroundKey(BrushKeys.L1);
            DockPanel.SetDock(logo_image_box, Dock.Left);
            dock_panel.Children.Add(logo_image_box);



            WeldalioIcon image = new WeldalioIcon("DrawingGroup.Window.Close");
            close_button = make_system_button(new Thickness(10), image);
            // Width follows the bar's ActualHeight, so the close button stays square (32x32 at the
            // default height) even if Height is changed.
            close_button.SetBinding(FrameworkElement.WidthProperty, new Binding { Source = this, Path = new PropertyPath("ActualHeight") });
            DockPanel.SetDock(close_button, Dock.Right);
            dock_panel.Children.Add(close_button);

            // Added last so LastChildFill stretches the title over the remaining space; any child
            // added after it would become the filler instead.
            DockPanel.SetDock(Title, Dock.Left);
            dock_panel.Children.Add(Title);
        }

        /// <summary>
        /// 设置标题显示内容
        /// </summary>
        public void SetContent(object obj)
        {
            Title.Content = obj;
        }
  

        /// <summary>
        /// 制作系统按钮
        /// </summary>
        /// <param name="padding"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        private Button make_system_button(Thickness padding, FrameworkElement image)
        {
            // Transparent background, no border and Focusable=false give a flat icon button that
            // does not take keyboard focus when clicked.
            return new Button
            {
                Padding = padding,
                Content = image,
                Background = System.Windows.Media.Brushes.Transparent,
                BorderThickness = ThickNessHelper.zero,
                Focusable = false,
            };
        }
    }
}
