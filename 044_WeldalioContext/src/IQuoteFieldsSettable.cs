/*
 * Lets a component be given a collection of QuoteFields.
 */
using System.Collections.Generic;
using QuoteField = Weldalio.Core.QuoteField;

namespace Weldalio.Context
{
    public interface IQuoteFieldsSettable
    {
        ICollection<QuoteField> QuoteFields { get; set; }
    }
}
