using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Widgets.FuturesWatchAssist.FuturesWatchAssistParameterModel;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The futures watch assistant's settings store (FuturesWatchAssistManager): the signed-in
    /// account's alert thresholds and custom blocks, written with defaults on first use.
    /// </summary>
    [Collection("SignedInUser")]
    public class FuturesWatchAssistStoreTests : IDisposable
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

        private readonly string account = "futures" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            NewProtocol.CurrentToken = null;
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var entry in Directory.EnumerateFileSystemEntries(baseDir).Where(e => e.Contains(account)).ToList())
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
        }

        [Fact]
        public void DefaultsAreWrittenAndAnAlertWithNoChoiceTakesTheHandOption()
        {
            NewProtocol.CurrentToken = new Token { Info = new Session { Account = account } };
            var store = FuturesWatchAssistManager.Instance;

            var defaults = store.GetAllParameterValue();
            Assert.True(defaults.FuturesWatchAssistBigBuyModel.MultipleRadio);
            Assert.False(defaults.FuturesWatchAssistBigBuyModel.HandRadio);
            Assert.Equal(-0.01, defaults.FuturesWatchAssistRangeVolumeBalanceModel.LeftChangeValue);
            Assert.True(defaults.FuturesWatchAssistTopFallVolumeSlumpModel.PercentRadio);

            defaults.FuturesWatchAssistBigSellModel.MultipleRadio = false;
            defaults.FuturesWatchAssistBigSellModel.HandVolumn = 40;
            store.SaveAllParameterValue(defaults);
            var saved = store.GetAllParameterValue();
            Assert.True(saved.FuturesWatchAssistBigSellModel.HandRadio);
            Assert.Equal(40, saved.FuturesWatchAssistBigSellModel.HandVolumn);

            store.SaveBlockValue(new[] { 7, 9, 7 }.ToList());
            store.RemoveBlockValue(7);
            store.RemoveBlockValue(5);
            Assert.Equal(new[] { 9, 7 }, store.GetBlockValue());
        }

        [Fact]
        public void AnotherAccountSignedInLaterKeepsItsOwnBlocks()
        {
            NewProtocol.CurrentToken = new Token { Info = new Session { Account = account } };
            FuturesWatchAssistManager.Instance.SaveBlockValue(new[] { 3 }.ToList());

            NewProtocol.CurrentToken = new Token { Info = new Session { Account = account + "b" } };
            Assert.Empty(FuturesWatchAssistManager.Instance.GetBlockValue());
        }
    }
}
