/*
 * Builds a tabbed window of UI developer tools: a debugging page, an icon page, an SVG icon tool
 * and a control template gallery, plus a check box that toggles Topmost. The icon tab starts empty
 * and gets its page on its first selection, through the SelectionChanged handler.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    class UIToolWindow : WeldalioWindow
    {
        WeldalioTabControl MainTab { get; }
        TabItem WeldalioIconItem;
        CheckBox btn_TopMost;
        public UIToolWindow() : base(true, false)
        {
            MainTab = new WeldalioTabControl() { Margin = new Thickness(0, 0, 0, 0) };

            WeldalioIconItem = new TabItem { Header = "远航版图标" };

            btn_TopMost = new CheckBox { Content = "置顶", IsChecked = false, Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            // A resource reference keeps the window styled like other WeldalioWindow instances,
            // even if the style resource changes later.
            this.SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            MainTab.AddItem(new TabItem
            {
                Header = "UI调试工具",
                Content = new WeldalioUIToolPage()
            });
            MainTab.AddItem(WeldalioIconItem);


            MainTab.AddItem(new TabItem() { Header = "单色SVG图标工具", Content = new SvgToolPage() });



            MainTab.AddItem(new TabItem() { Header = "UI控件模板", Content = new ControlDisplay() });


            MainTab.RightSettingContent = btn_TopMost;
            btn_TopMost.Checked += (sender,e)=>Topmost = true;
            btn_TopMost.Unchecked += (sender, e) => Topmost = false;
            MainTab.SelectionChanged += MainTab_SelectionChanged;//动态加载控件

            this.Loaded += (sender, e) => this.SetTitleContent("WeldalioUI");
            this.Content = MainTab;
        }

        /// <summary>
        /// SelectionChanged is a routed event, so selection changes from lists or combo boxes
        /// inside the tab pages also arrive here. The Source check ignores anything that is not a
        /// TabControl.
        /// </summary>
        private void MainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.Source is TabControl))
            {
                return;
            }
            else if (WeldalioIconItem != null)
            {
                if (WeldalioIconItem.IsSelected)
                {
                    // Built only once; later selections reuse the page already in the tab.
                    if (WeldalioIconItem.Content == null)
                    {
                        WeldalioIconItem.Content = new WeldalioIconPage();
                    }
                }
            }
        }
    }
}
