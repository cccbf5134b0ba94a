using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GalvoLin
{
    /// <summary>
    /// A chart value (a number, a time, a name) that axes compare and place; a value made
    /// without data is bad.
    /// </summary>
    public class Value<T> : IVariable
    {
        public Value()
        {
            IsBad = true;
        }

        public Value(T data)
        {
            Data = data;
            IsBad = data == null || (data is double d && double.IsNaN(d));
        }

        public T Data { get; set; }

        public bool IsBad { get; set; }

        /// <summary>
        /// Orders by Data; a bad value or one of another type comes first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is Value<T> other) || other.IsBad)
                return IsBad ? 0 : 1;
            if (IsBad)
                return -1;
            return Comparer<T>.Default.Compare(Data, other.Data);
        }

        public bool IsBiggerThan(IVariable variable) => CompareTo(variable) > 0;

        public bool IsBiggerThanOrEquals(IVariable variable) => CompareTo(variable) >= 0;

        public bool IsLessThan(IVariable variable) => CompareTo(variable) < 0;

        public bool IsLessThanOrEquals(IVariable variable) => CompareTo(variable) <= 0;

        public bool IsEquals(IVariable variable) => Equals(variable);

        public override bool Equals(object obj)
        {
            return obj is Value<T> other && other.IsBad == IsBad && (IsBad || EqualityComparer<T>.Default.Equals(Data, other.Data));
        }

        public override int GetHashCode() => IsBad || Data == null ? 0 : Data.GetHashCode();

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (IsBad)
                return string.Empty;
            if (Data is IFormattable f)
                return f.ToString(format, formatProvider ?? CultureInfo.CurrentCulture);
            return Data?.ToString() ?? string.Empty;
        }

        public override string ToString() => ToString(null, null);

        public static implicit operator Value<T>(T data) => new Value<T>(data);
    }

    /// <summary>
    /// The span a continuous axis shows, with the base its bars grow from.
    /// </summary>
    public class Range
    {
        /// <summary>
        /// The base is 0 where the span holds it, else the span's lower end.
        /// </summary>
        public Range(double min, double max)
            : this(min, max, min <= 0 && max >= 0 ? 0 : min)
        {
        }

        public Range(double min, double max, double @base)
        {
            Min = new Value<double>(min);
            Max = new Value<double>(max);
            Base = new Value<double>(@base);
        }

        public Value<double> Min { get; }

        public Value<double> Max { get; }

        public Value<double> Base { get; }

        public bool IsBad => Min.IsBad || Max.IsBad || Max.Data < Min.Data;

        public double Length => Max.Data - Min.Data;

        /// <summary>
        /// Where a value stands in the span, 0 at Min and 1 at Max (beyond them outside 0..1);
        /// a span of one value puts everything in its middle.
        /// </summary>
        public double GetRatio(double value)
        {
            if (IsBad || double.IsNaN(value))
                return double.NaN;
            if (Length == 0)
                return 0.5;
            return (value - Min.Data) / Length;
        }

        /// <summary>
        /// The span of the given values; none gives a bad range.
        /// </summary>
        public static Range FromValues(IEnumerable<double> values)
        {
            double min = double.NaN, max = double.NaN;
            foreach (var v in values)
            {
                if (double.IsNaN(v) || double.IsInfinity(v))
                    continue;
                if (double.IsNaN(min) || v < min) min = v;
                if (double.IsNaN(max) || v > max) max = v;
            }
            return new Range(min, max);
        }
    }

    /// <summary>
    /// A stretch of an axis between two values (a break the time axis leaves out).
    /// </summary>
    public class ValueSection
    {
        public ValueSection(IVariable start, IVariable end)
        {
            Start = start;
            End = end;
        }

        public IVariable Start { get; }

        public IVariable End { get; }

        /// <summary>
        /// True for a value inside the section, both ends excluded.
        /// </summary>
        public bool Contains(IVariable value) => value.IsBiggerThan(Start) && value.IsLessThan(End);
    }

    public static class DataExtension
    {
        /// <summary>
        /// The value as a chart value its axes can place and format.
        /// </summary>
        public static Value<T> ToFormatVisualData<T>(this T data) => new Value<T>(data);

        /// <summary>
        /// The values of a series by their x, as the series' data (in key order).
        /// </summary>
        public static TwoDimensionalContextData ToFormatVisualData<TKey>(this Dictionary<TKey, double> data)
            => ToPoints(data.OrderBy(it => it.Key));

        public static TwoDimensionalContextData ToFormatVisualData<TKey>(this SortedDictionary<TKey, double> data)
            => ToPoints(data);

        private static TwoDimensionalContextData ToPoints<TKey>(IEnumerable<KeyValuePair<TKey, double>> data)
            => new TwoDimensionalContextData(data.Select(it => new ChartCrood(new Value<TKey>(it.Key), new Value<double>(it.Value))).ToList());
    }
}
