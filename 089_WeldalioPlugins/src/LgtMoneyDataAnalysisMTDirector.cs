using System;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins;

public class LgtMoneyDataAnalysisMTDirector : PluginDirectorBase
{
    private IEnvironment _environment;

    public override IEnvironment Environment
    {
        get
        {
            // Built on the first read of Environment, which FriendlyName triggers, and kept for
            // every later read.
            if (_environment == null)
            {
                _environment = new DataAnalysisMTEnvironment();
            }

            return _environment;
        }
    }
        
    public override string PluginID => "LgtMoneyDataAnalysisMT";

    public override string FriendlyName
    {
        get
        {
            return Environment["LgtMoneyDataAnalysisMTPluginName"];
        }
    }
        
    //版权信息
    public override string CopyrightText => PluginHelps.CopyrightText;
        
    //图标
    public override object DisplayIcon
    {
        get
        {
            return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.LuGuTongMaiRuJinEModule");
        }
    }

    //指标默认大小
    public override PluginSize DefaultSize => new PluginSize(252, 202);

    public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
    {
        // Each call yields a new object bound to the given director.
        var pluginBusiness = new DataAnalysisMTPlugin<LgtMoneyDataAnalysisMTOptions, LgtMoneyDataAnalysisMTGeneralSettings, LgtMoneyDataAnalysisMTSecureSettings>(director);

        // This call is the only thing that separates this plugin from the other analysis plugins
        // built on the same generic class.
        pluginBusiness.SetAnalysis(DataAnalysis.LgtMoneyMT);
            
        return pluginBusiness;
    }
}
