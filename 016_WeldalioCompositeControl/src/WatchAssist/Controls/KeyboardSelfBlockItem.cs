/*
 * Builds one clickable row that shows a CodeListItem's code, name and market text, with a plus
 * icon docked at the right. When CodeItem is set and the row was given a list box, the setter
 * scans that list box's QueryResultListBoxItem entries for one with the same name and
 * BlockStockSubItem id. A match swaps the market text for a fixed marker string and keeps the icon
 * hidden. Without a match, the icon appears only while the mouse is over the row. A left click on
 * any part of the row passes the row to QueryAndAddControl.RaiseBlockEvent.
 */
using Weldalio.Sdk.Controls;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.CompositeControl.WatchAssist.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl.WatchAssist.Controls
{
    public class KeyboardSelfBlockItem : UserControl
    {
        /// <summary>
        /// Set only by the CodeItem setter. It is true when the list box already holds an entry
        /// with this row's name and code, and stays false when no list box was passed.
        /// </summary>
        public bool IsFinded = false;

        private ListBox _listbox;
        private TextBlock _codeText;
        private TextBlock _emptyText;
        private ShowTipTextBlock _nameText;
        private TextBlock _marketText;
        private WeldalioIcon _addImage;
        private Label _addLabel;
        private DockPanel _formatPanel;
        private CodeListItem _codeItem;
        private QueryAndAddControl _queryControl;

        public CodeListItem CodeItem
        {
            get => _codeItem;
            // The value must not be null, because its fields are read before any check. The text
            // fields are filled first, so the name comparison in the loop below reads the new
            // name.
            set
            {
                _codeItem = value;
                _codeText.Text = value.code_display;
                this._nameText.Text = value.name;
                this._nameText.ToolTip = value.name;
                this._marketText.Text = value.market_display;

                if (this._listbox != null)
                {
                    this.IsFinded = false;
                    // A match needs both the display name and the id, rendered as a string, to
                    // equal value.code. For example, an equal name with id 12 against code "13"
                    // keeps the search going. Every entry must be a QueryResultListBoxItem whose
                    // CurrentValue is a BlockStockSubItem, otherwise an as-cast yields null and
                    // the member access throws.
                    foreach (var tmp in this._listbox.Items)
                    {
                        var item = tmp as QueryResultListBoxItem;
                        if (item.ItemName == this._nameText.Text)
                        {
                            BlockStockSubItem targetItem = item.CurrentValue as BlockStockSubItem;
                            if (targetItem.id.ToString().Equals(value.code))
                            {
                                this.IsFinded = true;
                                break;
                            }
                        }
                    }

                    if (this.IsFinded)
                    {
                        // MouseEnterListEvent compares against this same marker text, so a found
                        // row never shows the plus icon on hover.
                        this._marketText.Text = "已添加";
                        this._addLabel.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Hidden keeps the icon's 16-pixel slot in the dock layout, so the row
                        // does not reflow when the icon reappears on hover.
                        this._addLabel.Visibility = Visibility.Hidden;
                    }

                    // Hover handlers are wired only in this branch. With a null list box, the icon
                    // keeps its default visibility and does not react to the mouse.
                    this.MouseEnter += MouseEnterListEvent;
                    this.MouseLeave += MouseLeaveListEvent;
                }
            }
        }

        public KeyboardSelfBlockItem(ListBox listBox, QueryAndAddControl queryAndAddControl)
        {
            this._codeText = new TextBlock() { Width = 55 };
            this._emptyText = new TextBlock();
            this._nameText = new ShowTipTextBlock() { Width = 61 };
            this._marketText = new TextBlock() { Foreground = SolidColorBrushes.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255)), HorizontalAlignment = HorizontalAlignment.Right };
            this._addImage = new WeldalioIcon("GeometryGroup.WhiteCircleAdd");
            this._addLabel = new Label() { Width = 16, Height = 15, HorizontalAlignment = HorizontalAlignment.Right };
            // With LastChildFill, the empty text block, added last, takes what is left after 55
            // pixels for code, 61 for name and 16 for the icon. That leaves 186 − 132 = 54 pixels,
            // shared with the market text.
            this._formatPanel = new DockPanel() { Width = 186, LastChildFill = true };

            this._listbox = listBox;
            this._addLabel.Content = this._addImage;

            this._codeText.SetForegroundKey(BrushKeys.C2);
            this._nameText.SetForegroundKey(BrushKeys.C2);

            DockPanel.SetDock(this._codeText, Dock.Left);
            DockPanel.SetDock(this._nameText, Dock.Left);
            // Right-docked children stack inward in the order they are added. The icon therefore
            // sits at the far right, with the market text just to its left.
            DockPanel.SetDock(this._addLabel, Dock.Right);
            DockPanel.SetDock(this._marketText, Dock.Right);
            DockPanel.SetDock(this._emptyText, Dock.Right);

            this._formatPanel.Children.Add(this._codeText);
            this._formatPanel.Children.Add(this._nameText);
            this._formatPanel.Children.Add(this._addLabel);
            this._formatPanel.Children.Add(this._marketText);
            this._formatPanel.Children.Add(this._emptyText);
            this.Content = this._formatPanel;

            this._queryControl = queryAndAddControl;
            // The click is forwarded whether or not the row is already marked as added.
            MouseLeftButtonDown += MouseLeftButtonClickEvent;
        }

        private void MouseEnterListEvent(object sender, MouseEventArgs e)
        {
            if (this._marketText.Text != "已添加")
            {
                this._addLabel.Visibility = Visibility.Visible;
            }
        }

        private void MouseLeaveListEvent(object sender, MouseEventArgs e)
        {
            this._addLabel.Visibility = Visibility.Hidden;
        }

        private void MouseLeftButtonClickEvent(object sender, MouseButtonEventArgs e)
        {
            this._queryControl.RaiseBlockEvent(this);
        }
    }
}
