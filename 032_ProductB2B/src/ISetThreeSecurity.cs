using Weldalio.Core;

namespace Product.B2B
{
    /// <summary>
    /// Where a board item's security came from: typed into the text box (txt) or picked from an
    /// item control (userCtrl); noWhere first, so a default value reads as noWhere.
    /// </summary>
    public enum IsWhereFrom
    {
        noWhere,
        txt,
        userCtrl
    }

    /// <summary>
    /// Which of the three security slots of ISetThreeSecurity an item control fills (0, 1, 2).
    /// </summary>
    public enum ControlId
    {
        one,
        two,
        three
    }

    /// <summary>
    /// The three security slots of the quote bar's settings board (QuoteBarConfigBoard), in the
    /// form Voyager's board declares.
    /// </summary>
    public interface ISetThreeSecurity
    {
        Security one_securty { get; set; }
        Security tow_securty { get; set; }
        Security three_securty { get; set; }
    }
}
