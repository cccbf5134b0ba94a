/*
 * Builds a one-row bar of toggle tags that lets the user pick which stock block or view a host
 * shows, and reports each pick through the RadioChanged delegate as a FavoriteEventArgs carrying a
 * FavoriteCommand and a Block. The constructor creates the tags in dock order. It wires each tag's
 * Checked handler to record the chosen block in BlockStockId and raise RadioChanged, and fills the
 * watch tags from the saved "blocks/watches" setting via ResetWatches. A block selector control
 * and a layout popup add two more paths: the selector forwards its picks or asks for the watch
 * tags to be rebuilt, and the popup raises layoutchanged with a row and column count.
 * buttonChecked and buttonUnChecked switch the caption brush of whichever tag changes state.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Product.Voyager
{
    /// <summary>
    /// Hosts the bar; its child controls come from field initializers and are arranged once in the
    /// constructor.
    /// </summary>
    internal class FavoriteBar : WeakEventUserControl
    {
        /// <summary>
        /// Docked to the far right; a click on it only raises RightButtonClick.
        /// </summary>
        private Label right_button = Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel",
            "DrawingGroup.LeftPanel");

        public WeldalioTopTag IntelligentGroupTag = new WeldalioTopTag();
        /// <summary>
        /// Tag for the strategy view, assigned in the constructor from AddStrategyRadioButton.
        /// </summary>
        public WeldalioTopTag StrageTag;
        /// <summary>
        /// Pool of watch tags created by AddWachesRadioButton; ResetWatches shows the first matched
        /// slots and collapses the rest, so the pool must hold at least the ten slots ResetWatches
        /// may write.
        /// </summary>
        public List<WeldalioTopTag> watches = new List<WeldalioTopTag>();
        /// <summary>
        /// LastChildFill is off so the last right-docked label keeps its own width instead of
        /// stretching over the leftover space.
        /// </summary>
        private DockPanel panel = new DockPanel
        {
            LastChildFill = false,
            Height = 22.0
        };
        /// <summary>
        /// Seed values for the layout popup: each click on block_same_button loads them into the
        /// selector, and nothing in this class writes them after initialization.
        /// </summary>
        public int row_count = 2;
        public int col_count = 2;
        /// <summary>
        /// StaysOpen false closes the popup on any click outside it, in addition to the explicit
        /// close after a layout is chosen.
        /// </summary>
        private Popup popup = new Popup
        {
            StaysOpen = false
        };

        public Dictionary<int, Block> PositionSameCol = new Dictionary<int, Block>();
        public Dictionary<int, string> PositionSameColColor = new Dictionary<int, string>();
        public List<Tuple<int, int>> GroupList = new List<Tuple<int, int>>();
        /// <summary>
        /// Block picker shown inside BlockStockItem; the constructor forwards its RadioChanged
        /// picks.
        /// </summary>
        public BlockSelectedControl Blockbutton = new BlockSelectedControl();
        public Label StarsSky_button;
        /// <summary>
        /// Clickable caption of the stock-same tag; a click raises BlockSameColByTitle.
        /// </summary>
        public Label title = new Label
        {
            Name = "goto_blocksame",
            FontSize = 13.0,
            Padding = new Thickness(7.0, 0.0, 7.0, 0.0), 
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Opens the layout popup; the stackpenl hover handlers swap its border and margin.
        /// </summary>
        public ToggleButton block_same_button = new ToggleButton
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            MinWidth = 16.0, Name = "multi_block",
            Margin = new Thickness(1.0, 0.0, 0.0, 0.0)
        };

        public WeldalioTopTag favorite;
        /// <summary>
        /// Holds title and block_same_button side by side; it becomes the content of the stock-same
        /// tag and the popup's placement target.
        /// </summary>
        private StackPanel stackpenl = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };

        /// <summary>
        /// Set up in IntBlockStockItem; its mouse and selection handlers keep BlockStockId and the
        /// BlockStockItem tag in step with the chosen entry.
        /// </summary>
        private ComboBox Combox = new ComboBox
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            Name = "Custom_ComboBox"
        };

        /// <summary>
        /// Tag wrapping Blockbutton; it is checked whenever a block is chosen through the selector.
        /// </summary>
        private WeldalioTopTag BlockStockItem = new WeldalioTopTag
        {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Stretch
        };

        /// <summary>
        /// While true, Combox selection changes are ignored.
        /// </summary>
        private bool IsResetBlockStock;
        /// <summary>
        /// Replaced in the constructor by the tag from AddStockSameRadioButton; the click and title
        /// handlers read this field, so they act on that replacement.
        /// </summary>
        public WeldalioTopTag weldalioTag = new WeldalioTopTag();
        /// <summary>
        /// Created on the first click of block_same_button and reused on later clicks.
        /// </summary>
        public layoutSelector layout;
        public Dictionary<int, FrameworkElement> memeoryDataGrid;
        /// <summary>
        /// A plain delegate field rather than an event, so assigning it with = drops earlier
        /// subscribers; every call site uses ?.Invoke, so it may stay unset.
        /// </summary>
        public FavoriteBar.BarEventHandler RadioChanged;
        /// <summary>
        /// Block last chosen on the bar; ResetWatches compares its id with the saved watch ids to
        /// decide which tag to check again.
        /// </summary>
        private Block BlockStockId;

        /// <summary>
        /// Order matters here: the watch tags must exist before ResetWatches indexes them.
        /// RadioChanged is still unset while the constructor runs, so the initial checks and
        /// ResetWatches notify no owner. Left-docked tags appear in the order they are added:
        /// favorite, the watches, block selector, strategy, intelligent group, stock-same, recent.
        /// </summary>
        public FavoriteBar()
        {
            // Only the top edge is drawn, giving one line between this bar and whatever sits above
            // it.
            var border = new Border
            {
                BorderThickness = new Thickness(0.0, 1.0, 0.0, 0.0)
            };
            border.SetBorderBrushKey("Brush.Border");
            panel.SetBackgroundKey("Brush.Control");
            favorite = AddFavoriteRadioButton();
            panel.Children.Add(favorite);
            AddWachesRadioButton();
            ResetWatches();
            IntBlockStockItem();
            block_same_button.SetResourceReference(StyleProperty, (object)"WeldalioToggleButton");
            block_same_button.SetBorderBrushKey("Brush.Module");
            title.set_ui_text("Product.BlockSameColItem");
            stackpenl.Children.Add(title);
            stackpenl.Children.Add((UIElement)block_same_button);
            weldalioTag = AddStockSameRadioButton();
            block_same_button.ClickMode = ClickMode.Release;
            // The selector is built and its handler attached only on the first click; later clicks
            // reuse it.
            block_same_button.Click += (sender, e) =>
            {
                if (layout == null)
                {
                    layout = new layoutSelector(new bool?(false), 4);
                    // A chosen layout checks the stock-same tag, passes the selector's row and col
                    // on through layoutchanged with the toggle button as sender, and closes the
                    // popup.
                    layout.layoutchanged += (o, e2) =>
                    {
                        weldalioTag.IsChecked = new bool?(true);
                        layoutchanged?.Invoke(sender, new MutiStockCountChangeArgs()
                        {
                            col = layout.layout.col,
                            row = layout.layout.row
                        });
                        popup.IsOpen = false;
                    };
                    popup.Child = layout;
                    popup.PlacementTarget = stackpenl;
                    popup.Placement = PlacementMode.Bottom;
                }

                // Reseeded on every open, so the selector shows row_count by col_count rather than
                // its last pick; with the defaults it opens on 2 by 2.
                layout.layout = new layoutInfo(row_count, col_count);
                popup.IsOpen = true;
            };
            title.MouseLeftButtonDown += (sender, e) =>
            {
                // Only an explicit false is turned to true; a null state is left alone. The event
                // is raised in either case, because the stock-same tag's own Checked handler only
                // resets BlockStockId and tells the owner nothing.
                if (weldalioTag.IsChecked.GetValueOrDefault() == false && weldalioTag.IsChecked.HasValue)
                {
                    weldalioTag.IsChecked = new bool?(true);
                }

                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.BlockSameColByTitle,
                    block = Blocks.bad
                });
            };
            panel.Children.Add((UIElement)BlockStockItem);
            StrageTag = AddStrategyRadioButton();
            IntelligentGroupTag = AddIntelligentGroupRadioButton();
            panel.Children.Add((UIElement)StrageTag);
            panel.Children.Add((UIElement)IntelligentGroupTag);
            panel.Children.Add((UIElement)weldalioTag);
            WeldalioTopTag recentRadioButton = AddRecentRadioButton();
            panel.Children.Add((UIElement)recentRadioButton);
            panel.Children.Add((UIElement)right_button);
            // DockPanel takes each right-docked child from the remaining right edge, so
            // right_button, added first, sits at the far right and StarsSky_button lands just to
            // its left.
            DockPanel.SetDock((UIElement)right_button, Dock.Right);
            right_button.MouseLeftButtonDown += RightButtonChanged;
            StarsSky_button = new Label()
            {
                BorderThickness = new Thickness(0.0),
                Padding = new Thickness(7.0, 0.0, 7.0, 0.0),
                Margin = new Thickness(0.0, 0.0, 4.0, 0.0),
                FontSize = 13.0,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            StarsSky_button.Content = new ThemeDraingImageLabel("DrawingGroup.StarsSky", "星空图", null, true)
            {
                label_text_key = "Product.StarsSky"
            };
            StarsSky_button.SetFontSizeKey("FontSize.Normal");
            panel.Children.Add((UIElement)StarsSky_button);
            DockPanel.SetDock((UIElement)StarsSky_button, Dock.Right);
            StarsSky_button.MouseLeftButtonDown += StarsSkyButtonChanged;
            border.Child = panel;
            // ShowBlockManagerSet rebuilds the watch tags from the saved setting; any other
            // command records the block, checks the selector's tag and forwards the event with the
            // selector's own sender.
            Blockbutton.RadioChanged += (sender, e) =>
            {
                if (e.type == FavoriteCommand.ShowBlockManagerSet)
                {
                    ResetWatches();
                }
                else
                {
                    BlockStockId = e.block;
                    BlockStockItem.IsChecked = new bool?(true);
                    RadioChanged?.Invoke(sender, e);
                }
            };
            // Hover trades a 1-pixel left margin for a 1-pixel left border and back, so the
            // button's outer width stays the same and the neighbouring controls don't shift.
            stackpenl.MouseEnter += (sender, e) =>
            {
                block_same_button.BorderThickness = new Thickness(1.0, 0.0, 0.0, 0.0);
                block_same_button.Margin = new Thickness(0.0);
            };
            stackpenl.MouseLeave += (sender, e) =>
            {
                block_same_button.BorderThickness = new Thickness(0.0);
                block_same_button.Margin = new Thickness(1.0, 0.0, 0.0, 0.0);
            };
            Content = (object)border;
        }

        public WeldalioTopTag AddFavoriteRadioButton()
        {
            Label label = UiTextExtension.make_weldalio_top_tag_label("Product.Favorite");
            WeldalioTopTag weldalioTopTag = new WeldalioTopTag()
            {
                Content = label,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Name = "secondbar_favorite"
            };
            // buttonChecked is attached before the tag is checked, so the caption starts
            // highlighted. The handler that sets BlockStockId and raises RadioChanged is attached
            // afterwards, so the initial check runs only the highlight.
            weldalioTopTag.Checked += buttonChecked;
            weldalioTopTag.IsChecked = new bool?(true);
            weldalioTopTag.Unchecked += buttonUnChecked;
            weldalioTopTag.Checked += (sender, e) =>
            {
                BlockStockId = Weldalio.Sdk.Blocks.my_favourite;
                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.BlockChanged,
                    block = Weldalio.Sdk.Blocks.my_favourite
                });
            };
            return weldalioTopTag;
        }

        private void AddWachesRadioButton()
        {
            // Creates the hidden watch tags up front, as many as the count passed to the loop
            // helper; ResetWatches fills and shows them but never adds more.
            Helpers.LoopAction(10, () =>
            {
                WeldalioTopTag radioButton = CreatWatchRadioButton();
                radioButton.Visibility = Visibility.Collapsed;
                watches.Add(radioButton);
                panel.Children.Add(radioButton);
            });
        }

        public WeldalioTopTag AddRecentRadioButton()
        {
            WeldalioTopTag weldalioTopTag = new WeldalioTopTag()
            {
                BorderThickness = new Thickness(0.0),
                Content = UiTextExtension.make_weldalio_top_tag_label("Product.Recent"),
                Name = "Recent",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                IsChecked = new bool?(false)
            };
            weldalioTopTag.Checked += buttonChecked;
            weldalioTopTag.Unchecked += buttonUnChecked;
            weldalioTopTag.Checked += (sender, e) =>
            {
                BlockStockId = Weldalio.Sdk.Blocks.my_recent;
                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.BlockChanged,
                    block = Weldalio.Sdk.Blocks.my_recent
                });
            };
            return weldalioTopTag;
        }

        public WeldalioTopTag AddStrategyRadioButton()
        {
            WeldalioTopTag weldalioTopTag = new WeldalioTopTag()
            {
                BorderThickness = new Thickness(0.0),
                Content = UiTextExtension.make_weldalio_top_tag_label("Product.StrageItem"),
                Name = "secondbar_strategy",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                IsChecked = new bool?(false)
            };
            weldalioTopTag.Checked += buttonChecked;
            weldalioTopTag.Unchecked += buttonUnChecked;
            // A strategy check records my_recent as BlockStockId but sends Blocks.bad with the
            // Strategy command, so the owner gets no concrete block.
            weldalioTopTag.Checked += (sender, e) =>
            {
                BlockStockId = Weldalio.Sdk.Blocks.my_recent;
                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.Strategy,
                    block = Weldalio.Sdk.Blocks.bad
                });
            };
            return weldalioTopTag;
        }

        public WeldalioTopTag AddIntelligentGroupRadioButton()
        {
            WeldalioTopTag weldalioTopTag = new WeldalioTopTag()
            {
                BorderThickness = new Thickness(0.0),
                Content = UiTextExtension.make_weldalio_top_tag_label("Product.InterlligentGroupingItem"),
                Name = "IntelligentGroup",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                IsChecked = new bool?(false)
            };
            weldalioTopTag.Checked += buttonChecked;
            weldalioTopTag.Unchecked += buttonUnChecked;
            weldalioTopTag.Checked += (sender, e) =>
            {
                // Same pattern as the strategy tag: BlockStockId becomes my_recent while the
                // InterlligentGroup command carries Blocks.bad.
                BlockStockId = Weldalio.Sdk.Blocks.my_recent;
                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.InterlligentGroup,
                    block = Weldalio.Sdk.Blocks.bad
                });
            };
            return weldalioTopTag;
        }

        /// <summary>
        /// The stock-same tag hosts stackpenl, so its title and layout button render inside the
        /// tag. Checking it only sets BlockStockId to Blocks.bad; owners hear about it through the
        /// title click or the layout popup.
        /// </summary>
        public WeldalioTopTag AddStockSameRadioButton()
        {
            WeldalioTopTag weldalioTag = new WeldalioTopTag()
            {
                BorderThickness = new Thickness(0.0)
            };
            // Padding is zeroed so the wrapped panel fills the tag.
            weldalioTag.Content = (object)new Label()
            {
                Content = (object)stackpenl,
                Padding = new Thickness(0.0)
            };
            weldalioTag.Name = "StockSame";
            weldalioTag.HorizontalContentAlignment = HorizontalAlignment.Center;
            weldalioTag.VerticalContentAlignment = VerticalAlignment.Stretch;
            weldalioTag.IsChecked = new bool?(false);
            weldalioTag.Checked += buttonChecked;
            weldalioTag.Unchecked += buttonUnChecked;
            weldalioTag.Checked += (sender, e) =>
            {
                BlockStockId = Weldalio.Sdk.Blocks.bad;
            };
            return weldalioTag;
        }

        /// <summary>
        /// Builds a blank watch tag; ResetWatches later supplies the block name as its label and
        /// the Block in Tag.
        /// </summary>
        public WeldalioTopTag CreatWatchRadioButton()
        {
            WeldalioTopTag radioButton = new WeldalioTopTag()
            {
                BorderThickness = new Thickness(0.0),
            };
            radioButton.Content = new Label()
            {
                Content = "",
                Padding = new Thickness(7.0, 0.0, 7.0, 0.0),
                FontSize = 13.0
            };
            radioButton.Name = "WatchRadio";
            radioButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            radioButton.VerticalAlignment = VerticalAlignment.Stretch;
            radioButton.IsChecked = new bool?(false);
            radioButton.Checked += buttonChecked;
            radioButton.Unchecked += buttonUnChecked;
            // On check, the Block that ResetWatches stored in Tag becomes current and is reported;
            // a tag without a Block does nothing.
            radioButton.Checked += (sender, e) =>
            {
                WeldalioTag weldalioTag = sender as WeldalioTag;
                if (weldalioTag.Tag != null && weldalioTag.Tag is Block)
                {
                    BlockStockId = (Block)weldalioTag.Tag;
                    RadioChanged?.Invoke(this, new FavoriteEventArgs()
                    {
                        type = FavoriteCommand.BlockChanged,
                        block = BlockStockId
                    });
                    // The position counts only currently visible watches, starting at 1; for
                    // example, checking the third of five shown tags sends "3" and "5" with a
                    // fixed category label.
                    List<WeldalioTopTag> sendList = watches.Where(it => it.IsVisible).ToList();
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.TouchTag,
                        (sendList.IndexOf(weldalioTag as WeldalioTopTag) + 1).ToString(), sendList.Count().ToString(),
                        "自定义板块");
                }
            };
            return radioButton;
        }

        /// <summary>
        /// The tag built here sends MyPosition carrying my_recent while setting BlockStockId to
        /// Blocks.bad; the constructor doesn't place it on the bar.
        /// </summary>
        public WeldalioTopTag AddPosionRadioButton()
        {
            WeldalioTopTag weldalioTopTag = new WeldalioTopTag()
            {
                Content = UiTextExtension.make_weldalio_top_tag_label("Product.Mine"),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                IsChecked = new bool?(false)
            };
            weldalioTopTag.Checked += buttonChecked;
            weldalioTopTag.Checked += (sender, e) =>
            {
                BlockStockId = Weldalio.Sdk.Blocks.bad;
                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.MyPosition,
                    block = Weldalio.Sdk.Blocks.my_recent
                });
            };
            weldalioTopTag.Unchecked += buttonUnChecked;
            return weldalioTopTag;
        }

        /// <summary>
        /// Highlights the caption of a checked tag; content that is neither Label nor ComboBox,
        /// such as the selector inside BlockStockItem, is left unchanged.
        /// </summary>
        private void buttonChecked(object sender, RoutedEventArgs e)
        {
            WeldalioTag weldalioTag = sender as WeldalioTag;
            if (weldalioTag.Content is Label)
                (weldalioTag.Content as Label).SetForegroundKey("Brush.TextHighlight");
            if (weldalioTag.Content is ComboBox)
                (weldalioTag.Content as ComboBox).SetForegroundKey("Brush.TextHighlight");
        }

        /// <summary>
        /// Label captions always revert; a ComboBox caption reverts only when the tag is explicitly
        /// unchecked, not when its state is null.
        /// </summary>
        private void buttonUnChecked(object sender, RoutedEventArgs e)
        {
            WeldalioTag weldalioTag = sender as WeldalioTag;
            if (weldalioTag.Content is Label)
                (weldalioTag.Content as Label).SetForegroundKey("Brush.Text");
            if (weldalioTag.Content is ComboBox)
            {
                ComboBox content = weldalioTag.Content as ComboBox;
                bool? isChecked = weldalioTag.IsChecked;
                bool flag = false;
                if (isChecked.GetValueOrDefault() == flag && isChecked.HasValue)
                    content.SetForegroundKey("Brush.Text");
            }
        }

        /// <summary>
        /// Rebuilds the watch tags from the comma-separated block ids saved under "blocks/watches",
        /// in their saved order, and restores which tag or selector entry is checked for the
        /// current BlockStockId. If the block manager has no list, nothing changes.
        /// </summary>
        private void ResetWatches()
        {
            List<BlockStockItem> blockList = BlockStockManager.current.GetBlockList();
            if (blockList == null)
                return;
            string[] strArray = personal_center.instance.GetValue("blocks/watches")
                .Split(new char[] {','});
            // index counts filled slots and advances only when an id matches a known block. For
            // example, saved "5,9,7" with 9 unknown fills slots 0 and 1 with blocks 5 and 7 and
            // collapses the rest; a duplicate id fills one slot each time.
            int index = 0;
            bool flag = false;
            foreach (string watch in strArray)
            {
                BlockStockItem blockStockItem =
                    blockList.Find((Predicate<BlockStockItem>) (item => item.id.ToString() == watch));
                if (blockStockItem != null)
                {
                    WeldalioTopTag watch1 = watches[index];
                    watch1.Visibility = Visibility.Visible;
                    watch1.Content = (object)new Label()
                    {
                        MaxWidth = 97.0,
                        Height = 24.0,
                        Content = (object) blockStockItem.name,
                        Padding = new Thickness(7.0, 0.0, 7.0, 0.0),
                        FontSize = 13.0
                    };
                    watch1.Tag = (object) new Block(blockStockItem.id, blockStockItem.name);
                    // When the current block is one of the watches, its tag is checked and the
                    // selector is reset. The block refreshed through UpdateBlock is then reported
                    // with the selector as sender, and flag is set so the fallback below is
                    // skipped.
                    if (BlockStockId.id.ToString() == watch)
                    {
                        watch1.IsChecked = new bool?(true);
                        Blockbutton.reset();
                        flag = true;
                        BlockStockId = BlockStockManager.current.UpdateBlock(BlockStockId);
                        RadioChanged?.Invoke(Blockbutton, new FavoriteEventArgs()
                        {
                            type = FavoriteCommand.BlockChanged,
                            block = BlockStockId
                        });
                    }
                    ++index;
                }
                // Stopping at ten keeps index inside the watch pool when more ids are saved.
                if (index >= 10)
                    break;
            }

            // The current block is a selector block that isn't shown as a watch, so it is
            // preselected in the selector. It falls back to Blocks.bad when the list no longer
            // holds a matching item, and is reported only when its id is positive.
            if (BlockStockId.isBlockStockId && !flag)
            {
                Blockbutton.current = BlockStockId;
                if (blockList.IndexOf(new BlockStockItem(BlockStockId.name, BlockStockId.id)) < 0)
                    Blockbutton.current = Blocks.bad;
                BlockStockItem.IsChecked = new bool?(true);
                Blockbutton.HandleMenuOpened(true);
                if (Blockbutton.current.id > 0)
                    RadioChanged?.Invoke(this, new FavoriteEventArgs()
                    {
                        type = FavoriteCommand.BlockChanged,
                        block = BlockStockManager.current.UpdateBlock(Blockbutton.current)
                    });
            }

            if (!BlockStockId.isBlockStockId)
                Blockbutton.HandleMenuOpened(false);
            // Tells the selector whether any watch tag is on display.
            Blockbutton.isHasOuterBlock = index > 0;
            // Hides slots left over from an earlier, longer watch list.
            for (int index1 = index; index1 < watches.Count; ++index1)
                watches[index1].Visibility = Visibility.Collapsed;
        }

        private void RightButtonChanged(object o, RoutedEventArgs e)
        {
            // Carries only the command, so block holds its default my_favourite.
            RadioChanged?.Invoke(this, new FavoriteEventArgs()
            {
                type = FavoriteCommand.RightButtonClick
            });
        }

        private void StarsSkyButtonChanged(object o, RoutedEventArgs e)
        {
            RadioChanged?.Invoke(this, new FavoriteEventArgs()
            {
                type = FavoriteCommand.StarsSkyButtonClick
            });
        }

        /// <summary>
        /// Places Blockbutton inside BlockStockItem and sets up Combox with its template and
        /// handlers; both routes end by checking BlockStockItem and reporting BlockStockId.
        /// </summary>
        private void IntBlockStockItem()
        {
            Combox.SetResourceReference(Control.TemplateProperty, (object)"ComboBoxWeldalioTemplate");
            Combox.SelectedIndex = 1;
            Combox.Padding = new Thickness(12.0, 1.0, 12.0, 1.0);
            BlockStockItem.Content = (object)Blockbutton;
            BlockStockItem.Padding = new Thickness(0.0);
            Combox.Background = (Brush)Brushes.Red;
            BlockStockItem.BorderThickness = new Thickness(1.0, 0.0, 1.0, 0.0);
            BlockStockItem.SetBorderBrushKey("Brush.Module");
            Combox.PreviewMouseDown += (sender, e) =>
            {
                // A hit test finds the named template part under the pointer. Clicks on arrow or
                // splitBorder pass through unhandled, while a click anywhere else checks the tag,
                // reports the current block again and is marked handled.
                IInputElement inputElement = Combox.InputHitTest(e.GetPosition(Combox));
                if (inputElement != null && inputElement is FrameworkElement)
                {
                    switch ((inputElement as FrameworkElement).Name)
                    {
                        case "arrow":
                        case "splitBorder":
                            break;
                        default:
                            BlockStockItem.IsChecked = new bool?(true);
                            RadioChanged?.Invoke(this, new FavoriteEventArgs()
                            {
                                type = FavoriteCommand.BlockChanged,
                                block = BlockStockId
                            });
                            e.Handled = true;
                            break;
                    }
                }
            };
            Combox.SelectionChanged += (sender, e) =>
            {
                // Ignored while IsResetBlockStock is set and for items without a tag; picking the
                // block that is already current raises nothing.
                if (IsResetBlockStock || !(Combox.SelectedItem is ComboBoxItem) ||
                    (Combox.SelectedItem as ComboBoxItem).Tag == null)
                    return;
                BlockStockItem tag = (Combox.SelectedItem as ComboBoxItem).Tag as BlockStockItem;
                if (tag.id == BlockStockId.id)
                    return;
                // The tag is checked only while the drop-down is open; otherwise its check state
                // is left as it is.
                if (Combox.IsDropDownOpen)
                    BlockStockItem.IsChecked = new bool?(true);
                BlockStockId = new Block(tag.id, tag.name);
                RadioChanged?.Invoke(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.BlockChanged,
                    block = BlockStockId
                });
            };
            BlockStockItem.Checked += buttonChecked;
            BlockStockItem.Unchecked += buttonUnChecked;
        }

        /// <summary>
        /// Raised after a layout pick in the popup; the sender is block_same_button and the args
        /// are MutiStockCountChangeArgs holding row and col.
        /// </summary>
        public event EventHandler layoutchanged;

        public delegate void BarEventHandler(object sender, FavoriteEventArgs e);
    }

    /// <summary>
    /// block defaults to my_favourite, so commands that set only type, such as RightButtonClick and
    /// StarsSkyButtonClick, still carry that block.
    /// </summary>
    public class FavoriteEventArgs : EventArgs
    {
        public FavoriteCommand type;
        public Block block = Weldalio.Sdk.Blocks.my_favourite;
    }
}
