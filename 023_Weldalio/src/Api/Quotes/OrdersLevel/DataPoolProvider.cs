/*
 * Adapts the static DataPool to the IDataPoolProvider interface, so callers can reach pooled quote
 * values through an object they can inject. Each member forwards its arguments unchanged and
 * returns DataPool's result. The class keeps no state of its own.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders;
using Weldalio.Core.Protocols;

namespace Api.Quotes.OrdersLevel;

internal class DataPoolProvider : IDataPoolProvider
{
    public double GetDoubleValue(Security security, QuoteField field)
    {
        return DataPool.GetDoubleValue(security, field);
    }

    /// <summary>
    /// The non-generic overload fixes the key type to Field by calling the generic DataPool method.
    /// A null dic is passed through as is.
    /// </summary>
    public Dictionary<Field, object> GetFieldObjects(Security security, List<QuoteField> fields, IDictionary<Field, object> dic = null)
    {
        return DataPool.GetFieldObjects<Field>(security, fields, dic);
    }

    public Dictionary<T, object> GetFieldObjects<T>(Security security, List<QuoteField> fields, IDictionary<T, object> dic = null) where T : Field
    {
        return DataPool.GetFieldObjects(security, fields, dic);
    }

    public object GetValue(Security security, QuoteField field)
    {
        return DataPool.GetValue(security, field);
    }

    public void MergeDataTable<T>(Security security, Dictionary<T, object> data, bool isPush) where T : Field
    {
        DataPool.MergeDataTable(security, data, isPush);
    }
}
