/*
 * Computes option-block subscription changes for a data session and sends them to the server.
 * ChangeSubscribeToServer collects the securities wanted by all push jobs and diffs them against
 * the current server subscription. It builds add and cancel items and sends them in one V4 request
 * on the HqExt tag. Each item's object key is "market:code:subType". A failed request keeps the
 * previous server subscription. IsFilter and ParseData are pass-throughs.
 */
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.OptionBlock;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;


namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade
{
    internal class OptionBlockOperation : ISubscribeOperation
    {
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, System.Collections.Generic.List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            ISerializer instance = CreateInstance();
            // The cast depends on CreateInstance returning OptionBlockParametersV4, which
            // implements IOptionBlockParameters.
            var serverDataSubscription = instance as IOptionBlockParameters;
            var info = CommonParseHelper.GetSecuritiesToSubscribe(pushJobs, false);
            var toSubscribeSecurities = info.ToSubscribeSecurities;
            // Splits the wanted set into securities not yet on the server (added) and server
            // securities no longer wanted (removed).
            var changedInfo = CommonParseHelper.GetSecuritiesChangedInfo(serverSubscribe, toSubscribeSecurities);
            var protocol = new OptionBlockSubscribeSerializerV4();

            foreach (var sec in changedInfo.AddedSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Add));
            }

            foreach (var sec in changedInfo.RemovedSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Cancel));
            }

            // Stores the full wanted set, not only the changes, so the returned subscription
            // describes the target state that the next diff compares against.
            serverDataSubscription.Securities = toSubscribeSecurities;
            // When nothing was added or removed, no request is sent, but a new subscription with
            // the current set is still returned.
            if (protocol.Items.Any())
            {
                var response = await CommonParseHelper.SendSubscribeV4(dataSession, protocol, ProtocolV4TagsDefines.HqExt, ServiceTypeV4.OptionBlock);
                if (response == null || response.IsBad)
                {
                    ResponseHelpser.PrintResponseError(response, "CodeStatus Subscribe error");
                    // Returning the old server subscription leaves the server state as it was, so
                    // the next change computes the diff against it again.
                    return serverSubscribe;
                }
            }

            return new DataSubscriptionSlot
            {
                Subscribe = (ISubscribe)serverDataSubscription
            };
        }

        private ISerializer GetSecurityInfo(Security sec, string action)
        {
            // GroupName is empty for option-block items, and SubType comes from the default on
            // OptionSubscribeScribeMode, so the object key and the serialized sub_type carry the
            // same value.
            var obj = new OptionSubscribeScribeMode() { Market = sec.Market.OldIdOrNewMarket, Code = sec.Code.ToString() };
            var item = new NormalSubscribeSubSerializerV4
            {
                GroupName = string.Empty,
                Method = action,
                ObjectKey = GetObjectKey(sec, obj.SubType),
                Obj = obj
            };
            return item;
        }

        private string GetObjectKey(Security sec, string subType)
        {
            // Example: market id "1", code "600000" and the option-block sub type give "1:600000:"
            // followed by that sub type.
            return sec.Market.OldIdOrNewMarket + ":" + sec.Code + ":" + subType;
        }

        public ISerializer CreateInstance()
        {
            return new OptionBlockParametersV4();
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
