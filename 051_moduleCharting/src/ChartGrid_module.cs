/*
 * Registers a viewable module under the ChartGrid key for MEF export; each CreateWidget call
 * builds a new ChartGridWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.Charting
{
    [Export(typeof(ViewableModule))]
    public class ChartGrid_module : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.ChartGrid; }
        }
        public override Widget CreateWidget()
        {
            return new ChartGridWidget(this);
        }
    }
}
