using System;
using System.IO;

using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Plugin.XMLSerialize;
using Weldalio.Plugins;
using ErrorEventArgs = Weldalio.Plugin.Interface.ErrorEventArgs;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    [Collection("Plugins")]
    public class PluginFrameworkTests
    {
        private static string NewID() => "Test" + Guid.NewGuid().ToString("N") + "MT";

        private static TestPlugin Create(string pluginID, PluginGroupIDs group, string guid = null)
        {
            var plugin = (TestPlugin)(guid == null ? PluginInfoFactory.CreatePlugin(pluginID) : PluginInfoFactory.CreatePlugin(pluginID, guid));
            plugin.PluginGroupID = (int)group;
            return plugin;
        }

        [Fact]
        public void Registered_director_creates_plugins_that_join_the_message_center()
        {
            var id = NewID();
            PluginInfoFactory.RegistPluguin(new[] { new TestDirector(id) });

            Assert.Equal(id, PluginInfoFactory.GetPlugin(id).Director.FriendlyName);
            var shared = Create(id, PluginGroupIDs.One);
            var own = Create(id, PluginGroupIDs.One, "guid-1");
            Assert.Equal(string.Empty, shared.PluginGuid);
            Assert.Equal("guid-1", own.PluginGuid);

            PluginsManagerCenter.CastToSameTypeBusinesses(id, new PluginMessageArgs(shared));
            Assert.Single(own.Received);
            Assert.Empty(shared.Received);

            Assert.Null(PluginInfoFactory.GetPlugin(NewID()));
            Assert.Null(PluginInfoFactory.CreatePlugin(NewID()));
        }

        [Fact]
        public void Block_cast_reaches_the_enabled_group_of_the_sender_only()
        {
            string a = NewID(), b = NewID();
            PluginInfoFactory.RegistPluguin(new[] { new TestDirector(a), new TestDirector(b) });
            var source = Create(a, PluginGroupIDs.Two);
            var sameGroup = Create(a, PluginGroupIDs.Two);
            var otherKindSameGroup = Create(b, PluginGroupIDs.Two);
            var otherGroup = Create(b, PluginGroupIDs.Three);
            var noGroup = Create(b, PluginGroupIDs.None);

            PluginsManagerCenter.CastToAllBusinesses(new PluginBlockArgs(source, PluginBlockArgs.ConditionCallBack) { CastBlock = new Block(881, "block") });

            Assert.Single(sameGroup.Received);
            Assert.Single(otherKindSameGroup.Received);
            Assert.Empty(otherGroup.Received);
            Assert.Empty(noGroup.Received);
            Assert.Empty(source.Received);

            var noLink = Create(a, PluginGroupIDs.None);
            var alsoNoLink = Create(b, PluginGroupIDs.None);
            PluginsManagerCenter.CastToAllBusinesses(new PluginBlockArgs(noLink, PluginBlockArgs.ConditionCallBack) { CastBlock = new Block(881) });
            PluginsManagerCenter.CastToAllBusinesses(new PluginBlockArgs(source, PluginBlockArgs.ConditionCallBack) { CastBlock = Block.BadBlock });
            Assert.Empty(alsoNoLink.Received);
            Assert.Single(sameGroup.Received);
        }

        [Fact]
        public void Casts_to_chosen_kinds_skip_other_kinds_and_report_failing_receivers()
        {
            string a = NewID(), b = NewID(), c = NewID();
            PluginInfoFactory.RegistPluguin(new[] { new TestDirector(a), new TestDirector(b), new TestDirector(c) });
            var source = Create(a, PluginGroupIDs.One);
            var failing = Create(b, PluginGroupIDs.One);
            var receiving = Create(b, PluginGroupIDs.One);
            var notChosen = Create(c, PluginGroupIDs.One);
            failing.ThrowOnReceive = new InvalidOperationException("receiver failed");
            ErrorEventArgs reported = null;
            Action<ErrorEventArgs> handler = e => reported = e;
            PluginsManagerCenter.ExceptionEventHandler += handler;
            try
            {
                PluginsManagerCenter.CastToMultipleBusinesses(new[] { a, b }, new PluginMessageArgs(source));
            }
            finally
            {
                PluginsManagerCenter.ExceptionEventHandler -= handler;
            }

            Assert.Single(receiving.Received);
            Assert.Empty(notChosen.Received);
            Assert.Same(failing.ThrowOnReceive, Assert.Single(reported.Exceptions));
        }

        [Fact]
        public void Plugin_settings_survive_the_settings_file()
        {
            var options = new KeyStatisticsMTOptions(new KeyStatisticsMTGeneralSettings
            {
                PluginGroupID = PluginGroupIDs.Three,
                ChannelID = ChannelIDs.One,
                TypeSize = TypeSizes.Small,
                DataDirection = DataDirection.Vertical,
            }, new KeyStatisticsMTSecureSettings());
            var file = Path.Combine(Path.GetTempPath(), $"Settings.{NewID()}.xml");
            try
            {
                SerializationHelper.SerializeXML(new SerializedPluginSettings(options.GetSerializedSettings()), file);
                var loaded = new KeyStatisticsMTOptions(SerializationHelper.DeserializeXML<SerializedPluginSettings>(file).ToSetting());

                Assert.Equal(PluginGroupIDs.Three, loaded.GeneralSettings.PluginGroupID);
                Assert.Equal(ChannelIDs.One, loaded.GeneralSettings.ChannelID);
                Assert.Equal(TypeSizes.Small, loaded.GeneralSettings.TypeSize);
                Assert.Equal(DataDirection.Vertical, loaded.GeneralSettings.DataDirection);
                Assert.Contains("<KeyStatisticsMTGeneralSettings", options.GetSerializedSettings().GeneralSettings);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Missing_or_unreadable_settings_start_from_the_defaults()
        {
            var none = new KeyStatisticsMTOptions((PluginSettings)null);
            Assert.Equal(PluginGroupIDs.One, none.GeneralSettings.PluginGroupID);
            Assert.Equal(TypeSizes.MaxRight, none.GeneralSettings.TypeSize);

            var stored = new KeyStatisticsMTOptions(new KeyStatisticsMTGeneralSettings { PluginGroupID = PluginGroupIDs.Five }, new KeyStatisticsMTSecureSettings()).GetSerializedSettings();
            var broken = new KeyStatisticsMTOptions(new PluginSettings("<KeyStatisticsMTGeneralSettings><PluginGroupID>", stored.SecureSettings));
            Assert.Equal(PluginGroupIDs.One, broken.GeneralSettings.PluginGroupID);
            Assert.NotNull(broken.SecureSettings);
        }
    }
}
