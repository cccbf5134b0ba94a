using Weldalio.Core;

namespace Product.B2B
{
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
