namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// How often a remote rule pushes: the first three are the frequency options of the push
    /// settings, in their order (their value is the option's index); None is unset.
    /// </summary>
    public enum WarnPushFrequency
    {
        None = -1,
        DeleteIfTrigger = 0,
        DisableIfTrigger = 1,
        Daily = 2,
        Always = 3,
    }

    /// <summary>
    /// The push channel of a rule: the channel options of the push settings, in their order (their
    /// value is the option's index); None is unset.
    /// </summary>
    public enum WarnPushSetting
    {
        None = -1,
        Popup = 0,
        Alarm = 1,
        PopupAndAlarm = 2,
        PushWithoutAlert = 3,
        NoPush = 4,
    }
}
