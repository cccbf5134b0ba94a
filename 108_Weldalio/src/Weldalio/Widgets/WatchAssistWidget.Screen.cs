/*
 * Screens one pushed watch-assist data item against the user's checked filter settings and appends
 * it to a result list when it passes. The method walks every parent group and every watch item in
 * it. For each checked item whose ID matches the data item, or that covers the rapid-rise and
 * rapid-fall ID sets, it compares the item's Number, Gains or Price with the thresholds stored in
 * the item's first control title. Any exception is logged and reported to APM.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Linq;
using Weldalio.Widgets.WatchAssist;
using Weldalio.Sdk.Apm;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public partial class WatchAssistWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig, IWatchAssittoRank
    {

        /// <summary>
        /// Appends item to item_data_list once for every checked watch item whose thresholds it
        /// meets. The loops never stop early, so the list can receive the same item more than once.
        /// The method returns nothing and only mutates the list.
        /// </summary>
        private void Screen(List<WatchAssistItemData> item_data_list, WatchAssistItemData item, WatchAssistItems watchAssistItemes)
        {
            try
            {
                foreach (WatchAssistItemParent parent in watchAssistItemes.ItemParent)
                {
                    foreach (WatchAssistItem watchAssistItem in parent.WatchAssistItems)
                    {
                        // Marks whether the first control title carries a special range control.
                        // Each branch below reads WatchAssistSpecialControls[0] only after this
                        // check.
                        bool _special = watchAssistItem.ControlsTitle.Count > 0 && watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls.Count > 0;
                        // The rise, fall and generic branches form one else-if chain. When the
                        // rise condition holds but the range test fails, nothing is added and the
                        // later branches are not tried.
                        if (watchAssistItem.IsChecked && _riseQuicklyId.Contains(item.ID) && watchAssistItem.Id == "1074269404")
                        {

                            // An EndValue of exactly 10.5 makes the range open above, so only the
                            // lower bound is checked.
                            if (_special && watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue == 10.5)
                            {
                                if (watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= item.Number)
                                {
                                    item_data_list.Add(item);

                                }
                            }
                            else if (_special && watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= item.Number && item.Number < watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                            {
                                item_data_list.Add(item);
                            }

                        }
                        else if (watchAssistItem.IsChecked && _fallQuicklyId.Contains(item.ID) && watchAssistItem.Id == "1074269405")
                        {

                            // Mirrors the rise branch on negative values. Here an EndValue of 10.5
                            // leaves only the upper bound -Start.
                            if (_special && watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue == 10.5)
                            {
                                if (-watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue >= item.Number)
                                {
                                    item_data_list.Add(item);

                                }
                            }
                            else if (_special && -watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue >= item.Number && item.Number >= -watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                            {
                                item_data_list.Add(item);
                            }
                        }

                        else if (watchAssistItem.IsChecked && watchAssistItem.Id == item.ID)
                        {
                            // A checked watch item with no control titles accepts the data item
                            // with no threshold test.
                            if (watchAssistItem.ControlsTitle.Count == 0)
                            {
                                item_data_list.Add(item);

                            }
                            else if ((_special ? true && watchAssistItem.ControlsTitle[0].WatchAssistControls.Count == 1 : false))
                            {
                                //WatchAssistItem.Id = 1074269433该股票主力流入金额、1074269434该股票主力流出金额
                                if (item.ID == "1074269433" || item.ID == "1074269434")
                                {

                                    // The configured Value is scaled by 100000000 before
                                    // comparing. A Value of 1.5 needs Number >= 150000000.
                                    if (item.Number >= watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Value * 100000000)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                //编号1074269395为该股票涨跌额
                                else if (item.ID == "1074269395")
                                {
                                    // Both tests must pass: Number at least Value, and Gains
                                    // inside the special range with both ends inclusive.
                                    if (item.Number >= watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Value && watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= item.Gains && item.Gains <= watchAssistItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else
                                {

                                    // Any other ID with a single control is a plain lower bound on
                                    // Number.
                                    if (item.Number >= watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Value)
                                    {
                                        item_data_list.Add(item);

                                    }
                                }

                            }
                            else if (watchAssistItem.ControlsTitle.Count > 0 && watchAssistItem.ControlsTitle[0].WatchAssistControls.Count == 2)
                            {

                                // These are declared dynamic, so the comparisons below are bound
                                // at runtime against the types of the item's fields.
                                dynamic value = watchAssistItem.ControlsTitle[0].WatchAssistControls[0].Value;
                                dynamic value1 = watchAssistItem.ControlsTitle[0].WatchAssistControls[1].Value;
                                //判断该股票是不是科创板或创业板  是的话按第二列的筛选条件进行筛选
                                if (SecurityToBlock.instance.IsKCBSecurity(item.Security) || SecurityToBlock.instance.IsCYBSecurity(item.Security))
                                {

                                    // The first title's pair is replaced only when a second
                                    // control title exists and the ID is not 1074269398 or
                                    // 1074269399. Otherwise the first title's thresholds stay in
                                    // use.
                                    if (watchAssistItem.ControlsTitle.Count > 1)
                                    {
                                        if (item.ID != "1074269398" && item.ID != "1074269399")
                                        {
                                            value = watchAssistItem.ControlsTitle[1].WatchAssistControls[0].Value;
                                            value1 = watchAssistItem.ControlsTitle[1].WatchAssistControls[1].Value;
                                        }
                                    }

                                }
                                //编号1074269393为该股票主力资金流入占比 
                                if (item.ID == "1074269393")
                                {

                                    // Both conditions must hold: Number at least value and Gains
                                    // at least value1.
                                    if ((item.Number >= value) && (item.Gains >= value1))
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                //编号1074269394为该股票主力资金流出占比
                                else if (item.ID == "1074269394")
                                {
                                    // The second threshold is applied as a negative bound. With
                                    // value1 2, Gains must be -2 or lower.
                                    if ((item.Number >= value) && (item.Gains <= -value1))
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (item.ID == "133999")//编号133999为该股票主力净流入
                                {
                                    // Either condition is enough. Number is divided by 100 first
                                    // and value1 is scaled by 10000, so value1 3 needs Price >=
                                    // 30000.
                                    if ((item.Number / 100d >= value) || (item.Price >= value1 * 10000))
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (item.ID == "1074269410" || item.ID == "1074269411" || item.ID == "1074269412" || item.ID == "1074269422")//编号1074269410为该股票主力流入净额， 1074269411为该股票大单流入净额， 1074269412该股票大单流出净额等
                                {
                                    // The roles of Price and Number are swapped compared with the
                                    // 133999 case. Price is divided by 100, and Number is tested
                                    // against value1 times 10000.
                                    if ((item.Price / 100d >= value) || (item.Number >= value1 * 10000))
                                    {
                                        item_data_list.Add(item);
                                    }
                                }

                                else
                                {
                                    // The default two-control rule passes on either Number at
                                    // least value or Price at least value1 times 10000.
                                    if ((item.Number >= value) || (item.Price >= value1 * 10000))
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception stops screening for this item only. Matches already appended stay
                // in the list, and the error is not rethrown.
                DateTime _time = WeldalioHelper.ConvertMicroSecondsStampToDateTime(item.TimeStamp);
                string log = "init 推送缓存数据index：" + item.Name + " " + item.Price + " " + item.Number + item.Gains + _time + " " + item.ID + " " + ex;
                // The log line records the item's fields and its timestamp, converted from
                // microseconds, so the failing push can be identified.
                Logger.Info(log, true);
                // The same message and exception are also reported to the APM center, tagged with
                // the widget and method names.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(WatchAssistWidget),
                    Business = nameof(Screen),
                    Message = log,
                }, ex);
            }
        }

    }
}
