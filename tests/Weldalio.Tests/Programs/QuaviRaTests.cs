using System;
using System.IO;
using QuaviRa;
using Xunit;

namespace Weldalio.Tests.Programs
{
    public class QuaviRaTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "QuaviRaTests_" + Guid.NewGuid().ToString("N"));

        public QuaviRaTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>A server reply naming the trade component of 096_CynoLix/Product.xml (xiadan) and one that it does not list.</summary>
        private static string Reply(string tradeMd5) =>
            "<Reply><WeldalioUpdate><UpdateUrl>u</UpdateUrl><UpdateDescription>d</UpdateDescription><IsUpdate>true</IsUpdate>"
            + "<ForceUpdate>true</ForceUpdate><UpdateSize>3</UpdateSize><MD5Value>M</MD5Value><TargetVersion>2.0</TargetVersion><ComponentItems>"
            + "<Component><ComponentKey>xiadan</ComponentKey><ComponentName>交易</ComponentName><Md5>" + tradeMd5 + "</Md5><UpdateUrl>t</UpdateUrl></Component>"
            + "<Component><ComponentKey>unlisted</ComponentKey><ComponentName>x</ComponentName><Md5>1</Md5><UpdateUrl>x</UpdateUrl></Component>"
            + "</ComponentItems></WeldalioUpdate></Reply>";

        [Fact]
        public void TradeComponentIsUpdatedUntilItsMd5IsSavedAfterAnUpdate()
        {
            var info = new UpdateInfo(Reply("ABC"), _dir);
            Assert.True(info.IsUpdate);
            Assert.True(info.ForceUpdate);
            Assert.Equal("2.0", info.TargetVersion);
            var trade = Assert.Single(info.ListComponentItems);
            Assert.Equal(ComponentTypes.Trade, trade.ItemType);
            Assert.Equal("xiadan", trade.ItemTypeValue);

            info.SaveWeldalioUpdateConfig(Reply("ABC"));
            Assert.Empty(new UpdateInfo(Reply("ABC"), _dir).ListComponentItems);
            Assert.Single(new UpdateInfo(Reply("abc"), _dir).ListComponentItems);

            var unreadable = new UpdateInfo(Reply("ABC").Replace("<IsUpdate>true", "<IsUpdate>1"), _dir);
            Assert.False(unreadable.IsUpdate);
            Assert.False(unreadable.ForceUpdate);
        }

        [Fact]
        public void ARepeatedSwitchKeepsItsLastValue()
        {
            var args = new CommandLineArgs(new[] { "--UserId", "1", "--BinPath", @"C:\app\bin", "--UserId", "2" });
            Assert.Equal("2", args["UserId"]);
            Assert.Equal(@"C:\app\bin", args["BinPath"]);
        }

        [Fact]
        public void UsersTradeDataIsCopiedIntoTheNewTradeFolderWithoutOverwritingIt()
        {
            var user = Path.Combine(_dir, "transaction");
            var package = Path.Combine(_dir, "cache", "trade");
            Directory.CreateDirectory(Path.Combine(user, "data"));
            Directory.CreateDirectory(package);
            File.WriteAllText(Path.Combine(user, "config.ini"), "user");
            File.WriteAllText(Path.Combine(user, "data", "account.dat"), "account");
            File.WriteAllText(Path.Combine(package, "config.ini"), "package");

            Assert.True(Helps.DirctoryCopyOverWrite_False(user, package));

            Assert.Equal("package", File.ReadAllText(Path.Combine(package, "config.ini")));
            Assert.Equal("account", File.ReadAllText(Path.Combine(package, "data", "account.dat")));
        }
    }
}
