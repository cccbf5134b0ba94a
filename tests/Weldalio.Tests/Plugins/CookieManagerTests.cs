using System;
using System.Xml.Linq;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Tests.Services;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The official sites' cookies that the browsers and web requests send: fetched with the login
    /// session in NewProtocol (these tests set it, so they share the signed-in user's collection).
    /// </summary>
    [Collection("SignedInUser")]
    public class CookieManagerTests : IDisposable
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

        private readonly LocalHttpServer server = new LocalHttpServer();
        private readonly string address = CookieManager.DoCookieUrl;

        public CookieManagerTests()
        {
            CookieManager.DoCookieUrl = server.Url + "docookie2.php";
        }

        public void Dispose()
        {
            CookieManager.DoCookieUrl = address;
            NewProtocol.CurrentToken = null;
            server.Dispose();
        }

        [Fact]
        public async System.Threading.Tasks.Task TheSessionsCookiesAreFetchedKeptAndAnnounced()
        {
            NewProtocol.CurrentToken = new Token { Info = new Session { UserID = "u1", SessionID = "s 2", Expires = "2030-01-02 13:45:00" } };
            server.ResponseHeaders.Add("Set-Cookie", "userid=u1; path=/");
            int announced = 0;
            Action onUpdate = () => announced++;
            CookieManager.CookieUpdated += onUpdate;
            try
            {
                Assert.True(await CookieManager.DoCookieAndSet());
            }
            finally
            {
                CookieManager.CookieUpdated -= onUpdate;
            }

            Assert.Equal("/docookie2.php", server.Last.Path);
            Assert.Equal("u1", server.Last.Query["userid"]);
            Assert.Equal("s 2", server.Last.Query["sessionid"]);
            Assert.Equal("2030010213", server.Last.Query["signvalid"]);
            Assert.Equal("userid=u1;", CookieManager.GetOfficialSiteCookie());
            Assert.True(CookieManager.LastUpdateCookieSuccessed);
            Assert.Equal(1, announced);

            // Fresh cookies are not fetched again.
            int requests = server.Requests.Count;
            await CookieManager.CheckAndUpdate();
            Assert.Equal(requests, server.Requests.Count);
        }

        [Fact]
        public async System.Threading.Tasks.Task WithoutASessionNothingIsAskedAndTheKeptCookiesStay()
        {
            var kept = CookieManager.GetOfficialSiteCookie();
            NewProtocol.CurrentToken = null;
            Assert.Equal("", await CookieManager.ForceGetCookie());

            NewProtocol.CurrentToken = new Token { Info = new Session { UserID = "u1", SessionID = "s1", Expires = "not a date" } };
            Assert.False(await CookieManager.DoCookieAndSet());

            Assert.Empty(server.Requests);
            Assert.False(CookieManager.LastUpdateCookieSuccessed);
            Assert.Equal(kept, CookieManager.GetOfficialSiteCookie());
        }
    }
}
