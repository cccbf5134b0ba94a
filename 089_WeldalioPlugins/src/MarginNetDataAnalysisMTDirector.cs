using System;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins;

public class MarginNetDataAnalysisMTDirector : PluginDirectorBase
{
    private IEnvironment _environment;

    public override IEnvironment Environment
    {
        get
        {
            if (_environment == null)
            {
                // Created once, when Environment is first read; FriendlyName is one such reader.
                _environment = new DataAnalysisMTEnvironment();
            }

            return _environment;
        }
    }
        
    public override string PluginID => "MarginNetDataAnalysisMT";

    public override string FriendlyName
    {
        get
        {
            return Environment["MarginNetDataAnalysisMTPluginName"];
        }
    }
        
    //版权信息
    public override string CopyrightText => PluginHelps.CopyrightText;
        
    //图标
    public override object DisplayIcon
    {
        get
        {
            return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RongQuanMaiChuJinEModule");
        }
    }

    //指标默认大小
    public override PluginSize DefaultSize => new PluginSize(252, 202);

    public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
    {
        // The type arguments line up with those that MarginNetDataAnalysisMTOptions gives its base
        // class, so the options and settings types agree.
        var pluginBusiness = new DataAnalysisMTPlugin<MarginNetDataAnalysisMTOptions, MarginNetDataAnalysisMTGeneralSettings, MarginNetDataAnalysisMTGeneralSettings>(director);

        // The analysis is set before returning, so the host only ever sees a configured plugin.
        pluginBusiness.SetAnalysis(DataAnalysis.MarginMT);
            
        return pluginBusiness;
    }
}
