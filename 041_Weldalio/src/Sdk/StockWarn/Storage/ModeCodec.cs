/*
 * Converts between the six-field comma-separated Mode string and a trigger-mode bitmask plus an
 * enabled flag. Field 0 maps to ContinuousMonit, 1 to PopWindow, 2 to Alert and 5 to EarlyWaring,
 * while field 3 is the enabled flag. Field 4 is ignored when parsing and written as the literal
 * "alert".
 */
using System;

namespace Weldalio.Sdk.StockWarn.Storage
{
	/// <summary>
	/// alertresultlist 的 Mode 字符串编解码。
	/// Mode = "cnList,popList,subList,enable,sound,spaceList"（1=开）。
	/// bit 映射约定（不要改变）：
	/// PopWindow=1(弹窗) | Alert=2(预警) | EarlyWaring=4(盘前) | ContinuousMonit=8(常连)。
	/// </summary>
	public static class ModeCodec
	{
		private const int PopWindow = 1;
		private const int Alert = 2;
		private const int EarlyWaring = 4;
		private const int ContinuousMonit = 8;

		public static (int Mode, bool Enabled) Parse(string strMode)
		{
			int mode = 0;
			bool enabled = false;
			if (!string.IsNullOrEmpty(strMode))
			{
				var parts = strMode.Split(',');
				// A string with fewer than six fields decodes as mode 0, disabled; a bit is set
				// only when its field is exactly "1".
				if (parts.Length >= 6)
				{
					if (parts[0] == "1") mode |= ContinuousMonit;
					if (parts[1] == "1") mode |= PopWindow;
					if (parts[2] == "1") mode |= Alert;
					if (parts[5] == "1") mode |= EarlyWaring;
					enabled = parts[3] == "1";
				}
			}
			return (mode, enabled);
		}

		public static string ToString(int mode, bool enabled)
		{
			string B(int bit) => (mode & bit) == bit ? "1" : "0";
			// For example, mode 9 (ContinuousMonit | PopWindow) with enabled true gives
			// "1,1,0,1,alert,0", which Parse turns back into (9, true).
			return string.Join(",",
				B(ContinuousMonit), B(PopWindow), B(Alert), enabled ? "1" : "0", "alert", B(EarlyWaring));
		}
	}
}
