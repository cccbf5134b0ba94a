/*
 * Maps the change-list widget key to a new ChangeGridWidget, which is created bound to this
 * module.
 */
using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class ChangeGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.ChangeList;

        public override Widget CreateWidget()
        {
            return new ChangeGridWidget(this);
        }
    }
}
