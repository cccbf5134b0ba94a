/*
 * Stores caller-chosen values for the parsed inputs and merges them over the defaults. The setters
 * find an input by title or variable name, ignoring case, and store the value in _inputOverrides
 * under that input's own Title. The getters return the override where one exists and the input's
 * typed default otherwise. Each setter returns the same instance, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Indicator;

public partial class PineScript
{
    /// <summary>
    /// 设置参数值（通过标题）
    /// </summary>
    public PineScript SetInput(string title, object value)
    {
        var input = _inputs.FirstOrDefault(i =>
            i.Title.Equals(title, StringComparison.OrdinalIgnoreCase));

        if (input == null)
            throw new ArgumentException($"未找到标题为 '{title}' 的参数", nameof(title));

        // Keying by input.Title rather than the argument gives each input one key whatever casing
        // the caller used. For example, SetInput("LENGTH", 20) on an input titled "Length" stores
        // under "Length", and a later set replaces the earlier value.
        _inputOverrides[input.Title] = value;
        return this;
    }

    /// <summary>
    /// 设置参数值（通过变量名）
    /// </summary>
    public PineScript SetInputByVarName(string varName, object value)
    {
        var input = _inputs.FirstOrDefault(i =>
            i.VarName.Equals(varName, StringComparison.OrdinalIgnoreCase));

        if (input == null)
            throw new ArgumentException($"未找到变量名为 '{varName}' 的参数", nameof(varName));

        // The value is stored under the title here too, so it reads back through the getters
        // exactly like a value set by title.
        _inputOverrides[input.Title] = value;
        return this;
    }

    /// <summary>
    /// 批量设置参数
    /// </summary>
    public PineScript SetInputs(Dictionary<string, object> inputs)
    {
        // Entries apply one at a time. If an unknown title makes SetInput throw, the entries
        // already applied stay set.
        foreach (var kvp in inputs)
        {
            SetInput(kvp.Key, kvp.Value);
        }
        return this;
    }

    /// <summary>
    /// 获取参数值（用于显示）
    /// </summary>
    public object? GetInputValue(string title)
    {
        if (_inputOverrides.TryGetValue(title, out var value))
            return value;

        var input = _inputs.FirstOrDefault(i =>
            i.Title.Equals(title, StringComparison.OrdinalIgnoreCase));

        return input?.GetTypedDefaultValue();
    }

    /// <summary>
    /// 清除所有参数覆盖
    /// </summary>
    public PineScript ClearInputOverrides()
    {
        _inputOverrides.Clear();
        return this;
    }

    /// <summary>
    /// 获取所有输入参数的字典（包括覆盖的）
    /// </summary>
    public Dictionary<string, object> GetInputsDictionary()
    {
        var result = new Dictionary<string, object>();

        foreach (var input in _inputs)
        {
            if (_inputOverrides.TryGetValue(input.Title, out var overrideValue))
            {
                result[input.Title] = overrideValue;
            }
            else
            {
                var defaultValue = input.GetTypedDefaultValue();
                // An input whose typed default is null and has no override is left out, so the
                // result can hold fewer entries than Inputs.
                if (defaultValue != null)
                {
                    result[input.Title] = defaultValue;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 获取所有被覆盖的参数字典
    /// </summary>
    public Dictionary<string, object> GetOverriddenInputsDictionary()
    {
        return new Dictionary<string, object>(_inputOverrides);
    }
}
