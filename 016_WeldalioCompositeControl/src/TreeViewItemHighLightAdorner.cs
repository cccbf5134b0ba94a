/*
 * Adorner that draws a horizontal marker line over a TreeView at a position read from the tree's
 * Tag.
 */
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Weldalio.CompositeControl;

public class TreeViewItemHighLightAdorner : Adorner
{
    private static readonly Pen _transparentPen = new(
        new SolidColorBrush(Colors.Transparent),
        0);

    public TreeViewItemHighLightAdorner(UIElement adornedElement)
        : base(adornedElement)
    {
    }

    /// <summary>
    /// With Tag set to (120, 48) the line runs from (0, 48) to (120, 48); without a Point Tag, a
    /// zero-length transparent line is drawn instead.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        if (AdornedElement is TreeView treeView)
            if (treeView.Tag is Point point)
            {
                var startPoint = new Point(0, point.Y);
                var endPoint = new Point(point.X, point.Y);
                var pen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.T4);
                drawingContext.DrawLine(pen, startPoint, endPoint);
                return;
            }

        drawingContext.DrawLine(_transparentPen, new Point(0, 0), new Point(0, 0));
    }
}
