using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Parsing;
using App.Text;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Raw bytes are sent as Base64 without text encoding or compression, unlike the batched
        /// paths.
        /// </summary>
        static async Task PushC8BratenorAsync(DataCenter dataCenter, byte[] payloadBytes)
        {
            var payloadBase64 = Convert.ToBase64String(payloadBytes);
            var head = StringTable.CachedString1006();
            var middle = StringTable.CachedString1007();
            var body = StringTable.CachedString1008() + payloadBase64;
            await dataCenter.RequestDataV2Async(JoinAll(new string[] { head, middle, body }), null);
        }

        async static Task RequestAsync(DataCenter dataCenter, string subRequestText, bool enablePool)
        {
            // Interlocked gives each call a distinct key, so adding it to ErrorMessages cannot
            // collide with another concurrent call.
            int index = Interlocked.Increment(ref ActiveCount);

            byte[] data = null;
            lock (SyncLock)
            {
                // In pooled mode every call flushes whatever is buffered together with its own
                // text, instead of waiting for twenty entries.
                if (enablePool)
                {
                    foreach (var item in ErrorMessages)
                    {
                        PendingLog.Append(item.Value + StringTable.GetString434());
                    }
                    ErrorMessages.Clear();
                    PendingLog.Append(subRequestText);

                    // This is empty only when nothing was buffered and subRequestText is empty,
                    // and then nothing is sent.
                    if (PendingLog.Length == 0)
                    {
                        return;
                    }
                }
                else
                {
                    // Outside pooled mode, texts are held until twenty are pending. The
                    // twenty-first call sends all of them plus its own text, so one request
                    // carries 21 texts with a separator after each of the 20 buffered ones.
                    if (ErrorMessages.Count < 20)
                    {
                        ErrorMessages.Add(index, subRequestText);
                        return;
                    }
                    foreach (var item in ErrorMessages)
                    {
                        PendingLog.Append(item.Value + StringTable.GetString434());
                    }
                    ErrorMessages.Clear();
                    PendingLog.Append(subRequestText);
                }
                // The bytes are taken inside the lock, so this batch cannot pick up appends made
                // by other calls after this point.
                data = WeldalioHelper.GbkEncoding.GetBytes(PendingLog.ToString());
                PendingLog.Clear();
            }
            if (data == null)
            {
                return;
            }
            var compressData = CompressionUtil.DecompressBytes(data);
            var compressDataString = Convert.ToBase64String(compressData);
            var head = StringTable.CachedString1009();
            var middle = StringTable.CachedString1007();
            var body = StringTable.CachedString1008() + compressDataString;
            await dataCenter.RequestDataV2Async(JoinAll(new string[] { head, middle, body }), null);
        }

        static async Task PushBratenorC13Async(DataCenter dataCenter, string requestText)
        {
            // A single text is sent at once with no batching, using GBK like RequestAsync.
            var data = WeldalioHelper.GbkEncoding.GetBytes(requestText);
            if (data == null)
            {
                return;
            }
            var compressData = CompressionUtil.DecompressBytes(data);
            var compressDataString = Convert.ToBase64String(compressData);
            var head = StringTable.CachedString1010();
            var middle = StringTable.CachedString1007();
            var body = StringTable.CachedString1008() + compressDataString;
            await dataCenter.RequestDataV2Async(JoinAll(new string[] { head, middle, body }), null);
        }

        async static Task RequestHqLogAsync(DataCenter dataCenter, string subRequestText, bool enablePool)
        {
            byte[] data = null;
            // This mirrors RequestAsync but keeps its own lock and buffers, so log lines and
            // requests never mix in one batch.
            lock (ResultLock)
            {
                if (enablePool)
                {
                    foreach (var item in ResultLines)
                    {
                        ResultBuilder.Append(item + StringTable.GetString434());
                    }
                    ResultLines.Clear();
                    ResultBuilder.Append(subRequestText);

                    if (ResultBuilder.Length == 0)
                    {
                        return;
                    }
                }
                else
                {
                    if (ResultLines.Count < 20)
                    {
                        ResultLines.Add(subRequestText);
                        return;
                    }
                    foreach (var item in ResultLines)
                    {
                        ResultBuilder.Append(item + StringTable.GetString434());
                    }
                    ResultLines.Clear();
                    ResultBuilder.Append(subRequestText);
                }
                // This log path encodes as UTF-8, while the request path uses GBK.
                data = Encoding.UTF8.GetBytes(ResultBuilder.ToString());
                ResultBuilder.Clear();
            }
            if (data == null)
            {
                return;
            }
            var compressData = CompressionUtil.DecompressBytes(data);
            var compressDataString = Convert.ToBase64String(compressData);
            var head = StringTable.CachedString1011();
            var middle = StringTable.CachedString1007();
            var body = StringTable.CachedString1008() + compressDataString;
            await dataCenter.RequestDataV2Async(JoinAll(new string[] { head, middle, body }), null);
        }
    }
}
