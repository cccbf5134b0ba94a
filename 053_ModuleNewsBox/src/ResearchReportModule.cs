/*
 * Exports the research report view through MEF as a ViewableModule keyed by
 * InternalKeys.ResearchReport; each CreateWidget call returns a new ResearchReportWidget
 * constructed with this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Module.NewsBox
{
    [Export(typeof(ViewableModule))]
    public class ResearchReportModule : ViewableModule
    {
        public ResearchReportModule()
        {
        }

        #region ViewableModule

        public override ModuleKey key
        {
            get { return InternalKeys.ResearchReport; }
        }

        public override Widget CreateWidget()
        {
            return new ResearchReportWidget(this);
        }

        #endregion
    }
}
