/*
 * Counts rendering work: formatted texts created, optimized drawing groups and their submits,
 * DrawText calls and brush uses. Counting runs only while at least one scope from
 * EnableForCurrentProcess is still undisposed. The Add methods carry [Conditional("DEBUG")], so
 * callers compiled without DEBUG drop those calls entirely. CreateSnapshot copies the counters
 * together with the live FormattedText cache size from RenderingPool. Reset zeroes the counters
 * only.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Weldalio.Table.Core.Rendering.Engine.Pool;

namespace Weldalio.Table.Core.Rendering
{
    internal static class RenderingDiagnostics
    {
        /// <summary>
        /// Number of open scopes; any value above zero turns counting on, so scopes from several
        /// callers can overlap.
        /// </summary>
        private static int _enabledScopeCount;
        private static long _formattedTextCreatedCount;
        private static long _optimizedDrawingGroupCreatedCount;
        private static long _optimizedDrawDrawingSubmitCount;
        private static long _drawingContextDrawTextCount;
        private static long _brushResourceUseCount;

        /// <summary>
        /// A volatile read, so a scope opened on another thread is seen without taking a lock.
        /// </summary>
        private static bool IsEnabled => Volatile.Read(ref _enabledScopeCount) > 0;

        /// <summary>
        /// Each call opens its own scope. Two calls followed by one Dispose leave the count at 1,
        /// so counting stays on.
        /// </summary>
        public static IDisposable EnableForCurrentProcess()
        {
            Interlocked.Increment(ref _enabledScopeCount);
            return new DiagnosticsScope();
        }

        public static RenderingDiagnosticsSnapshot CreateSnapshot()
        {
            // Interlocked.Read keeps each 64-bit value from tearing, even in a 32-bit process. The
            // counters are read one after another without a lock, so they can move between reads.
            return new RenderingDiagnosticsSnapshot(
                formattedTextCreatedCount: Interlocked.Read(ref _formattedTextCreatedCount),
                optimizedDrawingGroupCreatedCount: Interlocked.Read(ref _optimizedDrawingGroupCreatedCount),
                optimizedDrawDrawingSubmitCount: Interlocked.Read(ref _optimizedDrawDrawingSubmitCount),
                drawingContextDrawTextCount: Interlocked.Read(ref _drawingContextDrawTextCount),
                brushResourceUseCount: Interlocked.Read(ref _brushResourceUseCount),
                formattedTextCacheCount: RenderingPool.TextFormattedTextCacheCount);
        }

        /// <summary>
        /// Leaves the scope count alone, so open scopes go on counting from zero.
        /// </summary>
        public static void Reset()
        {
            Interlocked.Exchange(ref _formattedTextCreatedCount, 0);
            Interlocked.Exchange(ref _optimizedDrawingGroupCreatedCount, 0);
            Interlocked.Exchange(ref _optimizedDrawDrawingSubmitCount, 0);
            Interlocked.Exchange(ref _drawingContextDrawTextCount, 0);
            Interlocked.Exchange(ref _brushResourceUseCount, 0);
        }

        /// <summary>
        /// Calls to this method exist only in callers built with DEBUG, so other builds never
        /// count, even inside an open scope.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AddFormattedTextCreated()
        {
            if (IsEnabled)
            {
                Interlocked.Increment(ref _formattedTextCreatedCount);
            }
        }

        [Conditional("DEBUG")]
        public static void AddOptimizedDrawingGroupCreated()
        {
            if (IsEnabled)
            {
                Interlocked.Increment(ref _optimizedDrawingGroupCreatedCount);
            }
        }

        [Conditional("DEBUG")]
        public static void AddOptimizedDrawDrawingSubmit()
        {
            if (IsEnabled)
            {
                Interlocked.Increment(ref _optimizedDrawDrawingSubmitCount);
            }
        }

        [Conditional("DEBUG")]
        public static void AddDrawingContextDrawText()
        {
            if (IsEnabled)
            {
                Interlocked.Increment(ref _drawingContextDrawTextCount);
            }
        }

        [Conditional("DEBUG")]
        public static void AddBrushResourceUse()
        {
            if (IsEnabled)
            {
                Interlocked.Increment(ref _brushResourceUseCount);
            }
        }

        /// <summary>
        /// Handed out by EnableForCurrentProcess; disposing it closes that one scope.
        /// </summary>
        private sealed class DiagnosticsScope : IDisposable
        {
            private int _disposed;

            public void Dispose()
            {
                // Only the first Dispose decrements. Disposing the same scope twice therefore
                // can't close another caller's scope.
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                {
                    Interlocked.Decrement(ref _enabledScopeCount);
                }
            }
        }
    }

    /// <summary>
    /// Holds the counter values taken by CreateSnapshot; nothing changes it after construction.
    /// </summary>
    internal readonly struct RenderingDiagnosticsSnapshot
    {
        public RenderingDiagnosticsSnapshot(
            long formattedTextCreatedCount,
            long optimizedDrawingGroupCreatedCount,
            long optimizedDrawDrawingSubmitCount,
            long drawingContextDrawTextCount,
            long brushResourceUseCount,
            int formattedTextCacheCount)
        {
            FormattedTextCreatedCount = formattedTextCreatedCount;
            OptimizedDrawingGroupCreatedCount = optimizedDrawingGroupCreatedCount;
            OptimizedDrawDrawingSubmitCount = optimizedDrawDrawingSubmitCount;
            DrawingContextDrawTextCount = drawingContextDrawTextCount;
            BrushResourceUseCount = brushResourceUseCount;
            FormattedTextCacheCount = formattedTextCacheCount;
        }

        public long FormattedTextCreatedCount { get; }

        public long OptimizedDrawingGroupCreatedCount { get; }

        public long OptimizedDrawDrawingSubmitCount { get; }

        public long DrawingContextDrawTextCount { get; }

        public long BrushResourceUseCount { get; }

        public int FormattedTextCacheCount { get; }
    }
}
