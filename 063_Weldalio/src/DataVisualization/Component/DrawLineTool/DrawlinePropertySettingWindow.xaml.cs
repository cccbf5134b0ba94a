/*
 * Provides a single modal window, created once and reused, for editing one drawn chart graphic:
 * its style, its extend and label options, and its anchor points. Each change is applied to the
 * graphic as it is made, and the original values are restored on cancel. SetGraphicsProperty is
 * the entry point. It saves the graphic's current values, then uses the graphic's numeric ID to
 * choose one of five settings panels and which check boxes to show. It builds one
 * KeyPointSettingModel row per anchor point and then blocks in ShowDialog. OK keeps the edits and
 * hides the window, while Cancel, Esc, the close button and most close requests route through
 * CancelSetting, which writes the saved values back and hides the window.
 */
#region reference

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Bratenor;
using Weldalio.Common;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;

#endregion

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
	/// <summary>
	/// drawlinePropertySettingWindow.xaml 的交互逻辑
	/// </summary>
	public partial class DrawlinePropertySettingWindow
	{
		/// <summary>
		/// The one shared instance, built by the static constructor and returned by GetInstance; it
		/// is hidden rather than closed so it can be shown again.
		/// </summary>
		private static DrawlinePropertySettingWindow _drawlinePropertySettingWindow;
		/// <summary>
		/// Stays null while InitProperties runs, so check-box handlers fired by the initial
		/// IsChecked assignments skip their null-guarded bodies; SetGraphicsProperty assigns it
		/// afterwards.
		/// </summary>
		private GraphicsBase _currentGraph;

		/// <summary>
		/// Line style snapshot taken in InitProperties and written back by CancelSetting so Cancel
		/// undoes live edits.
		/// </summary>
		private string _lineBrushKey;
		private double _lineOpacity;
		private double _lineThickness;
		private int _lineDashType;

		/// <summary>
		/// Background snapshot, captured for every graphic regardless of its ID.
		/// </summary>
		private bool _backgroundVisible;
		private string _backgroundBrushKey;
		private double _backgroundOpacity;

		/// <summary>
		/// Text style snapshot; only the text-panel branch of InitProperties fills it, and
		/// CancelSetting restores it only for GraphicsTextBase graphics.
		/// </summary>
		private string _textBrushKey;
		private bool _borderVisible;
		private double _fontSize;
		private string _fontFamilyName;
		private bool _underline;
		private bool _bold;

		private static object _objLock;
		/// <summary>
		/// Copies of the graphic's LineConfigs taken by SaveTempPropertyValue, used by
		/// SetTempPropertyValue to undo multi-line edits.
		/// </summary>
		private List<LinePropertyConfig> _tempLineConfigs = new List<LinePropertyConfig>();
		/// <summary>
		/// Check-box snapshot filled by InitCheckBoxVisibility; the label flag is nullable to match
		/// the graphic's IsShowTextMark.
		/// </summary>
		private bool? _showMark;
		private bool _extrendLine;
		private bool _extrendLeft;
		private bool _extrendRight;
		private bool _extrendUp;
		private bool _extrendDown;
		private bool _showDialogResult;
		private bool _keyPointsSettingTabSelected;
		/// <summary>
		/// Unrounded price, time and distance per anchor point, kept apart from the displayed rows
		/// so CancelSetting can put the exact original points back.
		/// </summary>
		List<KeyPointSettingModel> _keyPointsInitList = new List<KeyPointSettingModel>();
		/// <summary>
		/// Whether the edited style should also apply to new lines; InitProperties reloads it per
		/// graphic ID from NewLinePropertyManger.
		/// </summary>
		private bool _applyNewLineSetting = true;
		/// <summary>
		/// Rows shown in the anchor-point list; the constructor binds KeyPointsCtl to this
		/// instance, and the rows are cleared on OK and on cancel.
		/// </summary>
		private ObservableCollection<KeyPointSettingModel> _keyPointList = new ObservableCollection<KeyPointSettingModel>();

		public bool ShowDialogResult
		{
			get { return _showDialogResult; }
			set { _showDialogResult = value; }
		}

		public bool ApplyNewLineSetting
		{
			get { return _applyNewLineSetting; }
			set { _applyNewLineSetting = value; }
		}

		public ObservableCollection<KeyPointSettingModel> KeyPointList
		{
			get { return _keyPointList; }
			set { _keyPointList = value; }
		}

		/// <summary>
		/// Selecting the anchor-point tab puts the graphic into point-setting mode and reports the
		/// action. Leaving the tab turns that mode off. In either case the chart is redrawn so the
		/// mode change shows.
		/// </summary>
		public bool KeyPointsSettingTabSelected
		{
			get { return _keyPointsSettingTabSelected; }
			set
			{
				_keyPointsSettingTabSelected = value;
				if (value)
				{
					_currentGraph.SettingKeyPoints = true;
					if (_currentGraph != null)
					{
					    BratenorControl.SendActionInPage(28673, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "定位点设置");
					}
				}
				else
				{
					_currentGraph.SettingKeyPoints = false;
				}
				
				_currentGraph.ChartFunction.RefreshDrawing();
			}
		}

		/// <summary>
		/// Merges the drawing-line style dictionary into application resources before creating the
		/// instance, so its styles already exist when InitializeComponent runs in the private
		/// constructor.
		/// </summary>
		static DrawlinePropertySettingWindow()
		{
			_objLock = new object();
			Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
				{
					Source = new Uri("pack://Application:,,,/Weldalio.DataVisualization.Component;component/DrawLineTool/DrawLineResources/DrawlineStylesResource.xaml")
				});
			_drawlinePropertySettingWindow = new DrawlinePropertySettingWindow();
		}

		/// <summary>
		/// Private so the only instance is the static one; Esc and the close button are wired to
		/// CancelSetting, and the window is kept off the taskbar.
		/// </summary>
		private DrawlinePropertySettingWindow()
			: base(false, false)
		{
			InitializeComponent();
			this.EnableEscapeQuit();
			EscCloseWindowEvent += EscCloseWindow_Event;
			Closing += DrawlinePropertySettingWindow_Closing;
			HideMaxAndMinBtn();

			// Binds the list control once to the collection instance; later calls only clear and
			// refill it.
			KeyPointsCtl.ItemsSource = KeyPointList;
			SetShowInTaskbar(false);
		}

		public static DrawlinePropertySettingWindow GetInstance()
		{
			return _drawlinePropertySettingWindow;
		}

		/// <summary>
		/// Attaches the caption close button on load, making it a cancel rather than a plain close.
		/// </summary>
		private void WeldalioWindow_Loaded(object sender, RoutedEventArgs e)
		{
			CloseButton.Click += CloseButton_Click;
		}

		/// <summary>
		/// While the chart has containers, the close is cancelled and turned into CancelSetting,
		/// which restores values and only hides, keeping the shared window usable for the next
		/// ShowDialog.
		/// </summary>
		private void DrawlinePropertySettingWindow_Closing(object sender, CancelEventArgs e)
		{
			if (_currentGraph.ChartFunction.Containers != null)
			{
				e.Cancel = true;
				CancelSetting();
			}
		}

		/// <summary>
		/// Clicking this text resets the graphic to configured defaults.
		/// </summary>
		private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
		{
			DefaultSetting();
		}

		/// <summary>
		/// Marking the preview event handled stops the caption double-click from reaching any
		/// further handlers.
		/// </summary>
		private void CaptionBar_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		private void EscCloseWindow_Event(object sender, EventArgs e)
		{
			CancelSetting();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			CancelSetting();
		}

		/// <summary>
		/// Key-point edits have already been written to the graphic live, so OK only commits each
		/// row's pending time, clears the rows and the saved originals, sets the result and hides,
		/// which ends ShowDialog.
		/// </summary>
		private void OKBtn_Click(object sender, RoutedEventArgs e)
		{
			foreach (var keyPointSetting in KeyPointList)
			{
				keyPointSetting.UpdateTime();
			}
			_keyPointsInitList.Clear();
			KeyPointList.Clear();
			ShowDialogResult = true;
			Hide();
		}

		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			CancelSetting();
		}

		/// <summary>
		/// Each check-box handler below writes one flag straight to the graphic, redraws, and
		/// reports the action with a label; the null check makes them no-ops during InitProperties.
		/// </summary>
		private void ShowMarkCb_Checked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsShowTextMark = true;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选显示标注");
			}
		}

		private void ShowMarkCb_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsShowTextMark = false;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选显示标注");
			}
		}

		private void ExtendLefLineCb_Checked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendLeftLine = true;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向左延伸");
			}
		}

		private void ExtendLefLineCb_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendLeftLine = false;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向左延伸");
			}
		}

		private void ExtendRightLineCb_Checked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendRightLine = true;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向右延伸");
			}
		}

		private void ExtendRightLineCb_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendRightLine = false;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向右延伸");
			}
		}

		private void ExtendUpLineCb_Checked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendUpLine = true;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向上延伸");
			}
		}

		private void ExtendUpLineCb_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendUpLine = false;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向上延伸");
			}
		}

		private void ExtendDownLineCb_Checked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendDownLine = true;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向下延伸");
			}
		}

		private void ExtendDownLineCb_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendDownLine = false;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向下延伸");
			}
		}

		/// <summary>
		/// Unlike the graphic flags, this toggle has no graphic guard and also reports when set
		/// programmatically by InitProperties or DefaultSetting.
		/// </summary>
		private void NewLineSettingCb_Checked(object sender, RoutedEventArgs e)
		{
			ApplyNewLineSetting = true;
			BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线","勾选应用设置");
		}

		private void ExtendLineCb_Checked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendLine = true;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选延长");
			}
		}

		private void ExtendLineCb_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_currentGraph != null)
			{
				_currentGraph.IsExtendLine = false;
				_currentGraph.ChartFunction.RefreshDrawing();
				BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "先取消勾选延长");
			}
		}

		private void NewLineSettingCb_Unchecked(object sender, RoutedEventArgs e)
		{
			ApplyNewLineSetting = false;
			BratenorControl.SendActionInPage(28707, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "取消勾选应用设置");
		}

		/// <summary>
		/// Maps a row number back to a handle number; for rectangle graphics row 2 is handle 5, the
		/// reverse of InitKeyPoints. The redraw happens only when the selection actually changes.
		/// </summary>
		private void KeyPoint_SelectedPointIndexChanged(int index)
		{
			if (_currentGraph is GraphicsRectangleBase)
			{
				if (index == 2)
				{
					index = 5;
				}
			}
			if (_currentGraph.SelectedHandleNumber != index)
			{
				_currentGraph.SelectedHandleNumber = index;
				_currentGraph.ChartFunction.RefreshDrawing();
			}
		}

		/// <summary>
		/// Pushes every row into the graphic's XmlPointData, then lets the graphic rebuild its
		/// points from the chart's candle times; the redraw happens only if that rebuild reports a
		/// change.
		/// </summary>
		private void KeyPoint_KeyPointChanged()
		{
			SetKeyPoints(KeyPointList.ToList());
			List<DateTime> allCandleDateTimes = _currentGraph.ChartFunction.GetAllCandleDateTimes(out var intervalLength, out var periodStartTime, out var timerNum);
			if (_currentGraph.XmlPointToKeyPoint(allCandleDateTimes, intervalLength, periodStartTime,timerNum))
			{
				_currentGraph.ChartFunction.RefreshDrawing();
			}
		}

		/// <summary>
		/// Gaining focus marks the row as focused and commits its time; the time box variant below
		/// only marks focus.
		/// </summary>
		private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var model = (sender as Control).DataContext as KeyPointSettingModel;
			model.PointFocused = true;
			model.UpdateTime();
		}

		private void TimeTbx_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var model = (sender as Control).DataContext as KeyPointSettingModel;
			model.PointFocused = true;
		}

		/// <summary>
		/// Each wheel handler copies the box's current text into the matching time part of the row
		/// model.
		/// </summary>
		private void hourTbx_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			var tbx = sender as NumbiricTextBox;
			var model = tbx.DataContext as KeyPointSettingModel;
			model.Hour = tbx.Text;
		}

		private void minuteTbx_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			var tbx = sender as NumbiricTextBox;
			var model = tbx.DataContext as KeyPointSettingModel;
			model.Minute = tbx.Text;
		}

		private void secondTbx_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			var tbx = sender as NumbiricTextBox;
			var model = tbx.DataContext as KeyPointSettingModel;
			model.Second = tbx.Text;
		}

		/// <summary>
		/// Clicking the background border commits the pending time of every row.
		/// </summary>
		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			foreach (var keyPointSetting in KeyPointList)
			{
				keyPointSetting.UpdateTime();
			}
		}

		/// <summary>
		/// Gives focus to the row flagged InitFocus; the second Keyboard.Focus is queued at
		/// Background priority so it runs after pending dispatcher work such as layout, when the
		/// control can accept keyboard focus.
		/// </summary>
		private void FlightDoubleOnlyTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
		{
			var onlyText = sender as FlightDoubleOnlyTextBoxSpin;
			var model = onlyText.DataContext as KeyPointSettingModel;
			if(model.InitFocus)
			{
				onlyText.Focus();
				Dispatcher.BeginInvoke(DispatcherPriority.Background,
					new Action(() => { Keyboard.Focus(onlyText); }));
			}
		}

		/// <summary>
		/// Captures every restorable value from the graphic and shows the panel matching its ID.
		/// The five case groups here must stay in step with SetDefaultUI. An ID missing from every
		/// group leaves panel visibility and the line snapshot as the previous graphic set them.
		/// </summary>
		private void InitProperties(GraphicsBase graphic)
		{
			title = graphic.Name + "设置";
		    SetTitleContent(title);
			// Cleared so handlers fired by the IsChecked assignments below do not touch the
			// previous or the new graphic.
			_currentGraph = null;

			ApplyNewLineSetting = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphic.ID);
			NewLineSettingCb.IsChecked = ApplyNewLineSetting;
			_backgroundVisible = graphic.BackgroundVisible;
			_backgroundBrushKey = graphic.BackgroundBrushKey;
			_backgroundOpacity = graphic.BackgroundOpacity;

			switch (graphic.ID)
			{
				case 16:
				case 26:
				case 27:
				case 36:
				case 47:
				case 48:
				case 49:
				case 54:
				case 55:
				case 56:
				case 57:
				case 58:
				case 61:
				case 62:
				case 92:
				case 105:
					LineSettingCtl.Visibility = Visibility.Visible;
					GraphSettingCtl.Visibility = Visibility.Collapsed;
					TextSettingCtl.Visibility = Visibility.Collapsed;
					MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
					TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
					_lineBrushKey = graphic.LineBrushKey;
					_lineOpacity = graphic.LineOpacity;
					_lineThickness = graphic.LineThickness;
					_lineDashType = graphic.DashLineType;
					LineSettingCtl.SetProperties(graphic);
					break;

				case 18:
				case 20:
				case 70:
				case 79:
				case 83:
				case 88:
				case 97:
				case 108:
					LineSettingCtl.Visibility = Visibility.Collapsed;
					GraphSettingCtl.Visibility = Visibility.Visible;
					TextSettingCtl.Visibility = Visibility.Collapsed;
					MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
					TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
					_lineBrushKey = graphic.LineBrushKey;
					_lineOpacity = graphic.LineOpacity;
					_lineThickness = graphic.LineThickness;
					_lineDashType = graphic.DashLineType;
					GraphSettingCtl.SetProperties(graphic);
					break;

				case 21:
				case 40:
				case 67:
				case 68:
				case 103:
					LineSettingCtl.Visibility = Visibility.Collapsed;
					GraphSettingCtl.Visibility = Visibility.Collapsed;
					TextSettingCtl.Visibility = Visibility.Visible;
					MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
					TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
					_textBrushKey = graphic.TextFontBrushKey;
					_borderVisible = graphic.BorderVisible;
					_fontSize = graphic.TextFontSize;
					_fontFamilyName = graphic.TextFontFamilyName;
					_underline = graphic.TextUnderline;
					_bold = graphic.TextBold;
					_lineBrushKey = graphic.LineBrushKey;
					_lineOpacity = graphic.LineOpacity;
					_lineThickness = graphic.LineThickness;
					_lineDashType = graphic.DashLineType;
					TextSettingCtl.SetProperties(graphic);
					break;

				case 23:
				case 39:
				case 72:
				case 81:
				case 82:
				case 87:
				case 89:
				case 93:
					LineSettingCtl.Visibility = Visibility.Collapsed;
					GraphSettingCtl.Visibility = Visibility.Collapsed;
					TextSettingCtl.Visibility = Visibility.Collapsed;
					MultiLinesSettingCtl.Visibility = Visibility.Visible;
					TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
					_lineBrushKey = graphic.LineBrushKey;
					_lineOpacity = graphic.LineOpacity;
					_lineThickness = graphic.LineThickness;
					_lineDashType = graphic.DashLineType;
					// Multi-line panels also save per-line configs so cancel can restore them.
					SaveTempPropertyValue(graphic);
					MultiLinesSettingCtl.SetProperties(graphic);
					break;

				case 66:
				case 106:
				case 107:
					LineSettingCtl.Visibility = Visibility.Collapsed;
					GraphSettingCtl.Visibility = Visibility.Collapsed;
					TextSettingCtl.Visibility = Visibility.Collapsed;
					MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
					TwoConfigLineSettingCtl.Visibility = Visibility.Visible;
					_lineBrushKey = graphic.LineBrushKey;
					_lineOpacity = graphic.LineOpacity;
					_lineThickness = graphic.LineThickness;
					_lineDashType = graphic.DashLineType;
					SaveTempPropertyValue(graphic);
					TwoConfigLineSettingCtl.SetProperties(graphic);
					break;

			}

			InitCheckBoxVisibility(graphic);
		}

		/// <summary>
		/// Saves the extend and label flags for cancel, then shows the matching check boxes.
		/// </summary>
		private void InitCheckBoxVisibility(GraphicsBase graphic)
		{
			_showMark = graphic.IsShowTextMark;
			_extrendLine = graphic.IsExtendLine;
			_extrendDown = graphic.IsExtendDownLine;
			_extrendRight = graphic.IsExtendRightLine;
			_extrendUp = graphic.IsExtendUpLine;
			_extrendLeft = graphic.IsExtendLeftLine;
			SetCheckBox(graphic);
		}

		/// <summary>
		/// Builds one editable row per point in XmlPointData, numbered from 1, plus an unrounded
		/// copy in _keyPointsInitList for cancel.
		/// </summary>
		private void InitKeyPoints(GraphicsBase graphic, int selectedNumber)
		{
			_keyPointsInitList.Clear();
			KeyPointList.Clear();

			// Rectangle graphics number handles differently from rows: handle 2 becomes row 3 and
			// handle 5 becomes row 2. The 2 check runs first, so a remapped 3 is not caught by the
			// 5 check.
			if(graphic is GraphicsRectangleBase)
			{
				if (selectedNumber == 2)
				{
					selectedNumber = 3;
				}
				if (selectedNumber == 5)
				{
					selectedNumber = 2;
				}
			}
			int index = 1;
			string digit = graphic.ChartFunction.GetDigit();
			double priceStep = graphic.ChartFunction.GetPriceStep();

			int num;
			// Drops the first character of the digit string and parses the rest as the number of
			// decimals; if parsing fails, num stays 0 and prices round to whole numbers.
			int.TryParse(digit.Remove(0, 1), out num);

			// These starting values are always overwritten, because GetPriceRange must assign both
			// out parameters.
			double highestPrice = 99999;
			double lowestPrice = -999;
			GetPriceRange(graphic, out highestPrice, out lowestPrice);
			List<DateTime> allDateTimes = new List<DateTime>();
			// Every row shares one list of chart times, taken from the candle cache keys or the
			// trend cache.
			if (graphic.ChartFunction.IsCandle())
			{
				allDateTimes = graphic.ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData().Keys.ToList();
			}
			else
			{
				allDateTimes = graphic.ChartFunction.DataProvider.trendDataCollection.GetAllTrendCacheData();
			}
			
			foreach (var keyPointData in graphic.XmlPointData)
			{
				KeyPointSettingModel k = new KeyPointSettingModel(index, keyPointData.RealTime);
				// Cross-period lines show their display time instead of the real time; the cancel
				// copy below always keeps RealTime.
				if(graphic.IsCrossPeriodLine)
				{
					k = new KeyPointSettingModel(index, keyPointData.CurrentDisplayTime);
				}
				k.HighestPrice = highestPrice;
				k.LowestPrice = lowestPrice;
				k.Digit = digit;

				if (index == selectedNumber)
				{
					k.InitFocus = true;
				}

				if (graphic.XmlBasePoint != null)
				{
					k.BasePointDateTime = graphic.XmlBasePoint.RealTime;
					k.Distance = keyPointData.Distance;
				}

				k.AllDateTimes = allDateTimes;

				if (keyPointData.RealTime.Year == 1) // 这里也是判断点是不是刚刚创建未赋值的状态
				{
					k.DateHeight = 0;
				}
				else
				{
					// A point that already has a time shows the date area. The time picker is
					// hidden for periods longer than a day, and seconds appear only for
					// second-based periods.
					k.DateHeight = 32;

					Period period = graphic.ChartFunction.GetPeriod();
					if (period.IsOverDay)
					{
					    k.TimePickerVisibilty = Visibility.Collapsed;
					}
					else
					{
						k.TimePickerVisibilty = Visibility.Visible;
						if (period.IsSecond)
						{
							k.SecondVisibility = Visibility.Visible;
						}
						else
						{
							k.SecondVisibility = Visibility.Collapsed;
						}
					}
				}

				k.PriceStep = priceStep;
				// Displayed price is rounded to the chart's decimals, e.g. 12.3456 with num 2
				// gives "12.35", while the cancel copy keeps the full value.
				k.Price = Math.Round(keyPointData.Price, num).ToString();

				// The price box is hidden for every row of box-line and regression graphics and
				// for row 2 of profit-loss graphics.
				if (graphic is GraphicsNewBoxLine || graphic is GraphicsRegressionTrend)
				{
					k.PriceVisibility = Visibility.Collapsed;
				}
				if (graphic is GraphicsProfitLossbase && index == 2)
				{
					k.PriceVisibility = Visibility.Collapsed;
				}
				KeyPointList.Add(k);
				// Events are attached after the row is filled, so setting its initial properties
				// does not call back into the graphic.
				k.KeyPointChanged += KeyPoint_KeyPointChanged;
				k.SelectedPointIndexChanged += KeyPoint_SelectedPointIndexChanged;

				KeyPointSettingModel k2 = new KeyPointSettingModel(index, keyPointData.RealTime);
				k2.HighestPrice = highestPrice;
				k2.LowestPrice = lowestPrice;
				k2.Digit = digit;
				k2.Price = keyPointData.Price.ToString();
				k2.Distance = keyPointData.Distance;
				_keyPointsInitList.Add(k2);
				index++;
			}

			// A handle number beyond the point count, e.g. 4 for a three-point line, clears the
			// handle selection; -1 never triggers this.
			if (selectedNumber > graphic.XmlPointData.Count)
			{
				graphic.SelectedHandleNumber = -1;
				graphic.ChartFunction.RefreshDrawing();
			}
		}

		/// <summary>
		/// Chooses a price span from the indicator axis, the candle range or the trend axis, then
		/// widens it far beyond the visible range so typed prices are not clamped. Example: high
		/// 110, low 90 gives a span of 20, so the limits become 2110 and -110. The widened limits
		/// are also given to the two-config panel.
		/// </summary>
		private void GetPriceRange(GraphicsBase graphic, out double highPrice, out double lowPrice)
		{
			if (graphic.ChartFunction.IsDeputyChart)
			{
				// On a deputy chart the top of the plot (mouse Y 0) gives the high and the plot's
				// bottom edge gives the low.
				highPrice = graphic.ChartFunction.DataProvider.indicatorCollection.GetYValueByMouseY(0);
				lowPrice = graphic.ChartFunction.DataProvider.indicatorCollection
					.GetYValueByMouseY(graphic.ChartFunction.PlotAreaData().GetPlotArea().Bottom);
			}
			else if (graphic.ChartFunction.IsCandle())
			{
				highPrice = graphic.ChartFunction.DataProvider.candleDataCollection.maxPrice;
				lowPrice = graphic.ChartFunction.DataProvider.candleDataCollection.minPrice;
			}
			else
			{
				// On a trend chart axis ratio 1 is the top price and ratio 0 the bottom.
				highPrice = ((IBaseOuterDataProvider)graphic.ChartFunction.DataProvider.trendDataCollection).GetYAxis().ConvertRatioToPrice(1);
				lowPrice = ((IBaseOuterDataProvider)graphic.ChartFunction.DataProvider.trendDataCollection).GetYAxis().ConvertRatioToPrice(0);
			}
			double changeMount = highPrice - lowPrice;
			highPrice = highPrice + changeMount*100;
			lowPrice = lowPrice - changeMount*10;

			TwoConfigLineSettingCtl.MaxPrice = highPrice;
			TwoConfigLineSettingCtl.MinPrice = lowPrice;
		}

		/// <summary>
		/// Restores every saved value in the same groups InitProperties captured, puts the original
		/// points back, clears both row lists and hides, which ends ShowDialog.
		/// </summary>
		private void CancelSetting()
		{
			// When the graphic uses its object colour, the line colour is left as is.
			if (!_currentGraph.UsingObjectColor)
			{
				_currentGraph.LineBrushKey = _lineBrushKey;
			}
			_currentGraph.LineOpacity = _lineOpacity;
			_currentGraph.LineThickness = _lineThickness;
			_currentGraph.DashLineType = _lineDashType;
			_currentGraph.BackgroundVisible = _backgroundVisible;
			_currentGraph.BackgroundBrushKey = _backgroundBrushKey;
			_currentGraph.BackgroundOpacity = _backgroundOpacity;

			if (_currentGraph is GraphicsTextBase)
			{
				_currentGraph.TextFontBrushKey = _textBrushKey;
				_currentGraph.BorderVisible = _borderVisible;
				_currentGraph.TextFontSize = _fontSize;
				_currentGraph.TextFontFamilyName = _fontFamilyName;
				_currentGraph.TextUnderline = _underline;
				_currentGraph.TextBold = _bold;
			}

			if (_currentGraph is GraphicsMultiScaleLinesBase)
			{
				SetTempPropertyValue();
			}

			_currentGraph.IsShowTextMark = _showMark;
			_currentGraph.IsExtendDownLine = _extrendDown;
			_currentGraph.IsExtendLeftLine = _extrendLeft;
			_currentGraph.IsExtendLine = _extrendLine;
			_currentGraph.IsExtendRightLine = _extrendRight;
			_currentGraph.IsExtendUpLine = _extrendUp;

			// The saved originals replace the points before the graphic rebuilds from chart times,
			// mirroring KeyPoint_KeyPointChanged.
			SetKeyPoints(_keyPointsInitList);
			List<DateTime> allCandleDateTimes = _currentGraph.ChartFunction.GetAllCandleDateTimes(out var intervalLength, out var periodStartTime, out var timerNum);
			if (_currentGraph.XmlPointToKeyPoint(allCandleDateTimes, intervalLength, periodStartTime, timerNum))
			{
				_currentGraph.ChartFunction.RefreshDrawing();
			}

			_keyPointsInitList.Clear();
			KeyPointList.Clear();
			Hide();
		}

		/// <summary>
		/// Copies rows by position into XmlPointData; extra rows beyond the point count are
		/// skipped, and a price text that fails to parse is written as 0.
		/// </summary>
		private void SetKeyPoints(List<KeyPointSettingModel> keyPointSettings)
		{
			int index = 0;
			foreach (var keyPointSetting in keyPointSettings)
			{
				if (_currentGraph.XmlPointData.Count > index)
				{
					double p;
					double.TryParse(keyPointSetting.Price, out p);
					_currentGraph.XmlPointData[index].Price = p;
					_currentGraph.XmlPointData[index].RealTime = keyPointSetting.SelectedDateTime;
					_currentGraph.XmlPointData[index].Distance = keyPointSetting.Distance;
					index++;
				}
			}
		}

		/// <summary>
		/// Copies each line config field by field, so later edits to the graphic's configs do not
		/// change the saved copy.
		/// </summary>
		private void SaveTempPropertyValue(GraphicsBase graphicsMulti)
		{
			_tempLineConfigs.Clear();
			for (int i = 0; i < graphicsMulti.LineConfigs.Count; i++)
			{
				LinePropertyConfig tempConfig = new LinePropertyConfig
					{
						Index = graphicsMulti.LineConfigs[i].Index,
                        Scale = graphicsMulti.LineConfigs[i].Scale,
						Brushkey = graphicsMulti.LineConfigs[i].Brushkey,
						IsChecked = graphicsMulti.LineConfigs[i].IsChecked,
						Opacity = graphicsMulti.LineConfigs[i].Opacity,
						Content = graphicsMulti.LineConfigs[i].Content
					};

				_tempLineConfigs.Add(tempConfig);
			}
		}

		/// <summary>
		/// Matches saved configs by Index rather than position and restores scale, colour, opacity
		/// and checked state; configs with no saved match are left unchanged.
		/// </summary>
		private void SetTempPropertyValue()
		{
			foreach (var configItem in _currentGraph.LineConfigs)
			{
				var targetConfig = _tempLineConfigs.Find(x => x.Index == configItem.Index);
				if (targetConfig != null)
				{
					configItem.Scale = targetConfig.Scale;
					configItem.Brushkey = targetConfig.Brushkey;
					configItem.Opacity = targetConfig.Opacity;
					configItem.IsChecked = targetConfig.IsChecked;
				}
			}
		}

		/// <summary>
		/// Applies defaults to the graphic live; Cancel still restores the snapshot taken when the
		/// window opened. Text graphics get generic text defaults first and then colour overrides
		/// for the first matching subtype, so the order of the type checks decides which overrides
		/// apply.
		/// </summary>
		private void DefaultSetting()
		{
			_currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
			_currentGraph.LineOpacity = DrawlineConfigSetting.DefaultLineOpacity;
			_currentGraph.LineThickness = DrawlineConfigSetting.DefaultLineThickness;
			_currentGraph.DashLineType = DrawlineConfigSetting.DefaultDashLineType;
			_currentGraph.BackgroundVisible = DrawlineConfigSetting.DefaultBackgroundVisible;
			_currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultBackgroundBrushKey;
			_currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultBackgroundOpacity;

			if (_currentGraph is GraphicsTextBase)
			{
				if (_currentGraph is GraphicsCallout)
				{
					_currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultCalloutFontBrushKey;
					_currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultCalloutBackgroundBrushKey;
					_currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultCalloutBackgroundOpacity;
					_currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultCalloutBorderBrushKey;
				}
				else if (_currentGraph is GraphicsText)
				{
					_currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
					_currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultTextBackgroundBrushKey;
					_currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultTextBackgroundOpacity;
					_currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultTextBorderBrushKey;
				}
				else if (_currentGraph is GraphicsArrowMarkUp)
				{
					_currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpFontBrushKey;
					_currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundBrushKey;
					_currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundOpacity;
				}
				else if (_currentGraph is GraphicsArrowMarkDown)
				{
					_currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownFontBrushKey;
					_currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundBrushKey;
					_currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundOpacity;
				}
				else if (_currentGraph is GraphicsArrowMarker)
				{
					_currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkerFontBrushKey;
					_currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkerBackgroundBrushKey;
					_currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkerBackgroundOpacity;
				}

				
				_currentGraph.BorderVisible = DrawlineConfigSetting.DefaultTextBorderVisible;
				_currentGraph.TextFontSize = DrawlineConfigSetting.DefaultTextFontSize;
				_currentGraph.TextFontFamilyName = DrawlineConfigSetting.DefaultTextFamilyName;
				_currentGraph.TextUnderline = DrawlineConfigSetting.DefaultTextUnderline;
				_currentGraph.TextBold = DrawlineConfigSetting.DefaultTextBold;
			}

			if (_currentGraph is GraphicsMultiScaleLinesBase)
			{
				(_currentGraph as GraphicsMultiScaleLinesBase).ResetDefaultValue();
			}

			_currentGraph.IsExtendDownLine = false;
			_currentGraph.IsExtendLeftLine = false;
			_currentGraph.IsExtendLine = false;
			_currentGraph.IsExtendRightLine = false;
			_currentGraph.IsExtendUpLine = false;
			// Defaults clear every extend flag and turn labels on; setting NewLineSettingCb to
			// true fires its Checked handler, which sets ApplyNewLineSetting.
			_currentGraph.IsShowTextMark = true;

			NewLineSettingCb.IsChecked = true;
			_currentGraph.ChartFunction.RefreshDrawing();

			// The panel and check boxes are refreshed from the graphic so the UI shows the
			// defaults just written.
			SetDefaultUI();
			SetCheckBox(_currentGraph);
		}

		/// <summary>
		/// Reloads only the panel that InitProperties made visible; the ID groups must match there.
		/// </summary>
		private void SetDefaultUI()
		{
			switch (_currentGraph.ID)
			{
				case 16:
				case 26:
				case 27:
				case 36:
				case 47:
				case 48:
				case 49:
				case 54:
				case 55:
				case 56:
				case 57:
				case 58:
				case 61:
				case 62:
				case 92:
				case 105:
					LineSettingCtl.SetProperties(_currentGraph);
					break;

				case 18:
				case 20:
				case 70:
				case 79:
				case 83:
				case 88:
				case 97:
				case 108:
					GraphSettingCtl.SetProperties(_currentGraph);
					break;

				case 21:
				case 40:
				case 67:
				case 68:
				case 103:
					TextSettingCtl.SetProperties(_currentGraph);
					break;

				case 23:
				case 39:
				case 72:
				case 81:
				case 82:
				case 87:
				case 89:
				case 93:
					MultiLinesSettingCtl.SetProperties(_currentGraph);
					break;

				case 66:
				case 106:
				case 107:
					TwoConfigLineSettingCtl.SetProperties(_currentGraph);
					break;
			}
		}

		/// <summary>
		/// Chooses which label and extend check boxes the graphic's ID shows and loads their states
		/// from the graphic. A null label flag shows as unchecked. IDs in no group hide both the
		/// label box and the extend area.
		/// </summary>
		private void SetCheckBox(GraphicsBase graphic)
		{
			switch (graphic.ID)
			{
				case 23:
				case 39:
				case 87:
				case 89:
				case 106:
				case 107:
					ExtendDock.Visibility = Visibility.Visible;
                    ShowMarkCb.Visibility = Visibility.Visible;
					ShowMarkCb.IsChecked = graphic.IsShowTextMark.HasValue ? graphic.IsShowTextMark.Value : false;
					ExtendLeftLineCb.Visibility = Visibility.Visible;
					ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
					ExtendRightLineCb.Visibility = Visibility.Visible;
					ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;
					ExtendUpLineCb.Visibility= Visibility.Collapsed;
					ExtendDownLineCb.Visibility= Visibility.Collapsed;
					ExtendLineCb.Visibility= Visibility.Collapsed;
					break;
				case 26:
				case 27:
				case 56:
				case 57:
				case 58:
				case 61:
				case 72:
				case 81:
				case 82:
				case 83:
				case 108:
					ShowMarkCb.Visibility = Visibility.Visible;
					ShowMarkCb.IsChecked = graphic.IsShowTextMark.HasValue ? graphic.IsShowTextMark.Value : false;
					ExtendDock.Visibility = Visibility.Collapsed;
					break;
				case 16:
				case 62:
				case 66:
				case 88:
					ExtendDock.Visibility = Visibility.Visible;
					ShowMarkCb.Visibility = Visibility.Collapsed;
					ExtendLeftLineCb.Visibility = Visibility.Visible;
					ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
					ExtendRightLineCb.Visibility = Visibility.Visible;
					ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;
					ExtendUpLineCb.Visibility = Visibility.Collapsed;
					ExtendDownLineCb.Visibility = Visibility.Collapsed;
					ExtendLineCb.Visibility = Visibility.Collapsed;
					break;
				case 79:
					ShowMarkCb.Visibility = Visibility.Collapsed;
				    ExtendDock.Visibility = Visibility.Visible;
					ExtendLeftLineCb.Visibility = Visibility.Collapsed;
					ExtendRightLineCb.Visibility = Visibility.Collapsed;
					ExtendUpLineCb.Visibility = Visibility.Visible;
					ExtendUpLineCb.IsChecked = graphic.IsExtendUpLine;
					ExtendDownLineCb.Visibility = Visibility.Visible;
					ExtendDownLineCb.IsChecked = graphic.IsExtendDownLine;
					ExtendLineCb.Visibility = Visibility.Collapsed;
					break;
			    case 48:
                case 93:
					ShowMarkCb.Visibility = Visibility.Collapsed;
					ExtendDock.Visibility = Visibility.Visible;
					ExtendLeftLineCb.Visibility = Visibility.Collapsed;
					ExtendRightLineCb.Visibility = Visibility.Collapsed;
					ExtendUpLineCb.Visibility = Visibility.Collapsed;
					ExtendDownLineCb.Visibility = Visibility.Collapsed;
					ExtendLineCb.Visibility = Visibility.Visible;
					ExtendLineCb.IsChecked = graphic.IsExtendLine;
				    break;
                default:
					ShowMarkCb.Visibility = Visibility.Collapsed;
					ExtendDock.Visibility = Visibility.Collapsed;
					break;
			}
		}

		#region Methed

		/// <summary>
		/// Centres the window on the working area under the mouse, e.g. bounds Left 0, Width 1920
		/// and ActualWidth 400 give Left 760. It then loads the graphic, builds the rows and blocks
		/// in ShowDialog until OK or cancel hides it. A selectedNumber other than -1 opens the
		/// point tab with that row focused; -1 opens the style tab.
		/// </summary>
		public void SetGraphicsProperty(GraphicsBase graphic, int selectedNumber)
		{
            ShowDialogResult = false;

			System.Drawing.Rectangle bounds = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
			Left = bounds.Left + bounds.Width / 2 - ActualWidth / 2;
			Top = bounds.Top + bounds.Height / 2 - ActualHeight / 2;

			// InitProperties must run before _currentGraph is assigned so the check-box handlers
			// it triggers stay inactive.
			InitProperties(graphic);
			_currentGraph = graphic;

			// Graffiti lines get no point editing, so their rows are never built.
			if (graphic is GraphicsGraffitiLine)
			{
				keyPointTab.Visibility = Visibility.Collapsed;
			}
			else
			{
				keyPointTab.Visibility = Visibility.Visible;
				InitKeyPoints(graphic, selectedNumber);

			    if (selectedNumber != -1)
			    {
			        keyPointTab.IsSelected = true;
			        // Setting this after assigning _currentGraph switches the graphic into
			        // point-setting mode and redraws it.
			        KeyPointsSettingTabSelected = true;
			    }
			    else
			    {
			        styleTab.IsSelected = true;
			    }
			}

			_drawlinePropertySettingWindow.Title = "设置";
			_drawlinePropertySettingWindow.ShowDialog();
		}

		#endregion
        
        
	}
}
