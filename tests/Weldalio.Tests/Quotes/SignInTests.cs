using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// The sign-in pieces that run without the hidden string table: the session and the passport
    /// read from the auth center's answers, the passport part of the login pack, and the
    /// request-type tables the sessions route by.
    /// </summary>
    public class SignInTests
    {
        private static string Answer(int code, string passport, string signature = "") =>
            $"<verify><ret code=\"{code}\" msg=\"m{code}\" /><item passport=\"{passport}\" signature=\"{signature}\" /></verify>";

        [Fact]
        public void PassportIsReadWithItsServersAndPermissions()
        {
            var passport = AuthPassportV1.LoadFromAuthCenterResponse(Answer(0,
                "userid=42|sid=1,10110;2,1|MarketCode=SH-1;SZ;HK-1|M_hqdns=h1:80:a;b:h2-81#h3-82:t,h4::c|M_wg=w1:90:v3|signvalid=" +
                DateTime.Now.AddDays(2).ToString("yyyyMMddHH"), "S1G"));

            Assert.False(passport.IsBad);
            Assert.Equal("42", passport.GetValue("userid"));
            Assert.Equal("S1G", passport.Signature);
            Assert.True(passport.HasPermission(1, 3));
            Assert.False(passport.HasPermission(1, 2));
            Assert.False(passport.HasPermission(3, 1));
            Assert.Equal(new[] { "SH", "HK" }, passport.DelayMarketList);
            Assert.False(passport.IsExpired);

            // The group with an empty port is skipped; backups keep the main group's tags.
            var group = Assert.Single(passport.ServerGroupsV2);
            Assert.Equal("h1", group.HostOrIp);
            Assert.Equal(80, group.Port);
            Assert.Equal(new[] { "a", "b" }, group.ServiceTags);
            Assert.Equal("t", group.TagString);
            Assert.Equal(new[] { "h2:81", "h3:82" }, group.ChildrenGroups.Select(g => g.HostOrIp + ":" + g.Port));
            Assert.All(group.ChildrenGroups, g => Assert.Equal(new[] { "a", "b" }, g.ServiceTags));
            Assert.Equal("w1", Assert.Single(passport.ServerGroupsV3).HostOrIp);
            Assert.Empty(passport.ServerGroupsV1);
        }

        [Fact]
        public void RefusedOrNearlyExpiredPassports()
        {
            var refused = AuthPassportV1.LoadFromAuthCenterResponse(Answer(-2, "userid=42"));
            Assert.True(refused.IsBad);
            Assert.Equal("m-2", refused.ErrorMessage);
            Assert.Empty(refused.PassportValueDictionary);
            Assert.True(AuthPassportV1.BadValue.IsBad);

            var expiring = AuthPassportV1.LoadFromAuthCenterResponse(Answer(0, "sid=1,1|signvalid=" + DateTime.Now.AddHours(5).ToString("yyyyMMddHH")));
            Assert.True(expiring.IsExpired);
            // A passport without the delayed-market entry has none; a bad sub index is no permission.
            Assert.Empty(expiring.DelayMarketList);
            Assert.False(expiring.HasPermission(1, 0));

            // The platform wraps its answer in one more element.
            var platform = AuthPassportV1.LoadFromPlatformResponse("<root>" + Answer(0, "userid=7") + "</root>");
            Assert.Equal("7", platform.GetValue("userid"));
            Assert.Equal("none", platform.GetValue("absent", "none"));
        }

        [Fact]
        public void LoginPackCarriesTheHeadTheEncodedSignatureAndThePassportLines()
        {
            var passport = AuthPassportV1.LoadFromAuthCenterResponse(Answer(0, "userid=42|sid=1,1|signlength=3", "S1G"));

            var pack = Convert.FromBase64String(passport.MakePassport64Value());

            // The counter's signlength entry is cut off; lines end with CRLF; a zero byte closes it.
            var body = WeldalioHelper.GbkEncoding.GetBytes("userid=42\r\nsid=1,1\r\n");
            var signature = Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.ASCII.GetBytes("S1G")));
            Assert.Equal(5 + signature.Length + body.Length + 1, pack.Length);
            Assert.Equal(pack.Length, BitConverter.ToInt16(pack, 0));
            Assert.Equal(6, pack[2]);
            Assert.Equal(signature.Length, BitConverter.ToInt16(pack, 3));
            Assert.Equal(signature, pack.Skip(5).Take(signature.Length));
            Assert.Equal(body, pack.Skip(5 + signature.Length).Take(body.Length));
            Assert.Equal(0, pack.Last());

            passport.NeedFixPassportValueString = false;
            var unfixed = Convert.FromBase64String(passport.MakePassport64Value());
            Assert.Contains("signlength=3", WeldalioHelper.GbkEncoding.GetString(unfixed));
        }

        [Fact]
        public void SessionIsReadFromTheAuthCenterAnswerAndExportedForTheToken()
        {
            var session = AuthSessionV1.LoadFromAuthCenterResponse(Answer(0, "userid=42|sessionid=S9|expires=2030010100|token=T1|avatar=http://a/1.png"));

            Assert.False(session.IsBad);
            Assert.Equal("42", session.UserID);
            Assert.Equal("42", session.Account);
            Assert.Equal("S9", session.SessionID);
            Assert.Equal("2030010100", session.Expires);
            Assert.Equal("T1", session.ThirdSign);
            Assert.Equal("http://a/1.png", session.UserAvatarUrl);

            // The token's XML keeps the answer under an AuthSessionV1 element, and reads back.
            var exported = session.ExportConfig();
            Assert.Equal("AuthSessionV1", exported.Name.LocalName);
            Assert.Equal("S9", AuthSessionV1.LoadFromAuthCenterResponse(exported.FirstNode.ToString()).SessionID);

            var refused = AuthSessionV1.LoadFromAuthCenterResponse(Answer(-1, "userid=42"));
            Assert.True(refused.IsBad);
            Assert.Null(refused.UserID);

            var verified = AuthSessionV1.LoadSmsVerificationResponse(new Dictionary<string, object> { { "errorcode", "0" }, { "userid", "5" }, { "account", "bob" }, { "sessionid", "S2" } });
            Assert.Equal(new[] { "5", "bob", "S2" }, new[] { verified.UserID, verified.Account, verified.SessionID });
            Assert.Equal("S3", AuthSessionV1.LoadFromPlatformAuth("6", "carol", "S3", "e", "t").SessionID);
        }

        [Fact]
        public void RequestTypeTablesGiveTheRowsTheCallersSend()
        {
            var realtime = new RequestTypeV2(10001).Info;
            Assert.True(realtime.IsSubscription);
            Assert.True(realtime.IsSharedPush);
            Assert.Equal(string.Empty, realtime.ServerTag);

            var key = new RequestTypeV2(10001).GeneratePushKey(new Dictionary<string, string>
            {
                { "id", "10001" }, { "market", "USHA" }, { "codelist", "600001,,600000" }, { "datatype", "10" },
            });
            Assert.Equal("v2_push_10001_market_USHA", key.SharedKey);
            Assert.Equal(new[] { "600000", "600001" }, key.CounterDictionary["codelist"]);
            Assert.Equal(new[] { "10" }, key.CounterDictionary["datatype"]);

            Assert.False(new RequestTypeV2(205).Info.IsSubscription);
            Assert.Null(new RequestTypeV2(205).GeneratePushKey(new Dictionary<string, string> { { "id", "205" } }));
            Assert.Null(new RequestTypeV2(99999).Info);

            var fundCalc = new RequestTypeV3("subfundcalc").Info;
            Assert.True(fundCalc.IsSubscription);
            Assert.Equal("market", fundCalc.ParamKey);
            Assert.False(new RequestTypeV3("select").Info.IsSubscription);
            Assert.Null(new RequestTypeV3("select").Info.ParamKey);
            Assert.Null(new RequestTypeV3("nosuchmethod").Info);
        }
    }
}
