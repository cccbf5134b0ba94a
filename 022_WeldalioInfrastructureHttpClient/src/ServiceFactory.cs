/*
 * Holds one process-wide service collection and the provider built from it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Weldalio.Infrastructure.HttpClients
{
    /// <summary>
    /// 服务提供者
    /// </summary>
    internal static class ServiceFactory
    {
        /// <summary>
        /// 服务
        /// </summary>
        public static readonly ServiceCollection Services = new ServiceCollection();

        /// <summary>
        /// 服务提供者
        /// </summary>
        public static ServiceProvider Provider { get; private set; }

        /// <summary>
        /// 设置服务提供者
        /// </summary>
        /// <param name="services"></param>
        public static IServiceCollection SetServiceProvider(this IServiceCollection services)
        {
            // Only the first call builds Provider. Later calls return the collection unchanged, so
            // services registered after that point never reach Provider.
            if (Provider == null)
            {
                Provider = services.BuildServiceProvider();
            }

            return services;
        }
    }
}
