using System.Windows.Input;

namespace Weldalio.Resource.Cursors
{
    /// <summary>
    /// The cursors of the drawing tools and the chart hand. No cursor files ship with the
    /// program, so each is the system cursor closest to its use: the cross for the shape and
    /// ruler tools, the pen, the text beam, the hand and, for a grabbed chart, the move cursor.
    /// </summary>
    public static class CursorManager
    {
        public static Cursor Line => System.Windows.Input.Cursors.Cross;

        public static Cursor Ellipse => System.Windows.Input.Cursors.Cross;

        public static Cursor Rectangle => System.Windows.Input.Cursors.Cross;

        public static Cursor EraserHit => System.Windows.Input.Cursors.Cross;

        public static Cursor RulerBlack => System.Windows.Input.Cursors.Cross;

        public static Cursor RulerWhite => System.Windows.Input.Cursors.Cross;

        public static Cursor Pen => System.Windows.Input.Cursors.Pen;

        public static Cursor Text => System.Windows.Input.Cursors.IBeam;

        public static Cursor Hand => System.Windows.Input.Cursors.Hand;

        public static Cursor WeldalioHand => System.Windows.Input.Cursors.Hand;

        public static Cursor HandGrab => System.Windows.Input.Cursors.SizeAll;

        /// <summary>
        /// The same cursors, as the drawing tools name them.
        /// </summary>
        public static class Cursors
        {
            public static Cursor Line => CursorManager.Line;

            public static Cursor Ellipse => CursorManager.Ellipse;

            public static Cursor Rectangle => CursorManager.Rectangle;

            public static Cursor EraserHit => CursorManager.EraserHit;

            public static Cursor Pen => CursorManager.Pen;

            public static Cursor Text => CursorManager.Text;

            public static Cursor Hand => CursorManager.Hand;

            public static Cursor HandGrab => CursorManager.HandGrab;
        }
    }
}
