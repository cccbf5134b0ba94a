/*
 * Builds every service endpoint from BaseUrl on each access, so a change to BaseUrl applies to all
 * later requests. The trailing slash is trimmed before the fixed path is added; a BaseUrl of
 * "base/" gives "base/zxgws/account/login" for Login. BaseUrl must be set before any url is read,
 * because TrimEnd is called on it.
 */
namespace Product.B2B
{
    internal static class ProtocolV3Urls
    {
        /// <summary>
        /// Assigned from outside and read on every property access.
        /// </summary>
        public static string BaseUrl { set; get; }
        public static string Login => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/account/login";

        public static string GraphCode => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/account/graphCode";

        public static string SmsCode => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/account/smsCode";

        public static string BindPhone => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/account/bindPhone";

        public static string UnBind => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/account/unBind";

        public static string GetBindInfo => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/account/getBindInfo";

        public static string BlockAdd => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/add";

        public static string BlockUpload => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/upload";

        public static string BlockUploadAll => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/uploadAll";

        public static string BlockUploadAllGroupNameAndId => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/uploadAllGroup";

        public static string BlockUploadBlockStocks => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/uploadPart";

        public static string BlockDownload => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/download";

        public static string BlockDownLoadAll => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/downLoadAll";

        public static string BlockDelete => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/stockGroup/delete";

        public static string StockUpload => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/userStock/upload";

        public static string StockDownload => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/userStock/download";

        public static string StockDelete => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/userStock/delete";

        public static string StockAdd => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH}/userStock/add";

        /// <summary>
        /// Initialized when the type initializes, before any property reads it, so placing it after
        /// them does no harm.
        /// </summary>
        public static readonly string SERVER_FIRST_PATH = "zxgws";
        /// <summary>
        /// Copies of four endpoints under the v2 prefix; for example, BlockDownLoadAll becomes
        /// base/zxgws/v2/stockGroup/downLoadAll.
        /// </summary>
        public class FieldVrsion
        {
            public static readonly string SERVER_FIRST_PATH_V2 = "zxgws/v2";
            public static string BlockUploadBlockStocks => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH_V2}/stockGroup/uploadPart";

            public static string BlockDownLoadAll => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH_V2}/stockGroup/downLoadAll";

            public static string StockUpload => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH_V2}/userStock/upload";

            public static string StockDownload => $"{BaseUrl.TrimEnd('/')}/{SERVER_FIRST_PATH_V2}/userStock/download";
        }
    }
}
