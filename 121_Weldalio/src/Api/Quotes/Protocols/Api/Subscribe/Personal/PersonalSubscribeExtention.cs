/*
 * Adds extension methods on DataCenter for personal messages. SubscribeStockPersonal walks the
 * protocol nodes configured for the personal-message API and skips any whose service and tag have
 * no server in this data center. The first remaining node with a registered dispatcher for its
 * convertor does the subscription. The two request methods send a raw body to the Personalize tag
 * under service types 1000 and 1001.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.PersonalMessage;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Personal;

public static class PersonalSubscribeExtention
{
    /// <summary>
    /// Holds a single dispatcher instance, the personal stock message one.
    /// </summary>
    internal static List<Core.Interfaces.Dispatcher.IDataDispatcher> PersonalSubscribeDispatchers = [new PersonalStockMessageSubscribeDispatcher()];

    public static DataPushJob SubscribeStockPersonal(this DataCenter dataCenter, PersonalStockMessage dataModel)
    {
        var pushJob = new DataPushJob();
        var apiModuleUId = ApiGuids.SubscribeStockPersonalMessage;
        var apiNode = DataCenterService.Current.GetApiInfo(apiModuleUId);
        var protocolNodes = apiNode.ProtocolList;
        foreach (var protocolNode in protocolNodes)
        {
            if (!DataCenterService.IsServerExist(dataCenter, protocolNode.Service, protocolNode.Tag))
                continue;

            var pushDispatch = DataCenterService.Current.GetDispatcher<IPersonalStockMessageSubscribeDispatcher>(apiModuleUId, protocolNode.Convertor);
            if (pushDispatch != null)
                return pushDispatch.DoSubScribe(dataCenter, dataModel);
        }
        // Reached when no node had both a server and a dispatcher; the caller gets an empty push
        // job flagged bad instead of null.
        pushJob.IsBad = true;
        return pushJob;
    }

    public static async Task<DataResponseSlot?> RequestPersonalRequest(this DataCenter dataCenter, string bodyMessage)
    {
        var response = await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.Personalize, (ServiceTypeV4)1000, bodyMessage);
        // Yields null when the response carries no entries or its first entry is not a
        // DataResponseSlot.
        return response.Body.DataResponses.FirstOrDefault() as DataResponseSlot;
    }

    public static async Task<DataResponseSlot?> RequestPersonalPushReceipt(this DataCenter dataCenter, string bodyMessage)
    {
        var response = await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.Personalize, (ServiceTypeV4)1001, bodyMessage);
        return response.Body.DataResponses.FirstOrDefault() as DataResponseSlot;
    }
}
