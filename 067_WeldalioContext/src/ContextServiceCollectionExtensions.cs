/*
 * Registers DebounceService as the single shared IDebounceService instance and returns the same
 * collection so registration calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Weldalio.Context
{
    public static class ContextServiceCollectionExtensions
    {
        public static IServiceCollection AddContexts(this IServiceCollection services)
        {
            services.AddSingleton<IDebounceService, DebounceService>();

            return services;
        }
    }
}
