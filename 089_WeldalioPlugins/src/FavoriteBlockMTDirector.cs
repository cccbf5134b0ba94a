using System;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;


namespace Weldalio.Plugins;

public class FavoriteBlockMTDirector : PluginDirectorBase
{
    /// <summary>
    /// Stays null until Environment is first read.
    /// </summary>
    private IEnvironment _environment;

    public override IEnvironment Environment
    {
        get
        {
            // FriendlyName goes through this getter, so asking for the name is enough to create
            // the environment. Later reads reuse the same instance.
            if (_environment == null)
            {
                _environment = new FavoriteBlockMTEnvironment();
            }

            return _environment;
        }
    }
        
    public override string PluginID => "FavoriteBlockMT";

    public override string FriendlyName
    {
        get
        {
            return Environment["PluginName"];
        }
    }
        
    //图标
    public override object DisplayIcon
    {
        get
        {
            return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.FavoriteBlockMT");
        }
    }

    //指标默认大小
    public override PluginSize DefaultSize => new PluginSize(800, 400);

    //版权信息
    public override string CopyrightText => PluginHelps.CopyrightText;
        
    public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
    {
        // The director passed in is handed on to the plugin, not necessarily this one.
        var pluginBusiness = new FavoriteBlockMTPlugin(director);

        return pluginBusiness;
    }
}
