using System.Collections.Generic;
using System.Linq;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// A horizontal axis of prices (the option profit and sensitivity charts): a price stands on
    /// the price line itself, not in a slot. Where split prices and their ratios are set (as
    /// XaxisPricePipeLine sets them), a price between two splits stands between their ratios in
    /// proportion, the except sections left out; otherwise between the lowest and highest price
    /// of the axis' series.
    /// </summary>
    public class PriceXAxis : DiscreteAxis
    {
        public PriceXAxis()
            : this(AxisPosition.Buttom)
        {
        }

        public PriceXAxis(AxisPosition position)
            : base(position)
        {
        }

        /// <summary>
        /// Price stretches the axis leaves out.
        /// </summary>
        public List<ValueSection> ExceptSections { get; set; }

        /// <summary>
        /// The ratios on the axis of the split values, one each.
        /// </summary>
        public List<double> Ratios { get; set; }

        public override void CalculateRequireData()
        {
            if (!Tools.TryTransformVisualData(VisualData, out DiscreteAxisContextData data))
                return;
            VisualData = new PriceAxisContextData(data.Data, IsInterregional, SplitValues, Ratios, ExceptSections);
            CalculateRequireData((DiscreteAxisContextData)VisualData,
                Ratios != null && SplitValues != null && Ratios.Count == SplitValues.Count ? Ratios : null);
        }
    }

    /// <summary>
    /// A price axis' data: its prices, and where set, the prices its splits stand at with their
    /// ratios and the stretches it leaves out.
    /// </summary>
    public class PriceAxisContextData : DiscreteAxisContextData
    {
        public PriceAxisContextData(List<IVariable> data, bool isInterregional, List<IVariable> splitValues,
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
        /// True where split prices and their ratios are given.
        /// </summary>
        public bool IsPriceLine => SplitValues != null && Ratios != null && SplitValues.Count >= 2 && SplitValues.Count == Ratios.Count;

        public override ContextData Copy() => new PriceAxisContextData(Data, IsInterregional, SplitValues, Ratios, ExceptSections);

        /// <summary>
        /// A price between two splits stands between their ratios in proportion to the price
        /// passed (the except sections left out), one outside the splits off the axis (NaN).
        /// Without splits, a price stands between the lowest and highest price of the data.
        /// </summary>
        public override double GetRatio(IVariable value)
        {
            if (!(value is Value<double> price) || price.IsBad)
                return double.NaN;
            if (!IsPriceLine)
            {
                var prices = Data.OfType<Value<double>>().Where(it => !it.IsBad).Select(it => it.Data).ToList();
                return prices.Count == 0 ? double.NaN : new Range(prices.Min(), prices.Max()).GetRatio(price.Data);
            }
            for (int i = 0; i < SplitValues.Count - 1; i++)
            {
                if (!(SplitValues[i] is Value<double> from) || !(SplitValues[i + 1] is Value<double> to))
                    continue;
                if (price.Data < from.Data || price.Data > to.Data)
                    continue;
                double whole = OpenLength(from.Data, to.Data);
                double share = whole <= 0 ? 0 : OpenLength(from.Data, price.Data) / whole;
                return Ratios[i] + (Ratios[i + 1] - Ratios[i]) * share;
            }
            return double.NaN;
        }

        private double OpenLength(double from, double to)
        {
            double length = to - from;
            foreach (var section in ExceptSections)
            {
                if (!(section.Start is Value<double> s) || !(section.End is Value<double> e))
                    continue;
                double start = System.Math.Max(s.Data, from);
                double end = System.Math.Min(e.Data, to);
                if (end > start)
                    length -= end - start;
            }
            return length;
        }
    }
}
