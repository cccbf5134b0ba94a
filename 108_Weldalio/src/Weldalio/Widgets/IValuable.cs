namespace Weldalio.Widgets
{
    /// <summary>
    /// A tag object that carries a text value: the one-line wrap shows the values of the items it
    /// hides as its "more" button's tooltip (the investment-image rule groups give their choice).
    /// </summary>
    public interface IValuable
    {
        string Value { get; }
    }
}
