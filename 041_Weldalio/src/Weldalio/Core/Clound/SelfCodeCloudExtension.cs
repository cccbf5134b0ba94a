using System.Threading.Tasks;
using Weldalio.Api.Web;
using Weldalio.Core.Interfaces.Auth;

namespace Weldalio.Core.Clound
{
    /// <summary>
    /// The futures watch list's requests to the user's cloud store: AccountStorage's pull and push
    /// (the multiStorage, at its BaseUrl) with the caller's client type.
    /// </summary>
    public static class SelfCodeCloudExtension
    {
        /// <summary>The name of the upload's file part (the one FileCloudStorage sends its uploads under).</summary>
        private const string UploadFileName = "testFileList";

        /// <summary>Asks for the files under the store path newer than the local version.</summary>
        public static Task<CloudRespondData> DownloadSelfCodeDataAsync(this DataCenter dataCenter, IAuthSession info, string biz, string path, long version, string clientType)
        {
            return AccountStorage.PullCloundData(info, biz, path, version, clientType: clientType);
        }

        /// <summary>
        /// Sends the upload request's bytes as the store path's new content over the local version;
        /// the answer carries the version the store now holds.
        /// </summary>
        public static Task<CloudRespondData> PushSelfCodeToCloudAsync(this DataCenter dataCenter, IAuthSession info, string biz, string path, long version, byte[] content, string clientType)
        {
            return AccountStorage.PushCloundData(info, biz, path, version, UploadFileName, content, clientType: clientType);
        }
    }
}
