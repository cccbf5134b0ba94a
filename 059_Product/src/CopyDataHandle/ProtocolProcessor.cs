/*
 * Sends each CopyDataMessage to the batch handler registered for its message id, marks the message
 * processed and logs slow handling. The constructor creates the registry, and Register exposes it
 * so handlers can be added before messages arrive. ProcessAsync does the lookup and dispatch, and
 * any failure inside it comes back as false rather than as an exception.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;
using Product.Voyager.Trade.Legacy;

namespace CopyDataHandle
{
    internal class ProtocolProcessor
    {
        private readonly ProtocolRegistry _registry;
        private bool _disposed;

        /// <summary>
        /// 获取协议处理器注册表。
        /// </summary>
        public ProtocolRegistry Register
        {
            get { return _registry; }
        }

        /// <summary>
        /// The logger is resolved once, when the instance is created; if the context or interface
        /// is absent, every later log call is skipped through the null-conditional operator.
        /// </summary>
        ILogger _logger = WeldalioContextHelper.WeldalioContext?.GetInterface<ILogger>();

        /// <summary>
        /// 初始化协议处理器。
        /// </summary>
        public ProtocolProcessor()
        {
            _registry = new ProtocolRegistry();
        }

        /// <summary>
        /// 处理接收到的协议，并分发给对应的处理器
        /// </summary>
        /// <param name="context">协议缓冲区数据</param>
        /// <returns>处理是否成功</returns>
        public async Task<bool> ProcessAsync(CopyDataMessage context)
        {
            try
            {
                var handler = _registry.GetRegistration(context.CopyDataMessgeId);
                // An unregistered id returns false without calling any handler, and the message is
                // not marked processed.
                if (handler == null)
                {
                    _logger?.Error("context.CopyDataMessgeId need handler!");
                    return false;
                }

                await handler.ProcessBatchAsync(context);
                // Reached only when the handler completes without throwing, so a failed batch is
                // never marked.
                context.MarkAsProcessed();
                var durationMs = context.GetProcessingDurationMs();
                // The threshold is strict: 250 ms is logged, exactly 200 ms is not.
                if (durationMs > 200)
                {
                    _logger?.Info($"TradeMessageId:{context.CopyDataMessgeId} HandleDurationMs:{durationMs} MessageProtocolName:{context.ProtocalName}");
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger?.Error("ProtocolProcessor.ProcessAsync error:" + ex.Message);
                return false;
            }
        }
    }
}
