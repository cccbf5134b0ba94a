using System;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins;

public class SellingShortDataAnalysisMTDirector : PluginDirectorBase
{
    private IEnvironment _environment;

    public override IEnvironment Environment
    {
        get
        {
            if (_environment == null)
            {
                // Built the first time Environment is read, for example by FriendlyName, then
                // reused.
                _environment = new DataAnalysisMTEnvironment();
            }

            return _environment;
        }
    }
        
    public override string PluginID => "SellingShortDataAnalysisMT";

    public override string FriendlyName
    {
        get
        {
            // The name is read under this exact key; the environment must hold a matching entry
            // for a name to be found.
            return Environment["SellingShortDataAnalysisMTMTPluginName"];
        }
    }
        
    //版权信息
    public override string CopyrightText => PluginHelps.CopyrightText;
        
    //图标
    public override object DisplayIcon
    {
        get
        {
            return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RongQuanYuEModule");
        }
    }

    //指标默认大小
    public override PluginSize DefaultSize => new PluginSize(252, 202);

    public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
    {
        var pluginBusiness = new DataAnalysisMTPlugin<SellingShortDataAnalysisMTOptions, SellingShortDataAnalysisMTGeneralSettings, SellingShortDataAnalysisMTSecureSettings>(director);

        // The analysis is chosen before returning, so the host never gets the plugin without one
        // set.
        pluginBusiness.SetAnalysis(DataAnalysis.SellingShortMT);
            
        return pluginBusiness;
    }
}
