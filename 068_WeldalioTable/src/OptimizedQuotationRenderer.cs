/*
 * Batches per-column redraw requests for a quotation table and paints them in frames driven by a
 * repeating timer. RequestColumn queues one request per visual, and each tick, if no frame is
 * running, takes all queued work and runs a frame in three steps: snapshots on the view's
 * dispatcher, frozen drawings built on a pool thread, then the commit into each visual back on the
 * dispatcher. A generation counter lets invalidation discard frames in flight. Rise and fall
 * highlights use unfrozen brushes drawn on the UI thread and hidden by zeroing their opacity on
 * the next frame.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.OptimizedRendering;
using Weldalio.Table.Core.Rendering;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Threading;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table;

internal sealed class OptimizedQuotationRenderer : IDisposable
{
    private sealed class QuotationColumnRenderRequest
    {
        public QuotationColumnRenderRequest(int columnIndex, DisplayColumnData data, IDDtos header, ColumnVisual visual, double actualWidth, double actualHeight, double headerHeight, TableColumnInfo columnInfo, List<RowInfo> rowInfos)
        {
            ColumnIndex = columnIndex;
            Data = data;
            Header = header;
            Visual = visual;
            ActualWidth = actualWidth;
            ActualHeight = actualHeight;
            HeaderHeight = headerHeight;
            ColumnInfo = columnInfo;
            RowInfos = rowInfos;
        }

        public int ColumnIndex { get; }
        public DisplayColumnData Data { get; }
        public IDDtos Header { get; }
        public ColumnVisual Visual { get; }
        public double ActualWidth { get; }
        public double ActualHeight { get; }
        public double HeaderHeight { get; }
        public TableColumnInfo ColumnInfo { get; }
        public List<RowInfo> RowInfos { get; }
    }

    private readonly WeldalioTableView _view;
    private readonly System.Timers.Timer _renderTimer;
    private readonly object _lock = new();
    /// <summary>
    /// Keyed by visual, so a newer request for the same column replaces the older one before it is
    /// drawn and only the latest state is painted.
    /// </summary>
    private readonly Dictionary<ColumnVisual, QuotationColumnRenderRequest> _pendingRequests = new();
    /// <summary>
    /// Highlight brushes drawn by the last committed frame, which the next frame hides; guarded by
    /// _lock because the commit adds to it on the dispatcher while ticks read it from timer
    /// threads.
    /// </summary>
    private readonly List<Brush> _dynamicBackgroundBrushesToClear = new();
    private readonly QuotationDynamicBackgroundTracker _dynamicBackgroundTracker = new();
    private readonly OptimizedRenderMetrics _metrics = new();
    private int _lastDynamicSnapshotCellCountForTest;
    /// <summary>
    /// True from the moment a tick takes work until the frame's finally block, so at most one frame
    /// runs at a time.
    /// </summary>
    private bool _frameRunning;
    private bool _disposed;
    /// <summary>
    /// Advanced by InvalidatePendingRenderingForImmediateDraw; a frame captures it at start and
    /// drops its result if it has changed.
    /// </summary>
    private long _renderGeneration;

    public OptimizedQuotationRenderer(WeldalioTableView view, TimeSpan interval)
    {
        _view = view ?? throw new ArgumentNullException(nameof(view));
        // The interval is at least 1 ms because the timer rejects zero or negative values;
        // AutoReset makes it fire repeatedly, and Elapsed runs on a pool thread, not the UI
        // thread.
        _renderTimer = new System.Timers.Timer(Math.Max(1, interval.TotalMilliseconds)) { AutoReset = true };
        _renderTimer.Elapsed += RenderTimerElapsed;
        _renderTimer.Start();
    }

    public OptimizedRenderMetricsSnapshot Metrics => _metrics.CreateSnapshot();
    internal IReadOnlyList<Brush> DynamicBackgroundBrushesForTest
    {
        get
        {
            lock (_lock)
            {
                return _dynamicBackgroundBrushesToClear.ToArray();
            }
        }
    }
    internal int LastDynamicSnapshotCellCountForTest => _lastDynamicSnapshotCellCountForTest;
    internal bool LastDynamicTakeMatchedDisplayedExtraForTest => _dynamicBackgroundTracker.LastTakeMatchedDisplayedExtraForTest;
    /// <summary>
    /// Idle only when no frame runs, nothing is queued and no highlight brush waits to be hidden,
    /// so a frame that just drew highlights keeps this false until a later tick hides them.
    /// </summary>
    public bool IsIdle
    {
        get
        {
            lock (_lock)
            {
                return !_frameRunning && _pendingRequests.Count == 0 && _dynamicBackgroundBrushesToClear.Count == 0;
            }
        }
    }

    public void RequestColumn(int columnIndex, DisplayColumnData data, IDDtos iddtos, ColumnVisual visual, double actualWidth, double actualHeight, double headerHeight, TableColumnInfo columnInfo, List<RowInfo> rowInfos)
    {
        // Checked first to skip building the request cheaply, and again under the lock because
        // Dispose can run in between.
        if (_disposed || visual == null)
        {
            return;
        }

        var request = new QuotationColumnRenderRequest(columnIndex, data, iddtos, visual, actualWidth, actualHeight, headerHeight, columnInfo, rowInfos);
        lock (_lock)
        {
            if (_disposed)
            {
                return;
            }

            _metrics.AddRequest();
            if (_pendingRequests.ContainsKey(visual))
            {
                _metrics.AddPendingReplacement();
            }
            // Indexer assignment, so a duplicate visual overwrites its earlier request instead of
            // throwing.
            _pendingRequests[visual] = request;
        }
    }

    private void RenderTimerElapsed(object? sender, ElapsedEventArgs e)
    {
        // The task is not awaited; overlap with a running frame is handled by _frameRunning inside
        // RenderTickAsync.
        _ = RenderTickAsync();
    }

    internal Task RenderTickForTestAsync()
    {
        return RenderTickAsync();
    }

    /// <summary>
    /// Drops queued requests and pending highlight clears, and advances the generation so a running
    /// frame discards its work at its next generation check.
    /// </summary>
    internal void InvalidatePendingRenderingForImmediateDraw()
    {
        lock (_lock)
        {
            if (_disposed)
            {
                return;
            }

            _pendingRequests.Clear();
            _dynamicBackgroundBrushesToClear.Clear();
            _renderGeneration++;
        }
    }

    private Task RenderTickAsync()
    {
        QuotationColumnRenderRequest[] requests;
        Brush[] dynamicBackgroundBrushesToClear;
        long renderGeneration;
        lock (_lock)
        {
            if (_disposed)
            {
                return Task.CompletedTask;
            }

            _metrics.AddRenderTick();
            // A frame is still running, so work stays queued for a later tick; the skip is counted
            // only when there was work waiting.
            if (_frameRunning)
            {
                if (_pendingRequests.Count > 0 || _dynamicBackgroundBrushesToClear.Count > 0)
                {
                    _metrics.AddBusySkippedTick();
                }

                return Task.CompletedTask;
            }

            if (_pendingRequests.Count == 0 && _dynamicBackgroundBrushesToClear.Count == 0)
            {
                return Task.CompletedTask;
            }

            // Everything queued is taken in one swap, so requests arriving during the frame go to
            // the next one.
            requests = _pendingRequests.Values.ToArray();
            _pendingRequests.Clear();
            dynamicBackgroundBrushesToClear = _dynamicBackgroundBrushesToClear.ToArray();
            _dynamicBackgroundBrushesToClear.Clear();
            _frameRunning = true;
            renderGeneration = _renderGeneration;
            _metrics.AddStartedTask();
        }

        // Started outside the lock; the frame's finally block resets _frameRunning even on early
        // return or exception.
        return RenderFrameAsync(requests, dynamicBackgroundBrushesToClear, renderGeneration);
    }

    private async Task RenderFrameAsync(IReadOnlyList<QuotationColumnRenderRequest> requests, IReadOnlyList<Brush> dynamicBackgroundBrushesToClear, long renderGeneration)
    {
        var frameWatch = Stopwatch.StartNew();
        try
        {
            // Cell data is read on the view's dispatcher, and the highlight tracker is updated
            // here too, since CreateSnapshot calls it.
            var snapshots = await _view.Dispatcher.InvokeAsync(() =>
            {
                if (IsStaleGeneration(renderGeneration))
                {
                    _metrics.AddStaleResult();
                    return Array.Empty<QuotationRenderSnapshot>();
                }

                var snapshotWatch = Stopwatch.StartNew();
                var brushCache = new OptimizedFrozenBrushCache();
                var result = requests
                    .Select(request => CreateSnapshot(request, brushCache))
                    .Where(snapshot => snapshot != null)
                    .Cast<QuotationRenderSnapshot>()
                    .ToArray();
                // Counts highlighted cells in this frame's snapshots, for tests.
                _lastDynamicSnapshotCellCountForTest = result.Sum(snapshot => snapshot.Cells.Count(cell => cell.DynamicBackgroundKind != QuotationDynamicBackgroundKind.None));
                snapshotWatch.Stop();
                _metrics.AddSnapshot(snapshotWatch.Elapsed);
                return result;
            });

            // Empty snapshots still go on when brushes wait to be hidden: after a frame commits
            // highlights, the next tick with no requests runs a frame with no drawings whose only
            // effect is zeroing their opacity, so a highlight lasts about one timer interval.
            if (_disposed || (snapshots.Length == 0 && dynamicBackgroundBrushesToClear.Count == 0))
            {
                return;
            }

            var backgroundWatch = Stopwatch.StartNew();
            // Drawings are built off the UI thread from snapshots holding only values and cached
            // brushes, leaving the dispatcher free meanwhile.
            QuotationFrozenDrawingResult[] drawings = snapshots.Length == 0
                ? Array.Empty<QuotationFrozenDrawingResult>()
                : await Task.Run(() => snapshots
                    .Select(snapshot => new QuotationFrozenDrawingResult(snapshot.Visual, FrozenColumnDrawingBuilder.Build(snapshot), snapshot))
                    .ToArray());
            backgroundWatch.Stop();
            _metrics.AddBackground(backgroundWatch.Elapsed);
            if (_disposed)
            {
                return;
            }

            await _view.Dispatcher.InvokeAsync(() =>
            {
                // Second generation check, so an invalidation during the pool step throws these
                // drawings away.
                if (_disposed || IsStaleGeneration(renderGeneration))
                {
                    _metrics.AddStaleResult();
                    return;
                }

                var uiCommitWatch = Stopwatch.StartNew();
                // Older highlights are hidden before new ones are drawn, so only the latest
                // frame's highlights stay visible.
                ClearDynamicBackgroundBrushes(dynamicBackgroundBrushesToClear);
                var dynamicBackgroundBrushes = new List<Brush>();
                foreach (var result in drawings)
                {
                    // RenderOpen replaces the visual's whole content; highlights are drawn first
                    // so the frozen drawing's text lies on top of them.
                    using (var context = result.Visual.RenderOpen())
                    {
                        DrawDynamicBackgrounds(context, result.Snapshot, dynamicBackgroundBrushes);
                        context.DrawDrawing(result.Drawing);
                    }
                }
                lock (_lock)
                {
                    // These brushes become the ones the next frame hides.
                    _dynamicBackgroundBrushesToClear.AddRange(dynamicBackgroundBrushes);
                }
                uiCommitWatch.Stop();
                _metrics.AddUiCommit(uiCommitWatch.Elapsed);
                _metrics.AddSubmittedColumns(drawings.Length);
                _metrics.AddSubmittedFrame();
            });
        }
        finally
        {
            frameWatch.Stop();
            _metrics.AddFrameDuration(frameWatch.Elapsed);
            _metrics.AddCompletedTask();
            // Reset under the lock in finally so a failed or stale frame never blocks later ticks.
            lock (_lock)
            {
                _frameRunning = false;
            }
        }
    }

    private bool IsStaleGeneration(long renderGeneration)
    {
        lock (_lock)
        {
            return _disposed || renderGeneration != _renderGeneration;
        }
    }

    /// <summary>
    /// Returns null, which the caller filters out, when data, widths or rows are missing or the
    /// column index is out of range.
    /// </summary>
    private QuotationRenderSnapshot? CreateSnapshot(QuotationColumnRenderRequest request, OptimizedFrozenBrushCache brushCache)
    {
        var data = request.Data;
        var columnInfo = request.ColumnInfo;
        var rowInfos = request.RowInfos;
        if (data?.ListCellDataBase == null || columnInfo?.ListColumnWidthInfo == null || rowInfos == null)
        {
            return null;
        }

        if (request.ColumnIndex < 0 || request.ColumnIndex >= columnInfo.ListColumnWidthInfo.Count)
        {
            return null;
        }

        var columnInfo740 = columnInfo.ListColumnWidthInfo[request.ColumnIndex];
        // By default the clip covers the whole area below the header.
        var clip = new Rect(0, request.HeaderHeight, Math.Max(0, request.ActualWidth), Math.Max(0, request.ActualHeight - request.HeaderHeight));
        // A scrolling column after the frozen ones is clipped from the right edge of the last
        // frozen column so it does not paint over them: with the second frozen column at StartX
        // 40, width 60 and ActualWidth 500, the clip has x 100 and width 400.
        if (columnInfo.ForzenColumnCount > 0 && request.ColumnIndex >= columnInfo.ForzenColumnCount && columnInfo.ForzenColumnCount - 1 < columnInfo.ListColumnWidthInfo.Count)
        {
            var frozen = columnInfo.ListColumnWidthInfo[columnInfo.ForzenColumnCount - 1];
            double right = frozen.StartX + frozen.Width;
            clip = new Rect(right, request.HeaderHeight, Math.Max(0, request.ActualWidth - right), Math.Max(0, request.ActualHeight - request.HeaderHeight));
        }
        else if (columnInfo740.StartX < columnInfo.StartX || columnInfo740.StartX + columnInfo740.Width > columnInfo.EndX)
        {
            // Unfrozen columns partly outside the visible StartX..EndX range are clipped to that
            // range. The width passed is EndX - StartX, so the clip ends at EndX.
            clip = new Rect(columnInfo.StartX, request.HeaderHeight, Math.Max(0, columnInfo.EndX - columnInfo.StartX), Math.Max(0, request.ActualHeight - request.HeaderHeight));
        }

        // Rows beyond either list are ignored, so the loop runs to the shorter of the cell list
        // and the row list.
        var cells = new List<QuotationCellSnapshot>(Math.Min(data.ListCellDataBase.Count, rowInfos.Count));
        for (int row = 0; row < data.ListCellDataBase.Count && row < rowInfos.Count; row++)
        {
            var cell = data.ListCellDataBase[row];
            // Blank cells are skipped without calling the tracker, so they draw no highlight and
            // their tracker entry is left unchanged.
            if (cell == null || string.IsNullOrEmpty(cell.ShowText))
            {
                continue;
            }

            var rowInfo = rowInfos[row];
            // Yields a highlight kind only the first time a given Extra is seen for this cell.
            var dynamicBackgroundKind = _dynamicBackgroundTracker.Take(cell);

            // The background is inset 1 px at top and left; the text starts 5 px in and is 9 px
            // narrower, leaving 4 px on the right. With StartX 100 and Width 80: background x 101
            // width 79, text x 105 width 71.
            cells.Add(new QuotationCellSnapshot
            {
                Text = cell.ShowText,
                Foreground = CloneFrozenBrush(cell.ForegroundKey, brushCache),
                Background = CloneFrozenBackground(cell, dynamicBackgroundKind, brushCache),
                DynamicBackgroundKind = dynamicBackgroundKind,
                FontSize = cell.FontSize > 0 ? cell.FontSize : Weldalio.UI.Theme.Fonts.Normal,
                TextAlignment = cell.GetAlignment(request.Header) switch
                {
                    ColumnAlignment.Right => TextAlignment.Right,
                    ColumnAlignment.Center => TextAlignment.Center,
                    _ => TextAlignment.Left,
                },
                IsUnderline = cell.IsUnderline,
                BackgroundRect = new Rect(columnInfo740.StartX + 1, rowInfo.RowY + 1, Math.Max(0, columnInfo740.Width - 1), Math.Max(0, rowInfo.RowHeight - 1)),
                TextRect = new Rect(columnInfo740.StartX + 5, rowInfo.RowY + 1, Math.Max(0, columnInfo740.Width - 9), Math.Max(0, rowInfo.RowHeight - 1)),
            });
        }

        return new QuotationRenderSnapshot(request.Visual, clip, cells);
    }

    /// <summary>
    /// A highlighted cell gets no static background, since the highlight is drawn beneath the
    /// frozen drawing and would be covered by it; otherwise only the first background key is used.
    /// </summary>
    private static Brush? CloneFrozenBackground(CellDataBase cell, QuotationDynamicBackgroundKind dynamicBackgroundKind, OptimizedFrozenBrushCache brushCache)
    {
        if (dynamicBackgroundKind != QuotationDynamicBackgroundKind.None)
        {
            return null;
        }
        if (cell.BackgroundKey != null && cell.BackgroundKey.Count > 0)
        {
            return CloneFrozenBrush(cell.BackgroundKey[0], brushCache);
        }
        return null;
    }

    /// <summary>
    /// Prefers the theme brush named by the converter's key and falls back to the converter's own
    /// brush; null without a converter or for kind None. CloneCurrentValue gives a modifiable copy
    /// tied to the calling thread, which lets its opacity be changed later on the dispatcher.
    /// </summary>
    internal static Brush? GetDynamicBackgroundBrush(QuotationDynamicBackgroundKind kind)
    {
        var colorKeyConvert = TableServiceProvider.Instance.ColorKeyConvert;
        if (colorKeyConvert is null)
        {
            return null;
        }

        var brushKey = kind == QuotationDynamicBackgroundKind.Rise
            ? colorKeyConvert.GetRiseBrushKey()
            : kind == QuotationDynamicBackgroundKind.Fall
                ? colorKeyConvert.GetFallBrushKey()
                : null;
        if (!string.IsNullOrEmpty(brushKey) && SafeWpfResource.TryGetThemeSolidColorBrush(brushKey, out var theme))
        {
            return theme.CloneCurrentValue();
        }

        var sourceBrush = kind == QuotationDynamicBackgroundKind.Rise
            ? colorKeyConvert.GetRiseBrush()
            : kind == QuotationDynamicBackgroundKind.Fall
                ? colorKeyConvert.GetFallBrush()
                : null;
        return sourceBrush?.CloneCurrentValue();
    }

    private static void DrawDynamicBackgrounds(DrawingContext context, QuotationRenderSnapshot snapshot, ICollection<Brush> brushesToClear)
    {
        // The clip is pushed only for a rect with positive size, and popped at the end to keep
        // PushClip and Pop paired.
        bool needsClip = !snapshot.ClipRect.IsEmpty && snapshot.ClipRect.Width > 0 && snapshot.ClipRect.Height > 0;
        if (needsClip)
        {
            var clipGeometry = new RectangleGeometry(snapshot.ClipRect);
            if (clipGeometry.CanFreeze)
            {
                clipGeometry.Freeze();
            }

            context.PushClip(clipGeometry);
        }

        // At most one rise and one fall brush per snapshot, created on first use and shared by its
        // cells; each is recorded so the next frame can hide it.
        Brush? riseBrush = null;
        Brush? fallBrush = null;
        foreach (var cell in snapshot.Cells)
        {
            if (cell.DynamicBackgroundKind == QuotationDynamicBackgroundKind.None)
            {
                continue;
            }
            if (cell.BackgroundRect.Width <= 0 || cell.BackgroundRect.Height <= 0)
            {
                continue;
            }

            var background = cell.DynamicBackgroundKind == QuotationDynamicBackgroundKind.Rise
                ? riseBrush ??= GetDynamicBackgroundBrush(QuotationDynamicBackgroundKind.Rise)
                : fallBrush ??= GetDynamicBackgroundBrush(QuotationDynamicBackgroundKind.Fall);
            if (background != null)
            {
                var snapshotBackground = background;
                context.DrawRectangle(snapshotBackground, null, cell.BackgroundRect);
            }
        }

        if (riseBrush is not null)
        {
            brushesToClear.Add(riseBrush);
        }

        if (fallBrush is not null)
        {
            brushesToClear.Add(fallBrush);
        }

        if (needsClip)
        {
            context.Pop();
        }
    }

    internal static void ClearDynamicBackgroundBrushes(IEnumerable<Brush> brushes)
    {
        foreach (var brush in brushes)
        {
            // Setting opacity instead of redrawing works because these brushes are unfrozen, so
            // rectangles already drawn with them change too.
            brush.Opacity = 0;
        }
    }
    /// <summary>
    /// An empty key falls back to the data-field value brush, which is also the cache's fallback
    /// key.
    /// </summary>
    private static Brush CloneFrozenBrush(string? brushKey, OptimizedFrozenBrushCache brushCache)
    {
        if (string.IsNullOrEmpty(brushKey))
        {
            brushKey = BrushKeys.DataFieldValue;
        }

        return brushCache.GetFrozenBrush(brushKey, BrushKeys.DataFieldValue);
    }

    /// <summary>
    /// Marks disposed, clears state and stops the timer under the lock; a frame in flight sees
    /// _disposed at its next check and stops. The timer is disposed outside the lock.
    /// </summary>
    public void Dispose()
    {
        lock (_lock)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _pendingRequests.Clear();
            _dynamicBackgroundBrushesToClear.Clear();
            _dynamicBackgroundTracker.Clear();
            _renderTimer.Stop();
            _renderTimer.Elapsed -= RenderTimerElapsed;
        }

        _renderTimer.Dispose();
    }
}

internal sealed class QuotationDynamicBackgroundTracker
{
    /// <summary>
    /// Weak keys let cells no longer referenced elsewhere drop out without an explicit remove.
    /// </summary>
    private ConditionalWeakTable<CellDataBase, DisplayedExtra> _displayedExtras = new();

    internal bool LastTakeMatchedDisplayedExtraForTest { get; private set; }

    /// <summary>
    /// Maps Extra's foreground key to a kind and reports it once per Extra instance: with Extra E
    /// set to Rise the first call gives Rise, the second None, a new Extra E2 gives Rise again, and
    /// a non-highlight key removes the entry so E would highlight again.
    /// </summary>
    public QuotationDynamicBackgroundKind Take(CellDataBase cell)
    {
        LastTakeMatchedDisplayedExtraForTest = false;
        var extra = cell?.Extra;
        var kind = extra?.ForegroundKey switch
        {
            "Rise_Brush" => QuotationDynamicBackgroundKind.Rise,
            "fall_Brush" => QuotationDynamicBackgroundKind.Fall,
            _ => QuotationDynamicBackgroundKind.None,
        };

        if (kind == QuotationDynamicBackgroundKind.None)
        {
            if (cell is not null)
            {
                _displayedExtras.Remove(cell);
            }
            return kind;
        }

        if (_displayedExtras.TryGetValue(cell!, out var displayed) && (object?)displayed.Value == extra)
        {
            LastTakeMatchedDisplayedExtraForTest = true;
            return QuotationDynamicBackgroundKind.None;
        }

        // Remove comes before Add because ConditionalWeakTable.Add throws if the key is already
        // present.
        _displayedExtras.Remove(cell!);
        _displayedExtras.Add(cell!, new DisplayedExtra(extra));
        return kind;
    }

    public void Clear()
    {
        // net48's weak table has no Clear: a new, empty table replaces it.
        _displayedExtras = new ConditionalWeakTable<CellDataBase, DisplayedExtra>();
    }

    private sealed class DisplayedExtra
    {
        public DisplayedExtra(CellDataBase? value)
        {
            Value = value;
        }

        public CellDataBase? Value { get; }
    }
}

/// <summary>
/// Holds the values the pool-thread builder needs for one column: the target visual, its clip and
/// its cell snapshots.
/// </summary>
internal sealed class QuotationRenderSnapshot
{
    public QuotationRenderSnapshot(ColumnVisual visual, Rect clipRect, IReadOnlyList<QuotationCellSnapshot> cells)
    {
        Visual = visual;
        ClipRect = clipRect;
        Cells = cells;
    }

    public ColumnVisual Visual { get; }
    public Rect ClipRect { get; }
    public IReadOnlyList<QuotationCellSnapshot> Cells { get; }
}

/// <summary>
/// Init-only, so a cell snapshot cannot change once created on the dispatcher; highlight brushes
/// are left out and drawn on the UI thread instead.
/// </summary>
internal sealed class QuotationCellSnapshot
{
    public Rect BackgroundRect { get; init; }
    public Rect TextRect { get; init; }
    public string Text { get; init; }
    public Brush? Foreground { get; init; }
    public Brush? Background { get; init; }
    public QuotationDynamicBackgroundKind DynamicBackgroundKind { get; init; }
    public double FontSize { get; init; }
    public TextAlignment TextAlignment { get; init; }
    public bool IsUnderline { get; init; }
}

/// <summary>
/// Keeps the snapshot beside the built drawing so the commit step can draw the highlights from it.
/// </summary>
internal sealed class QuotationFrozenDrawingResult
{
    public QuotationFrozenDrawingResult(ColumnVisual visual, DrawingGroup drawing, QuotationRenderSnapshot snapshot)
    {
        Visual = visual;
        Drawing = drawing;
        Snapshot = snapshot;
    }

    public ColumnVisual Visual { get; }
    public DrawingGroup Drawing { get; }
    public QuotationRenderSnapshot Snapshot { get; }
}
