/*
 * Turns the comparison table's per-cell rectangles and data into a snapshot on the calling thread,
 * then draws it into a CellVisual through a LatestRenderRequestSlot. Request builds a
 * ComparisonCellSnapshot list with brushes, font size and alignment resolved up front, stamps it
 * with a new version and enqueues it. RenderAsync, the slot's render callback, builds a frozen
 * DrawingGroup from the snapshot and commits it on the view's dispatcher only if that version is
 * still current. Every snapshot and every call to InvalidatePendingRenderingForImmediateDraw
 * raises the shared _version, so older snapshots are dropped as stale. Timings and counts go to
 * OptimizedRenderMetrics throughout.
 */
using Weldalio.Table.Core.OptimizedRendering;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.ComparisonTable
{
    /// <summary>
    /// Per-cell drawing data resolved when the snapshot is made, so drawing needs no cell data
    /// objects; Rect is used as given both for the background and for placing the text.
    /// </summary>
    internal sealed class ComparisonCellSnapshot
    {
        public Rect Rect { get; init; }
        public string? Text { get; init; }
        public Brush? Foreground { get; init; }
        public Brush? Background { get; init; }
        public double FontSize { get; init; }
        public TextAlignment TextAlignment { get; init; }
    }

    internal static class FrozenComparisonDrawingBuilder
    {
        /// <summary>
        /// Draws each cell's background and then its text, in list order, so later cells paint over
        /// earlier ones where their rectangles overlap.
        /// </summary>
        public static DrawingGroup Build(ComparisonRenderSnapshot snapshot)
        {
            var group = new DrawingGroup();
            using (var context = group.Open())
            {
                foreach (var item in snapshot.Cells)
                {
                    if (item.Background != null && item.Rect.Width > 0 && item.Rect.Height > 0)
                    {
                        context.DrawRectangle(item.Background, null, item.Rect);
                    }

                    // A cell with empty text keeps its background but gets no text, while a zero
                    // or negative width or height skips both.
                    if (string.IsNullOrEmpty(item.Text) || item.Rect.Width <= 0 || item.Rect.Height <= 0)
                    {
                        continue;
                    }

                    var formatted = TableHelper.GetFormattedText(
                        item.Text,
                        item.Foreground ?? Brushes.Transparent,
                        item.FontSize);
                    formatted.TextAlignment = item.TextAlignment;
                    formatted.Trimming = TextTrimming.CharacterEllipsis;
                    // Width and height bounds make the text wrap inside the cell, and text that
                    // does not fit is trimmed with an ellipsis.
                    formatted.MaxTextWidth = Math.Max(0, item.Rect.Width);
                    formatted.MaxTextHeight = Math.Max(0, item.Rect.Height);
                    // Centres text vertically: for Rect.Y 10, height 30 and text height 18, y is
                    // 10 + 6 = 16; when the text is taller than the cell the offset clamps to 0
                    // and the text starts at the top.
                    double y = item.Rect.Y + Math.Max(0, (item.Rect.Height - formatted.Height) / 2);
                    context.DrawText(formatted, new Point(item.Rect.X, y));
                }
            }

            // A frozen drawing is read-only and can be used on the dispatcher thread, whichever
            // thread built it.
            if (group.CanFreeze) group.Freeze();
            return group;
        }
    }

    internal sealed class OptimizedComparisonRenderer : IDisposable
    {
        private readonly ComparisonTableView _view;
        private readonly CellVisual _visual;
        private readonly LatestRenderRequestSlot<ComparisonRenderSnapshot> _slot;
        private readonly OptimizedRenderMetrics _metrics = new();
        /// <summary>
        /// Shared version counter: each snapshot and each invalidation raises it, and RenderAsync
        /// commits only a snapshot whose version still equals it.
        /// </summary>
        private int _version;
        private bool _disposed;

        public OptimizedRenderMetricsSnapshot Metrics => _metrics.CreateSnapshot();
        public bool IsIdle => _slot.IsIdle;

        public OptimizedComparisonRenderer(ComparisonTableView view, CellVisual visual, TimeSpan interval)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view));
            _visual = visual ?? throw new ArgumentNullException(nameof(visual));
            // RenderAsync becomes the slot's render callback, and the metric methods are passed in
            // as counters for replacements, cancellations and task outcomes.
            _slot = new LatestRenderRequestSlot<ComparisonRenderSnapshot>(
                interval,
                RenderAsync,
                _metrics.AddPendingReplacement,
                _metrics.AddRunningCancellationRequest,
                _metrics.AddCanceledTask,
                _metrics.AddCompletedTask);
        }

        /// <summary>
        /// Raises the version before clearing the slot, so a render that already passed its
        /// cancellation check still fails the version check on the dispatcher and cannot commit
        /// after this call.
        /// </summary>
        public void InvalidatePendingRenderingForImmediateDraw()
        {
            if (_disposed) return;
            Interlocked.Increment(ref _version);
            _slot.ClearPendingAndCancelRunning();
        }

        public void Request(List<List<Rect>> cellInfo, List<List<IComparisonTableCellData>> cellDatas, double width, double height, bool isNeedClip)
        {
            if (_disposed) return;
            // Snapshot time is recorded even when CreateSnapshot returns null, but only non-null
            // snapshots count as requests and are enqueued.
            var stopwatch = Stopwatch.StartNew();
            var snapshot = CreateSnapshot(cellInfo, cellDatas, width, height, isNeedClip);
            stopwatch.Stop();
            _metrics.AddSnapshot(stopwatch.Elapsed);
            if (snapshot == null) return;
            _metrics.AddRequest();
            _slot.Enqueue(snapshot);
        }

        /// <summary>
        /// Returns null only when either list is null; otherwise it returns a snapshot, possibly
        /// with no cells, and this still raises _version, which makes earlier snapshots stale.
        /// </summary>
        private ComparisonRenderSnapshot? CreateSnapshot(List<List<Rect>> cellInfo, List<List<IComparisonTableCellData>> cellDatas, double width, double height, bool isNeedClip)
        {
            if (cellInfo == null || cellDatas == null) return null;

            var brushCache = new OptimizedFrozenBrushCache();
            var cells = new List<ComparisonCellSnapshot>();
            // Rows and columns run to the shorter of the two lists, so lists of different shapes
            // drop the extra entries and do not throw.
            for (int y = 0; y < cellDatas.Count && y < cellInfo.Count; y++)
            {
                if (cellDatas[y] == null || cellInfo[y] == null) continue;
                for (int x = 0; x < cellDatas[y].Count && x < cellInfo[y].Count; x++)
                {
                    var data = cellDatas[y][x];
                    var rect = cellInfo[y][x];
                    // Clipping tests only the left and top edges, so a cell that runs partly past
                    // width or height is kept, and only cells starting beyond them are skipped.
                    if (data == null || (isNeedClip && (rect.Left > width || rect.Top > height))) continue;

                    var metaData = data.GetMetaData();
                    var foregroundKey = metaData.GetAttribute<string>(CellProperties.ForegroundKey);
                    var fontSize = metaData.GetAttribute<double>(CellProperties.FontSize);
                    // Empty foreground keys fall back to BrushKeys.C2, and font sizes of zero or
                    // less fall back to 14; any alignment other than Left or Right, such as
                    // Stretch, maps to centred text.
                    cells.Add(new ComparisonCellSnapshot
                    {
                        Rect = rect,
                        Text = metaData.Value?.ToString(),
                        Foreground = CloneFrozenBrush(string.IsNullOrEmpty(foregroundKey) ? BrushKeys.C2 : foregroundKey!, brushCache),
                        Background = CloneFrozenBackground(data, brushCache),
                        FontSize = fontSize > 0 ? fontSize : 14,
                        TextAlignment = metaData.HorizontalAlignment switch
                        {
                            System.Windows.HorizontalAlignment.Left => TextAlignment.Left,
                            System.Windows.HorizontalAlignment.Right => TextAlignment.Right,
                            _ => TextAlignment.Center
                        }
                    });
                }
            }

            return new ComparisonRenderSnapshot(Interlocked.Increment(ref _version), _visual, cells);
        }

        /// <summary>
        /// Only the DataRise and DataFall animation keys give a cell a background; any other key
        /// leaves it null, so Build draws no rectangle for that cell.
        /// </summary>
        private static Brush? CloneFrozenBackground(IComparisonTableCellData data, OptimizedFrozenBrushCache brushCache)
        {
            if (data.AnimationBrushKey == BrushKeys.DataRise)
            {
                return CloneFrozenBrush(BrushKeys.DataRise, brushCache);
            }

            if (data.AnimationBrushKey == BrushKeys.DataFall)
            {
                return CloneFrozenBrush(BrushKeys.DataFall, brushCache);
            }

            return null;
        }

        private static Brush CloneFrozenBrush(string brushKey, OptimizedFrozenBrushCache brushCache)
        {
            return brushCache.GetFrozenBrush(brushKey, BrushKeys.C2);
        }

        /// <summary>
        /// Builds the drawing on the thread the slot calls it from, then posts the commit to the
        /// view's dispatcher and awaits it.
        /// </summary>
        private async Task RenderAsync(ComparisonRenderSnapshot snapshot, CancellationToken token)
        {
            _metrics.AddStartedTask();

            var backgroundStopwatch = Stopwatch.StartNew();
            var drawing = FrozenComparisonDrawingBuilder.Build(snapshot);
            backgroundStopwatch.Stop();
            _metrics.AddBackground(backgroundStopwatch.Elapsed);

            // A cancellation at this point ends the task with OperationCanceledException and posts
            // no UI work.
            token.ThrowIfCancellationRequested();
            await _view.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Checked again on the UI thread because disposal, cancellation or a newer version
                // can arrive while the commit waits; for example, snapshot 5 arriving here after
                // Request made snapshot 6 is counted as stale and not drawn.
                if (_disposed || token.IsCancellationRequested || snapshot.Version != _version)
                {
                    _metrics.AddStaleResult();
                    return;
                }

                var commitStopwatch = Stopwatch.StartNew();
                // RenderOpen replaces the visual's entire previous content with this single
                // drawing.
                using (var drawingContext = snapshot.Visual.RenderOpen())
                {
                    drawingContext.DrawDrawing(drawing);
                }

                commitStopwatch.Stop();
                _metrics.AddUiCommit(commitStopwatch.Elapsed);
                _metrics.AddSubmittedColumns(1);
            }));
        }

        public void Dispose()
        {
            // Setting _disposed before disposing the slot makes Request and
            // InvalidatePendingRenderingForImmediateDraw return early, and queued commits then
            // drop their result.
            if (_disposed) return;
            _disposed = true;
            _slot.Dispose();
        }
    }
}
