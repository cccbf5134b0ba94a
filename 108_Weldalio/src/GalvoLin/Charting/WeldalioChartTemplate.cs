/*
 * Chart template base that sets axis font sizes from a size setting and redraws when the theme
 * changes. Assigning a new ChartSize updates the fonts on every X and Y axis and then asks the
 * chart to resize its plot, while assigning the current value does nothing.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using System;

namespace GalvoLin.Charting
{
    public abstract class WeldalioChartTemplate : ChartTemplate, ITemplateConfiguarable, INewThemeColorChangedInterface
    {
        public WeldalioChartTemplate(ChartPack chart)
            : base(chart)
        {
        }

        private ChartSize chartSize;

        public virtual ChartSize ChartSize
        {
            get => chartSize;
            set
            {
                // Equal values return early, so no resize happens. A value other than Small or
                // Large is stored and the plot resized, but no font is changed.
                if (chartSize == value) { return; }

                chartSize = value;

                switch (value)
                {
                    // Small and Large both keep the axis font at 12 and differ only in the split
                    // font, 11 for Small and 14 for Large.
                    case ChartSize.Small:
                        foreach (var item in Chart.Components.AxisXCollection)
                        {
                            item.ChartFontSize = 12;
                            item.SplitFontSize = 11;
                        }
                        foreach (var item in Chart.Components.AxisYCollection)
                        {
                            item.ChartFontSize = 12;
                            item.SplitFontSize = 11;
                        }
                        break;
                    case ChartSize.Large:
                        foreach (var item in Chart.Components.AxisXCollection)
                        {
                            item.ChartFontSize = 12;
                            item.SplitFontSize = 14;
                        }
                        foreach (var item in Chart.Components.AxisYCollection)
                        {
                            item.ChartFontSize = 12;
                            item.SplitFontSize = 14;
                        }
                        break;
                }
                Chart.ResizePlot();
            }
        }

        public virtual void ClearData()
        {
        }

        public virtual void HandleThemeColorChanged()
        {
            try
            {
                // A hidden template skips the replot. Any exception is logged with its message
                // rather than passed back to the caller that reported the theme change.
                if (IsVisible) Chart.Replot();
            }
            catch (Exception ex)
            {
                Logger.Error($"ChartTemplate Error:{ex.Message}");
            }
        }
    }
}
