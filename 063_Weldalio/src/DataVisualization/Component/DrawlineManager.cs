/*
 * Coordinates line drawing across every registered chart and toolbar from one shared instance.
 * Chart functions and toolbar controls sit in two public lists, and most operations loop over
 * them. Setting ToolType pushes the tool to ChartFunctionManager and to each chart. Show, hide and
 * deselect act only on charts whose master canvas is visible, and DrawlineContorlStateSync mirrors
 * button states across controls. DeleteAllDrawline gathers unlocked lines for the current security
 * and period, asks for confirmation, sends deletions to DrawlineCloudStorageManager in batches and
 * reloads the other visible charts. Alongside sit a resource accessor returning byte-array assets
 * by name, the string keys used for config and line attributes, and a name/description pair.
 */
using Flight.Sdk;
using Weldalio.Bratenor;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 画线管理
    /// </summary>
    public class DrawlineManager
    {
        /// <summary>
        /// Created when the type is first used, so the constructor's config loading and event
        /// subscription run once per process; GetInstance hands out this object.
        /// </summary>
        private static DrawlineManager instance = new DrawlineManager();
        /// <summary>
        /// Every chart's drawing function the manager fans out to. ToolType, show/hide, deselect,
        /// delete and reload all iterate this list, and as a public field it can be filled by any
        /// caller.
        /// </summary>
        public List<DrawLineChartFunction> DrawLineChartFunctions = new List<DrawLineChartFunction>();
        /// <summary>
        /// Toolbar controls kept in step by DrawlineContorlStateSync. Filled through
        /// AddDrawlineControl so each control gets exactly one visibility handler.
        /// </summary>
        public List<DrawlineControl> DrawLineControls = new List<DrawlineControl>();
        /// <summary>
        /// Runs once: it loads the custom tool list, restores the saved switch states, initializes
        /// query support, and then subscribes to cancel notifications.
        /// </summary>
        private DrawlineManager()
        {
           DrawlineConfigSetting.LoadCustomDrawlineToolList();
            LoadDrawlineToolBtnState();
            QuerySupportInit();
            ConsoleEvents.NotifyCancelChartFunctionState += ConsoleEvents_NotifyCancelChartFunctionState;
        }

        /// <summary>
        /// 画线批量请求删除的大小
        /// </summary>
        public int DrawlineRequestBatchSize { get { return 299; } }
        /// <summary>
        /// When a registered toolbar control becomes invisible, the tool drops back to the pointer
        /// and tool buttons are unchecked on all controls. Senders that are not a DrawlineControl
        /// are ignored.
        /// </summary>
        private void DrawLineTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DrawlineControl control = sender as DrawlineControl;
            if (control != null && !control.IsVisible)
            {
                ToolType = ToolType.Pointer;
                UnCheckZiZhuButton();
            }
        }

        /// <summary>
        /// If some other chart function is cancelled while a drawing tool is active, this resets to
        /// the pointer. It writes _toolType directly, which skips the ToolType setter and so leaves
        /// ChartFunctionManager's current function as it is. Each chart function is still set to
        /// the pointer, and the current chart's unfinished line is removed.
        /// </summary>
        private void ConsoleEvents_NotifyCancelChartFunctionState(string chartFunctionName)
        {
            if (chartFunctionName != ChartFunctionManager.ChartFunctionName.DrawLine.ToString() && _toolType != ToolType.Pointer)
            {
                _toolType = ToolType.Pointer;
                DrawLineChartFunctions.ForEach(item => item.CurrentToolType = ToolType.Pointer);
                CurrentFunc?.RemoveUnfinishedLine();
            }
        }

        private void QuerySupportInit()
        {
            QuerySupport.InitVariety(true,true);
        }

        /// <summary>
        /// 按钮状态初始化
        /// </summary>
        public void LoadDrawlineToolBtnState()
        {
            // Each switch is compared after ToLower, so "TRUE" and "True" both enable it. Any
            // other value leaves the property as it was; this method only ever turns switches on,
            // so calling it again never turns one off.
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.cixi).ToLower() == "true")
            {
                IsCixiState = true;
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.crossperioddrawline).ToLower() == "true")
            {
                // The tracking action is sent on every call that finds the cross-period switch on,
                // not only the first time.
                EnableCrossPeriodDrawline = true;
                //开启跨周期画线埋点
                BratenorControl.SendActionAnywhere(28693, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.Action, null, new string[] { "跨周期", "开启" });
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.lianxu).ToLower() == "true")
            {
                IsContinueState = true;
            }
            // Visibility is the one switch stored as a word other than true: only "hide" turns it
            // off, and otherwise IsVisibleState keeps its default of true.
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.visible).ToLower() == "hide")
            {
                IsVisibleState = false;
            }
        }

        /// <summary>
        /// 浮窗的按钮状态同步
        /// </summary>
        /// <param name="args"></param>
        public void DrawlineContorlStateSync(DrawlineControlStateChartEventArgs args)
        {
            // Dispatches on the state type carried by the args; any type not listed here does
            // nothing.
            DrawlineControlStateType type = args.DrawlineButtonStateType;
            switch (type)
            {
                // Reloads the custom selected-line buttons on every control except
                // args.DrawlineControl, the one that raised the change.
                case DrawlineControlStateType.TipsAllDraw:
                    foreach (DrawlineControl drawLineControl in DrawLineControls)
                    {
                        if (drawLineControl != args.DrawlineControl)
                        {
                            drawLineControl.LoadCutsomSelectedLineButton();
                        }
                    }
                    break;
                // Copies one button's checked state to every control. In each control, the first
                // button whose Name matches is updated in BtnZiZhuList and again in
                // BtnToolBarList, and each break stops its search after that first match. The
                // sender control is not used here, so callers may pass null.
                case DrawlineControlStateType.ToolStateSync:
                    foreach (DrawlineControl item in DrawLineControls)
                    {
                        foreach (SimpleSvgButton svgbtbn in item.BtnZiZhuList)
                        {
                            if (svgbtbn.Name == args.SelectedButtonName)
                            {
                                svgbtbn.IsChecked = args.IsChecked;
                                break;
                            }
                        }
                        foreach (SimpleSvgButton svgbt in item.BtnToolBarList)
                        {
                            if (svgbt.Name == args.SelectedButtonName)
                            {
                                svgbt.IsChecked = args.IsChecked;
                                break;
                            }
                        }
                    }
                    break;
                // Swaps the show-all and hide-all buttons on every control so each offers the
                // opposite action. When args.IsVisible is true, 全部隐藏 is shown and 全部显示 collapsed,
                // and the reverse otherwise.
                case DrawlineControlStateType.VisibleState:
                    foreach (DrawlineControl item in DrawLineControls)
                    {
                        if (args.IsVisible == true)
                        {
                            item.全部隐藏.Visibility = Visibility.Visible;
                            item.全部显示.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            item.全部隐藏.Visibility = Visibility.Collapsed;
                            item.全部显示.Visibility = Visibility.Visible;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Overall line visibility. ShowAllDrawlines and HideAllDrawlines set it, and the visible
        /// config restores it at startup, where only "hide" turns it off.
        /// </summary>
        public bool IsVisibleState { get; set; } = true;
        /// <summary>
        /// 当前是否为画K线状态
        /// </summary>
        public bool IsSelectedMoving { get; set; } = false;
        /// <summary>
        /// 是否达到磁吸状态
        /// </summary>
        public bool IsCixiState { get; set; }
        /// <summary>
        /// Cross-period drawing switch; LoadDrawlineToolBtnState can only set it to true.
        /// </summary>
        public bool EnableCrossPeriodDrawline { get; set; } = false;
        /// <summary>
        /// 在当前状态下完成一次操作是否继续该状态
        /// </summary>
        public bool IsContinueState { get; set; }
        /// <summary>
        /// 当前K线图变动函数(用于唯一指定某条K线图)
        /// </summary>
        public DrawLineChartFunction CurrentFunc { get; set; }

        /// <summary>
        /// Backing field for ToolType. The cancel handler writes it directly to avoid the setter's
        /// side effects.
        /// </summary>
        private ToolType _toolType;
        public ToolType ToolType
        {
            get { return _toolType; }
            set
            {
                // The setter acts only on a real change, so assigning the current tool again
                // neither touches ChartFunctionManager nor loops the charts. For example, going
                // from Pointer to any other tool sets the current chart function to DrawLine and
                // pushes that tool to every chart function.
                if (_toolType != value)
                {
                    _toolType = value;
                    if (_toolType == ToolType.Pointer)
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.Pointer;
                    }
                    else
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.DrawLine;
                    }

                    // Runs after the field is updated, so every chart function ends up with the
                    // same tool as the manager.
                    DrawLineChartFunctions.ForEach(item => item.CurrentToolType = _toolType);
                }
            }
        }



        /// <summary>
        /// Returns the single instance created at type initialization.
        /// </summary>
        public static DrawlineManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 全部显示
        /// </summary>
        public void ShowAllDrawlines()
        {
            // Sets the flag first, then works through each chart that has lines and whose master
            // canvas is visible. Charts with a hidden canvas are skipped and keep their old
            // per-line flags until a later call.
            IsVisibleState = true;
            foreach (DrawLineChartFunction item in DrawLineChartFunctions)
            {
                if (item.GraphicsList.Count > 0 && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    bool valueLineVisible = item.GetCrossPeriodLineVisible();
                    // Appending "" turns the period's real ID into a string so it can be compared
                    // with each line's PeriodID.
                    string periodID = item.GetPeriod().GetRealId() + "";
                    for (int i = 0; i < item.GraphicsList.Count; i++)
                    {
                        GraphicsBase graphBase = item.GraphicsList[i];
                        // A cross-period line stays hidden only if it was drawn in another period
                        // and this chart's cross-period lines are off. Example: a line with
                        // PeriodID "5" on a chart whose period ID is "1" stays hidden when
                        // GetCrossPeriodLineVisible is false; with it true, the line is shown.
                        if (graphBase.IsCrossPeriodLine && graphBase.PeriodID != periodID && !valueLineVisible)
                        {
                            graphBase.IsVisible = false;
                            continue;
                        }
                        else
                        {
                            graphBase.IsVisible = true;
                        }
                    }
                    // One redraw per chart after all flags are set, not one per line.
                    item.RefreshDrawing();

                }
            }
        }

        /// <summary>
        /// 全部隐藏
        /// </summary>
        public void HideAllDrawlines()
        {
            // Hides every line on visible charts that have any, with no cross-period exception as
            // in ShowAllDrawlines. Charts whose canvas is not visible are skipped, so their lines
            // keep their previous flags.
            IsVisibleState = false;
            foreach (DrawLineChartFunction item in DrawLineChartFunctions)
            {
                if (item.GraphicsList.Count > 0 && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    foreach (GraphicsBase graphBase in item.GraphicsList)
                    {
                        graphBase.IsVisible = false;
                    }
                    item.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Turning continuous drawing off ends the drawing session. The tool goes back to the
        /// pointer, unfinished lines are removed and selections cleared on visible charts, tool
        /// buttons are unchecked, every chart's state is reset to None, and the hover toolbar and
        /// point-value window are hidden. In both cases the 连续画线 button is synced on all controls,
        /// and the flag is stored last.
        /// </summary>
        public void SetDrawlineContinue(bool isContinueState)
        {
            if (!isContinueState)
            {
                ToolType = ToolType.Pointer;
                foreach (DrawLineChartFunction item in DrawLineChartFunctions)
                {
                    if (item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                    {
                        item.RemoveUnfinishedLine();
                        for (int i = 0; i < item.GraphicsList.Count; i++)
                        {
                            item.GraphicsList[i].IsSelected = false;
                        }
                    }
                }
                UnCheckZiZhuButton();
                DrawLineChartFunctions.ForEach(fun => fun.CurrentState = DrawLineState.None);
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            // A null control is passed because the ToolStateSync branch reads only the button name
            // and the checked state.
            DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.ToolStateSync)
            {
                IsChecked = isContinueState,
                SelectedButtonName = "连续画线"
            });
            IsContinueState = isContinueState;
        }

        /// <summary>
        /// Duplicates are ignored, so the visibility handler is attached once per control.
        /// </summary>
        public void AddDrawlineControl(DrawlineControl drawlineControl)
        {
            if (!DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Add(drawlineControl);
                drawlineControl.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DrawLineTool_IsVisibleChanged);
            }
        }

        /// <summary>
        /// Removal uses a new delegate instance; this still detaches the handler because delegates
        /// for the same method and target compare equal.
        /// </summary>
        public void RemoveDrawlineControl(DrawlineControl drawlineControl)
        {
            if (DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Remove(drawlineControl);
                drawlineControl.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(DrawLineTool_IsVisibleChanged);
            }
        }

        /// <summary>
        /// 取消其他图的选中图形
        /// </summary>
        public void UnselectedOtherGraphics(DrawLineChartFunction chartFunction)
        {
            foreach (DrawLineChartFunction item in DrawLineChartFunctions)
            {
                // Clears selection on every other chart that has containers and a visible canvas.
                // A chart is redrawn only when at least one of its graphics was actually
                // deselected.
                if (item != chartFunction && item.Containers != null && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    bool isRefresh = false;
                    for (int i = 0; i < item.GraphicsList.Count; i++)
                    {
                        GraphicsBase graphic = item.GraphicsList[i];
                        if (graphic.IsSelected)
                        {
                            //选中图形+拖动图形
                            graphic.IsSelected = false;
                            isRefresh = true;
                        }
                    }
                    if (isRefresh)
                    {
                        item.RefreshDrawing();
                    }
                }
            }
        }

        /// <summary>
        /// 取消自灼按钮状态
        /// </summary>
        public void UnCheckZiZhuButton(string exceptBtnName = "")
        {
            // Each control receives the exception name, so one button can stay checked; afterwards
            // the all-tools popup restores its cross-line button.
            foreach (var item in DrawLineControls)
            {
                item.UnCheckZiZhuButton(exceptBtnName);
            }
            DrawlineAllToolPopup.GetInstance().RestoreCrossLineButton();
        }

        /// <summary>
        /// 删除当前走势图所有未锁定画线
        /// </summary>
        public void DeleteAllDrawline()
        {
            // Works only when the current chart has containers and a visible canvas. It collects
            // unlocked lines from every chart function with the same security and period as the
            // current one, not just the current chart. It then asks for confirmation, deletes in
            // batches and reloads the charts it did not touch.
            if (CurrentFunc != null && CurrentFunc.Containers != null && CurrentFunc.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
            {
                //当前证券与周期
                Security security = CurrentFunc.CurrentSecurity;
                Period period = CurrentFunc.GetPeriod();
                //周期画线分组集合
                Dictionary<DrawLineChartFunction, List<GraphicsBase>> cPeriodDic = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                //用户确认提示
                bool isShowTipBoxResult = true;
                //是否包含跨周期画线
                bool isContainCPeriodDrawline = false;
                //是否包含锁定画线
                bool isContainlockDrawline = false;
                // A chart gets an entry in cPeriodDic only if it has at least one unlocked line,
                // so charts holding only locked lines are never deleted from or counted.
                foreach (DrawLineChartFunction item in DrawLineChartFunctions)
                {
                    if (item.CurrentSecurity == security && item.GetPeriod() == period)
                    {
                        List<GraphicsBase> _cPeridGraphList = new List<GraphicsBase>();
                        for (int i = 0; i < item.GraphicsList.Count; i++)
                        {
                            GraphicsBase graphics = item.GraphicsList[i];
                            if (!graphics.Locked)
                            {
                                if (graphics.IsCrossPeriodLine)
                                {
                                    isContainCPeriodDrawline = true;
                                }
                                _cPeridGraphList.Add(graphics);
                            }
                            else
                            {
                                isContainlockDrawline = true;
                            }
                        }
                        if (_cPeridGraphList.Count > 0)
                        {
                            cPeriodDic.Add(item, _cPeridGraphList);
                        }
                    }
                }
                // The prompt changes wording when any unlocked cross-period line is included.
                // Either prompt returns true only when the delete button was chosen.
                if (isContainCPeriodDrawline)
                {
                    isShowTipBoxResult = ShowDeleteLineNotify("是否删除包括跨周期画线内的所有画线？跨周期画线删除后其他周期中不再显示。");
                }
                else
                {
                    isShowTipBoxResult = ShowDeleteLineNotify("是否删除当前走势图所有未锁定画线？");
                }

                if (isShowTipBoxResult == true)
                {
                    //如果有锁定线，需要提示已保护线不被删除
                    if (isContainlockDrawline)
                    {
                        //提示锁定画线不会被删除
                        ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                    }
                    // Deletion is skipped when nothing unlocked was found, but the clean-up below
                    // still runs.
                    if (cPeriodDic.Count > 0)
                    {
                        string market = CurrentFunc.CurrentSecurity.Market.ToString();
                        string code = CurrentFunc.CurrentSecurity.Code.ToString();
                        // Market, code and period ID come from the current chart and are used only
                        // on the single-chart DeleteLines path; batched calls pass empty strings.
                        string periodID = CurrentFunc.GetPeriodID(true);
                        Dictionary<DrawLineChartFunction, List<GraphicsBase>> cPeriodDic1 = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                        int currentCount = 0;
                        foreach (var dic in cPeriodDic)
                        {
                            // Deletes are batched by line count against DrawlineRequestBatchSize
                            // (299). A chart with more than 299 lines is deleted on its own
                            // through DeleteLines. Smaller charts are packed into a shared group
                            // until adding the next would pass 299; then the group is sent and a
                            // new one starts with that chart. Example: charts with 200, 150 and
                            // 100 lines send {200} when 200+150=350 is reached, and later {150,
                            // 100} totalling 250.
                            if (dic.Value.Count > DrawlineRequestBatchSize)
                            {
                                dic.Key.DeleteLines(dic.Value, market, code, periodID, false);
                            }
                            else
                            {
                                if (currentCount + dic.Value.Count > DrawlineRequestBatchSize)
                                {
                                    // The pending group is copied into dic2 and sent, and
                                    // cPeriodDic1 then points to a new dictionary, so later
                                    // additions never reach the group already handed over.
                                    Dictionary<DrawLineChartFunction, List<GraphicsBase>> dic2 = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                    foreach (var dic3 in cPeriodDic1)
                                    {
                                        dic2.Add(dic3.Key, dic3.Value);
                                    }
                                    DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(dic2, string.Empty, string.Empty, false, false, false);
                                    cPeriodDic1 = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                    currentCount = dic.Value.Count;
                                    cPeriodDic1.Add(dic.Key, dic.Value);
                                }
                                else
                                {
                                    currentCount += dic.Value.Count;
                                    cPeriodDic1.Add(dic.Key, dic.Value);
                                }
                            }
                        }
                        // Sends the last partial group, which the loop itself never sends.
                        if (cPeriodDic1.Count > 0)
                        {
                            DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(cPeriodDic1, string.Empty, string.Empty, false, false, false);
                        }
                        //删除本级走势图后，重载不涉及的走势图
                        foreach (var cPeriodSecurity in DrawLineChartFunctions)
                        {
                            // Reloads from storage every visible chart that had nothing deleted,
                            // including charts of other securities or periods and same-period
                            // charts whose lines were all locked.
                            if (!cPeriodDic.ContainsKey(cPeriodSecurity) && cPeriodSecurity.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                            {
                                DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(cPeriodSecurity, false);
                            }
                        }
                    }
                    // Runs after any confirmed delete, even when nothing was deletable (for
                    // example, every line locked): buttons are unchecked, the tool returns to the
                    // pointer and both floating windows close.
                    UnCheckZiZhuButton();
                    ToolType = ToolType.Pointer;
                    DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                }
            }
            else
            {
                ShowDeleteLineNotify("是否删除当前走势图所有未锁定画线？");
            }
        }

        /// <summary>
        /// 显示解锁通知
        /// </summary>
        public void ShowUnlockTipBox(string textKey, string text)
        {
            // Shows the tip box centered in the layout window under the cursor, passing an eighth
            // of that window's height as an offset; an 800-pixel-high window gives 100.
            LayoutWindow win = Weldalio.Sdk.LayoutWindowManager.GetWindowWithInCursor();

            TippBox.Show(textKey, text, win, PlacementMode.Center, win.ActualHeight / 8, 0, TippBoxType.Dialog);
        }

        /// <summary>
        ///  显示删除画线确认
        /// </summary>
        public bool ShowDeleteLineNotify(string text)
        {
            // Builds a modal confirm box with 删除 on the left and 取消 on the right.
            NotifyBox notifyBox = new NotifyBox();
            notifyBox.Mode = NotifyType.QuestCloseKit;
            notifyBox.MessageContent.Text = text;
            notifyBox.LeftButton.Content = "删除";
            notifyBox.RightButton.Content = "取消";
            WeldalioIcon globalIcon = new WeldalioIcon("DrawingGroup.About");
            globalIcon.SizePattern = IconSizePattern.MiddleIcon;
            notifyBox.ImageLabel.Content = globalIcon;
            notifyBox.ImageLabel.Visibility = Visibility.Visible;
            // The 320 by 150 window is centered on screen. The method returns true only if the
            // dialog closes with a value and NotifyBoxResult is Apply; any other way of closing
            // counts as a cancel.
            if (notifyBox.MakeNotifyWindow(notifyBox, 320, 150.0, WindowStartupLocation.CenterScreen, null, "操作确认").ShowDialog().HasValue)
            {
                if (notifyBox.NotifyBoxResult == NotifyBox.NotifyBoxResultType.Apply)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 更新其他走势图的画线
        /// </summary>
        /// <param name="drawLineChartFunction"></param>
        public void UpdateOtherChartLines(DrawLineChartFunction drawLineChartFunction)
        {
            // Reloads from storage every other chart that has containers and a visible canvas, so
            // a change made on one chart shows on the rest; the chart passed in is skipped.
            foreach (DrawLineChartFunction item in DrawLineChartFunctions)
            {
                if (item != drawLineChartFunction && item.Containers != null && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(item, false);
                }
            }
        }
    }

    #region 画线资源存储类
    // 摘要:
    //     强类型资源类，用于查找本地化的字符串等。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DrawLineResource
    {
        /// <summary>
        /// Created on first access through the ResourceManager getter from the resource set named
        /// there, then reused for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Stays null unless Culture is set, in which case lookups fall back to the current
        /// thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal DrawLineResource()
        {
        }
        // 摘要:
        //     返回此类使用的缓存的 ResourceManager 实例。
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager tmp = new global::System.Resources.ResourceManager("Weldalio.DataVisualization.Component.DrawLineTool.DrawLineResources.DrawLineResource", typeof(DrawLineResource).Assembly);
                    resourceMan = tmp;
                }
                return resourceMan;
            }
        }
        // 摘要:
        //     使用此强类型资源类，为所有资源查找覆盖当前线程的 CurrentUICulture 属性。
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Ellipse
        {
            get
            {
                // Each byte-array property fetches its named object under resourceCulture and
                // casts it. A missing name gives null, while an object of another type makes the
                // cast throw.
                object obj = ResourceManager.GetObject("Ellipse", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] eraser
        {
            get
            {
                object obj = ResourceManager.GetObject("eraser", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] eraser_hit
        {
            get
            {
                object obj = ResourceManager.GetObject("eraser_hit", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] hand
        {
            get
            {
                object obj = ResourceManager.GetObject("hand", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] handgrab
        {
            get
            {
                object obj = ResourceManager.GetObject("handgrab", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Line
        {
            get
            {
                object obj = ResourceManager.GetObject("Line", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] pen
        {
            get
            {
                object obj = ResourceManager.GetObject("pen", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Pencil
        {
            get
            {
                object obj = ResourceManager.GetObject("Pencil", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] PolyHandle
        {
            get
            {
                object obj = ResourceManager.GetObject("PolyHandle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Rectangle
        {
            get
            {
                object obj = ResourceManager.GetObject("Rectangle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Ruler_Black
        {
            get
            {
                object obj = ResourceManager.GetObject("Ruler_Black", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Ruler_White
        {
            get
            {
                object obj = ResourceManager.GetObject("Ruler_White", resourceCulture);
                return ((byte[])(obj));
            }
        }
        // 摘要:
        //     查找类似 System.Byte[] 的 byte 数组。
        public static byte[] Text
        {
            get
            {
                object obj = ResourceManager.GetObject("Text", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
    #endregion

    #region 画线功能资源名
    /// <summary>
    /// xml文件标识名
    /// </summary>
    public static class DrawlineConfigNames
    {
        /// <summary>
        /// Key names for drawline config entries and saved line attributes; each string is the
        /// literal name used in storage.
        /// </summary>
        public static readonly string ToolBarBtn2 = "ToolBarBtn2";
        /// <summary>
        /// 连续画线开关
        /// </summary>
        public static readonly string lianxu = "lianxu";
        /// <summary>
        /// 磁吸键的开关
        /// </summary>
        public static readonly string cixi = "cixi";
        /// <summary>
        /// 跨周期画线开关
        /// </summary>
        public static readonly string crossperioddrawline = "crossperioddrawline";
        /// <summary>
        /// 显示\隐藏——状态开关
        /// </summary>
        public static readonly string visible = "visible";
        /// <summary>
        /// 上传下载的标识符
        /// </summary>
        public static readonly string DrawLine = "DrawLine";
        public static readonly string LineType = "LineType";
        /// <summary>
        /// 保存在服务端的唯一标识
        /// </summary>
        public static readonly string CloudId = "ID";
        /// <summary>
        /// 是否为跨周期画线
        /// </summary>
        public static readonly string IsCrossPeriodLine = "IsCrossPeriod";
        /// <summary>
        /// 周期ID
        /// </summary>
        public static readonly string PeriodID = "PeriodID";
        public static readonly string LineName = "LineName";
        public static readonly string LineThickness = "Width";
        public static readonly string IsLocked = "IsLocked";
        public static readonly string LineBrushKey = "LineColor";
        public static readonly string LineOpacity = "LineOpacity";
        public static readonly string DashLineType = "DWStyle";
        public static readonly string BackgroundVisible = "BKShow";
        /// <summary>
        /// Holds the same string, "BKColor", as DynamicLineBackgroundBrushKey, just as
        /// BackgroundOpacity matches DynamicLineBackgroundOpacity.
        /// </summary>
        public static readonly string BackgroundBrushKey = "BKColor";
        public static readonly string BackgroundOpacity = "BKOpacity";
        public static readonly string IsVisible = "Show";
        public static readonly string IsShowTextMark = "MarkShow";
        public static readonly string ExtendLine = "ExtLine";
        public static readonly string GraffitiPath = "GraffitiPath";
        public static readonly string OriginXUnitWidth = "XUintW";
        public static readonly string OriginYUnitHeight = "YUnitH";
        public static readonly string InitOverTurnState = "IsFlip";
        public static readonly string TextFontFamilyName = "WordName";
        public static readonly string TextFontBrushKey = "WordClr";
        public static readonly string TextFontSize = "WordSize";
        public static readonly string TextContent = "TextContent";
        public static readonly string TextBold = "IsBold";
        public static readonly string TextUnderline = "IsUnderline";
        public static readonly string TextBorderVisible = "BorderShow";
        public static readonly string TextMaxLength = "TextMaxLength";
        /// <summary>
        /// 动态生成画线工具
        /// </summary>
        public static readonly string DynamicLineConfig = "CustomConfig";
        /// <summary>
        /// key属性名
        /// </summary>
        public static readonly string DynamicLineIndex = "Index";
        /// <summary>
        /// scale属性名
        /// </summary>
        public static readonly string DynamicLineScale = "Scale";
        /// <summary>
        /// 背景色
        /// </summary>
        public static readonly string DynamicLineBackgroundBrushKey = "BKColor";
        /// <summary>
        /// 图片开关
        /// </summary>
        public static readonly string DynamicLineIsChecked = "IsChecked";
        /// <summary>
        /// 背景透明度
        /// </summary>
        public static readonly string DynamicLineBackgroundOpacity = "BKOpacity";

        /// <summary>
        /// 特殊点联动画线
        /// </summary>
        public static readonly string KeyPoint = "KeyPoint";
        public static readonly string XTime = "XTime";
        public static readonly string Distance = "Distance";
        public static readonly string YDataType = "YDataType";
        public static readonly string YData = "YData";
        public static readonly string OpenPrice = "OpenPrice";
        public static readonly string FuQuanState = "FuQuan";
        /// <summary>
        /// From here on the names are plain static fields rather than readonly, so any code can
        /// reassign them at runtime.
        /// </summary>
        public static string IsBasePoint = "IsBasePt";
        public static string BasePoint = "BasePoint";
        public static string DrawLineHoverToolWindowPosition = "DrawLineHoverToolWindowPosition";
        public static string CrossPeridFileName = "crossperiod";
    }


    #endregion

    #region 功能列表
    /// <summary>
    /// Pairs a function name with its description; the constructor sets both, and both stay
    /// writable afterwards.
    /// </summary>
    public class FuncInfo
    {
        public FuncInfo(string funcName, string description)
        {
            FuncName = funcName;
            Description = description;
        }

        public string FuncName { get; set; }
        public string Description { get; set; }
    }

    #endregion
}
