/*
 * Draws a horizontal line on an adorned tree view whose Tag holds a Point, using X as its length
 * and Y as its height.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component;

public class TreeViewItemHighLightAdorner : Adorner
{
    private static readonly Pen _transparentPen = new(new SolidColorBrush(Colors.Transparent), 0.0);

    public TreeViewItemHighLightAdorner(UIElement adornedElement) : base(adornedElement)
    {
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // A Tag of (120, 30) yields a line from (0, 30) to (120, 30); any other element or Tag
        // type falls through.
        if (AdornedElement is System.Windows.Controls.TreeView treeView && treeView.Tag is Point size)
        {
            var p1 = new Point(0.0, size.Y);
            var p2 = new Point(size.X, size.Y);
            var pen = Pens.MakePen(BrushKeys.T4);
            drawingContext.DrawLine(pen, p1, p2);
        }
        else
        {
            // Zero-length and transparent, so nothing visible is drawn.
            drawingContext.DrawLine(_transparentPen, new Point(), new Point());
        }
    }
}
