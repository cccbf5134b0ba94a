/*
 * Maps integer message ids to batch handlers in a concurrent dictionary, so registration and
 * lookup can run on different threads. ProtocolProcessor holds one instance and resolves each
 * message's handler through GetRegistration.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Product.Voyager.Trade.Legacy;

namespace CopyDataHandle
{
    internal class ProtocolRegistry
    {
        /// <summary>
        /// 协议处理器注册集合
        /// </summary>
        private readonly ConcurrentDictionary<int, IBatchProtocolHandler> _registrations = new ConcurrentDictionary<int,IBatchProtocolHandler>();

        /// <summary>
        /// 注册协议处理器
        /// </summary>
        public void RegisterProtocol(int messgeId, IBatchProtocolHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            // TryAdd keeps the first handler for an id; registering the same id again is silently
            // ignored, so replacing a handler needs Clear first.
            _registrations.TryAdd(messgeId, handler);
        }

        /// <summary>
        /// 获取协议处理器
        /// </summary>
        public IBatchProtocolHandler GetRegistration(int messageId)
        {
            // A missing id yields null rather than throwing, which ProcessAsync reports as an
            // unhandled message.
            if (!_registrations.TryGetValue(messageId, out var handler))
                return null;

            return handler;
        }



        /// <summary>
        /// 检查协议处理器是否已注册
        /// </summary>
        public bool IsRegistered(int messageId)
        {
            return _registrations.ContainsKey(messageId);
        }

        /// <summary>
        /// 清除所有已注册的协议处理器
        /// </summary>
        public void Clear()
        {
            // After clearing, every lookup returns null until handlers are registered again.
            _registrations.Clear();
        }
    }
}
