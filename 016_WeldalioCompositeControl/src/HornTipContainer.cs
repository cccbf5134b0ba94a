using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// A one-time hint laid over a window's grid: the content in a box of the given width, with a
    /// horn (a small triangle) on its top edge pointing up at what the hint is about. It sits at the
    /// top left of its cell, placed by its Margin (the one given, until the caller moves it).
    /// </summary>
    public class HornTipContainer : Grid
    {
        public HornTipContainer(UIElement content, double width, Thickness margin, double cornerRadius = 2)
        {
            Width = width;
            Margin = margin;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var horn = new Path
            {
                Data = Geometry.Parse("M0,6 L6,0 L12,6 Z"),
                Margin = new Thickness(12, 0, 0, -1),
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            horn.SetResourceReference(Shape.FillProperty, BrushKeys.Gray3);

            var box = new Border
            {
                Padding = new Thickness(12, 6, 12, 6),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(cornerRadius),
                Child = content,
            };
            box.SetBackgroundKey(BrushKeys.Gray3);
            box.SetBorderBrushKey(BrushKeys.L4);
            SetRow(box, 1);

            Children.Add(horn);
            Children.Add(box);
        }
    }
}
