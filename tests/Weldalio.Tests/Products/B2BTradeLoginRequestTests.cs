using System.Xml.Linq;
using Product.B2B;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The trading login request that a B2B sign-in sends with its account (WeituoHelper): the
    /// enums go out as their one-character codes, and the verification kind decides which
    /// password elements are sent.
    /// </summary>
    public class B2BTradeLoginRequestTests
    {
        private static WeituoHelper Helper(VerifyType verify) => new WeituoHelper
        {
            account = "310000123456",
            account_type = AccountType.SH_A,
            trade_pwd = "tp",
            comm_type = verify,
            comm_pwd = "cp",
            ywlb = YWLBTypes.Xinyong,
            LoginType = LoginTypes.OnlyWeituo,
            IsMaskAccount = true,
            login_rzrq = LoginOtherAccount.Auto,
        };

        private static XElement Request(WeituoHelper helper) => XDocument.Parse(helper.MakeExtraRequest()).Root;

        [Fact]
        public void ACommunicationPasswordLoginSendsTheCodesOfItsKinds()
        {
            var request = Request(Helper(VerifyType.Communication));
            Assert.Equal("login", (string)request.Element("cmd"));
            Assert.Equal("310000123456", (string)request.Element("account"));
            Assert.Equal("2", (string)request.Element("account_type"));
            Assert.Equal("cp", (string)request.Element("comm_pwd"));
            Assert.Equal("0", (string)request.Element("comm_type"));
            Assert.Equal("1", (string)request.Element("login_type"));
            Assert.Equal("1", (string)request.Element("ywlb"));
            Assert.Null(request.Element("sslmode"));
            Assert.Null(request.Element("wt_token"));
            var data = request.Element("data");
            Assert.Equal("1", (string)data.Element("is_mask_account"));
            Assert.Equal("0", (string)data.Element("is_link_fast"));
            Assert.Equal("1", (string)data.Element("is_ptdlrzrq"));
        }

        [Fact]
        public void AnSslLoginSendsItsPincodeInsteadOfTheCommunicationPassword()
        {
            var helper = Helper(VerifyType.SSLEncryption);
            var request = Request(helper);
            Assert.Equal("1", (string)request.Element("sslmode"));
            Assert.Equal("1", (string)request.Element("default_pincode"));
            Assert.Equal("", (string)request.Element("pincode"));
            Assert.Null(request.Element("comm_pwd"));

            helper.default_pincode = false;
            request = Request(helper);
            Assert.Equal("0", (string)request.Element("default_pincode"));
            Assert.Equal("cp", (string)request.Element("pincode"));
        }

        [Fact]
        public void AKnownTradeRouteIsSentInPlaceOfTheBusinessKind()
        {
            Assert.Equal(1, WeituoHelper.GetYwlbTypesId(YWLBTypes.Xinyong, TradeRoutingTypes.UnKnow));
            Assert.Equal(12, WeituoHelper.GetYwlbTypesId(YWLBTypes.Xinyong, TradeRoutingTypes.WT_ROUTER_SERVER));
            var helper = Helper(VerifyType.Communication);
            helper.RoutingType = TradeRoutingTypes.SHJS_SERVER;
            Assert.Equal("5", (string)Request(helper).Element("ywlb"));
        }

        [Fact]
        public void Level2SignsInByItselfOnlyInTheFormalAndSimulatedEnvironments()
        {
            var helper = new WeituoHelper { EnableLevel2 = true, Level2LoginType = L2LoginTypes.LoginByAuto, LoginType = LoginTypes.FormalEnv };
            Assert.True(helper.IsAutoLoginLevel2());
            helper.LoginType = LoginTypes.HQAndWeituo;
            Assert.False(helper.IsAutoLoginLevel2());
            helper.LoginType = LoginTypes.SimulatedEnv;
            helper.Level2LoginType = L2LoginTypes.LoginByAccount;
            Assert.False(helper.IsAutoLoginLevel2());
        }
    }
}

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B login record kept for the next sign-in: its trading choices go out and come back
    /// under the same attributes, and a broken value stops the import where it stands.
    /// </summary>
    public class B2BUserRecordTests
    {
        [Fact]
        public void TheTradingChoicesComeBackFromTheExportedRecord()
        {
            var record = new UserRecordB2B("310000123456", "", false, false, false, "")
            {
                YYBID = "12", YWLBTypes = YWLBTypes.Xinyong, RoutingTypes = TradeRoutingTypes.SHJS_SERVER,
                RememberAccout = false, SSLEncryptionDefault = true, AutoLoginRzrq = LoginOtherAccount.Auto,
            };
            var copy = new UserRecordB2B();
            copy.ImportConfig(record.ExportConfig());
            Assert.Equal("310000123456", copy.InputedUserName);
            Assert.Equal("12", copy.YYBID);
            Assert.Equal(YWLBTypes.Xinyong, copy.YWLBTypes);
            Assert.Equal(TradeRoutingTypes.SHJS_SERVER, copy.RoutingTypes);
            Assert.False(copy.RememberAccout);
            Assert.True(copy.SSLEncryptionDefault);
            Assert.Equal(LoginOtherAccount.Auto, copy.AutoLoginRzrq);
            Assert.Equal(LoginOtherAccount.None, copy.AutoLoginPtjy);
        }

        [Fact]
        public void ABrokenValueStopsTheImportAndGuestsAreKnownByName()
        {
            var xe = new UserRecordB2B { YYBID = "12", RememberAccout = false }.ExportConfig();
            xe.SetAttributeValue("RoutingTypes", "NoSuchRoute");
            var copy = new UserRecordB2B();
            copy.ImportConfig(xe);
            Assert.Equal("12", copy.YYBID);
            Assert.Equal(TradeRoutingTypes.UnKnow, copy.RoutingTypes);
            Assert.True(copy.RememberAccout);

            Assert.True(new UserRecordB2B { InputedUserName = "guestA" }.IsGuest());
            Assert.False(new UserRecordB2B { InputedUserName = "Aguest" }.IsGuest());
        }
    }
}
