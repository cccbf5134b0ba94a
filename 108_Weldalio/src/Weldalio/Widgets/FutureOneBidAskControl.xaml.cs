/*
 * Pairs a WPF TextBlock with its LabelConfig, along with a numeric value and the price text shown
 * for it; a new pair starts with no value.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    internal class TextBlockWithLayout
    {
        public System.Windows.Controls.TextBlock TextBlock { get; set; }
        public LabelConfig LabelConfig { get; set; }
        public double Value { get; set; }
        public string DisplayPrice { get; set; }

        public TextBlockWithLayout(System.Windows.Controls.TextBlock textBlock, LabelConfig labelConfig)
        {
            TextBlock = textBlock;
            LabelConfig = labelConfig;
            // Zero and an empty string stand until a caller sets them.
            Value = 0;
            DisplayPrice = string.Empty;
        }
    }

}
