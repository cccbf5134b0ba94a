using System;
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Hooks that let the multi-chart view drive a chart group, such as shadow and plot-range
    /// checks and callbacks.
    /// </summary>
    public interface IChartGroupForMultiChart : IChangeTrendCanldeSettable
    {
        bool IsOutPlotRange();
        void SetShadowEnable(bool enable);
        /// <summary>
        /// The callback gets a date and a price value.
        /// </summary>
        void RegistryFuncCallBack(Action<DateTime, double> action);

        void RegistryIndicatorCallBack(Action<Core.Period, List<string>, object> action);

        /// <summary>
        /// Whether the title stays simple: no crosshair quote header over it.
        /// </summary>
        bool ShowSimpleTrendTitle { get; set; }

        /// <summary>
        /// Leaves an empty width at the title's left (isLeft) or right.
        /// </summary>
        void SetTitleEmptyWidth(double width, bool isLeft);
    }
}
