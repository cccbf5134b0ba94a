using System;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins;

public class NetDataAnalysMTDirector : PluginDirectorBase
{
    private IEnvironment _environment;

    public override IEnvironment Environment
    {
        get
        {
            if (_environment == null)
            {
                // Made on the first read of Environment and kept for later reads.
                _environment = new DataAnalysisMTEnvironment();
            }

            return _environment;
        }
    }
        
    /// <summary>
    /// The ID string is spelled differently from the class name, so search by the string when
    /// tracing this plugin.
    /// </summary>
    public override string PluginID => "NetDataAnalysisMT";

    public override string FriendlyName
    {
        get
        {
            return Environment["NetDataAnalysisMTPluginName"];
        }
    }
        
    //版权信息
    public override string CopyrightText => PluginHelps.CopyrightText;
        
    //图标
    public override object DisplayIcon
    {
        get
        {
            return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RongZiMaiRuJinEModule");
        }
    }

    //指标默认大小
    public override PluginSize DefaultSize => new PluginSize(252, 202);

    public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
    {
        var pluginBusiness = new DataAnalysisMTPlugin<NetDataAnalysMTOptions, NetDataAnalysMTGeneralSettings, NetDataAnalysMTSecureSettings>(director);

        // Only this choice distinguishes this plugin from the other directors built on the same
        // generic class.
        pluginBusiness.SetAnalysis(DataAnalysis.NetMT);
            
        return pluginBusiness;
    }
}
