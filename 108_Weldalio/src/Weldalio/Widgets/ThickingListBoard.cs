/*
 * Shows up to five search suggestions and writes the chosen one into a linked text run. Setting
 * IwencaiQuery escapes the text, records the resulting URL as the latest, and starts a request
 * whose JSON reply fills five fixed list items; replies for an older URL are dropped. The owner
 * forwards key presses to HandledKeyDown for arrow navigation and Tab completion. Clicking an item
 * copies it, asks the enclosing SearchControl to add a query item, and hides the board. Hiding
 * clears ReleatedRun, so the owner must set it again before the next use.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    class ThickingListBoard : System.Windows.Controls.UserControl
    {
        string format = "http://zx.suggest.example/i/index/index/app/7/?q=";
        /// <summary>
        /// Holds exactly the five items made in the constructor; the fill loops index into it up to
        /// 5 and depend on that count.
        /// </summary>
        private System.Windows.Controls.ListBox list = new System.Windows.Controls.ListBox();
        /// <summary>
        /// Receives the picked suggestion; while it is null, both the Tab and click paths leave any
        /// text untouched.
        /// </summary>
        public System.Windows.Documents.Run ReleatedRun = new System.Windows.Documents.Run();
        private string _IwencaiQuery = String.Empty;
        /// <summary>
        /// URL of the most recent request; Doquery compares its own URL against this to discard
        /// replies that arrive late.
        /// </summary>
        private string _latestQueryUrl = null;



        public ThickingListBoard()
        {
            // The items are reused for every reply; only their content and visibility change.
            for (int i = 0; i < 5; i++)
            {
                var listItem = new System.Windows.Controls.ListBoxItem()
                {
                     Width = 240,
                };
                // A preview handler catches the press before the ListBox itself processes it.
                listItem.PreviewMouseDown += btq;
                listItem.SetForegroundKey(BrushKeys.C2);
                list.Items.Add(listItem);
            }

            this.Padding = new System.Windows.Thickness(3);
            list.SetBackgroundKey(BrushKeys.F3);

            // Clearing the run on hide means a later Tab or click writes nothing until the owner
            // assigns a new run.
            IsVisibleChanged += delegate(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                var visible = (bool)e.NewValue;
                if (visible == false)
                {
                    ReleatedRun = null;
                }
            };
            Content = list;

        }

        /// <summary>
        /// Down from no selection (-1) moves to the first item. Up stops at the first item and does
        /// nothing while nothing is selected. Arrow keys are marked handled so the sender does not
        /// also act on them; Tab is left unhandled.
        /// </summary>
        public void HandledKeyDown(object o, System.Windows.Input.KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            if (e.Key == System.Windows.Input.Key.Down)
            {
                if (list.SelectedIndex < list.Items.Count - 1)
                {
                    list.SelectedIndex++;
                }
                e.Handled = true;
                return;
            }
            if (e.Key == System.Windows.Input.Key.Up)
            {
                if (list.SelectedIndex > 0)
                {
                    list.SelectedIndex--;
                }
                e.Handled = true;
                return;
            }
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                if (ReleatedRun != null && list.SelectedItem != null)
                {
                    // Hidden items keep their old content, so the visibility check stops a stale
                    // suggestion from being copied.
                    var item = list.SelectedItem as System.Windows.Controls.ListBoxItem;
                    if (item.IsVisible == true){
                        ReleatedRun.Text = item.Content as String;
                    }

                }
                return;
            }

            

        }
        private async Task DoIwencaiQueryHttpRequestAsync()
        {
            // The request sits outside the try, so only parsing and filling failures below hide
            // the board.
            var responseContent = await Globals.HttpGetStringAsync(format + _IwencaiQuery, false);
            try
            {
                using (var document = JsonDocument.Parse(responseContent))
                {
                    var root = document.RootElement;
                    var result = root.GetProperty("result");
                    var n = 0;
                    // Reads result as an object and uses each property's value, in order, as a
                    // suggestion.
                    foreach (var item in result.EnumerateObject())
                    {
                        var word = item.Value.ToString();
                        var listItem = list.Items[n] as System.Windows.Controls.ListBoxItem;
                        listItem.Visibility = System.Windows.Visibility.Visible;
                        listItem.Content = word;
                        n++;
                        if (n == 5)
                        {
                            list.SelectedIndex = -1;
                            return;
                        }

                    }
                    for (var j = n; j < 5; j++)
                    {
                        var listItem = list.Items[j] as System.Windows.Controls.ListBoxItem;
                        listItem.Visibility = System.Windows.Visibility.Hidden;
                    }
                    list.SelectedIndex = -1;
                    if (n == 0)
                    {
                        Visibility = System.Windows.Visibility.Hidden;
                    }

                }
            }
            catch (Exception)
            {
                Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private async Task Doquery(string url)
        {

            // The check comes after the await because the text may have changed while the reply
            // was pending.
            var responseContent = await Globals.HttpGetStringAsync(url, false);
            if (url != _latestQueryUrl)
            {
                return;
            }
            try
            {
                // An empty reply leaves both the list and the board's visibility as they were.
                if (responseContent == null || string.IsNullOrEmpty(responseContent))
                {
                    return;
                }
                using (var document = JsonDocument.Parse(responseContent))
                {
                    var root = document.RootElement;
                    var result = root.GetProperty("result");
                    var i = 0;
                    // Example: a three-element array fills items 0 to 2, and the loop ends with i
                    // = 3, so items 3 and 4 are hidden. With five or more elements, the method
                    // returns after the fifth and hides nothing.
                    for (; i < result.GetArrayLength(); i++)
                    {
                        var word = result[i].ToString();
                        var listItem = list.Items[i] as System.Windows.Controls.ListBoxItem;
                        listItem.Visibility = System.Windows.Visibility.Visible;
                        listItem.Content = word;
                        if (i + 1 == 5)
                        {
                            list.SelectedIndex = -1;
                            return;
                        }
                        

                    }
                    for (var j = i; j < 5; j++)
                    { 
                        var listItem = list.Items[j] as System.Windows.Controls.ListBoxItem;
                        listItem.Visibility = System.Windows.Visibility.Hidden;
                    }
                    list.SelectedIndex = -1;
                    // A reply with no suggestions at all hides the whole board.
                    if (i == 0)
                    {
                        Visibility = System.Windows.Visibility.Hidden;
                    }

                }
            }
            catch (Exception)
            {
                // A missing result property or a non-array value throws and lands here.
                Visibility = System.Windows.Visibility.Hidden;
            }

        }

        public string IwencaiQuery
        {
            get { return _IwencaiQuery; }
            set {
                _IwencaiQuery = value;
                // Null becomes empty text; escaping keeps spaces or & in the text from altering
                // the query string.
                var url = format + Uri.EscapeDataString(value ?? String.Empty);
                _latestQueryUrl = url;
                // Not awaited: each assignment starts a request, and replies for text that has
                // since changed are dropped.
                Doquery(url);
            }
        }

        private void btq(object sender,System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = sender as System.Windows.Controls.ListBoxItem;
            if (ReleatedRun != null)
            {
                ReleatedRun.Text = item.Content as String;
                // When no SearchControl encloses the board, only the text is set.
                var parent = this.get_nearest_parent_with_type<Weldalio.Widgets.SearchControl>();
                if (parent != null)
                {
                    parent.AddNewQueryItem();
                }
            }
            // Hides even when no run is set, which also clears ReleatedRun through the visibility
            // handler. Marking the event handled keeps the ListBox from also acting on the press.
            Visibility = System.Windows.Visibility.Hidden;
            e.Handled = true;
            return;
        }
    }
}
