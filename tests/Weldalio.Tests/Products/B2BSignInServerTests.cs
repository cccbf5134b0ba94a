using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using AuthCenter.Server;
using Product.B2B;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B sign-in's server list: the product file's auth items become end points with their business kinds, the
    /// chosen or fastest one is taken; the quote servers of the B2B configuration are ordered by speed and weight.
    /// </summary>
    public class B2BSignInServerTests
    {
        private static AuthCenterItem Item(string url, string type) =>
            new AuthCenterItem(XElement.Parse($"<AuthCenterItem Url=\"{url}\" Type=\"{type}\"/>"));

        [Fact]
        public void AuthItemsBecomeEndPointsOfTheirBusinessKinds()
        {
            var items = AuthCenterItemB2B.ParseToB2B(new List<AuthCenterItem> { Item("tcp://127.0.0.1:18001", "0,1"), Item("tcp://[::1]:18002", ""), Item("http://127.0.0.1:1", "") });
            Assert.Null(AuthCenterItemB2B.GetHostIPEndPoints(items[2]));
            var ends = items.Take(2).SelectMany(AuthCenterItemB2B.GetHostIPEndPoints).ToList();
            Assert.Equal(new[] { "127.0.0.1:18001", "[::1]:18002" }, ends.Select(it => it.IPEndPoint.ToString()));
            Assert.True(ends[0].IsSupportYwlb(1));
            Assert.False(ends[0].IsSupportYwlb(9));
            Assert.True(ends[1].IsSupportYwlb(9));

            lock (B2BSpeedAuthEndPoint.IPEndPointList)
            {
                B2BSpeedAuthEndPoint.IPEndPointList.AddRange(ends);
            }
            try
            {
                Assert.Equal(new[] { ends[1] }, B2BSpeedAuthEndPoint.GetYwlbIPEndPoints(9).Where(ends.Contains));
                B2BSpeedAuthEndPoint.SetChooseAuthEndPoint(ends[0].IPEndPoint, 9);
                Assert.Null(B2BSpeedAuthEndPoint.GetChooseAuthEndPoint(9));
                B2BSpeedAuthEndPoint.SetChooseAuthEndPoint(ends[0].IPEndPoint, 1);
                Assert.Same(ends[0], B2BSpeedAuthEndPoint.GetChooseAuthEndPoint(1));
                ends[1].PingTime = 5;
                ends[0].PingTime = long.MaxValue;
                Assert.Equal(new[] { ends[1].IPEndPoint, ends[0].IPEndPoint }, B2BSpeedAuthEndPoint.OrderBySpeed(ends));
            }
            finally
            {
                B2BSpeedAuthEndPoint.SetChooseAuthEndPoint(null, 1);
                B2BSpeedAuthEndPoint.SetChooseAuthEndPoint(null, 9);
                lock (B2BSpeedAuthEndPoint.IPEndPointList)
                {
                    B2BSpeedAuthEndPoint.IPEndPointList.RemoveAll(ends.Contains);
                }
            }
        }

        /// <summary>A sign-in on the stand-in, its reply read into a passport as AuthCenterTcpB2B reads it.</summary>
        private static async Task<AuthPassportB2B> SignInAsync(AuthCenterServer server, string password)
        {
            var data = await HcryptEncryptSocket.StartSendDataTask(server.EndPoint, "sup=2&lg_account=alice&lg_account_type=0&login_mode=0&yyb_id=&dynpwdtype=0",
                "wt_jymm=" + password + "&wt_txmm=&dynpwd=&dynpwd2=&lg_account=alice");
            int code = 0;
            string message = string.Empty;
            var passport = PassportParser.ParseRspContent(HcryptBentchsession.OnSessionNotify(data, ref code, ref message));
            return AuthPassportB2B.LoadFromAuthCenterResponse($"<verify><ret code=\"{code}\" msg=\"{message}\"/><item passport=\"{passport}\" signature=\"\"/></verify>");
        }

        [Fact]
        public async Task TheStandInSignsInAnAccountWithAPasswordAndItsPassportExpires()
        {
            var server = new AuthCenterServer(0, "127.0.0.1:18601:", TimeSpan.FromHours(24));
            var expiring = new AuthCenterServer(0, "127.0.0.1:18601:", TimeSpan.FromHours(-1));
            server.Start();
            expiring.Start();
            try
            {
                Assert.NotEqual(TimeSpan.MaxValue, await HcryptEncryptSocket.StartSpeedAsyncTask(server.EndPoint, TimeSpan.FromSeconds(5)));
                var passport = await SignInAsync(server, "secret");
                Assert.False(passport.IsBad);
                Assert.Equal("alice", passport.PassportValueDictionary["userid"]);
                Assert.False(AuthPassportB2B.IsDateExpired(passport.PassportValueDictionary["signvalid"]));
                Assert.False(passport.IsExpired);
                Assert.Equal("127.0.0.1:18601", string.Join(",", passport.ServerGroupsV2.Select(it => it.HostOrIp + ":" + it.Port)));

                Assert.True((await SignInAsync(server, string.Empty)).IsBad);

                var expired = await SignInAsync(expiring, "secret");
                Assert.True(AuthPassportB2B.IsDateExpired(expired.PassportValueDictionary["signvalid"]));
                Assert.True(expired.IsExpired);
            }
            finally
            {
                server.Stop();
                expiring.Stop();
            }
        }

        [Fact]
        public void ASavedPassportIsValidOnlyBeforeItsSignValidTime()
        {
            Assert.False(AuthPassportB2B.IsDateExpired(DateTime.Now.AddHours(2).ToString("yyyyMMddHH")));
            Assert.True(AuthPassportB2B.IsDateExpired(DateTime.Now.AddHours(-1).ToString("yyyyMMddHH")));
            Assert.True(AuthPassportB2B.IsDateExpired("soon"));
            Assert.True(AuthPassportB2B.IsDateExpired(null));
        }

        private static SpeedResult Speed(int port, int milliseconds, int performance)
        {
            var result = new SpeedResult(new IPEndPoint(IPAddress.Loopback, port));
            result.SetResult(new Dictionary<string, string> { ["VerifyCode"] = "3", ["Performance"] = performance.ToString() });
            result.BeforeSendDateTime = new DateTime(2024, 1, 1);
            result.AfterSendDateTime = result.BeforeSendDateTime.AddMilliseconds(milliseconds);
            return result;
        }

        private static B2BServerGroupsItem Server(int port, string weight) =>
            new B2BServerGroupsItem { IpAddress = "127.0.0.1", Port = port.ToString(), Percentage = weight, QuoteType = "V2" };

        [Fact]
        public void QuoteServersGoByLatencyTierThenPerformanceThenWeight()
        {
            var failed = new SpeedResult(new IPEndPoint(IPAddress.Loopback, 5));
            var tiers = ClassicEqualization.SortedAllResults(new[] { Speed(1, 80, 0), Speed(2, 30, 2), Speed(3, 20, 1), Speed(4, 40, 1), failed, null });
            Assert.Equal(new[] { "3,4", "2", "1", "5" }, tiers.Select(t => string.Join(",", t.Select(r => r.EndPoint.Port))));

            var servers = new[] { Server(3, "0"), Server(4, "100"), Server(1, "x") };
            var order = ClassicEqualization.GetServerGroupBySpeedReults(servers, tiers[0]);
            Assert.Equal(new[] { "4", "3" }, order.Select(it => it.Port));
        }
    }
}
