/*
 * A list of field-to-value maps for one security's trend points; ParseBaseQuotePush appends one
 * map per pushed trend element.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    public class TrendSecuritySubscribeData : List<Dictionary<Field, object>>
    {
        public TrendSecuritySubscribeData(int capacity):base(capacity)
        {

        }
    }
}
