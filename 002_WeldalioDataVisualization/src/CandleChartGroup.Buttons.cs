using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Linq;
using System.Windows.Input;
using Weldalio.Core.Protocols;
using Weldalio.Context.Interface.MCP;

namespace Weldalio.DataVisualization
{
    public partial class CandleChartGroup : BaseChartGroup, ICandleChartGroupGettable, IIndicatorManage, ICandleAxisSettable, ICandleBTSDateReplyed, IMcpGetDataInterface, IChartGroupDataInterface
    {
        /// <summary>
        /// Creates the zoom-lock label, stores it in lockZoomBtn and returns it. The icon and
        /// tooltip are set again from the IsLock flag each time the label becomes visible and on
        /// every click, so they also match a flag that changed while the label was hidden.
        /// </summary>
        private Label MakeZoomLockBtn()
        {
            lockZoomBtn = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                Content = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.lock_zoom_button_unlock"),
                VerticalAlignment = VerticalAlignment.Center
            };
            lockZoomBtn.ToolTip = StringConstant.LockZoomScaleTips;
            // Both icons are created once and swapped in as Content, so toggling reuses these two
            // instances instead of building new ones.
            Weldalio.UI.Controls.WeldalioIcon lockIcon = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.lock_zoom_button_lock")
            {
                IconStretch = Stretch.None
            };
            Weldalio.UI.Controls.WeldalioIcon unlockIcon = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.lock_zoom_button_unlock")
            {
                IconStretch = Stretch.None
            };
            // Only the transition to visible refreshes the content. Becoming hidden leaves the
            // label as it was.
            this.lockZoomBtn.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
              {
                  bool visible = (bool)e.NewValue;
                  if (visible)
                  {
                      if (CandleInstance.GetInstance().IsLock)
                      {
                          lockZoomBtn.Content = lockIcon;
                          lockZoomBtn.ToolTip = StringConstant.LockZoomScaleOpenTips;
                      }
                      else
                      {
                          lockZoomBtn.Content = unlockIcon;
                          lockZoomBtn.ToolTip = StringConstant.LockZoomScaleTips;
                      }
                  }

              };

            this.lockZoomBtn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // The flag is inverted first, so the branch below reads the new state.
                // SaveZoomIndex is called on every toggle, both when locking and when unlocking.
                CandleInstance.GetInstance().IsLock = !CandleInstance.GetInstance().IsLock;
                candlePack.SaveZoomIndex();
                if (CandleInstance.GetInstance().IsLock)
                {
                    lockZoomBtn.Content = lockIcon;
                    lockZoomBtn.ToolTip = StringConstant.LockZoomScaleOpenTips;
                }
                else
                {
                    lockZoomBtn.Content = unlockIcon;
                    lockZoomBtn.ToolTip = StringConstant.LockZoomScaleTips;
                }
                WeldalioBratenor.Current.SendActionNew(25224, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "K线锁定");
                // Marking the press handled stops the routed MouseLeftButtonDown from bubbling
                // further up the element tree.
                e.Handled = true;
            };

            return this.lockZoomBtn;
        }

        private Label MakeChufuquanBtn()
        {
            // The height is taken once, here, from the master chart's element-mask canvas minus 5.
            // The label starts Collapsed, and only SetChufuquanVisibility shows it.
            this.chufuquanBtn = new Label()
            {
                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                Content = "除权",
                Height = (this.MasterChart as IGetContainer).GetElementMask().AsCanvas().Height - 5,
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
            };
            chufuquanBtn.SetFontSizeKey(FontKeys.Smaller);
            // Hover feedback: the foreground switches to BrushKeys.C4 on enter and goes back to C2
            // on leave.
            chufuquanBtn.MouseEnter += (sender, e) =>
            {
                (sender as System.Windows.Controls.Label).SetForegroundKey(BrushKeys.C4);
            };
            chufuquanBtn.Cursor = System.Windows.Input.Cursors.Hand;
            chufuquanBtn.MouseLeave += (sender, e) =>
            {
                (sender as System.Windows.Controls.Label).SetForegroundKey(BrushKeys.C2);
            };
            this.chufuquanBtn.IsVisibleChanged += ChufuquanBtn_IsVisibleChanged;

            // Uses the Preview (tunneling) event so the menu opens before other handlers see the
            // press. The ContextMenu is built only when chufuquanMenu is still null, and after
            // that it is reused.
            this.chufuquanBtn.PreviewMouseLeftButtonDown += (sender1, e1) =>
            {
                if (this.chufuquanMenu == null)
                {
                    this.chufuquanMenu = new ContextMenu();
                    MenuItem chu_quan = new MenuItem() { Header = "除权", VerticalContentAlignment = VerticalAlignment.Center };
                    MenuItem item_qian_chu_quan = new MenuItem() { Header = "前复权", VerticalContentAlignment = VerticalAlignment.Center };
                    MenuItem item_hou_chu_quan = new MenuItem() { Header = "后复权", VerticalContentAlignment = VerticalAlignment.Center };
                    this.chufuquanMenu.Items.Add(chu_quan);
                    this.chufuquanMenu.Items.Add(item_qian_chu_quan);
                    this.chufuquanMenu.Items.Add(item_hou_chu_quan);
                    chufuquanMenu.SetFontSizeKey("FontSize.Smaller");
                    // Each menu item passes its RightStatus (NoneRight, FrontRight or BackRight,
                    // in menu order) to ChangeChuQuanStatus, then sends an action report.
                    chu_quan.Click += (sender, e) =>
                    {
                        this.ChangeChuQuanStatus(RightStatus.NoneRight);
                        WeldalioBratenor.Current.SendActionNew(25223, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", RightManager.instance.GetActionMsg(Security), "除复权", "除权");
                    };
                    item_qian_chu_quan.Click += (sender, e) =>
                    {
                        this.ChangeChuQuanStatus(RightStatus.FrontRight);
                        WeldalioBratenor.Current.SendActionNew(25223, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", RightManager.instance.GetActionMsg(Security), "除复权", "前复权");
                    };
                    item_hou_chu_quan.Click += (sender, e) =>
                    {
                        this.ChangeChuQuanStatus(RightStatus.BackRight);
                        WeldalioBratenor.Current.SendActionNew(25223, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "除复权", "后复权");
                    };
                    // When the menu opens and an item becomes visible, that item asks for keyboard
                    // focus, so keyboard navigation starts inside the menu.
                    chu_quan.IsVisibleChanged += (sender, e) =>
                    {
                        bool visible = (bool)e.NewValue;
                        if(visible)
                        {
                            chu_quan.Focus();
                        }
                    };
                    item_qian_chu_quan.IsVisibleChanged += (sender, e) =>
                    {
                        bool visible = (bool)e.NewValue;
                        if (visible)
                        {
                            item_qian_chu_quan.Focus();
                        }
                    };
                    item_hou_chu_quan.IsVisibleChanged += (sender, e) =>
                    {
                        bool visible = (bool)e.NewValue;
                        if (visible)
                        {
                            item_hou_chu_quan.Focus();
                        }
                    };
                };
                // Placement is set on every press, not only at creation, and the menu opens
                // directly below the label.
                this.chufuquanMenu.PlacementTarget = this.chufuquanBtn;
                this.chufuquanMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                this.chufuquanMenu.IsOpen = true;
                e1.Handled = true;
            };


            return this.chufuquanBtn;
        }

        /// <summary>
        /// Reads the key stored under "fuquan_state", looks up its RightArgs, and overwrites only
        /// Status, so every other field of the stored RightArgs is kept.
        /// </summary>
        private void ChangeChuQuanStatus(RightStatus status)
        {
            string key = RightManager.instance.get_key_value("fuquan_state");
            RightArgs right = RightManager.instance.GetRight(key);
            right.Status = status;
            this.ChuquanButtonClickEvent(right);
        }

        /// <summary>
        /// The order matters. rightOpt is set first because SetChufuquanContent reads it. The key
        /// returned by SetRight is written back under "fuquan_state" so the next
        /// ChangeChuQuanStatus finds the updated entry. Listeners are notified last, after the
        /// local label is updated. Any exception is caught and ignored, and the steps already done
        /// stay applied.
        /// </summary>
        private void ChuquanButtonClickEvent(RightArgs rightArgs)
        {
            try
            {
                this.rightOpt = rightArgs;
                string newKey = RightManager.instance.SetRight(rightArgs);
                RightManager.instance.write_key_value("fuquan_state", newKey);
                SetChufuquanContent();
                RightManager.instance.notify_changed(null, rightArgs);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Does nothing before MakeChufuquanBtn has run. A status outside the three cases leaves
        /// the current text unchanged.
        /// </summary>
        private void SetChufuquanContent()
        {
            if (this.chufuquanBtn == null)
            {
                return;
            }
            switch (this.rightOpt.Status)
            {
                case RightStatus.BackRight:
                    this.chufuquanBtn.Content = "后复权";
                    break;
                case RightStatus.NoneRight:
                    this.chufuquanBtn.Content = "除权";
                    break;
                case RightStatus.FrontRight:
                    this.chufuquanBtn.Content = "前复权";
                    break;
            }
        }
        /// <summary>
        /// Shows the label only when RightManager.ShowRight allows adjustment for the current
        /// Security. Before the label exists this does nothing.
        /// </summary>
        private void SetChufuquanVisibility()
        {
            if (this.chufuquanBtn != null)
            {
                this.chufuquanBtn.Visibility = RightManager.instance.ShowRight(Security) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// For each deputy chart whose bussinessPack is a CandleIndicatorsBaseDataHandler, copies
        /// candlePack's stick interval and width into its CandleXAxisHandler. Entries whose value
        /// is still null, as AddIndicatorKey leaves them, are skipped.
        /// </summary>
        private void SetXHandlerStickWidthAndInterval()
        {
            foreach (KeyValuePair<string, IChart> kvp in DeputyIndicatorBtnChartDic)
            {
                IChart iChart = kvp.Value;
                if (iChart != null && iChart.bussinessPack is CandleIndicatorsBaseDataHandler)
                {
                    CandleXAxisHandler candleXAxisHandler = (iChart.bussinessPack as CandleIndicatorsBaseDataHandler).BaseXAxisHandler as CandleXAxisHandler;
                    double interval = candleXAxisHandler.StickInterval;
                    double width = candleXAxisHandler.StickWidth;
                    candleXAxisHandler.StickInterval = candlePack.GetStickInterval();
                    candleXAxisHandler.StickWidth = candlePack.GetStickWidth();
                    // The old values are compared with the new ones, and the X-axis session event
                    // is raised once per chart that changed. For example, old interval 2 and width
                    // 6 against new 2 and 8: the width differs, so the event fires for that chart.
                    if (candleXAxisHandler.StickInterval != interval || candleXAxisHandler.StickWidth != width)
                    {
                        CandleChartGroup_OnXAxisSessionDataChanged(EventType.XAxisSessionDataChanged, null);
                    }
                }
            }
        }

        /// <summary>
        /// Assigning the set checks the matching toggle button for each key. The loop runs over a
        /// ToList copy, so the set can change inside Checked handlers without breaking the
        /// enumeration. firstShowIndicators is cleared only after the first full pass.
        /// </summary>
        public override HashSet<string> ShowIndicatorKeys
        {
            get { return showIndicatorKeys; }
            set
            {
                showIndicatorKeys = value;
                foreach (string key in showIndicatorKeys.ToList())
                {
                    string content;
                    // Keys that have a display name use GetTurnBtnContent, except
                    // CandleBollMelviNexPack, which, like unknown keys, goes through
                    // ChartHelpers.RecoverValue.
                    if (!key.Equals(IndicatorKeys.CandleBollMelviNexPack) && system_variable_instance.instance.key_to_display_name.ContainsKey(key))
                    {
                        content = GetTurnBtnContent(key);
                    }
                    else
                    {
                        content = ChartHelpers.RecoverValue(key);
                    }
                    ToggleButton btn = FindIndexBtn(content);
                    // IsSettingBtnState is set around every key, found or not, so the Unchecked
                    // handler does not persist layout state for this programmatic change. If no
                    // button matches the text, that key is skipped.
                    IsSettingBtnState = true;
                    if (btn != null)
                    {
                        IsReplaceIndicator = true;
                        // Setting IsChecked to true on a button that is already checked raises no
                        // Checked event, because ToggleButton raises Checked only when the value
                        // changes.
                        btn.IsChecked = true;
                        IsReplaceIndicator = false;
                    }
                    IsSettingBtnState = false;
                }
                firstShowIndicators = false;
            }
        }
        /// <summary>
        /// Write-only. The candle chart is created before the buttons are registered, so that order
        /// is kept on every assignment.
        /// </summary>
        public override HashSet<string> AllIndicatorKeys
        {
            set
            {
                CreateCandleChart();
                AddIndicatorKeys(value);
            }
        }

        /// <summary>
        /// Sorts each pack key and registers a button for it. Keys in the special indicator config
        /// set, CandlePack and CandleCFQSet get no button.
        /// </summary>
        protected override void AddIndicatorKeys(HashSet<string> IndicatorKeys)
        {
            foreach (string packKey in IndicatorKeys)
            {
                if (Sdk.Helpers.GetSpecialConfigSet(Sdk.Functions.Indicators).Contains(packKey) ||
                    packKey.Equals(Sdk.IndicatorKeys.CandlePack) ||
                    packKey.Equals(Sdk.IndicatorKeys.CandleCFQSet))
                {
                    continue;
                }

                // System pack names keep their full key and become main buttons only when
                // DicKeyToMainPackName already knows them. Otherwise they become deputy buttons.
                if (system_variable_instance.instance.list_system_packname.Contains(packKey))
                {
                    if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(packKey, out var _mainpackkey))
                    {
                        AddIndicatorKey(packKey, true, false, true);
                    }
                    else
                    {
                        AddIndicatorKey(packKey, false, false, true);
                    }
                    continue;
                }

                // "MAIN_" has five characters, so "MAIN_ABC" registers "ABC" as a main button with
                // the Python flag set.
                if (packKey.StartsWith("MAIN_"))
                {
                    string metaID = packKey.Substring(5);
                    AddIndicatorKey(metaID, true, true);
                }
                else if (packKey.StartsWith("UFUTU_"))
                {
                    // User deputy scripts are dropped when CheckManulAddPythonIndicatorsExist says
                    // the file is missing, and the prefix-free file name becomes the key.
                    string fileName = packKey.Substring("UFUTU_".Length);
                    if (!CheckManulAddPythonIndicatorsExist(fileName))
                        continue;
                    AddIndicatorKey(fileName, false, true, false);
                }
                else if (packKey.StartsWith("UMAIN_"))
                {
                    string fileName = packKey.Substring("UMAIN_".Length);
                    // User main scripts are registered only if CheckCustomIndicatorIsExist finds
                    // them.
                    if(CheckCustomIndicatorIsExist(fileName, true, true))
                        AddIndicatorKey(fileName, true, true, false);
                }
                else if (packKey == Sdk.IndicatorKeys.CandleMyLanguagePack)
                {
                    // The two built-in MyLanguage packs keep their full key. The "MLMAIN_" and
                    // "MLFUTU_" forms below use the stripped file name.
                    AddIndicatorKey(packKey, false, false, false, true);
                }
                else if (packKey == Sdk.IndicatorKeys.CandleMainMyLanguagePack)
                {
                    AddIndicatorKey(packKey, true, false, false, true);
                }
                else if (packKey.StartsWith("MLMAIN_"))
                {
                    string fileName = packKey.Substring("MLMAIN_".Length);
                    AddIndicatorKey(fileName, true, false, false, true);
                }
                else if (packKey.StartsWith("MLFUTU_"))
                {
                    string fileName = packKey.Substring("MLFUTU_".Length);
                    AddIndicatorKey(fileName, false, false, false, true);
                }
                else if (packKey.StartsWith("PineScriptMain_"))
                {
                    string fileName = packKey.Substring("PineScriptMain_".Length);
                    AddIndicatorKey(fileName, true, false, false, false, true);
                }
                else if (packKey.StartsWith("PineScript_"))
                {
                    string fileName = packKey.Substring("PineScript_".Length);
                    AddIndicatorKey(fileName, false, false, false, false, true);
                }
                else if (packKey.StartsWith("StrategyMain_"))
                {
                    // Strategy and pattern scripts are registered only as main indicators.
                    string fileName = packKey.Substring("StrategyMain_".Length);
                    AddIndicatorKey(fileName, true, false, false, false, false, true);
                }
                else if (packKey.StartsWith("PatternMain_"))
                {
                    string fileName = packKey.Substring("PatternMain_".Length);
                    AddIndicatorKey(fileName, true, false, false, false, false, false, true);
                }
                else if(packKey == "主图七彩K线") // 主图七彩K线特殊处理
                {
                    AddIndicatorKey(packKey, true, true);
                }
                else
                {
                    // Any remaining key becomes a deputy button with the Python flag set.
                    AddIndicatorKey(packKey, false, true);
                }
            }
        }

        /// <summary>
        /// Creates and wires one toggle button for an indicator key. The language flags are checked
        /// in order Python, MyLanguage, PineScript, Strategy, Pattern, so the first true flag wins.
        /// For deputy buttons, isStrategyScript and isPattern are not examined, and those fall
        /// through to System.
        /// </summary>
        private void AddIndicatorKey(string IndicatorKey, bool isMain, bool isPython = false, bool isSystem = true,
            bool isMyLanguage = false, bool isPineScript = false, bool isStrategyScript = false, bool isPattern = false)
        {
            string displayName = GetTurnBtnContent(IndicatorKey);
            // A button with the same display name and key already in the target list ends the
            // call, so registering a key twice adds nothing. The lookup casts every button's Tag
            // to IndicatorInfo.
            ToggleButton newBtn = (isMain ? AllMainToggleBtnList : AllDeputyToggleBtnList).Find(
                        btn => ((btn.Tag as IndicatorInfo).PackName.Equals(displayName) && (btn.Tag as IndicatorInfo).PackKey == IndicatorKey)
                    );
            if (newBtn != null)
            {
                return;
            }
            var newInfo = new IndicatorInfo
            {
                PackKey = IndicatorKey,
                PackName = displayName,
                IsMainPack = isMain,
            };
            newBtn = CreateIndicatorBtn(newInfo);
            if (isMain)
            {
                if (isPython)
                {
                    // Every main variant shares mainIndicatorBtn_UnChecked. Only the Checked
                    // handler and PackType depend on the language.
                    newBtn.Checked += mainPythonIndicatorBtn_Checked;
                    newBtn.Unchecked += mainIndicatorBtn_UnChecked;
                    newInfo.PackType = IndicatorLanguageType.Python;
                }
                else if (isMyLanguage)
                {
                    newBtn.Checked += MainMyLanguageIndicatorBtnChecked;
                    newBtn.Unchecked += mainIndicatorBtn_UnChecked;
                    newInfo.PackType = IndicatorLanguageType.MyLanguage;
                }
                else if (isPineScript)
                {
                    newBtn.Checked += MainPineScriptIndicatorBtnChecked;
                    newBtn.Unchecked += mainIndicatorBtn_UnChecked;
                    newInfo.PackType = IndicatorLanguageType.PineScript;
                }
                else if (isStrategyScript)
                {
                    newBtn.Checked += MainStrategyScriptIndicatorBtnChecked;
                    newBtn.Unchecked += mainIndicatorBtn_UnChecked;
                    newInfo.PackType = IndicatorLanguageType.Strategy;
                }
                else if (isPattern)
                {
                    newBtn.Checked += MainPatternScriptIndicatorBtnChecked;
                    newBtn.Unchecked += mainIndicatorBtn_UnChecked;
                    newInfo.PackType = IndicatorLanguageType.Pattern;
                }
                else
                {
                    newBtn.Checked += mainIndicatorBtn_Checked;
                    newBtn.Unchecked += mainIndicatorBtn_UnChecked;
                    newInfo.PackType = IndicatorLanguageType.System;
                }
                // The first display name recorded for a main key is kept, and later registrations
                // do not overwrite it.
                if(!Sdk.system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(newInfo.PackKey))
                {
                    system_variable_instance.instance.DicKeyToMainPackName[IndicatorKey] = displayName;
                }
            }
            else
            {
                if (isPython)
                {
                    newBtn.Checked += deputyPythonIndicatorBtn_Checked;
                    newBtn.Unchecked += deputyIndicatorBtn_Unchecked;
                    newInfo.PackType = IndicatorLanguageType.Python;
                }
                else if (isMyLanguage)
                {
                    newBtn.Checked += DeputyMyLanguageIndicatorBtn_Checked;
                    newBtn.Unchecked += deputyIndicatorBtn_Unchecked;
                    newInfo.PackType = IndicatorLanguageType.MyLanguage;
                }
                else if(isPineScript)
                {
                    newBtn.Checked += DeputyPineScriptIndicatorBtn_Checked;
                    newBtn.Unchecked += deputyIndicatorBtn_Unchecked;
                    newInfo.PackType = IndicatorLanguageType.PineScript;
                }
                else
                {
                    newBtn.Checked += deputyIndicatorBtn_Checked;
                    newBtn.Unchecked += deputyIndicatorBtn_Unchecked;
                    newInfo.PackType = IndicatorLanguageType.System;
                }
                // The chart slot starts as null, and SetXHandlerStickWidthAndInterval skips such
                // entries. Dictionary.Add throws if the key is already present.
                DeputyIndicatorBtnChartDic.Add(IndicatorKey, null);
            }
            // AllIndicatorInfos is what IsAllowedCheckedBtn counts when enforcing the
            // main-indicator limit.
            AllIndicatorInfos.Add(newInfo);
            if(!Sdk.system_variable_instance.instance.DicKeyToPackName.ContainsKey(newInfo.PackKey))
            {
                system_variable_instance.instance.DicKeyToPackName[IndicatorKey] = displayName;
            }
            // Each button goes into both its main or deputy list, which the duplicate check
            // searches, and AllToggleBtnList.
            if (isMain) AllMainToggleBtnList.Add(newBtn);
            else AllDeputyToggleBtnList.Add(newBtn);

            AllToggleBtnList.Add(newBtn);
        }

        /// <summary>
        /// Clears the handler's data and removes its visuals without replotting or saving layout
        /// state. A key with no open chart is ignored.
        /// </summary>
        private void CloseMainChart(string indicatorKey)
        {
            if (!MainIndicatorBtnDic.ContainsKey(indicatorKey))
            {
                return;
            }
            MainIndicatorBtnDic[indicatorKey].ClearData();
            RemoveMainChart(indicatorKey);
        }
        /// <summary>
        /// Re-initialises plot parameters, replots either just the master chart or every chart when
        /// includeDeputy is true, then signals that sync binding is complete and refreshes the
        /// title. The title update comes last so it reflects the replotted data.
        /// </summary>
        private void CalcParameterAndPlot(bool includeDeputy = false)
        {
            candlePack.PlotParameterInit(false);
            if (includeDeputy)
            {
                ReplotAllChart();
            }
            else
            {
                MasterChart.Replot();
            }
            candlePack.NotifySyncBindingComplete();
            UpdateTitleInfo();
        }
        /// <summary>
        /// IsSelected is cleared before the early return, so the main-indicator count used by
        /// IsAllowedCheckedBtn drops even when no chart was open for this key.
        /// </summary>
        private void mainIndicatorBtn_UnChecked(object sender, RoutedEventArgs e)
        {
            IndicatorInfo indicatorInfo = (sender as ToggleButton).Tag as IndicatorInfo;
            string indicatorKey = indicatorInfo.PackKey;
            indicatorInfo.IsSelected = false;
            if (!MainIndicatorBtnDic.ContainsKey(indicatorKey))
            {
                return;
            }
            MainIndicatorBtnDic[indicatorKey].ClearData();
            RemoveMainChart(indicatorKey);
            // During the first restore, or with no valid Security, the chart is removed but
            // nothing is recalculated or persisted.
            if (firstShowIndicators || Security.IsNullOrBad(Security))
            {
                return;
            }
            // Unchecking the indicator that is the current strategy resets CurrentStrategyId to an
            // empty string.
            if (CurrentStrategyContext.CurrentStrategyId == indicatorKey)
            {
                CurrentStrategyContext.CurrentStrategyId = "";
            }

            // Plot data is recalculated only while the group is visible, and only the master chart
            // is replotted.
            if (Visibility == Visibility.Visible)
            {
                candlePack.CalcPlotData(Security, false);
                CalcParameterAndPlot();
                RaiseNotifyCustomizedEvent(EventType.DeleteExpression, null);
            }

            // Removing the moving-average pack also sends false for LineThree and LineFour.
            if (indicatorKey.Equals(IndicatorKeys.CandleMaPack))
            {
                BoolArgs boolArgs = new BoolArgs(false);
                RaiseNotifyCustomizedEvent(EventType.LineThree, boolArgs);
                RaiseNotifyCustomizedEvent(EventType.LineFour, boolArgs);
            }
            // The "false" state is saved under the layout path for IndicatorGroupName, keyed by
            // PackName, only for user actions. It is skipped during the first show, during
            // ShowIndicatorKeys restores and in mini charts.
            if (!firstShowIndicators && !IsSettingBtnState && !IsMiniChart)
            {
                personal_center.instance.SetLayoutValue(string.Format("layout_set/layout_btn_state/{0}/candle_index", IndicatorGroupName), indicatorInfo.PackName, "false");
                Logger.Info("K线主图删除指标：" + indicatorKey, true);
                OnUserActionHandler?.Invoke(string.Format("{0} 移除主图指标 {1}", module_period, indicatorInfo.PackName));
            }
        }
        /// <summary>
        /// Detaches a main indicator from candlePack.currentMainIndicators and from the master
        /// chart. Formula handlers remove their own visual and stop their data feed. Other handlers
        /// have each visual removed from the container. The dictionary and visibility-cache entries
        /// are then dropped, and a Delete title event is raised. No replot happens here, so callers
        /// replot when needed.
        /// </summary>
        internal override void RemoveMainChart(string btn)
        {
            if (!MainIndicatorBtnDic.ContainsKey(btn))
            {
                return;
            }
            var indicatorDataHandler = MainIndicatorBtnDic[btn] as CandleIndicatorsBaseDataHandler;
            candlePack.currentMainIndicators.Remove(indicatorDataHandler);
            if (indicatorDataHandler is CandleMainFormulaDataHandler)
            {
                (indicatorDataHandler as CandleMainFormulaDataHandler).RemoveVisual(MasterChart);
                (indicatorDataHandler as CandleMainFormulaDataHandler).StopDataFeed();
            }
            else
            {
                foreach (var pdv in indicatorDataHandler.visualList)
                {
                    (MasterChart as IGetContainer).AdjustVisuals(pdv, VisualType.MainVisual, CurdType.Remove);
                }
            }
            MainIndicatorBtnDic.Remove(btn);
            _indicatorVisibilityCache.Remove(btn);
            IndicatorTitleEventArgs itea = new IndicatorTitleEventArgs(btn, "", null, TitleOperationType.Delete, false);
            RaiseNotifyCustomizedEvent(EventType.IndicatorNameStatus, itea);
        }

        /// <summary>
        /// Counts main indicators already marked selected. The button being checked is not yet
        /// selected, so it is not counted. With a limit of 3 and three selected, 3 &gt;= 3 fails:
        /// the button is unchecked again, a tip is shown, and false is returned.
        /// </summary>
        private bool IsAllowedCheckedBtn(ToggleButton btn)
        {
            int mainPackCount = AllIndicatorInfos.Count(it => it.IsMainPack && it.IsSelected == true);
            if (mainPackCount >= IndicatorParamterManager.GetInstance().CandleIndicatorsLimit)
            {
                btn.IsChecked = false;
                TippBox.Show("Common.TipBox.ReachMaxIndexNum", this, System.Windows.Controls.Primitives.PlacementMode.Center, 3);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The limit check runs first, then the guest-access check. Failing either unchecks the
        /// button, and IsSelected is set only after both pass.
        /// </summary>
        private void mainIndicatorBtn_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (!IsAllowedCheckedBtn(btn))
            {
                return;
            }
            if (!GuestIndicatorPolicy.IsAllowOpenIndicator((btn.Tag as IndicatorInfo).PackKey))
            {
                btn.IsChecked = false;
                Helpers.ShowGuestUserMessageBox();
                return;
            }
            (btn.Tag as IndicatorInfo).IsSelected = true;

            ShowMainChart(btn);

            // Extra requests for all indicators go out only when the group is visible and the
            // Security is valid.
            if (IsVisible && !Security.IsNullOrBad(Security))
            {
                HandleAllIndicatorOtherRequest();
            }
        }

        /// <summary>
        /// Same limit check as the system handler, but with no guest-access check and no
        /// HandleAllIndicatorOtherRequest call. The PineScript, Strategy and Pattern handlers below
        /// follow the same pattern.
        /// </summary>
        private void MainMyLanguageIndicatorBtnChecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (!IsAllowedCheckedBtn(btn))
            {
                return;
            }
            (btn.Tag as IndicatorInfo).IsSelected = true;

            // The language is passed to ShowMainChart as a positional flag, and only this third
            // argument is true here.
            ShowMainChart(btn, false, true);
        }

        private void MainPineScriptIndicatorBtnChecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (!IsAllowedCheckedBtn(btn))
            {
                return;
            }
            (btn.Tag as IndicatorInfo).IsSelected = true;

            // For PineScript the fourth argument is the one set to true.
            ShowMainChart(btn, false, false, true);
        }

        private void MainStrategyScriptIndicatorBtnChecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (!IsAllowedCheckedBtn(btn))
            {
                return;
            }
            (btn.Tag as IndicatorInfo).IsSelected = true;

            // For strategy scripts the fifth argument is the one set to true.
            ShowMainChart(btn, false, false, false, true);
        }

        private void MainPatternScriptIndicatorBtnChecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (!IsAllowedCheckedBtn(btn))
            {
                return;
            }
            (btn.Tag as IndicatorInfo).IsSelected = true;

            // For patterns the sixth argument is the one set to true.
            ShowMainChart(btn, false, false, false, false, true);
        }
    }
}
