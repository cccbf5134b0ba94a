/*
 * Pairs a Label with its LabelConfig, a numeric value that starts at zero, and an optional extra
 * label. The constructor leaves the extra label null.
 */
using Weldalio.DataVisualization.Component;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Plugins
{
    internal class new_label_with_layout
    {
        public Label label;
        public LabelConfig config;
        public double value;
        public Label extra_label;

        public new_label_with_layout(Label label_value, LabelConfig config_value)
        {
            this.label = label_value;
            this.config = config_value;
            this.value = 0;

        }       
    }
}
