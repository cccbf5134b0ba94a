/*
 * Chooses the thread an event handler runs on: publisher, UI or background.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 事件处理所在线程
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread = 0,
        UIThread = 1,
        BackgroundThread = 2,
    }
}
