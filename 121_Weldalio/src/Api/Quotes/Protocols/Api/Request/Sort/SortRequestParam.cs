/*
 * Pairs the sort models to be requested with those left out, and both lists start empty so callers
 * can add to them at once.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Sort
{

    public class SortRequestParam : ISortRequestParam
    {
        public IList<ISortQuoteParmeters> RequstModels { get; set; } = new List<ISortQuoteParmeters>();

        public IList<ISortQuoteParmeters> UnRequstModels { get; set; } = new List<ISortQuoteParmeters>();
    }
}
