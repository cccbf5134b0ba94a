namespace Weldalio.Table.Core.Table.Resizing
{
    /// <summary>
    /// The step of a column resize a ColumnResizeEventArgs reports.
    /// </summary>
    public enum ResizeOperation
    {
        StartDrag,
        Dragging,
        EndDrag,
        AutoFit,
    }
}
