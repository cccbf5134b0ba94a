/*
 * Draws a round colour-swatch toggle: a Border with a corner radius of half its size holds a
 * smaller ellipse filled from the given brush key. IsChecked shows a 1-pixel ring in the same
 * colour.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 圆形按钮 for 选颜色
    /// </summary>
    public class CircleToggleButton : Border
    {
        public Ellipse color_circle = new Ellipse { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        public int index;
        public CircleToggleButton(double width, string color_index, int ind)
        {
            CornerRadius = new CornerRadius(width / 2);
            Height = width;
            Width = width;
            // The inner circle is 6 pixels smaller, leaving a 3-pixel gap on each side; for
            // example, width 24 gives an 18-pixel circle inside.
            color_circle.Height = width - 6;
            color_circle.Width = width - 6;
            color_circle.SetResourceReference(Ellipse.FillProperty, color_index);
            color_circle.SetResourceReference(Ellipse.StrokeProperty, BrushKeys.Transparent);
            Child = color_circle;
            // The index is only stored here so callers can tell the swatches apart.
            index = ind;
            SetResourceReference(Border.BorderBrushProperty, color_index);
        }

        bool _IsCheck;
        public bool IsChecked
        {
            get { return _IsCheck; }
            set
            {
                _IsCheck = value;
                // 选中状态增加1px的边框
                BorderThickness = _IsCheck ? new Thickness(1) : new Thickness(0);
            }
        }
    }

}
