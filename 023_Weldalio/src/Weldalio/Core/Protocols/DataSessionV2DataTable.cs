/*
 * Closes the generic session over the version 2 request, response, subscription and push-job
 * types, and provides a helper that creates data tables and takes finished ones back.
 */
using System.Collections.Generic;
using System.Data;

namespace Weldalio.Core.Protocols
{
    public sealed class DataSessionV2 : DataSession<DataRequestV2, DataResponseV2, DataSubscriptionV2, DataPushJob>
    {
    }

    public static class DataSessionV2DataTable
    {
        private static Queue<DataTable> tables = new Queue<DataTable>();
        public static DataTable GetTable()
        {
            return new DataTable();
        }
        public static void CollectTable(DataTable table)
        {
            // Reset returns the table to its original state before it is queued.
            table.Reset();
            DataSessionV2DataTable.tables.Enqueue(table);
        }
    }
}
