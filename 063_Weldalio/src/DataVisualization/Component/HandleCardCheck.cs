namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Raised by a card of the indicator manager when the user checks it; carries that card's indicator.
    /// </summary>
    public delegate void HandleCardCheck(IndexCard card);
}
