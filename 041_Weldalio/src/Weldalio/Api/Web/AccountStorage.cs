using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Google.Protobuf;
using Weldalio.Api.Web.IxleNix;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Web
{
    /// <summary>
    /// The user's cloud file store (multiStorage): a pull asks for the files under a store path
    /// newer than the local version, a push sends files and gets the store's new version. The form
    /// fields and the multipart upload are those of 026's cloud client (DataCenterExtension, "Hevo云端").
    /// </summary>
    public static class AccountStorage
    {
        /// <summary>
        /// How the store path of a request is encoded: as given, or (F10) Base64-encoded by the
        /// caller. Sent as the form's <c>storetype</c>: 2 for Normal, as 026's client sends, and 3
        /// for F10.
        /// </summary>
        public enum QueryEncoding
        {
            Normal = 2,
            F10 = 3,
        }

        /// <summary>The store's address (026's client's); a setting may point it elsewhere.</summary>
        public static string BaseUrl { get; set; } = "http://cs.quotes.example/multiStorage";

        /// <summary>One shared client with 026's two-second timeout.</summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        public static async Task<CloudRespondData> PullCloundData(IAuthSession info, string biz, string path, long version, QueryEncoding encoding = QueryEncoding.Normal, string clientType = "weldalio_pc")
        {
            var form = new Dictionary<string, string>
            {
                { "reqtype", "download" },
                { "userid", info.UserID },
                { "storepath", path },
                { "sessionid", info.SessionID },
                { "expires", info.Expires },
                { "token", info.ThirdSign },
                { "appname", biz },
                { "storetype", ((int)encoding).ToString() },
                { "clienttype", clientType },
                { "version", version.ToString() },
            };
            var content = new ByteArrayContent(WeldalioHelper.GbkEncoding.GetBytes(WeldalioHelper.MakeQueryString(form)));
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            var answer = await SendAsync(content);
            if (answer.Code != HttpStatusCode.OK || answer.Body == null)
            {
                return new CloudRespondData { Code = answer.Code };
            }
            var result = new CloudRespondData { Code = answer.Code };
            try
            {
                var response = DownloadResponse.Parser.ParseFrom(answer.Body);
                result.Version = response.Version;
                result.files.AddRange(response.File);
            }
            catch (InvalidProtocolBufferException e)
            {
                // An unreadable body keeps the status but carries no version or files.
                Logger.Error("AccountStorage.PullCloundData: " + e.Message);
            }
            return result;
        }

        public static async Task<CloudRespondData> PushCloundData(IAuthSession info, string biz, string path, long version, string fileName, byte[] file, QueryEncoding encoding = QueryEncoding.Normal, string clientType = "weldalio_pc")
        {
            var form = new Dictionary<string, string>
            {
                { "appname", biz },
                { "reqtype", "upload" },
                { "version", version.ToString() },
                { "storepath", path },
                { "storetype", ((int)encoding).ToString() },
                { "clienttype", clientType },
                { "compresstype", "none" },
                { "compresstype_upload", "none" },
                { "compresstype_download", "none" },
                { "userid", info.UserID },
                { "sessionid", info.SessionID },
                { "expires", info.Expires },
                { "token", info.ThirdSign },
            };
            var content = new MultipartFormDataContent("----WeldalioFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 8));
            foreach (var kv in form)
            {
                var part = new ByteArrayContent(WeldalioHelper.GbkEncoding.GetBytes(kv.Value ?? string.Empty));
                part.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse(string.Format("form-data;name=\"{0}\"", kv.Key));
                part.Headers.ContentType = MediaTypeHeaderValue.Parse("text/plain;charset=US-ASCII");
                content.Add(part);
            }
            var filePart = new ByteArrayContent(file ?? new byte[0]);
            filePart.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse(string.Format("form-data;name=\"uploadFile\";filename=\"{0}\"", fileName));
            filePart.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
            content.Add(filePart);
            var answer = await SendAsync(content);
            var result = new CloudRespondData { Code = answer.Code };
            if (answer.Code == HttpStatusCode.OK && answer.Body != null)
            {
                try
                {
                    result.Version = UploadResponse.Parser.ParseFrom(answer.Body).Version;
                }
                catch (InvalidProtocolBufferException e)
                {
                    Logger.Error("AccountStorage.PushCloundData: " + e.Message);
                }
            }
            return result;
        }

        /// <summary>A request that fails or times out is answered NotFound, so callers check one status.</summary>
        private static async Task<(HttpStatusCode Code, byte[] Body)> SendAsync(HttpContent content)
        {
            try
            {
                using (content)
                using (var response = await Client.PostAsync(BaseUrl, content))
                {
                    var body = response.StatusCode == HttpStatusCode.OK ? await response.Content.ReadAsByteArrayAsync() : null;
                    return (response.StatusCode, body);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return (HttpStatusCode.NotFound, null);
            }
        }
    }
}
