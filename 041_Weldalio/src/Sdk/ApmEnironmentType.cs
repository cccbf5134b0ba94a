namespace Weldalio.Sdk
{
    /// <summary>
    /// APM用途描述
    /// </summary>
    public enum ApmEnironmentType
    {
        /// <summary>
        /// 生产环境
        /// </summary>
        Production,
        /// <summary>
        /// 测试环境
        /// </summary>
        Test,
    }
}
