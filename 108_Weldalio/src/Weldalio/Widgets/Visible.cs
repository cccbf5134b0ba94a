namespace Weldalio.Widgets
{
    /// <summary>A pack's show flag for one of its lines, as its list_check holds it (1 shown, 0 hidden).</summary>
    public enum Visible
    {
        False = 0,
        True = 1,
    }
}
