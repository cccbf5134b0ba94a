/*
 * Manages realtime quote subscriptions for V4 sessions. ChangeSubscribeToServer gathers wanted and
 * book-needing securities from push jobs and diffs them against the server subscription. It also
 * re-adds securities whose book need changed, and sends add and cancel items with a trade class.
 * The book set is remembered per session tag in a static dictionary, and only after a successful
 * request. ParseData fills in calculated quote fields missing from pushed data. IsFilter returns
 * true for snapshot share keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.DataModel.Business;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;


namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    internal class SubscribeRealtimeV4Operation : ISubscribeRealtimeV4Operation
    {
        #region Property

        /// <summary>
        /// Static, so shared by all instances; keyed by session tag, and it holds the book-needing
        /// securities last sent successfully for that session.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HashSet<Security>> _bookedSecuritiesDic = new ConcurrentDictionary<string, HashSet<Security>>();

        #endregion


        #region Public Method
        public ISerializer CreateInstance()
        {
            // Resolved from DataCenterService; ChangeSubscribeToServer casts the result to
            // IRealtimeQuoteParameters.
            return DataCenterService.Current.Resolve<IRealtimeSubscribeParametersV4>();
        }

        private string GetSubscribeTradeClass(Security security, string tradeClass)
        {
            // Example: All on a non-US market becomes Intraday, All on a US market stays All, and
            // any other class is returned unchanged.
            if (TradeClassDefinition.All.Equals(tradeClass) && !security.Market.IsOneOfUsa())
            {
                tradeClass = TradeClassDefinition.Intraday;
            }

            return tradeClass;
        }
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var serverDataSubscription = CreateInstance() as IRealtimeQuoteParameters;
            var info = CommonParseHelper.GetSecuritiesToSubscribe(pushJobs, true);
            var toSubscribeSecurities = info.ToSubscribeSecurities;
            var needBookSecurities = info.BookSecurities;

            // PreMarket is used unless the changed subscription carries its own trade class.
            var tradeClass = TradeClassDefinition.PreMarket;
            if (changedSubscription.Subscribe is ITradeClassHolder model)
            {
                tradeClass = model.TradeClass;
            }

            var changedInfo = CommonParseHelper.GetSecuritiesChangedInfo(serverSubscribe, toSubscribeSecurities);
            var protocol = new QuoteSubscribeSerializerV4();

            var addedSecurities = new HashSet<Security>(changedInfo.AddedSecurities);
            // Example: booked {A,B}, now needing book {B,C}, wanted {A,B,C}. C is added because it
            // newly needs book. A is re-added, without book, because it no longer needs book but
            // is still wanted. On a session's first call every book-needing security is added.
            if (_bookedSecuritiesDic.TryGetValue(dataSession.TagString, out var BookedSecurities))
            {
                addedSecurities.UnionWith(needBookSecurities.Except(BookedSecurities));
                addedSecurities.UnionWith(BookedSecurities.Except(needBookSecurities).Where(sec => toSubscribeSecurities.Contains(sec)));
            }
            else
            {
                addedSecurities.UnionWith(needBookSecurities);
            }
            foreach (var sec in addedSecurities)
            {
                // The book flag is decided per security, so re-added securities get the current
                // need.
                var isNeedBook = needBookSecurities.Contains(sec);

                protocol.Items.Add(RealtimeParseHelper.GetSecurityInfo(sec, SuscribeMethodDefinition.Add, GetSubscribeTradeClass(sec, tradeClass), isNeedBook));
            }

            foreach (var sec in changedInfo.RemovedSecurities)
            {
                // Cancels never request book data.
                protocol.Items.Add(RealtimeParseHelper.GetSecurityInfo(sec, SuscribeMethodDefinition.Cancel, GetSubscribeTradeClass(sec, tradeClass), false));
            }

            serverDataSubscription.Securities = toSubscribeSecurities;
            if (protocol.Items.Any())
            {
                var response = await CommonParseHelper.SendSubscribeV4(dataSession, protocol, ProtocolV4TagsDefines.HqSubscribe, ServiceTypeV4.Realtime);
                if (response == null || response.IsBad)
                {
                    ResponseHelpser.PrintResponseError(response, "Realtime Subscribe error");
                    // On failure the previous subscription is returned and the booked set for the
                    // session is left unchanged.
                    return serverSubscribe;
                }
                // Updated only after a successful send; when no items are sent the stored set
                // keeps its earlier value.
                _bookedSecuritiesDic[dataSession.TagString] = needBookSecurities;
            }

            return new DataSubscriptionSlot
            {
                Subscribe = (ISubscribe)serverDataSubscription
            };
        }

        private static void CalcData(Security security, IDictionary<QuoteField, object> securityData, List<QuoteField> fields)
        {
            foreach (var c in fields)
            {
                // Values already present are never overwritten, and only fields that
                // CalculatorCenter recognises are computed from the security.
                if (!securityData.ContainsKey(c))
                {
                    if (CalculatorCenter.IsCalclatorId(c))
                    {
                        var value = CalculatorCenter.Calc(c, security);
                        securityData[c] = value;
                    }
                }
            }
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // True when any share key starts with the snapshot class prefix; every other key
            // returns false.
            if (key.ShareKeys.Any(a => a.StartsWith(DataClassDefinition.Snapshot)))
            {
                //hqsnap logic
                return true;
            }
            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            if (prePaseData is RealtimeSubscribeData pushData)
            {
                var securityHolder = pushJob.Subscription.Subscribe as ISecuritiesHolder;
                var fieldHolder = pushJob.Subscription.Subscribe as IFieldsHolder;
                // Without securities and fields on the subscription, the pushed data is returned
                // as it came.
                if (securityHolder != null && securityHolder.Securities != null && fieldHolder?.Fields != null)
                {
                    // Fields are copied to a list once, not re-enumerated for each security.
                    var fields = fieldHolder.Fields.ToList();
                    foreach (var sec in securityHolder.Securities)
                    {
                        if (pushData.Data.TryGetValue(sec, out var securityData))
                        {
                            // Only securities present in the pushed data get calculated fields;
                            // others are skipped.
                            CalcData(sec, securityData, fields);
                        }
                    }
                }

                return pushData;
            }

            return prePaseData;
        }

        #endregion
    }

}
