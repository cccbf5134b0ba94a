/*
 * Registers a viewable module under WidgetKeys.NewBidAskBoard that builds a NewBidAskBoardWidget
 * from itself, and defines a small holder that pairs a Label with its LabelConfig, a numeric value
 * and an optional second label.
 */
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    internal class new_label_with_layout
    {
        public Label label = null;
        public LabelConfig config = null;

        public double value = 0;

        public Label extra_label = null;

        public new_label_with_layout(Label label_value, LabelConfig config_value)
        {
            this.label = label_value;
            this.config = config_value;
            // The value starts at zero, and extra_label stays null until a caller sets it.
            this.value = 0;
        }
    }

    public class NewBidAskBoardModule : ViewableModule
    {
        public NewBidAskBoardModule()
        {
        }

        public override string WidgetKey
        {
            get { return WidgetKeys.NewBidAskBoard; }
        }

        public override Widget CreateWidget()
        {
            // Each call builds a new widget rather than reusing an earlier one.
            return new NewBidAskBoardWidget(this);
        }
    }
}
