/*
 * Shared helpers for the V4 quote protocol: they split securities into supported and unsupported
 * groups, pick the snapshot group and trade class for a subscription, and send a serialized
 * subscribe request through a slot-based data session.
 */
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.Api.Realtime;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    static class CommonRules
    {
        /// <summary>
        /// Only US markets count as supported; every other security goes to UnSupportedSecurities,
        /// and an empty input returns a param with nothing added.
        /// </summary>
        internal static SecuritiesParam GetRequestSecuritiesV4Rules(IEnumerable<Security> securities)
        {
            SecuritiesParam supportSecuritiesParam = new SecuritiesParam();
            foreach (var security in securities)
            {
                if (security.Market.IsOneOfUsa())
                {
                    supportSecuritiesParam.SupportedSecurities.Add(security);
                }
                else
                {
                    supportSecuritiesParam.UnSupportedSecurities.Add(security);
                }
            }

            return supportSecuritiesParam;
        }

        /// <summary>
        /// US markets map to the "UUS" group; every other market gets an empty group name.
        /// </summary>
        public static string GetSnapshotGroup(Security security)
        {
            if (security.Market.IsOneOfUsa())
            {
                return "UUS";
            }
            return string.Empty;
        }


        /// <summary>
        /// Subscriptions that do not implement ITradeClassHolder fall back to intraday.
        /// </summary>
        public static string GetTradeClass(this ISubscribe subscribe)
        {
            //默认盘中行情
            var tradeClass = Protocols.Api.Define.TradeClassDefinition.Intraday;
            var tradeClassModel = subscribe as Weldalio.Core.Interfaces.Model.ITradeClassHolder;
            if (tradeClassModel != null)
            {
                tradeClass = tradeClassModel.TradeClass;
            }
            return tradeClass;
        }

        public static void SendSubscribeV4(this IDataSession dataSession, QuoteSubscribeSerializerModelV4 protocol, string tagKey, ushort serverType)
        {
            // Only a DataSessionSlot can send; for any other session type the method does nothing.
            if (dataSession is DataSessionSlot dataSessionSlot)
            {
                var request = new RequestInfo();
                request.RequestString = WeldalioSerialization.ToSerializer(protocol);
                request.RequestType = ProtocolType.SubscribeWeldalioQuoteV1;
                // serverType travels in ExtraParams under the RequestID key, and tagKey becomes
                // the request key.
                request.ExtraParams = new Dictionary<string, object> { { ProtocolDefine.RequestID, serverType } };
                request.Key = tagKey;
                // The request is started without awaiting it, so this method returns before it
                // completes.
                dataSessionSlot.RequestDataAsync(request);
            }
        }
    }
    /// <summary>
    /// Maps string keys to parsed subscription data and adds no members of its own.
    /// </summary>
    class SubscribeDataBaseDic : Dictionary<string, ISubscribeDataBase>
    {

    }
}
