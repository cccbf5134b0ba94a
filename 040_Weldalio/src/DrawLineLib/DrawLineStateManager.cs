/*
 * Process-wide singleton holding the DrawlineCursor, IsOpenDrawLine and IsFixed flags, with
 * IsFixed starting true. The eagerly built instance and private constructor make GetInstance
 * return the same object every time; the flags are plain auto-properties with no locking or change
 * notification.
 */
namespace Weldalio.DrawLineLib
{
    public class DrawlineStateManager
    {
        private static DrawlineStateManager _DrawlineInstance = new DrawlineStateManager();

        public bool DrawlineCursor { get; set; }
        /// <summary>
        /// 是否打开画线
        /// </summary>
        public bool IsOpenDrawLine { get; set; }

        /// <summary>
        /// 是否固定画线
        /// </summary>
        public bool IsFixed { get; set; } = true;

        private DrawlineStateManager()
        {
        }

        public static DrawlineStateManager GetInstance()
        {
            return _DrawlineInstance;
        }
    }
}
