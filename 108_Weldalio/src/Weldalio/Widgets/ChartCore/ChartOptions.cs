/*
 * Plain settings containers for a chart, each with its defaults set in property initializers.
 * ChartOptions bundles one instance of each group (layout, visuals, interaction, series defaults
 * and the two axes) so a chart is configured through a single object. The classes hold no logic;
 * the code that reads them decides how each value is used.
 */
using System;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    public class ChartOptions
    {
        /// <summary>
        /// Every group is created eagerly, so none of these properties is null unless a caller
        /// assigns null.
        /// </summary>
        public LayoutOptions Layout { get; set; } = new LayoutOptions();
        public VisualOptions Visual { get; set; } = new VisualOptions();
        public InteractionOptions Interaction { get; set; } = new InteractionOptions();
        public SeriesOptions SeriesDefaults { get; set; } = new SeriesOptions();
        public XAxisOptions XAxis { get; set; } = new XAxisOptions();
        public YAxisOptions YAxis { get; set; } = new YAxisOptions();
    }

    public class LayoutOptions
    {
        public bool AutoAdjustMargins { get; set; } = true;
        public Thickness Margin { get; set; } = new Thickness(5);
        public double AxisLeftWidth { get; set; } = 50;
        public double AxisBottomHeight { get; set; } = 40;
    }

    public class VisualOptions
    {
        public bool ShowGrid { get; set; } = true;
        public bool ShowAxis { get; set; } = true;
        public bool ShowLegend { get; set; } = true;
        public bool AlwaysShowLegend { get; set; } = true;
        public bool ShowBorder { get; set; } = false;
        /// <summary>
        /// Colors are strings defaulted from BrushKeys constants, not brush objects.
        /// </summary>
        public string GridColor { get; set; } = BrushKeys.L1;
        public string AxisColor { get; set; } = BrushKeys.L1;
        public string AxisLabelColor { get; set; } = BrushKeys.C2;
        /// <summary>
        /// Optional callbacks that default to null; the cursor variant receives an int in addition
        /// to the series.
        /// </summary>
        public Func<DataSeries, string>? LegendItemValueFormatter { get; set; }
        public Func<DataSeries, int, string>? LegendItemCursorFormatter { get; set; }
        /// <summary>
        /// No initializer, so it takes the enum's default value.
        /// </summary>
        public HorizontalAlignment LegendAlignment { get; set; }
        public bool StackBars { get; set; } = false;
    }

    public class SeriesOptions
    {
        public double LineThickness { get; set; } = 1.0;
        public double PointSize { get; set; } = 7;
        public double FillOpacity { get; set; } = 1.0;
        public bool FillArea { get; set; } = false;
    }

    public class InteractionOptions
    {
        public bool ShowCrosshair { get; set; } = true;
        public bool ShowTooltip { get; set; } = true;
        public bool EnableZoom { get; set; } = false;
        public bool EnablePan { get; set; } = false;
        /// <summary>
        /// Together with MaxZoomScale, bounds the zoom scale between 0.01 and 100, that is from a
        /// hundredth to a hundredfold.
        /// </summary>
        public double MinZoomScale { get; set; } = 0.01;
        public double MaxZoomScale { get; set; } = 100;
        public bool EnableKeyboardNavigation { get; set; } = true;
        public Func<double, int, string>? TooltipTitleProvider { get; set; }
    }

    public class XAxisOptions
    {
        public string Title { get; set; } = "时间";
        /// <summary>
        /// Type and DataType have no initializer and take their enums' default values.
        /// </summary>
        public AxisType Type { get; set; }
        public XAxisDataType DataType { get; set; }
        /// <summary>
        /// LabelFormat and TooltipFormat are .NET custom date-time patterns, e.g. "HH:mm" renders
        /// 14:05 and "MM/dd HH:mm" renders 03/07 14:05.
        /// </summary>
        public string LabelFormat { get; set; } = "HH:mm";
        public string TooltipFormat { get; set; } = "MM/dd HH:mm"; 
        public bool ShowTicks { get; set; } = true;
        public bool ShowGridLines { get; set; } = true;
        public int MaxLabelCount { get; set; } = 12;
        
        /// <summary>
        /// Nullable, so each has an unset state distinct from any numeric value.
        /// </summary>
        public double? FixedMin { get; set; }
        public double? FixedMax { get; set; }
        public double? FixedStep { get; set; }
        public double? MinVisibleRange { get; set; }
        /// <summary>
        /// Non-nullable companion to MinVisibleRange, defaulting to 10.
        /// </summary>
        public double DefaultMinVisibleRange { get; set; } = 10;
        public double BarWidthRatio { get; set; } = 0.5;
        
        public bool UseSmartDateLabels { get; set; } = false; 
        public int SmartDateLabelMaxCount { get; set; } = 3; 
        /// <summary>
        /// Takes two doubles and returns a sequence of tick values; null by default.
        /// </summary>
        public Func<double, double, System.Collections.Generic.IEnumerable<double>>? CustomTickProvider { get; set; }
    }

    public class YAxisOptions
    {
        public ValueFormatType Format { get; set; } = ValueFormatType.Smart;
        public bool AutoScaleVisibleRange { get; set; } = true;
        public bool IncludeZero { get; set; } = false;
        public bool ShowGridLines { get; set; } = true;
        
        /// <summary>
        /// 上边距比例。0.15 表示顶部留 15% 的空间。
        /// </summary>
        public double TopMarginRatio { get; set; } = 0.15;
        /// <summary>
        /// Bottom-edge counterpart of TopMarginRatio, 0.10 by default.
        /// </summary>
        public double BottomMarginRatio { get; set; } = 0.10;
        
        public ReferenceLineConfig? ReferenceLine { get; set; }
    }

    public class ReferenceLineConfig
    {
        /// <summary>
        /// No initializer, so the reference line sits at 0 unless set.
        /// </summary>
        public double Value { get; set; }
        public string Color { get; set; } = BrushKeys.L2;
        public double Thickness { get; set; } = 1;
        public bool IsDashed { get; set; } = true;
        
        /// <summary>
        /// 是否为对称零点线。
        /// </summary>
        public bool IsSymmetricCenter { get; set; } = false;
    }
}
