namespace Weldalio.Widgets
{
    /// <summary>
    /// The entry a Navigation stands for (its ID): the stock-picking page's lists, in the order
    /// KycChooseWidget builds its navigation.
    /// </summary>
    public enum NavigationKey
    {
        LimitUp,
        LimitDown,
        Negative,
        Resumption,
        Celebrity
    }
}
