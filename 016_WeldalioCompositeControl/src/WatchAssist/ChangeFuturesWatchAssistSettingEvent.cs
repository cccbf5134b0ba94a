namespace Weldalio.CompositeControl.WatchAssist
{
    /// <summary>
    /// Published on the event bus when the watch assistant's settings were saved; the settings
    /// windows reload their pages from it.
    /// </summary>
    public class ChangeFuturesWatchAssistSettingEvent
    {
    }
}
