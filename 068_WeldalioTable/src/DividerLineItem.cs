/*
 * Holds one divider line's settings: the security code and market that select its row, plus theme
 * brush key, width, dash type and label.
 */
namespace Weldalio.Table;

using Weldalio.UI;

public class DividerLineItem
{
    public string SecurityCode { get; set; }
    public string Market { get; set; }
    public string BrushKey { get; set; } = BrushKeys.Yellow6;
    public double Opacity { get; set; } = 1.0;
    public double LineWidth { get; set; } = 1;
    public string Label { get; set; } = string.Empty;

    public int DashLineType { get; set; }
}
