using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using System.Web;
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

        /// <summary>
        /// The B2B sign-in as AuthCoreAsync runs it, in a domain of its own whose entry is a program, as the launcher is
        /// for the product: the request names the program's version (Helpers.GetExeVersion reads the entry assembly),
        /// which the test runner's domain has none of.
        /// </summary>
        public sealed class ProgramDomainSignIn : MarshalByRefObject
        {
            private readonly WeituoHelper helper = new WeituoHelper { account = "alice" };

            public ProgramDomainSignIn()
            {
                AuthCenterB2BManager.Manager.Helper = helper;
            }

            /// <summary>Lists the server as the product file's auth item does; chosen for the business kind, or measured.</summary>
            public void UseServer(IPEndPoint server, bool chosen)
            {
                AuthCenterB2BManager.Manager.AuthCenterUrlList = AuthCenterItemB2B.ParseToB2B(new List<AuthCenterItem> { Item($"tcp://{server}", "") });
                B2BSpeedAuthEndPoint.SetChooseAuthEndPoint(chosen ? server : null, helper.YwlbTypesId);
            }

            /// <summary>Whether the sign-in gave a token.</summary>
            public bool SignIn(string account, string password) => AuthCenterTcpB2B.GetAuthPassportAsync(account, password).GetAwaiter().GetResult() != null;

            /// <summary>A domain whose entry is a program (written to <paramref name="file"/>) that does nothing, with this one made in it.</summary>
            public static (AppDomain, ProgramDomainSignIn) Create(string file)
            {
                var program = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("SignInHost"), AssemblyBuilderAccess.Save, Path.GetDirectoryName(file));
                var type = program.DefineDynamicModule("SignInHost", Path.GetFileName(file)).DefineType("Program");
                var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                main.GetILGenerator().Emit(OpCodes.Ret);
                type.CreateType();
                program.SetEntryPoint(main);
                program.Save(Path.GetFileName(file));
                var domain = AppDomain.CreateDomain("sign-in", null, AppDomain.CurrentDomain.SetupInformation);
                domain.ExecuteAssembly(file);
                return (domain, (ProgramDomainSignIn)domain.CreateInstanceAndUnwrap(typeof(ProgramDomainSignIn).Assembly.FullName, typeof(ProgramDomainSignIn).FullName));
            }
        }

        /// <summary>
        /// Passes each sign-in request on to the server and its reply back, keeping both; a connection that sends nothing
        /// (the speed test) is let go.
        /// </summary>
        private sealed class Relay
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly IPEndPoint server;

            public List<(NameValueCollection Request, string Password, byte[] Reply)> Exchanges { get; } = new List<(NameValueCollection, string, byte[])>();

            public Relay(IPEndPoint server)
            {
                this.server = server;
                listener.Start();
                _ = RelayAsync();
            }

            public IPEndPoint EndPoint => (IPEndPoint)listener.LocalEndpoint;

            public void Stop() => listener.Stop();

            private async Task RelayAsync()
            {
                while (true)
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    {
                        var reader = new BinaryReader(client.GetStream());
                        string otherData, password;
                        try
                        {
                            otherData = reader.ReadString();
                            password = reader.ReadString();
                        }
                        catch (EndOfStreamException)
                        {
                            continue;
                        }
                        var reply = await HcryptEncryptSocket.StartSendDataTask(server, otherData, password);
                        lock (Exchanges)
                        {
                            Exchanges.Add((HttpUtility.ParseQueryString(otherData), password, reply));
                        }
                        await client.GetStream().WriteAsync(reply, 0, reply.Length);
                    }
                }
            }
        }

        /// <summary>A reply read into a passport as AuthCenterTcpB2B reads it.</summary>
        private static AuthPassportB2B Passport(byte[] reply)
        {
            int code = 0;
            string message = string.Empty;
            var passport = PassportParser.ParseRspContent(HcryptBentchsession.OnSessionNotify(reply, ref code, ref message));
            return AuthPassportB2B.LoadFromAuthCenterResponse($"<verify><ret code=\"{code}\" msg=\"{message}\"/><item passport=\"{passport}\" signature=\"\"/></verify>");
        }

        /// <summary>
        /// The sign-in sends the account, its password and this machine's hardware details to the server that the end
        /// points give, and the server's reply carries a passport for a good password only. The token is not made here:
        /// reading its public key part needs the hidden key names (AuthPublicKeyV1), so no sign-in gives one.
        /// </summary>
        [Fact]
        public void ASignInSendsTheMachinesDetailsAndGetsAPassportForAGoodPasswordOnly()
        {
            var server = new AuthCenterServer(0, "127.0.0.1:18601:", TimeSpan.FromHours(24));
            var expiring = new AuthCenterServer(0, "127.0.0.1:18601:", TimeSpan.FromHours(-1));
            server.Start();
            expiring.Start();
            var relay = new Relay(server.EndPoint);
            var expiringRelay = new Relay(expiring.EndPoint);
            var program = Path.Combine(Path.GetTempPath(), "weldalio-signin-" + Guid.NewGuid().ToString("N") + ".exe");
            var (domain, signIn) = ProgramDomainSignIn.Create(program);
            try
            {
                signIn.UseServer(relay.EndPoint, false);
                Assert.False(signIn.SignIn("alice", "secret"));
                Assert.False(signIn.SignIn("alice", string.Empty));
                signIn.UseServer(expiringRelay.EndPoint, true);
                Assert.False(signIn.SignIn("alice", "secret"));

                Assert.Equal(2, relay.Exchanges.Count);
                var (request, password, reply) = relay.Exchanges[0];
                Assert.Equal("alice", request["lg_account"]);
                Assert.Equal("wt_jymm=secret&wt_txmm=&dynpwd=&dynpwd2=&lg_account=alice", password);
                Assert.NotEmpty(request["hardwarecode"]);
                Assert.Equal(Utility.Instance.GetHardwareCode(), request["hardwarecode"]);
                Assert.Equal(Utility.Instance.GetProcessorId(), request["cpuid"]);
                Assert.Equal(Utility.Instance.GetLocalIP().Replace('.', '_'), request["localip"]);

                var passport = Passport(reply);
                Assert.False(passport.IsBad);
                Assert.Equal("alice", passport.PassportValueDictionary["userid"]);
                Assert.False(passport.IsExpired);
                Assert.Equal("127.0.0.1:18601", string.Join(",", passport.ServerGroupsV2.Select(it => it.HostOrIp + ":" + it.Port)));
                Assert.True(Passport(relay.Exchanges[1].Reply).IsBad);
                Assert.True(Passport(expiringRelay.Exchanges.Single().Reply).IsExpired);
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(program);
                relay.Stop();
                expiringRelay.Stop();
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
