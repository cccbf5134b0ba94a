/*
 * Defines two period size names, "normal" and "small", as constants.
 */
namespace Weldalio.Core.Data
{
    /// <summary>
    /// 时间段的大小
    /// </summary>
    public static class PeriodConfigConst
    {
        public const string NORMAL = "normal";
        public const string SMALL = "small";
    }
}
