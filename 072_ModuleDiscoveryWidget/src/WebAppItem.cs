/*
 * Builds a WPF panel for adding web apps. At the top is a URL and name form. Below it, a row of
 * tab buttons switches between grids of built-in apps grouped by type, all read from the static
 * WebAppsData collections. A custom entry gets a scheme if it lacks one, is wrapped as a
 * WebAppItem of type -1 and handed to WebAppManager.instance, and then the hosting window is
 * hidden. Each built-in app gets a toggle button stored by id in SystemButtonDic, so outside code
 * can restyle it through recovery_system_app_status and set_system_app_status.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.Context.Misc;
using Weldalio.CompositeControl;

namespace Module.DiscoveryWidget
{
    public class WebAppControl : UserControl
    {
        /// <summary>
        /// Upper limit on WebAppsData.appList.Count, checked by both add paths; at its default of 0
        /// every add is refused, so the owner must set it.
        /// </summary>
        public int max_count;
        /// <summary>
        /// Holds one PageTag per app type, each in its own equal-width column of a single row;
        /// clicking a tag selects the matching tab.
        /// </summary>
        Grid tag_dock_panel = new Grid();
        /// <summary>
        /// Maps each built-in app id to its add/remove button so state changes made elsewhere can
        /// restyle it; rebuilt by init_sys_control.
        /// </summary>
        Dictionary<Guid, Button> SystemButtonDic = new Dictionary<Guid, Button>();
        public WebAppControl()
        {
            tag_dock_panel.RowDefinitions.Add(new RowDefinition());
            DockPanel dock_panel = new DockPanel
            {
                LastChildFill = false,
                Width = 500D,
            };

            TextBlock tb_add = new TextBlock()
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontWeight = FontWeights.Bold,

            };
            tb_add.SetResourceReference(TextBlock.TextProperty, "DiscoveryWidget.AddApp");
            dock_panel.AddChild(tb_add, Dock.Top);

            tb_url = new WaterMarkTextBox("DiscoveryWidget.EnterUrl")
            {
                Margin = new Thickness(0, 10, 0, 0),
                MainHeight = 27,
            };
            tb_url.tb_main.SetForegroundKey("BaseBrush.012");

            dock_panel.AddChild(tb_url, Dock.Top);
            DockPanel dock_tb = new DockPanel()
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
            dock_tb.LastChildFill = false;
            tb_name = new WaterMarkTextBox("DiscoveryWidget.EnterName")
            {
                Width = 150,
                MainHeight = 27,
            };
            tb_name.tb_main.SetForegroundKey("BaseBrush.012");
            dock_tb.AddChild(tb_name, Dock.Left);

            var custom_button = new OkButton();
            custom_button.Click += (sender, e) =>
            {
                if (WebAppsData.appList.Count >= max_count)
                {
                    new TippBox("Common.TipBox.NoMore", custom_button).Show();
                    return;
                }
                WebAppItem web_appitem;
                string url;
                try
                {

                    url = tb_url.Text;
                    if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                    {
                        url = "http://" + url;
                    }
                    Uri uri = new Uri(url);

                    uri.IsWellFormedOriginalString();



                }
                catch
                {
                    new TippBox("Common.TipBox.CorrentUrl", custom_button).Show();
                    return;
                }

                web_appitem = new WebAppItem()
                {
                    name = (string.IsNullOrEmpty(tb_name.Text.Trim())) ? tb_url.Text : tb_name.Text,
                    Url = url,
                    thumbnail = WebIcon.DefaultBrowser,
                    apptype = -1
                };

                WebAppManager.instance.add(web_appitem);
                (sender as Button).get_nearest_parent_with_type<WeldalioWindow>().Visibility = Visibility.Hidden;

                //BRATENOR NEW ACTION
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Check, BratenorBurying.BuryingPoint, tb_url.Text, "添加网址");
            };
            dock_tb.AddChild(custom_button, Dock.Right);
            // Enter pressed anywhere inside the control raises Click on the OK button, so it
            // passes through the same limit and URL checks as a mouse click.
            this.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key.Equals(Key.Return))
                {
                    RoutedEventArgs args = new RoutedEventArgs(Button.ClickEvent);
                    custom_button.RaiseEvent(args);
                }
            };
            dock_panel.AddChild(dock_tb, Dock.Top);
            // Must run before the tab loop below, because that loop reads each type's grid from
            // WebAppsData.sysAppTag, which this call rebuilds.
            init_sys_control();
            TextBlock tb_system = new TextBlock()
            {
                Margin = new Thickness(0, 20, 0, 0),
                FontWeight = FontWeights.Bold,
            };
            tb_system.SetResourceReference(TextBlock.TextProperty, "DiscoveryWidget.SystemApp");

            dock_panel.AddChild(tb_system, Dock.Top);

            TabControl tabControl = new TabControl
            {
                BorderThickness = new Thickness(0),
            };

            if (WebAppsData.apptype.Count > 0)
            {
                // Star widths are relative, so every column gets the same share; with 3 types each
                // gets 33.3.
                double percent = (1.0 / WebAppsData.apptype.Count) * 100;
                Helpers.LoopAction(WebAppsData.apptype.Count, () =>
                {
                    tag_dock_panel.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(percent, GridUnitType.Star)
                    });
                });

            }

            // Keys are used as 1-based positions: key k goes to column k-1 and its tab is item
            // k-1, which lines up only when the keys run 1..n without gaps.
            foreach (var item in WebAppsData.apptype.OrderBy(it => it.Key))
            {
                PageTag tag = new PageTag()
                {
                    Content = item.Value,
                    Tag = item.Key,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                };
                // Headers stay empty because HideHeader hides the tab strip; the PageTag row does
                // the switching.
                var tabItem = new TabItem() { Header = "", Tag = item.Key, Content = WebAppsData.sysAppTag[item.Key] };

                tabControl.Items.Add(tabItem);
                tag.Click += (sender, e) =>
                {
                    int idx = (int)(sender as PageTag).Tag;
                    (tabControl.Items[idx-1] as TabItem).IsSelected = true;
                };

                tag_dock_panel.AddElement(tag, item.Key - 1, 0);
            }

            tag_dock_panel.Margin = new Thickness(0, 10, 0, 0);
            (tag_dock_panel.Children[0] as PageTag).IsChecked = true;
            tabControl.Margin = new Thickness(0, 10, 0, 0);
            tabControl.SetBackgroundKey("Brush.Transparent");
            tabControl.SelectedIndex = 0;
            tabControl.HideHeader();
            dock_panel.AddChild(tag_dock_panel, Dock.Top);
            dock_panel.AddChild(tabControl, Dock.Top);
            this.HorizontalContentAlignment = HorizontalAlignment.Center;
            this.Content = dock_panel;
        }

        public WebAppControl(WebAppItem item)
        {
        }

        public void clean()
        {
            tb_name.Text = "";
            tb_url.Text = "";
        }

        public void focus()
        {
            tb_url.SetFocus();
        }

        private Grid make_applist(List<WebAppItem> list)
        {
            int count = 4;
            double percent = (1.0 / count) * 100;

            Grid grid = new Grid
            {
                Margin = new Thickness(0),
            };

            // Rows needed to hold the list at four per row, rounded up: 9 apps gives 8/4+1 = 3
            // rows, and an empty list gives -1/4+1 = 1 row because integer division truncates
            // toward zero.
            int bl = (list.Count - 1) / count + 1;

            Helpers.LoopAction(count, () =>
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(percent, GridUnitType.Star)
                });
            });

            Helpers.LoopAction(bl, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition());
            });


            int icount = list.Count;
            for (int i = 0; i < list.Count; i++)
            {
                WebAppItem item = list[i];
                // Apps already in appList are matched by id so that their button starts in the
                // remove state.
                var exist = WebAppsData.appList.Any(it => it.id.Equals(item.id));
                var element = make_app_item(item, exist);
                // Items fill row by row; for example, index 5 lands in column 1 of row 1.
                grid.AddElement(element, i % count, i / count);
            }
            return grid;

        }
        /// <summary>
        /// Returns the item's button to the add label and highlight background; its label must
        /// match the text the click handler compares against to take the add branch.
        /// </summary>
        public void recovery_system_app_status(WebAppItem item)
        {
            // A missing id yields a default pair whose Value is null, so unknown items are
            // ignored.
            var button = SystemButtonDic.FirstOrDefault(it => it.Key.Equals(item.id)).Value;
            if (button != null)
            {
                button.Content = "添加";
                button.SetBackgroundKey("Brush.HighLight");
            }
        }

        /// <summary>
        /// Puts the item's button into the remove state, the inverse of recovery_system_app_status.
        /// </summary>
        public void set_system_app_status(WebAppItem item)
        {
            var button = SystemButtonDic.FirstOrDefault(it => it.Key.Equals(item.id)).Value;
            if (button != null)
            {
                button.Content = "取消添加";
                button.SetBackgroundKey("Brush.Control");
            }
        }
        private DockPanel make_app_item(WebAppItem item, bool is_already_added)
        {
            DockPanel panel = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            // An empty thumbnail falls back to the default browser drawing.
            Label img = new Label()
            {
                Content = !string.IsNullOrEmpty(item.thumbnail) ? new WeldalioIconConst(item.thumbnail) : new WeldalioIconConst("DrawingGroup.DefaultBrowser"),
                Width = 90,
                Height = 90,
            };
            panel.AddChild(img, Dock.Top);

            Label tb_name = new Label()
            {
                Content = item.name,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            panel.AddChild(tb_name, Dock.Top);

            Button add = new Button()
            {
                Tag = item,
                Width = 68,
            };
            add.SetBackgroundKey("Brush.HighLight");
            add.SetContentKey("Common.Add");
            // Already-added apps start with the remove label and the control background.
            if (is_already_added)
            {
                add.Content = "取消添加";
                add.SetBackgroundKey("Brush.Control");
            }
            panel.AddChild(add, Dock.Top);

            add.Click += (sender, e) =>
            {
                Button button = (sender as Button);
                WebAppItem webappitem = button.Tag as WebAppItem;

                // The button's current label text serves as its state: the add branch runs only
                // when the label equals the exact add string, and any other label takes the remove
                // branch.
                if (add.Content.ToString() == "添加")
                {

                    if (WebAppsData.appList.Count >= max_count)
                    {
                        new TippBox("Common.TipBox.NoMore", button).Show();
                        return;
                    }
                    // The button flips and listeners are notified only when the manager reports
                    // success; on false nothing changes.
                    if (WebAppManager.instance.add(webappitem))
                    {

                        // Every IDiscoveryModifyNotity in the main window's logical tree is told
                        // about the change so other views can update.
                        foreach (var m in Helpers.find_logic_children<IDiscoveryModifyNotity>(Application.Current.MainWindow))
                        {
                            m.NotifyToControl(OpType.ChoiceApp, webappitem);
                        }
                        button.Content = "取消添加";
                        button.SetBackgroundKey("Brush.Control");
                    }
                }
                else
                {
                    if (WebAppManager.instance.remove(webappitem))
                    {
                        foreach (var m in Helpers.find_logic_children<IDiscoveryModifyNotity>(Application.Current.MainWindow))
                        {
                            m.NotifyToControl(OpType.UnchoiceApp, webappitem);
                        }
                        button.Content = "添加";
                        button.SetBackgroundKey("Brush.HighLight");
                    }
                }

            };

            // Dictionary.Add throws on a repeated id, so built-in apps need unique ids.
            SystemButtonDic.Add(item.id, add);
            return panel;
        }
        public bool init_sys_control()
        {
            // Both maps are cleared first, so a repeated call rebuilds each type's grid and
            // buttons instead of adding duplicate keys.
            SystemButtonDic.Clear();
            WebAppsData.sysAppTag.Clear();

            foreach (var item in WebAppsData.apptype)
            {
                // Built-in apps are grouped by matching apptype to the type key; a type with no
                // apps still gets a one-row empty grid.
                var list = WebAppsData.sysAppList.Where(it => it.apptype.Equals(item.Key));
                WebAppsData.sysAppTag.Add(item.Key, make_applist(list.ToList()));
            }

            return true;
        }

        WaterMarkTextBox tb_name;
        WaterMarkTextBox tb_url;

        private void AddSysAppItem()
        {

        }
    }


    public class SystemAppControl : UserControl
    {
        public SystemAppControl()
        {


        }
    }
}
