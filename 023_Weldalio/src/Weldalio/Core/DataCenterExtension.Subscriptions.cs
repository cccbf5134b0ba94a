/*
 * Builds and sends quote-data requests and push subscriptions on behalf of a DataCenter, and posts
 * statistics payloads to its push URL. Every HTTP request method builds a URL from the current
 * server, starts the body with GenDataRequestInitalContentV2, appends key=value pairs, picks a
 * token, awaits HttpRequestByAccessTokenAsync and wraps the result in a DataResponseV2.
 * Subscription methods check the security or market first, then join parameter strings and hand
 * them to SubscribeDataV2Async, SubscribeDataV3Async or SubscribeDataV4Async, returning the
 * DataPushJob. The push methods put headers on the shared HttpClient's defaults and take them off
 * again in finally blocks, so those defaults are state shared across calls.
 */
using DNSResolve;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Model;
using Weldalio.DataModel.Business;
using k8;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Common;
using me;
using m;
using declare;
using Syleren.Identity.Client;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Requests one sorted page of a market's security list: sort_begin is the offset,
        /// sort_count the page size, and sort_field and sort_order choose the ordering.
        /// </summary>
        public static async Task<DataResponseV2> RequestMarketSecurityListV2(this DataCenter data_center, Market market, int sort_begin, int sort_count, Field sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
        {
            // A null businessSendTime becomes default(DateTime) through GetValueOrDefault, so the
            // operation id always gets a timestamp.
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            var stock_list_path = Constants.REQUEST_PROTOCOL_MARKET_SEC_LIST_V2;
            // The query suffix is added to the template before String.Format runs, so light-mode
            // markets get the same server substitution plus "?streamflag=1".
            if (data_center.CheckLightMode(market))
            {
                stock_list_path += "?streamflag=1";
            }
            // Fills the current server into the path template; every request method in this class
            // builds its URL this way.
            var request_url = String.Format(stock_list_path, data_center.CurrentServer);
            // A fresh login request is created only to read its login-time and login-IP key values
            // into the protocol header.
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.SORT_INFOS_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            // The generated header content comes first, and each pair appended after it ends with
            // KV_DELIEMITER, so the server sees one flat delimited list.
            var content = GenDataRequestInitalContentV2(requestParam);

            // For example, market M, sort_begin 0 and sort_count 20 add "market=M", "start=0" and
            // "count=20", each followed by the delimiter.
            content += $"market={market}" + Constants.KV_DELIEMITER;
            content += $"start={sort_begin}" + Constants.KV_DELIEMITER;
            content += $"count={sort_count}" + Constants.KV_DELIEMITER;
            content += $"id={sort_field}" + Constants.KV_DELIEMITER;
            // The sort order is cast to int, so the enum's numeric value is sent rather than its
            // name.
            content += $"order={(int)sort_order}" + Constants.KV_DELIEMITER;

            // With IsToken2_0 set the access token is sent; otherwise the UATK_JSON string is used
            // as the auth value.
            string uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            // This is the only request here that uses the V2 content type; every other request
            // method uses HTTP_REQUEST_CONTENTTYPE.
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE_V2);

            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.MarketSecurityListRequest);

            // The method never returns null: if the response, its body or its Protocol is null, an
            // empty DataResponseV2 is returned with nothing filled in.
            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                // The raw body is split into key/value buffers by CoreExtension.ParseHttpResponse,
                // which is what callers read fields from.
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                // The protocol flag in the log is read from DataCenter.Current, not from the
                // data_center argument.
                logger.Error($"{nameof(RequestMarketSecurityListV2)} response bad resp={dataResponse} market={market}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }
        /// <summary>
        /// Searches securities by a query key and returns the raw key/value response; failures are
        /// logged and returned, not thrown.
        /// </summary>
        public static async Task<DataResponseV2> RequestQuerySecuritiesV2(this DataCenter data_center, string query_key, string pageId = "", DateTime? businessSendTime = null)
        {
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            var request_url = String.Format(Constants.REQUEST_PROTOCOL_QUERY_CODE_V2, data_center.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.QUERY_CODE_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            var content = GenDataRequestInitalContentV2(requestParam);

            // The match mode is fixed to FullMath and sent as an integer; callers cannot change
            // it.
            content += $"query_key_mode={QueryMode.FullMath.ToInt32()}" + Constants.KV_DELIEMITER;
            content += $"query_key={query_key}" + Constants.KV_DELIEMITER;

            var uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.QuerySecuritiesV2Request);

            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                logger.Error($"{nameof(RequestQuerySecuritiesV2)} response bad resp={dataResponse} query_key={query_key}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }

        /// <summary>
        /// Builds the same body as RequestQuerySecuritiesV2 with the same sub-code and stat type;
        /// needmarket appears in the failure log as key.market.
        /// </summary>
        public static async Task<DataResponseV2> RequestQuerySecuritiesWithMarketV2(this DataCenter data_center, string query_key, string needmarket, string pageId = "", DateTime? businessSendTime = null)
        {
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            var request_url = String.Format(Constants.REQUEST_PROTOCOL_QUERY_CODE_V2, data_center.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.QUERY_CODE_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            var content = GenDataRequestInitalContentV2(requestParam);

            content += $"query_key_mode={QueryMode.FullMath.ToInt32()}" + Constants.KV_DELIEMITER;
            content += $"query_key={query_key}" + Constants.KV_DELIEMITER;

            var uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.QuerySecuritiesV2Request);

            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                logger.Error($"{nameof(RequestQuerySecuritiesWithMarketV2)} response bad resp={dataResponse} query_key={query_key}.{needmarket}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }
        /// <summary>
        /// Fetches one kind of info for a security with summary fixed at 0, the "all items" setting
        /// described on the overload that takes a start date.
        /// </summary>
        public static async Task<DataResponseV2> RequestSecurityInfoListV2(
            this DataCenter data_center,
            Security security,
            InfoType info_field,
            string pageId = "",
            DateTime? businessSendTime = null)
        {
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            var request_url = String.Format(Constants.REQUEST_PROTOCOL_INFO_V2, data_center.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.INFO_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            var content = GenDataRequestInitalContentV2(requestParam);

            content += $"id={info_field}" + Constants.KV_DELIEMITER;
            // The security writes its own fields through format(), between the id pair and the
            // summary pair.
            content += security.format();
            // The interpolated constant always produces "summary=0".
            content += $"summary={0}" + Constants.KV_DELIEMITER;

            var uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.SecurityInfoListRequest);

            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                logger.Error($"{nameof(RequestSecurityInfoListV2)} response bad resp={dataResponse} security={security} info_field={info_field}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }
        /// <summary>
        /// 请求基本资料map id 主要用于资讯栏目组件
        /// </summary>
        public static async Task<InfoTree> RequestInfoTreeV2(this DataCenter data_center, string pageId = "", DateTime? businessSendTime = null)
        {
            // The info tree is requested from the same INFO endpoint and sub-code as the security
            // info lists, selected only by the Tree id.
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            var request_url = String.Format(Constants.REQUEST_PROTOCOL_INFO_V2, data_center.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.INFO_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            var content = GenDataRequestInitalContentV2(requestParam);

            // InfoType.Tree is sent as its integer value, unlike the info-list requests, which
            // interpolate the InfoType directly.
            content += $"id={InfoType.Tree.ToInt32()}" + Constants.KV_DELIEMITER;
            content += $"summary={0}" + Constants.KV_DELIEMITER;

            var uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.InfoTreeRequest);

            DataResponseV2 protocol = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                protocol.RequestUrl = request_url;
                protocol.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                protocol.Protocol = response.Protocol;
            }

            // Unlike the other request methods, this one returns null on a bad response, so
            // callers must null-check before using the tree.
            if (protocol.NotOk)
            {
                logger.Error($"{nameof(RequestInfoTreeV2)} response bad resp={protocol} network-protocol-version={DataCenter.Current.IsUsingGrpc}");
                return null;
            }

            // The request duration is passed to the timeout check both as a number and as text,
            // with the URL for context.
            DataFunc.CheckTimeout(DataCenter.Current.TimeoutForDataProcessing, "process info tree request", protocol.RequestMilliseconds, protocol.RequestMilliseconds.ToString(), request_url);
            // Parsing starts from the key/value buffers, so the tree is rebuilt on every call;
            // nothing here caches it.
            return InfoTree.Parse(protocol.ResponseKeyValueBuffers);
        }
        /// <summary>
        /// http请求基本资料  （2011-07-21版）
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="security">证券</param>
        /// <param name="info_field">基本资料类型</param>
        /// <param name="summary">取数据的范围：0－全部的资讯；1－自始至今（此时只取得最新的一条资讯数据）</param>
        /// <returns>基本资料的回包</returns>
        public static async Task<DataResponseV2> RequestSecurityInfoListV2(
            this DataCenter data_center,
            Security security,
            InfoType info_field,
            DateTime start,
            int summary = 0,
            string pageId = "",
            DateTime? businessSendTime = null)
        {
            // This overload adds a start date and a caller-chosen summary value to the same INFO
            // request.
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            var request_url = String.Format(Constants.REQUEST_PROTOCOL_INFO_V2, data_center.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.INFO_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            var content = GenDataRequestInitalContentV2(requestParam);

            content += $"id={info_field}" + Constants.KV_DELIEMITER;
            content += security.format();
            // Month and day are zero-padded and the year is not; for example 5 July 2011 becomes
            // "start=2011-07-05".
            content += $"start={start.Year}-{start.Month:D2}-{start.Day:D2}" + Constants.KV_DELIEMITER;
            // Per the summary parameter, 0 asks for all items and 1 for only the latest one.
            content += $"summary={summary}" + Constants.KV_DELIEMITER;

            var uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.SecurityInfoListRequest);

            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                logger.Error($"{nameof(RequestSecurityInfoListV2)} response bad resp={dataResponse} security={security} info_field={info_field}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }
        /// <summary>
        /// 盘后一码撮合成交（深圳独有）http请求
        /// </summary>
        public static async Task<DataResponseV2> RequestLevel2OredrV2(this DataCenter dataCenter, Security security, ICollection<QuoteField> fields, bool isRequestAll, string start, string end, string pageId = "", DateTime? businessSendTime = null)
        {
            // The operation id takes the default DateTime when businessSendTime is null, as in the
            // other requests.
            OperationId businessDateTime = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");
            string request_url = String.Format(Constants.REQUEST_PROTOCOL_LEVEL2ORDER_V2, dataCenter.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            dataCenter.AccountInfo,
                            RequestProtocolSubCode.L2_ORDER_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            string content = GenDataRequestInitalContentV2(requestParam);

            // Each field name is sent as a bare key followed by the delimiter, with no value; the
            // list is fixed and includes the literal keys prestock and branchList.
            content +=
                $"{QuoteFields.direction}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.price}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.volume}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.change}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.quote_time}" + Constants.KV_DELIEMITER
                + $"prestock" + Constants.KV_DELIEMITER
                + $"{QuoteFields.order_kind}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.order_kind2}" + Constants.KV_DELIEMITER
                + $"branchList" + Constants.KV_DELIEMITER;
            // The market is cast to uint and the code to UInt32 before ToString, so both are sent
            // as numbers.
            content += $"{"market_code"}={((uint)security.Market).ToString()}" + Constants.KV_DELIEMITER;
            content += $"{"security_code"}={((UInt32)security.Code).ToString()}" + Constants.KV_DELIEMITER;
            // "all=true" is always sent.
            content += $"all=true" + Constants.KV_DELIEMITER;
            var uatk = dataCenter.IsToken2_0 ? dataCenter.AccessToken : dataCenter.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            var response = await HttpRequestByAccessTokenAsync(businessDateTime, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.Level2OredrRequest);

            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                logger.Error($"{nameof(RequestLevel2OredrV2)} response bad resp={dataResponse} security={security} start={start} end={end}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }
        /// <summary>
        /// 盘后一码撮合成交 逐笔
        /// </summary>
        public static async Task<DataResponseV2> RequestLevel2OneByeOneV2(this DataCenter data_center, int requestId, Security security, ICollection<QuoteField> fields, bool isRequestAll, string start, string end, string pageId = "", DateTime? businessSendTime = null)
        {
            // Same request shape as the level-2 order request, but with its own endpoint, sub-code
            // and stat type.
            OperationId opId = new OperationId(businessSendTime.GetValueOrDefault(), "urlRequest");

            string request_url = String.Format(Constants.REQUEST_PROTOCOL_LEVEL2_ONE_BYE_ONE_V2, data_center.CurrentServer);
            var login_params = new SylerenLoginRequest();
            var requestParam = new DataRequestProtocolParam(
                            data_center.AccountInfo,
                            RequestProtocolSubCode.L2_ONE_BYE_ONE_V2,
                            login_params.GetKeyValue(KVParams.CommandLoginTime),
                            login_params.GetKeyValue(KVParams.CommandLoginIP)
                            );
            string content = GenDataRequestInitalContentV2(requestParam);

            // The fixed field list here adds order_count and notes to the order request's set, in
            // a different order.
            content +=
                $"{QuoteFields.price}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.volume}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.order_kind2}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.direction}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.quote_time}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.order_kind}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.order_count}" + Constants.KV_DELIEMITER
                + $"{QuoteFields.change}" + Constants.KV_DELIEMITER
                + $"prestock" + Constants.KV_DELIEMITER
                + $"notes" + Constants.KV_DELIEMITER
                + "branchList" + Constants.KV_DELIEMITER;

            // Here the market is cast to int and the code's Value is used, where the order request
            // casts to uint and UInt32.
            content += $"market_code={((int)security.Market)}" + Constants.KV_DELIEMITER;
            content += $"security_code={(security.Code.Value)}" + Constants.KV_DELIEMITER;
            content += "all=true" + Constants.KV_DELIEMITER;

            var uatk = data_center.IsToken2_0 ? data_center.AccessToken : data_center.UATK_JSON;
            var requestHttp = NewHttpWithAuthHeader(HttpMethod.Post, request_url, content, uatk);
            requestHttp.Headers.Add("Content-Type", Constants.HTTP_REQUEST_CONTENTTYPE);

            // The request id is not sent to the server; it only appears in the failure log below.
            var response = await HttpRequestByAccessTokenAsync(opId, request_url, requestHttp, pageId, Weldalio.Core.Constants.QuoteRequestStatType.Level2OneByeOneRequest);

            DataResponseV2 dataResponse = new DataResponseV2();
            if (response != null && response.body != null && response.Protocol != null)
            {
                dataResponse.RequestUrl = request_url;
                dataResponse.ResponseKeyValueBuffers = CoreExtension.ParseHttpResponse(response.body);
                dataResponse.Protocol = response.Protocol;
            }

            if (dataResponse.NotOk)
            {
                logger.Error($"{nameof(RequestLevel2OneByeOneV2)} response bad resp={dataResponse} requestId={requestId} security={security} start={start} end={end}  network-protocol-version={DataCenter.Current.IsUsingGrpc}");
            }

            return dataResponse;
        }

        /// <summary>
        /// 订阅趋势推送（http type)
        /// </summary>
        public static DataPushJob SubscribeTrendV2(this DataCenter data_center, string name, Security security, ICollection<QuoteField> fields)
        {
            // A null or bad security yields an empty DataPushJob and no subscription is made.
            if (Security.IsNullOrBad(security))
            {
                return new DataPushJob();
            }

            // Type 2 selects trend data; the last pair has no trailing delimiter, and field ids
            // are comma-joined, e.g. ids 1 and 5 give "field_list=1,5".
            string subscribdata =
                                    $"switch_req_type=2" + Constants.KV_DELIEMITER
                                    + $"market_code={security.Market}" + Constants.KV_DELIEMITER
                                    + $"security_code={security.Code}" + Constants.KV_DELIEMITER
                                    + $"field_list={string.Join(",", fields.Select(e => e.id))}";


            var surbsribList = data_center.SubscribeDataV2Async(subscribdata);

            return surbsribList;
        }

        /// <summary>
        /// 订阅委买委卖Http推送
        /// </summary>
        public static DataPushJob SubscribeBidV2(this DataCenter data_center, string name, Security security, ICollection<QuoteField> fields)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataPushJob();
            }
            // Type 4 selects bid/ask data, with the same market, code and field pairs as the trend
            // subscription.
            string subscribdata = $"switch_req_type=4" + Constants.KV_DELIEMITER
                                    + $"market_code={security.Market}" + Constants.KV_DELIEMITER
                                    + $"security_code={security.Code}" + Constants.KV_DELIEMITER
                                    + $"field_list={string.Join(",", fields.Select(e => e.id))}";
            // Hong Kong markets get an extra flag asking for more price levels.
            string Hkex = "";
            if (security.Market.IsOneOfHongkong())
            {
                Hkex = "hkex_show_more_price=true";
            }
            // The delimiter is added whatever the market, so for non-Hong Kong securities the
            // string ends with the delimiter followed by an empty item.
            subscribdata += Constants.KV_DELIEMITER + Hkex;
            var surbsribList = data_center.SubscribeDataV2Async(subscribdata);
            return surbsribList;
        }
        /// <summary>
        /// Subscribes real-time quotes for one security, always including full_code among the
        /// fields.
        /// </summary>
        public static DataPushJob SubscribeRealtimeV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> req_fields)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }

            // The fields are copied into a new list, so adding full_code does not change the
            // caller's collection.
            var new_req_fields = new List<QuoteField>(req_fields);
            if (new_req_fields.IndexOf(QuoteFields.full_code) < 0)
                new_req_fields.Add(QuoteFields.full_code);

            // The recalculation runs before field ids are read below, so any change it makes to
            // the list goes into field_list; its return value is discarded here.
            ResetClaculatorIds(new_req_fields, true);

            // A one-element code list reuses the same comma-join form that the multi-code
            // subscription uses.
            var codes = new List<Code>() { sec.Code };
            string subtype = $"switch_req_type=1";
            string sec_info = $"market_code={sec.Market}";
            string security_codes = $"security_codes={string.Join(",", codes.Select(e => e.Value))}";
            string field_list = $"field_list={string.Join(",", new_req_fields.Select(e => e.id))}";
            // The empty Hkex string still passes through JoinAll, so the request ends with a
            // trailing delimiter, e.g. "...field_list=1,5" plus the delimiter.
            string Hkex = "";

            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list, Hkex));

            return surbsribList;
        }

        /// <summary>
        /// 实时行情订阅:2012-03-01
        /// </summary>
        /// <param name="data_center"></param>
        /// <param name="market"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static DataPushJob SubscribeRealtimeV2(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields)
        {
            // A bad market or an empty code sequence returns an empty job; Any() enumerates the
            // codes once before they are used.
            if (Market.IsNullOrBad(market) || !codes.Any())
            {
                return new DataPushJob();
            }
            string subtype = $"switch_req_type=1";
            string sec_info = $"market_code={market}";
            // Each code is cast to UInt32, so codes are sent as numbers, e.g.
            // "security_codes=600000,600036".
            string security_codes = $"security_codes={string.Join(",", codes.Select(code => (UInt32)code))}";
            string field_list = $"field_list={string.Join(",", fields.Select(f => f.id))}";
            string Hkex = "";
            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list, Hkex));
            return surbsribList;
        }

        /// <summary>
        /// 单只证券资金流向请求
        /// 支持请求的字段：[根据实际情况，gnosis服务会对请求的字段作简单检查，如果缺少了公共字段，gnosis报错]
        /// 分市值资金流向：PDR_IN_FLOW 主动买入金额，PDR_OUT_FLOW 主动卖出金额，PSR_IN_FLOW 被动买入金额，PSR_OUT_FLOW 被动卖出金额
        /// 大单资金流向：OFLOWB 大单主买流出金额，OFLOWS 大单主卖流出金额，IFLOWB大单主买流入金额，IFLOWS大单主卖流入金额
        /// 保留：PDI_IN_FLOW大单买入金额 PDI_OUT_FLOW 大单卖出金额 PDS_IN_FLOW 小单买入金额 PDS_OUT_FLOW 小单卖出金额 PSI_IN_FLOW 散单买入金额 PSI_OUT_FLOW 散单卖出金额 PSS_IN_FLOW 中单买入金额 PSS_OUT_FLOW 中单卖出金额
        /// </summary>
        public static DataPushJob SubscribeCapitalFlowV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }
            var codes = new List<Code>() { sec.Code };
            string subtype = $"switch_req_type=8";
            string sec_info = $"market_code={sec.Market}";
            string security_codes = $"security_codes={string.Join(",", codes.Select(e => e.Value))}";
            string field_list = $"field_list={string.Join(",", fields.Select(e => e.id))}";
            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list));
            return surbsribList;
        }

        /// <summary>
        /// Subscribes many securities by splitting them into one request per market, plus extra
        /// requests for field sets that need special calculation.
        /// </summary>
        public static IEnumerable<DataPushJob> SubscribeRealtimeV2(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> Reqfields)
        {
            // Copied for the same reason as in the single-security overload: full_code is added
            // without touching the caller's fields.
            var fields = new List<QuoteField>(Reqfields);
            if (fields.IndexOf(QuoteFields.full_code) < 0)
                fields.Add(QuoteFields.full_code);

            // Per-security special field sets are collected first, then the general recalculation
            // results from the field list are added to the same list.
            var quoteFieldRequestInfos = ResetSpeicalClaculatorIds(securities, fields);
            quoteFieldRequestInfos.AddRange(ResetClaculatorIds(fields, true));

            var Surbsribs = new List<DataPushJob>();
            // One subscription per market group, all using the shared field list.
            var groups = securities.GroupByMarket();
            foreach (var kv in groups)
            {
                DataPushJob Surbsrib = SubscribeRealtimeV2(data_center, kv.Key, kv.Value.Select(e => e.Code), fields);
                Surbsribs.Add(Surbsrib);
            }

            // Each special field set also gets full_code, then its own securities are grouped by
            // market and subscribed separately.
            foreach (var quoteFieldRequestInfo in quoteFieldRequestInfos)
            {
                if (quoteFieldRequestInfo.request_ids.IndexOf(QuoteFields.full_code) < 0)
                    quoteFieldRequestInfo.request_ids.Add(QuoteFields.full_code);
                var specialGroups = quoteFieldRequestInfo.securities.GroupByMarket();
                foreach (var kv in specialGroups)
                {
                    DataPushJob Surbsrib = SubscribeRealtimeV2(data_center, kv.Key, kv.Value.Select(e => e.Code), quoteFieldRequestInfo.request_ids);
                    Surbsribs.Add(Surbsrib);
                }
            }
            // The number of jobs returned equals the market groups plus the market groups of every
            // special set; a group with no codes yields an empty job.
            return Surbsribs;
        }

        /// <summary>
        /// 市场层面大单（现货）
        /// </summary>
        public static DataPushJob SubscribeBigTradeV3(this DataCenter data_center, Market market, IEnumerable<Code> codes, string action, int LowerLimit)
        {
            if (Market.IsNullOrBad(market))
            {
                return new DataPushJob();
            }
            // A fresh instance id per call makes each router prefix distinct.
            int requestId = InstanceIDProvider.GetNext();
            string router = $"hds_router?9,{requestId}";
            string subscribePrefix = "hds_subscribe?BigTradeBatchTest";
            // The market is identified by its Info.OldID, both in mic and as the first item of
            // REQ_SECURITIES.
            string mic = $"mic=7,{market.Info.OldID}";
            // Codes are comma-joined through their own ToString after the market id.
            string REQ_SECURITIES = $"REQ_SECURITIES=15,{market.Info.OldID},{string.Join(",", codes)}";
            string LOWER_LIMIT = $"LOWER_LIMIT={LowerLimit}";
            string AUTH_DATA = $"AUTH_DATA={action}";
            // Parts are joined in argument order, so AUTH_DATA comes before LOWER_LIMIT even
            // though it is declared after.
            var surbsribList = data_center.SubscribeDataV3Async(JoinWithSeparator(router, subscribePrefix, mic, REQ_SECURITIES, AUTH_DATA, LOWER_LIMIT));
            return surbsribList;
        }
        /// <summary>
        /// 证券level2委托队列请求请求
        /// </summary>
        public static DataPushJob SubscribeLevel2RankV2(this DataCenter data_center, int requestid, Security sec)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }
            string requestId = $"switch_req_type={requestid}";
            string sec_info = $"market_code={sec.Market}";
            // JoinPair produces "security_codes=" plus the code's ToString, with no field list.
            string security_code = JoinPair("security_codes", sec.Code.ToString());

            var subscribeList = data_center.SubscribeDataV2Async(JoinAll(requestId, sec_info, security_code));
            return subscribeList;
        }

        /// <summary>
        /// 成交历史 http
        /// </summary>
        public static DataPushJob SubscribeTradeHistoryV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }
            // Type 5 selects trade history; the code goes through the same UInt32 cast as the
            // other single-security subscriptions.
            var codes = new List<Code>() { sec.Code };
            string subtype = $"switch_req_type=5";
            string sec_info = $"market_code={sec.Market}";
            string security_codes = $"security_codes={string.Join(",", codes.Select(e => (UInt32)e))}";
            string field_list = $"field_list={string.Join(",", fields.Select(e => e.id))}";
            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list));
            return surbsribList;
        }

        /// <summary>
        /// 分时成交
        /// </summary>
        public static DataPushJob SubscribeTASTradeHistoryV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }
            var codes = new List<Code>() { sec.Code };
            // Type 10 selects time-and-sales trades; otherwise identical to the trade-history
            // subscription.
            string subtype = $"switch_req_type=10";
            string sec_info = $"market_code={sec.Market}";
            string security_codes = $"security_codes={string.Join(",", codes.Select(e => (UInt32)e))}";
            string field_list = $"field_list={string.Join(",", fields.Select(e => e.id))}";

            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list));
            return surbsribList;
        }

        /// <summary>
        /// 这个协议用于订阅“交易商总体表现”和“交易商详细表现”的定时推送。
        /// </summary>
        public static DataPushJob SubscribeTraderDetailV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }
            var codes = new List<Code>() { sec.Code };
            // Type 12 selects the periodic dealer performance push described in the summary.
            string subtype = $"switch_req_type=12";
            string sec_info = $"market_code={sec.Market}";
            string security_codes = $"security_codes={string.Join(",", codes.Select(e => (UInt32)e))}";
            string field_list = $"field_list={string.Join(",", fields.Select(e => e.id))}";

            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list));
            return surbsribList;
        }

        /// <summary>
        /// 委买委卖
        /// </summary>
        public static DataPushJob SubscribeBidAsk500Rank(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
        {
            if (Security.IsNullOrBad(sec))
            {
                return new DataPushJob();
            }
            var codes = new List<Code>() { sec.Code };
            // Type 13 selects the bid/ask ranking; no Hong Kong flag is joined here, unlike
            // SubscribeBidV2.
            string subtype = $"switch_req_type=13";
            string sec_info = $"market_code={sec.Market}";
            string security_codes = $"security_codes={string.Join(",", codes.Select(e => (UInt32)e))}";
            string field_list = $"field_list={string.Join(",", fields.Select(e => e.id))}";

            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info, security_codes, field_list));
            return surbsribList;
        }

        #region 短期盈异动

        /// <summary>
        /// 短期盈异动
        /// </summary>
        public static DataPushJob SubscribeShortTermEventsV2(this DataCenter data_center, Market market)
        {
            if (Market.IsNullOrBad(market))
            {
                return new DataPushJob();
            }
            // Type 11 needs only the market, so no codes or fields are sent.
            var subtype = $"switch_req_type=11";
            var sec_info = $"market_code={market}";

            var datapushjob = data_center.SubscribeDataV2Async(JoinAll(subtype, sec_info));
            return datapushjob;
        }

        /// <summary>
        /// V3 or V4 variant of the short-term events subscription, built as a router-style request.
        /// </summary>
        public static DataPushJob SubscribeShortTermEventsV3(this DataCenter data_center, Market market, string action)
        {
            if (Market.IsNullOrBad(market))
            {
                return new DataPushJob();
            }
            int requestId = InstanceIDProvider.GetNext();
            string router = $"hds_router?9,{requestId}";
            string subscribePrefix = "hds_subscribe?MsmqSortServer";
            string mic = $"mic=7,{market.Info.OldID}";
            string AUTH_DATA = $"AUTH_DATA={action}";
            // The lv value is a fixed literal sent with every request.
            string lv = $"lv=6257568";
            string request = JoinWithSeparator(router, subscribePrefix, mic, AUTH_DATA, lv);

            // IsSupportHdp is read from DataCenter.Current, not the data_center argument; when it
            // is set the request goes through V4 with the Ssea service type, otherwise through V3.
            var dataProvider =
                DataCenter.Current.IsSupportHdp ?
                data_center.SubscribeDataV4Async(ServiceTypeV4.Ssea, request) :
                data_center.SubscribeDataV3Async(request);

            return dataProvider;
        }

        #endregion

        /// <summary>
        /// The caller's SubscribeId becomes the switch_req_type, as in SubscribeLevel2RankV2.
        /// </summary>
        public static DataPushJob SubscribeLevel2Order(this DataCenter data_center, int SubscribeId, Security security, ICollection<QuoteField> fields)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataPushJob();
            }
            string switch_req_type = "switch_req_type=" + SubscribeId.ToString();
            string sec_info = $"market_code={security.Market}";
            // This request uses the singular key "security_code", where the other subscriptions
            // send "security_codes".
            string security_code = $"security_code={security.Code}";
            string field_list = $"field_list={string.Join(",", fields.Select(e => e.id))}";

            var surbsribList = data_center.SubscribeDataV2Async(JoinAll(switch_req_type, sec_info, security_code, field_list));
            return surbsribList;
        }

        /// <summary>
        /// Joins parts with KV_DELIEMITER between them and none at the end; empty parts still add a
        /// delimiter, so JoinAll("a=1", "b=2", "") gives "a=1", delimiter, "b=2", delimiter.
        /// </summary>
        internal static string JoinAll(params string[] kvs)
        {
            return string.Join(Constants.KV_DELIEMITER, kvs);
        }

        /// <summary>
        /// Router-style V3/V4 requests are joined by LogicUtilities.StringConnect instead of
        /// KV_DELIEMITER.
        /// </summary>
        private static string JoinWithSeparator(params string[] kvs)
        {
            return LogicUtilities.StringConnect(kvs);
        }

        /// <summary>
        /// Comma-joins plain values, as in a field or code list.
        /// </summary>
        private static string JoinEnumerable(IEnumerable<string> values)
        {
            return string.Join(",", values);
        }

        /// <summary>
        /// Reads and writes go straight to CachedInfoTree; only code in this assembly can replace
        /// it.
        /// </summary>
        public static InfoTree info_tree
        {
            get => CachedInfoTree;
            internal set => CachedInfoTree = value;
        }

        /// <summary>
        /// Returns the InfoTypeSources dictionary itself, not a copy, so changes made through this
        /// property change the shared map.
        /// </summary>
        public static Dictionary<InfoType, string> OtherInfoRoutes
        {
            get => InfoTypeSources;
        }

        /// <summary>
        /// Builds one "key=value" item with no delimiter; JoinAll adds delimiters between items.
        /// </summary>
        internal static string JoinPair(string key, string value)
        {
            return key + "=" + value;
        }

        /// <summary>
        /// Example: key "ids" with values "1" and "2" gives "ids=1,2"; a different separator
        /// changes only the join between values.
        /// </summary>
        internal static string JoinKeyValues(string key, IEnumerable<string> values, string separator = ",")
        {
            return key + "=" + string.Join(separator, values);
        }

        /// <summary>
        /// Builds the push URL by appending the value after "?c=" and hands it to a new
        /// BratenorInformClient for sending.
        /// </summary>
        public static async Task PushBratenor(this DataCenter dataCenter, string value, bool isRightNow)
        {
            var isPushUrl = $"{dataCenter.SocketBratenorPushUrl}?c=";
            
            // The value is appended as given, so it must already be in the form the query string
            // needs.
            var url = isPushUrl + value;
            var bratenorInformClient = new BratenorInformClient();
            await bratenorInformClient.PushBratenor(url, isRightNow);
            
        }

        // 2020 新版 BRATENOR 模型统计
        public static async Task PushBratenorC13(this DataCenter dataCenter, string value)
        {
            // The Referrer is set on the shared client's defaults, so it applies to every request
            // that client sends until the finally block removes it; this line is outside the try,
            // so if CurPage cannot be parsed the exception propagates.
            dataCenter.HttpClient.DefaultRequestHeaders.Referrer = new Uri(dataCenter.CurPage);
            // The full URL string, query included, is built here and becomes the request body
            // below.
            var pushUrl = $"{dataCenter.SocketBratenorPushUrl}?c=" + value;

            try
            {
                // The body is the UTF-8 bytes of the whole URL, while the POST goes to the bare
                // push URL without the query.
                var buffer2 = System.Text.Encoding.UTF8.GetBytes(pushUrl);
                var byteContent = new ByteArrayContent(buffer2);
                // The response is not inspected, so a non-success status is not reported.
                var httpResponseMessage = await dataCenter.HttpClient.PostAsync(dataCenter.SocketBratenorPushUrl, byteContent);
            }
            catch (Exception ex)
            {
                // Errors are logged with the value and not rethrown, so callers never see a failed
                // push.
                logger.Error(ex, $"PushBratenorC13 : {value} : ");
            }
            finally
            {
                // Removing the Referrer keeps later requests on the shared client from carrying
                // this page.
                dataCenter.HttpClient.DefaultRequestHeaders.Remove(HttpHeaderName.Referrer);
            }
        }

        /// <summary>
        /// Same URL building as PushBratenor, but sent through the hardware push path of
        /// BratenorInformClient.
        /// </summary>
        public static async Task PushHardwareBratenor(this DataCenter dataCenter, string value, bool isRightNow)
        {
            var isPushUrl = $"{dataCenter.SocketBratenorPushUrl}?c=";

            var url = isPushUrl + value;
            var bratenorInformClient = new BratenorInformClient();
            await bratenorInformClient.PushHardwareBratenor(url, isRightNow);                  
        }

        public static async Task PushC8Bratenor(this DataCenter dataCenter, byte[] bufferBytes)
        {          
            // Both headers go on the shared client's defaults and are removed only after PostAsync
            // completes or throws.
            dataCenter.HttpClient.DefaultRequestHeaders.Referrer = new Uri(dataCenter.CurPage);
            // The header name comes from the enum's ToString, so the default header added is named
            // "ContentType" with the octet-stream value.
            dataCenter.HttpClient.DefaultRequestHeaders.Add(HttpRequestHeader.ContentType.ToString(), HttpClientUtilities.OctetStreamValue);

            try
            {
                // The buffer is sent as given, with no text encoding step.
                var byteContent = new ByteArrayContent(bufferBytes);
                var httpResponseMessage = await dataCenter.HttpClient.PostAsync(dataCenter.SocketBratenorPushUrl, byteContent);
            }
            catch (Exception ex)
            {
                // The failure log includes the whole payload in hex, so large buffers make long
                // log lines.
                logger.Error(ex, "PushC8Bratenor : " + bufferBytes.HV_Hex());
            }                      
            finally
            {
                dataCenter.HttpClient.DefaultRequestHeaders.Remove(HttpHeaderName.Referrer);
                // Both headers are removed even when PostAsync throws, so the shared client goes
                // back to its previous defaults.
                dataCenter.HttpClient.DefaultRequestHeaders.Remove(HttpRequestHeader.ContentType.ToString());
            }
        }

        /// <summary>
        /// The private get and set pair reads and replaces the single SharedHttpClient instance.
        /// </summary>
        private static HttpClient GetHttpClient() => SharedHttpClient;

        private static void SetHttpClient(HttpClient client) => SharedHttpClient = client;
    }
}
