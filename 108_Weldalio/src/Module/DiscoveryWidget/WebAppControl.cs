/*
 * Builds a web-app picker in code. The top part adds a custom entry from a URL box, a name box and
 * an OK button. Below it, a row of type tags switches a TabControl with its header hidden, and
 * each page is a grid of system apps for one app type. init_sys_control fills
 * WebAppsData.sysAppTag with those grids before the constructor reads them. Each system-app button
 * is recorded by app id so set_system_app_status and recovery_system_app_status can later flip its
 * caption and background. Every add path first compares WebAppsData.appList.Count with max_count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;
namespace Module.DiscoveryWidget
{
    public class WebAppControl : UserControl
    {
        /// <summary>
        /// Cap on WebAppsData.appList size, checked before each add. As a field it starts at 0, so
        /// until a caller sets it every add is refused with the NoMore tip.
        /// </summary>
        public int max_count;
        private WaterMarkTextBox tb_name;
        private WaterMarkTextBox tb_url;
        // 类型标签面板
        Grid tag_dock_panel = new Grid();
        // 按钮-应用对，记录已经添加的按钮，更新其状态
        private Dictionary<Guid, Button> SystemButtonDic = new Dictionary<Guid, Button>();
        
        /// <summary>
        /// Only the two text inputs are cleared; system-app button captions and backgrounds keep
        /// their current state.
        /// </summary>
        public void clean()
        {
            this.tb_name.Text = "";
            this.tb_url.Text = "";
        }
        public void focus()
        {
            this.tb_url.SetFocus();
        }
        public WebAppControl()
        {
            // The type-tag grid has exactly one row; one column per app type is added further
            // down.
            tag_dock_panel.RowDefinitions.Add(new RowDefinition());
            // 总面板
            DockPanel dockPanel_main = new DockPanel() { LastChildFill = false, Width = 500 };

            // 自定义网址面板：
            // 标题
            TextBlock text_block1 = new TextBlock() { Margin = new Thickness(0, 20, 0, 0), FontWeight = FontWeights.Bold};
            text_block1.SetResourceReference(TextBlock.TextProperty, "DiscoveryWidget.AddApp");
            dockPanel_main.AddChild(text_block1, Dock.Top);
            
            // 添加自定义网址
            // 自定义网址
            tb_url = new WaterMarkTextBox("DiscoveryWidget.EnterUrl") { Margin = new Thickness(0, 10, 0, 0), MainHeight = 27 };
            tb_url.tb_main.SetForegroundKey("BaseBrush.012");
            dockPanel_main.AddChild(tb_url, Dock.Top);
            // 添加自定义网址-自定义名称，添加按钮
            DockPanel dockPanel_customapp = new DockPanel() { Margin = new Thickness(0, 5, 0, 0) };
            dockPanel_customapp.LastChildFill = false;
            // 自定义名称：
            tb_name = new WaterMarkTextBox("DiscoveryWidget.EnterName") { Width = 150, MainHeight = 27 };
            tb_name.tb_main.SetForegroundKey("BaseBrush.012");
            
            dockPanel_customapp.AddChild(tb_name, Dock.Left);
            // 添加按钮
            OkButton custom_button = new OkButton();
            custom_button.Click += custom_button_click;
            dockPanel_customapp.AddChild(custom_button, Dock.Right);

            // PreviewKeyDown tunnels from the root, so Return pressed anywhere in the control,
            // including inside either text box, raises Click on the OK button and runs
            // custom_button_click.
            this.PreviewKeyDown += async (sender, e) =>
            {
                if (e.Key.Equals(Key.Return))
                {
                    RoutedEventArgs ee = new RoutedEventArgs(ButtonBase.ClickEvent);
                    custom_button.RaiseEvent(ee);
                }
            };
            dockPanel_main.AddChild(dockPanel_customapp, Dock.Top);
            // This must run before the tab loop below, which reads WebAppsData.sysAppTag[item.Key]
            // for each type and would fail on a key the rebuild had not added.
            init_sys_control();

            // 官方推荐标题：
            TextBlock text_block2 = new TextBlock() { Margin = new Thickness(0, 20, 0, 0), FontWeight = FontWeights.Bold};
            text_block2.SetResourceReference(TextBlock.TextProperty, "DiscoveryWidget.SystemApp");
            dockPanel_main.AddChild(text_block2, Dock.Top);

            TabControl tabControl = new TabControl() { BorderThickness = ThickNessHelper.zero };
            // 应用组浏览
            if (WebAppsData.apptype.Count != 0)
            {
                // Every type column gets the same star weight, so the columns share the width
                // equally; with 4 types each is 25*.
                double wi = 1.0 / WebAppsData.apptype.Count * 100;
                Helpers.LoopAction(WebAppsData.apptype.Count, () =>
                {
                    tag_dock_panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(wi, GridUnitType.Star) });
                });
            }
            foreach (var item in WebAppsData.apptype.OrderBy(it => it.Key))
            {
                // 添加类型按钮
                PageTag tag = new PageTag { Content = item.Value, Tag = item.Key, HorizontalContentAlignment = HorizontalAlignment.Center };
                
                
                // Tabs carry no header text because the header strip is hidden; the PageTag row
                // acts as the visible tab strip.
                tabControl.Items.Add(new WeldalioTabItem { Header = "", Tag = item.Key, Content = WebAppsData.sysAppTag[item.Key] });
                tag.Click += async (sender, e) =>
                {
                    // Maps a tag's key to tab index key - 1. This only lines up when apptype keys
                    // run 1..n with no gaps, since tabs are added in ascending key order starting
                    // at index 0.
                    int xx = int.Parse((sender as PageTag).Tag.ToString());
                    (tabControl.Items[xx - 1] as WeldalioTabItem).IsSelected = true;
                };
                // The tag goes into column key - 1 of the single row, matching the column set
                // created above.
                tag_dock_panel.AddElement(tag, item.Key - 1, 0);
            }
            tag_dock_panel.Margin = new Thickness(0, 10, 0, 0);
            // Children follow ascending key order, so the lowest-key tag is checked, in agreement
            // with SelectedIndex = 0 below.
            if (tag_dock_panel.Children.Count != 0)
                (tag_dock_panel.Children[0] as PageTag).IsChecked = true;
            tabControl.Margin = new Thickness(0, 10, 0, 0);
            tabControl.SetBackgroundKey(BrushKeys.Transparent);
            tabControl.SelectedIndex = 0;
            tabControl.HideHeader();
            dockPanel_main.AddChild(tag_dock_panel, Dock.Top);
            dockPanel_main.AddChild(tabControl, Dock.Top);
            this.HorizontalContentAlignment = HorizontalAlignment.Center;

            this.Content = dockPanel_main;
        }
        async void custom_button_click(object sender, RoutedEventArgs e)
        {
            // The limit is checked before the URL is parsed, so a full list refuses even a valid
            // URL.
            if (WebAppsData.appList.Count >= this.max_count)
            {
                new TippBox("Common.TipBox.NoMore", sender as Button).Show();
                return;
            }
            WebAppItem item;
            string url = tb_url.Text;
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url= ("http://" + url);
                }
                // The Uri constructor throws on a string it cannot parse, and the catch shows the
                // CorrentUrl tip and stops.
                Uri tmp = new Uri(url);
                tmp.IsWellFormedOriginalString();
                
            }
            catch
            {
                new TippBox("Common.TipBox.CorrentUrl", sender as Button).Show();
                return;
            }
            
            // A blank or whitespace name falls back to the raw URL text as typed, without the
            // prepended scheme, while Url keeps the normalized form.
            item = new WebAppItem
            {
                name = string.IsNullOrEmpty(tb_name.Text.Trim()) ? tb_url.Text : tb_name.Text,
                Url = url,
                thumbnail = WebIcon.DefaultBrowser,
                apptype = -1
            };
            WebAppManager.instance.add(item);
            // 关闭窗口
            WeldalioWindow.GetParentWindow(sender as Button).Visibility = Visibility.Hidden;
            // Reports a user-operation left click carrying the raw URL text and a fixed label.
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left_Click, BratenorBurying.User_Operation,
                new string[] { tb_url.Text, "添加网址" });
        }
        public WebAppControl(WebAppItem item)
        {


        }
        // 处理系统添加区域
        public bool init_sys_control()
        {
            // Both maps are cleared before rebuilding, so a second call does not hit duplicate
            // keys in Dictionary.Add.
            SystemButtonDic.Clear();
            WebAppsData.sysAppTag.Clear();
           
            foreach (KeyValuePair<int, string> apptype_item in WebAppsData.apptype)
            {
                // app组筛选
                var temp = WebAppsData.sysAppList.Where(it => it.apptype == apptype_item.Key);
                // Each type's grid is stored under its type key; an app whose apptype matches no
                // key appears on no page.
                WebAppsData.sysAppTag.Add(apptype_item.Key, make_applist(temp.ToList()));
                
                 
            }
            return true;
        }
        private Grid make_applist(List<WebAppItem> list)
        {
            // Lays out the apps four per row. The already-added flag for each app is computed here
            // from WebAppsData.appList by id.
            int col_number = 4;
            double width = 1.0 / col_number * 100;

            Grid tag_panel = new Grid() { Margin = ThickNessHelper.zero };
            // Integer division rounds the row count up: 9 apps give (8 / 4) + 1 = 3 rows. An empty
            // list gives (-1 / 4) + 1 = 1, because C# truncates toward zero.
            int row_count = (list.Count - 1) / col_number + 1;
            Helpers.LoopAction(col_number, () =>
            {
                tag_panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
            });
            Helpers.LoopAction(row_count, () =>
            {
                tag_panel.RowDefinitions.Add(new RowDefinition());
            });

            int i = 0;
            foreach (var it in list)
            {
                bool is_added = WebAppsData.appList.Any(x => x.id.Equals(it.id));
                // Items fill left to right, then down: item 5 is placed with i % 4 = 1 and i / 4 =
                // 1.
                tag_panel.AddElement(make_app_item(it, is_added), i % col_number, i / col_number);
                i++;
            }
            return tag_panel;
        }
        //恢复按钮状态，根据id查找按钮，修改为“添加”
        public void recovery_system_app_status(WebAppItem item) {
            // On a dictionary, FirstOrDefault with no match yields a default KeyValuePair whose
            // Value is null, which the check below skips.
            Button temp = SystemButtonDic.FirstOrDefault(it => it.Key.Equals(item.id)).Value;
            if (temp != null)
            {
                // Writes the literal caption rather than the Common.Add resource; any caption
                // other than "取消添加" makes the click handler treat the app as not added.
                temp.Content = "添加";
                temp.SetBackgroundKey(BrushKeys.HighLight);
            }
        }
        //设置按钮状态，根据id查找按钮，修改为“取消添加”
        public void set_system_app_status(WebAppItem item) {
            Button temp = SystemButtonDic.FirstOrDefault(it => it.Key.Equals(item.id)).Value;
            if (temp != null)
            {
                temp.Content = "取消添加";
                temp.SetBackgroundKey(BrushKeys.Control);
            }
        }
        // 生成一组按钮
        private DockPanel make_app_item(WebAppItem item, bool is_already_added)
        {
            // 主面板
            DockPanel tag_dock_panel = new DockPanel() {HorizontalAlignment=HorizontalAlignment.Left};
            // 图片和文字     
            var text_pic = new Label
            {
                Content = !string.IsNullOrEmpty(item.thumbnail) ? new WeldalioIconConst(item.thumbnail) : new WeldalioIconConst("DrawingGroup.DefaultBrowser")
            };
            text_pic.Width = 90;
            text_pic.Height = 90;
            tag_dock_panel.AddChild(text_pic, Dock.Top);
             Label text = new Label { Content = item.name ,HorizontalAlignment=HorizontalAlignment.Center};
            tag_dock_panel.AddChild(text, Dock.Top);

            // 添加按钮
            Button add = new Button{ Tag = item,Width=68};
            // The resource caption is applied first and then overwritten for apps already in
            // appList.
            add.SetBackgroundKey(BrushKeys.HighLight);
            add.SetContentKey("Common.Add");
            if (is_already_added)
            {
                add.Content = "取消添加";
                add.SetBackgroundKey(BrushKeys.Control);
            }
            tag_dock_panel.AddChild(add, Dock.Top);
            //为当前按钮适配取消添加
            add.Click += async (sender, e) =>
            {
                Button btn = sender as Button;
                WebAppItem app = btn.Tag as WebAppItem;
                // The button's caption is its state: "取消添加" means added and triggers a remove,
                // and any other caption is treated as not yet added.
                if (add.Content.ToString() != "取消添加")
                {
                    // Only the add branch enforces max_count; removing is always allowed.
                    if (WebAppsData.appList.Count >= this.max_count)
                    {
                        new TippBox("Common.TipBox.NoMore", btn).Show();
                        return;
                    }
                    // The caption and background change only when the manager reports success, so
                    // a failed add or remove leaves the button as it was.
                    if (WebAppManager.instance.add(app))
                    {
                        // Every IDiscoveryModifyNotity among the main window's logical children is
                        // told of the change so other views can update.
                        foreach (var mngr in Application.Current.MainWindow.find_logic_children<IDiscoveryModifyNotity>())
                        {
                            mngr.NotifyToControl(OpType.add, app);
                        }
                        btn.Content = "取消添加";
                        btn.SetBackgroundKey(BrushKeys.Control);
                    }
                }
                else if (WebAppManager.instance.remove(app))
                {
                    foreach (var mngr in Application.Current.MainWindow.find_logic_children<IDiscoveryModifyNotity>())
                    {
                        mngr.NotifyToControl(OpType.remove, app);
                    }
                    btn.Content = "添加";
                    btn.SetBackgroundKey(BrushKeys.HighLight);
                }
            };
            // Dictionary.Add throws on a repeated key, so app ids must be unique across sysAppList
            // within one rebuild.
            SystemButtonDic.Add(item.id, add);
            return tag_dock_panel;
        }

        private void AddSysAppItem()
        {

        }
    }

}
