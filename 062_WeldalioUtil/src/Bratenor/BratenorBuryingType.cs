/*
 * Three kinds of tracked event, with values set explicitly from 0 to 2.
 */
namespace Weldalio.Util.Bratenor
{
    public enum BratenorBuryingType
    {
        action = 0, // 用户行为
        status = 1, // 页面交互（如页面拖动）
        show = 2, // 页面曝光
    }
}
