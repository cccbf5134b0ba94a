/*
 * Two holders that split securities and quote fields into supported and unsupported lists; every
 * list starts empty.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols
{
    internal class SecuritiesParam
    {
        public List<Security> SupportedSecurities = new();
        public List<Security> UnSupportedSecurities = new();
    }

    internal class QuoteFieldsParam
    {
        public List<QuoteField> SupportedFields = new();
        public List<QuoteField> UnSupportedFields = new();
    }
}
