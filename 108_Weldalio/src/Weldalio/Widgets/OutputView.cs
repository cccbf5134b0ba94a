/*
 * Display pair of text and brush key, defaulting to a placeholder and the unchanged-data brush.
 */
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class OutputView
    {
        public string Value { get; set; } = "--";
        public string ForegroundKey { get; set; } = BrushKeys.DataUnchanged;
    }
}
