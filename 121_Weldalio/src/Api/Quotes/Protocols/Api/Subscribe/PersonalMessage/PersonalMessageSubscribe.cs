/*
 * Implements the personal stock message subscription. The dispatcher passes the
 * PersonalStockMessage model straight to SubscribeDataV4Async. The operation's
 * ChangeSubscribeToServer merges the securities of all push jobs, diffs them against the server's
 * current set, and posts the Add and Cancel items as one HTTP request on the Personalize key.
 * IsFilter checks a push key's market and code against a subscription's securities. ParseData
 * turns a push's JSON into PersonalSubscribePushData keyed by the push's shared key.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.PersonalMessage;

internal class PersonalStockMessageSubscribeDispatcher : IPersonalStockMessageSubscribeDispatcher, IDataDispatcher
{
    public Guid OwenerUId { get; set; } = ApiGuids.SubscribeStockPersonalMessage;
    public string Name { get; set; } = DispatcherDefine.PersonalMessage;
    public bool IsEnable { get; set; } = true;

    public DataPushJob DoSubScribe(DataCenter dataCenter, PersonalStockMessage dataModel)
    {
        return dataCenter.SubscribeDataV4Async(dataModel);
    }
}
internal class PersonalStockMessageSubscribeOperation : ISubscribeOperation
{
    public async Task<DataSubscription?> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription? serverSubscribe)
    {
        var serverDataSubscription = new PersonalStockMessage();

        // A HashSet merges securities that several jobs ask for, so each is sent once.
        var pushSecurities = new HashSet<Security>();

        foreach (var push in pushJobs)
        {
            // Jobs whose subscription does not hold securities, or holds null, add nothing.
            if (push.Subscription.Subscribe is ISecuritiesHolder subScribe && subScribe.Securities != null)
                pushSecurities.UnionWith(subScribe.Securities);
        }

        var shareKey = changedSubscription.PushKey.SharedKey;
        serverDataSubscription.ObjKey = shareKey;

        var securitiesResultset = serverSubscribe?.Subscribe is ISecuritiesHolder securities ? securities.Securities : null;

        // Item1 is treated as the securities to add and Item2 as those to cancel.
        var changeInfo = SecuritiesRules.GetSubscribeSecurities(pushSecurities, securitiesResultset);

        var subscribeSerializer = new PersonalSubscribeModel();

        foreach (var security in changeInfo.Item1)
        {
            subscribeSerializer.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Add, shareKey));
        }

        foreach (var security in changeInfo.Item2)
        {
            subscribeSerializer.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Cancel, shareKey));
        }

        // The merged set is stored before the request is sent, but the slot is dropped if the
        // request fails, because null is returned then.
        serverDataSubscription.Securities = pushSecurities;

        var serverDatascription = new DataSubscriptionSlot() { Subscribe = serverDataSubscription };
        // With no added or removed securities, no request is sent and the new slot is returned
        // without a subscription string or type.
        if (subscribeSerializer.Items.Any())
        {
            IRequestInfo requestInfo = new RequestInfo()
            {
                RequestString = subscribeSerializer.ToSerializer(),
                RequestType = ProtocolType.Http
            };
            serverDatascription.SubscriptionString = requestInfo.RequestString;
            // The same number goes out as the request ID and is kept in text form, "1000", as the
            // subscription type.
            ushort sellerRespnseId = 1000;
            requestInfo.ExtraParams = new Dictionary<string, object>
            {
                { ProtocolDefine.RequestID, sellerRespnseId }
            };
            serverDatascription.SubscriptionType = sellerRespnseId.ToString();

            requestInfo.Key = ProtocolV4TagsDefines.Personalize;
            var result = await dataSession.As<DataSessionSlot>().RequestDataAsync(requestInfo);
            if (result?.IsBad ?? true)
            {
                Logger.Error("PersonalStockMessageSubscribeOperation Subscribe");
                // Returns null rather than the previous server subscription, unlike the realtime
                // and option-block operations.
                return null;
            }
        }
        return serverDatascription;
    }

    public NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action, string shareKey)
    {
        var obj = new NormalSubscribeSubSerializerV4
        {
            GroupName = GroupDefine.JalsavanPush,
            Method = action,
            ObjectKey = GetObjectKey(sec, shareKey),
            Obj = GetPushModel()
        };
        return obj;
    }

    public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
    {
        if (prePaseData is PersonalSubscribePushData) //已经缓存了
            return prePaseData;

        var subDataBase = new PersonalSubscribePushData();
        subDataBase.Key = sourceData.PushKey.SharedKey;
        // Without a DataResponseSlot that yields a JSON document, the result carries only the key
        // and the other fields keep their defaults.
        if (sourceData is DataResponseSlot response && response.GetJsonDocument() is var jsonDocument && jsonDocument != null)
        {
            subDataBase.Data = jsonDocument.RootElement.GetStringValue(ResponseDefinition.Data);
            subDataBase.AppID = jsonDocument.RootElement.GetStringValue(ResponseDefinition.AppId);
            subDataBase.LogType = jsonDocument.RootElement.GetInt32Value(ResponseDefinition.LogType);
            subDataBase.PushID = jsonDocument.RootElement.GetStringValue(ResponseDefinition.Id);
        }
        return subDataBase;
    }

    string GetObjectKey(Security security, string shareKey)
    {
        // Example: shared key K, old market id M and code C give "K#M:C".
        return $"{shareKey}#{security.Market.Info.OldID}:{security.Code}";
    }

    private PersonalPushMsgModel GetPushModel()
    {
        return new PersonalPushMsgModel
        {
            AppId = DataCenterService.Current.PushMsgAppId
        };
    }

    public bool IsFilter(ISubscribe subscribe, DataPushKey key)
    {
        // Only the first sub share key is read. Its first two ':'-separated parts are taken as
        // market and code, so "M:C" becomes Security(M, C). A key with fewer than two parts is
        // logged and gives false.
        var pushMsg = key.SubShareKey[0].Split(':');
        if (pushMsg.Length < 2)
        {
            Logger.Info("please contact the developer!check the protocol");
            return false;
        }
        Security pushSecurity = new(pushMsg[0], pushMsg[1]);
        if (subscribe is ISecuritiesHolder holder)
        {
            return holder.Securities.Contains(pushSecurity);
        }
        // A subscription that holds no securities returns true for any key.
        return true;
    }

    public ISerializer CreateInstance()
    {
        return new PersonalStockMessage();
    }
}
