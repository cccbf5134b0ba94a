/*
 * A list of field-to-value maps for one security's candle pushes; ParseBaseQuotePush appends one
 * map per pushed candle element.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    public class CandleSecuritySubscribeData : List<Dictionary<Field, object>>
    {
        public CandleSecuritySubscribeData(int capacity):base(capacity)
        {

        }
    }
}
