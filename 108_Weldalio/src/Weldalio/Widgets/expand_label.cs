/*
 * A strip with an empty left label filling the space and a ">>" label on the right. Hovering ">>"
 * opens a popup listing the strings in list_show_text. The popup and its list are rebuilt on every
 * hover, so edits to the list show up the next time. Leaving ">>" closes the popup at once unless
 * the pointer is on it. In that case a 300 ms timer keeps checking and closes the popup once the
 * pointer leaves it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Input;
using Weldalio.UI.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets
{
    public class expand_label : DockPanel
    {
        public Label right_expand;
        public Label Left_expand;
        ListBox listbox;
        public List<string> list_show_text;
        Popup pop;
        public expand_label()
        {
            right_expand = new Label()
            {
                Content = ">>",
                Margin = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero,
            };
            Left_expand = new Label()
            {
                Content = "",
                Margin = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero,
            };
            listbox = new ListBox();
            list_show_text = new List<string>();
            pop = new Popup();

            // right_expand is added first because a DockPanel's last child fills the remaining
            // space by default, so Left_expand takes the rest and its Dock setting has no effect.
            Children.Add(right_expand);
            Children.Add(Left_expand);
            DockPanel.SetDock(Left_expand, Dock.Left);
            DockPanel.SetDock(right_expand, Dock.Right);
            var line_tip_timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 300) };
            line_tip_timer.Tick += new EventHandler((object sender1, EventArgs e1) =>
            {
                // The tick reads the pop field, so it acts on the latest popup, and it keeps
                // ticking while the pointer stays over that popup.
                if (!pop.IsMouseOver)
                {
                    pop.IsOpen = false;
                    line_tip_timer.Stop();
                }
            });
            right_expand.MouseEnter += new MouseEventHandler((object sender, MouseEventArgs e) =>
            {
                line_tip_timer.Stop();
                // Stopping the timer and closing the current popup first stops the popup being
                // replaced from staying open, since the field is about to point to a new one.
                pop.IsOpen = false;
                listbox = new ListBox() { MaxHeight = 150 };
                foreach (var t in list_show_text)
                {
                    var l = new ListBoxItem() { Content = t };
                    l.SetForegroundKey(BrushKeys.C2);
                    listbox.Items.Add(l);
                }
                pop = new Popup();
                var border = new Border() { BorderThickness = new Thickness(1), BorderBrush = Brushes.White };
                border.SetResourceReference(Border.BackgroundProperty, BrushKeys.L2);
                border.Child = listbox;
                pop.Child = border;
                pop.Placement = PlacementMode.Right;
                // Placement Right puts the popup at the right edge of ">>", and the negative
                // offset pulls it 5 units left so the two overlap.
                pop.HorizontalOffset = -5;
                pop.PlacementTarget = this.right_expand;
                pop.IsOpen = false;
                pop.IsOpen = true;

            });
            right_expand.MouseLeave += new MouseEventHandler((object sender, MouseEventArgs e) =>
            {
                if (this.pop.IsMouseOver)
                {
                    // Stop then Start restarts the interval, so the first check comes a full 300
                    // ms after the pointer leaves.
                    line_tip_timer.Stop();
                    line_tip_timer.Start();
                }
                else
                {
                    pop.IsOpen = false;
                }
            });

        }

        /// <summary>
        /// Same rebuild-and-open steps as the MouseEnter handler, but this one does not stop the
        /// hover timer.
        /// </summary>
        void OpenListOnMouseEnter(object sender, MouseEventArgs e)
        {
            pop.IsOpen = false;
            listbox = new ListBox() { MaxHeight = 150 };
            foreach (var t in list_show_text)
            {
                var l = new ListBoxItem() { Content = t };
                l.SetForegroundKey(BrushKeys.C2);
                listbox.Items.Add(l);
            }
            pop = new Popup();
            
            var border = new Border() { BorderThickness = new Thickness(1), BorderBrush = Brushes.White };
            border.SetResourceReference(Border.BackgroundProperty, BrushKeys.L2);
            border.Child = listbox;
            pop.Child = border;
            pop.Placement = PlacementMode.Right;
            pop.HorizontalOffset = -5;
            pop.PlacementTarget = this.right_expand;
            pop.IsOpen = false;
            pop.IsOpen = true;
        }
    }
}
