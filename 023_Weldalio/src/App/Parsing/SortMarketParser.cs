/*
 * Fills an ISortMarketReplyData from a sort response. The public Parse checks the response in a
 * fixed order: bad first, then timed out, then its concrete type. A field-table response yields
 * the security list from each row's full_code, a total, and a per-security row map under the CN
 * trade class key. An order response yields only the securities and the total.
 */
namespace App.Parsing
{
    using Weldalio.Core.Interfaces.Reponse;
    using Weldalio.Core.Protocols;
    using System.Collections.Generic;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.DataAccess.Business;
    using Weldalio.DataModel.Business;
    using Weldalio.Core.Interfaces.Response;
    using Weldalio.Core.Interfaces.Parser;
    using System.Linq;
    using Weldalio.Core.Interfaces.Interface.Reponse;
    using App.Text;
    using global::Api.Quotes.OrdersLevel;

    internal class SortMarketParser : ISortParser
    {
        public ISortMarketReplyData CreateReplyData()
        {
            return new Weldalio.Api.Quotes.Protocols.Dto.Sort.SortMarketReplyData();
        }

        public void Parse(IResponse response, ISortMarketReplyData data)
        {
            // With no target, the error is logged and the response is not read at all.
            if (data == null)
            {
                Logger.Error(StringTable.Text175(), true);
                return;
            }

            if (response.IsBad)
            {
                data.ErrorCode = BussinessResponseCode.GetDataFailed;
            }
            else if (response.IsTimeOut())
            {
                data.ErrorCode = BussinessResponseCode.DataUnavaible;
            }
            else if (response is Weldalio.Core.Protocols.DataResponseV1 dataResponse)
            {
                if (!dataResponse.IsBad)
                {
                    Parse(dataResponse, data);
                }
            }
            else if (response is DataOrderResponseV1 dataOrderResponse)
            {
                // A null security list becomes an empty one, so data.securities is never null on
                // this path.
                data.securities = dataOrderResponse.Securities?.ToList() ?? new List<Security>();
                data.Total = (uint)dataOrderResponse.Total;
            }
        }

        private static void Parse(Weldalio.Core.Protocols.DataResponseV1 response, ISortMarketReplyData data)
        {
            List<Dictionary<Field, object>> dataTable = response.AsFieldDictionaries();
            if (dataTable != null)
            {
                // Every row is read by full_code through the dictionary indexer, so a row without
                // that key throws KeyNotFoundException.
                data.securities = dataTable.Select(o => Security.FromString(o[QuoteFields.full_code].ToString())).ToList();

                // With no rows, Total and Data keep whatever values they had before.
                if (data.securities.Count > 0)
                {
                    FieldValue fv;
                    var dic = response.GetFieldValueMap();
                    if (dic != null && dic.TryGetValue(QuoteFields.total_count, out fv))
                    {
                        // Total can exceed the rows returned: total_count 500 over 50 rows gives
                        // 500, while without total_count it falls back to 50.
                        data.Total = (uint)fv.ValueAsInt32();
                    }
                    else
                    {
                        data.Total = (uint)data.securities.Count;
                    }

                    // All rows are stored under the CN trade class key, whatever market the
                    // securities belong to.
                    string tradeClass = TradeClassHelper.GetTradeClassKey(TradeClass.CN);
                    SecurityDataDic securityDatas = new SecurityDataDic(data.securities.Count);

                    data.Data = new Dictionary<string, SecurityDataDic>()
                    {
                        { tradeClass, securityDatas }
                    };

                    Parse(dataTable, securityDatas);
                }
            }
        }

        private static void Parse(List<Dictionary<Field, object>> dataTable, SecurityDataDic security_Fields)
        {
            // Only the first row is checked. When it carries security_name, the whole table is
            // skipped, leaving the empty SecurityDataDic already placed in data.Data.
            if (dataTable.Any() && dataTable.First().ContainsKey(QuoteFields.security_name))
            {
                return;
            }

            foreach (var item in dataTable)
            {
                var security = Security.FromString(item[QuoteFields.full_code].ToString());
                DataPool.MergeDataTable(security, item, false);
                // A security repeated in the table keeps its last row.
                security_Fields[security] = item;
            }
        }
    }
}
