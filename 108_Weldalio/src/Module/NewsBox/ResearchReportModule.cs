/*
 * Registers the research report view as a viewable module through a MEF export; its key is
 * InternalKeys.ResearchReport, and each CreateWidget call returns a new ResearchReportWidget bound
 * to this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;

namespace Module.NewsBox
{
    [System.ComponentModel.Composition.Export(typeof(ViewableModule))]
    public class ResearchReportModule : ViewableModule
    {
        public ResearchReportModule()
        {
        }

        public override ModuleKey key => InternalKeys.ResearchReport;

        public override Widget CreateWidget()
        {
            return new ResearchReportWidget(this);
        }
    }
}
