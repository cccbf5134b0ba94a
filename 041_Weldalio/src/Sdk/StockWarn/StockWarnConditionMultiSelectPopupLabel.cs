/*
 * Shows the checked values of a list of check boxes as one comma-joined text, and a mouse button
 * handler opens or closes a popup. Hovering stops the popup from closing by itself and changes the
 * border brush. The popup's open and close events swap the two drop-arrow labels. Closing also
 * refreshes the text and raises MultiSelectPopupClosed, so owners can then read
 * AlreadySetIndexValueList.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn
{
    class StockWarnConditionMultiSelectPopupLabel : UserControl
    {
        public List<Weldalio.UI.Controls.StockWarnCheckBox> CheckBoxList { get; set; }

        private readonly TextBlock indexValueLabel;

        private readonly Label showDrop;

        private readonly Label hideDrop;

        private readonly Popup popup;

        private readonly List<string> alreadySetIndexValueList;
        /// <summary>
        /// Rebuilt on every read from CheckBoxList into one reused list, so a reference kept by a
        /// caller changes on the next read. Every box needs a non-null Tag and a non-null
        /// IsChecked. Example: boxes tagged A, B and C with A and C checked give [A, C].
        /// </summary>
        public List<string> AlreadySetIndexValueList
        {
            get
            {
                alreadySetIndexValueList.Clear();
                foreach (var checkbox in CheckBoxList)
                {
                    if (checkbox.IsChecked.Value)
                    {
                        alreadySetIndexValueList.Add(checkbox.Tag.ToString());
                    }
                }
                return alreadySetIndexValueList;
            }
        }

        /// <summary>
        /// Setting StaysOpen to false lets a click elsewhere close the popup. The border goes back
        /// to L2 only while the popup is closed; PopupClosed handles the case where it is open.
        /// </summary>
        private void StockWarnConditionMultiSelectPopUpLabelMouseLeave(object sender, MouseEventArgs e)
        {
            popup.StaysOpen = false;
            if (!popup.IsOpen)
            {
                this.SetBorderBrushKey(BrushKeys.L2);
            }
        }

        /// <summary>
        /// While the pointer is over the control the popup stays open, so a click here reaches the
        /// toggle handler instead of closing the popup first.
        /// </summary>
        private void StockWarnConditionMultiSelectPopUpLabelMouseEnter(object sender, MouseEventArgs e)
        {
            popup.StaysOpen = true;
            this.SetBorderBrushKey(BrushKeys.L4);
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            hideDrop.Visibility = Visibility.Visible;
            showDrop.Visibility = Visibility.Collapsed;
        }

        public void UpdateIndexValueLabelText()
        {
            // Example: [A, C] becomes "A,C". With no checked boxes the result is an empty string,
            // which is replaced below by fixed placeholder text in the C3 brush.
            indexValueLabel.Text = string.Join(",",this.AlreadySetIndexValueList.ToArray());
            if (indexValueLabel.Text == "")
            {
                indexValueLabel.Text = "可多选";
                indexValueLabel.SetForegroundKey(BrushKeys.C3);
            }
            else
            {
                indexValueLabel.SetForegroundKey(BrushKeys.C2);
            }
        }

        public delegate void MultiSelectPopupClosedHandler();
        public event MultiSelectPopupClosedHandler MultiSelectPopupClosed;
        private void PopupClosed(object sender, EventArgs e)
        {
            hideDrop.Visibility = Visibility.Collapsed;
            showDrop.Visibility = Visibility.Visible;
            // If the pointer is still over the control, the hover border L4 is kept until
            // MouseLeave resets it.
            if (!this.IsMouseOver)
            {
                this.SetBorderBrushKey(BrushKeys.L2);
            }
            // The text is refreshed before the event is raised, so handlers see the final
            // selection.
            this.UpdateIndexValueLabelText();
            MultiSelectPopupClosed?.Invoke();
        }

        private void PopupIsOpenControlMethod(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = !popup.IsOpen;
        }
        /// <summary>
        /// Any change of the dependency property this handler is attached to closes the popup.
        /// </summary>
        private void PopupIsOpenControlMethod(object sender, DependencyPropertyChangedEventArgs e)
        {
            popup.IsOpen = false;
        }
    }
}
