/*
 * Search box that queries matching securities from the data center as the user types, filters them
 * through SecurityFilter and lists them in a popup under the text box. Typing triggers
 * OnInputTextChangeed, which fills SearchResult with KeyboardElfItem rows. Enter in the box, Enter
 * in the list and a row click all end in the private CurrentSecurity setter. That setter raises
 * SecurityChanged, closes the popup and refreshes the box text to the security's code plus name.
 * Focus clears the text for typing, and losing focus restores the display text.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace Product.B2B
{
    /// <summary>
    /// 安全过滤搜索框
    /// </summary>
    public partial class SecurityFilterSearcher : UserControl
    {
        /// <summary>
        /// Closes on a click outside it because StaysOpen is false; it sits below InputTB and hosts
        /// SearchResult as its child.
        /// </summary>
        TopMostPopup SearchPopup;
        /// <summary>
        /// Each item is a ListBoxItem whose Content is a KeyboardElfItem; row 0 is the default pick
        /// for Enter in the text box.
        /// </summary>
        ListBox SearchResult;
        TextBox InputTB;
        /// <summary>
        /// Backing value for CurrentSecurity, compared with == before any change is applied.
        /// </summary>
        Security currentSecurity;

        /// <summary>
        /// Predicate applied to every search hit; hits for which it returns false are removed
        /// before display.
        /// </summary>
        public Func<Security, bool> SecurityFilter { get; set; }
        /// <summary>
        /// Raised from the CurrentSecurity setter with the new value, only when it differs from the
        /// old one, before the popup closes and the text refreshes.
        /// </summary>
        public event Action<Security> SecurityChanged;

        /// <summary>
        /// Runs the parameterless constructor first, then stores the filter that FilteredCodeList
        /// applies.
        /// </summary>
        public SecurityFilterSearcher(Func<Security, bool> securityFilter) : this()
        {
            SecurityFilter = securityFilter;
        }

        /// <summary>
        /// Goes through the same setter as a user pick, so it also raises SecurityChanged and
        /// updates the text; passing the current value does nothing.
        /// </summary>
        public void SetNewSecurity(Security security)
        {
            CurrentSecurity = security;
        }

        private Security CurrentSecurity
        {
            set
            {
                // Equal values return early, so picking the same security again raises no event
                // and leaves the popup as it is.
                if (currentSecurity == value)
                    return;
                currentSecurity = value;
                SecurityChanged?.Invoke(value);
                SearchPopup.IsOpen = false;
                // The returned Task is not awaited, so the setter returns before the name lookup
                // finishes and the text updates later.
                UpdateUIOfCurrentSecurity();
            }
            get
            {
                return currentSecurity;
            }
        }

        /// <summary>
        /// Wires InputTB, SearchPopup and SearchResult together; SearchPopup and SearchResult must
        /// already exist when this runs, since their properties are set directly.
        /// </summary>
        private void Init()
        {
            // CharacterCasing.Upper turns typed letters to upper case before they reach
            // TextChanged and the query.
            InputTB = new TextBox
            {
                CharacterCasing = CharacterCasing.Upper,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            };
            InputTB.PreviewKeyDown += OnInputKeyDown;
            InputTB.TextChanged += OnInputTextChangeed;
            InputTB.LostFocus += OnInputLostFocus;
            // Clearing on focus lets the user type a fresh query over the code-and-name display,
            // which LostFocus rebuilds; the TextChanged raised by this clearing sends no query
            // because the text is blank.
            InputTB.GotFocus += (s, e) => InputTB.Text = string.Empty;

            SearchPopup.Placement = PlacementMode.Bottom;
            SearchPopup.StaysOpen = false;
            SearchPopup.Child = SearchResult;
            SearchResult.SetForegroundKey("Brush.C2");
            SearchPopup.PlacementTarget = InputTB;
            // On opening, row 0 is painted red as the default-choice marker; OnInputKeyDown clears
            // it when the user moves into the list.
            SearchPopup.Opened += (sender, e) =>
            {
                if (SearchResult.Items.Count > 0)
                    (SearchResult.Items[0] as ListBoxItem).Background = Brushes.Red;
            };
            SearchResult.SetBorderBrushKey("Brush.L4");
            // Selects row 0 when the list first loads, so Enter inside the list has a SelectedItem
            // to use.
            SearchResult.Loaded += (sender, e) =>
            {
                if (SearchResult.Items.Count > 0)
                    SearchResult.SelectedIndex = 0;
            };
            SearchResult.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                {
                    var obj = SearchResult.SelectedItem;
                    if (obj == null)
                        return;
                    // Relies on every item being a ListBoxItem that holds a KeyboardElfItem, as
                    // built in OnInputTextChangeed; the Security is made from its market_str and
                    // code.
                    var code_item = ((obj as ListBoxItem).Content as KeyboardElfItem).code_item;
                    CurrentSecurity = new Security(code_item.market_str, code_item.code);
                }
            };
            InputTB.PreviewKeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                {
                    // Enter takes row 0 whatever the list's selection is, and only while the list
                    // is showing and has rows.
                    if (SearchResult.IsVisible && SearchResult.Items.Count > 0)
                    {
                        //let the first father listboxitem get the focus, and immitate the OnPeviewKeydown event
                        try
                        {
                            var item = SearchResult.Items[0] as ListBoxItem;
                            if (item != null && item.Content is KeyboardElfItem)
                            {
                                var code_item = (item.Content as KeyboardElfItem).code_item;
                                CurrentSecurity = new Security(code_item.market_str, code_item.code);
                                // Focus moves to the row after the pick; by then the setter has
                                // already closed the popup.
                                item.Focus();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Marked handled even when there are no rows, so the TextBox never processes
                    // the Enter itself.
                    e.Handled = true;
                }
                else if (e.Key == Key.ImeProcessed)
                {
                    //these code handle the case where the ime candidate list pops up which shortcut is not keyboard digital
                    switch (e.ImeProcessedKey)
                    {
                        // With an IME active, e.Key is ImeProcessed and the real key is in
                        // ImeProcessedKey; letters, digits, numpad keys, Back, Enter and Delete
                        // return focus to InputTB.
                        case Key.A:
                        case Key.B:
                        case Key.C:
                        case Key.D:
                        case Key.E:
                        case Key.F:
                        case Key.G:
                        case Key.H:
                        case Key.I:
                        case Key.J:
                        case Key.K:
                        case Key.L:
                        case Key.M:
                        case Key.N:
                        case Key.O:
                        case Key.P:
                        case Key.Q:
                        case Key.R:
                        case Key.S:
                        case Key.T:
                        case Key.U:
                        case Key.V:
                        case Key.W:
                        case Key.X:
                        case Key.Y:
                        case Key.Z:
                        case Key.D0:
                        case Key.D1:
                        case Key.D2:
                        case Key.D3:
                        case Key.D4:
                        case Key.D5:
                        case Key.D6:
                        case Key.D7:
                        case Key.D8:
                        case Key.D9:
                        // The var pattern with a when guard matches any key for which IsNumPad
                        // returns true, taking the place of the explicit NumPad0 to NumPad9 cases
                        // in the switch below.
                        case var expression when (e.ImeProcessedKey.IsNumPad()):
                        case Key.Back:
                        case Key.Enter:
                        case Key.Delete:
                            InputTB.Focus();
                            break;
                    }
                }
                else
                {
                    //if any key is pressed besides the keyboard digital, focus the TextBox
                    switch (e.Key)
                    {
                        // This is the same key set as the IME branch, with the numpad keys listed
                        // one by one; any other key, such as an arrow, leaves focus where it is.
                        case Key.A:
                        case Key.B:
                        case Key.C:
                        case Key.D:
                        case Key.E:
                        case Key.F:
                        case Key.G:
                        case Key.H:
                        case Key.I:
                        case Key.J:
                        case Key.K:
                        case Key.L:
                        case Key.M:
                        case Key.N:
                        case Key.O:
                        case Key.P:
                        case Key.Q:
                        case Key.R:
                        case Key.S:
                        case Key.T:
                        case Key.U:
                        case Key.V:
                        case Key.W:
                        case Key.X:
                        case Key.Y:
                        case Key.Z:
                        case Key.D0:
                        case Key.D1:
                        case Key.D2:
                        case Key.D3:
                        case Key.D4:
                        case Key.D5:
                        case Key.D6:
                        case Key.D7:
                        case Key.D8:
                        case Key.D9:
                        case Key.NumPad0:
                        case Key.NumPad1:
                        case Key.NumPad2:
                        case Key.NumPad3:
                        case Key.NumPad4:
                        case Key.NumPad5:
                        case Key.NumPad6:
                        case Key.NumPad7:
                        case Key.NumPad8:
                        case Key.NumPad9:
                        case Key.Back:
                        case Key.Enter:
                        case Key.Delete:
                            InputTB.Focus();
                            break;
                    }
                }
            };
        }

        /// <summary>
        /// Down in the text box hands keyboard control to the list: the red marker on row 0 is
        /// cleared, the list takes focus, and a synthetic KeyDown for Down is raised on it so the
        /// list moves its selection as if the key had been pressed there.
        /// </summary>
        private void OnInputKeyDown(object sender, KeyEventArgs e)
        {
            if (InputTB.IsFocused && e.Key == Key.Down && SearchResult.Items.Count > 0)
            {
                (SearchResult.Items[0] as ListBoxItem).Background = null;
                SearchResult.Focus();
                KeyEventArgs ke = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                // RoutedEvent must be set before RaiseEvent, which throws when the args carry no
                // routed event.
                ke.RoutedEvent = Keyboard.KeyDownEvent;
                SearchResult.RaiseEvent(ke);
            }
        }

        /// <summary>
        /// Restores the code-and-name display, or empties the box, when the user leaves it without
        /// picking anything.
        /// </summary>
        private async void OnInputLostFocus(object obj, RoutedEventArgs e)
        {
            await UpdateUIOfCurrentSecurity();
        }

        private async void OnInputTextChangeed(object obj, TextChangedEventArgs e)
        {
            // Skips blank text and runs only while the control is visible and InputTB has focus.
            if (!string.IsNullOrWhiteSpace(InputTB.Text) && this.IsVisible && InputTB.IsFocused)
            {
                var inputText = InputTB.Text;
                // The typed text goes through Languages.GetSimplifiedStr before the query; the
                // reply is wrapped in CodeListReplyData, whose data list is later filtered in
                // place.
                var clReplyData = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(inputText), ""));

                // Old results are cleared only after the await; a reply for text that has since
                // changed is dropped so it cannot overwrite the results of a newer one.
                if (InputTB.Text != inputText)
                    return;
                SearchResult.Items.Clear();

                // An empty reply returns after the clear, so no old rows remain and the popup is
                // not opened.
                if (clReplyData.data.Count == 0)
                    return;

                int idx = 0;
                // Rows keep the order of the filtered reply; if the filter removes every hit, the
                // list stays empty but the popup still opens below.
                var filteredSecurites = FilteredCodeList(clReplyData);
                foreach (var code_item in filteredSecurites)
                {
                    var keitem = new KeyboardElfItem
                    {
                        code_item = code_item
                    };
                    // A row click sets the security through the same setter that the keyboard
                    // paths use.
                    keitem.ClickHandler += (Security s) => { CurrentSecurity = s; };
                    var lbi = new ListBoxItem();
                    lbi.Content = keitem;
                    SearchResult.Items.Add(lbi);
                    // Row 0 gets the Brush.T3 background to mark it as the Enter default; for
                    // example, three hits give rows 0 to 2 with only the first highlighted.
                    if (idx == 0)
                        lbi.SetBackgroundKey("Brush.T3");
                    idx++;
                }

                // Opening the popup raises Opened, which repaints row 0 red over the Brush.T3
                // background.
                if (!SearchPopup.IsOpen)
                    SearchPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Removes entries in place from reply.data and returns that same list, so the reply object
        /// itself changes; each entry is tested as new Security(market_str, code).
        /// </summary>
        private List<CodeListItem> FilteredCodeList(CodeListReplyData reply)
        {
            //过滤安全
            reply.data.RemoveAll(s => !SecurityFilter(new Security(s.market_str, s.code)));
            return reply.data;
        }

        /// <summary>
        /// Shows the current security's code and name in the box; a null or bad security empties
        /// the box instead.
        /// </summary>
        private async Task UpdateUIOfCurrentSecurity()
        {
            if (Security.IsNullOrBad(CurrentSecurity))
            {
                InputTB.Text = string.Empty;
                return;
            }
            // Requests only the security_name field, and only for the current security.
            var responses = await NewProtocol.DataCenter.RequestRealtimeV2(CurrentSecurity, new QuoteField[] { QuoteFields.security_name }, "");
            var reply = new RealtimeReplyData(responses, null);
            // Reset runs only after RealtimeReplyData has been built from the responses.
            responses.Reset();
            string display;
            // If there is no name for this security the box shows just the code; with code 600000
            // and name X it shows 600000 X.
            if (reply.data != null && reply.data.Any() && reply.data.ContainsKey(CurrentSecurity))
                display = CurrentSecurity.Code + " " + reply.data[CurrentSecurity][QuoteFields.security_name].ValueAsString();
            else
                display = CurrentSecurity.Code;

            //show Hongkong security name by simplified or traditional Chinese
            InputTB.Text = display.GetCurrentLanguageText();
        }
    }
}
