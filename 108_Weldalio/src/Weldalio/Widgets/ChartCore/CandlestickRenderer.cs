using System.Windows;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Candlestick chart renderer.
	/// </summary>
	public class CandlestickRenderer : ChartRenderer
	{
		/// <inheritdoc />
		public override void Render(ChartData data, ChartOptions options)
		{
			
		}

		/// <summary>

		/// Finds data points at the specified point.

		/// </summary>

		/// <param name="position">A point.</param>

		/// <param name="data">Charting data.</param>

		/// <returns>Information about market data at the specified point.</returns>

		public override DataPoint GetDataPointAt(Point position, ChartData data)

		{

			// Hit testing always reports no data point here.
			return null;

		}
	}
}
