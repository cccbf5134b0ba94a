using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Jalsavan.Sdk;
using Weldalio.CompositeControl.WatchAssist;
using Xunit;

namespace Weldalio.Tests.Controls
{
    [Collection("SignedInUser")]
    public class WatchAssistSettingsTests
    {
        [Fact]
        public void ChangedSettingsSurviveASaveAndLoadUnderTheWatchKeysNames()
        {
            var settings = new WatchAssistSettingXmlModel();
            int defaults = settings.CheckNode.Items.Count;
            settings.CheckNode.SetValue(WatchKeys.CJYD, "true");      // a default item is changed in place
            settings.TextNode.SetValue(WatchKeys.SelVolume, "800");
            settings.TextNode.SetValue("sel_days", "3");               // an unknown name is added

            var serializer = new XmlSerializer(typeof(WatchAssistSettingXmlModel));
            var text = new StringWriter();
            serializer.Serialize(text, settings);

            // The file keeps the layout the watch keys name: watch_assist/check_node/item[@name,@value].
            var root = XDocument.Parse(text.ToString()).Root;
            Assert.Equal(WatchKeys.WatchAssist, root.Name.LocalName);
            Assert.Equal("true", root.Element(WatchKeys.CheckNode).Elements("item")
                .Single(e => (string)e.Attribute("name") == WatchKeys.CJYD).Attribute("value").Value);

            var loaded = (WatchAssistSettingXmlModel)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(defaults, loaded.CheckNode.Items.Count);     // loading does not add the defaults again
            Assert.Equal("true", loaded.CheckNode.GetValue(WatchKeys.CJYD));
            Assert.Equal("true", loaded.CheckNode.GetValue(WatchKeys.TDZDBUY));
            Assert.Equal("800", loaded.TextNode.GetValue(WatchKeys.SelVolume));
            Assert.Equal("3", loaded.TextNode.GetValue("sel_days"));
            Assert.Null(loaded.TextNode.GetValue("missing"));
        }

        [Fact]
        public void TheSettingsPagesRangesSaveIntoTheirAssistantsStoredSettings()
        {
            var previous = AppService.ConfigAccessor;
            var dir = Path.Combine(Path.GetTempPath(), "weldalio-watch-" + Guid.NewGuid().ToString("N"));
            AppService.ConfigAccessor = new UserConfigStore(dir);
            try
            {
                var manager = WatchAssistManager.Instance;
                string selectSecurity = WatchAssistKey.OptionSelectSecurity.ToString();
                manager.GetAllCheckValue(WatchRange.OptionWatch); // nothing stored: the defaults are written
                manager.GetAllCheckValue(WatchRange.FuturesWatch);
                manager.CheckFile();
                // The option page saves under its own range; the option assistant reads it.
                manager.SaveCheckValue(new CheckBoxItemModel { Name = selectSecurity, IsChecked = true }, null, WatchRange.Option);
                manager.SaveFile();
                Assert.True(manager.GetAllCheckValue(WatchRange.OptionWatch)[selectSecurity].IsChecked);
                Assert.False(manager.GetAllCheckValue(WatchRange.FuturesWatch).ContainsKey(selectSecurity));
            }
            finally
            {
                AppService.ConfigAccessor = previous;
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
