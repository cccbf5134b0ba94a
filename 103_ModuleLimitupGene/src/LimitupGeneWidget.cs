/*
 * A Widget for the module it is given, adding nothing beyond the base constructor.
 */
using System.Windows.Controls;

using Weldalio.Sdk;

using Weldalio.Sdk.ModuleModel;

namespace Module.LimitupGene
{
    public class LimitupGeneWidget : Widget
    {
        public LimitupGeneWidget(ViewableModule module) : base(module)
        {
        }
    }
}
