/*
 * Groups markets into supported and unsupported lists, both created empty so callers can add to
 * them directly.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params
{
    public class MarketsParam
    {
        public List<Market> SupportedMarkets = new List<Market>();
        public List<Market> UnSupportedMarkets = new List<Market>();
    }
}
