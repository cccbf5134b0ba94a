/*
 * Builds and sends security ordering requests to a DataCenter. The V1 path either orders locally
 * when no sort field is given, or groups securities by market and sends one sorted query per group
 * through RequestOptionArg. It then merges the successful responses and returns a single page of
 * securities with the total input count. The V2 path sends one field query per market group and
 * returns the raw responses. The requests run concurrently and are awaited together with
 * Task.WhenAll.
 */
namespace Weldalio.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using App.Text;
    using DataProtocolHandlers;
    using Weldalio.Core;
    using Weldalio.Core.Common;
    using Weldalio.Core.DataModel.Statistic;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Response;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;
    using Weldalio.New.Internals;

    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Serializes one market-to-codes dictionary and a QuoteQuery into a single parameter
        /// payload and sends it as one request.
        /// </summary>
        async static Task<DataResponseV1> RequestOptionArg(this DataCenter dataCenter, IDictionary<Market, IEnumerable<Security>> dictSecurity, QuoteQuery sortFields, string strInstanceId, DateTime? startTime, string sourceSystem)
        {
            // With no markets there is nothing to send, so an empty response comes back without a
            // server call.
            if (dictSecurity == null || !dictSecurity.Any())
            {
                return new DataResponseV1();
            }

            startTime = startTime ?? DateTime.Now;

            // The cast to short keeps only the low 16 bits of the counter, and shifting by 16
            // moves them into the upper half, e.g. 3 becomes 196608 before UTID_REALID.
            var bi = (short)InstanceIDProvider.GetNext();
            var utid = UltiDataConsts.UTID_REALID(bi << 16);
            var instanceID = string.Format(StringTable.GetString447(), utid);

            var sb = new StringBuilder();
            // Each market becomes its OldIdOrNewMarket value, a separator, its joined security
            // codes and a closing token; further markets are prefixed with another separator.
            foreach (var single in dictSecurity)
            {
                if (sb.Length > 0)
                {
                    sb.Append(StringTable.GetString587());
                }
                sb.Append(single.Key.OldIdOrNewMarket + StringTable.GetString463() + string.Join(StringTable.Text345(), single.Value.Select(m => m.Code)) + StringTable.GetString464());
            }

            var marketValue = sb.ToString();
            var btMarket = JoinPair(StringTable.GetString589(), marketValue);
            var btInstanceId = JoinPair(StringTable.CachedString1081(), strInstanceId);

            // The parameter order is fixed: instance ID, market pair, caller instance pair, then
            // the query's own parameters.
            var arrParams = new List<string>() { instanceID, btMarket, btInstanceId };
            arrParams.AddRange(sortFields.BuildParameters());
            var bytes = JoinWithSeparator(arrParams.ToArray());


            // The head reuses the same utid as the payload's instance ID and carries the sort
            // depth set on the query.
            var head = new UltiDataHead((uint)utid, 15, 1, 0, sortFields.GetDepth());
            var traceInfo = CreateTraceInfo(bytes, strInstanceId, startTime, StringTable.Text64());
            var result = await dataCenter.RequestDataV1Async(bytes, head, traceInfo);
            return result;
        }

        public static async Task<IEnumerable<IResponse>> RequestSecuirtyOrderV1(this DataCenter dataCenter, IEnumerable<Security> securities, ISortQuoteParmeters sortQuoteParmeters, string strSourceSystem = null, DateTime? startTime = null)
        {
            // Without a sort field the ordering is done locally and no server request is made.
            if (IsNullOrEmpty(sortQuoteParmeters.SortField))
            {
                var sortResult = RequestLocalOrderSecuritiesV1(dataCenter, securities, sortQuoteParmeters, StringTable.Text62());
                return new List<IResponse>() { sortResult };
            }

            var result = await RequestSecuirtyOrderV1Main(dataCenter, securities, sortQuoteParmeters);
            return result;
        }

        static async Task<IEnumerable<IResponse>> RequestSecuirtyOrderV1Main(DataCenter dataCenter, IEnumerable<Security> securities, ISortQuoteParmeters sortQuoteParmeters)
        {
            // Empty or null input yields an empty list, so callers get no response object at all.
            if (securities == null || !securities.Any())
            {
                return new List<DataOrderResponseV1>();
            }

            var sbTasks = new List<Task<DataResponseV1>>();
            var dictSecurity = SortByMarket(dataCenter, securities);

            bool isOne = dictSecurity.Count == 1;

            // With one market group the server can return the requested window directly. With
            // several groups each is asked for rows 0 to SortBegin+SortCount. For example,
            // SortBegin 20 and SortCount 10 ask every market for its first 30 rows, which is
            // enough to contain any row of global positions 20 to 29.
            var sortBegin = isOne ? sortQuoteParmeters.SortBegin : 0;
            var sortEnd = isOne ? sortQuoteParmeters.SortCount : sortQuoteParmeters.SortBegin + sortQuoteParmeters.SortCount;

            foreach (var dictMarket in dictSecurity)
            {
                // Groups with no entries send no request.
                if (dictMarket.Count <= 0)
                {
                    continue;
                }

                var sortParameters = new QuoteQuery();
                sortParameters.SetOffset(sortBegin);
                sortParameters.SetLimit(sortEnd);
                sortParameters.SetOrder(sortQuoteParmeters.SortDirect);
                sortParameters.SetSortType(OrderSortType.Sort);
                sortParameters.SetDepth((ushort)sortQuoteParmeters.SortField.FieldID);
                var task = dataCenter.RequestOptionArg(dictMarket, sortParameters, StringTable.Text62(), null, StringTable.Text64());
                sbTasks.Add(task);
            }

            var arrResponse = await Task.WhenAll(sbTasks);
            var listResponse = arrResponse.ToList();

            // Bad responses are skipped; every other response is merged through AsMergeDataPool
            // before any results are read.
            for (int i = 0; i < listResponse.Count; i++)
            {
                if (listResponse[i].IsBad)
                {
                    continue;
                }
                else
                {
                    listResponse[i].AsMergeDataPool();
                }
            }

            IEnumerable<Security> listSecurity = new List<Security>();

            // With one group the server's rows are already the page and are mapped to securities;
            // a bad response leaves the list empty.
            if (isOne)
            {
                if (listResponse[0] != null && !listResponse[0].IsBad)
                {
                    var listDictionary = listResponse[0].AsListDictionary();
                    listSecurity = listDictionary.Select(m => SecurityOfRow(m));
                }
            }
            else
            {
                listSecurity = CreateSortedEnumerable(securities, sortQuoteParmeters, isOne);
            }

            // Total is the full input count, not the size of the returned page.
            var dataOrderResponse = new DataOrderResponseV1() { Securities = listSecurity, Total = securities.Count() };
            return new List<DataOrderResponseV1>() { dataOrderResponse };
        }

        public async static Task<IEnumerable<DataResponseV2>> RequestSecuirtyOrderV2(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string strSourceSystem, DateTime? startTime = null)
        {
            if (securities == null || !securities.Any())
            {
                return new List<DataResponseV2>();
            }

            var listFields = fields.ToList();
            // full_code is always requested, added only if the caller left it out, so there are no
            // duplicates.
            if (listFields.IndexOf(QuoteFields.full_code) < 0)
            {
                listFields.Add(QuoteFields.full_code);
            }

            var dictSecurity = CategorizeCodesByMarket(securities);
            var sbTasks = new List<Task<DataResponseV2>>();

            startTime = startTime ?? DateTime.Now;

            foreach (var dictMarket in dictSecurity)
            {
                sbTasks.Add(dataCenter.RequestOptionArg(dictMarket.Key, dictMarket.Value.Select(x => x.Code), listFields, strSourceSystem, startTime));
            }

            // Results come back in the same order as the market groups were enumerated.
            var result = await Task.WhenAll(sbTasks.ToArray());
            return result;
        }
    }
}
