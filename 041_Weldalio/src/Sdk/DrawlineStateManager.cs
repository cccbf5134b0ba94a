/*
 * Keeps draw-line tool state in one instance created when the class is first used; the private
 * constructor leaves GetInstance as the only access, so all callers share the flags, which start
 * as IsOpenDrawLine false, IsFixed true and DrawlineCursor false.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 画线状态记录
    /// </summary>
    public class DrawlineStateManager
    {
        private static DrawlineStateManager _DrawlineInstance = new DrawlineStateManager();

        /// <summary>
        /// 是否显示画线指示点
        /// </summary>
        public bool DrawlineCursor { get; set; }

        /// <summary>
        /// 画线工具是否呼出
        /// </summary>
        public bool IsOpenDrawLine { get; set; } = false;

        /// <summary>
        /// 锁定手势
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
