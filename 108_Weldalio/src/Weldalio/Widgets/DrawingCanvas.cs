/*
 * Hosts the chart drawing layer: a WPF Canvas whose visual children are its own VisualCollection
 * of drawn graphics, plus the in-place text editor while one is open. Mouse and key handlers pass
 * input to a tool picked by the Tool property; each tool is created lazily per ToolType and cached
 * in an array, and most commands end in UpdateState, which refreshes the Can* flags. Save and Load
 * turn user-drawn graphics into an XML file and back. Position lines and price warn lines are
 * never written and are rebuilt from trading and warn-controller data instead. An
 * interval-statistics rectangle, its result window and statistic_handler notifications form a
 * separate path that the add, move and clear calls keep in step, with shared state read from the
 * drawline_instance and DrawingCanvas_instance singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataVisualization;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

// The warn is the stock-warn controller's (WarnController): its condition types, states and
// bell notices, as GraphicsWarnLine names them.
using WarnData = Weldalio.Sdk.StockWarn.WarnData;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using WarnStatus = Weldalio.Sdk.Warn.WarnStatus;
using AlertEventArgs = Weldalio.Sdk.StockWarn.AlertEventArgs;

namespace Weldalio.Widgets
{
	/// <summary>
	/// Canvas that draws chart annotations and owns their visual list, the tool cache, the
	/// statistics window and warn-line handling for one chart.
	/// </summary>
	public class DrawingCanvas : Canvas
	{
        /// <summary>
        /// Backing store for every drawn object; VisualChildrenCount and GetVisualChild expose it
        /// as the control's visual children, so list order is drawing order.
        /// </summary>
        private VisualCollection graphicsList;

        /// <summary>
        /// Dependency properties registered in the static constructor; the font, line width and
        /// color ones carry change callbacks that push the new value to the graphics through
        /// HelperFunctions.
        /// </summary>
        public static readonly DependencyProperty ToolProperty;
        public static readonly DependencyProperty IsDirtyProperty;
        public static readonly DependencyProperty LineWidthProperty;
        public static readonly DependencyProperty ObjectColorProperty;
        public static readonly DependencyProperty TextFontFamilyNameProperty;
        public static readonly DependencyProperty TextFontStyleProperty;
        public static readonly DependencyProperty TextFontWeightProperty;
        public static readonly DependencyProperty TextFontStretchProperty;
        public static readonly DependencyProperty TextFontSizeProperty;
        /// <summary>
        /// The Can* properties are plain flags with no callback; UpdateState recomputes them after
        /// each command.
        /// </summary>
        public static readonly DependencyProperty CanUndoProperty;
        public static readonly DependencyProperty CanRedoProperty;
        public static readonly DependencyProperty CanSelectAllProperty;
        public static readonly DependencyProperty CanUnselectAllProperty;
        public static readonly DependencyProperty CanDeleteProperty;
        public static readonly DependencyProperty CanDeleteAllProperty;
        public static readonly DependencyProperty CanMoveToFrontProperty;
        public static readonly DependencyProperty CanMoveToBackProperty;
        public static readonly DependencyProperty CanSetPropertiesProperty;

        /// <summary>
        /// Bubbling routed event raised by the IsDirty setter and exposed through the
        /// IsDirtyChanged CLR event.
        /// </summary>
        public static readonly RoutedEvent IsDirtyChangedEvent;
        /// <summary>
        /// Signature for notifications about the interval-statistics rectangle, carrying the tool
        /// type and what happened to it (remove, move or size change).
        /// </summary>
        public delegate void notify_remove_statistic(ToolType too_type, graphic_behavior behave);
        /// <summary>
        /// Raised by the statistics methods below; only_clear checks it for null before calling,
        /// while remove_statistic, move_statistic and the notify_* methods call it directly.
        /// </summary>
        public event notify_remove_statistic statistic_handler;

        /// <summary>
        /// Cache of tool instances indexed by the integer value of ToolType; the constructor
        /// allocates 30 slots and GetToolByType fills them on first use.
        /// </summary>
        private Tool[] _tools;
        private ToolText _toolText;
        private ToolPointer _toolPointer;
        /// <summary>
        /// Series that draws the selection rectangle for interval statistics; plot_series adds it
        /// to or removes it from graphicsList as the rectangle changes.
        /// </summary>
        private selected_ractange_series selected_series;
        /// <summary>
        /// Cleared when a text box is opened by double click and set again by textbox_focus_timer
        /// 500 ms later.
        /// </summary>
        public bool is_can_set_focus;
        /// <summary>
        /// Red 12 by 100 label created in the constructor and added to Children.
        /// </summary>
        public Label pop_helper;
        /// <summary>
        /// Result window for interval statistics; create_statistic_window builds it, and its Closed
        /// handler sets this field back to null.
        /// </summary>
        public WeldalioWindow result_statistic_window;
        /// <summary>
        /// Tool types that MouseUp still forwards while the drawing state is add_drawline; filled
        /// in the constructor.
        /// </summary>
        private List<ToolType> list_type;
        /// <summary>
        /// One-shot timer: its Elapsed handler sets is_can_set_focus back to true and stops the
        /// timer. A System.Timers.Timer raises Elapsed on a thread-pool thread unless given a
        /// synchronizing object.
        /// </summary>
        public System.Timers.Timer textbox_focus_timer;
        /// <summary>
        /// Write-only; the constructor uses it to give _tools its 30-slot array.
        /// </summary>
        public Tool[] tools
        {
            set { _tools = value; }
        }
        /// <summary>
        /// Returns the cached tool for a type and creates it on first request. Types without a case
        /// here keep a null slot and return null, which is why the mouse handlers check for null. A
        /// type value of 30 or more falls outside the array and throws.
        /// </summary>
        public Tool GetToolByType(ToolType type)
        {
            if (_tools[(int)type] == null)
            {
                switch (type)
                {
                    case ToolType.Pointer:
                        // Pointer and Text reuse the lazily created instances behind toolPointer
                        // and toolText, so the cache and those properties point at the same
                        // objects.
                        _tools[(int)type] = this.toolPointer; break;
                    case ToolType.Rectangle:
                        _tools[(int)type] = new ToolRectangle(); break;
                    case ToolType.interval_statistics:
                        _tools[(int)type] = new ToolRactange_Interval_Analysis(); break;
                    case ToolType.Ellipse:
                        _tools[(int)type] = new ToolEllipse(); break;
                    case ToolType.Line:
                        _tools[(int)type] = new ToolLine(); break;
                    case ToolType.SegLine:
                        _tools[(int)type] = new ToolSegLine(); break;
                    case ToolType.ChengYa_Analysis:
                        _tools[(int)type] = new ToolLine_ChengYa_Analysis(); break;
                    case ToolType.GoldenLine_Analysis:
                        _tools[(int)type] = new ToolLine_Golden_Analysis(); break;
                    case ToolType.eraser:
                        _tools[(int)type] = new ToolEraser(); break;
                    case ToolType.HorizonLine:
                        _tools[(int)type] = new ToolHorizonLine(); break;
                    case ToolType.VerticalLine:
                        _tools[(int)type] = new ToolVerticalLine(); break;
                    case ToolType.ArrowLine:
                        _tools[(int)type] = new ToolArrowLine(); break;
                    case ToolType.HalfLine:
                        _tools[(int)type] = new ToolHalfLine(); break;
                    case ToolType.ParallelLine:
                        _tools[(int)type] = new ToolParallelLine(); break;
                    case ToolType.FibonacciLine:
                        _tools[(int)type] = new ToolFibonacciLine(); break;
                    case ToolType.GannLine:
                        _tools[(int)type] = new ToolGannLine(); break;
                    case ToolType.PeriodLine:
                        _tools[(int)type] = new ToolPeriodLine(); break;
                    case ToolType.FibPeriodLine:
                        _tools[(int)type] = new ToolFibPeriodLine(); break;
                    case ToolType.Lang3Line:
                        _tools[(int)type] = new Tool3LangLine(); break;
                    case ToolType.Lang5Line:
                        _tools[(int)type] = new Tool5LangLine(); break;
                    case ToolType.Lang8Line:
                        _tools[(int)type] = new Tool8LangLine(); break;
                    case ToolType.AmplitudeRuler:
                        _tools[(int)type] = new ToolAmplitudeRuler(); break;
                    case ToolType.TimeRuler:
                        _tools[(int)type] = new ToolTimeRuler(); break;
                    case ToolType.WaveRuler:
                        _tools[(int)type] = new ToolWaveRuler(); break;
                    case ToolType.ChannelLine:
                        _tools[(int)type] = new ToolChannelLine(); break;
                    case ToolType.SpeedResistance:
                        _tools[(int)type] = new ToolSpeedResistance(); break;
                    case ToolType.WarningLine:
                        _tools[(int)type] = new ToolWarnLine(); break;

                    case ToolType.Text:
                        _tools[(int)type] = this.toolText; break;
                }
            }
            // Returns the cached or newly created tool, or null for a type with no case in the
            // switch.
            return _tools[(int)type];
        }

        /// <summary>
        /// Creates the text tool on first access and passes this canvas to it.
        /// </summary>
        public ToolText toolText
        {
            get
            {
                if (_toolText == null)
                {
                    _toolText = new ToolText(this);
                }
                return _toolText;
            }
        }

        /// <summary>
        /// Reads the text tool without creating it; VisualChildrenCount and GetVisualChild use this
        /// so that counting children never creates a tool.
        /// </summary>
        public ToolText toolTextAndNoCreate
        {
            get
            {
                return _toolText;
            }
        }
        /// <summary>
        /// Same lazy creation as toolText, but every access also resets the main chart's cursor to
        /// the arrow; HandleDoubleClick goes through this getter.
        /// </summary>
        public ToolText toolTextAndDoubleClick
        {
            get
            {
                if (_toolText == null)
                {
                    _toolText = new ToolText(this);
                }
                drawline_instance.get_instance().get_cur_main_chart().Cursor = System.Windows.Input.Cursors.Arrow;
                return _toolText;
            }
        }
        /// <summary>
        /// Lazily created pointer tool, shared with slot Pointer of the cache via GetToolByType.
        /// </summary>
        private ToolPointer toolPointer
        {
            get
            {
                if (_toolPointer == null)
                {
                    _toolPointer = new ToolPointer();
                }
                return _toolPointer;
            }
        }
        /// <summary>
        /// Asks the pointer tool, creating it if needed, whether a drag is in progress.
        /// </summary>
        public bool is_drag()
        {
            return toolPointer.is_drag();
        }

        /// <summary>
        /// Registers every dependency property and the routed event once per type. Defaults: Tool
        /// is Pointer, LineWidth 1, ObjectColor yellow, font family taken from the theme, font size
        /// 14, and all flags false.
        /// </summary>
        static DrawingCanvas()
		{
            PropertyMetadata metadata;

			metadata = new PropertyMetadata(ToolType.Pointer);
			ToolProperty = DependencyProperty.Register("Tool", typeof(ToolType), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata((double)1, new PropertyChangedCallback(LineWidthChanged));
			LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(Colors.Yellow, new PropertyChangedCallback(ObjectColorChanged));
			ObjectColorProperty = DependencyProperty.Register("ObjectColor", typeof(Color), typeof(DrawingCanvas), metadata);

            metadata = new PropertyMetadata(Theme.Fonts.DefaultFontFamily.ToString(), new PropertyChangedCallback(TextFontFamilyNameChanged));
			TextFontFamilyNameProperty = DependencyProperty.Register("TextFontFamilyName", typeof(string), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(FontStyles.Normal, new PropertyChangedCallback(TextFontStyleChanged));
			TextFontStyleProperty = DependencyProperty.Register("TextFontStyle", typeof(FontStyle), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(FontWeights.Normal, new PropertyChangedCallback(TextFontWeightChanged));
			TextFontWeightProperty = DependencyProperty.Register("TextFontWeight", typeof(FontWeight), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(FontStretches.Normal, new PropertyChangedCallback(TextFontStretchChanged));
			TextFontStretchProperty = DependencyProperty.Register("TextFontStretch", typeof(FontStretch), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata((double)14, new PropertyChangedCallback(TextFontSizeChanged));
			TextFontSizeProperty = DependencyProperty.Register("TextFontSize", typeof(double), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanUndoProperty = DependencyProperty.Register("CanUndo", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanRedoProperty = DependencyProperty.Register("CanRedo", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanSelectAllProperty = DependencyProperty.Register("CanSelectAll", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanUnselectAllProperty = DependencyProperty.Register("CanUnselectAll", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanDeleteProperty = DependencyProperty.Register("CanDelete", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanDeleteAllProperty = DependencyProperty.Register("CanDeleteAll", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanMoveToFrontProperty = DependencyProperty.Register("CanMoveToFront", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanMoveToBackProperty = DependencyProperty.Register("CanMoveToBack", typeof(bool), typeof(DrawingCanvas), metadata);

			metadata = new PropertyMetadata(false);
			CanSetPropertiesProperty = DependencyProperty.Register("CanSetProperties", typeof(bool), typeof(DrawingCanvas), metadata);

			// The event is registered under the name IsDirtyChangedChanged and bubbles up the
			// element tree.
			IsDirtyChangedEvent = EventManager.RegisterRoutedEvent("IsDirtyChangedChanged", RoutingStrategy.Bubble, typeof(DependencyPropertyChangedEventHandler), typeof(DrawingCanvas));
		}

        /// <summary>
        /// Wires input handlers, puts the helper label and the statistics series in place, starts
        /// the shared drawing color from the theme or a per-user ini file, and hooks warn-line
        /// updates when price warnings are enabled.
        /// </summary>
        public DrawingCanvas()
		{
            /////////价格区间统计使用//////////////////
            this.selected_series = new selected_ractange_series();
            this.is_can_set_focus = true;
            Label lab = new Label();
            lab.Background = System.Windows.Media.Brushes.Red;
            lab.Height = 100;
            lab.Width = 12;
            this.pop_helper = lab;
            list_type = new System.Collections.Generic.List<ToolType> { ToolType.ParallelLine, ToolType.ChannelLine, ToolType.WaveRuler };
            /////////////////////////////////////////////

            // Add graphicsList object to the VisualCollection of this DrawingCanvas Control
            this.graphicsList = new VisualCollection(this);            
            // Thirty slots matches the upper bound the Tool setter and CancelCurrentOperation
            // check against.
            tools = new Tool[30];

            this.Loaded += DrawingCanvas_Loaded;
			this.MouseMove += DrawingCanvas_MouseMove;
	        this.MouseUp += DrawingCanvas_MouseUp;			
			this.LostMouseCapture += DrawingCanvas_LostMouseCapture;
            this.Children.Add(pop_helper);
            // selected_series starts in graphicsList; plot_series later removes it for an empty
            // rect and puts it back at index 0.
            this.add_series(selected_series);

            // 500 ms delay for the focus timer that HandleDoubleClick restarts.
            this.textbox_focus_timer = new System.Timers.Timer(500);
            this.textbox_focus_timer.Elapsed += (sender,e) =>
            {
                this.is_can_set_focus = true;
                this.textbox_focus_timer.Stop();
            };

            // The account name picks the per-user folder under the application base directory
            // where the drawing color is stored.
            string account = ((BaseAuth)Weldalio.Sdk.NewProtocol.CurrentToken.Info).Account;
            string user_gray_dl_ini = System.AppDomain.CurrentDomain.BaseDirectory + "users\\"
                + account + "\\DrawLine_New\\config.ini";
            //设置我的工具的画线颜色为基础品牌色
            Brush jbpp = Theme.Brushes[BrushKeys.DrawLineModule];
            // The theme brush is turned into a Color through its string form and set on the shared
            // DrawingCanvas_instance, so every canvas shares one drawing color.
            DrawingCanvas_instance.get_instance()._clr = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString
                            (jbpp.ToString());

            if (System.IO.File.Exists(user_gray_dl_ini))
            {
                // Reads key color from section config; "-1" is the default used when the key is
                // missing, and in that case the theme color stays.
                string clr_str = ini_file.GetPrivateProfileString("config", "color", "-1", user_gray_dl_ini);
                if (clr_str != "-1")
                {
                    DrawingCanvas_instance.get_instance()._clr = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString
                            (clr_str);
                }                
            }

            // Warn-line wiring happens only when the EnablePriceWarn special config is on at
            // construction time.
            if(Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.EnablePriceWarn, false))
            {
                // Each y-axis range change of the current main chart rebuilds the warn lines
                // through LoadWarnLine.
                drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.RangeChanged += LoadWarnLine;
                Weldalio.Sdk.StockWarn.WarnController.Instance.WarnTriggered += HandleCloseWarnLine;
                // Hiding the canvas clears the warn popups of the shared widget; LoadWarnLine and
                // HandleCloseWarnLine also do nothing while the canvas is invisible.
                IsVisibleChanged += (sender,e) =>
                {
                    if(!this.IsVisible)
                    {
                        drawline_instance.get_instance()._Widget.ClearWarnPop();
                    }
                };
            }
        }

        #region Tool, IsDirty, CanUndo, CanRedo

        /// <summary>
        /// Current drawing tool. Setting it first clears dash lines left by the old tool when that
        /// tool is a ToolObject, then stores the value and applies the new tool's cursor.
        /// </summary>
        public ToolType Tool
		{
			get { return (ToolType)GetValue(ToolProperty); }
			set
			{
                if(GetToolByType(Tool) is ToolObject)
                {
                    ((GetToolByType(Tool) as ToolObject)).clear_all_dash_line(this);
                }
                // Values outside 0 to 29 are ignored, but the old tool's dash lines have already
                // been cleared by then.
                if ((int)value >= 0 && (int)value < 30)
                {
                    SetValue(ToolProperty, value);
                    // Reads Tool back after SetValue, so the cursor comes from the newly stored
                    // tool.
                    GetToolByType(Tool).SetCursor(this);

                    //自动绘制下面的三条线段线
                    if((int)value >= 2 && (int)value <= 4)
                    {
                        GetToolByType(Tool).Add_Atuo_DrawLine(this);
                    }
                }
            }
		}
		
		/// <summary>
		/// Setting IsDirty raises IsDirtyChangedEvent on every assignment, even when the value does
		/// not change.
		/// </summary>
		public bool IsDirty
		{
			get { return (bool)GetValue(IsDirtyProperty); }
			internal set
			{
				SetValue(IsDirtyProperty, value);
				RoutedEventArgs args = new RoutedEventArgs(IsDirtyChangedEvent);
				RaiseEvent(args);
			}
		}

		public bool CanUndo
		{
			get { return (bool)GetValue(CanUndoProperty); }
			internal set { SetValue(CanUndoProperty, value); }
		}

		public bool CanRedo
		{
			get { return (bool)GetValue(CanRedoProperty); }
			internal set { SetValue(CanRedoProperty, value); }
		}
        #endregion Tool, IsDirty, CanUndo, CanRedo

        #region CanSelectAll,CanUnselectAll,CanDelete,CanDeleteAll,CanMoveToFront,CanMoveToBack,CanSetProperties
        /// <summary>
        /// The setters are internal, so only code in this assembly (mainly UpdateState) changes
        /// these flags.
        /// </summary>
        public bool CanSelectAll
        {
            get { return (bool)GetValue(CanSelectAllProperty); }
            internal set { SetValue(CanSelectAllProperty, value); }
        }
        public bool CanUnselectAll
        {
            get { return (bool)GetValue(CanUnselectAllProperty); }
            internal set { SetValue(CanUnselectAllProperty, value); }
        }
        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            internal set { SetValue(CanDeleteProperty, value); }
        }
        public bool CanDeleteAll
        {
            get { return (bool)GetValue(CanDeleteAllProperty); }
            internal set { SetValue(CanDeleteAllProperty, value); }
        }
        public bool CanMoveToFront
        {
            get { return (bool)GetValue(CanMoveToFrontProperty); }
            internal set { SetValue(CanMoveToFrontProperty, value); }
        }
        public bool CanMoveToBack
        {
            get { return (bool)GetValue(CanMoveToBackProperty); }
            internal set { SetValue(CanMoveToBackProperty, value); }
        }
        public bool CanSetProperties
        {
            get { return (bool)GetValue(CanSetPropertiesProperty); }
            internal set { SetValue(CanSetPropertiesProperty, value); }
        }
        #endregion 

        #region LineWidth

        public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}

		/// <summary>
		/// Pushes the new line width to the canvas graphics through HelperFunctions; the final true
		/// argument is passed the same way in every apply callback here.
		/// </summary>
		private static void LineWidthChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyLineWidth(property as DrawingCanvas, (property as DrawingCanvas).LineWidth, true);
		}

		#endregion LineWidth

		#region ObjectColor

		public Color ObjectColor
		{
			get { return (Color)GetValue(ObjectColorProperty); }
			set { SetValue(ObjectColorProperty, value); }
		}
		
		/// <summary>
		/// Uses ObjectColor from the shared DrawingCanvas_instance rather than from the instance
		/// whose property changed.
		/// </summary>
		private static void ObjectColorChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyColor(property as DrawingCanvas, DrawingCanvas_instance.get_instance().ObjectColor, true);
		}
        #endregion ObjectColor

        #region Text

        public string TextFontFamilyName
		{
			get { return (string)GetValue(TextFontFamilyNameProperty); }
			set { SetValue(TextFontFamilyNameProperty, value); }
		}

		/// <summary>
		/// Each font callback reads the new value back from the canvas and passes it to the
		/// matching HelperFunctions apply method.
		/// </summary>
		private static void TextFontFamilyNameChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyFontFamily(property as DrawingCanvas, (property as DrawingCanvas).TextFontFamilyName, true);
		}
		
		public FontStyle TextFontStyle
		{
			get { return (FontStyle)GetValue(TextFontStyleProperty); }
			set { SetValue(TextFontStyleProperty, value); }
		}

		private static void TextFontStyleChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyFontStyle(property as DrawingCanvas, (property as DrawingCanvas).TextFontStyle, true);
		}

		public FontWeight TextFontWeight
		{
			get { return (FontWeight)GetValue(TextFontWeightProperty); }
			set { SetValue(TextFontWeightProperty, value); }
		}

		private static void TextFontWeightChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyFontWeight(property as DrawingCanvas, (property as DrawingCanvas).TextFontWeight, true);
		}

		public FontStretch TextFontStretch
		{
			get { return (FontStretch)GetValue(TextFontStretchProperty); }
			set { SetValue(TextFontStretchProperty, value); }
		}

		private static void TextFontStretchChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyFontStretch(property as DrawingCanvas, (property as DrawingCanvas).TextFontStretch, true);
		}

		public double TextFontSize
		{
			get { return (double)GetValue(TextFontSizeProperty); }
			set { SetValue(TextFontSizeProperty, value); }
		}

		private static void TextFontSizeChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
			HelperFunctions.ApplyFontSize(property as DrawingCanvas, (property as DrawingCanvas).TextFontSize, true);
		}
		#endregion Text

		/// <summary>
		/// CLR wrapper that adds and removes handlers for the bubbling routed event.
		/// </summary>
		public event RoutedEventHandler IsDirtyChanged
		{
			add { AddHandler(IsDirtyChangedEvent, value); }
			remove { RemoveHandler(IsDirtyChangedEvent, value); }
		}

		#region Graphics

		/// <summary>
		/// Builds serializable copies of the graphics. The array is sized to the whole list, and
		/// each object that returns null is skipped, so unused trailing slots stay null; for
		/// example 5 items with 2 non-serializable ones give 3 entries followed by 2 nulls.
		/// </summary>
		public PropertiesGraphicsBase[] GetListOfGraphicObjects()
		{
			PropertiesGraphicsBase[] gs = new PropertiesGraphicsBase[graphicsList.Count];
			

			int index = 0;
			// The foreach casts every item to GraphicsBase.
			foreach (GraphicsBase g in graphicsList)
			{
				if(g.CreateSerializedObject()!=null)
				{
                    gs[index++] = g.CreateSerializedObject();
				}
				
			}
			return gs;
		}

        /// <summary>
        /// Appends a series to the visual list, where it draws above the items already there.
        /// </summary>
        public void add_series(BaseSeries _series)
        {
            this.graphicsList.Add(_series);
        }
        /// <summary>
        /// When true, only_clear keeps the interval-statistics rectangle instead of removing it.
        /// </summary>
        public bool stay_statistic { get; set; }

        /// <summary>
        /// Removes the first statistics rectangle found and tells statistic_handler. The result
        /// window is hidden only when hidewindow is true, the window is open and the user did not
        /// open the statistics rectangle themselves.
        /// </summary>
        public void remove_statistic(bool hidewindow)
        {
            foreach (Visual visual in this.graphicsList)
            {
                if (visual is GriaphicsStatisticRectangle)
                {
                    this.graphicsList.Remove(visual);
                    if (hidewindow == true && this.result_statistic_window != null && this.result_statistic_window.IsVisible == true
                        && drawline_instance.get_instance().IsUserOpenStatisticRectangle ==  false)
                    {
                        this.result_statistic_window.Hide();
                    }
                    this.statistic_handler(ToolType.interval_statistics, graphic_behavior.remove);
                    // Leaving the loop right after Remove means the enumeration never moves on
                    // over the changed collection, and at most one rectangle is removed.
                    break;
                }
            }
        }

        /// <summary>
        /// Overload that also hides the result window under the same conditions.
        /// </summary>
        public void remove_statistic()
        {
            this.remove_statistic(true);
        }

        /// <summary>
        /// Like remove_statistic, but hides an open result window whether or not the user opened
        /// the statistics rectangle.
        /// </summary>
        public void move_statistic()
        {
            foreach (Visual visual in this.graphicsList)
            {
                if (visual is GriaphicsStatisticRectangle)
                {
                    this.graphicsList.Remove(visual);
                    if (this.result_statistic_window != null && this.result_statistic_window.IsVisible == true)
                    {
                        this.result_statistic_window.Hide();
                    }
                    this.statistic_handler(ToolType.interval_statistics, graphic_behavior.remove);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the result window again if it is visible, then reports a size change to
        /// statistic_handler.
        /// </summary>
        public void notify_giaphstatistic_changed()
        {
            if (this.result_statistic_window != null && this.result_statistic_window.IsVisible == true)
            {
                this.result_statistic_window.Show();
            }
            this.statistic_handler(ToolType.interval_statistics, graphic_behavior.size_changed);
        }

        /// <summary>
        /// Same as notify_giaphstatistic_changed but reports a move.
        /// </summary>
        public void notify_giaphstatistic_moved()
        {
            if (this.result_statistic_window != null && this.result_statistic_window.IsVisible == true)
            {
                this.result_statistic_window.Show();
            }
            this.statistic_handler(ToolType.interval_statistics, graphic_behavior.move);
        }

        /// <summary>
        /// Keeps selected_series in step with the selection rectangle: an empty rect takes it out
        /// of the list, and any other rect makes sure it is present and plots the rect.
        /// </summary>
        public void plot_series(Rect rect)
        {
            if (rect.IsEmpty)
            {
                if (graphicsList.IndexOf(this.selected_series) != -1)
                {
                    this.graphicsList.Remove(this.selected_series);
                }
                return;
            }
            if (graphicsList.IndexOf(this.selected_series) == -1)
            {
                // Index 0 is drawn first, so the series sits beneath every other graphic.
                this.graphicsList.Insert(0, this.selected_series);
            }
            this.selected_series.plot(new selected_ractange_data(rect));
        }

        /// <summary>
        /// Replaces any existing statistics rectangle with a new one for rect, so the list holds at
        /// most one.
        /// </summary>
        public void add_statistic_graphi(Rect rect)
        {
            foreach (Visual visual in this.graphicsList)
            {
                if (visual is GriaphicsStatisticRectangle)
                {
                    this.graphicsList.Remove(visual);
                    break;
                }
            }
            // Going through the Tool setter applies the statistics tool and its cursor before the
            // graphic is added. Switching back to Pointer afterwards leaves the canvas ready for
            // selection.
            this.Tool = ToolType.interval_statistics;
            this.GetToolByType(ToolType.interval_statistics).Add_Griphics(this, new ranctangle_drawing_data(rect));
            this.Tool = ToolType.Pointer;
        }
		
        /// <summary>
        /// Draws every graphic without selection marks.
        /// </summary>
        public void Draw(DrawingContext drawingContext)
		{
			Draw(drawingContext, false);
		}

		/// <summary>
		/// Renders the list into an external DrawingContext. When withSelection is false, each
		/// object's IsSelected is cleared just for its own Draw call and then restored, so
		/// selection handles are left out of the output.
		/// </summary>
		public void Draw(DrawingContext drawingContext, bool withSelection)
		{
			bool isSelected = false;
			foreach (GraphicsBase drawObject in graphicsList)
			{
				if (!withSelection)
				{
					isSelected = drawObject.IsSelected;
					drawObject.IsSelected = false;
				}

				drawObject.Draw(drawingContext);

				if (!withSelection)
				{
					drawObject.IsSelected = isSelected;
				}
			}
		}

        /// <summary>
        /// Removes graphics in one of two modes. With stay_statistic, statistics rectangles and
        /// warn lines are kept, and position lines too when IsUserDeleteAll is true. Otherwise the
        /// selection rectangle, selected_series and warn lines are kept (position lines again only
        /// when IsUserDeleteAll is true), and removing a statistics rectangle also hides its window
        /// and notifies statistic_handler.
        /// </summary>
        public void only_clear(bool IsUserDeleteAll)
        {
            List<Visual> trash = new List<Visual>();
            if (this.stay_statistic == true)
            {
                foreach (Visual visual in this.graphicsList)
                {
                    if (!(visual is GriaphicsStatisticRectangle) && !(IsUserDeleteAll && (visual is GraphicsPositionLine)) && !(visual is GraphicsWarnLine))
                    {
                        trash.Add(visual);
                    }
                }
                // Items are collected first and removed in a second pass, so the collection is not
                // changed while it is being enumerated.
                foreach (Visual visual in trash)
                {
                    this.graphicsList.Remove(visual);
                }

                trash.Clear();
            }
            else
            {
                foreach (Visual visual in this.graphicsList)
                {
                    // Everything not kept is removed, including any GriaphicsStatisticRectangle,
                    // which then gets the window and handler treatment below.
                    if (!(visual is GraphicsSelectionRectangle || visual is selected_ractange_series || (IsUserDeleteAll && (visual is GraphicsPositionLine)) || (visual is GraphicsWarnLine)))
                    {
                        trash.Add(visual);
                        if (visual is GriaphicsStatisticRectangle)
                        {
                            if (this.result_statistic_window != null && this.result_statistic_window.IsVisible == true
                                && drawline_instance.get_instance().IsUserOpenStatisticRectangle == false)
                            {
                                this.result_statistic_window.Hide();
                            }

                            if (this.statistic_handler != null)
                            {
                                this.statistic_handler(ToolType.interval_statistics, graphic_behavior.remove);
                            }

                        }
                    }
                }

                foreach (Visual visual in trash)
                {
                    this.graphicsList.Remove(visual);
                }
                trash.Clear();
            }
        }

        /// <summary>
        /// Builds, but does not show, a non-resizable result window owned by this canvas's parent
        /// window, placed manually and sized to its content.
        /// </summary>
        public void create_statistic_window()
        {
            this.result_statistic_window = new WeldalioWindow(false, false);
            var owner_window = WeldalioWindow.GetParentWindow(this);

            this.result_statistic_window.Title = "区间统计";
            this.result_statistic_window.ShowInTaskbar = false;
            this.result_statistic_window.Owner = owner_window;
            this.result_statistic_window.ResizeMode = ResizeMode.NoResize;
            this.result_statistic_window.WindowStartupLocation = WindowStartupLocation.Manual;
            this.result_statistic_window.SizeToContent = SizeToContent.WidthAndHeight;
            // Closing the window removes the statistics rectangle and drops the window; the next
            // use needs another create_statistic_window call.
            this.result_statistic_window.Closed += (sender, e) =>
            {
                this.remove_statistic();
                this.result_statistic_window.Content = null;
                this.result_statistic_window = null;
            };
            // Collapses the window's caption bar once it has loaded.
            this.result_statistic_window.Loaded += (sender, e) =>
            {
                ((sender as WeldalioWindow).CaptionBar as FrameworkElement).Visibility = Visibility.Collapsed;
            };
        }

        #endregion Graphics
        /// <summary>
        /// Removes the drawings through only_clear(false). When is_push is false it also resets the
        /// shared drawing state, removes the statistics rectangle and hides the statistics window
        /// of the current candle page.
        /// </summary>
        public void Clear(bool is_push)
		{
            only_clear(false);
            if(!is_push)
            {
                drawline_instance.get_instance().ClearState();
                remove_statistic();
                var cur_page = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();//对某一页K线区间统计还要处理
                if (cur_page != null)
                {
                    if (cur_page.IsVisible && cur_page.result_statistic_window != null && cur_page.result_statistic_window.IsVisible)
                    {
                        cur_page.result_statistic_window.Hide();
                    }
                }                
            }
            // Refreshes the Can* flags after any change to the list.
            UpdateState();
		}
      
        /// <summary>
        /// Packs the color as B in bits 16 to 23, G in bits 8 to 15 and R in bits 0 to 7, the
        /// layout Save writes and Load reads; alpha is dropped. Example: R=255, G=0, B=0 gives 255.
        /// </summary>
        private int color_to_int(System.Windows.Media.Color clr)
        {
            byte R = clr.R;
            byte G = clr.G;
            byte B = clr.B;
            return (B << 16) + (G << 8) + R;
        }

        /// <summary>
        /// Inverse of color_to_int with full opacity; 255 gives R=255, G=0, B=0. Higher bits above
        /// 23 are ignored.
        /// </summary>
        private System.Windows.Media.Color int_to_color(int clr)
        {
            int R = clr & 0xFF;
            int G = (clr >> 8) & 0xFF;
            int B = (clr >> 16) & 0xFF;
            return System.Windows.Media.Color.FromRgb((byte)R, (byte)G, (byte)B);
        }

        /// <summary>
        /// Shifts every GraphicsBase by offset through MoveLineWhenPush and redraws each one at
        /// once.
        /// </summary>
        public void MoveCurrentDrawLine(double offset)
        {
            foreach (Visual visual in this.graphicsList)
            {
                if (visual is GraphicsBase)
                {
                    (visual as GraphicsBase).MoveLineWhenPush(offset);
                    (visual as GraphicsBase).RefreshDrawing();//needed
                }
            }
        }
        #region Input/Output
        //save drawline diff
        public void Save(string fileName)
        {
            // Writes the user's drawings as DrawLineData/DrawLine elements with KeyPoint children.
            // Any exception is caught here and not passed to the caller.
            try
            {
                XmlDocument xmldoc = new XmlDocument();

                // The declaration states GB2312 encoding, and XmlDocument.Save writes the file in
                // that encoding.
                xmldoc.AppendChild(xmldoc.CreateXmlDeclaration("1.0", "GB2312", ""));
                XmlElement xmlroot = xmldoc.CreateElement("DrawLineData");
                xmldoc.AppendChild(xmlroot);

                // SerializationHelper builds the serializable copies of the list; null entries are
                // skipped by the check below.
                SerializationHelper sh = new SerializationHelper(graphicsList);
                foreach (PropertiesGraphicsBase g in sh.Graphics)
                {
                    // Position and warn lines are left out because load_position_line and
                    // LoadWarnLine rebuild them from live data after Load.
                    if(!(g is PropertiesGraphicsPisitionLine || g is PropertiesGraphicsWarnLine) && g!=null)
                    {
                        XmlElement line_root = xmldoc.CreateElement("DrawLine");
                        xmlroot.AppendChild(line_root);
                        // LineType is written first because Load reads attributes in order and
                        // ignores Width and Color until LineType has created the object.
                        line_root.SetAttribute("LineType", g.ID.ToString());
                        line_root.SetAttribute("LineName", g.name);
                        line_root.SetAttribute("Width", g.lineWidth.ToString());
                        // The color is stored as the packed integer from color_to_int.
                        line_root.SetAttribute("Color", this.color_to_int(g.objectColor).ToString());
                        line_root.SetAttribute("Show", "1");
                        if (g is PropertiesGraphicsText)
                        {
                            line_root.SetAttribute("TextContent", (g as PropertiesGraphicsText).Text);
                        }
                        // One KeyPoint per anchor, holding time, price and open price; the
                        // YDataType, Active and XTime attributes are fixed values.
                        foreach (struct_time_price p in g.list_time_with_price)
                        {
                            XmlElement keypoint = xmldoc.CreateElement("KeyPoint");
                            line_root.AppendChild(keypoint);
                            keypoint.SetAttribute("XData", p.time.ToString());
                            keypoint.SetAttribute("YDataType", "20480");
                            keypoint.SetAttribute("YData", p.price.ToString());
                            keypoint.SetAttribute("Active", "1");
                            keypoint.SetAttribute("OpenPrice", p.open_price.ToString());
                            keypoint.SetAttribute("XTime", "0");
                        }
                        // Every line gets the same fixed DWIDColor and DWIDFont values.
                        XmlElement dwidcolor = xmldoc.CreateElement("DWIDColor");
                        line_root.AppendChild(dwidcolor);
                        dwidcolor.SetAttribute("Value", "30080");
                        XmlElement dwidfont = xmldoc.CreateElement("DWIDFont");
                        line_root.AppendChild(dwidfont);
                        dwidfont.SetAttribute("Value", "30209");
                    }                    
                }

                xmldoc.Save(fileName);
            }
            catch (Exception)
            {

            }
        }


        //load diff
        public void Load(string fileName)
        {
            // Rebuilds the graphics from a file written by Save. Any failure while parsing returns
            // before anything is cleared, so the current drawings stay. IO, invalid-operation and
            // null-argument errors from the rest are rethrown as DrawingCanvasException.
            try
            {
                SerializationHelper sh = new SerializationHelper();
                XmlDocument doc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external resources such as DTDs
                // referenced by the file.
                doc.XmlResolver = null;
                try
                {
                    doc.Load(fileName);
                    // If the file has no DrawLineData root, root is null and the next line throws
                    // inside the inner try, which returns.
                    var root = doc.SelectSingleNode("DrawLineData");
                    XmlNodeList nodes = root.ChildNodes;

                    // One slot per child node; nodes with an unknown LineType leave null slots,
                    // which the rebuild loop skips.
                    sh.Graphics = new PropertiesGraphicsBase[nodes.Count];

                    int index = 0;
                    foreach (XmlNode node in nodes)
                    {
                        XmlAttributeCollection attributes = node.Attributes;
                        PropertiesGraphicsBase pro = null;
                        // Attributes are handled in document order, and Width and Color only apply
                        // once LineType has produced an object.
                        foreach (XmlAttribute attribute in attributes)
                        {
                            string name = attribute.Name;
                            if(name == "LineType")
                            {
                                int i = System.Convert.ToInt32(attribute.Value);
                                pro = this.create_PropertiesGraphics_object_by_id(i);
                                if(pro!=null)
                                {
                                    pro.ID = i;
                                    // The dictionary holds the same ids as the factory switch, so
                                    // this lookup finds an entry whenever the factory returned an
                                    // object.
                                    pro.name = dic_id_to_name[i];
                                }
                            }
                            else if(name == "Width" && pro != null)
                            {
                                // Width is parsed as an integer, so a value that is not an integer
                                // throws and the whole load is abandoned.
                                pro.lineWidth = System.Convert.ToInt32(attribute.Value);
                            }
                            else if (name == "Color" && pro != null)
                            {
                                pro.objectColor = this.int_to_color(System.Convert.ToInt32(attribute.Value));
                            }
                            else if (name == "TextContent")
                            {
                                // TextContent only applies to text graphics; for a null or
                                // non-text object the attribute is ignored.
                                if(pro is PropertiesGraphicsText)
                                {
                                    (pro as PropertiesGraphicsText).Text = attribute.Value;
                                }
                            }

                        }
                        if(pro!=null)
                        {
                            List<struct_time_price> li = new List<struct_time_price>();
                            // Only child elements named KeyPoint become anchors; attributes other
                            // than XData, YData and OpenPrice are ignored, and missing ones keep
                            // their default values.
                            foreach (XmlNode xn in node.ChildNodes)
                            {
                                string name = xn.Name;
                                if(name == "KeyPoint")
                                {
                                    XmlAttributeCollection attributes1 = xn.Attributes;
                                    struct_time_price time_price = new struct_time_price();
                                    foreach (XmlAttribute attribute in attributes1)
                                    {
                                        string name1 = attribute.Name;
                                        if(name1 == "XData")
                                        {
                                            time_price.time = System.Convert.ToInt64(attribute.Value);
                                        }
                                        else if(name1 == "YData")
                                        {
                                            time_price.price = System.Convert.ToDouble(attribute.Value);
                                        }
                                        else if (name1 == "OpenPrice")
                                        {
                                            time_price.open_price = System.Convert.ToDouble(attribute.Value);
                                        }
                                    }
                                    li.Add(time_price);
                                }
                            }
                            pro.list_time_with_price = li;
                            // Successfully parsed graphics fill the array from the front, in file
                            // order.
                            sh.Graphics[index++] = pro;
                        }
                        
                    }
                }
                catch (Exception)
                {
                    // Parsing errors of any kind end the load quietly.
                    return;
                }

                if (sh.Graphics == null)
                    return;

                // The old drawings are cleared only after the whole file has parsed, keeping warn
                // lines and the selection items as only_clear allows.
                this.only_clear(false);

                foreach (PropertiesGraphicsBase g in sh.Graphics)
                {
                    if (g == null)
                        continue;
                    GraphicsBase base_g = g.CreateGraphics();
                    // The loaded anchors are also kept as last_list_time_with_price on the live
                    // graphic.
                    base_g.last_list_time_with_price = g.list_time_with_price;
                    graphicsList.Add(base_g);
                }
                // Rebuilds the position line from trading data, then the warn lines if price
                // warnings are enabled.
                this.load_position_line();
                if(Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.EnablePriceWarn, false))
                {
                    this.LoadWarnLine();
                }
                // The clip needs the canvas's actual size, so it is applied after all graphics are
                // added.
                RefreshClip();
                UpdateState();
            }
            catch (IOException err)
            {
                // IO errors and the two exception types below are wrapped with their original
                // message and inner exception.
                throw new DrawingCanvasException(err.Message, err);
            }
            catch (InvalidOperationException err)
            {
                throw new DrawingCanvasException(err.Message, err);
            }
            catch (ArgumentNullException err)
            {
                throw new DrawingCanvasException(err.Message, err);
            }
		}

        /// <summary>
        /// Maps LineType ids to the display names set on objects during Load; it has the same keys
        /// as create_PropertiesGraphics_object_by_id.
        /// </summary>
        private Dictionary<int, string> dic_id_to_name = new Dictionary<int, string>()
        {
            {16 ,"线段"},
            {49 ,"直线"},
            {48 ,"射线"},
            {62 ,"箭头线段"},
            {70 ,"圆"},
            {20 ,"矩形"},
            {54 ,"水平线"},
            {55 ,"垂直线"},
            {36 ,"平行线"},
            {26 ,"等周期线"},
            {58 ,"三浪线"},
            {57 ,"五浪线"},
            {56 ,"八浪线"},
            {98 ,"撑压分析线"},
            {99 ,"黄金分割线"},
            {23 ,"水平黄金分割"},
            {27 ,"斐波那契周期线"},
            {82 ,"江恩角度线"},
            {88 ,"幅度尺"},
            {79 ,"时间尺"},
            {89 ,"波浪尺"},
            {47 ,"通道线"},
            {81 ,"速阻线"},
            {67 ,"文字注释"},
        };

        /// <summary>
        /// 加载持仓线
        /// </summary>
        public void load_position_line()
        {
            // Adds a position line only when the user setting for the current view (candle page or
            // trend) reads exactly "true". On the candle page, a right status other than Normal or
            // Opened stops it earlier.
            string confirm = "";
            if(drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                int candle_id = drawline_instance.get_instance()._Widget.candle_group_id;
                candle_info cur_candle = candle_instance.get_instance().get_candle_info(candle_id);
                // The right check applies only while the candle page canvas is visible.
                if(cur_candle.right_opt.Status!= Weldalio.Core.RightStatus.Normal && cur_candle.right_opt.Status != Weldalio.Core.RightStatus.Opened){ return; }
                confirm = Weldalio.Sdk.personal_center.instance.GetValue("function_set/information/show_position_line_candle");
            }
            else
            {
                confirm = Weldalio.Sdk.personal_center.instance.GetValue("function_set/information/show_position_line_trend");
            }
            if (confirm != "true")
                return;
            // The default NaN pair is replaced by TryGetValue; when the security code has no entry
            // nothing is drawn.
            KeyValuePair<double, double> kv = new KeyValuePair<double, double>(double.NaN, double.NaN);
            if (Weldalio.Sdk.trader_instance.instance.m_dic_position.TryGetValue(drawline_instance.get_instance().get_cur_security().Code.ToString(), out kv))
            {
                PropertiesGraphicsPisitionLine lp = new PropertiesGraphicsPisitionLine();
                // The pair's key and value become the two anchors of the line, each with time and
                // open price 0.
                lp.list_time_with_price.Add(new struct_time_price(0, kv.Key, 0));
                lp.list_time_with_price.Add(new struct_time_price(0, kv.Value, 0));

                this.graphicsList.Add(lp.CreateGraphics());
            }
        }
        /// <summary>
        /// Rebuilds warn lines for the current security from scratch: old lines and popups are
        /// removed, and lines are added for the alerts that pass the filter below. It returns early
        /// while the canvas is hidden or when price warnings are disabled.
        /// </summary>
        public void LoadWarnLine()
        {
            if(this.IsVisible == false) { return; }
            if (!Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.EnablePriceWarn, false))
            {
                return;
            }
            // Old warn lines are collected first and removed afterwards so the list is not changed
            // during enumeration.
            List<Visual> trash = new List<Visual>();

            //清除之前的警示线
            foreach (Visual visual in this.graphicsList)
            {
                if (visual is GraphicsWarnLine)
                {
                    trash.Add(visual);
                }
            }

            foreach (Visual visual in trash)
            {
                this.graphicsList.Remove(visual);
            }
            trash.Clear();

            // Popups are cleared even when no new lines follow.
            drawline_instance.get_instance()._Widget.ClearWarnPop();

            List<WarnData> lstWarnData = new List<WarnData>();//警示数据集合
            //获取符合条件的数据
            Security cur_security = drawline_instance.get_instance().get_cur_security();
            // With no usable security the old lines are already gone and nothing new is added.
            if (Security.IsNullOrBad(cur_security)) { return; }
            foreach (WarnData warnData in Weldalio.Sdk.StockWarn.WarnController.Instance.AddWarnDataList)
            {
                if (warnData.Security.Equals(cur_security))
                {
                    if (warnData.warnType == WarnType.GJSZ || warnData.warnType == WarnType.GJXD)
                    {
                        // Only PriceUp and PriceDown alerts for the current security are shown.
                        // Of those, only enabled alerts that are not warning get a line.
                        if (warnData.WarnStatus == WarnStatus.Open && !GetIsWarning(warnData))
                        {
                            lstWarnData.Add(warnData);
                        }
                    }
                }
            }

            var cur_chart = drawline_instance.get_instance().get_cur_main_chart();

            // When warn lines are hidden by the shared setting, no lines are added; the chart's
            // tip is shown instead if at least one alert would have had a line.
            if (Weldalio.Common.DrawLineTools_instance.instance.HideWarningLine)
            {

                if (cur_chart != null)
                {
                    cur_chart.WarnLineTip.Visibility = (lstWarnData.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                }
                return;
            }
            else
            {
                if (cur_chart != null)
                {
                    // With lines shown, the tip is always collapsed.
                    cur_chart.WarnLineTip.Visibility = Visibility.Collapsed;
                }
            }

            //添加新的警示线
            foreach (WarnData warnData in lstWarnData)
            {
                // Each qualifying alert gets its own line built from its WarnData;
                // HandleCloseWarnLine later finds it by that same object.
                PropertiesGraphicsWarnLine warnLine = new PropertiesGraphicsWarnLine(warnData);
                this.graphicsList.Add(warnLine.CreateGraphics());
            }
        }

        /// <summary>
        /// An alert counts as warning while an unread result of the warn controller matches it on
        /// code, market, result type and comment.
        /// </summary>
        private static bool GetIsWarning(WarnData warnData)
        {
            // Any over the whole result list: a match needs IsBold, the same code and market, the
            // result type mapped from the alert's type, and the same comment.
            return Weldalio.Sdk.StockWarn.WarnController.Instance.WarnResultDataList.Any(result => result.IsBold
                && result.StockCode == warnData.Security.Code.ToString() && result.Stockmarket == warnData.Security.Market.ToString()
                && result.ResultType == Weldalio.Sdk.StockWarn.WarnConstants.WarnResultMap[warnData.warnType] && result.Comment == warnData.comment);
        }

        /// <summary>
        /// Handles a triggered alert by removing lines for alerts that are now warning or no longer
        /// open. It ignores events while the canvas is hidden, when price warnings are off, for
        /// another security, or of image type PriceWarn. It never adds lines.
        /// </summary>
        private void HandleCloseWarnLine(AlertEventArgs e)
        {
            if (this.IsVisible == false) { return; }
            if (!Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.EnablePriceWarn, false))
            {
                return;
            }
            Security cur_security = drawline_instance.get_instance().get_cur_security();
            if (Security.IsNullOrBad(cur_security)) { return; }
            if (!cur_security.Equals(e.Security)) { return; }
            if (e.Type == Weldalio.Context.Misc.ImageType.PriceWarn) { return; }

            //开始判断价格警戒线类型警示信息

            //删除已结束的价格警戒线
            foreach (WarnData warnData in Weldalio.Sdk.StockWarn.WarnController.Instance.AddWarnDataList)
            {
                // The same security and type filter as LoadWarnLine, with the status test
                // reversed.
                if (warnData.Security.Equals(cur_security))
                {
                    if (warnData.warnType == WarnType.GJSZ || warnData.warnType == WarnType.GJXD)
                    {
                        // An alert that is warning or no longer enabled loses its line and its popup.
                        if (warnData.WarnStatus != WarnStatus.Open || GetIsWarning(warnData))
                        {
                            // Scans all warn lines for the one whose _warnData is this very alert
                            // object; if more than one matches, the last one found wins.
                            GraphicsWarnLine closeWarnLine = null;
                            foreach (Visual visual in this.graphicsList)
                            {
                                if (visual is GraphicsWarnLine)
                                {
                                    GraphicsWarnLine graphicLine = visual as GraphicsWarnLine;
                                    if (graphicLine._warnData == warnData)
                                    {
                                        closeWarnLine = graphicLine;
                                    }
                                }
                            }

                            // Only an existing line is removed, together with the widget popup for
                            // that alert.
                            if (closeWarnLine != null)
                            {
                                this.graphicsList.Remove(closeWarnLine);
                                drawline_instance.get_instance()._Widget.DelWarnPop(warnData);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The selection commands below run a HelperFunctions operation on this canvas, then
        /// refresh the Can* flags.
        /// </summary>
        public void SelectAll()
		{
			HelperFunctions.SelectAll(this);
			UpdateState();
		}

		public void UnselectAll()
		{
			HelperFunctions.UnselectAll(this);
			UpdateState();
		}

        /// <summary>
        /// Deletes one given graphic, or the current selection when the argument is null or a
        /// position line. Either way it refreshes the flags and asks the widget to save drawings to
        /// XML, then returns the helper's result.
        /// </summary>
        public bool Delete(GraphicsBase graphics=null)
        {
            bool ret = false;
            if(graphics!=null && !(graphics is GraphicsPositionLine))//指定删除
            {
                ret = HelperFunctions.DeleteGraphics(this, graphics);
            }
            else
            {
                ret = HelperFunctions.DeleteSelection(this);
            }
            
			UpdateState();
            // Saving happens after every call, even when nothing was deleted.
            drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
            return ret;
        }

		/// <summary>
		/// Deletes through HelperFunctions with IsUserDeleteAll passed on, saves through the
		/// widget, then refreshes the flags.
		/// </summary>
		public void DeleteAll(bool IsUserDeleteAll)//恢复默认click调用IsUserDeleteAll为true
		{
			HelperFunctions.DeleteAll(this, IsUserDeleteAll);
            drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
			UpdateState();
		}

		public void MoveToFront()
		{
			HelperFunctions.MoveSelectionToFront(this);
			UpdateState();
		}

		public void MoveToBack()
		{
			HelperFunctions.MoveSelectionToBack(this);
			UpdateState();
		}

		/// <summary>
		/// Applies the current property values to the selection through HelperFunctions.
		/// </summary>
		public void SetProperties()
		{
			HelperFunctions.ApplyProperties(this);
			UpdateState();
		}
        #endregion Command Methods

        #region Helper Methods/Properties

        /// <summary>
        /// Clips each GraphicsBase to the canvas's current ActualWidth and ActualHeight, so
        /// drawings that extend past the canvas are cut off; before layout both are 0 and
        /// everything is clipped away.
        /// </summary>
        public void RefreshClip()
        {
            for (int index = 0; index < graphicsList.Count;index++ )
            {
                if(graphicsList[index]!=null && graphicsList[index] is GraphicsBase)
                {
                    (graphicsList[index] as GraphicsBase).Clip = new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                }
            }
        }

        /// <summary>
        /// Removes the clip again; the foreach casts every item to GraphicsBase.
        /// </summary>
        public void RemoveClip()
        {
            foreach (GraphicsBase g in graphicsList)
            {
                g.Clip = null;
            }
        }

		/// <summary>
		/// Undo and Redo only refresh the Can* flags.
		/// </summary>
		public void Undo()
		{
			UpdateState();
		}

		public void Redo()
		{
			UpdateState();
		}

		/// <summary>
		/// Returns the item at index as a GraphicsBase, or null when the index is out of range or
		/// the item is another kind of Visual.
		/// </summary>
		internal GraphicsBase this[int index]
		{
			get
			{
				if (index >= 0 && index < this.Count)
				{
					return graphicsList[index] as GraphicsBase;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Counts every item in the list, including series and selection rectangles, not just user
		/// drawings.
		/// </summary>
		internal int Count
		{
			get { return graphicsList.Count; }
		}

		/// <summary>
		/// Counts the selected GraphicsBase items.
		/// </summary>
		internal int SelectionCount
		{
			get
			{
				int count = 0;
				foreach (Visual v in graphicsList)
				{
					if (v is GraphicsBase && (v as GraphicsBase).IsSelected)
					{
						++count;
					}
				}
				return count;
			}
		}
        /// <summary>
        /// Gives assembly code, such as HelperFunctions, direct access to the list.
        /// </summary>
        internal VisualCollection GraphicsList
        {
            get { return this.graphicsList; }
        }

		/// <summary>
		/// Yields the selected GraphicsBase items lazily, so the list is read as the caller
		/// enumerates.
		/// </summary>
		internal IEnumerable<GraphicsBase> Selection
		{
			get
			{
				foreach (Visual visual in graphicsList)
				{
					if (visual != null && visual is GraphicsBase)
					{
						if ((visual as GraphicsBase).IsSelected)
						{
							GraphicsBase g = visual as GraphicsBase;
							yield return g;
						}
					}
				}
			}
		}

        #endregion Helper Methods/Properties

        #region Protected Members

        /// <summary>
        /// One child per list item, plus one more while the text tool exists and has an open text
        /// box.
        /// </summary>
        protected override int VisualChildrenCount
		{
			get
            {

                int count = graphicsList.Count;

                // toolTextAndNoCreate is checked first, so counting children never creates the
                // text tool.
                if (this.toolTextAndNoCreate != null && toolText.TextBox != null)
                {
                    count++;
                }
                return count;
            }
		}

		/// <summary>
		/// Indexes past the list map to the text box, matching the extra slot counted in
		/// VisualChildrenCount; any other out-of-range index throws.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			if (index < 0 || index >= graphicsList.Count)
			{
                if(this.toolTextAndNoCreate != null && index == this.graphicsList.Count)
                {
                    return toolText.TextBox;
                }
                else
				throw new ArgumentOutOfRangeException("index");
			}

			return graphicsList[index];
		}

        #endregion Protected Members
   

        /// <summary>
        /// 事件处理程序
        /// </summary>

        #region event handlers

        public bool DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
		{
            // Returns false in every case. With no tool for the current type the input is ignored.
            if (GetToolByType(Tool) == null)
                return false;
            //右键按下放开继续画线工具
            if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish &&
                e.ChangedButton == MouseButton.Right)
            {
                // In continue-drawing mode a right button press ends drawing: it goes back to the
                // pointer, restores the default cursor and releases the mouse capture.
                this.Tool = ToolType.Pointer;
                this.Cursor = HelperFunctions.DefaultCursor;
                ReleaseMouseCapture();
                return false;
            }
            /////////////////////////

            Focus();

            // The second press of a double click is not passed to the tool, but the flags are
            // still refreshed.
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)//鼠标左右按键才可以画线
			{
                //双击改写屏幕信息的时候，不能接收任何操作
                if(e.ClickCount != 2)
                    GetToolByType(Tool).OnMouseDown(this, e);

                UpdateState();
			}
            return false;
		}

        
        /// <summary>
        /// Opens the text editor for a double-clicked text graphic, then refreshes the flags.
        /// </summary>
        public void DrawingCanvas_text_double_click(MouseButtonEventArgs e)
        {
            HandleDoubleClick(e);
            UpdateState();
        }

        //获取框选矩形，移动缩放线段用
        public Rect get_pointer_rect()
        {
            // Called only for its effect of making sure the pointer tool exists; the result is
            // discarded.
            this.GetToolByType(ToolType.Pointer);
            if (this.Count > 0)
            {
                // The selection rectangle is looked for only as the last item; when it is not
                // there, the result is new Rect(), which has zero size at 0,0 and is not
                // Rect.Empty.
                GraphicsSelectionRectangle selection_rect = this[this.Count-1] as GraphicsSelectionRectangle;
                if(selection_rect != null)
                {
                    return selection_rect.Rectangle;
                }

            }
            return new Rect();

        }

        /// <summary>
        /// Returns the bounds of the first selected statistics rectangle, or Rect.Empty when none
        /// is selected, unlike get_pointer_rect's zero-size rect.
        /// </summary>
        public Rect get_statistic_rect()
        {
            foreach (Visual visual in this.graphicsList)
            {
                if (visual is GriaphicsStatisticRectangle)
                {
                    GriaphicsStatisticRectangle rect = visual as GriaphicsStatisticRectangle;
                    if (rect.IsSelected)
                    {
                        return rect.Ranctange;
                    }
                }
            }
            return Rect.Empty;
        }
		public void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
		{
            if (GetToolByType(Tool) == null)
                return;
            //不允许鼠标画线超出k线图区域
            System.Windows.Point point = e.GetPosition(this);
            // Moves outside the main chart's plot area are dropped before the tool sees them,
            // which keeps drawing inside the chart.
            if (!(drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area.Contains(point)))
            {
                return;
            }

            GetToolByType(Tool).OnMouseMove(this, e);
			UpdateState();
		}

		public void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
		{
            if (GetToolByType(Tool) == null)
                return;
            //左右按键才可以画线
            if(e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
            {
                // Left or right release reaches the tool when the shared drawing state is
                // off_drawline, or when the current tool is in list_type and the state is
                // add_drawline.
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.off_drawline || (is_special_line(Tool) && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline))
                {
                    GetToolByType(Tool).OnMouseUp(this, e);
                    UpdateState();
                }
            }            
		}

        /// <summary>
        /// Right button presses reach the tool only while the shared drawing state is off_drawline.
        /// </summary>
        public void DrawingCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GetToolByType(Tool) == null)
                return;
            if (e.ChangedButton == MouseButton.Right&& DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.off_drawline)
            {
                GetToolByType(Tool).OnMouseRightDown(this, e);
                UpdateState();
            }
        }
        /// <summary>
        /// Checks the current Tool property against list_type; true for the three types listed in
        /// the constructor.
        /// </summary>
        private bool is_special_line(ToolType tool)
        {
            foreach (ToolType type in list_type)
            {
                if(this.Tool == type)
                { return true; }
            }
            return false;
        }

		private void DrawingCanvas_Loaded(object sender, RoutedEventArgs e)
		{
            // Focus cannot be put on the DrawingCanvas control by default
            Focusable = true;
		}

		/// <summary>
		/// If the canvas still holds the capture when this event fires, the current operation is
		/// cancelled.
		/// </summary>
		public void DrawingCanvas_LostMouseCapture(object sender, MouseEventArgs e)
		{
			if (IsMouseCaptured)
			{
				CancelCurrentOperation();
                UpdateState();
			}
		}

		/// <summary>
		/// Returns true only when Delete was pressed and Delete() reported success.
		/// </summary>
		public bool DrawingCanvas_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete && Delete())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rolls back an unfinished gesture. With the pointer, a selection rectangle at the end of
		/// the list is removed; with another tool in range, the last graphic, the one being drawn,
		/// is removed. Then it returns to the pointer, releases capture and restores the cursor.
		/// </summary>
		private void CancelCurrentOperation()
		{
			if ((Tool == ToolType.Pointer))
			{
				if (graphicsList.Count > 0 && graphicsList[graphicsList.Count - 1] is GraphicsSelectionRectangle)
				{
					graphicsList.RemoveAt(graphicsList.Count - 1);
				}
			}
			else if ((int)Tool > (int)(ToolType.Pointer) && (int)Tool < 30 && graphicsList.Count > 0)
			{
				// Assumes the graphic in progress is the last item in the list.
				graphicsList.RemoveAt(graphicsList.Count - 1);
			}

			Tool = ToolType.Pointer;
			ReleaseMouseCapture();
			Cursor = HelperFunctions.DefaultCursor;
		}
		
		/// <summary>
		/// Closes the in-place editor and commits its text to graphicsText, whose size is taken
		/// from the text box. Blank text removes the graphic, and changed text is saved through the
		/// widget.
		/// </summary>
		internal void HideTextbox(GraphicsText graphicsText)
		{
			if (toolText.TextBox == null)
				return;

			graphicsText.IsSelected = true;

			// Text made only of whitespace counts as empty.
			if (toolText.TextBox.Text.Trim().Length == 0)
			{
				graphicsList.Remove(graphicsText);
			}
			else
			{
                
                // A non-empty OldText means an existing text is being edited; it is updated only
                // when the trimmed text differs from it.
                if (!string.IsNullOrEmpty(toolText.OldText))
				{
                    if (toolText.TextBox.Text.Trim() != toolText.OldText)
                    {//对对应的文本框进行修改
                        graphicsText.Text = toolText.TextBox.Text.Trim();
                        graphicsText.Right = graphicsText.Left + toolText.TextBox.ActualWidth;
                        graphicsText.Bottom = graphicsText.Top + toolText.TextBox.ActualHeight;
                        graphicsText.UpdateRectangle();
                    }
				}
				else
                {
                    // New text is built line by line from the text box instead of read from Text.
                    graphicsText.Text = add_text_with_return();
					graphicsText.Right = graphicsText.Left + toolText.TextBox.ActualWidth;
					graphicsText.Bottom = graphicsText.Top + toolText.TextBox.ActualHeight;
					graphicsText.UpdateRectangle();
				}
                // Saving happens only when the text is kept, not when the graphic is removed.
                drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
            }

			// The text box is detached and its reference cleared, which drops the extra visual
			// child.
			Children.Remove(toolText.TextBox);
			toolText.TextBox = null;

			Focus();
		}

        /// <summary>
        /// Joins the text box's visual lines, appending "\r\n" after each.
        /// </summary>
        private string add_text_with_return()
        {
            string cur_text = string.Empty;
            // LineCount is -1 while layout is not available, in which case the raw Text is
            // returned.
            if(toolText.TextBox.LineCount <= 0)
            { return toolText.TextBox.Text; }
            for (int i = 0; i < toolText.TextBox.LineCount; ++i)
            {
                string line_text = toolText.TextBox.GetLineText(i);
                line_text += "\r\n";
                cur_text += line_text;
            }
            return cur_text;
        }

        /// <summary>
        /// Opens a text box over the topmost text graphic under the pointer. It does nothing while
        /// a text box is already open and returns false in every case.
        /// </summary>
        private bool HandleDoubleClick(MouseButtonEventArgs e)
        {
            if (toolTextAndDoubleClick.TextBox != null)
                return false;

            System.Windows.Point point = e.GetPosition(this);
            // Walks the list from the end, so the text drawn on top is hit first.
            for (int i = graphicsList.Count - 1; i >= 0; --i)
            {
                GraphicsText gt = graphicsList[i] as GraphicsText;
                if (gt != null)
                {
                    if (gt.Contains(point, false))
                    {
                        toolText.CreateTextBox(gt,this);
                        //做计时器防止切换页面中心点抖动
                        this.textbox_focus_timer.Stop();
                        // Blocks focus changes until the timer sets the flag back after 500 ms;
                        // stopping before starting restarts the delay on repeated double clicks.
                        this.is_can_set_focus = false;
                        this.textbox_focus_timer.Start();
                        // Marks the event handled so other handlers skip this double click.
                        e.Handled = true;
                        return false;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Recomputes the command flags from the list: CanSelectAll, CanUnselectAll and
        /// CanDeleteAll follow whether the list holds any item, while CanDelete and both move
        /// commands follow whether any item is selected.
        /// </summary>
        private void UpdateState()
		{
			// hasSelection is true when the list holds any item at all, and hasNoSelection is true
			// when at least one item is selected.
			bool hasSelection = this.Count > 0;
			bool hasNoSelection = this.SelectionCount > 0;

			this.CanSelectAll = hasSelection;
			this.CanUnselectAll = hasSelection;

			this.CanDelete = hasNoSelection;
			this.CanDeleteAll = hasSelection;
			this.CanMoveToFront = hasNoSelection;
			this.CanMoveToBack = hasNoSelection;
			// Whether properties can be applied is decided by HelperFunctions.
			this.CanSetProperties = HelperFunctions.CanApplyProperties(this);
		}

        /// <summary>
        /// Factory for the LineType ids stored in the XML file; each id maps to one properties
        /// class, and the ids match the keys of dic_id_to_name.
        /// </summary>
        private PropertiesGraphicsBase create_PropertiesGraphics_object_by_id(int type_id)
        {
            switch (type_id)
            {
                case 16:return new PropertiesGraphicsLine();
                case 49: return new PropertiesGraphicsSegLine();
                case 48: return new PropertiesGraphicsHalfLine();
                case 62: return new PropertiesGraphicsArrowLine();
                case 70: return new PropertiesGraphicsEllipse();
                case 20: return new PropertiesGraphicsRectangle();
                case 54: return new PropertiesGraphicsHorizonLine();
                case 55: return new PropertiesGraphicsVerticalLine();
                case 36: return new PropertiesGraphicsParallelLine();
                case 26: return new PropertiesGraphicsPeriodLine();
                case 58: return new PropertiesGraphics3LangLine();
                case 57: return new PropertiesGraphics5LangLine(); 
                case 56: return new PropertiesGraphics8LangLine(); 
                case 98: return new PropertiesGraphicsChengYaAnalysis(); 
                case 99: return new PropertiesGraphicsGoldenAnalysis(); 
                case 23: return new PropertiesGraphicsFibonacciLine();
                case 82: return new PropertiesGraphicsGannLine(); 
                case 67: return new PropertiesGraphicsText(); 
                case 27: return new PropertiesGraphicsFibPeriodLine(); 
                case 88: return new PropertiesGraphicsAmplitudeRuler(); 
                case 79: return new PropertiesGraphicsTimeRuler();
                case 89: return new PropertiesGraphicsWaveRuler(); 
                case 47: return new PropertiesGraphicsChannelLine(); 
                case 81: return new PropertiesGraphicsSpeedResistance(); 
            }
            // An unknown id gives null, and Load then skips that node.
            return null;
        }
        #endregion event handlers
    }
}
