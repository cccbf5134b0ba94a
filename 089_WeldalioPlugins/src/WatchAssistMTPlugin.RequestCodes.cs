/*
 * Turns the checked entries of a watch-assist selection tree into filter strings and appends them
 * to the caller's dataType list, visiting each parent group and each child item in order. Items
 * without control titles contribute their Id unchanged. Two special Ids expand a start–end range
 * into entries looked up by index in _riseQuicklyId or _fallQuicklyId, and also record that range
 * in the shared WatchAssistItemData parameter list under its lock. Every other numeric Id is
 * turned into a bracketed threshold expression built from its controls' values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    public partial class WatchAssistMTPlugin
        : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>, ISecuritySettable,
        IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// Appends to dataType rather than replacing it, so entries from earlier calls or other
        /// sources stay in the list, and duplicates are not filtered.
        /// </summary>
        private void RequestScreen(List<string> dataType, WatchAssistItems watchAssistItemes)
        {
            foreach (var item in watchAssistItemes.ItemParent)
            {
                foreach (var x in item.WatchAssistItems)
                {
                    // Unchecked items contribute nothing, and their controls are not read.
                    if (x.IsChecked)
                    {
                        // With no control titles there is no threshold to encode, so the plain Id
                        // is the whole filter string.
                        if (x.ControlsTitle.Count == 0)
                        {
                            var dataTypeStr = x.Id;
                            dataType.Add(dataTypeStr);
                        }
                        else
                        {
                            var watchAssistId = -1;
                            // An Id that is not an integer but has control titles falls through
                            // and adds nothing.
                            if (int.TryParse(x.Id, out watchAssistId))
                            {
                                if (watchAssistId == 1074269404 || watchAssistId == 1074269405)
                                {
                                    // Only the first special control of the first title is read,
                                    // so these two Ids need at least one title with at least one
                                    // special control, otherwise the indexer throws.
                                    var controlSpecial = x.ControlsTitle[0].WatchAssistSpecialControls[0];
                                    // The values are dynamic, so the GetIndex overload and the
                                    // later assignments to Min and Max are resolved at runtime
                                    // from the actual StartValue and EndValue types.
                                    dynamic minValue = controlSpecial.StartValue;
                                    dynamic maxValue = controlSpecial.EndValue;
                                    int minValueIndex = GetIndex(minValue);
                                    int maxValueIndex = GetIndex(maxValue);
                                    // The lookup and the add run under one lock, so code that
                                    // takes the same lock never sees a half-done check-then-add,
                                    // and these paths keep at most one entry per Id, updating it
                                    // in place on later calls.
                                    lock (WatchAssistItemData.LockParam)
                                    {
                                        var watchAssistItemParam = WatchAssistItemData.ListWatchAssistItemParam.FirstOrDefault(p => p.Id == watchAssistId);
                                        if (watchAssistItemParam != null)
                                        {
                                            watchAssistItemParam.Min = minValue;
                                            watchAssistItemParam.Max = maxValue;
                                        }
                                        else
                                        {
                                            WatchAssistItemData.ListWatchAssistItemParam.Add
                                                (
                                                    new WatchAssistItemParam()
                                                    {
                                                        Id = watchAssistId,
                                                        Min = minValue,
                                                        Max = maxValue
                                                    }
                                                );
                                        }
                                    }
                                    // The end index is exclusive: with indexes 2 and 5, entries 2,
                                    // 3 and 4 are added. If the end index is not greater than the
                                    // start, nothing is added.
                                    for (var i = minValueIndex; i < maxValueIndex; i++)
                                    {
                                        // Negative indexes are skipped one by one, so a start of
                                        // -1 with an end of 2 adds only entries 0 and 1.
                                        if (i >= 0)
                                        {
                                            // The first special Id reads from _riseQuicklyId and
                                            // the second from _fallQuicklyId, both with the same
                                            // index.
                                            var dataTypeStr = (watchAssistId == 1074269404 ? _riseQuicklyId[i] : _fallQuicklyId[i]);
                                            dataType.Add(dataTypeStr);
                                        }
                                    }
                                }
                                else
                                {
                                    // Both values build up across all control titles of this item
                                    // and are not reset per title. A value of 0.0 means none has
                                    // been set yet.
                                    double minValue = 0.0;
                                    double maxValue = 0.0;
                                    foreach (var control in x.ControlsTitle)
                                    {
                                        if (control.WatchAssistControls[0].Flag == "number")
                                        {
                                            // While minValue is still 0, Math.Max with 0 takes the
                                            // scaled value, or keeps 0 if that value is negative.
                                            // After that, each title can only lower it. Example:
                                            // values 0.05 then 0.03 with flag "number" give 5 and
                                            // then min(3, 5) = 3.
                                            minValue = (minValue != 0.0) ? Math.Min((control.WatchAssistControls[0].Value * 100), minValue) : Math.Max((control.WatchAssistControls[0].Value * 100), minValue);
                                        }
                                        else if (control.WatchAssistControls[0].Flag == "price")
                                        {
                                            minValue = (minValue != 0.0) ? Math.Min((control.WatchAssistControls[0].Value * 10000), minValue) : Math.Max((control.WatchAssistControls[0].Value * 10000), minValue);
                                        }
                                        else
                                        {
                                            minValue = (minValue != 0.0) ? Math.Min(control.WatchAssistControls[0].Value, minValue) : Math.Max(control.WatchAssistControls[0].Value, minValue);
                                        }

                                        // A title with one control adds its own string at once,
                                        // using the running minimum so far. For example, item Id 7
                                        // with control Id A and minimum 5 gives "7{A[5~-]}".
                                        if (control.WatchAssistControls.Count == 1)
                                        {
                                            var dataTypeStr = x.Id + "{" + string.Format("{0}[{1}~-]", control.WatchAssistControls[0].Id, minValue) + "}";
                                            if (watchAssistId == 1074269436 || watchAssistId == 723866)
                                            {
                                                // These two Ids put the negated minimum as the upper
                                                // bound instead, so a minimum of 5 gives
                                                // "7{A[-~-5]}".
                                                dataTypeStr = x.Id + "{" + string.Format("{0}[-~{1}]", control.WatchAssistControls[0].Id, -minValue) + "}";
                                            }
                                            else if (watchAssistId == 1074269395)
                                            {
                                                // Adds a second clause from the first title's first
                                                // special control, with its raw start and end
                                                // values, joined by "+".
                                                dataTypeStr = x.Id + "{" + string.Format("{0}[{1}~-]", control.WatchAssistControls[0].Id, minValue) + string.Format("+{0}[{1}~{2}]", x.ControlsTitle[0].WatchAssistSpecialControls[0].Id, x.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue, x.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue) + "}";
                                            }
                                            else if (watchAssistId == 1074269433 || watchAssistId == 1074269434)
                                            {
                                                // The minimum is multiplied by 10000 here on top of
                                                // any scaling already done by flag, so a "price"
                                                // value of 0.01 is written as 1000000.
                                                dataTypeStr = x.Id + "{" + string.Format("{0}[{1}~-]", control.WatchAssistControls[0].Id, (minValue * 10000)) + "}";
                                            }
                                            dataType.Add(dataTypeStr);
                                        }
                                        else if (control.WatchAssistControls.Count == 2)
                                        {
                                            if (control.WatchAssistControls[1].Flag == "number")
                                            {
                                                // The same first-set-then-lower rule as for
                                                // minValue, so maxValue ends up as the smallest
                                                // positive scaled second value seen.
                                                maxValue = (maxValue != 0.0) ? Math.Min((control.WatchAssistControls[1].Value * 100), maxValue) : Math.Max((control.WatchAssistControls[1].Value * 100), maxValue);
                                            }
                                            else if (control.WatchAssistControls[1].Flag == "price")
                                            {
                                                maxValue = (maxValue != 0.0) ? Math.Min((control.WatchAssistControls[1].Value * 10000), maxValue) : Math.Max((control.WatchAssistControls[1].Value * 10000), maxValue);
                                            }
                                            else
                                            {
                                                maxValue = (maxValue != 0.0) ? Math.Min(control.WatchAssistControls[1].Value, maxValue) : Math.Max(control.WatchAssistControls[1].Value, maxValue);
                                            }
                                            if (watchAssistId == 1074269393)
                                            {
                                                var dataTypeStr = x.Id + "{" + string.Format("{0}[{1}~-]", x.ControlsTitle[0].WatchAssistControls[0].Id, minValue) + string.Format("+{0}[{1}~-]", x.ControlsTitle[0].WatchAssistControls[1].Id, maxValue) + "}";
                                                dataType.Add(dataTypeStr);
                                            }
                                            else if (watchAssistId == 1074269394)
                                            {
                                                // The second clause uses the negated maximum as an
                                                // upper bound, giving a form like
                                                // "7{A[5~-]+B[-~-8]}".
                                                var dataTypeStr = x.Id + "{" + string.Format("{0}[{1}~-]", x.ControlsTitle[0].WatchAssistControls[0].Id, minValue) + string.Format("+{0}[-~{1}]", x.ControlsTitle[0].WatchAssistControls[1].Id, -maxValue) + "}";
                                                dataType.Add(dataTypeStr);
                                            }
                                        }
                                    }
                                    // After all titles are done, any other Id whose first title
                                    // has two controls adds one combined string joined by "|",
                                    // using the final minimum and maximum. For example, min 3 and
                                    // max 8 give "7{A[3~-]|B[8~-]}".
                                    if (x.ControlsTitle[0].WatchAssistControls.Count == 2 && watchAssistId != 1074269393 && watchAssistId != 1074269394)
                                    {
                                        var dataTypeStr = x.Id + "{" + string.Format("{0}[{1}~-]", x.ControlsTitle[0].WatchAssistControls[0].Id, minValue) + string.Format("|{0}[{1}~-]", x.ControlsTitle[0].WatchAssistControls[1].Id, maxValue) + "}";
                                        dataType.Add(dataTypeStr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
