/*
 * A DockPanel with an empty label on the left and a ">>" label on the right. Hovering the right
 * label opens a popup listing the strings in list_show_text. Each hover rebuilds the list box and
 * popup, so list changes show on the next hover. On leaving the label, the popup closes at once
 * unless the pointer is already over it; in that case a timer closes it once the pointer leaves.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Module.TransactionDetails
{
    public class expand_label : DockPanel
    {
        public Label right_expand = new Label() { Content = ">>",  Margin = new Thickness(0), Padding = new Thickness(0) };
        public Label Left_expand = new Label() { Content = "", Margin = new Thickness(0), Padding = new Thickness(0) };
        ListBox listbox = new ListBox();
        public List<string> list_show_text = new List<string>();
        Popup pop = new Popup();

        public expand_label()
        {
            Children.Add(right_expand);
            Children.Add(Left_expand);
            DockPanel.SetDock(Left_expand, Dock.Left);
            DockPanel.SetDock(right_expand, Dock.Right);
            // Polls every 300 ms, and on the first tick with the pointer off the popup it closes
            // the popup and stops itself.
            var line_tip_timer = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 300) };
            line_tip_timer.Tick += (sender1, e1) =>
            {
                if (!pop.IsMouseOver)
                {
                    pop.IsOpen = false;
                    line_tip_timer.Stop();
                }
            };

            right_expand.MouseEnter += (sender, e) =>
            {
                // Stop the timer and close the current popup before pop is replaced, or the old
                // popup would stay open with no reference left to close it.
                line_tip_timer.Stop();
                pop.IsOpen = false;
                listbox = new ListBox();
                listbox.MaxHeight = 150;
                foreach (var x in list_show_text)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Foreground = QuickBrushes.LabelForeground;
                    item.Content = x;
                    listbox.Items.Add(item);
                }
                pop = new Popup();
                Border b = new Border();
                b.BorderThickness = new Thickness(1);
                b.BorderBrush = Brushes.White;
                b.SetResourceReference(Border.BackgroundProperty, "Brush.Border");
                b.Child = listbox;
                pop.Child = b;
                pop.Placement = PlacementMode.Right;
                // The negative offset overlaps the popup onto the label, so the pointer can cross
                // into it without a gap.
                pop.HorizontalOffset = -5;
                pop.PlacementTarget = right_expand;
                pop.IsOpen = false;
                pop.IsOpen = true;
            };

            right_expand.MouseLeave += (sender, e) =>
            {
                if (pop.IsMouseOver)
                {
                    line_tip_timer.Stop();
                    line_tip_timer.Start();
                }
                else
                {
                    pop.IsOpen = false;
                }
            };
        }
    }
}
