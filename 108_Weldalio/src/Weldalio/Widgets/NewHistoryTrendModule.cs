/*
 * Registers a module that reports the new history trend key and builds a NewHistoryTrendWidget
 * bound to itself.
 */
using System.Windows;
using Weldalio.Sdk.ModuleModel;


namespace Weldalio.Widgets
{
    public class NewHistoryTrendModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.NewHistoryTrend;

        public override Widget CreateWidget()
        {
            return new NewHistoryTrendWidget(this);
        }
    }
}
