namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// Marks the maker of the grid's custom column headers (HeaderManager); no caller reads a member.
    /// </summary>
    public interface ICreateCustomGridHeader
    {
    }
}
