using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Sdk
{
	/// <summary>
	/// Helpers' period lists (the user's shown and all periods, stored under "periods/" in the
	/// personal settings), the note windows shown, and the self-stock name colour. Moved from 092's
	/// CommonHelpers, which is the rest of this class.
	/// </summary>
	public static partial class Helpers
	{
		private static readonly string bad_value = "bad_value";

		/// <summary>
		/// The sample text whose height sizes a list's rows (108's entrust-detail widget); seven of the
		/// wide character that the other lists measure.
		/// </summary>
		public static readonly string TestStr7 = "国国国国国国国";

		/// <summary>
		/// The note windows' widgets now shown (one a security). The list stands in a class of its own
		/// so that Helpers loads where the WPF assemblies do not (the tests).
		/// </summary>
		public static List<Widget> ShowedWeldalioWindows => ShownWidgets.List;

		private static class ShownWidgets
		{
			public static readonly List<Widget> List = new List<Widget>();
		}

		/// <summary>
		/// A security in the self-stock list is named in the self-stock colour, any other in the
		/// plain name colour; a null or bad security takes the plain one.
		/// </summary>
		public static string GetSelfStockBrushColorKey(this Security security)
		{
			if (Security.IsNullOrBad(security))
			{
				return BrushKeys.SecurityName;
			}
			return GetSelfStockBrushColorKeyNoCheck(security);
		}

		/// <summary>The title of a note window, with the security's code for {0} (the code alone).</summary>
		public static string StickyNotesTitle { get; } = "{0}";

		/// <summary>
		/// Asks before a window with unsaved work closes: true to save, false not to, null when the
		/// dialog is closed; the save prompt of IndexCombinationNotify.
		/// </summary>
		public static bool? TipIsClose(string msg) => IndexCombinationNotify.ShowSaveMsg(msg);

		public static string GetSelfStockBrushColorKeyNoCheck(Security security)
		{
			return NewProtocol.SelfStock.Contains(security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
		}

		/// <summary>
		/// The setting is a comma list of "id|name" entries; for example "1|1分,5|5分" gives two
		/// periods, and entries without '|' or with a non-integer id are skipped.
		/// </summary>
		public static List<Period> GetShowPeriods(bool is_with_day)
		{
			string value = personal_center.instance.GetValue("periods/show_period");
			if (value == bad_value || string.IsNullOrEmpty(value))
			{
				// The default list is returned directly when no day is wanted, so callers share
				// and can change DefaultPeriods.periods.
				List<Period> list = DefaultPeriods.periods;
				if (is_with_day)
				{
					list = (from period in list
					where !period.IsBad
					select period).ToList();
					list.Add(Periods.day);
				}
				return list;
			}
			List<Period> parsed = new List<Period>();
			// A stored value containing "日线" yields an empty list, with no default fallback and no
			// day period added.
			if (value.IndexOf("日线") >= 0)
			{
				return parsed;
			}
			string[] entries = value.Split(',');
			foreach (string entry in entries)
			{
				string[] parts = entry.Split('|');
				if (parts.Length < 2)
				{
					continue;
				}
				int result = 0;
				if (int.TryParse(parts[0], out result))
				{
					parsed.Add(new Period(result, parts[1]));
				}
			}
			// When nothing parses, the defaults are copied and the day period is not appended even
			// if requested.
			if (parsed.Count <= 0)
			{
				foreach (Period defaultPeriod in DefaultPeriods.periods)
				{
					parsed.Add(new Period(defaultPeriod.Id(), defaultPeriod.name));
				}
				return parsed;
			}
			if (is_with_day)
			{
				parsed.Add(Periods.day);
			}
			return parsed;
		}

		public static bool is_contans_period(string code)
		{
			// Compares by period name, not id, against the full list including the day period.
			List<Period> allPeiods = GetAllPeiods(isWithDay: true);
			foreach (Period item in allPeiods)
			{
				if (item.name == code)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The periods from the shortest bar to the longest (seconds, minutes, days, weeks, months,
		/// seasons, years, each by its count): the order of their encoded ids. A new list.
		/// </summary>
		public static List<Period> sort_list_period(List<Period> list_period)
		{
			return (list_period ?? new List<Period>()).OrderBy(period => period.GetRealId()).ToList();
		}

		/// <summary>
		/// Same "id|name" format as GetShowPeriods, but it also upgrades a stored list that lacks
		/// newer periods.
		/// </summary>
		public static List<Period> GetAllPeiods(bool isWithDay, bool isWithSecond = true)
		{
			string value = personal_center.instance.GetValue("periods/all_period");
			if (value == bad_value || string.IsNullOrEmpty(value))
			{
				List<Period> defaultList = DefaultPeriods.all_periods;
				if (isWithDay)
				{
					defaultList = (from period in defaultList
					where !period.IsBad
					select period).ToList();
					defaultList.Add(Periods.day);
				}
				// When the day period is not wanted, the removals below act on the shared
				// DefaultPeriods.all_periods list itself.
				if (!isWithSecond)
				{
					defaultList.Remove(Periods.five_sec);
					defaultList.Remove(Periods.ten_sec);
					defaultList.Remove(Periods.fifteen_sec);
					defaultList.Remove(Periods.thirty_sec);
				}
				return defaultList;
			}
			// Each check looks for "id|name," with a trailing comma, so an entry that is last in
			// the string is not found and gets added again.
			string threeMinEntry = $"{Periods.three_min.Id()}|{Periods.three_min.name},";
			if (!value.Contains(threeMinEntry))
			{
				value = value + "," + threeMinEntry;
				personal_center.instance.SetValue("periods/all_period", value, true);
			}
			string tickEntry = $"{Periods.tick.Id()}|{Periods.tick.name},";
			if (!value.Contains(tickEntry))
			{
				value = tickEntry + "," + value;
				personal_center.instance.SetValue("periods/all_period", value, false);
			}
			string fiveSecEntry = $"{Periods.five_sec.Id()}|{Periods.five_sec.name},";
			if (!value.Contains(fiveSecEntry))
			{
				// Prepends the four second periods; the doubled commas leave empty entries that
				// the parser skips.
				value = fiveSecEntry + "," + $"{Periods.ten_sec.Id()}|{Periods.ten_sec.name}," + "," + $"{Periods.fifteen_sec.Id()}|{Periods.fifteen_sec.name}," + "," + $"{Periods.thirty_sec.Id()}|{Periods.thirty_sec.name}," + "," + value;
				personal_center.instance.SetValue("periods/all_period", value, false);
			}
			List<Period> list = new List<Period>();
			string[] entries = value.Split(',');
			foreach (string entry in entries)
			{
				string[] parts = entry.Split('|');
				if (parts.Length < 2)
				{
					continue;
				}
				int result = 0;
				if (int.TryParse(parts[0], out result))
				{
					list.Add(new Period(result, parts[1]));
				}
			}
			// The fallback uses the short default list, not all_periods, and skips the day and
			// second filters.
			if (list.Count <= 0)
			{
				foreach (Period period in DefaultPeriods.periods)
				{
					list.Add(new Period(period.Id(), period.name));
				}
				return list;
			}
			if (isWithDay)
			{
				list.Add(Periods.day);
			}
			if (!isWithSecond)
			{
				// Removal relies on Period equality with the freshly parsed instances; if that is
				// reference equality, these calls remove nothing.
				list.Remove(Periods.five_sec);
				list.Remove(Periods.ten_sec);
				list.Remove(Periods.fifteen_sec);
				list.Remove(Periods.thirty_sec);
			}
			return list;
		}
	}
}
