namespace Weldalio.Common
{
    public enum AppAccessType
    {
        NoPermission,
        UsedOutTimes,
        IsAccessable,
        IsExpired,
        Default,
        // The names the operation banner's access switch uses: a trial, and the others are the states above under their other names.
        Trail,
        None = NoPermission,
        Forever = IsAccessable,
        Expired = IsExpired,
        Limited = UsedOutTimes,
        // The trade list's name for the same super-trans free trial that the operation banner calls Trail (both label it free).
        LimitedTimeFree = Trail,
        // The trade-details plug-in's names: the same free trial, and the states of an application
        // for access.
        Free = Trail,
        AndApplied = 6,
        Apply = 7,
        Applying = 8,
        NoApply = 9,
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
