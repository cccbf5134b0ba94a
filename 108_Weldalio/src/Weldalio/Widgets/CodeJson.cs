using System.Collections.Generic;
using static DrawLineTempCommon.Constant;

namespace Weldalio.Widgets;

/// <summary>
/// Json数据模型
/// </summary>
public class CodeJson
{
    /// <summary>
    /// 错误描述
    /// </summary>
    public string err_msg { get; set; } = string.Empty;

    /// <summary>
    /// 错误码
    /// </summary>
    public int err_code { get; set; } = -1;

    /// <summary>
    /// 代码串数组
    /// </summary>
    public List<string> data { get; set; } = new();
}
