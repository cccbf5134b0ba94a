namespace Domain.Shared.Enum
{
    /// <summary>
    /// 预警类型
    /// </summary>
    public enum WeldalioWarnPushType
    {
        /// <summary>
        /// 警报
        /// </summary>
        Alarm = 1,

        /// <summary>
        /// 弹窗
        /// </summary>
        Popup = 2
    }
}
