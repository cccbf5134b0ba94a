using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Sdk.ApmReport;

namespace Weldalio.Sdk.Apm
{
    /// <summary>
    /// Holds the widget APM records until they are handed to the performance monitor, so the
    /// caller (often on the UI thread, in a catch) never waits on the native post. Each record
    /// goes out as its JSON envelope through the monitor's old-data entry (module
    /// "weldalio_exception"), in the order it was added.
    /// </summary>
    internal class UploadStorageCenter
    {
        private readonly ConcurrentQueue<ApmStatisticInfo> _records = new ConcurrentQueue<ApmStatisticInfo>();
        private readonly object _uploadLock = new object();

        /// <summary>Stores the record and uploads the stored ones on the thread pool.</summary>
        public void AddRecord(ApmStatisticInfo record)
        {
            if (record == null)
            {
                return;
            }
            _records.Enqueue(record);
            Task.Run(UploadNow);
        }

        /// <summary>Uploads every stored record on the calling thread.</summary>
        public void UploadNow()
        {
            lock (_uploadLock)
            {
                while (_records.TryDequeue(out var record))
                {
                    PerformanceMonitor.PostFunctionErrorToApm(JsonSerializer.Serialize(record));
                }
            }
        }
    }
}
