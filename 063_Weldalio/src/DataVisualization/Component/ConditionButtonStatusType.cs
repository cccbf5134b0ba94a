namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The condition-order toolbar's button state that <see cref="ConditionLineManager.SetButtonStatus"/> sends to
    /// the futures helper as its number: none, open long (bid), open short (ask), close long, close short. The
    /// order and numbers are those of 108's older ConditionLineManager, which declares the same enum.
    /// </summary>
    public enum ConditionButtonStatusType
    {
        Clear,
        Bid,
        Ask,
        CloseLong,
        CloseShort
    }
}
