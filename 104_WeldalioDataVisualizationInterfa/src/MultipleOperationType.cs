namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A change to the number of days a multi-day trend shows.
    /// </summary>
    public enum MultipleOperationType
    {
        ADD_MULTIPLE,
        REDUCE_MULTIPLE,
        RESET_MULTIPLE,
    }
}
