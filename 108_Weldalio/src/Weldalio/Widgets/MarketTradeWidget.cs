/*
 * Module widget whose content is a transparent UserControl wrapping a UserControl1. Its
 * market-change and data-feed overrides have empty bodies, so it reacts to neither.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class MarketTradeWidget : Weldalio.Sdk.ModuleModel.Widget
    {
        public MarketTradeWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Content = CreateDefaultLayout();
            this.Background = QuickBrushes.Transparent;
        }

        /// <summary>
        /// Always reports true; the empty setter discards any assignment.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set { }
        }


        /// <summary>
        /// Builds a new wrapper and a new UserControl1 on every call.
        /// </summary>
        public System.Windows.Controls.UserControl CreateDefaultLayout()
        {
            UserControl view = new UserControl() { Content = new UserControl1(), Background = QuickBrushes.Transparent};
            return view;
        }


        public override void MarketChanged(string market)
        {
        }


        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
