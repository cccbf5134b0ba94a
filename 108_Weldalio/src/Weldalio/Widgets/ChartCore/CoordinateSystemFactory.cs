/*
 * Builds the pixel-to-value mapping an axis uses, choosing the implementation by axis type.
 * Category and discrete axes get a plain range mapping. Any other axis type falls through to a
 * continuous system, which is also given the chart's X values when data is supplied. The linear
 * variant covers the case with no data.
 */
namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 坐标系统工厂
    /// </summary>
    public static class CoordinateSystemFactory
    {
        /// <summary>
        /// 创建一个空的线性坐标系统（用于无数据时）
        /// </summary>
        /// <param name="pMin">像素最小值</param>
        /// <param name="pMax">像素最大值</param>
        /// <param name="vMin">数值最小值</param>
        /// <param name="vMax">数值最大值</param>
        public static ICoordinateSystem CreateLinearSystem(double pMin, double pMax, double vMin, double vMax)
        {
            return new LinearCoordinateSystem(pMin, pMax, vMin, vMax);
        }

        /// <summary>
        /// 根据轴类型创建坐标系统
        /// </summary>
        public static ICoordinateSystem CreateFromScale(
            ChartData data,
            double pMin,
            double pMax,
            AxisType type,
            double vMin,
            double vMax)
        {
            if (type == AxisType.Category)
            {
                return new CategoryCoordinateSystem(pMin, pMax, vMin, vMax);
            }

            if (type == AxisType.Discrete)
            {
                return new DiscreteCoordinateSystem(pMin, pMax, vMin, vMax);
            }

            var continuousSystem = new ContinuousCoordinateSystem(pMin, pMax, vMin, vMax);

            // A null data argument still yields a working continuous system; it just has no X
            // values attached.
            if (data != null)
            {
                continuousSystem.SetXValues(data.XValues);
            }

            return continuousSystem;
        }
    }
}
