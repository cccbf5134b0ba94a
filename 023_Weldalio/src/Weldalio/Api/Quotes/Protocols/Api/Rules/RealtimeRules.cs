/*
 * Decides which securities and quote fields the V4 realtime protocol can serve, builds realtime
 * request models, turns a GMS realtime reply into per-security field tables, and reconciles a
 * changed subscription with the server's. ParseRealtimeData merges each security's fields into the
 * data pool and into the reply, filling in calculator fields the server did not send.
 * ChangeSubscribeToServer unions the securities of all push jobs, diffs them against the
 * server-side subscription, sends one combined add/cancel message, and returns a slot whose model
 * holds that union. GetSecurityInfo builds each item that message carries.
 */
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.Infrastructure;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Infrastructure;
using Weldalio.Serialization;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using static Weldalio.Api.Quotes.Protocols.GMS.GmsJsonDefine;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class RealtimeRules
    {
        public static SecuritiesParam GetRequestSecuritiesV4Rules(IEnumerable<Security> securities)
        {
            var rel = new SecuritiesParam();

            foreach (var security in securities)
            {
                if (security.Market.IsOneOfUsa())  //非港美股，先改为美股无法推送
                {
                    rel.SupportedSecurities.Add(security);
                    continue;
                }
                rel.UnSupportedSecurities.Add(security);
            }

            return rel;
        }
        public static QuoteFieldsParam GetRequestFieldsV4Rules(IEnumerable<QuoteField> fields)
        {
            var rel = new QuoteFieldsParam();

            foreach (var field in fields)
            {
                // A field is rejected only when IsBelongsToHQFinance is true; anything else counts
                // as supported.
                if (!field.IsBelongsToHQFinance())
                {
                    rel.SupportedFields.Add(field);
                    continue;
                }
                rel.UnSupportedFields.Add(field);
            }

            return rel;
        }

        public static QuoteFieldsParam GetRequestRealtimeExtFieldsV4Rules(IEnumerable<QuoteField> fields)
        {
            var rel = new QuoteFieldsParam();

            foreach (var field in fields)
            {
                // Only the LastExtSnapshot entry of DataFieldsSurported is read here, so just
                // FiftyTwoWeeksHighest, FiftyTwoWeeksLowest and amplitude pass; e.g. asking for
                // amplitude and latest yields Supported [amplitude] and UnSupported [latest].
                if (DataFieldsSurported[DataClassDefinition.LastExtSnapshot].Contains(field))
                {
                    rel.SupportedFields.Add(field);
                    continue;
                }
                rel.UnSupportedFields.Add(field);
            }

            return rel;
        }


        /// <summary>
        /// The new T is tested against each holder interface in turn, so a model that implements
        /// none of them comes back as a bare new T(); both inputs are copied into new lists, so
        /// later changes to the caller's sequences don't reach the model.
        /// </summary>
        public static T CreateRealtimeV4Model<T>(IEnumerable<Security> Securities, IEnumerable<QuoteField> fields)
            where T:class,new()
        {
            var model =new T();

            if(model is ISecuritiesHolder securityHolder)
            {
                securityHolder.Securities = Securities.ToList();
            }

            if (model is IFieldsHolder fieldsHolder)
            {
                fieldsHolder.Fields = fields.ToList();

                // Requesting ask_price_1 turns NeedOrderBook on; without ask_price_1 the model
                // keeps the value it was constructed with, so bid_price_1 alone does not set it
                // here.
                if (fields.Contains(QuoteFields.ask_price_1) && model is INeedOrderBook needOrderBook && needOrderBook.NeedOrderBook==false)
                {
                    needOrderBook.NeedOrderBook = true;  //必须等于true，此代码块不允许修改为相反值
                }

            }

            return model;
        }
        public static void ParseRealtimeData(DataPoolImpl impl, JsonElement datRootElement, IRealtimeMarketReplyData data)
        {
            var datClass = datRootElement.GetDataClass();
            // The reply must carry a QuoteData element; without it the error is logged and neither
            // the data pool nor data is touched.
            if (!datRootElement.TryGetProperty(GmsJsonDefine.QuoteData, out var datElement))
            {
                Logger.Error("ParseRealtimeData：loss the 'QuoteData' Element", true);
                return;
            }
            // dicGmsData maps each security key to its field dictionary; each entry goes to the
            // pool first and then, after calculator fields are added, to data.
            var dicGmsData = datElement.ParseRealtimeData();
            foreach (var item in dicGmsData)
            {
                // full_code is only overwritten when the server already sent it, replacing the raw
                // value with the dictionary key; it is never added when absent.
                if (item.Value.ContainsKey(QuoteFields.full_code))
                {
                    item.Value[QuoteFields.full_code] = item.Key;
                }

                impl.MergeDataTable(item.Key, item.Value, false);

                //添加数据函数计算投资（如果需要的话） eg: Gia,Gic,gvalue等等
                foreach (var field in (data.RequestModel as IFieldsHolder).Fields)
                {
                    // Values the server supplied take precedence; a calculator only fills
                    // requested fields that are missing, computing them from the security key.
                    if (item.Value.ContainsKey(field))
                        continue;
                    if (CalculatorCenter.IsCalclatorId(field))
                    {
                        var value = CalculatorCenter.Calc(field, item.Key);
                        item.Value[field] = value;
                    }
                }
            }

            // Both levels are rebuilt as new dictionaries keyed by Field, the shape that
            // data.Merge takes.
            data.Merge(dicGmsData.ToDictionary(kv => kv.Key, kv => (IDictionary<Field, object>)kv.Value.ToDictionary(f => (Field)f.Key, f => f.Value)));
        }
        /// <summary>
        /// 在修改订阅时，与服务器端已有订阅比较，向服务器发送新增及取消的订阅。
        /// <para>返回更新后的订阅数据。</para>
        /// </summary>
        public static DataSubscription ChangeSubscribeToServer(IDataSession dataSession, ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription,
            DataSubscription serverSubscribe)
        {
            var subscribe = subscribeOperation.CreateInstance() as IRealtimeMarketModel;
            // subSecurities is the union over every push job, so a security watched by several
            // jobs is sent once; a job whose model is not an ISecuritiesHolder, or has null
            // Securities, adds nothing.
            HashSet<Security> subSecurities = new HashSet<Security>();
            HashSet<Security> needOrderBookSecurities = new HashSet<Security>();
            foreach (var job in pushJobs)
            {
                if (job.Subscription.Subscribe is ISecuritiesHolder securityModel)
                {
                    if (securityModel.Securities != null)
                    {
                        subSecurities.UnionWith(securityModel.Securities);

                        if (securityModel is IFieldsHolder fieldsHolder && fieldsHolder.Fields != null)
                        {
                            // A security is flagged for the order book if any job watching it asks
                            // for bid_price_1 or ask_price_1; e.g. job A {S1, bid_price_1} and job
                            // B {S1, S2, latest} give needOrderBookSecurities {S1}.
                            if (fieldsHolder.Fields.Contains(QuoteFields.bid_price_1) || fieldsHolder.Fields.Contains(QuoteFields.ask_price_1))
                            {
                                needOrderBookSecurities.UnionWith(securityModel.Securities);
                            }
                        }
                    }
                }
            }
            // Defaults to PreMarket unless the changed subscription's model supplies a trade
            // class; that one trade class is applied to every add and cancel item below.
            var tradeClass = TradeClassDefinition.PreMarket;
            if (changedSubscription.Subscribe is ITradeClassHolder tradeClassHandler)
            {
                tradeClass = tradeClassHandler.TradeClass;
            }
            IEnumerable<Security> subCancelSecurities = null;
            IEnumerable<Security> addSubSecurities = new List<Security>();
            // With no server subscription, or one with no securities, subCancelSecurities stays
            // null and falls back to the full union, so every requested security is sent with Add
            // and nothing is cancelled.
            if (serverSubscribe != null)
            {
                if (serverSubscribe.Subscribe is ISecuritiesHolder serverholder)
                {
                    if (serverholder.Securities != null && serverholder.Securities.Any())
                    {
                        // subCancelSecurities is requested minus server and addSubSecurities is
                        // server minus requested; e.g. requested {A,B} and server {B,C} give {A}
                        // and {C}.
                        subCancelSecurities = subSecurities.Except(serverholder.Securities);
                        addSubSecurities = serverholder.Securities.Except(subSecurities);
                    }
                }
            }
            if (subCancelSecurities == null)
            {
                subCancelSecurities = subSecurities;
            }
            //取消无用的订阅
            var addCancelModel = new QuoteSubscribeSerializerModelV4();

            // Securities that are requested but missing on the server go out as Add items, each
            // with its order-book flag from needOrderBookSecurities.
            foreach (var item in subCancelSecurities)
            {
                bool needOrderBook = needOrderBookSecurities.Contains(item);
                addCancelModel.Items.Add(GetSecurityInfo(item, SuscribeMethodDefinition.Add, tradeClass,needOrderBook));
            }

            // Securities the server has but no job requests go out as Cancel items, always without
            // the order book.
            foreach(var delSecurity in addSubSecurities)
            {
                addCancelModel.Items.Add(GetSecurityInfo(delSecurity, SuscribeMethodDefinition.Cancel, tradeClass, false));
            }

            //更新服务端订阅（重定向）
            subscribe.Securities = subSecurities; //必须在这里赋值，后面有用
            // Nothing is sent when the requested set equals the server's; both kinds of change
            // travel in one message, and the slot is returned either way.
            if (addCancelModel.Items.Any())
            {
                CommonRules.SendSubscribeV4(dataSession,addCancelModel, ProtocolV4TagsDefines.HqBase, 51);
            }

            // The returned slot wraps a fresh model from CreateInstance, on which only Securities
            // is set here.
            return new DataSubscriptionSlot
            {
                Subscribe = (ISubscribe)subscribe,
            };
        }

        /// <summary>
        /// Builds one snapshot-class item for a security: Market comes from Market.Info.OldID, the
        /// group from CommonRules.GetSnapshotGroup, and ObjectKey joins the same market id, code,
        /// snapshot class and trade class, so an Add and a later Cancel for the same security and
        /// trade class carry the same key.
        /// </summary>
        public static NormalSubscribeSubModelV4 GetSecurityInfo(Security sec, string action,string tradeclass,bool isNeedOrderBook = false)
        {
            var snapshotObj = new SnapshotSecurityScribeMode
            {
                Market = sec.Market.Info.OldID.ToString(),
                Code = sec.Code.ToString(),
                DataClass = DataClassDefinition.Snapshot,
                TradeClass = tradeclass,
                NeedOrderBook = isNeedOrderBook,
            };

            var subscriModel = new NormalSubscribeSubModelV4
            {
                GroupName = CommonRules.GetSnapshotGroup(sec),
                Method = action,
                ObjectKey = GetObjectKey(sec, tradeclass),
                Obj = snapshotObj
            };

            return subscriModel;
        }

        /// <summary>
        /// 获取 "objkey" 数值，内部函数
        /// </summary>
        /// <param name="security"></param>
        /// <param name="tradeClass"></param>
        /// <returns></returns>
        private static string GetObjectKey(Security security, string tradeClass)
        {
            //格式：交易所编码:股票代码:数据类型:交易时间类型
            return $"{security.Market.Info.OldID}:{security.Code}:{DataClassDefinition.Snapshot}:{tradeClass}";
        }


        /// <summary>
        /// 字段声明
        /// </summary>
        public static Dictionary<string, List<QuoteField>> DataFieldsSurported { get; } = new Dictionary<string, List<QuoteField>>()
        {
            {TradeClassDefinition.PreMarket ,new List<QuoteField>{ QuoteFields.date_time, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.latest, QuoteFields.transaction_volume,
                                                                        QuoteFields.security_name, QuoteFields.rise_percentage ,QuoteFields.Change, QuoteFields.FiveDayTradingVolume } },
            {TradeClassDefinition.Intraday, new List<QuoteField>{ QuoteFields.date_time, QuoteFields.prev_close, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.latest,
                                                                        QuoteFields.volclass, QuoteFields.transaction_volume,QuoteFields.out_volume,QuoteFields.in_volume, QuoteFields.transaction_count,
                                                                        QuoteFields.transaction_amount,QuoteFields.latest_transaction_volume,
                                                                        QuoteFields.deal_average, QuoteFields.rise_percentage, QuoteFields.Change,
                                                                        QuoteFields.commission_ratio,QuoteFields.turnover_rate, QuoteFields.price_earnings_ttm,
                                                                        QuoteFields.price_to_earning_ratio_new, QuoteFields.static_price_earnings, QuoteFields.market_capitalization, QuoteFields.volume_ratio,
                                                                        QuoteFields.PBRatio,QuoteFields.LTSZ,QuoteFields.FiveDayTradingVolume,} },
            {TradeClassDefinition.PostMarket ,new List<QuoteField>{ QuoteFields.date_time, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.latest, QuoteFields.transaction_volume,
                                                                        QuoteFields.security_name, QuoteFields.rise_percentage ,QuoteFields.Change, QuoteFields.FiveDayTradingVolume } },
            {DataClassDefinition.LastExtSnapshot ,new List<QuoteField>{ QuoteFields.FiftyTwoWeeksHighest, QuoteFields.FiftyTwoWeeksLowest, QuoteFields.amplitude } }
        };

    }
    
}
