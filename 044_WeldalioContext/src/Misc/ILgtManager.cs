using Weldalio.Core;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// In PulishToLgtAsync, urls defaults to null rather than to an empty array, so both callers
    /// and implementations must handle null.
    /// </summary>
    public interface ILgtManager:IWeldalioInterface
    {
        /// <summary>
        /// 上传一个base64编码的图片,返回文件的URl
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        Task< string> GetUploadBase64ImageUrlAync(BitmapSource bitmapSource);
        /// <summary>
        /// 发布更到投融服务
        /// </summary>
        /// <param name="security"></param>
        /// <param name="type"></param>
        /// <param name="content"></param>
        /// <param name="urls"></param>
        /// <returns></returns>
        Task<LgtPublishStatus> PulishToLgtAsync(Security security, long type, string content = "", string[] urls = null);

        /// <summary>
        /// Synchronous, unlike the two async members above.
        /// </summary>
        void ShowLgt(Security security);
    }
}
