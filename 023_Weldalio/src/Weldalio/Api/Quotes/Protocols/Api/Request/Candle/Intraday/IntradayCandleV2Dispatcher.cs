/*
 * Turns intraday candle requests into V2 data-center calls. Each parameter set is expanded into
 * one response message per security, and each message collects what DataCenter.RequestCandleV2
 * returns. The begin bound is sent either as a negated offset count or as a string built by
 * GetStringValue; the end bound always goes through GetStringValue. When a message holds several
 * responses, they are sorted by ascending request ID. GetRequestModel wraps a single model in a
 * DivideParamsTable.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday
{
    internal class IntradayCandleV2Dispatcher : ICandleRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayCandle;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public Weldalio.Core.Interfaces.Parser.ICandleParser ParserOperation { get; set; } = new CandleV2ParserOperation();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
        {
            List<IResponseMessage> resultLst = new List<IResponseMessage>();
            // Each request is awaited before the next one starts, so the result list follows
            // parameter order first and then security order.
            foreach (var candleParameters in dataModelList)
            {
                foreach (var sec in candleParameters.Securities)
                {

                    var requestMessage = new ResponseMessage();
                    // The message is added before its request is awaited, which gives exactly one
                    // message per security, in input order.
                    resultLst.Add(requestMessage);
                    if (candleParameters.TimeRange.BeginTimeKind == TimeValueKind.OffsetCount)
                    {
                        // An offset-count begin is negated and sent as a number, so a BeginTime of
                        // 100 is sent as -100 without going through GetStringValue.
                        var offset = -candleParameters.TimeRange.BeginTime;
                        var endParameter = GetStringValue(candleParameters.TimePeriod, candleParameters.TimeRange.EndTimeKind, candleParameters.TimeRange.EndTime);
                        // The period, fields and adjustment status from AdjustTtype are passed the
                        // same way in both branches; only the begin argument differs.
                        requestMessage.AddResponses((await (dataCenter as Weldalio.Core.DataCenter).RequestCandleV2(sec, candleParameters.TimePeriod,
                           offset, endParameter, candleParameters.Fields, new RightArgs() { Status = candleParameters.AdjustTtype }, "")));
                    }
                    else
                    {
                        var beginParameter = GetStringValue(candleParameters.TimePeriod, candleParameters.TimeRange.BeginTimeKind, candleParameters.TimeRange.BeginTime);
                        var endParameter = GetStringValue(candleParameters.TimePeriod, candleParameters.TimeRange.EndTimeKind, candleParameters.TimeRange.EndTime);
                        requestMessage.AddResponses((await (dataCenter as Weldalio.Core.DataCenter).RequestCandleV2(sec, candleParameters.TimePeriod,
                           beginParameter, endParameter, candleParameters.Fields, new RightArgs() { Status = candleParameters.AdjustTtype }, "")));
                    }
                    // The sort runs only when there are at least two responses and the collection
                    // is a List<IResponse>. Any other collection type keeps its existing order.
                    if (requestMessage.Body.DataResponses.Count > 1 && requestMessage.Body.DataResponses is List<IResponse> sourceList)
                    {
                        sourceList.Sort((res1, res2) =>
                        {
                            // A response that is not a DataResponseV2 carrying a DataRequestV2
                            // gets ID 0, so it sorts ahead of numbered responses. List.Sort is not
                            // stable, so equal IDs may swap places.
                            uint id1 = (res1 as DataResponseV2)?.Request is DataRequestV2 req1 ? req1.RequestType.RequestID : 0u;
                            uint id2 = (res2 as DataResponseV2)?.Request is DataRequestV2 req2 ? req2.RequestType.RequestID : 0u;
                            return id1.CompareTo(id2);
                        });
                    }
                }
            }

            return resultLst;
        }

        /// <summary>
        /// Only absolute times are formatted: over-day periods become yyyyMMdd, minute periods go
        /// through GarvitiaMinuteTime, and everything else is sent as the raw number.
        /// </summary>
        private string GetStringValue(Period period, TimeValueKind timeValueKind, long value)
        {
            // Kinds other than Absolute skip formatting and fall through to the raw number.
            if (timeValueKind == TimeValueKind.Absolute)
            {
                if (period.IsOverDay)
                {
                    // Day-level periods keep only the calendar day of the timestamp and drop the
                    // time of day.
                    return WeldalioHelper.UnixTimeStampToDateTime(value).ToString("yyyyMMdd");
                }
                else if (period.IsMinute)
                {
                    var time = WeldalioHelper.UnixTimeStampToDateTime(value);
                    return GarvitiaMinuteTime.EncodeGarvitiaTime(time).ToString();
                }
            }
            // Absolute times for periods that are neither over-day nor minute also arrive here
            // unchanged.
            return value.ToString();
        }

        /// <summary>
        /// Returns the same instance, so the params table holds the caller's object rather than a
        /// copy.
        /// </summary>
        public static ICandleQuoteParameters CreateParameters(ICandleQuoteParameters dataModel) => dataModel;

        public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
        {
            var paramsTable = new Weldalio.Api.Quotes.Protocols.DataModel.Params.DivideParamsTable<ICandleQuoteParameters>();
            paramsTable.RequstModels.Add(CreateParameters(dataModel));
            return paramsTable;
        }
    }
}
