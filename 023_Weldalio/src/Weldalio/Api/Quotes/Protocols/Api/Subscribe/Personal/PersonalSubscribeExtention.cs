/*
 * Routes a personal stock-message subscription to a dispatcher and sends personal subscribe and
 * push-receipt requests. SubscribeStockPersonal walks the protocols listed for the
 * personal-message API id. It hands the model to the dispatcher found for the first online
 * protocol. PersonalStockDispatcher, whose owner id is that same API id, passes the model on to
 * SubscribeDataV4Async. The two request helpers each send a body under one key and service type
 * and return the first response.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using App.Parsing;
using App.Text;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Personal
{
    public static class PersonalSubscribeExtention
    {
        public static DataPushJob SubscribeStockPersonal(this Core.DataCenter dataCenter, PersonalStockMessage dataModel)
        {
            var job = new DataPushJob();
            var httpApiId = ApiGuids.SubscribeStockPersonalMessage;
            var apiInfo = DataCenterService.Current.GetApiInfo(httpApiId);
            foreach (var protocol in apiInfo.ProtocolList)
            {
                // Protocols are tried in list order; an offline service, or one without a matching
                // dispatcher, moves on to the next.
                if (DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
                {
                    var dataDispatcher = DataCenterService.Current.GetDispatcher<IPersonalStockDispatcher>(httpApiId, protocol.Convertor);
                    if (dataDispatcher != null)
                    {
                        return dataDispatcher.SubscribeStock(dataCenter, dataModel);
                    }
                }
            }
            // When no protocol yields a dispatcher, a new job flagged IsBad is returned, not null.
            job.IsBad = true;
            return job;
        }

        public static async Task<DataResponseSlot> RequestPersonalRequest(this Core.DataCenter dataCenter, string bodyMessage)
        {
            var msg = await dataCenter.RequestDataV4Async(StringTable.Text320(), Core.Interfaces.ServiceTypeV4.PersonalSubscribe, bodyMessage);
            // Null when the reply has no responses or its first one is not a DataResponseSlot.
            return msg.Body.DataResponses.FirstOrDefault() as DataResponseSlot;
        }

        public static async Task<DataResponseSlot> RequestPersonalPushReceipt(this Core.DataCenter dataCenter, string bodyMessage)
        {
            var msg = await dataCenter.RequestDataV4Async(StringTable.Text320(), Core.Interfaces.ServiceTypeV4.PersonalPushReceipt, bodyMessage);
            return msg.Body.DataResponses.FirstOrDefault() as DataResponseSlot;
        }


        /// <summary>
        /// 调度
        /// </summary>
        internal static List<IDataDispatcher> Dispatchers = new List<IDataDispatcher> { new PersonalStockDispatcher() };
    }
}

namespace Dispatching
{
    #region 调度
    internal class PersonalStockDispatcher : IPersonalStockDispatcher, IDataDispatcher
    {
        public Guid OwenerUId { get; set; } =
            ApiGuids.SubscribeStockPersonalMessage;

        public string Name { get; set; } = UiStrings.Text11;

        /// <summary>
        /// Starts true; only the GetEnabled and SetEnabled pair reads or changes it.
        /// </summary>
        private bool enabled = true;

        public bool GetEnabled() => enabled;

        public void SetEnabled(bool value) => enabled = value;

        public DataPushJob SubscribeStock(Weldalio.Core.DataCenter dataCenter, PersonalStockMessage model)
        {
            // The job comes straight from SubscribeDataV4Async, with no check of the model.
            return dataCenter.SubscribeDataV4Async(model);
        }
    }
    #endregion
}
