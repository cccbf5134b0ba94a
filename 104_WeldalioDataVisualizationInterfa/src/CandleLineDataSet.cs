/*
 * Stores candle points in order and keeps their overall high and low cheap to read while points
 * are added or removed at either end. Besides the flat list, CandleLineDataSet splits the points
 * into SegmentPoint blocks of at most 1000, and each block caches its own high and low. Adding a
 * point folds it into the cached extremes at once. Removing one only marks them stale, and the
 * next highest or lowest read recomputes them from the blocks' cached values rather than from
 * every point. NaN highs and lows are skipped; if all are NaN, the high reads double.MinValue and
 * the low double.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization.Interface
{
    class SegmentPoint
    {
        public int Count => _points.Count;

        public double Highest
        {
            get
            {
                if (_points.Count <= 0)
                    return 0;

                if (_isNeedCalcHigh)
                {
                    // Recomputes only after a removal, mapping NaN highs to MinValue so they never
                    // win.
                    _highest = _points.Max(cp => double.IsNaN(cp.high) ? double.MinValue : cp.high);
                    _isNeedCalcHigh = false;
                }

                return _highest;
            }
        }

        public double Lowest
        {
            get
            {
                if (_points.Count <= 0)
                    return 0;

                if (_isNeedCalcLow)
                {
                    _lowest = _points.Min(cp => double.IsNaN(cp.low) ? double.MaxValue : cp.low);
                    _isNeedCalcLow = false;
                }

                return _lowest;
            }
        }

        private List<CandlePoint> _points = new List<CandlePoint>();

        /// <summary>
        /// Inserting keeps the cached extremes exact, because a new point can only widen them.
        /// </summary>
        public void InsertAtStart(CandlePoint point)
        {
            _points.Insert(0, point);
            CalcHighLow(point);
        }

        private void CalcHighLow(CandlePoint point)
        {
            UpdateHighest(ref _highest, point);
            UpdateLowest(ref _lowest, point);
        }

        public void Append(CandlePoint point)
        {
            _points.Add(point);
            CalcHighLow(point);
        }

        /// <summary>
        /// Removing may drop the point that set an extreme, so both extremes are flagged for a full
        /// rescan on the next read.
        /// </summary>
        public void RemoveFromStart()
        {
            if (_points.Count == 0)
                return;

            _points.RemoveAt(0);

            _isNeedCalcHigh = true;
            _isNeedCalcLow = true;
        }

        public void Pop()
        {

            if (_points.Count == 0)
                return;

            _points.RemoveAt(_points.Count - 1);

            _isNeedCalcHigh = true;
            _isNeedCalcLow = true;
        }

        /// <summary>
        /// While a flag is set, later adds still fold into the stale value, but the flag stays set,
        /// so the next read rescans anyway.
        /// </summary>
        private bool _isNeedCalcHigh = false;
        private bool _isNeedCalcLow = false;
        private double _highest = double.NaN;
        private double _lowest = double.NaN;

        /// <summary>
        /// NaN means nothing has been seen yet, so the first point seeds the value. For example,
        /// highest NaN with high 12 gives 12, and then a high of 10 keeps 12.
        /// </summary>
        public static void UpdateHighest(ref double highest, CandlePoint point)
        {
            if (double.IsNaN(highest))
            {
                highest = double.IsNaN(point.high) ? double.MinValue : point.high;
            }
            else
            {
                highest = double.IsNaN(point.high) ? highest : Math.Max(highest, point.high);
            }
        }

        public static void UpdateLowest(ref double lowest, CandlePoint point)
        {
            if (double.IsNaN(lowest))
            {
                lowest = double.IsNaN(point.low) ? double.MaxValue : point.low;
            }
            else
            {
                lowest = double.IsNaN(point.low) ? lowest : Math.Min(lowest, point.low);
            }
        }
    }

    public class CandleLineDataSet : SeriesDataSet
    {
        public double pre_close;

        public bool is_empty => points.Count == 0;
        public List<CandlePoint> points => _points;

        public double stickWidth { get; set; } = 5.0;
        public double stickInterval { get; set; } = 2.0;
        public double leftDefaultMargin { get; set; } = ChartHelpers.KlineDefaultMargin;
        /// <summary>
        /// Clearing resets the extremes to NaN so the next point added seeds them afresh.
        /// </summary>
        public override void Clear()
        {
            _points.Clear();
            _pointSegments.Clear();

            _isNeedCalcHigh = false;
            _isNeedCalcLow = false;

            _highest = double.NaN;
            _lowest = double.NaN;
        }

        public void InsertAtStart(CandlePoint point)
        {
            // A new front block is started only when the list has no blocks or the first one
            // already holds 1000 points. For example, the 1001st insert at the start opens a
            // second block.
            if (_pointSegments.Count == 0 || _pointSegments.First().Count >= _segmentMaxElementCount)
                _pointSegments.Insert(0, new SegmentPoint());

            _pointSegments.First().InsertAtStart(point);
            _points.Insert(0, point);
            CalcHighLow(point);
        }

        public void Append(CandlePoint point)
        {
            if (_pointSegments.Count==0 || _pointSegments.Last().Count >= _segmentMaxElementCount)
                _pointSegments.Add(new SegmentPoint());

            _pointSegments.Last().Append(point);
            _points.Add(point);
            CalcHighLow(point);
        }

        private void CalcHighLow(CandlePoint point)
        {
            SegmentPoint.UpdateHighest(ref _highest, point);
            SegmentPoint.UpdateLowest(ref _lowest, point);
        }

        public void RemoveFromStart()
        {
            if (_pointSegments.Count == 0 || _points.Count == 0)
                return;

            // A block emptied by removal is dropped, so no empty block is left at the front or
            // back.
            _pointSegments.First().RemoveFromStart();
            if (_pointSegments.First().Count == 0)
                _pointSegments.RemoveAt(0);

            _points.RemoveAt(0);

            _isNeedCalcHigh = true;
            _isNeedCalcLow = true;
        }

        public void Pop()
        {
            if (_pointSegments.Count == 0 || _points.Count == 0)
                return;

            _pointSegments.Last().Pop();
            if (_pointSegments.Last().Count == 0)
                _pointSegments.RemoveAt(_pointSegments.Count - 1);

            _points.RemoveAt(points.Count - 1);

            _isNeedCalcHigh = true;
            _isNeedCalcLow = true;
        }

        public double highest
        {
            get
            {
                if (points.Count <= 0)
                    return 0;

                if (_isNeedCalcHigh)
                {
                    // Scans the blocks' cached highs, which costs one value per block rather than
                    // one per point.
                    _highest = _pointSegments.Max(cp => double.IsNaN(cp.Highest) ? double.MinValue : cp.Highest);
                    _isNeedCalcHigh = false;
                }

                return _highest;
            }
        }

        /// <summary>
        /// Only meaningful when IsOverLap is set, and 0 otherwise or when empty. It scans every
        /// point's RealHigh on each read with no caching, and skips NaN values.
        /// </summary>
        public double OverLapHighest
        {
            get
            {
                if (points.Count <= 0 || !IsOverLap)
                    return 0;

                return points.Max(cp => !double.IsNaN(cp.RealHigh) ? cp.RealHigh : double.MinValue);
            }
        }

        public double OverLapLowest
        {
            get
            {
                if (points.Count <= 0 || !IsOverLap)
                    return 0;

                return points.Min(cp => !double.IsNaN(cp.RealLow) ? cp.RealLow : double.MaxValue);
            }
        }

        public double lowest
        {
            get
            {
                if (points.Count <= 0)
                    return 0;

                if (_isNeedCalcLow)
                {
                    _lowest = _pointSegments.Min(cp => double.IsNaN(cp.Lowest) ? double.MaxValue : cp.Lowest);
                    _isNeedCalcLow = false;
                }

                return _lowest;
            }
        }

        public bool IsOverLap { get; set; }

        private bool _isNeedCalcHigh = false;
        private bool _isNeedCalcLow = false;
        private double _highest = double.NaN;
        private double _lowest = double.NaN;
        /// <summary>
        /// Caps the points per block. Removals can leave a block with fewer points.
        /// </summary>
        private const int _segmentMaxElementCount = 1000;
        private List<CandlePoint> _points = new List<CandlePoint>();
        private List<SegmentPoint> _pointSegments = new List<SegmentPoint>();
    }
}
