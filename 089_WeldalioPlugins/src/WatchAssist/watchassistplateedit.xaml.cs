/*
 * A WPF control for picking blocks to watch: a left tree lists custom and strategy blocks, a
 * search box fills a pop-up list with matching blocks and securities, and a right panel (Items)
 * holds the chosen ones. The static config list is the shared selection. CreateRightBlock adds to
 * it, while MinusTextBlock and ClearDockPanel remove from it, and each change raises ChooseBlock.
 * The plus icons on the left are hidden or shown to mirror what config holds. The constructor
 * stores any given edit JSON before LoadDefaultConfig runs, because GetDataHandler reads that
 * value to decide whether to fall back to the account's saved file.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.NewElfKeyBoard;
using Weldalio.Widgets.NewElfKeyBoard.StockPool;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Plugins.WatchAssist
{
    /// <summary>
    /// WatchAssistPlateEdit.xaml 的交互逻辑
    /// </summary>
    public partial class WatchAssistPlateEdit : UserControl
    {
        /// <summary>
        /// Raised on every add (state true) and removal (state false); tag is the block id. In this
        /// file type is "0" for custom blocks, "3" for strategy blocks and "2" for search hits, and
        /// removals pass an empty type.
        /// </summary>
        public delegate void ChooseBlockEventHandler(string tag,string text,bool state,string type);
        public event ChooseBlockEventHandler ChooseBlock;
        /// <summary>
        /// Clear-all icon added to the Choose panel; IsDeleteWeldalioIconVisbility keeps it visible
        /// only while Items has rows.
        /// </summary>
        WeldalioIcon _weldalioIcon = new WeldalioIcon("DrawingGroup.Delete")
        {
            Margin = new Thickness(78,8,16,0)
        };
       
        /// <summary>
        /// Static, so every instance shares one selection, and LoadDefaultConfig clears it whenever
        /// a new editor is built. CreatLeftBlock checks it to hide the plus icon of blocks already
        /// chosen.
        /// </summary>
        public static List<WatchAssistBlockConfig> config { get; set; } = new List<WatchAssistBlockConfig>();
        /// <summary>
        /// Security search source used by fill_options_from_code_list_items through QueryKey.
        /// </summary>
        ElfBoardCachePool elf = new ElfBoardCachePool(StockFromWhereType.F10_By_Finance, PoolDisplayType.AddWatchList){ Priority = 10};
        /// <summary>
        /// The search pop-up: the border wraps this scroll viewer, is added to Panel in
        /// LoadDefaultConfig and stays collapsed until a search finds something.
        /// </summary>
        ScrollViewer scrollViewer = new ScrollViewer { Margin = new Thickness(16, 0, 0, 0), Width = 200, Height = 290 };
        Border border=new Border() { BorderThickness=new Thickness(1),Margin=new Thickness(16,0,0,0),Width=200, Height = 290 };
        public WatchAssistPlateEdit(string independentEditValue)
        {
            InitializeComponent();
            // A null or empty value leaves _independentEditValue unset, so the tree is loaded from
            // the per-account file instead.
            if (!string.IsNullOrEmpty(independentEditValue))
            {
                SetIndependentBlockInfo(independentEditValue);
            }
            LoadDefaultConfig();
        }

        private void LoadDefaultConfig()
        {
            //添加智能精灵
            border.Visibility = Visibility.Collapsed;
            border.SetBorderBrushKey(BrushKeys.L2);
            border.Child = scrollViewer;
            Panel.Children.Add(border);
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块") + "：0";
            Weldalio.UI.Theming.Attach.WeldalioInfoElement.SetPlaceholder(Input, Languages.GetCurrentLanguageText("请输入代码/名称"));
            // Every keystroke starts a new search that is not awaited, so searches can overlap;
            // the text check inside the search drops the stale ones.
            Input.TextChanged += (sender, e) =>
            {
                var searchkey = (sender as TextBox).Text;
                fill_options_from_code_list_items(searchkey);
            };
            // Focus anywhere in the right panel closes the search list and brings the tree back
            // with an empty box.
            RightPanel.GotFocus += (sender, e) =>
            {
                border.Visibility = Visibility.Collapsed;
                Weldalio.UI.Theming.Attach.WeldalioInfoElement.SetPlaceholder(Input, Languages.GetCurrentLanguageText("请输入代码/名称"));
                Input.Width = 200;
                Input.Text = "";
                ScreenTree.Visibility = Visibility.Visible;
            };
            //默认板块，顶级节点添加
            config.Clear();
            // Clearing config first matters: rebuilding the tree re-adds saved blocks through
            // CreateRightBlock, which appends to config, so without the clear they would be listed
            // twice.
            CreateNoteTreeViewItem(Languages.GetCurrentLanguageText("自选/策略板块"), 1);
            Choose.Children.Add(_weldalioIcon);
            _weldalioIcon.PreviewMouseLeftButtonDown += ClearDockPanel;
            IsDeleteWeldalioIconVisbility();

        }

        /// <summary>
        /// Builds the search list in a fixed order: matching custom blocks (type "0"), then
        /// security hits (type "2"), then stock links mapped to blocks (type "2"). index runs
        /// across all three loops and each loop stops once it passes 30, so at most 31 rows are
        /// shown.
        /// </summary>
        async Task fill_options_from_code_list_items(string query_key)
        {
            int index = 0;
            // Tests the live box text rather than query_key; an empty box clears the list and
            // shows the tree again.
            if (Input.Text == "")
            {
                (scrollViewer.Content as DockPanel)?.Children.Clear();
                border.Visibility = Visibility.Collapsed;
                ScreenTree.Visibility = Visibility.Visible;
                return;
            }
            DockPanel dp = new DockPanel();
            var dic = StockLinkClass.instance.GetStockLink("stock_48_X_K");
            // Turns the link list into a lookup from a UFIH security to a block whose id is parsed
            // from the link value.
            var SToBdic = ToDic(dic, "UFIH");
            ResponseDataModel<Core.CodeListItem> array = await elf.QueryKey(query_key);
            Dictionary<string, string> BlocksArr = new Dictionary<string, string>();
            foreach (var b in DiyBlocksPool.InitDiyBlocks())
            {
                // Matches case-insensitively on block id or name, or through the pinyin helper on
                // the name.
                if (b.Key.Blockid.ToUpper().Contains(query_key.ToUpper()) ||
                    b.Value.ToUpper().Contains(query_key.ToUpper()) ||
                    Helpers.SearchBlockNameByPinyin(query_key, b.Value))
                {
                    BlocksArr.Add(b.Key.Nativeid, b.Value);
                }
            }
            // After the await the user may have typed more; this query is abandoned so a slower,
            // older search cannot overwrite newer results.
            if (query_key != Input.Text)
            {
                return;
            }
            foreach (var b in BlocksArr)
            {
                if (index > 30)
                {
                    break;
                }
                dp.AddChild(CreatLeftBlock(b.Key, b.Value, "0", ""), Dock.Top); index++;
            }
            foreach (var l in array)
            {
                if (index > 30)
                {
                    break;
                }
                dp.AddChild(CreatLeftBlock(l.code, l.name, "2", ""), Dock.Top);
                index++;
            }

            foreach (var blocks in dic)
            {
                if(index > 30)
                {
                    break;
                }
                // Only the link key is matched here; the shown tag is the second ':'-separated
                // part of the value, e.g. "abc:1A" gives tag "1A".
                if (blocks.Key.ToUpper().Contains(query_key.ToUpper()))
                {
                    Core.Security sec = new Core.Security("UFIH", blocks.Key);
                    // tt stays null when the security has no mapped block, and that link is then
                    // skipped.
                    SToBdic.TryGetValue(sec, out var tt);
                    if (tt != null)
                    {
                        // Despite its name, id holds the block name; links whose block id has no
                        // name are left out.
                        var id = Sdk.InitTransXml.GetBlockNameByBlockId(new Core.Block(tt.id));
                        if (!string.IsNullOrEmpty(id))
                        {
                            Core.Block block = new Core.Block(tt.id, id);
                            dp.AddChild(CreatLeftBlock(blocks.Value.Split(':')[1], block.name, "2", ""), Dock.Top); index++;
                        }
                    }
                }
            }
            // With no hits the pop-up keeps its current visibility, but its content is still
            // replaced by the empty panel below.
            if (BlocksArr.Count != 0 || array.Count != 0 || index != 0)
            {
                border.Visibility = Visibility.Visible;
                ScreenTree.Visibility = Visibility.Collapsed;
            }
            scrollViewer.Content = dp; 
        }

        /// <summary>
        /// Keys each link by security in the given market. The last ':'-separated part of the value
        /// is read as hex, e.g. "x:1A" gives block id 26. A repeated key keeps the later entry, and
        /// a part that is not hex makes Convert.ToInt32 throw. The name is only a placeholder that
        /// the search replaces with a looked-up name.
        /// </summary>
        static Dictionary<Core.Security, Core.Block> ToDic(List<KeyValuePair<string, string>> list, Core.Market keymarket)
        {
            Dictionary<Core.Security, Core.Block> dic = new Dictionary<Core.Security, Core.Block>();
            foreach (KeyValuePair<string, string> stockLink in list)
            {
                string strid = stockLink.Value.Split(':').Last();
                dic[new Core.Security(keymarket.ToString(), stockLink.Key.ToString())] = new Core.Block(Convert.ToInt32(strid, 16), "临时板块");
            }
            return dic;
        }

        /// <summary>
        /// Child 1 of each chosen row is the minus icon, whose Tag is the raw block id. Each id is
        /// dropped from config, reported through ChooseBlock and has its plus icon shown again
        /// before all rows are cleared and the search UI is reset.
        /// </summary>
        private void ClearDockPanel(object sender, RoutedEventArgs e)
        {
            foreach (var item in Items.Children)
            {
                var block= ((item as DockPanel).Children[1] as WeldalioIcon).Tag.ToString();
                SavePlateEdit(block, "", "", "", false);
                ChooseBlock?.Invoke(block.ToString(), "", false, "");
                IsWeldalioIconVistbility(block, true);
            }
            Items.Children.Clear();
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块") + ": 0";
            border.Visibility = Visibility.Collapsed;
            Weldalio.UI.Theming.Attach.WeldalioInfoElement.SetPlaceholder(Input, Languages.GetCurrentLanguageText("请输入代码/名称"));
            Input.Width = 200;
            Input.Text = "";
            Input.BorderThickness=new Thickness(1,1,1,1);
            ScreenTree.Visibility = Visibility.Visible;
            IsDeleteWeldalioIconVisbility();

        }
        /// <summary>
        /// Shows the clear-all icon only while at least one block is chosen.
        /// </summary>
        private void IsDeleteWeldalioIconVisbility()
        {
            _weldalioIcon.Visibility= Items.Children.Count > 0 ? Visibility.Visible:Visibility.Collapsed;

        }
        /// <summary>
        /// Adds a top tree node; only flag 1 makes GetDataHandler fill it with child rows.
        /// </summary>
        private void CreateNoteTreeViewItem(string text, int flag)
        {
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = false,
                Width = 140,
            };
            TextBlock textBlock = new TextBlock();
            textBlock.Text = Languages.GetCurrentLanguageText(text);
            textBlock.SetForegroundKey(BrushKeys.C2);
            dockPanel.Children.Add(textBlock);
            TreeViewItem NodeViewItem = new TreeViewItem
            {
                Header = dockPanel,
                IsExpanded = true,
                Margin = new Thickness(0, 8, 0, 0)
            };
            GetDataHandler(NodeViewItem, flag);
            PlateItems.Items.Add(NodeViewItem);
        }
        string _independentEditValue;

        /// <summary>
        /// Only stores the JSON; it affects the tree only if called before LoadDefaultConfig, as
        /// the constructor does.
        /// </summary>
        public void SetIndependentBlockInfo(string plateEditeJson)
        {
            this._independentEditValue= plateEditeJson;
        }

        /// <summary>
        /// 后台接口,暂时默认本地数据
        /// </summary>
        private void GetDataHandler(TreeViewItem NodeViewItem, int flag)
        {
            // Any other flag leaves the node without children.
            if (flag == 1)
            {
                var editValue = string.Empty;
                if (!string.IsNullOrEmpty(_independentEditValue))
                {
                    editValue = _independentEditValue;
                }
                else
                {
                    var account = Sdk.NewProtocol.CurrentToken.Info.Account;
                    // The file sits under the application folder in users\<account>; its text is
                    // parsed as a JSON list of WatchAssistBlockConfig. A missing file leaves
                    // editValue empty, so only the left tree is built.
                    var PlateEditIni = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\watchAssist_plateEdit.ini";
                    if (File.Exists(PlateEditIni))
                    {
                        editValue = File.ReadAllText(PlateEditIni);
                    }
                }
                CreateTreeViewItems(editValue, NodeViewItem);
            }
        }


        /// <summary>
        /// 根据编辑文件创建树形图
        /// </summary>
        /// <param name="jsonEditValue"></param>
        /// <param name="NodeViewItem"></param>
        private void CreateTreeViewItems(string jsonEditValue, TreeViewItem NodeViewItem)
        {
            //自定义板块
            var zidingyiBlockInfo = DiyBlocksPool.GetBlockInfos();

            //策略板块
            var neiTieInfo = Sdk.BlockStockManager.current.GetStragyBlockList();

            if (!string.IsNullOrEmpty(jsonEditValue))
            {
                // Malformed JSON makes JsonConvert throw, and the literal "null" gives null, which
                // is skipped.
                var blocks = JsonConvert.DeserializeObject<List<WatchAssistBlockConfig>>(jsonEditValue);
                if (blocks != null)
                {
                    //加载策略板块
                    foreach (var item in blocks)
                    {
                        // Saved entries are restored grouped by kind rather than in saved order:
                        // strategy blocks first (matched by id, with their current name and xn),
                        // then custom blocks (matched by NativeID), then the rest. Saved strategy
                        // or custom ids that no longer exist are dropped.
                        foreach (var neitie in neiTieInfo)
                        {
                            if (neitie.id.ToString().Equals(item.BlockId.ToString()))
                            {
                                CreateRightBlock(item.BlockId, neitie.name, item.Type, neitie.xn);
                            }
                        }
                    }
                    //加载自定义板块
                    foreach (var item in blocks)
                    {
                        foreach (var zidingyi in zidingyiBlockInfo)
                        {
                            if (zidingyi.NativeID.ToString().Equals(item.BlockId))
                            {
                                CreateRightBlock(item.BlockId, zidingyi.BlockName, item.Type, "");
                            }
                        }
                    }
                    //内置板块和未初始化的自选板块
                    foreach (var item in blocks)
                    {
                       
                        // Entries of other types, such as search hits saved as "2", are restored
                        // from their saved name and without question text.
                        if (item.Type != "3"&&item.Type!="0")
                        {
                            CreateRightBlock(item.BlockId, item.Name, item.Type, "");
                        }
                    }
                }
            }
            //自定义板块
            foreach (var item in zidingyiBlockInfo)
            {
                CreateTreeViewItem(NodeViewItem, item.NativeID.ToString(), item.BlockName, "0","");
            }
            //策略板块
            foreach (var item in neiTieInfo)
            {
                CreateTreeViewItem(NodeViewItem, item.id.ToString(), item.name, "3", item.xn);
            }
        }

        private void CreateTreeViewItem(TreeViewItem NodeViewItem, string tag, string text, string type, string question)
        {
            TreeViewItem itemParent = new TreeViewItem
            {
                Header = CreatLeftBlock(tag, text, type, question),
                IsExpanded = true
            };
            NodeViewItem.Items.Add(itemParent);
        }

     

        /// <summary>
        /// Builds a left row with the TextBlock at child 0, whose Tag holds the type, and the plus
        /// icon at child 1, whose Tag holds a LeftBlockItemTag. AddRightBlock and
        /// IsWeldalioIconVistbility rely on this child order.
        /// </summary>
        private DockPanel CreatLeftBlock(string tag, string text, string type, string question)
        {
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 8, 0, 0),
                Width = 140
            };
            TextBlock textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Top,
                Tag = type
            };
            LeftBlockItemTag leftBlockItemTag = new LeftBlockItemTag
            {
                BlockID = tag,
                BlockName = text,
                Question = question
            };
            WeldalioIcon weldalioIcon = new WeldalioIcon("DrawingGroup.WhiteCircleAdd")
            {
                Tag = leftBlockItemTag,
                VerticalAlignment = VerticalAlignment.Top,

            };
            // Names of 10 or more characters are cut to 7 plus "...", so a 12-character name
            // becomes 10. The full name is already in the icon's tag, so the right row gets the
            // untruncated name.
            if (text.Length >= 10)
            {
                text = text.Substring(0, 7) + "...";
            }
            textBlock.Text = Languages.GetCurrentLanguageText(text);
            textBlock.SetForegroundKey(BrushKeys.C2);
            // A block already in config is shown without a plus icon so it cannot be added twice
            // from this row.
            if (config.FirstOrDefault(p => p.BlockId == tag) != null)
            {
                weldalioIcon.Visibility = Visibility.Collapsed;
            }
            weldalioIcon.PreviewMouseLeftButtonDown += AddRightBlock;
            dockPanel.AddChild(textBlock, Dock.Left);
            dockPanel.AddChild(weldalioIcon, Dock.Right);
            return dockPanel;
        }
        private void AddRightBlock(object sender, RoutedEventArgs e)
        {
            // The type comes from the sibling TextBlock's Tag, and the id, name and question come
            // from the clicked icon's LeftBlockItemTag.
            DockPanel DockPanel = (sender as WeldalioIcon).Parent as DockPanel;
            var tag = ((DockPanel.Children[0] as TextBlock)).Tag.ToString();
            var tags = (sender as WeldalioIcon).Tag as LeftBlockItemTag;
            if(tags!= null)
            {
                CreateRightBlock(tags.BlockID, tags.BlockName, tag,tags.Question);
                IsWeldalioIconVistbility(tags.BlockID, false);

            }
        }
        /// <summary>
        /// Records the block in config and raises ChooseBlock before the row is built. The minus
        /// icon's Tag is the raw block id, which MinusTextBlock and ClearDockPanel read back;
        /// question is stored but not shown.
        /// </summary>
        private void CreateRightBlock(object tag, string text, string type,string question)
        {
            SavePlateEdit(tag.ToString(), text, type, question, true);
            ChooseBlock?.Invoke(tag.ToString(), text, true, type);
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, 8, 0, 0),
                Width = 140
            };
            TextBlock textBlock = new TextBlock();
            if (text.Length >= 10)
            {
                text = text.Substring(0, 7) + "...";
            }
            textBlock.Text = Languages.GetCurrentLanguageText(text);
            WeldalioIcon weldalioIcon = new WeldalioIcon("DrawingGroup.WhiteCircleMinus")
            {
                Tag = tag,

            };
            weldalioIcon.PreviewMouseLeftButtonDown += MinusTextBlock;
            dockPanel.AddChild(textBlock, Dock.Left);
            dockPanel.AddChild(weldalioIcon, Dock.Right);
            Items.Children.Add(dockPanel);
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块: ") + Items.Children.Count.ToString();
            IsDeleteWeldalioIconVisbility();
        }
        /// <summary>
        /// Shows the plus icon on the left again, removes the row and updates the count, then drops
        /// the id from config and reports the removal.
        /// </summary>
        private void MinusTextBlock(object sender, RoutedEventArgs e)
        {
            DockPanel DockPanel = (sender as WeldalioIcon)?.Parent as DockPanel;
            var tag = (sender as WeldalioIcon)?.Tag.ToString();
            IsWeldalioIconVistbility(tag, true);
            Items.Children.Remove(DockPanel);
            ChooseNumber.Text = Languages.GetCurrentLanguageText("已选择板块: ") + Items.Children.Count.ToString();
            IsDeleteWeldalioIconVisbility();
            var strid = (sender as WeldalioIcon)?.Tag.ToString();
            SavePlateEdit(strid, "", "", "", false);
            ChooseBlock?.Invoke(strid,"",false,"");
        }



        /// <summary>
        /// true appends an entry; false removes only the first entry with that id, so each call
        /// undoes one addition.
        /// </summary>
        private static void SavePlateEdit(string tag, string text, string type,string question, bool falg)
        {
            if (falg)
            {
                config.Add(new WatchAssistBlockConfig()
                {
                    BlockId = tag,
                    Name = text,
                    Type = type,
                    Question=question
                });
            }
            else
            {
                var p = config.FirstOrDefault(p => p.BlockId == tag);
                if (p != null)
                {
                    config.Remove(p);
                }
            }
        }


        /// <summary>
        /// Walks the top tree nodes and their direct children, whose headers are CreatLeftBlock
        /// rows, then the current search rows. Every plus icon whose block id equals tag is shown
        /// when flag is true and hidden when it is false.
        /// </summary>
        private void IsWeldalioIconVistbility(string tag, bool flag)
        {
            for (int j = 0; j < PlateItems.Items.Count; j++)
            {
                var items1 = PlateItems.Items[j] as TreeViewItem;
                for (int i = 0; i < items1.Items.Count; i++)
                {
                    var item = items1.Items[i] as TreeViewItem;
                    var dockPanel = item.Header as DockPanel;
                    var weldalioIcon = dockPanel.Children[1] as WeldalioIcon;
                    var tags = weldalioIcon.Tag as LeftBlockItemTag;
                    if (tags != null)
                    {
                        if (tags.BlockID == tag)
                        {
                            weldalioIcon.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }
            }
            var DocPanel = (scrollViewer.Content as DockPanel)?.Children;
            // Before any search has run there is no result panel, so only the tree is updated.
            if (DocPanel == null) return;
            for (int i = 0; i < DocPanel.Count; i++)
            {
                var dockPanel = DocPanel[i] as DockPanel;
                var weldalioIcon = dockPanel.Children[1] as WeldalioIcon;
                var tags = weldalioIcon.Tag as LeftBlockItemTag;
                if (tags != null)
                {
                    if (tags.BlockID == tag)
                    {
                        weldalioIcon.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stored in each plus icon's Tag so a click can rebuild the right row with the full name and
    /// question text.
    /// </summary>
    public class LeftBlockItemTag
    {
        public string BlockID { get; set; }
        public string BlockName { get; set; }
        public string Question { get; set; }
    }

}
