/*
 * Loads one page of securities for blocks that map to a market in TableFieldHelper.BlockMarketMap.
 * GetReqeustSecurityByMarket asks the server for the market list. For the Shanghai energy block it
 * fetches the list, keeps only codes whose unusual_type matches the block's exchange id and pages
 * the result locally. For other blocks the server pages the list using Begin and Count.
 * GetSecuritiesAsync copies that page and its total into the result. Any exception is logged as a
 * warning, and the result filled so far is returned instead of throwing.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Table.InternalModule.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Table
{
    class SecurityByMarketSortStrategy : ISecuritySortStrategy
    {
        #region 属性
        /// <summary>
        /// This is resolved from the context on each access and may be null, so it is used with ?.
        /// </summary>
        private ILogger Logger => TableServiceProvider.Instance.WeldalioContext.GetInterface<ILogger>();
        #endregion

        #region 数据请求
        public async Task<ListSecuritiesAndTotalCount>
            GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security, TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService)
        {
            ListSecuritiesAndTotalCount securities = new ListSecuritiesAndTotalCount();
            try
            {
                ListSecuritiesAndTotalCount marketListReplyData =
                    await GetReqeustSecurityByMarket(block,
                        sortArgs, requestService);
                var list = marketListReplyData.ListSecurities;
                // The list is already the page from Begin (paged on the server, or here for the
                // energy board), so it is taken as it comes.
                securities.ListSecurities = list.ToList();
                // TotalCount is either the server total or, for the energy board, the filtered
                // count. It is not the page size.
                securities.TotalCount = marketListReplyData.TotalCount;
                if (TableFieldHelper.BlockMarketMap.TryGetValue(block, out Market market))
                {
                    if (block == Blocks.ShanghaiEngery)
                    {
                        var dataResponse = await requestService.RequestInterface.RequestMarketSecurityListAsync(market, 0, 0, QuoteFields.unusual_type, sortArgs.Order);
                        marketListReplyData.ListSecurities = 
                            dataResponse.securities.Where(code => dataResponse.GetStringValue(code, QuoteFields.unusual_type) 
                                                                  == BusinessHelper.GetExchangeIdByBlock(block)).ToList();
                        marketListReplyData.TotalCount = marketListReplyData.ListSecurities.Count;
                    }
                    else
                    {
                        await requestService.RequestInterface.RequestMarketSecurityListAsync(market, 0, 0,
                            sortArgs.Field, sortArgs.Order);
                    }
                }
            }
            catch (Exception e)
            {
                Logger?.Warning("按市场排序失败" + e);
            }

            return securities;
        }

        private async Task<ListSecuritiesAndTotalCount> GetReqeustSecurityByMarket(Block block,
            ISecuritySortArg sortArgs, IRequestService requestService)
        {
            // If the block has no market mapping, usedMarket stays null and is passed to the
            // request as it is.
            Market usedMarket = null;
            var result = new ListSecuritiesAndTotalCount();
            if (TableFieldHelper.BlockMarketMap.TryGetValue(block, out Market market))
            {
                usedMarket = market;
            }
            if (block == Blocks.ShanghaiEngery)
            {
                // Field and Order are still sent so the server can order the list, but begin and
                // count are 0 because paging happens here after filtering.
                var response = await requestService.RequestInterface.RequestMarketSecurityListAsync(usedMarket, 0, 0,
                    sortArgs.Field, sortArgs.Order);
                var resultObj =
                    await requestService.RequestInterface.RequestQuoteFieldData(response.securities,
                        new List<QuoteField> { QuoteFields.unusual_type });
                var securities = resultObj.Data
                    .Where(row => row.Value[QuoteFields.unusual_type].ToString().Equals(BusinessHelper.GetExchangeIdByBlock(block), StringComparison.OrdinalIgnoreCase))
                    .Select(row => row.Key);

                // securities is a deferred query, so Count and the Skip/Take page each run the
                // filter again. For example, 30 matches with Begin 20 and Count 10 give items 20
                // to 29 and a total of 30.
                int totalCount = securities.Count();
                result.ListSecurities = securities.Skip(sortArgs.Begin).Take(sortArgs.Count).ToList();
                result.TotalCount = totalCount;
            }
            else
            {
                var response = await requestService.RequestInterface.RequestMarketSecurityListAsync(usedMarket,
                    sortArgs.Begin, sortArgs.Count,
                    sortArgs.Field, sortArgs.Order);
                result.ListSecurities = response.securities.ToList();
                // The response's Total is cast to int for TotalCount.
                result.TotalCount = (int)response.Total;
            }

            return result;
        }
        #endregion
    }
}
