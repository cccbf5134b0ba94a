/*
 * Holds one process-wide logger set by InitLogger. Logger stays null until that call, and each
 * later call replaces the logger.
 */
namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// 日志系统控制者
    /// </summary>
    public static class LoggerAbilityControl
    {
        private static ILogger? logger;

        /// <summary>
        /// 初始化日志模块
        /// </summary>
        public static void InitLogger(ILogger logger)
        {
            LoggerAbilityControl.logger = logger;
        }

        public static ILogger? Logger =>logger;
    }



}
