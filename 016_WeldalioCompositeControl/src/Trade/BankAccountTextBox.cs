/*
 * Shows a read-only text box with a toggle button beside it that opens a popup list of bank
 * accounts. MakeUserMenu rebuilds the list from BankAccountItem entries. It makes the first entry
 * current, shows it masked in the text box, and returns the popup anchored below the control.
 * Pressing a list item closes the popup, and DoChanged stores that item's account in current_bank
 * and rewrites the text. Until MakeUserMenu has run, the popup has no child, so the toggle opens
 * an empty popup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.UI.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl.Trade
{
    /// <summary>
    /// One selectable account. bankCardId must hold at least four characters, because the display
    /// text takes its last four.
    /// </summary>
    public class BankAccountItem
    {
        public string bankId;
        public string bankName;
        public string bankCardId;
        public string BankBranchID;
        public string IdentifiedCardNo;
    }

    public class BankAccountTextBox : UserControl
    {

        #region 控件
        public TextBox TextBox = new TextBox() { IsReadOnly = true, HorizontalAlignment = HorizontalAlignment.Stretch };
        private CuteToggleButton button = new CuteToggleButton() { Width = 16, Margin = new Thickness(0, 0, 3, 2) };
        private Popup user_name_drop_menu = new Popup() { StaysOpen = false };
        private ListBox listBox = new ListBox() { BorderThickness = new Thickness(1) };
        #endregion
        /// <summary>
        /// The selected account. It is null until MakeUserMenu runs with a non-empty list, and it
        /// is replaced on each item press.
        /// </summary>
        public BankAccountItem current_bank;
        public BankAccountTextBox()
        {
            Grid grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom };
            grid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(20, GridUnitType.Pixel));

            Label h_label = new Label
            {
                Padding = new Thickness(0),
                BorderThickness = new Thickness(0, 1, 1, 1),
                VerticalAlignment = VerticalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Width = 20,
                Content = button
            };
            // A resource reference rather than a fixed brush, so the border follows theme resource
            // changes.
            h_label.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L1);

            TextBox.VerticalAlignment = VerticalAlignment.Center;
            TextBox.VerticalContentAlignment = VerticalAlignment.Center;

            this.Name = "Username";

            // Both checking and unchecking the toggle open the popup, so every click on the button
            // shows the list. StaysOpen false lets a click outside close it.
            button.Checked += (sender, e) => { user_name_drop_menu.IsOpen = true; };
            button.Unchecked += (sender, e) => { user_name_drop_menu.IsOpen = true; };
            grid.AddChildFLight(TextBox, 0, 0, 1, 1);
            grid.AddChildFLight(h_label, 1, 0, 1, 1);

            this.Content = grid;
        }

        public string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        public Popup MakeUserMenu(List<BankAccountItem> list)
        {
            int index = 0;
            // Clearing first means repeated calls replace the entries instead of adding to them.
            listBox.Items.Clear();
            listBox.SetBorderBrushKey(BrushKeys.L1);
            listBox.SetBackgroundKey(BrushKeys.F1);
            foreach (BankAccountItem item in list)
            {
                // Bank name, a fixed currency label, seven asterisks, then the last four digits.
                // For example, card id "6222001234567890" ends in "*******7890". An id shorter
                // than four characters makes Substring throw ArgumentOutOfRangeException.
                string bankString = string.Format("{0} (人民币) *******{1}", item.bankName, item.bankCardId.Substring(item.bankCardId.Length - 4, 4));

                ListBoxItem pmld = new ListBoxItem()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Width = 264,
                    Tag = item
                };
                pmld.SetForegroundKey(BrushKeys.DataUnchanged);
                pmld.Content = bankString;
                // The first entry becomes the default selection. An empty list leaves current_bank
                // and the text unchanged.
                if (index == 0)
                {
                    current_bank = item;
                    TextBox.Text = bankString;
                }
                listBox.Items.Add(pmld);
                // PreviewMouseDown reacts on press, before the ListBox handles the click for its
                // own selection.
                pmld.PreviewMouseDown += (sender, e) =>
                {
                    user_name_drop_menu.IsOpen = false;
                    DoChanged(sender, e);
                };
                index++;
            }

            user_name_drop_menu.Child = listBox;
            // The popup opens under the whole control, not just under the toggle button.
            user_name_drop_menu.PlacementTarget = this;
            user_name_drop_menu.Placement = PlacementMode.Bottom;
            return user_name_drop_menu;
        }

        protected void DoChanged(object obj, EventArgs e)
        {
            ListBoxItem li = obj as ListBoxItem;
            current_bank = li.Tag as BankAccountItem;
            // Same masked format as the list entries, but with twelve asterisks instead of seven.
            TextBox.Text = string.Format("{0} (人民币) ************{1}", current_bank.bankName, current_bank.bankCardId.Substring(current_bank.bankCardId.Length - 4, 4));
        }
    }
}
