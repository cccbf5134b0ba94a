/*
 * Lets the user pick blocks for the watch assistant: a left tree lists local custom blocks and
 * strategy blocks from BlockStockManager, a search box lists matching blocks from three sources,
 * and a right list holds the chosen ones. Each add icon carries its code, name and question joined
 * by '.', and clicking it goes through AddRightBlock and CreateRightBlock, which record the block
 * in the static config list, raise ChooseBlock with true and append a row with a minus icon.
 * Removing one row, or all rows, deletes the config entry, raises ChooseBlock with false and shows
 * the matching add icons again through IsWeldalioIconVistbility. On construction the list is
 * cleared and, when the per-account JSON file exists, refilled from it before the tree rows are
 * built, so blocks already chosen start with their add icon hidden.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Weldalio.Widgets.NewElfKeyBoard;
using Weldalio.Widgets.NewElfKeyBoard.StockPool;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming.Attach;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets.WatchAssist
{
    /// <summary>
    /// 盯盘助手板块编辑
    /// </summary>
    public partial class WatchAssistPlateEdit : UserControl
    {
        #region 声明事件
        /// <summary>
        /// 设置主版块第三版块
        /// </summary>
        /// <param name="tag">板块编码</param>
        /// <param name="text">板块名称</param>
        /// <param name="state">是否显示</param>
        public delegate void ChooseBlockEventHandler(string tag, string text, bool state);

        /// <summary>
        /// 选择板块事件
        /// </summary>
        public event ChooseBlockEventHandler ChooseBlock;
        #endregion

        #region 变量声明
        /// <summary>
        /// 记录板块配置
        /// </summary>
        public static List<Config> config = new List<Config>();
        /// <summary>
        /// 新增删除按钮
        /// </summary>
        WeldalioIcon _weldalioIcon = new WeldalioIcon("DrawingGroup.Delete")
        {
            Margin = new Thickness(78, 8, 16, 0)
        };
        /// <summary>
        /// 搜索框键盘
        /// </summary>
        NewElfKeyBoard.StockPool.ElfBoardCachePool elf = new NewElfKeyBoard.StockPool.ElfBoardCachePool(NewElfKeyBoard.StockFromWhereType.FunctionalPlate, NewElfKeyBoard.PoolDisplayType.ElfCache)
        {
            Priority = 10
        };
        /// <summary>
        /// 编辑板块下拉框值
        /// </summary>
        ScrollViewer scrollViewer = new ScrollViewer()
        {
            Margin = new Thickness(16, 0, 0, 0),
            Width = 200,
            Height = 290,
        };
        /// <summary>
        /// 上下边框
        /// </summary>
        Border border = new Border()
        {
            BorderThickness = new Thickness(1, 0, 1, 1),
            Margin = new Thickness(16, 0, 0, 0),
            Width = 200,
            Height = 290,
        };
        #endregion 

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public WatchAssistPlateEdit()
        {
            InitializeComponent();
            // InitializeComponent has to run first, because LoadDefaultConfig uses the named
            // elements it sets up, such as Panel, Input, Items and PlateItems.
            LoadDefaultConfig();
        }

        /// <summary>
        /// 装载模板预置板块
        /// </summary>
        private void LoadDefaultConfig()
        {
            // The search list starts hidden; fill_options_from_code_list_items shows it only when
            // a query yields rows.
            border.Visibility = System.Windows.Visibility.Collapsed;
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L2);
            // The scroll viewer sits inside the border, so hiding the border hides the search
            // results with it.
            border.Child = scrollViewer;
            Panel.Children.Add(border);
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块") + "：0";
            WeldalioInfoElement.SetPlaceholder(Input, Languages.GetCurrentLanguageText("请输入代码/名称"));
            //监听文本框输入
            Input.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                string query = (sender as TextBox).Text;
                // The returned Task is not awaited, so a new keystroke can start a query while an
                // earlier one is still waiting on the keyboard-elf lookup; the method itself drops
                // results whose query no longer matches the box.
                fill_options_from_code_list_items(query);
            };
            //点击空白处
            RightPanel.GotFocus += (object sender, RoutedEventArgs e) =>
            {
                // Focus moving into RightPanel resets the search: results hidden, placeholder and
                // width restored and the tree shown again.
                border.Visibility = System.Windows.Visibility.Collapsed;
                WeldalioInfoElement.SetPlaceholder(Input, Languages.GetCurrentLanguageText("请输入代码/名称"));
                Input.Width = 200;
                // Emptying the text raises TextChanged again, and the empty-text branch of the
                // search clears the old result rows.
                Input.Text = "";
                ScreenTree.Visibility = Visibility.Visible;
            };
            //约定默认添加的板块
            config.Clear();
            //添加系统基础编辑
            CreateNoteTreeViewItem(Languages.GetCurrentLanguageText("自选/策略板块"), 1);
            // By this point config has been cleared and refilled from the saved file by
            // CreateNoteTreeViewItem; because config is static and shared by all instances, the
            // clear keeps an earlier instance's entries out of this one.
            Choose.Children.Add(_weldalioIcon);
            //删除默认选择的选项
            _weldalioIcon.PreviewMouseLeftButtonDown += ClearDockPanel;
            // Sets the delete-all icon's starting visibility from whatever rows the restore put
            // into Items.
            IsDeleteWeldalioIconVisbility();
        }

        /// <summary>
        /// 定义板块搜索框
        /// </summary>
        /// <param name="query_key"></param>
        private async Task fill_options_from_code_list_items(string query_key)
        {
            // An empty box ends the search: the previous result rows are removed and the tree is
            // shown instead of the list.
            if (Input.Text == "")
            {
                (scrollViewer.Content as DockPanel)?.Children.Clear();
                border.Visibility = System.Windows.Visibility.Collapsed;
                ScreenTree.Visibility = Visibility.Visible;
                return;
            }
            DockPanel panel = new DockPanel();
            // Stock links are fetched on every query; each Value is a ':'-separated string whose
            // second part is shown as the code and whose last part ToDic reads as a hexadecimal
            // block id.
            List<KeyValuePair<string, string>> stockLinks = StockLinkClass.instance.GetStockLink("stock_48_X_K");
            Dictionary<Security, Block> dic = ToDic(stockLinks, (Market)"UFIH");
            //键盘精灵查询数据
            var result_list = await elf.QueryKey(query_key);
            //板块本地数据
            Dictionary<string, string> diyBlocks = new Dictionary<string, string>();
            // Code and name matching is case-insensitive by upper-casing both sides; the pinyin
            // check receives the query as typed.
            string upper_key = query_key.ToUpper();
            foreach (KeyValuePair<NewElfKeyBoard.DiyBlocksPool.NativeId, string> item in DiyBlocksPool.InitDiyBlocks())
            {
                if (item.Key.Blockid.ToUpper().IndexOf(upper_key) >= 0 || item.Value.ToUpper().IndexOf(upper_key) >= 0 || Helpers.SearchBlockNameByPinyin(query_key, item.Value))
                {
                    // Dictionary.Add throws if two matching custom blocks share the same Nativeid.
                    diyBlocks.Add(item.Key.Nativeid, item.Value);
                }
            }
            //将输入框的值和查询到的值进行匹配，防止与下面的值重复
            if (query_key != Input.Text)
                return;
            // The check just above runs after the await: if the box text changed meanwhile, a
            // newer call owns the list and this stale result is dropped before any row is built.
            int nums = 0;
            //板块首单词搜索
            foreach (KeyValuePair<string, string> item in diyBlocks)
            {
                //设置显示条数
                if (nums > 30)
                {
                    // The break fires once nums exceeds 30, so at most 31 rows appear across all
                    // sources, filled first from custom blocks, then keyboard-elf results, then
                    // stock links.
                    break;
                }
                // Custom-block rows get type "0" and rows from the other two sources get "2"; the
                // type travels through the TextBlock Tag into the saved config.
                panel.AddChild(CreatLeftBlock(item.Key, item.Value, "0", ""), Dock.Top);
                nums++;
            }
            //键盘精灵数据搜索
            foreach (CodeListItem item in result_list)
            {
                //设置显示条数
                if (nums > 30)
                {
                    break;
                }
                panel.AddChild(CreatLeftBlock(item.code, item.name, "2", ""), Dock.Top);
                nums++;
            }
            //个股相关性本地搜索
            foreach (KeyValuePair<string, string> item in stockLinks)
            {
                //设置显示条数
                if (nums > 30)
                {
                    break;
                }

                // Only the link key is matched; a key whose block is not in dic or has no
                // translated name adds nothing and does not count toward the limit.
                if (item.Key.ToUpper().IndexOf(upper_key) >= 0)
                {
                    Security security = new Security("UFIH", item.Key);
                    dic.TryGetValue(security, out Block blok);
                    if (blok != null)
                    {
                        string Name = InitTransXml.GetBlockNameByBlockId(blok.id);
                        if (!string.IsNullOrEmpty(Name))
                        {
                            Block block = new Block(blok.id, Name);
                            // The displayed code is the second ':'-part of the link value; for
                            // example a value "a:b:1F" gives code "b" with the translated name of
                            // block 31.
                            panel.AddChild(CreatLeftBlock(item.Value.Split(':')[1], block.name, "2", ""), Dock.Top);
                            nums++;
                        }
                    }
                }
            }
            //隐藏网格和显示搜索框
            // nums counts every row added from the three sources, so the list is shown when any
            // row was added.
            if (nums != 0)
            {
                // When nothing matches, visibility is left as it was, but the empty panel assigned
                // below still replaces the previous rows.
                border.Visibility = System.Windows.Visibility.Visible;
                // Showing the list and hiding the tree go together; the empty-text branch and the
                // RightPanel focus handler reverse both.
                ScreenTree.Visibility = Visibility.Collapsed;
            }
            //添加子元素
            scrollViewer.Content = panel;
        }

        /// <summary>
        /// 将list转换为dic
        /// </summary>
        /// <param name="list"></param>
        /// <param name="keymarket"></param>
        /// <returns></returns>
        private Dictionary<Security, Block> ToDic(List<KeyValuePair<string, string>> list, Market keymarket)
        {
            // Keys become Security values in the given market; a later pair with the same key
            // overwrites an earlier one. Every block gets the placeholder name "临时板块", which the
            // search swaps for the translated name.
            Dictionary<Security, Block> dic = new Dictionary<Security, Block>();
            foreach (KeyValuePair<string, string> pair in list)
            {
                string[] tagarr = pair.Value.Split(':');
                string tag = tagarr.Last();
                // Convert.ToInt32 with base 16 parses the last ':'-part, e.g. "1F" gives 31, and
                // throws FormatException when that part is not hexadecimal.
                dic[new Security(keymarket.ToString(), pair.Key.ToString())] = new Block(Convert.ToInt32(tag, 16), "临时板块");
            }
            return dic;
        }

        /// <summary>
        /// 当存在选择板块的时候，将选择板块清空掉
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearDockPanel(object sender, RoutedEventArgs e)
        {
            // Every row in Items comes from CreateRightBlock, so Children[1] is its minus icon and
            // its Tag is the bare block code. Items is emptied only after this loop has read every
            // row.
            foreach (DockPanel dockPanel1 in Items.Children)
            {
                string tag = (dockPanel1.Children[1] as WeldalioIcon).Tag.ToString();
                // For each code the config entry is removed, listeners get ChooseBlock with false
                // and the matching add icons reappear, the same steps MinusTextBlock takes for a
                // single row.
                SavePlateEdit(tag, "", "", "", false);
                ChooseBlock?.Invoke(tag.ToString(), "", false);
                IsWeldalioIconVistbility(tag, true);
            }
            Items.Children.Clear();
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块") + ": 0";
            border.Visibility = System.Windows.Visibility.Collapsed;
            WeldalioInfoElement.SetPlaceholder(Input, Languages.GetCurrentLanguageText("请输入代码/名称"));
            Input.Width = 200;
            Input.Text = "";
            Input.BorderThickness = new Thickness(1, 1, 1, 1);
            ScreenTree.Visibility = Visibility.Visible;
            // With Items now empty, this hides the delete-all icon itself.
            IsDeleteWeldalioIconVisbility();
        }

        /// <summary>
        /// 隐藏全部删除时，不应该显示icon
        /// </summary>
        private void IsDeleteWeldalioIconVisbility() 
        {
            // The delete-all icon is visible exactly when at least one block is chosen; it is
            // re-evaluated after each add, single removal and clear.
            if (Items.Children.Count > 0)
            {
                _weldalioIcon.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            _weldalioIcon.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 树形图生成左侧父节点
        /// </summary>
        /// <param name="text">板块名称</param>
        /// <param name="flag">判断是否需要请求后台数据的，需要请求的： 1</param>
        private void CreateNoteTreeViewItem(string text, int flag)
        {
            // The header holds only the title; IsWeldalioIconVistbility reads only the child
            // items, whose headers carry the add icon at Children[1].
            DockPanel panel = new DockPanel() { LastChildFill = false, Width = 140 };
            TextBlock textBlock = new TextBlock();
            textBlock.Text = Languages.GetCurrentLanguageText(text);
            textBlock.SetForegroundKey(BrushKeys.C2);
            panel.Children.Add(textBlock);
            TreeViewItem treeViewItem = new TreeViewItem()
            {
                Header = panel,
                IsExpanded = true,
                Margin = new Thickness(0, 8, 0, 0)
            };
            // GetDataHandler contains no await, so it runs to completion before returning: saved
            // selections are restored and all child rows added before the node goes into
            // PlateItems.
            GetDataHandler(treeViewItem, flag);
            PlateItems.Items.Add(treeViewItem);
        }

        /// <summary>
        /// 请求后台获取本地板块
        /// </summary>
        /// <param name="nodeViewItem">父板块</param>
        /// <param name="flag">请求标识：0不请求|1请求</param>
        private async Task GetDataHandler(TreeViewItem nodeViewItem, int flag)
        {
            // Only flag 1 loads anything; any other flag leaves the node without children.
            if (flag == 1)
            {
                // Both sources are read once and reused for restoring the selection and for
                // building the tree rows.
                Dictionary<DiyBlocksPool.NativeId, string> listLocal = (DiyBlocksPool.InitDiyBlocks());
                var result_list = BlockStockManager.current.GetStragyBlockList();
                //读取配置
                string account = NewProtocol.CurrentToken.Info.Account;
                // The path depends on the logged-in account, so each account has its own saved
                // selection; a missing file means nothing is restored.
                string folder = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\watchAssist_plateEdit.ini";
                //判断是否存在配置文件
                if (File.Exists(folder))
                {
                    // The file holds a JSON array of Config; content that deserializes to null
                    // skips restoring.
                    var configs = JsonConvert.DeserializeObject<List<Config>>(File.ReadAllText(folder));
                    if (configs != null)
                    {
                        //先显示策略板块(策略板块需要请求后台)
                        foreach (var config in configs)
                        {
                            // Restoring runs in three passes, so the right list is grouped
                            // strategy blocks first, then custom blocks, then the rest, whatever
                            // the order in the file. Matching in the first two passes is by id
                            // only. Inside these loops config is the loop variable, which hides
                            // the static field of the same name.
                            foreach (var results in result_list)
                            {
                                if (results.id.ToString().Equals(config.BlockId.ToString()))
                                {
                                    // A strategy entry takes its current name and question (xn)
                                    // from the server list rather than from the file;
                                    // CreateRightBlock also re-adds the entry to the static
                                    // config.
                                    CreateRightBlock(config.BlockId, results.name, config.Type, results.xn);
                                }
                            }
                        }
                        //再显示自选板块
                        foreach (var config in configs)
                        {
                            foreach (var items in listLocal)
                            {
                                if (items.Key.Nativeid.ToString().Equals(config.BlockId.ToString()))
                                {
                                    CreateRightBlock(config.BlockId, items.Value, config.Type, "");
                                }
                            }
                        }
                        //其他板块
                        foreach (var config in configs)
                        {
                            // The third pass restores entries belonging to neither list, such as
                            // search-added type "2" rows, using the name saved in the file.
                            if (config.Type != "3" && config.Type != "0")
                            {
                                CreateRightBlock(config.BlockId, config.Name, config.Type, "");
                            }
                        }
                    }
                }
                //创建子的treeviewitem：本地数据顺序(本地配置文件保存的是本地化数据，所以配置文件位置固定)
                foreach (var items in listLocal)
                {
                    // Child rows are built after restoring, so CreatLeftBlock finds restored codes
                    // in config and hides their add icons; custom rows get type "0" and strategy
                    // rows type "3" with xn as question.
                    CreateTreeViewItem(nodeViewItem, items.Key.Nativeid.ToString(), items.Value, "0", "");
                }
                //创建子的treeviewitem：后台数据顺序
                foreach (var result in result_list)
                {
                    CreateTreeViewItem(nodeViewItem, result.id.ToString(), result.name, "3", result.xn);
                }
            }
        }

        /// <summary>
        /// 创建树形图里面的子节点(非独立块)
        /// </summary>
        /// <param name="nodeViewItem">父板块</param>
        /// <param name="tag">编码</param>
        /// <param name="text">名称</param>
        /// <param name="type">类型</param>
        /// <param name="question">问财语句</param>
        private void CreateTreeViewItem(TreeViewItem nodeViewItem, string tag, string text, string type, string question)
        {
            // The child header uses the same row layout as the search results, so
            // IsWeldalioIconVistbility finds the add icon at Children[1] in both places.
            TreeViewItem treeViewItem1 = new TreeViewItem()
            {
                Header = CreatLeftBlock(tag, text, type, question),
                IsExpanded = true
            };
            nodeViewItem.Items.Add(treeViewItem1);
        }

        /// <summary>
        /// 添加左侧多的板块
        /// </summary>
        /// <param name="tag">板块编码</param>
        /// <param name="text">板块名称</param>
        /// <param name="type">板块类型</param>
        /// <param name="question">问财语句</param>
        private DockPanel CreatLeftBlock(string tag, string text, string type, string question)
        {
            DockPanel panel = new DockPanel() { LastChildFill = false, Width = 140, Margin = new Thickness(0, 8, 0, 0) };
            // The type rides on the TextBlock Tag so AddRightBlock can read it back from the
            // sibling of the clicked icon.
            TextBlock textBlock = new TextBlock() { VerticalAlignment = VerticalAlignment.Top, Tag = type };
            // The Tag packs "code.name.question"; AddRightBlock and IsWeldalioIconVistbility split
            // it on '.' and use the parts by position.
            WeldalioIcon weldalioIcon = new WeldalioIcon("DrawingGroup.WhiteCircleAdd")
            {
                Tag = tag + "." + text + "." + question,
                VerticalAlignment = VerticalAlignment.Top
            };
            // Names of 10 or more characters are cut to 7 plus "...", so a 12-character name shows
            // as 10 characters; this happens after the Tag is built, so the Tag keeps the full
            // name.
            if (text.Length >= 10)
            {
                text = text.Substring(0, 7) + "...";
            }
            textBlock.Text = Languages.GetCurrentLanguageText(text);
            textBlock.SetForegroundKey(BrushKeys.C2);
            //判断config中是否已经存在，存在则新增按钮就隐藏
            Config configTag = config.Where(p => p.BlockId == tag).FirstOrDefault();
            // A code already in config gets a hidden add icon; that hiding is what keeps a block
            // from being chosen twice through the UI.
            if (configTag != null)
            {
                weldalioIcon.Visibility = System.Windows.Visibility.Collapsed;
            }
            weldalioIcon.PreviewMouseLeftButtonDown += AddRightBlock;
            //添加子元素
            panel.AddChild(textBlock, Dock.Left);
            panel.AddChild(weldalioIcon, Dock.Right);

            return panel;
        }

        /// <summary>
        /// 显示右侧板块
        /// </summary>
        private void AddRightBlock(object sender, RoutedEventArgs e)
        {
            // The type comes from the TextBlock next to the clicked icon.
            string type = ((((sender as WeldalioIcon)?.Parent as DockPanel)?.Children[0] as TextBlock).Tag).ToString();
            string tempTag = (sender as WeldalioIcon).Tag.ToString();
            // Splitting on '.' recovers the parts packed by CreatLeftBlock: index 0 the code, 1
            // the full name, 2 the question.
            string[] tagArray = tempTag.Split('.');
            string tag = tagArray[0];
            string text = tagArray[1];
            string question = tagArray[2];
            CreateRightBlock(tag, text, type, question);
            // Hiding by code covers the same block appearing both in the tree and in the search
            // list.
            IsWeldalioIconVistbility(tag, false);
        }

        /// <summary>
        /// 创建右侧板块
        /// </summary>
        /// <param name="tag">编码</param>
        /// <param name="text">名称</param>
        /// <param name="type">类型</param>
        /// <param name="question">问财语句</param>
        private void CreateRightBlock(object tag, string text, string type, string question)
        {
            // The selection is recorded and announced before the row exists; nothing here checks
            // for a duplicate.
            SavePlateEdit(tag.ToString(), text, type, question, true);
            ChooseBlock?.Invoke(tag.ToString(), text, true);
            DockPanel panel = new DockPanel() { LastChildFill = false, Width = 140, Margin = new Thickness(0, 8, 0, 0) };
            TextBlock textBlock = new TextBlock();
            // Same 10-character cut as the left rows; config already holds the full name.
            if (text.Length >= 10)
            {
                text = text.Substring(0, 7) + "...";
            }
            textBlock.Text = Languages.GetCurrentLanguageText(text);
            WeldalioIcon weldalioIcon = new WeldalioIcon("DrawingGroup.WhiteCircleMinus")
            {
                Tag = tag,
            };
            // The minus icon's Tag is the bare code with no '.' parts, which MinusTextBlock and
            // ClearDockPanel pass straight to SavePlateEdit and ChooseBlock.
            weldalioIcon.PreviewMouseLeftButtonDown += MinusTextBlock;
            panel.AddChild(textBlock, Dock.Left);
            panel.AddChild(weldalioIcon, Dock.Right);
            Items.Children.Add(panel);
            // The count label is rebuilt from the number of rows in Items.
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块: ") + Items.Children.Count.ToString();
            IsDeleteWeldalioIconVisbility();
        }

        /// <summary>
        /// 减少板块个数
        /// </summary>
        private void MinusTextBlock(object sender, RoutedEventArgs e)
        {
            DockPanel panel = (sender as WeldalioIcon)?.Parent as DockPanel;
            string tag = (sender as WeldalioIcon)?.Tag.ToString();
            // Add icons are shown again first, then the row is removed and the count refreshed;
            // the config entry is dropped and listeners told last.
            IsWeldalioIconVistbility(tag, true);
            Items.Children.Remove(panel);

            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块: ") + Items.Children.Count.ToString();
            IsDeleteWeldalioIconVisbility();

            //删除板块配置
            string _tag = (sender as WeldalioIcon)?.Tag.ToString();
            SavePlateEdit(_tag, "", "", "", false);
            ChooseBlock?.Invoke(_tag.ToString(), "", false);
        }
        #endregion

        #region 配置文件
        /// <summary>
        /// 读取和保存板块状态
        /// </summary>
        /// <param name="tag">编码</param>
        /// <param name="text">名称</param>
        /// <param name="type">类型</param>
        /// <param name="question">问财语句</param>
        /// <param name="falg">true:添加板块信息 | false：删除板块信息</param>
        private void SavePlateEdit(string tag, string text, string type, string question, bool falg)
        {
            // Only the static in-memory list changes here; adding appends without checking for an
            // entry with the same code.
            if (falg)
            {
                config.Add(new Config()
                {
                    BlockId = tag,
                    Name = text,
                    Type = type,
                    Question = question
                });
            }
            else
            {
                // Removal takes the first entry whose BlockId equals tag; an unknown code changes
                // nothing.
                Config configTag = config.Where(p => p.BlockId == tag).FirstOrDefault();
                if (configTag != null)
                {
                    config.Remove(configTag);
                }
            }
        }

        /// <summary>
        /// 控制左侧新增按钮是否可见
        /// </summary>
        /// <param name="tag">板块编码</param>
        /// <param name="flag">true 可见 | false 不可见</param>
        private void IsWeldalioIconVistbility(string tag, bool flag)
        {
            //联动左侧新增按钮
            for (int i = 0; i < PlateItems.Items.Count; i++)
            {
                // Only the direct children of each top-level tree item are searched; each child
                // header is a CreatLeftBlock row.
                TreeViewItem treeViewItem = PlateItems.Items[i] as TreeViewItem;
                for (int j = 0; j < treeViewItem.Items.Count; j++)
                {
                    // The code is the part of the add icon's Tag before the first '.', compared
                    // case-sensitively with tag.
                    if (((((treeViewItem.Items[j] as TreeViewItem).Header as DockPanel).Children[1] as WeldalioIcon).Tag).ToString().Split('.')[0].Equals(tag))
                    {
                        if (flag)
                        {
                            (((treeViewItem.Items[j] as TreeViewItem).Header as DockPanel).Children[1] as WeldalioIcon).Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            (((treeViewItem.Items[j] as TreeViewItem).Header as DockPanel).Children[1] as WeldalioIcon).Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }

            // If the search list has never been filled, or its content is not a DockPanel, there
            // are no result rows to update.
            if ((scrollViewer.Content as DockPanel)?.Children is not { } panel)
            {
                return;
            }

            //联动中间预览板块
            for (int i = 0; i < panel.Count; i++)
            {
                // Search rows share the tree rows' layout, so the same Tag comparison applies.
                if (((((panel[i] as DockPanel).Children[1] as WeldalioIcon).Tag).ToString()).Split('.')[0].Equals(tag))
                {
                    if (flag)
                    {
                        (((panel[i] as DockPanel).Children[1] as WeldalioIcon).Visibility = System.Windows.Visibility.Visible);
                    }
                    else
                    {
                        (((panel[i] as DockPanel).Children[1] as WeldalioIcon).Visibility = System.Windows.Visibility.Collapsed);
                    }
                }
            }
        }
        #endregion
    }
}
