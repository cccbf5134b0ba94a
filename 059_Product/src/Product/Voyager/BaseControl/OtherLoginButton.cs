/*
 * Shows a round icon button for another way of logging in: a 26-pixel circle with an icon drawn
 * over it in the same grid cell, plus a tooltip. Moving the mouse in recolours the circle's fill
 * and stroke from the hover background key and forces the icon into its hover look. Moving it out
 * restores the normal brushes. The mouse handlers are attached in the constructor, removed on
 * Unloaded and attached again on Loaded.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 用其他方式登录图标
    /// </summary>
    class OtherLoginButton : UserControl
    {
        private string hoverBackKey { get; set; } = string.Empty;
        Grid grid = new Grid();

        WeldalioIcon icon;

        Ellipse circle = new Ellipse();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="geometry_key">几何图形键值</param>
        /// <param name="fill_resouce_key">常态图形颜色资源Key</param>
        /// <param name="hover_fill_resource_key">悬浮态图形颜色资源Key</param>
        /// <param name="hoverBackKey">悬浮态背景颜色资源Key</param>
        /// <param name="toolTip">提示文字</param>
        internal OtherLoginButton(
            string geometry_key,
            string fill_resouce_key,
            string hover_fill_resource_key,
            string hoverBackKey,
            string toolTip)
        {
            this.hoverBackKey = hoverBackKey;
            // The icon's own hover switching is turned off. Its hover look is driven through
            // IsForceHover from this control's mouse events, so hovering anywhere on the control
            // changes it.
            this.icon = new WeldalioIcon(geometry_key, fill_resouce_key, hover_fill_resource_key) { SizePattern = IconSizePattern.Middle, IsEnableHoverChange = false };
            this.circle.SetResourceReference(Shape.StrokeProperty, "BaseBrush.OtherLoginButton");
            this.circle.SetResourceReference(Shape.FillProperty, "BaseBrush.Background");
            var tooltip = new Label { Content = toolTip };
            tooltip.Padding = new Thickness(4, 2, 4, 2);
            tooltip.SetForegroundKey("BaseBrush.Main");
            this.ToolTip = tooltip;
            base.MouseEnter += new MouseEventHandler(this.OtherLoginButton_MouseEnter);
            base.MouseLeave += new MouseEventHandler(this.OtherLoginButton_MouseLeave);
            this.Unloaded += OtherLoginButton_Unloaded;
            this.Loaded += OtherLoginButton_Loaded;
            this.grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            this.circle.Width = 26;
            this.circle.Height = 26;
            this.circle.SetValue(Grid.RowProperty, 0);
            // The circle is added before the icon, so the icon renders on top of it.
            this.grid.Children.Add(this.circle);
            icon.SetValue(Grid.RowProperty, 0);
            this.grid.Children.Add(this.icon);
            base.Content = this.grid;
        }

        /// <summary>
        /// Detaches everything first and then attaches once, so after any load each handler is
        /// subscribed exactly once, even though the constructor already attached them; removing a
        /// handler that is not attached does nothing. For example: construct (one each), load
        /// (zero, then one), unload (zero), load again (one).
        /// </summary>
        private void OtherLoginButton_Loaded(object sender, RoutedEventArgs e)
        {
            OtherLoginButton_Unloaded(sender, e);
            this.Unloaded += OtherLoginButton_Unloaded;
            base.MouseEnter += new MouseEventHandler(this.OtherLoginButton_MouseEnter);
            base.MouseLeave += new MouseEventHandler(this.OtherLoginButton_MouseLeave);
        }

        /// <summary>
        /// Also removes itself, so it runs at most once per load; the Loaded handler is never
        /// removed and attaches it again.
        /// </summary>
        private void OtherLoginButton_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= OtherLoginButton_Unloaded;
            base.MouseEnter -= new MouseEventHandler(this.OtherLoginButton_MouseEnter);
            base.MouseLeave -= new MouseEventHandler(this.OtherLoginButton_MouseLeave);
        }

        /// <summary>
        /// 鼠标离开时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OtherLoginButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.circle.SetResourceReference(Shape.FillProperty, "BaseBrush.Background");
            this.circle.SetResourceReference(Shape.StrokeProperty, "BaseBrush.OtherLoginButton");
            this.icon.IsForceHover = false;
        }
        /// <summary>
        /// 鼠标移入时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OtherLoginButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // The same key is used for fill and stroke, so the outline merges into the fill while
            // hovered.
            this.circle.SetResourceReference(Shape.FillProperty, hoverBackKey);
            this.circle.SetResourceReference(Shape.StrokeProperty, hoverBackKey);
            this.icon.IsForceHover = true;
        }
    }
}
