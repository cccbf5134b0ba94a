/*
 * Draws a drop-down selector made of a custom combo box button with an underline and a popup that
 * lists the ComboBoxItems added through AddItem. Selecting an item, whether by click,
 * SelectedIndex or CheckItem, runs Item_Selected. That handler shows the item's content as the
 * button text, records its index and persists the index under ComboTabItemDefaultIndex through
 * ExtraWarnManger. It then closes the popup and deselects every other item. IsCheck switches the
 * button between a highlighted and a normal look, and clicking the title turns it on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;

namespace Weldalio.Sdk.StockWarn
{
    class WarnComboBox : Border
    {
        public WeldalioCustomComboBox ComboBoxButton { get; private set; } = new WeldalioCustomComboBox();

        private bool isCheck = false;
        /// <summary>
        /// Setting this, even to the same value, reapplies the title colour and the underline
        /// visibility.
        /// </summary>
        public bool IsCheck
        {
            get
            {
                return isCheck;
            }
            set
            {
                isCheck = value;
                CheckStatusChanged(value);
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored. Setting IsSelected fires Item_Selected, which persists
        /// the index; choosing the index already selected raises no Selected event, so nothing is
        /// written.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectIndex; }
            set
            {
                if (value >= 0 && value < items.Count && items[value] != null)
                {
                    selectIndex = value;
                    items[value].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Null until something is selected, because selectIndex starts at -1.
        /// </summary>
        public ComboBoxItem SelectItem
        {
            get
            {
                if (selectIndex < 0 || selectIndex >= items.Count)
                {
                    return null;
                }
                return items[selectIndex];
            }
        }

        private void CheckStatusChanged(bool value)
        {
            if(value)
            {
                ComboBoxButton.TitleBlock.SetForegroundKey(BrushKeys.Blue6);
                line.Visibility = Visibility.Visible;
            }
            else
            {
                ComboBoxButton.TitleBlock.SetForegroundKey(BrushKeys.C2);
                line.Visibility = Visibility.Hidden;
            }
        }

        readonly List<ComboBoxItem> items = new List<ComboBoxItem>();
        readonly Popup popupMenu = new Popup();
        readonly StackPanel itemsPanel = new StackPanel();
        private Border line;

        int selectIndex = -1;
        public WarnComboBox()
        {
            Grid mainGrid = new Grid();

            mainGrid.Children.Add(ComboBoxButton);

            // Underline at the bottom right of the button, visible only while IsCheck is true.
            line = new Border()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
                Width = 30,
                BorderThickness = new Thickness(0, 1, 0, 0),
                Visibility = Visibility.Hidden,
                Margin = new Thickness(0,0, 17, 0)
            };
            line.SetBorderBrushKey(BrushKeys.C4);
            mainGrid.Children.Add(line);

            this.Child = mainGrid;

            this.BorderThickness = new Thickness(0);
            ComboBoxButton.SetBorderBrushKey(BrushKeys.Blue6);

            // Anchors the popup to the button.
            popupMenu.PlacementTarget = ComboBoxButton;

            ComboBoxButton.DropDownButton.Click += DropDownButton_Click;
            
            ComboBoxButton.TitleBlock.MouseLeftButtonDown += (sender, e) =>
            {
                IsCheck = true;
            };

            ComboBoxButton.TitleBlock.Margin = new Thickness(0,4, 0, 4);
            ComboBoxButton.Padding = new Thickness(3, 0, 2, 0);
            ComboBoxButton.Margin = new Thickness(0,0,0,0);

            Border popupBorder = new Border()
            {
                BorderThickness = new Thickness(1)
            };
            popupBorder.SetBorderBrushKey(BrushKeys.L2);

            popupMenu.Child = popupBorder;

            popupBorder.Child = itemsPanel;

            ComboBoxButton.DropDownButton.MouseEnter += (sender, e) =>
            {
                ComboBoxButton.DropDownButton.SetBackgroundKey(BrushKeys.F1);
            };

            itemsPanel.SetBackgroundKey(BrushKeys.F2);
            itemsPanel.MinWidth = 80;
        }

        public void AddItem(ComboBoxItem item)
        {
            items.Add(item);

            itemsPanel.Children.Add(item);

            item.Selected += Item_Selected;
            item.PreviewMouseLeftButtonDown += Item_MouseLeftButtonDown;
        }

        void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            // With StaysOpen false, a click outside the popup closes it.
            popupMenu.StaysOpen = false;
            popupMenu.IsOpen = !popupMenu.IsOpen;
        }

        /// <summary>
        /// A click on the item already selected raises no Selected event, so the popup is closed
        /// here; for any other item, setting IsSelected runs Item_Selected, which closes it.
        /// </summary>
        void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ComboBoxItem item)
            {
                if (item.IsSelected)
                {
                    popupMenu.IsOpen = false;
                }
                item.IsSelected = true;
            }
        }

        void Item_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBoxItem item)
            {
                ComboBoxButton.Text = item.Content.ToString();
                // For example, with items A, B and C, clicking C stores index 2 and writes "2" to
                // the settings file.
                selectIndex = items.IndexOf(item);
                ExtraWarnManger.instance.write_key_value("ComboTabItemDefaultIndex", selectIndex.ToString());
                popupMenu.IsOpen = false;

                // Other items are deselected by hand because the items sit in a plain StackPanel,
                // not a selector that would enforce a single selection.
                items.ForEach(item =>
                {
                    if (items.IndexOf(item) != SelectedIndex)
                    {
                        item.IsSelected = false;
                        item.SetForegroundKey(BrushKeys.C2);
                    }
                });
            }
        }

        public void CheckItem(int classID)
        {
            // Matches the Id of a WarnTypeDto stored in the item's Tag; an unknown id changes
            // nothing.
            ComboBoxItem item = items.Find(item => item.Tag is WarnTypeDto dto && dto.Id == classID);
            if (item != null)
            {
                SelectedIndex = items.IndexOf(item);
            }
        }
    }
}
