using System.Collections.Generic;
using System.IO;
using System.Linq;
using Product.B2B;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// What the login box reads from the trade client's settings (xiadan.ini beside the trade
    /// client): the branches it offers with the saved one selected, and the verify methods an account
    /// may use under the certificate sign-in rules.
    /// </summary>
    public class B2BSignInSettingsTests
    {
        static B2BSignInSettingsTests()
        {
            // Read once per run, so written before the first test reads it.
            var ini = Path.ChangeExtension(Path.GetFullPath(trade_commands.XiadanPath), ".ini");
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            File.WriteAllLines(ini, new[]
            {
                "[SYSTEM]",
                "WT_YYBIDS=001|North|002|South||x|003",
                "WT_HSSL_USER_PINCODE=1",
                "[SIGN_INFO]",
                "DEF_SSL_PIN=1",
                "GM_MODE=2",
                "GM_GRAY_TARGET=17,5",
            });
        }

        [Fact]
        public void TheBranchesComeFromTheTradeSettingsAndTheSavedOneIsSelected()
        {
            var branches = DeptManager.GetBranchInfos();
            Assert.Equal(new[] { "001:North", "002:South" }, branches.Select(b => $"{b.BranchId}:{b.BranchName}"));

            Assert.Same(branches[1], DeptManager.GetSelectedBranch(branches, new UserRecordB2B { YYBID = "002", YYBName = "Renamed" }));
            Assert.Same(branches[0], DeptManager.GetSelectedBranch(branches, new UserRecordB2B { YYBID = "009" }));
            Assert.Same(branches[0], DeptManager.GetSelectedBranch(branches, null));
            Assert.Null(DeptManager.GetSelectedBranch(new List<BranchInfo>(), null));
        }

        [Fact]
        public void AnAccountOnTheGrayListIsLeftOnlyTheCertificateSignIn()
        {
            var all = new List<VerifyListItem>
            {
                new VerifyListItem(VerifyType.LocalAuthCode, "code"),
                new VerifyListItem(VerifyType.SSLEncryption, "ssl"),
            };
            var ssl = SecureSocketsLayer.Instanse;

            Assert.Equal(new[] { VerifyType.SSLEncryption }, ssl.ResetVerifyItems(all, "310000017").Select(v => v.type).ToArray());
            Assert.Equal(new[] { VerifyType.LocalAuthCode, VerifyType.SSLEncryption }, ssl.ResetVerifyItems(all, "310000018").Select(v => v.type).ToArray());
            Assert.Equal(2, all.Count);
            Assert.False(ssl.IsLegalVerifyType(VerifyType.LocalAuthCode, "55"));
            Assert.True(ssl.IsLegalVerifyType(VerifyType.LocalAuthCode, "56"));
            Assert.True(ssl.ForceDefaultPinCode);
            Assert.False(ssl.ForceDiyPinCode);
        }
    }
}
