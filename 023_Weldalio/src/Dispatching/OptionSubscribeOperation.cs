/*
 * Builds option-block subscription requests by diffing the securities that all push jobs want
 * against those the server already holds. ChangeSubscribeToServer adds one CreateRequest entry per
 * changed security to a single serializer and sends it in one call. The returned subscription
 * carries the full current set, so the next call diffs against it.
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
using System.Threading.Tasks;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using LegacyTickDispatchers;
using Snapshots;

namespace Dispatching
{
    internal class OptionSubscribeOperation : ISubscribeOperation
    {

        /// <summary>
        /// 订阅协议
        /// </summary>
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // CreateInstance yields a new OptionBlockSubscribeRequest on each call; it becomes the
            // returned subscription's parameters and receives the full security set below.
            var hashSet = CreateInstance() as IOptionBlockParameters;
            var unionStocks = SubscriptionUtils.CollectSecurities(pushJobs, false);
            var hashSetRef = unionStocks.SupportedSecurities;

            // The diff is taken against serverSubscribe, the state the server last accepted, not
            // against changedSubscription.
            var comeNew = SubscriptionUtils.DiffSecurities(serverSubscribe, hashSetRef);
            var comS = new OptionBlockTradeSerializer();
            foreach (var sub in comeNew.Securities)
            {
                comS.SubSerializers.Add(CreateRequest(sub, ExtraLookupKeys.ExtraKeyOne));
            }

            foreach (var sub in comeNew.ExceptSecurities)
            {
                // ExceptSecurities entries are tagged ExtraKeyTwo and Securities entries
                // ExtraKeyOne, all in one serializer.
                comS.SubSerializers.Add(CreateRequest(sub, ExtraLookupKeys.ExtraKeyTwo));
            }

            ((ISecuritiesHolder)hashSet).Securities = hashSetRef;
            if (comS.SubSerializers.Any())
            {
                var dataSubscription = new DataSubscriptionSlot { Subscribe = hashSet as ISubscribe };
                var reReq = await SubscriptionUtils.RequestSlotAsync(dataSession, comS, StringTable.GetString766(), ServiceTypeV4.OptionBlockSubscribe);
                // On a failed or missing reply the old server subscription is returned, so the
                // next call diffs against it again and resends the same changes.
                if (reReq == null || reReq.IsBad)
                {
                    PackLogExtensions.LogSlotFailure(reReq, StringTable.GetString756(), null);
                    return serverSubscribe;
                }
                return dataSubscription;
            }
            else
            {
                // With no differences no request is sent, but the result still holds the current
                // set.
                return new DataSubscriptionSlot { Subscribe = hashSet as ISubscribe };
            }

        }

        /// <summary>
        /// 去除某些不需要的证券（根据订阅信息）
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // Always false, whatever the subscription or key.
            return false;
        }

        #region 获取数据

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Returns the already-parsed data unchanged.
            return prePaseData;
        }
        #endregion

        #region 工具

        public ISerializer CreateInstance()
        {
            return new OptionBlockSubscribeRequest();
        }

        private ISerializer CreateRequest(Security sub, string action)
        {
            var keyInfo = new SecurityKeyInfo { Market = sub.Market.OldIdOrNewMarket, Code = sub.Code.ToString() };
            // Group is left empty, and the key's subtype comes from keyInfo.SubType, which this
            // method does not set.
            var request = new GmsSubscribeRequest { Group = string.Empty, Method = action, ObjKey = BuildObjKey(sub, keyInfo.SubType), Obj = keyInfo };
            return request;
        }

        private string BuildObjKey(Security sub, string subType)
        {
            // Market M, code C and subtype S give M, the Text44 separator, C, the separator, S.
            return sub.Market.OldIdOrNewMarket + StringTable.Text44() + sub.Code.ToString() + StringTable.Text44() + subType;
        }

        #endregion
    }

}
