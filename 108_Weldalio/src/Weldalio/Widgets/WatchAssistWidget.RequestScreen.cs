/*
 * Turns the checked entries of a watch-assist selection into request strings and appends them to a
 * caller-supplied list. It walks parent groups, then their items, and skips unchecked ones. An
 * item with no control titles contributes only its Id. Two Ids expand a start/end range into
 * entries from index tables. Every other item is encoded as "Id{controlId[low~high]}", built from
 * its control values.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.WatchAssist;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Weldalio.Widgets
{
    public partial class WatchAssistWidget : Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig, IWatchAssittoRank
    {
        /// <summary>
        /// Appends to dataType in place and returns nothing, so anything already in the list stays
        /// and duplicates are not filtered. Every ControlsTitle and control list is read by index
        /// 0, or 1, without a count check, so those entries must exist for the matching branches.
        /// </summary>
        private void RequestScreen(List<string> dataType, WatchAssistItems watchAssistItemes)
        {
            foreach (var item in watchAssistItemes.ItemParent)
            {
                foreach (var item1 in item.WatchAssistItems)
                {
                    if (item1.IsChecked)
                    {
                        double strMin = 0, strMax = 0;
                        // Testing for an empty list first means the later branches, and the
                        // ControlsTitle[0] read after the loop, only run when at least one title
                        // exists.
                        if (item1.ControlsTitle.Count == 0)
                        {
                            dataType.Add(item1.Id);
                        }
                        else if (item1.Id == "1074269404")
                        {
                            // Start is inclusive and end is exclusive: with start index 2 and end
                            // index 5, entries 2, 3 and 4 are added. If the end index is not
                            // greater than the start index, nothing is added.
                            int startIndex = GetIndex(item1.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue);
                            int endIndex = GetIndex(item1.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue);
                            for (int k = startIndex; k < endIndex; k++)
                            {
                                dataType.Add(_riseQuicklyId[k]);
                            }
                        }
                        else if (item1.Id == "1074269405")
                        {
                            int startIndex = GetIndex(item1.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue);
                            int endIndex = GetIndex(item1.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue);
                            for (int k = startIndex; k < endIndex; k++)
                            {
                                dataType.Add(_fallQuicklyId[k]);
                            }
                        }
                        else
                        {
                            // Both accumulators are reset for each item but carried across its
                            // titles, so a later title builds on the values from earlier ones.
                            strMin = 0;
                            strMax = 0;
                            foreach (var item2 in item1.ControlsTitle)
                            {
                                if (item2.WatchAssistControls[0].Flag == "number")
                                {
                                    // The value is scaled by 100 for "number", by 10000 for
                                    // "price", and otherwise left as is. While strMin is still 0,
                                    // Math.Max clamps a negative value to 0. Once strMin is
                                    // nonzero, the smaller value is kept. For example, "number"
                                    // values 0.5 and then 0.3 give 50 and then min(30, 50) = 30.
                                    strMin = strMin != 0 ? Math.Min(item2.WatchAssistControls[0].Value * 100, strMin) : Math.Max(item2.WatchAssistControls[0].Value * 100, strMin);
                                }
                                else if (item2.WatchAssistControls[0].Flag == "price")
                                {
                                    strMin = strMin != 0 ? Math.Min(item2.WatchAssistControls[0].Value * 10000, strMin) : Math.Max(item2.WatchAssistControls[0].Value * 10000, strMin);
                                }
                                else
                                {
                                    strMin = strMin != 0 ? Math.Min(item2.WatchAssistControls[0].Value, strMin) : Math.Max(item2.WatchAssistControls[0].Value, strMin);
                                }
                                if (item2.WatchAssistControls.Count == 1)
                                {
                                    // The default shape puts strMin before the tilde and a dash
                                    // after it. The Id checks below can replace this string before
                                    // it is added.
                                    var strContent = item1.Id + "{" + $"{item2.WatchAssistControls[0].Id}[{strMin}~-]" + "}";
                                    if (item1.Id == "1074269436")
                                    {
                                        // Here the dash comes first and strMin is negated after
                                        // the tilde, so 30 becomes "[-~-30]".
                                        strContent = item1.Id + "{" + $"{item2.WatchAssistControls[0].Id}[-~{-strMin}]" + "}"; ;
                                    }
                                    else if (item1.Id == "1074269395")
                                    {
                                        // A second condition, joined by "+", copies the first
                                        // title's special control start and end values unchanged.
                                        strContent = item1.Id + "{" + $"{item2.WatchAssistControls[0].Id}[{strMin}~-]" + $"+{item1.ControlsTitle[0].WatchAssistSpecialControls[0].Id}[{item1.ControlsTitle[0].WatchAssistSpecialControls[0].StartValue}~{item1.ControlsTitle[0].WatchAssistSpecialControls[0].EndValue}]" + "}"; ;
                                    }
                                    else if (item1.Id == "1074269433" || item1.Id == "1074269434")
                                    {
                                        // The already scaled strMin is multiplied by 10000 again,
                                        // so a "price" of 1 ends up as 100000000.
                                        strContent = item1.Id + "{" + $"{item2.WatchAssistControls[0].Id}[{strMin * 10000}~-]" + "}"; ;
                                    }
                                    dataType.Add(strContent);
                                }
                                else if (item2.WatchAssistControls.Count == 2)
                                {
                                    if (item2.WatchAssistControls[1].Flag == "number")
                                    {
                                        // This uses the same scaling and min/clamp rule as strMin,
                                        // but applied to the second control.
                                        strMax = strMax != 0 ? Math.Min(item2.WatchAssistControls[1].Value * 100, strMax) : Math.Max(item2.WatchAssistControls[1].Value * 100, strMax);
                                    }
                                    else if (item2.WatchAssistControls[1].Flag == "price")
                                    {
                                        strMax = strMax != 0 ? Math.Min(item2.WatchAssistControls[1].Value * 10000, strMax) : Math.Max(item2.WatchAssistControls[1].Value * 10000, strMax);
                                    }
                                    else
                                    {
                                        strMax = strMax != 0 ? Math.Min(item2.WatchAssistControls[1].Value, strMax) : Math.Max(item2.WatchAssistControls[1].Value, strMax);
                                    }
                                    // Only these two Ids emit a string inside the loop when a
                                    // title has two controls. For any other Id, strMax is only
                                    // accumulated here and is emitted after the loop.
                                    if (item1.Id == "1074269393")
                                    {
                                        var strContent = item1.Id + "{" + $"{item1.ControlsTitle[0].WatchAssistControls[0].Id}[{strMin}~-]" + $"+{item1.ControlsTitle[0].WatchAssistControls[1].Id}[{strMax}~-]" + "}";
                                        dataType.Add(strContent);
                                    }
                                    else if (item1.Id == "1074269394")
                                    {
                                        var strContent = item1.Id + "{" + $"{item1.ControlsTitle[0].WatchAssistControls[0].Id}[{strMin}~-]" + $"+{item1.ControlsTitle[0].WatchAssistControls[1].Id}[-~{-strMax}]" + "}";
                                        dataType.Add(strContent);
                                    }
                                }
                            }
                            // After all titles are processed, the final strMin and strMax are
                            // joined with "|" rather than "+". This happens only when the first
                            // title has exactly two controls, which keeps it from duplicating the
                            // two Ids handled inside the loop.
                            if (item1.ControlsTitle[0].WatchAssistControls.Count == 2 && item1.Id != "1074269393" && item1.Id != "1074269394")
                            {
                                string strContent = item1.Id + "{" + $"{item1.ControlsTitle[0].WatchAssistControls[0].Id}[{strMin}~-]" + $"|{item1.ControlsTitle[0].WatchAssistControls[1].Id}[{strMax}~-]" + "}";
                                dataType.Add(strContent);
                            }
                        }
                    }
                }
            }
        }
    }
}
