namespace Weldalio.Sdk
{
    /// <summary>
    /// Ordered from silent to full voice.
    /// </summary>
    public enum SoundMode
    {
        NoSound = 0,
        PromptOnly = 1,
        FullVoice = 2,
        // The names the watch assistant's analytics read for the same modes (关闭, 提示, 播报).
        Close = NoSound,
        Remind = PromptOnly,
        Spread = FullVoice,
    }
}
