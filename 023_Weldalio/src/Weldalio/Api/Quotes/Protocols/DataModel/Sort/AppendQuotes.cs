/*
 * Describes extra quote data added to a sort request: a trade class and a list of quote fields,
 * serialized under "trade_class" and "data_fields".
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Sort
{
    [ProtocolJsonGMSSub]
    public class AppendQuotes : IAppendQuotes
    {

        [ProtocolNormalV4("trade_class")]
        public string TradeClass { get; set; }

        [ProtocolFieldsV4("data_fields", "")]
        public IList<QuoteField> DataFeilds { get; set; }
    }
}
