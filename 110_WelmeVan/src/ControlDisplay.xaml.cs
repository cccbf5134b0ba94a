/*
 * Shows one of three display pages at a time: a clicked button's Tag names the page, and each page
 * becomes visible only if its Name equals that Tag and is collapsed otherwise, so a Tag matching
 * no page hides all three.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    public partial class ControlDisplay : UserControl
    {
        /// <summary>
        /// 初始化<see cref="ControlDisplay"/>的新实例。
        /// </summary>
        public ControlDisplay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 控件按钮切换点击
        /// </summary>
        public void ButtonOnClick(object sender, RoutedEventArgs e)
        {
            // A sender that is not a Button, or whose Tag is not a non-empty string, leaves every
            // page as it was.
            var name = (sender as Button)?.Tag as string;
            if (name is not null && !string.IsNullOrEmpty(name))
            {
                ShowControlPage(ButtonDisplayPage, name);
                ShowControlPage(InputDisplayPage, name);
                ShowControlPage(TipDisplayPage, name);
            }
        }

        /// <summary>
        /// 切换展示页面
        /// </summary>
        private void ShowControlPage(UserControl displayPage, string pageName)
        {
            displayPage.Visibility = displayPage.Name == pageName ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
