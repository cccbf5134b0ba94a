using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The hot-block count text: the text block that a block list's grids look up in their parent
    /// (get_first_visual_child) and write their row count into (replacecounttext).
    /// </summary>
    public class HotCountText : TextBlock
    {
    }
}
