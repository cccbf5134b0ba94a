using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using QuotationBarCommand = Weldalio.CompositeControl.QuotationBarCommand;
using QuotationBarCommandInfo = Weldalio.CompositeControl.QuotationBarCommandInfo;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The period tabs of the chart grid's bar and the period picker under its "more" tab, as in the
    /// older grid (051's Module.Charting.ChartGridWidget). The period tabs are the tags in the bar's
    /// period panel: one per shown period, or, when the bar is too narrow, the one tag holding the
    /// period combo box (AllPeriodTag).
    /// </summary>
    public partial class ChartGridWidget
    {
        /// <summary>The picker's panel: one check box per period, the custom-period button and apply.</summary>
        readonly UserControl PeriodSelector = new UserControl() { BorderThickness = new Thickness(1), Content = new StackPanel() };

        /// <summary>
        /// Whether the shown periods must go into the combo box: the bar is narrower than its tabs (174
        /// for what stands outside them) plus 53 for each shown period still without a tab, less 74.
        /// Before the bar is measured every period gets a tab.
        /// </summary>
        bool is_show_period_combobox(bool re_cal_is_need_show_period_tab)
        {
            if (security_chart_tab_bar.ActualWidth <= 0)
                return false;
            double width = 174;
            var pending = new List<Period>(MultiPageSettingInstance.get_instance().list_show_period);
            if (pending.Count == 0)
                return false;
            foreach (var tag in security_chart_tab_bar.list_tab_control)
            {
                if (tag == null)
                    continue;
                if (!double.IsNaN(tag.ActualWidth))
                    width += tag.ActualWidth;
                if (tag.Tag is QuotationBarCommandInfo info && security_chart_tab_bar.period_panel.Children.Contains(tag))
                    pending.Remove(info.period);
            }
            return security_chart_tab_bar.ActualWidth < width + pending.Count * 53 - 74;
        }

        /// <summary>
        /// The combo box's tag chosen: it becomes the bar's selection and, when the combo is shown (or
        /// is_set_content asks), the candle chart shows the combo's period.
        /// </summary>
        void OnPeriodComboboxClick(bool is_set_content = false)
        {
            if (!IsCurrentPeriodTagSelected || AllPeriodTag == null)
                return;
            AllPeriodTag.IsChecked = true;
            security_chart_tab_bar.SelectedItem = AllPeriodTag;
            if ((is_set_content || MiniPeriodComboBox.IsVisible) && MiniPeriodComboBox.SelectedItem is ComboBoxItem item)
            {
                security_chart_tab_bar.change_show_wigdet(CandleChartGroup);
                if (!(CandleChartGroup is IPeriodSettable period_settable))
                    return;
                (CandleChartGroup as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                period_settable.module_period = (Period)item.Tag;
            }
        }

        /// <summary>
        /// Rebuilds the period tabs from the picker's check boxes (only when bNeedResetTablist asks): a
        /// tab per checked period, or, with show_period_tab, the checked periods in the combo box; the
        /// earlier selection is kept by its name, and the shown periods are saved ("id|name," each; the
        /// day when none is checked).
        /// </summary>
        void update_security_tab_by_list_box(bool is_reset, bool show_period_tab, bool re_cal_is_need_show_period_tab = false)
        {
            if (!bNeedResetTablist)
                return;
            // the check boxes are made from the saved periods first, so a rebuild before the first
            // reset does not save an empty choice over them
            if (is_reset || MultiPageSettingInstance.get_instance().list_check_box.Count == 0)
                reset_period_list_box(PeriodSelector, PeriodDropDownPopup);

            WeldalioTag cur_sel_item = security_chart_tab_bar.SelectedItem;
            string cur_period_key = "";
            if (cur_sel_item != null && cur_sel_item == AllPeriodTag && MiniPeriodComboBox.SelectedItem is ComboBoxItem sel)
                cur_period_key = sel.Content.ToString();
            else if (cur_sel_item?.Tag is QuotationBarCommandInfo sel_info && security_chart_tab_bar.period_panel.Children.Contains(cur_sel_item))
                cur_period_key = sel_info.period.name;

            // the old period tabs leave the bar; the other tabs keep their order
            foreach (UIElement old in security_chart_tab_bar.period_panel.Children)
                security_chart_tab_bar.list_tab_control.Remove(old as WeldalioTag);
            security_chart_tab_bar.period_panel.Children.Clear();

            string last_period = (MiniPeriodComboBox.SelectedItem as ComboBoxItem)?.Content.ToString() ?? "";
            IsCurrentPeriodTagSelected = false;
            MiniPeriodComboBox.Items.Clear();
            if (!is_reset)
                sort_list_check_box();

            var list_show_period = MultiPageSettingInstance.get_instance().list_show_period;
            list_show_period.Clear();
            foreach (var check_box in MultiPageSettingInstance.get_instance().list_check_box)
            {
                if (check_box.IsChecked == true)
                    list_show_period.Add((Period)check_box.Tag);
            }
            if (re_cal_is_need_show_period_tab)
                show_period_tab = is_show_period_combobox(true);

            dic_period_to_tab_index.Clear();
            foreach (var period in Helpers.sort_list_period(Helpers.GetAllPeiods(false)))
            {
                if (!list_show_period.Contains(period))
                    continue;
                if (show_period_tab)
                {
                    var combo_item = new ComboBoxItem() { FontSize = 13, Padding = new Thickness(7, 0, 7, 0), Tag = period, Content = period.name };
                    MiniPeriodComboBox.Items.Add(combo_item);
                    if (last_period == period.name || cur_period_key == period.name)
                        MiniPeriodComboBox.SelectedItem = combo_item;
                }
                else
                {
                    dic_period_to_tab_index[period] = security_chart_tab_bar.AddPeriodButton(period.name, QuotationBarCommand.day, period);
                }
            }

            if (show_period_tab && list_show_period.Count > 0 && AllPeriodTag != null)
            {
                security_chart_tab_bar.period_panel.Children.Add(AllPeriodTag);
                security_chart_tab_bar.list_tab_control.Add(AllPeriodTag);
                if (MiniPeriodComboBox.SelectedItem == null)
                    MiniPeriodComboBox.SelectedIndex = 0;
            }
            IsCurrentPeriodTagSelected = true;

            // the period shown before stays selected, in whichever form it has now
            if (!string.IsNullOrEmpty(cur_period_key))
            {
                var tab = dic_period_to_tab_index.FirstOrDefault(p => p.Key.name == cur_period_key).Value;
                if (tab != null)
                    tab.IsChecked = true;
                else if (show_period_tab && AllPeriodTag != null && MiniPeriodComboBox.SelectedItem != null)
                    AllPeriodTag.IsChecked = true;
            }

            string parament = string.Empty;
            foreach (var period in list_show_period)
                parament += string.Format("{0}|{1},", period.Id(), period.name);
            if (list_show_period.Count == 0)
                parament += string.Format("{0}|{1},", Periods.day.Id(), Periods.day.name);
            personal_center.instance.SetValue("periods/show_period", parament, true);
            bNeedResetTablist = false;
        }

        /// <summary>
        /// Fills the picker: a check box per period (checked when it is among the saved shown
        /// periods), sorted, then the custom-period button, a separator and apply.
        /// </summary>
        void reset_period_list_box(UserControl panel, Popup pop)
        {
            var check_boxes = MultiPageSettingInstance.get_instance().list_check_box;
            check_boxes.Clear();
            var show_periods = Helpers.GetShowPeriods(false);
            foreach (var period in Helpers.GetAllPeiods(false))
            {
                check_boxes.Add(new CheckBox()
                {
                    Content = period.name,
                    Tag = period,
                    Margin = new Thickness(10, 0, 0, 0),
                    BorderThickness = new Thickness(1),
                    IsChecked = show_periods.Any(p => p.name == period.name)
                });
            }
            sort_list_check_box();
            var stack = panel.Content as StackPanel;
            // the buttons are reused: they leave the old stack before it is filled again
            stack.Children.Clear();
            foreach (var check_box in check_boxes)
            {
                var row = new Label() { Content = check_box };
                row.MouseEnter += (sender, e) => row.SetBackgroundKey(BrushKeys.T3);
                row.MouseLeave += (sender, e) => row.Background = Brushes.Transparent;
                stack.Children.Add(row);
            }
            stack.Children.Add(btn_diy);
            stack.Children.Add(new Separator());
            stack.Children.Add(btn_ok);
            panel.Width = pop.Width;
        }

        /// <summary>
        /// Orders the check boxes: the periods of a day or longer (real id 0x4000 and up) first, then
        /// the minute periods, each by id; a repeated id keeps its last box.
        /// </summary>
        void sort_list_check_box()
        {
            var days = new SortedDictionary<int, CheckBox>();
            var minutes = new SortedDictionary<int, CheckBox>();
            var check_boxes = MultiPageSettingInstance.get_instance().list_check_box;
            foreach (var check_box in check_boxes)
            {
                int id = ((Period)check_box.Tag).GetRealId();
                if (id >= 0x4000)
                    days[id] = check_box;
                else
                    minutes[id] = check_box;
            }
            check_boxes.Clear();
            check_boxes.AddRange(days.Values);
            check_boxes.AddRange(minutes.Values);
        }
    }
}
