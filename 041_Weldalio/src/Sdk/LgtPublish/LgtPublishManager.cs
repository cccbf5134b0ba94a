/*
 * Publishes posts to the community feed and uploads images that can be attached to them.
 * GetUploadBase64ImageUrlAync encodes a bitmap as PNG, sends it as a Base64 data URI in a form
 * post and returns the hosted image URL. MakeRequestLgtPublishBody builds the JSON post body from
 * a security, a type, text and optional image URLs. PulishToLgtAsync sends that body and maps the
 * reply's status code to an LgtPublishStatus. Both posting paths reuse the official-site cookie
 * and force a fresh one when none is cached, and no method here catches exceptions, so network and
 * encoding errors reach the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Weldalio.Util;
using WeldaLio = Weldalio.Core;


namespace Weldalio.Sdk.LgtPublish
{
    public class LgtPublishManager
    {
        //发送到值友广场
        private static string LGT_PUBLISH_URL = "https://community.example/lgt/publish/auth/api/post/v1/publish";
        //上传图片到动态互动社区
        private static string LGT_IMAGE_UPLOAD_URL = "https://community.example/newupload/base64upload/";

        /// <summary>
        /// Backing cache for PublishToken, where an empty value means the token has not been
        /// computed yet.
        /// </summary>
        private static string _publishToken = string.Empty;
        private static string PublishToken
        {
            get
            {
                // The token is computed on first read from the value of Globals.GetMacAddress
                // through HealthReport.CaculateMD5 and reused afterwards. If the result is empty,
                // it is computed again on the next read.
                if (string.IsNullOrEmpty(_publishToken))
                {
                    _publishToken = WeldaLio.Operations.HealthReport.CaculateMD5(Weldalio.Core.Globals.GetMacAddress());
                }
                return _publishToken;
            }
        }

        /// <summary>
        /// 上传基于Base64编码的图片
        /// </summary>
        /// <param name="requestBody"></param>
        /// <returns></returns>
        private static async Task<ResponseBase64UploadModel> UploadBase64ImageAsync(RequestBase64UploadModel requestBody)
        {
            using MultipartFormDataContent form = new();
            {
                // Each model property is sent as its own form field under these keys.
                form.Add(new StringContent(requestBody.AppName), "appName");
                form.Add(new StringContent(requestBody.AppCode), "appCode");
                form.Add(new StringContent(requestBody.Base64str), "base64str");

                string cookie = CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await CookieManager.ForceGetCookie();
                }

                using HttpResponseMessage reply = await WeldaLio.Globals.HttpPostStringAsync(LGT_IMAGE_UPLOAD_URL, form, cookie);
                // A missing reply or missing content is logged with the status and request and
                // yields null, which GetUploadBase64ImageUrlAync turns into an empty string.
                if (reply?.Content != null)
                {
                    return WeldaLio.Helpers.JsonHelper.NewDeserializeObjectByString<ResponseBase64UploadModel>(await reply?.Content?.ReadAsStringAsync());
                }
                else
                {
                    WeldaLio.Protocols.Logger.Error($"UploadBase64Image error {reply?.StatusCode} {reply?.RequestMessage}", true);
                    return null;
                }
            }
        }

        /// <summary>
        /// 组装上传图片到动态互动社区Body（固定pngEncoder）
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <param name="appCode"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        private static RequestBase64UploadModel MakeRequestBase64UploadBody(BitmapSource bitmapSource, string appCode, string appName)
        {
            using MemoryStream fsBitmapSource = new();
            {
                // A single PNG frame is used whatever the source format is, so the data URI prefix
                // below can hard-code image/png.
                PngBitmapEncoder pngEncoder = new();
                pngEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                pngEncoder.Save(fsBitmapSource);
                RequestBase64UploadModel body = new()
                {
                    AppCode = appCode,
                    AppName = appName,
                    Base64str = "data:image/png;base64," + Convert.ToBase64String(fsBitmapSource.ToArray())
                };
                return body;
            }
        }

        private static LgtPublishStatus VertifyLgtPublish(ResponseLgtPublishModel response)
        {
            if (response == null)
            {
                return LgtPublishStatus.ServerInnerError;
            }

            // Code 0 means success, -99 means phone authentication failed and -16 means the
            // account is banned. Any other code, such as 5, is a generic publish failure.
            switch (response.StatusCode)
            {
                case 0:
                    return LgtPublishStatus.PublishedSucess;
                case -99:
                    return LgtPublishStatus.PhoneAuthFailed;
                case -16:
                    return LgtPublishStatus.AccountBaned;
                default:
                    return LgtPublishStatus.PublishedFail;
            }
        }

        /// <summary>
        /// 发送到值友广场
        /// </summary>
        /// <param name="requestBody"></param>
        /// <returns></returns>
        public static async Task<LgtPublishStatus> PulishToLgtAsync(string requestBody)
        {
            using StringContent httpContent = new(requestBody);
            {
                httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                // Unlike the data requests, no Source-Id header is sent here, and only Platform
                // identifies the caller.
                httpContent.Headers.Add("Platform", "weldalio");

                string cookie = CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await CookieManager.ForceGetCookie();
                }

                using HttpResponseMessage reply = await WeldaLio.Globals.HttpPostStringAsync(LGT_PUBLISH_URL, httpContent, cookie);
                // VertifyLgtPublish translates the status code in the reply body. A missing reply
                // or missing content is logged and reported as ServerInnerError.
                if (reply?.Content != null)
                {
                    return VertifyLgtPublish(WeldaLio.Helpers.JsonHelper.NewDeserializeObjectByString<ResponseLgtPublishModel>(await reply?.Content?.ReadAsStringAsync()));
                }
                else
                {
                    WeldaLio.Protocols.Logger.Error($"PulishToLgt error {reply?.StatusCode} {reply?.RequestMessage}", true);
                    return LgtPublishStatus.ServerInnerError;
                }
            }
        }

        /// <summary>
        /// 组装发送到值友广场Body
        /// </summary>
        /// <param name="security"></param>
        /// <param name="type"></param>
        /// <param name="content"></param>
        /// <param name="urls"></param>
        /// <returns></returns>
        public static string MakeRequestLgtPublishBody(WeldaLio.Security security, long type, string content = "", string[] urls = null)
        {
            RequestLgtPublishModel requestBody = new()
            {
                Code = security.Code.ToString(),
                Market = security.Market.OldIdOrNewMarket.ToString(),
                Type = type,
                Content = content,
                Token = PublishToken
            };

            // Null or empty urls leave the attachment list as the model constructs it, and any
            // given urls are appended in their order.
            if (urls != null && urls.Length > 0)
            {
                requestBody.ExtInfo.AttachImage.Urls.AddRange(urls);
            }
            return System.Text.Json.JsonSerializer.Serialize(requestBody);
        }

        /// <summary>
        /// 上传图片到动态互动社区
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <param name="appCode"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        public static async Task<string> GetUploadBase64ImageUrlAync(BitmapSource bitmapSource, string appCode = "0", string appName = "sns")
        {
            RequestBase64UploadModel body = MakeRequestBase64UploadBody(bitmapSource, appCode, appName);
            if (body == null)
            {
                return string.Empty;

            }
            // Success needs a non-null response with ErrorCode 0, and the URL can still be null if
            // the reply has no Data.
            ResponseBase64UploadModel uploadResponse = await UploadBase64ImageAsync(body);
            if (uploadResponse != null && uploadResponse.ErrorCode == 0)
            {
                return uploadResponse.Data?.Url;
            }
            // Each failure path, including a null response from UploadBase64ImageAsync, is logged
            // here and returns an empty string rather than null.
            WeldaLio.Protocols.Logger.Error($"UploadBase64Image error {uploadResponse?.ErrorCode}" + uploadResponse?.ErrorMsg, true);
            return string.Empty;
        }
    }
}
