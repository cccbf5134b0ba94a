using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The bottom quote bar's index settings (StatusXmlManager, made once by its Instance, which also
    /// hooks the main window, so the test calls its constructor): a user's first start takes the system
    /// list (data/public/NewIndexConfig.xml) and, where the old IndexConfig.xml stands, its places.
    /// </summary>
    [Collection("SignedInUser")]
    public class QuoteBarConfigTests
    {
        private const string SystemList =
            "<DataModelCollection><LocalQuoteBarData>" +
            "<QuoteBarDataModel><Name>SH</Name><Market>USHI</Market><Code>1A0001</Code><Default>1</Default><Index>1</Index></QuoteBarDataModel>" +
            "<QuoteBarDataModel><Name>SZ</Name><Market>USZI</Market><Code>399001</Code><Default>2</Default><Index>2</Index></QuoteBarDataModel>" +
            "</LocalQuoteBarData><NetWorkQuoteBarData /></DataModelCollection>";

        private const string OldUserList =
            "<Config><A acount=\"2\" /><A1 market=\"USZI\" code=\"399001\" name=\"SZ\" /><A2 market=\"USZI\" code=\"399006\" name=\"CY\" /></Config>";

        [Fact]
        public void FirstStartTakesTheSystemListWithTheOldFilesPlaces()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "bar" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string systemFile = Path.Combine(baseDir, "data/public/NewIndexConfig.xml");
            string userDir = Path.Combine(baseDir, "users", account);
            string oldFile = Path.Combine(userDir, "IndexConfig.xml");
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(systemFile));
                File.WriteAllText(systemFile, SystemList);
                Directory.CreateDirectory(userDir);
                File.WriteAllText(oldFile, OldUserList);

                var manager = (StatusXmlManager)Activator.CreateInstance(typeof(StatusXmlManager), true);
                var bar = manager.cacheDataModelCollection;

                Assert.True(manager.IsChange);
                Assert.Equal(new[] { "1A0001", "399001" }, bar.LocalModels.Select(m => m.Code));
                Assert.Equal(new[] { StatusXmlManager.UnSelectedIndex, 1 }, bar.LocalModels.Select(m => m.Index));
                var added = Assert.Single(bar.NetWorkModels);
                Assert.Equal(("399006", 2, StatusXmlManager.NetWorkDefault), (added.Code, added.Index, added.Default));
                Assert.False(File.Exists(oldFile));

                // The settings window edits a copy: the user's list keeps its places until it is saved.
                bar.LocalModels[0].Index = 3;
                manager.cacheDataModelCollection = null;
                Assert.Equal(StatusXmlManager.UnSelectedIndex, manager.cacheDataModelCollection.LocalModels[0].Index);
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                File.Delete(systemFile);
                Directory.Delete(userDir, true);
            }
        }
    }
}
