/*
 * Builds two context-menu submenus for the chart group: one chooses how percentage change is
 * computed, the other chooses how many price gaps to show or hides them. Each submenu is built
 * only when its chart-family and security conditions hold, and is attached through
 * AddMenuItemToContextMenu. A click on an option writes a lowercase string under a
 * function_set/information key in personal_center and assigns the same string to a widget field,
 * show_rise_type or is_show_cap. Check marks are not set on click. They are recomputed from that
 * field whenever the first option's visibility changes, so the field alone decides which option
 * appears checked.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Rendering;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Adds the submenu choosing whether price change percentage is computed against the prior
        /// settlement or the prior close. It is created only for chart_family.candle; for other families
        /// the passed item is never attached.
        /// </summary>
        private void CreateShowRiseMenu(MenuItem item_show_risetype)
        {
            if (family == chart_family.candle)
            {
                item_show_risetype.Header = "涨跌幅计算方式";
                AddMenuItemToContextMenu(item_show_risetype, false, false, false);

                // Hooked on the shared ContextMenu rather than on this item, so on every opening
                // the submenu is shown or collapsed from is_show_rise_type. The flag can therefore
                // change without rebuilding the menu.
                ContextMenu.IsVisibleChanged += (sender, e) =>
                {
                    if (ContextMenu.IsVisible)
                        item_show_risetype.Visibility = is_show_rise_type ? Visibility.Visible : Visibility.Collapsed;

                };
                var show_presettle_cap = new MenuItem { Header = "以收盘价除以昨日结算价" };
                var show_preclose_cap = new MenuItem { Header = "以收盘价除以昨日收盘价" };

                item_show_risetype.Items.Add(show_presettle_cap);
                item_show_risetype.Items.Add(show_preclose_cap);

                // Only the stored setting and the field change here. The IsChecked marks are
                // refreshed by the visibility handler below the next time the submenu opens.
                show_presettle_cap.Click += (sender, e) =>
                {
                    var setting_value = "pre_settle";
                    // Persists under function_set/information/risetype before updating the field,
                    // so after a click the stored setting and show_rise_type hold the same value.
                    personal_center.instance.SetValue("function_set/information/risetype", setting_value.ToLower(), true);
                    show_rise_type = setting_value;
                };
                show_preclose_cap.Click += (sender, e) =>
                {
                    var setting_value = "pre_close";
                    personal_center.instance.SetValue("function_set/information/risetype", setting_value.ToLower(), true);
                    show_rise_type = setting_value;
                };

                // Attached to the first child only, which becomes visible when the submenu
                // expands. It clears every child's check, then checks the item matching
                // show_rise_type; any other value leaves both unchecked.
                show_presettle_cap.IsVisibleChanged += (sender, e) =>
                {
                    foreach (MenuItem item in item_show_risetype.Items)
                        item.IsChecked = false;
                    if (show_rise_type == "pre_settle")
                        show_presettle_cap.IsChecked = true;
                    else if (show_rise_type == "pre_close")
                        show_preclose_cap.IsChecked = true;

                };
            }


        }

        /// <summary>
        /// Adds the gap-display submenu, with five gap counts plus a hide option. It is built only
        /// for candle charts whose security is not reported as an OTC fund by IsOtcFund. Headers
        /// come from resource keys through set_header_text rather than literal text.
        /// </summary>
        private void CreateShowCapMenu(MenuItem item_show_cap)
        {
            if (family == chart_family.candle && !_security.IsOtcFund())
            {
                item_show_cap.set_header_text("Charting.ShowCap");
                AddMenuItemToContextMenu(item_show_cap, false, false, false);

                // Items start with empty initializers; their headers are set from resource keys
                // just below.
                var show_one_cap = new MenuItem { };
                var show_two_cap = new MenuItem { };
                var show_three_cap = new MenuItem { };
                var show_four_cap = new MenuItem { };
                var show_five_cap = new MenuItem { };
                var show_hide_cap = new MenuItem { };

                show_one_cap.set_header_text("Charting.ShowCap.One");
                show_two_cap.set_header_text("Charting.ShowCap.Two");
                show_three_cap.set_header_text("Charting.ShowCap.Three");
                show_four_cap.set_header_text("Charting.ShowCap.Four");
                show_five_cap.set_header_text("Charting.ShowCap.Five");
                show_hide_cap.set_header_text("Charting.ShowCap.Hide");

                // The order of these Add calls fixes the order the six options appear in the
                // submenu. The visibility handler relies on show_one_cap being the first of them.
                item_show_cap.Items.Add(show_one_cap);
                item_show_cap.Items.Add(show_two_cap);
                item_show_cap.Items.Add(show_three_cap);
                item_show_cap.Items.Add(show_four_cap);
                item_show_cap.Items.Add(show_five_cap);
                item_show_cap.Items.Add(show_hide_cap);

                show_one_cap.Click += (sender, e) =>
                {
                    // The one-gap option stores "true" rather than a named count, and the hide
                    // option stores "false". Only counts two to five use named values such as
                    // "two_cap", and the check-mark mapping below expects exactly these strings.
                    var setting_value = "true";
                    personal_center.instance.SetValue("function_set/information/show_gap", setting_value.ToLower(), true);
                    is_show_cap = setting_value;
                    // Each option reports its click to WeldalioBratenor with its own numeric
                    // action code, the quotation page name, mouse input and the right-button
                    // context. Each code stays paired with its option's label text.
                    WeldalioBratenor.Current.SendActionExactPage(25023, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Right, BratenorBurying.Yes, "显示缺口1", "右键");
                };
                show_two_cap.Click += (sender, e) =>
                {
                    var setting_value = "two_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", setting_value.ToString().ToLower(), true);
                    is_show_cap = setting_value;
                    WeldalioBratenor.Current.SendActionExactPage(24889, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Right, BratenorBurying.Yes, "显示缺口2", "右键");
                };
                show_three_cap.Click += (sender, e) =>
                {
                    var setting_value = "three_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", setting_value.ToString().ToLower(), true);
                    is_show_cap = setting_value;
                    WeldalioBratenor.Current.SendActionExactPage(25027, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Right, BratenorBurying.Yes, "显示缺口3", "右键");
                };
                show_four_cap.Click += (sender, e) =>
                {
                    var setting_value = "four_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", setting_value.ToString().ToLower(), true);
                    is_show_cap = setting_value;
                    WeldalioBratenor.Current.SendActionExactPage(25000, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Right, BratenorBurying.Yes, "显示缺口4", "右键");
                };
                show_five_cap.Click += (sender, e) =>
                {
                    var setting_value = "five_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", setting_value.ToString().ToLower(), true);
                    is_show_cap = setting_value;
                    WeldalioBratenor.Current.SendActionExactPage(24965, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Right, BratenorBurying.Yes, "显示缺口5", "右键");
                };
                // Hiding is stored as the value "false" under the same show_gap key, so it
                // replaces whichever count was selected before.
                show_hide_cap.Click += (sender, e) =>
                {
                    var setting_value = "false";
                    personal_center.instance.SetValue("function_set/information/show_gap", setting_value.ToString().ToLower(), true);
                    is_show_cap = setting_value;
                    WeldalioBratenor.Current.SendActionExactPage(24881, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Right, BratenorBurying.Yes, "隐藏缺口", "右键");
                };
                // Runs when the first option's visibility flips, which happens as the submenu
                // opens or closes. It resets all six checks before setting one.
                show_one_cap.IsVisibleChanged += (sender, e) =>
                {
                    foreach (MenuItem item in item_show_cap.Items)
                        item.IsChecked = false;
                    // Maps the stored string back to its item. For example, is_show_cap
                    // "three_cap" checks only the third item, while an unrecognised value leaves
                    // all six unchecked.
                    if (is_show_cap == "true")
                        show_one_cap.IsChecked = true;
                    else if (is_show_cap == "two_cap")
                        show_two_cap.IsChecked = true;
                    else if (is_show_cap == "three_cap")
                        show_three_cap.IsChecked = true;
                    else if (is_show_cap == "four_cap")
                        show_four_cap.IsChecked = true;
                    else if (is_show_cap == "five_cap")
                        show_five_cap.IsChecked = true;
                    else if (is_show_cap == "false")
                        show_hide_cap.IsChecked = true;
                };
            }
        }
    }
}
