namespace Syleren.Identity.Client.Application.Contracts.Dto
{
    /// <summary>
    /// 通用参数
    /// </summary>
    public class CommonOptions
    {
        /// <summary>
        /// 客户端ID
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// SDK版本
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// IMID
        /// </summary>
        public string Imei { get; set; }

        /// <summary>
        /// 客户端SDK版本
        /// </summary>
        public string SdkVersion { get; set; }

    }
}
