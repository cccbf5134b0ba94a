/*
 * Lists extra quote data to append to a sort result: a trade class and the data fields, tagged
 * trade_class and data_fields.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Sort;

[ProtocolJsonGMSSubAttribute]
public class AppendQuotes:IAppendQuotes
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("trade_class")]
    public string TradeClass { get; set; }

    /// <summary>
    /// DataFeilds has no initializer, so it stays null until assigned.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolFieldsV4Attribute("data_fields", "")]
    public IList<QuoteField> DataFeilds { get; set; }
}
