/*
 * Splits markets into supported and unsupported lists. Both are public fields rather than
 * properties and start as empty lists, so callers can add to them directly.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params
{
    public class MarketsParam
    {
        /// <summary>
        /// 已支持的市场列表
        /// </summary>
        public List<Market> SupportedMarkets = new List<Market>();
        /// <summary>
        /// 未支持的市场列表
        /// </summary>
        public List<Market> UnSupportedMarkets = new List<Market>();
    }
}
