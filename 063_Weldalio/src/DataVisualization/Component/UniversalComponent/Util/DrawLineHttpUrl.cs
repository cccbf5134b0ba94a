/*
 * Holds the service addresses for syncing, uploading, updating, downloading and deleting drawn
 * lines, plus the pages and checks used for sharing. Constants with placeholders take
 * string.Format arguments: {0} and {1} in the metadata pair, {0} alone in the cloud ID pair.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public class DrawLineHttpUrl
    {
        /// <summary>
        /// 画线数据云同步URL
        /// </summary>
        public const string GetDrawLineMetaDataUrl = @"https://drawline.stockservice.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";

        /// <summary>
        /// Equals the query part of GetDrawLineMetaDataUrl, so it fits the parameters argument of
        /// DrawlineHttpCommonRequestAsync, which swaps it in after the '?'.
        /// </summary>
        public const string GetDrawLineMetaDataParams = @"market={0}&hq_code={1}&source=1";

        public const string GetDrawLineCloudIDUrl = @"https://drawline.stockservice.example/metadata/lines/v1/id?count={0}";

        /// <summary>
        /// The same query-part pairing for GetDrawLineCloudIDUrl, with {0} taking the count.
        /// </summary>
        public const string GetDrawLineCloudIDParams = @"count={0}";

        public const string UploadDrawLineToCloudUrl = @"https://drawline.stockservice.example/metadata/lines/v1/add_line";

        public const string UploadModifiedLineToCloudUrl = @"https://drawline.stockservice.example/metadata/lines/v1/update_line";

        public const string DownloadDrawlineUrl = @"https://drawline.stockservice.example/storage/lines/v2/download";

        public const string DeleteDrawlineUrl = @"https://drawline.stockservice.example/metadata/lines/v1/delete_line";

        public const string ReportSyncTimeUrl = @"https://drawline.stockservice.example/metadata/report/v1/client_sync";

        /// <summary>
        /// 共享画线用户鉴权Url
        /// </summary>
        public const string SharedUserAuthUrl = @"https://t.stockservice.example/lgt/publish/auth/api/post/publish/check";

        /// <summary>
        /// 手机号关联页
        /// </summary>
        public const string UserPhoneNumLinkedUrl = @"https://erup.stockservice.example/platform/stockcommentsfront/html/toast.html?type=4";

        /// <summary>
        /// 用户申诉解除指标页
        /// </summary>
        public const string UserAppealForUnbanningUrl = @"https://erup.stockservice.example/platform/stockcommentsfront/html/toast.html?type=5";

        /// <summary>
        /// 画线分享经处理后的编辑Url
        /// </summary>
        public const string DrawlineShareWebEditorUrl = @"https://drawline.stockservice.example/drawline-square/pc-editor.html";
    }
}
