/*
 * Keeps the server's personal-message subscription in line with the securities wanted by the
 * current push jobs, and turns the pushes that come back into PersonalSubscribePushData.
 * ChangeSubscribeToServer unions the jobs' securities and splits them against those of the
 * previous server subscription. It then sends one PersonalSubscribeRequest holding a BuildRequest
 * entry per change, all keyed by the changed subscription's shared key. IsFilter matches a push's
 * share key against a subscription's securities, and ParseData reads the push fields from the
 * response's JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Interfaces.Model;
using System.Threading.Tasks;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Interfaces;
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Snapshots;

namespace Dispatching
{
    internal class SecuritySubscribeOperation : ISubscribeOperation
    {
        public GmsSubscribeRequest BuildRequest(Security sub, string action, string key)
        {
            // Each entry gets the configured group and its own push model carrying the data
            // center's push-message app id.
            var requestData = new GmsSubscribeRequest { Group = ApiSettings.ConfigValue, Method = action, ObjKey = BuildObjKey(sub, key), Obj = CreatePushModel() };
            return requestData;
        }
        private string BuildObjKey(Security sub, string key)
        {
            // GetString754 is a format filled, in order, by the shared key, the market's old id
            // and the code.
            return string.Format(StringTable.GetString754(), key, sub.Market.Info.OldID, sub.Code);
        }
        private PersonalPushMsgModel CreatePushModel()
        {
            return new PersonalPushMsgModel { AppId = DataCenterService.Current.PushMsgAppId };
        }

        /// <summary>
        /// 管理页面的单股更新会收到所有推送，需要过来掉
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {

            // Only the first shared subkey is read; split on ':', its first part is the market
            // text, its second the code, and further parts are ignored.
            var shareKeyArr = key.SubShareKey[0].Split(':');
            if (shareKeyArr.Length < 2)
            {
                Logger.Info(StringTable.GetString755(), true);
                // A key with no ':' is logged and yields false.
                return false;
            }
            var security = Security.FromString(Market.Parse(shareKeyArr[0]), shareKeyArr[1]);
            if (subscribe is ISecuritiesHolder holderSub)
            {
                // True only when the set is non-null and contains the parsed security.
                return holderSub.Securities != null && holderSub.Securities.Contains(security);
            }
            // Subscriptions that do not carry securities yield true.
            return true;
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var subscribe = new PersonalStockMessage();
            // Jobs whose subscription holds no securities, or a null set, add nothing to this
            // union.
            HashSet<Security> hashSet = new HashSet<Security> { };
            foreach (var pushJob in pushJobs)
            {
                var nowSub = pushJob.Subscription.Subscribe;
                if (nowSub is ISecuritiesHolder holder)
                {
                    if (holder.Securities != null)
                    {
                        hashSet.UnionWith(holder.Securities);
                    }
                }
            }
            var shareKey = changedSubscription.PushKey.SharedKey;
            subscribe.ObjKey = shareKey;
            var oldSub = serverSubscribe?.Subscribe as ISecuritiesHolder;
            // With no previous server subscription, null is passed to SplitSecurityChanges as the
            // old set.
            var oldValue = oldSub == null ? null : oldSub.Securities;
            var subAndUnsub = SecuritySetDiff.SplitSecurityChanges(hashSet, oldValue);
            var subSerlList = new PersonalSubscribeRequest();
            foreach (var sub in subAndUnsub.Item1)
            {
                // Item1 entries go out with ExtraKeyOne and Item2 entries with ExtraKeyTwo.
                subSerlList.Subscriptions.Add(BuildRequest(sub, ExtraLookupKeys.ExtraKeyOne, shareKey));
            }
            foreach (var sub in subAndUnsub.Item2)
            {
                subSerlList.Subscriptions.Add(BuildRequest(sub, ExtraLookupKeys.ExtraKeyTwo, shareKey));
            }
            subscribe.Securities = hashSet;
            var dataSubscription = new DataSubscriptionSlot { Subscribe = subscribe };
            if (subSerlList.Subscriptions.Any())
            {
                var requestInfo = new RequestInfo { RequestString = ((ISerializer)subSerlList).ToSerializer(), RequestType = Weldalio.Core.Protocols.Model.ProtocolType.Default };
                // SubscriptionString and SubscriptionType are filled only when a request is sent.
                dataSubscription.SubscriptionString = requestInfo.RequestString;
                // The request id 1000 goes in the extra parameters as a ushort and is also
                // recorded as text in the subscription type.
                var dic = new Dictionary<string, object> { [ProtocolDefine.RequestID] = (ushort)1000 };
                requestInfo.ExtraParams = dic;
                dataSubscription.SubscriptionType =
                    ((ushort)1000).ToString();
                requestInfo.Key = StringTable.Text320();
                // The cast requires the session to be a DataSessionSlot.
                var res = await ((DataSessionSlot)dataSession).RequestDataAsync(requestInfo);
                if (res == null || res.IsBad)
                {
                    Logger.Error("订阅个人关注发生错误！", true);
                    // A failure returns null, not the previous server subscription.
                    return null;
                }
            }
            return dataSubscription;
        }

        public ISerializer CreateInstance()
        {
            return new PersonalStockMessage();
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {

            // Data already parsed into PersonalSubscribePushData is returned as is.
            if (prePaseData is PersonalSubscribePushData)
            {
                return prePaseData;
            }
            else
            {
                var subData = new PersonalSubscribePushData();
                subData.Key = sourceData.PushKey.SharedKey;
                // A response that is not a DataResponseSlot, or that has no JSON document, yields
                // data with only Key set.
                if (sourceData is DataResponseSlot dataResponseSlot)
                {
                    var jsonDoc = dataResponseSlot.GetJsonDocument();
                    if (jsonDoc != null)
                    {
                        subData.Data = JsonElementExtensions.GetStringProperty(jsonDoc.RootElement, ConfigStrings.Key01);
                        subData.AppID = JsonElementExtensions.GetStringProperty(jsonDoc.RootElement, ConfigStrings.Key25);
                        subData.LogType = JsonElementExtensions.GetIntProperty(jsonDoc.RootElement, ConfigStrings.Key26);
                        subData.PushID = JsonElementExtensions.GetStringProperty(jsonDoc.RootElement, ConfigStrings.Key27);
                    }
                }

                return subData;
            }

        }
    }
}
