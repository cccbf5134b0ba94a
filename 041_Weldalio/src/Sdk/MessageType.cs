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
    }
}
