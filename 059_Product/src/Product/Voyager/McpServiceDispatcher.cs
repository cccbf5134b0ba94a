/*
 * Wraps an Autofac container so callers can ask for a service by type and get false, instead of an
 * exception, when it cannot be resolved.
 */
using System;
using Autofac;
using Weldalio.Sdk;

namespace Product.Voyager
{
    /// <summary>
    /// MCP服务分派器实现
    /// 用于窗口/视图的依赖解析（Autofac实现）
    /// </summary>
    public class McpServiceDispatcher : IMcpServiceDispatcher
    {
        private readonly IContainer _container;

        public McpServiceDispatcher(IContainer container)
        {
            // A null container is rejected here, so TryResolve can use the field without checking
            // it.
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// 尝试从容器解析服务（使用Autofac原生API）
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <param name="service">解析出的服务实例</param>
        /// <returns>是否成功解析</returns>
        public bool TryResolve<T>(out T service) where T : class
        {
            // 直接使用Autofac原生API，无需反射
            return _container.TryResolve(out service);
        }
    }
}
