using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Tests.Services;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The watch list that the registered ISelfStockFun (FuturesSelfStock) keeps: its stock half's
    /// edits in the interface's form, their sync with the signed-in user's cloud list, and the
    /// queued edits replayed over the cloud's futures list.
    /// </summary>
    [Collection("SignedInUser")]
    public class SelfStockCloudSyncTests : IDisposable
    {
        static readonly Security A = new Security("USHA600000");
        static readonly Security B = new Security("USZA000001");
        static readonly Security C = new Security("USHA601318");
        static readonly Security D = new Security("USZA000002");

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

        /// <summary>The user's cloud list: each upload over the held version gives the next one.</summary>
        private sealed class Cloud : IWatchListDataSource
        {
            public long Version = 5;
            public List<Security> List = new List<Security> { C };
            public int Queries;
            public readonly List<(string User, string Cookie, string Version, List<Security> List)> Uploads = new List<(string, string, string, List<Security>)>();

            public Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie, long currentVersion = 0, SelfStockNoCookieDelegate nocookieDelegate = null)
            {
                Queries++;
                return Task.FromResult(new SelfStockStamp { Version = Version.ToString(), Securities = new List<Security>(List) });
            }

            public Task<bool> UploadWatchListsAsync(string userId, string cookie, string currentVersion, IEnumerable<Security> newFullSelfstocks)
            {
                Uploads.Add((userId, cookie, currentVersion, newFullSelfstocks.ToList()));
                List = newFullSelfstocks.ToList();
                Version++;
                return Task.FromResult(true);
            }

            public Task QuerySelfStockAttributeAsync(string userId, string cookie) => Task.CompletedTask;

            public ConcurrentDictionary<Security, SelfStockAttribute> DicSelfStockAttributes { get; set; } = new ConcurrentDictionary<Security, SelfStockAttribute>();

            public Task<bool> UploadSelfStockAttributeAsync(string userId, string cookie) => Task.FromResult(false);
        }

        private readonly LocalHttpServer server = new LocalHttpServer();
        private readonly string cookieUrl = CookieManager.DoCookieUrl;
        private readonly IWatchListDataSource source = UserCenter.WatchListDataSource;
        private readonly Cloud cloud = new Cloud();

        public SelfStockCloudSyncTests()
        {
            CookieManager.DoCookieUrl = server.Url + "docookie2.php";
            UserCenter.WatchListDataSource = cloud;
        }

        public void Dispose()
        {
            CookieManager.DoCookieUrl = cookieUrl;
            UserCenter.WatchListDataSource = source;
            NewProtocol.CurrentToken = null;
            server.Dispose();
        }

        [Fact]
        public async Task EditsGoToTheSignedInUsersCloudAndItsNewerListComesBack()
        {
            var list = new SelfStock(null);
            var changes = new List<SelfStockChangedEventArgs>();
            list.SelfStockChanged += (sender, e) => changes.Add(e);
            list.AddRange(new[] { A, B }, false);
            list.Add(D);
            list.MoveSecuritiesAfter(B, new[] { D, A });
            Assert.Equal(new[] { B, D, A }, list.query());
            list.MoveSecuritiesBefore(B, new[] { A });
            list.Remove(D);
            Assert.Equal(new[] { A, B }, list.query());
            Assert.Equal(new[] { D }, changes.Last().Removed);

            // Nobody signed in: no sync runs, the list stays local.
            await list.SyncNow();
            Assert.Equal(0, cloud.Queries);

            NewProtocol.CurrentToken = new Token { Info = new Session { UserID = "u1", SessionID = "s1", Expires = "2030-01-02 13:45:00" } };
            server.ResponseHeaders.Add("Set-Cookie", "userid=u1; path=/");
            Assert.True(await CookieManager.DoCookieAndSet());

            // The local edits win over the cloud's version 5.
            await list.SyncNow();
            var upload = Assert.Single(cloud.Uploads);
            Assert.Equal(("u1", "userid=u1;", "5"), (upload.User, upload.Cookie, upload.Version));
            Assert.Equal(new[] { A, B }, upload.List);

            // A push of the version the list holds changes nothing; a newer one brings the cloud's list.
            await list.NotifyUpdate(6);
            Assert.Equal(new[] { A, B }, list.query());
            cloud.List = new List<Security> { C, A };
            cloud.Version = 7;
            await list.NotifyUpdate(7);
            Assert.Equal(new[] { C, A }, list.query());
            Assert.Equal(new[] { C }, changes.Last().Added);
            Assert.Equal(new[] { B }, changes.Last().Removed);
            await list.SyncNow();
            Assert.Single(cloud.Uploads);
        }

        [Fact]
        public void QueuedEditsAreReplayedOverTheCloudsList()
        {
            var queue = new List<SelfStockEventInfo>
            {
                Edit(SelfBehaveType.Add, 0, D),
                Edit(SelfBehaveType.Add, -1, A),
                Edit(SelfBehaveType.Delete, 0, B),
                Edit(SelfBehaveType.Move, 1, A, C),
            };

            var merged = new List<Security> { A, B, C }.MergeBehavors(queue);

            Assert.Equal(new[] { D, A, C }, merged);
        }

        private static SelfStockEventInfo Edit(SelfBehaveType behave, int pos, params Security[] securities)
        {
            var edit = new SelfStockEventInfo { Behave = behave, Pos = pos };
            edit.securities.AddRange(securities);
            return edit;
        }
    }
}
