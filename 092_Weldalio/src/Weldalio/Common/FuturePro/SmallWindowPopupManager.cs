/*
 * Shows one shared popup with a small intraday trend chart, a small candle chart and a period
 * combo box that switches between them, placed to the left of the parent window and level with a
 * data grid row. ShowPopup loads the security into both charts, rebuilds the period list and
 * starts a 200 ms timer that opens the popup. ClosePopup runs when the mouse leaves the parent
 * window or the popup, and starts a 300 ms timer that hides the popup unless the mouse is over it.
 * Both timers raise Elapsed on pool threads, so their work goes through the popup's Dispatcher.
 * ParentWindow is the frame for the row offset and the placement target.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Timer = System.Timers.Timer;

namespace Weldalio.Common.FuturePro
{
    public class SmallWindowPopupManager
    {
       
        private static SmallWindowPopupManager _instance = null;

        private static object lockObj = new object();

        public event Action PopupClosed;

        /// <summary>
        /// Set by the dock context menu's open-status event; while it is true, leaving the popup
        /// does not start the close timer.
        /// </summary>
        private bool popUpStayOpen;

        /// <summary>
        /// System.Timers timers repeat every interval while AutoReset keeps its default of true,
        /// which is why each Elapsed handler stops its own timer first.
        /// </summary>
        Timer timerShowPopup = new Timer() { Interval = 200 };

        Timer timerClosePopup = new Timer() { Interval = 300 };

        Widget miniTrendChartGroup;

        Widget miniFuturesCandleChartGroup;

        Popup mini_trend_pop;

        Window _parentWindow;
        public Window ParentWindow
        {
            get { return _parentWindow; }
            set
            {
                // Assigning the same window again returns here, so its MouseLeave is not hooked
                // twice.
                if (_parentWindow == value) return;

                _parentWindow = value;
                _parentWindow.MouseLeave += OnParentWindowMouseLeave;
            }
        }

        private HashSet<string> defaultFuturesIndicator = new HashSet<string>() {
            IndicatorKeys.CandlePack, IndicatorKeys.CandleVolumePack, IndicatorKeys.CandleMaPack,
            IndicatorKeys.CandleMacdPack, IndicatorKeys.CandleKdjPack, IndicatorKeys.CandleBollPack, IndicatorKeys.CandleBbiPack,
            IndicatorKeys.CandleDkxPack, IndicatorKeys.CandleRsiPack, IndicatorKeys.CandleBiasPack, IndicatorKeys.CandleExpmaPack,
            IndicatorKeys.CandleWrPack, IndicatorKeys.CandleAsiPack, IndicatorKeys.CandleVrPack,
            IndicatorKeys.CandleCciPack, IndicatorKeys.CandleEnePack, IndicatorKeys.CandleDmiPack
        };

        List<Widget> listAllWidget = new List<Widget>();

        ComboBox periodMenu;

        List<Period> _periodList = new List<Period>();

        bool isLoadPeriodCmb;

        double _periodCmbWidth = 60.0;

        /// <summary>
        /// BindEvent runs first, but its timer handlers only touch mini_trend_pop when a timer
        /// fires, and timers start only in ShowPopup or ClosePopup, after InitPopup has built the
        /// popup.
        /// </summary>
        private SmallWindowPopupManager()
        {
            BindEvent();
            InitPopup();
        }

        public static SmallWindowPopupManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test under lockObj stops two threads that both saw null from each
                // building a manager.
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SmallWindowPopupManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 过0.2秒显示弹框
        /// </summary>
        public void ShowPopup(Security security, DataGridRow dataGridRow)
        {
            // A null row returns before anything changes, so the charts, timers and popup stay as
            // they were.
            if (dataGridRow == null) return;

            ((ISecuritySettable)miniFuturesCandleChartGroup).Security = security;

            ((ISecuritySettable)miniTrendChartGroup).Security = security;

            // Rebuilt on each call because the second-based periods offered depend on the
            // security's market.
            ReloadPeriodCmb(security);
            // Stopping both timers restarts the 200 ms delay on every call and cancels a pending
            // close, so moving quickly across rows opens the popup once, for the last row.
            timerShowPopup.Stop();
            timerClosePopup.Stop();

            // Closed now and reopened by the show timer, so it reappears at the new row's offset;
            // when it was open, this also raises PopupClosed through the Closed handler.
            mini_trend_pop.IsOpen = false;

            // The row's top-left corner in the parent window's coordinates; a row 120 px below the
            // window top gives a VerticalOffset of 120, with the popup to the window's left.
            var offsetValue = dataGridRow.TranslatePoint(new Point(0, 0), ParentWindow);

            mini_trend_pop.VerticalOffset = offsetValue.Y;

            mini_trend_pop.PlacementTarget = ParentWindow;
            mini_trend_pop.Placement = PlacementMode.Left;

            double opacity;
            // When the stored text does not parse as a double, the child keeps the opacity it had
            // before.
            if (double.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.Opacity, "true"), out opacity))
            {
                mini_trend_pop.Child.Opacity = opacity;
            }

            timerShowPopup.Start();
        }

        public void ClosePopup()
        {
            //如果没有弹出，并没有启动显示定时器
            if (!IsPopupOpened() && !timerShowPopup.Enabled)
            {
                return;
            }

            // Starting the close timer does not stop a pending show: if ShowPopup ran at 0 ms and
            // ClosePopup at 100 ms, the popup opens at 200 ms and the close check at 400 ms hides
            // it unless the mouse is over it.
            timerClosePopup.Start();
        }

        void HideAllPopups()
        {
            if (mini_trend_pop != null && mini_trend_pop.IsOpen)
            {
                mini_trend_pop.IsOpen = false;
            }
        }

        void PeriodMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ReloadPeriodCmb sets this while it clears and refills the items, so those in-between
            // selection changes do not switch charts.
            if (isLoadPeriodCmb)
            {
                return;
            }

            var period = ((sender as ComboBox).SelectedItem as ComboBoxItem).Tag as Period;

            // Only one chart group is visible at a time; both share a grid cell beneath the combo
            // box.
            if (period == Periods.trend)
            {
                miniTrendChartGroup.Visibility = Visibility.Visible;
                miniFuturesCandleChartGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                miniTrendChartGroup.Visibility = Visibility.Collapsed;
                miniFuturesCandleChartGroup.Visibility = Visibility.Visible;
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).module_period = period;
            }

        }

        private void PeriodMenu_DropDownClosed(object sender, EventArgs e)
        {
            // When the drop-down closes, focus moves to whichever chart the selected period shows.
            var period = ((sender as ComboBox).SelectedItem as ComboBoxItem).Tag as Period;

            if (period == Periods.trend)
            {
                miniTrendChartGroup.Focus();
            }
            else
            {
                miniFuturesCandleChartGroup.Focus();
            }
        }

        #region Initialize/Bind Event

        void BindEvent()
        {
            Jalsavan.Sdk.ConsoleEvents.ScalableDockContextMenuOpenStatus += (e) =>
            {
                popUpStayOpen = e;
            };

   
            // Fires 300 ms after ClosePopup; the popup stays open while the mouse is over it, so
            // moving from the window into the popup keeps it shown.
            timerClosePopup.Elapsed += (sender, e) =>
            {
                mini_trend_pop.Dispatcher.Invoke((Action)(() =>
                {
                    timerClosePopup.Stop();

                    if (mini_trend_pop != null && mini_trend_pop.IsMouseOver)
                    {
                        return;
                    }

                    HideAllPopups();
                }));
            };

            timerShowPopup.Elapsed += (sender, e) =>
            {
                mini_trend_pop.Dispatcher.Invoke((Action)delegate
                {
                    timerShowPopup.Stop();

                    // The popup is not opened while the parent window is inactive; with no
                    // ParentWindow set, it opens anyway.
                    if (ParentWindow != null && !ParentWindow.IsActive)
                    {
                        return;
                    }

                    mini_trend_pop.IsOpen = true;

                });

            };
        }

        void InitPopup()
        {
            // This also creates the combo box, which has to exist before the grid below adds it.
            if (miniTrendChartGroup == null || miniFuturesCandleChartGroup == null)
            {
                initTrendCandleChartGroup();
            }

            if (mini_trend_pop == null)
            {
                mini_trend_pop = new Popup { AllowsTransparency = true
                };

                mini_trend_pop.Width = 400;
                mini_trend_pop.Height = 293;

                var content = new Grid();

                // All three children sit in cell 0,0 and overlap; z-index 100 keeps the combo box
                // above both charts.
                content.AddChild(miniTrendChartGroup, 0, 0);
                content.AddChild(miniFuturesCandleChartGroup, 0, 0);
                content.AddChild(periodMenu, 0, 0);

                Panel.SetZIndex(periodMenu, 100);

                Border border = new Border();
                border.SetBackgroundKey(BrushKeys.F1);
                border.SetBorderBrushKey(BrushKeys.Blue4);
                border.BorderThickness = new Thickness(1);
                border.Child = content;

                mini_trend_pop.Child = border;
                mini_trend_pop.Placement = PlacementMode.Left;

                mini_trend_pop.MouseLeave += OnPopUpMouseLeave;
                // Passes each close on to PopupClosed, including the one ShowPopup causes just
                // before reopening.
                mini_trend_pop.Closed += (sender, e) =>
                {
                    if (PopupClosed != null)
                        PopupClosed();
                };
            }
        }

        void initTrendCandleChartGroup()
        {
            //分时
            if (miniTrendChartGroup == null)
            {
                IChartGroupAgent agent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;
                // The trend group is left visible, matching trend as the period ReloadPeriodCmb
                // falls back to.
                miniTrendChartGroup = agent.MakeChartGroup(ChartFamily.Trend) as Widget;

                miniTrendChartGroup.CastGroup = WidgetGroups.InLayout;

                ((IRefactoryChartGroup)miniTrendChartGroup).IsShowMainChartBtn = false;
                ((IRefactoryChartGroup)miniTrendChartGroup).IsShowIndicatorListBtn = false;
                ((IRefactoryChartGroup)miniTrendChartGroup).IsShowIndicatorSetBtn = false;

                ((IRefactoryChartGroup)miniTrendChartGroup).AllIndicatorKeys = new HashSet<string>() {
                        IndicatorKeys.TrendAndMaPack, IndicatorKeys.VolumePack,IndicatorKeys.FutureQZXVolumePack, IndicatorKeys.MacdPack, IndicatorKeys.KdjPack,IndicatorKeys.RsiPack
                };

                ((IRefactoryChartGroup)miniTrendChartGroup).is_have_cross_line = true;
                ((IRefactoryChartGroup)miniTrendChartGroup).InitializeLayout();
                ((IRefactoryChartGroup)miniTrendChartGroup).ShowIndicatorKeys = new HashSet<string>() { IndicatorKeys.VolumePack };
                ((IChartGroupForMultiChart)miniTrendChartGroup).SetTitleEmptyWidth(_periodCmbWidth, true);
                ((IChartGroupForMultiChart)miniTrendChartGroup).ShowSimpleTrendTitle = true;
                //跟随小窗口设置展示指标
                ((IRefactoryChartGroup)miniTrendChartGroup).IsLoadIndicatorsBySecurity = true;
                ((ITrendChartGroupSettable)miniTrendChartGroup).IsSupportMultipleTrend = false;

                listAllWidget.Add(miniTrendChartGroup);
            }

            //K线
            if (miniFuturesCandleChartGroup == null)
            {
                IChartGroupAgent agent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;
                // The candle group starts collapsed at the sixty-minute period; choosing any
                // non-trend period shows it and replaces module_period.
                miniFuturesCandleChartGroup = agent.MakeChartGroup(ChartFamily.Candle) as Widget;
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).is_have_cross_line = true;

                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).IsTitleIndicatorSettingEnable = false;
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).InitializeLayout();
                miniFuturesCandleChartGroup.CastGroup = WidgetGroups.InLayout;

                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).IsShowMainChartBtn = false;
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).IsShowIndicatorListBtn = false;
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).IsShowIndicatorSetBtn = false;

                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).AllIndicatorKeys = new HashSet<string>() {
                        IndicatorKeys.CandlePack
                };


                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).ShowIndicatorKeys = new HashSet<string>();
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).IsShowIndicatorManage = false;


                ((IChartGroupForMultiChart)miniFuturesCandleChartGroup).SetTitleEmptyWidth(_periodCmbWidth, true);
                ((IChartGroupForMultiChart)miniFuturesCandleChartGroup).ShowSimpleCandleTitle = true;
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).module_period = Periods.sixty_min;

                //跟随小窗口设置展示指标
                ((IRefactoryChartGroup)miniFuturesCandleChartGroup).IsLoadIndicatorsBySecurity = true;

                miniFuturesCandleChartGroup.Visibility = Visibility.Collapsed;

                //组件
                IComponentAgent componentAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;
                List<IChartFunction> functions = new List<IChartFunction>();
                List<ComponentType> componentType = new List<ComponentType>() { ComponentType.FuturesComponentCalculator, ComponentType.SelectRangeMantisLine };
                // InitFunctionByComponentType fills functions for the two listed component types,
                // and RegisterFunctionByComponentType then attaches them to the candle group only.
                componentAgent.InitFunctionByComponentType(ChartFamily.Candle, componentType, ref functions, false, false);
                componentAgent.RegisterFunctionByComponentType(miniFuturesCandleChartGroup as IChartRegisterable, functions);

                listAllWidget.Add(miniFuturesCandleChartGroup);
            }

            if (periodMenu == null)
            {
                InitCombox();
            }
        }

        void OnParentWindowMouseLeave(object sender, MouseEventArgs e)
        {
            ClosePopup();
        }

        void OnPopUpMouseLeave(object sender, MouseEventArgs e)
        {
            //悬浮菜单顺势打开状态禁止关闭
            if (popUpStayOpen)
            {
                return;
            }

            // Moving from the popup back into the parent window keeps it open; the window's own
            // MouseLeave calls ClosePopup later.
            if (ParentWindow != null && ParentWindow.IsMouseOver)
            {
                return;
            }

            ClosePopup();
        }

        #endregion
        public bool IsPopupOpened()
        {
            if (mini_trend_pop != null && mini_trend_pop.IsOpen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the Candle indicator list configured for QuotationLayoutKeys.IndexFuture and, when
        /// it is not empty, restores it on the candle group with the "page" argument.
        /// </summary>
        void OnIndicatorChanged()
        {
            var indicator = GetConfigIndicator(QuotationLayoutKeys.IndexFuture);

            if (indicator != null && indicator.Any())
            {
                if (miniFuturesCandleChartGroup != null)
                {
                    ((IIndicatorManage)miniFuturesCandleChartGroup).ReStoreDefaultIndicators(indicator.ToList(), "page");
                }
            }

        }

        /// <summary>
        /// Returns an empty set when the per-account ini file is missing or lists nothing;
        /// otherwise it reads the Candle entry of the pageName section, falling back to the Default
        /// section.
        /// </summary>
        private HashSet<string> GetConfigIndicator(string pageName)
        {
            HashSet<string> set = new HashSet<string>();

            var accountInfo = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;

            string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + accountInfo + "\\index_setting\\index_show_futures.ini";

            if (System.IO.File.Exists(path))
            {
                var dictionary = Core.Protocols.WeldalioHelper.ParseIniFile(path, Util.ParseIniFlag.NoContainsNote);

                string indicators = ini_file.GetPrivateProfileString(dictionary, pageName, "Candle", string.Empty);

                if (string.IsNullOrEmpty(indicators))
                {//对于默认用户先用default的指标
                    indicators = ini_file.GetPrivateProfileString(dictionary, "Default", "Candle", string.Empty);
                }

                if (!string.IsNullOrEmpty(indicators))
                {
                    // Example: "a, b,,c" becomes "a,b,,c", splits into a, b, an empty item and c,
                    // and yields {a, b, c}; Candle9ZhuanPack is left out, and repeated keys
                    // collapse in the set.
                    indicators = indicators.Replace(" ", "");
                    var listIndicator = indicators.Split(',');

                    foreach (var item in listIndicator)
                    {
                        if (!string.IsNullOrEmpty(item)&&!item.Equals(IndicatorKeys.Candle9ZhuanPack))
                        {
                            set.Add(item);
                        }
                    }
                }


            }


            return set;
        }

        #region  InitCombox

        void InitCombox()
        {
            periodMenu = new ComboBox();

            periodMenu.VerticalAlignment = VerticalAlignment.Top;
            periodMenu.HorizontalAlignment = HorizontalAlignment.Left;

            // The same width both charts receive through SetTitleEmptyWidth, and the height of the
            // chart title bar, so the combo box covers the titles' top-left corner.
            periodMenu.Width = _periodCmbWidth;

            periodMenu.Height = ChartHelpers.TitleBarHeight;
            periodMenu.SetFontSizeKey("FontSize.Smaller");

            periodMenu.VerticalContentAlignment = VerticalAlignment.Center;
            periodMenu.SelectionChanged += PeriodMenu_SelectionChanged;
            periodMenu.DropDownClosed += PeriodMenu_DropDownClosed;

        }

        public void ReloadPeriodCmb(Security security)
        {
            // The flag is raised before Items.Clear so no selection change reaches the charts, and
            // lowered before SetComboBoxPeriod so that last selection does switch the visible
            // chart.
            isLoadPeriodCmb = true;

            LoadPeriods();

            var hasSec = security.Market.IsHasSecondPeriodChinaFutures();

            var oldPeriod = Periods.trend;


            if (periodMenu.SelectedItem != null)
            {
                var period = (periodMenu.SelectedItem as ComboBoxItem).Tag as Period;

                // The previous period is kept only if the new market allows it: a second-based
                // selection followed by a security whose market has no second periods falls back
                // to trend; on the first call nothing is selected, so trend is used.
                if (!period.IsSecond || (hasSec && period.IsSecond))
                {
                    oldPeriod = period;//周期切换允许的状态下，记录原来的周期
                }
            }

            periodMenu.Items.Clear();
            InitComboBoxItem(security);
            isLoadPeriodCmb = false;

            SetComboBoxPeriod(oldPeriod);
        }

        private void SetComboBoxPeriod(Period period)
        {
            // Each item's Tag is compared with ==; when nothing matches, nothing is selected,
            // since the items were just cleared.
            foreach (var obj in periodMenu.Items)
            {
                if ((obj as ComboBoxItem).Tag as Period == period)
                {
                    periodMenu.SelectedItem = obj;
                }
            }

        }

        void LoadPeriods()
        {
            var _tempPeriodList = Helpers.GetAllPeiods(true, true);

            // Tick is removed, and trend is inserted first when the sorted list lacks it.
            _tempPeriodList.Remove(Periods.tick);
            _periodList = Helpers.sort_list_period(_tempPeriodList);

            if (_periodList.IndexOf(Periods.trend) < 0)
            {
                _periodList.Insert(0, Periods.trend);
            }
        }

        void InitComboBoxItem(Security security)
        {
            var beIsHasSecond = security.Market.IsHasSecondPeriodChinaFutures();
            ComboBoxItem item;
            foreach (var p in _periodList)
            {
                // Second-based periods are left out when the security's market has none.
                if (!beIsHasSecond && p.IsSecond)
                {
                    continue;

                }

                // Trend is labelled 分时; every other period shows its ToString text, and no item
                // takes focus or tab stops.
                if (p == Periods.trend)
                {
                    item = new ComboBoxItem()
                    {
                        Tag = p,
                        Content = "分时",
                        Focusable = false,
                        IsTabStop = false
                    };
                    periodMenu.Items.Add(item);
                }
                else
                {
                    item = new ComboBoxItem()
                    {
                        Tag = p,
                        Content = p.ToString(),
                        Focusable = false,
                        IsTabStop = false
                    };
                    periodMenu.Items.Add(item);
                }
            }
        }

        #endregion
    }
}
