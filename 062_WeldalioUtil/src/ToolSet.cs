namespace Weldalio.Util
{
    /// <summary>
    /// Hevo工具集合
    /// </summary>
    public class ToolSet
    {
        /// <summary>
        /// 工具集
        /// </summary>
        public static ToolSet Current { get; } = new ToolSet();

        /// <summary>
        /// Private so Current stays the only instance; callers assign Logger and BratenorControl on it.
        /// </summary>
        private ToolSet()
        { }

        /// <summary>
        /// 日志工具
        /// </summary>
        public ILogger Logger { get; set; }


        /// <summary>
        /// 学习回路控制
        /// </summary>
        public IBratenorControl BratenorControl { get; set; }
    }
}
