using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The hot-block name text: the text block that a block list's grids look up in their parent
    /// (get_first_visual_child) and hand their security to when it has none. The name blocks
    /// (089/076/032 HotNameTextBlock) derive from it and fill its Text.
    /// </summary>
    public class Hotnametext : TextBlock
    {
    }
}
