/*
 * Lists the user's custom periods in a bordered ListBox, each as a CustomPeriodLeftModuleItem,
 * followed by a trailing add entry that is selected after every rebuild. Add, Remove and Replace
 * update both the full period list and CurrentPeriod, flag the nearest CustomPeriodSetCtrol
 * ancestor as changed, and then call Save. Save writes the sorted full list and the shown list to
 * personal_center settings and raises RefreshPeriodPanel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public class CustomPeriodLeftModule : UserControl
    {
        /// <summary>
        /// Every period from Helpers.GetAllPeiods, custom or not. ReSetlistbox reloads it, and Save
        /// writes all of it, not just the custom ones.
        /// </summary>
        public List<Period> periods;
        /// <summary>
        /// Periods added or swapped in through this module; Save appends any of them that are
        /// missing from the shown list.
        /// </summary>
        public List<Period> CurrentPeriod = new List<Period>();

        /// <summary>
        /// Sort order applied to periods in Save.
        /// </summary>
        public Period_list_comparer _compare = new Period_list_comparer(true);
        public ListBox list_box = new ListBox();
        public CustomPeriodLeftModule()
        {
            ReSetlistbox();
            // Overrides the theme key in the list box's own resources, so a selected item keeps
            // the active selection brush when the list loses focus.
            list_box.Resources["ListBoxItem.SelectedInactive.Background"] = Theme.Brushes["ListBoxItem.SelectedActive.Background"];
            Border b = new Border() {BorderThickness=new Thickness(1) };
            b.Child = list_box;
           
            b.SetBorderBrushKey(BrushKeys.L2);
            list_box.SetBackgroundKey(BrushKeys.F2);
            b.Margin = new Thickness(11, 0, 0, 0);
            Content =  b;
        }
        public void ReSetlistbox()
        {
            // Clears every item and replaces the periods field with a fresh load before
            // rebuilding.
            list_box.Items.Clear();
            periods = Helpers.GetAllPeiods(false, true);
            // Only custom periods get a row; built-in ones stay in periods but are not listed
            // here.
            foreach (Period period in periods.Where(item => item.IsCustom).ToList())
            {
                CustomPeriodLeftModuleItem customPeriodLeftModuleItem = CreateSubItem(period);
                ListBoxItem item = new ListBoxItem()
                {
                    Content = customPeriodLeftModuleItem,
                    Height = 30,
                    BorderThickness = new Thickness(0, 0, 0, 1),
                };
                item.SetBorderBrushKey(BrushKeys.L2);
                item.SetBackgroundKey(BrushKeys.F2);
                list_box.Items.Add(item);
            }
            var label = new TextBlock() {Text = "新增周期"};
            ListBoxItem itemlabel = new ListBoxItem()
            {
                Content = label,
                Height = 30,
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(12,0,6,0)
            };
            itemlabel.SetBorderBrushKey(BrushKeys.L2);
            label.SetForegroundKey(BrushKeys.C2);
            
            list_box.Items.Add(itemlabel);
            // Selecting the add entry means no existing period is selected after a rebuild.
            itemlabel.IsSelected = true;
        }
        private CustomPeriodLeftModuleItem CreateSubItem(Period period) { return new CustomPeriodLeftModuleItem(period) {Width = 130}; }

        #region 用户行为
        /// <summary>
        /// The parent is marked as changed and Save still runs even when period is not in the
        /// lists.
        /// </summary>
        public void Remove(Period period)
        {
            var parent = Helpers.GetNearestParentWithType<CustomPeriodSetCtrol>(this);
            if (parent != null)
                parent.isChanged = true;
            periods.Remove(period);
            CurrentPeriod.Remove(period);
            Save();

        }
        public void Add(Period period)
        {
            var parent = Helpers.GetNearestParentWithType<CustomPeriodSetCtrol>(this);
            if (parent != null)
                parent.isChanged = true;
            periods.Add(period);
            CurrentPeriod.Add(period);
            Save();
        }
        /// <summary>
        /// The replacement goes to the end of both lists. Save then re-sorts periods, while
        /// CurrentPeriod keeps insertion order.
        /// </summary>
        public void Replace(Period prePeriod,Period period)
        {
            var parent = Helpers.GetNearestParentWithType<CustomPeriodSetCtrol>(this);
            if (parent != null)
                parent.isChanged = true;
            CurrentPeriod.Remove(prePeriod);
            CurrentPeriod.Add(period);
            
            periods.Remove(prePeriod);
            periods.Add(period);
            Save();
        }
        /// <summary>
        /// Writes two settings strings of the form "Id|name," per period, e.g. "5|name,";
        /// show_period keeps only periods still in periods, so a deleted period also drops out of
        /// the shown list.
        /// </summary>
        /// <summary>Raised after the periods are saved (002's main chart page then rebuilds its period tabs).</summary>
        public event System.Action RefreshPeriodPanel;

        public void Save()
        {

            // The sort is in place, so periods stays in this order after Save returns.
            periods.Sort(_compare);
            string periodsString = string.Empty;
            foreach (Period item in periods)
            {
                periodsString += string.Format("{0}|{1},", item.Id(), item.name);
            }
            personal_center.instance.SetValue("periods/all_period", periodsString, true);
            // Shown periods keep their stored order, and any CurrentPeriod entries missing from it
            // are appended at the end.
            var showPeriods = Helpers.GetShowPeriods(false);
            foreach (Period item in CurrentPeriod)
            {
                // A CurrentPeriod entry already in the shown list is not added a second time.
                if (showPeriods.IndexOf(item) <0)
              showPeriods.Add(item);
            }
            periodsString = string.Empty;
            foreach (Period item in showPeriods)
            {
                if (!periods.Contains(item))
                    continue;
                periodsString += string.Format("{0}|{1},", item.Id(), item.name);
            }
            personal_center.instance.SetValue("periods/show_period", periodsString, true);
            RefreshPeriodPanel?.Invoke();
        }
        #endregion
    }
}
