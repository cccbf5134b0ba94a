/*
 * Builds a 23-pixel top bar with a top border line, holding checkable tag buttons and a status
 * label docked at the right, and reports clicks through RadioChanged. AddButton appends tags, each
 * carrying a BarCommandInfo in its Tag. Checking a tag recolors its label and then raises
 * RadioChanged with that info. Unchecking restores the normal text brush. Clicking the right label
 * raises RadioChanged with RightButtonClick, and IsRight swaps the two icons that label holds.
 * SelecteTab and getSelectedText look tags up by the name stored in their BarCommandInfo.
 */
using System;

using System.Windows;

using System.Windows.Media;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Product.Voyager
{
    class BlockPrimaryBar : UserControl
    {
        /// <summary>
        /// RadioChanged is a public delegate field rather than an event, so outside code can
        /// overwrite or invoke it. It is null until something is assigned, which is why every raise
        /// uses ?.Invoke.
        /// </summary>
        public delegate void BarEventHandler(object sender, BarEventArgs e);
        public BarEventHandler RadioChanged;

        /// <summary>
        /// With LastChildFill off, every child keeps its own width. Added tags dock left by
        /// default, and only right_button is docked to the right edge.
        /// </summary>
        DockPanel panel = new DockPanel { LastChildFill = false };
        /// <summary>
        /// IsRight expects this label to hold a WeldalioIcon in both Tag and Content, one of them
        /// named "RightPanel".
        /// </summary>
        public Label right_button = Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");

        public BlockPrimaryBar()
        {
            Border border = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Height = 23,

            };
            BorderExtension.SetBorderBrushKey(border, "Brush.Border");

            DockPanelExtension.SetBackgroundKey(panel, "Brush.Control");
            border.Child = panel;
            // right_button is added first, so it is the first entry in panel.Children, ahead of
            // every tag added by AddButton.
            panel.Children.Add(right_button);
            DockPanel.SetDock(right_button, Dock.Right);
            // A mouse-down on the label counts as the click; the label has no checked state of its
            // own.
            right_button.MouseLeftButtonDown += RightButtonChanged;

            this.Content = border;
        }

        private void RightButtonChanged(object o, RoutedEventArgs e)
        {
            // Only type is set, so listeners receive the default block and an empty name.
            RadioChanged?.Invoke(this, new BarEventArgs() { type = BlockBarCommand.RightButtonClick });
        }

        public void AddButton(string text_key, string name, BlockBarCommand command, Block block)
        {
            Label label = new Label { Padding = new Thickness(7, 0, 7, 0), FontSize = 13 };
            // The label's text comes from text_key, while the separate name goes into
            // BarCommandInfo and is the key SelecteTab and getSelectedText match on.
            label.set_ui_text(text_key);
            WeldalioTopTag item = new WeldalioTopTag
            {
                Content = label,
                IsChecked = false,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
            item.Tag = new BarCommandInfo(name, command, block);
            // Both handlers run on Checked in subscription order, so the label is recolored before
            // RadioChanged is raised.
            item.Checked += buttonChecked;
            item.Checked += HandleCommand;
            item.Unchecked += buttonUnChecked;

            panel.Children.Add(item);
        }

        /// <summary>
        /// Write-only; it swaps the two icons held in Tag and Content. After normalizing so
        /// left_panel is the icon named "RightPanel", true puts that icon in Tag and the other in
        /// Content, and false shows the "RightPanel" icon as Content.
        /// </summary>
        public bool IsRight
        {
            set
            {
                WeldalioIcon left_panel = right_button.Tag as WeldalioIcon;
                WeldalioIcon right_panel = right_button.Content as WeldalioIcon;
                // If Tag currently holds the other icon, the two locals are swapped so the
                // branches below can place icons by name rather than by current position.
                if (left_panel.Name != "RightPanel")
                {
                    var temp = left_panel;
                    left_panel = right_panel;
                    right_panel = temp;
                }
                if (value)
                {
                    right_button.Tag = left_panel;
                    right_button.Content = right_panel;
                }
                else
                {
                    right_button.Tag = right_panel;
                    right_button.Content = left_panel;
                }
            }
        }

        private void HandleCommand(Object sender, RoutedEventArgs e)
        {
            // This handler is attached only in AddButton, so the sender is a tag whose Tag is a
            // BarCommandInfo.
            BarCommandInfo info = (sender as WeldalioTag).Tag as BarCommandInfo;

            // extra_data is not passed, so listeners get the empty dictionary that BarEventArgs
            // creates.
            RadioChanged?.Invoke(this, new BarEventArgs() { name = info.name, type = info.command, block = info.block });


        }
        private void buttonChecked(Object sender, RoutedEventArgs e)
        {
            WeldalioTag radio = sender as WeldalioTag;
            if (radio.Content is Label)
            {
                (radio.Content as Label).SetForegroundKey("Brush.TextHighlight");
            }
            // AddButton only creates Label content; this branch covers tags whose content is a
            // ComboBox.
            if (radio.Content is ComboBox)
            {
                (radio.Content as ComboBox).SetForegroundKey("Brush.TextHighlight");
            }
        }
        private void buttonUnChecked(Object sender, RoutedEventArgs e)
        {
            WeldalioTag radio = sender as WeldalioTag;
            if (radio.Content is Label)
            {
                (radio.Content as Label).SetForegroundKey("Brush.Text");
            }
            if (radio.Content is ComboBox)
            {
                ComboBox combo = radio.Content as ComboBox;
                // IsChecked is nullable, so an indeterminate (null) state leaves the combo's color
                // unchanged.
                if (radio.IsChecked == false)
                {
                    combo.SetForegroundKey("Brush.Text");
                }
            }
        }

        /// <summary>
        /// The first tag whose BarCommandInfo.name equals key and whose Content is not null is
        /// checked, and the search stops there. An unknown key changes nothing. Recoloring and
        /// RadioChanged are left to the Checked handlers attached in AddButton.
        /// </summary>
        public void SelecteTab(string key)
        {
            foreach (var child in panel.Children)
            {
                if( child is WeldalioTag)
                {
                    WeldalioTag tag = child as WeldalioTag;
                    if (tag.Tag != null && tag.Tag is BarCommandInfo)
                    {
                        BarCommandInfo info = (tag.Tag as BarCommandInfo);
                        if ((child as WeldalioTag).Content != null && info.name == key)
                        {
                            (child as WeldalioTag).IsChecked = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the name of the first checked tag in child order, or an empty string if no tag
        /// is checked.
        /// </summary>
        public String getSelectedText()
        {
            foreach (var child in panel.Children)
            {
                if (child is WeldalioTag)
                {
                    WeldalioTag tag = child as WeldalioTag;
                    // A null IsChecked counts as not selected.
                    if (tag.IsChecked.HasValue == true)
                    {
                        if (tag.IsChecked.Value == true)
                        {
                            if (tag.Tag != null && tag.Tag is BarCommandInfo)
                            {
                                string value = (tag.Tag as BarCommandInfo).name;
                                return value;
                            }
                        }
                    }
                    
                }
            }
            return string.Empty; 
        }
    }
}
