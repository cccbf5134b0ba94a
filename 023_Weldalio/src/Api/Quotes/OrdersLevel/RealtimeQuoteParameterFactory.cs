/*
 * Builds realtime quote parameter objects from a security or a security collection plus the
 * requested fields, storing the collections as passed.
 */
using System.Collections.Generic;
using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;

namespace Api.Quotes.OrdersLevel;

internal class RealtimeQuoteParameterFactory : IRealtimeParameterFactory
{
    #region IParamsFactory Members

    public IRealtimeQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields)
    {
        // A single security is wrapped in a new one-element list, so both overloads expose
        // Securities as a collection.
        return new RealtimeQuoteParameters()
        {
            Fields = fields,
            Securities = new List<Security>() { security }
        };
    }

    public IRealtimeQuoteParameters Create(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
    {
        return new RealtimeQuoteParameters()
        {
            Securities = securities,
            Fields = fields
        };
    }

    #endregion
}
