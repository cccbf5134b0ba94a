/*
 * Uploads images and publishes posts through LgtPublishManager, and opens the LGT view for a
 * security. Publishing builds a request body first and then sends it.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.LgtPublish;
using Weldalio.Util;
using System;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(ILgtManager))]
    class LgtManager : Singleton<LgtManager>, ILgtManager
    {
        public Task<string> GetUploadBase64ImageUrlAync(System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            // The fixed arguments "0" and "sns" are passed on every upload, so callers cannot
            // change them.
            return LgtPublishManager.GetUploadBase64ImageUrlAync(bitmapSource, "0", "sns");
        }

        public async Task<LgtPublishStatus> PulishToLgtAsync(Security security, long type, string content = "", string[] urls = null)
        {
            // The body is built from security, type, content and urls; content defaults to empty
            // and urls to null.
            var body = LgtPublishManager.MakeRequestLgtPublishBody(security, type, content, urls);
            var result = await LgtPublishManager.PulishToLgtAsync(body);

            // The awaited result is cast straight to LgtPublishStatus, so its value is passed
            // through unchanged.
            return (LgtPublishStatus)result;
        }

        public void ShowLgt(Security security)
        {
            LGTInstance.get_instance().on_show_lgt(security);
        }
    }
}
