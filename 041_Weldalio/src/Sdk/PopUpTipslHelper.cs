/*
 * Builds the content of a tooltip popup: a Grid holding a small triangular arrow and a rounded
 * Border around the given element, both filled from the Blue4 brush. GetTipPopupChild styles a
 * TextBlock and puts the arrow at the bottom, pointing down. GetTipPopupChildTop takes any element
 * without restyling it and puts the arrow on top, pointing up.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    public class PopUpTipslHelper
    {
        public static UIElement GetTipPopupChild(TextBlock tbTip, int maxWidth = 124,double marginLeft = 20)
        {
            if (tbTip == null)
            {
                return null;
            }
            // Wrapping, together with the Grid's MaxWidth, keeps long text inside the given width.
            tbTip.TextWrapping = TextWrapping.Wrap;
            tbTip.HorizontalAlignment = HorizontalAlignment.Center;
            tbTip.VerticalAlignment = VerticalAlignment.Center;
            tbTip.SetForegroundKey(BrushKeys.C1);
            Grid main_grid = new Grid() { MaxWidth = maxWidth };

            SetPath(main_grid, tbTip, false, marginLeft);

            return main_grid;
        }

        public static UIElement GetTipPopupChildTop(FrameworkElement tbTip, int maxWidth = 144,double marginLeft = 20)
        {
            if (tbTip == null)
            {
                return null;
            }
            Grid main_grid = new Grid() { MaxWidth = maxWidth };

            SetPath(main_grid, tbTip, true, marginLeft);

            return main_grid;
        }

        public static void SetPath(Grid main_grid,FrameworkElement tbTip,bool isUp,double marginLeft = 20)
        {
            // The 8-pixel top and 10-pixel bottom margins leave room for the 8-pixel-high arrow at
            // either edge.
            Border border = new Border() { CornerRadius = new CornerRadius(3), Margin = new Thickness(0, 8, 0, 10), Padding = new Thickness(8, 6, 8, 6) };
            border.SetBackgroundKey(BrushKeys.Blue4);
            border.Child = tbTip;

            var pathGeometry = new PathGeometry();
            Path path;
            if (isUp)
            {
                // The upward arrow has its tip at (6,0) and its base along y=8; the downward one
                // is the same 12 × 8 triangle flipped.
                var pathfigure = new PathFigure() { StartPoint = new Point(6, 0) };
                pathfigure.Segments.Add(new LineSegment { Point = new Point(0, 8) });
                pathfigure.Segments.Add(new LineSegment { Point = new Point(12, 8) });
                pathGeometry.Figures.Add(pathfigure);
                path = new Path() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            }
            else
            {
                var pathfigure = new PathFigure() { StartPoint = new Point(6, 8) };
                pathfigure.Segments.Add(new LineSegment { Point = new Point(0, 0) });
                pathfigure.Segments.Add(new LineSegment { Point = new Point(12, 0) });
                pathGeometry.Figures.Add(pathfigure);
                path = new Path() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
            }
            path.SetResourceReference(Shape.FillProperty, BrushKeys.Blue4);
            path.Data = pathGeometry;
            // marginLeft sets the arrow's distance from the left edge. The bottom margin 4 puts
            // the downward arrow 4 above the Grid bottom, overlapping the border by 2 pixels, and
            // does not move the top-aligned arrow.
            path.Margin = new Thickness(marginLeft, 0, 0, 4);
            // The arrow is added before the border, so the border is drawn over it where they
            // overlap.
            main_grid.Children.Add(path);
            main_grid.Children.Add(border);
        }

        
    }
}
