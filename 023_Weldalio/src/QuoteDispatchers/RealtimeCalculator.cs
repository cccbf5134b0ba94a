/*
 * Writes computed field values into a realtime reply. For each requested field that
 * CalculatorCenter treats as a calculator id, it computes the value for each requested security
 * already in the reply and stores it in that security's field map.
 */
namespace QuoteDispatchers
{
    using App.Text;
    using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Dto;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Reponse;
    using Weldalio.Core.Protocols;
    using System.Collections.Generic;

    internal class RealtimeCalculator : IRealtimeCalculator, ICalculatorHandler<IRealtimeQuoteParameters, IRealtimeReplyData>
    {
        public void Do(IRealtimeQuoteParameters parameters, IRealtimeReplyData replyData)
        {
            if(replyData.Data == null)
            {
                Logger.Error(StringTable.GetString776(), true);
                return;
            }

            foreach (var f in parameters.Fields)
            {
                if (CalculatorCenter.IsCalclatorId(f))
                {
                    foreach (var s in parameters.Securities)
                    {
                        IDictionary<QuoteField, object> fieldsDic;
                        // Securities absent from the reply are skipped rather than added.
                        if (replyData.Data.TryGetValue(s, out fieldsDic))
                        {
                            var tobecalc = CalculatorCenter.Calc(f, s);

                            // The indexer replaces any value the reply already held for this
                            // field.
                            fieldsDic[f] = tobecalc;    // addOrUpdate
                        }
                    }
                }
            }
        }
    }
}
