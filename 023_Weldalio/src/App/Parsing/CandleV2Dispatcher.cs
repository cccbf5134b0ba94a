/*
 * Fetches candles through the V2 request path, one security at a time. GetRequestModel accepts
 * every parameter set unchanged. GetDataAsync then walks each set's securities, creates one
 * response message per security, awaits a RequestCandleV2 call with begin and end values converted
 * by GetTimeByKind, and sorts that message's replies by request id. Unlike the V1 path, calls run
 * one after another, and the result list holds a message per security rather than per parameter
 * set.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Api.Quotes.OrdersLevel;
using App.Text;

namespace App.Parsing
{
    class CandleV2Dispatcher : ICandleRequestDispatcher, ICandleDivideParameters
    {
        public bool IsEnable
        {
            get; set;
        } = true;

        public ICandleParser ParserOperation
        {
            get; set;
        } = new CandleParserV2();

        public Guid OwenerUId
        {
            get; set;
        } = ApiGuids.IntradayCandle;

        public string Name
        {
            get; set;
        } = UiStrings.Text03;
        /// <summary>
        /// 请求策略分发任务
        /// </summary>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
        {
            IList<IResponseMessage> responseMsgs = new List<IResponseMessage>();
            foreach (var dataModel in dataModelList)
            {
                /***
                 * 1.循环证券列表
                 * 1)数据通过证券列表，时间通过时间请求
                 */
                foreach (var security in dataModel.Securities)
                {
                    //构建一个返回的消息
                    ResponseMessage responseMsgV2 = new ResponseMessage();
                    // The message is added before the request is awaited, so the result order
                    // follows parameter sets and then securities; for example, two sets with three
                    // and two securities give five messages.
                    responseMsgs.Add(responseMsgV2);

                    if (dataModel.TimeRange.BeginTimeKind == TimeValueKind.Count)
                    {
                        // A count-type begin is sent as a negative number, so a BeginTime of 100
                        // becomes -100, while the end still goes through GetTimeByKind with its
                        // own kind.
                        long beginTime = -dataModel.TimeRange.BeginTime;
                        var endTime = GetTimeByKind(dataModel.TimePeriod, dataModel.TimeRange.EndTimeKind, dataModel.TimeRange.EndTime);

                        var v2Task = await Weldalio.Core.DataCenterExtension.RequestCandleV2(dataCenter as DataCenter, security, dataModel.TimePeriod, beginTime, endTime, dataModel.Fields, new RightArgs { Status = dataModel.AdjustTtype, IsVolumeExclude = dataModel.IsExcludeAdjustVolume }, StringTable.Text64());

                        responseMsgV2.AddResponses(v2Task);
                    }
                    else
                    {
                        // Both ends are converted by their own kinds, so the begin and end values
                        // may be formatted differently.
                        var beginTime = GetTimeByKind(dataModel.TimePeriod, dataModel.TimeRange.BeginTimeKind, dataModel.TimeRange.BeginTime);
                        var endTime = GetTimeByKind(dataModel.TimePeriod, dataModel.TimeRange.EndTimeKind, dataModel.TimeRange.EndTime);

                        var v2Task = await Weldalio.Core.DataCenterExtension.RequestCandleV2(dataCenter as DataCenter, security, dataModel.TimePeriod, beginTime, endTime, dataModel.Fields, new RightArgs { Status = dataModel.AdjustTtype, IsVolumeExclude = dataModel.IsExcludeAdjustVolume }, StringTable.Text64());

                        responseMsgV2.AddResponses(v2Task);
                    }

                    //收到数据后，按照请求ID排下序。
                    if (responseMsgV2.Body.DataResponses.Count > 1 && responseMsgV2.Body.DataResponses is List<Weldalio.Core.Interfaces.Response.IResponse> reposeMsgs)
                    {
                        reposeMsgs.Sort(delegate (Weldalio.Core.Interfaces.Response.IResponse l, Weldalio.Core.Interfaces.Response.IResponse r)
                        {
                            var lrs = l as DataResponseV2;
                            var rrs = r as DataResponseV2;
                            var lreq = lrs?.Request as DataRequestV2;
                            var rreq = rrs?.Request as DataRequestV2;
                            // Replies that are not DataResponseV2, or whose request is not
                            // DataRequestV2, count as id 0 and move to the front. List.Sort is not
                            // stable, so replies with equal ids may change their relative order.
                            uint lid = lreq == null ? 0 : (uint)lreq.RequestType.RequestID;
                            uint rid = rreq == null ? 0 : (uint)rreq.RequestType.RequestID;
                            return lid.CompareTo(rid);
                        });
                    }
                }
            }
            return responseMsgs;
        }

        private string GetTimeByKind(Period timePeriod, TimeValueKind timeKind, long timeValue)
        {
            // Only V2Time values are converted; any other kind, and a V2Time value whose period is
            // neither over a day nor minute-based, is returned as its plain decimal string.
            if (timeKind == TimeValueKind.V2Time)
            {
                // Over-day periods are checked first, so the Unix timestamp becomes a date string
                // in the StringTable.Text114 format.
                if (timePeriod.IsOverDay)
                {
                    return Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(timeValue).ToString(StringTable.Text114());
                }
                else  if (timePeriod.IsMinute)
                {
                    var dt= Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(timeValue);
                    // Minute periods use the minute encoding of the converted DateTime, returned
                    // through ToString.
                    return Weldalio.Core.Protocols.GarvitiaMinuteTime.EncodeGarvitiaTime(dt).ToString();
                }
                
            }
            return timeValue.ToString();
        }

        public static ICandleQuoteParameters PassThrough(ICandleQuoteParameters parameters)
        {
            return parameters;
        }

        public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
        {
            ParamsTable<ICandleQuoteParameters> paramsTable = new ParamsTable<ICandleQuoteParameters>();
            paramsTable.RequstModels.Add(PassThrough(dataModel));
            return paramsTable;
        }
    }
}
