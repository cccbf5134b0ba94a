/*
 * Helpers for pushing per-security snapshot data to subscribed jobs. BuildSubscriptionContexts
 * works out, for one security, which data types are needed and the merged fields for each.
 * Realtime is always included; time series and tick data are added only when some job asks for
 * them. Transcode takes one transcoded result and routes it by data type to the jobs subscribed to
 * that security. It wraps the result in a type-specific payload and raises each job's pushed
 * event. The realtime path also fills in calculator fields before pushing.
 */
using Api.Quotes.OrdersLevel;
using Weldalio.Core.Protocols;
using Weldalio.SnapFlux;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Snapshots
{
    static class SubscriptionExtensions
    {
        public static List<SubscriptionContext> BuildSubscriptionContexts(this IReadOnlyList<DataPushJob> jobs, Weldalio.Core.Security security)
        {
            // The realtime context is always present and first in the list, with no fields
            // assigned here.
            List<SubscriptionContext> subscriptions = new List<SubscriptionContext> { new SubscriptionContext(DataType.RealTime) };

            foreach (var job in jobs)
            {
                // The trend and tick checks are independent, so one job whose subscription
                // implements both interfaces contributes to both contexts.
                Weldalio.Core.Interfaces.Model.ITrendQuotePamameters trendQuotePamameters = job.Subscription.Subscribe as Weldalio.Core.Interfaces.Model.ITrendQuotePamameters;
                if (trendQuotePamameters != null && trendQuotePamameters.Securities.Contains(security))
                {
                    // At most one context per data type exists; the first matching job's field
                    // list seeds it.
                    var ctx = subscriptions.FirstOrDefault(t => t.DataType == DataType.TimeSeries);
                    if (ctx == null)
                    {
                        ctx = new SubscriptionContext(DataType.TimeSeries) { Fields = trendQuotePamameters.Fields };
                        subscriptions.Add(ctx);
                    }
                    else
                    {
                        // Merge example: context {F1,F2} and job {F2,F3} give newFields {F3}, and
                        // the context becomes {F1,F2,F3}; with nothing new the array is left as
                        // is.
                        var newFields = trendQuotePamameters.Fields.Except(ctx.Fields).ToArray();
                        if (newFields.Any())
                        {
                            ctx.Fields = ctx.Fields.Union(newFields).ToArray();
                        }
                    }
                }
                Weldalio.Core.Interfaces.Model.ITickQuoteParameter tickQuoteParameter = job.Subscription.Subscribe as Weldalio.Core.Interfaces.Model.ITickQuoteParameter;
                if (tickQuoteParameter != null && tickQuoteParameter.Securities.Contains(security))
                {
                    // Same merge rule as the time series block, applied to tick fields.
                    var ctx = subscriptions.FirstOrDefault(t => t.DataType == DataType.TickData);
                    if (ctx == null)
                    {
                        ctx = new SubscriptionContext(DataType.TickData) { Fields = tickQuoteParameter.Fields };
                        subscriptions.Add(ctx);
                    }
                    else
                    {
                        var newFields = tickQuoteParameter.Fields.Except(ctx.Fields).ToArray();
                        if (newFields.Any())
                        {
                            ctx.Fields = ctx.Fields.Union(newFields).ToArray();
                        }
                    }
                }
            }
            return subscriptions;
        }
        public static void Transcode(this IReadOnlyList<DataPushJob> jobs, Weldalio.SnapFlux.Transcoding.TranscodeContext context)
        {
            if (context.DataType == DataType.RealTime)
            {
                PushRealtimeDataToClient(jobs, context);
            }
            else if (context.DataType == DataType.TickData)
            {
                PushTickDataToClient(jobs, context);
            }
            else if (context.DataType == DataType.TimeSeries)
            {
                PushTrendDataToClient(jobs, context);
            }
            else
            {
                // Any other data type is logged and nothing is pushed.
                Weldalio.Core.Protocols.Logger.Error(string.Format("推送的数据类型为未知:{0}", context.DataType), true);
            }
        }

        private static void PushTrendDataToClient(IReadOnlyList<DataPushJob> jobs, Weldalio.SnapFlux.Transcoding.TranscodeContext context)
        {
            // Only jobs with trend parameters that include this security receive the data.
            List<DataPushJob> endPoints = new List<DataPushJob>();
            foreach (var job in jobs)
            {
                Weldalio.Core.Interfaces.Model.ITrendQuotePamameters trendQuotePamameters = job.Subscription.Subscribe as Weldalio.Core.Interfaces.Model.ITrendQuotePamameters;
                if (trendQuotePamameters != null && trendQuotePamameters.Securities.Contains(context.Security))
                {
                    endPoints.Add(job);
                }
            }
            if (endPoints.Any())
            {
                Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.TrendSubScribeData pos = new Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.TrendSubScribeData();
                Dictionary<Weldalio.Core.QuoteField, object> transResult = context.TransResult as Dictionary<Weldalio.Core.QuoteField, object>;
                // The security's entry holds a single item: the transcoded dictionary for this
                // update.
                var securityPosArray = new Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(4);
                securityPosArray.Add(transResult);
                pos.Data[context.Security] = securityPosArray;
                // All matching jobs receive the same payload instance.
                endPoints.ForEach(p => p.RaisePushedEvent(pos));
            }
        }

        private static void PushTickDataToClient(IReadOnlyList<DataPushJob> jobs, Weldalio.SnapFlux.Transcoding.TranscodeContext context)
        {
            IEnumerable<Weldalio.Core.QuoteField> transFields = new List<Weldalio.Core.QuoteField>();
            List<DataPushJob> endPoints = new List<DataPushJob>();
            foreach (var task in jobs)
            {
                Weldalio.Core.Interfaces.Model.ITickQuoteParameter tickQuoteParameter = task.Subscription.Subscribe as Weldalio.Core.Interfaces.Model.ITickQuoteParameter;
                if (tickQuoteParameter != null && tickQuoteParameter.Securities.Contains(context.Security))
                {
                    transFields = transFields.Union(tickQuoteParameter.Fields);
                    endPoints.Add(task);
                }
            }
            // Unlike the trend path, tick data is skipped when there is no transcoded result.
            if (context.TransResult != null && endPoints.Any())
            {
                Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.TickSubScribeData pos = new Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.TickSubScribeData();
                Dictionary<Weldalio.Core.QuoteField, object> transResult = context.TransResult as Dictionary<Weldalio.Core.QuoteField, object>;
                var securityPosArray = new Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(4);
                securityPosArray.Add(transResult);
                pos.Data[context.Security] = securityPosArray;
                endPoints.ForEach(p => p.RaisePushedEvent(pos));
            }
        }

        private static void PushRealtimeDataToClient(IReadOnlyList<DataPushJob> jobs, Weldalio.SnapFlux.Transcoding.TranscodeContext context)
        {
            // Builds the union of requested fields over matching jobs, so each calculator field is
            // computed once even if several jobs ask for it.
            IEnumerable<Weldalio.Core.QuoteField> transFields = new List<Weldalio.Core.QuoteField>();
            List<DataPushJob> endPoints = new List<DataPushJob>();
            foreach (var task in jobs)
            {
                Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters realtimeParameter = task.Subscription.Subscribe as Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters;
                if (realtimeParameter != null && realtimeParameter.Securities.Contains(context.Security))
                {
                    transFields = transFields.Union(realtimeParameter.Fields);
                    endPoints.Add(task);
                }
            }
            if (endPoints.Any())
            {
                // This is the context's own dictionary, so the calculator values written below
                // also land in context.TransResult.
                Dictionary<Weldalio.Core.Field, object> transResult = context.TransResult as Dictionary<Weldalio.Core.Field, object>;

                foreach (Weldalio.Core.QuoteField field in transFields)
                {
                    // Only calculator ids are computed here; other fields keep whatever the
                    // transcoder already put in the dictionary.
                    if (Weldalio.Core.CalculatorCenter.IsCalclatorId(field))
                    {
                        object fieldValue = Weldalio.Core.CalculatorCenter.Calc(field, context.Security);
                        transResult[field] = fieldValue;
                    }
                }
                // Re-keys the result by QuoteField into a new dictionary, leaving the context's
                // dictionary separate from the pushed payload.
                var currentTransResult = transResult.ToDictionary(e => e.Key as Weldalio.Core.QuoteField, e => e.Value);
                QuoteDataStore pos = new QuoteDataStore();
                pos.Data[context.Security] = currentTransResult;
                // Every matching job gets the full dictionary, not just the fields it subscribed
                // to.
                endPoints.ForEach(p => p.RaisePushedEvent(pos));
            }
        }
    }
}
