/*
 * Replaces the page that the base quote service builds with the securities of Block whose ZRZT
 * field equals Sign. GetSecurities awaits the base result, and DealNewThree then asks the data
 * accessor for two sorted slices of Block, filters each by Sign, merges them and, if a sort field
 * is set, re-sorts the merged list. The result object is changed in place and returned. If either
 * sorted request comes back empty, the base result is returned untouched.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Table.BaseModel;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Sdk.Config;

namespace Weldalio.Table.Bussiness
{
    public class NewThreeBoardBusiness : StocksQuoteService
    {
        /// <summary>
        /// ZRZT values compared as strings against Sign; NewFlag is the default filter.
        /// </summary>
        public const string NewFlag = "Y";
        public const string AddFlag = "D";
        /// <summary>
        /// Changing Sign affects only the next fetch, because the filter value is read when
        /// DealNewThree runs.
        /// </summary>
        public string Sign { get; set; } = NewFlag;
        public NewThreeBoardBusiness(TableGridIdentity type, QuoteField sortField, SortOrder sortOrder, string menuContent = "", bool enableHeaderMenu = true,
                            bool enableHeaderSwitch = false)
            : base(type, sortField, sortOrder, menuContent, enableHeaderMenu)
        {
        }

        public IDataAccessor DataAccessor => Weldalio.Core.DataCenter.DataAccessor;

        /// <summary>
        /// visibleBegin and visibleRowCount reach only the base call. When both sorted requests
        /// succeed, the list is replaced by every matching security found, not by one visible page.
        /// </summary>
        public async override Task<ListSecuritiesAndTotalCount> GetSecurities(int visibleBegin, int visibleRowCount, SortOrder sortOrderType, Field sortField, HashSet<Field> requestFields, IRequestService requestService)
        {
            ListSecuritiesAndTotalCount listSecuritiesAndTotalCount = await base.GetSecurities(visibleBegin, visibleRowCount, sortOrderType, sortField, requestFields, requestService);
            return await ProcessTableFunctionTypeAsync(listSecuritiesAndTotalCount);
        }

        private async Task<ListSecuritiesAndTotalCount> ProcessTableFunctionTypeAsync(ListSecuritiesAndTotalCount listSecuritiesAndTotalCount)
        {
            await this.DealNewThree(Sign, listSecuritiesAndTotalCount);
            return listSecuritiesAndTotalCount;
        }

        /// <summary>
        /// Returns false when the security has no row in realtimeData or no ZRZT value, so
        /// securities without data are dropped rather than kept.
        /// </summary>
        private bool IsSignSecurity(Security security, SecurityDataDic realtimeData, string sign)
        {
            if (realtimeData.TryGetValue(security, out Dictionary<Field, object> dicdata)
                && dicdata.TryGetValue(QuoteFields.ZRZT, out object zrzt) && zrzt.ValueAsString() == sign)
            {
                return true;
            }
            return false;
        }
        private async Task<ListSecuritiesAndTotalCount> DealNewThree(string sign, ListSecuritiesAndTotalCount listSecuritiesAndTotalCount)
        {
            List<Security> list = new List<Security>();
              // Two requests sorted ascending and then descending by ZRZT, each limited to 100
              // rows, take matching rows from both ends of the ordering. Rows that appear in both
              // are added once.
              ISortQuoteParmeters request = DataAccessor.ParameterFactory.Sort.Create(Block,QuoteFields.ZRZT, SortOrder.ASCENDING, 0, 100);
            ISortMarketReplyData result =  await DataAccessor.RequestSortDataAsync(request); 
            // Returning here keeps the base list, because ListSecurities is only assigned after
            // both requests succeed.
            if(result==null|| result.securities==null|| result.securities.Count==0)
            {
                return listSecuritiesAndTotalCount;                
            }
            // The value of the first entry in Data serves as the field lookup for every security
            // in this reply.
            var realtimeData = result.Data.FirstOrDefault().Value;            
            list.AddRange(result.securities.Where(sec => IsSignSecurity(sec, realtimeData, sign)));
            request =DataAccessor.ParameterFactory.Sort.Create(Block, QuoteFields.ZRZT, SortOrder.DESCENDING, 0, 100);
            result = await DataAccessor.RequestSortDataAsync(request); 
            if(result==null|| result.securities==null|| result.securities.Count==0)
            {
                return listSecuritiesAndTotalCount;
            }
            realtimeData = result.Data.FirstOrDefault().Value;
            // The Where is run by ToList before AddRange, so each candidate is checked only
            // against the first pass. With 150 matching rows, the ascending request covers rows
            // 1–100 and the descending one covers rows 51–150, which gives 150 distinct
            // securities.
            list.AddRange(result.securities.Where(sec => IsSignSecurity(sec, realtimeData, sign) && !list.Contains(sec)).ToList());
            listSecuritiesAndTotalCount.ListSecurities = list;
            listSecuritiesAndTotalCount.TotalCount = list.Count;
            // Without a sort field, or with none matching, the list keeps its merge order:
            // ascending matches first, then new descending ones.
            if (list.Any() && !SortField.Equals(QuoteFields.zero))
            {
                // The range starts at 0 and spans list.Count, so the whole merged list is sorted
                // rather than a page of it.
                var param = new Weldalio.Core.SortArgs(0, list.Count, SortOrder, SortField);
                var sorted = await SortHelper.SecuriteisSortedAsync(list, param, true);
                // On a null result or an error code, the unsorted merged list set above stays in
                // place.
                if (sorted != null && sorted.ErrorCode == SortedError.OK)
                {
                    listSecuritiesAndTotalCount.ListSecurities = sorted.Securities.ToList();
                    listSecuritiesAndTotalCount.TotalCount = sorted.Securities.Count;
                }
            }
            return listSecuritiesAndTotalCount;
        }
    }
}
