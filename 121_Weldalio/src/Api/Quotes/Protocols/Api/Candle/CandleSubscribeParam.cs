/*
 * Holds two candle parameter lists, RequstModels and UnRequstModels, each starting empty so
 * callers can add to them without null checks.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    public class CandleSubscribeParam : ICandleSubscribeParam
    {
        public IList<ICandleQuoteParameters> RequstModels { get; set; } = new List<ICandleQuoteParameters>();

        public IList<ICandleQuoteParameters> UnRequstModels { get; set; } = new List<ICandleQuoteParameters>();
    }
}
