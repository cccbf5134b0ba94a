namespace Weldalio.Sdk
{
    /// <summary>
    /// A chart or chips widget that holds the chip-distribution source (jeton_control) of its candle
    /// chart; a chart grid hands its first candle chart's one on.
    /// </summary>
    public interface i_jeton_control_setable
    {
        jeton_control get_jeton_control { get; set; }
    }
}
