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
    }
}
