/*
 * Abstract base for chart drawing-line objects. It holds a line's style: brush, opacity,
 * thickness, dash, background, extension and arrow flags. It also holds the line's stored points
 * in data terms (XmlPointData and XmlBasePoint: candle distance, date, price and open price) and
 * its screen points (KeyPoints), and converts between the two through ChartFunction.
 * XmlPointToKeyPoint places stored points on screen for candle, cross-period candle or trend
 * charts and sets CanDraw from the outcome; KeyPointToXmlPoint goes the other way after the user
 * edits points, rebuilding the base point from the chart's last candle or last cached trend time.
 * Style setters rebuild the frozen pens and brushes that depend on the changed value, and
 * MakeHitTest, Draw and the handle helpers lean on the subclass's Contains, GetHandle, HandleCount
 * and ReSetKeyPoints. Most members use ChartFunction without a null check, so it must be assigned
 * before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Util;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.DrawLineTool.Model;
using AnchorPointModel = Weldalio.DrawLineTool.Model.AnchorPointModel;
using System.Windows.Input;
using Weldalio.Util;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
	/// <summary>
	/// Summary description for GraphicsBase.
	/// </summary>
	public abstract class GraphicsBase
	{
		#region class variables
		/// <summary>
		/// Base hit margin in pixels; LineHitTestWidth adds LineThickness to it, so a 2-pixel line
		/// is hit anywhere inside a 12-pixel-wide stroke.
		/// </summary>
		protected const double HITTESTWIDTH = (double)10;	// distance from mouse point to line
		/// <summary>
		/// Base side of a handle square; GetHandleRectangle adds twice LineThickness to it, so a
		/// 2-pixel line gets 10-pixel handles.
		/// </summary>
		protected const double HANDLESIZE = (double)6;	// 6 px handles
		/// <summary>
		/// Shared geometry that IsContainsPoint repositions on every call before testing, so its
		/// endpoints only ever hold the last segment tested.
		/// </summary>
		protected LineGeometry _lineGeometry = new LineGeometry();		//能得到最后画线区域
		/// <summary>
		/// Wide pen used only for stroke hit testing; the LineThickness setter replaces it with one
		/// whose width is LineHitTestWidth.
		/// </summary>
		protected Pen _hitTestPen = Pens.MakePen(BrushKeys.F1, 10, null);//能得到线真实区域
		/// <summary>
		/// Line brush rebuilt by the LineBrushKey, LineOpacity and ObjectColor setters and by
		/// UpdateBrushPen; every line pen below is made from it.
		/// </summary>
		protected Brush _lineBrush;
		protected Brush _backgroundBrush;
		/// <summary>
		/// Pen carrying the DashLineType dash style, and the only pen the DashLineType setter
		/// rebuilds.
		/// </summary>
		protected Pen _normalPen;
		/// <summary>
		/// Solid pen used for the handle outlines and the selected-handle dot in DrawTracker.
		/// </summary>
		protected Pen _solidPen;
		/// <summary>
		/// Dotted pen; UpdateBrushPen makes it one unit thicker than LineThickness, while the style
		/// setters use LineThickness itself.
		/// </summary>
		protected Pen _dotPen;
		#endregion

		#region Base Point 位置判定相关
		/// <summary>
		/// Screen X of the base point during a stored-to-screen conversion. Each conversion method
		/// resets it to NaN first, and NaN means no base X was found, which turns off
		/// distance-based placement of undated points.
		/// </summary>
		private double _basePointX;
		#endregion

		#region ChartCanvas Style properties

		public string LineName { get; set; } = string.Empty;

		/// <summary>
		/// 云端ID
		/// </summary>
		public long CloudID { get; set; } = -1;

		/// <summary> 线绘制的周期ID, 主要用于外部判断画线共享
		/// </summary>
		public string SourcePeriodID
        {
			get
            {
				// On a read that finds the value empty, LastModifyPeriodID is copied in and kept,
				// so later changes to LastModifyPeriodID no longer show here; if both are empty
				// the copy is simply retried on the next read.
				if (string.IsNullOrEmpty(_sourcePeriodID))
                {
					_sourcePeriodID = LastModifyPeriodID;
				}
				return _sourcePeriodID;
			}
			set
			{
				_sourcePeriodID = value;
            }
        }

		/// <summary>
		/// 线上的点数据，画平面线保存两个点，画其他线保存10个点，方便显示在分析图上
		/// </summary>
		public List<KeyPointData> XmlPointData = new List<KeyPointData>();

		/// <summary>
		/// 画线的基准点
		/// </summary>
		public KeyPointData XmlBasePoint { get; set; }

		/// <summary>
		/// 画线所在的屏幕点
		/// </summary>
		public List<Point> KeyPoints = new List<Point>();

		/// <summary>
		/// 表示最后一次修改的左侧K线图周期，修改周期则需要重新生成
		/// </summary>
		public string LastModifyPeriodID { get; set; } = string.Empty;

		/// <summary>
		/// 当前复权标识
		/// </summary>
		public string FuquanState { get; set; } = string.Empty;

		/// <summary>
		/// Set back to true by every assignment to Modified, whether true or false.
		/// </summary>
		public bool XmlVisible { get; set; } = true;

		public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();

		private string _sourcePeriodID = string.Empty;
		private string _lineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
		/// <summary>
		/// Null or empty keys are ignored. A valid key leaves custom-color mode and rebuilds the
		/// line brush with the current LineOpacity plus the normal, solid and dot pens; the
		/// hit-test pen is not rebuilt here.
		/// </summary>
		public string LineBrushKey
        {
			get
			{
				return _lineBrushKey;
            }
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					_lineBrushKey = value;

					if (UsingObjectColor)
                    {
						UsingObjectColor = false;
                    }

					_lineBrush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(value, LineOpacity);//fix 线对象设置颜色时透明度丢失
				
					_normalPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
					_solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, null);
					_dotPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DashStyles.Dot);
				}
			}
		}

		private double _lineThickness = DrawlineConfigSetting.DefaultLineThickness;
		/// <summary>
		/// NaN is ignored. Otherwise all three line pens and the hit-test pen are rebuilt; the
		/// hit-test width follows LineHitTestWidth, so a thickness of 3 gives a 13-wide hit stroke.
		/// The pens use whatever _lineBrush holds at that moment.
		/// </summary>
		public double LineThickness
        {
			get
            {
				return _lineThickness;
			}
			set
			{
				if (!double.IsNaN(value))
				{
					_lineThickness = value;
					_normalPen = Pens.CreateFrozenPen(_lineBrush, value, DrawlineUtil.GetDashStyle(DashLineType));
					_solidPen = Pens.CreateFrozenPen(_lineBrush, value, null);
					_dotPen = Pens.CreateFrozenPen(_lineBrush, value, DashStyles.Dot);
					_hitTestPen = Pens.CreateFrozenPen(_lineBrush, LineHitTestWidth, null);
				}
			}
		}

		private double _lineOpacity = DrawlineConfigSetting.DefaultLineOpacity;
		public double LineOpacity
        {
			get
            {
				return _lineOpacity;
			}
			set
			{
				// NaN is ignored. Opacity is applied by rebuilding the brush from LineBrushKey, so
				// after an ObjectColor assignment a later opacity change brings back the key's
				// color while UsingObjectColor stays true.
				if (!double.IsNaN(value))
				{
					_lineOpacity = value;

					_lineBrush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(LineBrushKey, value);
					_normalPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
					_solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, null);
					_dotPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DashStyles.Dot);
				}
			}
		}

		public bool BackgroundVisible { get; set; } = DrawlineConfigSetting.DefaultBackgroundVisible;

		private string _backgroundBrushKey = DrawlineConfigSetting.DefaultBackgroundBrushKey;
		public string BackgroundBrushKey
        {
			get
            {
				return this._backgroundBrushKey;
			}
			set
			{
				// Null or empty keys are ignored; a valid key rebuilds the background brush with
				// the current BackgroundOpacity.
				if (!string.IsNullOrEmpty(value))
				{
					this._backgroundBrushKey = value;
					_backgroundBrush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(value, BackgroundOpacity);//fix 线对象设置颜色时透明度丢失
				}
			}
		}

		private double _backgroundOpacity = DrawlineConfigSetting.DefaultBackgroundOpacity;
		public double BackgroundOpacity
        {
			get
			{
				return _backgroundOpacity;
			}
			set
			{
				// NaN is ignored; the background brush is rebuilt from BackgroundBrushKey with the
				// new opacity.
				if (!double.IsNaN(value))
				{
					_backgroundOpacity = value;
					_backgroundBrush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(this.BackgroundBrushKey, value);//fix 线对象设置颜色时透明度丢失
				}
			}
		}

		private int _dashLineType = DrawlineConfigSetting.DefaultDashLineType;//虚线样式
		public int DashLineType
        {
			get
			{
				return _dashLineType;
            }
			set
			{
				// Only _normalPen takes a dash style, so the solid and dot pens are left as they
				// were.
				this._dashLineType = value;
				_normalPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(value));
			}
		}

		public bool Locked { get; set; }

		/// <summary>
		/// 线是否显示名称
		/// </summary>
		public bool? IsShowTextMark { get; set; }

		private int _extendLine;
		public int ExtendLine
        {
			get
            {
				// The getter recomputes from the seven flags on every read and overwrites the
				// backing field, so the field never holds a value of its own.
				_extendLine = GetExtendLineValue();
				return _extendLine;
            }
			set
            {
				// All seven flags are cleared before SetExtendLineValue sets the ones for the new
				// value, so an unrecognized value leaves the line with no extension at all.
				_extendLine = value;
				//reset extend state
				this.IsExtendDownLine = false;
				this.IsExtendUpLine = false;
				this.IsExtendRightLine = false;
				this.IsExtendLeftLine = false;
				this.IsExtendLine = false;
				this.IsExtendStart = false;
				this.IsExtendEnd = false;
				SetExtendLineValue(value);
			}
		}
		/// <summary>
		/// Plain straight extension; GetExtendLineValue ranks it below every directional flag.
		/// </summary>
		public bool IsExtendLine { get; set; }

		public bool IsExtendLeftLine { get; set; }

		public bool IsExtendRightLine { get; set; }

		public bool IsExtendUpLine { get; set; }

		public bool IsExtendDownLine { get; set; }

		/// <summary>
		/// 射线延伸方向
		/// </summary>
		public bool IsExtendStart { get; set; }

		public bool IsExtendEnd { get; set; }

		private int _arrowType;
		public int ArrowType
        {
			get
            {
				_arrowType = GetArrowTypeValue();
				return _arrowType;
            }
			set
            {
				// Values other than Start, End, Both and None are stored but leave both arrow
				// flags untouched, and the getter never returns the stored value, since it
				// recomputes from the flags.
				_arrowType = value;
				if (value == (int)DrawLineTool.Graphics.ArrowType.Start)
				{
					this.IsArrowStart = true;
					this.IsArrowEnd = false;
				}
				else if (value == (int)DrawLineTool.Graphics.ArrowType.End)
				{
					this.IsArrowEnd = true;
					this.IsArrowStart = false;
				}
				else if (value == (int)DrawLineTool.Graphics.ArrowType.Both)
				{
					this.IsArrowEnd = true;
					this.IsArrowStart = true;
				}
				else if (value == (int)DrawLineTool.Graphics.ArrowType.None)
				{
					this.IsArrowEnd = false;
					this.IsArrowStart = false;
				}
			}
		}
		public bool IsArrowStart { get; set; }

		public bool IsArrowEnd { get; set; }

		/// <summary>
		/// 是否跨周期画线
		/// </summary>
		public bool IsCrossPeriodLine { get; set; }

		/// <summary>
		/// Bridge to the chart for every coordinate, date, price and period lookup in this class;
		/// most callers below assume it is set.
		/// </summary>
		public DrawLineChartFunction ChartFunction { get; set; }
		#endregion

		#region Selected properties

		private bool selected;
		public bool IsSelected
		{
			get { return this.selected; }
			set
			{
				// Deselecting a line that is already unselected returns here, so
				// SelectedHandleNumber is not reset in that case.
				if (!selected && !value)
				{
					return;
				}
				
				//选择句柄定位-当前句柄不被选择时，句柄定位为-1
				if (!value)
				{
					// -1 means no handle; DrawTracker compares handle numbers 1 to HandleCount
					// against this value.
					SelectedHandleNumber = -1;
				}

				this.selected = value;
			}
		}
		#endregion

		#region Modified Properties
		private bool _modified;
		public bool Modified
		{
			get { return _modified; }
			set 
			{ 
				_modified = value; 
				//修改画线信息后，同时同步修改XmlVisible信息,用于在画线属性改变后,能够立即保存画线相关属性
				this.XmlVisible = true;
			}
		}
        #endregion

        #region 选择句柄定位-某句柄被选中时，将其句柄重绘出来

        private int _selectedHandleNumber = -1;
		public int SelectedHandleNumber
		{
			get { return _selectedHandleNumber; }
			set
			{
				// No range check; any value outside 1 to HandleCount just leaves DrawTracker
				// without a highlighted handle.
				_selectedHandleNumber = value;
			}
		}
        #endregion

        #region 图形颜色
        /// <summary>
        /// 是否使用了自定义颜色
        /// </summary>
		public bool UsingObjectColor { get; protected set; } = false;

		private Color graphicsObjectColor = new Color();
		/// <summary>
		/// 自定义颜色
		/// </summary>
		public Color ObjectColor
        {
			get
            {
				return this.graphicsObjectColor;
            }
			set
            {
				// Any color assignment turns on custom-color mode; within this class only a later
				// valid LineBrushKey assignment turns it off.
				this.UsingObjectColor = true;
				this.graphicsObjectColor = value;
				// This brush is built from the raw color without LineOpacity, unlike the key-based
				// brush.
				_lineBrush = UI.Theme.SolidColorBrushes.CreateFrozenSolidColorBrush(this.graphicsObjectColor);
				_normalPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
				_solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, null);
				_dotPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DashStyles.Dot);
			}
		}
		#endregion

		/// <summary>
		/// 图形线条与鼠标点的偏移值，不一定等于图形线条宽度。实现可见范围之外的线一定能够选中。
		/// </summary>
		protected double LineHitTestWidth
		{
			get
			{
				// Example: thickness 2 gives 10 + 2 = 12 pixels of hit width.
				return HITTESTWIDTH + LineThickness;
			}
		}

		public abstract int ID { get; }
		
		public abstract string Name { get; }
		
		/// <summary>
		/// Handles are numbered from 1 to this count; MakeHitTest and DrawTracker both iterate that
		/// range.
		/// </summary>
		public abstract int HandleCount { get; }
		

		private bool _isVisible = true;
		/// <summary>
		/// 线是否可见
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				// Only a real change touches selection, and it clears the backing field directly,
				// bypassing IsSelected, so SelectedHandleNumber keeps its value.
				if (_isVisible != value)
				{
					_isVisible = value;
					selected = false;
				}
			}
		}

		/// <summary>
		/// 是否可以共享到其他窗体（主图、副图）
		/// </summary>
		/// <remarks>
		/// 需要根据线ID来区分是否可以共享，如果该值为True，则复制到新线对象时，所有属性都得共享；但如果为False，则为独有属性，不能共享
		/// 例如，固定图形共享时，分析图上绘制的固定图形就不能展示在主图所有预先绘制的图形的最后，而需要在XmlVisible对象上Fix修正
		/// </remarks>
		public bool Shareable { get; set; }

		/// <summary>
		/// DrawTextMark reads this to choose between index-only, index-plus-value and value-only
		/// labels.
		/// </summary>
		public bool SettingKeyPoints { get; set; }

		#region Common behavior
		/// <summary>
		/// Returns -1 for no hit, a handle number from 1 to HandleCount when a selected line's
		/// handle square contains the point, or 0 when the subclass's Contains reports the line
		/// itself. Hidden lines, lines with CanDraw off and points outside the plot area always
		/// give -1.
		/// </summary>
		public virtual int MakeHitTest(Point point)
		{
			int iReturnValue = -1;

			//同一画线工具共享时,不可见的线不需要处理
			if (!IsVisible)
			{
				return iReturnValue;
			}

			//附图不可见,或者不在绘图区域内不需要处理
			if (!CanDraw || !InPlotArea(point))
			{
				return iReturnValue;
			}

			//hit test on handles first
			if (IsSelected)
			{
				// Handles are tested from the highest number down, so where handle squares overlap
				// the higher-numbered handle wins.
				for (int iHandleNum = HandleCount; iHandleNum > 0; iHandleNum--)
				{
					AnchorPointModel aHandle = GetHandle(iHandleNum);
					if (GetHandleRectangle(aHandle.Point).Contains(point))
					{
						return iHandleNum;
					}
				}
			}


			if (Contains(point))
			{
				iReturnValue = 0;
			}

			return iReturnValue;
		}
        #endregion

        public AnchorPointModel AnchorPoint { get; set; } = new AnchorPointModel();

		/// <summary>
		/// 因为可能不显示，所以不能用size来表示，这样可以加快平移整图速度
		/// </summary>
		public bool CanDraw { get; set; } = true;

		#region 延伸线与箭头
		/// <summary>
		/// Directional flags are read in a fixed order: both vertical flags, then down, then up,
		/// then both horizontal flags, then right, left and straight. So Up and Left set together
		/// read as Up. For the four ray-style IDs with exactly two stored points, the ray flags
		/// then replace that result.
		/// </summary>
		private int GetExtendLineValue()
		{
			int value = (int)ExtendLineType.None;

			if (this.IsExtendUpLine && this.IsExtendDownLine)
			{
				value = (int)ExtendLineType.Vertical;
			}
			else if (this.IsExtendDownLine)
			{
				value = (int)ExtendLineType.Down;
			}
			else if (this.IsExtendUpLine)
			{
				value = (int)ExtendLineType.Up;
			}
			else if (this.IsExtendLeftLine && this.IsExtendRightLine)
			{
				value = (int)ExtendLineType.Horizontal;
			}
			else if (this.IsExtendRightLine)
			{
				value = (int)ExtendLineType.Right;
			}
			else if (this.IsExtendLeftLine)
			{
				value = (int)ExtendLineType.Left;
			}
			else if (this.IsExtendLine)
			{
				value = (int)ExtendLineType.Straight;
			}

			//射线需要处理延伸线的方向
			if (this.ID == (int)LineType.Alright || this.ID == (int)LineType.ParallelChannelLine
				|| this.ID == (int)LineType.ArrowLine || this.ID == (int)LineType.HorizontalRayLine)
			{
				// Example: Distance -5 for point 0 and 3 for point 1, with only IsExtendStart set,
				// gives Left because the start lies left of the end. Equal distances default to
				// Left for start and Right for end. With no ray flag the result is None even if
				// directional flags are set.
				if (this.XmlPointData.Count == 2)
				{
					if (this.IsExtendStart && this.IsExtendEnd)
					{
						value = (int)ExtendLineType.Horizontal;
					}
					else if (this.IsExtendStart)
					{
						if ((this.XmlPointData[0].Distance < this.XmlPointData[1].Distance))
						{
							value = (int)ExtendLineType.Left;
						}
						else if ((this.XmlPointData[0].Distance > this.XmlPointData[1].Distance))
						{
							value = (int)ExtendLineType.Right;
						}
						else
						{
							value = (int)ExtendLineType.Left;//默认水平射线
						}
					}
					else if (this.IsExtendEnd)
					{
						if ((this.XmlPointData[0].Distance < this.XmlPointData[1].Distance))
						{
							value = (int)ExtendLineType.Right;
						}
						else if ((this.XmlPointData[0].Distance > this.XmlPointData[1].Distance))
						{
							value = (int)ExtendLineType.Left;
						}
						else
						{
							value = (int)ExtendLineType.Right;//默认水平射线
						}
					}
					else
					{
						value = (int)ExtendLineType.None;
					}
				}
			}

			return value;
		}

		/// <summary>
		/// 延长线模式
		/// </summary>
		/// <param name="value"></param>
		private void SetExtendLineValue(int value)
		{
			//线对象左右延伸处理
			switch (value)
			{
				// Directional values set the left, right, up or down flags here; Start, End and
				// Ray are handled by the second switch; a value in neither switch leaves every
				// flag false.
				case (int)ExtendLineType.Straight:
					{
						this.IsExtendLine = true;
						break;
					}
				case (int)ExtendLineType.Horizontal:
					{
						this.IsExtendLeftLine = true;
						this.IsExtendRightLine = true;
						break;
					}
				case (int)ExtendLineType.Left:
					{
						this.IsExtendLeftLine = true;
						break;
					}
				case (int)ExtendLineType.Right:
					{
						this.IsExtendRightLine = true;
						break;
					}
				case (int)ExtendLineType.Vertical:
					{
						this.IsExtendUpLine = true;
						this.IsExtendDownLine = true;
						break;
					}
				case (int)ExtendLineType.Up:
					{
						this.IsExtendUpLine = true;
						break;
					}
				case (int)ExtendLineType.Down:
					{
						this.IsExtendDownLine = true;
						break;
					}
			}

			//射线延伸模式
			switch (value)
			{
				case (int)ExtendLineType.Start:
					{
						this.IsExtendStart = true;
						break;
					}
				case (int)ExtendLineType.End:
					{
						this.IsExtendEnd = true;
						break;
					}
				case (int)ExtendLineType.Ray:
					{
						this.IsExtendStart = true;
						this.IsExtendEnd = true;
						break;
					}
			}
		}

		/// <summary>
		/// 箭头模式
		/// </summary>
		/// <returns></returns>
		private int GetArrowTypeValue()
		{
			// Any ID outside the four ray-style types returns 0 whatever the arrow flags hold.
			int iReturnValue = 0;

			//线对象左右箭头处理
			//射线添加箭头
			if (this.ID == (int)LineType.Alright || this.ID == (int)LineType.ParallelChannelLine || this.ID == (int)LineType.ArrowLine
				|| this.ID == (int)LineType.HorizontalRayLine)
			{
				if (this.IsArrowStart && this.IsArrowEnd)
				{
					iReturnValue = (int)DrawLineTool.Graphics.ArrowType.Both;
				}
				else if (this.IsArrowEnd)
				{
					iReturnValue = (int)DrawLineTool.Graphics.ArrowType.End;
				}
				else if (this.IsArrowStart)
				{
					iReturnValue = (int)DrawLineTool.Graphics.ArrowType.Start;
				}
				else if (!this.IsArrowStart && !this.IsArrowEnd)
				{
					iReturnValue = (int)DrawLineTool.Graphics.ArrowType.None;
				}
			}

            return iReturnValue;
		}

        #endregion

        #region virtual members
        public abstract bool Contains(Point point);

        public abstract AnchorPointModel GetHandle(int handleNumber);

		public abstract void DragWholeDrawline(double deltaX, double deltaY);

		/// <summary>
		/// Called last in XmlPointToKeyPoint; its result becomes CanDraw.
		/// </summary>
		public abstract bool ReSetKeyPoints();

		public abstract void ReloadKeyPointsList();
		#endregion
		
		public abstract void MoveHandleTo(Point point, int handleNumber);
        public abstract Cursor GetHandleCursor(int handleNumber);

		#region private methods

		/// <summary>
		/// Square centred on the handle point. With thickness 2 the size is 6 + 4 = 10, giving
		/// Rect(x - 5, y - 5, 10, 10).
		/// </summary>
		private Rect GetHandleRectangle(Point point)
		{
			double size = HANDLESIZE + 2 * LineThickness;
			return new Rect(point.X - size / 2, point.Y - size / 2,
				size, size);
		}

		private void DrawTracker(DrawingContext drawingContext)
		{
			for (int iHandle = 1; iHandle <= HandleCount; iHandle++)
			{
				AnchorPointModel aHandle = GetHandle(iHandle);
				// A handle at exactly (-1, -1) is skipped and gets no marker.
				if (aHandle.Point.X == -1.0 && aHandle.Point.Y == -1.0)
				{
					continue;
				}

				Rect r = GetHandleRectangle(aHandle.Point);
				// Centre and half-sides of the square; they equal the handle point and half the
				// handle size, and the ellipse for key-point handles uses them as radii.
				Point pt = new Point((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
				double dri = (r.Right - r.Left) / 2;
				double sri = (r.Bottom - r.Top) / 2;
				
				if (aHandle.IsKeyPoint)
				{
					drawingContext.DrawEllipse(
						Theme.Brushes[BrushKeys.Gray1],
						_solidPen,
						pt, dri, sri);
                }
                else
                {
					drawingContext.DrawRectangle(
						Theme.Brushes[BrushKeys.Gray1],
						_solidPen,
						r);
				}

				// The two nested conditions mean the selected-handle dot appears only on a chart
				// that is not a deputy chart. It is filled with the line brush at a third of the
				// handle radius.
				if(!ChartFunction.IsDeputyChart)
				if (iHandle == this.SelectedHandleNumber)
				{
					drawingContext.DrawEllipse(
						_lineBrush,
						_solidPen,
						pt, dri/3, sri/3);
				}
			}
		}

		/// <summary>
		/// Turns a screen point into stored data. Distance is the candle count from baseX, rounded
		/// to the nearest whole candle; the date is found by counting back from the end of
		/// allDateTimes; the price comes from the Y coordinate.
		/// </summary>
		private KeyPointData GetKeyPointData(Point pt, double baseX, double kLineSpace,List<DateTime> allDateTimes)
        {
			if (ChartFunction == null)
			{
				throw new System.NullReferenceException();
			}
			int distance = (int)Math.Round((pt.X - baseX) / kLineSpace);
			//默认按除权K线显示
			double currentPrice = ChartFunction.GetYValueByMouseY(pt.Y);
			DateTime currentDatetime = DateTime.MinValue;
			// With 100 dates, distance -3 gives index 95, and distance 0 gives 98, the same candle
			// KeyPointToXmlPoint uses as lastIndex. Distance 2 or more, or an index below 0,
			// leaves DateTime.MinValue, which marks the point as undated.
			if (allDateTimes.Count > allDateTimes.Count + distance -2 && allDateTimes.Count + distance - 2 >=0)
            {
				currentDatetime = allDateTimes[allDateTimes.Count + distance - 2];//不能看到最后一根K线，所以减去2（1为最后一根K线，0为最后一根K线的前一根K线）
			}
			double openPrice = ChartFunction.getYOpenPriceFromPoint(currentDatetime);
			KeyPointData data = new KeyPointData(distance, currentDatetime, currentPrice,openPrice);
			return data;
		}

		/// <summary>
		/// 如果点不可移动
		/// </summary>
		/// <param name="allPoints"></param>
		/// <param name="deltaX"></param>
		/// <returns></returns>
		private bool CandlePointCanMove(List<double> allPoints, double deltaX)
		{
			// Spacing of one candle, stick interval plus stick width, used to turn candle counts
			// into pixels.
			double kLineSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
			double firstScreenPointMouseX;
			DateTime firstScreenPointDate;
			int firstScreenPointInAllDataIndex;
			List<DateTime> allDateTimes = ChartFunction.GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate, out firstScreenPointInAllDataIndex);
			// Example: first visible candle at X 100 with data index 20 and spacing 8 gives
			// leftMouseX 100 - 160 = -60; with 50 dates rightMouseX is 100 + 29 * 8 = 332.
			double leftMouseX = firstScreenPointMouseX - firstScreenPointInAllDataIndex * kLineSpace;
			double rightMouseX = firstScreenPointMouseX + (allDateTimes.Count - 1 - firstScreenPointInAllDataIndex) * kLineSpace;

			// allPoints must be non-empty, since Enumerable.Min and Max throw on an empty
			// sequence.
			double minX = allPoints.Min();
			double maxX = allPoints.Max();
			// A move is refused when any point would pass the first or last candle of all data,
			// not merely the visible area.
			if (minX + deltaX < leftMouseX || maxX + deltaX > rightMouseX)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// K线日期变成index是基于K线日期是连续的，可能会有bug
		/// </summary>
		/// <param name="allDateTimes"></param>
		/// <returns></returns>
		private bool CandleXmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
		{
			// Places stored points for a same-period candle chart. The base point, or the first
			// stored point when no base exists, gets a screen X from its date, and every later
			// point gets its X from its own date or from its Distance off that base. Any point
			// whose price cannot be mapped or lies outside the price range fails the whole line.
			int drawIndex = 0;
			_basePointX = double.NaN;
			double kLineSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
			double scale = 1;

			//如果画线的基准点不为空，配置基准点X
			if (XmlBasePoint != null)
			{
				DateTime ptDate = XmlBasePoint.RealTime;
				double mouseX = ChartFunction.GetMouseXByDatetime(ptDate);//获取当前日期点的x坐标
				//for candle query from cache
				if (mouseX <= 0.0)
				{
					// BinarySearch needs allDateTimes sorted ascending and an exact date match; a
					// negative result stops the whole conversion.
					int resultIndex = allDateTimes.BinarySearch(XmlBasePoint.RealTime);//获取日期点的在绘图K线的Index的X坐标
					// A negative complement from BinarySearch is treated as not found, so the line
					// is not drawn.
					if (resultIndex >= 0)
					{
						if (firstScreenPointDate > XmlBasePoint.RealTime)
						{
							// Both branches work out to firstScreenPointMouseX + (resultIndex -
							// firstScreenPointInAllDataIndex) * kLineSpace; e.g. 100 + (15 - 20) *
							// 8 = 60.
							mouseX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - resultIndex) * kLineSpace;
						}
						else
						{
							mouseX = firstScreenPointMouseX + (resultIndex - firstScreenPointInAllDataIndex) * kLineSpace;
						}
					}
					else
					{
						return false;
					}
				}

				if (!double.IsNaN(XmlBasePoint.OpenPrice))
				{
					// The scale is kept in a variable that outlives this block, so later points
					// with a NaN OpenPrice reuse it.
					scale = this.GetFuQuanScale(XmlBasePoint.RealTime, XmlBasePoint.OpenPrice, this.FuquanState, false);
				}

				_basePointX = mouseX;
			}

			foreach (KeyPointData kpData in XmlPointData)
			{
				// With no base point, the first stored point acts as the base: its X becomes
				// _basePointX for every point after it.
				if (XmlBasePoint == null && drawIndex == 0)
				{
					DateTime ptDate = kpData.RealTime;
					double mouseX = ChartFunction.GetMouseXByDatetime(ptDate);//获取当前日期点的x坐标
					//for candle query from cache
					if (mouseX <= 0.0)
					{
						int resultIndex = allDateTimes.BinarySearch(kpData.RealTime);//获取日期点的在绘图K线的Index的X坐标
						if (resultIndex >= 0)
						{
							if (firstScreenPointDate > kpData.RealTime)
							{
								mouseX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - resultIndex) * kLineSpace;
							}
							else
							{
								mouseX = firstScreenPointMouseX + (resultIndex - firstScreenPointInAllDataIndex) * kLineSpace;
							}
						}
						else
						{
							return false;
						}
					}

					if (!double.IsNaN(kpData.OpenPrice))
					{
						scale = this.GetFuQuanScale(kpData.RealTime, kpData.OpenPrice, this.FuquanState, false);
					}

					_basePointX = mouseX;
					//不是向前移动的点不能用
					double pointY;
					// Unlike later points, this first point gets no price-range check.
					if (!ChartFunction.GetMouseYbyYValue(kpData.Price * scale, out pointY))
					{
						return false;
					}

					Point point = new Point(mouseX, pointY);
					this.KeyPoints.Add(point);
				}
				else
				{
					double pointX = 0;

					DateTime currentDateTime = kpData.RealTime;

					// Undated points are placed by Distance from the base; e.g. base X 300,
					// Distance -4 and spacing 8 give 268.
					if (currentDateTime == DateTime.MinValue && !double.IsNaN(_basePointX))
					{
						pointX = _basePointX + kpData.Distance * kLineSpace;
					}
					else
					{
						pointX = ChartFunction.GetMouseXByDatetime(currentDateTime);//获取当前日期点的x坐标
						if (pointX <= 0.0)
						{
							//不是向前移动的点不能用
							if (double.IsNaN(_basePointX))
							{
								// With no base X the point is skipped rather than failing the
								// line, and drawIndex is not advanced.
								continue;
							}

							pointX = _basePointX + kpData.Distance * kLineSpace;
						}
						// Only points with a real OpenPrice replace the scale; others keep the one
						// from the base or from the previous point.
						if (!double.IsNaN(kpData.OpenPrice))
						{
							scale = this.GetFuQuanScale(kpData.RealTime, kpData.OpenPrice, this.FuquanState, false);
						}
					}

					double pointY;
					if (!ChartFunction.GetMouseYbyYValue(kpData.Price * scale, out pointY))
					{
						return false;
					}

					//如果点超出坐标轴范围，则不能画出来
					double maxValue = 999999;
					double minValue = -9999;
					// GetPriceRange assigns both out values, so the literals above never take part
					// in the check; any point outside the range fails the whole line.
					DrawlineUtil.GetPriceRange(ChartFunction, out maxValue, out minValue);

					if (kpData.Price * scale > maxValue || kpData.Price * scale < minValue)
					{
						return false;
					}


					Point point = new Point(pointX, pointY);
					this.KeyPoints.Add(point);
				}

				drawIndex++;
			}
			return true;
		}

		/// <summary>
		/// 这个方法非常重要。基准点corePoint是对应基准周期的日期和点。例如15分钟周期画线，转换到1分钟，多少根1分钟可以对应corePoint
		/// 点。如果不能则找不到基准点，然后无法绘制。另外如果在右侧超出区域也需要处理。
		/// </summary>
		/// <param name="allDateTimes"></param>
		/// <param name="firstScreenPointMouseX"></param>
		/// <param name="firstScreenPointDate"></param>
		/// <param name="firstScreenPointInAllDataIndex"></param>
		/// <returns></returns>
		private bool CandleXmlPointToKeyPointCrossPeriod(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
		{
			// Places stored points on a candle chart whose period may differ from the one the line
			// was saved in. Dates are mapped to the candle that contains them; undated points, or
			// points that close after the last candle, are projected from the base point using the
			// saved period ID. Any exception is logged and the line is not drawn.
			try
			{
				double kLineSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();//单个周期间的距离
				_basePointX = double.NaN;
				double basePointScale = 1;
				DateTime basePointDate = DateTime.MinValue;
				if (XmlBasePoint != null && XmlBasePoint.RealTime != DateTime.MinValue)
				{
					basePointDate = ChartFunction.GetCorrectCloseTime(XmlBasePoint.RealTime);
					int candleIndex = ChartFunction.GetCandleContainedIndex(allDateTimes, basePointDate);//以左侧K线周期为主要K线为基础
					//候选事件包含在数据源事件则可以匹配，如果不在则画线不完整假如说2分钟周期可以匹配10分钟周期，反之后者则不行，2分钟周期两根K线可能对应的是10分钟周期的同一根线，要算10分钟周期的时间有问题
					if (candleIndex > -1)
					{
						// A base that falls in the last, empty candle moves back one candle. With
						// a single date, Count - 2 is -1, the indexer throws, and the catch below
						// returns false.
						if (candleIndex == allDateTimes.Count - 1) //如果包含在最后一根为空的K线中，则匹配到数据源的前一根K线，保证日线图划线完整性
						{
							basePointDate = allDateTimes[allDateTimes.Count - 2];
							candleIndex--;
						}
						else
                        {
							basePointDate = allDateTimes[candleIndex];
                        }

                        //调整为具体周期划线的闭市点，例如1分钟是11:31读取的是11:30的数据，需要加上1分钟为11:31
                        if (ChartFunction.GetPeriod().GetRealId() >= (int)PeriodType.Day)
						{
							// For periods of a day or longer the base date takes the session close
							// time of day. When close falls on a later calendar date than open and
							// candles do not represent the next day, one more day is added.
							if (ChartFunction.CloseTime.Date > ChartFunction.OpenTime.Date && !ChartFunction.IsKlineRepresentNextDay())
							{
								basePointDate = new DateTime(basePointDate.Year, basePointDate.Month, basePointDate.Day, ChartFunction.CloseTime.Hour, ChartFunction.CloseTime.Minute, ChartFunction.CloseTime.Second);
								basePointDate = basePointDate.AddDays(1);
							}
							else
							{
								basePointDate = new DateTime(basePointDate.Year, basePointDate.Month, basePointDate.Day, ChartFunction.CloseTime.Hour, ChartFunction.CloseTime.Minute, ChartFunction.CloseTime.Second);
							}
						}

						// Base X counts candles from the first visible candle, e.g. 100 + (30 -
						// 20) * 8 = 180.
						_basePointX = firstScreenPointMouseX + ((candleIndex - firstScreenPointInAllDataIndex) * kLineSpace);
					}
				}

				// An empty allDateTimes throws here and ends in the catch, so the line is not
				// drawn.
				DateTime lastDateTimeClose = allDateTimes[allDateTimes.Count - 1];
				lastDateTimeClose = ChartFunction.GetCloseDateTime(lastDateTimeClose);
				foreach (KeyPointData kpData in XmlPointData)
				{
					DateTime currentDateTime = kpData.RealTime;
					// GetOpenCloseDateTime may return DateTime.MinValue when no close time can be
					// derived.
					DateTime currentDatetimeClose = GetOpenCloseDateTime(currentDateTime, allDateTimes);
					double pointMouseX = double.NaN;
					//将日线向前或向后移动到分钟周期时!(判断条件：移动的左侧点时间转换到闭市时间在跨周期面板中不存在 或者 移动的右侧点具体的闭市时间大于右侧面板可以展示的最大闭市时间 或者 满足特殊条件：分钟线的开收市点转换未开收市点与数据源匹配上但对方处于特殊状态（未开市或者是已闭市））
					//基准点合规and能解析出数据源的周期ID时
					if ((currentDateTime == DateTime.MinValue || currentDatetimeClose > lastDateTimeClose)
						&& !double.IsNaN(_basePointX) && XmlBasePoint != null && int.TryParse(LastModifyPeriodID, out int basePointPeriodID))
					{
						// Future projection needs a base X, a base point and a LastModifyPeriodID
						// that parses as an int; without them the point falls through to the
						// contained-candle lookup below.
						bool isBasePoint = false;
						//当前移动节点与画线点序列中的最后一个点的移动差值相同时
						if (kpData.Distance == XmlPointData.Min(x => (x.Distance)))
                        {
							// The point with the smallest Distance in the whole list is flagged as
							// the base for the projection.
							isBasePoint = true;
                        }
						//根据基准点计算move点的x坐标
						pointMouseX = ChartFunction.GetFutureCrossPeriodMouseX(_basePointX, XmlBasePoint.RealTime, basePointDate, kpData.Distance, basePointPeriodID, isBasePoint);
						if (double.IsNaN(pointMouseX))
						{
							return false;
						}
						//重置交易日：无实际意义，仅为在没有操作权限的情况下持久化点后纠正数据显示
						DateTime mainRightBoundaryTime = ChartFunction.GetDateTimeByIndex(ChartFunction.GetXAxisCount() - 2);
						if (mainRightBoundaryTime != DateTime.MinValue)
						{
							double resetTimeMouseX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 2);
							// Example: projected X 740, reset X 724 and spacing 8 give 2 candles
							// past the reset index, and CurrentDisplayTime is derived from that
							// count in the current period.
							int totalDistance = (int)Math.Round((pointMouseX - resetTimeMouseX) / kLineSpace);
							int currentPeriodID = ChartFunction.GetPeriod().GetRealId();
							kpData.CurrentDisplayTime = ChartFunction.GetFuturePeriodDate(mainRightBoundaryTime, mainRightBoundaryTime, totalDistance, currentPeriodID);
						}
					}
					else
                    {
						// A point not contained in any candle fails the whole line.
						int contanIndex = ChartFunction.GetCandleContainedIndex(allDateTimes, currentDatetimeClose);
						if (contanIndex == -1)
						{
							return false;
						}
						kpData.CurrentDisplayTime = allDateTimes[contanIndex];//计算base点距离
						pointMouseX = firstScreenPointMouseX + ((contanIndex - firstScreenPointInAllDataIndex) * kLineSpace);
                    }

					if (double.IsNaN(pointMouseX))
					{
						return false;
					}

					if (!double.IsNaN(kpData.OpenPrice))
					{
						// The cross-period scale persists across points the same way as in the
						// same-period path.
						basePointScale = this.GetFuQuanScale(kpData.RealTime, kpData.OpenPrice, this.FuquanState, true);
					}

					double pointY;
					if (!ChartFunction.GetMouseYbyYValue(kpData.Price * basePointScale, out pointY))
					{
						return false;
					}
					double maxValue = 999999;
					double minValue = -9999;
					DrawlineUtil.GetPriceRange(this.ChartFunction, out maxValue, out minValue);

					if (kpData.Price * basePointScale > maxValue || kpData.Price * basePointScale < minValue)
					{
						return false;
					}

					var point = new Point(pointMouseX, pointY);
					KeyPoints.Add(point);
				}

				return true;
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "CandleXmlPointToKeyPointCrossPeriod", "");
				return false;
			}
		}

		/// <summary>
		/// Places stored points on a trend chart by index. The base index comes from the base
		/// point's date, and each point's index from its own date or from base index plus Distance.
		/// Prices are mapped without any scale, and a point with no valid index or price fails the
		/// whole line.
		/// </summary>
		private bool TrendXmlPointToKeyPoint()
		{
			if (ChartFunction == null)
			{
				return false;
			}

			int basePointIndex = 0;
			_basePointX = double.NaN;
			DateTime basePointTime = DateTime.MinValue;
			if (XmlBasePoint != null)
			{
				DateTime ptDate = XmlBasePoint.RealTime;
				//跨周期线的判断条件将时间转换为AllData数据区
				if (IsCrossPeriodLine)
				{
					//分时画线左侧面板可以在收市后退出，拖拽线到跨周期面板后，重新进入K线，跨周期线匹配失败，分时配置数据不满足
					DateTime correParam = ChartFunction.GetCorrectCloseTime(ptDate);
					// Cross-period lines look the base up in the trend data collection; only
					// same-period lines stop on a negative base index, just below.
					basePointIndex = ChartFunction.DataProvider.TrendDataCollection.GetIndexOfContainedDatetime(correParam);
				}
				else
				{
					basePointIndex = ChartFunction.GetIndexByDatetime(ptDate);
				}
				if (!IsCrossPeriodLine && basePointIndex < 0)
				{
					return false;
				}
				basePointTime = ChartFunction.GetDateTimeByIndex(basePointIndex);
				this._basePointX = ChartFunction.GetMouseXByIndex(basePointIndex);
			}
			foreach (KeyPointData kpData in XmlPointData)
			{
				DateTime currentDateTime = kpData.RealTime;
				int targetIndex = -1;
				//跨周期线的判断条件将移动到的点的时间转换为AllData数据区
				if (IsCrossPeriodLine)
				{
					//对点的时间判断：时间为0且basePoint点存在且可以解析出数据源周期线的周期ID时
					if (currentDateTime == DateTime.MinValue)
					{
						if (!double.IsNaN(_basePointX) && XmlBasePoint != null && int.TryParse(LastModifyPeriodID, out int basePointPeriodID))
						{
							// Undated cross-period points get a date projected from the base by
							// Distance in the saved period. If any requirement fails, the date
							// stays MinValue and the contained-index lookup decides.
							currentDateTime = ChartFunction.GetFuturePeriodDate(XmlBasePoint.RealTime, basePointTime, kpData.Distance, basePointPeriodID);
						}
					}
					targetIndex = ChartFunction.GetTrendIndexOfContainedDatetime(kpData, currentDateTime, XmlPointData);
				}
				else
				{
					//如果basePoint不为空，计算index偏移量，如果为空直接取时间对应的Index值
					if (XmlBasePoint != null)
					{
						// Example: base index 120 and Distance -30 give index 90; a negative
						// result fails the line at the check below.
						targetIndex = (int)(basePointIndex + kpData.Distance);
						//在跨周期面板向右拖动超出位置
						if (kpData.Distance > 0 && currentDateTime == DateTime.MinValue)
						{
							// An undated point to the right of the base that passes the end of the
							// cached trend data gets -1 and fails the line.
							List<DateTime> allDateTime = ChartFunction.DataProvider.TrendDataCollection.GetAllTrendCacheData();
							if (targetIndex >= allDateTime.Count)
							{
								targetIndex = -1;
							}
						}
					}
					else
					{
						targetIndex = ChartFunction.GetIndexByDatetime(currentDateTime);
					}
				}
				if (targetIndex < 0)
				{
					return false;
				}

				double pointX = ChartFunction.GetMouseXByIndex(targetIndex);
				double pointY;
				//画点过程中数据源发生变化后画点失败，例如行情系统配置重置了分时逻辑（除非单线复制，其余情况不进行try捕获，不可以直接return）
				if (!ChartFunction.GetMouseYbyYValue(kpData.Price, out pointY))
				{
					return false;
				}

				var point = new Point(pointX, pointY);
				KeyPoints.Add(point);
			}
			return true;
		}

		/// <summary>
		/// Adjusts only dates at exactly midnight on periods that are not IsOverDay; other dates
		/// are returned unchanged. The earliest stored date becomes the session open time on its
		/// day, or for next-day candles on the day found in the search below; other midnight dates
		/// go through GetCorrectCloseTime. MinValue comes back when there are no dated points or
		/// the open or close time is unknown.
		/// </summary>
		private DateTime GetOpenCloseDateTime(DateTime baseTime, List<DateTime> allDateTimes)
        {
			DateTime currentDateTime = baseTime;
			//非跨周期面板，没有扩展图元的点，时分秒都为零，K线闭市时间拿第一笔来做计算，如果面板不存在闭市价避免数值变脏位移距离为0
			if (TimeSpan.Equals(baseTime.TimeOfDay, TimeSpan.Zero) && ChartFunction != null && !ChartFunction.GetPeriod().IsOverDay)
			{
				var validKeys = XmlPointData.FindAll(x => x.RealTime != DateTime.MinValue);
				if (validKeys.Count > 0 && ChartFunction.OpenTime != DateTime.MinValue && ChartFunction.CloseTime != DateTime.MinValue)
				{
					//时间相等的情况下（1989-1-1情况），K线不匹配会出现位移距离为0：转换误差后，同一根K线相差几秒
					if (baseTime == validKeys.Min(x => x.RealTime))
					{
						DateTime tempTime = baseTime;
						//被选中线的时分秒全都为0，且基准线的闭市时间时分秒大于0时，将闭市时间进行修改，如 G12 HSI ETF有需求是1月1日开市凌晨1:15,基准线线展示在9:15（实际闭市时分）
						if (ChartFunction.OpenTime.Date < ChartFunction.CloseTime.Date && ChartFunction.IsKlineRepresentNextDay())
						{
							//第一根k线代表下一个交易日
							tempTime = baseTime.AddDays(-1);
							// Searches from the newest candle back. Candles dated after the day
							// before are skipped; a candle on that day gives that day at open
							// time. Otherwise the first earlier candle at or after open time of
							// day gives its own date at open time, and if none does,
							// currentDateTime keeps baseTime.
							for (int index = allDateTimes.Count - 1; index >= 0; index--)
							{
								//时间落在两天的拿出来的数据大于转变的开市时间，可以判断出前一天的数据为第一根K线
								if (allDateTimes[index].Date > tempTime.Date)
								{
									continue;
								}
								if (allDateTimes[index].Date == tempTime.Date)
								{
									currentDateTime = new DateTime(tempTime.Date.Year, tempTime.Date.Month, tempTime.Date.Day, ChartFunction.OpenTime.Hour, ChartFunction.OpenTime.Minute, 0);
									break;
								}
								if (allDateTimes[index].TimeOfDay >= ChartFunction.OpenTime.TimeOfDay)
								{
									tempTime = allDateTimes[index].Date;
									currentDateTime = new DateTime(tempTime.Date.Year, tempTime.Date.Month, tempTime.Date.Day, ChartFunction.OpenTime.Hour, ChartFunction.OpenTime.Minute, 0);
									break;
								}
							}
						}
						else
						{
							currentDateTime = new DateTime(baseTime.Date.Year, baseTime.Date.Month, baseTime.Date.Day, ChartFunction.OpenTime.Hour, ChartFunction.OpenTime.Minute, 0);
						}
					}
					else
					{
						currentDateTime = ChartFunction.GetCorrectCloseTime(baseTime);
					}
				}
				else
				{
					return DateTime.MinValue; //最后一笔的下一笔为0的情况，没有现价数据，直接过滤
				}
			}

			return currentDateTime;
		}

		//获得当前K线的复权scale
		private double GetFuQuanScale(DateTime realTime, double ptOpenPrice, string fuquanState,bool isCrossPeriod)
        {
			//如果画线的日期为0（如基准点）或者为K线图外的指数外拓不存在开市价则不受价格影响
			if (ptOpenPrice == 0 || (this.ID == (int)DrawLineTool.Graphics.LineType.Cixi) || this.ID == (int)DrawLineTool.Graphics.LineType.NianDuKaiGao || this.ID == (int)DrawLineTool.Graphics.LineType.NianDuZhouQi)
			{
				// A zero open price or one of the three listed IDs means no scaling; markets
				// failing the two checks below also get 1.
				return 1;
			}

			//点的不复权价格 = 复权价格 * openPrice(画线点时间对应的复权开市价 / 对应的不复权开市价) ；否则 = 复权价格 * 1
			if (ChartFunction != null && ChartFunction.CurrentSecurity != null)
			{
				if (ChartFunction.CurrentSecurity.Market.IsOneOfShanghaiShenzhenStockA() || ChartFunction.CurrentSecurity.Market.IsOneOfStockB())
				{
					if (!isCrossPeriod)
					{
						var temp = this.ChartFunction.getYOpenPriceFromPoint(realTime);
						if (double.IsNaN(temp))
						{
							return 1;
						}
						else
						{
							// Ratio of the chart's current open at that time to the stored open;
							// e.g. stored 10 and current 5 give 0.5, so a stored price of 20 is
							// drawn at 10.
							return temp/ ptOpenPrice;
						}
					}
					else
                    {
						//线为跨周期线，当前查询数据的复权标志能匹配上，比如之前查询的是前复权，现在也是前复权，则不需要使用开市价校正，比如之前是不复权，现在还是不复权则不需要开市校正，之前是不复权，现在是向前复权则需要开市校正，之前是前复权，现在是不复权需要校正，复权标志为空时为不复权
						string rightParam = Weldalio.Core.RightConverter.ToProtocolString(ChartFunction.DataProvider.CandleDataCollection.GetRightArgs().Status);
						// Equal flags, or "Q" on one side with an empty string on the other, count
						// as matching and need no rescale.
						if (rightParam == fuquanState ||(rightParam == "Q" && fuquanState =="" || rightParam == "" && fuquanState =="Q"))
						{
							return 1; 
						}
						double cycOpenPrice = this.ChartFunction.getYOpenPriceFromPoint(realTime);
						if (double.IsNaN(cycOpenPrice))
						{
							return 1;
						}
						else
						{
							return cycOpenPrice / ptOpenPrice;
						}
					}
				}
			}
			return 1;
		}

		//获得当前复权标识
		private string GetFuquanText()
		{
			//线是跨周期线、朝夕变脸线或者其他似有线：类型id为54类型有三种：朝夕变脸线、同期线、其他似有线
			if ((this.IsCrossPeriodLine || (this.ID == (int)DrawLineTool.Graphics.LineType.Cixi) || (this.ID == (int)DrawLineTool.Graphics.LineType.NianDuKaiGao) || (this.ID == (int)DrawLineTool.Graphics.LineType.NianDuZhouQi)))
			{
				//赋值复权标识，需要按照复权标识计算复权系数
				if (ChartFunction != null && ChartFunction.CurrentSecurity != null)
				{
					// The flag is taken only for cross-period lines or the three listed IDs, and
					// only for markets passing these checks; everything else stores an empty
					// string.
					if (ChartFunction.CurrentSecurity.Market.IsOneOfShanghaiShenzhenStockA() || ChartFunction.CurrentSecurity.Market.IsOneOfStockB())
					{
						return Weldalio.Core.RightConverter.ToProtocolString(ChartFunction.DataProvider.CandleDataCollection.GetRightArgs().Status);
					}
				}
			}
			return string.Empty;
		}
        #endregion

        /// <summary>
        /// The base draws only the handles of a selected line; subclasses draw the line itself.
        /// </summary>
        public virtual void Draw(DrawingContext drawingContext)
		{
			if (IsSelected)
			{
				DrawTracker(drawingContext);
			}
		}

		/// <summary>
		/// 画点是否在主图区域内
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool InPlotArea(Point point)
		{
			// Edges count as inside; only a point strictly beyond an edge is rejected.
			Rect plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

			if ((point.X < plotArea.Left) || (point.X > plotArea.Right) ||
				(point.Y < plotArea.Top) || (point.Y > plotArea.Bottom))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 画两点间的线
		/// </summary>
		/// <param name="drawingContext"></param>
		/// <param name="pen"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		public void DrawTwoPointLine(DrawingContext drawingContext, Pen pen, Point start, Point end)
		{
			// The endpoints first go through ChartHelpers.FixStraightLinePoints with
			// LineThickness, and the first two returned points are drawn.
			Point[] pts = ChartHelpers.FixStraightLinePoints(start, end, this.LineThickness);
			drawingContext.DrawLine(pen, pts[0], pts[1]);
		}

		/// <summary>
		/// 判断画线是否可以在X轴方向移动
		/// </summary>
		/// <param name="allPoints"></param>
		/// <param name="deltaX"></param>
		/// <returns></returns>
		public bool CanMove(List<double> allPoints, double deltaX, bool canMoveToFuture = true)
		{
			var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

			// On candle charts, moves into the future are always allowed; only the restricted case
			// checks against all candle data.
			if (ChartFunction.IsCandle())
			{
				if (canMoveToFuture)
				{
					return true;
				}
				return CandlePointCanMove(allPoints, deltaX);
			}
			else
			{
				// allPoints must be non-empty; the trend case keeps every point inside the plot
				// area.
				double minX = allPoints.Min();
				double maxX = allPoints.Max();
				if ((minX + deltaX < plotArea.Left) || (maxX + deltaX > plotArea.Right))
				{
					return false;
				}
				if (!canMoveToFuture)
				{
					//分时移动画线不能超出最后缓存数据的位置
					List<TrendReplyDataItem> cache = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
					// Example: 200 cached items give index 199, and no point may move right of
					// that item's X.
					int count = cache.Count - 1;
					double mouseXByIndex = ChartFunction.DataProvider.TrendDataCollection.GetMouseXByIndex(count);
					if (maxX + deltaX > mouseXByIndex)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Entry point for placing a line from stored data. It clears KeyPoints, dispatches to the
		/// candle, cross-period candle or trend converter, and sets CanDraw false on any failure,
		/// empty result or exception. Otherwise CanDraw takes the result of the subclass's
		/// ReSetKeyPoints.
		/// </summary>
		public virtual bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
		{
			try
			{
				//加载XmlVisibleData时，如果没有设置异步加载画线功能，需要先计算用来绘制画线显示点，以后统一为在最开始一步就设置异步加载画线功能。
				//当前无点或者画布未加载完不能画线
				if (ChartFunction.GetXAxisCount() == 0 || XmlPointData.Count == 0 || ChartFunction.PlotAreaData().GetPlotArea().Height < 1)
				{
					// No X axis, no stored points or a plot area under one pixel tall leaves
					// nothing to place.
					CanDraw = false;
					return false;
				}
				// Cleared here because every converter only appends to KeyPoints.
				KeyPoints.Clear();

				bool result = false;
				if (ChartFunction.IsCandle())
				{
					if (IsCrossPeriodLine)
					{
						result = CandleXmlPointToKeyPointCrossPeriod(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
					}
					else
					{
						result = CandleXmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
					}
				}
				else
				{
					result = TrendXmlPointToKeyPoint();
				}
				if (!result)
				{
					CanDraw = false;
					return false;
				}

				if (this.KeyPoints.Count == 0)
				{
					this.CanDraw = false;
					return false;
				}

				CanDraw = ReSetKeyPoints();

				return CanDraw;
			}
			catch
			{
				// Any exception, including one from an unset ChartFunction, ends here with the
				// line hidden.
				CanDraw = false;
				return false;
			}
		}

		/// <summary>
		/// Snaps a mouse point's X through ChartFunction.FixPointX. When future moves are off, it
		/// clamps X to the last candle or the last cached trend point and reports the clamp through
		/// isOutRightBound. With no ChartFunction the point comes back unchanged.
		/// </summary>
		public Point FixMousePoint(Point point, out bool isOutRightBound, bool canMoveToFuture = true)
		{
			isOutRightBound = false;
			if (ChartFunction == null)
			{
				return point;
			}

			Point fixedPoint = point;
			fixedPoint.X = ChartFunction.FixPointX(point.X);
			if (ChartFunction.IsCandle())
			{
				//由指令控制，如果是画某种线需要特别控制，一般应用于朝夕变脸线、三角线，检测到数据包括：空格取值、最近的open高、最近的open低等
				if (DrawlineManager.GetInstance().IsCixiState && !this.ChartFunction.IsDeputyChart)
				{
					// GetCixiPoint receives the raw point, not the snapped one, and its result
					// replaces fixedPoint entirely.
					fixedPoint = ChartFunction.GetCixiPoint(point);
				}

				if (canMoveToFuture)
					return fixedPoint;

				//限制右侧移动（最后一根有内容的K线）
				double lastCandleX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
				if (fixedPoint.X > lastCandleX)
				{
					fixedPoint.X = lastCandleX;
					isOutRightBound = true;
				}
			}
			else
			{
				if (canMoveToFuture)
					return fixedPoint;

				//分时画线，限制右侧移动
				List<TrendReplyDataItem> cache = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
				//分析图向前拖拽排序导致计算出来的X轴为缓存数据最右侧，画线画出来点为最左侧
				double x = ChartFunction.PlotAreaData().PlotAreaWidth;
				// With a null cache the limit falls back to the plot area width.
				if (cache !=null)
				{
				int count = cache.Count- 1;
				x = ChartFunction.DataProvider.TrendDataCollection.GetMouseXByIndex(count);
				}
				if (fixedPoint.X > x)
				{
					fixedPoint.X = x;
					isOutRightBound = true;
				}
			}
			return fixedPoint;
		}

		/// <summary>
		/// Writes screen points back into stored data. An index of -1 rebuilds every stored point,
		/// and any other index rewrites that one point or appends it. Candle charts anchor
		/// distances to the second-to-last candle; trend charts anchor them to the last cached
		/// trend time. Errors are logged and leave whatever was already written.
		/// </summary>
		public void KeyPointToXmlPoint(int keyPointIndex)
		{
			try
			{
				//不管是画点改变还是居左移动，都不能没有点
				if (KeyPoints.Count == 0)
				{
					return;
				}

				if (this.IsCrossPeriodLine)
				{
					//以此时数据源的周期ID为准补充LastModifyPeriodID
					LastModifyPeriodID = ChartFunction.GetPeriodID(isOriginPeriodID: false);
				}
				if (ChartFunction.IsCandle())
				{
					double kLineSpace = GetSingleKLineSpace();

					double firstScreenPointMouseX;
					DateTime firstScreenPointDate;
					int firstScreenPointInAllDataIndex;
					List<DateTime> allDateTimes = ChartFunction.GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate, out firstScreenPointInAllDataIndex);
					if (allDateTimes.Count == 0)
						return;
					FuquanState = GetFuquanText();
					int lastIndex = allDateTimes.Count - 1;
					// The second-to-last candle is the anchor whenever there is more than one,
					// matching the -2 offset in GetKeyPointData.
					if (allDateTimes.Count > 1)
					{
						lastIndex = allDateTimes.Count - 2;
					}
					var distance = (lastIndex - firstScreenPointInAllDataIndex);
					// Example: first visible X 100 at index 20, lastIndex 98 and spacing 8 give an
					// anchor X of 724; a point at X 700 stores Distance round(-24 / 8) = -3.
					double lastKeyPointX = firstScreenPointMouseX + kLineSpace * distance;
					double scale = this.ChartFunction.getYOpenPriceFromPoint(allDateTimes[lastIndex]);
					KeyPointData baseData = new KeyPointData(0, allDateTimes[lastIndex], -1, scale);//分析图的基准点的价格不能为0，否则会出现基准点一直累积，分析图不断往左移动
					// The old base point's extra properties carry over to the new base.
					if (XmlBasePoint != null&&XmlBasePoint.ExtraProperty.Count > 0)
                    {
						Dictionary<string, string> ExtraProperty = XmlBasePoint.ExtraProperty;
						baseData.ExtraProperty = ExtraProperty;
					}
					XmlBasePoint = baseData;//基准点
					if (keyPointIndex == -1)
					{
						// Extra properties are saved by position and reattached to the rebuilt
						// points in the same order, so they follow the point index, not the point.
						List<Dictionary<string, string>> listExtraProperty = new List<Dictionary<string, string>>();
						foreach (var item in XmlPointData)
						{
							if (item.ExtraProperty.Count > 0)
							{
								listExtraProperty.Add(item.ExtraProperty);
							}
							else
							{
								listExtraProperty.Add(new Dictionary<string, string>());
							}
						}

						XmlPointData.Clear();
						int index = 0;
						foreach (Point pt in KeyPoints)
						{
						
							KeyPointData kpData = GetKeyPointData(pt, lastKeyPointX, kLineSpace, allDateTimes);
							if(listExtraProperty.Count > index)
                            {
								kpData.ExtraProperty = listExtraProperty[index];
							}
							index++;
							XmlPointData.Add(kpData);
						}
					}
					else
					{
						// An index outside KeyPoints is ignored.
						if (KeyPoints.Count > keyPointIndex)
						{
							Point pt = KeyPoints[keyPointIndex];
							KeyPointData kpData = GetKeyPointData(pt, lastKeyPointX, kLineSpace, allDateTimes);
							if (XmlPointData.Count > keyPointIndex)
							{
								XmlPointData[keyPointIndex] = kpData;
							}
							else
							{
								XmlPointData.Add(kpData);
							}
						}
					}
				}
				else
				{
					//基准点时间取上次保存最后一个时间
					List<TrendReplyDataItem> trends = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
					DateTime lastTime = DateTime.MinValue;
					if (trends != null && trends.Count > 0)
					{
						lastTime = trends.Last().date_time;
					}

					// The trend base stores the last cached time; if the cache is null or empty it
					// stores DateTime.MinValue.
					KeyPointData baseData = new KeyPointData(0, lastTime, -1, 0);//分时基准点的价格可以为0
					XmlBasePoint = baseData;//基准点
					if (keyPointIndex == -1)
					{
						XmlPointData.Clear();
						foreach (Point pt in KeyPoints)
						{
							double currentPrice = ChartFunction.GetYValueByMouseY(pt.Y);
							int startIndex = ChartFunction.GetIndexByDatetime(lastTime);
							int currentIndex = ChartFunction.GetIndexByMouseX(pt.X);
							DateTime currentDateTime = ChartFunction.GetDateTimeByIndex(currentIndex);
							// Distance is the trend index under the point minus the index of the
							// base time; the open price is stored as 0.
							XmlPointData.Add(new KeyPointData(currentIndex - startIndex, currentDateTime, currentPrice, 0));
						}
					}
					else
					{
						if (KeyPoints.Count > keyPointIndex)
						{
							Point pt = KeyPoints[keyPointIndex];
							double currentPrice = ChartFunction.GetYValueByMouseY(pt.Y);
							int startIndex = ChartFunction.GetIndexByDatetime(lastTime);
							int currentIndex = ChartFunction.GetIndexByMouseX(pt.X);
							DateTime currentDateTime = ChartFunction.GetDateTimeByIndex(currentIndex);
							KeyPointData kpData = new KeyPointData(currentIndex - startIndex, currentDateTime, currentPrice, 0);
							if (XmlPointData.Count > keyPointIndex)
							{
								XmlPointData[keyPointIndex] = kpData;
							}
							else
							{
								XmlPointData.Add(kpData);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "KeyPointToXmlPoint", "");
			}
		}

		/// <summary>
		/// 单根K线距离
		/// </summary>
		/// <returns></returns>
		public double GetSingleKLineSpace()
		{
			// For example, an interval of 2 and a stick width of 6 give 8 pixels per candle.
			return ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
		}

		/// <summary>
		/// 绘制主图线上第几个画点的数字
		/// </summary>
		/// <param name="drawingContext"></param>
		/// <param name="i"></param>
		/// <param name="pt"></param>
		/// <param name="brush"></param>
		public void DrawKeyPointIndex(DrawingContext drawingContext, int i, Point pt, Brush brush)
		{
			// Draws "#" followed by the number at pt, which is the text's top-left corner.
			FormattedText ft = ChartHelpers.GetFormattedText("#" + i, brush, Theme.Fonts[FontKeys.Normal]);
			drawingContext.DrawText(ft, pt);
		}

		/// <summary>
		/// Copies only the price, anchored to the date at chart index 0 with Distance 0. Candle
		/// charts take the open price at that date; trend charts keep the source's open price.
		/// </summary>
		public KeyPointData GetOnlyPriceKeyPointData(KeyPointData pointData)
        {
            KeyPointData data = new KeyPointData {
				RealTime = ChartFunction.GetDateTimeByIndex(0),
				Price = pointData.Price,
			};
			data.OpenPrice = ChartFunction.IsCandle() ? ChartFunction.getYOpenPriceFromPoint(data.RealTime) : pointData.OpenPrice;
			data.Distance = 0;
			return data;
		}
        #region IDrawLine Members
        /// <summary>
        /// 显示文字类型标注
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="i"></param>
        /// <param name="brush"></param>
        /// <param name="digit"></param>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        public void DrawTextMark(DrawingContext drawingContext, int i, Brush brush, string digit, Point firstPoint, Point secondPoint)
		{
			// True with SettingKeyPoints gives the index, a colon and the value. False or null
			// with SettingKeyPoints gives the index alone. False or null without it gives empty
			// text. True without it gives the value alone. Values come from firstPoint's Y,
			// formatted with digit.
			string contentText = string.Empty;
			//1、当前线需要显示内容 2、正在画线过程中 == 显示 #序号:数据
			if (this.IsShowTextMark.HasValue && this.IsShowTextMark.Value && this.SettingKeyPoints)
			{
				contentText = ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
				contentText = "#" + i + "：" + contentText;
			}
			//3、不需要显示数据 或者 没有对线进行编辑 == #序号
			else if (!this.IsShowTextMark.HasValue || !this.IsShowTextMark.Value)
			{
				if (this.SettingKeyPoints)
				{
					contentText = "#" + i;
				}
			}

			//4、非画线过程，需要显示线的数据
			if (this.IsShowTextMark.HasValue && this.IsShowTextMark.Value && !this.SettingKeyPoints)
			{
				contentText = ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
			}

			FormattedText ft = ChartHelpers.GetFormattedText(contentText, brush, Theme.Fonts[FontKeys.Smaller]);
			// When the second point is higher on screen, the label goes 5 pixels below the first
			// point; otherwise 5 pixels above it, centred horizontally.
			if (secondPoint.Y < firstPoint.Y)
			{
				Point pt = new(firstPoint.X - ft.Width / 2, firstPoint.Y + 5);
				drawingContext.DrawText(ft, pt);
			}
			else
			{
				Point pt = new(firstPoint.X - ft.Width / 2, firstPoint.Y - ft.Height - 5);
				drawingContext.DrawText(ft, pt);
			}
		}

		/// <summary>
		/// 判断点是否包含在线上
		/// </summary>
		/// <param name="point"></param>
		/// <param name="lineStart"></param>
		/// <param name="lineEnd"></param>
		/// <returns></returns>
		public bool IsContainsPoint(Point point, Point lineStart, Point lineEnd)
		{
			// The shared geometry is moved to this segment before the test, so calls must not
			// overlap.
			_lineGeometry.StartPoint = lineStart;
			_lineGeometry.EndPoint = lineEnd;
			if (_lineGeometry.StrokeContains(_hitTestPen, point))
			{
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// 使用默认颜色更新各种画刷以及画笔
		/// </summary>
		public void UpdateBrushPen()
		{
			// Rebuilds every brush and pen from the keys and opacities, leaving custom-color
			// mode's brush replaced but UsingObjectColor unchanged; the dot pen here is one unit
			// thicker, e.g. thickness 2 gives 3.
			_lineBrush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(LineBrushKey, LineOpacity);
			_normalPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, DrawlineUtil.GetDashStyle(DashLineType));
			_solidPen = Pens.CreateFrozenPen(_lineBrush, LineThickness, null);
			_dotPen = Pens.CreateFrozenPen(_lineBrush, LineThickness + 1, DashStyles.Dot);
			_backgroundBrush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
		}

	}
}
