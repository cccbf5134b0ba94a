using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.StockWarn.Integration;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The files kept per signed-in user (users\&lt;account&gt;\...): the account comes from the
    /// login token in NewProtocol, which these tests set (one class, so they run one at a time).
    /// </summary>
    [Collection("SignedInUser")]
    public class SignedInUserFilesTests : IDisposable
    {
        private sealed class Session : IAuthSession
        {
            public bool IsBad => false;
            public string UserID { get; set; }
            public string Account { get; set; }
            public string Expires { get; set; }
            public string ThirdSign { get; set; }
            public string SessionID { get; set; }
            public int ErrorCode { get; set; }
            public string ErrorMessage { get; set; }
            public string InputUserName { get; set; }
            public string InputPassword { get; set; }
            public XElement ExportConfig() => new XElement("session");
        }

        private sealed class Token : IAuthToken
        {
            public string BranchID { get; set; }
            public IAuthPublicKey AuthPublicKey { get; set; }
            public IAuthSession Info { get; set; }
            public IAuthPassport AuthPassport { get; set; }
            public string ProductValue { get; set; }
            public string UserId => Info.UserID;
            public bool IsGuest => false;
            public void ClearAuthBytes() { }
            public byte[] GetAuthPackBytes(IAuthToken user_token) => new byte[0];
        }

        private readonly List<string> accounts = new List<string>();

        private string SignIn()
        {
            var account = "test" + Guid.NewGuid().ToString("N").Substring(0, 8);
            accounts.Add(account);
            NewProtocol.CurrentToken = new Token { Info = new Session { Account = account } };
            return account;
        }

        public void Dispose()
        {
            NewProtocol.CurrentToken = null;
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var account in accounts)
            {
                var dir = Path.Combine(baseDir, "users", account);
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void TheCurrentUserIsTheAccountOfTheLoginToken()
        {
            NewProtocol.CurrentToken = null;
            Assert.Null(Helpers.GetCurUserName());

            var account = SignIn();
            Assert.Equal(account, Helpers.GetCurUserName());
        }

        [Fact]
        public void WarnFilesGoToTheSignedInUsersFolders()
        {
            var account = SignIn();
            var files = new DiskWarnFiles();
            Assert.Equal("", files.ReadRules());

            files.WriteRules("600000 > 10");
            files.WriteRules("600000 > 11");
            files.WriteReadStatus("[]");
            var userDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account);
            Assert.Equal("600000 > 11" + Environment.NewLine, File.ReadAllText(Path.Combine(userDir, "StockWarn", "alertlist.txt")));
            Assert.True(File.Exists(Path.Combine(userDir, "cloudwarnresultdatalist.json")));
            Assert.False(File.Exists(Path.Combine(userDir, "StockWarn", "alertlist.txt.tmp")));

            SignIn();
            Assert.Equal("", files.ReadRules());
            Assert.Equal("", files.ReadReadStatus());
        }

        [Fact]
        public void WarnSettingsStartWithTheDefaultsAndChangeOnlyKnownKeys()
        {
            SignIn();
            var settings = new XmlWarnSettings();
            Assert.Equal("false", settings.Get("is_jihejingjia_warn"));
            Assert.Equal("0", settings.Get("ComboTabItemDefaultIndex"));
            Assert.Equal("", settings.Get("unknown"));

            settings.Set("is_jihejingjia_warn", "true");
            settings.Set("unknown", "1");
            var reread = new XmlWarnSettings();
            Assert.Equal("true", reread.Get("is_jihejingjia_warn"));
            Assert.Equal("", reread.Get("unknown"));
        }

        [Fact]
        public void SystemSettingsAreReadFromAndSavedToTheUsersFolder()
        {
            var account = SignIn();
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "personal_center");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "SystemConfig.json"), "{\"BaseSet\":{\"LoopPage\":true,\"BossKeyConfig\":{\"BossKeyValue\":\"CTRL + Q\"}}}");

            Assert.True(SystemConfig.Instance.BaseSet.LoopPage);
            Assert.Equal("CTRL + Q", SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyValue);
            Assert.True(SystemConfig.Instance.BaseSet.IsShowTrendWindow);

            SystemConfig.Instance.BaseSet.MinHide = true;
            ConfigManager.ConfigSave();
            var saved = Weldalio.Util.JsonHelper.ReadJsonFileData<SystemConfig>(Path.Combine(dir, "SystemConfig.json"), out bool read);
            Assert.True(read);
            Assert.True(saved.BaseSet.MinHide);
            Assert.Equal("CTRL + Q", saved.BaseSet.BossKeyConfig.BossKeyValue);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "ChartConfig", "ChartConfig.json")));
        }

        [Fact]
        public void AFreshChartConfigGivesTheRestingOrderLinesTheirOwnStyles()
        {
            SignIn();
            ChartConfigManager.ChartShowConfig = null;
            var config = ChartConfigManager.ChartShowConfig;
            ChartConfigManager.ChartShowConfig = null;
            // The chart parts (QuamevikPositionLine) read the same config from the user config store.
            Assert.Same(config, Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>());

            // QuamevikPositionLine draws the buy, sell-short and close-out resting orders with these.
            Assert.Equal(Weldalio.UI.BrushKeys.Blue7, config.HanfingSingleLine.BrushKey);
            Assert.Equal(Weldalio.UI.BrushKeys.Green6, config.HanfingSingleLineSellShort.BrushKey);
            Assert.Equal(Weldalio.UI.BrushKeys.Blue7, config.HanfingSingleLineCloseOut.BrushKey);
            Assert.True(config.HanfingSingleLineSellShort.HanfingSingleLineStatus && config.HanfingSingleLineCloseOut.HanfingSingleLineStatus);
            Assert.Equal(Weldalio.UI.BrushKeys.Green6, config.ConditionSheetSellShort.BrushKey);
            // The shared profit-and-stop setting hands its look to the take-profit and stop-loss lines.
            Assert.Equal(config.ProfitAndStop.LineType, config.StopProfit.LineType);
            Assert.Equal(config.ProfitAndStop.BrushKey, config.StopLoss.BrushKey);
            // No file yet: the opening, high and low, average price and wave high and low marks show.
            Assert.True(config.OpeningStatus && config.MarHighAndLowStatus && config.TimeAverageStatus);
            Assert.True(config.WaveHighLow.IsShowWareHighAndLow);
        }

        // The manager loads the signed-in user's file when it is first touched: not before the
        // test has signed in (a method of its own, compiled when it is called).
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Weldalio.Sdk.Managers.SelfStockRecommendMng Recommendations() =>
            Weldalio.Sdk.Managers.SelfStockRecommendMng.Instance;

        [Fact]
        public void TheRecommendedStocksAreTheLatestDaysPicksOfTheUsersFile()
        {
            var account = SignIn();
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "favorite_info");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "recommend.xml"),
                "<weldalio IsOpen=\"true\" Mode=\"4\">" +
                "<Recommend time=\"20240102\"><SelfStock Code=\"USZA000001\" tags=\"银行\"/></Recommend>" +
                "<Recommend time=\"20240103\"><SelfStock Code=\"USHA600000\" tags=\"银行,低估值\"/></Recommend>" +
                "</weldalio>");

            var recommend = Recommendations();

            Assert.Equal(new[] { Weldalio.Core.Security.FromString("USHA600000") }, recommend.GetSecurities());
            Assert.Equal(2, recommend.GetAllSecurities().Count);
            Assert.Equal("银行， 低估值", recommend.GetReason(Weldalio.Core.Security.FromString("USHA600000")));
            Assert.Equal("", recommend.GetReason(Weldalio.Core.Security.FromString("USZA000001")));
        }
    }
}
