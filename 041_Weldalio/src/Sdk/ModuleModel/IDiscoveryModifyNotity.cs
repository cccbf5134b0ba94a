using Weldalio.Util;
using LightweightJsonConverter;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 发现悬浮编辑功能更改提示模块的处理消息
    /// </summary>
    public interface IDiscoveryModifyNotity
    {
        /// <summary>
        /// Sends a refresh to the default view.
        /// </summary>
        void NotifyToDefault(RefreshType type, object data);
        /// <summary>
        /// Sends an operation to the control.
        /// </summary>
        void NotifyToControl(OpType type, object data);
    }
}
