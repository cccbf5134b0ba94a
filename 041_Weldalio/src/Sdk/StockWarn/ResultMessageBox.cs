/*
 * Draws a small count badge: a Label inside a Border clipped to an ellipse, placed at the top left
 * with a margin and z-index 10 so it sits over sibling content. The constructor builds it
 * collapsed. SetVisable then shows or hides it and switches between a 16x16 circle and a 30x30
 * clipped shape, depending on the count.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.StockWarn
{
    public class ResultMessageBox : UserControl
    {
        public Label Tip;
        public Border Tipborder;
        private readonly EllipseGeometry SmallEllipse;

        private readonly EllipseGeometry BigEllipse;

        public ResultMessageBox()
        {
            Tip = new Label
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontSize = 12,
                Padding = new Thickness(0, 0, 0, 0)
            };

            Tipborder = new Border()
            {
                Height = 16,
                Width = 16
            };

            // Both clip geometries are built once and swapped by SetVisable. The small one is a
            // radius-8 circle centred in the 16x16 border. The big one is a 30-wide, 20-tall
            // ellipse centred in the 30x30 border.
            SmallEllipse = new EllipseGeometry(new Point(8, 8), 8, 8);
            BigEllipse = new EllipseGeometry(new Point(15, 15), 15, 10);

            Tip.SetBackgroundKey(BrushKeys.DataRise);

            Tipborder.Child = Tip;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Margin = new Thickness(130, -10, 0, 0);
            Panel.SetZIndex(this, 10);
            Content = Tipborder;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A count of 0 or less collapses the badge but still writes the number into the label.
        /// Above 99 the text is capped: 150 shows "99+" in the big shape, while 5 shows "5" in the
        /// small circle.
        /// </summary>
        public void SetVisable(long count)
        {
            if (count > 0)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

            if (count > 99)
            {
                Tipborder.Width = 30;
                Tipborder.Height = 30;
                Tipborder.Clip = BigEllipse;
                Tip.VerticalContentAlignment = VerticalAlignment.Center;
                Tip.Content = "99+";
            }
            else
            {
                Tipborder.Width = 16;
                Tipborder.Height = 16;
                Tipborder.Clip = SmallEllipse;
                Tip.VerticalContentAlignment = VerticalAlignment.Top;
                Tip.Content = count.ToString();
            }
        }
    }
}
