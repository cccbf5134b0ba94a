/*
 * Defines two size names, "normal" and "small", as string constants.
 */
namespace Weldalio.Core.Data
{
    /// <summary>
    /// 副屏配置大小
    /// </summary>
    public static class DeputyConfigConst
    {
        public const string NORMAL = "normal";
        public const string SMALL = "small";
    }
}
