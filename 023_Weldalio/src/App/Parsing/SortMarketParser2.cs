/*
 * Turns a sort response into sort reply data. It first screens out null reply data, then bad
 * responses, then timed-out responses. For a DataResponseV2 it reads either a field table or, for
 * an industry sort answered as plain text, a list of securities. From the field table it builds
 * the securities from full_code and the total from total_count, files every row under the shares
 * trade class, and merges the rows into DataPool.
 */
using System;
using System.Linq;
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace App.Parsing
{
    class SortMarketParser2 : ISortParser
    {
        public ISortMarketReplyData CreateReplyData()
        {
            return new SortMarketReplyData();
        }

        public void Parse(IResponse response, ISortMarketReplyData data)
        {
            if (data == null)
            {
                // With no reply object there is nowhere to store an error code, so this only logs
                // and returns.
                Logger.Error("parse dataitem is null", true);
                return;
            }

            // The bad check runs before the timeout check, so a response that is both reports
            // Errors.
            if (response.IsBad)
            {
                data.ErrorCode = BussinessResponseCode.Errors;
                return;
            }

            if (response.IsTimeOut())
            {
                data.ErrorCode = BussinessResponseCode.Timeout;
                return;
            }

            switch (response)
            {
                // Any other response type leaves the data unchanged.
                case DataResponseV2 v:
                    if (v.IsHxFile)
                    {
                        ParseHxFile(response, data);
                    }
                    else if (v.IsString && (data as SortMarketReplyData)?.RequestModel?.SortField.Equals(QuoteFields.industry) == true)
                    {
                        var reply = v.AsString();
                        // Only lines containing a comma are kept, and the text before the first
                        // comma is parsed as a security; for example, "ABC,xyz" yields
                        // Security.FromString("ABC").
                        var securities = reply.Split('\n').Where(x => x.Contains(",")).Select(x => Security.FromString(x.Substring(0, x.IndexOf(',')))).ToList();
                        data.securities = securities;
                    }

                    break;
            }
        }

        private static void ParseHxFile(IResponse response, ISortMarketReplyData data)
        {
            var orgdata = response.AsFieldDictionaries();
            if (orgdata != null)
            {
                //新的产品接口返回的Code仅为证券代码，需要和交易所ID组合成新的code
                data.securities = orgdata.Select(dic => Security.FromString(dic[QuoteFields.full_code].ToString())).ToList();
                if (data.securities.Count > 0)
                {
                    var quoteField = response.GetFieldValueMap();
                    // Total and the per-security data are set only when at least one security was
                    // parsed.
                    data.Total = (uint)quoteField[QuoteFields.total_count].ValueAsInt32();
                    // Every row is filed under the shares trade class key, whatever market the
                    // security belongs to.
                    var tradeclass = TradeClass.shares.GetTradeClassKey();
                    var securityDataDic = new SecurityDataDic(data.securities.Count);
                    data.Data = new System.Collections.Generic.Dictionary<string, SecurityDataDic>
                    {
                        {tradeclass, securityDataDic}
                    };
                    // Data already points at this dictionary, so when ConvertOrgdataToData returns
                    // early the dictionary stays empty.
                    ConvertOrgdataToData(orgdata, securityDataDic);
                }
            }
        }

        private static void ConvertOrgdataToData(System.Collections.Generic.List<System.Collections.Generic.Dictionary<Field, object>> orgdata, SecurityDataDic securityDataDic)
        {
            // 指数涨跌排行榜推送的时候，因为只有少数字段（不包含证券名称）
            //更新时要避免更新个股的证券名称
            if (orgdata.Any() && orgdata.First().ContainsKey(QuoteFields.security_name))
            {
                return;
            }

            // Each row is merged into DataPool for its security and then stored under that
            // security, so a repeated security keeps its last row.
            foreach (var dic in orgdata)
            {
                var sec = Security.FromString(dic[QuoteFields.full_code].ToString());

                DataPool.MergeDataTable(sec, dic);
                securityDataDic[sec] = dic;
            }
        }
    }
}
