/*
 * Shows one indicator combination as a bordered card: a bold name, the display names of its main
 * and deputy indicators joined by commas, a charge icon, and a row with a details button and a
 * delete button. The constructor stores the page name and data item, builds the layout, styles the
 * border, and then fills the text through RefreshData. Both buttons pass their click to
 * IndexCombinationManager.Instance, but only when the data item is not locked. Through
 * IDragMoveAble, the card also supplies a copy of itself to use as a drag preview.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using FontKeys = Weldalio.UI.FontKeys;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 指标组合卡片
    /// </summary>
    public class IndicatorCombinationCard : Border, IDragMoveAble
    {
        /// <summary>
        /// 底图窗口/D4/H5/实时滚动
        /// </summary>
        private string PageName { get; }

        /// <summary>
        /// 数据对象
        /// </summary>
        public IndicatorCombinationDataItem DataItem { get; }

        /// <summary>
        /// 是否锁定
        /// </summary>
        private bool IsLocked => DataItem.IsLocked;
        #region 内容控件

        /// <summary>
        /// Row 0 takes the free height and row 1 sizes to the buttons. The two 10* columns split
        /// the width equally, which gives the details and delete buttons one half each.
        /// </summary>
        private Grid MainGrid { get; } = new Grid();
        /// <summary>
        /// 附图指标收费标志
        /// </summary>
        private WeldalioIcon ChargeIcon { get; } = new WeldalioIcon("DrawingGroup.Charge") { IconStretch = Stretch.None };
        /// <summary>
        /// 标题
        /// </summary>
        private TextBlock TitleTextBlock { get; } = new TextBlock();
        /// <summary>
        /// 指标名称
        /// </summary>
        private TextBlock IndexTextBlock { get; } = new TextBlock()
        {
            TextWrapping = TextWrapping.Wrap,
            MaxHeight = 34,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        #endregion

        /// <summary>
        /// 是否可拖动
        /// </summary>
        public bool dragable { get; set; } = true;

        #region 初始化
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dataItem">绑定数据</param>
        /// <param name="pageName">底图窗口名</param>
        public IndicatorCombinationCard(IndicatorCombinationDataItem dataItem, string pageName)
        {
            // DataItem must be assigned before InitMainGrid, because MakeBtnBorder reads IsLocked,
            // which reads DataItem.
            PageName = pageName;
            //绑定数据
            DataItem = dataItem;

            // The layout is built before RefreshData, so the text blocks and the icon already
            // exist when the data is written into them.
            InitMainGrid();

            this.SetBackgroundKey(BrushKeys.F2);
            BorderThickness = new Thickness(1);
            this.SetBorderBrushKey(BrushKeys.F3);

            // Only the left and top margins are set, so neighbouring cards sit 12 units apart
            // without doubling the gap.
            Margin = new Thickness(12, 12, 0, 0);
            CornerRadius = new CornerRadius(2);

            Child = MainGrid;
            //刷新数据
            RefreshData();
        }
        /// <summary>
        /// 设置拖动控件
        /// </summary>
        public FrameworkElement DragControl => new IndicatorCombinationCard(DataItem, PageName)
        {
            Width = ActualWidth,
            Height = ActualHeight,
        };

        private void InitMainGrid()
        {
            MainGrid.AddRows(new GridLength(10, GridUnitType.Star), GridLength.Auto);
            MainGrid.AddColumns(new GridLength(10, GridUnitType.Star), new GridLength(10, GridUnitType.Star));
            //1.卡片信息
            //1.1信息区域
            Grid infoGrid = new Grid() { Margin = new Thickness(12) };
            // The charge icon sits in an Auto column, so while it is collapsed it takes no width
            // and the text starts at the left edge.
            infoGrid.AddColumns(GridLength.Auto, new GridLength(1, GridUnitType.Star));

            //1.1.1附图指标收费标志
            ChargeIcon.Margin = new Thickness(0, 4, 8, 0);
            ChargeIcon.VerticalAlignment = VerticalAlignment.Top;
            ChargeIcon.SetForegroundKey(BrushKeys.Red6);
            // The icon starts hidden, and RefreshData shows it only when a deputy indicator is
            // charged.
            ChargeIcon.Visibility = Visibility.Collapsed;
            //1.1.2信息区域：标题和指标名
            DockPanel infoDockPanel = new DockPanel { LastChildFill = false };
            TitleTextBlock.FontWeight = FontWeights.Bold;
            TitleTextBlock.SetForegroundKey(BrushKeys.C2);
            IndexTextBlock.SetForegroundKey(BrushKeys.C3);
            TitleTextBlock.SetFontSizeKey(FontKeys.Normal);
            IndexTextBlock.SetFontSizeKey(FontKeys.Smaller);
            IndexTextBlock.Margin = new Thickness(0, 4, 0, 0);

            // With LastChildFill off, both text blocks dock to the top and stack in order: the
            // title, then the indicator names.
            infoDockPanel.AddChild(TitleTextBlock, Dock.Top);
            infoDockPanel.AddChild(IndexTextBlock, Dock.Top);
            //1.1.3添加卡片信息到信息区域
            infoGrid.AddChild(ChargeIcon, 0, 0);
            infoGrid.AddChild(infoDockPanel, 1, 0);
            //1.1.4添加信息区域到界面
            MainGrid.AddChild(infoGrid, 0, 2, 0, 1);


            //2.2核心按钮区域
            //2.2.1详情按钮
            var detailBorder = MakeBtnBorder("Common.Detail");
            // The tunnelling Preview event reaches the border before the TransparentButton inside
            // it handles the click.
            detailBorder.PreviewMouseLeftButtonDown += DetailBorder_PreviewMouseLeftButtonDown;
            // A top-only border draws the line between the info area and the buttons.
            detailBorder.BorderThickness = new Thickness(0, 1, 0, 0);
            MainGrid.AddChild(detailBorder, 0, 1);
            //2.2.2核心按钮区域：删除按钮
            var deleteBorder = MakeBtnBorder("Common.Delete");
            deleteBorder.PreviewMouseLeftButtonDown += DeleteBorder_PreviewMouseLeftButtonDown;
            // A left edge is added here, which draws the divider between the two buttons.
            deleteBorder.BorderThickness = new Thickness(1, 1, 0, 0);
            MainGrid.AddChild(deleteBorder, 1, 1);
        }
        #endregion
        #region 事件处理
        /// <summary>
        /// When the card is locked, the click is ignored without any message. Otherwise the user
        /// must confirm, and only a result of exactly true deletes the combination from the page
        /// named by PageName.
        /// </summary>
        private void DeleteBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //选中页指标
            if (IsLocked)
                return;
            //删除事件
            var showDelil = IndexCombinationNotify.ShowDelMsg("确定要删除选中的组合指标吗？\r\n删除后不可恢复。");
            if (showDelil == true)
            {
                IndexCombinationManager.Instance.DeleteIndexCombination(PageName, DataItem);
            }
        }

        /// <summary>
        /// This opens the details page for this combination, unless the card is locked.
        /// </summary>
        private void DetailBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //选中页指标
            if (IsLocked)
                return;
            //打开页面
            IndexCombinationManager.Instance.GotoDetailsPage(DataItem);
        }

        /// <summary>
        /// 构造按钮边框
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private Border MakeBtnBorder(string key)
        {
            // The border gets its top and left edges from the caller, and its brush is set here.
            // The button is given its text through set_ui_text with the caller's key.
            Border border = new Border();
            TransparentButton button = new TransparentButton
            {
                Margin = new Thickness(5),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            border.SetBorderBrushKey(BrushKeys.F3);
            button.SetFontSizeKey(FontKeys.Smaller);
            button.set_ui_text(key);
            border.Child = button;
            //选中页指标
            if (IsLocked)
            {
                // A locked card shows its buttons in the dimmer C3 brush. Their handlers stay
                // attached but return at once.
                button.SetForegroundKey(BrushKeys.C3);
            }

            return border;
        }
        /// <summary>
        /// 刷新控件数据
        /// </summary>
        private void RefreshData()
        {
            // With no data item, the card keeps the empty text and the hidden icon.
            if (DataItem == null)
                return;

            TitleTextBlock.Text = DataItem.Name;
            //拼接附图指标列表
            var sb = new System.Text.StringBuilder();
            // Main indicators are listed before deputy ones. For example, keys A and B, where only
            // A maps to X, give "X,B,".
            List<string> indiList = new List<string>();
            indiList.AddRange(DataItem.MainIndicatorList);
            indiList.AddRange(DataItem.DeputyIndicatorList);
            foreach (var item in indiList)
            {
                // A missing key leaves text null, so the raw key is shown in its place.
                system_variable_instance.instance.key_to_display_name.TryGetValue(item, out System.String text);
                if (string.IsNullOrEmpty(text))
                    text = item;
                sb.Append(text)
                  .Append(",");
            }
            // The wrap, the 34-unit height cap and the character ellipsis set on IndexTextBlock
            // keep a long list inside the card.
            IndexTextBlock.Text = sb.ToString();

            // Only deputy indicators are checked, and one charged deputy is enough to show the
            // icon.
            bool hasCharge = DataItem.DeputyIndicatorList.Any(it => system_variable_instance.instance.IsCharge(it));
            //收费
            ChargeIcon.Visibility = hasCharge ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
    }
}
