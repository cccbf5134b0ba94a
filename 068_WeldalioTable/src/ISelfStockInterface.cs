using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// The user's favourites, self blocks, recent and held securities, as the tables use them.
    /// </summary>
    public interface ISelfStockInterface
    {
        Task<List<Security>> GetFavoriteSecuritiesWhenQuoteFieldIsZeroAsync();

        bool IsSelfBlock(Block block);

        Task<List<Security>> GetPositionManagerSecurities();

        List<Security> GetRecentSecurities();

        void AddRange(IEnumerable<Security> securities, bool addToBegin = true);

        void RemoveRange(IEnumerable<Security> list);

        bool IsSelfStock(Security security);

        bool IsSelfStockOverMax();

        /// <summary>Whether the favourites show in their default order (else in the user's own order).</summary>
        bool IsDefaultSort { get; set; }

        int GetNumberCheck(Security security);

        void MoveSecuritiesToEnd(Block block, IEnumerable<Security> to_be_moved_securities);

        void MoveSecuritiesToTop(Block block, IEnumerable<Security> to_be_moved_securities);
    }
}
