/*
 * Exports this module through MEF as a ViewableModule under the TapeAnalysis key, and each
 * CreateWidget call builds a new widget for it.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;

namespace module
{
    [Export(typeof(ViewableModule))]
    public class panmian_analysis_module : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.TapeAnalysis; }
        }
        public override Widget CreateWidget()
        {
            return new panmian_analysis_Widget(this);
        }
    }
}
