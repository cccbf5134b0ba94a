namespace Weldalio.Common
{
    public enum AppAccessType
    {
        NoPermission,
        UsedOutTimes,
        IsAccessable,
        IsExpired,
        Default
    }

    /// <summary>
    /// 执行命令的结果
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// Default (0) means the data has not been analysed yet. The rest count up from Error 1 to
        /// Fail 5.
        /// </summary>
        Default=0,//还未分析数据
        Error,
        Empty,
        Abnormal,
        Sucess,//成功
        Fail//失败
    }
}
