/*
 * Maps values to pixels linearly between a value range and a pixel range, and treats a data
 * point's index itself as its X value. For example, pixels 0 to 500 over values 0 to 10 place
 * index 3 at pixel 150.
 */
using System;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Coordinate system for continuous data with linear mapping.
	/// </summary>
	public class LinearCoordinateSystem : ICoordinateSystem
	{
		private readonly double _pixelMin;
		private readonly double _pixelMax;
		private readonly double _valueMin;
		private readonly double _valueMax;
		private readonly double _valueRange;

		/// <inheritdoc />
		public CoordinateSystemType Type => CoordinateSystemType.Continuous;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearCoordinateSystem"/> class.
		/// </summary>
		public LinearCoordinateSystem(double pixelMin, double pixelMax, double vMin, double vMax)
		{
			_pixelMin = pixelMin;
			_pixelMax = pixelMax;
			_valueMin = vMin;
			_valueMax = vMax;
			_valueRange = vMax - vMin;
		}

		/// <inheritdoc />
		public double ValueToPixel(double value)
		{
			// A zero value range puts every value at the minimum pixel instead of dividing by
			// zero.
			return _valueRange == 0 ? _pixelMin : _pixelMin + (value - _valueMin) / _valueRange * (_pixelMax - _pixelMin);
		}

		/// <inheritdoc />
		public double PixelToValue(double pixel)
		{
			return _pixelMax == _pixelMin ? _valueMin : _valueMin + (pixel - _pixelMin) / (_pixelMax - _pixelMin) * _valueRange;
		}

		/// <inheritdoc />
		public double GetDataPointX(int index)
		{
			// The index is used as the value, so points are evenly spaced one unit apart whatever
			// their real X values.
			return ValueToPixel(index);
		}

		/// <inheritdoc />
		public int? FindIndexAtPixel(double pixel, int dataCount)
		{
			if (pixel < _pixelMin || pixel > _pixelMax)
				return null;

			// The pixel's value is rounded to the nearest index: with 50 px per unit, pixel 170
			// gives 3.4 and so index 3, and results outside 0 to dataCount - 1 give null.
			var value = (int)Math.Round(PixelToValue(pixel));
			return value < 0 || value >= dataCount ? null : (int?)value;
		}
	}
}
