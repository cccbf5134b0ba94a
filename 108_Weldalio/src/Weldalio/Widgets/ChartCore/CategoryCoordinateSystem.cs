using System;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Coordinate system for discrete/categorical axes.
	/// </summary>
	public class CategoryCoordinateSystem : ICoordinateSystem
	{
		private readonly double _pixelMin;
		private readonly double _pixelMax;
		private readonly double _vMin;
		private readonly double _vMax;
		private readonly double _vRange;

		/// <inheritdoc />
		public CoordinateSystemType Type => CoordinateSystemType.Category;

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryCoordinateSystem"/> class.
		/// </summary>
		/// <param name="pixelMin">The minimum pixel position.</param>
		/// <param name="pixelMax">The maximum pixel position.</param>
		/// <param name="vMin">The minimum value.</param>
		/// <param name="vMax">The maximum value.</param>
		public CategoryCoordinateSystem(double pixelMin, double pixelMax, double vMin, double vMax)
		{
			_pixelMin = pixelMin;
			_pixelMax = pixelMax;
			_vMin = vMin;
			_vMax = vMax;
			_vRange = vMax - vMin;
		}

		/// <inheritdoc />
		public double ValueToPixel(double value)
		{
			// A zero value range maps every value to pixelMin and avoids a division by zero.
			return _vRange == 0 ? _pixelMin : _pixelMin + (value - _vMin) / _vRange * (_pixelMax - _pixelMin);
		}

		/// <inheritdoc />
		public double PixelToValue(double pixel)
		{
			return _pixelMax == _pixelMin ? _vMin : _vMin + (pixel - _pixelMin) / (_pixelMax - _pixelMin) * _vRange;
		}

		/// <inheritdoc />
		public double GetDataPointX(int index)
		{
			// Category i occupies values i to i + 1, and its point sits at the center of that
			// slot. For example, with a value range 0..4 over 0..400 px, index 1 maps to 150 px.
			return ValueToPixel(index + 0.5);
		}

		/// <inheritdoc />
		public int? FindIndexAtPixel(double pixel, int dataCount)
		{
			if (pixel < _pixelMin || pixel > _pixelMax)
				return null;

			var value = PixelToValue(pixel);
			// Flooring maps any pixel inside a slot to that slot's index.
			var index = (int)Math.Floor(value);

			return index < 0 || index >= dataCount ? null : (int?)index;
		}
	}
}
