using System.Collections.Generic;

namespace Weldalio.Indicator;

/// <summary>
/// TradingView Pine Script 脚本解析和构建
/// </summary>
public partial class PineScript
{
    /// <summary>
    /// 原始脚本内容
    /// </summary>
    public string SourceText { get; private set; }

    /// <summary>
    /// Pine Script 版本
    /// </summary>
    public int Version { get; private set; }

    /// <summary>
    /// 脚本类型（indicator 或 strategy）
    /// </summary>
    public PineScriptType ScriptType { get; private set; }

    /// <summary>
    /// 脚本标题
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// 是否叠加在 K 线图上
    /// </summary>
    public bool Overlay { get; private set; }

    /// <summary>
    /// 输入参数列表
    /// </summary>
    private readonly List<PineScriptInput> _inputs = new();

    /// <summary>
    /// 输入参数列表（只读）
    /// </summary>
    public IReadOnlyList<PineScriptInput> Inputs => _inputs.AsReadOnly();

    /// <summary>
    /// 参数覆盖值（用户设置的值）
    /// </summary>
    private readonly Dictionary<string, object> _inputOverrides = new();

    /// <summary>
    /// 私有构造函数，强制使用 Parse 方法创建实例
    /// </summary>
    private PineScript()
    {
    }
}
