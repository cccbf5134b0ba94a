/*
 * Sort-specific RequstModels/UnRequstModels pair with settable lists; GetRequestParam in
 * ISortMarketRequestDispatcher returns these.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Param
{
    public interface ISortRequestParam
    {
        IList<ISortQuoteParmeters> RequstModels { get; set; }

        IList<ISortQuoteParmeters> UnRequstModels { get; set; }
    }
}
