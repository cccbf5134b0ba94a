/*
 * Builds alert description text from a condition key by mapping it to a WarnType and then to
 * resource strings in WarnConstants. An unknown key yields an empty string from both methods.
 */
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>
	/// 监控文案解析的生产实现。
	/// 纯 C# 本地字典查询：由监控条件键查得 WarnType，取其资源文案，按类型拼接数值与单位。
	/// 全部本地资源，不调任何远程语言服务。
	/// </summary>
	public sealed class WeldalioWarnText : IWarnText
	{
		public string Comment(string conditionKey, string value)
		{
			if (!WarnConstants.DeWarnTypeJsonMap.TryGetValue(conditionKey, out WarnType type))
				return string.Empty;
			var text = WarnConstants.GetWarnTypeResourceString(type);
			// GJSZ and GJXD append the value followed by StrYuan, ZXGG returns the text alone, and
			// every other type appends the value followed by StrPresent. For example, value "5"
			// gives text + "5" + suffix.
			if (type == WarnType.GJSZ || type == WarnType.GJXD)
				return text + value + WarnConstants.StrYuan;
			if (type == WarnType.ZXGG)
				return text;
			return text + value + WarnConstants.StrPresent;
		}

		public string ResultType(string conditionKey)
		{
			if (!WarnConstants.DeWarnTypeJsonMap.TryGetValue(conditionKey, out WarnType type))
				return string.Empty;
			return WarnConstants.WarnResultMap.TryGetValue(type, out var rt) ? rt : string.Empty;
		}
	}
}
