/*
 * Hour is pinned to 1, so Minute is 2 and Second is 3.
 */
namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 时间类型日分时秒
    /// </summary>
    public enum TimeSpanType
    {
        None = 0,
        Hour=1,
        Minute,
        Second,
    }
}
