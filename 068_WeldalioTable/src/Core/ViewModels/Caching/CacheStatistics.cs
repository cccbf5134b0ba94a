namespace Weldalio.Table.Core.ViewModels.Caching;

/// <summary>
/// 缓存统计信息
/// </summary>
public class CacheStatistics
{
    /// <summary>
    /// 缓存的行数
    /// </summary>
    public int CachedRowCount { get; set; }

    /// <summary>
    /// 最大缓存大小
    /// </summary>
    public int MaxCacheSize { get; set; }

    /// <summary>
    /// 命中次数
    /// </summary>
    public long HitCount { get; set; }

    /// <summary>
    /// 未命中次数
    /// </summary>
    public long MissCount { get; set; }

    /// <summary>
    /// 总请求次数
    /// </summary>
    public long TotalRequests { get; set; }

    /// <summary>
    /// 命中率
    /// </summary>
    public double HitRatio { get; set; }

    /// <summary>
    /// 缓存使用率
    /// </summary>
    public double CacheUsageRatio => MaxCacheSize != 0 ? (double)CachedRowCount / MaxCacheSize : 0;

    /// <summary>
    /// 估算内存使用量（MB）
    /// </summary>
    public double MemoryUsageMB { get; set; }
}
