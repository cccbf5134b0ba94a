/*
 * Queues CopyDataMessage objects into a bounded channel of 1000 and hands them to a
 * ProtocolProcessor from one background loop that the constructor starts. The shared instance
 * comes from Current through a Lazy that uses the parameterless constructor. PushMessageToProccess
 * enqueues without waiting, the loop waits at most 200 ms per message before taking the next, and
 * Dispose completes the writer so the loop ends.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Operations;
using System;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk;
using System.Threading.Channels;

namespace Product.Voyager.Trade.Legacy
{
    /// <summary>
    /// 表示交易复制数据接收器。
    /// </summary>
    internal class TradeCopyDataReceiver : IDisposable
    {
        #region Fields

        /// <summary>
        /// 日志记录器
        /// </summary>
        private ILogger? _logger = WeldalioContextHelper.WeldalioContext?.GetInterface<ILogger>();

        /// <summary>
        /// Lazy with no factory calls the public parameterless constructor on first access to
        /// Current, which also starts the processing loop.
        /// </summary>
        private static readonly Lazy<TradeCopyDataReceiver> _tradeReceiver = new();

        /// <summary>
        /// 协议处理器
        /// </summary>
        private CopyDataHandle.ProtocolProcessor _protocolProcessor = new CopyDataHandle.ProtocolProcessor();

        /// <summary>
        /// 消息通道
        /// 🚀 将消息添加到队列是同步的，但处理是异步的。这就是为什么我们使用Channel而不是简单的List或队列。
        /// </summary>
        private readonly Channel<CopyDataMessage> _messageChannel;

        /// <summary>
        /// 消息写入器
        /// </summary>
        private readonly ChannelWriter<CopyDataMessage> _messageWriter;

        /// <summary>
        /// 消息读取器
        /// </summary>
        private readonly ChannelReader<CopyDataMessage> _messageReader;

        /// <summary>
        /// 后台处理任务
        /// </summary>
        private readonly Task _processingTask;

        /// <summary>
        /// 是否已释放资源
        /// </summary>
        private bool _disposed = false;

        #endregion

        #region Properties

        public static TradeCopyDataReceiver Current => _tradeReceiver.Value;

        public Product.Voyager.Trade.TradeProtocol.TradeInterfaces.ICurrentPage? CurrentPage { get; set; }

        public nint MainWindowHandle { get; set; }

        /// <summary>
        /// 获取当前队列中的消息数量
        /// </summary>
        public int QueueLength
        {
            get
            {
                // Reports 0 when the reader cannot count.
                return _messageChannel.Reader.CanCount ? _messageChannel.Reader.Count : 0;
            }
        }

        /// <summary>
        /// 获取已接收消息总数
        /// </summary>
        public long TotalMessagesReceived { get; private set; } = 0;

        /// <summary>
        /// 获取已接收数据总量（字节）
        /// </summary>
        public long TotalBytesReceived { get; private set; } = 0;

        public CopyDataHandle.ProtocolProcessor ProtocolProcessor => _protocolProcessor;


        #endregion

        #region Constructor

        /// <summary>
        /// 创建复制数据接收器的新实例
        /// </summary>
        public TradeCopyDataReceiver()
        {
            // 创建一个有界通道，容量为1000条消息，队列满时阻塞操作
            var options = new BoundedChannelOptions(1000)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = true
            };

            // SingleWriter and SingleReader are promises to the channel: only one thread at a time
            // may call PushMessageToProccess, and only the loop below may read.
            _messageChannel = Channel.CreateBounded<CopyDataMessage>(options);
            _messageWriter = _messageChannel.Writer;
            _messageReader = _messageChannel.Reader;

            // The reader is assigned above before the loop starts, so the loop never sees a null
            // reader.
            _processingTask = StartMessageProcessingAsync();
        }

        #endregion

        #region Public_Methods

        internal void PushMessageToProccess(CopyDataMessage copyDataMessage)
        {
            // When 1000 messages are pending, the write waits inside the discarded task instead of
            // blocking the caller; after Dispose, the message is not queued.
            _ = _messageWriter.WriteAsync(copyDataMessage);
        }

        /// <summary>
        /// 启动后台消息处理任务。没有消息时异步等待，不占用线程。
        /// </summary>
        private async Task StartMessageProcessingAsync()
        {
            // net48's channel reader has no ReadAllAsync: wait for a message, then take it.
            while (await _messageReader.WaitToReadAsync().ConfigureAwait(false))
            {
                // A failed TryRead just goes back to waiting.
                if (!_messageReader.TryRead(out var message))
                {
                    continue;
                }
                // A message taken after Dispose is dropped instead of processed.
                if (_disposed)
                {
                    break; // 退出循环
                }

                try
                {
                    // 🔥 尝试处理 / 如果超时则超时
                    var task = _protocolProcessor.ProcessAsync(message);
                    // If ProcessAsync takes 500 ms, the loop moves on at 200 ms while that task
                    // keeps running, so several messages can be in process at once.
                    var timeoutTask = Task.Delay(200, CancellationToken.None);
                    // WhenAny does not rethrow a fault from task, so the catch below sees only
                    // exceptions thrown before ProcessAsync returns its task.
                    _ = await Task.WhenAny(task, timeoutTask).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger?.Error($"Error processing message: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// 释放资源实现（快速停靠）
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing.
            if (_disposed) return;

            // The flag is set before Complete, so the loop drops any message it dequeues from now
            // on and stops once WaitToReadAsync returns false.
            _disposed = true;

            // 完成写入以通知消费者停止
            _messageWriter?.Complete();
        }

        #endregion
    }
}
