/*
 * Describes the BlockSameMT plugin to the host: its identifier, icon, default 500 by 500 size, and
 * a friendly name read from a lazily created environment. Its factory methods build
 * BlockSameMTPlugin instances and pass an empty GUID when none is given.
 */
using Weldalio.Plugin.Interface;
using System;

namespace Weldalio.Plugins
{
    public class BlockSameMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // The environment is created on first access and reused afterwards, so
                // FriendlyName and every later lookup share one instance.
                if (this._environment == null)
                    this._environment = new BlockSameMTEnvironment();
                return this._environment;
            }

        }
        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.BlockSame");
        public override PluginSize DefaultSize => new PluginSize(500, 500);
        public override string FriendlyName => this.Environment["PluginName"];
        public override string PluginID => "BlockSameMT";
        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new BlockSameMTPlugin(director, "");
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new BlockSameMTPlugin(director, pluginGuid);
        }

    }
}
