namespace Weldalio.Sdk
{
    /// <summary>
    /// 信 息 提 示 框 类 型
    /// </summary>
    public enum NotifyType
    {
        /// <summary>
        /// 弹出提示框
        /// </summary>
        Normal,

        /// <summary>
        /// 弹出带文本输入框的提示框
        /// </summary>
        WithTextBox,

        /// <summary>
        /// BossKey
        /// </summary>
        BossKey,

        /// <summary>
        /// A yes/no question: the normal box, whose two buttons the caller labels
        /// </summary>
        YesNo = Normal
    }
}
