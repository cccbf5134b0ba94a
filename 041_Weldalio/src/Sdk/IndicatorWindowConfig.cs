/*
 * A plain property bag with no logic: window state, dragged and custom group lists, the last
 * selection and four panel sizes, each starting null, false or 0 until set.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk;

public class IndicatorWindowConfig
{
    public bool IsMaximum { get; set; }
    public List<string>? DragIndicatorList { get; set; }
    public string? LastSelectIndicatorName { get; set; }
    public string? LastSelectIndicatorId { get; set; }
    public double LeftTopTreeViewHeight { get; set; }
    public double LeftBottomTreeViewHeight { get; set; }
    public double LeftContainerWidth { get; set; }
    public double RightContainerWidth { get; set; }
    public List<string?>? CustomIndicatorGroupList { get; set; }
}
