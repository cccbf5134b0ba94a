/*
 * Builds call-auction quote requests and sends them to the data center, one security per parameter
 * model, then wraps each server reply in a response message. GetRequestModel passes the model
 * through without splitting it. GetDataAsync walks the models in order and awaits
 * RequestQuoteDataAsync for each one. RequestQuoteDataAsync turns a security, a time range and a
 * field list into one joined key-value body, using a short form for securities in the index list
 * and a full form with code, dates, flag and fields for all others.
 */
using Api.Quotes.OrdersLevel;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace App.Parsing
{
    /// <summary>
    /// 集合竞价请求处理器。
    /// </summary>
    internal class CallAuctionDispatcher
        : ICallAuctionRequestDispatcher,
            IDataDispatcher,
            ICallAuctionDivideParameters
    {
        /// <summary>
        /// 获取或设置一个 bool 值以确定该远程服务接口是否支持分包请求。
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 获取或设置数据解析操作
        /// </summary>
        public ICallAuctionParser ParserOperation { get; set; }

        /// <summary>
        /// 获取或设置远程服务接口操作标识。
        /// </summary>
        public Guid OwenerUId { get; set; }

        /// <summary>
        /// 获取或设置远程服务名称。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Sets the defaults: partial requests are enabled, and the dispatcher uses the V2
        /// call-auction parser, the call-auction service id and its display name.
        /// </summary>
        public CallAuctionDispatcher()
        {
            IsEnable = true;
            ParserOperation = new CallAuctionV2Parser();
            OwenerUId = ApiGuids.CallAuctionData;
            Name = UiStrings.Text03;
        }


        /// <summary>
        /// 获取远程数据
        /// </summary>
        /// <param name="dataCenter">数据中心。</param>
        /// <param name="dataModelList">请求的参数。</param>
        /// <returns>响应的数据，若无则返回空集合，不会返回一个空值。</returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(
            IDataCenter dataCenter,
            IList<ICallAuctionParameters> dataModelList)
        {
            // This list is returned even when no models are given, so callers get an empty list
            // rather than null.
            var array = new List<IResponseMessage>();
            foreach (var dataModel in dataModelList)
            {
                // The message is added before the request is awaited, so the output keeps one
                // entry per input model in input order. Requests run one after another, not
                // concurrently.
                var message = new ResponseMessage();
                array.Add(message);
                var parameters = dataModel as CallAuctionParameters;
                // Only the first security of each model is requested. GetPreOpen() is passed as
                // the isLogin argument and GetPostClose() as the isLevelTwo argument.
                var serverResponse = await this.RequestQuoteDataAsync(
                    dataCenter as DataCenter,
                    parameters.Securities.FirstOrDefault(),
                    parameters.TimeRange.BeginTime.ToString(),
                    parameters.TimeRange.EndTime.ToString(),
                    parameters.Fields,
                    parameters.GetPreOpen(),
                    parameters.GetPostClose());
                message.Body.DataResponses.Add(serverResponse);
            }

            return array;
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="dataCenter">数据中心。</param>
        /// <param name="security">请求的证券code。</param>
        /// <param name="beginDate">请求的开始时间。</param>
        /// <param name="endDate">请求的结束时间。</param>
        /// <param name="quoteFields">请求的指标。</param>
        /// <param name="isLogin">是否已登录</param>
        /// <param name="isLevelTwo">是否是两级行情</param>
        /// <returns>返回响应体。</returns>
        public async Task<DataResponseV2> RequestQuoteDataAsync(
            DataCenter dataCenter,
            Security security,
            string beginDate,
            string endDate,
            IEnumerable<QuoteField> quoteFields,
            bool isLogin,
            bool isLevelTwo)
        {
            // A null or bad security skips the request and yields an empty response, so the caller
            // still gets one entry for it.
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            var apiName = StringTable.GetString806();
            var marketName = string.Format(StringTable.GetString437(), security.Market);
            var codeName = string.Format(StringTable.GetString793(), security.Code);
            var beginName = StringTable.GetString807() + beginDate;
            var endName = StringTable.GetString808() + endDate;
            // -1 means "no flag". Each non-index branch below replaces it with a positive value,
            // so only the index branch leaves secGategary empty.
            var memberFlagKey = -1;
            var secGategary = string.Empty;
            var optionalFields = string.Empty;
            // Index securities switch the API and market keys and pack the market prefix, market
            // and code into one optional-field string. The market's name must be at least three
            // characters long, or Substring throws.
            if (SecurityExtension.GetSecurityIndexList().Contains(security))
            {
                apiName = StringTable.GetString809();
                marketName = string.Concat(StringTable.GetString810(), security.Market);
                if (isLogin) optionalFields = string.Format(StringTable.GetString812(), security.Market.ToString().Substring(0, 3), security.Market.ToString(), security.Code);
                else optionalFields = string.Format(StringTable.GetString811(), security.Market.ToString().Substring(0, 3), security.Market.ToString(), security.Code);
            }
            else if (isLevelTwo || security.Market.IsOneOfHongkong())
            {
                // Level-two requests and Hong Kong markets use 0x1800 when not logged in. A
                // logged-in request gets 0x1d00 in both this branch and the next.
                memberFlagKey = isLogin ? 0x1d00 : 0x1800;
            }
            else
            {
                // Other markets differ only in the logged-out value, 0x1c08.
                memberFlagKey = isLogin ? 0x1d00 : 0x1c08;
            }

            if (memberFlagKey > 0)
            {
                secGategary = string.Format(StringTable.GetString813(), memberFlagKey);
            }

            // All field IDs are joined with a separator into the value of a single key. For
            // example, IDs 1, 5 and 9 become one entry that lists all three.
            var fields = DataCenterExtension.MakeKeyValue(
                StringTable.GetString439(),
                string.Join(StringTable.Text345(), quoteFields.Select(field => field.FieldID.ToString())));

            string body;
            // When optional fields were built (the index case), the code, dates, flag and field
            // list are left out of the body.
            if (!string.IsNullOrEmpty(optionalFields))
            {
                body = DataCenterExtension.JoinKeyValuesV2(new string[]
                {
                    apiName,
                    marketName,
                    optionalFields
                });
            }
            else
            {
                body = DataCenterExtension.JoinKeyValuesV2(new string[]
                {
                    apiName,
                    marketName,
                    codeName,
                    beginName,
                    endName,
                    secGategary,
                    fields
                });
            }

            // The V2 response is returned as received; it is not parsed here.
            var datas = await dataCenter.RequestDataV2Async(body, null);
            return datas;
        }

        /// <summary>
        /// 对请求的模型进行分割。
        /// </summary>
        /// <param name="dataModel">一个数据模型实体。</param>
        /// <returns>分割后的模型实体集合。</returns>
        public IParamsTable<ICallAuctionParameters> GetRequestModel(ICallAuctionParameters dataModel)
        {
            // Nothing is split: the table holds the incoming model itself as its only entry.
            var paramsTable = new ParamsTable<ICallAuctionParameters>();
            paramsTable.RequstModels.Add(dataModel);
            return paramsTable;
        }
    }
}
