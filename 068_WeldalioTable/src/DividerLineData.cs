/*
 * Holds one divider line's style for one security. Id joins code and market with an underscore,
 * e.g. code "A1" and market "M" give "A1_M".
 */
using Weldalio.UI;

namespace Weldalio.Table;

public class DividerLineData
{
    public string SecurityCode { get; set; }

    public string Market { get; set; }

    public int DashLineType { get; set; }

    public string Id => SecurityCode + "_" + Market;

    public string BrushKey { get; set; } = BrushKeys.Yellow6;

    public double Opacity { get; set; } = 1.0;

    public double LineWidth { get; set; } = 1.0;

    public string Label { get; set; } = string.Empty;
}
