/*
 * Edits one chart drawing's style, extension and arrow flags, and key points in a single reusable
 * modal window, and shows changes on the chart as they are made. SetGraphicsProperty is the entry
 * point. It snapshots the drawing in InitProperties, binds the drawing, builds editable key-point
 * rows plus an unhooked copy in InitKeyPoints, and then blocks in ShowDialog. Checkbox handlers
 * and key-point row events write straight to the drawing and redraw it. OK keeps those edits.
 * Cancel, Esc, the close button and a Closing while the chart container exists all run
 * CancelSetting, which writes the snapshot back. OK and CancelSetting both clear the key-point
 * lists and hide the window instead of closing it.
 */
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using System.Collections.ObjectModel;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Core;
using Weldalio.Business;
using Weldalio.Util;
using Weldalio.CompositeControl;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// DrawlinePropertySettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlinePropertySettingWindow : WeldalioWindow
    {
        /// <summary>
        /// The only instance, created by the static constructor and handed out by GetInstance.
        /// Because it is reused for every drawing, its fields carry over between edits until
        /// InitProperties and InitKeyPoints overwrite them.
        /// </summary>
        private static DrawlinePropertySettingWindow _drawlinePropertySettingWindow;
        /// <summary>
        /// Drawing under edit. InitProperties sets it to null while the controls are filled, so the
        /// null checks in the checkbox handlers stop those code-made IsChecked changes from writing
        /// to any drawing. SetGraphicsProperty assigns the real drawing straight afterwards.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// Set when an Unchecked handler refuses to clear the last extension direction and ticks
        /// the box again. The Checked event raised by that re-tick sees the flag, clears it and
        /// returns, so the drawing is not written or redrawn a second time.
        /// </summary>
        private bool isCheckCancled;
        #region Constant
        /// <summary>
        /// Tip shown when the user tries to untick the only remaining direction: left or right for
        /// a cross line, up or down for a time line.
        /// </summary>
        private const string LineDirectionTip = "最少选择一个延伸方向";
        #endregion

        #region private properties
        // 样式
        private string _lineBrushKey;
        /// <summary>
        /// Line and background values captured for every drawing by InitProperties and written back
        /// by CancelSetting. Together with the fields below they form the undo state of one editing
        /// session.
        /// </summary>
        private double _lineOpacity;
        private double _lineThickness;
        private int _lineDashType;

        private bool _backgroundVisible;
        private string _backgroundBrushKey;
        private double _backgroundOpacity;
        // 文本
        private string _textBrushKey;
        /// <summary>
        /// Text style values, captured only for the annotation group of IDs in InitProperties.
        /// CancelSetting writes them back for any drawing that implements IGraphicsTextBase.
        /// </summary>
        private bool _borderVisible;
        private double _fontSize;
        private string _fontFamilyName;
        private bool _underline;
        private bool _bold;
        // 复选框
        private bool? _showMark;
        /// <summary>
        /// Extension and arrow flags captured by InitCheckBoxVisibility for every drawing and
        /// restored by CancelSetting. _showMark is nullable to hold IsShowTextMark as it is.
        /// </summary>
        private bool _extrendLine;
        private bool _extrendLeft;
        private bool _extrendRight;
        private bool _extrendUp;
        private bool _extrendDown;
        private bool _extendStart;
        private bool _extrendEnd;
        private bool _arrowStart;
        private bool _arrowEnd;
        // 多个比例
        private List<LinePropertyConfig> _tempLineConfigs = new List<LinePropertyConfig>();

        /// <summary>
        /// Separate copy of each key point taken by InitKeyPoints. These models have no event
        /// handlers and are distinct objects from the rows, so edits in the rows do not reach them.
        /// CancelSetting writes them back through SetKeyPoints.
        /// </summary>
        private List<KeyPointSettingModel> _keyPointsInitList = new List<KeyPointSettingModel>();
        #endregion
        /// <summary>
        /// Mirrors the apply-to-new-lines checkbox. It is loaded per drawing ID from
        /// NewLinePropertyManger in InitProperties and forced to true by DefaultSetting through the
        /// box's Checked handler.
        /// </summary>
        public bool ApplyNewLineSetting { get; set; } = true;

        private bool _keyPointsSettingTabSelected;

        /// <summary>
        /// Rows shown on the key-point tab and bound as ItemsSource in the constructor. Because the
        /// collection is observable, the list follows the Add and Clear calls in InitKeyPoints,
        /// OKBtn_Click and CancelSetting.
        /// </summary>
        public ObservableCollection<KeyPointSettingModel> KeyPointList { get; set; } = new ObservableCollection<KeyPointSettingModel>();

        /// <summary>
        /// Puts the drawing into or out of key-point editing mode. The setter copies the value to
        /// SettingKeyPoints and redraws at once, so _currentGraph must already be set;
        /// SetGraphicsProperty assigns it before using this property.
        /// </summary>
        public bool KeyPointsSettingTabSelected
        {
            get => _keyPointsSettingTabSelected;
            set
            {
                _keyPointsSettingTabSelected = value;
                _currentGraph.SettingKeyPoints = value;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        /// <summary>
        /// Runs once, before the type is first used, for example by GetInstance. It merges the
        /// drawing-tool styles into the application resources first, so they are already present
        /// when the instance created next loads its XAML.
        /// </summary>
        static DrawlinePropertySettingWindow()
        {
            var dictionary = new ResourceDictionary
            {
                Source = new Uri("pack://Application:,,,/Weldalio.DrawLineLib;component/DrawLineTool/DrawLineResources/DrawlineStylesResource.xaml")
            };
            // Goes into Application.Current's merged dictionaries, so the styles are available
            // application-wide and not only to this window.
            Application.Current.Resources.MergedDictionaries.Add(dictionary);

            _drawlinePropertySettingWindow = new DrawlinePropertySettingWindow();
        }

        /// <summary>
        /// Private, so the static instance is the only window of this type. It routes Esc, the
        /// close button and Closing to the cancel path, binds the key-point rows and makes the main
        /// window the owner, which keeps this window above it.
        /// </summary>
        private DrawlinePropertySettingWindow() : base(false, false)
        {
            InitializeComponent();
            InttializeTheme();
            this.Enable_close_window = true;
            this.PreviewKeyDown += this.HandleEscape;
            // Leaving with Esc goes to CancelSetting, so Esc undoes the preview just as Cancel
            // does.
            this.EscCloseWindowEvent += EscCloseWindow_Event;
            Closing += DrawlinePropertySettingWindow_Closing;
            HideMaxAndMinBtn();
            KeyPointsCtl.ItemsSource = KeyPointList;
            ShowInTaskbar = false;
            this.Owner = Application.Current.MainWindow;
        }

        private void InttializeTheme()
        {
            BottomArea.SetBackgroundKey(DrawLineControler.Current.Theme.PanelBackgroundKey);
        }

        #region Event handler
        /// <summary>
        /// Set to false at the start of SetGraphicsProperty and to true only by OK. Once ShowDialog
        /// returns it tells whether the edits were kept; every cancel path leaves it false.
        /// </summary>
        public bool ShowDialogResult { get; set; }
        /// <summary>
        /// Returns the single window built in the static constructor; callers then open it with
        /// SetGraphicsProperty.
        /// </summary>
        public static DrawlinePropertySettingWindow GetInstance()
        {
            return _drawlinePropertySettingWindow;
        }

        private void WeldalioWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title-bar close button joins the cancel path, so closing the window this way
            // also restores the snapshot.
            this.CloseButton.Click += CloseButton_Click;
            // The size is known only once laid out, so the first opening is centered again here.
            var rect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
            // Centres the window on the work area of the screen under the mouse. For example, with
            // a work area at Left 0 and Width 1920 and a window 600 wide, Left = 0 + 960 - 300 =
            // 660. Top is worked out the same way from the height.
            this.Left = (rect.Left + rect.Width / 2) - this.ActualWidth / 2;
            this.Top = (rect.Top + rect.Height / 2) - this.ActualHeight / 2;
        }

        private void DrawlinePropertySettingWindow_Closing(object sender, CancelEventArgs e)
        {
            // While the chart container exists, closing becomes a cancel: the close is stopped,
            // and CancelSetting restores the drawing and hides the window, so the single instance
            // survives for the next edit. When IsContainerExist is false, the close goes ahead.
            if (this._currentGraph.ChartFunction.IsContainerExist)
            {
                e.Cancel = true; //先取消掉关闭
                // 执行取消方法
                this.CancelSetting();
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking this text resets to defaults. DefaultSetting writes defaults to the drawing
            // and reloads the controls, but the snapshot is untouched, so Cancel afterwards still
            // returns the drawing to the values it had when the window opened.
            DefaultSetting();
        }

        /// <summary>
        /// 禁止双击标题栏放大缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CaptionBar_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the double-click as handled stops it from reaching the caption bar's
            // maximise and restore behaviour.
            e.Handled = true;
        }
        /// <summary>
        /// esc退出窗体，应撤销修改内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            // 执行取消方法
            this.CancelSetting();
        }
        /// <summary>
        /// 关闭窗口方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // 执行取消方法
            this.CancelSetting();
        }
        /// <summary>
        /// 确定键功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Edits have already been applied live, so OK only calls UpdateTime on each row, drops
            // both key-point lists and records the result. The snapshot fields stay as they are
            // until the next opening overwrites them.
            foreach (var item in KeyPointList)
            {
                item.UpdateTime();
            }
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            ShowDialogResult = true;
            // Hiding rather than closing keeps the single instance reusable. Hiding a modally
            // shown WPF window ends its ShowDialog call, so control returns to
            // SetGraphicsProperty.
            Hide();
        }
        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // 执行取消方法
            this.CancelSetting();
        }

        /// <summary>
        /// Previews at once by writing IsShowTextMark and redrawing. While _currentGraph is null
        /// during loading, it does nothing.
        /// </summary>
        private void ShowMarkCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Unticking stores false rather than null, so a drawing that opened with null comes back
        /// as null only through CancelSetting.
        /// </summary>
        private void ShowMarkCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendLefLineCb_Checked(object sender, RoutedEventArgs e)
        {
            // Swallows the re-tick made by ExtendLefLineCb_Unchecked when it refuses a change. The
            // flag is consumed here, so only that one Checked event is skipped. This check runs
            // before the null test on _currentGraph.
            if (this.isCheckCancled)
            {
                this.isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLeftLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendLefLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // A cross line keeps at least one horizontal direction. With left true and right
                // false, unticking left shows the tip, arms isCheckCancled and ticks the box
                // again, leaving IsExtendLeftLine true and the chart not redrawn.
                if (this._currentGraph.ID == GraphicIDs.CrossLineID && !this._currentGraph.IsExtendRightLine)
                {
                    BusinessServices.Services?.WindowsService?.ShowDefaultTipByText(this, LineDirectionTip);
                    // Must be set before IsChecked is restored, because that assignment raises
                    // Checked synchronously and the Checked handler reads this flag.
                    this.isCheckCancled = true;
                    (sender as System.Windows.Controls.CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendLeftLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendRightLineCb_Checked(object sender, RoutedEventArgs e)
        {
            // Skips the one re-tick made when ExtendRightLineCb_Unchecked refuses to clear the
            // last direction.
            if (this.isCheckCancled)
            {
                this.isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendRightLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendRightLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // Mirror of the left-box guard: with right as the only direction of a cross line,
                // the untick is refused and IsExtendRightLine stays true.
                if (this._currentGraph.ID == GraphicIDs.CrossLineID && !this._currentGraph.IsExtendLeftLine)
                {
                    BusinessServices.Services?.WindowsService?.ShowDefaultTipByText(this, LineDirectionTip);
                    this.isCheckCancled = true;
                    (sender as System.Windows.Controls.CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendRightLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendUpLineCb_Checked(object sender, RoutedEventArgs e)
        {
            // Skips the one re-tick made when ExtendUpLineCb_Unchecked refuses to clear the last
            // vertical direction.
            if (this.isCheckCancled)
            {
                this.isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendUpLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendUpLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // A time line keeps at least one vertical direction. With up true and down false,
                // unticking up is refused in the same way as for the cross line.
                if (this._currentGraph.ID == GraphicIDs.TimeLineID && !this._currentGraph.IsExtendDownLine)
                {
                    BusinessServices.Services?.WindowsService?.ShowDefaultTipByText(this, LineDirectionTip);

                    this.isCheckCancled = true;
                    (sender as System.Windows.Controls.CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendUpLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendDownLineCb_Checked(object sender, RoutedEventArgs e)
        {
            // Skips the one re-tick made when ExtendDownLineCb_Unchecked refuses its change.
            if (this.isCheckCancled)
            {
                this.isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendDownLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendDownLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // Mirror of the up-box guard: down cannot be cleared while up is already false on
                // a time line.
                if (this._currentGraph.ID == GraphicIDs.TimeLineID && !this._currentGraph.IsExtendUpLine)
                {
                    BusinessServices.Services?.WindowsService?.ShowDefaultTipByText(this, LineDirectionTip);
                    this.isCheckCancled = true;
                    (sender as System.Windows.Controls.CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendDownLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Keeps ApplyNewLineSetting in step with the box. It also runs when InitProperties or
        /// DefaultSetting change IsChecked in code.
        /// </summary>
        private void NewLineSettingCb_Checked(object sender, RoutedEventArgs e)
        {
            this.ApplyNewLineSetting = true;
        }

        /// <summary>
        /// Unlike the extension handlers, the arrow handlers also test ChartFunction for null. The
        /// flag is then still stored on the drawing even when there is no chart to redraw.
        /// </summary>
        private void ArrowStartCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowStart = true;
                if (this._currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }
        private void ArrowStartCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowStart = false;
                if (this._currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        private void ArrowEndCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowEnd = true;
                if (this._currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        private void ArrowEndCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowEnd = false;
                if (this._currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Whole-line extension. SetCheckBox shows this box only for ID 93.
        /// </summary>
        private void ExtendLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Start and end extension boxes are shown only for ID 16 and the trend, ray and arrow line
        /// IDs.
        /// </summary>
        private void ExtendStartLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendStart = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendStartLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendStart = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// The end extension is the flag DefaultSetting turns on for trend and ray lines.
        /// </summary>
        private void ExtendEndLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendEnd = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ExtendEndLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendEnd = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        /// <summary>
        /// Unticking stops new lines from taking these settings; DefaultSetting ticks the box
        /// again.
        /// </summary>
        private void NewLineSettingCb_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ApplyNewLineSetting = false;
        }

        /// <summary>
        /// Maps a row number to the drawing's handle number. For rectangle drawings, row 2 becomes
        /// handle 5, the reverse of the handle-5-to-row-2 step in InitKeyPoints. Other rows pass
        /// through unchanged.
        /// </summary>
        private void KeyPoint_SelectedPointIndexChanged(int index)
        {
            if (this._currentGraph is GraphicsRectangleBase && index == 2)
            {
                index = 5; // 对矩形做处理
            }
            // Redraws only when the selected handle actually changes, so repeated focus on the
            // same row costs nothing.
            if (_currentGraph.SelectedHandleNumber != index)
            {
                this._currentGraph.SelectedHandleNumber = index;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Runs whenever a row reports an edit. All rows are written into XmlPointData, and
        /// XmlPointToKeyPoint then recomputes the drawing from the chart's candle times, first
        /// time, spacing and data count.
        /// </summary>
        private void KeyPoint_KeyPointChanged()
        {
            this.SetKeyPoints(KeyPointList.ToList());
            var allCandleDateTime = this._currentGraph.ChartFunction.GetAllCandleDateTimes(out double candleDif,
               out DateTime firstDateTime, out int dataCount);
            // The chart is redrawn only when XmlPointToKeyPoint returns true.
            if (this._currentGraph.XmlPointToKeyPoint(allCandleDateTime, candleDif, firstDateTime, dataCount))
            {
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 日期选择控件获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focusing a row's date control marks that row focused and calls its UpdateTime. The
            // time text box handler below only marks focus. The sender's DataContext must be a
            // KeyPointSettingModel.
            KeyPointSettingModel settings = (sender as System.Windows.Controls.Control).DataContext as KeyPointSettingModel;
            settings.PointFocused = true;
            settings.UpdateTime();
        }

        /// <summary>
        /// Marks focus only, without calling UpdateTime; the time is written through the wheel
        /// handlers and other UpdateTime callers.
        /// </summary>
        private void TimeTbx_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            KeyPointSettingModel settings = (sender as System.Windows.Controls.Control).DataContext as KeyPointSettingModel;
            settings.PointFocused = true;
        }


        private void hourTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheeling over the hour box copies the box's current text into the row's Hour. The
            // minute and second handlers below do the same for their own fields. The sender must
            // be a NumbiricTextBox whose DataContext is a row model.
            NumbiricTextBox textBox = sender as NumbiricTextBox;
            KeyPointSettingModel settings = textBox.DataContext as KeyPointSettingModel;
            settings.Hour = textBox.Text;
        }

        private void minuteTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            NumbiricTextBox textBox = sender as NumbiricTextBox;
            KeyPointSettingModel settings = textBox.DataContext as KeyPointSettingModel;
            settings.Minute = textBox.Text;
        }

        private void secondTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            NumbiricTextBox textBox = sender as NumbiricTextBox;
            KeyPointSettingModel settings = textBox.DataContext as KeyPointSettingModel;
            settings.Second = textBox.Text;
        }



        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        { // 点击关键点设置背景
            // Clicking the key-point area background calls UpdateTime on every row, just as OK
            // does before hiding.
            foreach (var item in KeyPointList)
            {
                item.UpdateTime();
            }
        }

        private void FlightDoubleOnlyTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion
        /// <summary>
        /// Titles the window from the drawing name, captures the undo snapshot, shows the one style
        /// sub-control that matches the ID, and then loads the checkboxes. It runs before
        /// _currentGraph is bound, so nothing it sets on the controls is written back to the
        /// drawing through the handlers.
        /// </summary>
        private void InitProperties(GraphicsBase graphic)
        {
            title = graphic.Name + "设置";
            this.SetTitleContent(title);
            // Clears the previous drawing so the IsChecked assignments made in SetCheckBox reach
            // no drawing. In particular, they cannot reach the drawing from the last opening.
            this._currentGraph = null;

            // 是否应用新的设置
            this.ApplyNewLineSetting = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphic.ID);
            NewLineSettingCb.IsChecked = this.ApplyNewLineSetting;

            // Line and background values are captured for every ID, including IDs that fall in
            // none of the groups below.
            this._lineBrushKey = graphic.LineBrushKey;
            this._lineOpacity = graphic.LineOpacity;
            this._lineThickness = graphic.LineThickness;
            this._lineDashType = graphic.DashLineType;
            this._backgroundVisible = graphic.BackgroundVisible;
            this._backgroundBrushKey = graphic.BackgroundBrushKey;
            this._backgroundOpacity = graphic.BackgroundOpacity;

            // Each group shows one style sub-control and snapshots any further properties that
            // CancelSetting restores. An ID not listed here leaves all five sub-controls as they
            // were and keeps only the line and background snapshot above.
            switch (graphic.ID)
            {
                // 线条类
                case 16:
                case 26:
                case 27:
                case 36:
                case 47:
                case GraphicIDs.TrendLineID:
                case GraphicIDs.RayLineID:
                case GraphicIDs.CrossLineID:
                case GraphicIDs.TimeLineID:
                case 56:
                case 57:
                case 58:
                case 61:
                case GraphicIDs.ArrowsLineID:
                case 92:
                case 105:
                    this.LineSettingCtl.Visibility = Visibility.Visible;
                    this.GraphSettingCtl.Visibility = Visibility.Collapsed;
                    this.TextSettingCtl.Visibility = Visibility.Collapsed;
                    this.MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    this.TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;

                    // Each branch first sets the visibility of all five sub-controls, so exactly
                    // one is visible after a listed ID, whatever the last opening showed.
                    this.LineSettingCtl.SetProperties(graphic);
                    break;

                // 图形类
                case 18:
                case 20:
                case 70:
                case 79:
                case 83:
                case 88:
                case 97:
                case 108:
                    this.LineSettingCtl.Visibility = Visibility.Collapsed;
                    this.GraphSettingCtl.Visibility = Visibility.Visible;
                    this.TextSettingCtl.Visibility = Visibility.Collapsed;
                    this.MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    this.TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    this.GraphSettingCtl.SetProperties(graphic);
                    break;

                // 注释类
                case 21:
                case 40:
                case 67:
                case 68:
                case 103:
                    this.LineSettingCtl.Visibility = Visibility.Collapsed;
                    this.GraphSettingCtl.Visibility = Visibility.Collapsed;
                    this.TextSettingCtl.Visibility = Visibility.Visible;
                    this.MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    this.TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;

                    // Text values are captured only in this branch. For other IDs these fields
                    // keep their earlier values.
                    this._textBrushKey = graphic.TextFontBrushKey;
                    this._borderVisible = graphic.BorderVisible;
                    this._fontSize = graphic.TextFontSize;
                    this._fontFamilyName = graphic.TextFontFamilyName;
                    this._underline = graphic.TextUnderline;
                    this._bold = graphic.TextBold;
                    this.TextSettingCtl.SetProperties(graphic);
                    break;

                // 多比率类
                case 23:
                case 39:
                case 72:
                case 81:
                case 82:
                case 87:
                case 89:
                case 93:
                    this.LineSettingCtl.Visibility = Visibility.Collapsed;
                    this.GraphSettingCtl.Visibility = Visibility.Collapsed;
                    this.TextSettingCtl.Visibility = Visibility.Collapsed;
                    this.MultiLinesSettingCtl.Visibility = Visibility.Visible;
                    this.TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;

                    // Copies the line configs before the sub-control is loaded, so the snapshot
                    // holds the values the drawing had on opening.
                    this.SaveTempPropertyValue(graphic);
                    this.MultiLinesSettingCtl.SetProperties(graphic);
                    break;

                // 多价格类
                case 66:
                case 106:
                case 107:
                    this.LineSettingCtl.Visibility = Visibility.Collapsed;
                    this.GraphSettingCtl.Visibility = Visibility.Collapsed;
                    this.TextSettingCtl.Visibility = Visibility.Collapsed;
                    this.MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    this.TwoConfigLineSettingCtl.Visibility = Visibility.Visible;

                    // The multi-price group is snapshotted the same way. CancelSetting restores
                    // line configs only when the drawing is a GraphicsMultiScaleLinesBase.
                    this.SaveTempPropertyValue(graphic);
                    this.TwoConfigLineSettingCtl.SetProperties(graphic);
                    break;
            }
            // Runs after the switch for every ID, including IDs in no group.
            this.InitCheckBoxVisibility(graphic);
        }

        /// <summary>
        /// Captures the ten mark, extension and arrow values into the snapshot, then shows and
        /// ticks the matching boxes through SetCheckBox.
        /// </summary>
        private void InitCheckBoxVisibility(GraphicsBase graphic)
        {
            this._showMark = graphic.IsShowTextMark;
            this._extrendLine = graphic.IsExtendLine;
            this._extrendDown = graphic.IsExtendDownLine;
            this._extrendRight = graphic.IsExtendRightLine;
            this._extrendUp = graphic.IsExtendUpLine;
            this._extrendLeft = graphic.IsExtendLeftLine;
            this._extendStart = graphic.IsExtendStart;
            this._extrendEnd = graphic.IsExtendEnd;
            this._arrowEnd = graphic.IsArrowEnd;
            this._arrowStart = graphic.IsArrowStart;
            // Called while _currentGraph is still null, so the ticks made here only set up the
            // view.
            this.SetCheckBox(graphic);
        }


        /// <summary>
        /// Undo path shared by Cancel, Esc, the close button and a cancelled Closing. It writes
        /// every snapshot field back to the drawing, restores the key points from the unhooked
        /// copy, clears both key-point lists and hides the window. It needs _currentGraph to be
        /// set.
        /// </summary>
        private void CancelSetting()
        {
            // 针对线设置时，使用撤销再变化
            // 设置回原来的
            if (!_currentGraph.UsingObjectColor)
            {
                this._currentGraph.LineBrushKey = _lineBrushKey;
            }
            this._currentGraph.LineOpacity = this._lineOpacity;
            this._currentGraph.LineThickness = this._lineThickness;
            this._currentGraph.DashLineType = this._lineDashType;

            this._currentGraph.BackgroundVisible = this._backgroundVisible;
            this._currentGraph.BackgroundBrushKey = this._backgroundBrushKey;
            this._currentGraph.BackgroundOpacity = this._backgroundOpacity;

            // Text values are restored for any drawing that implements IGraphicsTextBase.
            if (this._currentGraph is IGraphicsTextBase)
            {
                this._currentGraph.TextFontBrushKey = this._textBrushKey;
                this._currentGraph.BorderVisible = this._borderVisible;
                this._currentGraph.TextFontSize = this._fontSize;
                this._currentGraph.TextFontFamilyName = this._fontFamilyName;
                this._currentGraph.TextUnderline = this._underline;
                this._currentGraph.TextBold = this._bold;
            }

            // Line configs are restored by Index from _tempLineConfigs, and only for multi-scale
            // drawings.
            if (this._currentGraph is GraphicsMultiScaleLinesBase)
            {
                this.SetTempPropertyValue();
            }

            // Restored for every drawing, whichever boxes were visible.
            this._currentGraph.IsShowTextMark = this._showMark;
            this._currentGraph.IsExtendDownLine = this._extrendDown;
            this._currentGraph.IsExtendLeftLine = this._extrendLeft;
            this._currentGraph.IsExtendLine = this._extrendLine;
            this._currentGraph.IsExtendRightLine = this._extrendRight;
            this._currentGraph.IsExtendUpLine = this._extrendUp;
            this._currentGraph.IsExtendStart = this._extendStart;
            this._currentGraph.IsExtendEnd = this._extrendEnd;
            this._currentGraph.IsArrowEnd = this._arrowEnd;
            this._currentGraph.IsArrowStart = this._arrowStart;

            // Key points are written back from the unhooked copy and the drawing is recomputed, as
            // in KeyPoint_KeyPointChanged. The redraw depends on XmlPointToKeyPoint returning
            // true.
            this.SetKeyPoints(this._keyPointsInitList);
            var allCandleDateTime = this._currentGraph.ChartFunction.GetAllCandleDateTimes(out double candleDif,
               out DateTime firstDateTime, out int dataCount);
            if (this._currentGraph.XmlPointToKeyPoint(allCandleDateTime, candleDif, firstDateTime, dataCount))
            {
                this._currentGraph.ChartFunction.RefreshDrawing();
            }
            // Both lists are emptied so the next opening starts clean.
            this._keyPointsInitList.Clear();
            KeyPointList.Clear();
            // Ends the modal loop in SetGraphicsProperty while keeping the instance alive.
            Hide();
        }

        private void SetKeyPoints(List<KeyPointSettingModel> keyPointSettings)
        {
            // Writes rows onto XmlPointData by position, so row k goes to point k. Rows beyond the
            // point count are ignored: three rows on a two-point drawing leave the third unused.
            // An empty list writes nothing.
            int i = 0;
            foreach (var item in keyPointSettings)
            {
                if (_currentGraph.XmlPointData.Count > i)
                {
                    // Price text is parsed with the current culture. For example, "1.25" gives
                    // 1.25 where "." is the decimal separator, and "" or "abc" give 0.
                    _currentGraph.XmlPointData[i].Price = double.TryParse(item.Price, out double output) ? output : 0;
                    _currentGraph.XmlPointData[i].RealTime = item.SelectedDateTime;
                    _currentGraph.XmlPointData[i].Distance = item.Distance;
                    i++;
                }
            }
        }
        // 暂存图形的属性
        private void SaveTempPropertyValue(GraphicsBase graphicsMulti)
        {
            // The previous snapshot is cleared first. Each config is then copied field by field
            // into a new object, so later edits to the drawing's configs do not change the
            // snapshot.
            _tempLineConfigs.Clear();
            for (int i = 0; i < graphicsMulti.LineConfigs.Count; i++)
            {
                LinePropertyConfig lineConfig = new LinePropertyConfig
                {
                    Index = graphicsMulti.LineConfigs[i].Index,
                    Scale = graphicsMulti.LineConfigs[i].Scale,
                    Brushkey = graphicsMulti.LineConfigs[i].Brushkey,
                    IsChecked = graphicsMulti.LineConfigs[i].IsChecked,
                    Opacity = graphicsMulti.LineConfigs[i].Opacity
                };
                _tempLineConfigs.Add(lineConfig);
            }
        }
        // 将暂存的属性设置到图形
        private void SetTempPropertyValue()
        {
            // Configs are matched by Index rather than by list position. Configs whose Index was
            // not saved keep their current values.
            foreach (var item in _currentGraph.LineConfigs)
            {
                // List.Find returns the first match, so if two saved configs share an Index, the
                // first one wins.
                LinePropertyConfig tempConfig = this._tempLineConfigs.Find(x => x.Index == item.Index);
                if (tempConfig != null)
                {
                    item.Scale = tempConfig.Scale;
                    item.Brushkey = tempConfig.Brushkey;
                    item.Opacity = tempConfig.Opacity;
                    item.IsChecked = tempConfig.IsChecked;
                }
            }
        }
        /// <summary>
        /// 恢复图形属性设置的默认值
        /// </summary>
        private void DefaultSetting()
        {
            // 线条
            _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
            // General line and background defaults are written first. The text branch below
            // overrides the background and, for callouts and plain text, the line brush, so this
            // order decides which default wins.
            _currentGraph.LineOpacity = DrawlineConfigSetting.DefaultLineOpacity;
            _currentGraph.LineThickness = DrawlineConfigSetting.DefaultLineThickness;
            _currentGraph.DashLineType = DrawlineConfigSetting.DefaultDashLineType;
            // 背景
            _currentGraph.BackgroundVisible = DrawlineConfigSetting.DefaultBackgroundVisible;
            _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultBackgroundBrushKey;
            _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultBackgroundOpacity;

            // 文本类
            if (this._currentGraph is IGraphicsTextBase)
            {
                // Callout and text drawings also reset their border through LineBrushKey. The
                // arrow mark types reset only font and background and keep the general line
                // default set above.
                if (this._currentGraph is GraphicsCallout)
                {
                    _currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultCalloutFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultCalloutBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultCalloutBackgroundOpacity;
                    _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultCalloutBorderBrushKey;
                }
                else if (this._currentGraph is GraphicsText)
                {
                    _currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultTextBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultTextBackgroundOpacity;
                    _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultTextBorderBrushKey;
                }
                else if (this._currentGraph is GraphicsArrowMarkUp)
                {
                    _currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundOpacity;
                }
                else if (this._currentGraph is GraphicsArrowMarkDown)
                {
                    _currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundOpacity;
                }
                else if (this._currentGraph is GraphicsArrowMarker)
                {
                    _currentGraph.TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkerFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkerBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkerBackgroundOpacity;
                }

                // Border, font and style defaults are shared by every text drawing, whichever
                // branch above ran.
                _currentGraph.BorderVisible = DrawlineConfigSetting.DefaultTextBorderVisible;
                _currentGraph.TextFontSize = DrawlineConfigSetting.DefaultTextFontSize;
                _currentGraph.TextFontFamilyName = DrawlineConfigSetting.DefaultTextFamilyName;
                _currentGraph.TextUnderline = DrawlineConfigSetting.DefaultTextUnderline;
                _currentGraph.TextBold = DrawlineConfigSetting.DefaultTextBold;
            }

            // Multi-scale drawings reset their own line configs through ResetDefaultValue.
            if (this._currentGraph is GraphicsMultiScaleLinesBase)
            {
                (this._currentGraph as GraphicsMultiScaleLinesBase).ResetDefaultValue();
            }//恢复设置
            // All flags are cleared and the mark is shown; the ID branch below then turns on each
            // type's own defaults.
            this._currentGraph.IsExtendDownLine = false;
            this._currentGraph.IsExtendLeftLine = false;
            this._currentGraph.IsExtendLine = false;
            this._currentGraph.IsExtendRightLine = false;
            this._currentGraph.IsExtendUpLine = false;
            this._currentGraph.IsShowTextMark = true;
            this._currentGraph.IsExtendStart = false;
            this._currentGraph.IsExtendEnd = false;
            this._currentGraph.IsArrowStart = false;
            this._currentGraph.IsArrowEnd = false;

            // 基础设计
            if (_currentGraph.ID == GraphicIDs.RayLineID) // 射线
            {
                // Ray lines extend at both ends.
                _currentGraph.IsExtendStart = true;
                _currentGraph.IsExtendEnd = true;
            }
            else if (_currentGraph.ID == GraphicIDs.TrendLineID) // 趋势线
            {
                _currentGraph.IsExtendEnd = true;
            }
            else if (_currentGraph.ID == GraphicIDs.ArrowsLineID) // 箭头
            {
                // Arrow lines default to an arrow at the end only.
                _currentGraph.IsArrowEnd = true;
            }
            else if (_currentGraph.ID == GraphicIDs.CrossLineID) // 十字线
            {
                // The cross line gets both left and right, and the time line both up and down.
                // This meets the at-least-one-direction rule that the uncheck handlers enforce.
                _currentGraph.IsExtendLeftLine = true;
                _currentGraph.IsExtendRightLine = true;
            }
            else if (_currentGraph.ID == GraphicIDs.TimeLineID) // 时间线
            {
                _currentGraph.IsExtendDownLine = true;
                _currentGraph.IsExtendUpLine = true;
            }
            // Ticking this box sets ApplyNewLineSetting to true through its Checked handler, if
            // the box was unticked.
            this.NewLineSettingCb.IsChecked = true;
            // The drawing is redrawn with the defaults before the controls are reloaded to match
            // it.
            _currentGraph.ChartFunction.RefreshDrawing();
            // _currentGraph is set here, so any IsChecked change SetCheckBox makes runs its
            // handler. That handler writes the same value back and redraws again.
            this.SetDefaultUI();
            this.SetCheckBox(this._currentGraph);
        }

        /// <summary>
        /// Works out the bounds a key-point price may take, returns them and also stores them on
        /// the two-config sub-control.
        /// </summary>
        private void GetPriceRange(GraphicsBase graphic, out double highPrice, out double lowPrice)
        {
            // 处理两个配置图形的高低值；两个配置的图形，只有副图要设置价格，主图不用设置
            if (graphic.ChartFunction.IsDeputyChart)
            {
                // On a deputy chart, the bounds are the prices at pixel row 0, the top, and at the
                // bottom of the plot area.
                highPrice = graphic.ChartFunction.GetYValueByMouseY(0);
                lowPrice = graphic.ChartFunction.GetYValueByMouseY(graphic.ChartFunction.GetPlotArea().Bottom);
            }
            else
            {
                var maxPirce = graphic.ChartFunction.MaxPrice;
                var minPirce = graphic.ChartFunction.MinPrice;
                // On the main chart, the bounds are widened well beyond the visible range. With
                // max 110 and min 100, the range is 10, so high = 110 + 990 = 1100 and low = 100 -
                // 90 = 10. If max equals min, both bounds equal that price.
                highPrice = maxPirce + 99d * (maxPirce - minPirce);
                lowPrice = minPirce - 9d * (maxPirce - minPirce);
            }
            this.TwoConfigLineSettingCtl.MaxPrice = highPrice;
            this.TwoConfigLineSettingCtl.MinPrice = lowPrice;
        }

        private void InitKeyPoints(GraphicsBase graphic, int selectedNumber)
        {
            _keyPointsInitList.Clear();
            KeyPointList.Clear();

            // Rectangle handles are renumbered to row numbers: handle 2 becomes row 3 and handle 5
            // becomes row 2. The order of the two tests matters, because swapped they would turn 5
            // into 2 and then into 3.
            if (graphic is GraphicsRectangleBase)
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
            int i = 1;
            // The digit string is passed unchanged to every row, and its remainder also sets the
            // rounding of the bounds below.
            string digit = graphic.ChartFunction.GetDigit();
            double priceStep = graphic.ChartFunction.GetPriceStep();
            // Drops the first character and parses the rest as the number of decimal places. If
            // the remainder is "3", bounds round to 3 places; if it does not parse, they round to
            // whole numbers.
            if (!int.TryParse(digit.Remove(0, 1), out int decimalDigits))
            {
                decimalDigits = 0;
            }
            double highestPrice = 99999d;
            double lowestPrice = -999d;
            this.GetPriceRange(graphic, out highestPrice, out lowestPrice);

            System.Collections.Generic.List<DateTime> allDateTimes = graphic.ChartFunction.AllDateTimes;
            // Numbering starts at 1, so the first point's row is the one that matches
            // selectedNumber 1.
            foreach (var item in graphic.XmlPointData)
            {
                // 用 CurrentDisplayTime 报错。
                var keyPoints = new KeyPointSettingModel(i, item.RealTime);
                // Cross-period lines show CurrentDisplayTime in the editable row, but the unhooked
                // copy below always holds RealTime.
                if (graphic.IsCrossPeriodLine)
                {
                    keyPoints = new KeyPointSettingModel(i, item.CurrentDisplayTime);
                }
                // Price bounds are rounded to the chart's decimal places. For example, 1100.456
                // with 2 places becomes 1100.46.
                keyPoints.HighestPrice = Math.Round(highestPrice, decimalDigits);
                keyPoints.LowestPrice = Math.Round(lowestPrice, decimalDigits);
                keyPoints.Digit = digit;
                keyPoints.DecimalDigit = graphic.ChartFunction.Decimals;
                // Only the row whose number matches selectedNumber, after any rectangle
                // renumbering, gets the initial focus.
                if (i == selectedNumber)
                {
                    keyPoints.InitFocus = true;
                }

                // Base-point time and distance are copied into the editable row only when the
                // drawing has a base point.
                if (graphic.XmlBasePoint != null)
                {
                    keyPoints.BasePointDateTime = graphic.XmlBasePoint.RealTime;
                    keyPoints.Distance = item.Distance;
                }
                keyPoints.AllDateTimes = allDateTimes;
                // Year 1 is the year of default(DateTime). Such a point gets a date height of 0
                // and none of the time-picker settings below; other points get 32.
                if (item.RealTime.Year == 1)
                {
                    keyPoints.DateHeight = 0d;
                }
                else
                {
                    keyPoints.DateHeight = 32d;
                    var curPeriod = graphic.ChartFunction.GetPeriod();
                    // Over-day periods hide the time picker. Shorter periods show it, with seconds
                    // only for second periods.
                    if (curPeriod.IsOverDay)
                    {
                        keyPoints.TimePickerVisibilty = Visibility.Collapsed;
                    }
                    else
                    {
                        keyPoints.TimePickerVisibilty = Visibility.Visible;
                        keyPoints.SecondVisibility = curPeriod.IsSecond ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                keyPoints.PriceStep = priceStep;
                // The price text comes from the stored price using the current culture, and
                // SetKeyPoints parses it back the same way.
                keyPoints.Price = item.Price.ToString(); // 采用存储的价格
                // Box and regression drawings hide the price entry for every point.
                if (graphic is GraphicsNewBoxLine || graphic is GraphicsRegressionTrend)
                {
                    keyPoints.PriceVisibility = Visibility.Collapsed;
                }

                // Profit and loss drawings hide the price entry of their second point only.
                if (graphic is GraphicsProfitLossbase && i == 2)
                {
                    keyPoints.PriceVisibility = Visibility.Collapsed;
                }

                KeyPointList.Add(keyPoints);
                // Handlers are attached after the row is in the list. They drive the live preview
                // through KeyPoint_KeyPointChanged and KeyPoint_SelectedPointIndexChanged.
                keyPoints.KeyPointChanged += KeyPoint_KeyPointChanged;
                keyPoints.SelectedPointIndexChanged += KeyPoint_SelectedPointIndexChanged;

                // The second model per point carries RealTime, bounds, price and distance, but no
                // event handlers, so it keeps the opening values for CancelSetting. Its distance
                // is copied even without a base point.
                KeyPointSettingModel keyPoints2 = new KeyPointSettingModel(i, item.RealTime);
                keyPoints2.HighestPrice = Math.Round(highestPrice, decimalDigits);
                keyPoints2.LowestPrice = Math.Round(lowestPrice, decimalDigits);
                keyPoints2.Digit = digit;
                keyPoints2.DecimalDigit = graphic.ChartFunction.Decimals;
                keyPoints2.Price = item.Price.ToString();
                keyPoints2.Distance = item.Distance;
                _keyPointsInitList.Add(keyPoints2);
                i++;
            }
            // 关闭设置界面后，突然发现自己选中的点消失了。实际上是因为，打开设置界面时，图形进行了刷新
            if (selectedNumber > graphic.XmlPointData.Count)
            {
                // A selected handle beyond the point count, such as 5 on a two-point drawing, is
                // cleared to -1 and the chart redrawn.
                graphic.SelectedHandleNumber = -1;
                graphic.ChartFunction.RefreshDrawing();
            }
        }

        #region common method
        /// <summary>
        /// 设置不同属性设置的默认界面
        /// </summary>
        private void SetDefaultUI()
        {
            // Uses the same ID groups as InitProperties, but only reloads the already visible
            // sub-control from the drawing. It does not change visibility, and IDs outside the
            // groups do nothing.
            switch (this._currentGraph.ID)
            {
                case 16:
                case 26:
                case 27:
                case 36:
                case 47:
                case GraphicIDs.TrendLineID:
                case GraphicIDs.RayLineID:
                case GraphicIDs.CrossLineID:
                case GraphicIDs.TimeLineID:
                case 56:
                case 57:
                case 58:
                case 61:
                case GraphicIDs.ArrowsLineID:
                case 92:
                case 105:
                    this.LineSettingCtl.SetProperties(this._currentGraph);
                    break;

                // 图形类
                case 18:
                case 20:
                case 70:
                case 79:
                case 83:
                case 88:
                case 97:
                case 108:
                    this.GraphSettingCtl.SetProperties(this._currentGraph);
                    break;

                // 注释类
                case 21:
                case 40:
                case 67:
                case 68:
                case 103:
                    this.TextSettingCtl.SetProperties(this._currentGraph);
                    break;

                // 多比率类
                case 23:
                case 39:
                case 72:
                case 81:
                case 82:
                case 87:
                case 89:
                case 93:
                    this.MultiLinesSettingCtl.SetProperties(this._currentGraph);
                    break;

                // 多价格类
                case 66:
                case 106:
                case 107:
                    this.TwoConfigLineSettingCtl.SetProperties(this._currentGraph);
                    break;
            }
        }
        private void SetCheckBox(GraphicsBase graphic)
        {
            // Shows the docks and boxes that each ID group offers and ticks them from the drawing.
            // Only boxes set in a branch are updated; the others keep their previous visibility
            // and IsChecked.
            switch (graphic.ID)
            {
                // 显示复选框 和 左右扩展
                case 23:
                case 39:
                case 87:
                case 89:
                case 106:
                case 107:
                    this.ExtendDock.Visibility = Visibility.Visible;
                    this.ArrowDock.Visibility = Visibility.Collapsed;
                    // 显示复选框
                    this.ShowMarkCb.Visibility = Visibility.Visible;
                    // IsShowTextMark is nullable: true gives a ticked box, while false or null
                    // give an unticked one.
                    this.ShowMarkCb.IsChecked = (graphic.IsShowTextMark != null && graphic.IsShowTextMark.Value);
                    // 扩展
                    this.ExtendLeftLineCb.Visibility = Visibility.Visible;
                    this.ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
                    this.ExtendRightLineCb.Visibility = Visibility.Visible;
                    this.ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;

                    this.ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;

                // 只有 显示复选框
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
                    // This group shows only the mark box; both docks are collapsed.
                    this.ShowMarkCb.Visibility = Visibility.Visible;
                    this.ShowMarkCb.IsChecked = (graphic.IsShowTextMark != null && graphic.IsShowTextMark.Value);

                    this.ExtendDock.Visibility = Visibility.Collapsed;
                    this.ArrowDock.Visibility = Visibility.Collapsed;

                    break;

                // 扩展左右
                case GraphicIDs.CrossLineID:
                case 66:
                case 88:
                    this.ExtendDock.Visibility = Visibility.Visible;
                    this.ArrowDock.Visibility = Visibility.Collapsed;

                    this.ShowMarkCb.Visibility = Visibility.Collapsed;
                    this.ExtendLeftLineCb.Visibility = Visibility.Visible;
                    this.ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
                    this.ExtendRightLineCb.Visibility = Visibility.Visible;
                    this.ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;

                    this.ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;

                // 扩展上下
                case GraphicIDs.TimeLineID:
                case 79:
                    this.ShowMarkCb.Visibility = Visibility.Collapsed;
                    this.ExtendDock.Visibility = Visibility.Visible;
                    this.ArrowDock.Visibility = Visibility.Collapsed;

                    this.ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendUpLineCb.Visibility = Visibility.Visible;
                    this.ExtendUpLineCb.IsChecked = graphic.IsExtendUpLine;
                    this.ExtendDownLineCb.Visibility = Visibility.Visible;
                    this.ExtendDownLineCb.IsChecked = graphic.IsExtendDownLine;

                    this.ExtendLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;

                // 扩展整体
                case 93:
                    this.ShowMarkCb.Visibility = Visibility.Collapsed;
                    this.ExtendDock.Visibility = Visibility.Visible;
                    this.ArrowDock.Visibility = Visibility.Collapsed;

                    // ID 93 is the only group that shows the whole-line extension box.
                    this.ExtendLineCb.Visibility = Visibility.Visible;
                    this.ExtendLineCb.IsChecked = graphic.IsExtendLine;

                    this.ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendDownLineCb.Visibility = Visibility.Collapsed;

                    this.ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;
                // 扩展 前后 和  延申箭头
                case 16:
                case GraphicIDs.TrendLineID:
                case GraphicIDs.RayLineID:
                case GraphicIDs.ArrowsLineID:
                    // This is the only group that shows the arrow dock, so the arrow boxes are
                    // ticked only here.
                    this.ExtendDock.Visibility = Visibility.Visible;
                    this.ArrowDock.Visibility = Visibility.Visible;

                    this.ShowMarkCb.Visibility = Visibility.Collapsed;

                    this.ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    this.ExtendLineCb.Visibility = Visibility.Collapsed;

                    this.ExtendStartLineCb.Visibility = Visibility.Visible;
                    this.ExtendEndLineCb.Visibility = Visibility.Visible;

                    this.ExtendStartLineCb.IsChecked = graphic.IsExtendStart;
                    this.ExtendEndLineCb.IsChecked = graphic.IsExtendEnd;

                    this.ArrowStartCb.IsChecked = graphic.IsArrowStart;
                    this.ArrowEndCb.IsChecked = graphic.IsArrowEnd;
                    break;
                // IDs in no group hide the mark box and both docks.
                default:
                    this.ShowMarkCb.Visibility = Visibility.Collapsed; // 没有
                    this.ExtendDock.Visibility = Visibility.Collapsed;
                    this.ArrowDock.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Entry point. It blocks until OK or a cancel path hides the window. A selectedNumber of
        /// -1 opens on the style tab; any other value opens on the key-point tab with that row
        /// focused.
        /// </summary>
        public void SetGraphicsProperty(GraphicsBase graphic, int selectedNumber)
        {
            // Reset first so that an OK from an earlier opening does not carry over.
            ShowDialogResult = false;

            var rect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
            // After the first showing, ActualWidth and ActualHeight keep the last laid-out size,
            // so this centres correctly; the Loaded handler covers the first opening.
            this.Left = (rect.Left + rect.Width / 2) - this.ActualWidth / 2;
            this.Top = (rect.Top + rect.Height / 2) - this.ActualHeight / 2;

            // 窗口初始化
            this.InitProperties(graphic);
            // 先设置为空，否则设置属性时不会应用到图形上
            this._currentGraph = graphic;
            // 手绘线不显示关键点
            if (graphic is GraphicsGraffitiLine)
            {
                // Graffiti lines get no key-point tab, and InitKeyPoints is skipped for them, so
                // no rows are built.
                keyPointTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                keyPointTab.Visibility = Visibility.Visible;
                // Builds the rows after _currentGraph is bound, so the handlers attached to them
                // act on this drawing.
                this.InitKeyPoints(graphic, selectedNumber);
                if (selectedNumber != -1)
                {
                    keyPointTab.IsSelected = true;
                    // Set after _currentGraph is assigned, because the setter writes
                    // SettingKeyPoints on the drawing and redraws it.
                    this.KeyPointsSettingTabSelected = true;
                }
                else
                {
                    // 选择样式设置tab
                    styleTab.IsSelected = true;
                }
            }
            // Overrides the window Title after InitProperties has set the title content from the
            // drawing name.
            DrawlinePropertySettingWindow._drawlinePropertySettingWindow.Title = "设置";
            // Blocks here until OKBtn_Click or CancelSetting hides the window.
            _drawlinePropertySettingWindow.ShowDialog();
            // Once the dialog has returned, the drawing is taken out of key-point editing mode if
            // the window had put it there.
            if (this.KeyPointsSettingTabSelected)
            {
                this.KeyPointsSettingTabSelected = false;
            }
        }
    }
}
