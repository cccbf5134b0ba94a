/*
 * Lists the currently selected indicators as checked boxes inside a fixed-height scrolling area,
 * with a reset button underneath. The owner wires three delegates. changed receives the
 * comma-joined list whenever add_indicator or del_indicator alters it, remove is called when a box
 * is unchecked, and remove_all is called when the reset button is clicked. The indicators list
 * decides duplicates and the output string, and the check boxes only mirror it. A guide tip shows
 * while the list is empty.
 */
using Module.TorteLio;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    class exis_indictor_module : UserControl
    {
        /// <summary>
        /// Unchecking a box only calls this delegate with the box's text. The list entry and the
        /// box stay until del_indicator runs.
        /// </summary>
        public remove_indicator_handler remove;
        public remove_all_indicator_handler remove_all;
        /// <summary>
        /// Called without a null check, so it must be assigned before the first add or delete that
        /// changes the list.
        /// </summary>
        public indicator_changed changed;

        /// <summary>
        /// Ordered list with no duplicates. Its order is the order of names in
        /// get_indicator_params.
        /// </summary>
        List<String> indicators = new List<string>();

        /// <summary>
        /// LastChildFill is false, so boxes docked to the top stack in the order they are added and
        /// are not stretched.
        /// </summary>
        DockPanel indictor_panel = new DockPanel()
        {
            LastChildFill = false,
        };
 
        TextBlock guid_tip = new TextBlock()
        {
            Padding = new Thickness(3, 0, 3, 0),
        };


        public exis_indictor_module()
        {     
            guid_tip.set_ui_text("ExisIndictor.SelectIndexFromBelow");
            guid_tip.SetForegroundKey(BrushKeys.C2);

            DockPanel mainpanel = new DockPanel()
            {
                LastChildFill=false,
            };

            Label caption_label = new Label()
            {
                Padding=new Thickness(6),
                VerticalContentAlignment=VerticalAlignment.Center,               
            };
            caption_label.set_ui_text("ExisIndictor.SelectedIndex");
            caption_label.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(caption_label,Dock.Top);


            ScrollViewer scroll_viewer = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Height=84,

                Content=indictor_panel,

            };

            Border indicator_border = new Border()
            {
                Height = 84,
                Margin = new Thickness(6, 0, 6, 0),
                BorderThickness=new Thickness(2),
                Child=scroll_viewer,

            };
            indicator_border.SetBorderBrushKey(BrushKeys.L1);

            DockPanel.SetDock(indicator_border, Dock.Top);

            IconButton remove_all_indicator_botton = new IconButton(new WeldalioIcon("image.refresh"){ SizePattern=IconSizePattern.Middle}, "","ExisIndictor.ResetIndex")

            {                
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin=new Thickness(0,3,5,3),
            };            

            remove_all_indicator_botton.Click += (sender, e) =>
            {
                // remove_all is invoked without a null check, so it must be set before the button
                // can be clicked.
                this.remove_all();                
            };

            DockPanel.SetDock(remove_all_indicator_botton, Dock.Top);

            mainpanel.Children.Add(caption_label);
            mainpanel.Children.Add(indicator_border);
            mainpanel.Children.Add(remove_all_indicator_botton);

            indictor_panel.Children.Add(guid_tip);

            Content = mainpanel;


        }
        public void add_indicator(String indicator)
        {
            // A name already in the list is ignored: no box is added and changed is not raised.
            if (indicators.Contains(indicator))
                return;

             indicators.Add(indicator);
            
            var check_box = make_check_box(indicator);
            indictor_panel.Children.Add(check_box);
            DockPanel.SetDock(check_box, Dock.Top);

            // The tip hides as soon as the first indicator is present.
            guid_tip.Visibility = Visibility.Collapsed;

            notify_indicator_changed();
 
            
        }

        public void del_indicator(String indicator)
        {
            if(indicators.Contains(indicator))
            {
                indicators.Remove(indicator);
                // Matching boxes are only collapsed, not removed, and the match compares each
                // box's Content text with the name. Re-adding the same name later appends a new
                // box next to the collapsed one.
                foreach (var child in indictor_panel.Children)
                {
                    if (child is CheckBox)
                    {
                        CheckBox c = child as CheckBox;
                        if (c.Content.ToString() == indicator)
                        {
                            c.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                notify_indicator_changed();
            }
            // Runs even when the name was not in the list. Once the list is empty, Clear drops
            // every box, including collapsed ones, and the tip is put back as the only child.
            if (indicators.Count <= 0)
            {
                indictor_panel.Children.Clear();
                indictor_panel.Children.Add(guid_tip);
                guid_tip.Visibility = Visibility.Visible;
            }     
        }

        void notify_indicator_changed()
        {
            var indicator = get_indicator_params();
            changed(indicator);
        }

        public String get_indicator_params()
        {
            // Joins the names with commas in list order. For example, ["MA","MACD"] gives
            // "MA,MACD", and an empty list gives an empty string.
            var indicator = String.Empty;
            foreach (var c in indicators)
            {
                if (!String.IsNullOrEmpty(indicator))
                    indicator += ",";
                indicator += c;
            }
            return indicator;
        }

        CheckBox make_check_box(String text)
        {
            // Boxes start checked, so the first user click raises Unchecked and reports the name
            // through remove.
            CheckBox c = new CheckBox()
            {
                Focusable=false,
                IsChecked = true,
                Padding=new Thickness(3,0,3,0),
                Content = text,
                Height=20,
            };
            c.Unchecked += (object o, RoutedEventArgs e) =>
            {
                remove(((o as CheckBox).Content).ToString());
            };
            return c;
        }

    }
}
