/*
 * Shared drawing settings for the charting canvas, reached through one lazily created instance: a
 * flag for continuing after a draw finishes, the current drawline state, a white handle brush and
 * the object color.
 */
using System.Windows;
using Module.Charting;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using Module.Charting.drawlineobject;


namespace Module.Charting {
	public class DrawingCanvas_instance {
		public DrawingCanvas_instance() { }

		/// <summary>
		/// Creates the instance on the first call; later calls return that same object.
		/// </summary>
		public static DrawingCanvas_instance get_instance() {
			if (instance == null) {
				instance = new DrawingCanvas_instance();
			}
			return instance;
		}

		private static DrawingCanvas_instance instance;
		public bool is_continue_when_draw_finish = false;
		public bool _is_ci_xi_state = false;
		public drawline_state _drawline_state;

		public SolidColorBrush handleBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
		/// <summary>
		/// Starts as all-zero ARGB until ObjectColor is assigned.
		/// </summary>
		public Color _clr = new Color();

		public Color ObjectColor {
			set { _clr = value; }
			get { return _clr; }
		}
	}
}
