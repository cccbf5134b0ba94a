/*
 * Builds a toolbar that chooses the row and column count of a grid of same-column block views. A
 * combination button opens a popup layoutSelector that can pick any grid. Four preset buttons set
 * 1 by 2, 2 by 2, 2 by 3 or 3 by 3 directly. Both paths store the choice in row_count and
 * col_count and then raise RadioChanged, so a listener reads those fields after the event rather
 * than from the event arguments. The constructor loads saved row, column, block and color settings
 * from ini_file once.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using layoutSelector = Weldalio.Common.layoutSelector;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Describes one preset grid. An instance rides on each preset button's Tag so the click
    /// handler can read its rows and columns back.
    /// </summary>
    class BlockSameTagButtonInfo
    {
        /// <summary>
        /// Tag 扩展信息
        /// </summary>

        internal int Row;
        internal int Col;
        internal string ResourceKey = string.Empty;
    }

    public class BlockSameBar : Sdk.ModuleModel.WeakEventUserControl
    {
        //保存组合按钮
        public WeldalioTag block_same_button;

        public Label StarsSky_button;
        /// <summary>
        /// Filled in the same order as LayoutInfos, so an index into one list names the matching
        /// entry in the other; HandleLayoutChanged relies on this.
        /// </summary>
        private List<WeldalioTag> layoutButtons = new List<WeldalioTag>();

        //所有可支持的layout
        private List<BlockSameTagButtonInfo> LayoutInfos = new List<BlockSameTagButtonInfo>()
        {
            new BlockSameTagButtonInfo(){ Row=1 , Col=2 , ResourceKey="BlockSameBar.2Picture" },
            new BlockSameTagButtonInfo(){ Row=2 , Col=2 , ResourceKey="BlockSameBar.4Picture" },
            new BlockSameTagButtonInfo(){ Row=2 , Col=3 , ResourceKey="BlockSameBar.6Picture" },
            new BlockSameTagButtonInfo(){ Row=3 , Col=3 , ResourceKey="BlockSameBar.9Picture" },
        };
        //panel
        private DockPanel panel = new DockPanel
        {
            LastChildFill = false
        };
        //上次选中的行列
        public int row_count = 2;
        /// <summary>
        /// Both counts start at 2 and are replaced by saved values in the constructor.
        /// BlockSameModule reads them whenever RadioChanged fires.
        /// </summary>
        public int col_count = 2;
        //悬浮窗口
        private Popup popup = new Popup() { StaysOpen = false };
        /// <summary>
        /// Created on the first click of the combination button and reused afterwards, so it is
        /// null until then.
        /// </summary>
        public layoutSelector layout;

        public Dictionary<int, FrameworkElement> memeoryDataGrid;//记忆

        /// <summary>
        /// Set to null rather than to an empty dictionary when nothing was saved.
        /// </summary>
        public Dictionary<int, Block> PositionSameCol = new Dictionary<int, Block>();
        public Dictionary<int, string> PositionSameColColor = new Dictionary<int, string>();
        public List<Tuple<int, int>> GroupList = new List<Tuple<int, int>>();

        public delegate void BarEventHandler(object sender, FavoriteEventArgs e);
        public BarEventHandler RadioChanged;
        public WeldalioTag weldalioTag = new WeldalioTag();

        public BlockSameBar()
        {
            panel.SetBackgroundKey(BrushKeys.F3);
            // AddStockSameRadioButton also stores this same instance in block_same_button, which
            // the click handler below uses as the popup's anchor.
            weldalioTag = AddStockSameRadioButton();
            weldalioTag.Click += (sender, e) =>
            {
                if (layout == null)
                {
                    // The selector and its handler are created only here, so the handler is
                    // attached once no matter how many times the button is clicked.
                    layout = new layoutSelector(false, 4);
                    layout.layoutchanged += HandleLayoutChanged;
                    popup.Child = layout;
                    popup.PlacementTarget = block_same_button;
                    popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }

                RadioChanged?.Invoke(this, new Sdk.FavoriteEventArgs { type = FavoriteCommand.SetRowCol, block = Blocks.bad });
                // Seeds the selector with the current grid so the popup opens showing the active
                // choice.
                layout.layout = new layoutInfo(row_count, col_count);
                popup.IsOpen = true;
            };
            panel.Children.Add(weldalioTag);

            //初始化快取配置信息
            var rowPos = ini_file.GetPositionColOrRow("Row");
            var colPos = ini_file.GetPositionColOrRow("Col");
            var positionBlock = ini_file.GetPositionBlock();
            var positionColor = ini_file.GetPositionColor();
            // A value of -1 from ini_file means nothing was saved. For example, a saved row count
            // of 3 with no saved column count gives a 3 by 2 grid.
            row_count = rowPos == -1 ? 2 : rowPos;
            col_count = colPos == -1 ? 2 : colPos;
            PositionSameCol = positionBlock == null || positionBlock.Count == 0 ? null : positionBlock;
            PositionSameColColor = positionColor;

            //初始化左侧快取规格按钮
            foreach (var info in LayoutInfos)
            {
                var button = new WeldalioTag
                {
                    Margin = new Thickness(5, 3, 5, 3),
                    Padding = new Thickness(7, 0, 7, 0),
                    Name = "WatchRadio",
                    Tag = info
                };
                button.SetContentKey(info.ResourceKey);

                // The preset is checked against the effective grid, so when nothing was saved the
                // 2 by 2 default preset starts checked.
                if (info.Col == col_count && info.Row == row_count)
                {
                    button.IsChecked = true;
                }

                layoutButtons.Add(button);
                button.Click += HandleChangeLayout;
                panel.Children.Add(button);
            }
            this.Child = panel;
        }

        /// <summary>
        /// 响应 layoutSelector 事件
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e2"></param>
        private void HandleLayoutChanged(object o, EventArgs e2)
        {
            col_count = layout.layout.col;
            row_count = layout.layout.row;
            // Example: a 3 by 3 choice matches the fourth preset, index 3, and that button is
            // checked. A 4 by 4 choice matches no preset, so the combination button is checked
            // instead.
            BlockSameTagButtonInfo info = LayoutInfos.FirstOrDefault(i => i.Col == col_count && i.Row == row_count);
            int index = info == null ? -1 : LayoutInfos.IndexOf(info);
            if (index >= 0 && index < layoutButtons.Count)
            {
                layoutButtons[index].IsChecked = true;
            }
            else
            {
                weldalioTag.IsChecked = true;
            }
            
            // Action id 25158 marks a pick from the popup, while the preset path in
            // HandleChangeLayout sends 25157.
            WeldalioBratenor.Current.SendActionInPage(25158, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, new string[] {
                "组合" , "板块同列"
            });
            RadioChanged?.Invoke(this, new Sdk.FavoriteEventArgs { type = FavoriteCommand.SetRowCol, block = Blocks.bad });
            popup.IsOpen = false;
        }

        public event EventHandler layoutchanged;

        /// <summary>
        /// 切换板块同列列数和行数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void HandleChangeLayout(object obj, System.EventArgs e)
        {
            // Only preset buttons carry a BlockSameTagButtonInfo Tag, so any other sender is
            // ignored.
            if (obj is WeldalioTag button && button.Tag is BlockSameTagButtonInfo info)
            {
                row_count = info.Row; col_count = info.Col;
                WeldalioBratenor.Current.SendActionInPage(25157, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, new string[] {
                    button.Content.ToString() ?? string.Format("{0}*{1}",row_count, col_count) , "板块同列"
                });

                RadioChanged?.Invoke(this, new Sdk.FavoriteEventArgs { type = FavoriteCommand.SetRowCol, block = Blocks.bad });
            }
        }

        /// <summary>
        /// 添加自选股按钮
        /// </summary>
        /// <returns></returns>
        public WeldalioTag AddStockSameRadioButton()
        {
            block_same_button = new WeldalioTag()
            {
                Name = "StockSame",
                ContentKey = "Product.Combination",
                IconGeometryKey = "Icon.Down",
                Size = WidgetSize.ExtraSmall,
                MinWidth = 16,
                IconVerticalAlignment = VerticalAlignment.Stretch,
                IconMargin = new Thickness(2, 0, 0, 0),
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 0, 0),
                IsChecked = false,
            };
            return block_same_button;
        }

    }
}
