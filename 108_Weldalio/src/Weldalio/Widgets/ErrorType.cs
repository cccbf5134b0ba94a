namespace Weldalio.Widgets
{
    /// <summary>
    /// L5交易导出错误类型
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// 文件存在
        /// </summary>
        FileExists = 0,
        /// <summary>
        /// 正常错误
        /// </summary>
        Normal = 1,
        /// <summary>
        /// L5往客户端推送交易数据包组包数据解析错误
        /// </summary>
        UnKown = 2
    }
}
