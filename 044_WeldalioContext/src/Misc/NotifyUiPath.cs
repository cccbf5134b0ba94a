namespace Weldalio.Context.Misc
{
    /// <summary>
    /// UI path names used to route notifications between views; the values must match on both ends.
    /// </summary>
    public sealed class NotifyUiPath
    {
        /// <summary>
        /// Banner INotificationUiPath
        /// 把推送到达到 Banner  ，由推送抛出这个UiPath 在对应页面拿到这个事件 并且添加到Banner INotificationUiPath 
        /// </summary>
        public const string NotifyToJiepan = "Notify2Jiepan";
        /// <summary>
        /// Notify INotificationUiPath
        /// </summary>
        public const string JiepanToNotify = "JiepanToNotify";
        /// <summary>
        /// banDoc INotificationUiPath
        /// </summary>
        public const string BottomDoc = "bottomdoc";
        /// <summary>
        /// 期货公告推送 INotificationUiPath
        /// </summary>
        public const string FuturePushToNotify = "FuturePushToNotify";

    }
}
