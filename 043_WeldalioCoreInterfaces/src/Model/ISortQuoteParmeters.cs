using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Sort (ranking) request over securities or a block.
    /// </summary>
    public interface ISortQuoteParmeters : ISerializer, ISecuritiesHolder, ISort
    {
        string TradeClass { get; set; }

        Block BlockID { get; set; }

        IList<ISerializer> Appends { get; set; }

        Security LinkCode { get; set; }

        ISortRange Exclude { get; }
    }
}
