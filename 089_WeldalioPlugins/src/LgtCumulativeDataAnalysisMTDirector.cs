/*
 * Describes the LgtCumulativeDataAnalysisMT plugin to the host and builds its business object. It
 * has no plugin class of its own. CreatePlugin makes a generic DataAnalysisMTPlugin typed with
 * this plugin's options and settings classes, then selects DataAnalysis.LgtCumulativeMT through
 * SetAnalysis. The environment is a DataAnalysisMTEnvironment created on first read and kept
 * afterwards.
 */
using System;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins;

public class LgtCumulativeDataAnalysisMTDirector : PluginDirectorBase
{
    private IEnvironment _environment;

    public override IEnvironment Environment
    {
        get
        {
            if (_environment == null)
            {
                // Several directors use the DataAnalysisMTEnvironment class, so each one reads its
                // name under its own key.
                _environment = new DataAnalysisMTEnvironment();
            }

            return _environment;
        }
    }
        
    public override string PluginID => "LgtCumulativeDataAnalysisMT";

    public override string FriendlyName
    {
        get
        {
            // The key carries the plugin's prefix; a missing or renamed key changes what the host
            // shows as the name.
            return Environment["LgtCumulativeDataAnalysisMTPluginName"];
        }
    }
        
    //版权信息
    public override string CopyrightText => PluginHelps.CopyrightText;
        
    //图标
    public override object DisplayIcon
    {
        get
        {
            return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.LuGuTongLeiJiChiGuModule");
        }
    }

    //指标默认大小
    public override PluginSize DefaultSize => new PluginSize(252, 202);

    public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
    {
        var pluginBusiness = new DataAnalysisMTPlugin<LgtCumulativeDataAnalysisMTOptions, LgtCumulativeDataAnalysisMTGeneralSettings, LgtCumulativeDataAnalysisMTSecureSettings>(director);

        // The analysis is chosen before the object is returned, so the host never receives a
        // plugin without one set.
        pluginBusiness.SetAnalysis(DataAnalysis.LgtCumulativeMT);
            
        return pluginBusiness;
    }
}
