/*
 * Scroll step choices: three rows (0) or one full screen (1).
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 列表滚动方式
    /// </summary>
    public enum ListScrollType
    {
        ThreeRows = 0,
        OneScreen = 1,
    }
}
