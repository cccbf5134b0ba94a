using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The indicator pack tables (system_variable_instance) and the ini files they and the
    /// parameter managers keep settings in (ini_file).
    /// </summary>
    [Collection("SignedInUser")]
    public class IndicatorSettingsTests
    {
        [Fact]
        public void PageIndicatorsAreSavedToTheUsersIndexShowFile()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "indicator" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            try
            {
                system_variable_instance.instance.SaveIndicatorToFile("SHSZ", new[] { "CandleMaPack", "CandleMacdPack" });
                system_variable_instance.instance.SaveIndicatorToFile("Default", new[] { "CandleKdjPack" });
                system_variable_instance.instance.SaveIndicatorToFile("SHSZ", new[] { "CandleRsiPack" });

                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "index_setting", "index_show.ini");
                Assert.Equal("CandleRsiPack", ini_file.GetPrivateProfileString("SHSZ", "Candle", "", file));
                Assert.Equal("CandleKdjPack", ini_file.GetPrivateProfileString("default", "candle", "", file));
                Assert.Equal(new HashSet<string> { "CandleRsiPack" }, system_variable_instance.instance.DicPageNameToIndicator["SHSZ"]);
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account), true);
            }
        }

        [Fact]
        public void IniWritesKeepOtherLinesAndNullsRemove()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "param.ini");
            try
            {
                Assert.Equal("默认参数", ini_file.GetPrivateProfileString("config", "select_group", "默认参数", file));
                Assert.True(ini_file.WritePrivateProfileString("group", "默认参数", "12,26,9", file));
                Assert.True(ini_file.WritePrivateProfileString("config", "select_group", "A", file));
                Assert.True(ini_file.WritePrivateProfileString("GROUP", "A", "5,10", file));
                Assert.True(ini_file.WritePrivateProfileString("config", "select_group", "默认参数", file));
                Assert.Equal(new[] { "[group]", "默认参数=12,26,9", "A=5,10", "[config]", "select_group=默认参数" },
                    File.ReadAllLines(file, Encoding.GetEncoding(936)));

                var sb = new StringBuilder();
                Assert.Equal(4, ini_file.GetPrivateProfileString("group", "默认参数", "", sb, 5, file));
                Assert.Equal("12,2", sb.ToString());

                ini_file.WritePrivateProfileString("group", "A", null, file);
                Assert.Equal("", ini_file.GetPrivateProfileString("group", "A", "", file));
                ini_file.WritePrivateProfileString("config", null, null, file);
                Assert.Equal(new[] { "[group]", "默认参数=12,26,9" }, File.ReadAllLines(file, Encoding.GetEncoding(936)));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void PackKindsComeFromTheListsAndTheKeyPrefixes()
        {
            var packs = new system_variable_instance();
            packs.MyLanguagePackNameList.Add("MyMa");
            packs.PythonPackNameDic["py1"] = "Python one";
            Assert.True(packs.IsMyLanguagePack("MyMa"));
            Assert.True(packs.IsMyLanguagePack("MLFUTU_x"));
            Assert.True(packs.IsPythonPack("py1"));
            Assert.True(packs.IsPythonPack("UMAIN_x"));
            Assert.True(packs.IsPineScriptPack("PineScript_x"));
            Assert.True(packs.IsStrategyScriptPack("StrategyMain_x"));
            Assert.False(packs.IsPatternScriptPack("StrategyMain_x"));
            Assert.True(packs.IsSystemPack("MAIN_MA"));
            Assert.False(packs.IsSystemPack(null));
        }
    }
}
