/*
 * Wires the text boxes on an input demo page. Six boxes send their icon-button clicks to one
 * shared handler, and the search box gets a separate click handler. The shared handler clears the
 * text box that contains the clicked button, so one method serves all six boxes.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    public partial class ControlDisplayInput : UserControl
    {
        /// <summary>
        /// 初始化<see cref="ControlDisplayInput"/>的新实例。
        /// </summary>
        public ControlDisplayInput()
        {
            InitializeComponent();
            weldalioButtonTextBox.LoadIconButtonOnClick(WeldalioTextBoxButtonOnClick);
            weldalioButtonTextBox1.LoadIconButtonOnClick(WeldalioTextBoxButtonOnClick);
            weldalioButtonTextBox2.LoadIconButtonOnClick(WeldalioTextBoxButtonOnClick);
            weldalioButtonTextBox3.LoadIconButtonOnClick(WeldalioTextBoxButtonOnClick);
            weldalioStatisticsTextBox2.LoadIconButtonOnClick(WeldalioTextBoxButtonOnClick);
            weldalioStatisticsTextBox3.LoadIconButtonOnClick(WeldalioTextBoxButtonOnClick);
            weldalioSearchTextBox.Click += WeldalioSearchTextBoxOnClick;
        }

        /// <summary>
        /// 搜索框点击
        /// </summary>
        private void WeldalioSearchTextBoxOnClick(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            var text = textBox.Text;
        }

        public void WeldalioTextBoxButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The direct cast expects the sender to be a Button. The handler then walks up from
            // that button to its nearest TextBox ancestor and changes nothing if there is none.
            var button = (Button)sender;
            if (button.get_nearest_parent_with_type<TextBox>() is { } textBox)
            {
                textBox.Text = string.Empty;
                var text = fieldTextBox.Text;
            }
        }
    }
}
