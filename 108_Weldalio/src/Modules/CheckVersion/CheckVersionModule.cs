/*
 * Exports a module under the ViewableModule contract so composition can discover it; it is keyed
 * by InternalKeys.CheckVersion and supplies a CheckVersionWidget.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Modules.CheckVersion
{

    [Export(typeof(ViewableModule))]
    public class CheckVersionModule : ViewableModule
    {
        public CheckVersionModule()
        {
        }

        public override ModuleKey key => InternalKeys.CheckVersion;

        public override Widget CreateWidget()
        {
            // Each call builds a new widget bound to this module instance.
            return new CheckVersionWidget(this);
        }
    }
}
