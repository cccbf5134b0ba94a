/*
 * Shows a drop-down of up to five suggestions for a query being typed into a Run. Setting
 * TalvinorQuery sends the query to a suggestion service and fills five fixed ListBoxItems from the
 * reply, hiding unused slots or the whole board. The owner forwards key presses to HandledKeyDown,
 * where Up and Down move the selection and Return copies the selected text into ReleatedRun. A
 * mouse press on an item copies it as well, asks the nearest SearchControl to add a query item,
 * and hides the board. ReleatedRun is set to null whenever the board is hidden, so the owner must
 * assign it again before items can write into it.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json.Linq;

namespace Module.TorteLio
{
    class ThickingListBoard : UserControl
    {
        /// <summary>
        /// The query is URL-escaped and appended to this prefix; a null query is sent as empty.
        /// </summary>
        private string format = "http://zx.example/i/index/index/app/7/?q=";
        private ListBox list = new ListBox();
        public Run ReleatedRun = new Run();
        private string _TalvinorQuery = string.Empty;
        public ThickingListBoard()
        {
            // Five items are created once and reused. Replies only change their content and
            // visibility, so at most five suggestions appear.
            for (int i = 0; i < 5; i++)
            {
                var item = new ListBoxItem() { Width = 240 };
                item.PreviewMouseDown += item_PreviewMouseDown;
                // A selected item that has lost focus keeps the hover background instead of the
                // default inactive one.
                item.Resources["ListBoxItem.SelectedInactive.Background"] = Theme.ResourceBrush("Item.MouseOver.Background");
                item.SetForegroundKey("Brush.Text");
                list.Items.Add(item);
            }
            this.Padding = new Thickness(3);
            list.SetBackgroundKey("Brush.Control");
            IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue)
                {
                    // After hiding, Return and mouse presses no longer write any text until the
                    // owner sets a new Run.
                    ReleatedRun = null;
                }
            };

            this.Content = list;
        }

        public void HandledKeyDown(
            object o, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Down)
            {
                // Moves down only if the next item exists and is Visible, so hidden slots past the
                // last suggestion are never selected. From index -1, this checks item 0.
                if (list.SelectedIndex < list.Items.Count - 1 && (list.Items[list.SelectedIndex + 1] as ListBoxItem).Visibility == System.Windows.Visibility.Visible)
                    list.SelectedIndex++;
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Stops at the first item; from -1 nothing changes. Both arrow keys are marked
                // handled even when the selection cannot move.
                if (list.SelectedIndex > 0)
                    list.SelectedIndex--;
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Return copies the text but, unlike a mouse press, neither hides the board nor
                // marks the key handled.
                if (ReleatedRun != null)
                {
                    if (list.SelectedItem != null)
                    {
                        var item = list.SelectedItem as ListBoxItem;
                        // Skips a selected item that a shorter reply has hidden.
                        if (item.IsVisible)
                        {
                            ReleatedRun.Text = item.Content as string;
                        }
                    }
                }
            }
        }

        public string TalvinorQuery
        {
            get
            {
                return _TalvinorQuery;
            }
            // Each assignment sends a request; a reply to an older query is dropped, so it cannot
            // overwrite rows filled for a newer one.
            set
            {
                // Stored before sending, so the reply check below compares against the newest
                // value.
                _TalvinorQuery = value;
                http_RequestArgs req = new http_RequestArgs(format + Uri.EscapeDataString(value ?? string.Empty));
                DataService.Current.Provider.SendRequest(req).DoneUI((r, res) =>
                {
                    var query_data = res as http_ReplyData;
                    try
                    {
                        GC_Timer_Instance.GetInstance().AddNewRequest(r);
                        // If "ab" is set while the request for "a" is pending, the reply for "a"
                        // sees "a" != "ab" and leaves the rows untouched.
                        if (value != _TalvinorQuery)
                            return;
                        var json = JObject.Parse(query_data.data);
                        JToken result = json["result"];
                        int i = 0;
                        foreach (JToken j in result.Children())
                        {
                            string result_item = j.ToString();
                            ListBoxItem item = this.list.Items[i] as ListBoxItem;
                            item.Visibility = System.Windows.Visibility.Visible;
                            item.Content = result_item;
                            i++;
                            // After the fifth entry the rest of the reply is ignored, and no slot
                            // is hidden.
                            if (i == 5)
                            {
                                list.SelectedIndex = -1;
                                return;
                            }
                        }
                        // Slots left without a suggestion are hidden, but as Hidden rather than
                        // Collapsed, so they keep their space.
                        for (int j = i; j < 5; j++)
                        {
                            (this.list.Items[j] as ListBoxItem).Visibility = System.Windows.Visibility.Hidden;
                        }
                        list.SelectedIndex = -1;
                        // An empty result list hides the whole board. This method never makes the
                        // board visible again.
                        if (i == 0)
                        {
                            this.Visibility = System.Windows.Visibility.Hidden;
                        }
                        
                    }
                    catch (Exception)
                    {
                        // Any failure, such as a missing "result" key or unparsable data, hides
                        // the board.
                        this.Visibility = System.Windows.Visibility.Hidden;
                    }
                });
            }
        }

        /// <summary>
        /// Writes into ReleatedRun and notifies the nearest SearchControl only when a Run is
        /// attached. It always hides the board and marks the press handled.
        /// </summary>
        void item_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (ReleatedRun != null)
            {
                ReleatedRun.Text = item.Content as string;
                var search = this.get_nearest_parent_with_type<SearchControl>();
                if (search != null)
                {
                    search.AddNewQueryItem();
                }
            }
            this.Visibility = System.Windows.Visibility.Hidden;
            e.Handled = true;
        }
    }
}
