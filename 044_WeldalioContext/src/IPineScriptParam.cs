namespace Weldalio.Context
{
    /// <summary>
    /// 用于创建和修改脚本时传入的能够构建成IPineScript的参数，
    /// 仅用于定义传入的参数，不保存任何信息，这样传入统一的结构简化调用
    /// </summary>
    public interface IPineScriptParam
    {
        /// <summary>
        /// Pine Script的名称.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Pine Script的描述.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Pine Script的子类型.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Pine Script的源代码内容.
        /// </summary>
        string PineScriptObject { get; }
    }
}
