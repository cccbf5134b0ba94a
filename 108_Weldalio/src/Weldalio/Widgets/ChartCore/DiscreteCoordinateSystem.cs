/*
 * Maps linearly between a pixel span and a value span whose values are data indices. Point i is
 * drawn at ValueToPixel(i), and hit testing rounds a pixel back to the nearest index. Both
 * directions guard a zero-width span by returning the lower end instead of dividing by zero.
 */
using System;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 离散坐标系统 - 用于只显示有数据的点的轴
    /// 支持非均匀数据点分布，用于分时图等场景
    /// </summary>
    public class DiscreteCoordinateSystem : ICoordinateSystem
    {
        private readonly double _pixelMin;
        private readonly double _pixelMax;
        private readonly double _valueMin;
        private readonly double _valueMax;

        public CoordinateSystemType Type => CoordinateSystemType.Continuous;

        /// <summary>
        /// 创建离散坐标系统
        /// </summary>
        public DiscreteCoordinateSystem(double pixelMin, double pixelMax, double vMin, double vMax)
        {
            _pixelMin = pixelMin;
            _pixelMax = pixelMax;
            _valueMin = vMin;
            _valueMax = vMax;
        }

        /// <summary>
        /// 将值转换为像素位置
        /// </summary>
        public double ValueToPixel(double value)
        {
            // For example, with pixels 0–400 and values 0–9, index 3 maps to 0 + 3/9 × 400 ≈
            // 133.3.
            if (_valueMax == _valueMin) return _pixelMin;
            return _pixelMin + ((value - _valueMin) / (_valueMax - _valueMin)) * (_pixelMax - _pixelMin);
        }

        /// <summary>
        /// 将像素位置转换为值
        /// </summary>
        public double PixelToValue(double pixel)
        {
            if (_pixelMax == _pixelMin) return _valueMin;
            return _valueMin + ((pixel - _pixelMin) / (_pixelMax - _pixelMin)) * (_valueMax - _valueMin);
        }

        /// <summary>
        /// 获取数据点的X坐标（用于渲染）
        /// </summary>
        public double GetDataPointX(int index) => ValueToPixel(index);

        /// <summary>
        /// 查找鼠标位置对应的数据索引（O(1)复杂度）
        /// </summary>
        public int? FindIndexAtPixel(double pixel, int dataCount)
        {
            // Pixels outside the span give null. Rounding picks the nearest index, so 150 px gives
            // 3.375 and then 3. An index outside [0, dataCount) also gives null.
            if (pixel < _pixelMin || pixel > _pixelMax) return null;

            var value = PixelToValue(pixel);
            int index = (int)Math.Round(value);

            return (index >= 0 && index < dataCount) ? index : null;
        }
    }
}
