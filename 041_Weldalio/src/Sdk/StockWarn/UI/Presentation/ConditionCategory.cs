namespace Weldalio.Sdk.StockWarn.UI.Presentation
{
    /// <summary>
    /// The condition classes whose empty value rows are offered a default price when shown. The older
    /// create form did this for the server's class 1 (the price conditions) only; the window names it
    /// for the rise and the fall side, which share that class.
    /// </summary>
    public static class ConditionCategory
    {
        public const int Up = 1;
        public const int Down = Up;
    }
}
