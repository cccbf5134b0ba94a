/*
 * Lets a component be given a single QuoteField.
 */
using Field = Weldalio.Core.QuoteField;
namespace Weldalio.Context
{
    public interface IQuoteFieldSettable
    {
        Field QuoteField { get; set; }
    }
}
