/*
 * Shows a text value followed by a semicolon in a grid with a theme background, with a close icon
 * overlaid in its top-right corner and hidden until some caller shows it.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager
{
    public class TitleBoxSeachItem:UserControl
    {
        private string _value;
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // Only this setter updates the displayed text, e.g. Value "abc" shows "abc;".
                block.Text = _value + ";";
            }
        }

        /// <summary>
        /// 显示顺序的ID
        /// </summary>
        private int sortId;
        /// <summary>
        /// Only stored here; nothing in this control reads it for ordering.
        /// </summary>
        public int SortId
        {
            get { return sortId; }
            set { sortId = value; }
        }

        private TextBlock block = new TextBlock() { Margin = new Thickness(9d, 2d, 9d, 2d) };
        /// <summary>
        /// 关闭按钮
        /// </summary>
        public WeldalioIcon close = new WeldalioIcon("DrawingGroup.statistic.close.geometry") { SizePattern = IconSizePattern.Tiny };

        Grid MainGrid = new Grid();
        public TitleBoxSeachItem()
        {
            MainGrid.Children.Add(block);
            block.VerticalAlignment = VerticalAlignment.Center;
            MainGrid.SetBackgroundKey(BrushKeys.F3);

            // Both children share the grid's single cell, so the icon sits over the text rather
            // than beside it.
            MainGrid.Children.Add(close);
            Margin = new Thickness(0, 1, 3, 1);

            close.Visibility = Visibility.Hidden;
            close.HorizontalAlignment = HorizontalAlignment.Right;
            close.VerticalAlignment = VerticalAlignment.Top;
            this.Content = MainGrid;
        }
    }
}
