/*
 * Holds the string keys for the drawing-line code: a first group of feature and setting names, one
 * name per line tool, and property keys grouped under DrawLine, the dynamic line table and
 * KeyPoint. The fields are static readonly rather than const, so their values are set at type
 * initialisation and cannot appear in switch case labels or attribute arguments. Field names often
 * differ from their strings, so searching for a key in stored text must use the value.
 */
using System;
using System.Windows;

namespace Weldalio.DrawLineTool.Util
{
	public static class DrawlineConfigNames
	{
		/// <summary>
		/// Values in this group are lower-case, except the five from GraffitiStartTipVisible to
		/// SharePlanCount, which are PascalCase; exact casing is part of each key.
		/// </summary>
		public static readonly string MoreDrawline = "moredrawline";
		public static readonly string LianXu = "lianxu";
		public static readonly string CiXi = "cixi";
		public static readonly string CrossPeriodTool = "crossperioddrawline";
		public static readonly string Visible = "visible";
		public static readonly string Hide = "hide";
		public static readonly string Delete = "delete";
		public static readonly string DrawLineCommunity = "drawlinecommunity";
		public static readonly string PlanManager = "planmanager";
		public static readonly string PlanShare = "planshare";
		public static readonly string MeasureTool = "measuretool";
		public static readonly string GraffitiStartTipVisible = "GraffitiStartTipVisible";
		public static readonly string GraffitiEndTipVisible = "GraffitiEndTipVisible";
		public static readonly string MeasureToolRedPointVisible = "MeasureToolRedPointVisible";
		public static readonly string SharePlanTime = "SharePlanTime";
		public static readonly string SharePlanCount = "SharePlanCount";

		//画线工具名称
		public static readonly string StraightLine = "straightline";
		/// <summary>
		/// Tool names mix styles. Most are lower-case words run together, FibPeriod, GoldenLine and
		/// JiangEn use underscores, and the three ruler names are camelCase, so no value can be
		/// derived from its field name by one rule.
		/// </summary>
		public static readonly string HalfLine = "halfline";
		public static readonly string XianDuan = "xianduan";
		public static readonly string Arrow = "arrow";
		public static readonly string ShuipPing = "shuiping";
		public static readonly string ChuiZhi = "chuizhi";
		public static readonly string PingXing = "pingxing";
		public static readonly string Channel = "channel";
		public static readonly string Pathline = "pathline";
		public static readonly string Graffiti = "graffiti";
		public static readonly string Regressionline = "regressionline";
		public static readonly string Rectangel = "rectangel";
		public static readonly string Circle = "circle";
		public static readonly string Truecircle = "truecircle";
		public static readonly string ResistanceArchLine = "resistancearchline";
		public static readonly string Triangle = "triangle";
		public static readonly string Period = "period";
		public static readonly string FibPeriod = "fib_period";
		public static readonly string GoldenLine = "golden_line";
		public static readonly string JiangEn = "jiang_en";
		public static readonly string LangThree = "langthree";
		public static readonly string LangFive = "langfive";
		public static readonly string LangEight = "langeight";
		public static readonly string AmplitudeRuler = "amplitudeRuler";
		public static readonly string TimeRuler = "timeRuler";
		public static readonly string WaveRuler = "waveRuler";
		public static readonly string Speed = "speed";
		public static readonly string TargetMeasureLine = "targetmeasureline";
		public static readonly string NewboxLine = "newboxline";
		public static readonly string PercentageLine = "percentageline";
		public static readonly string BullProfitLossLine = "bullprofitlossline";
		public static readonly string BearProfitLossLine = "bearprofitlossline";
		public static readonly string FlagChannelLine = "flagchannelline";
		public static readonly string AndrewPichForkLine = "andrewpichforkline";
		public static readonly string FenceLine = "fenceline";
		public static readonly string Texticon = "texticon";
		public static readonly string Callout = "callout";
		public static readonly string ArrowMarkup = "arrowmarkup";
		public static readonly string ArrowMarkdown = "arrowmarkdown";
		public static readonly string ArrowMark = "arrowmark";

		//字段
		//DrawLine
		public static readonly string DrawLine = "DrawLine";
		public static readonly string LineType = "LineType";
		//CloudID
		public static readonly string CloudId = "ID";
		public static readonly string IsCrossPeriodLine = "IsCrossPeriod";
		public static readonly string SourcePeriodID = "SourcePeriodID";
		public static readonly string PeriodID = "PeriodID";
		public static readonly string LineName = "LineName";
		/// <summary>
		/// Several style keys do not echo their field names: LineThickness is "Width", LineBrushKey
		/// is "LineColor", DashLineType is "DWStyle", and the three background keys use a "BK"
		/// prefix.
		/// </summary>
		public static readonly string LineThickness = "Width";
		public static readonly string IsLocked = "IsLocked";
		public static readonly string LineBrushKey = "LineColor";
		public static readonly string LineOpacity = "LineOpacity";
		public static readonly string DashLineType = "DWStyle";
		public static readonly string BackgroundVisible = "BKShow";
		public static readonly string BackgroundBrushKey = "BKColor";
		public static readonly string BackgroundOpacity = "BKOpacity";
		/// <summary>
		/// The visibility keys drop the "Is" prefix: IsVisible is "Show" and IsShowTextMark is
		/// "MarkShow", while ExtendLine shortens to "ExtLine".
		/// </summary>
		public static readonly string IsVisible = "Show";
		public static readonly string IsShowTextMark = "MarkShow";
		public static readonly string ExtendLine = "ExtLine";
		public static readonly string ArrowType = "ArrowType";
		public static readonly string GraffitiPath = "GraffitiPath";

		/// <summary>
		/// The two unit keys are spelled differently, "XUintW" and "YUnitH", and InitOverTurnState
		/// is stored as "IsFlip", so each must be used exactly as written.
		/// </summary>
		public static readonly string OriginXUnitWidth = "XUintW";
		public static readonly string OriginYUnitHeight = "YUnitH";
		public static readonly string InitOverTurnState = "IsFlip";

		/// <summary>
		/// Font name, colour and size use a "Word" prefix, while content, bold, underline, border
		/// and length keep fuller names.
		/// </summary>
		public static readonly string TextFontFamilyName = "WordName";
		public static readonly string TextFontBrushKey = "WordClr";
		public static readonly string TextFontSize = "WordSize";
		public static readonly string TextContent = "TextContent";
		public static readonly string TextBold = "IsBold";
		public static readonly string TextUnderline = "IsUnderline";
		public static readonly string TextBorderVisible = "BorderShow";
		public static readonly string TextMaxLength = "TextMaxLength";

		//动态行线配置表
		public static readonly string DynamicLineConfig = "CustomConfig";
		public static readonly string DynamicLineIndex = "Index";
		public static readonly string DynamicLineScale = "Scale";
		/// <summary>
		/// DynamicLineBackgroundBrushKey and DynamicLineBackgroundOpacity hold the same strings as
		/// BackgroundBrushKey and BackgroundOpacity, so either field of a pair yields an identical
		/// key.
		/// </summary>
		public static readonly string DynamicLineBackgroundBrushKey = "BKColor";
		public static readonly string DynamicLineIsChecked = "IsChecked";
		public static readonly string DynamicLineBackgroundOpacity = "BKOpacity";

		//KeyPoint
		public static readonly string KeyPoint = "KeyPoint";
		/// <summary>
		/// The point keys match their field names exactly.
		/// </summary>
		public static readonly string XTime = "XTime";
		public static readonly string Distance = "Distance";
		public static readonly string YDataType = "YDataType";
		public static readonly string YData = "YData";
		public static readonly string OpenPrice = "OpenPrice";

		/// <summary>
		/// FuQuanState is stored under "FuQuan".
		/// </summary>
		public static readonly string FuQuanState = "FuQuan";

		/// <summary>
		/// IsBasePoint shortens to "IsBasePt" while BasePoint keeps its full name, and
		/// IsPercentageMode below becomes "IsPercentMode".
		/// </summary>
		public static readonly string IsBasePoint = "IsBasePt";
		public static readonly string BasePoint = "BasePoint";

		public static readonly string IsPercentageMode = "IsPercentMode";
	}
}
