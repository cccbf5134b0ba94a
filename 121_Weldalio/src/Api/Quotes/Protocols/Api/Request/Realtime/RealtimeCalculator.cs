/*
 * Adds calculated field values to realtime data that has already been fetched. For each requested
 * field that CalculatorCenter recognises as a calculator id, it computes a value for each
 * requested security and writes it into that security's row.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime
{
    internal class RealtimeCalculator : IRealtimeCalculator
    {
        public void Do(IRealtimeQuoteParameters parameters, IRealtimeReplyData replyData)
        {
            // Missing data is only logged, and nothing is computed.
            if (replyData.Data == null)
            {
                Logger.Error($"{nameof(RealtimeCalculator)}:the realtime data is empty");
                return;
            }

            foreach (var field in parameters.Fields)
            {
                if (CalculatorCenter.IsCalclatorId(field))
                {
                    foreach (Security sec in parameters.Securities)
                    {
                        // Securities with no row in the reply are skipped rather than given a new
                        // one.
                        if (replyData.Data.TryGetValue(sec, out var quotationItem))
                        {
                            object calcValue = CalculatorCenter.Calc(field, sec);
                            quotationItem[field] = calcValue;
                        }
                    }
                }
            }
        }
    }
}
