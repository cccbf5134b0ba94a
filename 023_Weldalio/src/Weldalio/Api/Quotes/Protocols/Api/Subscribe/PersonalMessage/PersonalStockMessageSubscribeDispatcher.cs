/*
 * Subscribes to personal stock messages and parses their pushes. The dispatcher passes a
 * PersonalStockMessage straight to DataCenter.SubscribeDataV4Async. The operation then merges
 * securities from all push jobs and diffs them against the server subscription through
 * SecuritiesRules. It sends add and cancel items in one Personalmessage request with request id
 * 1000 under the Personalize key. Pushes become PersonalSubscribePushData read from the response
 * JSON. IsFilter matches the first sub-share key ("market:code") against the subscriber's
 * securities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.PersonalMessage
{
    #region PersonalStockMessageSubscribeDispatcher
    internal class PersonalStockMessageSubscribeDispatcher : IPersonalStockMessageSubscribeDispatcher
    {

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeStockPersonalMessage;
        public string Name { get; set; } = DispatcherDefine.PersonalMessage;
        public bool IsEnable { get; set; } = true;

        public DataPushJob DoSubScribe(DataCenter dataCenter, PersonalStockMessage dataModel)
        {
            return dataCenter.SubscribeDataV4Async(dataModel);
        }
    }
    #endregion

    #region PersonalStockMessageSubscribeOperation

    internal class PersonalStockMessageSubscribeOperation : ISubscribeOperation
    {

        #region Public Method

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var serverDataSubscription = new PersonalStockMessage();

            // A set, so a security requested by several push jobs is counted once.
            var subscribeSecurities = new HashSet<Security>();

            foreach (var pushJob in pushJobs)
            {
                // Jobs whose subscribe object is not an ISecuritiesHolder, or whose Securities is
                // null, contribute nothing.
                if (pushJob.Subscription.Subscribe is ISecuritiesHolder pushData)
                {
                    if (pushData.Securities != null)
                    {
                        subscribeSecurities.UnionWith(pushData.Securities);

                    }
                }
            }

            // The changed subscription's shared key becomes the subscription's ObjKey and prefixes
            // every item's object key.
            string shareKey = changedSubscription.PushKey.SharedKey;
            serverDataSubscription.ObjKey = shareKey;
            // Null when there is no previous server subscription or it does not hold securities.
            var serverSecurities = (serverSubscribe?.Subscribe as ISecuritiesHolder)?.Securities;
            (IEnumerable<Security> toActiveSecurities, IEnumerable<Security> toCancelSecurities) dispatcherSecurities = SecuritiesRules.GetSubscribeSecurities(subscribeSecurities, serverSecurities);

            var protocol = new PersonalSubscribeModel();
            foreach (Security sec in dispatcherSecurities.toActiveSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Add, shareKey));
            }

            foreach (Security sec in dispatcherSecurities.toCancelSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Cancel, shareKey));
            }

            // Stores the whole wanted set, not just the changes, as the new server-side state.
            serverDataSubscription.Securities = subscribeSecurities;
            var serverDatascription = new DataSubscriptionSlot
            {
                Subscribe = serverDataSubscription
            };

            // With no changes, no request is sent and the slot is returned without
            // SubscriptionString or SubscriptionType.
            if (protocol.Items.Any())
            {
                var info = new RequestInfo
                {
                    RequestString = protocol.ToSerializer(),
                    RequestType = ProtocolType.Personalmessage,
                };
                serverDatascription.SubscriptionString = info.RequestString;
                // The request id is fixed at 1000 and is also recorded on the slot as the string
                // "1000".
                ushort requestId = 1000;
                info.ExtraParams = new Dictionary<string, object>
                {
                    {ProtocolDefine.RequestID, requestId},
                };
                serverDatascription.SubscriptionType = requestId.ToString();
                info.Key = ProtocolV4TagsDefines.Personalize;

                // Requires dataSession to be a DataSessionSlot; the response is cast to
                // DataResponseSlot and is null if it is another type.
                var response = await (dataSession as DataSessionSlot).RequestDataAsync(info) as DataResponseSlot;
                if (response == null || response.IsBad)
                {
                    Logger.Error("PersonalStockMessageSubscribeOperation Subscribe", true);
                    // On failure this returns null rather than the previous server subscription.
                    return null;
                }
            }

            return serverDatascription;
        }

        /// <summary>
        /// Each item belongs to the JalsavanPush group and carries a push model holding the current
        /// app id.
        /// </summary>
        public NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action, string shareKey)
        {
            NormalSubscribeSubSerializerV4 item = new NormalSubscribeSubSerializerV4
            {
                GroupName = GroupDefine.JalsavanPush,
                Method = action,
                ObjectKey = GetObjectKey(sec, shareKey),
                Obj = GetPushModel()
            };
            return item;
        }


        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Data already parsed into PersonalSubscribePushData is passed on unchanged.
            if (prePaseData is PersonalSubscribePushData)
            {
                return prePaseData;
            }

            var pushData = new PersonalSubscribePushData();
            pushData.Key = sourceData.PushKey.SharedKey;
            // If the response is not a DataResponseSlot or has no JSON document, only Key is set
            // on the result.
            if (sourceData is DataResponseSlot response)
            {
                var jsonDocument = response.GetJsonDocument();
                if (jsonDocument != null)
                {
                    pushData.Data = jsonDocument.RootElement.GetStringValue(ResponseDefinition.Data);

                    pushData.AppID = jsonDocument.RootElement.GetStringValue(ResponseDefinition.AppId);
                    pushData.LogType = jsonDocument.RootElement.GetInt32Value(ResponseDefinition.LogType);
                    pushData.PushID = jsonDocument.RootElement.GetStringValue(ResponseDefinition.Id);
                }
            }

            return pushData;
        }

        private string GetObjectKey(Security security, string shareKey)
        {
            // Example: shared key "K", market OldID 1 and code 600000 give "K#1:600000".
            return string.Format("{0}#{1}:{2}", shareKey, security.Market.Info.OldID, security.Code);
        }

        PersonalPushMsgModel GetPushModel()
        {
            var model = new PersonalPushMsgModel();
            // Reads the app id from DataCenterService.Current each time an item is built.
            model.AppId = DataCenterService.Current.PushMsgAppId;
            return model;
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {

            // Only the first sub-share key is examined; "1:600000" splits into market "1" and code
            // "600000".
            var weldalioKeyParts = key.SubShareKey[0].Split(new[] { ':' }, StringSplitOptions.None);
            // A key without a ':' separator is logged and returns false.
            if (weldalioKeyParts.Length < 2)
            {
                Logger.Info("please contact the developer!check the protocol", true);
                return false;
            }
            var security = Security.FromString(Market.Parse(weldalioKeyParts[0]), weldalioKeyParts[1]);
            // Returns whether the subscriber's securities contain the pushed security; a subscribe
            // object that holds no securities gets true.
            if (subscribe is ISecuritiesHolder model)
            {
                return model.Securities.Contains(security);
            }
            return true;
        }

        public ISerializer CreateInstance()
        {
            return new PersonalStockMessage();
        }


        #endregion
    }
    #endregion
}
