/*
 * A single shared WPF dialog that edits the style, extension and arrow options, anchor points and
 * cross-period flag of one drawn chart graphic. Every change is applied to the graphic at once, so
 * the chart shows a live preview. SetGraphicsProperty is the entry point: it centers the window,
 * calls InitProperties to snapshot the graphic's current values into the private fields and choose
 * a settings panel by graphic ID, builds the anchor-point editors in InitKeyPoints, and then shows
 * the window modally. The checkbox and anchor-point handlers write straight to _currentGraph,
 * redraw the chart and log a user action through BratenorControl. OK keeps the edits and hides the
 * window; cancel, the close buttons and, while the chart still has containers, the Closing event
 * run CancelSetting, which writes the snapshot back.
 */
using Flight.Business.Util;
using Weldalio.CompositeControl;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Weldalio.DataVisualization.Interface;
using System.Collections.ObjectModel;
using System.Windows.Shapes;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// DrawlinePropertySettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlinePropertySettingWindow : HotKeyWindow
    {
        /// <summary>
        /// The only instance, created when the class is first used. The constructor is private and
        /// GetInstance returns this object, so every caller shares one window. All the fields below
        /// therefore carry over from one graphic to the next, and each session must refill them in
        /// SetGraphicsProperty and empty them on OK or cancel.
        /// </summary>
        private static DrawlinePropertySettingWindow _drawlinePropertySettingWindow
            = new DrawlinePropertySettingWindow();

        /// <summary>
        /// 当前画线对象
        /// </summary>
        private GraphicsBase _currentGraph;

        /// <summary>
        /// 临时画线配置属性
        /// </summary>
        private List<LinePropertyConfig> _tempLineConfigs = new List<LinePropertyConfig>();

        /// <summary>
        /// 临时保存的定位点设置
        /// </summary>
        private List<KeyPointSettingModel> _keyPointsInitList = new List<KeyPointSettingModel>();

        /// <summary>
        /// 是否显示确定结果
        /// </summary>
        private bool _showDialogResult = false;

        /// <summary>
        /// Shown when the user clears the last remaining extension direction of a cross line or a
        /// horizontal line; the handlers then tick the opposite box again.
        /// </summary>
        private const string LineDirectionTip = "最少选择一个延伸方向";

        // 临时保存设置值
        private string _lineBrushKey;
        /// <summary>
        /// The line values are captured in every branch of the InitProperties switch, and
        /// CancelSetting writes them back unconditionally. The line brush is the one exception: it
        /// is skipped when the graphic uses its object color.
        /// </summary>
        private double _lineOpacity;
        private double _lineThickness;
        private int _lineDashType;

        /// <summary>
        /// Captured only by the shape and text branches of InitProperties, but CancelSetting writes
        /// these three back for every graphic type.
        /// </summary>
        private bool _backgroundVisible;
        private string _backgroundBrushKey;
        private double _backgroundOpacity;

        /// <summary>
        /// Captured only when the graphic is a GraphicsTextBase, and CancelSetting restores them
        /// only to graphics of that type.
        /// </summary>
        private string _textBrushKey;
        private bool _borderVisible;
        private double _fontSize;
        private string _fontFamilyName;
        private bool _underline;
        private bool _bold;

        /// <summary>
        /// Nullable because IsShowTextMark is a bool?; SetCheckBox shows a null value as an
        /// unchecked box.
        /// </summary>
        private bool? _showMark;

        /// <summary>
        /// The extension and arrow flags are captured in InitCheckBoxVisibility and written back
        /// one by one in CancelSetting. DefaultSetting does not touch them, so cancel still undoes
        /// a reset to defaults.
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

        /// <summary>
        /// Only read from the graphic when it is a GraphicsProfitLossbase, and only restored to
        /// that type on cancel.
        /// </summary>
        private bool _isPercentageMode;
        /// <summary>
        /// Cross-period state as it was when the window opened. The checkbox handlers change
        /// IsCrossPeriodLine live, and cancel restores it from this field.
        /// </summary>
        private bool _isCrossPeriod;
        /// <summary>
        /// LastModifyPeriodID as it was at open. KeyPoint_KeyPointChanged overwrites the graphic's
        /// value on every anchor edit, so cancel needs this copy.
        /// </summary>
        private string _lastModifyPeriod;
        /// <summary>
        /// Copy of the graphic's base anchor point, taken in InitKeyPoints with distance 0 and
        /// price -1. It is null for graffiti lines or when the graphic has no base point, and in
        /// that case cancel leaves XmlBasePoint as it is.
        /// </summary>
        private KeyPointData _baseXmlPoint;
        /// <summary>
        /// 是否显示确定结果，如果是True，则要进行设置（已经点击了确认键）
        /// 否则不进行设置（点击“取消”或者右上角的“x”关闭）
        /// </summary>
        public bool ShowDialogResult
        {
            get { return _showDialogResult; }
            set { _showDialogResult = value; }
        }

        /// <summary>
        /// 如果这个标志是true, 表示应用该属性之后, 点击OK按钮则将该属性保存为默认属性, 否则则不保存
        /// </summary>
        private bool _applyNewLineSetting = true;
        /// <summary>
        /// Loaded per graphic ID from NewLinePropertyManger in InitProperties and then toggled by
        /// NewLineSettingCb. This window only stores it; changing it does not alter the graphic.
        /// </summary>
        public bool ApplyNewLineSetting
        {
            get { return _applyNewLineSetting; }
            set { _applyNewLineSetting = value; }
        }

        /// <summary>
        /// 定位点集合
        /// </summary>
        private ObservableCollection<KeyPointSettingModel> _keyPointList = new ObservableCollection<KeyPointSettingModel>();
        /// <summary>
        /// Holds one editable model per anchor point, numbered from 1. The constructor binds this
        /// collection to KeyPointsCtl. InitKeyPoints refills it, and OK and cancel empty it.
        /// </summary>
        public ObservableCollection<KeyPointSettingModel> KeyPointList
        {
            get { return _keyPointList; }
            set { _keyPointList = value; }
        }

        private bool _keyPointsSettingTabSelected;
        /// <summary>
        /// Selecting the tab sets SettingKeyPoints on the graphic and logs the action, deselecting
        /// clears the flag, and both redraw. The setter dereferences _currentGraph, so it may only
        /// be set after a graphic has been assigned, as SetGraphicsProperty does.
        /// </summary>
        public bool KeyPointsSettingTabSelected
        {
            get { return _keyPointsSettingTabSelected; }
            set
            {
                _keyPointsSettingTabSelected = value;
                if(value)
                {                    
                    _currentGraph.SettingKeyPoints = true;
                    if (_currentGraph != null)
                    {
                        BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "定位点设置");
                    }
                }
                else
                {
                    _currentGraph.SettingKeyPoints = false;
                }
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// ItemsSource is bound only once here. That works because InitKeyPoints, OK and cancel all
        /// clear and refill the same ObservableCollection instead of replacing it, so the control
        /// sees every change.
        /// </summary>
        private DrawlinePropertySettingWindow()
        {
            InitializeComponent();
            Closing += DrawlinePropertySettingWindow_Closing;
            KeyPointsCtl.ItemsSource = KeyPointList;
        }

        /// <summary>
        /// 取到实例对象
        /// </summary>
        /// <returns>实例对象</returns>
        public static DrawlinePropertySettingWindow GetInstance()
        {
            // Callers always get the same window; state from the previous graphic is replaced only
            // when SetGraphicsProperty is called.
            return _drawlinePropertySettingWindow;
        }

        /// <summary>
        /// Every checkbox handler below follows one pattern: write the new flag to the graphic at
        /// once so the chart previews it, redraw if the graphic is attached to a chart, then log
        /// the action with a fixed label. They do nothing while _currentGraph is null, and
        /// InitProperties relies on that when it sets the initial checkbox states.
        /// </summary>
        private void ExtendLefLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLeftLine = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向左延伸");
            }
        }

        private void ExtendLefLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // 交叉线必须保证最少一个延伸方向
                if (_currentGraph.ID == (int)GraphicTypes.Cross && !_currentGraph.IsExtendRightLine)
                {
                    // Re-ticking the right box raises its Checked handler, which sets
                    // IsExtendRightLine to true; left is still cleared below. A cross that had
                    // only left extended therefore ends up with only right extended, never with
                    // neither.
                    MessageTipWindowShow.GlobalTipShow(LineDirectionTip, "GeometryGroup.Warning");
                    ExtendRightLineCb.IsChecked = true;
                }
                _currentGraph.IsExtendLeftLine = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向左延伸");
            }
        }

        private void ExtendRightLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendRightLine = true;

                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction?.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向右延伸");
            }
        }

        private void ExtendRightLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // 交叉线必须保证最少一个延伸方向
                if (_currentGraph.ID == (int)GraphicTypes.Cross && !_currentGraph.IsExtendLeftLine)
                {
                    // Mirror of the left-box rule: clearing right when left is off ticks left
                    // again, so a cross keeps exactly one direction.
                    MessageTipWindowShow.GlobalTipShow(LineDirectionTip, "GeometryGroup.Warning");
                    ExtendLeftLineCb.IsChecked = true;
                }
                _currentGraph.IsExtendRightLine = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction?.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向右延伸");
            }
        }

        private void ExtendUpLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendUpLine = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向上延伸");
            }
        }

        private void ExtendUpLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // 水平线必须保证最少一个延伸方向
                if (_currentGraph.ID == (int)GraphicTypes.HorizontalLine && !_currentGraph.IsExtendDownLine)
                {
                    // Same rule for horizontal lines on the vertical axis: clearing up while down
                    // is off ticks down, whose handler sets IsExtendDownLine before up is cleared.
                    MessageTipWindowShow.GlobalTipShow(LineDirectionTip, "GeometryGroup.Warning");
                    ExtendDownLineCb.IsChecked = true;
                }
                _currentGraph.IsExtendUpLine = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向上延伸");
            }
        }

        private void ExtendDownLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendDownLine = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选向下延伸");
            }
        }

        private void ExtendDownLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // 水平线必须保证最少一个延伸方向
                if (_currentGraph.ID == (int)GraphicTypes.HorizontalLine && !_currentGraph.IsExtendUpLine)
                {
                    // Mirror case: clearing down while up is off ticks up again, so a horizontal
                    // line always keeps at least one direction.
                    MessageTipWindowShow.GlobalTipShow(LineDirectionTip, "GeometryGroup.Warning");
                    ExtendUpLineCb.IsChecked = true;
                }
                _currentGraph.IsExtendDownLine = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选向下延伸");
            }
        }

        private void NewLineSettingCb_Checked(object sender, RoutedEventArgs e)
        {
            // Only the flag changes here; the graphic is neither modified nor redrawn. The action
            // is logged only when a graphic is loaded.
            ApplyNewLineSetting = true;
            if (_currentGraph != null)
            {
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选应用设置");
            }
        }

        private void ExtendLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // The single extend option, which SetCheckBox shows only for TimeEnd graphics.
                _currentGraph.IsExtendLine = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选延长");
            }
        }

        private void ExtendLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLine = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选延长");
            }
        }

        private void ExtendStartLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // Start and end extension, shown together with the arrow options for straight,
                // graffiti, ray and extend-line graphics.
                _currentGraph.IsExtendStart = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选起点延长");
            }
        }

        private void ExtendStartLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendStart = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选起点延长");
            }
        }

        private void ExtendEndLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendEnd = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选终点延长");
            }
        }

        private void ExtendEndLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendEnd = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选终点延长");
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is called only while the left button is actually down, because WPF
                // throws from DragMove otherwise.
                _drawlinePropertySettingWindow.DragMove();
            }
        }

        /// <summary>
        /// 处理关闭按钮点击事件
        /// </summary>
        /// <param name="sender">发生对象</param>
        /// <param name="e">事件参数</param>
        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The title-bar close button discards the live edits in the same way as the Cancel
            // button.
            CancelSetting();
        }

        /// <summary>
        /// 窗体关闭时的事件
        /// </summary>
        /// <param name="sender">关闭对象</param>
        /// <param name="e">关闭事件参数</param>
        private void DrawlinePropertySettingWindow_Closing(object sender, CancelEventArgs e)
        {
            // 当指标被删除, 但是画线的设置界面还没有被关闭, 会导致报错.
            if (_currentGraph?.ChartFunction?.Containers != null)
            {
                // Cancelling the close keeps the shared window alive, because a closed WPF window
                // cannot be shown again. CancelSetting then hides it and undoes the edits. When
                // the chart no longer has containers, neither step runs and the window really
                // closes.
                e.Cancel = true;
                CancelSetting();
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Resets the graphic to the configured defaults as a live preview. The snapshot fields
            // are not touched, so Cancel afterwards still restores the values the graphic had when
            // the window opened.
            DefaultSetting();
        }

        /// <summary>
        /// Marking the event handled stops the double-click from reaching the window, so the
        /// caption bar cannot maximize it.
        /// </summary>
        private void CaptionBar_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 屏蔽掉鼠标左键双击最大化效果
            e.Handled = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CancelSetting();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The graphic already carries every edit, so OK only pushes the percent text and each
            // model's time, then empties both lists. Emptying _keyPointsInitList drops the cancel
            // snapshot of the anchor points; after that ShowDialogResult becomes true and the
            // window is hidden rather than closed.
            TwoConfigLineSettingCtl.UpdatePercentText();
            foreach(KeyPointSettingModel ms in KeyPointList)
            {
                ms.UpdateTime();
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
        /// The show-mark option is offered only to the type groups that SetCheckBox marks as having
        /// labels.
        /// </summary>
        private void ShowMarkCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选显示标注");
            }
        }

        private void ShowMarkCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选显示标注");
            }
        }

        /// <summary>
        /// Counterpart of NewLineSettingCb_Checked: only the flag changes, and the action is logged
        /// when a graphic is loaded.
        /// </summary>
        private void NewLineSettingCb_Unchecked(object sender, RoutedEventArgs e)
        {
            ApplyNewLineSetting = false;
            if (_currentGraph != null)
            {
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选应用设置");
            }
        }

        /// <summary>
        /// Arrow options are visible only in the start/end extension group, so these handlers fire
        /// only for those line types.
        /// </summary>
        private void ArrowStartCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowStart = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选起点箭头");
            }
        }

        private void ArrowStartCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowStart = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选起点箭头");
            }
        }

        private void ArrowEndCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowEnd = true;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "勾选终点箭头");
            }
        }

        private void ArrowEndCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsArrowEnd = false;
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "取消勾选终点箭头");
            }
        }

        private void CrossPeriodVisibleCb_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, this one needs a chart as well as a graphic, because it
            // reads the chart's current period. It stores the anchor points through
            // KeyPointToXmlPoint and then records the period in SourcePeriodID.
            if (_currentGraph != null && _currentGraph.ChartFunction != null)
            {
                _currentGraph.IsCrossPeriodLine = true;

                _currentGraph.KeyPointToXmlPoint();

                // 当重置定位点时，用于显示的时间会变少，用于显示定位点的图表周期需要随之改变，
                // 否者重置定位点之后，会显示定位点外的线条，造成误导。
                Period period = _currentGraph.ChartFunction.GetPeriod();
                // The trend period is stored as a fixed ID string; every other period stores the
                // text of its GetRealId value.
                if (period.Equals(Periods.trend))
                {
                    _currentGraph.SourcePeriodID = "8192";
                }
                else
                {
                    _currentGraph.SourcePeriodID = period.GetRealId().ToString();
                }

                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "跨周期显示", "勾选");
            }
        }

        private void CrossPeriodVisibleCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                // Unticking clears the flag and stores the points again, but it changes no period
                // ID and does not redraw.
                _currentGraph.IsCrossPeriodLine = false;
                
                _currentGraph.KeyPointToXmlPoint();

                BratenorControl.SendActionInPage((int)BratenorMouseInput.LeftButtonDown, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", _currentGraph.Name, "跨周期显示", "取消勾选");
            }
        }

        /// <summary>
        /// Rectangle graphics number their handles differently from the list, so list entry 2
        /// selects handle 5. A new index is written and redrawn only when it differs from the
        /// current handle, which avoids redundant redraws.
        /// </summary>
        void KeyPoint_SelectedPointIndexChanged(int index)
        {
            if (_currentGraph != null)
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
                    _currentGraph.ChartFunction?.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// 相应定位点时间、价格改变的事件
        /// </summary>
        void KeyPoint_KeyPointChanged()
        {
            // Runs after any time or price edit in any anchor model. It needs a chart and an
            // existing base point, and does nothing without them.
            if (_currentGraph != null && _currentGraph.ChartFunction != null && _currentGraph.XmlBasePoint != null)
            {
                // Starts at server time and is narrowed below: to the last candle date on candle
                // charts, or to the last cached trend time on time-share charts. SetKeyPoints uses
                // it as the upper limit for edited times.
                DateTime latestTime = DateTimeService.ServerTime;

                // The out values are not used until XmlPointToKeyPoint below, which turns the
                // stored times and prices back into chart points.
                List<DateTime> allCandleProcessDate = _currentGraph.ChartFunction.GetAllCandleDateTimes(out double latestHPrice, out DateTime latestClosePrice, out int lastDigit);

                if (allCandleProcessDate.Count > 0)
                {
                    CandleLineDataSet candles = _currentGraph.ChartFunction.DataProvider.CandleDataCollection.GetCandleSeriesData();

                    // K线应该用非最新的最后一根K线作为起点，因为定位点设置是从中观察到的
                    if (candles != null && candles.points.Count > 1)
                    {
                        // With two or more bars the base becomes the second-to-last bar. With a
                        // single bar the existing base point is kept.
                        DateTime dt = candles.points[candles.points.Count - 2].date_time;
                        _currentGraph.XmlBasePoint = new KeyPointData(0, dt, 0, 0);
                    }

                    // 最晚的时间点为所有K线的最后一天
                    latestTime = allCandleProcessDate.Last();
                }

                // 分时的时间点应该为K线的最后一分钟，因为最后一分钟可以无缝衔接下一天数据
                if (!_currentGraph.ChartFunction.IsCandle())
                {
                    // For a time-share chart the base time becomes the last cached reply time, and
                    // so does latestTime. If there is no cached reply, the base is
                    // DateTime.MinValue and latestTime keeps its earlier value.
                    List<TrendReplyDataItem> cachedTrendRepliedData = _currentGraph.ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();

                    // 用于定位画线起点的时间
                    DateTime basePointTime = DateTime.MinValue;
                    if (cachedTrendRepliedData != null && cachedTrendRepliedData.Count > 0)
                    {
                        basePointTime = cachedTrendRepliedData.Last().date_time;
                        latestTime = basePointTime;
                    }
                    // 用于描述画线起点的定位点
                    _currentGraph.XmlBasePoint = new KeyPointData(0, basePointTime, 0, 0);
                }

                // 如果周期改变先记录此次修改的周期
                _currentGraph.LastModifyPeriodID = _currentGraph.ChartFunction.GetPeriodID(false);

                // Each model is written into XmlPointData; any time later than latestTime is
                // stored as DateTime.MinValue. The drawing and the profit-loss percent config are
                // refreshed only when XmlPointToKeyPoint reports success.
                SetKeyPoints(latestTime, KeyPointList.ToList());
                if (_currentGraph.XmlPointToKeyPoint(allCandleProcessDate, latestHPrice, latestClosePrice, lastDigit))
                {
                    if (_currentGraph.ChartFunction != null)
                    {
                        _currentGraph.ChartFunction.RefreshDrawing();
                    }

                    TwoConfigLineSettingCtl.UpdateProfotLossPercentConfig();
                }
            }
        }

        private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Expects sender to be a Control whose DataContext is a KeyPointSettingModel. Focus
            // marks the point and refreshes its time fields.
            KeyPointSettingModel ms = (sender as Control).DataContext as KeyPointSettingModel;
            ms.PointFocused = true;
            ms.UpdateTime();
        }

        private void TimeTbx_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Marks the point as focused but, unlike Control_GotKeyboardFocus, does not refresh
            // its time, so text already typed into the time box is kept.
            KeyPointSettingModel ms = (sender as Control).DataContext as KeyPointSettingModel;
            ms.PointFocused = true;
        }

        private void hourTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel handlers copy the text box's current text into the matching time field of
            // the model, unparsed, as soon as the wheel moves.
            NumbiricTextBox nTimeTbx = sender as NumbiricTextBox;
            KeyPointSettingModel ms = nTimeTbx.DataContext as KeyPointSettingModel;
            ms.Hour = nTimeTbx.Text;
        }

        private void minuteTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            NumbiricTextBox nTimeTbx = sender as NumbiricTextBox;
            KeyPointSettingModel ms = nTimeTbx.DataContext as KeyPointSettingModel;
            ms.Minute = nTimeTbx.Text;
        }

        private void secondTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            NumbiricTextBox nTimeTbx = sender as NumbiricTextBox;
            KeyPointSettingModel ms = nTimeTbx.DataContext as KeyPointSettingModel;
            ms.Second = nTimeTbx.Text;
        }

        /// <summary>
        /// 点击勾选框外区域，将输入框焦点释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 第一个label的focusable = false,得到焦点之后设置为true再设置焦点
            FoucsLB.Focusable = true;
            // WPF's Focus returns false for an element that is not focusable, so Focusable is
            // switched on first so that the label can take focus away from the input boxes.
            FoucsLB.Focus();
        }

        /// <summary>
        /// 点开定位点设置时,需要把输入框指向到当前时间
        /// 通过组件层级，找到所属的stackpanel来刷新时间输入框，保证对应
        /// panel的控件显示对应定位点时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyPointBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Refreshes every model, not only the clicked one, so each row shows the time of its
            // own anchor point.
            foreach (KeyPointSettingModel ms in KeyPointList)
            {
                ms.UpdateTime();
            }
        }

        /// <summary>
        /// 如果不始终保证自身可输入状态下输入框得到焦点,会出错
        /// 当从下拉框设置点击到自身定位点时,需要让输入框自动获得焦点
        /// 通过DataContext来判段能否获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlightDoubleOnlyTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {
            DoubleOnlyTextBoxSpin onlyText = sender as DoubleOnlyTextBoxSpin; //当前所属的控件
            KeyPointSettingModel keyPoint = onlyText.DataContext as KeyPointSettingModel; // 对应的数组数据 
            // InitKeyPoints sets InitFocus only on the model whose index matches the selected
            // handle, so at most one spin box takes focus when the list loads.
            if (keyPoint.InitFocus)
            {
                onlyText.Focus(); // 首先会让按钮先得到焦点,然后马上设置输入框
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => // 这一步需要等到界面完全加载完成才得到输入框
                {
                    Keyboard.Focus(onlyText);
                }));
            }
        }

        /// <summary>
        /// 初始化属性UI界面显示
        /// </summary>
        private void InitProperties(GraphicsBase graphic)
        {
            
            // _currentGraph is cleared before any checkbox state is set below. Their Checked and
            // Unchecked handlers therefore find no graphic and neither write back nor log;
            // SetGraphicsProperty assigns the graphic after this method returns.
            TitleTb.Text = graphic.Name + "设置";
            this.Title = graphic.Name + "设置";
            _currentGraph = null;
            // Setting IsChecked raises the NewLineSettingCb handlers, which only set the same flag
            // again. They log nothing, because _currentGraph is null at this point.
            ApplyNewLineSetting = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphic.ID);
            NewLineSettingCb.IsChecked = ApplyNewLineSetting;
            // Each group shows exactly one of the five settings panels and hides the other four.
            // Every group snapshots the line style. An ID that matches no case leaves panel
            // visibility and the style snapshot fields unchanged.
            switch (graphic.ID)
            {
                // 线条
                case (int)GraphicTypes.FreeHand:
                case (int)GraphicTypes.GraffitiLine:
                case (int)GraphicTypes.BaseExtendLine:
                case (int)GraphicTypes.Ray:
                case (int)GraphicTypes.BaseStraightLine:
                case (int)GraphicTypes.ToReferenceLines:
                case (int)GraphicTypes.HorizontalLine:
                case (int)GraphicTypes.VerticalLine:
                case (int)GraphicTypes.Cross:
                case (int)GraphicTypes.BaseArc:
                case (int)GraphicTypes.Brush:
                case (int)GraphicTypes.PolyLine:
                case (int)GraphicTypes.ProportionalSection:
                case (int)GraphicTypes.TimeRuler:
                case (int)GraphicTypes.BaseBoll:
                case (int)GraphicTypes.TicHangHuaDao:
                    {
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
                    }
                // 图形
                case (int)GraphicTypes.Callout:
                case (int)GraphicTypes.Text:
                case (int)GraphicTypes.ParallelLine:
                case (int)GraphicTypes.ParallelGroupLine:
                case (int)GraphicTypes.ParallelogramLine:
                case (int)GraphicTypes.RectangleLine:
                case (int)GraphicTypes.ArrowMarker:
                case (int)GraphicTypes.NewBoxLine:
                    {
                        LineSettingCtl.Visibility = Visibility.Collapsed;
                        GraphSettingCtl.Visibility = Visibility.Visible;
                        TextSettingCtl.Visibility = Visibility.Collapsed;
                        MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                        TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                        _lineBrushKey = graphic.LineBrushKey;
                        _lineOpacity = graphic.LineOpacity;
                        _lineThickness = graphic.LineThickness;
                        _lineDashType = graphic.DashLineType;
                        _backgroundVisible = graphic.BackgroundVisible;
                        _backgroundBrushKey = graphic.BackgroundBrushKey;
                        _backgroundOpacity = graphic.BackgroundOpacity;

                        // Shape types that derive from GraphicsTextBase also carry font settings,
                        // so the text snapshot is taken only for them.
                        if (graphic is GraphicsTextBase)
                        {
                            var shapeTextGraphic = graphic as GraphicsTextBase;
                            _textBrushKey = shapeTextGraphic.TextFontBrushKey;
                            _borderVisible = shapeTextGraphic.BorderVisible;
                            _fontSize = shapeTextGraphic.TextFontSize;
                            _fontFamilyName = shapeTextGraphic.TextFontFamilyName;
                            _underline = shapeTextGraphic.TextUnderline;
                            _bold = shapeTextGraphic.TextBold;
                        }

                        GraphSettingCtl.SetProperties(graphic);

                        break;
                    }
                // 文本
                case (int)GraphicTypes.TextShowPeriod:
                case (int)GraphicTypes.RegressionTrend:
                case (int)GraphicTypes.ArrowMarkUp:
                case (int)GraphicTypes.ArrowMarkDown:
                case (int)GraphicTypes.StochasticLine:
                    {
                        LineSettingCtl.Visibility = Visibility.Collapsed;
                        GraphSettingCtl.Visibility = Visibility.Collapsed;
                        TextSettingCtl.Visibility = Visibility.Visible;
                        MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                        TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                        // The cast uses as, so this group expects every listed type to be a
                        // GraphicsTextBase; the text snapshot reads its properties straight away.
                        var textGraphic = graphic as GraphicsTextBase;
                        _textBrushKey = textGraphic.TextFontBrushKey;
                        _borderVisible = textGraphic.BorderVisible;
                        _fontSize = textGraphic.TextFontSize;
                        _fontFamilyName = textGraphic.TextFontFamilyName;
                        _underline = textGraphic.TextUnderline;
                        _bold = textGraphic.TextBold;
                        _lineBrushKey = graphic.LineBrushKey;
                        _lineOpacity = graphic.LineOpacity;
                        _lineThickness = graphic.LineThickness;
                        _lineDashType = graphic.DashLineType;
                        _backgroundVisible = graphic.BackgroundVisible;
                        _backgroundBrushKey = graphic.BackgroundBrushKey;
                        _backgroundOpacity = graphic.BackgroundOpacity;

                        TextSettingCtl.SetProperties(textGraphic);

                        break;
                    }
                // 带线宽的多线条
                case (int)GraphicTypes.Ichimoku:
                case (int)GraphicTypes.AngleLine:
                case (int)GraphicTypes.FibonacciRings:
                case (int)GraphicTypes.GoldenProportion:
                case (int)GraphicTypes.GoldenMoleculeRatio:
                case (int)GraphicTypes.TimeEnd:
                case (int)GraphicTypes.GoldenWave:
                case (int)GraphicTypes.LinearRegression:
                    {
                        LineSettingCtl.Visibility = Visibility.Collapsed;
                        GraphSettingCtl.Visibility = Visibility.Collapsed;
                        TextSettingCtl.Visibility = Visibility.Collapsed;
                        MultiLinesSettingCtl.Visibility = Visibility.Visible;
                        TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                        _lineBrushKey = graphic.LineBrushKey;
                        _lineOpacity = graphic.LineOpacity;
                        _lineThickness = graphic.LineThickness;
                        _lineDashType = graphic.DashLineType;
                        // Multi-scale line graphics keep per-line configs, which are copied into
                        // _tempLineConfigs so that cancel can restore them by Index.
                        this.SaveTempPropertyValue(graphic as GraphicsMultiScaleLinesBase);

                        MultiLinesSettingCtl.SetProperties(graphic as GraphicsMultiScaleLinesBase);

                        break;
                    }
                // 可设置损益线种类及百分比线的多线条
                case (int)GraphicTypes.ProfitLoss:
                case (int)GraphicTypes.RiseFallLine:
                case (int)GraphicTypes.RisingDrillLine:
                    {
                        LineSettingCtl.Visibility = Visibility.Collapsed;
                        GraphSettingCtl.Visibility = Visibility.Collapsed;
                        TextSettingCtl.Visibility = Visibility.Collapsed;
                        MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                        TwoConfigLineSettingCtl.Visibility = Visibility.Visible;
                        _lineBrushKey = graphic.LineBrushKey;
                        _lineOpacity = graphic.LineOpacity;
                        _lineThickness = graphic.LineThickness;
                        _lineDashType = graphic.DashLineType;

                        // Percentage mode is read only when the graphic is a
                        // GraphicsProfitLossbase; for other types in this group the field keeps
                        // its earlier value.
                        if (graphic is GraphicsProfitLossbase)
                        {
                            _isPercentageMode = (graphic as GraphicsProfitLossbase).IsPercentageMode;
                        }

                        this.SaveTempPropertyValue(graphic as GraphicsMultiScaleLinesBase);

                        TwoConfigLineSettingCtl.SetProperties(graphic as GraphicsMultiScaleLinesBase);

                        break;
                    }
            }
            // Checkbox flags are captured after the panel setup. The cross-period box is set while
            // _currentGraph is still null, so its handlers do not run KeyPointToXmlPoint.
            InitCheckBoxVisibility(graphic);
            crossPeriodVisibleCb.IsChecked = graphic.IsCrossPeriodLine;
            this._isCrossPeriod = graphic.IsCrossPeriodLine;
        }

        private void InitCheckBoxVisibility(GraphicsBase graphic)
        {
            // All extension, arrow and mark flags are captured before SetCheckBox copies them into
            // the checkboxes, so the snapshot holds the graphic's own values.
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

        private void CancelSetting()
        {
            // Restores the snapshot in this order: style, text, line configs, flags, period, base
            // point and anchor points, then redraw, clear the lists and hide. The line brush is
            // left alone when the graphic uses its object color.
            if(_currentGraph.UsingObjectColor == false)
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
                (_currentGraph as GraphicsTextBase).TextFontBrushKey = _textBrushKey;
                (_currentGraph as GraphicsTextBase).BorderVisible = _borderVisible;
                (_currentGraph as GraphicsTextBase).TextFontSize = _fontSize;
                (_currentGraph as GraphicsTextBase).TextFontFamilyName = _fontFamilyName;
                (_currentGraph as GraphicsTextBase).TextUnderline = _underline;
                (_currentGraph as GraphicsTextBase).TextBold = _bold;
            }

            // Line configs are matched by Index against the copies made in SaveTempPropertyValue;
            // a config with no matching copy keeps its current values.
            SetTempPropertyValue();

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

            if (_currentGraph is GraphicsProfitLossbase)
            {
                (_currentGraph as GraphicsProfitLossbase).IsPercentageMode = _isPercentageMode;
            }

            // The period ID was possibly overwritten by KeyPoint_KeyPointChanged, and the
            // cross-period flag by its checkbox; both return to their values at open.
            _currentGraph.LastModifyPeriodID = _lastModifyPeriod;
            _currentGraph.IsCrossPeriodLine = _isCrossPeriod;
            
            // 当在图形进行定位点设置时点击取消应恢复之前的定位点设置
            if (_baseXmlPoint != null)
            {
                // A new KeyPointData is built so that the graphic and _baseXmlPoint never share an
                // instance. The restored price is the -1 captured in InitKeyPoints.
                _currentGraph.XmlBasePoint = new KeyPointData(_baseXmlPoint.Distance, _baseXmlPoint.RealTime,
                    _baseXmlPoint.Price, _baseXmlPoint.OpenPrice);
            }
            // Passing DateTime.MinValue turns off the latest-time limit in SetKeyPoints, so the
            // saved RealTime values go back unchanged before XmlPointToKeyPoint rebuilds the chart
            // points.
            List<DateTime> allCandleProcessDate = _currentGraph.ChartFunction.GetAllCandleDateTimes(out double latestHPrice, out DateTime latestClosePrice, out int lastDigit);
            SetKeyPoints(DateTime.MinValue, _keyPointsInitList);
            if (_currentGraph.XmlPointToKeyPoint(allCandleProcessDate, latestHPrice, latestClosePrice, lastDigit))
            {
                if (_currentGraph.ChartFunction != null)
                {
                    _currentGraph.ChartFunction.RefreshDrawing();
                }
            }
            // Both lists are emptied and ShowDialogResult is false, so callers can tell a
            // cancelled session from one confirmed with OK.
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            ShowDialogResult = false;
            Hide();
        }

        private void SetKeyPoints(DateTime latestTime, List<KeyPointSettingModel> keyPointSettings)
        {
            // Pairs the settings with XmlPointData by position. The counter advances only while
            // the graphic still has a point at that index, so extra settings are ignored. Without
            // a chart nothing is written.
            int i = 0;
            if (_currentGraph != null && _currentGraph.ChartFunction != null)
            {
                foreach (KeyPointSettingModel ms in keyPointSettings)
                {
                    // 实时时间控制在当前时间点前,如果大于最后一天最晚时间,则绘制赋值为最小时间
                    // 适用实时设置和取消使用即可,是用于回传的真实时间
                    if (_currentGraph.XmlPointData.Count > i)
                    {
                        // If the price text does not parse, TryParse yields 0 and that value is
                        // stored.
                        Double.TryParse(ms.Price, out double graphPrice);
                        _currentGraph.XmlPointData[i].Price = graphPrice;
                        // With a limit, a time after latestTime becomes DateTime.MinValue. For
                        // example, if latestTime is a bar's closing minute and the user picks the
                        // next minute, MinValue is stored; a time at or before the limit is kept.
                        // With MinValue as latestTime, every time passes unchanged.
                        _currentGraph.XmlPointData[i].RealTime = latestTime == DateTime.MinValue ? ms.SelectedDateTime : (ms.SelectedDateTime > latestTime ? DateTime.MinValue : ms.SelectedDateTime);
                        _currentGraph.XmlPointData[i].Distance = ms.Distance;
                        i++;
                    }
                }
            }
        }

        private void SaveTempPropertyValue(GraphicsMultiScaleLinesBase graphicsMulti)
        {
            // Each config is copied field by field into a new object, so live edits to the
            // graphic's configs do not change the snapshot that SetTempPropertyValue restores on
            // cancel.
            _tempLineConfigs.Clear();
            for (int i = 0; i < graphicsMulti.LineConfigs.Count; i++)
            {
                LinePropertyConfig lineConfig = new LinePropertyConfig();
                lineConfig.Index = graphicsMulti.LineConfigs[i].Index;
                lineConfig.Scale = graphicsMulti.LineConfigs[i].Scale;
                lineConfig.Brushkey = graphicsMulti.LineConfigs[i].Brushkey;
                lineConfig.IsChecked = graphicsMulti.LineConfigs[i].IsChecked;
                lineConfig.Opacity = graphicsMulti.LineConfigs[i].Opacity;
                lineConfig.Content = graphicsMulti.LineConfigs[i].Content;
                lineConfig.Price = graphicsMulti.LineConfigs[i].Price;
                _tempLineConfigs.Add(lineConfig);
            }
        }

        /// <summary>
        /// Builds two parallel lists, one entry per XmlPointData item, numbered from 1.
        /// KeyPointList holds editable models showing display times and rounded prices.
        /// _keyPointsInitList holds RealTime, the unrounded price, distance and open price for
        /// cancel.
        /// </summary>
        private void InitKeyPoints(GraphicsBase graphic, int selectedNumber)
        {
            if (graphic.XmlBasePoint != null)
            {
                // The snapshot keeps the base point's time and open price, with distance 0 and
                // price -1. That is the exact form CancelSetting writes back.
                _baseXmlPoint = new KeyPointData(0, graphic.XmlBasePoint.RealTime, -1, graphic.XmlBasePoint.OpenPrice);
            }
            else
            {
                _baseXmlPoint = null;
            }

            _keyPointsInitList.Clear();
            KeyPointList.Clear();

            // Maps rectangle handles to list entries: handle 2 becomes entry 3, and handle 5
            // becomes entry 2. Because the first check runs first, a 2 turned into 3 is not
            // remapped by the second.
            if(graphic is GraphicsRectangleBase)
            {
                if(selectedNumber == 2)
                {
                    selectedNumber = 3;
                }
                if (selectedNumber == 5)
                {
                    selectedNumber = 2;
                }
            }
          
            int index = 1;
            // 获取K线数据的价格位数
            string curDigit = graphic.ChartFunction.GetDigit();

            // The security's price step is handed to every model, together with the digit string
            // and the chart's price range.
            double priceStep = DrawlineManager.GetInstance()
                .GetPriceStep(graphic.ChartFunction.CurrentSecurity);

            // The first character of the digit string is dropped and the rest parsed as the number
            // of decimals; if it fails to parse, prices are rounded to 0 decimals.
            int.TryParse(curDigit.Remove(0, 1), out int digitCount);

            // 获取K线数据的最大和最小价格
            DrawlineUtil.GetPriceRange(graphic.ChartFunction, out double highestPrice, out double lowestPrice);

            List<DateTime> allDateTimes = new List<DateTime>();
            List<DateTime> futureDateTimes = new List<DateTime>();
            // 获取基准定位点
            DateTime newBasePointTime = new DateTime();
            // 获取基准定位点所在交易日
            int newBasePointIndex = 0;
            // On candle charts the date list is the candle cache plus any future bar dates. On
            // time-share charts it is the cached trend times.
            if (graphic.ChartFunction.IsCandle())
            {
                allDateTimes = graphic.ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData().Keys.ToList();
                if (allDateTimes.Count > 0)
                {
                    CandleLineDataSet candles = graphic.ChartFunction.DataProvider.CandleDataCollection
                        .GetCandleSeriesData();
                    // The base time is the second-to-last bar, or the only bar when there is one.
                    // With no series it stays the default DateTime of year 1, and the loop below
                    // then skips computing display times.
                    if (candles != null && candles.points.Count >= 1)
                    {
                        if (candles != null && candles.points.Count == 1)
                        {
                            newBasePointTime = candles.points[0].date_time;
                        }
                        else
                        {
                            newBasePointTime = candles.points[candles.points.Count - 2].date_time;
                        }
                    }
                    // FindIndex returns -1 when the base time is not among the cached dates, and
                    // that -1 then enters every Distance below.
                    newBasePointIndex = allDateTimes.FindIndex(x => x.Equals(newBasePointTime));

                    // 获取相对于基准点的定位点的index,所有定位点都在newBasePoint变量之后
                    int baseXMLIndex = -1;
                    // baseXMLIndex stays -1 unless the graphic has a stored base point, whose
                    // close time is then located among the cached dates.
                    if (graphic.XmlBasePoint != null)
                    {
                        DateTime baseTime = graphic.ChartFunction.GetCorrectCloseTime(graphic.XmlBasePoint.RealTime);
                        baseXMLIndex = graphic.ChartFunction.GetCandleContainedIndex(allDateTimes, baseTime);
                    }

                    // Future bar dates are generated from the second-to-last cached date, or from
                    // the only one when a single date exists.
                    futureDateTimes = graphic.ChartFunction.GetFutureCandleDataTime(graphic, allDateTimes[allDateTimes.Count > 1 ? allDateTimes.Count - 2 : 0], baseXMLIndex);
                    if (futureDateTimes.Count > 0)
                    {
                        if (allDateTimes.Contains(futureDateTimes[0]))
                        {
                            // 如果5月延长到了下一年的5月，日期对应得一样，就会存在多余的K线超出审图图表的范围
                            futureDateTimes.RemoveAt(0);
                        }
                        allDateTimes.AddRange(futureDateTimes);
                    }
                }
            }
            // 分时
            else
            {
                // On time-share charts the base is the last cached reply time. Its index is set to
                // 0 when it is missing, and the base time is then read from that position.
                allDateTimes = graphic.ChartFunction.DataProvider.TrendDataCollection.GetAllTrendCacheData();

                List<TrendReplyDataItem> trendReplyData = graphic.ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                if (trendReplyData != null && trendReplyData.Count > 0)
                {
                    newBasePointIndex = allDateTimes.FindIndex(x => x == trendReplyData.Last().date_time);
                }
                if (newBasePointIndex < 0)
                {
                    newBasePointIndex = 0;
                }
                newBasePointTime = allDateTimes[newBasePointIndex];
            }

            int pointCount = 0;
            // 获取当前画线对象所在的周期
            int realID = graphic.ChartFunction.GetPeriod().GetRealId();
            // The loop turns each stored point into a display time, a distance from the base bar
            // and the two models. It uses the graphic's on-screen KeyPoints only while one exists
            // for this position and the base time is set.
            foreach (KeyPointData keyPointData in graphic.XmlPointData)
            {
                // KeyPoints记录了当前图形在已审图表上的鼠标位置
                if (graphic.KeyPoints != null && pointCount < graphic.KeyPoints.Count && newBasePointTime.Year > 1)
                {
                    // The anchor's bar offset is measured in pixels from the base bar's x
                    // position.
                    double pointX = graphic.ChartFunction.GetMouseXByDatetime(newBasePointTime);
                    // K线
                    if (graphic.ChartFunction.IsCandle())
                    {
                        double stickStepWithWidth = graphic.ChartFunction.GetStickInterval() + graphic.ChartFunction.GetStickWidth();
                        // The pixel offset divided by one bar step gives the bar offset. For
                        // example, a point at x 130 with the base at x 100 and a step of 10 gives
                        // 3 bars, which takes the future-date path; a point at x 95 gives -0.5,
                        // which rounds to 0 (to even) and stays on the base bar.
                        int moveDays = (int)System.Math.Round((graphic.KeyPoints[pointCount].X - pointX) / stickStepWithWidth);
                        // More than one bar to the right of the base goes through the period
                        // calendar, because those dates lie beyond the loaded candles. Otherwise
                        // the date is read from allDateTimes, and the code falls back to the
                        // stored RealTime when the index falls outside the list.
                        if (moveDays > 1)
                        {
                            keyPointData.CurrentDisplayTime = graphic.ChartFunction.GetFuturePeriodDate(newBasePointTime,
                                newBasePointTime, moveDays, realID);
                        }
                        else
                        {
                            if (newBasePointIndex + moveDays >= 0 && allDateTimes.Count > newBasePointIndex + moveDays)
                            {
                                keyPointData.CurrentDisplayTime = allDateTimes[newBasePointIndex + moveDays];
                            }
                            else
                            {
                                keyPointData.CurrentDisplayTime = keyPointData.RealTime;
                            }
                        }
                    }
                    // 分时
                    else
                    {
                        // _currentGraph is the same graphic here, because SetGraphicsProperty
                        // assigns it before calling InitKeyPoints. Time-share charts map the x
                        // position to a time directly.
                        keyPointData.CurrentDisplayTime = _currentGraph.ChartFunction.GetDatetimeByMouseX(_currentGraph.KeyPoints[pointCount].X);
                    }
                }
                pointCount++;
                // A display time in year 1 means it was never set, so the stored RealTime is shown
                // instead.
                if (keyPointData.CurrentDisplayTime.Year == 1)
                {
                    keyPointData.CurrentDisplayTime = keyPointData.RealTime;
                }
                int realIndex = allDateTimes.IndexOf(keyPointData.CurrentDisplayTime);
                KeyPointSettingModel setting =
                            new KeyPointSettingModel(index, keyPointData.CurrentDisplayTime);
                setting.NewBasePointIndex = newBasePointIndex;
                // Distance is the signed number of bars from the base. With the base at index 50
                // and the point's time at index 47, it is -3. A time missing from the list gives
                // IndexOf -1, so the distance becomes -51.
                setting.Distance = realIndex - newBasePointIndex;
                setting.AllDateTimes = allDateTimes;
                setting.HighestPrice = highestPrice;
                setting.LowestPrice = lowestPrice;
                setting.Digit = curDigit;
                // 切换页面,设置当前跳转到的输入框获得焦点
                if (index == selectedNumber)
                {
                    // Only the entry that matches the selected handle, after the rectangle
                    // remapping, gets initial focus.
                    setting.InitFocus = true;
                }
                // When both times are unset the date row gets no height; otherwise it is 32 high,
                // and the time and seconds pickers follow the chart period.
                if (keyPointData.RealTime.Year == 1 && keyPointData.CurrentDisplayTime.Year == 1)
                {
                    setting.DateHeight = 0;
                }
                else
                {
                    setting.DateHeight = 32;

                    Period period = graphic.ChartFunction.GetPeriod();
                    // Periods of a day or longer hide the time picker; second-based periods also
                    // show the seconds field.
                    if (period.IsOverDay)
                    {
                        // 日期和周期本质上是没有时间显示
                        setting.TimePickerVisibilty = Visibility.Collapsed;
                    }
                    else
                    {
                        setting.TimePickerVisibilty = Visibility.Visible;
                        if (period.IsSecond)
                        {
                            setting.SecondVisibility = Visibility.Visible;
                        }
                        else
                        {
                            setting.SecondVisibility = Visibility.Collapsed;
                        }
                    }
                }
                
                setting.PriceStep = priceStep;
                // The price is rounded to the chart's decimals, with midpoints away from zero; for
                // example, 12.5 with 0 decimals becomes "13". The cancel copy below keeps the
                // unrounded value.
                setting.Price = System.Math.Round(keyPointData.Price, digitCount, MidpointRounding.AwayFromZero).ToString();
                if (graphic is GraphicsNewBoxLine || graphic is GraphicsRegressionTrend)
                {
                    setting.PriceVisibility = Visibility.Collapsed;
                }
                
                if(graphic is GraphicsProfitLossbase && index == 2)
                {
                    // PL线 & RFL线有两根PositionTriggerLine, 只有第一根PositionTriggerLine才有价格
                    // 第二根PositionTriggerLine的价格隐藏
                    setting.PriceVisibility = Visibility.Collapsed;
                }
                
                KeyPointList.Add(setting);
                // Each rebuild creates new models and subscribes to them, so edits and selection
                // changes in the list reach KeyPoint_KeyPointChanged and
                // KeyPoint_SelectedPointIndexChanged.
                setting.KeyPointChanged += new Action(KeyPoint_KeyPointChanged);
                setting.SelectedPointIndexChanged += new Action<int>(KeyPoint_SelectedPointIndexChanged);

                // The cancel copy stores RealTime rather than the display time, and the raw price
                // string, so CancelSetting can put back exactly what XmlPointData held.
                KeyPointSettingModel saveSetting =
                            new KeyPointSettingModel(index, keyPointData.RealTime);
                saveSetting.HighestPrice = highestPrice;
                saveSetting.LowestPrice = lowestPrice;
                saveSetting.Digit = curDigit;
                saveSetting.Price = keyPointData.Price.ToString();
                saveSetting.Distance = keyPointData.Distance;
                saveSetting.OpenPrice = keyPointData.OpenPrice;
                _keyPointsInitList.Add(saveSetting);
                index++;
            }

            // 如果正在重设定位点（切换合约、视窗显示时间段之后）且点击窗口定位点设置取消按钮
            // 若当前选中的定位点已经不存在，要初始化一下选中值，不然就会出现下个定位点选不中的情况
            if (selectedNumber > graphic.XmlPointData.Count)
            {
                // If the selected handle is past the last point, for example handle 3 on a graphic
                // with two points, the selection is cleared to -1 and the chart redrawn, so that
                // the next point can still be selected.
                graphic.SelectedHandleNumber = -1;
                graphic.ChartFunction.RefreshDrawing();
            }
        }

        private void SetTempPropertyValue()
        {
            // Only Scale, brush, opacity, check state and price are restored; the configs are
            // matched by Index, not by position.
            if (_currentGraph is GraphicsMultiScaleLinesBase)
            {
                foreach (LinePropertyConfig item in (_currentGraph as GraphicsMultiScaleLinesBase).LineConfigs)
                {
                    LinePropertyConfig temp = _tempLineConfigs.Find(x => x.Index == item.Index);
                    if (temp != null)
                    {
                        item.Scale = temp.Scale;
                        item.Brushkey = temp.Brushkey;
                        item.Opacity = temp.Opacity;
                        item.IsChecked = temp.IsChecked;
                        item.Price = temp.Price;
                    }
                }
            }
        }

        private void DefaultSetting()
        {
            // Applies the configured defaults to the graphic live. The snapshot is not changed, so
            // cancel still returns to the values at open.
            _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
            _currentGraph.LineOpacity = DrawlineConfigSetting.DefaultLineOpacity;
            _currentGraph.LineThickness = DrawlineConfigSetting.DefaultLineThickness;
            _currentGraph.DashLineType = DrawlineConfigSetting.DefaultDashLineType;

            _currentGraph.BackgroundVisible = DrawlineConfigSetting.DefaultBackgroundVisible;
            _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultBackgroundBrushKey;
            _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultBackgroundOpacity;

            if (_currentGraph is GraphicsTextBase)
            {
                // The first matching text type sets its own font, background and border defaults.
                // The shared font size, family, underline, bold and border settings follow for
                // every text graphic.
                if (_currentGraph is GraphicsCallout)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultCalloutFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultCalloutBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultCalloutBackgroundOpacity;
                    _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultCalloutBorderBrushKey;
                }
                else if (_currentGraph is GraphicsText)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultTextBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultTextBackgroundOpacity;
                    _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultTextBorderBrushKey;
                }
                else if (_currentGraph is GraphicsArrowMarkUp)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundOpacity;
                }
                else if (_currentGraph is GraphicsArrowMarkDown)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundOpacity;
                }
                else if (_currentGraph is GraphicsArrowMarker)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkerFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkerBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkerBackgroundOpacity;
                }

                (_currentGraph as GraphicsTextBase).BorderVisible = DrawlineConfigSetting.DefaultTextBorderVisible;
                (_currentGraph as GraphicsTextBase).TextFontSize = DrawlineConfigSetting.DefaultTextFontSize;
                (_currentGraph as GraphicsTextBase).TextFontFamilyName = DrawlineConfigSetting.DefaultTextFamilyName;
                (_currentGraph as GraphicsTextBase).TextUnderline = DrawlineConfigSetting.DefaultTextUnderline;
                (_currentGraph as GraphicsTextBase).TextBold = DrawlineConfigSetting.DefaultTextBold;
            }
            // Multi-scale line graphics reset their per-line configs through their own
            // ResetDefaultValue.
            if (_currentGraph is GraphicsMultiScaleLinesBase)
            {
                GraphicsMultiScaleLinesBase curGraphic = _currentGraph as GraphicsMultiScaleLinesBase;
                curGraphic?.ResetDefaultValue();
            }

            // Every extension and arrow flag is cleared and the mark is shown. The type-specific
            // branches then restore each type's default directions, so a cross or horizontal line
            // keeps both of its directions.
            _currentGraph.IsExtendDownLine = false;
            _currentGraph.IsExtendLeftLine = false;
            _currentGraph.IsExtendLine = false;
            _currentGraph.IsExtendRightLine = false;
            _currentGraph.IsExtendUpLine = false;
            _currentGraph.IsShowTextMark = true;

            _currentGraph.IsExtendStart = false;
            _currentGraph.IsExtendEnd = false;
            _currentGraph.IsArrowStart = false;
            _currentGraph.IsArrowEnd = false;

            if (_currentGraph.ID == (int)GraphicTypes.BaseStraightLine)
            {
                _currentGraph.IsExtendStart = true;
                _currentGraph.IsExtendEnd = true;
            }
            else if (_currentGraph.ID == (int)GraphicTypes.BaseExtendLine)
            {
                _currentGraph.IsExtendEnd = true;
            }
            else if (_currentGraph.ID == (int)GraphicTypes.Ray)
            {
                _currentGraph.IsArrowEnd = true;
            }
            //（交叉线必须保证最少一个延伸方向。初始默认都勾选）
            else if (_currentGraph.ID == (int)GraphicTypes.Cross)
            {
                _currentGraph.IsExtendLeftLine = true;
                _currentGraph.IsExtendRightLine = true;
            }
            else if (_currentGraph.ID == (int)GraphicTypes.HorizontalLine)
            {
                _currentGraph.IsExtendDownLine = true;
                _currentGraph.IsExtendUpLine = true;
            }

            // 初始化 应用新设置 选项
            NewLineSettingCb.IsChecked = true;
            
            if (_currentGraph.ChartFunction != null)
            {
                _currentGraph.ChartFunction.RefreshDrawing();
            }

            // The panel and the checkboxes are refreshed from the reset graphic. Here
            // _currentGraph is set, so every box whose state changes raises its handler, which
            // writes the same value back, redraws and logs an action.
            SetDefaultUI();
            SetCheckBox(_currentGraph);
        }

        private void SetDefaultUI()
        {
            // Uses the same type groups as InitProperties but only refills the visible panel;
            // panel visibility and the snapshot are left alone.
            switch (_currentGraph.ID)
            {
                // 线条
                case (int)GraphicTypes.FreeHand:
                case (int)GraphicTypes.GraffitiLine:
                case (int)GraphicTypes.BaseExtendLine:
                case (int)GraphicTypes.Ray:
                case (int)GraphicTypes.BaseStraightLine:
                case (int)GraphicTypes.ToReferenceLines:
                case (int)GraphicTypes.HorizontalLine:
                case (int)GraphicTypes.VerticalLine:
                case (int)GraphicTypes.Cross:
                case (int)GraphicTypes.BaseArc:
                case (int)GraphicTypes.Brush:
                case (int)GraphicTypes.PolyLine:
                case (int)GraphicTypes.ProportionalSection:
                case (int)GraphicTypes.TimeRuler:
                case (int)GraphicTypes.BaseBoll:
                case (int)GraphicTypes.TicHangHuaDao:
                    {
                        LineSettingCtl.SetProperties(_currentGraph);
                        break;
                    }
                // 图形
                case (int)GraphicTypes.Callout:
                case (int)GraphicTypes.Text:
                case (int)GraphicTypes.ParallelLine:
                case (int)GraphicTypes.ParallelGroupLine:
                case (int)GraphicTypes.ParallelogramLine:
                case (int)GraphicTypes.RectangleLine:
                case (int)GraphicTypes.NewBoxLine:
                case (int)GraphicTypes.ArrowMarker:
                    {
                        GraphSettingCtl.SetProperties(_currentGraph);
                        break;
                    }
                // 文本
                case (int)GraphicTypes.TextShowPeriod:
                case (int)GraphicTypes.RegressionTrend:
                case (int)GraphicTypes.ArrowMarkUp:
                case (int)GraphicTypes.ArrowMarkDown:
                case (int)GraphicTypes.StochasticLine:
                    {
                        TextSettingCtl.SetProperties(_currentGraph as GraphicsTextBase);
                        break;
                    }
                // 带线宽的多线条
                case (int)GraphicTypes.Ichimoku:
                case (int)GraphicTypes.AngleLine:
                case (int)GraphicTypes.FibonacciRings:
                case (int)GraphicTypes.GoldenProportion:
                case (int)GraphicTypes.GoldenMoleculeRatio:
                case (int)GraphicTypes.TimeEnd:
                case (int)GraphicTypes.GoldenWave:
                case (int)GraphicTypes.LinearRegression:
                    {
                        MultiLinesSettingCtl.SetProperties(_currentGraph as GraphicsMultiScaleLinesBase);
                        break;
                    }
                // 可设置损益线种类及百分比线的多线条
                case (int)GraphicTypes.ProfitLoss:
                case (int)GraphicTypes.RiseFallLine:
                case (int)GraphicTypes.RisingDrillLine:
                    {
                        TwoConfigLineSettingCtl.SetProperties(_currentGraph as GraphicsMultiScaleLinesBase);
                        break;
                    }
            }
        }

        private void SetCheckBox(GraphicsBase graphic)
        {
            // Chooses which options are visible by type group and loads only the visible boxes
            // from the graphic. Boxes that are hidden keep their previous state. Types outside
            // every group hide the mark, extension and arrow areas.
            switch (graphic.ID)
            {
                // 显示标注+左右延伸方向
                case (int)GraphicTypes.FibonacciRings:
                case (int)GraphicTypes.GoldenWave:
                case (int)GraphicTypes.AngleLine:
                case (int)GraphicTypes.GoldenMoleculeRatio:
                case (int)GraphicTypes.RiseFallLine:
                case (int)GraphicTypes.RisingDrillLine:
                    {
                        ExtendDock.Visibility = Visibility.Visible;
                        ArrowDock.Visibility = Visibility.Collapsed;
                        ShowMarkCb.Visibility = Visibility.Visible;
                        // A null IsShowTextMark is shown as unchecked.
                        ShowMarkCb.IsChecked = graphic.IsShowTextMark.HasValue ? graphic.IsShowTextMark.Value : false;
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
                    }
                // 显示标注
                case (int)GraphicTypes.FreeHand:
                case (int)GraphicTypes.PolyLine:
                case (int)GraphicTypes.ToReferenceLines:
                case (int)GraphicTypes.BaseBoll:
                case (int)GraphicTypes.TicHangHuaDao:
                case (int)GraphicTypes.ProportionalSection:
                case (int)GraphicTypes.Ichimoku:
                case (int)GraphicTypes.LinearRegression:
                case (int)GraphicTypes.GoldenProportion:
                case (int)GraphicTypes.RectangleLine:
                case (int)GraphicTypes.NewBoxLine:
                    {
                        // This group collapses ExtendDock as a whole, so the individual extension
                        // boxes inside it are left as they were.
                        ShowMarkCb.Visibility = Visibility.Visible;
                        ShowMarkCb.IsChecked = graphic.IsShowTextMark.HasValue ? graphic.IsShowTextMark.Value : false;
                        ExtendDock.Visibility = Visibility.Collapsed;
                        ArrowDock.Visibility = Visibility.Collapsed;
                        break;
                    }
                // 左右延伸方向（交叉线必须保证最少一个延伸方向，不设置显示标注）
                case (int)GraphicTypes.Cross:
                case (int)GraphicTypes.ProfitLoss:
                case (int)GraphicTypes.ParallelGroupLine:
                    {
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
                    }
                // 上下延伸方向（水平线必须保证最少一个延伸方向，不设置显示标注）
                case (int)GraphicTypes.HorizontalLine:
                case (int)GraphicTypes.ParallelogramLine:
                    {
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
                    }
                // 延长
                case (int)GraphicTypes.TimeEnd:
                    {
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
                    }
                // 起点终点延长+起点终点箭头（不设置显示标注）
                case (int)GraphicTypes.BaseStraightLine:
                case (int)GraphicTypes.GraffitiLine:
                case (int)GraphicTypes.Ray:
                case (int)GraphicTypes.BaseExtendLine:
                    {
                        ExtendDock.Visibility = Visibility.Visible;
                        // This is the only group that shows ArrowDock and loads the arrow flags.
                        ArrowDock.Visibility = Visibility.Visible;
                        ShowMarkCb.Visibility = Visibility.Collapsed;
                        ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                        ExtendRightLineCb.Visibility = Visibility.Collapsed;
                        ExtendUpLineCb.Visibility = Visibility.Collapsed;
                        ExtendDownLineCb.Visibility = Visibility.Collapsed;
                        ExtendLineCb.Visibility = Visibility.Collapsed;
                        ExtendStartLineCb.Visibility = Visibility.Visible;
                        ExtendEndLineCb.Visibility = Visibility.Visible;
                        ExtendStartLineCb.IsChecked = graphic.IsExtendStart;
                        ExtendEndLineCb.IsChecked = graphic.IsExtendEnd;
                        ArrowStartCb.IsChecked = graphic.IsArrowStart;
                        ArrowEndCb.IsChecked = graphic.IsArrowEnd;
                        break;
                    }
                default:
                    {
                        // Any other type shows no mark, extension or arrow options.
                        ShowMarkCb.Visibility = Visibility.Collapsed;
                        ExtendDock.Visibility = Visibility.Collapsed;
                        ArrowDock.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }

        /// <summary>
        /// 动态加载对象属性
        /// </summary>
        /// <param name="graphic">当前对象</param>
        /// <param name="selectedNumber">选中不同的定位点</param>
        public void SetGraphicsProperty(GraphicsBase graphic, int selectedNumber)
        {
            // The result is reset first, so OK is the only way it becomes true. The window is
            // centered on the working area of the screen under the mouse: with an area starting at
            // 0 and 1920 wide and a window 400 wide, Left becomes 760.
            ShowDialogResult = false;
            System.Drawing.Rectangle ectangle = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(
                ScreenHelper.GetDpiAdaptiveMousePoint());
            Left = ectangle.Left + ectangle.Width / 2 - this.ActualWidth / 2;
            Top = ectangle.Top + ectangle.Height / 2 - this.ActualHeight / 2;

            // InitProperties must run before the graphic is assigned. It clears _currentGraph so
            // that setting the initial checkbox states triggers no write-back or logging.
            this.InitProperties(graphic);

            _currentGraph = graphic;

            // Graffiti lines have no anchor-point or cross-period tabs. The base snapshot is
            // cleared, so cancel leaves XmlBasePoint as it is.
            if (graphic is GraphicsGraffitiLine)
            {
                _lastModifyPeriod = graphic.LastModifyPeriodID;
                _baseXmlPoint = null;
                keyPointTab.Visibility = Visibility.Collapsed;
                crossPeriodTab.Visibility = Visibility.Collapsed;
                styleTab.IsSelected = true;
            }
            else
            {
                keyPointTab.Visibility = Visibility.Visible;
                crossPeriodTab.Visibility = Visibility.Visible;
                _lastModifyPeriod = graphic.LastModifyPeriodID;
                // A selected number of -1 opens the style tab. Any other value opens the
                // anchor-point tab and, through KeyPointsSettingTabSelected, puts the graphic into
                // anchor-editing mode.
                InitKeyPoints(graphic, selectedNumber);
                if(selectedNumber != -1)
                {
                    keyPointTab.IsSelected = true;
                    KeyPointsSettingTabSelected = true;
                }
                else
                {
                    styleTab.IsSelected = true;
                }                
            }
            
            // The shared instance is shown modally. The OK, cancel and close handlers end the
            // session by hiding it, not closing it.
            _drawlinePropertySettingWindow.ShowDialog();
        }
    }
}
