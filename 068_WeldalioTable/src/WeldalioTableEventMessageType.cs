namespace Weldalio.Table
{
    /// <summary>
    /// What a WeldalioTableEventArgs tells the table: the table looks up the strategy that handles
    /// each of these.
    /// </summary>
    public enum WeldalioTableEventMessageType
    {
        SelectChanged,
        DoubleClick,
        ClickHeader,
        DragHeader,
        DragRow,
        ReSizeColumnWidth,
        UpdateColumnWidth,
        ReplotHeader,
        SecurityChange,
        OnDataReturn,
        CleanColumnData,
        UpdateRequestData,
        UpdatePushData,
        UpdateSelfAllData,
    }
}
