using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// What a chart pane shows: a pack binds one data handler to one chart, draws the pane's grid
    /// and axes from the handler's axis handlers, and fills the pane's title bar from the handler's
    /// title values. Subclasses pick the handler and draw its series.
    /// </summary>
    public abstract class BasePack : IPack
    {
        private IPlotArea _plotAreaData;
        private readonly List<MainTitleControl> _titleControls = new List<MainTitleControl>();

        protected IChart bindChart;
        protected IStraightLineVisual gridLineVisual = new StraightLineVisual();
        protected IFormattedTextVisual xAxisVisual = new FormattedTextVisual();
        protected IFormattedTextVisual yLeftAxisVisual = new FormattedTextVisual();
        protected IFormattedTextVisual yRightAxisVisual = new FormattedTextVisual();

        public abstract string PackKey { get; protected set; }

        public abstract string PackName { get; protected set; }

        public abstract BaseDataHandler DataHandler { get; }

        public virtual Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Number format of the pane's values ("F2" for two decimals).
        /// </summary>
        public string Digit { get; set; } = "F2";

        /// <summary>
        /// Whether the pane draws its x-axis labels (only the bottom pane of a group does).
        /// </summary>
        public bool XAxisVisiblity { get; set; }

        /// <summary>
        /// The pane layout; the handler and its axis handlers share it.
        /// </summary>
        public virtual IPlotArea PlotAreaData
        {
            get => _plotAreaData;
            set
            {
                _plotAreaData = value;
                if (DataHandler != null)
                {
                    DataHandler.plotAreaData = value;
                }
            }
        }

        public List<QuoteField> AdditionFieldList => DataHandler.AdditionFieldList;

        public List<QuoteField> AdditionRealtimeFieldList => DataHandler.AdditionRealtimeFieldList;

        public bool IsNeedRequestOtherData => (DataHandler as IndicatorsBaseDataHandler)?.IsNeedRequestOtherData ?? false;

        /// <summary>
        /// The data of an indicator pane that needs more than the chart's own.
        /// </summary>
        public virtual Task RequestOtherData()
        {
            return (DataHandler as IndicatorsBaseDataHandler)?.RequestOtherData() ?? Task.CompletedTask;
        }

        public abstract void CalcPlotData(Security calSecurity = null, bool isPush = false);

        public abstract void PlotParameterInit(bool isPush = false);

        public abstract void ClearData();

        /// <summary>
        /// Puts the handler's visuals into the bound chart.
        /// </summary>
        public abstract void InitVisual();

        /// <summary>
        /// Binds the pack to its chart: the pane layout becomes the chart's, and the grid, the axes
        /// and the handler's visuals go into the chart.
        /// </summary>
        public virtual void SetContainer(IChart chart)
        {
            bindChart = chart;
            PlotAreaData = chart.GetPlotAreaData();
            chart.AdjustVisuals(gridLineVisual);
            chart.AdjustVisuals(xAxisVisual);
            chart.AdjustVisuals(yLeftAxisVisual);
            chart.AdjustVisuals(yRightAxisVisual);
            InitVisual();
        }

        /// <summary>
        /// The pack's values as JSON for export; packs without an export give null.
        /// </summary>
        public virtual JArray GetPackJsonData()
        {
            return null;
        }

        public List<string> GetYSliderValue(Point point)
        {
            return DataHandler.GetYSliderValue(point);
        }

        public DateTime GetDateTimeByMouseX(Point point)
        {
            return DataHandler.BaseXAxisHandler.GetDatetimeByMouseX(point.X);
        }

        public double GetMouseXByDatetime(DateTime dateTime)
        {
            return DataHandler.BaseXAxisHandler.GetMouseXByDatetime(dateTime);
        }

        public Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return DataHandler.GetMoveNextPoint(offest, date);
        }

        /// <summary>
        /// Shows the handler's title values for the bar at date (the last bar on the axis when no
        /// date is given) in the chart's title bar, one title control per value, reusing the
        /// controls of the previous call.
        /// </summary>
        public void TitleInfoControlInit(DateTime date = default)
        {
            if (bindChart == null)
            {
                return;
            }
            if (date == default)
            {
                date = DataHandler.BaseXAxisHandler.GetScales().LastOrDefault();
            }
            var titles = DataHandler.GetTitleInfoDataSet(date) ?? new List<MainTitleArgs>();
            var mask = bindChart.GetElementMask();
            for (int i = 0; i < titles.Count; i++)
            {
                var title = titles[i];
                if (i < _titleControls.Count)
                {
                    _titleControls[i].UpdateTitle(title.TitleMsg, title.TitleBrushKey, title.IsRise);
                    _titleControls[i].Margin = title.CurThickness;
                }
                else
                {
                    var control = new MainTitleControl(title.TitleMsg, title.TitleBrushKey, title.IsRise, title.CurThickness);
                    _titleControls.Add(control);
                    mask.AddTopControl(control, Dock.Left, true);
                }
            }
            while (_titleControls.Count > titles.Count)
            {
                mask.RemoveTopControl(_titleControls[_titleControls.Count - 1]);
                _titleControls.RemoveAt(_titleControls.Count - 1);
            }
        }
    }

    /// <summary>
    /// Base of the candle-chart packs: besides the grid and axes they draw the x-axis mark lines
    /// (period boundaries) under the candles.
    /// </summary>
    public abstract class CandleBasePack : BasePack
    {
        protected IStraightLineVisual xAxisMarkLinePlotter = new StraightLineVisual();

        public override void SetContainer(IChart chart)
        {
            chart.AdjustVisuals(xAxisMarkLinePlotter);
            base.SetContainer(chart);
        }

        /// <summary>
        /// The grid and axes of a candle sub-pane on the candle chart's sticks: the price axes as
        /// the K-line position setting says (0 both, 1 left, 2 right), the dates when the x axis
        /// is shown.
        /// </summary>
        protected void PlotCandleAxes(ICandleInnerDataProvider candles, bool isYAxisOverflow = false)
        {
            var xAxis = DataHandler.BaseXAxisHandler as CandleXAxisHandler;
            xAxis.LeftDefaultMargin = candles.LeftDefaultMargin;
            xAxis.StickInterval = candles.stickInterval;
            xAxis.StickWidth = candles.stickWidth;
            xAxis.Candle_period = candles.KlinePeriod;
            xAxis.NeedSplit = true;
            var lines = xAxis.GetVerticalParameter();
            lines.AddRange(DataHandler.BaseYAxisHandler.GetHorizontalParameter());
            gridLineVisual.ListLineParameter = lines;
            var position = Weldalio.Sdk.ChartConfigManager.ChartShowConfig.KLinePositionSetting;
            yLeftAxisVisual.DataParameter = position == 0 || position == 1
                ? DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow) : new FormattedTextDataSet();
            yRightAxisVisual.DataParameter = position == 0 || position == 2
                ? DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow) : new FormattedTextDataSet();
            if (XAxisVisiblity)
            {
                var marks = xAxis.GetCandleAxisPlotParamer();
                xAxisVisual.DataParameter = marks.Item1;
                xAxisMarkLinePlotter.ListLineParameter = marks.Item2;
            }
            else
            {
                xAxisVisual.DataParameter.Clear();
                xAxisMarkLinePlotter.ListLineParameter.Clear();
            }
        }
    }
}
