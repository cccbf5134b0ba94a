/*
 * Displays a caller-supplied list of security code strings as clickable rows. Each row is labelled
 * with its contract name and code, and the search key is highlighted in the label. SetResult
 * rebuilds the rows and selects the first, using MakeResultTextBlock to build each label. A press
 * on a row closes the enclosing Popup and raises CodeSelected with that row's code. The control
 * expects its Parent to be a Popup, because the click handler casts to it.
 */
using Flight.Base;
using Weldalio.Core;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UI = Weldalio.UI;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    public class CodeResults : UserControl
    {
        public ListBox MainListBox;
        /// <summary>
        /// Raised once per row press, with a Code_F built from the code string stored on that row.
        /// </summary>
        public event Action<Code_F> CodeSelected;
        public CodeResults()
        {
            MainListBox = new ListBox
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
            };
            this.SetResourceReference(Control.BackgroundProperty, UI.BrushKeys.F1);
            MainListBox.BorderThickness = new Thickness(1);
            MainListBox.SetResourceReference(Control.BorderBrushProperty, UI.BrushKeys.Blue4);
            Content = MainListBox;

            MainListBox.SelectionChanged += MainListBox_SelectionChanged;

        }

        /// <summary>
        /// Keeps the selected row visible, including the first row that SetResult selects after a
        /// rebuild.
        /// </summary>
        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainListBox.ScrollIntoView(MainListBox.SelectedItem);
        }

        public virtual void SetResult(List<string> codes, string key)
        {
            // Handlers are detached before Clear so the discarded rows no longer point at this
            // control's handler. The cast holds because SetResult only ever adds ListBoxItems.
            foreach (ListBoxItem item in MainListBox.Items)
            {
                item.PreviewMouseDown -= ListItem_MouseDown;
            }
            MainListBox.Items.Clear();
            foreach (var codeStr in codes)
            {
                var security = QuerySupport.ConvertSymbolToSecurity(codeStr);
                // Codes that cannot be converted to a valid security are dropped silently, so
                // there can be fewer rows than entries in codes.
                if (Security.IsGood(security))
                {
                    var contractInfo = QuerySupport.ConvertSecurityToContractInfo(security, ProductClass.NormalFuture);
                    // Two spaces separate the contract name from the code, and this whole string
                    // is what gets searched for the key.
                    var result = $"{contractInfo.ContractName}  {codeStr}";
                    var text = MakeResultTextBlock(result, key);
                    // Tag keeps the raw code string, which ListItem_MouseDown reads back to build
                    // the Code_F.
                    var listItem = new ListBoxItem
                    {
                        Content = text,
                        Tag = codeStr,
                        MaxWidth = 130,
                        Padding = new Thickness(0),
                        Margin = new Thickness(0, 0, 1, 0),
                        HorizontalContentAlignment = HorizontalAlignment.Stretch
                    };

                    // PreviewMouseDown lets the row react before the ListBox processes the press,
                    // and the handler marks the press handled.
                    listItem.PreviewMouseDown += ListItem_MouseDown;
                    MainListBox.Items.Add(listItem);
                }
            }
            // With no valid codes the list stays empty and no selection is made.
            if (MainListBox.Items.Count > 0)
            {
                MainListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Splits codeStr into up to three runs: the text before the key, the key itself in the
        /// highlight brush, and the text after it. The lowercase key is searched first, then the
        /// uppercase key. Other mixed casings are not found, and in that case the plain text is
        /// shown.
        /// </summary>
        protected TextBlock MakeResultTextBlock(string codeStr, string key)
        {
            TextBlock text = new TextBlock();
            text.FontSize = 13;
            text.SetResourceReference(Control.ForegroundProperty, UI.BrushKeys.DataUnchanged);
            int index = codeStr.IndexOf(key.ToLower());
            if (index == -1)
            {
                index = codeStr.IndexOf(key.ToUpper());
            }
            string textBeforeKey = string.Empty;
            string matchedText = string.Empty;
            string textAfterKey = string.Empty;
            // Example: with codeStr "ABC  ab12" and key "AB", "ab" is found first at index 5. That
            // gives before "ABC  ", matched "ab" and after "12", even though "AB" occurs at index
            // 0.
            if (index > 0)
            {
                textBeforeKey = codeStr.Substring(0, index);
            }
            // An empty key is found at index 0, so before and matched stay empty and the whole
            // string ends up in the after run.
            if (index >= 0)
            {
                matchedText = codeStr.Substring(index, key.Length);
                if (index + key.Length < codeStr.Length)
                {
                    int startIndex = index + key.Length;
                    textAfterKey = codeStr.Substring(startIndex, codeStr.Length - startIndex);
                }
                if (!string.IsNullOrEmpty(textBeforeKey))
                {
                    Run run = new Run { Text = textBeforeKey };
                    text.Inlines.Add(run);
                }
                if (!string.IsNullOrEmpty(matchedText))
                {
                    Run run = new Run { Text = matchedText };
                    run.SetResourceReference(Control.ForegroundProperty, UI.BrushKeys.Blue6);
                    text.Inlines.Add(run);
                }
                if (!string.IsNullOrEmpty(textAfterKey))
                {
                    Run run = new Run { Text = textAfterKey };
                    text.Inlines.Add(run);
                }
            }
            else
            {
                text.Text = codeStr;
            }
            return text;
        }

        protected void ListItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only rows built by SetResult carry this handler, so sender is normally a ListBoxItem
            // whose Tag holds a code string.
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                (Parent as System.Windows.Controls.Primitives.Popup).IsOpen = false;
                Code_F code = new Code_F(item.Tag as string);
                CodeSelected?.Invoke(code);
            }
            // The press is marked handled even when sender is not a row, which stops the ListBox
            // from processing it further.
            e.Handled = true;
        }
    }
}
