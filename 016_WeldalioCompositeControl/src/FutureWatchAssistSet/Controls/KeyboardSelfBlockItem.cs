/*
 * Renders one search result as a row, with code and name docked left, market text and a hover add
 * icon docked right, and an empty text block filling the gap. Setting CodeItem fills the texts.
 * When a list box was given, it also scans that list for a QueryResultListBoxItem with the same
 * name whose BlockStockSubItem id matches the code. A match marks the row as added, and the add
 * icon then stays hidden on hover. Clicking the row passes it to
 * QueryAndAddControl.RaiseBlockEvent.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.CompositeControl.FutureWatchAssistSet.Model;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl.FutureWatchAssistSet.Controls
{
    public class KeyboardSelfBlockItem : UserControl
    {
        private ListBox _listbox;

        private Core.CodeListItem _codeItem;
        public Core.CodeListItem CodeItem
        {
            get { return _codeItem; }
            set
            {
                _codeItem = value;
                this._codeText.Text = value.code_display;
                this._nameText.Text = value.name;
                this._nameText.ToolTip = value.name;
                this._marketText.Text = value.market_display;

                // Without a list box, no duplicate check is made and no hover handlers are
                // attached.
                if (_listbox != null)
                {
                    foreach (object item in _listbox.Items)
                    {
                        var qlItem = item as QueryResultListBoxItem;
                        // A match needs both the displayed name and the id string to equal the
                        // item's code, so same-named entries with another id don't count.
                        if (qlItem.ItemName == _nameText.Text)
                        {
                            if ((qlItem.CurrentValue as BlockStockSubItem).id.ToString().Equals(value.code))
                            {
                                IsFinded = true;
                                break;
                            }
                        }
                    }
                    // The add icon starts hidden either way. When a match is found, the market
                    // text is replaced by "已添加", and MouseEnterListEvent checks that text to keep
                    // the icon hidden.
                    if (IsFinded)
                    {
                        _marketText.Text = "已添加";
                        _addLabel.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        _addLabel.Visibility = Visibility.Hidden;
                    }
                    this.MouseEnter += MouseEnterListEvent;
                    this.MouseLeave += MouseLeaveListEvent;
                }
            }
        }

        public bool IsFinded;

        private TextBlock _codeText = new TextBlock()
        {
            Width = 55
        };

        private TextBlock _emptyText = new TextBlock()
        {
        };
        private ShowTipTextBlock _nameText = new ShowTipTextBlock()
        {
            Width = 61
        };

        private TextBlock _marketText = new TextBlock()
        {
            Foreground = SolidColorBrushes.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255)),
            HorizontalAlignment = HorizontalAlignment.Right
        };

        private WeldalioIcon _addImage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");

        private Label _addLabel = new Label()
        {
            Width = 16,
            Height = 15,
            HorizontalAlignment = HorizontalAlignment.Right
        };

        /// <summary>
        /// LastChildFill makes _emptyText, added last, take whatever width of the 186 is left.
        /// </summary>
        private DockPanel _formatPanel = new DockPanel()
        {
            LastChildFill = true,
            Width = 186,
        };

        private QueryAndAddControl _queryControl;

        public KeyboardSelfBlockItem(ListBox listBox, QueryAndAddControl queryAndAddControl )
        {
            _listbox = listBox;
            this._addLabel.Content = this._addImage;
            this._codeText.SetForegroundKey(BrushKeys.C2);
            this._nameText.SetForegroundKey(BrushKeys.C2);
            // Right-docked children stack inward from the right edge in the order they are added,
            // so the add icon sits outermost and the market text sits just left of it.
            DockPanel.SetDock(this._codeText, Dock.Left);
            DockPanel.SetDock(this._nameText, Dock.Left);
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
            this.MouseLeftButtonDown += MouseLeftButtonClickEvent;
        }

        private void MouseEnterListEvent(object sender, MouseEventArgs e)
        {
            if (this._marketText.Text != "已添加")
            {
                _addLabel.Visibility = Visibility.Visible;
            }
        }

        private void MouseLeaveListEvent(object sender, MouseEventArgs e)
        {
            _addLabel.Visibility = Visibility.Hidden;
        }

        private void MouseLeftButtonClickEvent(object sender, MouseButtonEventArgs e)
        {
            this._queryControl.RaiseBlockEvent(this);
        }
    }
}
