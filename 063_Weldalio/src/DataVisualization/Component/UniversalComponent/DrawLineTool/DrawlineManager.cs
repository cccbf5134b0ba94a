/*
 * Coordinates line drawing for every chart function and drawing toolbar control registered with
 * it, as one process-wide instance. Chart functions and toolbar controls are added to two public
 * lists, and state changes fan out over them: the tool type, continuous drawing, visibility, and
 * the checked state of buttons matched by name. Deleting gathers the unlocked lines of charts that
 * show the current security and period and asks for confirmation. It then sends the lines to cloud
 * storage in batches and reloads the other visible charts. Sharing finds the charts under a UI
 * element, may change CurrentFunc as it does so, and serialises times, names, a screenshot and
 * line XML to JSON for a share dialog. Two static geometry helpers compute a point-to-line
 * distance and a point on a circle.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DataVisualization.Component.UniversalComponent.Util;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk.Util;
using Weldalio.UGC.Service;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Visibility = System.Windows.Visibility;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class DrawlineManager
    {
        /// <summary>
        /// Created eagerly by the static initializer, so the private constructor runs at or before
        /// the type's first use; GetInstance always returns this one object.
        /// </summary>
        private static DrawlineManager instance = new DrawlineManager();
        /// <summary>
        /// Default product name exposed for callers; it can be reassigned.
        /// </summary>
        public string ProductName { get; set; } = "jalsavan-pc-voyage";
        public string Version { get; set; } = string.Empty;
        private object _sync = new object();

        private IDrawlineShare _drawlineShare;

        private Dictionary<string, string> _configDic = new Dictionary<string, string>();
        private ToolType _toolType;
        string _userName;
        string _userConfigPath;

        /// <summary>
        /// 画线请求时的批次大小
        /// </summary>
        public static int DrawlineRequestBatchSize
        {
            get
            {
                return 299;
            }
        }

        /// <summary>
        /// 画线下载时的批次大小
        /// </summary>
        public static int DrawlineDownloadBatchSize
        {
            get
            {
                return 1999;
            }
        }

        /// <summary>
        /// 选中画线可移动状态
        /// </summary>
        public bool IsSelectedMoving { get; set; }

        /// <summary>
        /// 长按移动(手机)
        /// </summary>
        public bool IsCixiState { get; set; }

        /// <summary>
        /// 跨周期画线
        /// </summary>
        public bool EnableCrossPeriodDrawline { get; set; }

        /// <summary>
        /// 是否连续画线
        /// </summary>
        public bool IsContinueState { get; set; }
        /// <summary>
        /// 是否显示画线
        /// </summary>
        public bool IsVisibleState { get; set; } = true;

        #region 方法
        /// <summary>
        /// The chart that DeleteAllDrawline and the share methods treat as current;
        /// GetShareableCharts can overwrite it with the first matching chart.
        /// </summary>
        public DrawLineChartFunction CurrentFunc { get; set; }
        /// <summary>
        /// Lazily creates a DrawlineShareManager on first read and returns the same object
        /// afterwards.
        /// </summary>
        public IDrawlineShare DrawlineShare
        {
            get
            {
                if (this._drawlineShare == null)
                {
                    this._drawlineShare = new DrawlineShareManager();
                }
                return this._drawlineShare;
            }
        }
        #endregion
        /// <summary>
        /// Assigning the value it already holds does nothing. A real change updates the global
        /// chart function (pointer for Pointer, drawline for any other type) and copies the new
        /// type to every registered chart function.
        /// </summary>
        public ToolType ToolType
        {
            get { return _toolType; }
            set
            {
                if (_toolType != value)
                {
                    _toolType = value;
                    if (_toolType == ToolType.Pointer)
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.pointer;
                    }
                    else
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.drawline;
                    }
                    DrawLineChartFunctions.ForEach(item => { item.CurrentToolType = _toolType; });
                }
            }
        }
        /// <summary>
        /// Chart functions that bulk operations iterate; many operations act only on entries whose
        /// element mask canvas is visible.
        /// </summary>
        public List<DrawLineChartFunction> DrawLineChartFunctions = new List<DrawLineChartFunction>();
        /// <summary>
        /// Toolbar controls kept in sync; fill it through AddDrawlineControl so the visibility
        /// handler is attached exactly once.
        /// </summary>
        public List<DrawlineControl> DrawLineControls = new List<DrawlineControl>();
        public AutoCheckBoxChecked OnAutoCheckBoxChecked { set; get; }
        public static DrawlineManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 是否自动适配视口
        /// </summary>
        public bool IsFixed { get; set; } = true;
        /// <summary>
        /// Lazily creates a DrawLineHttpHelper on first read and caches it in the field below.
        /// </summary>
        public IDrawLineHttpHelper DrawLineHttpHelper
        {
            get
            {
                if (this._drawlineHttpHelper == null)
                {
                    this._drawlineHttpHelper = new DrawLineHttpHelper();
                }
                return this._drawlineHttpHelper;
            }
        }
        private DrawLineHttpHelper _drawlineHttpHelper;
        /// <summary>
        /// Needs a current token with account info and a running Application, because it reads the
        /// account and merges a resource dictionary into Application.Current. The custom tool list
        /// is loaded before the saved button states are read.
        /// </summary>
        private DrawlineManager()
        {
            _userName = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
            // Per-user path built from the application base directory and the account name, ending
            // in DrawLine_New\config.ini.
            _userConfigPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + _userName + "\\DrawLine_New\\config.ini";

            Weldalio.Sdk.DrawlineConfigSetting.LoadCustomDrawlineToolList();
            LoadDrawlineToolBtnState();
            QuerySupportInit();
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://Application:,,,/Weldalio.DataVisualization.Component;component/UniversalComponent/DrawLineTool/DrawLineResources/DrawLineControlResources.xaml") });
        }

        /// <summary>
        /// Runs when a registered toolbar control changes visibility. When a control becomes
        /// hidden, the tool returns to Pointer and the custom-line buttons are unchecked on every
        /// control.
        /// </summary>
        private void DrawLineTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DrawlineControl drawLine = sender as DrawlineControl;
            if (drawLine != null && !drawLine.IsVisible)
            {
                ToolType = ToolType.Pointer;
                UnCheckZiZhuButton();
            }
        }

        async void QuerySupportInit()
        {
        }
        /// <summary>
        /// Each flag is only ever raised here (or, for visibility, lowered), never reset, so a
        /// second call cannot undo an earlier one. Comparisons are case-insensitive: "True" counts
        /// for the three on/off settings, while visibility turns off only when the stored value is
        /// "hide".
        /// </summary>
        public void LoadDrawlineToolBtnState()
        {
            if (Weldalio.Sdk.DrawlineConfigSetting.GetInitProfile(Weldalio.Sdk.DrawlineConfigNames.cixi.ToString()).ToLower() == "true")
            {
                IsCixiState = true;
            }
            if (Weldalio.Sdk.DrawlineConfigSetting.GetInitProfile(Weldalio.Sdk.DrawlineConfigNames.crossperioddrawline.ToString()).ToLower() == "true")
            {
                EnableCrossPeriodDrawline = true;
            }
            if (Weldalio.Sdk.DrawlineConfigSetting.GetInitProfile(Weldalio.Sdk.DrawlineConfigNames.lianxu.ToString()).ToLower() == "true")
            {
                IsContinueState = true;
            }
            if (Weldalio.Sdk.DrawlineConfigSetting.GetInitProfile(Weldalio.Sdk.DrawlineConfigNames.visible.ToString()).ToLower() == "hide")
            {
                IsVisibleState = false;
            }
        }

        /// <summary>
        /// Broadcasts one toolbar's state change to the registered controls; the event type in args
        /// picks which part of each control is updated.
        /// </summary>
        public void DrawlineContorlStateSync(DrawlineControlStateChartEventArgs args)
        {
            DrawlineControlStateType DrawlineButtonStateType = args.DrawlineButtonStateType;
            switch (DrawlineButtonStateType)
            {
                case DrawlineControlStateType.CustomToolSelectionChanged:
                    {
                        // The control that raised the change is skipped because it already shows
                        // the new selection.
                        foreach (DrawlineControl item in DrawLineControls)
                        {
                            if (item != args.DrawlineControl)
                                item.LoadCutsomSelectedLineButton();
                        }
                        break;
                    }
                case DrawlineControlStateType.SelectedButtonStateChanged:
                    {
                        // Buttons are matched by Name. In each control, at most the first match in
                        // BtnZiZhuList and the first in BtnToolBarList get the new checked state;
                        // args.DrawlineControl is not used in this case, so a null sender works.
                        foreach (DrawlineControl itemDrawLineContorl in DrawLineControls)
                        {
                            foreach (var btn in itemDrawLineContorl.BtnZiZhuList)
                            {
                                if (btn.Name == args.SelectedButtonName)
                                {
                                    btn.IsChecked = args.IsChecked;
                                    break;
                                }
                            }
                            foreach (var btn in itemDrawLineContorl.BtnToolBarList)
                            {
                                if (btn.Name == args.SelectedButtonName)
                                {
                                    btn.IsChecked = args.IsChecked;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                case DrawlineControlStateType.DrawlineVisibleStateChanged:
                    {
                        // The two buttons are exclusive: with lines visible, 全部隐藏 is shown and
                        // 全部显示 collapsed, and the reverse when hidden.
                        foreach (DrawlineControl items in DrawLineControls)
                        {
                            if (args.IsVisible)
                            {
                                items.全部隐藏.Visibility = Visibility.Visible;
                                items.全部显示.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                items.全部隐藏.Visibility = Visibility.Collapsed;
                                items.全部显示.Visibility = Visibility.Visible;

                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Ignores a control already in the list, so the IsVisibleChanged handler is never attached
        /// twice.
        /// </summary>
        public void AddDrawlineControl(DrawlineControl drawlineControl)
        {
            if (!DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Add(drawlineControl);
                drawlineControl.IsVisibleChanged += DrawLineTool_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Unsubscribes as well as removing, so a removed control no longer resets the tool when it
        /// hides.
        /// </summary>
        public void RemoveDrawlineControl(DrawlineControl drawlineControl)
        {
            if (DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Remove(drawlineControl);
                drawlineControl.IsVisibleChanged -= DrawLineTool_IsVisibleChanged;
            }
        }
        /// <summary>
        /// Clears selection in every other chart with a visible mask canvas, leaving the given
        /// chart's selection untouched.
        /// </summary>
        public void UnselectedOtherGraphics(DrawLineChartFunction chartFunction)
        {
            foreach (var item in DrawLineChartFunctions)
            {
                if (item != chartFunction && item.Containers != null && item.Containers.GetElementMask().AsCanvas().IsVisible)
                {
                    item.GraphicsList.ForEach(g => g.IsSelected = false);
                }
            }
        }

        /// <summary>
        /// 反选中掉自制线的button
        /// </summary>
        public void UnCheckZiZhuButton(string exceptBtnName = "")
        {
            // Passes exceptBtnName to every registered control; the default empty string is
            // forwarded as is.
            foreach (var item in DrawLineControls)
            {
                item.UnCheckZiZhuButton(exceptBtnName);
            }
        }

        /// <summary>
        /// 显示所有画线
        /// </summary>
        public void ShowAllDrawlines()
        {
            // The flag is set even when no chart is changed; only charts that have lines and a
            // visible mask canvas are updated and redrawn.
            IsVisibleState = true;
            foreach (var item in DrawLineChartFunctions)
            {
                if (item.GraphicsList.Count > 0 && item.Containers.GetElementMask().AsCanvas().IsVisible)
                {
                    foreach (var g in item.GraphicsList)
                    {
                        g.IsVisible = true;
                    }
                    item.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// 隐藏所有画线
        /// </summary>
        public void HideAllDrawlines()
        {
            // Mirrors ShowAllDrawlines: hidden charts keep their lines' current visibility and are
            // not redrawn.
            IsVisibleState = false;
            foreach (var item in DrawLineChartFunctions)
            {
                if (item.GraphicsList.Count > 0 && item.Containers.GetElementMask().AsCanvas().IsVisible)
                {
                    foreach (var g in item.GraphicsList)
                    {
                        g.IsVisible = false;
                    }
                    item.RefreshDrawing();
                }
            }
        }
        /// <summary>
        /// 设置手机画线连续画线功能
        /// </summary>
        /// <param name="isContinueState"></param>
        public void SetDrawlineContinue(bool isContinueState)
        {            
            // Turning continuous mode off ends any drawing in progress: tool back to Pointer,
            // unfinished lines removed and selection cleared on visible charts, every chart's
            // state set to None, and the hover toolbar and anchor value window hidden.
            if (isContinueState == false)
            {
                ToolType = ToolType.Pointer;
                foreach (DrawLineChartFunction item in DrawLineChartFunctions)
                {
                    if (item.Containers.GetElementMask().AsCanvas().IsVisible)
                    {
                        item.RemoveUnfinishedLine();
                        item.GraphicsList.ForEach(item => { item.IsSelected = false; });
                    }
                }

                UnCheckZiZhuButton();

                DrawLineChartFunctions.ForEach(fun => fun.CurrentState = DrawLineState.None);
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
            // Runs for both on and off; it checks or unchecks the button named 连续画线 on all
            // controls, with a null sender since this case ignores it. The flag is stored last.
            DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.SelectedButtonStateChanged) { IsChecked = isContinueState, SelectedButtonName = "连续画线" });
            IsContinueState = isContinueState;
        }

        /// <summary>
        /// Deletes the unlocked lines of CurrentFunc and of every chart showing the same security
        /// and period. Without a visible current chart, it shows the confirmation but ignores the
        /// answer and deletes nothing.
        /// </summary>
        public void DeleteAllDrawline()
        {
            if (CurrentFunc != null && CurrentFunc.Containers != null && CurrentFunc.Containers.GetElementMask().AsCanvas().IsVisible)
            {
                Security currentChartSecurity = CurrentFunc.CurrentSecurity;
                Period period = CurrentFunc.GetPeriod();
                var GraphicsDictionary = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                bool needShowOneMoreTime = true;

                bool containsCrossPeriodLine = false;
                bool containsLock = false;

                foreach (var item in DrawLineChartFunctions)
                {
                    // Locked lines are never collected; they only set containsLock so the unlock
                    // tip is shown once after confirmation.
                    if (item == CurrentFunc || (item.CurrentSecurity == currentChartSecurity && item.GetPeriod() == period))
                    {
                        List<GraphicsBase> list = new List<GraphicsBase>();
                        foreach (GraphicsBase g in item.GraphicsList)
                        {                            
                            if (!g.Locked)
                            {
                                if (g.IsCrossPeriodLine)
                                {
                                    containsCrossPeriodLine = true;
                                }
                                list.Add(g);
                            }
                            else
                            {
                                containsLock = true;
                            }
                        }
                        if (list.Count > 0)
                        {
                            GraphicsDictionary.Add(item, list);
                        }
                    }
                }
                // The prompt warns about other periods only when at least one collected line is a
                // cross-period line.
                if (containsCrossPeriodLine)
                {
                    needShowOneMoreTime = ShowDeleteLineNotify("是否删除包括跨周期画线内的所有画线？跨周期画线删除后其他周期中不再显示。");
                }
                else
                {
                    needShowOneMoreTime = ShowDeleteLineNotify("是否删除当前走势图所有未锁定画线？");
                }
                // Nothing is deleted or reset unless the dialog returns OK.
                if (needShowOneMoreTime)
                {
                    if (containsLock)
                    {
                        ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                    }
                    if (GraphicsDictionary.Count > 0)
                    {
                        //获取mk，sym，period，其它3个地方要相同
                        string mk = CurrentFunc.CurrentSecurity.Market.ToString();
                        // Market, code and period ID come from CurrentFunc and are used for every
                        // group. The collected charts share its security and period.
                        string sym = CurrentFunc.CurrentSecurity.Code.ToString();
                        string start = CurrentFunc.GetPeriodID(true);
                        var DelForCross = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                        int count = 0;
                        foreach (var item in GraphicsDictionary)
                        {
                            // Each affected chart's operation record and history XML are cleared
                            // before its lines are deleted.
                            item.Key.OperationRecord.Clear();
                            item.Key.DrawLineHistoryXml.Clear();
                            // Example with a limit of 299 and groups of 200, 150, 400 and 50
                            // lines. 200 starts the batch (count 200). 150 would make 350, so the
                            // 200 group is sent and a new batch starts with count 150. 400 goes
                            // out on its own through DeleteLines and leaves count unchanged. 50
                            // raises count to 200, and the final batch of the 150 and 50 groups is
                            // sent after the loop.
                            if (item.Value.Count > DrawlineRequestBatchSize)
                            {
                                item.Key.DeleteLines(item.Value, mk, sym, start, false);
                            }
                            else if (count + item.Value.Count > DrawlineRequestBatchSize)
                            {
                                // Sends a copy of the accumulated groups, then starts a fresh
                                // dictionary holding the current chart's lines.
                                Dictionary<DrawLineChartFunction, List<GraphicsBase>> Batch = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                foreach (var dck in DelForCross)
                                {
                                    Batch.Add(dck.Key, dck.Value);
                                }
                                DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(Batch, string.Empty, string.Empty, deleteAll: false, lockLine: false);
                                DelForCross = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                count = item.Value.Count;
                                DelForCross.Add(item.Key, item.Value);
                            }
                            else
                            {
                                count += item.Value.Count;
                                DelForCross.Add(item.Key, item.Value);
                            }
                        }
                        // Sends the last partial batch left over from the loop.
                        if (DelForCross.Count > 0)
                        {
                            DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(DelForCross, string.Empty, string.Empty, deleteAll: false, lockLine: false);
                        }
                        // Visible charts that had nothing deleted reload their lines from storage.
                        // This is how they drop removed lines they also show, such as the
                        // cross-period lines the prompt says disappear from other periods.
                        foreach (var item in DrawLineChartFunctions)
                        {
                            if (!GraphicsDictionary.ContainsKey(item) && item.Containers.GetElementMask().AsCanvas().IsVisible)
                            {
                                DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(item, false);
                            }
                        }


                    }
                    // After a confirmed delete, custom buttons are unchecked, the tool returns to
                    // Pointer and the floating windows are hidden, whether or not anything was
                    // unlocked.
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
        /// Returns true when pGrid is among the Grid children that Helpers.find_visual_children
        /// finds under element; a null element gives false.
        /// </summary>
        private static bool IsChildOfGrid(UIElement element, Grid pGrid)
        {
            if (element == null)
            {
                return false;
            }
            var finds = Helpers.find_visual_children<Grid>(element);
            return finds != null && finds.Contains(pGrid);
        }

        /// <summary>
        /// Gathers charts whose ChartGrid is this exact object, that have a security, and whose
        /// canvas is visible; a null element gives an empty list.
        /// </summary>
        private List<DrawLineChartFunction> GetAllChartsInGroup(UIElement element)
        {
            List<DrawLineChartFunction> retObj = new List<DrawLineChartFunction>();

            if (element == null) return retObj;

            foreach (var item in DrawLineChartFunctions)
            {
                if (item.CurrentSecurity != null)
                    if (item.CurrentCanvas.IsVisible == true)
                        if (item.ChartGrid == element)
                            retObj.Add(item);
            }

            return retObj;
        }

        /// <summary>
        /// Prefers the current chart when it is visible and its grid lies under element. Otherwise
        /// the first visible non-deputy chart with a security under element becomes CurrentFunc.
        /// Either way the result is every chart sharing that grid, which can include deputy charts;
        /// with no match the list is empty and CurrentFunc is unchanged.
        /// </summary>
        private List<DrawLineChartFunction> GetShareableCharts(UIElement element)
        {
            List<DrawLineChartFunction> retObj = new List<DrawLineChartFunction>();

            if (CurrentFunc != null && CurrentFunc.CurrentCanvas.IsVisible && IsChildOfGrid(element, CurrentFunc.ChartGrid))
            {
                return GetAllChartsInGroup(CurrentFunc.ChartGrid);
            }
            else
            {
                List<DrawLineChartFunction> finds = new List<DrawLineChartFunction>();

                foreach (var item in DrawLineChartFunctions)
                {
                    if (item.CurrentSecurity != null)
                    {
                        if (item.CurrentCanvas.IsVisible == true)
                        {
                            if (IsChildOfGrid(element, item.ChartGrid))
                            {
                                if (!item.IsDeputyChart)
                                {
                                    finds.Add(item);
                                }
                            }
                        }
                    }
                }

                if (finds.Count > 0)
                {
                    CurrentFunc = finds.First();
                    return GetAllChartsInGroup(CurrentFunc.ChartGrid);
                }
            }
            return retObj;
        }

        /// <summary>
        /// 分享画线
        /// </summary>
        /// <param name="element"></param>
        public async Task ShareDrawline(FrameworkElement element)
        {
            // Guests are sent to registration and stop here. Otherwise the awaited auth request
            // must succeed before IsShareEnabled is checked, and a failure of either shows the
            // auth guide.
            if (NewProtocol.CurrentToken.IsGuest)
            {
                Helpers.wechart_reg();
                return;
            }
            if (!(await DrawlineShare.DoUserAuthRequest()) || !DrawlineShare.IsShareEnabled())
            {
                DrawlineShare.DoUserAuthGuide();
                return;
            }

            // Must run before GetDrawlineShareData, which reads CurrentFunc as this call may have
            // set it.
            List<DrawLineChartFunction> chartFuncs = GetShareableCharts(element);
            if (!IsShareableGraphicExisted(chartFuncs))
            {
                DrawlineShare.ShowPrompt("Drawline.NoShareableGraphic", element);
                return;
            }

            // An empty string comes back when the current chart has no candle or trend data; the
            // dialog is still opened with it, at size 635 by 470.
            string json = await GetDrawlineShareData(chartFuncs);
            DrawlineShare.OpenShareWebDialog("Drawline.Share", json, 635, 470, element);
        }

        /// <summary>
        /// 判断是否存在可分享的线段
        /// </summary>
        /// <param name="chartFuncs"></param>
        /// <returns></returns>
        private static bool IsShareableGraphicExisted(List<DrawLineChartFunction> chartFuncs)
        {
            // True as soon as one chart has a Shareable line and a non-empty indicator ID, the
            // same test GetDrawlineShareData applies per chart; an empty list gives false.
            bool ret = false;

            if (!chartFuncs.Any())
            {
                ret = false;
            }
            else
            {
                foreach (var item in chartFuncs)
                {
                    if (item.GraphicsList.Where(it => it.Shareable).Any() 
                        && !string.IsNullOrEmpty(IndicatorKeyHelper.GetInditorID(item.IsCandle(), item.IndicatorKey)))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the share model from CurrentFunc: the visible data range, the security name and
        /// code, the market and its number, the period, and a PNG screenshot. Lines are then added
        /// from every given chart that passes the shareable test.
        /// </summary>
        private async Task<string> GetDrawlineShareData(List<DrawLineChartFunction> chartFuncs)
        {
            string startTime, endTime;

            if (!TryGetStart2EndTime(out startTime, out endTime))
            {
                return string.Empty;
            }

            var shareInfo = new DrawLineShareInfoModel();
            shareInfo.StartTime = startTime;
            shareInfo.EndTime = endTime;
            var code = CurrentFunc.CurrentSecurity;
            shareInfo.CodeName = await GetSecurityNameAsync(code);
            shareInfo.Code = code.Code.ToString();
            shareInfo.Market = code.Market.ToString();
            // The market number is left empty unless the market's OldID is positive.
            shareInfo.MarketNumber = code.Market.Info.OldID > 0 ? code.Market.Info.OldID.ToString() : string.Empty;
            shareInfo.Period = CurrentFunc.GetPeriodID(true);
            shareInfo.PeriodName = CurrentFunc.GetPeriod().name;

            // Asks the chart to capture its screenshot, encodes it, then clears ScreenShot so the
            // bitmap is not kept. A null screenshot gives an empty picture string.
            CurrentFunc.NotifyScreenShot();
            shareInfo.Picture = GetPngImageBase64Str(CurrentFunc.ScreenShot);
            CurrentFunc.ScreenShot = null;

            foreach (var func in chartFuncs)
            {
                var shareable = func.GraphicsList.Where(it => it.Shareable);
                string page = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                if (shareable.Any() && !string.IsNullOrEmpty(page))
                {
                    var xmlArray = GetShareDrawlineData(func, page);
                    shareInfo.Lines.AddRange(xmlArray);
                }
            }
            return JsonHelper.SerializeObjectByModel(shareInfo);
        }

        /// <summary>
        /// Serialises each Shareable line into its own DrawLine element under one shared root, and
        /// stores that element's OuterXml along with the page and line ID. Each line is deselected
        /// before it is written, which also clears its selection on the chart.
        /// </summary>
        private static List<SharedDrawlineXMLData> GetShareDrawlineData(DrawLineChartFunction func ,string page)
        {
            List<SharedDrawlineXMLData> shareLineInfo = new List<SharedDrawlineXMLData>();
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", ""));
            var root = doc.CreateElement(DrawlineCloudStorageManager.DrawlineDataRoot);
            doc.AppendChild(root);
            foreach (GraphicsBase item in func.GraphicsList)
            {
                if (item.Shareable)
                {
                    SharedDrawlineXMLData shareInfo = new SharedDrawlineXMLData();
                    shareInfo.Page = page;
                    shareInfo.LineType = item.ID;
                    XmlElement element = doc.CreateElement(DrawlineConfigNames.DrawLine);
                    root.AppendChild(element);
                    item.IsSelected = false;
                    // A new empty stack is passed for every line, so nothing carries over from one
                    // line's serialisation to the next.
                    DrawlineCloudStorageManager.SetDrawlineNodeValue(doc, element, item, new Stack<long>());
                    if (!string.IsNullOrEmpty(element.OuterXml))
                    {
                        shareInfo.XmlData = element.OuterXml;
                        shareLineInfo.Add(shareInfo);
                        Logger.Info($"画线分享{item.GetType()} {shareInfo.XmlData}", true);
                    }
                }
            }
            return shareLineInfo;
        }

        /// <summary>
        /// Encodes the bitmap as one PNG frame in memory and returns it as Base64, or an empty
        /// string for null.
        /// </summary>
        private static string GetPngImageBase64Str(RenderTargetBitmap targetBitmap)
        {
            string ret = string.Empty;

            if (targetBitmap == null)
            {
                return ret;
            }

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(targetBitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                ret = Convert.ToBase64String(stream.ToArray());
            }
            return ret;
        }

        /// <summary>
        /// Uses candle points for candle charts and cached trend data otherwise, taking the first
        /// and last point times in the form yyyy-MM-dd HH:mm:ss. With no points it returns false
        /// and both outputs stay empty.
        /// </summary>
        private bool TryGetStart2EndTime(out string startTime, out string endTime)
        {
            bool ret = false;
            startTime = string.Empty;
            endTime = string.Empty;
            const string FORMATSTRING = "yyyy-MM-dd HH:mm:ss";
            if (CurrentFunc.IsCandle())
            {
                var candleData = CurrentFunc.DataProvider.candleDataCollection.GetCandleSeriesData();
                if (candleData.points != null && candleData.points.Count > 0)
                {
                    startTime = candleData.points[0].date_time.ToString(FORMATSTRING);
                    endTime = candleData.points[candleData.points.Count - 1].date_time.ToString(FORMATSTRING);
                    ret = true;
                }
            }
            else
            {
                var trendData = CurrentFunc.DataProvider.trendDataCollection.GetCachedTrendRepliedData()?.data;
                if (trendData != null && trendData.Count > 0)
                {
                    startTime = trendData[0].date_time.ToString(FORMATSTRING);
                    endTime = trendData[trendData.Count -1].date_time.ToString(FORMATSTRING);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Requests only the security_name field for this one security and returns it as raw text;
        /// an empty reply, or one without this security, yields an empty string.
        /// </summary>
        private static async Task<string> GetSecurityNameAsync(Security code)
        {
            DataResponseV2WithCacheInfo reply = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(
                new List<Security>() { code },
                new List<QuoteField>() { QuoteFields.security_name },
                string.Empty,
                null
                );
            var realtimeData = new RealtimeReplyDataWithCache(reply, new List<QuoteField>() { QuoteFields.security_name });
            if (realtimeData.Data.Count == 0 || !realtimeData.Data.ContainsKey(code))
            {
                return string.Empty;
            }
            return FieldTextConverter.Convert(code, QuoteFields.security_name, realtimeData.Data[code], FieldValueFormat.raw);
        }

        public void ShowUnlockTipBox(string textKey, string text)
        {
            // Centres the tip on the main window and passes one eighth of its height as the last
            // argument, which is 100 for an 800-pixel window.
            TippBox.Show(textKey, text, Application.Current.MainWindow, System.Windows.Controls.Primitives.PlacementMode.Center, Application.Current.MainWindow.ActualHeight / 8);
        }

        /// <summary>
        /// Shows a modal 320 by 150 two-button box owned by the main window. It returns true only
        /// for the OK result, and false for cancel, for closing without a choice, or for any other
        /// result.
        /// </summary>
        public bool ShowDeleteLineNotify(string text)
        {
            NotifyBox deleteNotify = new NotifyBox() { Mode = NotifyType.TwoButton };
            deleteNotify.MessageContent.Text = text;
            deleteNotify.LeftButton.Content = "删除";
            deleteNotify.RightButton.Content = "取消";
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Small32X32 };
            deleteNotify.ImageLabel.Content = icon;
            deleteNotify.ImageLabel.Visibility = Visibility.Visible;
            WeldalioWindow deleteWindow = deleteNotify.MakeNotifyWindow(deleteNotify, 320, 150, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "操作确认");
            deleteWindow.ShowInTaskbar = false;
            if (deleteWindow.ShowDialog().HasValue)
            {
                if (deleteNotify.NotifyBoxResult == NotifyBox.NotifyBoxResultType.OK)
                {
                    return true;
                }
                else if (deleteNotify.NotifyBoxResult == NotifyBox.NotifyBoxResultType.Cance)
                {
                    return false;
                }
            }
            return false;            
        }

        //DataRange发生变化时通知其它图表重新Load画线
        public void UpdateOtherChartLines(DrawLineChartFunction drawLineChartFunction)
        {
            // Reloads lines from storage for every other chart with a visible mask canvas; the
            // chart passed in is skipped.
            foreach (var item in DrawLineChartFunctions)
            {
                if (item != drawLineChartFunction && item.Containers != null && item.Containers.GetElementMask().AsCanvas().IsVisible)
                {
                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(item, false);
                }
            }
        }
        #region 计算k值求点到直线的距离
        /// <summary>
        /// Distance from point3 to the line through point1 with slope k; point2 only detects a
        /// vertical line, where the distance is the X gap. Example: k = 1 and point1 = (0,0) give b
        /// = 0, and for point3 = (1,0) the distance is |1 - 0 + 0| / √2 ≈ 0.707.
        /// </summary>
        public static double GetMinDistance(double k, Point point1, Point point2, Point point3)
        {
            double distance;
            if (point1.X == point2.X)
            {
                distance = Math.Abs(point3.X - point1.X);
            }
            else
            {
                var b = point1.Y - k * point1.X;
                distance = Math.Abs(k * point3.X - point3.Y + b) / Math.Sqrt(k * k + 1);
            }
            return distance;
        }
        #endregion

        #region 圆外一点向圆引切线求垂足
        /// 圆外一点向圆引切线求垂足  
        ///<param name="p0">圆心坐标</param>
        ///<param name="p1">与原点连线的点</param>
        ///<param name="p2"></param>
        ///<returns></returns> 
        public static Point GetCircleLineCrossPoint(Point p0, Point p1, Point p2)
        {
            // The radius is |p0p1| and the direction is the unit vector from p0 to p2; if p2
            // equals p0 the division is 0/0 and the coordinates come out NaN.
            double cp0p2 = Math.Sqrt((p2.X - p0.X) * (p2.X - p0.X) + (p2.Y - p0.Y) * (p2.Y - p0.Y));
            double cp0p1 = Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));

            Point p0p2 = new Point((p2.X - p0.X) / cp0p2, (p2.Y - p0.Y) / cp0p2);

            // Example: p0 = (0,0), p1 = (-3,4) and p2 = (10,0) give radius 5 and unit vector
            // (1,0). Since p1.X < p0.X the result is (5,0); with p1.X at or right of p0.X it would
            // be (-5,0).
            if (p1.X < p0.X)
                return new Point { X = p0.X + p0p2.X * cp0p1, Y = p0.Y + p0p2.Y * cp0p1 };
            return new Point { X = p0.X - p0p2.X * cp0p1, Y = p0.Y - p0p2.Y * cp0p1 };
        }
        #endregion





    }
}
