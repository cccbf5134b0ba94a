using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Google.Protobuf;
using Weldalio.Api.Web;
using Weldalio.Api.Web.IxleNix;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Tests.Services;
using Xunit;

namespace Weldalio.Tests.Web
{
    /// <summary>
    /// The user's files kept in the cloud store (divider lines, notes, drawn lines): a download through
    /// the SDK's FileCloudStorage against a store the test serves, with the session in NewProtocol.
    /// </summary>
    [Collection("SignedInUser")]
    public class CloudStorageTests : IDisposable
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

        private static readonly Encoding Gbk = Encoding.GetEncoding(936);
        private readonly LocalHttpServer server = new LocalHttpServer();
        private readonly string address = AccountStorage.BaseUrl;

        public CloudStorageTests()
        {
            AccountStorage.BaseUrl = server.Url + "multiStorage";
            NewProtocol.CurrentToken = new Token { Info = new Session { UserID = "1001", SessionID = "s1", Expires = "2030", ThirdSign = "sign" } };
        }

        public void Dispose()
        {
            AccountStorage.BaseUrl = address;
            NewProtocol.CurrentToken = null;
            server.Dispose();
        }

        private static (List<CloudFile> Files, int Version, bool Called) Download(CloudFileTask task)
        {
            List<CloudFile> files = null;
            int version = -1;
            bool called = false;
            task.IsUpload = false;
            task.ResultHandler = (f, conflict, upload, v, path) => { files = f; version = v; called = true; };
            FileCloudStorage.GetInstance().DownloadFilesImmediatelyAsync(task).Wait();
            return (files, version, called);
        }

        [Fact]
        public void A_newer_cloud_version_hands_its_files_to_the_task()
        {
            var answer = new DownloadResponse { Version = 7 };
            answer.File.Add(new EntityFile { Id = ByteString.CopyFrom("12.json", Gbk), Value = ByteString.CopyFrom("[\"分隔线\"]", Gbk) });
            server.BinaryBody = r => answer.ToByteArray();

            var result = Download(new CloudFileTask(3) { StorePath = "divider_line" });

            Assert.True(result.Called);
            Assert.Equal(7, result.Version);
            var file = Assert.Single(result.Files);
            Assert.Equal("12.json", file.FileName);
            Assert.Equal("[\"分隔线\"]", file.FileContent);
            var form = server.Last.Form(Gbk);
            Assert.Equal("download", form["reqtype"]);
            Assert.Equal("divider_line", form["storepath"]);
            Assert.Equal("3", form["version"]);
            Assert.Equal("1001", form["userid"]);
            Assert.Equal("weldalio_customize", form["appname"]);
        }

        [Fact]
        public void A_failed_or_not_newer_download_reports_no_files_and_keeps_the_version()
        {
            server.Reply = r => (500, "");
            var failed = Download(new CloudFileTask(3) { StorePath = "notes" });
            Assert.True(failed.Called);
            Assert.Null(failed.Files);
            Assert.Equal(3, failed.Version);

            server.Reply = r => (200, "");
            server.BinaryBody = r => new DownloadResponse { Version = 3 }.ToByteArray();
            var same = Download(new CloudFileTask(3) { StorePath = "notes" });
            Assert.Null(same.Files);
            Assert.Equal(3, same.Version);
        }

        [Fact]
        public void A_drawn_line_file_keeps_its_name_and_bytes_through_the_store_form()
        {
            var bytes = new byte[] { 0, 1, 2, 250, 255 };
            EntityFile stored = CloudStorageUtil.GetDralineUploadFile(new CloudFile { FileName = "600000.dl", FileByteContent = bytes });

            CloudFile back = CloudStorageUtil.GetDrawlineDownloadFile(EntityFile.Parser.ParseFrom(stored.ToByteArray()));

            Assert.Equal("600000.dl", back.FileName);
            Assert.Equal(bytes, back.FileByteContent);
        }
    }
}
