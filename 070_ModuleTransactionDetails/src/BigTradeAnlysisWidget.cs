/*
 * Hosts one NewBigTradeAnlysis control inside a widget and passes incoming head and data pairs
 * straight to it.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using HuaCodeHead = Weldalio.Context.Misc.HuaCodeHead;

namespace Module.TransactionDetails
{
    public class BigTradeAnlysisWidget : Widget, IHuaCodeInterface
    {
        /// <summary>
        /// Created once with the widget, so each layout from CreateDefaultLayout shows the control
        /// that SetData fills.
        /// </summary>
        NewBigTradeAnlysis big = new NewBigTradeAnlysis();

        public BigTradeAnlysisWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            layout.Content = big;
            // The transparent background is set only when the default layout is built.
            Background = System.Windows.Media.Brushes.Transparent;
            return layout;
        }

        public override void MarketChanged(string market)
        {
        }

        public void SetData(HuaCodeHead head, string Data)
        {
            big.SetData(head, Data);
        }

        /// <summary>
        /// No feed starts here, so data reaches the control only through SetData.
        /// </summary>
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
