/*
 * Adapts the watchlist services for the table layer. Edits to the favourites list go to
 * NewProtocol.SelfStock, other self and strategy blocks go to BlockStockManager, and the local
 * strategy block goes to LocalStrategyManager. The constructor subscribes to SelfStockChanged; on
 * each change, every visible, still-alive quotation table showing the favourites block requests
 * its data again. Other members hand out position, recent and favourite security lists, the sort
 * mode, the add direction and number marks from their managers, while the pinning members keep no
 * state.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Config;
    using Weldalio.Sdk.Internals;
    using Weldalio.Sdk.TradeData;
    using Weldalio.Table;

    public class SelfStockWrapper : ISelfStockInterface
    {
        public SelfStockWrapper()
        {
            // Subscribed once per instance, so each favourites change reaches OnSelfStockChangeds.
            NewProtocol.SelfStock.SelfStockChanged += OnSelfStockChangeds;
        }

        private void OnSelfStockChangeds(object sender, SelfStockChangedEventArgs args)
        {
            // Shared list of weak references to tables; it is pruned in place below, so later
            // readers of the list also see the compacted version.
            var quotationTables = TableServiceProvider.Instance.WeakReferencesListTable;
            // Removes null entries and tables that were already collected.
            quotationTables.RemoveAll(wr => wr == null || !wr.TryGetTarget(out var _));
            foreach (var wr in quotationTables)
            {
                // The target is fetched again because a table can be collected between the prune
                // and this check.
                if (wr != null && wr.TryGetTarget(out var table) && table.IsVisible)
                {
                    // A table with no block gives null, which ?? turns into false, so it is
                    // skipped; only tables on the favourites block are refreshed.
                    if (table.QuoteService.Block?.Equals(Blocks.my_favourite) ?? false)
                    {
                        table.StartRequestAsync();
                    }
                }
            }
        }

        public async Task<List<Security>> GetFavoriteSecuritiesWhenQuoteFieldIsZeroAsync()
        {
            return await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
        }

        public bool IsSelfBlock(Weldalio.Core.Block block)
        {
            // A block counts only when it is a self or strategy block and its id is absent from
            // the strategy block list, so the strategy blocks listed there return false.
            return block.IsSelfBlockOrStrategyBlock() && !BlockStockManager.current.GetStragyBlockList().Any(b => b.id == block.id);
        }

        /// <summary>
        /// 获取持仓股代码列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<Security>> GetPositionManagerSecurities()
        {
            return await PositionManager.ToSecurities();
        }

        /// <summary>
        /// 最近股票代码
        /// </summary>
        /// <returns></returns>
        public List<Security> GetRecentSecurities()
        {
            return UserConfig.Current.securities;
        }

        /// <summary>
        /// 是否使默认排序
        /// </summary>
        public bool IsDefaultSort
        {
            get
            {
                // Any sort type other than default_sort reads as false.
                return SelfStockManager.instance.sort_type == SelfStockSortType.default_sort;
            }
            set
            {
                // True selects default_sort and false selects self_sort.
                if (value)
                {
                    SelfStockManager.instance.sort_type = SelfStockSortType.default_sort;
                }
                else
                {
                    SelfStockManager.instance.sort_type = SelfStockSortType.self_sort;
                }
            }
        }

        /// <summary>
        /// 添加证券，方向由系统设置决定
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="addToBegin"></param>
        public void AddRange(IEnumerable<Security> securities, bool addToBegin = true)
        {
            // The addToBegin argument is overwritten: only the system setting decides, and it is
            // true when the add direction is Top.
            addToBegin = SystemConfig.Instance.BaseSet.AddStockDirectionType == AddStockDirectionType.Top;
            NewProtocol.SelfStock.AddRange(securities, addToBegin);
        }

        /// <summary>
        /// 从自选股列表中查找证券
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public bool IsSelfStock(Security security)
        {
            return NewProtocol.SelfStock.Contains(security);
        }

        /// <summary>
        /// 当前自选股是否超过上限值
        /// </summary>
        /// <returns></returns>
        public bool IsSelfStockOverMax()
        {
            // Uses >=, so the list already counts as over the maximum when it holds exactly that
            // many; with a maximum of 100, a list of 100 stocks gives true.
            return NewProtocol.SelfStock.CurrentSecuities.Count >= NewProtocol.SelfStock.GetMaxCount;
        }

        /// <summary>
        /// 获取自选股数字标记
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public int GetNumberCheck(Security security)
        {
            // A null MarkManager and a missing mark both give -1.
            var numberMark = WeldalioContextHelper.MarkManager?.GetNumberMarkInfo(security);
            if (numberMark is null)
            {
                return -1;
            }
            return numberMark.Value;
        }

        /// <summary>
        /// 自选股分组，证券移动至至末尾
        /// </summary>
        /// <param name="block">分组</param>
        /// <param name="to_be_moved_securities">排序后的证券列表</param>
        public void MoveSecuritiesToEnd(Weldalio.Core.Block block, IEnumerable<Security> to_be_moved_securities)
        {
            // Favourites go through SelfStock; other self or strategy blocks go through
            // BlockStockManager followed by NotifyUpdate; any other block is left unchanged.
            if (block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToEnd(to_be_moved_securities);
            }
            else if (block.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.ChangeSecuritiesToDown(block.id, to_be_moved_securities.ToList());
                BlockStockManager.current.NotifyUpdate();
            }
        }

        /// <summary>
        /// 自选股分组， 证券置顶
        /// </summary>
        /// <param name="block">分组</param>
        /// <param name="to_be_moved_securities">证券列表</param>
        public void MoveSecuritiesToTop(Weldalio.Core.Block block, IEnumerable<Security> to_be_moved_securities)
        {
            // Same routing as MoveSecuritiesToEnd, moving the securities to the top instead.
            if (block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToBegin(to_be_moved_securities);
            }
            else if (block.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.ChangeSecuritiesToTop(block.id, to_be_moved_securities.ToList());
                BlockStockManager.current.NotifyUpdate();
            }
        }

        /// <summary>
        /// 自选股分组，拖拽方法，证券移动到Target后方
        /// </summary>
        /// <param name="block"></param>
        /// <param name="targetSecurity"></param>
        /// <param name="beforeThisSecurity"></param>
        public void MoveSecurityOrderAfter(Weldalio.Core.Block block, Security targetSecurity, Security beforeThisSecurity)
        {
            // targetSecurity is the security moved and beforeThisSecurity is the anchor it lands
            // after; each branch passes the two in its own order.
            if (block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesAfter(beforeThisSecurity, new[] { targetSecurity });
            }
            else if (block.Equals(Weldalio.DataModel.Business.Blocks.LocalStrategy))
            {
                ((IStrategyDragSetable)LocalStrategyManager.Instanse).MoveSecurityAfter(beforeThisSecurity, targetSecurity);
            }
            else
            {
                // Any block that is neither favourites nor LocalStrategy lands here with no
                // self-block check; SaveDoc runs before listeners get NotifyUpdate.
                BlockStockManager.current.MoveSecurityAfter(block.id, beforeThisSecurity, targetSecurity);
                NewProtocol.BlockStock.SaveDoc();
                BlockStockManager.current.NotifyUpdate();
            }
        }

        /// <summary>
        /// Mirror of MoveSecurityOrderAfter: it places targetSecurity before the anchor, using the
        /// same three-way routing.
        /// </summary>
        public void MoveSecurityOrderBefore(Weldalio.Core.Block block, Security targetSecurity, Security beforeThisSecurity)
        {
            if (block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesBefore(beforeThisSecurity, new[] { targetSecurity });
            }
            else if (block.Equals(Weldalio.DataModel.Business.Blocks.LocalStrategy))
            {
                ((IStrategyDragSetable)LocalStrategyManager.Instanse).MoveSecurityBefore(beforeThisSecurity, targetSecurity);
            }
            else
            {
                BlockStockManager.current.MoveSecurityBefore(block.id, beforeThisSecurity, targetSecurity);
                NewProtocol.BlockStock.SaveDoc();
                BlockStockManager.current.NotifyUpdate();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="list"></param>
        public void RemoveRange(IEnumerable<Security> list)
        {
            // Removes only from the favourites list.
            NewProtocol.SelfStock.RemoveRange(list);
        }

        /// <summary>
        /// 是否置定
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public bool IsPinned(Security security)
        {
            // Pinning keeps no state here, so no security is ever reported as pinned.
            return false;
        }

        /// <summary>
        /// 置定
        /// </summary>
        /// <param name="securities"></param>
        public void PinSecurities(IEnumerable<Security> securities)
        {
        }

        /// <summary>
        /// 取消置顶
        /// </summary>
        /// <param name="securities"></param>
        public void UnpinSecurities(IEnumerable<Security> securities)
        {
        }

        /// <summary>
        /// 获取touch专属置顶分组的数量
        /// </summary>
        /// <returns></returns>
        public int GetPinnedCount()
        {
            // Consistent with IsPinned: always zero.
            return 0;
        }

        /// <summary>
        /// 获取touch专属置顶分组的证券
        /// </summary>
        /// <returns></returns>
        public List<Security> GetPinnedSecurities()
        {
            // Returns a new empty list on each call.
            return new List<Security>();
        }
    }
}
