/*
 * Coordinates the chart line-drawing feature through one shared instance: it holds the list of
 * every DrawLineChartFunction and DrawLineControl, the active ToolType and the mode flags restored
 * from DrawLineConfig, and pushes each change out to all of them. Handlers for config
 * subscriptions and DistributedEventBus events queue their work on the application dispatcher
 * before touching charts or controls. Changing visibility, continuous mode or the selected tool
 * updates the manager's flag, then every registered chart function, then each control's buttons
 * through DrawlineContorlStateSync. Deleting lines gathers unlocked graphics from every chart on
 * the same security and period, sends them to DrawlineCloudStorageManager in batches and reloads
 * the other visible charts. Price steps and trade units are cached per security and read as 1
 * until fetched.
 */
using Jalsavan.Sdk;
using Flight.Base;

using Weldalio.Bratenor;
using Weldalio.CompositeControl;

using Weldalio.Core;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DataVisualization.Component.MeasurementTool;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.UIControl;
using Weldalio.DrawLineTool.Util;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Concurrent;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.DrawLineTool
{
    public class DrawlineManager
    {
        /// <summary>
        /// Runs once, when the static instance field is initialized, so Application.Current must
        /// already exist. The drawline style dictionary is merged first so controls can resolve it.
        /// The custom tool list and saved button state are loaded before the subscriptions are
        /// added, so handlers always start from loaded config.
        /// </summary>
        private DrawlineManager()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Weldalio.DataVisualization.Component;component/DrawLineTool/DrawLineResources/DrawlineStylesResource.xaml"),
            });
            DrawlineConfigSetting.LoadCustomDrawlineToolList();
            LoadDrawlineToolBtnState();

            // Lets the manager drop its drawing tool when another chart function announces a
            // cancel.
            DistributedEventBus.Instance.Subscribe<CancelStateNotifyHostEvent>(ChartFunctionManager_InvokeCancelStateNotifyHost);
            DistributedEventBus.Instance.Subscribe<DrawlineUpdated>(OnDrawlineUpdated);
            // These two config subscriptions react to the visibility value and the toolbar button
            // list in DrawLineConfig.
            AppService.ConfigAccessor.Subscribe<DrawLineConfig, string>(s => s.Config.Visible, OnDrawlineVisibilityChanged);
            AppService.ConfigAccessor.Subscribe<DrawLineConfig, string>(s => s.Config.ToolBarBtn2, OnCustomDrawlineToolListChanged);

        }

        /// <summary>
        /// Hooked to each control in AddDrawlineControl. When any control becomes hidden, the
        /// active tool is cleared and every control's ZiZhu buttons are unchecked, so no tool stays
        /// armed without its toolbar.
        /// </summary>
        private void DrawLineTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DrawLineControl ctrl = sender as DrawLineControl;
            if (ctrl != null && !ctrl.IsVisible)
            {
                ToolType = ToolType.None;
                UnCheckZiZhuButton();
            }
        }

        private void ChartFunctionManager_InvokeCancelStateNotifyHost(CancelStateNotifyHostEvent data)
        {
            // Another chart function took over: if a tool is active, every chart function is reset
            // to None and the current chart's half-drawn line is discarded. The _toolType field is
            // written directly, bypassing the ToolType setter, so ChartFunctionManager's current
            // function, which the setter would reset to None, is left untouched.
            if (data.FunctionName != Flight.Base.ChartFunctionName.Drawline)
            {
                if (this._toolType != ToolType.None)
                {
                    DrawLineChartFunctions.ForEach(item =>
                    {
                        item.CurrentToolType = ToolType.None;
                    });
                    this._toolType = ToolType.None;
                    this.CurrentFunc?.RemoveUnfinishedLine();
                }
            }
            else
            {
                // Reached when the notice names Drawline itself; the measure tool button is then
                // unchecked through its manager.
                if (data.FunctionName != Flight.Base.ChartFunctionName.Measure)
                {
                    MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
                }
            }
        }

        /// <summary>
        /// The event carries the hash code of the chart that saved its lines; all other visible
        /// charts reload theirs on the dispatcher.
        /// </summary>
        private void OnDrawlineUpdated(DrawlineUpdated obj)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                UpdateOtherChartLines(obj.SrcChartHashcode);
            });
        }

        private void OnDrawlineVisibilityChanged()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The config value is compared exactly with DrawlineConfigNames.Visible; any other
                // value counts as hidden.
                var visibleState = AppService.ConfigAccessor.GetProperty<DrawLineConfig, string>(s => s.Config.Visible) == DrawlineConfigNames.Visible;

                if (visibleState)
                {
                    // The early returns keep a repeated config notice from redrawing the charts
                    // and resyncing buttons when IsVisibleState already matches.
                    if (IsVisibleState)
                        return;

                    ShowAllDrawlines();
                }
                else
                {
                    if (!IsVisibleState)
                        return;

                    HideAllDrawlines();
                }

                // A null control is passed because the ChangeVisible sync updates every control
                // alike.
                DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.ChangeVisible)
                {
                    IsVisible = visibleState
                });
            });
        }

        private void OnCustomDrawlineToolListChanged()
        {
            // The tool list is refreshed from config first, so every control rebuilds its button
            // group from the same new CustomDrawlinesKeys.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                DrawlineConfigSetting.RefreshCustomDrawlineToolListFromConfig();
                foreach (var ctrl in DrawLineControls)
                {
                    ctrl.ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
                }
            });
        }

        /// <summary>
        /// 执行画线所在走势图的改变事件
        /// </summary>
        /// <param name="drawLineChartFunction"></param>
        public void OnCurrentFunctionChanged(DrawLineChartFunction drawLineChartFunction)
        {
            // A null function is not forwarded, so subscribers of CurrentFunctionChangedEvent
            // never receive null, even when CurrentFunc is cleared.
            if (drawLineChartFunction != null)
            {
                this.CurrentFunctionChangedEvent?.Invoke(drawLineChartFunction);
            }
        }
        #region 获取证券价格最小变动值

        public async Task SetPriceStepAsync(Security security)
        {
            // The cache key is market and code joined by a hyphen, e.g. market M and code C give
            // "M-C"; the getters must build it the same way.
            string key = $"{security.Market}-{security.Code}";
            // The value is fetched before the cache is consulted; an existing entry is overwritten
            // only when the fetched step differs, otherwise the first value is added.
            double securityPriceStep = await DrawLineCommon.GetPriceStepHandlerAsync(security);
            if (_securityPriceStep.TryGetValue(key, out var priceStep))
            {
                if (priceStep != securityPriceStep)
                {
                    _securityPriceStep[key] = securityPriceStep;
                }
            }
            else
                _securityPriceStep.TryAdd(key, securityPriceStep);
        }
 
        /// <summary>
        /// 获取证券交易单位
        /// </summary>
        public async Task SetTradeUnitAsync(Security security)
        {
            // Same key format and update rule as SetPriceStepAsync, applied to the trade unit
            // cache.
            string key = $"{security.Market}-{security.Code}";
            double securityUnit = await DrawLineCommon.GetTradeUnitHandlerAsync(security);
            if (_securityUnit.TryGetValue(key, out var unit))
            {
                if (unit != securityUnit)
                {
                    _securityUnit[key] = securityUnit;
                }
            }
            else
                _securityUnit.TryAdd(key, securityUnit);
        }
        
        /// <summary>
        /// 获取某个证券的价格间隔
        /// </summary>
        /// <param name="security">证券</param>
        /// <returns></returns>
        public double GetPriceStep(Security security)
        {
            // Until SetPriceStepAsync has finished for this security, callers get the fallback
            // step of 1.
            string key = $"{security.Market}-{security.Code}";

            if (_securityPriceStep.TryGetValue(key, out double priceStep))
                return priceStep;
            else
                return 1;
        }
        /// <summary>
        /// 获取某个证券的交易单位
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public double GetTradeUnit(Security security)
        {
            // Returns 1 when SetTradeUnitAsync has not yet stored a unit for this security.
            string key = $"{security.Market}-{security.Code}";

            if (_securityUnit.TryGetValue(key, out double securityUnit))
                return securityUnit;
            else
                return 1;
        }
        #endregion

       

        /// <summary>
        /// 加载上次画线状态
        /// </summary>
        public void LoadDrawlineToolBtnState()
        {
            // Each flag is only ever switched away from its default here, never back; values are
            // compared case-insensitively through ToLower, so "True" and "TRUE" also enable a
            // mode.
            DrawLineConfig drawlineConfig = AppService.ConfigAccessor.Get<DrawLineConfig>();
            if (drawlineConfig.Config.CiXi.ToLower() == "true")
            {
                IsCixiState = true;
            }

            if (drawlineConfig.Config.CrossPeriodDrawline.ToLower() == "true")
            {
                EnableCrossPeriodDrawline = true;
                // Enabling cross-period drawing from saved config also reports a BratenorControl
                // action carrying the two labels shown.
                BratenorControl.SendActionAnywhere(1, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, default(BratenorBurying), null, "跨周期", "开启");
            }

            if (drawlineConfig.Config.LianXu.ToLower() == "true")
            {
                IsContinueState = true;
            }

            // Only the value "hide" in any letter case turns IsVisibleState off; any other value
            // leaves lines shown.
            if (drawlineConfig.Config.Visible.ToLower() == "hide")
            {
                IsVisibleState = false;
            }
        }
        /// <summary>
        /// 同步画线按钮状态
        /// </summary>
        /// <param name="args"></param>
        public void DrawlineContorlStateSync(DrawlineControlStateChartEventArgs args)
        {
            // Mirrors one control's change onto the others; which fields of args are read depends
            // on the state type.
            switch (args.DrawlineButtonStateType)
            {
                // CurrentChart: every control except the one that raised the change reloads its
                // selected custom line button, so the originating control keeps its own state.
                case Interface.DrawlineControlStateType.CurrentChart:
                    foreach (var drawlineControl in this.DrawLineControls)
                    {
                        if (drawlineControl != args.DrawlineControl)
                        {
                            drawlineControl.LoadCutsomSelectedLineButton();
                        }
                    }
                    break;
                // Continue: in each control, the first ZiZhu button and the first toolbar button
                // whose Name equals SelectedButtonName take IsChecked; the break stops after one
                // match per list.
                case Interface.DrawlineControlStateType.Continue:
                    foreach (var drawlineControl in this.DrawLineControls)
                    {
                        foreach (var btn in drawlineControl.BtnZiZhuList)
                        {
                            if (btn.Name == args.SelectedButtonName)
                            {
                                btn.IsChecked = args.IsChecked;
                                break;
                            }
                        }
                        foreach (var btn in drawlineControl.BtnToolBarList)
                        {
                            if (btn.Name == args.SelectedButtonName)
                            {
                                btn.IsChecked = args.IsChecked;
                                break;
                            }
                        }
                    }
                    break;
                // ChangeVisible: when lines are visible the hide button is shown and the visible
                // button collapsed, and the reverse when hidden, so each control offers the
                // opposite action.
                case Interface.DrawlineControlStateType.ChangeVisible:
                    foreach (var drawlineControl in this.DrawLineControls)
                    {
                        if (args.IsVisible)
                        {
                            drawlineControl._hideBtn.Visibility = Visibility.Visible;
                            drawlineControl._visibleBtn.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            drawlineControl._hideBtn.Visibility = Visibility.Collapsed;
                            drawlineControl._visibleBtn.Visibility = Visibility.Visible;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 添加画线控件实例
        /// </summary>
        /// <param name="drawlineControl"></param>
        public void AddDrawlineControl(DrawLineControl drawlineControl)
        {
            // Duplicates are ignored so the IsVisibleChanged handler is never attached twice to
            // one control.
            if (!this.DrawLineControls.Contains(drawlineControl))
            {
                this.DrawLineControls.Add(drawlineControl);
                drawlineControl.IsVisibleChanged += DrawLineTool_IsVisibleChanged;
            }
        }

        /// <summary>
        /// 移除画线控件实例
        /// </summary>
        /// <param name="drawlineControl"></param>
        public void RemoveDrawlineControl(DrawLineControl drawlineControl)
        {
            // Must be paired with AddDrawlineControl: otherwise the list keeps the control and its
            // visibility handler still fires. CurrentControl is cleared first so it never points
            // at an unregistered control.
            if (this.DrawLineControls.Contains(drawlineControl))
            {
                if (this.CurrentControl == drawlineControl)
                    this.CurrentControl = null;
                this.DrawLineControls.Remove(drawlineControl);
                drawlineControl.IsVisibleChanged -= DrawLineTool_IsVisibleChanged;
            }
        }

        /// <summary>
        /// 取消所有以完成线的选中状态
        /// </summary>
        /// <param name="chartFunction"></param>
        public void UnselectedOtherGraphics(DrawLineChartFunction chartFunction)
        {
            // Deselects graphics on all charts except the one being drawn on.
            foreach (var item in DrawLineChartFunctions)
            {
                //跳过画线目标走势图
                if (item == chartFunction) continue;  

                // Only charts whose master chart mask canvas is visible are touched; hidden charts
                // keep their selection.
                if (item.Containers != null && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    bool isChanged = false;
                    foreach (var gBase in item.GraphicsList)
                    {
                        if (gBase.IsSelected)
                        {
                            gBase.IsSelected = false;
                            isChanged = true;
                        }
                    }
                    // A redraw is done only when some graphic was actually deselected, so
                    // untouched charts are not repainted.
                    if (isChanged)
                    {
                        item.RefreshDrawing();//非画线目标，需重新绘画
                    }

                }
            }
        }

        /// <summary>
        /// 取消所有画线按钮的选中状态
        /// </summary>
        public void UnCheckZiZhuButton(string exceptBtnName = "")
        {
            // The except name is passed through to every control unchanged; the popup's cross line
            // button is restored afterwards as well.
            foreach (DrawLineControl control in DrawLineControls)
            {
                control.UnCheckZiZhuButton(exceptBtnName);
            }
            DrawlineAllToolPopup.GetInstance().RestoreCrossLineButton();
        }


        /// <summary>
        /// 显示所有画线
        /// </summary>
        public void ShowAllDrawlines()
        {
            // The flag is set before the loop, so it turns true even if no chart has a visible
            // canvas.
            IsVisibleState = true;
            foreach (var item in DrawLineChartFunctions)
            {
                if (item.GraphicsList.Count > 0 && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    // A cross-period line from a different period stays hidden when the chart's
                    // cross-period lines are turned off; every other graphic takes the visibility
                    // GetCrossPeriodLineVisible reports for its own cross-period flag and source
                    // period.
                    bool crossPeriodVisible = item.GetCrossPeriodLineVisible();
                    string sourcePeriodID = item.GetPeriodID();
                    foreach (var gBase in item.GraphicsList)
                    {
                        if (gBase.IsCrossPeriodLine && gBase.SourcePeriodID != sourcePeriodID && !crossPeriodVisible)
                        {
                            gBase.IsVisible = false;
                        }
                        else
                        {
                            var visible = item.GetCrossPeriodLineVisible(gBase.IsCrossPeriodLine, gBase.SourcePeriodID);
                            gBase.IsVisible = visible;
                        }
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
            // Every graphic on charts with lines and a visible canvas is hidden, cross-period or
            // not; other charts are left as they are.
            IsVisibleState = false;
            foreach (var item in DrawLineChartFunctions)
            {
                if (item.GraphicsList.Count > 0 && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    foreach (var gBase in item.GraphicsList)
                    {
                        gBase.IsVisible = false;

                    }
                    item.RefreshDrawing();
                }
            }
        }


        /// <summary>
        /// 设置画线连续状态
        /// </summary>
        /// <param name="isContinueState"></param>
        public void SetDrawlineContinue(bool isContinueState)
        {
            // Turning continuous mode off clears the tool, discards unfinished lines and
            // selections on visible charts, unchecks buttons, resets every chart's CurrentState,
            // and hides the hover toolbar and anchor point value window.
            if(!isContinueState)
            {
                ToolType = ToolType.None;
                foreach (var item in DrawLineChartFunctions)
                {
                    if (item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                    {
                        item.RemoveUnfinishedLine();
                        item.GraphicsList.ForEach(item =>
                        {
                            item.IsSelected = false;
                        });
                    }
                }
                //取消按钮状态
                UnCheckZiZhuButton();

                //取消锁定状态
                DrawLineChartFunctions.ForEach(fun =>
                {
                    fun.CurrentState = DrawLineState.None;
                });

                //关闭Toolbar
                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();

                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }

            // The LianXu button is synced on every control whether the mode is turned on or off;
            // IsContinueState is stored only after that.
            DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.Continue)
            {
                IsChecked = isContinueState,
                SelectedButtonName = DrawlineConfigNames.LianXu
            });

            IsContinueState = isContinueState;
        }

        /// <summary>
        /// 删除所有画线
        /// </summary>
        /// <param name="ownerWindow"></param>
        public void DeleteAllDrawline(Window ownerWindow)
        {
            // Deletion works only when a current chart exists and its canvas is visible.
            if (CurrentFunc != null && CurrentFunc.Containers != null && CurrentFunc.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
            {
                // Until a local plan is applied to the current chart, a tip is shown and nothing
                // is deleted.
                if (!CurrentFunc.IsAppliedLocalPlan)
                {
                    CurrentFunc.ShowChangeLocalPlanTip();
                    return;
                }
                var security = CurrentFunc.CurrentSecurity;
                var period = CurrentFunc.GetPeriod();
                //所有要删除的画线
                Dictionary<DrawLineChartFunction, List<GraphicsBase>> deleteLines = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                bool isConfirm = true;
                bool hasCrossLine = false;
                bool hasLockLine = false;
                foreach (var item in DrawLineChartFunctions)
                {
                    // Every chart showing the same security and period contributes its unlocked
                    // graphics. Locked graphics are skipped but noted in hasLockLine, and
                    // hasCrossLine chooses the stronger confirmation text.
                    if (item.CurrentSecurity == security && item.GetPeriod() == period)
                    {
                        List<GraphicsBase> items = new List<GraphicsBase>();
                        foreach (var gBase in item.GraphicsList)
                        {
                            if (!gBase.Locked)
                            {
                                if (gBase.IsCrossPeriodLine)
                                    hasCrossLine = true;
                                items.Add(gBase);
                            }
                            else
                                hasLockLine = true;
                        }
                        if (items.Count > 0)
                            deleteLines.Add(item, items);
                    }
                }

                // With nothing to delete, the unlock warning appears only when locked lines caused
                // it; otherwise the method ends silently.
                if (deleteLines.Count == 0)
                {
                    if (hasLockLine)
                    {
                        MessageTipWindowShow.GlobalTipShow("请先解锁画线", "GeometryGroup.Warning");
                    }
                    return;
                }

                //确定删除
                if (hasCrossLine)
                    isConfirm = ShowDeleteLineNotify($"是否删除包括跨周期画线内的所有画线？跨周期画线删除后其他周期中不再显示。", ownerWindow);
                else
                    isConfirm = ShowDeleteLineNotify($"是否删除当前走势图所有未锁定画线？", ownerWindow);

                if (isConfirm)
                {
                    // After confirming, the unlock warning is shown again when locked lines were
                    // left in place.
                    if (hasLockLine)
                    {
                        MessageTipWindowShow.GlobalTipShow("请先解锁画线", "GeometryGroup.Warning");
                    }
                    if (deleteLines.Count > 0)
                    {
                        string marketCode = CurrentFunc.CurrentSecurity.Market.ToString();
                        string securityCode = CurrentFunc.CurrentSecurity.Code.ToString();
                        // The current chart's market, code and period ID are used for every batch,
                        // since all collected charts share that security and period.
                        string currentPeriodId = CurrentFunc.GetPeriodID(true);


                        Dictionary<DrawLineChartFunction, List<GraphicsBase>> mulitDeleteLines = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                        int mulitDeleteCount = 0;

                        foreach (var item in deleteLines)
                        {
                            // Each affected chart's operation record and history XML are cleared
                            // before its lines are removed.
                            item.Key.OperationRecord.Clear();
                            item.Key.DrawLineHistoryXml.Clear();

                            // Charts are sent in batches of at most DrawlineRequestBatchSize (299)
                            // lines. E.g. charts with 200, 150 and 400 lines: 200 starts a batch;
                            // 200+150=350 exceeds 299, so the 200 batch is sent and 150 starts a
                            // new one; 400 alone exceeds 299 and goes straight through the chart's
                            // own DeleteLines; the last 150 batch is sent after the loop.
                            if (item.Value.Count > DrawlineRequestBatchSize)
                            {
                                item.Key.DeleteLines(item.Value, marketCode, securityCode, currentPeriodId, false);
                            }
                            else if (mulitDeleteCount + item.Value.Count > DrawlineRequestBatchSize)
                            {
                                // The pending batch is copied into a new dictionary before
                                // sending, and a fresh dictionary is then started for the chart
                                // that did not fit.
                                Dictionary<DrawLineChartFunction, List<GraphicsBase>> currentRequestDic = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                foreach (var currentRequestDeleteItem in mulitDeleteLines)
                                {
                                    currentRequestDic.Add(currentRequestDeleteItem.Key, currentRequestDeleteItem.Value);
                                }
                                DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(currentRequestDic, string.Empty, string.Empty, false, false);

                                mulitDeleteLines = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                mulitDeleteCount = item.Value.Count;
                                mulitDeleteLines.Add(item.Key, item.Value);
                            }
                            else
                            {
                                mulitDeleteLines.Add(item.Key, item.Value);
                                mulitDeleteCount += item.Value.Count;
                            }
                        }

                        // Sends whatever is left in the last partial batch.
                        if (mulitDeleteLines.Count > 0)
                        {
                            DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(mulitDeleteLines, string.Empty, string.Empty, false, false);
                        }
                        // Visible charts with nothing deleted reload their graphics from file so
                        // they reflect the deletions.
                        foreach (var item in DrawLineChartFunctions)
                        {
                            if (!deleteLines.ContainsKey(item) && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                            {
                                DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(item);
                            }
                        }
                    }
                    //清除状态
                    UnCheckZiZhuButton();
                    // Clearing the tool and closing the toolbar and point window afterwards leaves
                    // no tool or selection pointing at removed lines.
                    ToolType = ToolType.None;
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                }
            }
            else
            {
                ShowDeleteLineNotify($"是否删除当前走势图所有未锁定画线？", ownerWindow);
            }
        }

        public bool ShowDeleteLineNotify(string text, Window ownerWindow)
        {
            // Returns the notify box result; DeleteAllDrawline deletes only when it is true.
            return DrawLineCommon.ShowNotifyBox(text, "删除", "取消", ownerWindow);
        }

        public void UpdateOtherChartLines(int srcHashCode)
        {
            foreach (var item in DrawLineChartFunctions)
            {
                // The source chart is skipped by hash code, and charts without containers or with
                // a hidden canvas are not reloaded.
                if (item.GetHashCode() != srcHashCode && item.Containers != null && item.CurrentCanvas.IsVisible)
                {
                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(item);
                }
            }
        }

        public int DrawlineRequestBatchSize { get { return 299; } }
        public int DrawlineDownloadBatchSize { get { return 1999; } }

        /// <summary>
        /// Created eagerly, so the constructor's resource merge and subscriptions take place before
        /// GetInstance first returns.
        /// </summary>
        private static DrawlineManager instance = new DrawlineManager();
        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns>画线管理类</returns>
        public static DrawlineManager GetInstance()
        {
            return instance;
        }

        private ToolType _toolType = ToolType.None;
        /// <summary>
        /// 画线状态
        /// </summary>
        public ToolType ToolType
        {
            get { return _toolType; }
            // Only a real change acts: None sets ChartFunctionManager's current function to None,
            // any other tool sets it to Drawline, and the new tool is copied to every chart
            // function.
            set
            {
                if (_toolType != value)
                {
                    _toolType = value;
                    if (_toolType == ToolType.None)
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = Flight.Base.ChartFunctionName.None;
                    }
                    else
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = Flight.Base.ChartFunctionName.Drawline;

                    }

                    DrawLineChartFunctions.ForEach(item =>
                    {
                        item.CurrentToolType = _toolType;

                    });

                }
            }
        }
        /// <summary>
        /// 画线显示状态
        /// </summary>
        public bool IsVisibleState { get; set; } = true;
        /// <summary>
        /// 画线选中移动状态
        /// </summary>
        public bool IsSelectedMoving { get; set; }
        /// <summary>
        /// 磁吸状态 --是否开启画线吸附
        /// </summary>
        public bool IsCixiState { get; set; }

        /// <summary>
        /// 跨周期画线状态
        /// </summary>
        public bool EnableCrossPeriodDrawline { get; set; }

        /// <summary>
        /// 画线连续模式
        /// </summary>
        public bool IsContinueState { get; set; }

        /// <summary>
        /// 存储证券价格最小变动值
        /// </summary>
        private ConcurrentDictionary<string, double> _securityPriceStep = new ConcurrentDictionary<string, double>();

        /// <summary>
        /// 存储证券交易单位
        /// </summary>
        private ConcurrentDictionary<string, double> _securityUnit = new ConcurrentDictionary<string, double>();

        /// <summary>
        /// 保存所有画线
        /// </summary>
        public List<DrawLineChartFunction> DrawLineChartFunctions = new List<DrawLineChartFunction>();
        /// <summary>
        /// 所有画线按钮区
        /// </summary>
        public List<DrawLineControl> DrawLineControls = new List<DrawLineControl>();

        /// <summary>
        /// Backing field for CurrentFunc; assigning the property rather than this field is what
        /// raises CurrentFunctionChangedEvent.
        /// </summary>
        private DrawLineChartFunction _currentFunc;
        /// <summary>
        /// 画线所在的涨跌函数
        /// </summary>
        public DrawLineChartFunction CurrentFunc
        {
            get { return _currentFunc; }
            // Notifies on every assignment, even when the same function is assigned again; null
            // assignments store null but raise nothing.
            set
            {
                _currentFunc = value;
                OnCurrentFunctionChanged(value);
            }
        }
        /// <summary>
        /// Raised through OnCurrentFunctionChanged with the non-null function that was set.
        /// </summary>
        public event Action<DrawLineChartFunction> CurrentFunctionChangedEvent;
        /// <summary>
        /// 当前控件
        /// </summary>
        public DrawLineControl CurrentControl { get; set; }
    }
}
