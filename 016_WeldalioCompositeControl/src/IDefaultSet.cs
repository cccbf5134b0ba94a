/*
 * Implemented by settings components that can restore their defaults.
 */
namespace Weldalio.CompositeControl
{
    public interface IDefaultSet
    {
        /// <summary>
        /// 恢复默认设置
        /// </summary>
        void ReSet();
    }
}
