/*
 * A list of field-to-value maps for one security's ticks; ParseBaseQuotePush appends one map per
 * pushed tick element.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    public class TickSecuritySubscribeData : List<Dictionary<Field, object>>
    {
        public TickSecuritySubscribeData(int capacity):base(capacity)
        {

        }
    }
}
