/*
 * Shows a dropdown of up to five text suggestions for a query. StrategryResult is a plain holder
 * that pairs a security list with an update time. ThickingListBoard creates five ListBoxItems once
 * and reuses them, filling them from the JSON "result" array each time IwencaiQuery is set.
 * HandledKeyDown has a key-handler signature: Up and Down move the selection, and Return copies
 * the selected text into ReleatedRun. A mouse press copies the text, asks the nearest
 * SearchControl to add a query item, and collapses the board.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Module;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

namespace Module.TorteLio
{
   public class StrategryResult
    {
        public List<Security> securities { get; set; }
        public DateTime lasted_update_time { get; set; }
    }

   class ThickingListBoard : UserControl
    {
        private ListBox list = new ListBox();
        /// <summary>
        /// The text run that receives the chosen suggestion. It is public and is set to null
        /// whenever the board is hidden.
        /// </summary>
        public Run ReleatedRun = new Run();
        private string format = @"http://zx.10jqka.com.cn/i/index/index/app/7/?q=";
        /// <summary>
        /// The most recent query. Doquery compares against it to discard stale responses.
        /// </summary>
        string _IwencaiQuery = string.Empty;
        public ThickingListBoard()
        {
            // Exactly five items are created, and every fill and collapse loop below hardcodes 5
            // to match.
            for (int i = 0; i < 5; i++)
            {
                ListBoxItem lit = new ListBoxItem()
                {
                    Width = 240
                };
                lit.PreviewMouseDown += ListBoxItem_PreviewMouseDown;
                // Makes a selected item keep the mouse-over brush when the list does not have
                // focus.
                lit.Resources["ListBoxItem.SelectedInactive.Background"] = Theme.ResourceBrush("Item.MouseOver.Background");
                lit.SetForegroundKey(BrushKeys.Text);
                list.Items.Add(lit);
            }

            this.Padding = new Thickness(3);
            list.SetBackgroundKey(BrushKeys.Control);
            this.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                // After a hide, Return and clicks write nothing until the caller assigns
                // ReleatedRun again.
                if ((bool)e.NewValue == false)
                    this.ReleatedRun = null;
            };
            this.Content = list;
        }
        public void HandledKeyDown(object o, KeyEventArgs e)
        {
            if (!IsVisible)//do not handled the key when i am hidden
                return;
            if (e.Key == Key.Down)
            {
                // Items.Count is always 5, so Down can land on a collapsed item. From
                // SelectedIndex -1, Down selects item 0.
                if (list.SelectedIndex < list.Items.Count - 1)
                    list.SelectedIndex += 1;
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (list.SelectedIndex > 0)
                    list.SelectedIndex -= 1;
                e.Handled = true;
            }
            else if (e.Key == Key.Return && this.ReleatedRun != null && list.SelectedItem != null)
            {
                ListBoxItem item = list.SelectedItem as ListBoxItem;
                // Skips items collapsed because the last response had fewer than five results.
                if (item.IsVisible)
                    this.ReleatedRun.Text = item.Content as string;
            }
        }

        /// <summary>
        /// Uses the same fill logic as Doquery, but appends the query as is and has no
        /// stale-response check.
        /// </summary>
        private async Task DoIwencaiQueryHttpRequestAsync()
        {
            string query = await Globals.HttpGetStringAsync(format + _IwencaiQuery);
            try
            {
                JToken wencai_spider = JObject.Parse(query)["result"];
                int index = 0;
                foreach (JToken jt in wencai_spider.Children())
                {
                    string value = jt.ToString();
                    ListBoxItem lit = list.Items[index] as ListBoxItem;
                    lit.Visibility = Visibility.Visible;
                    lit.Content = value;
                    ++index;
                    if (index == 5)
                    {
                        list.SelectedIndex = -1;
                        return;
                    }
                }
                for (int i = index; i < 5; ++i)
                {
                    (list.Items[i] as ListBoxItem).Visibility = Visibility.Collapsed;
                }
                list.SelectedIndex = -1;
                if (index == 0)
                    this.Visibility = Visibility.Collapsed;
            }
            catch (Exception)//no internet 
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
        private async Task Doquery(string url)
        {
            // Captures the query before the await. Example: if "a" is set and then "ab", and the
            // reply for "a" arrives last, requested is "a" and _IwencaiQuery is "ab", so the older
            // reply is dropped.
            string requested = _IwencaiQuery;
            string query = await Globals.HttpGetStringAsync(url);
            if (requested != _IwencaiQuery)
                return;
            try
            {
				// An empty response leaves the previous items unchanged.
				if(string.IsNullOrEmpty(query))
					return;
                JToken wencai_spider = JObject.Parse(query)["result"];
                int index = 0;
                // Fills items in order. With 3 results, items 0 to 2 are shown and 3 to 4 are
                // collapsed by the loop below. With 7 results, the first five are shown and the
                // early return skips the collapse loop.
                foreach (JToken jt in wencai_spider.Children())
                {
                    string value = jt.ToString();
                    ListBoxItem lit = list.Items[index] as ListBoxItem;
                    lit.Visibility = Visibility.Visible;
                    lit.Content = value;
                    ++index;
                    if (index == 5)
                    {
                        list.SelectedIndex = -1;
                        return;
                    }
                }
                for (int i = index; i < 5; ++i)
                {
                    (list.Items[i] as ListBoxItem).Visibility = Visibility.Collapsed;
                }
                // Clears the selection so that the next Down press starts at the first item.
                list.SelectedIndex = -1;
                // Zero results collapse the whole board. Nothing in this method makes the board
                // visible again.
                if (index == 0)
                    this.Visibility = Visibility.Collapsed;
            }
            catch (Exception)//no internet 
            {
                // A parse failure or an unexpected JSON shape also collapses the board.
                this.Visibility = Visibility.Collapsed;
            }
        }
        public string IwencaiQuery
        {
            set
            {
                _IwencaiQuery = value;
                // A null value is stored as null but sent as an empty query.
                string url = format + Uri.EscapeDataString(value ?? string.Empty);
                // Not awaited: the setter returns at once, and the list updates when the response
                // arrives. The value is escaped before it is appended to the address.
                Doquery(url);
            }
            get
            {
                return _IwencaiQuery;
            }
        }
        /// <summary>
        /// Marking the preview event handled stops the matching bubbling mouse-down from reaching
        /// the item, and the board collapses after the text is copied.
        /// </summary>
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (this.ReleatedRun != null)
            {
                this.ReleatedRun.Text = item.Content as string;
                SearchControl sc = Helpers.get_nearest_parent_with_type<SearchControl>(this);
                if (sc != null)
                    sc.AddNewQueryItem();
            }
            this.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }
    }
}
