/*
 * A chart contract combining security setting and container access with a FrameworkElement view.
 * It offers full and title-only replots, an indicator area set by left and right bounds, and a
 * business pack.
 */
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Config;

namespace Weldalio.DataVisualization
{
    public interface IChart : ISecurSettable, IGetContainer
    {
        FrameworkElement AsFrameworkElement();
        void Replot();
        void PlotIndicatorISArea(double left, double right);
        void RemoveIndicatorISArea();
        IPack bussinessPack { get; set; }

        /// <summary>
        /// 刷新标题栏信息
        /// </summary>
        void TitleInfoReplot();

        bool IsVisible { get; }
    }
}
