namespace Weldalio.Sdk
{
    /// <summary>
    /// Kinds of page messages.
    /// </summary>
    public enum MessageType
    {
        CreateNewSubPage,
        Left,
        Right,
        BottomHeader,
        Bottom,
        // 002's main chart page tells its page to fold or unfold a side panel under these names.
        LeftPanel = Left,
        RightPanel = Right,
        BottomPanel = Bottom,
    }
}
