/*
 * Holds one process-wide ExpiringPool of FormattedText objects keyed by
 * TextRenderResult.TextFormatCacheKey. It is built with a three-minute span and a limit of 16,000
 * entries. Clean and ClearAll pass straight to the pool. The count property feeds
 * RenderingDiagnostics snapshots.
 */
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Infrastructure.Utils;
using System;
using System.Collections.Concurrent;
using System.Windows.Media;

namespace Weldalio.Table.Core.Rendering.Engine.Pool
{
    public static class RenderingPool
    {
        internal const int TextFormattedTextCacheLimit = 16000;

        /// <summary>
        /// Static, so every table in the process shares these cached text objects.
        /// </summary>
        internal static ExpiringPool<TextRenderResult.TextFormatCacheKey, FormattedText>
            TextFormattedTextPool = new ExpiringPool<TextRenderResult.TextFormatCacheKey, FormattedText>(TimeSpan.FromMinutes(3), TextFormattedTextCacheLimit);

        public static void Clean()
        {
            TextFormattedTextPool.Cleanup();
        }

        public static void ClearAll()
        {
            TextFormattedTextPool.ClearCache();
        }
        
        internal static int TextFormattedTextCacheCount => TextFormattedTextPool.Count;
    }
}
