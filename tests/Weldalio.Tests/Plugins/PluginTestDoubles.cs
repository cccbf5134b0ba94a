using System;
using System.Collections.Generic;

using Weldalio.Plugin.Interface;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// A plug-in as the framework sees one: group, director, and the messages it received.
    /// </summary>
    internal class TestPlugin : IPluginBusiness
    {
        public TestPlugin(IPluginDirectorCommon director, PluginGroupIDs group = PluginGroupIDs.One)
        {
            Director = director;
            PluginGroupID = (int)group;
        }

        public List<PluginMessageArgs> Received { get; } = new List<PluginMessageArgs>();

        public Exception ThrowOnReceive { get; set; }

        public IPluginDirectorCommon Director { get; set; }

        public string PluginGuid { get; set; } = string.Empty;

        public int PluginGroupID { get; set; }

        public int ChannelID => (int)ChannelIDs.One;

        public string PluginSettingFilePath => string.Empty;

        public void SaveSettings() { }

        public bool DeleteSettings() => false;

        public void CastMessage(PluginMessageArgs args) => PluginsManagerCenter.CastToAllBusinesses(args);

        public void ReceviceMessage(PluginMessageArgs args)
        {
            if (ThrowOnReceive != null)
                throw ThrowOnReceive;
            Received.Add(args);
        }
    }

    internal class TestDirector : PluginDirectorBase
    {
        private readonly string _pluginID;

        public TestDirector(string pluginID) => _pluginID = pluginID;

        public override string PluginID => _pluginID;

        public override string FriendlyName => _pluginID;

        public override IEnvironment Environment => null;

        public override object DisplayIcon => null;

        public override PluginSize DefaultSize => new PluginSize(200, 100);

        public override string CopyrightText => string.Empty;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new TestPlugin(director);
    }
}
