/*
 * Voice setting event whose only data is whether to restore defaults.
 */
namespace Weldalio.Sdk.Config;

public class VoiceSettingEvent
{
    public bool RestoreDefault { get; set; }
}
