/*
 * Static lookup tables for stock alerts: they turn alert condition types into and out of
 * one-letter JSON codes, turn them into string resource keys and tip texts, and tie them to quote
 * fields. Two modal notify dialogs sit alongside the tables. The readonly dictionaries are built
 * once, when the class is first used. The unit-string properties look up their resource again on
 * every read.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Util;
using Application = System.Windows.Application;
using Weldalio.Sdk.Warn;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;

namespace Weldalio.Sdk.StockWarn
{
	internal static class WarnConstants
	{
		/// <summary>
		/// Expression-bodied, so the resource is looked up on each access rather than cached.
		/// </summary>
		internal static string StrPresent => Helpers.TryFindAppStringResource("Common.Unit.Percentage");
		internal static string StrYuan => Helpers.TryFindAppStringResource("Common.Unit.Yuan");

		/// <summary>
		/// Has a public setter, so any caller can replace this array for the whole process.
		/// </summary>
		internal static QuoteField[] WarnRequestFields { get; set; } =
		{
			QuoteFields.security_name, QuoteFields.prev_close, QuoteFields.pre_settlement, QuoteFields.latest,
			QuoteFields.rise_percentage, QuoteFields.high, QuoteFields.low, QuoteFields.BLOCK_ACCER,
			QuoteFields.upperlim, QuoteFields.lowerlim
		};

		/// <summary>
		/// Inverse of WarnTypeJsonMap, with the same seven pairs; adding a code to one without the
		/// other breaks round-tripping.
		/// </summary>
		internal static readonly Dictionary<string, WarnType> DeWarnTypeJsonMap = new Dictionary<string, WarnType>
		{
			{"a", WarnType.GJSZ},
			{"b", WarnType.GJXD},
			{"c", WarnType.RZF},
			{"d", WarnType.RDF},
			{"e", WarnType.KSZF},
			{"f", WarnType.KSDF},
			{"g", WarnType.ZXGG}
		};

		/// <summary>
		/// Resource values are resolved here, at type initialization, so later resource changes are
		/// not seen. Several types share one value.
		/// </summary>
		internal static readonly Dictionary<WarnType, string> WarnResultMap = new Dictionary<WarnType, string>
		{
			{WarnType.GJSZ, Helpers.GetSpecialResourceValue("Common.SecurityPriceClass")},
			{WarnType.GJXD, Helpers.GetSpecialResourceValue("Common.SecurityPriceClass")},
			{WarnType.RZF, Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
			{WarnType.RDF, Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
			{WarnType.KSZF, Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
			{WarnType.KSDF, Helpers.TryFindAppStringResource("Warn.ResultRiseWaveType")},
			{WarnType.ZXGG, Helpers.TryFindAppStringResource("Warn.ResultNotifyType")}
		};

		/// <summary>
		/// Holds keys, not text. GJSZ and GJXD take their key from GetSpecialResourceKey and the
		/// rest are literals; GetWarnTypeResourceString resolves either kind. JHJJYJ and IsAlways
		/// are here but have no JSON code.
		/// </summary>
		internal static readonly Dictionary<WarnType, string> WarnTypeMap = new Dictionary<WarnType, string>
		{
			{WarnType.GJSZ, Helpers.GetSpecialResourceKey("Common.SecurityUppperTo")},
			{WarnType.GJXD, Helpers.GetSpecialResourceKey("Common.SecurityLowerTo")},
			{WarnType.RZF, "Warn.WarnType.DayRiseOver"},
			{WarnType.RDF, "Warn.WarnType.DayFallOver"},
			{WarnType.KSZF, "Warn.WarnType.5MinRiseOver"},
			{WarnType.KSDF, "Warn.WarnType.5MinFallOver"},
			{WarnType.JHJJYJ, "Warn.WarnType.BidNoWarn"},
			{WarnType.IsAlways, "Warn.WarnMode.ContinuousMonit"},
			{WarnType.ZXGG, "Warn.WarnType.Report"},
		};

		/// <summary>
		/// Mixes prompts for valid types with entries for the error members of the enum. KSZF, KSDF
		/// and ZXGG have no entry.
		/// </summary>
		internal static readonly Dictionary<WarnType, string> WarnTypeTipMap = new Dictionary<WarnType, string>
		{
			{WarnType.GJSZ, "Warn.WarnTypeTip.RiseWave"},
			{WarnType.GJXD, "Warn.WarnTypeTip.FallWave"},
			{WarnType.RZF, Helpers.GetSpecialResourceKey("Common.SecurityGreaterThan")},
			{WarnType.RDF, Helpers.GetSpecialResourceKey("Common.SecurityLessThan")},
			{WarnType.ErrorNull, "Warn.WarnTypeTip.ConditionEmpty"},
			{WarnType.GJSZErrorfalse, "Warn.WarnTypeTip.PriceLessThanLatest"},
			{WarnType.GJXDErrorfalse, "Warn.WarnTypeTip.PriceGreatThanLatest"},
			{WarnType.RZFErrorfalse, "Warn.WarnTypeTip.RiseOverPercentage10"},
			{WarnType.RDFErrorfalse, "Warn.WarnTypeTip.FallOverPercentage10"},
			{WarnType.ZeroError, "Warn.WarnTypeTip.InvalidInput"},
			{WarnType.KSErrorfalse, "Warn.WarnTypeTip.RiseFallOver22"}
		};

		/// <summary>
		/// Values are either QuoteField items or strings, so readers must check the runtime type.
		/// Keys 1–6 pair with the six entries of LocalWarnCondTypeMap in the same order.
		/// </summary>
		internal static readonly Dictionary<int, object> CloudWarnCondTypeMap = new Dictionary<int, object>
		{
			{1, QuoteFields.latest},
			{2, QuoteFields.latest},
			{3, QuoteFields.rise_percentage},
			{4, QuoteFields.rise_percentage},
			{5, "1.00"},
			{6, "1.00"},
			{7, "5"},
			{8, "5"}
		};

		internal static readonly Dictionary<WarnType, object> LocalWarnCondTypeMap = new Dictionary<WarnType, object>
		{
			{WarnType.GJSZ, QuoteFields.latest},
			{WarnType.GJXD, QuoteFields.latest},
			{WarnType.RZF, QuoteFields.rise_percentage},
			{WarnType.RDF, QuoteFields.rise_percentage},
			{WarnType.KSZF, "1.00"},
			{WarnType.KSDF, "1.00"}
		};

		/// <summary>
		/// Keys are single-bit values: 1, 2, 4 and 8.
		/// </summary>
		internal static readonly Dictionary<int, string> WarnModeMap = new Dictionary<int, string>
		{
			{1, "Warn.WarnMode.PopWindow"},
			{2, "Warn.WarnMode.Alert"},
			{4, "Warn.WarnMode.EarlyWaring"},
			{8, "Warn.WarnMode.ContinuousMonit"}
		};

		/// <summary>
		/// Key kept apart from WarnModeMap rather than stored as one of its entries.
		/// </summary>
		internal static readonly string DefaultModeKey = "Warn.WarnMode.Default";

		internal static readonly Dictionary<WarnStatus, string> WarnStatusMap = new Dictionary<WarnStatus, string>
		{
			{WarnStatus.Open, "Warn.Running"},
			{WarnStatus.Close, "Warn.NotRunning"}
		};

		internal static readonly Dictionary<WarnType, string> WarnTypeJsonMap = new Dictionary<WarnType, string>
		{
			{WarnType.GJSZ, "a"},
			{WarnType.GJXD, "b"},
			{WarnType.RZF, "c"},
			{WarnType.RDF, "d"},
			{WarnType.KSZF, "e"},
			{WarnType.KSDF, "f"},
			{WarnType.ZXGG, "g"}
		};

		internal static readonly long TriggerInterval = 5L;

		/// <summary>
		/// Dictionary indexer: a type missing from WarnTypeMap, such as ZeroError, throws
		/// KeyNotFoundException.
		/// </summary>
		internal static string GetWarnTypeResourceKey(WarnType warnType)
			=> WarnTypeMap[warnType];

		internal static string GetWarnTypeResourceString(WarnType warnType)
			=> Helpers.TryFindAppStringResource(WarnTypeMap[warnType]);

		/// <summary>
		/// Throws for types with no tip entry, for example KSZF.
		/// </summary>
		internal static string GetWarnTypeTipText(WarnType warnType)
			=> Helpers.TryFindAppStringResource(WarnTypeTipMap[warnType]);
		
		/// <summary>
		/// Shows a single acknowledgement box and blocks until it closes.
		/// </summary>
		public static void ShowWarnPopWindow(string str)
		{
			var t = new NotifyBox { Mode = NotifyType.Normal, MessageContent = { Text = str } };
			// The caption is set through a resource key, unlike the literal captions in
			// ShowWarnPopWindowWithResult.
			t.LeftButton.set_ui_text("Common.GotIt");
			// Collapsing the right button leaves the left button as the only way to respond.
			t.RightButton.Visibility = Visibility.Collapsed;
			var k = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Size6080 };
			t.ImageLabel.Content = k;
			// Owned by the main window, 310 by 170, centred on screen; ShowDialog keeps it modal.
			t.MakeNotifyWindow(t, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen
				, Application.Current.MainWindow).ShowDialog();
		}
		
		public static bool ShowWarnPopWindowWithResult(string str)
		{
			var t = new NotifyBox { Mode = NotifyType.Normal, MessageContent = { Text = str } };
			// Both captions are literal text rather than resource keys, so they are not localized.
			t.LeftButton.Content = "清空";
			t.RightButton.Content = "取消";
			var k = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Size6080 };
			t.ImageLabel.Content = k;
			var t2 =
				t.MakeNotifyWindow(t, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen
					, Application.Current.MainWindow);
			t2.ShowDialog();
			// Returns whatever DialogResult the box set when it was closed.
			return t2.DialogResult.Value;
		}
	}
}
