namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// Handles an alert change that the warn controller announces (a bell to show, flash or clear
    /// for the event's security).
    /// </summary>
    public delegate void AlertResultTriggerHandler(AlertEventArgs e);
}
