/*
 * Turns candle query replies and candle push messages from JSON into per-field dictionaries, and
 * builds the add and cancel messages that keep the server's candle subscription in step with local
 * push jobs. ParseCandleV4Data fills a reply row by row, ParsePushData groups pushed items by
 * security, and ChangeSubscribeToServer compares sets of securities and sends one batched V4
 * subscribe request. GetSecurityInfo builds each batch entry. It reads adjust type, period and
 * trade class from the subscription through the extension helpers here and in CommonRules, and
 * keys the entry with GetObjectKey.
 */
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    /// <summary>
    /// 蜡烛逻辑使用类
    /// </summary>
    static class CandleRules
    {

        /// <summary>
        /// 解析蜡烛数据
        /// </summary>
        /// <param name="jsonELement"></param>
        /// <param name="replyData"></param>
        internal static void ParseCandleV4Data(JsonElement jsonELement, Weldalio.Core.Interfaces.Interface.Reponse.ICandleMarketReplyData replyData)
        {
            var security = jsonELement.GetSecurity();
            // The field list is materialized so values can be matched to fields by position: the
            // n-th value of every row belongs to the n-th field.
            var fields = jsonELement.GetFields().ToList();
            var valueNode = jsonELement.GetProperty(GmsJsonDefine.ValueNode);
            // Capacity is the number of rows plus two; it only sizes a new list and limits
            // nothing.
            var sum = valueNode.GetArrayLength() + 2;
            // Data is created only when the reply has none yet, so repeated calls append rows to
            // the same list.
            if (replyData.Data == null)
            {
                replyData.Data = new System.Collections.Generic.List<IDictionary<Core.Field, FieldValue>>(sum);
            }
            foreach (var item in valueNode.EnumerateArray())
            {
                // The position counter restarts for each row, because every row lists its values
                // in field order.
                var index = 0;
                var itemDelDic = new Dictionary<Core.Field, FieldValue>(item.GetArrayLength() + 2);
                // The row dictionary is added to Data before it is filled, so rows keep the order
                // of the value array.
                replyData.Data.Add(itemDelDic);
                foreach (var valueItem in item.EnumerateArray())
                {
                    var field = fields[index++];
                    var value = valueItem.GetObject();
                    var fieldValue = new FieldValue(value);
                    //填充TimeToDictionary
                    if (field.Equals(QuoteFields.date_time))
                    {
                        // Rows are also indexed by their date_time value; if two rows share a
                        // time, the later row replaces the earlier one in TimeToDictionary while
                        // both stay in Data.
                        replyData.TimeToDictionary[fieldValue] = itemDelDic;
                    }
                    itemDelDic[field] = fieldValue;
                }
            }
            // Security is taken from the reply element and set once, after all rows are read.
            replyData.Security = security;
        }

        /// <summary>
        /// 获取复权模式
        /// </summary>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        public static string GetAdjustType(this ISubscribe subscribe)
        {
            // Only candle subscription models carry an adjust type; any other subscribe yields
            // null, which then goes into the entry's AdjustType.
            var model = subscribe as ICandleMarketSubscribeModel;
            if (model != null)
            {
                return model.AdjustTtype;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取周期
        /// </summary>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        public static Period GetPeriod(this ISubscribe subscribe)
        {
            var model = subscribe as ICandleMarketSubscribeModel;
            if (model != null)
            {
                return model.TimePeriod;
            }
            else
            {
                // Subscriptions that are not candle models fall back to the daily period.
                return Periods.day;
            }
        }
        /// <summary>
        /// 批量订阅时。每个的品种的ObjectKey字段
        /// </summary>
        /// <param name="sec"></param>
        /// <param name="action"></param>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        public static NormalSubscribeSubModelV4 GetSecurityInfo(Security sec, string action, ISubscribe subscribe)
        {

            // Trade class is intraday unless the subscribe carries its own (see
            // CommonRules.GetTradeClass).
            var tradeClass = CommonRules.GetTradeClass(subscribe);
            var securityModel = new CandleSecurityScribeMode()
            {
                Market = sec.Market.Info.OldID.ToString(),
                Code = sec.Code.ToString(),
                DataClass = Define.DataClassDefinition.Snapshot,
                TradeClass = tradeClass,
                AdjustType = subscribe.GetAdjustType(),
                TimePeriod = subscribe.GetPeriod()
            };
            // GroupName is "UUS" for US markets and empty otherwise; ObjectKey ties the entry to
            // the security and the subscription's shared key.
            var serializer = new NormalSubscribeSubModelV4
            {
                GroupName = CommonRules.GetSnapshotGroup(sec),
                Method = action,
                ObjectKey = GetObjectKey(sec, subscribe.SharedKey),
                Obj = securityModel,
            };
            return serializer;
        }

        /// <summary>
        /// 解析推送数据
        /// </summary>
        /// <param name="dataRootElement"></param>
        /// <param name="pushData"></param>
        /// <param name="tradeClass"></param>
        internal static void ParsePushData(JsonElement dataRootElement, CandleSubScribeData pushData, string tradeClass)
        {
            // The full array length is the starting capacity of each new per-security list, since
            // one security may receive every item.
            var arrayLength = dataRootElement.GetArrayLength();
            foreach (var item in dataRootElement.EnumerateArray())
            {
                var dataClass = item.GetDataClass();
                var responseTradeClass = item.GetStringValue(Protocols.Api.Define.ResponseDefinition.TradeClass);
                // Items of another data class, or of a trade class other than the requested one,
                // are skipped.
                if (dataClass == DataClassDefinition.Candle && responseTradeClass == tradeClass)
                {
                    var security = item.GetSecurity();
                    //获取品种信息，每个品种都来一个字典，不用再次去添加
                    if (!pushData.Data.TryGetValue(security, out var securityData))
                    {
                        // The first matching item for a security creates its list; later items for
                        // the same security append to it in array order.
                        securityData = new CandleSecuritySubscribeData(arrayLength + 2);
                        pushData.Data[security] = securityData;
                    }
                    var subData = item.ParseSubscribeSanpshotData();
                    securityData.Add(subData);
                }
            }
        }

        private static string GetObjectKey(Security security, string shareKey)
        {
            // Example: market id 5, code ABC and share key K give "5:ABC:K".
            return string.Format("{0}:{1}:{2}", security.Market.Info.OldID, security.Code, shareKey);
        }

        internal static DataSubscription ChangeSubscribeToServer(IDataSession dataSession, Subscribe.ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // A fresh model from the operation becomes the new server-side subscription returned
            // at the end.
            var tobeSubscribe = subscribeOperation.CreateInstance();
            var sendSubscribe = tobeSubscribe as ICandleMarketSubscribeModel;
            // Securities from every current push job are pooled; the set drops duplicates when
            // several jobs ask for the same security.
            var securities = new HashSet<Security>();//全部的交易标的
            foreach (var job in pushJobs)
            {
                var pushJobSubscribe = job.Subscription.Subscribe as ISecuritiesHolder;
                if (pushJobSubscribe != null)
                {
                    if (pushJobSubscribe.Securities != null)
                    {
                        securities.UnionWith(pushJobSubscribe.Securities);
                    }
                }
            }
            //需要订阅的，不用取消的，
            IEnumerable<Security> securityToSubscribe = null;
            var securityToCancel = new System.Collections.Generic.List<Security>();
            if (serverSubscribe != null)
            {
                var serverSecuritiesHolder = serverSubscribe.Subscribe as ISecuritiesHolder;
                if (serverSecuritiesHolder != null && serverSecuritiesHolder.Securities != null && serverSecuritiesHolder.Securities.Any())
                {
                    // When the server already holds securities, only the difference is sent.
                    // Example: jobs want {A, B} and the server holds {B, C}, so A is added, C is
                    // cancelled and B is left alone.
                    securityToSubscribe = securities.Except(serverSecuritiesHolder.Securities);
                    securityToCancel = serverSecuritiesHolder.Securities.Except(securities).ToList();
                }
            }
            // With no earlier server subscription, or an empty one, every pooled security is sent
            // as an add and nothing is cancelled.
            if (securityToSubscribe == null)
            {
                securityToSubscribe = securities;
            }
            var protocol = new QuoteSubscribeSerializerModelV4();
            foreach (var sec in securityToSubscribe)
            {
                // Add and cancel entries both take adjust type, period and trade class from the
                // changed subscription, not from each push job.
                protocol.Items.Add(GetSecurityInfo(sec, Protocols.Api.Define.SuscribeMethodDefinition.Add, changedSubscription.Subscribe));
            }
            foreach (var sec in securityToCancel)
            {
                protocol.Items.Add(GetSecurityInfo(sec, Protocols.Api.Define.SuscribeMethodDefinition.Cancel, changedSubscription.Subscribe));
            }
            // The returned model records the full pooled set rather than the difference, so the
            // next call compares against it.
            sendSubscribe.Securities = securities;
            // No request is sent when nothing changed, but a new subscription slot is still
            // returned.
            if (protocol.Items.Any())
            {
                dataSession.SendSubscribeV4(protocol, ProtocolV4TagsDefines.HqBase, 51);
            }
            return new DataSubscriptionSlot() { Subscribe = (ISubscribe)sendSubscribe };
        }
    }
}
