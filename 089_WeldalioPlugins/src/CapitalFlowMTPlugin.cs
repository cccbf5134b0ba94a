using System;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Security = Weldalio.Core.Security;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 资金 (capital flow) plug-in, made by its director and by the pages
    /// by its id: the capital-flow module's widget (005's module, key CapitalFlow) in the plug-in
    /// frame. The security set on the plug-in, or cast to it by a plug-in of its group, goes to the
    /// widget; the art canvas switches of the pages (IShowArtCanvas) and the data feed are the
    /// widget's.
    /// </summary>
    public class CapitalFlowMTPlugin : MTPluginBase<CapitalFlowMTOptions, CapitalFlowMTGeneralSettings, CapitalFlowMTGeneralSettings>, Weldalio.Context.ISecuritySettable, IShowArtCanvas
    {
        private readonly Widget flowWidget;

        public override bool isLogicSealMember { get; set; } = true;

        public CapitalFlowMTPlugin(IPluginDirectorCommon director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            flowWidget = ModuleHost.CreateWidget(WidgetKeys.CapitalFlow);
            MTPluginContent = flowWidget;
        }

        public Security Security
        {
            get => (flowWidget as ISecuritySettable)?.Security;
            set
            {
                if (flowWidget is ISecuritySettable settable && !Security.IsNullOrBad(value))
                {
                    settable.Security = value;
                }
            }
        }

        public bool isShowArtCanvas
        {
            get => (flowWidget as IShowArtCanvas)?.isShowArtCanvas ?? false;
            set
            {
                if (flowWidget is IShowArtCanvas canvas)
                {
                    canvas.isShowArtCanvas = value;
                }
            }
        }

        public void SetArtCanvasHeight(double Height)
        {
            (flowWidget as IShowArtCanvas)?.SetArtCanvasHeight(Height);
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            PluginsManagerCenter.CastToAllBusinesses(args);
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                Security = securityArgs.CastSecurity;
            }
        }

        public override void MarketChanged(string market)
        {
            flowWidget?.MarketChanged(market);
        }

        public override void StartDataFeed()
        {
            flowWidget?.StartDataFeed();
        }

        public override void StopDataFeed()
        {
            flowWidget?.StopDataFeed();
        }
    }
}
