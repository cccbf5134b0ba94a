using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// A part of a chart that is placed in the plot area and draws itself (an axis or a series).
    /// Each module gets its own id, by which series name the axes they map to.
    /// </summary>
    public abstract class VisualModule : IVisualControllable, ILocatable
    {
        private static int _nextId;

        protected VisualModule()
        {
            Id = System.Threading.Interlocked.Increment(ref _nextId);
        }

        public int Id { get; }

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// What the chart's owner keeps with the module.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The colour key the module draws with.
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.DataUnchanged;

        /// <summary>
        /// The assembly (the chart's components) the module was added to.
        /// </summary>
        public object Assembly { get; set; }

        /// <summary>
        /// The data the module maps; filled by its chart before it draws.
        /// </summary>
        public ContextData VisualData { get; set; }

        public bool IsVisualEnable { get; set; } = true;

        public Rect PlotArea { get; set; }

        public Vector Offset { get; set; }

        /// <summary>
        /// Works out what drawing needs (split values, ratios, coordinates) from VisualData.
        /// </summary>
        public virtual void CalculateRequireData()
        {
        }

        public abstract void PlotToDc(DrawingContext dc);

        public virtual void Clear()
        {
            VisualData = null;
        }
    }

    /// <summary>
    /// A series: the points of one data set, drawn against one x and one y axis.
    /// </summary>
    public abstract class SeriesVisual : VisualModule
    {
        /// <summary>
        /// The y axes (by id) the series maps to; empty maps it to the chart's first y axis.
        /// </summary>
        public List<int> YAxisIds { get; set; } = new List<int>();

        /// <summary>
        /// The x axes (by id) the series maps to; empty maps it to the chart's first x axis.
        /// </summary>
        public List<int> XAxisIds { get; set; } = new List<int>();

        /// <summary>
        /// What the series shows (a quote field, a name): packs pick their values by it.
        /// </summary>
        public object SeriesType { get; set; }

        /// <summary>
        /// Whether the series marks its head: a line its last point, and a chart's header lists
        /// the series' legend.
        /// </summary>
        public bool IsDrawHead { get; set; }

        /// <summary>
        /// The points mapped to the plot area by the last CalculateRequireData.
        /// </summary>
        public List<ChartCrood> Croods { get; protected set; } = new List<ChartCrood>();

        /// <summary>
        /// The groups (by name) that the series' points fall in; points in no group are under "".
        /// </summary>
        public Dictionary<string, List<ChartCrood>> DataGroups { get; } = new Dictionary<string, List<ChartCrood>>();

        /// <summary>
        /// The groups a point may fall in, keyed by their group name (GroupName).
        /// </summary>
        public Dictionary<string, List<DataGroup>> Groups { get; } = new Dictionary<string, List<DataGroup>>();

        public void AddGroup(DataGroup group)
        {
            if (!Groups.TryGetValue(group.GroupName, out var list))
            {
                Groups[group.GroupName] = list = new List<DataGroup>();
            }
            list.Add(group);
        }

        public bool TryGetGroups(string groupName, out List<DataGroup> groups)
        {
            return Groups.TryGetValue(groupName, out groups) && groups.Count > 0;
        }

        /// <summary>
        /// The first group of each group name whose condition holds for the point.
        /// </summary>
        public Dictionary<string, DataGroup> GetGroups(IVariable x, Value<double> y)
        {
            var result = new Dictionary<string, DataGroup>();
            foreach (var item in Groups)
            {
                foreach (var group in item.Value)
                {
                    if (group.GroupCondition == null || group.GroupCondition(x, y))
                    {
                        result[item.Key] = group;
                        break;
                    }
                }
            }
            return result;
        }

        private Func<Dictionary<string, DataGroup>, string> _color;

        /// <summary>
        /// The colour key of a point by the groups it falls in; without one set, the series' key.
        /// </summary>
        public virtual Func<Dictionary<string, DataGroup>, string> Color
        {
            get => _color ?? (groups => BrushKey);
            set => _color = value;
        }

        public override void CalculateRequireData()
        {
            Croods = new List<ChartCrood>();
            DataGroups.Clear();
            if (!(VisualData is TwoDimensionalContextData data) || !(Assembly is ChartAssembly assembly))
            {
                return;
            }
            var x = assembly.FindXById(Id);
            var y = assembly.FindYById(Id);
            if (x == null || y == null)
            {
                return;
            }
            Croods = data.ToCroods(x.PlotArea, x.GetRatio, y.GetRatio);
            foreach (var c in Croods)
            {
                var groups = GetGroups(c.X, c.Y);
                if (groups.Count == 0)
                {
                    AddToGroup("", c);
                }
                foreach (var g in groups.Values)
                {
                    AddToGroup(g.Name, c);
                }
            }
        }

        private void AddToGroup(string name, ChartCrood c)
        {
            if (!DataGroups.TryGetValue(name, out var list))
            {
                DataGroups[name] = list = new List<ChartCrood>();
            }
            list.Add(c);
        }

        /// <summary>
        /// The mapped point nearest to the given x position, or false when the series has none.
        /// </summary>
        public bool TryGetNearest(double x, out ChartCrood crood)
        {
            return Tools.TryGetNearest(Croods, x, out crood);
        }
    }

    /// <summary>
    /// An axis: maps values to places between its Start and End and draws its split labels and
    /// grid lines.
    /// </summary>
    public abstract class AxisVisual : VisualModule
    {
        protected AxisVisual(AxisPosition position)
        {
            Position = position;
        }

        public AxisPosition Position { get; set; }

        public bool IsHorizontal => Position == AxisPosition.Buttom || Position == AxisPosition.Top;

        /// <summary>
        /// Where the axis begins and ends in the plot area (left to right, bottom to top).
        /// </summary>
        public Point Start => PlotArea.BottomLeft;

        public Point End => IsHorizontal ? PlotArea.BottomRight : PlotArea.TopLeft;

        public DisplayScheme ValueDisplayScheme { get; set; } = new GenericScheme(null) { ValueFormat = "{0}" };

        /// <summary>
        /// The scheme of the split labels; the value scheme unless set.
        /// </summary>
        public DisplayScheme SplitDisplayScheme
        {
            get => _splitDisplayScheme ?? ValueDisplayScheme;
            set => _splitDisplayScheme = value;
        }

        private DisplayScheme _splitDisplayScheme;

        public virtual IFormatProvider FormatProvider => ValueDisplayScheme?.FormatProvider;

        public string SplitForeColor { get; set; } = BrushKeys.DataFieldValue;

        public double ChartFontSize { get; set; } = 12;

        public double SplitFontSize { get; set; } = 12;

        public bool IsAxisShow { get; set; } = true;

        public bool ShowGridLine { get; set; } = true;

        /// <summary>
        /// Whether the outermost grid lines close the plot area.
        /// </summary>
        public bool IsGridLineClose { get; set; }

        public string AxisBrushKey { get; set; } = BrushKeys.L1;

        public string GridLineBrushKey { get; set; } = BrushKeys.L1;

        private Pen _gridLinePen;

        public Pen GridLinePen
        {
            get => _gridLinePen ?? Theme.Pens.MakePen(GridLineBrushKey, 1);
            set => _gridLinePen = value;
        }

        private Pen _axisPen;

        public Pen AxisPen
        {
            get => _axisPen ?? Theme.Pens.MakePen(AxisBrushKey, 1);
            set => _axisPen = value;
        }

        /// <summary>
        /// The space between the axis line and its labels.
        /// </summary>
        public GridLength ShowValueMargin { get; set; } = new GridLength(4);

        /// <summary>
        /// The values to draw grid lines and labels at; unless set, the axis picks them from its
        /// data (into its VisualData's SplitValues item, with their places below).
        /// </summary>
        public List<IVariable> SplitValues { get; set; }

        public List<double> SortedSplitRatios { get; set; }

        public List<Point> SortedSplitPoints { get; set; }

        /// <summary>
        /// Where a value stands on the axis, 0 at Start and 1 at End; NaN for a value off it.
        /// </summary>
        public abstract double GetRatio(IVariable value);

        /// <summary>
        /// The offset from Start of a value's place on the axis.
        /// </summary>
        public virtual Vector GetPosition(IVariable value)
        {
            var ratio = GetRatio(value);
            return double.IsNaN(ratio) ? Tools.BadVector : Vector.Multiply(End - Start, ratio);
        }

        /// <summary>
        /// Sets the split points from the split ratios.
        /// </summary>
        protected void SetSplitPoints(List<double> ratios)
        {
            SortedSplitRatios = ratios;
            SortedSplitPoints = ratios == null ? null : ratios.ConvertAll(r => Tools.GetPointByRatio(End - Start, Start, r));
        }

        public override void PlotToDc(DrawingContext dc)
        {
            if (SortedSplitPoints == null || VisualData == null
                || !(VisualData.Items.TryGetValue(ContextDataItem.SplitValues, out var item) && item is List<IVariable> splitValues))
            {
                return;
            }
            var pen = GridLinePen;
            for (int i = 0; i < SortedSplitPoints.Count && i < splitValues.Count; i++)
            {
                var p = SortedSplitPoints[i];
                bool edge = i == 0 || i == SortedSplitPoints.Count - 1;
                if (ShowGridLine && (!edge || IsGridLineClose))
                {
                    if (IsHorizontal)
                        dc.DrawLine(pen, new Point(p.X, PlotArea.Top), new Point(p.X, PlotArea.Bottom));
                    else
                        dc.DrawLine(pen, new Point(PlotArea.Left, p.Y), new Point(PlotArea.Right, p.Y));
                }
                if (!IsAxisShow)
                {
                    continue;
                }
                var text = Weldalio.Sdk.Helpers.MakeFormattedText(SplitDisplayScheme?.GetTextFull(splitValues[i]) ?? string.Empty,
                    Theme.Brushes[SplitForeColor], SplitFontSize);
                var margin = Tools.GetActualLength(ShowValueMargin, IsHorizontal ? PlotArea.Height : PlotArea.Width);
                Point at;
                switch (Position)
                {
                    case AxisPosition.Left:
                        at = new Point(PlotArea.Left - margin - text.Width, p.Y - text.Height / 2);
                        break;
                    case AxisPosition.Right:
                        at = new Point(PlotArea.Right + margin, p.Y - text.Height / 2);
                        break;
                    case AxisPosition.Top:
                        at = new Point(p.X - text.Width / 2, PlotArea.Top - margin - text.Height);
                        break;
                    default:
                        at = new Point(p.X - text.Width / 2, PlotArea.Bottom + margin);
                        break;
                }
                dc.DrawText(text, at);
            }
        }
    }

    /// <summary>
    /// Turns a chart value into its text and text colour.
    /// </summary>
    public abstract class DisplayScheme
    {
        protected DisplayScheme(IFormatProvider formatProvider)
        {
            FormatProvider = formatProvider;
        }

        public IFormatProvider FormatProvider { get; set; }

        /// <summary>
        /// A composite format with the value as {0}.
        /// </summary>
        public string ValueFormat { get; set; } = "{0}";

        public abstract string GetTextFull<T>(T variable);

        public abstract string GetValueText<T>(T variable);

        public abstract string GetTextColor<T>(T variable);
    }

    /// <summary>
    /// The room left around a chart's plot area (left, top, right, bottom), in pixels or as a
    /// share of the chart's size.
    /// </summary>
    public class PaddingOffset
    {
        public PaddingOffset(double left, double top, double right, double bottom)
            : this(new GridLength(left), new GridLength(top), new GridLength(right), new GridLength(bottom))
        {
        }

        public PaddingOffset(GridLength left, GridLength top, GridLength right, GridLength bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public GridLength Left { get; set; }

        public GridLength Top { get; set; }

        public GridLength Right { get; set; }

        public GridLength Bottom { get; set; }

        /// <summary>
        /// The plot area inside a chart of the given size.
        /// </summary>
        public Rect GetPlotArea(Size size)
        {
            double left = Tools.GetActualLength(Left, size.Width);
            double right = Tools.GetActualLength(Right, size.Width);
            double top = Tools.GetActualLength(Top, size.Height);
            double bottom = Tools.GetActualLength(Bottom, size.Height);
            return new Rect(left, top, Math.Max(0, size.Width - left - right), Math.Max(0, size.Height - top - bottom));
        }
    }
}
