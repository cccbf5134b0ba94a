namespace Weldalio.Sdk
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum MyLanguageFileType
    {
        /// <summary>
        /// 云制定源码文件
        /// </summary>
        DraftSourceFile,
        /// <summary>
        /// 公式源码文件
        /// </summary>
        JalsavanSourceFile,
        /// <summary>
        /// 参数说明
        /// </summary>
        ParamsFile,
        /// <summary>
        /// 公式简介
        /// </summary>
        DescriptionFile,
        /// <summary>
        /// 公式图形文件
        /// </summary>
        IndicatorFolder,
        /// <summary>
        /// 额外y轴配置参数
        /// </summary>
        ExtraYAxisParams,
    }
}
