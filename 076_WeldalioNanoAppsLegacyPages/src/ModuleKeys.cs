/*
 * Three static key strings, each equal to its own field name, declared readonly rather than const.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 用于本地内容自适应保存的key
    /// </summary>
    internal sealed class ModuleKeys
    {
        public static readonly string TapeToolbar = "TapeToolbar";
        public static readonly string BidAskBoard = "BidAskBoard";
        public static readonly string StatusBoard = "StatusBoard";
    }
}
