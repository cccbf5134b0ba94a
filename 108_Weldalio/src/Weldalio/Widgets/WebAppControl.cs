/*
 * Builds the panel for adding web apps to the shared WebAppsData lists. The top part takes a URL
 * and an optional name; its button checks the app count limit, parses the URL, runs the
 * content-security check on both fields, adds a new item through WebAppManager and hides the host
 * window. Below it, init_sys_control builds one grid of system apps per app type into
 * WebAppsData.sysAppTag and records each app's add/undo button in SystemButtonDic by id. That step
 * must run before the tab pages are created, because each page's content is read from sysAppTag. A
 * row of PageTag controls replaces the hidden tab headers. Each system-app button switches between
 * add and undo and notifies every IDiscoveryModifyNotity in the main window. set_system_app_status
 * and recovery_system_app_status let callers sync a button's state by app id.
 */
using LightweightJsonConverter;
using Weldalio.CompositeControl;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class WebAppControl : UserControl
    {
        /// <summary>
        /// Holds one PageTag per app type in a single row with equal star columns. The tag for type
        /// key k goes in column k-1, so keys are expected to run 1..N without gaps.
        /// </summary>
        private Grid tag_dock_panel = new Grid();

        /// <summary>
        /// App id to that system app's add/undo button, filled by make_app_item and cleared by
        /// init_sys_control. Ids must be unique across sysAppList, because Dictionary.Add throws on
        /// a repeated key.
        /// </summary>
        private Dictionary<Guid, Button> SystemButtonDic = new Dictionary<Guid, Button>();

        private WaterMarkTextBox tb_name;

        private WaterMarkTextBox tb_url;

        /// <summary>
        /// The limit on WebAppsData.appList size shared by both add paths. It starts at 0, so until
        /// a caller sets it, every add attempt shows the no-more tip.
        /// </summary>
        public int max_count;

        public WebAppControl()
        {
            this.tag_dock_panel.RowDefinitions.Add(
                            new RowDefinition()
                            );




            var dp = new DockPanel { LastChildFill = false };

            dp.MinWidth = 500;
            var txt1 = new TextBlock { Margin = new Thickness(0, 20, 0, 0), FontWeight = FontWeights.Bold };
            txt1.SetResourceReference(TextBlock.TextProperty, "DiscoveryWidget.AddApp");
            dp.AddChild(txt1);

            tb_url = new WaterMarkTextBox("DiscoveryWidget.EnterUrl") { Margin = new Thickness(0, 10, 0, 0), MainHeight = 27 };
            tb_url.tb_main.SetForegroundKey(BrushKeys.C2);
            dp.AddChild(this.tb_url);


            var dock_panel = new DockPanel { Margin = new Thickness(0, 5, 0, 0) };
            dock_panel.LastChildFill = false;

            tb_name = new WaterMarkTextBox("DiscoveryWidget.EnterName") { Width = 150, MainHeight = 27 };
            tb_name.tb_main.SetForegroundKey(BrushKeys.C2);
            dock_panel.AddChild(this.tb_name, Dock.Left);


            WeldalioPrimaryButton custom_button = new WeldalioPrimaryButton();

            // The checks run in order and each failure returns early with a tip or focus: count
            // limit, URL parse, then the content-security check on the URL text and then on the
            // name text.
            custom_button.Click += async (sender, e) =>
            {
                if (WebAppsData.appList.Count >= max_count)
                {
                    TippBox.Show("Common.TipBox.NoMore", "", custom_button);
                    return;
                }

                // A missing scheme is filled in as http, for this check and for the stored Url.
                string prifex = this.tb_url.Text;
                try
                {
                    if (!prifex.StartsWith("http://") && !prifex.StartsWith("https://"))
                        prifex = "http://" + prifex;

                    Uri uri = new Uri(prifex);
                    uri.IsWellFormedOriginalString();
                }
                catch
                {
                    TippBox.Show("Common.TipBox.CorrentUrl", "", custom_button);
                    return;
                }

                // The security check is given the raw textbox text, not the scheme-prefixed string
                // stored in Url.
                if (!await ContentSecurityTip.ContentSecurityTipAsync(SecurityAppId.Discovery_Search, tb_url.Text, tb_url))
                {
                    tb_url.SetFocus();
                    return;
                }
                if (!await ContentSecurityTip.ContentSecurityTipAsync(SecurityAppId.Discovery_Search, tb_name.Text, tb_name))
                {
                    tb_name.SetFocus();
                    return;
                }
                // A name that is empty or only whitespace falls back to the raw URL text. The icon
                // is always the default browser icon.
                var item = new WebAppItem()
                {
                    name = string.IsNullOrEmpty(tb_name.Text.Trim()) ? tb_url.Text : tb_name.Text,
                    Url = prifex,
                    thumbnail = WebIcon.DefaultBrowser,
                    apptype = -1,
                };
                WebAppManager.instance.Add(item);
                // The parent window is hidden, not closed, so it and this control survive. The
                // inputs keep their text until clean is called.
                WeldalioWindow.GetParentWindow(sender as Button).Visibility = Visibility.Hidden;
                WeldalioBratenor.Current.SendActionInPage(24911, BratenorInputDevice.Point, BratenorUserInput.LeftMouseDown, BratenorBurying.Widget, tb_url.Text, "添加网址");
            };
            dock_panel.AddChild(custom_button, Dock.Right);

            dp.AddChild(dock_panel);


            this.init_sys_control();

            var txt2 = new TextBlock { Margin = new Thickness(0, 20, 0, 0), FontWeight = FontWeights.Bold };
            txt2.SetResourceReference(TextBlock.TextProperty, "DiscoveryWidget.SystemApp");
            dp.AddChild(txt2);

            var tab_page = new TabControl();
            tab_page.BorderThickness = ThickNessHelper.zero;
            // Guards the division below. For example, 4 types give each column a star weight of
            // 25.
            if (WebAppsData.apptype.Count != 0)
            {
                double percent = 1d / WebAppsData.apptype.Count * 100;
                Helpers.LoopAction(WebAppsData.apptype.Count, () =>
                {
                    this.tag_dock_panel.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(percent, GridUnitType.Star)
                    });
                });
            }

            // Ordering by key puts the tab pages in the same order as the tags, so the tab for key
            // k sits at Items[k-1].
            foreach (var item in WebAppsData.apptype.OrderBy(it => it.Key))
            {
                PageTag pt = new PageTag()
                {
                    Content = item.Value,
                    Tag = item.Key,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                };
                tab_page.Items.Add(new TabItem()
                {
                    Header = "",
                    Tag = item.Key,
                    Content = WebAppsData.sysAppTag[item.Key],
                });
                // The tag's Tag holds its type key, which maps back to the matching tab page by
                // index key-1.
                pt.Click += async (sender, e) =>
                {
                    int index = (int)(sender as PageTag).Tag;
                    (tab_page.Items[index - 1] as TabItem).IsSelected = true;
                };
                this.tag_dock_panel.AddElement(pt, item.Key - 1, 0);
            }

            this.tag_dock_panel.Margin = new Thickness(0, 10, 0, 0);
            // The first tag is checked to match SelectedIndex 0 set below.
            if (this.tag_dock_panel.Children.Count != 0)
                (this.tag_dock_panel.Children[0] as PageTag).IsChecked = true;
            tab_page.Margin = new Thickness(0, 10, 0, 0);
            tab_page.SetBackgroundKey(BrushKeys.Transparent);
            tab_page.SelectedIndex = 0;
            // With the tab strip hidden, the tag row above is the only way to change pages.
            tab_page.HideHeader();
            dp.AddChild(this.tag_dock_panel);
            dp.AddChild(tab_page);

            this.HorizontalContentAlignment = HorizontalAlignment.Center;
            this.Content = dp;
        }
        public WebAppControl(WebAppItem item)
        {
        }
        /// <summary>
        /// 给输入框聚焦
        /// </summary>
        public void focus()
        {
            tb_url.SetFocus();
        }

        /// <summary>
        /// 清空输入框
        /// </summary>
        public void clean()
        {
            this.tb_name.Text = "";
            this.tb_url.Text = "";
        }
        /// <summary>
        /// Lays apps out in 4 equal columns with ceiling(count/4) rows. For example, 9 apps give
        /// (8/4)+1 = 3 rows, and the fifth app (index 4) lands in column 0, row 1. An empty list
        /// still gets one row, since -1/4 truncates to 0.
        /// </summary>
        private Grid make_applist(List<WebAppItem> list)
        {
            int col_num = 4;

            double percent = (1d) / col_num * 100;

            Grid grid = new Grid() { Margin = ThickNessHelper.zero };
            int row_num = ((list.Count - 1) / col_num) + 1;

            Helpers.LoopAction(col_num, () =>
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(percent, GridUnitType.Star)
                });
            });
            Helpers.LoopAction(row_num, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition());
            });

            int index = 0;
            foreach (var item in list)
            {
                // An app counts as added when an item with the same id is already in appList,
                // which picks the button's initial text and color.
                bool already_added = WebAppsData.appList.Any(it => it.id.Equals(item.id));
                grid.AddElement(make_app_item(item, already_added), index % col_num, index / col_num);
                index++;
            }

            return grid;
        }
        /// <summary>
        /// For an unknown id, FirstOrDefault returns a default pair whose Value is null, so nothing
        /// changes.
        /// </summary>
        public void recovery_system_app_status(WebAppItem item)
        {
            Button but = SystemButtonDic.FirstOrDefault(it => it.Key.Equals(item.id)).Value;

            if (but != null)
            {
                but.SetContentKey("Common.Add");
                but.SetBackgroundKey(BrushKeys.T3);
            }
        }
        public void set_system_app_status(WebAppItem item)
        {
            Button but = SystemButtonDic.FirstOrDefault(it => it.Key.Equals(item.id)).Value;
            if (but != null)
            {
                but.SetContentKey("Common.UndoAdd");
                but.SetBackgroundKey(BrushKeys.F3);
            }
        }
        /// <summary>
        /// The button's Tag carries the item, and the click handler reads the app back from it.
        /// </summary>
        private DockPanel make_app_item(WebAppItem item, bool is_already_added)
        {
            DockPanel dp = new DockPanel();
            dp.HorizontalAlignment = HorizontalAlignment.Left;
            //图标
            Label imgLabel = new Label();
            if (string.IsNullOrEmpty(item.thumbnail))
                imgLabel.Content = new WeldalioIconConst("DrawingGroup.DefaultBrowser") { Width = 90, Height = 90 };
            else
                imgLabel.Content = new WeldalioIconConst(item.thumbnail) { Width = 90, Height = 90 };


            imgLabel.Width = 90;
            imgLabel.Height = 90;

            dp.AddChild(imgLabel, Dock.Left);


            //名称
            Label txtlbl = new Label();
            txtlbl.Content = item.name;
            txtlbl.HorizontalAlignment = HorizontalAlignment.Center;
            txtlbl.VerticalAlignment = VerticalAlignment.Center;
            dp.AddChild(txtlbl, Dock.Left);


            //添加按钮    
            Button add = new Button();
            add.Tag = item;
            add.SetBackgroundKey(BrushKeys.T3);
            add.SetContentKey("Common.Add");
            add.MinWidth = 68;

            add.VerticalAlignment = VerticalAlignment.Center;
            add.HorizontalAlignment = HorizontalAlignment.Center;
            if (is_already_added)
            {
                add.SetContentKey("Common.UndoAdd");
                add.SetBackgroundKey(BrushKeys.F3);
            }

            dp.AddChild(add, Dock.Left);
            add.Click += (sender, e) =>
            {
                Button but = sender as Button;
                WebAppItem info = (sender as FrameworkElement).Tag as WebAppItem;
                // The button's mode is read from its displayed text: it is compared with the
                // current localized string for Common.Add, and any other text is handled as undo.
                if (add.Content.ToString() == Theme.Strings["Common.Add"])//（修改）添加，在此处不需要特殊处理
                {
                    if (WebAppsData.appList.Count >= max_count)
                    {
                        TippBox.Show("Common.TipBox.NoMore", "", but, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                        return;
                    }
                    // The button flips, and listeners are notified, only when the manager reports
                    // the add succeeded. Otherwise the button keeps its state.
                    if (WebAppManager.instance.Add(info))
                    {
                        // Every logical descendant of the main window that implements
                        // IDiscoveryModifyNotity is told about the change, so other discovery
                        // views can update.
                        var findLogicChildren = LogicTreeHelpers.FindLogicChildren<IDiscoveryModifyNotity>(Application.Current.MainWindow);
                        foreach (var child in findLogicChildren)
                        {
                            child.NotifyToControl(OpType.Add, info);
                        }

                        but.SetContentKey("Common.UndoAdd");
                        but.SetBackgroundKey(BrushKeys.F3);
                    }

                }
                else
                {
                    if (WebAppManager.instance.Remove(info))
                    {
                        var findLogicChildren = LogicTreeHelpers.FindLogicChildren<IDiscoveryModifyNotity>(Application.Current.MainWindow);
                        foreach (var child in findLogicChildren)
                        {
                            child.NotifyToControl(OpType.Remove, info);
                        }
                        but.SetContentKey("Common.Add");
                        but.SetBackgroundKey(BrushKeys.T3);
                    }
                }

            };
            SystemButtonDic.Add(item.id, add);
            return dp;
        }

        /// <summary>
        /// Rebuilds the per-type grids from sysAppList, replacing everything previously in
        /// sysAppTag and SystemButtonDic. An app whose apptype matches no key in apptype gets no
        /// grid or button. Always returns true.
        /// </summary>
        public bool init_sys_control()
        {
            this.SystemButtonDic.Clear();
            WebAppsData.sysAppTag.Clear();

            foreach (var item in WebAppsData.apptype)
            {
                var ienurator = from it in WebAppsData.sysAppList
                                where it.apptype == item.Key
                                select it;
                WebAppsData.sysAppTag.Add(item.Key, make_applist(ienurator.ToList()));
            }

            return true;
        }
    }
}
