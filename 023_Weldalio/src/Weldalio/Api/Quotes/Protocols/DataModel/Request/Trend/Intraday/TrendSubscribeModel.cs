/*
 * Trend subscription input in which the write-only Security setter replaces Securities with a new
 * one-element list; a null value yields a list holding one null.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.Intraday
{
    public class TrendSubscribeModel : ITrendMarketSubscribeModel
    {
        public Security Security 
        {
            set
            {
                Securities = new List<Security>{value};
            }
        }
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }
    }
}
