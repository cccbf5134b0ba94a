/*
 * Edits one chart drawing object through a single reused modal dialog that previews every change
 * on the chart and can roll all of it back. SetGraphicsProperty centres the window, lets
 * InitProperties snapshot the object's style into private fields and pick one of five settings
 * panels by graph type, builds editable key-point models plus a parallel snapshot, then blocks in
 * ShowDialog. Checkbox and key-point handlers write straight into the object and redraw it. OK
 * keeps the edits and hides; Cancel, the close button, Esc and an intercepted Closing all call
 * CancelSetting, which writes the snapshot back and hides.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.UI;
using System.Collections.ObjectModel;
using System.Linq;
using Weldalio.EventAggragetor.Event;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// DrawlinePropertySettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlinePropertySettingWindow
    {
        /// <summary>
        /// The one shared instance, built by the static constructor and handed out by GetInstance.
        /// It is hidden rather than closed after each use, so the same window and its controls
        /// serve every graphic that is edited.
        /// </summary>
        private static DrawlinePropertySettingWindow _drawlinePropertySettingWindow;
        private static object _objLock;
        /// <summary>
        /// The graphic being edited. InitProperties sets it to null and SetGraphicsProperty assigns
        /// it only after InitProperties returns, so Checked and Unchecked events raised while the
        /// controls are being synced hit the null guards and change nothing. CancelSetting,
        /// DefaultSetting and the key-point handlers dereference it without a check, so they rely
        /// on that assignment.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// Copies of the graphic's LineConfigs taken by SaveTempPropertyValue when a multi-line or
        /// two-config panel opens. SetTempPropertyValue copies them back by Index on cancel.
        /// </summary>
        private List<LinePropertyConfig> _tempLineConfigs = new List<LinePropertyConfig>();
        /// <summary>
        /// Snapshot models of every key point as it was when the dialog opened, built beside
        /// KeyPointList by InitKeyPoints. CancelSetting feeds them to SetKeyPoints to restore the
        /// original points; OK and Cancel both empty it.
        /// </summary>
        private List<KeyPointSettingModel> _keyPointsInitList = new List<KeyPointSettingModel>();
        /// <summary>
        /// Tip text shown when an Unchecked handler refuses to clear the last remaining extension
        /// direction of a horizontal or vertical line.
        /// </summary>
        private const string LineDirectionTip = "最少选择一个延伸方向";

        /// <summary>
        /// Set to false at the start of SetGraphicsProperty and to true only by OKBtn_Click before
        /// it hides the window. When SetGraphicsProperty returns, a true value therefore means OK
        /// was pressed, and false means the dialog was cancelled or closed.
        /// </summary>
        public bool ShowDialogResult
        {
            get => _showDialogResult;
            set => _showDialogResult = value;
        }

        /// <summary>
        /// One-shot flag between an Unchecked handler and its paired Checked handler. When an
        /// Unchecked handler rejects the change, it sets the flag and sets IsChecked back to true.
        /// WPF raises Checked at once, inside that assignment; the Checked handler sees the flag,
        /// clears it and returns. The graphic is therefore neither written nor redrawn for the
        /// forced re-check.
        /// </summary>
        private bool isCheckCancled = false;

        /// <summary>
        /// From here down to the arrow flags: values read from the graphic when the dialog opens,
        /// which CancelSetting writes back. The text fields are filled only for text graph types
        /// and restored only for GraphicsTextBase graphics.
        /// </summary>
        private string _lineBrushKey;
        private double _lineOpacity;
        private double _lineThickness;
        private int _lineDashType;
        private bool _backgroundVisible;
        private string _backgroundBrushKey;
        private double _backgroundOpacity;
        private string _textBrushKey;
        private bool _borderVisible;
        private double _fontSize;
        private string _fontFamilyName;
        private bool _underline;
        private bool _bold;
        /// <summary>
        /// Nullable to match IsShowTextMark, which is read into it and restored from it.
        /// SetCheckBox treats only true as checked.
        /// </summary>
        private bool? _showMark;
        private bool _extrendLine;
        private bool _extrendLeft;
        private bool _extrendRight;
        private bool _extrendUp;
        private bool _extrendDown;
        private bool _extendStart;
        private bool _extrendEnd;
        private bool _arrowStart;
        private bool _arrowEnd;
        /// <summary>
        /// Editable key-point models shown by KeyPointsCtl. The constructor binds it once as
        /// ItemsSource; later openings clear and refill the same collection, so that binding never
        /// has to be set again.
        /// </summary>
        public ObservableCollection<KeyPointSettingModel> KeyPointList { get; set; } = new ObservableCollection<KeyPointSettingModel>();

        /// <summary>
        /// Starts true, but InitProperties overwrites it on each opening with the stored value for
        /// the graphic's ID. After that, NewLineSettingCb's Checked and Unchecked handlers keep it
        /// in step with the checkbox.
        /// </summary>
        private bool _applyNewLineSetting = true;
        public bool ApplyNewLineSetting
        {
            get => _applyNewLineSetting;
            set => _applyNewLineSetting = value;
        }

        private bool _showDialogResult;

        private bool _keyPointsSettingTabSelected;

        /// <summary>
        /// Selecting the key-point tab puts the graphic into key-point editing mode through
        /// SettingKeyPoints and redraws the chart. The setter dereferences _currentGraph, so it
        /// must not be set before a graphic is assigned. SetGraphicsProperty sets it to true when
        /// opened on a handle and resets it to false once the dialog returns.
        /// </summary>
        public bool KeyPointsSettingTabSelected
        {
            get => _keyPointsSettingTabSelected;
            set
            {
                _keyPointsSettingTabSelected = value;
                if (value)
                {
                    _currentGraph.SettingKeyPoints = true;
                }
                else
                {
                    _currentGraph.SettingKeyPoints = false;
                }

                _currentGraph.ChartFunction.RefreshDrawing();

            }
        }

        /// <summary>
        /// Runs once, on first use of the type. It creates the lock object, merges the
        /// drawing-style resource dictionary into the application resources and only then builds
        /// the instance. That order matters: InitializeComponent can resolve the styles only if the
        /// dictionary is already merged. Application.Current must exist at that moment.
        /// </summary>
        static DrawlinePropertySettingWindow()
        {
            _objLock = new object();
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://Application:,,,/Weldalio.DataVisualization.Component;component/UniversalComponent/DrawLineTool/DrawLineResources/DrawlineStylesResource.xaml")
            });
            _drawlinePropertySettingWindow = new DrawlinePropertySettingWindow();
        }

        /// <summary>
        /// Private, so GetInstance is the only way to reach the window. The constructor wires Esc
        /// and window closing to the rollback path, binds the key-point list and makes the main
        /// window the owner.
        /// </summary>
        private DrawlinePropertySettingWindow() : base(false, false)
        {
            this.InitializeComponent();
            this.EnableEscapeQuit();
            // Esc runs the same rollback as Cancel, so leaving with the keyboard also undoes the
            // live preview.
            EscCloseWindowEvent += EscCloseWindow_Event;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DrawlinePropertySettingWindow_Closing);
            this.HideMaxAndMinBtn();
            KeyPointsCtl.ItemsSource = KeyPointList;
            ShowInTaskbar = false;
            this.Owner = Application.Current.MainWindow;
        }

        public static DrawlinePropertySettingWindow GetInstance()
        {
            return _drawlinePropertySettingWindow;
        }

        /// <summary>
        /// The caption bar's close button is routed to CancelSetting instead of closing the window,
        /// which keeps the shared instance usable.
        /// </summary>
        private void WeldalioWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CloseButton.Click += CloseButton_Click;
        }

        /// <summary>
        /// When the chart's Containers is non-null, the close request is cancelled and turned into
        /// a rollback plus Hide, so the instance survives for reuse. When Containers is null the
        /// window really closes, and that instance cannot be shown again.
        /// </summary>
        private void DrawlinePropertySettingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_currentGraph.ChartFunction.Containers != null)
            {
                e.Cancel = true;
                CancelSetting();
            }
        }

        /// <summary>
        /// Clicking this text resets the graphic to the configured defaults through DefaultSetting.
        /// The snapshot is untouched, so Cancel still restores the values the dialog opened with.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DefaultSetting();
        }

        /// <summary>
        /// Marking the preview event as handled stops the double-click from reaching any handler
        /// further along the route.
        /// </summary>
        private void CaptionBar_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 屏蔽双击事件
            e.Handled = true;
        }

        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            this.CancelSetting();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.CancelSetting();
        }

        /// <summary>
        /// The edits are already live on the graphic, so OK only has to commit pending time text
        /// and drop the edit state. UpdateTime is called on every model first, so a time still
        /// being typed is applied before the lists are cleared.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in KeyPointList)
            {
                item.UpdateTime();

            }
            // Clearing the snapshot list means a later close cannot restore points from this
            // session. ShowDialogResult is set before Hide, so it is true when ShowDialog returns.
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            ShowDialogResult = true;
            this.Hide();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.CancelSetting();
        }

        /// <summary>
        /// The null check covers the Checked event that SetCheckBox raises while InitProperties has
        /// _currentGraph set to null.
        /// </summary>
        private void ShowMarkCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ShowMarkCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Skips the forced re-check raised by ExtendLefLineCb_Unchecked; otherwise it writes the
        /// flag to the graphic and redraws.
        /// </summary>
        private void ExtendLefLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (isCheckCancled)
            {
                isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLeftLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// A horizontal line must keep at least one of left and right. Example: with both on,
        /// unchecking left finds right still set, so left becomes false and the chart redraws.
        /// Unchecking right next finds left false, so the tip is shown, the flag is set and the box
        /// is re-checked, and IsExtendRightLine stays true.
        /// </summary>
        private void ExtendLefLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                if (_currentGraph.ID == (int)GraphType.GraphHorizontalLine && !_currentGraph.IsExtendRightLine)
                {
                    this.ShowDefaultTipByText(DirectionType.Bottom, TipIconType.FORBIDDEN, LineDirectionTip);
                    isCheckCancled = true;
                    (sender as CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendLeftLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Same flag handling as the left box: the forced re-check from the paired Unchecked
        /// handler is consumed here without touching the graphic.
        /// </summary>
        private void ExtendRightLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (isCheckCancled)
            {
                isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendRightLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Mirror of the left rule: right may be cleared on a horizontal line only while left is
        /// still on. Other graph types clear the flag with no check.
        /// </summary>
        private void ExtendRightLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                if (_currentGraph.ID == (int)GraphType.GraphHorizontalLine && !_currentGraph.IsExtendLeftLine)
                {
                    this.ShowDefaultTipByText(DirectionType.Bottom, TipIconType.FORBIDDEN, LineDirectionTip);
                    isCheckCancled = true;
                    (sender as CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendRightLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Consumes the forced re-check from ExtendUpLineCb_Unchecked; otherwise it sets the up
        /// extension and redraws.
        /// </summary>
        private void ExtendUpLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (isCheckCancled)
            {
                isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendUpLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// A vertical line must keep at least one of up and down. Unchecking up while down is
        /// already off shows the tip and puts the box back to checked; the graphic keeps
        /// IsExtendUpLine set to true.
        /// </summary>
        private void ExtendUpLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                if (_currentGraph.ID == (int)GraphType.GraphVerticalLine && !_currentGraph.IsExtendDownLine)
                {
                    this.ShowDefaultTipByText(DirectionType.Bottom, TipIconType.FORBIDDEN, LineDirectionTip);
                    isCheckCancled = true;
                    (sender as CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendUpLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        /// <summary>
        /// Consumes the forced re-check from ExtendDownLineCb_Unchecked; otherwise it sets the down
        /// extension and redraws.
        /// </summary>
        private void ExtendDownLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (isCheckCancled)
            {
                isCheckCancled = false;
                return;
            }
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendDownLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Mirror of the up rule: down may be cleared on a vertical line only while up is still on.
        /// </summary>
        private void ExtendDownLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                if (_currentGraph.ID == (int)GraphType.GraphVerticalLine && !_currentGraph.IsExtendUpLine)
                {
                    this.ShowDefaultTipByText(DirectionType.Bottom, TipIconType.FORBIDDEN, LineDirectionTip);
                    isCheckCancled = true;
                    (sender as CheckBox).IsChecked = true;
                    return;
                }
                _currentGraph.IsExtendDownLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Only records the checkbox state; nothing on the graphic changes and no redraw happens.
        /// </summary>
        private void NewLineSettingCb_Checked(object sender, RoutedEventArgs e)
        {
            ApplyNewLineSetting = true;
        }

        /// <summary>
        /// Unlike the extension handlers, the arrow handlers also check ChartFunction for null
        /// before redrawing; the flag itself is still set.
        /// </summary>
        private void ArrowStartCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowStart = true;
                if(_currentGraph.ChartFunction != null)
                    _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ArrowStartCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowStart = false;
                if (_currentGraph.ChartFunction != null)
                    _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ArrowEndCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowEnd = true;
                if (_currentGraph.ChartFunction != null)
                    _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        private void ArrowEndCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowEnd = false;
                if (_currentGraph.ChartFunction != null)
                    _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// The single extension flag, shown only for the Gann box by SetCheckBox.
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
        /// Start and end extension flags, shown for trend lines, rays, extended lines and arrows.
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
        /// Counterpart of NewLineSettingCb_Checked; only the property changes.
        /// </summary>
        private void NewLineSettingCb_Unchecked(object sender, RoutedEventArgs e)
        {
            ApplyNewLineSetting = false;
        }

        /// <summary>
        /// 拖动关键点文本显示图形关键点位置发生变化，触发“KeyPoint_SelectedPointIndexChanged”事件
        /// </summary>
        /// <param name="index"></param>
        private void KeyPoint_SelectedPointIndexChanged(int index)
        {
            //矩形特殊处理
            if (_currentGraph is GraphicsRectangleBase && index == 2)
            {
                // Rectangles number their handles differently from the list. InitKeyPoints focuses
                // list entry 2 when handle 5 is selected, so entry 2 is turned back into handle 5
                // here. Every other index is passed through unchanged.
                index = 5;
            }

            // The selected handle is written and the chart redrawn only when the value actually
            // changes, so repeated notifications for the same point cost nothing.
            if (_currentGraph.SelectedHandleNumber != index)
            {
                _currentGraph.SelectedHandleNumber = index;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// 关键点文本显示发生变化，触发“KeyPoint_KeyPointChanged”事件
        /// </summary>
        private void KeyPoint_KeyPointChanged()
        {
            // All edited models are pushed into XmlPointData by position. XmlPointToKeyPoint then
            // rebuilds the drawable points from the chart's candle times, and the chart is redrawn
            // only when that conversion reports true. CancelSetting runs the same sequence with
            // the snapshot list.
            SetKeyPoints(KeyPointList.ToList());
            var datetimes = _currentGraph.ChartFunction.GetAllCandleDateTimes(out double minimumTickValue, out DateTime maxDateTimePlus2, out int VisibleTimePeriodsCount);
            if (_currentGraph.XmlPointToKeyPoint(datetimes, minimumTickValue, maxDateTimePlus2, VisibleTimePeriodsCount))
            {
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }
        private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Assumes the sender is a Control whose DataContext is a KeyPointSettingModel. The
            // model is marked focused and its time text is committed as soon as the control gains
            // focus.
            var model = (sender as Control).DataContext as KeyPointSettingModel;
            model.PointFocused = true;
            model.UpdateTime();
        }
        private void TimeTbx_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Marks the model focused like Control_GotKeyboardFocus but, unlike it, does not call
            // UpdateTime.
            var model = (sender as Control).DataContext as KeyPointSettingModel;
            model.PointFocused = true;
        }
        private void hourTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the spun value straight from the text box into the model's hour. The same
            // pattern follows for minutes and seconds; each needs a NumbiricTextBox whose
            // DataContext is a KeyPointSettingModel.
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
        /// Clicking the surrounding border commits the pending time text of every key point.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (var item in KeyPointList)
            {
                item.UpdateTime();
            }
        }

        private void FlightDoubleOnlyTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region 界面设置
        /// <summary>
        /// Prepares the dialog for a new graphic. It sets the caption, nulls _currentGraph so
        /// control syncing cannot write into any graphic, and loads the stored apply-to-new-lines
        /// value for this graph type. The switch shows exactly one of five panels for the listed
        /// types, snapshots the fields CancelSetting restores and loads the panel from the graphic.
        /// The multi-line and two-config groups also copy LineConfigs.
        /// </summary>
        private void InitProperties(GraphicsBase graphic)
        {
            title = graphic.Name + "设置";
            SetTitleContent(title);
            _currentGraph = null;
            ApplyNewLineSetting = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphic.ID);
            // Assigning IsChecked raises Checked or Unchecked, whose handlers write the same value
            // back into ApplyNewLineSetting.
            NewLineSettingCb.IsChecked = ApplyNewLineSetting;
            switch ((GraphType)graphic.ID)
            {
                case GraphType.GraphRectangle:
                case GraphType.GraphRay: //射线
                case GraphType.GraphExtendedLine: //延长线
                case GraphType.GraphHorizontalLine: //水平直线
                case GraphType.GraphLinesRegression://回归线
                case GraphType.GraphFibTimeZone:
                case GraphType.GraphFiboArc:
                case GraphType.GraphFiboCircle:
                case GraphType.GraphFiboFan:
                case GraphType.GraphTriangle:
                case GraphType.GraphVerticalLine:
                case GraphType.GraphArrow:
                case GraphType.GraphFib18Line:
                case GraphType.GraphFib234Trend:
                case GraphType.GraphDoubleLine:
                case GraphType.GraphTrendLine:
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
                case GraphType.GraphNewBoxLine: //箱体线
                case GraphType.GraphProfitLossLong:
                case GraphType.GraphProfitLossShort:
                case GraphType.GraphFibExpansion:
                case GraphType.GraphRegressionTrend:
                case GraphType.GraphFib1618Line:
                case GraphType.GraphFibChannel:
                case GraphType.GraphFibArcTime:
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
                case GraphType.GraphText: //文字
                case GraphType.GraphArrowMarkDown:
                case GraphType.GraphArrowMarker:
                case GraphType.GraphArrowMarkUp: //箭头标记
                case GraphType.GraphCallout: //标注
                    LineSettingCtl.Visibility = Visibility.Collapsed;
                    GraphSettingCtl.Visibility = Visibility.Collapsed;
                    TextSettingCtl.Visibility = Visibility.Visible;
                    MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    // Text-type graphics also snapshot font colour, size, family, underline, bold
                    // and border visibility, because CancelSetting restores these for
                    // GraphicsTextBase.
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
                case GraphType.GraphFibonacci://斐波那契
                case GraphType.GraphGannSquare: //江恩方形
                case GraphType.GraphGannSquareFixed: //江恩方形固定
                case GraphType.GraphGannBox://江恩箱体
                case GraphType.GraphPolyline:
                case GraphType.GraphSpeedResistLine:
                case GraphType.GraphReviseLine://修正轨道线
                case GraphType.FiboTimeExtension:
                    LineSettingCtl.Visibility = Visibility.Collapsed;
                    GraphSettingCtl.Visibility = Visibility.Collapsed;
                    TextSettingCtl.Visibility = Visibility.Collapsed;
                    MultiLinesSettingCtl.Visibility = Visibility.Visible;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    _lineBrushKey = graphic.LineBrushKey;
                    _lineOpacity = graphic.LineOpacity;
                    _lineThickness = graphic.LineThickness;
                    _lineDashType = graphic.DashLineType;
                    // The line configs are copied before the panel loads, so edits made through
                    // the panel do not reach the copy.
                    SaveTempPropertyValue(graphic);
                    MultiLinesSettingCtl.SetProperties(graphic);
                    break;
                case GraphType.GraphParallelLine:
                case GraphType.GraphOverlapLine:
                case GraphType.GraphSymmetryTrendLine:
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
                default:
                    break;
            }
            // Runs for every graph type, including ones the switch ignores, so background and flag
            // snapshots and checkbox states are always refreshed.
            InitCheckBoxVisibility(graphic);
        }

        /// <summary>
        /// Snapshots the background and all extension, arrow and mark flags, whatever the graph
        /// type, then shows and sets the matching checkboxes.
        /// </summary>
        private void InitCheckBoxVisibility(GraphicsBase graphic)
        {
            _backgroundVisible = graphic.BackgroundVisible;
            _backgroundBrushKey = graphic.BackgroundBrushKey;
            _backgroundOpacity = graphic.BackgroundOpacity;
            _showMark = graphic.IsShowTextMark;
            _extrendLine = graphic.IsExtendLine;
            _extrendDown = graphic.IsExtendDownLine;
            _extrendRight = graphic.IsExtendRightLine;
            _extrendUp = graphic.IsExtendUpLine;
            _extrendLeft = graphic.IsExtendLeftLine;
            _extendStart = graphic.IsExtendStart;
            _extrendEnd = graphic.IsExtendEnd;
            _arrowEnd = graphic.IsArrowEnd;
            _arrowStart = graphic.IsArrowStart;

            SetCheckBox(graphic);
        }

        /// <summary>
        /// Rolls the graphic back to the values captured at opening. The line brush is restored
        /// only when the graphic is not using its object colour. Text fields are restored only for
        /// GraphicsTextBase and line configs only for GraphicsMultiScaleLinesBase. Flags and key
        /// points are restored every time. It needs a non-null _currentGraph and ends by hiding the
        /// window, which returns from ShowDialog.
        /// </summary>
        private void CancelSetting()
        {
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
            _currentGraph.IsExtendStart = _extendStart;
            _currentGraph.IsExtendEnd = _extrendEnd;
            _currentGraph.IsArrowEnd = _arrowEnd;
            _currentGraph.IsArrowStart = _arrowStart;
            // Restores the original price, time and distance of each point, then re-derives the
            // drawable points the same way KeyPoint_KeyPointChanged does, redrawing only when
            // XmlPointToKeyPoint returns true.
            SetKeyPoints(_keyPointsInitList);

            var datetimes = _currentGraph.ChartFunction.GetAllCandleDateTimes(out double minimumTickValue, out DateTime maxDateTimePlus2, out int VisibleTimePeriodsCount);
            if (_currentGraph.XmlPointToKeyPoint(datetimes, minimumTickValue, maxDateTimePlus2, VisibleTimePeriodsCount))
            {
                _currentGraph.ChartFunction.RefreshDrawing();
            }
            // Both lists are emptied so no models from this graphic stay bound; the next opening
            // rebuilds them.
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            Hide();
        }

        /// <summary>
        /// Pairs models with XmlPointData by position: the first model updates point 0, the second
        /// point 1, and so on. Models beyond the point count are ignored. A price that does not
        /// parse becomes 0, for example "12.5" gives 12.5 but an empty or non-numeric text gives 0.
        /// The time comes from SelectedDateTime and the distance is copied as is.
        /// </summary>
        private void SetKeyPoints(List<KeyPointSettingModel> keyPointSettings)
        {
            int index = 0;
            foreach (var item in keyPointSettings)
            {
                if (_currentGraph.XmlPointData.Count > index)
                {
                    if (double.TryParse(item.Price, out double price))
                    {
                        _currentGraph.XmlPointData[index].Price = price;
                    }
                    else
                    {
                        _currentGraph.XmlPointData[index].Price = 0;
                    }
                    _currentGraph.XmlPointData[index].RealTime = item.SelectedDateTime;
                    _currentGraph.XmlPointData[index].Distance = item.Distance;
                    index++;
                }
            }
        }

        /// <summary>
        /// Builds new LinePropertyConfig objects that copy Index, Scale, Brushkey, IsChecked and
        /// Opacity, so later changes to the graphic's configs leave the copy unchanged. The list is
        /// cleared first, so only the latest opening's configs are kept.
        /// </summary>
        private void SaveTempPropertyValue(GraphicsBase graphicsMulti)
        {
            _tempLineConfigs.Clear();
            for (int i = 0; i < graphicsMulti.LineConfigs.Count; i++)
            {
                var config = new LinePropertyConfig
                {
                    Index = graphicsMulti.LineConfigs[i].Index,
                    Scale = graphicsMulti.LineConfigs[i].Scale,
                    Brushkey = graphicsMulti.LineConfigs[i].Brushkey,
                    IsChecked = graphicsMulti.LineConfigs[i].IsChecked,
                    Opacity = graphicsMulti.LineConfigs[i].Opacity
                };
                _tempLineConfigs.Add(config);
            }
        }

        /// <summary>
        /// Each of the graphic's configs is matched to its copy by Index, and the first match wins.
        /// A config with no copy keeps its current values.
        /// </summary>
        private void SetTempPropertyValue()
        {
            foreach (var lineConfig in _currentGraph.LineConfigs)
            {
                var tempConfig = _tempLineConfigs.Find(x => x.Index == lineConfig.Index);
                if (tempConfig != null)
                {
                    lineConfig.Scale = tempConfig.Scale;
                    lineConfig.Brushkey = tempConfig.Brushkey;
                    lineConfig.Opacity = tempConfig.Opacity;
                    lineConfig.IsChecked = tempConfig.IsChecked;
                }
            }
        }

        /// <summary>
        /// Resets the graphic to the defaults. Generic line and background defaults come first;
        /// text subclasses then override the font colour and background. Callout and plain text
        /// also override the border brush, while the three arrow marks keep the generic line brush.
        /// Multi-scale graphics reset their own line set. The extension, arrow and mark flags are
        /// then cleared and re-enabled per type, the chart is redrawn, and the panel and checkboxes
        /// are refreshed from the graphic. Key points are not touched.
        /// </summary>
        private void DefaultSetting()
        {
            //初始化图元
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
                    _currentGraph.BackgroundOpacity= DrawlineConfigSetting.DefaultArrowMarkUpBackgroundOpacity;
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
            // Shown marks default to on, while every extension and arrow flag starts off before
            // the type-specific defaults below.
            _currentGraph.IsShowTextMark = true;
            _currentGraph.IsExtendStart = false;
            _currentGraph.IsExtendEnd = false;
            _currentGraph.IsArrowStart = false;
            _currentGraph.IsArrowEnd = false;


            // Per-type defaults: an extended line reaches both ways, a ray extends from its end
            // and an arrow draws its end arrow. Horizontal and vertical lines get both of their
            // directions, which keeps the at-least-one-direction rule of their Unchecked handlers
            // satisfied.
            if (_currentGraph.ID == (int)GraphType.GraphExtendedLine)
            {
                _currentGraph.IsExtendStart = true;
                _currentGraph.IsExtendEnd = true;
            }
            else if (_currentGraph.ID == (int)GraphType.GraphRay)
            {
                _currentGraph.IsExtendEnd = true;
            }
            else if (_currentGraph.ID == (int)GraphType.GraphArrow)
            {
                _currentGraph.IsArrowEnd = true;
            }
            else if (_currentGraph.ID == (int)GraphType.GraphHorizontalLine)
            {
                _currentGraph.IsExtendLeftLine = true;
                _currentGraph.IsExtendRightLine = true;
            }
            else if (_currentGraph.ID == (int)GraphType.GraphVerticalLine)
            {
                _currentGraph.IsExtendDownLine = true;
                _currentGraph.IsExtendUpLine = true;
            }
            // Checking the box raises its Checked handler, which sets ApplyNewLineSetting to true.
            NewLineSettingCb.IsChecked = true;
            _currentGraph.ChartFunction.RefreshDrawing();
            // Reloads the visible panel and then the checkboxes from the reset graphic. With
            // _currentGraph now set, the Checked and Unchecked events this raises write the same
            // default values back to it.
            SetDefaultUI();
            SetCheckBox(_currentGraph);
        }

        /// <summary>
        /// On a sub chart, the range is the indicator value at the top pixel (0) and at the plot
        /// area's bottom. On the main chart, the candle maximum and minimum are used, or the trend
        /// Y axis at ratios 1 and 0, and then the range is widened: high = max + 99 × span, low =
        /// min − 9 × span. Example: max 110, min 100 gives a span of 10, so high = 1100 and low =
        /// 10. The result also sets the two-config panel's price limits.
        /// </summary>
        private void GetPriceRange(GraphicsBase graphic, out double highPrice, out double lowPrice)
        {
            if (graphic.ChartFunction.IsDeputyChart)
            {
                highPrice = graphic.ChartFunction.DataProvider.indicatorCollection.GetYValueByMouseY(0);
                lowPrice = graphic.ChartFunction.DataProvider.indicatorCollection.GetYValueByMouseY(graphic.ChartFunction.PlotAreaData().GetPlotArea().Bottom);
            }
            else
            {
                double maxPrice, minPrice;
                if (graphic.ChartFunction.IsCandle())
                {
                    maxPrice = graphic.ChartFunction.DataProvider.candleDataCollection.maxPrice;
                    minPrice = graphic.ChartFunction.DataProvider.candleDataCollection.minPrice;
                }
                else
                {
                    maxPrice = graphic.ChartFunction.DataProvider.trendDataCollection.GetYAxis().ConvertRatioToPrice(1);
                    minPrice = graphic.ChartFunction.DataProvider.trendDataCollection.GetYAxis().ConvertRatioToPrice(0);
                }
                highPrice = maxPrice + 99 * (maxPrice - minPrice);
                lowPrice = minPrice - 9 * (maxPrice - minPrice);
            }

            TwoConfigLineSettingCtl.MaxPrice = highPrice;
            TwoConfigLineSettingCtl.MinPrice = lowPrice;
        }

        /// <summary>
        /// Rebuilds both key-point lists for the graphic. Each entry in XmlPointData yields an
        /// editable model, numbered from 1, in KeyPointList and a plain snapshot model in
        /// _keyPointsInitList. The entry whose number equals selectedNumber gets the initial focus.
        /// </summary>
        private void InitKeyPoints(GraphicsBase graphic, int selectedNumber)
        {
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            //矩形特殊处理
            if (graphic is GraphicsRectangleBase)
            {
                // For rectangles, handle 2 becomes list entry 3 and handle 5 becomes list entry 2.
                // The 5-to-2 check comes second, so a handle 2 already turned into 3 is not
                // changed again.
                if (selectedNumber == 2)
                {
                    selectedNumber = 3;
                }

                if (selectedNumber == 5)
                {
                    selectedNumber = 2;
                }
            }

            int num = 1;
            var digit = graphic.ChartFunction.GetDigit();
            var priceStep = graphic.ChartFunction.GetPriceStep();
            // Drops the first character of the digit string and parses the rest as the number of
            // decimals used for rounding; a remainder that does not parse gives 0. Remove needs
            // the string to be non-empty.
            if (!int.TryParse(digit.Remove(0, 1), out int decimalDigits))
            {
                decimalDigits = 0;
            }
            // These starting values are always replaced, because GetPriceRange must assign both
            // out parameters.
            double highPrice = 99999;
            double lowPrice = -999;
            GetPriceRange(graphic, out highPrice, out lowPrice);

            // The dates offered by the date picker: the keys of the candle cache on candle charts,
            // otherwise the trend X-axis scales.
            List<DateTime> allDateTimes = new List<DateTime>();

            if (graphic.ChartFunction.IsCandle())
            {
                allDateTimes = graphic.ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData().Keys.ToList();
            }
            else
            {
                allDateTimes = graphic.ChartFunction.DataProvider.trendDataCollection.GetXAxis().scales;
            }

            foreach (var keyPointData in graphic.XmlPointData)
            {
                // Cross-period lines show the point's current display time instead of its real
                // time. The snapshot model below always uses the real time.
                KeyPointSettingModel keyPointSetting = new KeyPointSettingModel(num, keyPointData.RealTime);
                if (graphic.IsCrossPeriodLine)
                {
                    keyPointSetting = new KeyPointSettingModel(num, keyPointData.CurrentDisplayTime);
                }
                keyPointSetting.HighestPrice = Math.Round(highPrice, decimalDigits);
                keyPointSetting.LowestPrice = Math.Round(lowPrice, decimalDigits);
                keyPointSetting.Digit = digit;
                keyPointSetting.DecimalDigit = graphic.ChartFunction.Decimals;
                if (num == selectedNumber)
                {
                    keyPointSetting.InitFocus = true;
                }
                // Distance and base date are filled only when the graphic has a base point.
                if (graphic.XmlBasePoint != null)
                {
                    keyPointSetting.BasePointDateTime = graphic.XmlBasePoint.RealTime;
                    keyPointSetting.Distance = keyPointData.Distance;
                }
                keyPointSetting.AllDateTimes = allDateTimes;

                // Year 1 is the year of default(DateTime), so a point with no time gets a
                // zero-height date row. Otherwise the row is 32 high, the time picker is hidden
                // for periods longer than a day, and the seconds field is shown only for
                // second-based periods.
                if (keyPointData.RealTime.Year == 1)
                {
                    keyPointSetting.DateHeight = 0;
                }
                else
                {
                    keyPointSetting.DateHeight = 32;
                    Period graphicPeriod = graphic.ChartFunction.GetPeriod();

                    if (graphicPeriod.IsOverDay)
                    {
                        keyPointSetting.TimePickerVisibilty = Visibility.Collapsed;
                    }
                    else
                    {
                        keyPointSetting.TimePickerVisibilty = Visibility.Visible;
                        if (graphicPeriod.IsSecond)
                        {
                            keyPointSetting.SecondVisibility = Visibility.Visible;
                        }
                        else
                        {
                            keyPointSetting.SecondVisibility = Visibility.Collapsed;
                        }
                    }
                }

                keyPointSetting.PriceStep = priceStep;
                keyPointSetting.Price = keyPointData.Price.ToString();

                // Box lines and regression trends hide the price field for every point;
                // profit-and-loss graphics hide it only for their second point.
                if (graphic is GraphicsNewBoxLine || graphic is GraphicsRegressionTrend)
                {
                    keyPointSetting.PriceVisibility = Visibility.Collapsed;
                }

                if (graphic is GraphicsProfitLossbase && num == 2)
                {
                    keyPointSetting.PriceVisibility = Visibility.Collapsed;
                }

                KeyPointList.Add(keyPointSetting);

                // The handlers are attached after the model is added, so edits to any listed point
                // update the graphic live and move its selected handle.
                keyPointSetting.KeyPointChanged += KeyPoint_KeyPointChanged;
                keyPointSetting.SelectedPointIndexChanged += KeyPoint_SelectedPointIndexChanged;

                // The snapshot holds the original price and distance, and the time given to its
                // constructor. It has no handlers, so it never changes while the dialog is open.
                KeyPointSettingModel keyPointSetting2 = new KeyPointSettingModel(num, keyPointData.RealTime);
                keyPointSetting2.HighestPrice = Math.Round(highPrice, decimalDigits);
                keyPointSetting2.LowestPrice = Math.Round(lowPrice, decimalDigits);
                keyPointSetting2.Digit = digit;
                keyPointSetting2.DecimalDigit = graphic.ChartFunction.Decimals;
                keyPointSetting2.Price = keyPointData.Price.ToString();
                keyPointSetting2.Distance = keyPointData.Distance;
                _keyPointsInitList.Add(keyPointSetting2);
                num++;
            }
            // A selected number larger than the point count, for example 3 on a two-point graphic,
            // resets the graphic's handle selection to -1 and redraws. An input of -1 never passes
            // this test.
            if (selectedNumber > graphic.XmlPointData.Count)
            {
                graphic.SelectedHandleNumber = -1;//防止时间设置点击确定按钮后，选定点为999;
                graphic.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Reloads whichever panel InitProperties showed for this graph type, so DefaultSetting's
        /// reset values appear in the controls. Its type groups match InitProperties'.
        /// </summary>
        private void SetDefaultUI()
        {
            switch ((GraphType)_currentGraph.ID)
            {
                case GraphType.GraphRectangle:
                case GraphType.GraphHorizontalLine:
                case GraphType.GraphVerticalLine:
                case GraphType.GraphExtendedLine:
                case GraphType.GraphArrow:
                case GraphType.GraphRay:
                case GraphType.GraphLinesRegression:
                case GraphType.GraphFibTimeZone:
                case GraphType.GraphFiboArc:
                case GraphType.GraphFiboCircle:
                case GraphType.GraphFiboFan:
                case GraphType.GraphTriangle:
                case GraphType.GraphTrendLine:
                case GraphType.GraphFib234Trend:
                case GraphType.GraphFib18Line:
                case GraphType.GraphDoubleLine:
                    LineSettingCtl.SetProperties(_currentGraph);
                    break;
                case GraphType.GraphNewBoxLine:
                case GraphType.GraphProfitLossLong:
                case GraphType.GraphProfitLossShort:
                case GraphType.GraphRegressionTrend:
                case GraphType.GraphFibChannel:
                case GraphType.GraphFibArcTime:
                case GraphType.GraphFibExpansion:
                case GraphType.GraphFib1618Line:
                    GraphSettingCtl.SetProperties(_currentGraph);
                    break;
                case GraphType.GraphText:
                case GraphType.GraphArrowMarkDown:
                case GraphType.GraphArrowMarker:
                case GraphType.GraphArrowMarkUp:
                case GraphType.GraphCallout:
                        TextSettingCtl.SetProperties(_currentGraph);
                    break;
                case GraphType.GraphFibonacci:
                case GraphType.GraphGannSquare:
                case GraphType.GraphGannSquareFixed:
                case GraphType.GraphSpeedResistLine:
                case GraphType.GraphReviseLine:
                case GraphType.GraphGannBox:
                case GraphType.FiboTimeExtension:
                case GraphType.GraphPolyline:
                        MultiLinesSettingCtl.SetProperties(_currentGraph);
                    break;
                case GraphType.GraphParallelLine:
                case GraphType.GraphOverlapLine:
                case GraphType.GraphSymmetryTrendLine:
                    TwoConfigLineSettingCtl.SetProperties(_currentGraph);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the extension, arrow and mark controls that apply to the graph type and loads
        /// their states from the graphic. Boxes a case does not set keep their earlier IsChecked
        /// but stay hidden, either collapsed themselves or inside a collapsed dock. Types not
        /// listed hide both docks and the mark box.
        /// </summary>
        private void SetCheckBox(GraphicsBase graphic)
        {
            switch ((GraphType)graphic.ID)
            {
                //G2-20分屏新增左右延长线
                case GraphType.GraphFibonacci:
                // Horizontal-style multi-line tools: the mark box plus the left and right
                // extensions.
                case GraphType.GraphPolyline:
                case GraphType.GraphSpeedResistLine:
                case GraphType.FiboTimeExtension:
                case GraphType.GraphOverlapLine:
                case GraphType.GraphSymmetryTrendLine:
                    ExtendDock.Visibility = Visibility.Visible;
                    ArrowDock.Visibility = Visibility.Collapsed;
                    ShowMarkCb.Visibility = Visibility.Visible;
                    ShowMarkCb.IsChecked = graphic.IsShowTextMark == true;
                    ExtendLeftLineCb.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
                    ExtendRightLineCb.Visibility = Visibility.Visible;
                    ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;
                // These tools show only the mark box; both docks are collapsed.
                case GraphType.GraphFibTimeZone:
                case GraphType.GraphFiboArc:
                case GraphType.GraphFiboCircle:
                case GraphType.GraphFiboFan:
                case GraphType.GraphFib18Line:
                case GraphType.GraphFib234Trend:
                case GraphType.GraphReviseLine:
                case GraphType.GraphGannSquareFixed:
                case GraphType.GraphGannSquare:
                case GraphType.GraphFibExpansion:
                case GraphType.GraphFib1618Line:
                    ShowMarkCb.Visibility = Visibility.Visible;
                    ShowMarkCb.IsChecked = graphic.IsShowTextMark==true;
                    ExtendDock.Visibility = Visibility.Collapsed;
                    ArrowDock.Visibility = Visibility.Collapsed;
                    break;
                // Vertical-style tools use the up and down extensions, which the Unchecked
                // handlers guard when the graph is a vertical line.
                case GraphType.GraphVerticalLine:
                case GraphType.GraphFibArcTime:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Visible;
                    ArrowDock.Visibility = Visibility.Collapsed;
                    ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    ExtendUpLineCb.Visibility = Visibility.Visible;
                    ExtendUpLineCb.IsChecked = graphic.IsExtendUpLine;
                    ExtendDownLineCb.Visibility = Visibility.Visible;
                    ExtendDownLineCb.IsChecked = graphic.IsExtendDownLine;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;
                case GraphType.GraphGannBox:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Visible;
                    ArrowDock.Visibility = Visibility.Collapsed;
                    ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Visible;
                    ExtendLineCb.IsChecked = graphic.IsExtendLine;
                    ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;
                // Horizontal-style tools without a mark use only left and right; for a horizontal
                // line, at least one must stay checked.
                case GraphType.GraphHorizontalLine:
                case GraphType.GraphParallelLine:
                case GraphType.GraphFibChannel://斐波那契通道
                    ExtendDock.Visibility = Visibility.Visible;
                    ArrowDock.Visibility = Visibility.Collapsed;
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendLeftLineCb.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
                    ExtendRightLineCb.Visibility = Visibility.Visible;
                    ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    ExtendStartLineCb.Visibility = Visibility.Collapsed;
                    ExtendEndLineCb.Visibility = Visibility.Collapsed;
                    break;
                // Straight-line tools are the only ones that show the arrow dock. They also get
                // the start and end extensions.
                case GraphType.GraphTrendLine:
                case GraphType.GraphRay:
                case GraphType.GraphExtendedLine:
                case GraphType.GraphArrow:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Visible;
                    ArrowDock.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    ExtendStartLineCb.Visibility = Visibility.Visible;
                    ExtendStartLineCb.IsChecked = graphic.IsExtendStart;
                    ExtendEndLineCb.Visibility = Visibility.Visible;
                    ExtendEndLineCb.IsChecked = graphic.IsExtendEnd;
                    ArrowStartCb.IsChecked = graphic.IsArrowStart;
                    ArrowEndCb.IsChecked = graphic.IsArrowEnd;
                    break;
                default:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Collapsed;
                    ArrowDock.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// 画图工具的显示设置
        /// </summary>
        /// <param name="graphic">图元</param>
        /// <param name="selectedNumber">选中了设置的圆点</param>
        public void SetGraphicsProperty(GraphicsBase graphic, int selectedNumber)
        {
            // Cleared first, so only an OK during this opening can leave it true.
            ShowDialogResult = false;
            // Centres the window in the working area of the screen under the mouse, using the size
            // from this reused window's last layout. Example: a working area at left 0 with width
            // 1920 and a window width of 600 gives Left = 0 + 960 − 300 = 660.
            var point = ScreenHelper.GetDpiAdaptiveMousePoint();
            var primaryScreenworkingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(point);
            Left = primaryScreenworkingArea.Left + primaryScreenworkingArea.Width / 2 - ActualWidth / 2;
            Top = primaryScreenworkingArea.Top + primaryScreenworkingArea.Height / 2 - ActualHeight / 2;

            // InitProperties must run before _currentGraph is assigned, so the checkbox events it
            // triggers find null and leave the graphic alone.
            InitProperties(graphic);
            _currentGraph = graphic;
            // Graffiti lines get no key-point tab and no key-point models, so both lists stay as
            // the last OK or Cancel left them, which is empty.
            if (graphic is GraphicsGraffitiLine)
            {
                keyPointTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                keyPointTab.Visibility = Visibility.Visible;
                InitKeyPoints(graphic, selectedNumber);
                // -1 means no handle was chosen, so the dialog opens on the style tab. Any other
                // value opens on the key-point tab and puts the graphic into key-point mode.
                if (selectedNumber != -1)
                {
                    keyPointTab.IsSelected = true;
                    KeyPointsSettingTabSelected = true;
                }
                else
                {
                    styleTab.IsSelected = true;
                }
            }
            _drawlinePropertySettingWindow.Title = "设置";
            // Blocks until OK or CancelSetting hides the window, since hiding a modal WPF window
            // ends ShowDialog.
            _drawlinePropertySettingWindow.ShowDialog();
            // Switches the graphic out of key-point editing mode and redraws it once the dialog
            // has returned.
            if (KeyPointsSettingTabSelected)
            {
                KeyPointsSettingTabSelected = false;
            }
        }




        #endregion
    }
}
