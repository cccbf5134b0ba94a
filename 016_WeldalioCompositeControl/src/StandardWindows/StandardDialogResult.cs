namespace Weldalio.UI.StandardWindows
{
    /// <summary>
    /// Which way a standard window was closed: by its left (confirming) button, its right
    /// (cancelling) button, or its close icon. The other names are the same results under the
    /// names the dialogs' callers use.
    /// </summary>
    public enum StandardDialogResult
    {
        None = 0,
        Left = 1,
        Right = 2,
        Close = 3,

        OK = Left,
        Ok = Left,
        Yes = Left,
        LeftBtn = Left,
        LeftButton = Left,
        LeftButtonDown = Left,

        No = Right,
        Cancel = Right,
        RightBtn = Right,
    }

    /// <summary>
    /// Kinds of DialogWindow. WithRadio shows the "do not ask again" check box; ShowContent and
    /// FreeContentNormalKinds show the caller's own content above the buttons.
    /// </summary>
    public enum DialogWindowType
    {
        Normal,
        NoRadio,
        WithRadio,
        OkCancel,
        LeftRight,
        ShowContent,
        FreeContentNormalKinds,
    }

    /// <summary>
    /// The buttons under a BusinessWindow's content, left to right.
    /// </summary>
    public enum BottomBarType
    {
        OkCancel,
        ConfirmCancel,
        RecoverOkCancel,
        RecoverAndCancelAndConfirm,
    }

    /// <summary>
    /// Kinds of MessageTipWindow. Command shows ContentPart1 as a link; the Valid kinds and
    /// InforPush show an OK button.
    /// </summary>
    public enum MessageTipWindowType
    {
        Default,
        DefaultValid,
        NoValid,
        Command,
        WarnTrigger,
        InforPush,
        InforPush4,
    }

    /// <summary>
    /// Where the link of a Command tip stands in its text.
    /// </summary>
    public enum HyperlinkLocation
    {
        Front,
        Middle,
        End,
    }
}
