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
        Popup = 2,

        // The stock-warn views' names for the two (their callers pair them as popup and sound):
        // the sound is Voice, Alert (cloud map) and Notification (local mode bit 2); the popup is
        // OpenWindow (the pushed notice), Message (local mode bit 1) and 客户端 (the client's default).
        Alert = Alarm,
        Voice = Alarm,
        Notification = Alarm,
        OpenWindow = Popup,
        Message = Popup,
        客户端 = Popup,
    }
}
