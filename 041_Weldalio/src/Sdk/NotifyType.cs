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
        /// A tip with two buttons the caller labels (the draw-line tool's dialogs): the normal box
        /// </summary>
        Tip = Normal,

        /// <summary>
        /// A yes/no question: the normal box, whose two buttons the caller labels
        /// </summary>
        YesNo = Normal,

        /// <summary>
        /// A warning: the normal box, with the caller's image and text
        /// </summary>
        Warning = Normal,

        /// <summary>
        /// A message under its title: the normal box
        /// </summary>
        Content = Normal,

        /// <summary>
        /// A question (the chart settings' delete confirmation): the normal box, as YesNo
        /// </summary>
        Question = Normal,

        /// <summary>
        /// A notice with one button: the normal box, whose other button the caller hides
        /// </summary>
        Ok = Normal,

        WithButton = Normal,

        /// <summary>
        /// The message center's questions, whose text, image and buttons the caller sets: the normal box.
        /// </summary>
        Custom = Normal,

        OkCancel = Normal,

        /// <summary>
        /// The user centre's switch-account question: two buttons, the normal box, as its siblings.
        /// </summary>
        TwoButton = Normal,

        /// <summary>
        /// Voyager's one-button notice (its button on the left): the normal box, as its siblings.
        /// </summary>
        OneButtonWithLeft = Normal,

        /// <summary>
        /// The product's notice window with a choice of the two buttons its caller labels: the normal box, as its siblings.
        /// </summary>
        NormalChoose = Normal,
        // The stock pick's name for its plain tip box.
        BaseTips = Normal,
        // The strategy board's names (049) for its plain tip box.
        Simple = Normal,
        Description = Normal,
        // 046's block manager's save-or-not question: the normal box, as YesNo.
        Confirm = Normal,
        // 063's indicator manager's notice box (CommonPackName.MakeNotifyBox): the normal box.
        Error = Normal,
        // 070's super-funds windows' network-error notice with one OK button: the normal box.
        OkBox = Normal,
        OkButton = Normal
    }
}
