using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// A security grid as its functions see it: the block and securities it lists and shows.
    /// </summary>
    public interface ISecurityGrid
    {
        string DisplayName { get; set; }

        string WindowId { get; set; }

        Block GridBlock { get; set; }

        List<Security> DisplayedSecurities { get; }

        List<Security> LocalSecurities { get; }

        List<Market> LocalMarkets { get; set; }

        HashSet<int> CurrentFilterTagIndexSet { get; set; }

        void RequestBlockSecurities(Block block);

        void OutSetLocalSecurities(List<Security> securities);

        /// <summary>
        /// Stops the grid's pushes (its boards call it when they hide or close).
        /// </summary>
        void PushStop();
    }
}
