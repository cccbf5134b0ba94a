/*
 * Base type for an interactive chart drawing object that keeps its shape in two forms: as screen
 * points (KeyPoints) and as stored chart data (XmlPointData plus an optional XmlBasePoint).
 * ChartFunction converts between the two forms. XmlPointToKeyPoint picks a candle, cross-period
 * candle or trend path to rebuild KeyPoints, then lets the subclass finish through ReSetKeyPoints,
 * whose result becomes CanDraw. After an edit, KeyPointToXmlPoint or KeyPointToXmlPointCrossPeriod
 * write the screen points back into stored data. ChartFunction must be assigned before hit
 * testing, the drawing helpers or any conversion, because nearly all of them query it.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.Util;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using System.Text;
using Weldalio.DrawLineLib.Graphics;
namespace Weldalio.DrawLineLib.Graphics
{
	/// <summary>
	/// Subclasses supply Name, ID, HandleCount, the containment test, the handle positions,
	/// dragging and ReSetKeyPoints; this base holds the shared state and the conversion, hit-test
	/// and drawing helpers.
	/// </summary>
	public abstract class GraphicsBase : ILinePropertyConfig
	{
		#region Instance Fields
		public string SourcePeriodID { get; set; } = string.Empty;
		/// <summary>
		/// Extra tolerance added to the line thickness in LineHitTestWidth; a 2 px line gets a 12
		/// px hit band.
		/// </summary>
		protected const double HITTESTWIDTH = 10;
		/// <summary>
		/// Base handle size; GetHandleRectangle adds twice the line thickness, so a 2 px line gets
		/// a 10 by 10 handle centred on the point.
		/// </summary>
		protected const double HANDLESIZE = 6;

		/// <summary>
		/// Screen coordinates of the figure. XmlPointToKeyPoint clears and refills this list, and
		/// KeyPointToXmlPoint reads it back by position.
		/// </summary>
		public List<System.Windows.Point> KeyPoints = new List<System.Windows.Point>();
		/// <summary>
		/// One-based handle number as returned by MakeHitTest; -1 means no handle. DrawTracker
		/// highlights the handle whose number matches this value.
		/// </summary>
		public int SelectedHandleNumber { get; set; } = -1;
		/// <summary>
		/// X of the anchor bar during candle conversion, or NaN until an anchor is found; later
		/// points are placed at this X plus Distance bar steps.
		/// </summary>
		private double _basePointX;
		private string _mcpInteractionId;

		/// <summary>
		/// Created lazily on first read as a 32-digit hex GUID with no hyphens (format "N"), then
		/// returned unchanged for the life of the object.
		/// </summary>
		public string McpInteractionId
		{
			get
			{
				if (_mcpInteractionId == null)
				{
					_mcpInteractionId = Guid.NewGuid().ToString("N");
				}
				return _mcpInteractionId;
			}
		}


		//Property Config
		public AnchorPointModel AnchorPoint { get; set; } = new AnchorPointModel();
		/// <summary>
		/// All style defaults come from DrawlineConfigSetting, so a new object starts with the
		/// configured look until a setter changes it.
		/// </summary>
		public double LineThickness { get; set; } = DrawlineConfigSetting.DefaultLineThickness;
		/// <summary>
		/// Backing field for LineBrushKey. The property setter ignores null and empty values, so
		/// this field can only be emptied through the initializer.
		/// </summary>
		private string _lineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
		public double LineOpacity { get; set; } = DrawlineConfigSetting.DefaultLineOpacity;
		public bool BackgroundVisible { get; set; } = DrawlineConfigSetting.DefaultBackgroundVisible;
		public string BackgroundBrushKey { get; set; } = DrawlineConfigSetting.DefaultBackgroundBrushKey;
		public double BackgroundOpacity { get; set; } = DrawlineConfigSetting.DefaultBackgroundOpacity;
		public int DashLineType { get; set; } = DrawlineConfigSetting.DefaultDashLineType;

		private bool selected;

		private bool _isVisible = true;
		public bool IsCrossPeriodLine { get; set; }
		public bool DoWithoutCixi { get; set; }

		public bool CanDraw { get; set; } = true;
		public bool Locked { get; set; }
		public long CloudID { get; set; } = -1;
		public string FuquanState { get; set; } = string.Empty;
		public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();
		public IDrawLineChartFunction ChartFunction { get; set; }

		public KeyPointData XmlBasePoint { get; set; }
		public List<KeyPointData> XmlPointData = new List<KeyPointData>();
		public string PeriodID { get; set; }

		/// <summary>
		/// Assigning false while already unselected returns at once; any other assignment to false
		/// also resets SelectedHandleNumber to -1, so no handle stays highlighted.
		/// </summary>
		public bool IsSelected
		{
			get { return selected; }
			set
			{
				if (!selected && !value)
					return;
				if (!value)
					SelectedHandleNumber = -1;
				selected = value;
			}
		}

		public bool Modified { get; set; }
		public bool UsingObjectColor { get; set; }
		private System.Windows.Media.Color graphicsObjectColor;

		/// <summary>
		/// Setting a colour marks UsingObjectColor, then stores the colour text (such as
		/// "#FF0000FF") in LineBrushKey. That setter clears the flag again, and GetBrush and GetPen
		/// later set it back when they see a key without "Brush.".
		/// </summary>
		public System.Windows.Media.Color ObjectColor
		{
			get
			{
				return graphicsObjectColor;
			}
			set
			{
				UsingObjectColor = true;
				graphicsObjectColor = value;
				LineBrushKey = value.ToString();
			}
		}

		public String LineBrushKey
		{
			get { return _lineBrushKey; }
			set
			{
				// Null or empty keys are dropped silently and the previous key stays; a real key
				// also switches drawing back from ObjectColor to the keyed brush.
				if (string.IsNullOrEmpty(value)) return;
				else
				{
					_lineBrushKey = value;
					UsingObjectColor = false;
				}
			}
		}
		/// <summary>
		/// Width used by subclasses when testing whether the pointer is on the line; it grows with
		/// the thickness so thick lines stay easy to pick.
		/// </summary>
		protected double LineHitTestWidth => HITTESTWIDTH + LineThickness;

		public string ExtendLineSetting { get; set; } = string.Empty;

		/// <summary>
		/// Hiding or showing also clears the selected field directly. This bypasses the IsSelected
		/// setter, so SelectedHandleNumber keeps its value.
		/// </summary>
		public bool IsVisible
		{
			get => _isVisible;
			set
			{
				if (_isVisible == value) return;
				_isVisible = value;
				selected = false;
			}
		}

		/// <summary>
		/// Null and false both mean "no price label" in DrawTextMark; only true adds the price
		/// text.
		/// </summary>
		public bool? IsShowTextMark { get; set; }
		private int _extendLine;

		public abstract string Name { get; }

		public abstract int ID { get; }

		public abstract int HandleCount { get; }

		/// <summary>
		/// 延长线/射线
		///1：向下的射线/延长线
		///2：向上的射线/延长线
		///3：向上向下的射线/延长线
		///4：向右的射线/延长线
		///5：向下向右的射线/延长线
		///6：向上向右的射线/延长线
		///7：向上、向下、向右的射线/延长线
		///8：向左的射线、延长线
		///9：向左、向下的射线、延长线
		///10：向左、向上的射线、延长线
		///11：向左、向下、向上的射线、延长线
		///12：向左、向右的射线、延长线
		///13：向左、向右、向下的射线、延长线
		///14：向左、向右、向上的射线、延长线
		///15：向左、向右、向上、向下的射线、延长线
		///16：向左和向右的射线/延长线
		/// </summary>
		private int GetExtendLineValue()
		{
			// Flags are tested in priority order and the first match wins, so up plus left gives 3
			// and the left flag is lost. Left plus right gives 12, and no flag at all gives 32.
			var extendLine = 0;

			if (IsExtendUpLine && IsExtendDownLine)
				extendLine = 3; //上下的延长线/射线
			else if (IsExtendDownLine)
				extendLine = 1; //向下的延长线/射线
			else if (IsExtendUpLine)
				extendLine = 2; //向上的延长线/射线
			else if (IsExtendLeftLine && IsExtendRightLine)
				extendLine = 12; //左右延长线/射线
			else if (IsExtendRightLine)
				extendLine = 4; //向右的延长线/射线
			else if (IsExtendLeftLine)
				extendLine = 8; //向左的延长线/射线
			else if (IsExtendLine)
				extendLine = 16; //左右延长线/射线
			else
				extendLine = 32;

			// For these four IDs with exactly two stored points, only the start and end flags
			// decide the result, overriding the directional value above. Start and end together
			// give 12, and neither gives 32.
			if (this.ID == (int)FtnPredefined.线段飞 || this.ID == (int)FtnPredefined.射线 || this.ID == (int)FtnPredefined.直线 || this.ID == (int)FtnPredefined.横线)
			{
				if (XmlPointData.Count == 2)
				{
					if (IsExtendStart && IsExtendEnd)
					{
						extendLine = 12;
					}
					else if (IsExtendStart)
					{
						// The start point counts as the left end when its Distance is smaller. For
						// example, with Distances 0 and 5, IsExtendStart gives 8 (left) and
						// IsExtendEnd gives 4 (right); equal Distances treat the start as left.
						if (XmlPointData[0].Distance < XmlPointData[1].Distance)
						{
							extendLine = 8;
						}
						else if (XmlPointData[0].Distance > XmlPointData[1].Distance)
						{
							extendLine = 4;
						}
						else
						{
							extendLine = 8;
						}
					}
					else if (IsExtendEnd)
					{
						if (XmlPointData[0].Distance < XmlPointData[1].Distance)
						{
							extendLine = 4;
						}
						else if (XmlPointData[0].Distance > XmlPointData[1].Distance)
						{
							extendLine = 8;
						}
						else
						{
							extendLine = 4;
						}
					}
					else
					{
						extendLine = 32;
					}
				}
			}

			return extendLine;
		}

		/// <summary>
		/// Only 1, 2, 3, 4, 8, 12 and 16 set directional flags. The ExtendLineType comparisons
		/// below run for every value, whether or not a case matched.
		/// </summary>
		private void SetExtendLineValue(int value)
		{
			switch (value)
			{
				case 1:
					IsExtendDownLine = true;
					break;
				case 2:
					IsExtendUpLine = true;
					break;
				case 3:
					IsExtendUpLine = true;
					IsExtendDownLine = true;
					break;
				case 4:
					IsExtendRightLine = true;
					break;
				case 8:
					IsExtendLeftLine = true;
					break;
				case 12:
					IsExtendLeftLine = true;
					IsExtendRightLine = true;
					break;
				case 16:
					IsExtendLine = true;
					break;

			}
			// Every flag was already cleared by the ExtendLine setter before this call, so each
			// branch only needs to turn flags on.
			if (value == (int)ExtendLineType.None)
				IsExtendLine = false;
			if (value == (int)ExtendLineType.Start)
				IsExtendStart = true;
			if (value == (int)ExtendLineType.End)
				IsExtendEnd = true;
			if (value == (int)ExtendLineType.StartEnd)
			{
				IsExtendStart = true;
				IsExtendEnd = true;
			}
		}

		/// <summary>
		/// The getter recomputes the value from the flags on every read, and _extendLine only
		/// caches that result. Setting 12 on one of the four two-point IDs therefore reads back 32,
		/// because that ID reads only the start and end flags.
		/// </summary>
		public int ExtendLine
		{
			get
			{
				_extendLine = GetExtendLineValue();
				return _extendLine;
			}
			set
			{
				// All seven flags are cleared before decoding; without this, flags left from an
				// earlier value would combine with the new one.
				_extendLine = value;

				IsExtendDownLine = false;
				IsExtendUpLine = false;
				IsExtendRightLine = false;
				IsExtendLeftLine = false;

				IsExtendLine = false;
				IsExtendStart = false;
				IsExtendEnd = false;
				SetExtendLineValue(value);
			}
		}

		public bool IsExtendLine { get; set; }

		public bool IsExtendLeftLine { get; set; }

		public bool IsExtendRightLine { get; set; }

		public bool IsExtendUpLine { get; set; }

		public bool IsExtendDownLine { get; set; }

		public bool IsExtendStart { get; set; }

		public bool IsExtendEnd { get; set; }

		private int _arrowType;

		/// <summary>
		/// Only the four listed IDs report an arrow value. Every other ID returns 0 whatever
		/// IsArrowStart and IsArrowEnd hold.
		/// </summary>
		private int GetArrowTypeValue()
		{
			var result = 0;
			if (this.ID == (int)FtnPredefined.线段飞 || this.ID == (int)FtnPredefined.射线 || this.ID == (int)FtnPredefined.直线 || this.ID == (int)FtnPredefined.横线)
			{
				if (IsArrowStart && IsArrowEnd)
				{
					result = (int)ArrowSideType.StartEnd;
				}
				else if (IsArrowEnd)
				{
					result = (int)ArrowSideType.End;
				}
				else if (IsArrowStart)
				{
					result = (int)ArrowSideType.Start;
				}
				else if (!IsArrowStart && !IsArrowEnd)
					result = (int)ArrowSideType.None;
			}

			return result;
		}

		public int ArrowType
		{
			get
			{
				_arrowType = GetArrowTypeValue();
				return _arrowType;
			}
			// Maps the value onto the two arrow flags. Any value other than Start, End or StartEnd
			// clears both flags.
			set
			{
				_arrowType = value;
				if (value == (int)ArrowSideType.Start)
				{
					IsArrowStart = true;
					IsArrowEnd = false;
				}
				else if (value == (int)ArrowSideType.End)
				{
					IsArrowEnd = true;
					IsArrowStart = false;
				}
				else if (value == (int)ArrowSideType.StartEnd)
				{
					IsArrowEnd = true;
					IsArrowStart = true;
				}
				else
				{
					IsArrowEnd = false;
					IsArrowStart = false;
				}
			}
		}

		public bool IsArrowStart { get; set; }

		public bool IsArrowEnd { get; set; }

		/// <summary>
		/// When true, DrawTextMark prefixes labels with the key point number "#i".
		/// </summary>
		public bool SettingKeyPoints { get; set; } = false;

		/// <summary>
		/// Becomes true once any VertifyShareable check finds the figure inside the plot area, and
		/// those checks never set it back to false.
		/// </summary>
		public bool Shareable { get; set; } = false;

		#region 文字标记属性
		public bool IsEdittingText { get; set; }
		/// <summary>
		/// 选取区域
		/// </summary>
		public Rect TextTargetRectangle { get; set; }
        /// <summary>
        /// 开始绘制文字的位置
        /// </summary>
        public Point TextLocation;
        /// <summary>
        /// 格式化文字
        /// </summary>
        public FormattedText FormattedText;
        /// <summary>
        /// 字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; }
		public string TextContent { get; set; }
		public string BackgroundText { get; set; } = "请输入文字";
		/// <summary>
		/// 字体是否变粗
		/// </summary>
		public bool TextBold
		{
			get { return _textBold; }
			// Keeps _textFontWeight in step with the flag; CreateFormattedText builds its typeface
			// from that weight, not from this flag.
			set
			{
				_textBold = value;
				_textFontWeight = value ? FontWeights.Bold : FontWeights.Normal;
			}
		}
		private FontWeight _textFontWeight = FontWeights.Normal;
		/// <summary>
		/// 字体颜色
		/// </summary>
		public string TextFontBrushKey
		{
			get
			{
				return _textFontBrushKey;
			}
			// Assigning a text colour also clears UsingObjectColor, which switches GetBrush and
			// GetPen back to the keyed brush path.
			set
			{
				_textFontBrushKey = value;
				UsingObjectColor = false;
			}
		}
		public double TextFontSize { get; set; }
		public bool TextUnderline { get; set; }

		/// <summary>
		/// 后台赋值。文本段落，一段固定文字数
		/// （-1 文字一直往后，不换行；大于0 文字字数到达文本框宽度的上一行文本框会加长，不占用此行；）
		/// </summary>
		public int TextMaxLength { get; set; } = -1;
		private bool _textBold = DrawlineConfigSetting.DefaultTextBold;
		private string _textFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;

		public bool BorderVisible { get; set; }

		/// <summary>
		/// 后台赋值。像素长度。此选项不为-1的情况下，指定多少像素宽度。开启备份后，此值不为-1情况下才有用
		/// </summary>
		public double TextRectPixLength { get; set; } = -1;
		#endregion

		public bool IsPercentageMode { get; set; }

		#endregion Instance Fields

		/// <summary>
		/// Filled by SetDefaultValue and SetPropertyDefaultValue; GetLineConfig looks entries up by
		/// Index, and DrawExtrendBackground draws bands between consecutive entries.
		/// </summary>
		public List<LinePropertyConfig> LineConfigs { get; } = new List<LinePropertyConfig>();

		#region Instance Methods

		#region Hit Testing

		/// <summary>
		/// Returns -1 for a miss, 0 for the body, or a one-based handle number. Handles are tested
		/// only while selected and before the body, so a handle wins where it overlaps the line. A
		/// hidden or undrawable figure, or a point outside the plot area, always misses.
		/// </summary>
		public virtual int MakeHitTest(System.Windows.Point point)
		{
			if (!IsVisible || !CanDraw) return -1;
			if (!InPlotArea(point)) return -1;
			if (IsSelected)
			{
				for (int i = 1; i <= this.HandleCount; i++)
				{
					var anchorPoint = this.GetHandle(i);
					if (this.GetHandleRectangle(anchorPoint.Point).Contains(point))
						return i;
				}
			}

			if (this.Contains(point))
				return 0;

			return -1;
		}
		#endregion Hit Testing



		public abstract bool Contains(System.Windows.Point point);
		public abstract AnchorPointModel GetHandle(int handleNumber);
		public abstract void DragWholeDrawline(double deltaX, double deltaY);
		public abstract void MoveHandleTo(System.Windows.Point point, int handleNumber);
		public abstract Cursor GetHandleCursor(int handleNumber);
		/// <summary>
		/// 重新设置keypoints
		/// </summary>
		public abstract bool ReSetKeyPoints();
		/// <summary>
		/// 重新加载关键点集合
		/// </summary>
		public abstract void ReloadKeyPointsList();

		/// <summary>
		/// Converts a screen point back to a bar. baseX is the X of the second-to-last loaded bar,
		/// so the bar index is Count - 2 + xKIndex. With baseX 500, spacing 10 and pt.X 470,
		/// xKIndex is -3; with 100 dates the point maps to index 95.
		/// </summary>
		private KeyPointData GetKeyPointData(Point pt, double baseX, double kLineSpace, List<DateTime> allDateTimes)
		{
			var xKIndex = (int)Math.Round((pt.X - baseX) / kLineSpace, 0);
			var yK = ChartFunction.GetYValueByMouseY(pt.Y);
			var xK = new DateTime(1);
			// Accepts only xKIndex in the range 2 - Count through 1. Outside that range the time
			// stays at tick 1 (year 1), which later conversion reads as "no stored time".
			if (allDateTimes.Count > allDateTimes.Count + xKIndex - 2 && allDateTimes.Count + xKIndex - 2 >= 0)
				xK = allDateTimes[allDateTimes.Count + xKIndex - 2];

			// The open price of the bar is stored with the point so GetFuQuanScale can compare it
			// with the open price shown later.
			var ptOpenY = ChartFunction.getYOpenPriceFromPoint(xK);
			var result = new KeyPointData(xKIndex, xK, yK, ptOpenY);
			return result;
		}

		/// <summary>
		/// Cross-period points always store Distance 0 and rely on the time. When the chart gives
		/// no time (year 1), or the point lies more than one bar beyond the loaded range, the bar
		/// is counted back from firstTime instead.
		/// </summary>
		private KeyPointData GetCrossPeriodKeyPointData(Point pt, double leftMinPtMouseX, double rightMaxPtMouseX, double kLineSpace, DateTime firstTime, double firstPtX, List<DateTime> allDateTimes)
		{
			var xKIndex = 0;
			var yK = ChartFunction.GetYValueByMouseY(pt.Y);
			var xK = ChartFunction.GetDatetimeByMouseX(pt.X);
			if (xK.Year == 1 || pt.X - rightMaxPtMouseX > kLineSpace ||
				(leftMinPtMouseX - pt.X > kLineSpace))
			{
				var firstTimeIndex = allDateTimes.BinarySearch(firstTime);
				// The cast truncates toward zero. With firstPtX 300, pt.X 250 and spacing 10,
				// namXIndex is 5, so a firstTime at index 40 gives offset 35. If BinarySearch
				// misses, its negative result usually drives the offset out of range, and the
				// method returns null.
				var namXIndex = (int)((firstPtX - pt.X) / kLineSpace);
				var offset = firstTimeIndex - namXIndex;
				if (offset < 0 || offset > allDateTimes.Count - 1)
				{
					return null;
				}

				xK = allDateTimes[offset];
			}

			var ptOpenY = ChartFunction.getYOpenPriceFromPoint(xK);
			var result = new KeyPointData(xKIndex, xK, yK, ptOpenY);
			return result;
		}

		/// <summary>
		/// Snaps a coordinate to the nearest half pixel so thin pens fall on pixel centres. For
		/// example, 3.2 rounds to 3 and becomes 3.5, 3.7 rounds to 4 and becomes 3.5, and 3.0
		/// becomes 3.5.
		/// </summary>
		protected static double PixelAligned(double number)
		{
			double result = Math.Round(number);
			result = (result > number) ? result - 0.5 : result + 0.5;
			return result;
		}

		/// <summary>
		/// Only the position is snapped; width and height are kept as given.
		/// </summary>
		protected static Rect PixelAligned(Rect rect)
		{
			return new Rect(
				PixelAligned(rect.X),
				PixelAligned(rect.Y),
				rect.Width,
				rect.Height
			);
		}

		protected System.Windows.Rect GetHandleRectangle(System.Windows.Point point)
		{
			double resultW = HANDLESIZE + LineThickness * 2;
			double resultH = HANDLESIZE + LineThickness * 2;
			return new System.Windows.Rect(point.X - (resultW / 2), point.Y - (resultH / 2), resultW, resultH);
		}

		/// <summary>
		/// Handles placed at (-1, -1) are skipped. Key point handles are drawn as ellipses and
		/// other handles as pixel-aligned squares, all filled with the Gray1 brush.
		/// </summary>
		private void DrawTracker(System.Windows.Media.DrawingContext drawingContext)
		{
			for (var i = 1; i <= HandleCount; i++)
			{
				var handleList = GetHandle(i);
				if (handleList.Point.X == -1 && handleList.Point.Y == -1)
				{
					continue;
				}
				Rect rect = GetHandleRectangle(handleList.Point);
				Point point = new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
				double widthRadius = (rect.Right - rect.Left) / 2;
				double heightRadius = (rect.Bottom - rect.Top) / 2;

				// The pen thickness is truncated to an int, so a 1.5 line gets 1 px handle
				// outlines.
				var anchorPointThickness = (int)LineThickness;
				var anchorPointBrushKey = LineBrushKey;

				if (string.IsNullOrEmpty(LineBrushKey))
					anchorPointBrushKey = BrushKeys.Gray9;

				if (handleList.IsKeyPoint)
				{
					drawingContext.DrawEllipse(Theme.Brushes[BrushKeys.Gray1], Theme.Pens.MakePen(anchorPointBrushKey, anchorPointThickness), point, widthRadius, heightRadius);
				}
				else
				{
					drawingContext.DrawRectangle(Theme.Brushes[BrushKeys.Gray1], Theme.Pens.MakePen(anchorPointBrushKey, anchorPointThickness), PixelAligned(rect));
				}

				// The selected handle gets an inner dot one third the handle's radius, drawn only
				// outside the deputy chart.
				if (!ChartFunction.IsDeputyChart && i == SelectedHandleNumber)
				{
					drawingContext.DrawEllipse(Theme.Brushes[anchorPointBrushKey], Theme.Pens.MakePen(anchorPointBrushKey, anchorPointThickness), point, widthRadius / 3, heightRadius / 3);
				}
			}
		}

		/// <summary>
		/// Rejects the -1 "unknown" marker and values too close to zero, so the division in
		/// GetFuQuanScale never uses a near-zero divisor.
		/// </summary>
		private bool IsOpenPriceValid(double ptOpenPrice)
		{
			return ptOpenPrice != -1 && Math.Abs(ptOpenPrice) >= DrawingCanvasHelper.CompareOffset;
		}

		/// <summary>
		/// Returns 1 when no scaling applies, and -1 when the current open price is unknown; every
		/// caller treats -1 as failure. Otherwise it returns current open / stored open, so a
		/// stored open of 10 against a current 5 gives 0.5, and a price of 20 is drawn at 10. The
		/// type check is an exact match, so subclasses of GraphicsHorizonLine are still scaled.
		/// </summary>
		private double GetFuQuanScale(DateTime realTime, double ptOpenPrice, string fuquanState, bool isCrossPeriod)
		{
			if (GetType() == typeof(GraphicsHorizonLine))
				return 1;
			if (ChartFunction == null || !ChartFunction.IsEnableFuquan)
				return 1;

			double scale = 1;
			if (!isCrossPeriod)
			{
				var currentOpenPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
				if (currentOpenPrice == -1)
					return -1;
				if (IsOpenPriceValid(ptOpenPrice))
					scale = currentOpenPrice / ptOpenPrice;
			}
			else
			{
				var protocol = ChartFunction.GetRightArgs().Status.ToProtocolString();
				// A matching state needs no scaling, and "Q" and the empty string count as the
				// same state.
				if (protocol == fuquanState || (protocol == "Q" && fuquanState == "") || (protocol == "" && fuquanState == "Q"))
					return 1;
				var currentOpenPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
				if (currentOpenPrice == -1)
					return -1;
				if (IsOpenPriceValid(ptOpenPrice))
					scale = currentOpenPrice / ptOpenPrice;
			}
			return scale;
		}

		/// <summary>
		/// The base only draws the selection handles; overrides draw the figure itself.
		/// </summary>
		public virtual void Draw(DrawingContext drawingContext)
		{
			if (IsSelected)
				DrawTracker(drawingContext);
		}

		public void DrawTwoPointLine(DrawingContext drawingContext, Pen pen, Point start, Point end)
		{
			Point[] points = DrawingCanvasHelper.FixStraightLinePoints(start, end, this.LineThickness);
			drawingContext.DrawLine(pen, points[0], points[1]);
		}

		/// <summary>
		/// Orders the two X values first, then widens to the plot edge on each extended side while
		/// clamping the other side. For example, with start 200, end 100, plot 50 to 400 and left
		/// extension only, the result is leftX 50 and rightX 200.
		/// </summary>
		public void GetHorizontalExtendPoint(Point lineStart, Point lineEnd, Rect plotArea, out double leftX, out double rightX)
		{
			leftX = lineStart.X;
			rightX = lineEnd.X;
			if (lineEnd.X < lineStart.X)
			{
				rightX = lineStart.X;
				leftX = lineEnd.X;
			}

			if (IsExtendLeftLine)
			{
				leftX = plotArea.Left;
				rightX = rightX > plotArea.Right ? plotArea.Right : rightX;
			}

			if (IsExtendRightLine)
			{
				rightX = plotArea.Right;
				leftX = leftX < plotArea.Left ? plotArea.Left : leftX;
			}
		}

		/// <summary>
		/// Edges count as inside, on both axes.
		/// </summary>
		public bool InPlotArea(Point point)
		{
			//原始判断只判断了y轴的上下
			var plotArea = ChartFunction.GetPlotArea();
			return point.X >= plotArea.Left && point.X <= plotArea.Right
					&& point.Y >= plotArea.Top && point.Y <= plotArea.Bottom;

		}

		/// <summary>
		/// In trend mode the moved points must stay inside the plot area. Lines that may not go
		/// into the future must also stay at or before the last data point. In candle mode only
		/// cross-period or no-future lines are limited. Min and Max throw on an empty list.
		/// </summary>
		public bool CanMove(List<double> allPoints, double deltaX, bool canMoveToFuture = true)
		{
			System.Windows.Rect plotArea = ChartFunction.GetPlotArea();
			if (!ChartFunction.IsCandle())
			{
				var min = allPoints.Min();
				var max = allPoints.Max();

				//超出左右边界不移动
				if (min + deltaX < plotArea.Left || max + deltaX > plotArea.Right)
					return false;
				//让不能画到未来的线不超过最大的数据
				if (IsCrossPeriodLine || !canMoveToFuture)
				{
					var repliedDataMax = ChartFunction.GetCachedTrendRepliedData().Totoal - 1;
					var maxX = ChartFunction.GetMouseXByIndex(repliedDataMax);
					if (max + deltaX > maxX)
						return false;
				}
			}
			else
			{
				if (!IsCrossPeriodLine && canMoveToFuture)
					return true;

				return CandlePointCanMove(allPoints, deltaX);
			}

			return true;
		}

		/// <summary>
		/// Keeps candle points between the first and last loaded bar. With screenFirstMouseX 100,
		/// screen index 30, a step of 8 and 50 bars, the allowed X range is -140 to 252.
		/// </summary>
		private bool CandlePointCanMove(List<double> allPoints, double deltaX)
		{
			var wholeGap = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();

			List<DateTime> allDateTimes;
			double screenFirstMouseX;
			DateTime screenFirstKLineDate;
			int screenFirstIndex;

			allDateTimes = ChartFunction.GetAllCandleDateTimes(out screenFirstMouseX, out screenFirstKLineDate, out screenFirstIndex);
			var kMaxMouseX = screenFirstMouseX - screenFirstIndex * wholeGap;
			var totalMinMouseXPoint = screenFirstMouseX + (allDateTimes.Count - 1 - screenFirstIndex) * wholeGap;

			var minPointX = allPoints.Min();
			var maxPointX = allPoints.Max();
			return (minPointX + deltaX >= kMaxMouseX && maxPointX + deltaX <= totalMinMouseXPoint);
		}

		/// <summary>
		/// Places each stored point on the candle axis. An anchor comes from XmlBasePoint if it
		/// exists, otherwise from the first point. Later points use their own time, or anchor X
		/// plus Distance steps when that time is missing or off screen. A false return means
		/// KeyPoints is incomplete.
		/// </summary>
		private bool CandleXmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
		{
			var loopIndex = 0;
			_basePointX = double.NaN;

			var singleSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();

			double fuquanScale = 1;
			if (XmlBasePoint != null)
			{
				var datetime = XmlBasePoint.RealTime;
				var pointX = ChartFunction.GetMouseXByDatetime(datetime, false);
				// A non-positive X means the chart could not place the time on screen. The X is
				// then rebuilt from the bar's index in the loaded dates, and a date missing from
				// them fails the whole conversion.
				if (pointX <= 0)
				{
					var index = allDateTimes.BinarySearch(XmlBasePoint.RealTime);
					// Only the not-found negatives are rejected; index 0 is the very first loaded
					// bar.
					if (index >= 0)
					{
						// Both branches compute firstScreenPointMouseX + (index -
						// firstScreenPointInAllDataIndex) * singleSpace. For example, index 10
						// with a first screen index 30, an X of 100 and a step of 8 gives -60.
						if (firstScreenPointDate > XmlBasePoint.RealTime)//在屏幕第一个数据之前 
						{
							pointX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - index) * singleSpace;
						}
						else
						{
							pointX = firstScreenPointMouseX + (index - firstScreenPointInAllDataIndex) * singleSpace;
						}
					}
					else
					{
						return false;
					}
				}

				// A single scale from the anchor is applied to every point's price, so the figure
				// keeps its shape under scaling.
				fuquanScale = GetFuQuanScale(XmlBasePoint.RealTime, XmlBasePoint.OpenPrice, XmlBasePoint.FuquanState, false);
				if (fuquanScale == -1)
				{
					return false;
				}
				_basePointX = pointX;
			}

			foreach (var pt in XmlPointData)
			{
				double pointX;
				Point deputyPoint;
				// Without a base point, the first stored point becomes the anchor and sets both
				// _basePointX and the scale.
				if (XmlBasePoint == null && loopIndex == 0)
				{
					var datetime = pt.RealTime;
					var keyPointX = ChartFunction.GetMouseXByDatetime(datetime, false);
					if (keyPointX <= 0)
					{
						var index = allDateTimes.BinarySearch(pt.RealTime);
						if (index >= 0)
						{
							if (firstScreenPointDate > pt.RealTime)
								keyPointX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - index) * singleSpace;
							else
							{
								keyPointX = firstScreenPointMouseX + (index - firstScreenPointInAllDataIndex) * singleSpace;
							}
						}
						else
						{
							return false;
						}
					}

					fuquanScale = GetFuQuanScale(pt.RealTime, pt.OpenPrice, pt.FuquanState, false);
					if (fuquanScale == -1)
					{
						return false;
					}
					_basePointX = keyPointX;
					var keyPointY = ChartFunction.GetMouseYbyYValue((double)pt.Price * fuquanScale);
					deputyPoint = new Point(keyPointX, keyPointY);
					KeyPoints.Add(deputyPoint);
				}
				else
				{
					pointX = 0;
					var datetime = pt.RealTime;
					// Year 1 marks a point saved without a time, so only its Distance from the
					// anchor positions it.
					if (datetime.Year == 1 && !double.IsNaN(_basePointX))
					{
						pointX = _basePointX + pt.Distance * singleSpace;
					}
					else
					{
						pointX = ChartFunction.GetMouseXByDatetime(datetime, false);
						if (pointX <= 0)
						{
							if (double.IsNaN(_basePointX))
								continue;
							pointX = (_basePointX + pt.Distance * singleSpace);
						}
					}
					var pointY = ChartFunction.GetMouseYbyYValue((double)pt.Price * fuquanScale);

					KeyPoints.Add(new Point(pointX, pointY));
				}
				loopIndex++;
			}
			return true;
		}

		/// <summary>
		/// Cross-period candle placement: each point snaps to the bar containing its time, via
		/// GetCandleContainedIndex. On non-overday periods, midnight times are moved to the close
		/// time first. Any exception is logged and turns into false.
		/// </summary>
		private bool CandleXmlPointToKeyPointCrossPeriod(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
		{
			try {
				var singleSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
				// The scale carries over from the previous point when a point has no positive
				// OpenPrice, and starts at 1.
				double rightScale = 1;
				foreach (var pt in XmlPointData)
				{
					double pointX;
					Point deputyPoint;
					var datetime = pt.RealTime;
					// A zero time of day on an intraday period marks a day-level timestamp, which
					// is moved to that day's close so it lands on a real bar.
					if (datetime.TimeOfDay == new TimeSpan() && !ChartFunction.GetPeriod().IsOverDay)//00：00
					{
						//开关盘时间与开盘时间有就设置
						if (ChartFunction.OpenTime.Year != 1 && ChartFunction.CloseTime.Year != 1)
						{
							//跨日的点 设置成 开盘点的或上一个点的
							if (datetime == XmlPointData.Min(x => x.RealTime))
							{
								var searchDate = datetime;
								if (ChartFunction.OpenTime.TimeOfDay > ChartFunction.CloseTime.TimeOfDay)//判断跨日的股票当前点为开盘点的时候，数据不变化
								{
									// The loop stops before the last element and keeps the latest
									// date that falls strictly before this point's day.
									for (int i = 0; i < allDateTimes.Count - 1; i++)//找到上一个完整数据
									{
										if (allDateTimes[i].Date < datetime.Date)
											searchDate = allDateTimes[i];
										else
											break;
									}
								}
								datetime = new DateTime(searchDate.Date.Year, searchDate.Date.Month, searchDate.Date.Day,ChartFunction.CloseTime.Hour, ChartFunction.CloseTime.Minute, 0);
							}
							else
								datetime = new DateTime(datetime.Date.Year, datetime.Date.Month, datetime.Date.Day,ChartFunction.CloseTime.Hour, ChartFunction.CloseTime.Minute, 0);
						}
						else
							return false;
					}
					var index = ChartFunction.GetCandleContainedIndex(allDateTimes,datetime);
					// This method only runs for cross-period lines, so a time with no containing
					// bar always fails the conversion.
					if(index == -1 && IsCrossPeriodLine)
						return false;
					// Records which loaded bar the point actually snapped to, which can differ
					// from its stored RealTime.
					pt.CurrentDisplayTime = allDateTimes[index];

					pointX = -1;
					// The comparison uses the unadjusted RealTime, but both branches reduce to the
					// same formula, so the X depends only on the index.
					if (firstScreenPointDate > pt.RealTime)
					{
						pointX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - index) * singleSpace;
					}
					else
					{
						pointX = firstScreenPointMouseX + (index - firstScreenPointInAllDataIndex) * singleSpace;
					}

					if (pt.OpenPrice > 0)
					{
						rightScale = GetFuQuanScale(pt.RealTime, pt.OpenPrice, pt.FuquanState, true);
						if (rightScale == -1)
						{
							return false;
						}
					}
					var pointY = ChartFunction.GetMouseYbyYValue((double)pt.Price * rightScale);
					deputyPoint = new Point(pointX, pointY);
					KeyPoints.Add(deputyPoint);
				}
				return true;
			}
			catch (Exception ex)
			{
				Weldalio.Measurablity.ToolSet.Current?.PerformanceMonitor?.OnBusinessException(nameof(GraphicsBase), nameof(this.CandleXmlPointToKeyPointCrossPeriod), string.Empty, ex);
				ToolSet.Current.Logger?.Error("跨周期xml转化为keypoint出错：" + ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Trend placement works by index. With a base point, index = base index + Distance;
		/// cross-period lines use the contained time, and other points look up their own time.
		/// Points flagged IsBasePoint are not drawn. Any negative index fails the whole conversion,
		/// and no scaling is applied here.
		/// </summary>
		private bool TrendXmlPointToKeyPoint()
		{
			if (ChartFunction == null)
				return false;

			int baseIndex = 0;
			if (XmlBasePoint != null)
			{
				//不为空要求 一定要在当前数据里 存在
				DateTime pointX = XmlBasePoint.RealTime;
				baseIndex = ChartFunction.GetIndexByDatetime(pointX);

				// A base point missing from the current data fails normal lines, but cross-period
				// lines continue with index 0.
				if (!IsCrossPeriodLine && baseIndex < 0)
					return false;
			}

			foreach (var pt in XmlPointData)
			{
				if (!pt.IsBasePoint)
				{
					DateTime datetime = pt.RealTime;
					int keyPointIndex = -1;
					if (IsCrossPeriodLine)
						keyPointIndex = ChartFunction.GetTrendIndexOfContainedDatetime(pt, datetime, XmlPointData);
					else if (XmlBasePoint != null)
					{
						keyPointIndex = baseIndex + pt.Distance;
						// A point ahead of the base with no stored time is rejected once its index
						// runs past the cached trend data.
						if (pt.Distance > 0 && datetime.Year == 1)
						{
							var allTrendData = ChartFunction.GetAllTrendCacheData();
							if (allTrendData != null && keyPointIndex >= allTrendData.Count)
							{
								keyPointIndex = -1;
							}
						}
					}
					else
						keyPointIndex = ChartFunction.GetIndexByDatetime(datetime);
					if (keyPointIndex < 0)
						return false;
					var pointX = ChartFunction.GetMouseXByIndex(keyPointIndex);
					var pointY = ChartFunction.GetMouseYbyYValue((double)pt.Price);
					KeyPoints.Add(new Point(pointX, pointY));
				}
			}
			return KeyPoints.Count > 0;
		}

		/// <summary>
		/// Entry point for redrawing from stored data; it always leaves CanDraw equal to its return
		/// value. An empty axis or no stored points return false early. A failed or empty
		/// conversion also returns false, and otherwise the subclass's ReSetKeyPoints has the final
		/// say. Any exception is swallowed as false.
		/// </summary>
		public virtual bool XmlPointToKeyPoint(List<DateTime> allDateTimes,
			double firstScreenPointMouseX,
			DateTime firstScreenPointDate,
			int firstScreenPointInAllDataIndex)
		{
			try
			{
				if (ChartFunction.GetXAxisCount() == 0)
				{ 
					CanDraw = false;
					return false;
				}
				if(XmlPointData.Count == 0)
				{
					CanDraw = false;
					return false;
				}
				// The conversion helpers only append, so stale points must be removed first.
				KeyPoints.Clear();
				bool result;
				if (ChartFunction.IsCandle())
				{
					if (IsCrossPeriodLine)
						result = CandleXmlPointToKeyPointCrossPeriod(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
					else
						result = CandleXmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
				}
				else
					result = TrendXmlPointToKeyPoint();
				if (!result || KeyPoints.Count == 0)
				{
					CanDraw = false;
					return false;
				}
				//转换成功只是的情况根据子类重新设置keypoints
				CanDraw = ReSetKeyPoints();
				return CanDraw;
			}
			catch
			{
				CanDraw = false;
				return false;
			}

		}

		#region internal methods

		/// <summary>
		/// A key without "Brush." is taken as a colour string and parsed by ColorConverter, which
		/// throws on text it cannot parse; this path also sets UsingObjectColor. Themed keys get
		/// LineOpacity applied, but the colour paths ignore opacity.
		/// </summary>
		public System.Windows.Media.Brush GetBrush()
		{
			if (!LineBrushKey.Contains("Brush."))
			{
				UsingObjectColor = true;
				return new SolidColorBrush((Color)ColorConverter.ConvertFromString(LineBrushKey));
			}
			if (UsingObjectColor)
				return new SolidColorBrush(ObjectColor);
			else
				return Theme.SolidColorBrushes.MakeOpacityBrush(LineBrushKey, LineOpacity);
		}

		/// <summary>
		/// Same key rules as GetBrush. Only the themed path applies LineOpacity and the dash style
		/// from DashLineType; colour keys give a solid, fully opaque pen.
		/// </summary>
		public System.Windows.Media.Pen GetPen()
		{
			if (!LineBrushKey.Contains("Brush."))
			{
				UsingObjectColor = true;
				return new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString(LineBrushKey)), LineThickness);
			}
			if (UsingObjectColor)
				return new Pen(new SolidColorBrush(ObjectColor), LineThickness);
			else
				return Theme.Pens.MakePen(LineBrushKey, LineThickness, LineOpacity, ChartFunction.GetDashStyle(DashLineType));
		}

		/// <summary>
		/// 根据传入的线条属性返回一个Pen
		/// </summary>
		/// <param name="BrushKey"></param>
		/// <param name="Thickness"></param>
		/// <param name="dashStyle"></param>
		/// <param name="Opacity"></param>
		/// <returns></returns>
		public static Pen GetPen(string BrushKey, double Thickness, DashStyle dashStyle, double Opacity = 1 )
		{
			return Theme.Pens.MakePen(BrushKey, Thickness, Opacity, dashStyle);
		}
		/// <summary>
		/// K线模式下修正鼠标指针（十字光标）的位置,移动画线时候需要用
		/// </summary>
		public System.Windows.Point FixMousePoint(System.Windows.Point point,bool canMoveToFuture = true)
		{
			//点的坐标不能超出范围之外
			var pt = point;
			pt.X = ChartFunction.FixPointX(point.X);

			if (ChartFunction.IsCandle())
			{
				if (DrawlineManager.GetInstance().IsCixiState && !ChartFunction.IsDeputyChart)
				{
					pt = ChartFunction.GetCixiPoint(point);
				}
				if (IsCrossPeriodLine || !canMoveToFuture)
				{
					var maxX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
					if (pt.X > maxX)
						pt.X = maxX;
				}
			}
			else
			{
				if (IsCrossPeriodLine || !canMoveToFuture)
				{
					var cache = ChartFunction.GetCachedTrendRepliedData();
					if (cache.Totoal > 0)
					{
						var index = cache.Totoal - 1;
						var datetime = cache.GetCacheValueData(index).Item1;
						var maxX = ChartFunction.GetMouseXByDatetime(datetime, false);
						if (pt.X > maxX)
							pt.X = maxX;
					}
				}
			}
			return pt;
		}

		/// <summary>
		/// Writes screen points back to stored data. -1 rebuilds every point; any other index
		/// replaces that entry, or appends when the list is shorter. An index beyond KeyPoints is
		/// ignored. Errors are logged and leave the data as far as it got.
		/// </summary>
		public void KeyPointToXmlPoint(int keyPointIndex)
		{
			try
			{
				if (KeyPoints.Count == 0)
					return;
				if (ChartFunction.IsCandle())//K线
				{
					var singleSpace = GetSingleKLineSpace();
					List<DateTime> allDateTimes;
					double screenFirstMouseX;
					DateTime screenFirstKLineDate;
					int screenFirstIndex;

					allDateTimes = ChartFunction.GetAllCandleDateTimes(out screenFirstMouseX, out screenFirstKLineDate, out screenFirstIndex);

					if (allDateTimes.Count == 0)
						return;
					// The base is the second-to-last bar when two or more exist. For example, with
					// 100 dates and a first screen index of 90, the base index is 98, so leftEndX
					// = screenFirstMouseX + 8 * singleSpace.
					var firstScreenPointIndex = allDateTimes.Count - 1;
					if (allDateTimes.Count > 1)
						firstScreenPointIndex = allDateTimes.Count - 2;//去掉最后一个点，最后一个点可能还没有生成

					var xn = firstScreenPointIndex - screenFirstIndex;
					var leftEndX = screenFirstMouseX + (singleSpace * xn);

					var baseOpenY = ChartFunction.getYOpenPriceFromPoint(allDateTimes[firstScreenPointIndex]);
					// The base point is rebuilt on every call with price -1, so Distance values
					// are always relative to the current second-to-last bar.
					XmlBasePoint = new KeyPointData(0, allDateTimes[firstScreenPointIndex], -1, baseOpenY);
					if (keyPointIndex == -1)
					{
						XmlPointData.Clear();
						foreach (var pt in KeyPoints)
						{
							var strlData = GetKeyPointData(pt, leftEndX, singleSpace, allDateTimes);
							XmlPointData.Add(strlData);
						}
					}
					else
					{
						if (KeyPoints.Count > keyPointIndex)
						{
							var pt = KeyPoints[keyPointIndex];
							var strlData = GetKeyPointData(pt, leftEndX, singleSpace, allDateTimes);
							if (XmlPointData.Count > keyPointIndex)
								XmlPointData[keyPointIndex] = strlData;
							else
								XmlPointData.Add(strlData);
						}
					}
				}
				else
				{
					// Trend points store Distance as their index minus the index of the last
					// cached time. A point five bars before that time stores -5, and OpenPrice is
					// stored as 0.
					var cachedTrendRepliedData = ChartFunction.GetCachedTrendRepliedData();
					var startDateTime = new DateTime();
					if (cachedTrendRepliedData.Totoal > 0)
						startDateTime = cachedTrendRepliedData.GetCacheValueData(cachedTrendRepliedData.Totoal - 1).Item1;
					XmlBasePoint = new KeyPointData(0, startDateTime, -1, -1);

					if (keyPointIndex == -1)
					{
						XmlPointData.Clear();
						foreach (var pt in KeyPoints)
						{
							var yy = ChartFunction.GetYValueByMouseY(pt.Y);
							var startXIndex = ChartFunction.GetIndexByDatetime(startDateTime);
							var xIndex = ChartFunction.GetIndexByMouseX(pt.X);
							var xx = ChartFunction.GetDateTimeByIndex(xIndex);
							XmlPointData.Add(new KeyPointData(xIndex - startXIndex, xx, yy, 0));
						}
					}
					else
					{
						if (KeyPoints.Count > keyPointIndex)
						{
							var pt = KeyPoints[keyPointIndex];
							var yy = ChartFunction.GetYValueByMouseY(pt.Y);
							var startXIndex = ChartFunction.GetIndexByDatetime(startDateTime);
							var xIndex = ChartFunction.GetIndexByMouseX(pt.X);
							var xx = ChartFunction.GetDateTimeByIndex(xIndex);
							var kpData = new KeyPointData(xIndex - startXIndex, xx, yy, 0);
							if (XmlPointData.Count > keyPointIndex)
								XmlPointData[keyPointIndex] = kpData;
							else
								XmlPointData.Add(kpData);
						}
					}

				}
			}
			catch (Exception ex)
			{
				Weldalio.Measurablity.ToolSet.Current?.PerformanceMonitor?.OnBusinessException(nameof(GraphicsBase), nameof(this.KeyPointToXmlPoint), string.Empty, ex);
				ToolSet.Current.Logger?.Error("画线关键点转成xml保存出错，" + ex.ToString());
			}
		}

		/// <summary>
		/// Cross-period version: candle points store time and price with Distance 0, stamped with
		/// the current state string from GetRightArgs. If any point cannot be placed, all stored
		/// data is cleared, even when only one index was being updated. Trend points take the time
		/// under the mouse.
		/// </summary>
		public void KeyPointToXmlPointCrossPeriod(int keyPointIndex)
		{
			try
			{
				if (KeyPoints.Count == 0)
					return;
				if (ChartFunction.IsCandle())//K线
				{
					var protocol = ChartFunction.GetRightArgs().Status.ToProtocolString();

					List<DateTime> allDateTimes;
					double screenFirstMouseX;
					DateTime screenFirstKLineDate;
					int screenFirstIndex;
					allDateTimes = ChartFunction.GetAllCandleDateTimes(out screenFirstMouseX, out screenFirstKLineDate, out screenFirstIndex);

					// The X of the first and last axis bars lets GetCrossPeriodKeyPointData detect
					// points lying beyond the loaded data.
					var maxPointIndex = ChartFunction.GetXAxisCount() - 1;
					var maxPtMouseX = ChartFunction.GetMouseXByIndex(maxPointIndex);
					var minPointIndex = 0;
					var minPtMouseX = ChartFunction.GetMouseXByIndex(minPointIndex);
					var singleSpace = GetSingleKLineSpace();
					if (keyPointIndex == -1)
					{
						XmlPointData.Clear();
						foreach (var pt in KeyPoints)
						{
							var d = GetCrossPeriodKeyPointData(pt, minPtMouseX, maxPtMouseX, singleSpace, screenFirstKLineDate, screenFirstMouseX, allDateTimes);
							if (d == null)
							{
								XmlPointData.Clear();
								return;
							}

							d.FuquanState = protocol;
							XmlPointData.Add(d);
						}
					}
					else
					{
						if (KeyPoints.Count > keyPointIndex)
						{
							var pt = KeyPoints[keyPointIndex];
							var d = GetCrossPeriodKeyPointData(pt, minPtMouseX, maxPtMouseX, singleSpace, screenFirstKLineDate, screenFirstMouseX, allDateTimes);
							if (d == null)
							{
								XmlPointData.Clear();
								return;
							}

							d.FuquanState = protocol;

							if (XmlPointData.Count > keyPointIndex)
								XmlPointData[keyPointIndex] = d;
							else
								XmlPointData.Add(d);
						}
					}
				}
				else
				{
					if (keyPointIndex == -1)
					{
						XmlPointData.Clear();
						foreach (var pt in KeyPoints)
						{
							var yy = ChartFunction.GetYValueByMouseY(pt.Y);
							var xStartDate = ChartFunction.GetDatetimeByMouseX(pt.X);
							XmlPointData.Add(new KeyPointData(0, xStartDate, yy, 0));
						}
					}
					else
					{
						if (KeyPoints.Count > keyPointIndex)
						{
							var pt = KeyPoints[keyPointIndex];
							var yy = ChartFunction.GetYValueByMouseY(pt.Y);
							var xStartDate = ChartFunction.GetDatetimeByMouseX(pt.X);
							var kpData = new KeyPointData(0, xStartDate, yy, 0);
							if (XmlPointData.Count > keyPointIndex)
								XmlPointData[keyPointIndex] = kpData;
							else
								XmlPointData.Add(kpData);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Weldalio.Measurablity.ToolSet.Current?.PerformanceMonitor?.OnBusinessException(nameof(GraphicsBase), nameof(this.KeyPointToXmlPointCrossPeriod), string.Empty, ex);
				ToolSet.Current.Logger?.Error("跨周期中关键点像素转化成XmlPointData出错，错误：" + ex.ToString());
			}
		}

		/// <summary>
		/// One bar step in pixels, made of the gap plus the candle body width; every index-to-X
		/// conversion here multiplies by it.
		/// </summary>
		public double GetSingleKLineSpace()
		{
			return ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
		}

		/// <summary>
		/// Checks only the start point against the edge the line heads toward. With the line
		/// heading right and the plot's right edge at 480, a start X of 500 returns true whatever
		/// the end point is.
		/// </summary>
		public bool HalfGraphicsIsOutArea(Point lineStart, Point lineEnd)
		{
			var plotArea = this.ChartFunction.GetPlotArea();
			//示例：线段向右时：线段的起点一定要小于线段的右边界
			//示例：线段向左侧：线段的起点一定要大于线段的左边界
			//只判断一个点是否超出边界 
			//图形不能超过右界限
			if (lineStart.X < lineEnd.X)
			{
				if (lineStart.X >= plotArea.Right)
					return true;
			}
			else
			{
				if (lineStart.X <= plotArea.Left)
					return true;
			}
			//图形不能超过上下位置
			if (lineStart.Y < lineEnd.Y)
			{
				if (lineStart.Y >= plotArea.Bottom)
					return true;
			}
			else
			{
				if (lineStart.Y <= plotArea.Top)
					return true;
			}
			return false;
		}

		/// <summary>
		/// 固定线段是否超出右边界
		/// </summary>
		/// <param name="lineStart"></param>
		/// <param name="lineEnd"></param>
		/// <returns>true 超出</returns>
		public bool FixedGraphicsIsOutArea(Point lineStart, Point lineEnd)
		{
			// True only when the whole segment lies beyond one side horizontally. For example,
			// with a plot from 50 to 400, a segment from 10 to 40 is outside, while one from 10 to
			// 60 is not.
			var plotArea = this.ChartFunction.GetPlotArea();
			if (lineStart.X > lineEnd.X)
			{
				if (lineEnd.X > plotArea.Right || lineStart.X < plotArea.Left)
					return true;
			}
			else
			{
				if (lineEnd.X < plotArea.Left || lineStart.X > plotArea.Right)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The line counts as crossing only when the helper reports at least two boundary points
		/// within the 0.0001 tolerance.
		/// </summary>
		public bool IsLineIntersectWithPlotArea(Point lineStart, Point lineEnd)
		{
			var plotArea = ChartFunction.GetPlotArea();
			var ptList = DrawlineUtil.GetLineRectangleIntersections(lineStart, lineEnd, plotArea, 0.0001);
			return ptList.Count >= 2;
		}

		/// <summary>
		/// 验证线段是否在绘图区内
		/// </summary>
		protected void VertifyShareable(Point ptLeft,Point ptRight, bool isVertical =false)
		{
			// Already shareable figures skip the check, so the flag never reverts.
			if (Shareable) return;
			if (isVertical)
			{
				Shareable = IsVerticalLineCrossPlotArea(ptLeft, ptRight);
			}
			else
			{
				Shareable = IsHorizontalLineCrossPlotArea(ptLeft, ptRight);
			}
		}

		/// <summary>
		/// 验证线段是否在绘图区内
		/// </summary>
		protected void VertifyShareable(Rect rect)
		{
			if (Shareable) return;
			Shareable = IsIntersectPlotArea(rect);
		}

		/// <summary>
		/// 判断横线段是否与绘图区是否有交叉，用来做图元是否可共享状态
		/// </summary>
		/// <param name="ptLeft"></param>
		/// <param name="ptRight"></param>
		/// <returns></returns>
		public bool IsHorizontalLineCrossPlotArea(Point ptLeft, Point ptRight)
		{
			var plotArea = ChartFunction.GetPlotArea();

			if (ptLeft.X < ptRight.X)
			{
				if (ptRight.X <= plotArea.Left || ptLeft.X >= plotArea.Right)
					return false;
			}
			else
			{
				if (ptLeft.X <= plotArea.Left || ptRight.X >= plotArea.Right)
					return false;
			}

			if (ptLeft.Y < ptRight.Y)
			{
				if (ptRight.Y <= plotArea.Top || ptLeft.Y >= plotArea.Bottom)
					return false;
			}
			else
			{
				if (ptLeft.Y <= plotArea.Top || ptRight.Y >= plotArea.Bottom)
					return false;
			}
			return true;
		}

		/// <summary>
		/// 判断垂直线段是否与绘图区是否有交叉，用来做图元是否可共享状态
		/// </summary>
		/// <param name="ptLeft"></param>
		/// <param name="ptRight"></param>
		/// <returns></returns>
		public bool IsVerticalLineCrossPlotArea(Point ptLeft, Point ptRight)
		{
			var plotArea = ChartFunction.GetPlotArea();

			if (ptLeft.Y < ptRight.Y)
			{
				if (ptRight.Y <= plotArea.Top || ptLeft.Y >= plotArea.Bottom)
					return false;
			}
			else
			{
				if (ptLeft.Y <= plotArea.Top || ptRight.Y >= plotArea.Bottom)
					return false;
			}
			return true;
		}

		/// <summary>
		/// 判断 矩形 是否与绘图区是否有交叉，用来做图元是否可共享状态
		/// </summary>
		/// <param name="rec"></param>
		/// <returns></returns>
		public bool IsIntersectPlotArea(Rect rec)
		{
			var plotArea = ChartFunction.GetPlotArea();
			return plotArea.IntersectsWith(rec);
		}

		public static void DrawKeyPointIndex(DrawingContext drawingContext, int i, Point pt, Brush brush)
		{
			var formattedText = HelperFunctions.GetFormattedText($"#{i}", brush, Theme.Fonts[FontKeys.Normal]);
			drawingContext.DrawText(formattedText, pt);
		}
		/// <summary>
		/// Keeps the price and open price but pins the time to the first axis bar with Distance 0,
		/// so only the price level carries over.
		/// </summary>
		public KeyPointData GetOnlyPriceKeyPointData(KeyPointData pointData)
		{
			KeyPointData onlyPricePointData = new KeyPointData
			{
				RealTime = ChartFunction.GetDateTimeByIndex(0),
				Price = pointData.Price,
				OpenPrice = pointData.OpenPrice,
				Distance = 0,
			};
			return onlyPricePointData;
		}
		/// <summary>
		/// Builds the text layout. When TextMaxLength is -1 the text stays on one line. Otherwise
		/// lines wrap by pixel width if TextRectPixLength is positive, or else by character count.
		/// The target box is then padded around the text. This method may rewrite TextMaxLength and
		/// TextRectPixLength.
		/// </summary>
		[Obsolete("user the FormattedText")]
		public void CreateFormattedText(string text, Point RectangleLocation)
		{
			if(string.IsNullOrEmpty(TextFontFamilyName))
				TextFontFamilyName = Theme.Fonts.DefaultFontFamily.ToString();
			if (string.IsNullOrEmpty(text))
				text = "请输入文字";
			if (TextFontSize <= 0)
				TextFontSize = 14;
			Typeface typeface = new Typeface(new FontFamily(TextFontFamilyName), FontStyles.Normal, _textFontWeight, FontStretches.Normal);
			Brush brush = Theme.Brushes[TextFontBrushKey];
			FormattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);

			//文本一段显示指定的最大字数。-1表示没有段落，一直往后写
			if (TextMaxLength != -1)//自动换行
			{
				var resultText = new StringBuilder();

				// Only CRLF breaks lines here, and each wrapped remainder is inserted as the next
				// list item, so the loop processes it on a later pass.
				var originalTextList = text.Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
				double maxWidth = 0;
				for (int i = 0; i < originalTextList.Count; i++)
				{
					var lineText = originalTextList[i];
					string substring = string.Empty;
					if (TextRectPixLength > 0)
					{
						//自动换行一次只会增加一行
						var f = new FormattedText(lineText, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
						if (f.Width > TextRectPixLength)//换行（1、有最大字符数量  2、有像素长度）
						{
							// Estimates characters per line from the average glyph width. A
							// 12-character line measuring 120 px against a 50 px limit gives an
							// average of 10 and 5 characters.
							var average = f.Width / originalTextList[i].Length;
							var newLength = (int)(TextRectPixLength / average);//新的字符数
							if (newLength == 0)
								newLength = 1;//最少需要一个字符
							var t = lineText.Substring(0, newLength);
							var fat = new FormattedText(t, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
							if (fat.Width <= TextRectPixLength)
							{
								resultText.Append(t);
								resultText.Append("\r\n");
								var nextLineText = lineText.Substring(newLength, lineText.Length - newLength);
								originalTextList.Insert(i + 1, nextLineText);
							}
							else
							{
								if (newLength > 1)
								{
									newLength--;
								}
								else
								{
									// A single character wider than the limit widens the limit to
									// that character so wrapping always progresses.
									TextRectPixLength = fat.Width;
								}
								t = lineText.Substring(0, newLength);
								fat = new FormattedText(t, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
								if (fat.Width > TextRectPixLength)
								{
									while (fat.Width > TextRectPixLength)
									{
										newLength--;
										if (newLength > 0)
										{
											t = lineText.Substring(0, newLength);
											fat = new FormattedText(t, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
										}
										else
										{
											newLength = 1;
											TextRectPixLength = fat.Width;
											break;
										}
									}
								}


								resultText.Append(t);
								resultText.Append("\r\n");
								var nextLineText = lineText.Substring(newLength, lineText.Length - newLength);
								originalTextList.Insert(i + 1, nextLineText);
							}
							// In pixel mode TextMaxLength is raised to the longest line's
							// character count.
							if (newLength > TextMaxLength)
								TextMaxLength = newLength;
						}
						else
						{
							resultText.Append(lineText);
							resultText.Append("\r\n");
							if (lineText.Length > TextMaxLength)
								TextMaxLength = lineText.Length;
						}
					}
					else
					{
						var exchangeFont = false;
						// In character mode a 10-character line with TextMaxLength 5 becomes
						// "first five", and the other five are queued as the next line.
						if (lineText.Length > TextMaxLength)//一行超过设定的字符数量
						{
							exchangeFont = true;
							//截取一个当前行
							substring = lineText.Substring(0, TextMaxLength);
							resultText.Append(substring);
							resultText.Append("\r\n");
							//剩余部分下一行插入
							var nextLineText = lineText.Substring(TextMaxLength, lineText.Length - TextMaxLength);
							originalTextList.Insert(i + 1, nextLineText);
						}
						else if (lineText.Length == TextMaxLength) //一段已经换满
						{
							exchangeFont = true;
							substring = lineText;
							resultText.Append(lineText);
							resultText.Append("\r\n");
						}
						else
						{
							resultText.Append(lineText);
							resultText.Append("\r\n");
						}
						//段落最大宽度
						if (exchangeFont)
						{
							FormattedText = new FormattedText(substring, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
							if (FormattedText.Width > maxWidth)
								maxWidth = FormattedText.Width;
						}
					}
				}
				// The widest full line measured in character mode becomes the box width.
				if (maxWidth > 0)
					TextRectPixLength = maxWidth;
				//没有设定宽度 手动添加宽度
				if (TextRectPixLength < 0)
				{
					// With no width known, the width of one sample glyph times TextMaxLength is
					// used. A 14 px glyph with a limit of 5 gives 70 px.
					FormattedText = new FormattedText("涨", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
					TextRectPixLength = FormattedText.Width * TextMaxLength;//每行宽度 添加一个中文宽度
				}
				// Drops the trailing CRLF; at least one line is always appended, so there are two
				// characters to remove.
				resultText.Remove(resultText.Length - 2, 2);
				FormattedText = new FormattedText(resultText.ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
			}
			else
			{
				FormattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
			}
			if (TextUnderline)
				FormattedText.SetTextDecorations(TextDecorations.Underline);
			// Pads the box by 8 px on each side and 11 px in total height, then offsets the text
			// origin by 8 and 5 to sit inside it.
			TextTargetRectangle = new Rect(RectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));
			TextLocation = new Point(RectangleLocation.X + 8, RectangleLocation.Y + 5);
		}

		/// <summary>
		/// Replaces all line configs. When a multi-scale line is given and exactly ten configs came
		/// in, its entries with Index above 10 are appended after them.
		/// </summary>
		public void SetDefaultValue(List<LinePropertyConfig> linePropertyConfigs, MultiScaleLineBase multiScaleLine = null)
		{
			LineConfigs.Clear();

			foreach (var item in linePropertyConfigs)
			{
				SetPropertyDefaultValue(item.Index, item.Scale, item.IsChecked, item.Brushkey, item.Opacity, item.Content);
			}
			if (multiScaleLine != null && linePropertyConfigs.Count == 10)
			{
				multiScaleLine.InitLinePropertyConfigs();
				foreach (var i in multiScaleLine.LinePropertyConfigs)
				{
					if (i.Index > 10)
					{
						SetPropertyDefaultValue(i.Index, i.Scale, i.IsChecked, i.Brushkey, i.Opacity, i.Content);
					}
				}
			}
		}

		public void SetPropertyDefaultValue(int i, double scale, bool isChecked, string brushKey, double opacity, string content)
		{
			LineConfigs.Add(new LinePropertyConfig() { Index = i, Scale = scale, Brushkey = brushKey, IsChecked = isChecked, Opacity = opacity, Content = content });
		}

		/// <summary>
		/// Returns the first config with that Index, or null when none matches.
		/// </summary>
		public LinePropertyConfig GetLineConfig(int i)
		{
			return LineConfigs.Find(x => x.Index == i);
		}

		/// <summary>
		/// Label text: shown and editing gives "#i：price", editing alone gives "#i", and shown
		/// alone gives the price formatted with digit. Otherwise the label is empty. The label sits
		/// 5 px below the first point when the second point is higher on screen, and 5 px above it
		/// otherwise.
		/// </summary>
		public void DrawTextMark(DrawingContext drawingContext, int i, Brush brush, string digit, Point firstPoint, Point secondPoint)
		{
			var ctrlPrice = string.Empty;
			//判断是否显示文字标记 是否为调整画线关键点
			if (IsShowTextMark != null && IsShowTextMark.Value && SettingKeyPoints)
			{
				ctrlPrice = ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
				ctrlPrice = $"#{i}：{ctrlPrice}";
			}
			else if ((IsShowTextMark == null || IsShowTextMark != null && !IsShowTextMark.Value) && SettingKeyPoints)
			{
				ctrlPrice = $"#{i}";
			}
			else if (IsShowTextMark != null && IsShowTextMark.Value && !SettingKeyPoints)
			{
				ctrlPrice = ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
			}

			var formattedText = HelperFunctions.GetFormattedText($"{ctrlPrice}", brush, Theme.Fonts[FontKeys.Smaller]);
			if (secondPoint.Y < firstPoint.Y)
			{
				var point1 = new Point(firstPoint.X - formattedText.Width / 2, firstPoint.Y + 5);
				drawingContext.DrawText(formattedText, point1);
			}
			else
			{
				var point1 = new Point(firstPoint.X - formattedText.Width / 2, firstPoint.Y - formattedText.Height - 5);
				drawingContext.DrawText(formattedText, point1);
			}
		}

		/// <summary>
		/// Fills the band between each pair of consecutive config lines, skipping pairs whose
		/// scales differ by under 0.01. Each band runs from the lower line's two ends to the upper
		/// line's two ends. Plot corners are added where the ends lie on different edges so the
		/// fill hugs the plot area.
		/// </summary>
		public void DrawExtrendBackground(DrawingContext drawingContext, Point start, Point end, List<LinePropertyConfig> extrendLinePoints, bool useIndexBrush = false)
		{
			var plotArea = ChartFunction.GetPlotArea();

			for (int i = 1; i < extrendLinePoints.Count; i++)
			{
				if (Math.Abs(extrendLinePoints[i - 1].Scale - extrendLinePoints[i].Scale) < 0.01)
				{
					continue;
				}
				StreamGeometry sg = new StreamGeometry();
				using (StreamGeometryContext ctx = sg.Open())
				{
					ctx.BeginFigure(extrendLinePoints[i - 1].FirstPoint, true /* is filled */, true/* is closed */);
					ctx.LineTo(extrendLinePoints[i - 1].SecondPoint, true /* is stroked */, false /* is smooth join */);

					// For a vertical base line the ends are joined directly. A zero-length line
					// stops the whole loop, not just this band.
					if (start.X == end.X)
					{
						if (start.Y == end.Y)
						{
							break;
						}
						ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
					}
					else if (extrendLinePoints[i - 1].SecondPoint.Y <= end.Y)//endPoint.Y表示直线y=kx+b里面的b
					{
						if (extrendLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
						{
							if (extrendLinePoints[i].SecondPoint.Y == plotArea.Top)
							{
								ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
							}
							else
							{
								if (extrendLinePoints[i].SecondPoint.X == plotArea.Right)
									ctx.LineTo(plotArea.TopRight, true /* is stroked */, false /* is smooth join */);
								else
								{
									ctx.LineTo(plotArea.TopRight, true /* is stroked */, false /* is smooth join */);
									ctx.LineTo(plotArea.BottomRight, true /* is stroked */, false /* is smooth join */);
								}
								ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);//下个坐标值的第二个点
							}
						}
						else
						{
							if (extrendLinePoints[i].SecondPoint.Y == plotArea.Bottom)
								ctx.LineTo(plotArea.BottomRight, true /* is stroked */, false /* is smooth join */);
							else if (extrendLinePoints[i].SecondPoint.Y == plotArea.Top)
								ctx.LineTo(plotArea.TopRight, true /* is stroked */, false /* is smooth join */);
							ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);//下个坐标值的第二个点
						}
					}
					else
					{
						if (extrendLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
						{
							if (extrendLinePoints[i].SecondPoint.Y == plotArea.Bottom)
							{
								ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
							}
							else
							{
								if (extrendLinePoints[i].SecondPoint.X == plotArea.Right)
									ctx.LineTo(plotArea.BottomRight, true /* is stroked */, false /* is smooth join */);
								else
								{
									ctx.LineTo(plotArea.BottomRight, true /* is stroked */, false /* is smooth join */);
									ctx.LineTo(plotArea.TopRight, true /* is stroked */, false /* is smooth join */);
								}
								ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
							}
						}
						else
						{
							if (extrendLinePoints[i].SecondPoint.Y == plotArea.Top)
								ctx.LineTo(plotArea.TopRight, true /* is stroked */, false /* is smooth join */);
							else if (extrendLinePoints[i].SecondPoint.Y == plotArea.Bottom)
								ctx.LineTo(plotArea.BottomRight, true /* is stroked */, false /* is smooth join */);
							ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
						}
					}
					ctx.LineTo(extrendLinePoints[i].FirstPoint, true /* is stroked */, false /* is smooth join */);
					// The closing edge mirrors the right side, adding left corners when the two
					// first ends lie on different edges.
					if (extrendLinePoints[i].FirstPoint.Y == plotArea.Top)
					{
						if (extrendLinePoints[i - 1].FirstPoint.X == plotArea.Left)
						{
							ctx.LineTo(plotArea.TopLeft, true /* is stroked */, false /* is smooth join */);
							ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
						}
						else if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
						{
							ctx.LineTo(plotArea.TopLeft, true /* is stroked */, false /* is smooth join */);
							ctx.LineTo(plotArea.BottomLeft, true /* is stroked */, false /* is smooth join */);
						}
						ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
					}
					else if (extrendLinePoints[i].FirstPoint.Y == plotArea.Bottom)
					{
						if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
						{
							ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
						}
						else
						{
							if (extrendLinePoints[i - 1].FirstPoint.X == plotArea.Left)
								ctx.LineTo(plotArea.BottomLeft, true /* is stroked */, false /* is smooth join */);
							else
							{
								ctx.LineTo(plotArea.BottomLeft, true /* is stroked */, false /* is smooth join */);
								ctx.LineTo(plotArea.TopLeft, true /* is stroked */, false /* is smooth join */);
							}
							ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
						}
					}
					else
					{
						if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
						{
							ctx.LineTo(plotArea.BottomLeft, true /* is stroked */, false /* is smooth join */);
						}
						if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
						{
							ctx.LineTo(plotArea.TopLeft, true /* is stroked */, false /* is smooth join */);
						}
						ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);

					}
					ctx.Close(); // Closes the geometry figure.
				}
				Brush brush;
				// With useIndexBrush and a non-zero Index, a band takes the colour of its upper
				// line; otherwise it takes the colour of its lower line.
				if (useIndexBrush && extrendLinePoints[i].Index != 0)
				{
					brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(extrendLinePoints[i].Brushkey, extrendLinePoints[i].Opacity);
				}
				else
				{
					brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(extrendLinePoints[i - 1].Brushkey, extrendLinePoints[i - 1].Opacity);
				}

				drawingContext.DrawGeometry(brush, null, sg);

			}
		}
		#endregion
		#endregion Instance Methods
		/// <summary>
		/// Cloud sync is off only for these two IDs and on for every other figure.
		/// </summary>
		public bool IsSyncCloudEnabled => ID is not ((int)FtnPredefined.外盘主连 or (int)FtnPredefined.内盘主连);
	}
}
