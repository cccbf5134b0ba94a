/*
 * Builds sort quote requests that rank a set of instruments by one field in a given direction. The
 * overloads differ in how that set is named: a security collection, a single security stored as
 * LinkCode, or a Block stored as BlockID. Only that one target property is set, and the other
 * target properties keep their defaults.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;

namespace Api.Quotes.OrdersLevel;

internal class SortQuoteParameterFactory : ISortParameterFactory
{
    #region IParamsFactory Members

    public ISortQuoteParmeters Create(IReadOnlyCollection<Security> securities, QuoteField sortField, SortOrder sortDirect, int sortBegin, int sortCount)
    {
        return new SortQuoteRequest()
        {
            Securities = securities,
            SortField = sortField,
            SortDirect = sortDirect,
            SortBegin = sortBegin,
            SortCount = sortCount
        };
    }

    public ISortQuoteParmeters Create(Security security, QuoteField sortField, SortOrder sortDirect, int sortBegin, int sortCount)
    {
        return new SortQuoteRequest()
        {
            LinkCode = security,
            SortField = sortField,
            SortDirect = sortDirect,
            SortBegin = sortBegin,
            SortCount = sortCount
        };
    }

    public ISortQuoteParmeters Create(Block BlockId, QuoteField sortField, SortOrder sortDirect, int sortBegin, int sortCount)
    {
        return new SortQuoteRequest()
        {
            BlockID = BlockId,
            SortField = sortField,
            SortDirect = sortDirect,
            SortBegin = sortBegin,
            SortCount = sortCount
        };
    }

    /// <summary>
    /// Unlike the other overloads, this one takes no begin or count from the caller and fixes both
    /// at 0.
    /// </summary>
    public ISortQuoteParmeters Create(IReadOnlyCollection<Security> securities, QuoteField sortField, SortOrder sortDirect)
    {
        return new SortQuoteRequest()
        {
            Securities = securities,
            SortField = sortField,
            SortDirect = sortDirect,
            SortBegin = 0,
            SortCount = 0
        };
    }
    #endregion
}
