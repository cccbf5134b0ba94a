using System.IO;
using System.Threading;
using System.Xml.Linq;
using Module.WatchAssist;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 015's watch-assist settings store (WatchAssistManager): one XML file of the user's alert
    /// choices and thresholds, filled with defaults on first use.
    /// </summary>
    public class WatchAssistStoreTests
    {
        [Fact]
        public void AChangedChoiceIsSavedAndAnUnknownKeyIsAddedWithItsDefault()
        {
            var store = Store(out var path);

            Assert.True(store.SetValue(WatchKeys.C_TDZDBUY, WatchAssistManager.FALSE));
            Assert.Equal(WatchAssistManager.FALSE, store.GetValue(WatchKeys.C_TDZDBUY));
            Assert.Equal(WatchAssistManager.FALSE, store.GetAllCheckValue()[WatchKeys.TDZDBUY]);

            // A key the file does not hold yet gets its default, which is written to the file.
            Assert.Equal("false", store.GetValue("check_node/new_alert"));
            var saved = XDocument.Parse(File.ReadAllText(path)).Root.Element(WatchKeys.CheckNode);
            Assert.Contains(saved.Elements("item"), e => (string)e.Attribute("name") == "new_alert");
            Assert.Contains(saved.Elements("item"), e => (string)e.Attribute("name") == WatchKeys.TDZDBUY
                && (string)e.Attribute("value") == WatchAssistManager.FALSE);

            // A key without its section is no key.
            Assert.Equal(WatchAssistManager.BAD_VALUE, store.GetValue(WatchKeys.TDZDBUY));
            Assert.False(store.SetValue(WatchKeys.TDZDBUY, WatchAssistManager.TRUE));

            // A key saved before it was ever read keeps the saved value, not its default.
            string savedFirst = "check_node/saved_first";
            Assert.True(store.SetValue(savedFirst, WatchAssistManager.TRUE));
            Assert.Equal(WatchAssistManager.TRUE, store.GetValue(savedFirst));
        }

        private static WatchAssistManager Store(out string path)
        {
            // The store reads the account through DataService.Current; made here without the
            // runner's context, it posts no UI notices to a context that other tests do not run on.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            WatchAssistManager store;
            try { store = WatchAssistManager.instance; }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
            path = (string)typeof(WatchAssistManager).GetField("file_path",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            return store;
        }

        [Fact]
        public void AKeyOfASectionTheFileLacksGetsItsDefaultAndTheOtherChoicesStay()
        {
            var store = Store(out _);
            Assert.True(store.SetValue(WatchKeys.C_TDZDBUY, WatchAssistManager.FALSE));

            Assert.Equal("false", store.GetValue("new_node/new_alert"));
            Assert.Equal(WatchAssistManager.FALSE, store.GetValue(WatchKeys.C_TDZDBUY));
        }

        [Fact]
        public void ASettingsFileRemovedWhileRunningIsWrittenAgainOnTheNextRead()
        {
            var store = Store(out var path);
            File.Delete(path);

            store.GetValue(WatchKeys.C_TDZDBUY);
            Assert.True(File.Exists(path));
        }
    }
}
