using System;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The chip distribution of the candle chart's right column (made by 063's ChipsContainer, which the candle
    /// group asks for its chip view): it hands the chart's candle cache to the built chip-distribution widget
    /// (108's ChipsDistrbutionWidget, made by its module as 108's ChipContainer makes it), whose jeton_control
    /// computes the chips of the last candle (041's formulas.CM; the candles' float shares, DQLTG, where the cache
    /// holds them) and whose canvas draws them. New candles, a new period or security compute them again; a colour
    /// change only redraws.
    /// </summary>
    public class ChipsDistributionNewWidget : UserControl
    {
        private ChipsDistrbutionWidget _chips;
        private Security _security = Security.BadSecurity;

        public IGetContainer Containers { get; set; }

        public ICandleOuterDataProvider candleDataCollection { get; set; }

        public Period period { get; set; } = Periods.day;

        public Security security
        {
            get => _security;
            set
            {
                _security = value ?? Security.BadSecurity;
                if (_chips != null)
                {
                    _chips.security = _security;
                    Recalculate();
                }
            }
        }

        public void SetCandleData(ICandleOuterDataProvider candles)
        {
            candleDataCollection = candles;
        }

        /// <summary>Builds the chip widget and computes the chips of the data held so far.</summary>
        public void FirstInit()
        {
            _chips = ModuleHost.CreateWidget(WidgetKeys.ChipsDistribution) as ChipsDistrbutionWidget
                     ?? (ChipsDistrbutionWidget)new ChipsDistributionModule().CreateWidget();
            _chips.security = _security;
            Content = _chips;
            SizeChanged += (sender, e) => Recalculate();
            Recalculate();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.UserColorChanged || type == EventType.Btn88ColorChanged || type == EventType.Btn90ColorChanged)
            {
                _chips?.HandleThemeColorChanged();
                return;
            }
            Recalculate();
        }

        /// <summary>
        /// The chips as they stood at the last candle of the chart's cache, over the chart's price range; without
        /// candles (or a security) the widget is cleared.
        /// </summary>
        private void Recalculate()
        {
            var candles = candleDataCollection?.GetAllCandleCacheData();
            if (_chips == null)
            {
                return;
            }
            if (candles == null || candles.Count == 0 || Security.IsNullOrBad(_security))
            {
                _chips.ClearChipData();
                return;
            }
            var jeton = _chips.data_control;
            jeton._data_dictionary = candles.ToDictionary(c => c.Key, c => c.Value);
            jeton.dic_time_to_DQLTG = candles.Where(c => c.Value.ContainsKey(QuoteFields.DQLTG))
                .ToDictionary(c => c.Key, c => c.Value[QuoteFields.DQLTG].ValueAsDouble());
            jeton.period = period;
            jeton.max_price = candleDataCollection.maxPrice;
            jeton.min_price = candleDataCollection.minPrice;
            jeton.height = ActualHeight > 0 ? ActualHeight : Containers?.GetPlotAreaData().PlotAreaHeight ?? double.NaN;
            jeton.timer = candles.Keys.Last();
            jeton.get_data_from_main_series_data(_security.Market);
            jeton.re_calc_jeton(jeton.timer, _security.Market);
        }
    }
}
