/*
 * Holds the chart's x values and named series behind one reader-writer lock and turns its changes
 * into DataChanged notifications. Callers feed it single points (PushData), batches (UpdateData),
 * older history (Prepend) or whole replacements (SetData, Clear). Each of these edits the data
 * under the write lock, builds the event arguments there, and raises the event only after
 * releasing the lock, so handlers can take the lock themselves or call back into the manager.
 * Batches that overlap existing data go through MergeAndSortInternal, which merges by x and
 * collapses near-equal x values. History loading is a handshake: TryTriggerHistoryRequest raises
 * RequestHistoryData once, and Prepend or NotifyNoMoreHistory ends that request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Tells listeners what kind of change happened, the total point count after it, and how many
    /// points were added; Reset and Update events built in this manager leave AddedCount at 0.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangeType ChangeType { get; }
        public int NewCount { get; } // 总数据量
        public int AddedCount { get; } // 新增数量 (Update/Prepend 有新增时为 >0)
        
        public DataChangedEventArgs(DataChangeType type, int newCount, int addedCount = 0)
        {
            ChangeType = type;
            NewCount = newCount;
            AddedCount = addedCount;
        }
    }

    /// <summary>
    /// Sent with RequestHistoryData, carrying the oldest x already loaded (XValues[0]) and the left
    /// edge of the current view.
    /// </summary>
    public class HistoryRequestEventArgs : EventArgs
    {
        /// <summary>
        /// 当前数据集中已有的最小 X 值
        /// </summary>
        public double DataMinX { get; }
        /// <summary>
        /// 当前屏幕视图最左侧的 X 值
        /// </summary>
        public double VisibleMinX { get; }

        public HistoryRequestEventArgs(double dataMinX, double visibleMinX)
        {
            DataMinX = dataMinX;
            VisibleMinX = visibleMinX;
        }
    }

    public sealed class ChartDataManager : IDisposable
    {
        private ChartData _data = new ChartData();
        /// <summary>
        /// Exposed through Lock so other code can hold a read lock while walking Data; every
        /// mutating method here takes the write lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        private bool _disposed;
        /// <summary>
        /// True while a history request is outstanding, or after NotifyNoMoreHistory; it blocks
        /// further RequestHistoryData events until Prepend, Clear, SetData or UpdateData on empty
        /// data resets it.
        /// </summary>
        private bool _isRequestingHistory;

        /// <summary>
        /// Returns the live instance, not a copy. The reference itself is replaced by Clear,
        /// SetData and UpdateData on empty data, so callers should re-read it rather than cache it,
        /// and should hold Lock's read lock while reading.
        /// </summary>
        public ChartData Data => _data;
        public ReaderWriterLockSlim Lock => _lock;
        /// <summary>
        /// Starts true and goes back to true on every reset; only NotifyNoMoreHistory sets it
        /// false.
        /// </summary>
        public bool HasMoreHistory { get; private set; } = true;

        public event EventHandler<DataChangedEventArgs>? DataChanged;
        public event EventHandler<HistoryRequestEventArgs>? RequestHistoryData;

        public void Clear()
        {
            // Args are built inside the lock but the event is raised after ExitWriteLock, so
            // handlers never run while the write lock is held; every mutating method follows this
            // pattern.
            DataChangedEventArgs? args = null;
            _lock.EnterWriteLock();
            try
            {
                _data = new ChartData();
                // A reset also abandons any outstanding history request and re-enables history
                // loading.
                _isRequestingHistory = false;
                HasMoreHistory = true;
                args = new DataChangedEventArgs(DataChangeType.Reset, 0);
            }
            finally { _lock.ExitWriteLock(); }
            if (args != null) DataChanged?.Invoke(this, args);
        }

        public void SetData(ChartData data)
        {
            DataChangedEventArgs? args = null;
            _lock.EnterWriteLock();
            try
            {
                // Stores the caller's instance directly, so later pushes and merges mutate that
                // same object.
                _data = data;
                _isRequestingHistory = false;
                HasMoreHistory = true;
                args = new DataChangedEventArgs(DataChangeType.Reset, _data.XValues.Count);
            }
            finally { _lock.ExitWriteLock(); }
            if (args != null) DataChanged?.Invoke(this, args);
        }
        
        public void PushData(double xValue, Dictionary<string, double> newValues)
        {
            DataChangedEventArgs? args = null;
            _lock.EnterWriteLock();
            try
            {
                // First point ever: series missing from newValues start at 0, and the change is
                // reported as a Reset with count 1.
                if (_data.XValues.Count == 0)
                {
                    _data.XValues.Add(xValue);
                    foreach (var series in _data.Series)
                        series.Values.Add(newValues.GetValueOrDefault(series.Name, 0));
                    
                    args = new DataChangedEventArgs(DataChangeType.Reset, 1);
                }
                else
                {
                    // Only a strictly larger x appends. An equal or smaller x is treated as an
                    // edit of an existing point, which relies on XValues being sorted ascending
                    // for BinarySearch.
                    double lastX = _data.XValues.Last();
                    if (xValue > lastX)
                    {
                        _data.XValues.Add(xValue);
                        // A series absent from newValues repeats its own last value, or NaN if it
                        // has none, so every series grows in step with XValues.
                        foreach (var series in _data.Series)
                            series.Values.Add(newValues.GetValueOrDefault(series.Name, series.Values.Count > 0 ? series.Values.Last() : double.NaN));
                        
                        args = new DataChangedEventArgs(DataChangeType.Append, _data.XValues.Count, 1);
                    }
                    else
                    {
                        // A negative index means no exact match, and then the point is dropped
                        // with no event. For example, with XValues [1,2,3], x=2 updates index 1
                        // while x=2.5 does nothing.
                        int index = _data.XValues.BinarySearch(xValue);
                        if (index >= 0)
                        {
                            foreach (var series in _data.Series)
                            {
                                // 【防御补全】哪怕是修改历史数据，也要把中间缺失的用 NaN 填满，防止后续读取 Values[index] 时数组越界
                                while (series.Values.Count < index) series.Values.Add(double.NaN);
                                
                                // A series exactly one short gets the value appended; otherwise
                                // the slot is overwritten, and a series missing from newValues
                                // keeps its old value there.
                                if (series.Values.Count == index) series.Values.Add(newValues.GetValueOrDefault(series.Name, double.NaN));
                                else series.Values[index] = newValues.GetValueOrDefault(series.Name, series.Values[index]);
                            }
                            // Update carries AddedCount 0 because no x was added.
                            args = new DataChangedEventArgs(DataChangeType.Update, _data.XValues.Count);
                        }
                    }
                }
            }
            finally { _lock.ExitWriteLock(); }
            if (args != null) DataChanged?.Invoke(this, args);
        }

        public void UpdateData(ChartData batch)
        {
            // A null or empty batch is ignored and raises no event.
            if (batch == null || batch.XValues.Count == 0) return;
            DataChangedEventArgs? args = null;
            _lock.EnterWriteLock();
            try
            {
                if (_data.XValues.Count == 0)
                {
                    // Adopts the batch instance itself as the data set.
                    _data = batch;
                    _isRequestingHistory = false;
                    HasMoreHistory = true;
                    args = new DataChangedEventArgs(DataChangeType.Reset, _data.XValues.Count);
                }
                else if (batch.XValues[0] > _data.XValues.Last())
                {
                    // Fast path used when the batch's first x lies after the last existing x, e.g.
                    // last x 10 and batch [11,12,13] appends 3. Each series takes at most
                    // addedCount values from the same-named batch series and is NaN-padded if that
                    // series has fewer; batch series with no matching name are ignored.
                    int addedCount = batch.XValues.Count;
                    _data.XValues.AddRange(batch.XValues);
                    foreach (var s in _data.Series)
                    {
                        var newS = batch.Series.FirstOrDefault(x => x.Name == s.Name);
                        if (newS != null)
                        {
                            s.Values.AddRange(newS.Values.Take(addedCount));
                            if (newS.Values.Count < addedCount) s.Values.AddRange(Enumerable.Repeat(double.NaN, addedCount - newS.Values.Count));
                        }
                        else s.Values.AddRange(Enumerable.Repeat(double.NaN, addedCount));
                    }
                    // OriginalIndices is cleared after any structural change, here an append.
                    _data.OriginalIndices = null; 
                    args = new DataChangedEventArgs(DataChangeType.Append, _data.XValues.Count, addedCount);
                }
                else
                {
                    // Overlapping or earlier batches go through the full merge and are reported as
                    // Update with AddedCount 0, however many points were added.
                    args = MergeAndSortInternal(batch, DataChangeType.Update);
                }
            }
            finally { _lock.ExitWriteLock(); }
            if (args != null) DataChanged?.Invoke(this, args);
        }

        public void Prepend(ChartData historyData)
        {
			// 标记历史数据请求结束
			_lock.EnterWriteLock();
			// The request flag is cleared before the empty check, so even an empty reply lets
			// TryTriggerHistoryRequest fire again.
			try { _isRequestingHistory = false; }
			finally { _lock.ExitWriteLock(); }
			
            if (historyData == null || historyData.XValues.Count == 0) return;
            
            DataChangedEventArgs? args = null;
            _lock.EnterWriteLock();
            try
            {
                bool isClean = false;
                if (_data.XValues.Count == 0) isClean = true;
                else
                {
                    double oldMinX = _data.XValues[0];
                    double histMaxX = historyData.XValues.Last();
                    double histMinX = historyData.XValues[0];
                    // The history counts as clean when its last x is not below its first and ends
                    // strictly before the current first x. For example, with existing data
                    // starting at 100, history [90..99] is clean, while [90..100] goes to the
                    // merge.
                    if (histMaxX >= histMinX && histMaxX < oldMinX) isClean = true;
                }

                if (isClean)
                {
                    int addedCount = historyData.XValues.Count;
                    // Inserting at 0 shifts every existing index up by addedCount.
                    _data.XValues.InsertRange(0, historyData.XValues);
                    foreach (var s in _data.Series)
                    {
                        var newS = historyData.Series.FirstOrDefault(x => x.Name == s.Name);
                        if (newS != null)
                        {
                            // Values are aligned to the history x values: extra values are cut
                            // off, and missing trailing ones become NaN placed right after the
                            // given values, e.g. 3 history x with one value give [v, NaN, NaN]
                            // ahead of the old values.
                            if (newS.Values.Count > addedCount)
                                s.Values.InsertRange(0, newS.Values.Take(addedCount));
                            else if (newS.Values.Count < addedCount)
                            {
                                s.Values.InsertRange(0, newS.Values);
                                // 历史数据的值少于 X 数量时，用 NaN 补齐以防止 IndexOutOfRange
                                s.Values.InsertRange(newS.Values.Count, Enumerable.Repeat(double.NaN, addedCount - newS.Values.Count));
                            }
                            else s.Values.InsertRange(0, newS.Values);
                        }
                        else
                            s.Values.InsertRange(0, Enumerable.Repeat(double.NaN, addedCount));
                    }
                    _data.OriginalIndices = null;
                    args = new DataChangedEventArgs(DataChangeType.Prepend, _data.XValues.Count, addedCount);
                }
                else
                {
                    // Overlapping history is merged; with no preferred type the result is a
                    // Prepend counting the points that end up before the old first x.
                    args = MergeAndSortInternal(historyData);
                }
            }
            finally { _lock.ExitWriteLock(); }
            if (args != null) DataChanged?.Invoke(this, args);
        }

        // 统一合并 + 排序（均已有序时使用双指针线性合并）
        private DataChangedEventArgs MergeAndSortInternal(ChartData newData, DataChangeType? preferredType = null)
        {
            // Caller must hold the write lock. Rebuilds XValues and every existing series in one
            // pass, and series present only in newData are dropped. MaxValue marks empty prior
            // data for the added-count step at the end.
            double oldMinX = _data.XValues.Count > 0 ? _data.XValues[0] : double.MaxValue;

            // Source 1 marks existing points and Source 0 new ones; Index keeps the position in
            // the source list so values can be fetched after reordering.
            var currentPoints = new List<MergePoint>(_data.XValues.Count);
            for (int i = 0; i < _data.XValues.Count; i++)
                currentPoints.Add(new MergePoint { X = _data.XValues[i], Source = 1, Index = i, FallbackIndex = -1 });

            var newPoints = new List<MergePoint>(newData.XValues.Count);
            for (int i = 0; i < newData.XValues.Count; i++)
                newPoints.Add(new MergePoint { X = newData.XValues[i], Source = 0, Index = i, FallbackIndex = -1 });

            List<MergePoint> combinedRaw;

            // When both inputs are sorted, an O(n+m) merge is used; otherwise everything is
            // concatenated and sorted by x, and List.Sort gives no order guarantee among equal x.
            if (IsSorted(currentPoints) && IsSorted(newPoints))
            {
                combinedRaw = LinearMergePoints(currentPoints, newPoints);
            }
            else
            {
                combinedRaw = new List<MergePoint>(currentPoints.Count + newPoints.Count);
                combinedRaw.AddRange(currentPoints);
                combinedRaw.AddRange(newPoints);
                combinedRaw.Sort((a, b) => a.X.CompareTo(b.X));
            }

            var combined = new List<MergePoint>(combinedRaw.Count);
            if (combinedRaw.Count > 0)
            {
                var lastPoint = combinedRaw[0];
                combined.Add(lastPoint);

                for (int i = 1; i < combinedRaw.Count; i++)
                {
                    var curr = combinedRaw[i];
                    // An x within 1E-07 of the last kept point collapses into that point. The
                    // existing value wins, and the new point's index is stored as FallbackIndex,
                    // e.g. existing 5.0 and new 5.00000001 give one point with the existing index.
                    if (Math.Abs(curr.X - lastPoint.X) < 1E-07)
                    {
                        if (curr.Source == 1) // existing point takes priority; the new one becomes its fallback.
                        {
                            // MergePoint is a struct, so it is changed as a copy and written back;
                            // assigning a field of combined[^1] directly would not compile.
                            var p = curr; p.FallbackIndex = lastPoint.Index;
                            combined[^1] = p;
                        }
                        else // new point with the same X; keep the one already there and use the new one as fallback.
                        {
                            var p = combined[^1]; p.FallbackIndex = curr.Index;
                            combined[^1] = p;
                        }
                        lastPoint = combined[^1];
                    }
                    else
                    {
                        combined.Add(curr);
                        lastPoint = curr;
                    }
                }
            }

            var newXValues = new List<double>(combined.Count);
            var newSeriesValues = new Dictionary<string, List<double>>();
            foreach (var s in _data.Series) newSeriesValues[s.Name] = new List<double>(combined.Count);

            // Keyed by series name; ToDictionary throws if newData holds two series with the same
            // name.
            var dictNewSeries = newData.Series.ToDictionary(s => s.Name);

            foreach (var p in combined)
            {
                newXValues.Add(p.X);

                foreach (var s in _data.Series)
                {
                    double val = double.NaN;
                    if (p.Source == 1) // From _data
                    {
                        if (p.Index < s.Values.Count) val = s.Values[p.Index];
                        // An existing NaN or missing value is filled from the merged-away new
                        // point when one exists.
                        if (double.IsNaN(val) && p.FallbackIndex >= 0 && dictNewSeries.TryGetValue(s.Name, out var newS) && p.FallbackIndex < newS.Values.Count)
                            val = newS.Values[p.FallbackIndex];
                    }
                    else // From newData
                    {
                        // A new point with no same-named series in newData, or with too few
                        // values, becomes NaN.
                        if (dictNewSeries.TryGetValue(s.Name, out var newS) && p.Index < newS.Values.Count)
                            val = newS.Values[p.Index];
                    }
                    // 不做提前的 break; 确保系列内 X 轴和 Y 轴数据严格对齐
                    newSeriesValues[s.Name].Add(val);
                }
            }

            // The lists are swapped in only after being fully built; series keep their object
            // identity but get new value lists.
            _data.XValues = newXValues;
            foreach (var s in _data.Series)
                if (newSeriesValues.ContainsKey(s.Name)) s.Values = newSeriesValues[s.Name];
            
            _data.OriginalIndices = null;

            // A preferred type, which UpdateData passes as Update, returns early with AddedCount
            // 0.
            if (preferredType.HasValue)
            {
                return new DataChangedEventArgs(preferredType.Value, _data.XValues.Count);
            }

            // Counts merged x below the old minimum, e.g. old [5,6] merged with [1,2,6] gives
            // [1,2,5,6] and AddedCount 2.
            int addedCount = 0;
            if (oldMinX != double.MaxValue)
                addedCount = _data.XValues.Count(x => x < oldMinX);
            else
                addedCount = _data.XValues.Count;
            return new DataChangedEventArgs(DataChangeType.Prepend, _data.XValues.Count, addedCount);
        }

        private bool IsSorted(List<MergePoint> list)
        {
            // This is a non-strict check, so equal neighbours still count as sorted.
            for (int i = 1; i < list.Count; i++)
                if (list[i].X < list[i - 1].X) return false;
            return true;
        }

        private List<MergePoint> LinearMergePoints(List<MergePoint> list1, List<MergePoint> list2)
        {
            int count1 = list1.Count, count2 = list2.Count;
            var merged = new List<MergePoint>(count1 + count2);
            int i = 0, j = 0;
            while (i < count1 && j < count2)
            {
                // On ties the list1 element goes first, so existing points, passed as list1, come
                // before new ones with the same x.
                if (list1[i].X <= list2[j].X) merged.Add(list1[i++]);
                else merged.Add(list2[j++]);
            }
            while (i < count1) merged.Add(list1[i++]);
            while (j < count2) merged.Add(list2[j++]);
            return merged;
        }

		/// <summary>
		/// Raises at most one history request until Prepend, Clear, SetData or UpdateData-on-empty
		/// clears the flag. It is raised after the lock is released, so a handler may call Prepend
		/// synchronously.
		/// </summary>
		public void TryTriggerHistoryRequest(double visibleMinX)
        {
            HistoryRequestEventArgs? req = null;
            _lock.EnterWriteLock();
            try
            {
                // No request is made without data, since there is no oldest x to report; returning
                // here still runs the finally and releases the lock.
                if (_isRequestingHistory || _data.XValues.Count == 0) return;
                
                _isRequestingHistory = true;
                req = new HistoryRequestEventArgs(_data.XValues[0], visibleMinX);
            }
            finally { _lock.ExitWriteLock(); }
            if (req != null) RequestHistoryData?.Invoke(this, req);
        }
        
        public void NotifyNoMoreHistory()
        {
            DataChangedEventArgs? args = null;
            _lock.EnterWriteLock();
            try
            {
                // Keeps the request flag set so no further history requests fire, until Prepend,
                // Clear, SetData or UpdateData on empty data clears it.
                _isRequestingHistory = true; 
                // Raises one Update only on the first call, when HasMoreHistory actually changes.
                if (HasMoreHistory)
                {
                    HasMoreHistory = false;
                    args = new DataChangedEventArgs(DataChangeType.Update, _data.XValues.Count);
                }
            }
            finally { _lock.ExitWriteLock(); }
            if (args != null) DataChanged?.Invoke(this, args);
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing; the lock is the only resource
            // released.
            if (!_disposed)
            {
                _lock.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// Holds an x plus where it came from: Source 1 for existing data and 0 for the incoming
        /// batch. Index is the position in that source, and FallbackIndex, -1 when unused, points
        /// into the incoming batch.
        /// </summary>
        private struct MergePoint { public double X; public int Source; public int Index; public int FallbackIndex; }
    }
}
