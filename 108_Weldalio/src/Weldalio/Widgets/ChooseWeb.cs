/*
 * Builds a list of news entries for one chart time and shows the chosen entry either in an
 * embedded browser, when it has a url, or in a summary panel when it does not. CreateItem adds one
 * list entry per item of a time info, colours it, and preselects the entry whose time and title
 * match the given series point. selection_changed then recolours the old and new selection and
 * swaps which of the two panes is visible, using the same url test. CefDisposed releases the
 * browser and clears the field, so a second call does nothing.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using CefSharp;
using CefSharp.WinForms;

namespace Weldalio.Widgets
{
    public partial class ChooseWeb : UserControl
    {
        /// <summary>
        /// Margin given to every list entry created in CreateItem.
        /// </summary>
        private Thickness default_item_margin;
        private Thickness default_border_thickness;
        private SummaryInfoShowCtrl Summary_info;
        /// <summary>
        /// Browser pane for entries with a non-empty url; set to null once CefDisposed has released
        /// it.
        /// </summary>
        private CefWinformBrowser modifySchemeCefWinform;
        private ListBox list_box;

        /// <summary>
        /// Assigned by chart_func_canvas when it opens this control, from its own security value.
        /// </summary>
        public Security code;

        private void CreateItem(kxyd_series_point point, kxyd_time_info info)
        {
            foreach (kxyd_item_info item_info in info.items)
            {
                ChooseWebItem chooseWebItem = new ChooseWebItem(info.time, item_info.titile, item_info.url, item_info.Summary) { Height = 60, Width = 249 };
                ListBoxItem listBoxItem = new ListBoxItem() { Content = chooseWebItem, Margin = default_item_margin, BorderThickness = default_border_thickness, Width = 251 };
                // The entry joins the list before it can be selected: SelectedItem ignores an item
                // the list does not hold.
                list_box.Items.Add(listBoxItem);
                // An entry is preselected only when both its time and its title equal the point's;
                // if several items match, each is selected in turn and the last one stays
                // selected.
                if (info.time == point.date_time && item_info.titile == point.titile)
                {
                    // A null or empty url falls back to showing the title and summary text instead
                    // of the browser.
                    if (!string.IsNullOrEmpty((listBoxItem.Content as ChooseWebItem).url))
                    {
                        this.modifySchemeCefWinform.Url = (listBoxItem.Content as ChooseWebItem).url;
                        modifySchemeCefWinform.Visibility = Visibility.Visible;
                        Summary_info.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        Summary_info.TitleLabel.Text = (listBoxItem.Content as ChooseWebItem).Title;
                        Summary_info.SummaryLabel.Text = (listBoxItem.Content as ChooseWebItem).Summary;
                        Summary_info.Visibility = Visibility.Visible;
                        modifySchemeCefWinform.Visibility = Visibility.Hidden;
                    }
                    // A preselected entry gets the T2 background, while a selection made later
                    // through selection_changed gets T3.
                    listBoxItem.SetResourceReference(Control.BackgroundProperty, BrushKeys.T2);
                    listBoxItem.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L3);
                    list_box.SelectedItem = listBoxItem;
                }
                else
                {
                    // Unselected entries use the F3/L2 pair, the same pair selection_changed
                    // restores on deselection.
                    listBoxItem.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
                    listBoxItem.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L2);
                }
            }
        }

        /// <summary>
        /// Recolours the deselected entry back to F3/L2, gives the new selection T3/L3, then shows
        /// its url in the browser or its title and summary in the panel, as CreateItem does.
        /// </summary>
        public void selection_changed(object obj, SelectionChangedEventArgs e)
        {
            // Only RemovedItems[0] is restored; any further removed items keep their colours.
            if (e.RemovedItems.Count > 0)
            {
                var p = e.RemovedItems[0] as ListBoxItem;
                p.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
                p.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L2);
            }
            var selecteditem = list_box.SelectedItem;
            // The type test also skips a null selection, so clearing the selection only recolours
            // the removed entry.
            if (selecteditem is ListBoxItem)
            {
                var listBoxItem = selecteditem as ListBoxItem;
                listBoxItem.SetResourceReference(Control.BackgroundProperty, BrushKeys.T3);
                listBoxItem.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L3);
                if (!string.IsNullOrEmpty((listBoxItem.Content as ChooseWebItem).url))
                {
                    this.modifySchemeCefWinform.Url = (listBoxItem.Content as ChooseWebItem).url;
                    modifySchemeCefWinform.Visibility = Visibility.Visible;
                    Summary_info.Visibility = Visibility.Hidden;
                }
                else
                {
                    Summary_info.TitleLabel.Text = (listBoxItem.Content as ChooseWebItem).Title;
                    Summary_info.SummaryLabel.Text = (listBoxItem.Content as ChooseWebItem).Summary;
                    Summary_info.Visibility = Visibility.Visible;
                    modifySchemeCefWinform.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Called from the Closed handler of the window that chart_func_canvas opens around this
        /// control.
        /// </summary>
        public void CefDisposed()
        {
            if (modifySchemeCefWinform != null)
            {
                this.modifySchemeCefWinform.CefDisposed();
                this.modifySchemeCefWinform = null;
            }
        }
    }
}
