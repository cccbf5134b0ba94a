/*
 * Keeps the option-block subscription on the server in step with the local push jobs.
 * ChangeSubscribeToServer collects the securities the jobs want and compares them with the current
 * server subscription. It turns the difference into one batch of Add and Cancel items, each keyed
 * by market, code and the option-block sub type. The batch goes to the HqExt tag on the data
 * server. On success, or when nothing changed, a new subscription holding the full wanted set is
 * returned; on failure the previous server subscription is returned.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.OptionBlock;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade;

internal class OptionBlockOperation : ISubscribeOperation
{
    public async Task<DataSubscription?> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription? serverSubscribe)
    {
        var serializer = CreateInstance();
        // The as-cast relies on CreateInstance returning OptionBlockParametersV4, which implements
        // IOptionBlockParameters.
        var serverDataSubscription = serializer as IOptionBlockParameters;

        var queues = pushJobs.GetSecuritiesToSubscribe(false);
        var toSubscribeSecurities = queues.ToSubscribeSecurities;
        var changeInfo = serverSubscribe.GetSecuritiesChangedInfo(toSubscribeSecurities);
        var subscribeSerializer = new OptionBlockSubscribeSerializerV4();

        foreach (var security in changeInfo.AddedSecurities)
        {
            subscribeSerializer.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Add));
        }

        foreach (var security in changeInfo.RemovedSecurities)
        {
            subscribeSerializer.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Cancel));
        }

        // The whole wanted set is stored, not just the delta, so the next call diffs against
        // everything now subscribed.
        serverDataSubscription.Securities = toSubscribeSecurities;

        if (subscribeSerializer.Items.Any())
        {
            var result = await dataSession.SendSubscribeV4(subscribeSerializer, ProtocolV4TagsDefines.HqExt, ServiceTypeV4.Weldalio_DataServer);
            // A null result counts as a failure; returning the old serverSubscribe keeps it as the
            // baseline for the next diff.
            if (result?.IsBad ?? true)
            {
                ResponseHelpser.PrintResponseError(result, "CodeStatus Subscribe error");
                return serverSubscribe;
            }
        }
        return new DataSubscriptionSlot() { Subscribe = (ISubscribe)serverDataSubscription };
    }

    private ISerializer GetSecurityInfo(Security sec, string action)
    {
        var scribeMode = new OptionSubscribeScribeMode
        {
            Market = sec.Market.OldIdOrNewMarket,
            Code = sec.Code.ToString()!
        };
        var obj = new DataModel.NormalSubscribeSubSerializerV4
        {
            GroupName = string.Empty,
            Method = action,
            ObjectKey = GetObjectKey(sec, scribeMode.SubType),
            Obj = scribeMode,
        };
        return obj;
    }
    /// <summary>
    /// Example: market M and code C give "M:C:" followed by the sub type, the same key for the Add
    /// and the Cancel of one security.
    /// </summary>
    private string GetObjectKey(Security sec, string subType)
    {
        return sec.Market.OldIdOrNewMarket + ":" + sec.Code.ToString() + ":" + subType;
    }

    public ISerializer CreateInstance()
    {
        return new OptionBlockParametersV4();
    }

    public bool IsFilter(ISubscribe subscribe, DataPushKey key)
    {
        return false;
    }

    public ISubscribeDataBase? ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
    {
        return prePaseData;
    }
}
