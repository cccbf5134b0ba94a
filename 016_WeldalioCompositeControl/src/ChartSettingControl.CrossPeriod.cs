/*
 * Fills two percentage spin boxes and seven period-level drop-downs from the shared
 * ChartConfigManager.ChartShowConfig, and writes cross-period toggles back into that config.
 * InitCrossPeriodCheckItems builds a new CrossPeriodItem for each period and carries over any
 * saved checked state, matched by real id. It then refills each level's config list with the same
 * item instances shown in the drop-down. The check and uncheck handlers both go through
 * SetPeriodCrossEnable, which finds the item by display name in the right level list, sets its
 * flag, raises RefreshPeriodCross and sends a page action. Toggles therefore only take effect
 * after InitCrossPeriodCheckItems has filled the config lists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Linq;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// 初始化所有数值输入框
        /// </summary>
        /// <param name="isReset">是否重置</param>
        private void InitAllNumberTextBoxSpin(bool isReset)
        {
            // The config stores the baseline position as a fraction, so a stored 0.35 shows as 35
            // in a box limited to 0 through 100.
            this.InitNumberTextBoxSpin(this.BaselinePositionCtl, ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselinePosition, isReset, 0, 100, this.BaselinePositionCtl_TextChanged);
            // The wave percent uses the same fraction-to-percent display, but its lower bound is
            // 1, so a zero percentage cannot be entered here.
            this.InitNumberTextBoxSpin(this.WaveHighLowCtl, ChartConfigManager.ChartShowConfig.WaveHighLow.WavePercent, isReset, 1, 100, this.WaveHigeLow_TextChanged);
        }

        /// <summary>
        /// 设置数值输入框
        /// </summary>
        /// <param name="numberText">数值输入框</param>
        /// <param name="baselinePosition">百分比</param>
        /// <param name="isReset">是否重置</param>
        private void InitNumberTextBoxSpin(NumberTextBoxSpin numberText, double baselinePosition, bool isReset, int min, int max, Action<double> TextChangedAction)
        {
            // The handler is detached before Text is set below, so the programmatic assignment
            // does not call back into the change handler. Detaching first also keeps repeated
            // initialisation from attaching the same handler more than once.
            numberText.TextBox.TextChangedEventHandler -= TextChangedAction;
            numberText.TextBox.Nullable = false;
            numberText.TextBox.Max = max;
            numberText.TextBox.Min = min;
            // The tooltip shows the same min and max that are applied to the box, so the hint and
            // the enforced limits stay in step.
            numberText.TextBox.ToolTip = string.Format("设置范围：{0}-{1}", min, max);
            numberText.TextBox.Width = numberText.Width - 10;
            // Converts the stored fraction to a percentage string, for example 0.2 becomes "20".
            // The matching change handler receives a double and must scale it back.
            numberText.TextBox.Text = (baselinePosition * 100).ToString();
            // Reattached only after Text is set, so later user edits reach the handler but this
            // initial value does not.
            numberText.TextBox.TextChangedEventHandler += TextChangedAction;
        }

        /// <summary>
        /// 初始化跨周期下拉框的选项数据
        /// </summary>
        private void InitCrossPeriodCheckItems()
        {
            // Sorting by real id gives each drop-down its periods in ascending id order, because
            // items are appended in this order in the loop below. The drop-down collections are
            // cleared just after this, so calling the method again rebuilds them rather than
            // adding duplicates.
            List<Period> periodList = Helpers.GetAllPeiods(true, true).OrderBy(x => x.GetRealId()).ToList();

            //秒级
            this.secondLevelCbb.CustomItemsCollection.Clear();

            //分级
            this.minuteLevelCbb.CustomItemsCollection.Clear();

            //日级
            this.dayLevelCbb.CustomItemsCollection.Clear();

            //周级
            this.weekLevelCbb.CustomItemsCollection.Clear();

            //月级
            this.monthLevelCbb.CustomItemsCollection.Clear();

            //季级
            this.seasonLevelCbb.CustomItemsCollection.Clear();

            //年级
            this.yearLevelCbb.CustomItemsCollection.Clear();

            // Each period goes into at most one drop-down. Seconds are tested first, then minutes,
            // then over-day periods. Over-day periods are sorted by a character in their name, and
            // the first character that matches wins. An over-day period whose name contains none
            // of the five characters is not added to any drop-down and is dropped from the config
            // lists rebuilt below.
            foreach (var period in periodList)
            {
                // New items default to checked, so a period with no saved entry, such as one not
                // seen before, starts enabled for cross-period display.
                CrossPeriodItem item = new CrossPeriodItem() { PeriodId = period.GetRealId(), PeriodName = period.name, IsChecked = true };
                if (period.IsSecond)
                {
                    // Saved state is matched by real id, not by name, so a renamed period keeps
                    // its checked flag. Only IsChecked is copied from the saved entry; the name
                    // always comes from the current period.
                    CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList
                                                                            .Find(x => { return x.PeriodId == period.GetRealId(); });
                    if (crossItem != null)
                    {
                        item.IsChecked = crossItem.IsChecked;
                    }
                    this.secondLevelCbb.CustomItemsCollection.Add(item);
                }
                else if (period.IsMinute)
                {
                    CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList
                                                                            .Find(x => { return x.PeriodId == period.GetRealId(); });
                    if (crossItem != null)
                    {
                        item.IsChecked = crossItem.IsChecked;
                    }
                    this.minuteLevelCbb.CustomItemsCollection.Add(item);
                }
                else if (period.IsOverDay)
                {
                    // From here on the level is chosen by the period's display name, not by a
                    // flag. A name containing "日" goes to the day list even if it also contains a
                    // later character.
                    if (period.name.Contains("日"))
                    {
                        CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList
                                                                            .Find(x => { return x.PeriodId == period.GetRealId(); });
                        if (crossItem != null)
                        {
                            item.IsChecked = crossItem.IsChecked;
                        }
                        this.dayLevelCbb.CustomItemsCollection.Add(item);
                    }
                    else if (period.name.Contains("周"))
                    {
                        CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList
                                                                           .Find(x => { return x.PeriodId == period.GetRealId(); });
                        if (crossItem != null)
                        {
                            item.IsChecked = crossItem.IsChecked;
                        }
                        this.weekLevelCbb.CustomItemsCollection.Add(item);
                    }
                    else if (period.name.Contains("月"))
                    {
                        CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList
                                                                           .Find(x => { return x.PeriodId == period.GetRealId(); });
                        if (crossItem != null)
                        {
                            item.IsChecked = crossItem.IsChecked;
                        }
                        this.monthLevelCbb.CustomItemsCollection.Add(item);
                    }
                    else if (period.name.Contains("季"))
                    {
                        CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList
                                                                           .Find(x => { return x.PeriodId == period.GetRealId(); });
                        if (crossItem != null)
                        {
                            item.IsChecked = crossItem.IsChecked;
                        }
                        this.seasonLevelCbb.CustomItemsCollection.Add(item);
                    }
                    else if (period.name.Contains("年"))
                    {
                        CrossPeriodItem crossItem = ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList
                                                                           .Find(x => { return x.PeriodId == period.GetRealId(); });
                        if (crossItem != null)
                        {
                            item.IsChecked = crossItem.IsChecked;
                        }
                        this.yearLevelCbb.CustomItemsCollection.Add(item);
                    }
                }
            }

            // The saved list is cleared and refilled with the items just shown. Saved entries for
            // periods that no longer exist are dropped, and new periods are added as checked.
            // Because the same instances are held in both places, SetPeriodCrossEnable's changes
            // to these items also apply to the items in the drop-down.
            ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList.Clear();
            // The level-wide checkbox comes straight from the config flag and is separate from the
            // per-period items.
            this.secondLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.SecondLevelPeriods.IsChecked;
            foreach (var item in this.secondLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList.Add(item);
            }

            ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList.Clear();
            // The same clear, set and refill steps as the seconds level, applied to minute
            // periods.
            this.minuteLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.IsChecked;
            foreach (var item in this.minuteLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList.Add(item);
            }

            ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList.Clear();
            this.dayLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.DayLevelPeriods.IsChecked;
            foreach (var item in this.dayLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList.Add(item);
            }

            ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList.Clear();
            this.weekLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.WeekLevelPeriods.IsChecked;
            foreach (var item in this.weekLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList.Add(item);
            }

            ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList.Clear();
            this.monthLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.MonthLevelPeriods.IsChecked;
            foreach (var item in this.monthLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList.Add(item);
            }

            ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList.Clear();
            this.seasonLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.IsChecked;
            foreach (var item in this.seasonLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList.Add(item);
            }

            ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList.Clear();
            // The year level is the last of the seven. After this, each level's config list holds
            // exactly the items in its drop-down.
            this.yearLevelCb.IsChecked = ChartConfigManager.ChartShowConfig.YearLevelPeriods.IsChecked;
            foreach (var item in this.yearLevelCbb.CustomItemsCollection)
            {
                ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList.Add(item);
            }
        }

        /// <summary>
        /// 跨周期控件选中事件
        /// </summary>
        /// <param name="periodLevelName">周期级别名称</param>
        /// <param name="periodName">周期名称</param>
        private void CrossLevelCbb_PeriodCheckedEventHandler(string periodLevelName, string periodName)
        {
            // A thin adapter that passes a check event on as a true flag, so both handlers share
            // one lookup and refresh path.
            this.SetPeriodCrossEnable(periodLevelName, periodName, true);
        }

        /// <summary>
        /// 跨周期控件未选中事件
        /// </summary>
        ///  <param name="periodLevelName">周期级别名称</param>
        ///  <param name="periodName">周期名称</param>
        private void CrossLevelCbb_PeriodUnCheckedEventHandler(string periodLevelName, string periodName)
        {
            // The uncheck counterpart: passes false into the same path.
            this.SetPeriodCrossEnable(periodLevelName, periodName, false);
        }


        /// <summary>
        /// 设置跨周期控件是否选中
        /// </summary>
        /// <param name="periodLevelName">周期级别名称</param>
        /// <param name="periodName">周期名称</param>
        /// <param name="ischecked">是否选中</param>
        private void SetPeriodCrossEnable(string periodLevelName, string periodName, bool ischecked)
        {
            // The level label must match one of these case strings exactly. The season list is
            // matched by the label "季线", while the other levels use labels ending in "级". A label
            // that matches no case changes nothing in the config, but the page action at the end
            // still runs.
            switch (periodLevelName)
            {
                case "秒级":
                    {
                        // The lookup is by display name within the level's list, not by id, and
                        // Find returns the first match, so if two periods in one level share a
                        // name only the first is updated. This only works once
                        // InitCrossPeriodCheckItems has filled the list; on an empty list nothing
                        // is found.
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            // The refresh event is raised only when an item was actually changed,
                            // so a name that matches nothing does not trigger a redraw.
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
                case "分级":
                    {
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
                case "日级":
                    {
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
                case "周级":
                    {
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
                case "月级":
                    {
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
                // Season-level toggles are routed by this label, so the season drop-down must
                // report its level name in the same form for its items to be found.
                case "季线":
                    {
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
                case "年级":
                    {
                        CrossPeriodItem itme = ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList
                                                                        .Find(x => { return x.PeriodName == periodName; });
                        if (itme != null)
                        {
                            itme.IsChecked = ischecked;
                            ChartConfigManager.ExecuteEvent(ChartConfigEunm.RefreshPeriodCross);
                        }
                    }
                    break;
            }

            // Runs on every check or uncheck, whether or not a matching item was found, and after
            // any refresh event raised above.
            BratenorControl.SendActionInPage(25032, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "跨周期范围");
        }
    }
}
