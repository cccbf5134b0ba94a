/*
 * Lays out a row of toggle buttons in a dock panel, showing as many as fit the current width and
 * moving the rest into two overflow context menus. One menu takes buttons whose Tag is not a key
 * of DicKeyToMainPackName; the other takes buttons whose Tag is. resizePanel runs on every size
 * change and rebuilds Children from list_toggle_btn, refilling dic_name_to_btn so each menu
 * header's text leads back to its button. Menu clicks and menu opening use that map to flip or
 * read the button's IsChecked. Menu items are pooled across resizes, and the manager button is
 * docked right, last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using System;
using System.Windows.Media;
using Weldalio.UI.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using static Weldalio.UI.Theme;
using Weldalio.Bratenor;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The toolbar of managing the indicator.
    /// </summary>
    public class ScalableDockPanel : DockPanel
    {
        /// <summary>
        /// Whether the current time period is more-period.
        /// </summary>
        public bool is_mutil_period = false;
        /// <summary>
        /// Indicator over-ride menu
        /// </summary>
        private Label index_btn_more;
        /// <summary>
        /// Main graphic over-ride menu
        /// </summary>
        private Label main_btn_more;
       /// <summary>
        /// Indicator menu list
        /// </summary>
        public ContextMenu IndexMenu
        {
            // Exposes the overflow menu for buttons outside DicKeyToMainPackName; it is one
            // instance that resizePanel empties and refills.
            get
            {
                return index_menu;
            }
        }

        /// <summary>
        /// plugin 存放所有插件的按钮
        /// </summary>
        public List<IconToggleButton> list_toggle_btn = new List<IconToggleButton>();
        /// <summary>
        /// Maps button Text to button for every overflowed button; it is cleared and rebuilt on
        /// each resize. If two buttons share a Text, the later one wins.
        /// </summary>
        private Dictionary<string, IconToggleButton> dic_name_to_btn = new Dictionary<string, IconToggleButton>();
        private ContextMenu index_menu = new ContextMenu();
        private ContextMenu main_menu = new ContextMenu();
        /// <summary>
        /// Each pool only grows, up to the largest overflow count seen so far; items beyond the
        /// current count simply stay out of the menu.
        /// </summary>
        private List<MenuItem> menuitems = new List<MenuItem>();
        private List<MenuItem> main_menuitems = new List<MenuItem>();
        public Button IndexManagerBtn = new Button
        {
            Margin = new Thickness(2, 0, 2, 0),
            Padding = new Thickness(6, 0, 6, 0),
            Width = 70,
            FontSize = 12
        };
        public ScalableDockPanel()
        {
            IndexManagerBtn.SetContentKey("IndexManager.IndexManager");
            // Every size change reruns the whole layout, so button placement always follows the
            // current ActualWidth.
            SizeChanged += (sender, e) =>
            {
                resizePanel();
            };
        }
        /// <summary>
        ///自定义指标按钮文字语言转换
        /// </summary>
        private void ConverButtonLanguage()
        {
            // With no buttons there is nothing to translate.
            if (list_toggle_btn.Count == 0)
            {
                return;
            }
            foreach (var item in list_toggle_btn)
            {
                // Text is replaced in place, and this runs before widths are chosen because the
                // chosen width depends on the text length.
                item.Text = Languages.GetCurrentLanguageText(item.Text, false);
            }
        }
        /// <summary>
        /// toolbar  of managing the indicator
        /// </summary>
        public void resizePanel()
        {
            // An empty list leaves Children untouched, so the manager button is not added either.
            if (list_toggle_btn.Count == 0)
            {
                return;
            }
            ConverButtonLanguage();
            var panel_width = ActualWidth;
            var fixed_width = 100;//float,nav,manager
            // Buttons are re-added below, and the same element cannot be added to the panel twice,
            // so the old children must go first.
            this.Children.Clear();
            
            // Without clearing, names of buttons that now fit would still map from a stale menu.
            dic_name_to_btn.Clear();

            index_menu.Items.Clear();
            main_menu.Items.Clear();
            if (index_btn_more!=null)
            {
                index_btn_more.Margin = new Thickness(1, 0, 10, 0);
            }
            var toggle_btn_index_faned_out = false;
            var toggle_btn_main_faned_out = false;
            // Sixty percent of the width left after the fixed part goes to the first row. For
            // example, an ActualWidth of 600 gives (600 - 100) / 10 * 6 = 300.
            double available_width = ((panel_width - fixed_width) / 10) * 6;
            int current_menu_index = 0;
            bool is_index_btn_faned_out = false;
            int widths = 0;//总宽度
            foreach (var item in list_toggle_btn)
            {
                // Hidden buttons take no slot and no menu entry, but two buttons with specific
                // Content values are still kept in Children while hidden.
                if (item.Visibility != Visibility.Visible)
                {
                    if (item.Content == "期转现")
                    {
                        this.Children.Add(item);
                    }
                    if(item.Content=="TAS成交量")
                    {
                        this.Children.Add(item);
                    }
                    continue;
                }
                // Buttons whose Tag is a main-pack key are placed in the second pass.
                if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(item.Tag.ToString()))
                {
                    continue;
                }

                item.ToolTip = item.Text;
                var text_search_len = item.Text.Length;
                // The slot width comes from text length: up to 4 characters gets 62, 5 to 6 gets
                // 74, and 7 or more gets 80.
                int max_width=62;
                if(text_search_len<=4)
                {
                    max_width = 62;
                }else if(text_search_len<=6)
                {
                    max_width = 74;
                }else
                {
                    max_width = 80;
                }

                available_width -= max_width;
                
                // A button is shown only if more than 16 units remain after its slot, which leaves
                // room for the 16-wide overflow label. Once one button overflows, every later one
                // does too, even a shorter one, so menu order follows list order. With 300: 62
                // leaves 238, 74 leaves 164, 80 leaves 84, 62 leaves 22 (all shown), and the next
                // 62 leaves -40, which overflows.
                if ((available_width > 16) && !is_index_btn_faned_out)
                {
                    this.Children.Add(item);
                    widths += max_width;
                }
                else
                {
                    is_index_btn_faned_out = true;
                    MenuItem menu_item;
                    // Sub-chart menu items are pooled across resizes, indexed by
                    // current_menu_index. Main-chart items have their own pool, so each item
                    // keeps the click handler of the menu it was created for.
                    if (current_menu_index < menuitems.Count)
                    {
                        menu_item = menuitems[current_menu_index];
                    }
                    else
                    {
                        menu_item = CreateMenuItemIndex();
                        menuitems.Add(menu_item);
                    }
                    menu_item.Header = item.Text;
                    // The header text is the only link back to the button, and both the click
                    // handler and the open handler use it.
                    dic_name_to_btn[item.Text] = item;
                    index_menu.Items.Add(menu_item);
                    toggle_btn_index_faned_out = true;
                    current_menu_index++;                    
                }
            
            }
            if (toggle_btn_index_faned_out)
            {
                // The overflow label and its handlers are created only once, so resizes do not
                // stack duplicate handlers.
                if(index_btn_more==null)
                {
                    index_btn_more = new Label
                    {
                        Width = 16,
                        Height = 20,
                        Content = new Label
                        {
                            Content = new WeldalioIcon("DrawingGroup.RightDoubleArrow")
                        },
                        Margin = new Thickness(1, 0, 10, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                    };
                    index_btn_more.ContextMenu = index_menu;
                    index_btn_more.PreviewMouseLeftButtonDown += (sender1, e1) =>
                    {
                        // A left click opens the menu and anchors it to the label.
                        index_menu.IsOpen = true;
                        index_menu.PlacementTarget = index_btn_more;
                    };
                    index_menu.IsVisibleChanged += (sender2, e2) =>
                    {
                        // On opening, each item's check mark is copied from its button, since the
                        // button may have been toggled elsewhere.
                        if ((bool)e2.NewValue)
                        {
                            foreach (var kv in index_menu.Items)
                            {
                                MenuItem menu_item = kv as MenuItem;
                                if (menu_item != null)
                                {
                                   IconToggleButton icon_btn = null;
                                    if (dic_name_to_btn.TryGetValue((string)menu_item.Header, out icon_btn))
                                    {
                                        menu_item.IsChecked = (bool)icon_btn.IsChecked;
                                    }
                                }
                            }
                        }
                        // Open and close changes are both reported.
                        ConsoleEvents.InvokeScalableDockContextMenuOpenStatus((bool)e2.NewValue);
                    };
                  
                }
                index_btn_more.Margin = new Thickness(1, 0, 10, 0);
                this.Children.Add(index_btn_more);
            }
            // Space for the second group is what the whole width leaves after the fixed part, the
            // shown first-row buttons and 27 more. In the example above this is 600 - 100 - 278 -
            // 27 = 195.
            var can_width = this.ActualWidth - fixed_width - widths - 27;
            IconToggleButton first_maingraphtoggle = null;
            var ismorefanout = false;
            int current_main_menu_index = 0;
            foreach (var item in list_toggle_btn)
            {
                if (item.Visibility != Visibility.Visible)
                    continue;
                if (!system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(item.Tag.ToString()))
                    continue;
                item.ToolTip = item.Text;
                var text_search_len = item.Text.Length;
                int max_width = 62;
                if (text_search_len <= 4)
                {
                    max_width = 62;
                }
                else if (text_search_len <= 6)
                {
                    max_width = 74;
                }
                else
                {
                    max_width = 80;
                }
                can_width -= max_width;
                // The same fill-then-overflow rule applies here, with a threshold of 10 instead of
                // 16.
                if (can_width > 10 && !ismorefanout)
                {
                    this.Children.Add(item);
                    if (first_maingraphtoggle == null)
                    {
                        first_maingraphtoggle = item;
                    }

                }
                else
                {
                    ismorefanout = true;
                    MenuItem menu_item;
                    if (current_main_menu_index < main_menuitems.Count)
                    {
                        menu_item = main_menuitems[current_main_menu_index];
                    }
                    else
                    {
                        menu_item = CreateMenuItemMain();
                        main_menuitems.Add(menu_item);
                    }
                    menu_item.Header = item.Text;
                    dic_name_to_btn[item.Text] = item;
                    main_menu.Items.Add(menu_item);
                    toggle_btn_main_faned_out = true;
                    current_main_menu_index++;
                }
            }


            if (toggle_btn_main_faned_out)
            {
                if (main_btn_more == null)
                {
                    main_btn_more = new Label
                    {
                        Width = 16,
                        Height = 20,
                        Content = new Label
                        {
                            Content = new WeldalioIcon("DrawingGroup.RightDoubleArrow")
                        },
                        Margin = new Thickness(1, 0, 10, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                    };
                    main_btn_more.ContextMenu = main_menu;
                    main_btn_more.PreviewMouseLeftButtonDown += (sender1, e1) =>
                    {
                        main_menu.IsOpen = true;
                        main_menu.PlacementTarget = main_btn_more;
                    };
                    main_menu.IsVisibleChanged += (sender2, e2) =>
                    {
                        if ((bool)e2.NewValue)
                        {
                            foreach (var kv in main_menu.Items)
                            {
                                MenuItem menu_item = kv as MenuItem;
                                if (menu_item != null)
                                {
                                    IconToggleButton icon_btn = null;
                                    if (dic_name_to_btn.TryGetValue((string)menu_item.Header, out icon_btn))
                                    {
                                        menu_item.IsChecked = (bool)icon_btn.IsChecked;
                                    }
                                }
                            }
                        }
                        ConsoleEvents.InvokeScalableDockContextMenuOpenStatus((bool)e2.NewValue);
                    };
                }                
                this.Children.Add(main_btn_more);
            }

            // The first shown main-group button gets a 20 left margin only when no first-row
            // overflow label sits before it.
            if (first_maingraphtoggle != null)
            {
                if (!toggle_btn_index_faned_out)
                {
                    first_maingraphtoggle.Margin = new Thickness(20, 0, 0, 0);
                }
                else
                {
                    first_maingraphtoggle.Margin = new Thickness(0, 0, 0, 0);
                }
            }
            // The manager button goes in last, docked right, and only if anything else was placed.
            if (this.Children.Count >0)
            {
                DockPanel.SetDock(IndexManagerBtn, Dock.Right);
                this.Children.Add(IndexManagerBtn);
            }
        }
        /// <summary>
        /// 创建一个主图指标菜单
        /// </summary>
        /// <returns></returns>
        private MenuItem CreateMenuItemMain()
        {
            MenuItem new_menu_item = new MenuItem();
            new_menu_item.Click += (sender1, e1) =>
            {
                // The Click handler turns on a main-group button through its menu unless 3 or more
                // main-group buttons are already checked. A scan that meets any button whose Tag
                // is in list_system_packname stops at once and lifts the limit.
                int cnt_checked = 0;
                bool has_sys_pack = false;
                foreach (var btn_toggle in list_toggle_btn)
                {
                    var pack_name = btn_toggle.Tag.ToString();

                    if (system_variable_instance.instance.list_system_packname.Contains(pack_name))
                    {
                        has_sys_pack = true;
                        break;
                    }
                    if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(btn_toggle.Tag.ToString()))
                    {
                        if (btn_toggle.IsChecked.GetValueOrDefault()==true)
                        {
                            cnt_checked++;
                        }
                    }
                }
                // new_menu_item.IsChecked holds the state copied when the menu opened, so the
                // limit only blocks turning a button on. For example, with 3 already checked,
                // choosing a fourth unchecked item shows the tip and returns, while unchecking one
                // of the 3 proceeds.
                if (!has_sys_pack && !new_menu_item.IsChecked && cnt_checked >= 3)
                {
                    TippBox.Show("Common.TipBox.MainReachMaxIndexNum", Application.Current.MainWindow, System.Windows.Controls.Primitives.PlacementMode.Center, 1);
                    return;
                }
                // The sender's header, not a captured name, picks the button, because pooled items
                // change headers between resizes.
                var header_menu_item = sender1 as MenuItem;
                IconToggleButton icon_btn = null;
                if (dic_name_to_btn.TryGetValue(header_menu_item.Header.ToString(), out icon_btn))
                {
                    var new_value = !icon_btn.IsChecked.GetValueOrDefault();
                    if (new_value)
                    {
                        // The tracking action is sent only when the button is being switched on.
                        BratenorControl.SendActionInPage(24867, BratenorBurying.Click, new string[] { header_menu_item.Header.ToString(), "指标" });
                    }
                   
                    // IsMenuButtonClicked is set before IsChecked changes, so the change is
                    // flagged as coming from the menu.
                    icon_btn.IsMenuButtonClicked = true;
                    icon_btn.IsChecked = new_value;
                }
            };
            return new_menu_item;
        }

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="sender1"></param>
        /// <param name="e1"></param>
        private void IndexMenuClicked(object sender1, EventArgs e1)
        {
            // The first-row menu path looks up the button by the clicked item's current header and
            // toggles it.
            var header_menu_item = sender1 as MenuItem;
            IconToggleButton icon_btn = null;
            if (dic_name_to_btn.TryGetValue(header_menu_item.Header.ToString(), out icon_btn))
            {
                var new_value = !icon_btn.IsChecked.GetValueOrDefault();
                if (new_value)
                {
                    BratenorControl.SendActionInPage(24867, BratenorBurying.Click, new string[] { header_menu_item.Header.ToString(), "指标" });
                }
                
                // The flag is raised only around the IsChecked assignment and then lowered.
                icon_btn.IsMenuButtonClicked = true;
                icon_btn.IsChecked = new_value;
                icon_btn.IsMenuButtonClicked = false;
            }
        }
        /// <summary>
        /// All pooled first-row items share one named handler; it reads the sender, so reuse under
        /// a new header is fine.
        /// </summary>
        private MenuItem CreateMenuItemIndex()
        {
            MenuItem new_menu_item = new MenuItem();
            new_menu_item.Click += IndexMenuClicked;
            return new_menu_item;
            
        }
    }
}
