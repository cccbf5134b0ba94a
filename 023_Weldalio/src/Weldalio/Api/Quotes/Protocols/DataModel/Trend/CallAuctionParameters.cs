/*
 * Parameters for a call auction request on one or more securities. Two flags choose the closing
 * auction and history data, and both default to false.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Trend
{
    class CallAuctionParameters : ICallAuctionParameters
    {

        /// <summary>
        /// Setting Security replaces Securities with a single-item list.
        /// </summary>
        public Security Security { set => Securities = new List<Security> { value }; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public bool IsCloseAuction { get; set; } = false;
        public bool IsHistory { get; set; } = false;
        public IBaseTimeRange TimeRange { get; set; }

        public IReadOnlyCollection<Security> Securities { get; set; }
    }
}
