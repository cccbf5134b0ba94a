/*
 * Exposes the bid/ask board as a MEF-exported ViewableModule that passes itself to each widget it
 * creates, and pairs a board label with its config and current value.
 */
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Module.BidAskBoard
{
    [Export(typeof(ViewableModule))]
    public class BidAskBoardModule : ViewableModule
    {
        public BidAskBoardModule() : base()
        {
        }

        public override ModuleKey key => InternalKeys.BidAskBoard;

        public override Widget CreateWidget() => new BidAskBoardWidget(this);
    }
    public struct label_with_layout
    {
        public Label label;
        public LabelConfig config;
        public double value;
        public string show_price;
        /// <summary>
        /// Sets value to zero and show_price to an empty string, so show_price is never null after
        /// construction.
        /// </summary>
        public label_with_layout(Label label_value, LabelConfig config_value) {
            label = label_value;
            config = config_value;
            value = 0;
            show_price = String.Empty;
        }
    }
}
