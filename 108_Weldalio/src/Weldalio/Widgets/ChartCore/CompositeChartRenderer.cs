/*
 * Draws bars and lines together on one host by clearing the host once and then running a bar
 * renderer and a line renderer in turn, with host clearing turned off for both so each adds its
 * own visual and lines end up over bars. Hit testing asks the line renderer first and falls back
 * to the bar renderer.
 */
using System.Windows;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Renderer that composites multiple chart renderers.
	/// </summary>
	public class CompositeChartRenderer : ChartRenderer
	{
		private BarChartRenderer _barRenderer = new BarChartRenderer();
		private LineChartRenderer _lineRenderer = new LineChartRenderer();

		/// <inheritdoc />
		public override void Render(ChartData data, ChartOptions options)
		{
			if (Host == null)
				return;

			// The only clear for this render; the child renderers get the same host and context
			// and must not clear it themselves.
			Host.Clear();

			_barRenderer.Host = Host;
			_barRenderer.Context = Context;
			_barRenderer.AutoClearHost = false;
			_barRenderer.Render(data, options);

			_lineRenderer.Host = Host;
			_lineRenderer.Context = Context;
			_lineRenderer.AutoClearHost = false;
			_lineRenderer.Render(data, options);
		}

		/// <inheritdoc />
		public override DataPoint GetDataPointAt(Point position, ChartData data)
		{
			// A line hit wins wherever both renderers report a point at the position.
			var lineHit = _lineRenderer.GetDataPointAt(position, data);
			if (lineHit != null)
				return lineHit;

			return _barRenderer.GetDataPointAt(position, data);
		}
	}
}
