/*
 * Builds and sends code-status subscriptions over the V4 protocol and parses code-status records
 * from JSON. ChangeSubscribeToServer collects the securities the push jobs want and diffs them
 * against what the server already has. It turns additions and removals into Add and Cancel items
 * through GetSecurityInfo and sends them in one request. ParseCodeStatusV4Data turns one JSON
 * element into a CodeStatusInfo and appends it to the holder's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.CodeStatus;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Newtonsoft.Json;
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Gms.Protocolton.Channel;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    static class CodeStatusParseHelper
    {
        /// <summary>
        /// The record is appended before its fields are read, so an exception while reading leaves
        /// a partly filled entry in the list.
        /// </summary>
        internal static ICodeStatusInfo ParseCodeStatusV4Data(this ICodeStatusInfosHolder replyData, JsonElement jsonELement)
        {
            CodeStatusInfo info = new CodeStatusInfo();
            replyData.CodeStatusList.Add(info);

            info.Security   = jsonELement.GetSecurity();
            info.TimeZone   = jsonELement.GetStringValue(ResponseDefinition.TimeZone);
            info.TradeDate  = jsonELement.GetInt32Value(ResponseDefinition.TradeDate);
            info.TradePeriod = jsonELement.GetStringValue(ResponseDefinition.TradePeriod);
            info.TradeStatus = jsonELement.GetStringValue(ResponseDefinition.TradeStatus);
            // TradeTime arrives as milliseconds since the Unix epoch in UTC; for example
            // 86,400,000 becomes 1970-01-02 00:00 UTC.
            info.TradeTime   = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(jsonELement.GetInt64Value(ResponseDefinition.TradeTime));
            return info;            
        }

        private static string GetObjectKey(Core.Security security, string shareKey)
        {
            // The third part is always the code-status data class here, so the key varies only
            // with market id and code.
            return $"{security.Market.Info.OldID}:{security.Code}:{shareKey}";
        }

        public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Core.Security security, string action)
        {
            var securityScribeObj = new CodeStatusScribeObj
            {
                Market     = security.Market.OldIdOrNewMarket,
                Code = security.Code.ToString(),
            };

            // The group uses the parent market's old id, while the entry's Market field may hold
            // the old id or the new market.
            return new NormalSubscribeSubSerializerV4
            {
                GroupName = security.Market.ParentOldId.ToString(),
                Method = action,
                ObjectKey = GetObjectKey(security, DataClassDefinition.CodeStatus),
                Obj = securityScribeObj
            };
        }

        /// <summary>
        /// Returns the subscription to treat as current on the server: the previous one when
        /// sending fails, otherwise a new slot holding the whole desired set.
        /// </summary>
        public static async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // 比较订阅变化，发送新的订阅或者退订

            // 获得期望订阅
            var serverDataSubscription = subscribeOperation.CreateInstance() as ICodeParameters;

            
            // This set holds the securities the returned subscription reports as subscribed.
            HashSet<Security> serverSideSecurities = new HashSet<Security>();
            // 获得所有订阅对象的客户端期望Securities
            var newSecurities = CommonParseHelper.GetSecuritiesToSubscribe(pushJobs, false).ToSubscribeSecurities;
            serverSideSecurities.UnionWith(newSecurities);

            // 获得需要发送订阅（增量订阅和退订）
            var securityChangeInfo    = CommonParseHelper.GetSecuritiesChangedInfo(serverSubscribe, newSecurities);

            // Additions are added before cancellations, and all go out in one request.
            CodeStatusSubscribeSerializerV4 targetInfo = new CodeStatusSubscribeSerializerV4();

            foreach (var security in securityChangeInfo.AddedSecurities)
            {
                targetInfo.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Add));
            }

            foreach (var security in securityChangeInfo.RemovedSecurities)
            {
                targetInfo.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Cancel));
            }

            // The new subscription holds the full desired set, not just the changes, so the next
            // call diffs against everything requested.
            serverDataSubscription.Securities = serverSideSecurities;

            // When nothing was added or removed no request is sent, yet a new slot with the
            // desired set is still returned.
            if (targetInfo.Items.Any())
            {
                // V4 Send 
                var changeSubArgs = await CommonParseHelper.SendSubscribeV4(dataSession, targetInfo, ProtocolV4TagsDefines.HqSubscribe, ServiceTypeV4.HqSub);
                // A null reply counts as a failure, the same as a bad one.
                if (changeSubArgs?.IsBad ?? true)
                {
                    // 处理未成功的
                    ResponseHelpser.PrintResponseError(changeSubArgs, "CodeStatus Subscribe error");
                    // 返回以前成功的客户端期望订阅
                    return serverSubscribe;
                }
            }

            var targetSubData = new DataSubscriptionSlot { Subscribe = serverDataSubscription as ISubscribe };

            return targetSubData;
        }
    }
}
