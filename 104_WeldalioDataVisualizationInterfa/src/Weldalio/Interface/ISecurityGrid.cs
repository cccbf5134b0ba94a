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

        /// <summary>
        /// Sets the rows shown; the request function hands the page it fetched.
        /// </summary>
        List<Security> DisplayedSecurities { get; set; }

        /// <summary>
        /// Values a page hands the grid for its rows (null when the grid reads them from the
        /// server): the request function then sorts and pages those rows.
        /// </summary>
        RealtimeReplyData ExtraRealtimeData { get; set; }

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
