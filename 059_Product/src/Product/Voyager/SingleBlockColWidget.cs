/*
 * Builds one column panel of a multi-position layout: a bordered dock panel with a header above a
 * tab control of content widgets. The header holds the block selector, the stock count and average
 * change, and the color and linkage buttons. State is shared with the owning FavoriteBar through
 * arrays indexed by this panel's position: PositionSameCol holds the chosen block,
 * PositionSameColColor holds the chosen color key, and GroupList holds pairs of linked positions.
 * Each block or color change is written back through ini_file right away. Coloring has two modes:
 * the key "Brush.Module" means uncolored and goes through InitFirstColor, and any other key goes
 * through InitHasColorChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Weldalio.Sdk;
using System.Diagnostics.CodeAnalysis;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    internal partial class SingleBlockColWidget : UserControl, IBlockSettable, IIndexSettable, IShowLinkAgeButton, IScollToVisible, IColorSettable
    {
        #region 同列板块功能

        /// <summary>
        /// Tooltip text block capped at 200 units wide.
        /// </summary>
        public TextBlock textToolTip = new TextBlock
        {
            MaxWidth=200,
            Text = "检测到<板块同列>页面中有两个<自选股列表>,可以点击右侧按钮开启<同步滚动>功能,开启后,该列表就会跟随前一个<自选股列表>进行显示和滚动>"
        };
        private FavoriteBar bar;
        /// <summary>
        /// Builds the whole visual content immediately, so the title-bar fields used by the color
        /// and menu handlers exist once construction succeeds.
        /// </summary>
        public SingleBlockColWidget(FavoriteBar _bar, Block block,int i)
        {
            // The bar and block are stored first because building the content reads them.
            bar = _bar;
            _block = block;
            // TempIndex is the position passed in; it picks this column's widget group in
            // set_group_type and the saved color in DropDownButton_Loaded.
            TempIndex = i;
            WidgetGroup=InitWidgetGroups();
            #region 创建板块同列控件
            Content = BlockSameColControl(block);
            #endregion
            // Re-checks linking every time the control is shown or hidden.
            IsVisibleChanged += (sender, e) =>
            {
                JudgeLinkBlock(true);
            };
        }
        /// <summary>
        /// Creates 16 groups keyed 0–15 with ids offset by 90; for example key 3 holds
        /// WidgetGroup(93). A position outside 0–15 has no entry.
        /// </summary>
        private Dictionary<int, WidgetGroup> InitWidgetGroups()
        {
            var _WidgetGroups = new Dictionary<int, WidgetGroup>();

            for (int i = 0; i < 16; i++)
            {
                 _WidgetGroups[i] = new WidgetGroup(i+90);
            }
            return _WidgetGroups;
        }

        private WeldalioIcon Linkimage = new WeldalioIcon("DrawingGroup.BlockLinkScroll");
        private WeldalioIcon LinkColorImage = new WeldalioIcon("DrawingGroup.BlockLinkScrollColor");

        private DockPanel titlepanel = new DockPanel
        {
            LastChildFill = false
        };
        private int TempIndex;

        private TabControl WidgetList;

        /// <summary>
        /// Only the keys are consulted, in GetRealBoardType; every entry maps to bkth9.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>()
        {
            { Blocks.jalsavan_hs_bk,board_type.bkth9},
            {Blocks.hy_index_bk,board_type.bkth9 },
            { Blocks.gn_index_bk,board_type.bkth9 },
            { Blocks.dy_index_bk,board_type.bkth9 },
        };
        private Dictionary<int, WidgetGroup> WidgetGroup = new Dictionary<int, WidgetGroup>();

        /// <summary>
        /// Maps color keys saved in PositionSameColColor back to palette indices so
        /// ColorButton_Click can re-focus the saved color. Only the six keys 90–95 are present, and
        /// looking up any other key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> ColorIndex = new Dictionary<string, int>()
        {
            ["PalleteBrush.90"] = 90,
            ["PalleteBrush.91"] = 91,
            ["PalleteBrush.92"] = 92,
            ["PalleteBrush.93"] = 93,
            ["PalleteBrush.94"] = 94,
            ["PalleteBrush.95"] = 95
        };

        /// <summary>
        /// Plain Widget tabs take the given group directly. hot_block_page tabs are handled the
        /// other way round: any real group puts their block list in InLayout, while NoGroup gives
        /// them this column's own group WidgetGroup[TempIndex]. Tabs with any other content are
        /// left untouched, and errors from the assignments are caught and ignored.
        /// </summary>
        public void set_group_type(WidgetGroup type)
        {

            foreach (TabItem tabitem in WidgetList.Items)
            {
                if (tabitem.Content is Weldalio.Sdk.ModuleModel.Widget)
                {
                    (tabitem.Content as Weldalio.Sdk.ModuleModel.Widget).CastGroup = type;
                }
                else if (tabitem.Content is hot_block_page)
                {
                    var hot_block_page = (tabitem.Content as hot_block_page);
                    if (type != WidgetGroups.NoGroup)
                    {
                        try
                        {
                            hot_block_page.block_list.CastGroup = WidgetGroups.InLayout;
                        }catch(Exception e)
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            hot_block_page.block_list.CastGroup = WidgetGroup[TempIndex];

                        }catch(Exception e)
                        {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// 创建板块同列控件
        /// </summary>
        private FrameworkElement BlockSameColControl(Block block)
        {
            try
            {

                // A WPF element can have only one parent, so if the tab control already sits in a
                // panel, that panel is emptied before the tab control is added to the new dock
                // panel.
                WidgetList = AddMainContent();

                var dockpanel = WidgetList.Parent;
                if (dockpanel != null)
                {
                    (dockpanel as Panel).Children.Clear();
                }

                // Starts with no tab selected.
                foreach (var item in WidgetList.Items)
                {
                    (item as TabItem).IsSelected = false;
                }
                var topgridhead = TopGridHead(block, WidgetList);
                var title = add_title(topgridhead, WidgetList);
                // Uniform 1-unit border; the zero bottom margin lets the column sit flush against
                // what lies below it.
                _border = new Border
                {
                    BorderThickness = new Thickness(1, 1, 1, 1)
                };
                _border.Margin = new Thickness(1, 1, 1, 0);
                _border.SetBorderBrushKey("Brush.ContainerBorder");
                _border.Child = title;
            }
            catch (Exception e)
            {
            }
            // If an exception occurs before the border is created, _border keeps its previous
            // value, which is null on first construction.
            return _border;
        }
        /// <summary>
        /// 绑定板块同列的标题栏与数据
        /// </summary>
        private DockPanel add_title(FrameworkElement title, TabControl navi)
        {
            // The title is added first and both children dock to Top, so the title sits above; the
            // tab control, as last child with LastChildFill left true, fills the rest.
            var page = new DockPanel();

            page.Children.Add(title);
            page.Children.Add(navi);
            DockPanel.SetDock(navi, Dock.Top);
            DockPanel.SetDock(title, Dock.Top);
           
            return page;
        }
        
        #region 切换板块颜色

        private Label ColorButton;

        private Popup ColorPopup;

        private Border _border;
        IndexedPalette ColorPalette;

        public FrameworkElement MainLinkWidget;

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {

            
            // Popup and palette are created on the first click and reused afterwards; the palette
            // reports picks through ColorChanged.
            if (null == ColorPopup)
            {
                ColorPopup = new Popup
                { 
                    Width = 136,Height=100,
                    Placement = PlacementMode.Bottom,
                    PlacementTarget = ColorButton
                };
                if (ColorPalette == null)
                {
                    ColorPalette = new IndexedPalette(ColorChanged);
                    ((ISetShape)ColorPalette).ColorModule = ColorModuleShape.Three;
                }
                var pp = new Border
                {
                    Child = ColorPalette,
                    BorderThickness = new Thickness(1)
                };
                pp.SetBorderBrushKey("Brush.Border");
                ColorPopup.Child = pp;
            }

            // Tag holds the palette index chosen in this session; the old focus is removed before
            // the new index is set and focused.
            if (ColorButton.Tag != null)
            {
                ColorPalette.MakeUnFocus(ColorPalette.SelectedBrushIndex);
                int index = int.Parse(ColorButton.Tag.ToString());
                ColorPalette.SelectedBrushIndex = index;
                ColorPalette.MakeFocus(index);
            }
            else if (bar.PositionSameColColor[index] != "Brush.Module")
            {
                ColorPalette.SelectedBrushIndex = ColorIndex[bar.PositionSameColColor[index]];
                ColorPalette.MakeFocus(ColorPalette.SelectedBrushIndex);
            }
            ColorPopup.IsOpen = true;
            // With StaysOpen false, a click outside the popup closes it.
            ColorPopup.StaysOpen = false;
        }

        public Label LinkageButton;
        public Label linkFlag;
        /// <summary>
        /// 改变touch在选择的颜色下会变色的工作块
        /// </summary>
        private void ChangedColorImage(Image image, string ColorKey)
        {
            // The drawing group is cloned so the recolor is applied to a modifiable copy, which
            // then replaces the image's drawing. Only children that already have a brush are
            // recolored, and each child is cast to GeometryDrawing, so any other drawing type
            // throws InvalidCastException.
            var src = image.Source as DrawingImage;
            var newI = (src.Drawing as DrawingGroup).Clone();
            Brush brush = Theme.ResourceAs<Brush>(ColorKey);
            foreach (GeometryDrawing d in newI.Children)
            {
                if (d.Brush != null)
                {
                    d.Brush = brush;
                }
            }
            src.Drawing = newI;
        }

        /// <summary>
        /// ColorPalette的颜色修改
        /// </summary>
        private void ColorChanged(object sender, RoutedEventArgs e)
        {
            // A null sender is the palette's reset request: Tag is cleared so the next opening
            // focuses nothing, default colors are restored, "Brush.Module" is stored for this
            // position, and the colors of all positions are saved with the bar's row and column
            // counts.
            if (sender == null)
            {
                ColorButton.Tag = null;
                InitFirstColor();
                ColorPopup.IsOpen = false;
                bar.PositionSameColColor[index] = "Brush.Module";
                ini_file.CreatePositionColorXml(bar.row_count, bar.col_count, bar.PositionSameColColor);

            }
            else
            {
                // The key is stored and saved before the recolor; Tag keeps the index so the next
                // opening focuses it.
                bar.PositionSameColColor[index] = ColorPalette.SelectedBrushKey;
                ini_file.CreatePositionColorXml(bar.row_count, bar.col_count, bar.PositionSameColColor);
                InitHasColorChanged(ColorPalette.SelectedBrushKey);
                ColorButton.Tag = ColorPalette.SelectedBrushIndex;
                ColorPopup.IsOpen = false;
                
            }
        }
        /// <summary>
        /// 每次启动六屏页面关联初始化颜色
        /// </summary>
        /// <param name="colorKey"></param>
        private void InitHasColorChanged(string colorKey)
        {
            // On a colored background the header texts and icons switch to Brush.Module for
            // contrast.
            LinkColorImage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Module");
            TotalCount.SetForegroundKey("Brush.Module");
            LabelText.SetForegroundKey("Brush.Module");
            // The linkage button stays Brush.Macro when this position appears in either slot of
            // any GroupList pair.
            if (bar.GroupList.Any(q => { return q.Item1 == index || q.Item2 == index; }))
            {
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Macro");
                LinkageButton.SetForegroundKey("Brush.Macro");
            }
            else
            {
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Module");
                LinkageButton.SetForegroundKey("Brush.Module");
            }
            // GetTemplateChild is protected, so it is invoked through reflection to fetch the
            // template part named "arrow"; before the template is applied the result is null,
            // hence the null-conditional below.
            System.Windows.Shapes.Shape path = typeof(ComboxButton).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)

    .Invoke(DropDownButton, new object[] { "arrow" }) as System.Windows.Shapes.Shape;
            ArrowPath = path as System.Windows.Shapes.Path;
            ArrowPath?.SetResourceReference(System.Windows.Shapes.Path.FillProperty, "Brush.Module");

            (DropDownButton.Content as Label).SetForegroundKey("Brush.Module");
            // The title background takes the chosen color and the border matches it.
            titlepanel.SetBackgroundKey(colorKey);
            _border.SetBorderBrushKey(colorKey);
        }
        /// <summary>
        /// 每次启动六屏页面关联初始化颜色
        /// </summary>
        private void InitFirstColor()
        {
            // Uncolored mode: neutral text and icon brushes, and linkage still shown as Macro when
            // this position is linked.
            LinkColorImage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Icon");
            TotalCount.SetForegroundKey("Brush.Text");
            if (bar.GroupList.Any(q => { return q.Item1 == index || q.Item2 == index; }))
            {
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Macro");
                LinkageButton.SetForegroundKey("Brush.Macro");
            }
            else
            {
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Text");
                LinkageButton.SetForegroundKey("Brush.Text");
            }
            // Color follows the sign in the displayed text. "--" is checked first because it also
            // contains "-"; e.g. "-1.20%" gives Brush.Fall and "+0.85%" gives Brush.Rise.
            if (LabelText.Content.ToString().Contains("--"))
            {
                LabelText.SetForegroundKey("Brush.Text");
            }
            else if(LabelText.Content.ToString().Contains("-"))
            {
                LabelText.SetForegroundKey("Brush.Fall");
            }
            else
            {
                LabelText.SetForegroundKey("Brush.Rise");
            }
            ArrowPath?.SetResourceReference(System.Windows.Shapes.Path.FillProperty, "Brush.Text");
            (DropDownButton.Content as Label).SetForegroundKey("Brush.Text");
            titlepanel.SetBackgroundKey("Brush.Module");
            _border.SetBorderBrushKey("Brush.Border");
        }
        #endregion

        #region 切换板块
        /// <summary>
        /// Five top-level entries; the custom, strategy and block-ranking entries carry Blocks.bad
        /// as their tag and act only through their submenus.
        /// </summary>
        private System.Windows.Controls.ContextMenu DropContextMenu()
        {
            ContextMenu dropMenu = new ContextMenu();
            dropMenu.Items.Add(ChildrenItem("自选股", Blocks.my_favourite));


            //自选板块
            List<Block> ZxBlocks = new List<Block>();
            // Copies only the id and name of each custom block into new Block objects.
            foreach(var q in BlockStockManager.current.GetBlockList())
            {
                ZxBlocks.Add(new Block { id = q.id, name = q.name });
            }
            dropMenu.Items.Add( ChildrenItem("自选板块", Blocks.bad, ZxBlocks));

            //策略板块
            ZxBlocks.Clear();
            foreach (var q in BlockStockManager.current.GetStragyBlockList())
            {
                ZxBlocks.Add(new Block { id = q.id, name = q.name });
            }
            dropMenu.Items.Add(ChildrenItem("策略板块", Blocks.bad, ZxBlocks));

            dropMenu.Items.Add(ChildrenItem("涨幅排名", Blocks.sh_sz_a));

            //板块排名
            List<Block> CurrBlocks = new List<Block>{
                Blocks.jalsavan_hszs_bk,
                Blocks.hy_index_bk,
                Blocks.gn_index_bk,
                Blocks.dy_index_bk
            };

            dropMenu.Items.Add(ChildrenItem("板块排名", Blocks.bad,CurrBlocks));

            return dropMenu;
        }

        /// <summary>
        /// Width of a seven-character sample at the smallest font size, used as the maximum width
        /// of menu and button labels. It reads static TestText, which is initialized before any
        /// instance field.
        /// </summary>
        System.Windows.Media.FormattedText size = OS.make_formatted_text(TestText, System.Windows.Media.Brushes.White, Theme.GetFontSize("FontSize.Smallest"));
        static string TestText = "国国国国国国国";
        /// <summary>
        /// With a list, the returned item is a submenu parent without a Click handler, and each
        /// child carries its Block in Tag and handles Click; without a list, the item itself is
        /// clickable and carries currentBlock.
        /// </summary>
        private MenuItem ChildrenItem(string Title, Block currentBlock, List<Block> blocks = null)
        {
            var item = new TextBlock
            {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                Text = Title,
                MaxWidth=size.Width
            };
            var block_item = new MenuItem
            {
                Header = item,
                Tag = currentBlock
            };
            if (blocks != null)
            {
                foreach (var itemblock in blocks)
                {
                    var blockText = new ShowTipTextBlock
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Text = itemblock.name,
                        MaxWidth = size.Width
                    };
                    var blockItem = new MenuItem
                    {
                        Header = blockText,
                        Tag = itemblock
                    };
                    blockItem.Click += ChangedGridBlock;
                    block_item.Items.Add(blockItem);
                }
            }
            else
                 block_item.Click += ChangedGridBlock;
            return block_item;
        }
        //切换板块
        private void ChangedGridBlock(object sender, RoutedEventArgs e)
        {
            // _block is set before the label is built, because the block property returns _block
            // and the label must show the newly chosen name.
            bar.PositionSameCol[index] = ((sender as MenuItem).Tag as Block);
            _block = ((sender as MenuItem).Tag as Block);

            // Depth check: a top-level item's Parent is the ContextMenu, while a submenu item's
            // Parent is its MenuItem, whose Parent is the ContextMenu. Either way the menu's
            // PlacementTarget is the drop-down button whose content is replaced.
            if ((sender as MenuItem).Parent is ContextMenu)
            {
                Label text = new Label
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Content = block.name,
                    MaxWidth = size.Width
                };
                text.SetFontSizeKey("FontSize.Smallest");

                // Label foreground is Brush.Module when this position has a custom color,
                // otherwise Brush.Text.
                if (bar.PositionSameColColor[index] != "Brush.Module")
                {
                    text.SetForegroundKey("Brush.Module");
                }
                else
                {
                    text.SetForegroundKey("Brush.Text");
                }
                (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as ComboxButton).Content = text;
            }
            else if (((sender as MenuItem).Parent as MenuItem).Parent is ContextMenu)
            {
                Label text = new Label
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Content = block.name,
                    MaxWidth = size.Width
                };
                text.SetFontSizeKey("FontSize.Smallest");
                if (bar.PositionSameColColor[index] != "Brush.Module")
                {
                    text.SetForegroundKey("Brush.Module");
                }
                else
                {
                    text.SetForegroundKey("Brush.Text");
                }
                ((((sender as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as ComboxButton).Content = text;
            }
            
            // Saves the chosen blocks of all positions.
            ini_file.CreatePositionXml(bar.row_count, bar.col_count, bar.PositionSameCol);
        }
        #endregion

        private Block _block;
       
        private ComboxButton DropDownButton;
        private System.Windows.Shapes.Path ArrowPath;

        private StackPanel SecurityCount;
        private Label lbl_ContentName;
        private Label TotalCount;
        private Label LabelText;

        public Block block
        {
            get
            {
                return _block;
            }
        }
        /// <summary>
        /// Ranking blocks (the dictionary keys) are checked first and give bkth9. Then sh_sz_a, or
        /// any block whose id matches a strategy block, gives bkth11. Anything else, e.g. a plain
        /// custom block, stays all_security.
        /// </summary>
        private board_type GetRealBoardType()
        {
            board_type bt = board_type.all_security;
            if (BlockConvertToBoardTypes.Keys.Contains(_block))
                bt = board_type.bkth9;
            else if (_block == Blocks.sh_sz_a || BlockStockManager.current.GetStragyBlockList().Any(q => q.id == _block.id))
            {
                bt = board_type.bkth11;
            }
            return bt;
        }

        #region IShowSame
        /// <summary>
        /// 显示股票个数
        /// </summary>
        private void UpdateSecurityCount(int count,Block block)
        {
            // The panel is Hidden rather than Collapsed, so the header keeps its layout space; the
            // count text is updated either way.
            if (block== Blocks.my_favourite || block.isBlockStockId)
            {
                SecurityCount.Visibility = Visibility.Visible;
            }
            else
            {
                SecurityCount.Visibility = Visibility.Hidden;
            }

            TotalCount.Content=string.Format("共有{0}只股票，均涨幅：", count);
            

        }
        /// <summary>
        /// 显示平均涨幅
        /// </summary>
        private void UpdateStargePercent(double percent)
        {
            
            // Values within ±0.000001 count as zero and use the neutral brush.
            if (percent < 0.000001 && percent > -0.000001)
            {
                LabelText.SetForegroundKey("Brush.Text");
            }
            else if (percent >0)
            {
                LabelText.SetForegroundKey("Brush.Rise");
            }
            else
            {
                LabelText.SetForegroundKey("Brush.Fall");
            }
            // The value -99999 is shown as "--", and its Fall color from above is replaced by
            // Text.
            if (percent == -99999)
            {
                LabelText.SetForegroundKey("Brush.Text");
                LabelText.Content = "--";
            }
            else if(percent>0)
                LabelText.Content = "+" + percent.ToString("P");
            else
                LabelText.Content = percent.ToString("P");
            // A colored position forces Brush.Module whatever the sign.
            if (bar.PositionSameColColor[index] != "Brush.Module")
            {
                LabelText.SetForegroundKey("Brush.Module");
            }
        }
        /// <summary>
        /// 处理同列板块时 显示股票信息的方法
        /// </summary>
        private void ShowStockCount(int count,Block block)
        {
            UpdateSecurityCount(count,block);
        }

        private void ShowPercent(double percent)
        {
            UpdateStargePercent(percent);
        }
        private void ShowBlock_header_rank_rate(int count,Block block)
        {
            UpdateSecurityCount(count,block);
        }
        private void ShowBlock_header_rank_percent(double percent)
        {
            UpdateStargePercent(percent);
        }
        #endregion

        public bool is_sort_default_header
        {
            get { return _is_sort_default_header; }
            set { _is_sort_default_header = value; }
        }
        private bool _is_sort_default_header;

        public int index
        {
            get { return _index; }
            set { _index = value; }
        }
        private int _index;

        /// <summary>
        /// Collapsed removes the button from the layout; the setter needs LinkageButton to exist
        /// already.
        /// </summary>
        public bool IsShowLinkAgeButton
        {
            get => _IsShowLinkAgeButton;
            set
            {
                _IsShowLinkAgeButton = value;
                if (_IsShowLinkAgeButton)
                {
                    LinkageButton.Visibility = Visibility.Visible;
                }
                else
                {
                    LinkageButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        
        /// <summary>
        /// "Brush.Module" stands for no custom color; any other key is applied as the column's
        /// color.
        /// </summary>
        public string BrusheKey
        {
            get => _BrusheKey;
            set
            {
                _BrusheKey = value;
                if (_BrusheKey == "Brush.Module")
                {
                    InitFirstColor();
                }
                else
                {
                    InitHasColorChanged(_BrusheKey);
                }

            }
        }
        
        private bool _IsShowLinkAgeButton;
        private string _BrusheKey;


        #endregion



        #region 提示框鼠标悬浮颜色修改
        /// <summary>
        /// 联动按钮鼠标移除动作
        /// </summary>
        private void LinkageButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Restores the look after hover with priority: linked (Macro) over colored (Module)
            // over default (Text).
            if (bar.GroupList.Any((q) => { return q.Item1 == index || q.Item2 == index; }))
            {
                LinkageButton.SetForegroundKey("Brush.Macro");
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Macro");
            }
            else if (bar.PositionSameColColor[index] != "Brush.Module")
            {
                LinkageButton.SetForegroundKey("Brush.Module");
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Module");
            }
            else
            {
                LinkageButton.SetForegroundKey("Brush.Text");
                Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Text");
                

            }
        }
        /// <summary>
        /// 联动按钮鼠标移入动作
        /// </summary>
        private void LinkageButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover highlight for both the button text and its icon.
            LinkageButton.SetForegroundKey("Brush.ExtraHighLight");
            Linkimage.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.ExtraHighLight");
        }


        #endregion

        /// <summary>
        /// 初始化时下拉菜单按钮的颜色状态修改
        /// </summary>
        private void DropDownButton_Loaded(object sender, RoutedEventArgs e)
        {
            // At Loaded the template has been applied, so the "arrow" part can be found. This uses
            // TempIndex and tolerates a null color array.
            System.Windows.Shapes.Shape path = typeof(ComboxButton).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)

    .Invoke(DropDownButton, new object[] { "arrow" }) as System.Windows.Shapes.Shape;
            ArrowPath = path as System.Windows.Shapes.Path;
            if (bar.PositionSameColColor!=null&&bar.PositionSameColColor[TempIndex] != "Brush.Module")
            {
                ArrowPath?.SetResourceReference(System.Windows.Shapes.Path.FillProperty, "Brush.Module");
            }
            else
            {
                ArrowPath?.SetResourceReference(System.Windows.Shapes.Path.FillProperty, "Brush.Text");
            }
            
        }

       



    }

}
