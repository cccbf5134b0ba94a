/*
 * Reads and writes quote field values for one security. GetFieldObjects collects the requested
 * QuoteField list into a dictionary keyed by Field, or by a Field subtype T in its generic form,
 * and takes an optional dictionary argument that defaults to null. GetValue returns a single field
 * as an object and GetDoubleValue returns it as a double. MergeDataTable takes a field dictionary
 * back for a security, with isPush flagging whether the data came from a push.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders
{
    public interface IDataPoolProvider
    {
        Dictionary<Field, Object> GetFieldObjects(Security security, List<QuoteField> fields, IDictionary<Field, object> dic = null);

        Dictionary<T, object> GetFieldObjects<T>(Security security, List<QuoteField> fields, IDictionary<T, object> dic= null) where T : Field;

        object GetValue(Security security, QuoteField field);

        double GetDoubleValue(Security security, QuoteField field);

        void MergeDataTable<T>(Security security, Dictionary<T, Object> data, bool isPush) where T : Field;

    }
}
