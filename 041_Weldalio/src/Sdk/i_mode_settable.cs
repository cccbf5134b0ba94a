namespace Weldalio.Sdk
{
    /// <summary>
    /// A brief board (widget or layout) whose display mode can be read and set; the board widget
    /// hands the mode on to its layout.
    /// </summary>
    public interface i_mode_settable
    {
        brief_board_mode_type mode { get; set; }
    }
}
