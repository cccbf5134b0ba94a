using System.Collections.Generic;
using Flight.Base;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// One contract row of the contract picker: the contract, the variety it is listed under and
    /// the texts its columns and info panel show.
    /// </summary>
    public class KindSelectionContractListItem
    {
        public string Symbol { get; set; }

        public ContractInfo ContractInfo { get; set; }

        /// <summary>The variety name the contract is grouped under.</summary>
        public string Type { get; set; }

        public string DefaultLots { get; set; }

        /// <summary>" 主力" for the variety's main contract, else empty.</summary>
        public string IsMainContract { get; set; }

        public string UnitName { get; set; }

        public string TradeUnit { get; set; }

        public string PriceUnit { get; set; }

        public string ContractName { get; set; }

        /// <summary>The exchange's description (上期所...).</summary>
        public string Exchange { get; set; }
    }

    /// <summary>
    /// An exchange of the contract picker's tree with the variety names listed under it.
    /// </summary>
    public class MarketWithSubKindItem
    {
        public string Market { get; set; }

        public List<string> Kind { get; set; } = new List<string>();
    }
}
