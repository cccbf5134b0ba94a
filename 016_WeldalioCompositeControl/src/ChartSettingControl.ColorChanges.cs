/*
 * Handles edits made in the chart settings panel by writing them into the shared
 * ChartConfigManager.ChartShowConfig object, then raising ChartConfigManager.ExecuteEvent with the
 * matching config key so listeners can react. The color and thickness handlers decode each
 * button's Tag as a config key name plus an optional comma-separated number of a ColorChildType
 * member. For K-line settings they also branch on the current KLineTypeName. The rest unhooks
 * config subscriptions on Dispose, refreshes the panel when it becomes visible, and builds a
 * one-time tip popup under the K-line mode combo box whose dismissal is kept in
 * FuncGuideConfigManager under IsShowKlineModeTips. It also stores a per-account candle mark
 * switch after an authorization check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI;
using Jalsavan.Sdk;
using Weldalio.DataVisualization.Interface;
using ChartConfigEunm = Weldalio.Sdk.ChartConfigEunm;
using System.Windows.Input;
using System.Threading.Tasks;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Flight.Base;
using Weldalio.CompositeControl.FloatSetting;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 图表设置界面
    /// </summary>
    public partial class ChartSettingControl : UserControl,IDisposable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Applies a color picked on a ColorOnlyButton to one field of ChartShowConfig. The target
        /// is chosen from the button's Tag. Its first comma part must be a ChartConfigEunm member
        /// name. Its second part, if any, is compared as text with the integer value of a
        /// ColorChildType member. A Tag of just "DayCycleCountDown" gives an empty child tag, which
        /// is enough for the two cases that ignore it.
        /// </summary>
        private void SelectColorControl_BrushKeyChanged(object sender, string brushKey)
        {
            ColorOnlyButton button = sender as ColorOnlyButton;
            // A button without a Tag is ignored entirely, so no config field changes and no
            // ExecuteEvent call happens.
            if (button.Tag != null)
            {
                // Any exception in this block is swallowed and leaves ExecuteEvent unraised. One
                // example is a first Tag part that names no ChartConfigEunm member.
                try
                {
                    ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), button.Tag.ToString().Split(',')[0]);
                    // With no comma in the Tag, Split returns one part and the child tag becomes
                    // the empty string, which matches none of the ColorChildType comparisons
                    // below.
                    string childTypeTag = button.Tag.ToString().Split(',').Length > 1 ? button.Tag.ToString().Split(',')[1] : "";

                    switch (configType)
                    {
                        case ChartConfigEunm.DayCycleCountDown:
                            ChartConfigManager.ChartShowConfig.CountDown.BrushKey = brushKey;
                            break;
                        case ChartConfigEunm.LatestPriceLabelSetting:
                            ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.BrushKey = brushKey;
                            break;
                        case ChartConfigEunm.KLineParameter:
                            // The first six child types target the American line, area map and
                            // baseline map, and are tested before the K-line type, so they apply
                            // whatever KLineTypeName is current. Only when the tag matches none of
                            // them does KLineTypeName pick a candle style object. The same tag,
                            // such as DowningFilling, then writes to NormalKLine, AverageKLine,
                            // SolidKLine or TowerKLine depending on the active type.
                            if (childTypeTag == ((int)ColorChildType.KlinecolorLine).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.RisePen = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.KlineBorderFall).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.FallPen = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.AreaShadowColor).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.AreaFillColor = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.TopShadowColor).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineTopFillColor = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.BottomShadowColor).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineBottomFillColor = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.BaselineColor).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselinePen = brushKey;
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.NormalKLine.ToString())
                            {
                                // For the normal candle type the branches cover body fall fill,
                                // rising and falling border, and rising and falling center line.
                                // There is no body rise branch here, so a body rise tag writes
                                // nothing.
                                if(childTypeTag == ((int)ColorChildType.DowningFilling).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BodyFallBrush = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.KLineEmptyBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BorderRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DownBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BorderFallPen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.CenterLine).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.LineRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DroppedCenterLine).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.LineFallPen = brushKey;
                                }
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.AverageKLine.ToString())
                            {
                                // The average candle type also maps RisingMedium to BodyRiseBrush,
                                // besides the five tags shared with the normal type.
                                if(childTypeTag == ((int)ColorChildType.RisingMedium).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BodyRiseBrush = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DowningFilling).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BodyFallBrush = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.KLineEmptyBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BorderRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DownBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BorderFallPen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.CenterLine).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.LineRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DroppedCenterLine).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.LineFallPen = brushKey;
                                }
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.SolidKLine.ToString())
                            {
                                // The solid candle type maps RisingExcel to BodyRiseBrush; the
                                // remaining five tags match the other candle styles.
                                if(childTypeTag == ((int)ColorChildType.RisingExcel).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BodyRiseBrush = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DowningFilling).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BodyFallBrush = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.KLineEmptyBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BorderRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DownBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BorderFallPen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.CenterLine).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.LineRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DroppedCenterLine).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.LineFallPen = brushKey;
                                }
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.Tower.ToString())
                            {
                                // The tower type only takes body fall fill and the two border
                                // pens, so center line tags leave it untouched.
                                if (childTypeTag == ((int)ColorChildType.DowningFilling).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine.BodyFallBrush = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.KLineEmptyBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine.BorderRisePen = brushKey;
                                }
                                else if (childTypeTag == ((int)ColorChildType.DownBorder).ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine.BorderFallPen = brushKey;
                                }
                            }
                            // When no branch matched, nothing is written, yet ExecuteEvent below
                            // still fires for KLineParameter. An example is an area map type
                            // receiving a candle child tag.
                            break;
                        case ChartConfigEunm.BuySellLabelCheckedChanged:
                            // Buy and sell marker colors are told apart only by the child tag; any
                            // other tag writes nothing.
                            if (childTypeTag == ((int)ColorChildType.BuyingMarker).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuyBrushKey = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.SellingMark).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SellBrushKey = brushKey;
                            }
                            break;
                        default:
                            break;
                    }
                    // Raised after the switch for every key that parsed, including keys handled by
                    // default, so listeners are notified even when no field changed.
                    ChartConfigManager.ExecuteEvent(configType);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Uses the same Tag decoding as SelectColorControl_BrushKeyChanged, for buttons that pick
        /// both color and line thickness. Only KLineParameter keys change anything here.
        /// </summary>
        private void ColorAndThicknessControl_BrushKeyChanged(object sender, string brushKey)
        {
            ColorAndThicknessButton button = sender as ColorAndThicknessButton;
            if (button.Tag != null)
            {
                try
                {
                    ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), button.Tag.ToString().Split(',')[0]);
                    string childTypeTag = button.Tag.ToString().Split(',').Length > 1 ? button.Tag.ToString().Split(',')[1] : "";
                    switch (configType)
                    { 
                        case ChartConfigEunm.KLineParameter:
                            // TopShadowLinesColor and BottomShadowLineColor set the baseline map's
                            // upper and lower line pens regardless of KLineTypeName.
                            if (childTypeTag == ((int)ColorChildType.TopShadowLinesColor).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineTopLinePen = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.BottomShadowLineColor).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineBottomLinePen = brushKey;
                            }
                            else if (childTypeTag == ((int)ColorChildType.LineColor).ToString())
                            {
                                // LineColor is shared by the area and linear map types, so
                                // KLineTypeName decides whose LinePen is set; with any other
                                // active type nothing is written.
                                if(ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.AreaMap.ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.LinePen = brushKey;
                                }
                                else if(ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.LinearMap.ToString())
                                {
                                    ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinePen = brushKey;
                                }
                            }
                            break;                       
                        default:
                            break;
                    }
                    ChartConfigManager.ExecuteEvent(configType);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Thickness counterpart of ColorAndThicknessControl_BrushKeyChanged, using the same Tag
        /// keys so one button's color and thickness land on the same config object. For example,
        /// LineColor with AreaMap active sets AreaMap.LineThickness.
        /// </summary>
        private void ColorAndThicknessControl_LineThicknessChanged(ColorAndThicknessButton colorAndThickness, int lineThickness)
        {
            // There is no Tag null check here. A null Tag throws inside the try, the exception is
            // swallowed, and no event is raised.
            try
            {
                ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), colorAndThickness.Tag.ToString().Split(',')[0]);
                string childTypeTag = colorAndThickness.Tag.ToString().Split(',').Length > 1 ? colorAndThickness.Tag.ToString().Split(',')[1] : "";
                switch (configType)
                {
                    case ChartConfigEunm.KLineParameter:
                        if (childTypeTag == ((int)ColorChildType.TopShadowLinesColor).ToString())
                        {
                            ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.TopLineThickness = lineThickness;
                        }
                        else if (childTypeTag == ((int)ColorChildType.BottomShadowLineColor).ToString())
                        {
                            ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BottomLineThickness = lineThickness;
                        }
                        else if (childTypeTag == ((int)ColorChildType.LineColor).ToString())
                        {
                            if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.AreaMap.ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.LineThickness = lineThickness;
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.LinearMap.ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LineThickness = lineThickness;
                            }
                        }
                        break;
                    default:
                        break;
                }
                ChartConfigManager.ExecuteEvent(configType);
            }
            catch
            {

            }
        }

        /// <summary>
        /// The control reports a percentage and the config stores a fraction, so a position of 40
        /// is stored as 0.4.
        /// </summary>
        private void BaselinePositionCtl_TextChanged(double position)
        {
            ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselinePosition = position / 100;
            ChartConfigManager.ExecuteEvent(ChartConfigEunm.KLineParameter);
        }

        /// <summary>
        /// Converts the entered percent to a fraction, so 5 becomes 0.05. It then reports the edit
        /// through BratenorControl and notifies WavesValuePercent listeners.
        /// </summary>
        private void WaveHigeLow_TextChanged(double value)
        {
            ChartConfigManager.ChartShowConfig.WaveHighLow.WavePercent = value / 100;
            // Unlike SendActionWhenIsVisable, this send uses NoneMouse and does not check
            // visibility.
            BratenorControl.SendActionInPage(25030, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.NoneMouse, 
                new string[] { "波段高低价比较范围", "设置数值" });
            ChartConfigManager.ExecuteEvent(ChartConfigEunm.WavesValuePercent);
        }

        /// <summary>
        /// Removes this control's handlers from ChartConfigManager so it stops reacting to config
        /// changes and the manager no longer holds references to it. Each removal names the handler
        /// together with the config key it was paired with.
        /// </summary>
        public void Dispose()
        {
            ChartConfigManager.StopSubscribeChartConfigEvent(this.TimeAverageStatusChanged, ChartConfigEunm.TodayLine);
            ChartConfigManager.StopSubscribeChartConfigEvent(this.KLineTypeChanged, ChartConfigEunm.INDEX_KLINE);
            ChartConfigManager.StopSubscribeChartConfigEvent(this.WarningLineCheckedChanged, ChartConfigEunm.WarningWaveBorderWidth);
            // ConditionLineCheckedChanged is removed once per key: Filter, ResistanceSupport,
            // BasePoint and PowerLine. Dropping one of these lines would leave it attached under
            // that key.
            ChartConfigManager.StopSubscribeChartConfigEvent(this.ConditionLineCheckedChanged, ChartConfigEunm.Filter);
            ChartConfigManager.StopSubscribeChartConfigEvent(this.ConditionLineCheckedChanged, ChartConfigEunm.ResistanceSupport);
            ChartConfigManager.StopSubscribeChartConfigEvent(this.ConditionLineCheckedChanged, ChartConfigEunm.BasePoint);
            ChartConfigManager.StopSubscribeChartConfigEvent(this.ConditionLineCheckedChanged, ChartConfigEunm.PowerLine);
            ChartConfigManager.StopSubscribeChartConfigEvent(this.SetTradeSettingEnable, ChartConfigEunm.RealtimeTransStatusSetting);
            // Unhooks the handler that switches the panel to the axis settings page.
            ChartConfigManager.ShowChartConfigWindowToAxisSetting -= this.ConsoleEvents_ShowChartConfigWindowToAxisSetting;
        }

        /// <summary>
        /// Tests the Visibility property rather than e.NewValue. The control state is reloaded from
        /// config each time the panel is shown, so it reflects changes made while hidden.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                InitControlStatus(false);
            }
        }

        /// <summary>
        /// Selects a settings page by its position in SettingList.
        /// </summary>
        public void SetSelectIndex(int index)
        {
            this.SettingList.SelectedIndex = index;
        }

        /// <summary>
        /// 只有可视时向CBAS发送
        /// </summary>
        /// <param name="action_name">不带参数的Action</param>
        private void SendActionWhenIsVisable(params string[] action_name)
        {
            // Actions are only reported while the control is on screen, so changes applied while
            // it is hidden send nothing.
            if (!this.IsVisible)
            {
                return;
            }
            BratenorControl.SendActionInPage(25030, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, action_name);
        }

        /// <summary>
        /// 显示设置窗口的坐标轴设置界面，不需要发送CBAS
        /// </summary>
        private void ConsoleEvents_ShowChartConfigWindowToAxisSetting()
        {
            // Selecting the YAxisSetting item switches the panel to the axis page.
            YAxisSetting.IsSelected = true;
        }

        /// <summary>
        /// 点击悬浮窗设置按钮
        /// </summary>
        private void FloatButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the float window settings as a modal dialog through its shared instance.
            FloatSettingWindow.GetInstance().ShowDialogWithLayer();
        }

        /// <summary>
        /// K线模式切换提示
        /// </summary>
        private void ShowSettingsTipMessage()
        {
            // The popup is built only while no value is stored under IsShowKlineModeTips. Once the
            // tip has been dismissed, later calls create nothing and attach no visibility handler.
            if (string.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsShowKlineModeTips")))
            {
                StackPanel viewTip = new StackPanel { Orientation = Orientation.Vertical };
                StackPanel viewTip2 = new StackPanel { Orientation = Orientation.Horizontal };
                TextBlock txtTip = new TextBlock() { Text = "点此切换K线模式。“自由移动”为之前" };
                TextBlock txtTip2 = new TextBlock() { Text = "版本模式。更多详情请" };
                TextBlock txtChartSetting = new TextBlock() { Text = "参阅这里" };
                TextBlock txtChartSetting2 = new TextBlock() { Text = "。" };
                // Only the link text is styled, with the Yellow7 brush, small font, hand cursor
                // and underline, and only it takes the click handler.
                TextBlockExtension.SetForegroundKey(txtChartSetting, BrushKeys.Yellow7);
                TextBlockExtension.SetFontSizeKey(txtChartSetting, FontKeys.Small);
                txtChartSetting.Cursor = Cursors.Hand;
                txtChartSetting.TextDecorations = TextDecorations.Underline;
                txtChartSetting.MouseDown += new MouseButtonEventHandler(TxtChartSetting_MouseDown);
                WeldalioIcon close = CreateCloseIcon();

                
                // The layout puts the first sentence alone on top, then a horizontal row with the
                // second sentence, the link, the period and the close icon.
                viewTip.Children.Add(txtTip);
                viewTip2.Children.Add(txtTip2);
                viewTip2.Children.Add(txtChartSetting);
                viewTip2.Children.Add(txtChartSetting2);
                viewTip2.Children.Add(close);
                viewTip.Children.Add(viewTip2);
                // StaysOpen keeps the tip up on outside clicks. It closes only through the close
                // icon, the link, or the combo box hiding. HorizontalOffset shifts it 20 units
                // left of its target.
                _tipSettingPop = new TopMostPopup()
                {
                    Topmost = false,
                    StaysOpen = true,
                    AllowsTransparency = true,
                    PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Slide,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                    HorizontalOffset = -20,
                };
                // The combo box's visibility drives opening and closing of the popup; see
                // CbxKline_IsVisibleChanged.
                cbxKline.IsVisibleChanged += CbxKline_IsVisibleChanged;
                PopupHelper.SetPopupPlacementTarget(this._tipSettingPop, this.Parent);
                var tips = PopUpTipslHelper.GetTipPopupChildTop(viewTip, 300, 20);
                _tipSettingPop.Child = tips;
                // This assignment comes after the helper call and sets cbxKline as the target, so
                // the tip hangs below the combo box.
                _tipSettingPop.PlacementTarget = cbxKline;
                // The popup is built closed; it opens only when cbxKline becomes visible.
                _tipSettingPop.IsOpen = false;
            }
        }

        /// <summary>
        /// Marks the tip as seen and closes it. It then opens the chart settings help address from
        /// HttpManager through Process.Start.
        /// </summary>
        private void TxtChartSetting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any non-empty value suppresses the tip, and both the link and the close icon store
            // the same value.
            FuncGuideConfigManager.instance.SetValue("IsShowKlineModeTips", "Ture");
            if (_tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
            }
            System.Diagnostics.Process.Start(HttpManager.GetReplaceUrl(UrlType.ChartSet));
        }

        /// <summary>
        /// 提示不会彻底删除，下拉框隐藏时关闭，再显示时会重新显示
        /// </summary>
        private void CbxKline_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // There is nothing to show when the popup was never created, which is the case if the
            // tip was dismissed before ShowSettingsTipMessage ran.
            if (_tipSettingPop == null)
            {
                return;
            }
            if (cbxKline.IsVisible)
            {
                // The flag is read again on every show, so a tip dismissed while the combo box is
                // visible stays closed on later shows.
                var isShow = FuncGuideConfigManager.instance.GetValue("IsShowKlineModeTips");
                _tipSettingPop.IsOpen = string.IsNullOrEmpty(isShow);
            }
            else
            {
                _tipSettingPop.IsOpen = false;
            }
        }

        /// <summary>
        /// Builds the small close icon for the tip row. Its left margin of 5 separates it from the
        /// period text.
        /// </summary>
        private WeldalioIcon CreateCloseIcon()
        {
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.CloseBtn")
            {
                SizePattern = IconSizePattern.Height12
            };
            icon.MouseLeftButtonDown += Close_MouseLeftButtonDown;
            icon.Cursor = Cursors.Hand;
            icon.Margin = new Thickness(5, 0, 0, 0);           
            return icon;
        }

        /// <summary>
        /// Stores the same flag and closes the popup like the link handler, but without opening the
        /// help page.
        /// </summary>
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FuncGuideConfigManager.instance.SetValue("IsShowKlineModeTips", "Ture");
            if (_tipSettingPop != null)
            {
                _tipSettingPop.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles the candle buy/sell mark checkbox for the current broker account. Without a main
        /// trade caller or an account, it returns before touching config and leaves the checkbox as
        /// clicked.
        /// </summary>
        private async Task OnCandleBSMarkCheckBoxClick(CheckBox checkBox)
        {
            if (TradeCallerManager.Main == null 
                || TradeCallerManager.Main.BrokerAccount == null) 
                return;

            string accountID = TradeCallerManager.Main.BrokerAccount.AccountID;

            // Turning the switch on requires account analysis authorization. A null result from
            // the agreement window reverts the checkbox, so false is the value stored below.
            if (checkBox.IsChecked.Value)
            {
                if( await AccountAnalyzeAgreementWindow.TryGetAccountAnalyzeAuth(
                    TradeCallerManager.Main.BrokerAccount,
                    Window.GetWindow(this), true) == null)
                {
                    checkBox.IsChecked = false;
                }
            }

            // The switch is stored under the account ID, so each account keeps its own setting.
            // The stored value is read back to choose what to send.
            ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs[accountID] = checkBox.IsChecked.Value;
            if(ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs[accountID])
            {
                // When the switch is on, asks the future helper to go to the analysis app page,
                // then reports the check action.
                ConsoleEvents.InvokeFutureHelper(
                        new FutureHelperCommandArg
                        {
                            CommandType = FutureCommandType.FutureCommandType_NormalGotoPage,
                            MessageType = CommandMessageType.FutureCommandMessageType_AnalyseApp
                        });
                BratenorControl.SendActionInPage(25030, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown,
                    "图表设置", "日K成交点标注", "勾选");
            }
            else
            {
                // Turning the switch off only reports the cancel action.
                BratenorControl.SendActionInPage(25030, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown,
                    "图表设置", "日K成交点标注", "取消");
            }
        }
    }
}
