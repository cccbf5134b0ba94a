/*
 * Icon states, passed to AlertAddTriggerredAHandler with the security.
 */
namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 图标状态
    /// </summary>
    public enum ImageType
    {
        Able,
        DisAble,
        Flashing,
        None
    }
}
