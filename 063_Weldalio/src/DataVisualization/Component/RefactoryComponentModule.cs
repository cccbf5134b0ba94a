/*
 * Registers the refactory component under WidgetKeys.RefactoryComponent; CreateObject returns a
 * new ComponentAgent bound to this module on each call.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component
{
    public class RefactoryComponentModule : ViewableModule
    {
        public RefactoryComponentModule()
        {
        }


        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.RefactoryComponent;
            }
        }

        public override object CreateObject()
        {
            return new ComponentAgent(this);
        }
    }

}
