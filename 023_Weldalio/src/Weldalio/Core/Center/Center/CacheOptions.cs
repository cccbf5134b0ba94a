using Microsoft.Extensions.Caching.Memory;

namespace Weldalio.Core.Center.Center
{
    /// <summary>
    /// A cache's settings: the options its memory cache is made with, and how long an entry lives
    /// (ExpireSeconds plus a random 0 to MaxExpireSeed-1 seconds).
    /// </summary>
    public class CacheOptions<T> where T : new()
    {
        public T Caches { get; set; } = new T();

        public int ExpireSeconds { get; set; }

        public int MaxExpireSeed { get; set; }
    }

    /// <summary>
    /// The data pool's settings: its entries live 60 to 69 seconds.
    /// </summary>
    public static class ConfigurationManager
    {
        public static CacheOptions<MemoryCacheOptions> CacheOptions { get; } = new CacheOptions<MemoryCacheOptions>
        {
            ExpireSeconds = 60,
            MaxExpireSeed = 10,
        };
    }
}
