/*
 * Builds an industry hierarchy from data-center requests. Root industries come from a table sort
 * of the hy_index_bk block, children from a detail request on a parent's security, and constituent
 * securities from a related-securities request. Industry is a lightweight node that wraps one
 * security and reports no members of its own; its Parent is the parent industry, which links the
 * levels. When a sort result reports a timeout, not-found or a bad result, the root queries return
 * an empty list.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

#nullable enable

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// Tree node for one industry security. Its membership members are fixed stubs (false, zero, no
    /// security, null), so callers get members through IndustryManager instead.
    /// </summary>
    class Industry : IIndustry
    {
        public Core.Security Security { get; set; }

        public IIndustry? ParentIndustry { get; set; }

        /// <summary>
        /// GetIndustryChildCount uses this flag to choose between counting sub-industries and
        /// reading a realtime count field.
        /// </summary>
        public bool ChildIsIndustry { get; set; }
        public bool Contains(Security security) { return false; }

        public Task<bool> ContainsAsync(Security security) { return Task.Run(() => false); }

        /// <summary>
        /// Like Contains, the node holds no securities of its own; its parent is the parent
        /// industry.
        /// </summary>
        public int Count => 0;
        public IReadOnlySecurityGroup? Parent => ParentIndustry;
        public bool TryGetSecurity(uint code, out Security? security)
        {
            security = null;
            return false;
        }
        public Task<ISecuritySortResullt>? GetSortedSecurities(ISecuritySortArg sortArg, IEnumerable<Field>? fields = null)
        {
            return null;
        }
    }

    /// <summary>
    /// 板块管理类
    /// </summary>
    class IndustryManager : Singleton<IndustryManager>, IIndustryManager
    {
        public Core.Block Block => Blocks.hy_index_bk;
        public IReadOnlySecurityGroup SecurityGroup { get; private set; }

        /// <summary>
        /// Sends begin and count both as zero, ordered by rise percentage descending, with no
        /// exclusions. Each returned security becomes a root Industry with no parent.
        /// </summary>
        public async Task<IReadOnlyCollection<IIndustry>> GetAllRootIndustries()
        {
            int count = 0;
            int begin = 0;
            var sortArgs = new SortArgs(begin, count, Core.SortOrder.desc, QuoteFields.rise_percentage, Core.ExcludeOption.none, null, ExcludeBlockIds.none);
            var result = await SortHelper.BlockSortedAsync(Blocks.hy_index_bk.id, sortArgs, BlockSortType.TableSort);

            // A timeout is also recorded through TraceIDControl before the empty list is returned.
            // Not-found and other bad results return an empty list without recording anything.
            if (result.ErrorCode == SortedError.ERROR_OUT_TIME)
            {
                TraceIDControl.Instance.AddTraceID("BlockSortedTimeOut", 10000538, "板块请求超时", "1011", TraceIDControl.Instance.GetV2Ip());
                return new List<IIndustry>();
            }
            else if (result.ErrorCode == SortedError.ERROR_NOT_FOUND || result.IsBad())
            {
                return new List<IIndustry>();
            }

            var list = result.Securities.Select(security => new Industry() { Security = security }).ToList<IIndustry>();
            return list;
        }

        public async Task<IReadOnlyCollection<IIndustry>> GetSubIndustries(IIndustry industry)
        {
            var result = new DetailIndustryReplyData(await NewProtocol.DataCenter.RequestDetailsIndustry(industry.Security));
            // Children are marked as not having industry children, so GetIndustryChildCount on
            // them reads the realtime count instead of requesting sub-industries.
            var list = result.Securities.Select(security => new Industry() { Security = security, ParentIndustry = industry, ChildIsIndustry = false}).ToList<IIndustry>();
            return list;
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through IIndustryManager. It passes
        /// the caller's begin, count, order and field into the same table sort and error handling
        /// as GetAllRootIndustries.
        /// </summary>
        async Task<IReadOnlyList<IIndustry>> IIndustryManager.GetRootIndustriesSortedByField(ISecuritySortArg sortArgs)
        {
            int begin = sortArgs.Begin;
            int count = sortArgs.Count;
            var _sortArgs = new SortArgs(begin, count, sortArgs.Order, sortArgs.Field, Core.ExcludeOption.none, null, ExcludeBlockIds.none);
            var result = await SortHelper.BlockSortedAsync(Blocks.hy_index_bk.id, _sortArgs, BlockSortType.TableSort);

            if (result.ErrorCode == SortedError.ERROR_OUT_TIME)
            {
                TraceIDControl.Instance.AddTraceID("BlockSortedTimeOut", 10000538, "板块请求超时", "1011", TraceIDControl.Instance.GetV2Ip());
                return new List<IIndustry>();
            }
            else if (result.ErrorCode == SortedError.ERROR_NOT_FOUND || result.IsBad())
            {
                return new List<IIndustry>();
            }

            return result.Securities.Select(security => new Industry() { Security = security }).ToList<IIndustry>();
        }

        public async Task<IReadOnlyList<Core.Security>> GetSecuritiesSortByField(IIndustry industry, ISecuritySortArg sortArgs)
        {
            // Field is converted with as, so a sort field that is not a QuoteField is sent as
            // null.
            var result = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(industry.Security, sortArgs.Begin, sortArgs.Count, sortArgs.Field as QuoteField, sortArgs.Order));
            return result.securities;
        }

        public async Task<int> GetIndustryChildCount(IIndustry industry) 
        {
            // Every Industry built in this file leaves ChildIsIndustry false, so those nodes take
            // the realtime-count branch.
            if (industry.ChildIsIndustry)
            {
                var industryChilds = await GetSubIndustries(industry);
                return industryChilds.Count;
            }
            else //非行业
            {
                var securities = new List<Core.Security>() { industry.Security };
                var fields = new List<QuoteField>() { QuoteFields.total_stock_count_in_current_kind };
                var data = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, fields), fields);

                // The count is returned only when the security's row and the field value are both
                // present and not bad; any gap yields 0.
                if (data.Data.TryGetValue(industry.Security, out var fieldValues) && !fieldValues.IsBad() && fieldValues.TryGetValue(QuoteFields.total_stock_count_in_current_kind, out var fieldValue) && !fieldValue.IsBad())
                {
                    return (int)fieldValue;
                }
                return 0;
            }
        }
    }
}
