/*
 * Shared drawing settings, created on first request by get_instance and read or set through public
 * fields.
 */
using Weldalio.UI;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class DrawingCanvas_instance
    {
        private static DrawingCanvas_instance instance;

        public string handleBrushKey = BrushKeys.Gray7;
        public bool is_continue_when_draw_finish;
        public bool _is_ci_xi_state;
        public drawline_state _drawline_state;
        public Color _clr;

        public DrawingCanvas_instance()
        {
            
        }
        /// <summary>
        /// Later calls return the first object; the public constructor still makes separate ones.
        /// </summary>
        public static DrawingCanvas_instance get_instance()
        {
            if (instance == null)
            {
                instance = new DrawingCanvas_instance();
            }
            return instance;
        }

        /// <summary>
        /// Same value as _clr.
        /// </summary>
        public Color ObjectColor { get => _clr; set => _clr = value; }
    }
}
