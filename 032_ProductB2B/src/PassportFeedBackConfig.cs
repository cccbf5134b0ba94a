/*
 * Builds the address that feedback is submitted to by joining the middle server URL from the
 * current passport configuration with its feedback path, falling back to a fixed default path. The
 * address is cached once it is non-empty, and feedback counts as enabled only while an address can
 * be built.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    /// <summary>
    /// 通行证产品 意见反馈配置
    /// </summary>
    internal class PassportFeedbackConfig
    {
        private static string _suggestUploadUrl;
        /// <summary>
        /// 枢纽返回的反馈地址
        /// 如果get返回字符串为空, 表示枢纽没有返回地址
        /// </summary>
        public static string SuggestUploadUrl
        {
            get
            {
                try
                {
                    // Rebuilt on every read while still empty, so an address appears once a
                    // passport naming a middle server has been read; after that the cached value
                    // is kept even if PassportParser.Current is later replaced.
                    if (string.IsNullOrWhiteSpace(_suggestUploadUrl))
                    {
                        var middleServer = PassportParser.Current.MiddleServer;
                        var middleServerUrl = PassportParser.Current.MiddleServer?.URL;
                        if (middleServer == null || StringExtension.IsNullOrEmpty(middleServerUrl))
                        {
                            return "";
                        }

                        var feedbackUrl = PassportParser.Current.MiddleServer.FeedBackUrl ?? "operationapi/pc/feedback/commit";

                        _suggestUploadUrl = middleServerUrl + feedbackUrl;
                    }

                    return _suggestUploadUrl;
                }
                catch { return ""; }
            }
        }

        /// <summary>
        /// 是否启用反馈功能
        /// </summary>
        public static bool EnableFeedback()
        {
            return !string.IsNullOrWhiteSpace(SuggestUploadUrl);
        }
    }
}
