/*
 * Draws a single solid horizontal line, 2 units thick, at height Y from X1 to X2 over the adorned
 * element.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Sdk.Config;

internal class DropLineAdorner : Adorner
{
    public double Y { get; set; }
    public double X1 { get; set; }
    public double X2 { get; set; }

    private readonly Pen _pen = new Pen(Theme.Brushes[BrushKeys.L4], 2d) { DashStyle = DashStyles.Solid };

    public DropLineAdorner(UIElement el) : base(el)
    {
        _pen.Freeze();
        // Turning off hit testing lets pointer input pass through the line to the elements beneath
        // it.
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext dc)
    {
        dc.DrawLine(_pen, new Point(X1, Y), new Point(X2, Y));
    }
}
