/*
 * Holds a ready-built map from each security to its quote field values, set through SetQuotes and
 * read back by RealtimeResponseParser, which merges it into the reply without parsing.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Response;
using System.Collections.Generic;

namespace App.Parsing
{
    internal class RealtimeQuoteResponse : IResponse
    {
        private IDictionary<Security, IDictionary<QuoteField, object>> _quotes = new Dictionary<Security, IDictionary<QuoteField, object>>();

        internal IDictionary<Security, IDictionary<QuoteField, object>> GetQuotes() => _quotes;

        internal void SetQuotes(IDictionary<Security, IDictionary<QuoteField, object>> quotes) => _quotes = quotes;

        public int InstanceID { get; set; }

        public bool IsBad => true;
    }
}
