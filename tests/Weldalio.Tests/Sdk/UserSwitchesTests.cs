using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The user's switches kept beside the settings: the function switches with the program's
    /// defaults under them, the notification switches per type, and the quotation page's tape tabs.
    /// </summary>
    public class UserSwitchesTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-switches-" + Guid.NewGuid().ToString("N"));

        public UserSwitchesTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FunctionSwitchReadsTheUsersValueElseTheProgramsDefault()
        {
            File.WriteAllText(Path.Combine(dir, "defaults.json"), "{\"IsBTSShow\":\"true\",\"BondsMarketWidth\":\"300\"}");
            var manager = new WeldalioFunctionManager(Path.Combine(dir, "user.json"), Path.Combine(dir, "defaults.json"));

            Assert.Equal("true", manager.GetValue("IsBTSShow"));
            Assert.True(manager.SetValue("IsBTSShow", "false"));
            Assert.Equal("false", manager.GetValue("IsBTSShow"));
            Assert.Equal("true", manager.GetDefaultValue("IsBTSShow"));
            Assert.Equal(personal_center.bad_value, manager.GetValue("NeverSet"));

            var again = new WeldalioFunctionManager(Path.Combine(dir, "user.json"), Path.Combine(dir, "defaults.json"));
            Assert.Equal("false", again.GetValue("IsBTSShow"));
            Assert.Equal("300", again.GetValue("BondsMarketWidth"));
        }

        [Fact]
        public void NotificationSwitchesAreKeptPerTypeAndStartOff()
        {
            var settings = new NotificationSetManger(new personal_center(Path.Combine(dir, "settings.json")));
            Assert.False(settings.GetValue(1, "Subscrip"));

            settings.SetValue(1, "Subscrip", true);
            settings.SetValue(2, "popuWindow", true);

            var again = new NotificationSetManger(new personal_center(Path.Combine(dir, "settings.json")));
            Assert.True(again.GetValue(1, "Subscrip"));
            Assert.False(again.GetValue(1, "popuWindow"));
            Assert.False(again.GetValue(2, "Subscrip"));
            Assert.True(again.GetValue(2, "popuWindow"));
        }

        [Fact]
        public void TapeTabsAreSavedAndReadBackInOrder()
        {
            var path = Path.Combine(dir, "config", "tape_custom.json");
            Assert.Empty(new tape_custom_manager(path).get_tab_page_definition());

            new tape_custom_manager(path).update_tab_page_definition(new List<moduleinfo>
            {
                new moduleinfo { ModuleKey = "TradingDetails", ModuleName = "逐笔", isVisible = true },
                new moduleinfo { ModuleKey = "BigTrade", ModuleName = "大单", isVisible = false, is_can_drag = true },
            });

            var tabs = new tape_custom_manager(path).tab_page_definition;
            Assert.Equal(new[] { "TradingDetails", "BigTrade" }, tabs.ConvertAll(t => t.ModuleKey));
            Assert.Equal("逐笔", tabs[0].ModuleName);
            Assert.False(tabs[1].isVisible);
            Assert.True(tabs[1].is_can_drag);
        }
    }
}
