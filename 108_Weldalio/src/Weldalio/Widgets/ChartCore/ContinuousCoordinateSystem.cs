using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Coordinate system for continuous (nonuniform) data using actual x-values.
	/// </summary>
	public class ContinuousCoordinateSystem : ICoordinateSystem
	{
		private readonly double _pixelMin;
		private readonly double _pixelMax;
		private readonly double _valueMin;
		private readonly double _valueMax;
		private readonly double _valueRange;
		private List<double> _xValues;

		/// <inheritdoc />
		public CoordinateSystemType Type => CoordinateSystemType.Continuous;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContinuousCoordinateSystem"/> class.
		/// </summary>
		/// <param name="pixelMin">The minimum pixel position.</param>
		/// <param name="pixelMax">The maximum pixel position.</param>
		/// <param name="valueMin">The minimum value.</param>
		/// <param name="valueMax">The maximum value.</param>
		public ContinuousCoordinateSystem(double pixelMin, double pixelMax, double valueMin, double valueMax)
		{
			_pixelMin = pixelMin;
			_pixelMax = pixelMax;
			_valueMin = valueMin;
			_valueMax = valueMax;
			_valueRange = valueMax - valueMin;
		}

		/// <summary>
		/// Sets the x-values for indexed lookup.
		/// </summary>
		/// <param name="values">The list of x-values.</param>
		public void SetXValues(List<double> values) => _xValues = values;

		/// <inheritdoc />
		public double ValueToPixel(double value)
		{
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
			// Indices outside the stored X values, or all indices when no X values are set, fall
			// back to treating the index itself as the X value.
			return _xValues == null || index < 0 || index >= _xValues.Count 
				? ValueToPixel(index)
				: ValueToPixel(_xValues[index]);
		}

		/// <inheritdoc />
		public int? FindIndexAtPixel(double pixel, int dataCount)
		{
			if (pixel < _pixelMin || pixel > _pixelMax || _xValues == null)
				return null;

			var value = PixelToValue(pixel);
			return FindClosest(value);
		}

		/// <summary>
		/// Binary search over X values, which must be sorted ascending. It returns the index whose
		/// value is nearest the target, preferring the lower index on a tie. An empty list gives -1.
		/// </summary>
		private int FindClosest(double target)
		{
			if (_xValues == null || _xValues.Count == 0)
				return -1;

			int low = 0, high = _xValues.Count - 1;
			while (low <= high)
			{
				int mid = (low + high) / 2;
				if (_xValues[mid] < target) low = mid + 1;
				else high = mid - 1;
			}
			// For example, X values [10, 20, 30] with target 14 give 0 (the value 10), and target
			// 35 gives 2.
			int idx = Math.Min(_xValues.Count - 1, Math.Max(0, low));
			if (idx > 0 && target - _xValues[idx - 1] <= _xValues[idx] - target) idx--;
			return idx;
		}
	}
}
