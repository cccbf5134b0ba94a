/*
 * Registers the new field grid as a viewable module under the NewWatchWidget key; its widget is a
 * NewWatchWidget built over this module.
 */
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets.NewFieldGrid
{
    public class NewFieldGridModule : ViewableModule
    {
        public NewFieldGridModule()
        {
            
        }

        /// <summary>
        /// CreateWidget passes this module instance to the widget it builds.
        /// </summary>
        public override string WidgetKey => WidgetKeys.NewWatchWidget;

        public override Widget CreateWidget()
        {
            return new NewWatchWidget(this);
        }
    }
}
