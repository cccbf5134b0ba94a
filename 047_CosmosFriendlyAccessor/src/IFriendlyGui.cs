/*
 * Declares a single FillData operation overloaded per data shape: the realtime and historical maps
 * returned by IFriendlyData, plain objects, nested lists, dictionaries and ADO.NET tables.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Cosmos.FriendlyAccessor
{
    public interface IFriendlyGui
    {
        void FillData(IDictionary<FieldId, object> realtimeData);
        void FillData(IDictionary<DateTimeOffset, IDictionary<FieldId, object>> historicalData);
        /// <summary>
        /// Arguments whose static type matches no more specific overload bind here.
        /// </summary>
        void FillData(object obj);
        void FillData(IList<object> objects);
        void FillData(IList<IList<object>> objectMatrix);
        void FillData(IList<IList<IList<object>>> objectBody);
        void FillData(IDictionary<object, object> dictionary);
        void FillData(IList<IDictionary<object, object>> dictionaries);
        void FillData(DataTable dataTable);
        void FillData(DataSet dataSet);
    }
}
