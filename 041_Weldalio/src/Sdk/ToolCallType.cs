namespace Weldalio.Sdk
{
    /// <summary>
    /// Tools that can be called; the only entry is the sticky note.
    /// </summary>
    public enum ToolCallType
    {
        StickyNote = 0,
    }
}
