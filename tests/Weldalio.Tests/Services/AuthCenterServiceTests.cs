using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using Xunit;

namespace Weldalio.Tests.Services
{
    /// <summary>
    /// The identity client's login requests as its caller joins it: one AuthCenterService,
    /// initialised once with the caller's crypto ability, talking to a local listener.
    /// </summary>
    public class AuthCenterServiceTests : IDisposable
    {
        private static readonly ConcurrentQueue<TrackInfo> Tracks = new ConcurrentQueue<TrackInfo>();
        private static readonly Ability Crypto = new Ability();
        private static readonly RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider(1024);

        static AuthCenterServiceTests()
        {
            var service = new AuthCenterService(new HttpClient(), new CommonOptions { ClientId = "c1" }, t => { Tracks.Enqueue(t); return Task.CompletedTask; });
            service.Initial(new AppInfo { Appid = "app-key" }, Crypto);
        }

        private readonly LocalHttpServer _server = new LocalHttpServer();

        public void Dispose() => _server.Dispose();

        private AuthInfoRequest Login(AuthRequestType type) => new AuthInfoRequest
        {
            AuthCenterHost = _server.Url.TrimEnd('/'),
            AppId = "ta",
            Account = "alice",
            Password = "secret",
            AuthRequestType = type,
            PublicKeyInfo = new AuthPublicKeyInfo { Version = "3", Parameters = Rsa.ExportParameters(false) },
        };

        /// <summary>Undoes EncryptString: base64, RSA with the private key, GBK.</summary>
        private static string Decrypt(string field)
            => Encoding.GetEncoding("GBK").GetString(Rsa.Decrypt(Convert.FromBase64String(field), false));

        private TrackInfo TrackOf(string name) => Tracks.Last(t => t.Name == name && t.Url.StartsWith(_server.Url));

        [Fact]
        public async Task PasswordLoginPostsEncryptedGbkFormAndTracksTheRetCode()
        {
            _server.Reply = r => (200, "<root><ret code=\"0\" msg=\"ok\"/></root>");

            var response = await AuthCenterService.GetAuthInfoAsync(Login(AuthRequestType.MD5));

            var request = _server.Last;
            var form = request.Form(Encoding.GetEncoding("GBK"));
            Assert.Equal(("POST", "/verify2"), (request.Method, request.Path));
            Assert.Equal("application/x-www-form-urlencoded", request.Headers["Content-Type"]);
            Assert.Equal(("unified_login", "3", "ta"), (form["reqtype"], form["rsa_version"], form["ta_appid"]));
            Assert.Equal(("alice", "secret"), (Decrypt(form["account"]), Decrypt(form["passwd"])));
            Assert.True(response.Res.IsSuccessStatusCode);
            var track = TrackOf("GetAuthInfoAsync");
            Assert.Equal(("0", "ok", "POST", "c1"), (track.Code, track.Message, track.Method, track.ClientId));
        }

        [Fact]
        public async Task SaltLoginSignsEachStepAndRetriesWithTheSecondSalt()
        {
            _server.Reply = r =>
            {
                switch (r.Path)
                {
                    case "/verify3/gs":
                        // the salt text comes back XOR-ed with SHA256(crnd + dsk), as the server sends it
                        var key = Crypto.SHA256Encrypt(r.Headers["X-Auth-Crnd"] + "k1");
                        var ssv = Convert.ToBase64String(Encoding.ASCII.GetBytes(Helpers.HandleXOR("$salt=pepper$", key)));
                        return (200, JsonConvert.SerializeObject(new { Code = "0", Result = new { Dsk = "k1", Dsv = "v1", Ssv = ssv } }));
                    case "/verify3/pwd_login":
                        return (200, "<r><ret code=\"-10002\" msg=\"again\"/><item dsk=\"k2\" dsv=\"v2\"/></r>");
                    default:
                        return (200, "<r><ret code=\"0\" msg=\"ok\"/></r>");
                }
            };

            var response = await AuthCenterService.GetAuthInfoAsync(Login(AuthRequestType.SaltTest));

            var steps = _server.Requests.ToList();
            Assert.Equal(new[] { "/verify3/gs", "/verify3/pwd_login", "/verify3/pwd_login_again" }, steps.Select(s => s.Path));
            foreach (var step in steps)
            {
                var body = Encoding.ASCII.GetString(step.BodyBytes);
                var message = $"X-Auth-SignV3X-Auth-Time{step.Headers["X-Auth-Time"]}{Crypto.SHA256Encrypt(body).ToUpper()}";
                Assert.Equal(Crypto.HmacSHA256(message, "app-key").ToUpper(), step.Headers["X-Auth-Sign"]);
                Assert.Equal("ta", step.Headers["X-Auth-AppId"]);
                Assert.Matches(new Regex("^1[0-9]2[0-9]3[0-9]4[0-9]5[0-9]6[0-9]7[0-9]8[0-9]9[0-9]$"), step.Headers["X-Auth-Crnd"]);
            }
            var again = steps[2].Form();
            Assert.Equal(("alice", "k2"), (Decrypt(again["account"]), again["dsk"]));
            // second round: base64 of the password XOR-ed with SHA256(dsv)
            var xored = Encoding.ASCII.GetString(Convert.FromBase64String(Decrypt(again["passwd"])));
            Assert.Equal("secret", Helpers.HandleXOR(xored, Crypto.SHA256Encrypt("v2")));
            Assert.Equal("k1", steps[1].Form()["dsk"]);
            Assert.True(response.Res.IsSuccessStatusCode);
        }

        [Fact]
        public async Task TrackFallsBackToStatusOrTransportError()
        {
            await Assert.ThrowsAsync<ArgumentNullException>(() => AuthCenterService.GetAuthInfoAsync(new AuthInfoRequest { AuthRequestType = AuthRequestType.MD5 }));

            _server.Reply = r => (404, "missing");
            await AuthCenterService.GetAuthInfoAsync(Login(AuthRequestType.Pwd));
            Assert.Equal("404", TrackOf("GetAuthInfoAsync").Code);

            var host = _server.Url;
            _server.Dispose();
            var login = Login(AuthRequestType.MD5);
            await Assert.ThrowsAnyAsync<Exception>(() => AuthCenterService.GetAuthInfoAsync(login));
            var failed = Tracks.Last(t => t.Url.StartsWith(host));
            Assert.Equal("-1", failed.Code);
            Assert.NotEmpty(failed.ErrorMessage);
        }

        private sealed class AppInfo : IAppInfo
        {
            public string Appid { get; set; }
            public string EncryptedKey { get; set; }
            public string InitialValue { get; set; }
            public string ProductName { get; set; }
        }

        /// <summary>The crypto primitives a caller of the identity library hands in.</summary>
        private sealed class Ability : IAuthProtocolAbility
        {
            public byte[] ToGBKBytes(string sourceValue) => Encoding.GetEncoding("GBK").GetBytes(sourceValue);

            public byte[] RSAEncrypt(byte[] original_data, RSAParameters rsa_parameters, bool is_do_oaep_padding)
            {
                using var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(rsa_parameters);
                return rsa.Encrypt(original_data, is_do_oaep_padding);
            }

            public string EncodeUrl(string src) => Uri.EscapeDataString(src);

            public string ToHXBase64Encode(byte[] data) => Convert.ToBase64String(data);

            public string MakeQueryString(IDictionary<string, string> kvs) => string.Join("&", kvs.Select(kv => kv.Key + "=" + kv.Value));

            public string AESDecrypt(string key, string encryptStr, string iv) => throw new NotSupportedException();

            public string SHA256Encrypt(string input)
            {
                using var sha = SHA256.Create();
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }

            public string HmacSHA256(string message, string secret)
            {
                using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
                return Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));
            }

            public T DeserializeObjectByString<T>(string json) => JsonConvert.DeserializeObject<T>(json);

            private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
        }
    }
}
