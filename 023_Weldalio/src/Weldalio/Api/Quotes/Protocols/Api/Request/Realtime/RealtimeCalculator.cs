/*
 * Writes calculated field values into realtime reply data. For every requested field that
 * CalculatorCenter reports as calculable, it computes a value per requested security and stores it
 * in that security's field map, overwriting any value already there. Securities missing from the
 * reply are skipped. A null Data map is logged and nothing is written.
 */
using J = Weldalio.Core.Protocols;
using C = Weldalio.Core;
using D = Weldalio.Core.Interfaces.Dto;
using I = Weldalio.Core.Interfaces.Model;
using R = Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime
{
    class RealtimeCalculator : IRealtimeCalculator
    { 
        public void Do(I.IRealtimeQuoteParameters parameters, R.IRealtimeReplyData replyData)
        {
            if (replyData.Data == null)
            {
                J.Logger.Error("RealtimeCalculator:the realtime data is empty");
                return;
            }

            foreach (var field in parameters.Fields)
            {
                if (CalculatorCenter.IsCalclatorId(field))
                {
                    foreach (var security in parameters.Securities)
                    {
                        // Only securities the reply already holds get a calculated value; no entry
                        // is created for the others.
                        if (replyData.Data.TryGetValue(security, out var fieldValues))
                        {
                            var value = CalculatorCenter.Calc(field, security);
                            fieldValues[field] = value;
                        }
                    }
                }
            }
        }
    }

}
