using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    /// <summary>
    /// One chosen security in the quote bar board's text box (QuoteBarConfigBoard): its text, its
    /// display order and a close icon shown while the mouse is over it.
    /// </summary>
    public class TitleBoxSeachItem : UserControl
    {
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                block.Text = _value + ";";
            }
        }

        /// <summary>
        /// 显示顺序的ID
        /// </summary>
        public int SortId { get; set; }

        private TextBlock block = new TextBlock() { Margin = new Thickness(9d, 2d, 9d, 2d), VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// 关闭按钮
        /// </summary>
        public WeldalioIcon close = new WeldalioIcon("DrawingGroup.statistic.close.geometry") { SizePattern = IconSizePattern.Tiny };

        public TitleBoxSeachItem()
        {
            Grid mainGrid = new Grid();
            mainGrid.Children.Add(block);
            mainGrid.SetBackgroundKey(BrushKeys.F3);
            mainGrid.Children.Add(close);
            Margin = new Thickness(0, 1, 3, 1);
            close.Visibility = Visibility.Hidden;
            close.HorizontalAlignment = HorizontalAlignment.Right;
            close.VerticalAlignment = VerticalAlignment.Top;
            Content = mainGrid;
        }
    }
}
