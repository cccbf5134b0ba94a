using Weldalio.Util;
using LightweightJsonConverter;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 发现悬浮编辑功能更改提示模块的处理消息
    /// </summary>
    public enum DoWhat
    {
        /// <summary>
        /// 刷新
        /// </summary>
        RefreshUI,

        /// <summary>
        /// 添加
        /// </summary>
        Add,

        /// <summary>
        /// 删除
        /// </summary>
        Delete
    }
}
