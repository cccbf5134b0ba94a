using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// 客户端PineScript模型对象接口。
    /// - 使用方需要实现该接口以声明Pine Script的结构
    /// - 该接口同样暴露给Pine Script引擎使用，以序列化PineScript
    /// </summary>
    /// <remarks>
    /// 该接口不应该被反序列化
    /// </remarks>
    public interface IPineScript
    {
        /// <summary>
        /// 获取当前Pine Script的唯一ID
        /// </summary>
        string ID { get; }

        /// <summary>
        /// 获取当前Pine Script的名称（策略名称应该唯一）
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 获取当前Pine Script的描述
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 获取当前Pine Script的子类型（如果有）
        /// </summary>
        string Type { get; }

        /// <summary>
        /// 获取当前Pine Script的所属者，目前默认为空
        /// </summary>
        string Owner { get; }

        /// <summary>
        /// 获取当前Pine Script的标题
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 获取当前Pine Script的模式（主窗口 pane、副窗口 subpane、叠加 overlay）,目前叠加类型样式对象都是空，后续有扩展，应该也要放在Style中
        /// </summary>
        string Model { get; }

        /// <summary>
        /// 获取当前Pine Script的完整源代码内容
        /// </summary>
        string ScriptSourceCode { get; }

        /// <summary>
        /// 获取Pine Script元数据
        /// </summary>
        Dictionary<string, string> MetaData { get; }
    }
}
