/*
 * Declares the SortDirect enum and a serializable sorting model that adds TradeClass, BlockID and
 * optional Appends.
 */
using Weldalio.Serialization;
using System.Collections.Generic;


namespace Weldalio.Core.Interfaces.Model
{
    public enum SortDirect
    {
        /// <summary>
        /// Ascend is 0 and Descend 1, so a default SortDirect is Ascend.
        /// </summary>
        Ascend = 0,
        Descend
    }

    public interface ISortMarketModel : ISerializer, ISecuritiesHolder, ISort
    {
        string TradeClass { get; set; }

        string BlockID { get; set; }

        IList<ISerializer>? Appends { get; set; }
    }
}
