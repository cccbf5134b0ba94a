namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// The warn message list's read filter: its buttons are tagged 0, 1 and 2 and its counts come in
    /// that order (all, unread, read).
    /// </summary>
    public enum MessageReadFilterEnum
    {
        All = 0,
        Not_Read = 1,
        Has_Read = 2,
    }
}
