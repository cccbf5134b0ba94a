/*
 * Makes a module discoverable through MEF composition; it reports the FunctionSearch key and
 * supplies a FunctionSearchWidget constructed with this module instance.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.FunctionSearch
{
    /// <summary>
    /// The export contract is the ViewableModule base type, so imports must request ViewableModule,
    /// not FunctionSearchModule.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class FunctionSearchModule : ViewableModule
    {
        public FunctionSearchModule()
        {
        }
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.FunctionSearch;
            }
        }

        public override Widget CreateWidget()
        {
            // Each call returns a new widget instance.
            return new FunctionSearchWidget(this);
        }
    }
}
