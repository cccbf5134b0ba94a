namespace Weldalio.Widgets
{
    /// <summary>
    /// How many columns a news box container lays its items out in (NewsBoxWidget, InfoConfigItem).
    /// </summary>
    public enum InfoColumnType
    {
        OneColumn = 0,
        TwoColumn = 1,
    }
}
