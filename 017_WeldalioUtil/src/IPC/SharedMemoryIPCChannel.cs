/*
 * Moves messages between processes through named shared-memory circular buffers, one for each
 * producer/consumer id pair. An outgoing request goes into a queue kept per consumer id. A
 * long-running SendLoop drains that queue and splits each request into MTU-sized nodes, each
 * starting with a raw IPCHeader. On the receiving side, ReadLoop joins the fragments back
 * together. Responses addressed to this process are matched by RequestID against the shared
 * ActiveRequests table to wake a waiting caller, and every other message is queued for
 * ReceiveWorkerLoop to pass to the callback. CreateSender must run before anything is sent to a
 * consumer, and ReleaseConnection stops the send loop before it disposes the buffers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using SharedMemory;

namespace Weldalio.Util.IPC
{
    public class SharedMemoryIPCChannel
    {
        /// <summary>
        /// Producer-side buffers, keyed first by producerId and then by consumerId. Send looks them
        /// up under CurrentProcessId, so a sender only finds its buffer if CreateSender was given
        /// this process's id as producerId.
        /// </summary>
        private static ConcurrentDictionary<int, ConcurrentDictionary<int, CircularBuffer>> _dicProducer =
            new ConcurrentDictionary<int, ConcurrentDictionary<int, CircularBuffer>>();
        /// <summary>
        /// Buffers opened by receivers, keyed the same way. ReadLoop keeps running only while its
        /// pair still has an entry here.
        /// </summary>
        private static ConcurrentDictionary<int, ConcurrentDictionary<int, CircularBuffer>> _dicConsumer =
            new ConcurrentDictionary<int, ConcurrentDictionary<int, CircularBuffer>>();
        private const int NODE_COUNT = 1024;
        private const int MTU = 4096;
        /// <summary>
        /// Each MTU-sized node holds one header plus at most MTU - HEADER_SIZE body bytes.
        /// </summary>
        private static readonly int HEADER_SIZE = Marshal.SizeOf(typeof(IPCHeader));

        /// <summary>
        /// Requests waiting for a reply, keyed by RequestID, so a reply can be routed back to the
        /// caller that sent it.
        /// </summary>
        private static ConcurrentDictionary<int, IPCDataRequest> ActiveRequests { get; } =
            new ConcurrentDictionary<int, IPCDataRequest>();

        /// <summary>
        /// Keyed by consumer id alone, so every producer sending to the same consumer id shares one
        /// queue and one SendLoop.
        /// </summary>
        private static ConcurrentDictionary<int, BlockingCollection<IPCDataRequest>> _dicSendQueues =
            new ConcurrentDictionary<int, BlockingCollection<IPCDataRequest>>();

        /// <summary>
        /// A single queue shared by every receiver in the process; all ReceiveWorkerLoop tasks take
        /// from it.
        /// </summary>
        private static BlockingCollection<MsgContent> _queneReceive = new BlockingCollection<MsgContent>();

        // Per-consumer exit events; Set() when SendLoop exits
        private static ConcurrentDictionary<int, ManualResetEventSlim> _sendLoopExitEvents =
            new ConcurrentDictionary<int, ManualResetEventSlim>();

        /// <summary>
        /// Serializes CreateSender and CreateReceiver so the check-then-add steps on the
        /// dictionaries do not interleave.
        /// </summary>
        private static object _lock = new object();
        private static readonly int CurrentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
        /// <summary>The largest byte array the runtime makes (.NET's Array.MaxLength).</summary>
        private const int ArrayMaxLength = 0x7FFFFFC7;
        static SharedMemoryIPCChannel()
        {
        }

        /// <summary>
        /// Creates the named buffer with NODE_COUNT nodes of MTU bytes each and stores it under the
        /// pair. The send queue and its loop are created only the first time a consumer id is seen,
        /// so a later call for the same consumer reuses the running loop.
        /// </summary>
        public static void CreateSender(int producerId, int consumerId)
        {
            lock (_lock)
            {
                // The name format must match the one built in CreateReceiver, or the two sides use
                // different buffers.
                var sharedMemory = new CircularBuffer($"SharedMemory-{producerId}-{consumerId}", NODE_COUNT, MTU);
                if (!_dicProducer.TryGetValue(producerId, out var dicBuffer))
                {
                    dicBuffer = new ConcurrentDictionary<int, CircularBuffer>();
                    _dicProducer[producerId] = dicBuffer;
                }
                dicBuffer[consumerId] = sharedMemory;
                if (!_dicSendQueues.ContainsKey(consumerId))
                {
                    _dicSendQueues[consumerId] = new BlockingCollection<IPCDataRequest>();
                    var exitEvent = new ManualResetEventSlim(false);
                    _sendLoopExitEvents[consumerId] = exitEvent;
                    int cid = consumerId;
                    // The exit event is set in finally, so ReleaseConnection's wait ends even when
                    // SendLoop returns early or fails.
                    Task.Factory.StartNew(() =>
                    {
                        try { SendLoop(cid); }
                        finally { exitEvent.Set(); }
                    }, TaskCreationOptions.LongRunning);
                }
            }
        }

        /// <summary>
        /// Attaches to the buffer by name without giving a size, then starts one callback worker
        /// and one reader for this pair.
        /// </summary>
        public static void CreateReceiver(int producerId, int consumerId, Func<MsgContent, Task> OnReceiver)
        {
            lock (_lock)
            {
                var sharedMemory = new CircularBuffer($"SharedMemory-{producerId}-{consumerId}");
                // 根据送者id拿数据
                if (!_dicConsumer.TryGetValue(producerId, out var dicBuffer))
                {
                    dicBuffer = new ConcurrentDictionary<int, CircularBuffer>();
                    _dicConsumer[producerId] = dicBuffer;
                }
                dicBuffer[consumerId] = sharedMemory;
                // Each call adds another worker on the shared receive queue. With several
                // receivers, any worker may take any message and run its own callback on it.
                _ = Task.Factory.StartNew(() => ReceiveWorkerLoop(OnReceiver), TaskCreationOptions.LongRunning);

                _ = Task.Factory.StartNew(() => ReadLoop(producerId, consumerId), TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// The request is registered before it is sent, so a fast reply cannot arrive before its
        /// ActiveRequests entry exists.
        /// </summary>
        public static async Task<IPCDataResponse> IPCRequestAsync(IPCDataRequest dataRequest)
        {
            AddActiveRequest(dataRequest);
            SendMessage(dataRequest);
            // A timeout only counts when no response was stored. A reply that lands just as the
            // wait expires goes to the else branch and is returned.
            if (!await dataRequest.ResponsedEvent.WaitAsync(dataRequest.TimeOut).ConfigureAwait(false) &&
                dataRequest.Status.Response == null)
            {
                LogHelper.Quote.LogWarn($"IPCRequestAsync timeout, DstPid={dataRequest.DstID} RequestID:{dataRequest.RequestID}, DataType:{dataRequest.DataType}");
                RemoveActiveRequest(dataRequest);
                // After a timeout the entry is removed, so a reply that arrives later is not
                // matched and goes to the receive queue instead.
                dataRequest.Status.Response = new IPCDataResponse { IsTimeOutResponse = true };
            }
            else
            {
                dataRequest.ResponsedEvent.Dispose();
            }
            return dataRequest.Status.Response;
        }

        /// <summary>
        /// Blocking twin of IPCRequestAsync, with the same registration, timeout and disposal
        /// rules.
        /// </summary>
        public static IPCDataResponse IPCRequest(IPCDataRequest dataRequest)
        {
            AddActiveRequest(dataRequest);
            SendMessage(dataRequest);
            if (!dataRequest.ResponsedEvent.Wait(dataRequest.TimeOut) && dataRequest.Status.Response == null)
            {
                LogHelper.Quote.LogWarn($"IPCRequest timeout, DstPid={dataRequest.DstID} RequestID:{dataRequest.RequestID}, DataType:{dataRequest.DataType}");
                RemoveActiveRequest(dataRequest);
                dataRequest.Status.Response = new IPCDataResponse { IsTimeOutResponse = true };
            }
            else
            {
                dataRequest.ResponsedEvent.Dispose();
            }
            return dataRequest.Status.Response;
        }

        /// <summary>
        /// Fire-and-forget: nothing is registered, so any reply reaches the receive callback.
        /// </summary>
        public static void IPCPost(IPCDataRequest dataRequest) => SendMessage(dataRequest);

        /// <summary>
        /// If CreateSender has not run for DstID, the request is dropped without notice, and a
        /// caller in IPCRequest then waits out its full timeout.
        /// </summary>
        private static void SendMessage(IPCDataRequest dataRequest)
        {
            if (_dicSendQueues.TryGetValue(dataRequest.DstID, out var sendQueue))
                sendQueue.Add(dataRequest);
        }

        /// <summary>
        /// Runs until CompleteAdding is called on the queue or an exception ends it. One MTU buffer
        /// is reused for every fragment of every request.
        /// </summary>
        private static void SendLoop(int consumerId)
        {
            if (!_dicSendQueues.TryGetValue(consumerId, out var sendQueue))
            {
                LogHelper.Quote.LogError($"ipcchannel: SendLoop can not find consumerId:{consumerId}");
                return;
            }
            byte[] sendBuffer = new byte[MTU];
            try
            {
                foreach (var dataRequest in sendQueue.GetConsumingEnumerable())
                {
                    Send(dataRequest, sendBuffer);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"SendLoop error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Splits the content into fragments. For example, contentLength = 2 * perSize + 1 gives
        /// fragments = 3, with bodies of perSize, perSize and 1 byte. Empty content still produces
        /// one header-only fragment, so the receiver gets a complete message.
        /// </summary>
        private static void Send(IPCDataRequest dataRequest, byte[] sendBuf)
        {
            int srcPid = CurrentProcessId;
            int dstPid = dataRequest.DstID;
            byte[] bodyArray = dataRequest.Content ?? Array.Empty<byte>();
            // The number of bytes sent comes from GetEffectiveContentLength, not from
            // Content.Length.
            int contentLength = dataRequest.GetEffectiveContentLength();
            if (!_dicProducer.TryGetValue(srcPid, out var dicBuffer) || !dicBuffer.TryGetValue(dstPid, out var buffer))
            {
                LogHelper.Quote.LogError($"ipcchannel: send can not find processid:{srcPid} dstid:{dstPid}");
                return;
            }
            int perSize = MTU - HEADER_SIZE;
            int fragments = (int)Math.Max(1, Math.Ceiling((double)contentLength / perSize));
            int copyOffset = 0;
            int dataType = (int)dataRequest.DataType;
            LogHelper.Quote.LogDebug($"ipc send RequestID:{dataRequest.RequestID} DstID:{dataRequest.DstID}");
            try
            {
                for (int i = 0; i < fragments; i++)
                {
                    // On the last fragment contentLength - copyOffset is the remainder, which is
                    // smaller than perSize.
                    int bodyLength = Math.Min(perSize, contentLength - copyOffset);
                    var header = new IPCHeader
                    {
                        BodyLength = bodyLength,
                        DataType = dataType,
                        SrcPID = srcPid,
                        DstPID = dstPid,
                        RequestID = dataRequest.RequestID,
                        TotalFragments = fragments,
                        FragmentIndex = i
                    };
                    WriteHeader(header, sendBuf, 0);
                    if (bodyLength > 0)
                        Buffer.BlockCopy(bodyArray, copyOffset, sendBuf, HEADER_SIZE, bodyLength);
                    // Write returns 0 when no node frees up within TimeOut. Each node carries the
                    // whole MTU-byte buffer, and the reader relies on BodyLength to know how many
                    // of those bytes are body.
                    while (buffer.Write(sendBuf, 0, dataRequest.TimeOut) == 0)
                    {
                        // Nothing sent yet: drop the whole message. Once fragments are out, the
                        // rest must follow so the reader does not join different messages.
                        if (i == 0)
                            throw new TimeoutException($"ipc write timeout RequestID:{dataRequest.RequestID} DstID:{dstPid}");
                        LogHelper.Quote.LogWarn($"ipc write timeout, retrying fragment {i} RequestID:{dataRequest.RequestID} DstID:{dstPid}");
                    }
                    // Advancing by perSize is correct for every fragment except the last, after
                    // which the loop ends.
                    copyOffset += perSize;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and never rethrown. A failure partway through leaves the
                // remaining fragments unsent.
                LogHelper.Quote.LogError("SharedMemoryIPCChannel.Send error:" + ex.ToString());
            }
            // Return pooled buffer after all fragments are sent
            if (dataRequest.IsPooled && dataRequest.Content != null)
            {
                System.Buffers.ArrayPool<byte>.Shared.Return(dataRequest.Content);
                dataRequest.Content = null;
            }
        }
        /// <summary>
        /// Runs on its own task, one per receiver pair. Messages whose DstPID is not this process
        /// are read and discarded.
        /// </summary>
        private static void ReadLoop(int producerId, int consumerId)
        {
            byte[] readBufer = new byte[MTU];
            try
            {
                // Ends once ReleaseConnection has taken the buffer away.
                while (_dicConsumer.TryGetValue(producerId, out var consumers) && consumers.ContainsKey(consumerId))
                {
                    // Read blocks until a full message arrives, and returns null on a malformed
                    // header or when its wait ends with no data.
                    var msgContent = Read(producerId, consumerId, readBufer);
                    if (msgContent != null)
                    {
                        // 处理响应
                        if (msgContent.Header.DstPID == CurrentProcessId)
                        {
                            LogHelper.Quote.LogDebug($"ipc receive RequestID:{msgContent.Header.RequestID} SrcID:{msgContent.Header.SrcPID}");
                            var dataResponse = new IPCDataResponse()
                            {
                                RequestID = msgContent.Header.RequestID,
                                Body = msgContent.Body
                            };
                            if (!dataResponse.IsPush) // 非推送的响应，通过请求ID取请求，并通知等待wait
                            {
                                // No entry is found when the request already timed out, when it
                                // was posted with IPCPost, or when the message is a new request
                                // from the other side. All of these fall through to the receive
                                // queue.
                                var request = FindActiveRequest(dataResponse);
                                if (request != null)
                                {
                                    // The entry is removed before the response is stored and the
                                    // event released, so a second message with the same RequestID
                                    // is not matched again.
                                    RemoveActiveRequest(request);
                                    request.Status.Response = dataResponse;
                                    dataResponse.Request = request;
                                    // The waiter may have timed out and disposed the event already.
                                    try { request.ResponsedEvent.Release(); }
                                    catch (ObjectDisposedException) { }
                                    // A matched response is handed only to its waiter and never
                                    // reaches the callback.
                                    continue;
                                }
                            }
                            // 推送和超时丢弃的响应，单独回调处理
                            AddReceiveQuene(msgContent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }
        private static void AddReceiveQuene(MsgContent msgContent)
        {
            _queneReceive.Add(msgContent);
        }

        /// <summary>
        /// Joins consecutive nodes into one message until a fragment with FragmentIndex + 1 ==
        /// TotalFragments arrives. On any error it returns null, and the bytes already gathered are
        /// discarded.
        /// </summary>
        private static MsgContent Read(int producerId, int consumerId, byte[] readBuf)
        {
            MsgContent msgContent = null;
            if (!_dicConsumer.TryGetValue(producerId, out var dicBuffer) || !dicBuffer.TryGetValue(consumerId, out var buffer))
            {
                LogHelper.Quote.LogError($"ipcchannel: read can not find {producerId} {consumerId}");
                return msgContent;
            }
            int packetIndex = 0;
            byte[] msgBodyBuf = null;
            // Read waits for up to int.MaxValue, effectively blocking until data arrives.
            while (buffer.Read(readBuf, 0, int.MaxValue) > 0)
            {
                var header = ReadHeader(readBuf);
                // Rejects bodies larger than a node can hold, invalid fragment counts, and totals
                // that would pass the largest allowed array size.
                if (header.BodyLength < 0 || header.BodyLength > MTU - HEADER_SIZE ||
                    header.TotalFragments < 1 || header.FragmentIndex < 0 ||
                    (long)packetIndex + header.BodyLength > ArrayMaxLength)
                {
                    LogHelper.Quote.LogError("ipc pack header error");
                    break;
                }
                // Sized from the first fragment. For example, a first body of perSize with
                // TotalFragments = 3 allocates 3 * perSize. Capping the count at NODE_COUNT bounds
                // how much a header can make it allocate up front.
                msgBodyBuf ??= new byte[header.BodyLength * Math.Min(header.TotalFragments, NODE_COUNT)];
                // Grows to at least what is needed and at least double the current size, capped at
                // ArrayMaxLength. The long casts keep the arithmetic from overflowing int.
                if (packetIndex + header.BodyLength > msgBodyBuf.Length)//不够长度时要扩充，否则拷贝会越界异常。
                    Array.Resize(ref msgBodyBuf, (int)Math.Min(Math.Max((long)packetIndex + header.BodyLength, (long)msgBodyBuf.Length * 2), ArrayMaxLength));
                Buffer.BlockCopy(readBuf, HEADER_SIZE, msgBodyBuf, packetIndex, header.BodyLength);
                packetIndex += header.BodyLength;
                if (header.TotalFragments == header.FragmentIndex + 1)
                    return new MsgContent()//对发送和接收的内容进行统一构造
                    {
                        Header = new MsgHeader()
                        {
                            SrcPID = header.SrcPID,
                            DstPID = header.DstPID,
                            BodyLength = packetIndex,
                            DataType = header.DataType,
                            RequestID = header.RequestID
                        },
                        Body = new ArraySegment<byte>(msgBodyBuf, 0, packetIndex)
                    };
                else if (header.TotalFragments <= header.FragmentIndex)
                {
                    LogHelper.Quote.LogError("ipc pack fragment error");
                    break;
                }
            }
            return msgContent;
        }
        /// <summary>
        /// Drains the shared receive queue one message at a time. An exception escaping
        /// ProcessMessage ends this worker.
        /// </summary>
        private static void ReceiveWorkerLoop(Func<MsgContent, Task> onReceiver)
        {
            try
            {
                foreach (var msgContent in _queneReceive.GetConsumingEnumerable())
                    ProcessMessage(onReceiver, msgContent);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("ReceiveWorkerLoop error: " + ex.ToString());
            }
        }

        /// <summary>
        /// RpcReq, RpcRsp and Callback messages run concurrently on the thread pool, so their order
        /// is not kept. Other types are handled inline in arrival order.
        /// </summary>
        private static void ProcessMessage(Func<MsgContent, Task> onReceiver, MsgContent msgContent)
        {
            int dataType = 0;
            try
            {
                var header = msgContent.Header;
                dataType = header.DataType;

                // rpc请求(7):  异步执行，避免长时间请求阻塞后续消息处理
                // rpc响应(8) / 回调(9): 不返回响应，直接处理
                if (dataType == (int)IPCDataType.RpcReq
                    || dataType == (int)IPCDataType.RpcRsp
                    || dataType == (int)IPCDataType.Callback)
                {
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            LogHelper.Quote.LogDebug($"Task.Run begin process msg, SrcID:{msgContent.Header.SrcPID} RequestID:{msgContent.Header.RequestID}");
                            if (onReceiver != null)
                                await onReceiver(msgContent);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Quote.LogError($"ProcessMessage rpc handler error: DataType={dataType}, {ex}");
                        }
                    });
                }
                else // event等: 同步执行，保证消息来了顺序处理，先入先出
                {
                    LogHelper.Quote.LogDebug($"Task.Run begin process msg, SrcID:{msgContent.Header.SrcPID} RequestID:{msgContent.Header.RequestID}");
                    // The returned Task is not awaited, so only the part of the handler that runs
                    // before its first await stays in order.
                    onReceiver?.Invoke(msgContent);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }
        /// <summary>
        /// Shuts down the pair in this order: stop the send loop, wait for it to finish, then
        /// dispose the producer buffer and then the consumer buffer. Removing the consumer entry
        /// makes ReadLoop leave its loop once its current Read returns.
        /// </summary>
        public static void ReleaseConnection(int producerId, int consumerId)
        {
            // 先停止 SendLoop（CompleteAdding 终结 foreach 迭代）
            if (_dicSendQueues.TryGetValue(consumerId, out var sendQueue))
            {
                // Because the queue is keyed by consumer id, this stops sending to that consumer
                // from every producer.
                try { sendQueue.CompleteAdding(); }
                catch (ObjectDisposedException) { }
                LogHelper.Quote.LogInfo($"_dicSendQueues remove consumerId:{consumerId}");
                _dicSendQueues.TryRemove(consumerId, out _);
            }

            // 等 SendLoop 真正退出
            if (_sendLoopExitEvents.TryRemove(consumerId, out var exitEvent))
            {
                // Waits at most 3000 ms. If SendLoop is still inside a Write, the buffers are
                // disposed anyway.
                exitEvent.Wait(3000);
                exitEvent.Dispose();
            }

            // SendLoop 已退出，安全释放 SharedMemory
            if (_dicProducer.TryGetValue(producerId, out var dicBuffer) &&
                dicBuffer.TryGetValue(consumerId, out var buffer))
            {
                buffer.Dispose();
                LogHelper.Quote.LogInfo($"_dicProducer remove consumerId:{consumerId}");
                dicBuffer.TryRemove(consumerId, out _);
            }

            if (_dicConsumer.TryGetValue(producerId, out var dicConsumeBuffer) &&
                dicConsumeBuffer.TryGetValue(consumerId, out var consumeBuffer))
            {
                consumeBuffer.Dispose();
                LogHelper.Quote.LogInfo($"_dicConsumer remove consumerId:{consumerId}");
                dicConsumeBuffer.TryRemove(consumerId, out _);
            }
        }
        #region MyRegion
        /// <summary>
        /// TryAdd ignores a duplicate RequestID, so the earlier request keeps the slot and the
        /// later one can only time out.
        /// </summary>
        private static void AddActiveRequest(IPCDataRequest request) => ActiveRequests.TryAdd(request.RequestID, request);
        private static void RemoveActiveRequest(IPCDataRequest request) => _ = ActiveRequests.TryRemove(request.RequestID, out var _);

        private static IPCDataRequest FindActiveRequest(IPCDataResponse response)
        {
            ActiveRequests.TryGetValue(response.RequestID, out var request);
            return request;
        }
        #endregion
        #region 协议封装IPCHeader
        /// <summary>
        /// Copies the header struct's in-memory bytes straight into the buffer at offset. Both
        /// processes must use the same IPCHeader layout, and offset + HEADER_SIZE must fit in the
        /// buffer.
        /// </summary>
        private static unsafe void WriteHeader(IPCHeader header, byte[] buffer, int offset)
        {
            fixed (byte* headerPtr = &buffer[offset])
            {
                *((IPCHeader*)headerPtr) = header;
            }
        }
        /// <summary>
        /// Reverses WriteHeader by reinterpreting the bytes at start_index as an IPCHeader. Nothing
        /// is validated here; Read checks the fields afterwards.
        /// </summary>
        private static unsafe IPCHeader ReadHeader(byte[] arr, int start_index = 0)
        {
            fixed (byte* headerPtr = &arr[start_index])
            {
                return *(IPCHeader*)headerPtr;
            }
        }
        #endregion
    }
}
