using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// A bubble under its target (the user centre's change-password notice): the given content in a
    /// rounded box with a soft shadow and an arrow at its top left pointing at the target, in the
    /// theme's tip colours. It fades in and stays open until the caller closes it.
    /// </summary>
    public class BubbleTip : Popup
    {
        public BubbleTip(UIElement content)
        {
            AllowsTransparency = true;
            StaysOpen = true;
            PopupAnimation = PopupAnimation.Fade;
            Placement = PlacementMode.Bottom;
            var border = new Border
            {
                CornerRadius = new CornerRadius(2),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 7, 0, 3),
                Padding = new Thickness(12, 5, 12, 5),
                Effect = new DropShadowEffect { Opacity = 0.15, Direction = 270, ShadowDepth = 2, BlurRadius = 6 },
                Child = content
            };
            border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            border.SetResourceReference(Border.BackgroundProperty, BrushKeys.F1);
            var figure = new PathFigure { StartPoint = new Point(0, 8) };
            figure.Segments.Add(new LineSegment { Point = new Point(6, 0) });
            figure.Segments.Add(new LineSegment { Point = new Point(12, 8) });
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            // Drawn over the box's top edge, 20 from its left, in the box's own colours.
            var arrow = new Path { HorizontalAlignment = HorizontalAlignment.Left, Data = geometry, Margin = new Thickness(20, 0, 0, 0) };
            arrow.SetResourceReference(Shape.FillProperty, BrushKeys.F1);
            arrow.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);
            var grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(arrow);
            Child = grid;
        }
    }
}
