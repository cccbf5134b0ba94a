using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Abstractions;
using Weldalio.UI;

namespace GalvoLin
{
    /// <summary>
    /// An axis of numbers: shows Range (its series' span unless set) cut into SplitNum parts.
    /// </summary>
    public class ContinuousAxis : AxisVisual
    {
        public ContinuousAxis()
            : this(AxisPosition.Left)
        {
        }

        public ContinuousAxis(AxisPosition position)
            : base(position)
        {
        }

        /// <summary>
        /// The span shown; null takes the span of the axis' series.
        /// </summary>
        public Range Range { get; set; }

        public int SplitNum { get; set; } = 4;

        /// <summary>
        /// Whether a line is drawn at the range's base.
        /// </summary>
        public bool ShowBaseLine { get; set; }

        public override double GetRatio(IVariable value)
        {
            return VisualData is ContinuousAxisContextData data ? data.GetRatio(value) : double.NaN;
        }

        public override void CalculateRequireData()
        {
            if (!Tools.TryTransformVisualData(VisualData, out ContinuousAxisContextData data) || data.IsEmpty)
            {
                SetSplitPoints(null);
                return;
            }
            var splitValues = data.GetSplitValues();
            data.Items[ContextDataItem.SplitValues] = splitValues;
            SetSplitPoints(splitValues.ConvertAll(data.GetRatio));
        }

        public override void PlotToDc(DrawingContext dc)
        {
            base.PlotToDc(dc);
            if (ShowBaseLine && VisualData is ContinuousAxisContextData data && !data.IsEmpty)
            {
                var ratio = data.GetRatio(data.Range.Base);
                if (ratio >= 0 && ratio <= 1)
                {
                    var y = Tools.GetPointByRatio(End - Start, Start, ratio).Y;
                    new LineData(new Point(PlotArea.Left, y), new Point(PlotArea.Right, y), GridLinePen).Draw(dc);
                }
            }
        }
    }

    /// <summary>
    /// Where a value's slot begins, stands and ends on a discrete axis, as ratios of its length.
    /// </summary>
    public struct RatioCoordinate
    {
        public double Left { get; set; }

        public double Current { get; set; }

        public double Right { get; set; }
    }

    /// <summary>
    /// An axis of separate values (names, dates), each in its own slot.
    /// </summary>
    public class DiscreteAxis : AxisVisual
    {
        public DiscreteAxis()
            : this(AxisPosition.Buttom)
        {
        }

        public DiscreteAxis(AxisPosition position)
            : base(position)
        {
        }

        /// <summary>
        /// True puts each value in the middle of its slot (bars), false the first and last
        /// values on the axis' ends (lines).
        /// </summary>
        public bool IsInterregional { get; set; } = true;

        /// <summary>
        /// How many parts the labels cut the axis into when no split values are set.
        /// </summary>
        public int SplitNum { get; set; } = 4;

        /// <summary>
        /// Whether the axis' values follow its series' data (set once they are worked out).
        /// </summary>
        public bool FollowData { get; set; }

        public List<double> ValueRatios { get; set; }

        public List<RatioCoordinate> ValueRatioCoordinates { get; set; }

        public override double GetRatio(IVariable value)
        {
            return VisualData is DiscreteAxisContextData data ? data.GetRatio(value) : double.NaN;
        }

        /// <summary>
        /// Where a value stands inside a section of the axis, stepping by slot; NaN where it
        /// cannot be placed so.
        /// </summary>
        public virtual double IntervalPositioning(ValueSection section, IVariable variable, int step)
        {
            if (!(VisualData is DiscreteAxisContextData data))
                return double.NaN;
            int from = data.Data.FindIndex(it => it.IsEquals(section.Start));
            int index = data.Data.FindIndex(it => it.IsEquals(variable));
            if (from < 0 || index < 0 || step == 0)
                return double.NaN;
            return data.GetIndexRatio(from + (index - from) / step * step);
        }

        public override void CalculateRequireData()
        {
            if (Tools.TryTransformVisualData(VisualData, out DiscreteAxisContextData data))
                CalculateRequireData(data, null);
        }

        /// <summary>
        /// Works out the values' ratios and slots and the splits from the axis' data, the splits on
        /// the given ratios (null: worked out from the data).
        /// </summary>
        protected void CalculateRequireData(DiscreteAxisContextData data, List<double> ratios)
        {
            var isInterregional = IsInterregional;
            var splitValues = SplitValues;
            if (!CalculateDrawingParams(End - Start, Start, ratios, ref isInterregional, ref splitValues,
                    out var sortedSplitRatios, out var valueRatios, out var valueRatioCoordinates, out var sortedSplitPoints))
                return;
            FollowData = true;
            data.Items[ContextDataItem.SplitValues] = splitValues;
            ValueRatios = valueRatios;
            ValueRatioCoordinates = valueRatioCoordinates;
            SortedSplitRatios = sortedSplitRatios;
            SortedSplitPoints = sortedSplitPoints;
        }

        /// <summary>
        /// Works out each value's ratio and slot, and the split values with their ratios and
        /// points: the given splits (on the given ratios), else each value on an interregional
        /// axis, else SplitNum + 1 values evenly spaced by index. False when there is no data.
        /// </summary>
        protected bool CalculateDrawingParams(Vector length, Point start, List<double> ratios, ref bool isInterregional,
            ref List<IVariable> splitValues, out List<double> sortedSplitRatios, out List<double> valueRatios,
            out List<RatioCoordinate> valueRatioCoordinates, out List<Point> sortedSplitPoints)
        {
            sortedSplitRatios = null;
            valueRatios = null;
            valueRatioCoordinates = null;
            sortedSplitPoints = null;
            if (!(VisualData is DiscreteAxisContextData data) || data.IsEmpty)
                return false;
            var values = data.Data;
            valueRatios = values.ConvertAll(data.GetRatio);
            valueRatioCoordinates = new List<RatioCoordinate>(values.Count);
            double half = 0.5 / values.Count;
            for (int i = 0; i < valueRatios.Count; i++)
            {
                double current = valueRatios[i];
                double left = i > 0 ? (valueRatios[i - 1] + current) / 2 : current - half;
                double right = i < valueRatios.Count - 1 ? (current + valueRatios[i + 1]) / 2 : current + half;
                valueRatioCoordinates.Add(new RatioCoordinate { Left = left, Current = current, Right = right });
            }
            if (splitValues == null || splitValues.Count == 0)
            {
                if (isInterregional || values.Count <= SplitNum + 1)
                    splitValues = values.ToList();
                else
                    splitValues = Enumerable.Range(0, SplitNum + 1).Select(i => values[i * (values.Count - 1) / SplitNum]).ToList();
            }
            sortedSplitRatios = ratios ?? splitValues.ConvertAll(data.GetRatio);
            sortedSplitPoints = sortedSplitRatios.ConvertAll(r => Tools.GetPointByRatio(length, start, r));
            return true;
        }
    }

    /// <summary>
    /// An axis of times: by slot, or where split times and their ratios are set (a trading
    /// day's sessions), on the time line with the except sections left out.
    /// </summary>
    public class DateTimeAxis : DiscreteAxis
    {
        public DateTimeAxis()
            : this(AxisPosition.Buttom)
        {
        }

        public DateTimeAxis(AxisPosition position)
            : base(position)
        {
        }

        /// <summary>
        /// Stretches the time line leaves out (a lunch break).
        /// </summary>
        public List<ValueSection> ExceptSections { get; set; }

        /// <summary>
        /// The ratios on the axis of the split values, one each.
        /// </summary>
        public List<double> Ratios { get; set; }

        public override void CalculateRequireData()
        {
            if (Tools.TryTransformVisualData(VisualData, out DiscreteAxisContextData data))
                CalculateRequireData(data, Ratios != null && SplitValues != null && Ratios.Count == SplitValues.Count ? Ratios : null);
        }
    }

    /// <summary>
    /// A straight line drawn with a pen.
    /// </summary>
    public class LineData
    {
        public LineData(Point start, Point end, Pen pen)
        {
            Start = start;
            End = end;
            Pen = pen;
        }

        public Point Start { get; }

        public Point End { get; }

        public Pen Pen { get; }

        public void Draw(DrawingContext dc) => dc.DrawLine(Pen, Start, End);
    }
}
