/*
 * A process-wide static event tells subscribers which table block's divider lines changed; the
 * sender is always null.
 */
using System;
namespace Weldalio.Table;

public class DividerLineChangedEventArgs : EventArgs
{
    public string BlockId { get; set; }
}

public static class DividerLineChangedEvent
{
    public static event EventHandler<DividerLineChangedEventArgs> Handler;

    public static void Raise(string blockId)
    {
        Handler?.Invoke(null, new DividerLineChangedEventArgs { BlockId = blockId });
    }
}
