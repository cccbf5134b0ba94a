/*
 * Caches one strategy per request trigger in a shared static dictionary, creating it on first use
 * so later calls with the same trigger get the same instance. Timer triggers get a strategy that
 * checks the visible list, and every other trigger, listed or not, gets the always-request
 * default.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Table.Quotation.Internal.Data.Request
{
    /// <summary>
    /// 请求工厂类
    /// </summary>
    internal class RequestFactory
    {
        // 使用线程安全的池缓存策略实例
        private static IDictionary<RequestTrigger, IRequestStrategy> _strategyPool = new ConcurrentDictionary<RequestTrigger, IRequestStrategy>();

        /// <summary>
        /// 获取请求策略实例
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public static IRequestStrategy GetRequestStrategy(RequestTrigger trigger)
        {
            // 尝试从缓存中获取策略实例
            if (_strategyPool.TryGetValue(trigger, out var strategy))
            {
                return strategy;
            }

            // 创建新的策略实例并缓存
            strategy = CreateStrategy(trigger);
            // Assigning by indexer overwrites instead of throwing if another caller stored an
            // instance for this trigger in the meantime.
            _strategyPool[trigger] = strategy;

            return strategy;
        }

        // 根据触发类型创建对应的策略实例
        private static IRequestStrategy CreateStrategy(RequestTrigger trigger)
        {
            switch (trigger)
            {
                // 内部状态变更策略
                case RequestTrigger.StepChanged:
                    return new DefaultRequestStrategy();
                // 数据变更策略
                case RequestTrigger.PageChanged:
                    return new DefaultRequestStrategy();
                // 定时触发策略
                case RequestTrigger.TimerTrigger:
                    return new TimeTriggerStrategy();
                // 可见性变更策略
                case RequestTrigger.VisibleChanged:
                    return new DefaultRequestStrategy();
                // Any trigger value without its own case also falls back to always requesting.
                default:
                    return new DefaultRequestStrategy();
            }
        }
    }
}
