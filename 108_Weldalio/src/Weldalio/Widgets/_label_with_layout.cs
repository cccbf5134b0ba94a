/*
 * Pairs a WPF Label with its LabelConfig plus a mutable value and display text; the constructor
 * starts value at 0 and show_price empty, leaving extra_label null.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    class _label_with_layout
    {
        public System.Windows.Controls.Label label;
        public LabelConfig config;
        public double value;
        public string show_price;
        public System.Windows.Controls.Label extra_label;
        public _label_with_layout(System.Windows.Controls.Label label_value, LabelConfig config_value)
        {
            this.label = label_value;
            this.config = config_value;
            value = 0;
            show_price = string.Empty;
        }
    }
}
