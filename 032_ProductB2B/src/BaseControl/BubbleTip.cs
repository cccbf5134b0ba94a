/*
 * Shows any given element inside a light-grey bordered white box with a small upward-pointing
 * arrow above it, giving a speech-bubble look under the placement target. The constructor builds a
 * grid that holds the border and the arrow path, then makes that grid the popup's child. The popup
 * starts closed and, because StaysOpen is true, it closes only when IsOpen is set back to false.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Product.B2B.BaseControl
{
    public class BubbleTip : Popup
    {
        /// <summary>
        /// Shared by the border brush and the drop shadow, so the outline and its shadow are the
        /// same grey.
        /// </summary>
        static Color ColorBorder = Color.FromArgb(0xFF, 0xCC, 0xCC, 0xCC);
        SolidColorBrush BrushBorder = Factory.CreateFrozenSolidColorBrush(ColorBorder);
        SolidColorBrush BrushBackground = Brushes.White;

        public BubbleTip(UIElement uIElement)
        {
            // Without transparency the popup window would paint a solid background around the
            // rounded box, the shadow and the arrow.
            AllowsTransparency = true;
            StaysOpen = true;
            PopupAnimation = PopupAnimation.Fade;
            IsOpen = false;
            Placement = PlacementMode.Bottom;
            Grid grid = new Grid();
            // The 7-unit top margin leaves room for the 8-unit-tall arrow, so the arrow's base
            // overlaps the box's top edge by one unit.
            Border border = new Border()
            {
                CornerRadius = new CornerRadius(2),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 7, 0, 3),
                Padding = new Thickness(12, 5, 12, 5),
                BorderBrush = BrushBorder,
                Background = BrushBackground,
                Effect = new DropShadowEffect
                {
                    Color = ColorBorder,
                    Opacity = 0.15,
                    Direction = 270,
                    ShadowDepth = 2,
                    BlurRadius = 6
                },
                Child = uIElement
            };
            PathGeometry pathGeometry = new PathGeometry();
            // The points (0,8), (6,0) and (12,8) trace a triangle 12 wide and 8 tall with its tip
            // at the top; the figure is left open, so only the two sloped sides are stroked.
            PathFigure pathFigure = new PathFigure() { StartPoint = new Point(0, 8) };
            pathFigure.Segments.Add(new LineSegment { Point = new Point(6, 0) });
            pathFigure.Segments.Add(new LineSegment { Point = new Point(12, 8) });
            pathGeometry.Figures.Add(pathFigure);
            var arrow = new System.Windows.Shapes.Path()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Fill = BrushBackground,
                Stroke = BrushBorder,
                Data = pathGeometry,
                Margin = new Thickness(20, 0, 0, 0)
            };
            grid.Children.Add(border);
            // Added after the border, so it draws on top and its white fill covers the stretch of
            // the border's top line that it overlaps, 20 units from the left edge.
            grid.Children.Add(arrow);
            Child = grid;
        }
    }
}
