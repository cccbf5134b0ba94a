using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// Pine Script 管理器接口。
    /// - 主要负责对 Pine Script（IPineScript）模型进行增删改查。
    /// - 可后续扩展批量操作、数据校验、权限控制等功能。
    /// - 所有操作均为本地操作，不依赖服务端RES。
    /// </summary>
    public interface IPineScriptManager : IWeldalioInterface
    {
        /// <summary>
        /// 获取所有已保存的 Pine Script 列表。
        /// </summary>
        /// <returns>所有 Pine Script 的列表。</returns>
        IReadOnlyList<IPineScript> GetAllScripts();

        /// <summary>
        /// 根据 ID 获取指定的 Pine Script。
        /// </summary>
        /// <param name="scriptID">Script 的唯一 ID。</param>
        /// <returns>匹配的 PineScript 对象，如果未找到则返回 null。</returns>
        IPineScript GetScriptByID(string scriptID);

        /// <summary>
        /// 创建一个新的 Pine Script，适用于新建策略指标。
        /// </summary>
        /// <param name="param"> 包含新建一个脚本所需要传入的参数，包含名称、描述、类型、脚本文本内容等</param>
        /// <returns>返回新建的策略指标，如果新建失败则返回null</returns>
        IPineScript CreateScript(IPineScriptParam param);

        /// <summary>
        /// 修改一个现有的 Pine Script（使用新的文本内容修改策略指标）。
        /// </summary>
        /// <param name="scriptID">Script 的 ID 值.</param>
        /// <param name="param">修改策略指标需要传入的参数，包含名称、描述、类型等.</param>
        /// <returns>修改成功返回true，失败则返回false</returns>
        bool UpdateScript(string scriptID, IPineScriptParam param);

        /// <summary>
        /// 删除一个现有的 Pine Script（根据 Script ID 删除对应的策略指标）。
        /// </summary>
        /// <param name="scriptID">Script 的 ID 值.</param>
        /// <returns>删除成功返回true，失败则返回false</returns>
        bool DeleteScript(string scriptID);

        /// <summary>
        /// 当 Pine Script 列表发生变化（增删改）时触发的事件。
        /// </summary>
        event EventHandler<PineScriptChangedEventArgs> ScriptChanged;
    }
}
