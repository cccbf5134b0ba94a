/*
 * Holds two sort-parameter lists, RequstModels and UnRequstModels. Both are empty mutable lists by
 * default, so callers can add to them without null checks.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Request.Sort
{
    using System.Collections.Generic;

    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;

    public class SortRequestParam : ISortRequestParam
    {
        public IList<ISortQuoteParmeters> RequstModels { get; set; } =
            new List<ISortQuoteParmeters>();

        public IList<ISortQuoteParmeters> UnRequstModels { get; set; } =
            new List<ISortQuoteParmeters>();
    }
}
