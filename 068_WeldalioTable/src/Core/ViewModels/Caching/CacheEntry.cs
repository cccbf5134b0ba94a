using System;
using Weldalio.Table.Core.ViewModels.Data;

namespace Weldalio.Table.Core.ViewModels.Caching;

/// <summary>
/// 缓存条目
/// </summary>
internal class CacheEntry
{
    /// <summary>
    /// 缓存的数据
    /// </summary>
    public RowData? Data { get; set; }

    /// <summary>
    /// 缓存时间
    /// </summary>
    public DateTime CacheTime { get; set; }

    /// <summary>
    /// 最后访问时间
    /// </summary>
    public DateTime LastAccessTime { get; set; }

    /// <summary>
    /// 访问次数
    /// </summary>
    public int AccessCount { get; set; }
}
