/*
 * Exports, through MEF, a ViewableModule keyed by InternalKeys.IwencaiSelectedSecurities whose
 * CreateWidget builds a new Iwencai_selected_securites_Widget bound to it.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.TorteLio
{
    [Export(typeof(ViewableModule))]
    public class Iwencai_selected__securities_module : ViewableModule
    {
        public override ModuleKey key => InternalKeys.IwencaiSelectedSecurities;
        public override Widget CreateWidget()
        {
            return new Iwencai_selected_securites_Widget(this);
        }
    }
}
