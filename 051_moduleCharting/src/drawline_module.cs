/*
 * Registers the drawing-tools module as a MEF export of ViewableModule, keyed by
 * InternalKeys.DrawLineTools; its CreateWidget returns a new drawline_Widget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using System.Windows;

namespace Module.Charting
{
    [Export(typeof(ViewableModule))]
    public class drawline_module : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.DrawLineTools; }
        }

        public override Widget CreateWidget()
        {
            return new drawline_Widget(this);
        }
    }
}
