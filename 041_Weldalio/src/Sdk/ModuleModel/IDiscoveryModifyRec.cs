using Weldalio.Util;
using LightweightJsonConverter;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 发现悬浮编辑功能更改提示模块的处理消息
    /// </summary>
    public interface IDiscoveryModifyRec
    {
        /// <summary>
        /// Receives the refresh that NotifyToDefault sends.
        /// </summary>
        void RefreshDefault(RefreshType type, object data);

        /// <summary>
        /// Receives the operation that NotifyToControl sends.
        /// </summary>
        void RefreshControl(OpType type, object data);

        /// <summary>
        /// Sets whether the popup stays on top.
        /// </summary>
        void SetPopupTopMost(bool TopMost);
    }
}
