using System;

namespace Weldalio.Interface
{
    /// <summary>
    /// Base of the arguments a paint grid and its functions pass with each grid event.
    /// </summary>
    public class DataGridBaseEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised by a grid function (or the drawing panel) to ask its host grid to act on an event.
    /// </summary>
    public delegate void GridNotifyHostEventHandler(PaintGridEventType type, object sender, DataGridBaseEventArgs e);

    /// <summary>
    /// A grid handing one of its events on to the functions that listed it in their NeededEvents
    /// (each function's OnNotifyCustomizedEvent).
    /// </summary>
    public delegate void GridNotifyEventHandler(PaintGridEventType type, DataGridBaseEventArgs e);
}
