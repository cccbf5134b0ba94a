using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Table
{
    /// <summary>
    /// Sorts the favourites table: the favourites list in the user's order (only its Hong Kong
    /// securities for the Hong Kong favourites), sorted as the table's own list.
    /// </summary>
    internal class SelfStockSortStrategy : ISecuritySortStrategy
    {
        private readonly SelfStockType _selfStockType;

        public SelfStockSortStrategy(SelfStockType selfStockType)
        {
            _selfStockType = selfStockType;
        }

        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
            TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            var favourites = await TableServiceProvider.Instance.SelfStockService.GetFavoriteSecuritiesWhenQuoteFieldIsZeroAsync() ?? new List<Security>();
            if (_selfStockType == SelfStockType.HK)
            {
                favourites = favourites.Where(it => it.Market.IsOneOfHongkong()).ToList();
            }
            var strategy = new LocalContractorSortStrategy { ListLocalSecurities = favourites };
            return await strategy.GetSecuritiesAsync(block, sortArgs, security, bussiness, requestFields, requestService);
        }
    }
}
