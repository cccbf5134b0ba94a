/*
 * Orders convertible bonds by the industry of their linked stocks. It requests the block's bond
 * list sorted ascending by latest, maps the bonds to linked stocks, and asks the server for the
 * page of those stocks sorted by industry. It then maps each returned stock back to one bond from
 * the block. Failures are logged as warnings, and the result built so far is returned.
 */
using Weldalio.Context;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;


namespace Weldalio.Table
{
    /// <summary>
    /// 搜股股搜索码排序
    /// </summary>
    class ZGIndustrySortStrategy : ISecuritySortStrategy
    {
        #region 属性
        private ILogger Logger => TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
        #endregion

        public async Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
             TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            //获取所有可转债证券
            ListSecuritiesAndTotalCount securities = new ListSecuritiesAndTotalCount();
            try
            {
                // Begin and count are 0 here. Only the later industry request carries the caller's
                // Begin, Count and Order.
                var allconvert = new SortArgs(0, 0, Weldalio.Core.SortOrder.Ascending, QuoteFields.latest);
                var datares0 = await requestService.RequestInterface.RequestSortDataAsync(block.id, allconvert);
                var seclist = datares0.securities;

                //转换为行业排序使用的正股
                var convertsec = requestService.RequestInterface.QueryStockLinkCodes(seclist);

                //行业搜索码排序

                var sortcoderes = new SortArgs(sortArgs.Begin, sortArgs.Count, sortArgs.Order, QuoteFields.industry);
                var datares = await requestService.RequestInterface.RequestIndustrySortedSecurities(convertsec, sortcoderes);

                var sortedlist = new System.Collections.Generic.List<Security>();
                foreach (Security s in datares.securities)
                {
                    // Each linked stock yields at most one bond: the first linked code that is in
                    // the block's list and has not been added yet. So two stocks never claim the
                    // same bond.
                    foreach(var m in requestService.RequestInterface.QueryStockLinkCode(s))
                    {
                        if (seclist.Contains(m) && sortedlist.Contains(m) == false)
                        {
                            sortedlist.Add(m);
                            break;
                        }
                    }
                }

                // The server already paged the linked stocks from Begin, so sortedlist is the page
                // as it comes.
                securities.ListSecurities = sortedlist;
                // TotalCount counts the linked stocks, not the bonds.
                securities.TotalCount = convertsec.Count();
            }
            catch (Exception e)
            {
                Logger?.Warning("特殊计算字段排序失败" + e);
            }

            return securities;


        }
    }
}
