/*
 * Supplies a module under the ViewableModule contract, whose widgets are SecurityBriefWidget
 * instances and whose key is InternalKeys.SecurityBrief.
 */
using Weldalio.Sdk.ModuleModel;
using Microsoft.Win32;

namespace Module.SecurityBrief
{
    /// <summary>
    /// MEF exports this class under the ViewableModule contract.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ViewableModule))]
    public class SecurityBriefModule : ViewableModule
    {
        public override Widget CreateWidget()
        {
            // Each call builds a new widget and passes this module to its constructor.
            return new SecurityBriefWidget(this);
        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.SecurityBrief;
            }
        }
    }
}
