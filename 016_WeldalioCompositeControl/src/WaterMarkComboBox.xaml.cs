/*
 * A ComboBox with two dependency properties: the watermark text, which defaults to empty, and its
 * visibility, which defaults to Collapsed. The constructor and every SelectionChanged set the
 * visibility to Visible exactly when SelectedIndex is -1, so the markup can show the watermark
 * only while nothing is selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// WaterMarkComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class WaterMarkComboBox : ComboBox
    {
        public static readonly DependencyProperty WaterMarkTextProperty =
            DependencyProperty.Register("WaterMarkText", typeof(string),
            typeof(WaterMarkComboBox), new PropertyMetadata(""));

        public static readonly DependencyProperty WaterMarkVisibilityProperty =
            DependencyProperty.Register("WaterMarkVisibility", typeof(Visibility),
            typeof(WaterMarkComboBox),new PropertyMetadata(Visibility.Collapsed));

        public string WaterMarkText
        {
            get
            {
                return (string)GetValue(WaterMarkTextProperty);
            }
            set
            {
                SetValue(WaterMarkTextProperty, value);
            }
        }
        public Visibility WaterMarkVisibility
        {
            get
            {
                return (Visibility)GetValue(WaterMarkVisibilityProperty);
            }
            set
            {
                SetValue(WaterMarkVisibilityProperty, value);
            }
        }

        public WaterMarkComboBox()
        {
            InitializeComponent();
            // Runs once after InitializeComponent, so a box created with no selection starts with
            // the watermark shown; later changes are picked up only through SelectionChanged.
            WaterMarkVisibility = this.SelectedIndex == -1? Visibility.Visible : Visibility.Collapsed;
            this.SelectionChanged += WaterMarkComboBox_SelectionChanged;
        }

        private void WaterMarkComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection, for example setting SelectedIndex back to -1, raises
            // SelectionChanged and brings the watermark back; any selection hides it.
            this.WaterMarkVisibility = this.SelectedIndex == -1 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
