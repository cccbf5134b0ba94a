/*
 * Hosts a single OverIndicatorGroup as the widget's content, with the default font configuration
 * applied. The widget has no data feed: market changes, start and stop are all no-ops.
 */
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
namespace Weldalio.Widgets
{
    public class OverIndicatorWidget : Widget
    {
        public OverIndicatorWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = CreateDefaultLayout();
        }
        /// <summary>
        /// Always false, unlike the OverIndicatorGroup it contains, which reports true. The setter
        /// ignores its value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        readonly OverIndicatorGroup _overIndicatorGroup = new OverIndicatorGroup();
        public UserControl CreateDefaultLayout()
        {
            var layout = new UserControl() { Content = _overIndicatorGroup };
            WidgetExtension.SetDefaultFontConfig(layout);
            return layout;
        }

        public override void MarketChanged(string market) { }

        public override void StartDataFeed() { }

        public override void StopDataFeed() { }
    }
}
