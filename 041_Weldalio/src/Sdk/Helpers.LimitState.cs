using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        private static readonly List<QuoteField> LimitStateFields = new List<QuoteField>
        {
            QuoteFields.latest, QuoteFields.high, QuoteFields.low, QuoteFields.upperlim, QuoteFields.lowerlim,
        };

        /// <summary>
        /// The security's price-limit state now, from its realtime latest, high and low prices against
        /// its limit prices; None when a price or limit is not served.
        /// </summary>
        public static async Task<Weldalio.Context.LimitState> GetRealtimeLimitState(Security security)
        {
            var securities = new List<Security> { security };
            var reply = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, LimitStateFields);
            var replyData = new RealtimeReplyDataWithCache(reply, securities, LimitStateFields);
            if (!replyData.Data.TryGetValue(security, out var data))
            {
                return Weldalio.Context.LimitState.None;
            }
            double Price(QuoteField field) => data.TryGetValue(field, out var value) ? value.ValueAsDouble() : double.NaN;
            return LimitStateOf(Price(QuoteFields.latest), Price(QuoteFields.high), Price(QuoteFields.low),
                Price(QuoteFields.upperlim), Price(QuoteFields.lowerlim));
        }

        /// <summary>
        /// At the upper limit: Up; at the lower limit: Down; the upper limit reached today and left:
        /// Bomb (a broken board); the lower limit reached today and left: Upwarp (a board lifted).
        /// </summary>
        internal static Weldalio.Context.LimitState LimitStateOf(double latest, double high, double low, double upper, double lower)
        {
            if (double.IsNaN(latest) || double.IsNaN(upper) || double.IsNaN(lower) || upper <= 0 || lower <= 0)
            {
                return Weldalio.Context.LimitState.None;
            }
            if (latest >= upper)
            {
                return Weldalio.Context.LimitState.Up;
            }
            if (latest <= lower)
            {
                return Weldalio.Context.LimitState.Down;
            }
            if (high >= upper)
            {
                return Weldalio.Context.LimitState.Bomb;
            }
            if (low <= lower)
            {
                return Weldalio.Context.LimitState.Upwarp;
            }
            return Weldalio.Context.LimitState.None;
        }
    }
}
