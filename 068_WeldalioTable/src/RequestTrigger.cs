namespace Weldalio.Table
{
    /// <summary>
    /// What started a table's data request; RequestFactory picks the request strategy by it.
    /// </summary>
    public enum RequestTrigger
    {
        /// <summary>内部状态变更</summary>
        StepChanged,
        /// <summary>数据（翻页）变更</summary>
        PageChanged,
        /// <summary>定时触发</summary>
        TimerTrigger,
        /// <summary>可见性变更</summary>
        VisibleChanged,
    }
}
