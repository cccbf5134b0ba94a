/*
 * Holds two mutable lists that split quote fields into supported and unsupported groups.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols
{
    class QuoteFieldsParam
    {
        public List<QuoteField> SupportedFields = new List<QuoteField>();
        public List<QuoteField> UnSupportedFields = new List<QuoteField>();
    }
}
