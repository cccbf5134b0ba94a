/*
 * Registers the summary-rank widget key with the module system and, on request, builds a
 * SecurityRankWidget tied to this module.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class SecurityRankModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SummaryRank;
        public override Widget CreateWidget() => new SecurityRankWidget(this);
    }
}
