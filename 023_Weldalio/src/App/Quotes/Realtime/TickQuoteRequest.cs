/*
 * Holds the parameters of a tick quote subscription: securities, quote fields and a time range.
 */
using System.Collections.Generic;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace App.Quotes.Realtime
{
    internal class TickQuoteRequest : ITickQuoteParameter, ISubscribe
    {
        #region ITickQuoteParameter 实现

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public IBaseTimeRange TimeRange { get; set; }

        /// <summary>
        /// Defaults to a fixed lookup key joined with a text-table string and the intraday trade
        /// class.
        /// </summary>
        public string SharedKey { get; set; } = ResponseLookupKeys.KeyThree + StringTable.Text44() + TradeClassDefinition.Intraday;

        public ISubscribeOperation SubscribeOperation { get; }

        #endregion

        public void SetSecurity(Security sec)
        {
            // Replaces any earlier list with a new one-item list, so repeated calls keep only the
            // last security rather than adding to the set.
            Securities = new List<Security>() {sec};
        }
    }
}
