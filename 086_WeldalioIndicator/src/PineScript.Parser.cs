/*
 * Builds a PineScript from source text by regular-expression scanning. Parse rejects blank text,
 * then reads the version marker, the first indicator or strategy declaration, and every assignment
 * from an input call. Each input call's arguments are split at top-level commas and read as a
 * positional default and title plus named parameters. All values are kept as strings with
 * surrounding quote characters trimmed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Weldalio.Indicator;

public partial class PineScript
{
    /// <summary>
    /// 解析 Pine Script 脚本
    /// </summary>
    public static PineScript Parse(string scriptText)
    {
        if (string.IsNullOrWhiteSpace(scriptText))
            throw new ArgumentException("脚本文本不能为空", nameof(scriptText));

        var script = new PineScript
        {
            SourceText = scriptText
        };

        // 解析版本
        script.ParseVersion();

        // 解析脚本类型和标题
        script.ParseDeclaration();

        // 解析输入参数
        script.ParseInputs();

        return script;
    }

    /// <summary>
    /// 解析版本信息
    /// </summary>
    private void ParseVersion()
    {
        var match = Regex.Match(SourceText, @"//@version\s*=\s*(\d+)");
        // Without a //@version=N marker, the version defaults to 5. The first marker wins, and a
        // digit run too large for int makes int.Parse throw.
        Version = match.Success ? int.Parse(match.Groups[1].Value) : 5;
    }

    /// <summary>
    /// 解析声明（indicator 或 strategy）
    /// </summary>
    private void ParseDeclaration()
    {
        var pattern = @"(indicator|strategy)\s*\(\s*[""']([^""']+)[""']([^)]*)\)";
        // Singleline lets the declaration span lines. Group 2 is the quoted title, which cannot
        // contain quote characters, and group 3 runs up to the first ')'. For example,
        // indicator("My RSI", overlay=true) gives the title My RSI and group 3 ", overlay=true".
        var match = Regex.Match(SourceText, pattern, RegexOptions.Singleline);

        if (match.Success)
        {
            ScriptType = match.Groups[1].Value.ToLower() == "strategy"
                ? PineScriptType.Strategy
                : PineScriptType.Indicator;

            Title = match.Groups[2].Value;

            // 解析 overlay 参数
            var parameters = match.Groups[3].Value;
            Overlay = Regex.IsMatch(parameters, @"overlay\s*=\s*true", RegexOptions.IgnoreCase);
        }
        else
        {
            ScriptType = PineScriptType.Unknown;
            Title = "Untitled";
            Overlay = false;
        }
    }

    /// <summary>
    /// 解析输入参数
    /// </summary>
    private void ParseInputs()
    {
        _inputs.Clear();

        // 匹配 input.xxx() 或 input() 形式
        var pattern = @"(\w+)\s*=\s*input(?:\.(\w+))?\s*\(((?:[^()]|(?<o>\()|(?<-o>\)))+(?(o)(?!)))\)";
        // The argument capture balances nested parentheses, so a call like input.int(f(1), title="x")
        // yields all of its arguments.
        var matches = Regex.Matches(SourceText, pattern);

        foreach (Match match in matches)
        {
            var input = ParseSingleInput(match);
            if (input != null)
                _inputs.Add(input);
        }
    }

    /// <summary>
    /// 解析单个输入参数
    /// </summary>
    private PineScriptInput? ParseSingleInput(Match match)
    {
        var varName = match.Groups[1].Value;
        var typeStr = match.Groups[2].Value;
        var argsString = match.Groups[3].Value;

        var input = new PineScriptInput
        {
            VarName = varName,
            InputType = ParseInputType(typeStr)
        };

        // 解析参数（使用括号计数器来正确处理嵌套）
        var args = SplitArguments(argsString);

        // 第一个参数通常是默认值或标题
        if (args.Count > 0)
        {
            // The first argument is taken as the default. A defval= found by the loop below
            // replaces it, because named values are applied after the positional ones.
            input.DefaultValue = args[0].Trim().Trim('"', '\'');
        }

        // The second argument counts as a title only when it doesn't start with name =. So
        // input.int(14, minval=1) sets no title here, and the title later falls back to the
        // variable name.
        if (args.Count > 1 && !Regex.IsMatch(args[1], @"^\s*\w+\s*="))
        {
            input.Title = args[1].Trim().Trim('"', '\'');
        }

        // 解析命名参数
        foreach (var arg in args)
        {
            // The pattern is unanchored, and .+ stops at a line break. Names are compared
            // lowercased, and names missing from the switch, such as inline, are ignored.
            var namedMatch = Regex.Match(arg, @"(\w+)\s*=\s*(.+)");
            if (namedMatch.Success)
            {
                var paramName = namedMatch.Groups[1].Value.ToLower();
                var paramValue = namedMatch.Groups[2].Value.Trim().Trim('"', '\'');

                switch (paramName)
                {
                    case "title":
                        input.Title = paramValue;
                        break;
                    case "defval":
                        input.DefaultValue = paramValue;
                        break;
                    case "minval":
                        input.MinValue = paramValue;
                        break;
                    case "maxval":
                        input.MaxValue = paramValue;
                        break;
                    case "step":
                        input.Step = paramValue;
                        break;
                    case "options":
                        input.Options = ParseOptions(paramValue);
                        break;
                    case "tooltip":
                        input.Tooltip = paramValue;
                        break;
                    case "group":
                        input.Group = paramValue;
                        break;
                }
            }
        }

        // 如果没有指定 title，使用变量名
        if (string.IsNullOrEmpty(input.Title))
        {
            input.Title = varName;
        }

        // 根据 InputType 和默认值推断具体的输入模式
        input.InferInputMode();

        return input;
    }

    /// <summary>
    /// 解析输入类型
    /// </summary>
    private PineInputType ParseInputType(string typeStr)
    {
        // Group 2's value is empty rather than null when there is no type suffix, so a bare
        // input() takes the empty-string branch. A suffix not listed, such as text_area, becomes
        // Unknown.
        return typeStr?.ToLower() switch
        {
            "int" => PineInputType.Int,
            "float" => PineInputType.Float,
            "bool" => PineInputType.Bool,
            "string" => PineInputType.String,
            "color" => PineInputType.Color,
            "timeframe" => PineInputType.Timeframe,
            "symbol" => PineInputType.Symbol,
            "source" => PineInputType.Source,
            "session" => PineInputType.Session,
            "time" => PineInputType.Time,
            // input() 默认是 source 类型
            "" or null => PineInputType.Source,
            _ => PineInputType.Unknown
        };
    }

    /// <summary>
    /// 分割函数参数（处理嵌套括号）
    /// </summary>
    /// <param name="argsString">参数字符串</param>
    /// <returns>分割后的参数列表</returns>
    private List<string> SplitArguments(string argsString)
    {
        var args = new List<string>();
        var currentArg = "";
        var bracketCount = 0;
        var inString = false;
        var stringChar = '"';

        // Quote state is tracked so that commas and brackets inside strings are kept, and a quote
        // of the other kind inside a string is plain text. For example, 14, "A, B", color.new(x,
        // 50) splits into 14, "A, B" and color.new(x, 50).
        foreach (var c in argsString)
        {
            // 处理字符串内容
            if (!inString && (c == '"' || c == '\''))
            {
                inString = true;
                stringChar = c;
                currentArg += c;
                continue;
            }

            // 处理字符串结束
            if (inString && c == stringChar)
            {
                inString = false;
                currentArg += c;
                continue;
            }

            // 在字符串内部，直接添加字符
            if (inString)
            {
                currentArg += c;
                continue;
            }

            // 统计括号
            if (!inString && (c == '(' || c == '['))
            {
                // Parentheses and brackets are counted together. A negative count, from an
                // unbalanced ')', stops all later splitting.
                bracketCount++;
                currentArg += c;
                continue;
            }

            if (!inString && (c == ')' || c == ']'))
            {
                bracketCount--;
                currentArg += c;
                continue;
            }

            // 在顶层遇到逗号，分割参数
            if (!inString && bracketCount == 0 && c == ',')
            {
                // Each piece is trimmed. An empty middle piece is kept as an empty string, but a
                // blank last piece is dropped, so a,,b gives a, an empty string and b.
                args.Add(currentArg.Trim());
                currentArg = "";
                continue;
            }

            currentArg += c;
        }

        // 添加最后一个参数
        if (!string.IsNullOrWhiteSpace(currentArg))
        {
            args.Add(currentArg.Trim());
        }

        return args;
    }

    /// <summary>
    /// 解析选项列表
    /// </summary>
    private List<string> ParseOptions(string optionsStr)
    {
        var options = new List<string>();

        // 匹配 ["option1", "option2"] 格式
        var arrayMatch = Regex.Match(optionsStr, @"\[([^\]]+)\]");
        if (arrayMatch.Success)
        {
            // Only the first [...] is read, and it is split on every comma, including commas
            // inside quoted options. options=[] does not match and yields an empty list rather
            // than null.
            var items = arrayMatch.Groups[1].Value.Split(',');
            foreach (var item in items)
            {
                options.Add(item.Trim().Trim('"', '\''));
            }
        }

        return options;
    }
}
