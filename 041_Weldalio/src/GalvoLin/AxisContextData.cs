using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// A continuous axis' data: the span it shows and the values its splits stand at.
    /// </summary>
    public class ContinuousAxisContextData : ContextData
    {
        public ContinuousAxisContextData(Range range, int splitNum)
        {
            Range = range;
            SplitNum = splitNum;
        }

        public Range Range { get; }

        /// <summary>
        /// How many equal parts the splits cut the span into.
        /// </summary>
        public int SplitNum { get; }

        public override bool IsEmpty => Range == null || Range.IsBad;

        public override ContextData Copy() => new ContinuousAxisContextData(Range, SplitNum);

        public double GetRatio(IVariable value)
        {
            return value is Value<double> v && !v.IsBad && !IsEmpty ? Range.GetRatio(v.Data) : double.NaN;
        }

        /// <summary>
        /// SplitNum + 1 values from Min to Max, evenly spaced (none for an empty axis).
        /// </summary>
        public List<IVariable> GetSplitValues()
        {
            var values = new List<IVariable>();
            if (IsEmpty || SplitNum < 1)
                return values;
            for (int i = 0; i <= SplitNum; i++)
                values.Add(new Value<double>(Range.Min.Data + Range.Length * i / SplitNum));
            return values;
        }
    }

    /// <summary>
    /// A discrete axis' data: the values it shows, one slot each in their order.
    /// </summary>
    public class DiscreteAxisContextData : ContextData
    {
        public DiscreteAxisContextData(List<IVariable> data, bool isInterregional)
        {
            Data = data ?? new List<IVariable>();
            IsInterregional = isInterregional;
        }

        public List<IVariable> Data { get; }

        /// <summary>
        /// True puts each value in the middle of its slot, false puts the first and last values
        /// on the axis' ends.
        /// </summary>
        public bool IsInterregional { get; }

        public override bool IsEmpty => Data.Count == 0;

        public override ContextData Copy() => new DiscreteAxisContextData(Data, IsInterregional);

        public virtual double GetRatio(IVariable value)
        {
            int index = value == null ? -1 : Data.FindIndex(it => it.IsEquals(value));
            return index < 0 ? double.NaN : GetIndexRatio(index);
        }

        public double GetIndexRatio(int index)
        {
            int n = Data.Count;
            if (IsInterregional)
                return (index + 0.5) / n;
            return n == 1 ? 0.5 : (double)index / (n - 1);
        }
    }

    /// <summary>
    /// A time axis' data: its values, and where set, the times its splits stand at with their
    /// ratios on the axis, and the breaks (a lunch break) it leaves out.
    /// </summary>
    public class DateTimeAxisContextData : DiscreteAxisContextData
    {
        public DateTimeAxisContextData(List<IVariable> data, bool isInterregional, List<IVariable> splitValues,
            List<double> ratios, List<ValueSection> exceptSections)
            : base(data, isInterregional)
        {
            SplitValues = splitValues;
            Ratios = ratios;
            ExceptSections = exceptSections ?? new List<ValueSection>();
        }

        public List<IVariable> SplitValues { get; }

        public List<double> Ratios { get; }

        public List<ValueSection> ExceptSections { get; }

        /// <summary>
        /// True where split times and their ratios are given: times are then placed on the
        /// time line itself, not by slot.
        /// </summary>
        public bool IsTimeLine => SplitValues != null && Ratios != null && SplitValues.Count >= 2 && SplitValues.Count == Ratios.Count;

        public override ContextData Copy() => new DateTimeAxisContextData(Data, IsInterregional, SplitValues, Ratios, ExceptSections);

        /// <summary>
        /// On a time line, a time between two splits stands between their ratios in proportion
        /// to the time passed, the breaks left out; a time inside a break stands at its end,
        /// one outside the splits off the axis (NaN). Otherwise the time's slot.
        /// </summary>
        public override double GetRatio(IVariable value)
        {
            if (!IsTimeLine)
                return base.GetRatio(value);
            if (!(value is Value<DateTime> time) || time.IsBad)
                return double.NaN;
            for (int i = 0; i < SplitValues.Count - 1; i++)
            {
                var from = ((Value<DateTime>)SplitValues[i]).Data;
                var to = ((Value<DateTime>)SplitValues[i + 1]).Data;
                if (time.Data < from || time.Data > to)
                    continue;
                double whole = OpenTicks(from, to);
                double part = OpenTicks(from, time.Data);
                double share = whole <= 0 ? 0 : part / whole;
                return Ratios[i] + (Ratios[i + 1] - Ratios[i]) * share;
            }
            return double.NaN;
        }

        private double OpenTicks(DateTime from, DateTime to)
        {
            double ticks = (to - from).Ticks;
            foreach (var section in ExceptSections)
            {
                if (!(section.Start is Value<DateTime> s) || !(section.End is Value<DateTime> e))
                    continue;
                var start = s.Data > from ? s.Data : from;
                var end = e.Data < to ? e.Data : to;
                if (end > start)
                    ticks -= (end - start).Ticks;
            }
            return ticks;
        }
    }

    /// <summary>
    /// A series' data: its points, with the data of the axes it maps to.
    /// </summary>
    public class TwoDimensionalContextData : ContextData
    {
        public TwoDimensionalContextData(List<ChartCrood> chartCroods)
        {
            ChartCroods = chartCroods ?? new List<ChartCrood>();
        }

        /// <summary>
        /// The series' points (x and y, not yet placed).
        /// </summary>
        public List<ChartCrood> ChartCroods { get; }

        public DiscreteAxisContextData XContextData { get; set; }

        public ContinuousAxisContextData YContextData { get; set; }

        public override bool IsEmpty => ChartCroods.Count == 0;

        public override ContextData Copy() => new TwoDimensionalContextData(ChartCroods)
        {
            XContextData = XContextData,
            YContextData = YContextData,
        };

        /// <summary>
        /// The points placed in the plot area (y grows downwards); bad values and points off
        /// either axis are left out.
        /// </summary>
        public List<ChartCrood> ToCroods(Rect plotArea, Func<IVariable, double> xRatio, Func<IVariable, double> yRatio)
        {
            var croods = new List<ChartCrood>();
            foreach (var p in ChartCroods)
            {
                if (p.IsBad)
                    continue;
                double rx = xRatio(p.X), ry = yRatio(p.Y);
                if (double.IsNaN(rx) || double.IsNaN(ry))
                    continue;
                croods.Add(new ChartCrood(p.X, p.Y,
                    new Point(plotArea.Left + rx * plotArea.Width, plotArea.Bottom - ry * plotArea.Height)));
            }
            return croods;
        }
    }

    /// <summary>
    /// One series' value at a place (the crosshair's), with the axes that place and format it.
    /// </summary>
    public class SeriesData
    {
        public string Name { get; set; }

        public AxisVisual AxisX { get; set; }

        public AxisVisual AxisY { get; set; }

        public IVariable XValue { get; set; }

        public IVariable YValue { get; set; }

        /// <summary>
        /// The colour key the value is shown in.
        /// </summary>
        public string Color { get; set; }
    }
}
