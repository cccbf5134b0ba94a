using System;
using System.IO;
using Weldalio.Core;
using Weldalio.Sdk.Internals;
using Xunit;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The user's config file behind the recent block and the language setting.
    /// </summary>
    public class UserConfigTests
    {
        private static Security Sec(string code) => new Security(Market.Parse("USHA"), new Code(code));

        [Fact]
        public void RecentSecuritiesAndValuesAreKeptNewestFirstAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "user_config.xml");
            var config = new UserConfig(path);
            Assert.True(config.is_new_config);
            int changes = 0;
            config.recent_changed += (s, e) => changes++;

            config.add_recent_browser_security(Sec("600000"));
            config.add_recent_browser_security(Sec("600036"));
            config.add_recent_browser_security(Sec("600000"));
            Assert.Equal(new[] { Sec("600000"), Sec("600036") }, config.securities);

            config.update_recent_browser_security(Sec("600036"), Sec("601318"));
            config.update_recent_browser_security(Sec("688981"), Sec("600519"));
            config.del_recent_browser_security(Sec("688981"));
            config.write_key_value("language", "zh_tw");
            Assert.Equal(new[] { Sec("600000"), Sec("601318") }, config.securities);
            Assert.Equal(4, changes);

            var reread = new UserConfig(path);
            Assert.False(reread.is_new_config);
            Assert.Equal(config.securities, reread.securities);
            Assert.Equal("zh_tw", reread.get_key_value("language"));
            Assert.Equal(string.Empty, reread.get_key_value("theme"));
            reread.del_recent_browser_security(Sec("600000"));
            Assert.Equal(new[] { Sec("601318") }, new UserConfig(path).securities);
        }
    }
}
