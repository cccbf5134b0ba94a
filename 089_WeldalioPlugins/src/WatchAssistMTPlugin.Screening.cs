/*
 * Decides whether one pushed watch-assist item passes the user's checked screening criteria, and
 * appends it to a caller-supplied list for each criterion it meets. Screen walks every criterion
 * in every parent group and parses the criterion's Id as an integer. That id picks the comparison.
 * The rise and fall speed checks match items by membership in _riseQuicklyId or _fallQuicklyId,
 * while every other check needs the criterion Id to equal the item ID. Thresholds come from the
 * controls of the first control title, or of the second title for some securities. An exception is
 * logged and reported, and items already appended stay in the list.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using Newtonsoft.Json;
using OxyPlot.Annotations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins;

#region 1.选股助手算法插件

public partial class WatchAssistMTPlugin : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>,
    ISecuritySettable, IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
{
    /// <summary>
    /// item_data_list is only appended to here, never cleared or de-duplicated, so an item that
    /// meets two checked criteria is added twice.
    /// </summary>
    private void Screen(List<WatchAssistItemData> item_data_list, WatchAssistItemData item, WatchAssistItems watchAssistItemes)
    {
        try
        {
            foreach (var itemParent in watchAssistItemes.ItemParent)
            {
                foreach (var specialItem in itemParent.WatchAssistItems)
                {
                    // condition guards every later index into
                    // ControlsTitle[0].WatchAssistSpecialControls[0], which holds a
                    // StartValue/EndValue range; when it is false, the branches that read that
                    // range are skipped.
                    bool condition = specialItem.ControlsTitle.Count > 0 && specialItem.ControlsTitle[0].WatchAssistSpecialControls.Count > 0;
                    var id = -1;
                    // A criterion whose Id is not an integer is skipped entirely, including the
                    // plain Id == ID match further down.
                    if (int.TryParse(specialItem.Id, out id))
                    {
                        // The speed criterion applies to any item listed in _riseQuicklyId,
                        // whatever that item's ID, as long as the criterion is checked.
                        if (specialItem.IsChecked && _riseQuicklyId.Contains(item.ID) && id == 1074269404)//1074269404涨速
                        {
                            // An EndValue of exactly 10.5 leaves the range open above: with
                            // StartValue 3, an item Number of 12 passes.
                            if (condition && specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue == 10.5)
                            {
                                if (specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= item.Number)
                                {
                                    item_data_list.Add(item);
                                }
                            }
                            else if (condition && specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= item.Number && item.Number < specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                            {
                                // Otherwise the range is half-open, StartValue inclusive and
                                // EndValue exclusive: with 3 and 5, Number 4.9 passes but 5 does
                                // not.
                                item_data_list.Add(item);
                            }
                        }
                        else if (specialItem.IsChecked && _fallQuicklyId.Contains(item.ID) && id == 1074269405)//1074269405跌速；
                        {
                            // The fall check mirrors the rise check on negated bounds. With
                            // StartValue 2 and EndValue 4, Number must lie in [-4, -2], so -3
                            // passes. With EndValue 10.5, any Number at or below -2 passes.
                            if (condition && specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue == 10.5)
                            {
                                if (-specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue >= item.Number)
                                {
                                    item_data_list.Add(item);
                                }
                            }
                            else if (condition && -specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue >= item.Number && item.Number >= -specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                            {
                                item_data_list.Add(item);
                            }
                        }
                        else if (specialItem.IsChecked && specialItem.Id == item.ID)
                        {
                            // A checked criterion with no control titles has no threshold, so a
                            // matching item always passes.
                            if (specialItem.ControlsTitle.Count == 0)
                            {
                                item_data_list.Add(item);
                            }
                            else if (condition && specialItem.ControlsTitle[0].WatchAssistControls.Count == 1)
                            {
                                // Reached only when the special range exists and there is exactly
                                // one plain control.
                                if (id == 1074269395) //1074269395涨幅%；
                                {
                                    // All three tests must hold. With Value 1, StartValue 2 and
                                    // EndValue 5, an item with Number 3 and Gains 4 passes, and
                                    // one with Gains 6 fails.
                                    if (item.Number >= specialItem.ControlsTitle[0].WatchAssistControls[0].Value &&
                                        specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue <= item.Gains &&
                                        item.Gains <= specialItem.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }

                                else
                                {
                                    // Other ids with a special range ignore that range and compare
                                    // Number alone against the single control value.
                                    if (item.Number >= specialItem.ControlsTitle[0].WatchAssistControls[0].Value)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                            }
                            else if (specialItem.ControlsTitle.Count > 0 && specialItem.ControlsTitle[0].WatchAssistControls.Count == 1)
                            {
                                // Reached only when one plain control exists but condition is
                                // false, so no special range is read in this branch.
                                var value = specialItem.ControlsTitle[0].WatchAssistControls[0].Value;
                                // These comparisons are strict, so an item equal to the threshold
                                // is left out.
                                if (id == 4132267 || id == 4132268)
                                {
                                    if (item.Number > value)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id >= 4132269 && id <= 4132272)
                                {
                                    // 1077控件Tag: 4132269 4132270 4132271 4132272
                                    if (item.Gains > value)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id == 1074269410 || id == 1074269411)
                                {
                                    //1074控件Id：1074269410 1074269411
                                    if (item.Number > value * 10000)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id == 723865 || id == 723866)
                                {
                                    // The absolute value makes Gains count in either direction:
                                    // with value 2, Gains of -3 and 3 both pass.
                                    if (Math.Abs(item.Gains) > value)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id == 1074269433 || id == 1074269434)
                                {
                                    //1074控件Id：1074269433 1074269434 Vol(量比)
                                    if (Math.Abs(item.Number) >= value * 100000000)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }

                                else
                                {
                                    // Any other id in this branch adds the item without testing a
                                    // threshold.
                                    item_data_list.Add(item);
                                }
                            }
                            else if (specialItem.ControlsTitle.Count > 0 && specialItem.ControlsTitle[0].WatchAssistControls.Count == 2)
                            {
                                // Two plain controls are handled whether or not condition holds; a
                                // first title with zero or more than two plain controls, and a
                                // special range, adds nothing.
                                var values1 = specialItem.ControlsTitle[0].WatchAssistControls[0].Value;
                                var values2 = specialItem.ControlsTitle[0].WatchAssistControls[1].Value;
                                // For securities either SecurityToBlock check accepts, thresholds
                                // come from the second title when one exists, except for ids
                                // 1074269398 and 1074269399, which keep the first title's values.
                                if (Weldalio.Sdk.SecurityToBlock.instance.IsKCBSecurity(item.Security) || Weldalio.Sdk.SecurityToBlock.instance.IsCYBSecurity(item.Security))
                                {
                                    if (specialItem.ControlsTitle.Count > 1)
                                    {
                                        if (id != 1074269398 && id != 1074269399)
                                        {
                                            values1 = specialItem.ControlsTitle[1].WatchAssistControls[0].Value;
                                            values2 = specialItem.ControlsTitle[1].WatchAssistControls[1].Value;
                                        }
                                    }
                                }
                                // Both tests must hold, so Number gives a floor and Gains must
                                // also reach values2.
                                if (id == 1074269393) //1074269393 涨幅
                                {
                                    if (item.Number >= values1 && item.Gains >= values2)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id == 1074269394)//1074269394 跌幅
                                {
                                    // Gains is compared with the negated second value: with
                                    // values2 3, Gains -4 passes and -2 fails.
                                    if (item.Number >= values1 && item.Gains <= -values2)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id == 133999)//控件VolumeVal 成交额
                                {
                                    // Either test alone is enough. With values1 5, Number 600
                                    // passes through the first test (600 / 100 = 6), whatever the
                                    // Price.
                                    if (item.Number / 100 >= values1 || item.Price >= values2 * 10000)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else if (id == 1074269410 || id == 1074269411 || id == 1074269412 || id == 1074269422)
                                {
                                    // For these ids the fields are swapped compared with id
                                    // 133999: Price is divided by 100 and Number is checked
                                    // against values2 scaled by 10000.
                                    if (item.Price / 100 >= values1 || item.Number >= values2 * 10000)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                                else
                                {
                                    // Any other two-control id uses the unscaled Number against
                                    // values1, or Price against values2 × 10000.
                                    if (item.Number >= values1 || item.Price >= values2 * 10000)
                                    {
                                        item_data_list.Add(item);
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
        }
        catch (Exception ex)
        {
            // The failing item's fields and timestamp are written into the log line so the input
            // that threw can be identified; the remaining criteria for this item are not checked.
            var time = WeldalioHelper.ConvertMicroSecondsStampToDateTime(item.TimeStamp);
            var info = $"init 推送缓存数据index：{item.Name} {item.Price} {item.Number}{item.Gains}{time} {item.ID} {ex}";
            Logger.Info(info,true);
            // The same message and exception also go to the APM statistics centre, tagged with the
            // plugin and method names.
            Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo() { WidgetName = nameof(WatchAssistMTPlugin), Business = nameof(Screen), Message = info }, ex);
        }   
    }
}

#endregion
