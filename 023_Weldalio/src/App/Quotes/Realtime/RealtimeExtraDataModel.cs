/*
 * Quote data store that also carries a dictionary of extra field values keyed by string; the
 * dictionary starts null.
 */
using Weldalio.Core;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Api.Quotes.OrdersLevel;

namespace App.Quotes.Realtime
{
    class RealtimeExtraDataModel : QuoteDataStore, IRealtimeV1ExtraData
    {
        public IDictionary<string, FieldValue> ExtraData { get; set; }
    }
}
