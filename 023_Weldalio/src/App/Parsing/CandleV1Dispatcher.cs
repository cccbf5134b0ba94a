/*
 * Fetches candles through the V1 request path, with one concurrent request per security.
 * GetRequestModel first sorts each parameter set into the requested or unrequested list by asking
 * DataCenter whether its securities support this path. GetDataAsync then takes requested sets and,
 * for each one, fires one RequestCandleV1 per security, waits for all of them and stores the
 * replies in a single response message. GetNotOverRange turns begin and end times into
 * period-aligned values before they are sent.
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
    /// <summary>
    /// 实时行情采用V1引擎，这个分发器将复杂问题简单化处理
    /// </summary>
    class CandleV1Dispatcher : ICandleRequestDispatcher, ICandleDivideParameters
    {
        public bool IsEnable
        {
            get; set;
        } = true;

        public ICandleParser ParserOperation
        {
            get; set;
        } = new CandleParserV1();

        public Guid OwenerUId
        {
            get; set;
        } = ApiGuids.IntradayCandle;

        public string Name
        {
            get; set;
        } = UiStrings.Text04;
        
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
                var responseMsgV1 = new Weldalio.Api.Quotes.Protocols.Api.ResponseMessage();
                // The message is added to the result before its requests run, so results keep the
                // order of dataModelList, with one message per parameter set.
                responseMsgs.Add(responseMsgV1);
                //根据不同的时间范围，选用相应的API；
                List<Task<DataResponseV1>> taskList = new List<Task<DataResponseV1>>();
                foreach (var security in dataModel.Securities)
                {
                    // When the begin value is a count of bars it is passed as is and only the end
                    // time is aligned to the period; otherwise both ends are aligned.
                    if (dataModel.TimeRange.BeginTimeKind == TimeValueKind.Count)
                    {
                        long btime = dataModel.TimeRange.BeginTime;
                        var  etime = GetNotOverRange(dataModel.TimePeriod, dataModel.TimeRange.EndTime, false);

                        taskList.Add(Weldalio.Core.DataCenterExtension.RequestCandleV1(dataCenter as DataCenter,security, dataModel.Fields, dataModel.TimePeriod, btime, etime,rights_args: new RightArgs { Status = dataModel.AdjustTtype, IsVolumeExclude = dataModel.IsExcludeAdjustVolume }, StringTable.Text64()));
                    }
                    else
                    {
                        //起止时间请求
                        var btime = GetNotOverRange(dataModel.TimePeriod, dataModel.TimeRange.BeginTime);
                        var etime = GetNotOverRange(dataModel.TimePeriod, dataModel.TimeRange.EndTime, false);

                        taskList.Add(Weldalio.Core.DataCenterExtension.RequestCandleV1(dataCenter as DataCenter, security, dataModel.Fields, dataModel.TimePeriod, btime, etime, rights_args: new RightArgs { Status = dataModel.AdjustTtype,IsVolumeExclude = dataModel.IsExcludeAdjustVolume }, StringTable.Text64()));
                    }
                }
                

                // All securities of this set are requested at once, and WhenAll returns replies in
                // the order the tasks were added, which matches the order of Securities.
                var respV1List = await Task.WhenAll(taskList);
                responseMsgV1.AddResponses(respV1List);
            }

            return responseMsgs;
        }

        
        /// <summary>
        /// Maps a time onto the period grid: isBegin true uses the period's begin-time helper, and
        /// false uses its end-time helper.
        /// </summary>
        private long GetNotOverRange(Period period, long time,bool isBegin = true)
        {
            if (isBegin)
            {
                return Weldalio.Core.PeriodV1.GetBeginTimeByPeriod(time,period);
            }
            else
            {
                return Weldalio.Core.PeriodV1.GetEndTimeByPeriod(time, period);
            }
        }

        public static ICandleQuoteParameters PassThrough(ICandleQuoteParameters parameters)
        {
            // Returns the same instance, so the requested and unrequested lists hold the caller's
            // own object.
            return parameters;
        }

        public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
        {
            ParamsTable<ICandleQuoteParameters> paramsTable = new ParamsTable<ICandleQuoteParameters>();
            // Sets that fail the support check go to UnRequstModels unchanged instead of being
            // requested by this dispatcher.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                paramsTable.RequstModels.Add(PassThrough(dataModel));
            }
            else
            {
                paramsTable.UnRequstModels.Add(PassThrough(dataModel));
            }
            return paramsTable;
        }
    }
}
