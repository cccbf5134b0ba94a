/*
 * Sorts a list of securities, a whole market or a block, and packs the reply into a SortedResult
 * of securities, total count and error code, choosing the backend by the type of the sort field.
 * Telsatix fields always go to the Telsatix service with the user's cookies scoped to that
 * business domain. Quote fields go to the context's data accessor in the list sort and in the
 * ISecuritySortArg block sort; other fields go to the data center's V2 list requests.
 * GetExcludeInfo turns exclude settings into a Telsatix exclusion range for the block sorts, and
 * LegalJudge separately reads dictionary fields only when they hold usable values.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Table.BaseModel;
using Weldalio.UGC.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;



namespace Weldalio.Sdk.Datas
{
    /// <summary>
    /// Reads a field of a data row only when it holds a usable value: present, not null, and for
    /// numbers not NaN (the quotes' empty value); for text, not empty and not "--", the text the
    /// tables show for no data.
    /// </summary>
    public static class LegalJudge
    {
        /// <summary>
        /// Serves both as the out value GetLegalString gives on failure and as the text it rejects
        /// as no data.
        /// </summary>
        static string _badString = "--";

        /// <summary>
        /// Returns true only when TryValueAsDouble converts the value; the out value is NaN on
        /// every failure path, including a missing key or an exception thrown during conversion.
        /// </summary>
        public static bool GetLegalDouble<TKey, TValue>(IDictionary<TKey, TValue> dictionaryData, TKey field, out double legalDoubleNumber)
        {
            legalDoubleNumber = double.NaN;
            // The null checks run before TryGetValue, since Dictionary throws
            // ArgumentNullException for a null key; a null dictionary or key simply returns false.
            if (dictionaryData == null || field == null || !dictionaryData.TryGetValue(field, out var value))
            {
                return false;
            }
            try
            {
                return ((object)value).TryValueAsDouble(out legalDoubleNumber);
            }
            catch (Exception)
            {
                // Reset after a throw, because the conversion may already have written to the out
                // variable before it failed.
                legalDoubleNumber = double.NaN;
                return false;
            }
        }

        public static bool GetLegalString<TKey, TValue>(IDictionary<TKey, TValue> dictionaryData, TKey field, out string legalStringstr)
        {
            // Starts as "--" so a caller that ignores the return value still shows the no-data
            // text.
            legalStringstr = _badString;
            // Values that the IsBad extension flags are rejected before ToString is called.
            if (dictionaryData == null || field == null || !dictionaryData.TryGetValue(field, out var value) || ((object)value).IsBad())
            {
                return false;
            }
            var text = value.ToString();
            // Example: a value whose text is "" or "--" gives false and leaves the out value "--";
            // a value whose text is "12.5" gives true with "12.5".
            if (string.IsNullOrEmpty(text) || text == _badString)
            {
                return false;
            }
            legalStringstr = text;
            return true;
        }
    }

    /// <summary>
    /// 對證券進行排序後返回的結果
    /// </summary>
    public class SortedResult
    {
        /// <summary>
        /// 排序出現的錯誤，沒有錯誤返回NONE
        /// </summary>
        public SortedError ErrorCode { get; set; }

        /// <summary>
        /// 證券結果
        /// </summary>
        public IList<Core.Security> Securities { get; set; } = new List<Core.Security>();

        /// <summary>
        /// 模塊或者自選的證券總數
        /// </summary>
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// 排序幫助者
    /// </summary>
    public static class SortHelper
    {
        /// <summary>
        /// Above this many rows, the sort-all and sidebar-jump paths send a page size of 0 to the
        /// Telsatix service instead of the requested count.
        /// </summary>
        const int _limitTelsatixSortCount = 100;
        /// <summary>
        /// 富耀最大的後端分頁數目
        /// </summary>
        public const int TelsatixMaxPageSize = 100;
        /// <summary>
        /// Builds the Telsatix exclude range from SortArgs; returns null for any other exclude option,
        /// so the request then carries no exclusion.
        /// </summary>
        private static ITelsatixRequestRangeInfo GetExcludeInfo(SortArgs args)
        {
            ITelsatixRequestRangeInfo excludeInfo = null;
            switch (args.excludeOption)
            {
                case ExcludeOption.code:
                    excludeInfo = TelsatixRequestInfoHelper.CreateRangeInfo(args.ExcludeSecurities);
                    break;
                case ExcludeOption.blockId:
                    BlocksTelsatixRequestRangeInfo blockExclude = new BlocksTelsatixRequestRangeInfo();
                    // The "f" text of excludeBlockIds is split on commas and each part is trimmed,
                    // so "A, B" yields the two block entries "A" and "B".
                    string[] codes = args.excludeBlockIds.ToString("f").Split(',').Select(code => code.Trim()).ToArray();
                    blockExclude.Blocks.AddRange(codes);
                    excludeInfo = blockExclude;
                    break;
                case ExcludeOption.codeAndBlockId:
                    // RangeType names both range kinds joined by a comma, so one exclusion carries
                    // the codes and the blocks together.
                    ExcludeTelsatixRequestInfo codeAndblockExclude = new ExcludeTelsatixRequestInfo
                    {
                        RangeType =
                        $"{TelsatixRangeType.Code},{TelsatixRangeType.Block}",
                    };
                    string[] array = args.excludeBlockIds.ToString("f").Split(',').Select(code => code.Trim()).ToArray();
                    codeAndblockExclude.Blocks.AddRange(array);
                    codeAndblockExclude.Codes = args.ExcludeSecurities;
                    excludeInfo = codeAndblockExclude;
                    break;
                default:
                    break;
            }
            return excludeInfo;
        }
        /// <summary>
        /// Unlike the SortArgs overload, the choice follows which lists are non-empty: both give a
        /// combined code-and-block exclusion, one gives that kind alone, neither gives null. Block
        /// ids are written in uppercase hex, e.g. id 255 becomes "FF".
        /// </summary>
        private static ITelsatixRequestRangeInfo GetExcludeInfo(ISecuritySortArg args)
        {
            if (args.ExcludeCodes?.Any() == true && args.ExcludeBlock?.Any() == true)
            {
                var codeAndblockExclude = new ExcludeTelsatixRequestInfo
                {
                    RangeType =
                        $"{TelsatixRangeType.Code},{TelsatixRangeType.Block}",
                };
                codeAndblockExclude.Blocks.AddRange(args.ExcludeBlock.Select(block => block.id.ToString("X")));
                codeAndblockExclude.Codes = args.ExcludeCodes;
                return codeAndblockExclude;
            }
            if(args.ExcludeCodes?.Any() == true)
            {
                return TelsatixRequestInfoHelper.CreateRangeInfo(args.ExcludeCodes.ToList());
            }
            if (args.ExcludeBlock?.Any() == true)
            {
                var blockExclude = new BlocksTelsatixRequestRangeInfo();
                blockExclude.Blocks.AddRange(args.ExcludeBlock.Select(block => block.id.ToString("X")));
                return blockExclude;
            }
            return null;
        }
        /// <summary>
        /// Sorts the given securities by the chosen field. Telsatix fields go to the Telsatix service,
        /// quote fields go to the data accessor, and any other field goes to the quote server.
        /// </summary>
        public static async Task<SortedResult> SecuriteisSortedAsync(IEnumerable<Security> securities, SortArgs sort_args, bool isSortAll = false)
        {
            // The result starts with an empty list and a zero total, which is what every early
            // return hands back.
            var result = new SortedResult();
            var field = sort_args.sort_by;
            // The field's runtime type picks the branch: Telsatix first, then quote, then
            // everything else.
            if (field is TelsatixField telsatix)
            {
                // Only the sort-all call is capped: with isSortAll and count 150 the page size
                // sent is 0, while count 80, or any count without isSortAll, is sent as is.
                var sortCount = sort_args.count;
                if (isSortAll && sortCount > _limitTelsatixSortCount)
                {
                    sortCount = 0;
                }


                var domain = DataCenterService.Current.GetBusinessUrl(Weldalio.Api.Quotes.Protocols.Api.Request.ApiBusinessType.Telsatix);
                // The Telsatix request is sent with the user's cookies scoped to the Telsatix business
                // domain.
                CookieContainer cookie = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), domain);
                // The single fetched data id is also the sort key, the include range is the given
                // securities, and any order other than desc is sent as "asc".
                ITelsatixReplyData response = await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
                {
                    DataIds = new List<string> { telsatix.DataId },
                    Include = TelsatixRequestInfoHelper.CreateRangeInfo(securities.ToList()),
                    SortId = telsatix.DataId,
                    SortType = sort_args.order == SortOrder.desc ? "desc" : "asc",
                    PageBegin = sort_args.begin,
                    PageSize = sortCount,
                }, cookie);

                //StatusCode
                if(response.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 reply returns at once, leaving the empty list and zero total.
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                    return result;
                }
                if (response.SortedSecurities != null)
                {
                    result.Securities = response.SortedSecurities;
                    result.TotalCount = response.Count;
                }
                else
                {
                    // Any other reply that lacks a sorted list is also reported as not found, with
                    // no total set.
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                }
            }
            else if (field is QuoteField quotefield)
            {
                var dataAccess = WeldalioContextHelper.WeldalioContext?.DataAccessor;
                var param = dataAccess.ParameterFactory.Sort.Create(securities.ToList(), quotefield, sort_args.order, sort_args.begin, sort_args.count);
                ISortMarketReplyData response = await dataAccess.RequestSortDataAsync(param);
                // A timeout only sets the error code; the branch still copies whatever securities
                // and total the reply holds.
                if (response.ErrorCode == BussinessResponseCode.OutTimeError)
                {
                    result.ErrorCode = SortedError.ERROR_OUT_TIME;
                }
                // A null list from the accessor becomes an empty one, so Securities is never null
                // from this branch.
                result.Securities = response.securities ?? new List<Security>();
                result.TotalCount = (int)response.Total;
            }
            else
            {
                // Other fields go to the data center with the full sort arguments; a timeout
                // returns early with nothing filled in.
                var securityResult = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sort_args);
                if (securityResult.IsTimeOutResponse())
                {
                    result.ErrorCode = SortedError.ERROR_OUT_TIME;
                    return result;
                }
                // The original securities are passed in as well, which the market and block paths
                // do not do.
                var sortedData = new SortedCollectionReplyData(securityResult, sort_args, securities.ToList());
                result.Securities = sortedData.securities;
                result.TotalCount = sortedData.total;
            }
            return result;
        }

        /// <summary>
        /// 對市場進行排序
        /// </summary>
        /// <param name="market">排序的市場</param>
        /// <param name="sort_args">排序的參數</param>
        /// <returns>排序的結果</returns>
        public static async Task<SortedResult> MarketSortedAsync(Market market, SortArgs sort_args)
        {
            var result = new SortedResult();
            var field = sort_args.sort_by;

            if (field is TelsatixField telsatix)
            {
                // Here the requested count is sent unchanged as the page size, with no cap, and
                // the include range is the one market.
                var domain = DataCenterService.Current.GetBusinessUrl(Weldalio.Api.Quotes.Protocols.Api.Request.ApiBusinessType.Telsatix);
                CookieContainer cookie = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), domain);

                ITelsatixReplyData response = await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
                {
                    DataIds = new List<string> { telsatix.DataId },
                    Include = new MarketsTelsatixRequestRangeInfo { Markets = new List<string> { market.OldIdOrNewMarket } },
                    SortId = telsatix.DataId,
                    SortType = sort_args.order == SortOrder.desc ? "desc" : "asc",
                    PageBegin = sort_args.begin,
                    PageSize = sort_args.count,
                }, cookie);


                if (response.IsBad())
                {
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                    return result;
                }
                // After the IsBad check, a null SortedSecurities keeps the empty default list.
                result.Securities = response.SortedSecurities ?? result.Securities;
                result.TotalCount = response.Count;
            }
            else
            {
                var securityResult = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, sort_args.begin, (short)sort_args.count, sort_args.sort_by, sort_args.order);

                // A timeout returns early; otherwise the reply is turned into the securities page
                // and its total.
                if (securityResult.IsTimeOutResponse)
                {
                    result.ErrorCode = SortedError.ERROR_OUT_TIME;
                    return result;
                }
                var sortedData = new SortedCollectionReplyData(securityResult, sort_args);
                result.Securities = sortedData.securities;
                result.TotalCount = sortedData.total;
            }

            return result;
        }

        /// <summary>
        /// 對模塊進行排序
        /// </summary>
        /// <param name="blockId">模塊id</param>
        /// <param name="sort_args">排序的參數</param>
        /// <returns>排序的結果</returns>
        public static async Task<SortedResult> BlockSortedAsync(int blockId, SortArgs sort_args,BlockSortType blockSortType = BlockSortType.TableSort)
        {
            var result = new SortedResult();
            var field = sort_args.sort_by;
            if (field is TelsatixField telsatix)
            {
                var domain = DataCenterService.Current.GetBusinessUrl(Weldalio.Api.Quotes.Protocols.Api.Request.ApiBusinessType.Telsatix);
                CookieContainer cookie = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), domain);

                // The exclusion from sort_args applies only to this Telsatix request; the other
                // branch passes sort_args on as a whole.
                var exclude = GetExcludeInfo(sort_args);

                int actCount = sort_args.count;
                //表格排序切换不做截断限制(希望看全)
                if(blockSortType == BlockSortType.SideBarJump)
                {
                    // Example: a SideBarJump with count 200 sends page size 0 and with count 50
                    // sends 50; TableSort always sends the requested count.
                    actCount = sort_args.count > _limitTelsatixSortCount ? 0 :sort_args.count; 
                }

                ITelsatixReplyData response =
                    await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
                {
                    DataIds = new List<string> { telsatix.DataId },
                    Include = new BlocksTelsatixRequestRangeInfo { Blocks = new List<string> { blockId.ToString("X") } },
                    Exclude = exclude,
                    SortId = telsatix.DataId,
                    SortType = sort_args.order == SortOrder.desc ? "desc" : "asc",
                    PageBegin = sort_args.begin,
                    PageSize = actCount,
                 }, cookie);

                // Unlike the market sort, a reply with no sorted list is treated as not found here
                // as well.
                if (response.IsBad() || response.SortedSecurities == null)
                {
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                    return result;
                }
                result.Securities = response.SortedSecurities;
                result.TotalCount = response.Count;
            }
            else
            {
                var securityResult = await NewProtocol.DataCenter.RequestSortedCollectionV2(blockId, sort_args);
                // Neither check returns: the reply is still parsed, and if both hold, the later
                // not-found code replaces the timeout code.
                if (securityResult.IsTimeOutResponse)
                {
                    result.ErrorCode = SortedError.ERROR_OUT_TIME;
                }
                if (securityResult.IsBad)
                {
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                }

                var sortedData = new SortedCollectionReplyData(securityResult, sort_args);
                result.Securities = sortedData.securities;
                result.TotalCount = sortedData.total;
            }


            return result;
        }
        /// <summary>
        /// Same Telsatix handling as the SortArgs overload, but quote fields go to the data
        /// accessor with the block and its exclusions, and Iwencai fields go to the data center.
        /// </summary>
        public static async Task<SortedResult> BlockSortedAsync(int blockId, ISecuritySortArg sort_args, BlockSortType blockSortType = BlockSortType.TableSort)
        {
            var result = new SortedResult();
            var field = sort_args.Field;
            if (field is TelsatixField telsatix)
            {
                var domain = DataCenterService.Current.GetBusinessUrl(Weldalio.Api.Quotes.Protocols.Api.Request.ApiBusinessType.Telsatix);
                CookieContainer cookie = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), domain);

                var exclude = GetExcludeInfo(sort_args);

                int actCount = sort_args.Count;
                //表格排序切换不做截断限制(希望看全)
                if (blockSortType == BlockSortType.SideBarJump)
                {
                    actCount = sort_args.Count > _limitTelsatixSortCount ? 0 : sort_args.Count;
                }

                ITelsatixReplyData response =
                    await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(new TelsatixRequestModel
                    {
                        DataIds = new List<string> { telsatix.DataId },
                        Include = new BlocksTelsatixRequestRangeInfo { Blocks = new List<string> { blockId.ToString("X") } },
                        Exclude = exclude,
                        SortId = telsatix.DataId,
                        SortType = sort_args.Order == SortOrder.desc ? "desc" : "asc",
                        PageBegin = sort_args.Begin,
                        PageSize = actCount,
                    }, cookie);

                if (response.IsBad() || response.SortedSecurities == null)
                {
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                    return result;
                }
                result.Securities = response.SortedSecurities;
                result.TotalCount = response.Count;
            }
            //iwenchi沒有數據源
            else if (sort_args.Field is Weldalio.Core.IwencaiField)
            {
                // Only begin, count, order and field are copied into the SortArgs, so exclusions
                // are not sent on this path.
                var sortArgs = new SortArgs(sort_args.Begin, sort_args.Count, sort_args.Order, sort_args.Field);
                var securityResult = await NewProtocol.DataCenter.RequestSortedCollectionV2(blockId, sortArgs);
                if (securityResult.IsTimeOutResponse)
                {
                    result.ErrorCode = SortedError.ERROR_OUT_TIME;
                }
                if (securityResult.IsBad)
                {
                    result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                }

                var sortedData = new SortedCollectionReplyData(securityResult, sortArgs);
                result.Securities = sortedData.securities;
                result.TotalCount = sortedData.total;
            }
            else
            {
                // A field that is neither Telsatix, Iwencai nor a quote field leaves the result empty
                // with no error code.
                if(sort_args.Field is QuoteField quotefield)
                {
                    var dataAccessor = WeldalioContextHelper.DataAccessor;
                    // The block is built from its id with an empty name; excluded blocks are added
                    // one at a time, excluded codes as one collection.
                    ISortQuoteParmeters parameters = dataAccessor.ParameterFactory.Sort.Create(new Block(blockId, ""), quotefield,sort_args.Order,sort_args.Begin,sort_args.Count);
                    if(sort_args.ExcludeBlock?.Any() == true)
                    {
                        foreach(var item in sort_args.ExcludeBlock)
                        {
                            parameters.Exclude.AddInfo(item);
                        }
                    }
                    if(sort_args.ExcludeCodes?.Any() ==true)
                    {
                        parameters.Exclude.AddInfo(sort_args.ExcludeCodes);
                    }
                    var securityResult = await dataAccessor.RequestSortDataAsync(parameters);
                    // A timeout maps to OUT_TIME and a format error to NOT_FOUND; any other code
                    // leaves ErrorCode as it was, and the securities and total are copied in every
                    // case.
                    if(securityResult.ErrorCode == BussinessResponseCode.OutTimeError)
                    {
                        result.ErrorCode = SortedError.ERROR_OUT_TIME;
                    }
                    if (securityResult.ErrorCode == BussinessResponseCode.FormatError)
                    {
                        result.ErrorCode = SortedError.ERROR_NOT_FOUND;
                    }
                    result.Securities = securityResult.securities ?? new List<Security>();
                    result.TotalCount = (int)securityResult.Total;
                }
            }


            return result;
        }

    }
}
