/*
 * Code-behind for a theme colour editor in which each colour text box is bound to an
 * ObservableColorKeyValue. Typed text is parsed as a WPF colour before it is stored. The save
 * button raises the static ThemeDiySave event, so subscribers need no reference to any control
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    /// <summary>
    /// ThemeDiyControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThemeDiyControl : UserControl
    {
        public ThemeDiyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static event Action ThemeDiySave;
        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            ThemeDiySave?.Invoke();
        }

        private void rgbTexbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.DataContext is ObservableColorKeyValue data)
                {
                    try
                    {
                        // Parsing comes first, so Value changes only for text that ColorConverter
                        // accepts, such as "#FF112233". Invalid text throws, and the catch clears
                        // BrushValue.
                        Color color = (Color)ColorConverter.ConvertFromString(textBox.Text);
                        data.Value = textBox.Text;
                        if (data.BrushValue == null)
                        {
                            data.BrushValue = new SolidColorBrush(color);
                        }
                    }
                    catch
                    {
                        data.BrushValue = null;
                    }
                }
            }

        }
        private void rgbTexbox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.DataContext is ObservableColorKeyValue data)
                {
                    // Puts back the last accepted text and drops any unparsed input still in the
                    // box.
                    textBox.Text = data.Value;
                }
            }
        }
    }
}
