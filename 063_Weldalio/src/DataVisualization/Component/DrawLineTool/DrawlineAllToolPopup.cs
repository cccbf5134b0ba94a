/*
 * Shows one shared popup listing every drawing tool beneath a toolbar button and switches the
 * chart drawing manager into the tool the user picks. ShowAllDrawlineWindow anchors the popup to a
 * button and opens it, and PopupOpend sizes the content to the owner window. A mouse-up in the
 * content passes the tool name to InitDrawline and then closes the popup, and closing unchecks the
 * anchor button. InitDrawline maps the name to a ToolType, records the action, arms every chart
 * function and makes drawings visible. Picking freehand drawing turns cross-period drawing off
 * until the next tool is picked, and may show a tip whose dismissal is saved to the profile.
 */
using Weldalio.Bratenor;
using Weldalio.CompositeControl;
using Weldalio.Interface;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using BrushKeys = Weldalio.UI.BrushKeys;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 全部画线弹出窗口
    /// </summary>
    public class DrawlineAllToolPopup
    {

        /// <summary>
        /// 定义单例
        /// </summary>
        private static DrawlineAllToolPopup _drawlineAllToolWindow = new DrawlineAllToolPopup();

        /// <summary>
        /// 新建画线的埋点动作编号
        /// </summary>
        private const int ClickAddDrawLineAction = 28673;

        //声明弹出窗口对象
        private Popup _popup = null;
        //声明对应popup的内容控件
        private DrawlineAllToolControl _drawlineAllToolControl = null;

        //声明button
        SimpleSvgButton _moreButton;

        /// <summary>
        /// 画线提示浮窗
        /// </summary>
        private RectangleTipPopup GraffitiTipPopup;

        //声明自己的状态,主要是记取十字线的属性
        bool _crossLineState = false;

        /// <summary>
        /// 弹出窗口是否显示
        /// </summary>
        public bool AllToolPopupVisible
        {
            // Reads and writes the popup's IsOpen directly; writing false closes it and raises
            // Closed, which unchecks the anchor button in Popup_Closed.
            get { return _popup.IsOpen; }
            set { _popup.IsOpen = value; }
        }

        /// <summary>
        /// 是否显示自由画线提示浮窗
        /// </summary>
        bool PupopConfigVisible = true;
        /// <summary>
        /// InitDrawline sets this to true each time it opens the freehand tip.
        /// GraffitiTipPopup_Closed saves the tip as seen only while both this and
        /// PupopConfigVisible are true, so outside code can set it false to let the tip close
        /// without being recorded.
        /// </summary>
        public bool PupopCurrentVisible { get; set; } = true;
        /// <summary>
        /// 无参构造函数
        /// </summary>
        private DrawlineAllToolPopup()
        {
            // The content control reports the chosen tool's name through BorderMouseUp, which
            // starts that tool and then closes the popup.
            _drawlineAllToolControl = new DrawlineAllToolControl();
            _drawlineAllToolControl.BorderMouseUp += _drawlineAllToolControl_BorderMouseUp;

            _popup = new Popup();
            _popup.PopupAnimation = PopupAnimation.Scroll;
            _popup.Placement = PlacementMode.Bottom;
            _popup.Child = _drawlineAllToolControl;
            // On every open, PopupOpend fits the content's height to the room left below the
            // anchor button.
            _popup.Opened += PopupOpend;

            // The content must be focusable so the Focus call in PopupOpend puts keyboard focus
            // inside the popup, where PreviewKeyDown can catch Escape.
            _drawlineAllToolControl.Focusable = true;
            _popup.PreviewKeyDown += _popup_KeyDown;

            //设置单击弹出框外菜单消失
            _popup.StaysOpen = false;
            // Because StaysOpen is false, a click outside closes the popup, and Closed then
            // unchecks the anchor button.
            _popup.Closed += Popup_Closed;

            //初始化画线提示浮窗
            if (DrawlineConfigSetting.GetInitProfile("GraffitiStartTipVisible") == "false")
            {
                // The popup wiring above runs before this early return, so it is always in place.
                // Only the tip is skipped, which leaves GraffitiTipPopup null, and later code
                // checks it for null before use.
                PupopConfigVisible = false;
                PupopCurrentVisible = false;
                return;
            }
            GraffitiTipPopup = new RectangleTipPopup("按住鼠标开始画线，松开鼠标结束画线");
            GraffitiTipPopup.Placement = PlacementMode.Bottom;
            // The closed handler saves the tip as seen the first time it closes after being shown.
            GraffitiTipPopup.Closed += GraffitiTipPopup_Closed;
        }
        /// <summary>
        /// 获得实例
        /// </summary>
        /// <returns></returns>
        public static DrawlineAllToolPopup GetInstance()
        {
            // The instance is created eagerly in the static field, so every caller shares the same
            // popup, content control and anchor-button state.
            return _drawlineAllToolWindow;
        }

        private void GraffitiTipPopup_Closed(object sender, EventArgs e)
        {
            // The setting is saved only when the tip was enabled by the profile and flagged as
            // shown. Both flags are then cleared and the handler detaches, so later closes save
            // nothing.
            if (PupopConfigVisible && PupopCurrentVisible)
            {
                PupopConfigVisible = false;
                PupopCurrentVisible = false;
                //首次开启自由画线提示浮窗关闭后记录一次
                DrawlineConfigSetting.SaveInitProfile("GraffitiStartTipVisible", "false");
                GraffitiTipPopup.Closed -= GraffitiTipPopup_Closed;
            }
        }

        //展开弹窗
        private void PopupOpend(object sender, EventArgs e)
        {
            _drawlineAllToolControl.Focus();

            // Gets the anchor button's top-left corner in owner-window coordinates. The space
            // below it, less a 40-pixel margin, is the height available to the list.
            var localpoint = _popup.PlacementTarget.TranslatePoint(new Point(0, 0), _popup.PlacementTarget.GetOwnerWindow());//这个点是相对于windows
            var windowheight = _popup.PlacementTarget.GetOwnerWindow().ActualHeight;
            // Worked example: a 900-high window with the button at Y=100 leaves 760. Content 800
            // high is cut to 760. Content 500 high gets 694, because 760 is over 700. In a
            // 700-high window only 560 is left, so 500-high content is stretched to 560.
            if (_drawlineAllToolControl.ActualHeight > windowheight - localpoint.Y - 40)
            {
                _drawlineAllToolControl.Height = windowheight - localpoint.Y - 40;
            }
            else
            {
                if(windowheight - localpoint.Y - 40 > 700)
                {
                    _drawlineAllToolControl.Height = 694;
                }
                else
                {
                    _drawlineAllToolControl.Height = windowheight - localpoint.Y - 40;
                }
            }
        }
        //当弹出框按Esc后，弹窗消失
        private void _popup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Closing through the property raises Closed, so the anchor button is unchecked
                // just as it is after an outside click.
                AllToolPopupVisible = false;
            }
        }

        void _drawlineAllToolControl_BorderMouseUp(string name)
        {
            try
            {
                // PointToScreen runs before InitDrawline. If it throws, for example when the
                // button is not attached to a visible window, the tool is not started and the
                // error is only logged.
                var devpos = (this._moreButton as Visual).PointToScreen(new Point(1, 1));
                InitDrawline(name);
            }
            catch (Exception ex)
            {
               Weldalio.Util.LogHelper.Quote.LogError("初始化新的画线出错，错误：" + ex.ToString());
            }
            finally
            {
                // Runs whether or not the tool started, so a pick always closes the popup.
                AllToolPopupVisible = false;
            }
             
        }

        //关闭弹出框，画线按钮复位 ，意味着这次点击事件无效
        void Popup_Closed(object sender, EventArgs e)
        {
            // Relies on ShowAllDrawlineWindow having set _moreButton before the popup could open.
            _moreButton.IsChecked = false;
        }


        /// <summary>
        /// Cancels a drawing in progress on the manager's current chart function. This happens only
        /// in the Drawing or DrawingThirdPoint states: the state goes back to None, the first
        /// graphic flagged IsSelected is removed, and the chart redraws. With no current function,
        /// or an idle one, nothing changes.
        /// </summary>
        public void RemoveUnfinishLine()
        {
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    DrawlineManager.GetInstance().CurrentFunc.CurrentState = DrawLineState.None;
                    GraphicsBase graphic = DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Find(x => x.IsSelected);
                    if (graphic != null)
                    {
                        DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Remove(graphic);
                        DrawlineManager.GetInstance().CurrentFunc.RefreshDrawing();
                    }

                }

            }


        }

        /// <summary>
        /// 控制工具条左侧bubble状态
        /// </summary>
        public void SetBtnBubbleVisible()
        {
            // Passes straight to the content control, which rechecks the bubble markers on its
            // tool buttons; the custom-tools dialog calls this after saving.
            _drawlineAllToolControl.CheckBtnBubbleVisible();
        }
        /// <summary>
        /// 显示隐藏绘图工具弹出窗口
        /// </summary>
        /// <param name="button">放置的目标</param>
        public void ShowAllDrawlineWindow(SimpleSvgButton button)
        {
            // Switching to a different anchor unchecks the previous one, so only the latest button
            // shows as checked.
            if (_moreButton != null)
            {
                if (button != _moreButton)
                {
                    _moreButton.IsChecked = false;
                }
            }
            _moreButton = button;
            //绑定popup弹出目标为传过来的这个按钮
            _popup.PlacementTarget = button;
            // Only opens the popup. Calling again while it is open just re-targets it to the new
            // button.
            if (!AllToolPopupVisible)
            {
                AllToolPopupVisible = true;
            }
        }

        /// <summary>
        /// 初始化画线
        /// </summary>
        /// <param name="name"></param>
        public void InitDrawline(string name, Control button = null)
        {
            // Runs first so that cross-period drawing, if an earlier freehand pick switched it
            // off, is switched back on. If this pick is freehand again, the branch below switches
            // it off again.
            RestoreCrossLineButton();
            //weldalio3.0增加：进入菜单工具时，隐藏划线工具箱
            DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
            // A name that matches no branch leaves the Pointer tool in place and sends no action
            // record.
            ToolType curType = ToolType.Pointer;
            if (name == "直线")
            {
                // Each branch sets one ToolType and sends the same action number with a path of
                // "画线", the tool's label and "新建". Adding a tool means adding a matching branch
                // here.
                curType = ToolType.StraightLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "直线","新建"});

            }
            else if (name == "射线")
            {
                curType = ToolType.HalfLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "射线", "新建"});
            }
            else if (name == "线段")
            {
                curType = ToolType.Line;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "线段", "新建"});
            }
            else if (name == "箭头线段")
            {
                curType = ToolType.ArrowLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "箭头线段", "新建"});
            }
            else if (name == "水平线")
            {
                curType = ToolType.HorizonLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "水平线", "新建"});
            }
            else if (name == "垂直线")
            {
                curType = ToolType.VerticalLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "垂直线", "新建"});
            }
            else if (name == "平行线")
            {
                curType = ToolType.ParallelLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "平行线","新建"});
            }
            else if (name == "通道线")
            {
                curType = ToolType.ChannelLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "通道线","新建"});
            }
            else if (name == "矩形")
            {
                curType = ToolType.Rectangle;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "矩形", "新建"});
            }
            else if (name == "椭圆")
            {
                curType = ToolType.Ellipse;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "椭圆", "新建"});
            }
            else if (name == "等周期线")
            {
                curType = ToolType.PeriodLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "等周期线", "新建" });
            }
            else if (name == "斐波那契周期线")
            {
                curType = ToolType.FibPeriodLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "斐波那契周期线", "新建" });
            }
            else if (name == "黄金分割线")
            {
                curType = ToolType.GoldenSectionLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "黄金分割线", "新建" });
            }
            else if (name == "江恩角度线")
            {
                curType = ToolType.JiangEnAngleLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "江恩角度线", "新建" });
            }
            else if (name == "三浪线")
            {
                curType = ToolType.Lang3Line;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "三浪线", "新建" });
            }
            else if (name == "五浪线")
            {
                curType = ToolType.Lang5Line;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "五浪线", "新建" });
            }
            else if (name == "八浪线")
            {
                curType = ToolType.Lang8Line;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "八浪线", "新建" });
            }
            else if (name == "幅度尺")
            {
                curType = ToolType.AmplitudeRuler;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "幅度尺", "新建" });
            }
            else if (name == "时间尺")
            {
                curType = ToolType.TimeRuler;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "时间尺", "新建" });
            }
            else if (name == "波浪尺")
            {
                curType = ToolType.WaveRuler;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "波浪尺", "新建" });
            }
            else if (name == "速阻线")
            {
                curType = ToolType.SpeedResistance;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "速阻线", "新建" });
            }
            else if (name == "文本")
            {
                curType = ToolType.Text;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "文本", "新建" });
            }
            else if (name == "折线")
            {
                curType = ToolType.PathLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "折线", "新建" });
            }
            else if (name == "栅形线")
            {
                curType = ToolType.FenceLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "栅形线", "新建" });
            }
            else if (name == "安德鲁音叉线")
            {
                curType = ToolType.AndrewPichforkLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "安德鲁音叉线", "新建" });
            }
            else if (name == "度量目标线")
            {
                curType = ToolType.TargetMeasureLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "度量目标线", "新建" });
            }
            else if (name == "圆形")
            {
                curType = ToolType.TrueCircle;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "圆形", "新建" });
            }
            else if (name == "箱体线") 
            {
                curType = ToolType.NewBoxLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "箱体线", "新建" });
            }
            else if (name == "圆弧形")
            {
                curType = ToolType.ResistanceArchLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "圆弧形", "新建" });
            }
            else if (name == "注释")
            {
                curType = ToolType.Callout;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "注释", "新建" });
            }
            else if (name == "上涨箭头")
            {
                curType = ToolType.ArrowMarkUp;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "上涨箭头", "新建" });
            }
            else if (name == "下跌箭头")
            {
                curType = ToolType.ArrowMarkDown;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "下跌箭头", "新建" });
            }
            else if (name == "趋势箭头")
            {
                curType = ToolType.ArrowMarker;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "趋势箭头", "新建" });
            }
            else if (name == "线性回归带")
            {
                curType = ToolType.RegressionTrend;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "线性回归带", "新建" });
            }
            else if (name == "自由画线")
            {
                // Freehand drawing cannot run with cross-period drawing. If cross-period is on, it
                // is switched off, the linked buttons are told to uncheck, and an unlock tip is
                // shown. _crossLineState records the change so RestoreCrossLineButton can undo it
                // on the next pick.
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                {
                    _crossLineState = true;
                    //自动关闭跨周期画线，并自动产生弹窗
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.CrossLine) { IsChecked = false, SelectedButtonName = "跨周期画线" });
                    DrawlineManager.GetInstance().EnableCrossPeriodDrawline = false;
                    DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.GraffitiDisableCrossPeriod", "");
                }
                curType = ToolType.Graffiti;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "自由画线","新建" });
                //第一次显示自由画线提示浮窗
                if (PupopConfigVisible && GraffitiTipPopup != null)
                {
                    PupopCurrentVisible = true;
                    if (button != null)
                    {
                        GraffitiTipPopup.PlacementTarget = button;
                    }
                    else
                    {
                        GraffitiTipPopup.PlacementTarget = _moreButton;
                    }
                    GraffitiTipPopup.IsOpen = true;
                }
            }
            else if (name == "百分比回撤线")
            {
                curType = ToolType.PercentageLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "百分比回撤线", "新建" });
            }
            else if (name == "三角形")
            {
                curType = ToolType.Triangle;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "三角形", "新建" });
            }
            else if (name == "旗形通道线")
            {
                curType = ToolType.FlagChannelLine;
                BratenorControl.SendActionInPage(ClickAddDrawLineAction, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "画线", "旗形通道线", "新建" });
            }

            // The manager's tool type is set after the branch, so an unknown name sets it to
            // Pointer.
            DrawlineManager.GetInstance().ToolType = curType;

            foreach (DrawLineChartFunction item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                // For the regression-trend type (and the two profit-line types), charts flagged
                // IsDeputyChart go to None so the tool cannot start there. Every other chart waits
                // in ButtonClickNotStart for the first mouse press.
                if (curType == ToolType.RegressionTrend || curType == ToolType.BearProfitLine || curType == ToolType.BullProfitLine)
                {
                    if (item.IsDeputyChart)
                    {
                        item.CurrentState = DrawLineState.None;
                        continue;
                    }
                }
                item.CurrentState = DrawLineState.ButtonClickNotStart;
            }
            //画线按钮打开，画线框清除选中状态
            foreach (DrawLineChartFunction item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                // Clears every selection on every chart and redraws, so starting a new tool never
                // leaves an old drawing selected.
                item.GraphicsList.ForEach(x => x.IsSelected = false);
                item.RefreshDrawing();
            }

            // If drawings are hidden, a new one would not be seen. So they are shown, the linked
            // controls are told, and the visible setting is saved to the profile.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                DrawlineManager.GetInstance().ShowAllDrawlines();
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.DrawlineElementVisible) { IsVisible = true });
                DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.visible.ToString(), "visible");//功能设置-显示画线
            }
        }

        /// <summary>
        /// Undoes the cross-period switch-off made by a freehand pick. The flag is cleared
        /// afterwards, so it runs once per switch-off and does nothing otherwise.
        /// </summary>
        public void RestoreCrossLineButton()
        {

            if (_crossLineState)
            {
                DrawlineManager.GetInstance().EnableCrossPeriodDrawline = true;
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.CrossLine) { IsChecked = true, SelectedButtonName = "跨周期画线" });
                _crossLineState = false;
            }
        }

        /// <summary>
        /// Drops the pending restore without switching cross-period drawing back on, so the next
        /// RestoreCrossLineButton leaves it off.
        /// </summary>
        public void CancelState()
        {
            _crossLineState = false;
        }

        public void HideGraffitiPopup()
        {
            // The tip is never created once the profile marks it seen, hence the null check.
            if (GraffitiTipPopup != null)
            {
                GraffitiTipPopup.IsOpen = false;
            }
        }



    }
}
