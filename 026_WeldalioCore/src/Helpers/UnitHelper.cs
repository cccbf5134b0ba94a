/*
 * Formats numbers for display: GetUsUnit scales a value by a power of 1000 and appends a unit
 * character, GetValWithoutUnit reverses that for strings ending in one of the Rate keys, and the
 * price helpers pick 4, 3 or 2 decimals by magnitude band (below 1, 1 up to 5, 5 and above). The
 * methods are independent of each other; the only shared state is the read-only use of Rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Helpers
{
	public static class UnitHelper
	{
		/// <summary>
		/// Each multiplier equals the divisor GetUsUnit uses for the same suffix, so "1.50 千" turns
		/// back into "1500"; the space GetUsUnit inserts still parses because TryParse allows
		/// trailing white space by default.
		/// </summary>
		private static Dictionary<string,double> Rate=new Dictionary<string,double>()
		{
			{"千",1000},
			{"万",1000000},
			{"亿",1000000000},
			{"兆",1000000000000}
		};
		// 美股优化
		public static string GetUsUnit(double value)
		{
			if(double.IsNaN(value))
			{
				return "--";
			}

			double abs = Math.Abs(value);
			// The lower bound is strict, so exactly 1000 prints as "1000.00" while 1000.5 prints
			// as "1.00 千". The sign is kept because value, not abs, is divided: -2500000 gives
			// "-2.50 万".
			if (abs > 1000 && abs < 1000000)
			{
				return (value / 1000).ToString("F2") + " 千";
			}
			else if (abs >= 1000000 && abs < 1000000000)
			{
				return (value / 1000000).ToString("F2") + " 万";
			}
			else if (abs >= 1000000000 && abs < 1000000000000)
			{
				return (value / 1000000000).ToString("F2") + " 亿";
			}
			else if (abs >= 1000000000000)
			{
				return (value / 1000000000000).ToString("F2") + " 兆";
			}
			// Below the 千 range the value is formatted with two decimals, so 999.9
			// gives "999.90".
			return value.ToString("F2");
		}

		public static string GetValWithoutUnit(string input)
		{
			// Needs at least one character: an empty string makes Substring throw.
			var lastChar = input.Substring(input.Length - 1);

			// Anything that doesn't end in a Rate key or whose prefix doesn't parse, such as
			// "12.5" or "abc千", comes back unchanged.
			if (Rate.Keys.Contains(lastChar) && double.TryParse(input.Substring(0, input.Length - 1), out var output))
			{
				return (output * Rate[lastChar]).ToString();
			}
			return input;
		}

		// 美股优化
		public static string UsPriceRule(double value)
		{
			// The sign is dropped here, so -0.5 gives "0.5000"; the string overload below keeps
			// it.
			value = Math.Abs(value);
			if (value < 1)
			{
				return (value / 1).ToString("F4");
			}
			else if (value >= 1 && value < 5)
			{
				return (value / 1).ToString("F3");
			}

			return (value / 1).ToString("F2");
		}

		/// <summary>
		/// 根据美股价格规则显示小数位数
		/// </summary>
		public static string GetUsPriceRule(double value)
		{
			// Same bands as UsPriceRule, but returns the format string so callers can apply it
			// themselves.
			value = Math.Abs(value);
			if (value < 1)
			{
				return "F4";
			}
			else if (value >= 1 && value < 5)
			{
				return "F3";
			}

			return "F2";
		}

		/// <summary>
		///  获取美股的价格小数位数
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int GetUsPriceRuleDecimals(double value)
		{
			value = Math.Abs(value);
			if (value < 1)
			{
				return 4;
			}
			else if (value >= 1 && value < 5)
			{
				return 3;
			}

			return 2;
		}

		public static string UsPriceRule( string valuestr)
		{
			// Text that doesn't parse gives "--" rather than a number.
			if (double.TryParse(valuestr, out var value))
			{
				if (Math.Abs(value) < 1)
				{
					return (value / 1).ToString("F4");
				}
				else if (Math.Abs(value) >= 1 && Math.Abs(value) < 5)
				{
					return (value / 1).ToString("F3");
				}

				return (value / 1).ToString("F2");
			}
			return "--";
		}


		public static string UsTradePriceRule(double value)
		{
			var precision = UsTradePrecision(value);
			return value.ToString("F" + precision);
		}

		public static int UsTradePrecision(double value)
		{
			// Unlike the other rules this takes no absolute value, so every negative value gets 3
			// decimals: -20 gives "-20.000".
			if (value < 1)
			{
				return 3;
			}
			return 2;
		}

		public static int GetLastPriceDecimal(string valuestr)
		{
			if (double.TryParse(valuestr, out var value))
			{
				if (Math.Abs(value) < 1)
				{
					return 4;
				}
				else if (Math.Abs(value) >= 1 && Math.Abs(value) < 5)
				{
					return 3;
				}

				return 2;
			}
			// Unparsable text falls back to the same 2 decimals as the 5-and-above band.
			return 2;
		}

		public static int GetLastPriceDecimal(double valuestr)
		{
			if (Math.Abs(valuestr) < 1)
			{
				return 4;
			}
			else if (Math.Abs(valuestr) >= 1 && Math.Abs(valuestr) < 5)
			{
				return 3;
			}

			return 2;
		}
	}
}
