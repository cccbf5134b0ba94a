namespace Weldalio.Widgets
{
    /// <summary>
    /// The action decides how the first visible row is adjusted after a reply or push is stored.
    /// </summary>
    public enum KeyAction
    {
        None=0,
        PageUp = 1,
        KeyUp = 2,
        KeyDown = 3,
        Subscribe = 4,
        Filter = 5,
        // The names the trade-details plug-in (089 TradingHistoryMTPlugin) uses for the same actions.
        Start = None,
        Up = KeyUp,
        Down = KeyDown,
        PushBack = Subscribe,
        DragBar = Filter
    }
}
