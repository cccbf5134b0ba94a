namespace Weldalio.DrawLineLib.Util
{
    /// <summary>
    /// class DrawLineHttpUrl
    /// DrawLineHttpUrl
    /// </summary>
    public class DrawLineHttpUrl
    {
        /// <summary>
        /// DrawLine GetDrawLineMetaDataUrl
        /// </summary>
        public const string GetDrawLineMetaDataUrl = "https://drawline.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";

        /// <summary>
        /// DrawLine GetDrawLineMetaDataParams
        /// </summary>
        public const string GetDrawLineMetaDataParams = "market={0}&hq_code={1}&source=1";

        /// <summary>
        /// DrawLine GetDrawLineCloudIDUrl
        /// </summary>
        public const string GetDrawLineCloudIDUrl = "https://drawline.example/metadata/lines/v1/id?count={0}";

        /// <summary>
        /// DrawLine GetDrawLineCloudIDParams
        /// </summary>
        public const string GetDrawLineCloudIDParams = "count={0}";

        /// <summary>
        /// DrawLine UploadDrawLineToCloudUrl
        /// </summary>
        public const string UploadDrawLineToCloudUrl = "https://drawline.example/metadata/lines/v1/add_line";

        /// <summary>
        /// DrawLine UploadModifiedLineToCloudUrl
        /// </summary>
        public const string UploadModifiedLineToCloudUrl = "https://drawline.example/metadata/lines/v1/update_line";

        /// <summary>
        /// DrawLine DownloadDrawlineUrl
        /// </summary>
        public const string DownloadDrawlineUrl = "https://drawline.example/storage/lines/v2/download";

        /// <summary>
        /// DrawLine DeleteDrawlineUrl
        /// </summary>
        public const string DeleteDrawlineUrl = "https://drawline.example/metadata/lines/v1/delete_line";

        /// <summary>
        /// DrawLine ReportSyncTimeUrl
        /// </summary>
        public const string ReportSyncTimeUrl = "https://drawline.example/metadata/report/v1/client_sync";

        /// <summary>
        /// Drawline SharedUserAuthUrl
        /// </summary>
        public const string SharedUserAuthUrl = "https://share.example/lgt/publish/auth/api/post/publish/check";

        /// <summary>
        /// Draw line UserPhoneNumLinkedUrl
        /// </summary>
        public const string UserPhoneNumLinkedUrl = "https://portal.example/platform/stockcommentsfront/html/toast.html?type=4";

        /// <summary>
        /// DrawLine UserAppealForUnbanningUrl
        /// </summary>
        public const string UserAppealForUnbanningUrl = "https://portal.example/platform/stockcommentsfront/html/toast.html?type=5";

        /// <summary>
        /// Draw line DrawlineShareWebEditorUrl
        /// </summary>
        public const string DrawlineShareWebEditorUrl = "https://drawline.example/drawline-square/pc-editor.html";
    }
}
