/*
 * Hands out frozen brushes, memoizing one per pair of primary and fallback resource keys so each
 * pair is cloned at most once per cache instance. On a miss, the clone factory is called, its
 * result is frozen when possible, and then it is stored so later calls get the same object. The
 * dictionary has no locking.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Table.Core.Rendering;

namespace Weldalio.Table.Core.OptimizedRendering;

/// <summary>
/// Creates immutable shared brush snapshots for the optimized background renderer.
/// </summary>
internal sealed class OptimizedFrozenBrushCache
{
    private readonly Func<string, string, Brush> _cloneFactory;
    private readonly Dictionary<BrushCacheKey, Brush> _brushes = new();

    public OptimizedFrozenBrushCache()
        : this(SafeWpfResource.CloneFrozenBrush)
    {
    }

    internal OptimizedFrozenBrushCache(Func<string, string, Brush> cloneFactory)
    {
        _cloneFactory = cloneFactory ?? throw new ArgumentNullException(nameof(cloneFactory));
    }

    /// <summary>
    /// Gets an immutable shared background brush for the requested WPF resource key.
    /// </summary>
    public Brush GetFrozenBrush(string brushKey, string fallbackBrushKey)
    {
        var key = new BrushCacheKey(brushKey, fallbackBrushKey);
        if (_brushes.TryGetValue(key, out var brush))
        {
            return brush;
        }

        brush = _cloneFactory(brushKey, fallbackBrushKey);
        // Freezing makes the shared brush read-only; a null result or one that cannot freeze is
        // cached unchanged.
        if (brush is not null && !brush.IsFrozen && brush.CanFreeze)
        {
            brush.Freeze();
        }

        // A null result is stored too, so that pair never calls the factory again.
        _brushes[key] = brush;
        return brush;
    }

    private readonly struct BrushCacheKey : IEquatable<BrushCacheKey>
    {
        private readonly string _brushKey;
        private readonly string _fallbackBrushKey;

        public BrushCacheKey(string brushKey, string fallbackBrushKey)
        {
            // Null keys become empty strings, so null and "" share one entry.
            _brushKey = brushKey ?? string.Empty;
            _fallbackBrushKey = fallbackBrushKey ?? string.Empty;
        }

        public bool Equals(BrushCacheKey other)
        {
            return string.Equals(_brushKey, other._brushKey, StringComparison.Ordinal) &&
                   string.Equals(_fallbackBrushKey, other._fallbackBrushKey, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is BrushCacheKey key && Equals(key);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the first hash by 397 makes swapped pairs such as (a, b) and (b, a)
                // usually hash differently.
                return ((_brushKey != null ? _brushKey.GetHashCode() : 0) * 397) ^
                       (_fallbackBrushKey != null ? _fallbackBrushKey.GetHashCode() : 0);
            }
        }
    }
}
