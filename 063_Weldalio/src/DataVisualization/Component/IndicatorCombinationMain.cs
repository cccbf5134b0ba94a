/*
 * Shows the saved indicator combinations for one page as cards and lets the user add, edit, delete
 * or reset them. This Border shows one child at a time: either the main grid or a details page for
 * editing one combination. SwitchPage stores the page name and indicator list, then returns to the
 * grid. The cards are rebuilt from the shared manager's page data whenever the panel becomes
 * visible, is reset, gets a delete event or comes back from the details page. When the panel is
 * hidden, the current card order is saved back through the manager. Nothing loads until a page
 * name has been set.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using NotifyType = Weldalio.Sdk.NotifyType;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标组合面板，主面板
    /// </summary>
    public class IndicatorCombinationMain : Border
    {
        #region 变量
        /// <summary>
        /// 单页面的最大组合数
        /// </summary>
        private const int CombinationMaxCount = 5;
        /// <summary>
        /// Cards fill the bottom grid row by row across these four columns. The grid has 16 cells,
        /// but CombinationMaxCount limits adding to five cards.
        /// </summary>
        private const int MaxColumnCount = 4;
        private const int MaxRowCount = 4;

        /// <summary>
        /// 主表格
        /// </summary>
        private Grid MainGrid { get; }

        /// <summary>
        /// 详情界面
        /// </summary>
        private IndicatorCombinationDetailsPage DetailsPage { get; }

        #endregion

        #region 构造方法
        public IndicatorCombinationMain()
        {
            //界面加载设置
            MainGrid = new Grid();
            // Every control that InitMainGrid places in the layout is created first, because it
            // adds them to the grids without creating them.
            DetailsPage = new IndicatorCombinationDetailsPage();
            CombinationCountTbk = new TextBlock();
            AddButton = new WeldalioPrimaryButton { Margin = new Thickness(0, 0, 12, 0) };
            BottomGrid = new Grid();
            InitMainGrid();

            Margin = new Thickness(0, 0, 16, 0);
            this.SetBackgroundKey(BrushKeys.F1);
            Child = MainGrid;

            // When the details page closes, the panel shows the grid again and rebuilds the cards,
            // so added or edited combinations appear.
            DetailsPage.CloseDetailsPage += BackToCombinationMain;
            IsVisibleChanged += IndexCombinationMain_IsVisibleChanged;
            Loaded += (s, e) =>
            {
                // Each handler is removed before it is added, so the panel keeps only one
                // subscription per event even if Loaded fires more than once. Unloaded removes
                // them again, so events from the shared manager stop reaching a panel that is not
                // in the visual tree.
                IndexCombinationManager.Instance.GotoDetailsPageEvent -= Instance_GotoDetailsPageEvent;
                IndexCombinationManager.Instance.DeleteCombinationEvent -= Instance_DeleteCombinationEvent;
                IndexCombinationManager.Instance.GotoDetailsPageEvent += Instance_GotoDetailsPageEvent;
                IndexCombinationManager.Instance.DeleteCombinationEvent += Instance_DeleteCombinationEvent;
            };
            Unloaded += (s, e) =>
            {
                IndexCombinationManager.Instance.GotoDetailsPageEvent -= Instance_GotoDetailsPageEvent;
                IndexCombinationManager.Instance.DeleteCombinationEvent -= Instance_DeleteCombinationEvent;
            };
        }

        private void IndexCombinationMain_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible reloads the cards from stored data. Becoming hidden saves the
            // cards' current grid positions.
            if ((bool)e.NewValue)
            {
                ResetGridChilds();
            }
            else
            {
                SaveGridData();
            }
        }

        /// <summary>
        /// 当前页面名称
        /// </summary>
        private string PageName { get; set; } = null;
        /// <summary>
        /// 指标组合信息，根据当前切换的界面刷新
        /// </summary>
        private List<IndicatorPackInfo> IndicatorInfos { get; set; } = null;

        /// <summary>
        /// The indicator list is passed on to the details page for every add or edit. Calling this
        /// method always shows the main grid and rebuilds the cards for the new page.
        /// </summary>
        public void SwitchPage(string pagename, List<IndicatorPackInfo> indicators)
        {
            IndicatorInfos = indicators;
            PageName = pagename;
            BackToCombinationMain();
        }
        #endregion

        #region UI
        /// <summary>
        /// 底部显示组合数量的TextBlock
        /// </summary>
        private TextBlock CombinationCountTbk { get; }
        /// <summary>
        /// 新增组合的button
        /// </summary>
        private WeldalioPrimaryButton AddButton { get; }
        /// <summary>
        /// 底部的卡片表格
        /// </summary>
        private Grid BottomGrid { get; }

        private void InitMainGrid()
        {
            //表格分行
            MainGrid.AddRow(GridLength.Auto);
            MainGrid.AddRow(GridLength.Auto);
            // The first two Auto rows take the height of the title and the toolbar. This star row
            // gives all remaining height to the card grid.
            MainGrid.AddRow(new GridLength(100, GridUnitType.Star));

            //顶部
            DockPanel titleDockPanel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(12, 10, 0, 0),
                LastChildFill = false,
            };

            WeldalioIcon questionIcon = new WeldalioIcon("DrawingGroup.About");
            TextBlock titleTextBlock = new TextBlock()
            {
                Margin = new Thickness(8, 0, 0, 0)
            };
            titleTextBlock.set_ui_text("IndicatorCombination.Main.Tips");
            titleTextBlock.SetForegroundKey(BrushKeys.C2).SetFontSizeKey(FontKeys.Smaller);
            WeldalioIcon linkIcon = new WeldalioIcon("DrawingGroup.Image") { Width = 12, Height = 12 };
            linkIcon.PreviewMouseLeftButtonDown += LinkIcon_PreviewMouseLeftButtonDown;

            titleDockPanel.AddChild(questionIcon, Dock.Left);
            titleDockPanel.AddChild(titleTextBlock, Dock.Left);
            titleDockPanel.AddChild(linkIcon, Dock.Left);

            // The two numbers are the column and then the row, the same order the card placement
            // uses. Here that is column 0, row 0.
            MainGrid.AddChild(titleDockPanel, 0, 0);


            //中部
            DockPanel dockPanel = new DockPanel
            {
                Margin = new Thickness(12, 12, 0, 0),
                LastChildFill = false,
            };

            this.AddButton.set_ui_text("IndicatorCombination.Main.AddCombination");
            this.AddButton.PreviewMouseLeftButtonDown += AddButton_PreviewMouseLeftButtonDown;
            TransparentButton transparentButton = new TransparentButton
            {
                VerticalAlignment = VerticalAlignment.Center,
            };
            transparentButton.set_ui_text("Common.ResetDefault");
            transparentButton.SetFontSizeKey(FontKeys.Smaller);
            transparentButton.PreviewMouseLeftButtonDown += ResetBtn_PreviewMouseLeftButtonDown;
            CombinationCountTbk.SetForegroundKey(BrushKeys.C3).SetFontSizeKey(FontKeys.Smaller);
            CombinationCountTbk.VerticalAlignment = VerticalAlignment.Center;
            dockPanel.AddChild(AddButton, Dock.Left);
            dockPanel.AddChild(CombinationCountTbk, Dock.Left);
            dockPanel.AddChild(transparentButton, Dock.Right);

            MainGrid.AddChild(dockPanel, 0, 1);

            //底部
            for (int i = 0; i < MaxColumnCount; i++)
            {
                // The columns and rows have equal star sizes, so each of the 16 cells gets a
                // quarter of the width and a quarter of the height.
                BottomGrid.AddColumn(new GridLength(10, GridUnitType.Star));
            }
            for (int i = 0; i < MaxRowCount; i++)
            {
                BottomGrid.AddRow(new GridLength(10, GridUnitType.Star));
            }

            var _ccb = new IndicatorCombinationCardBehavior();
            _ccb.Attach(BottomGrid);
            MainGrid.AddChild(BottomGrid, 0, 2);
        }

        private void LinkIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The help window is 950 by 700. It is shown modally and closed once the dialog
            // returns. A null result means no window is shown.
            var module_window = WebWindowControl.OpenWebWindow(WebKeys.IndicatorCombination, "https://help.example/combination-index.shtml", string.Empty, 950, 700);
            if (module_window != null)
            {
                module_window.ShowDialog();
                module_window.Close();
            }
        }

        private void ResetBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only an explicit true result resets the page. False or null leaves the stored
            // combinations unchanged.
            var result =IndexCombinationNotify.ShowOkMsg("是否恢复默认的组合指标，新增和修改的组合将被删除?");
            if (result == true) //是，恢复默认并刷新界面
            {
                // The manager first replaces this page's stored combinations with the defaults.
                // The grid is then rebuilt from that data.
                IndexCombinationManager.Instance.ResetPageCombination(PageName);
                ResetGridChilds();
            }
        }

        /// <summary>
        /// 重置底部表格的组合
        /// </summary>
        private void ResetGridChilds()
        {
            // With no page name there is nothing to load, so the existing cards stay as they are.
            if(string.IsNullOrEmpty(PageName))
                return;
            BottomGrid.Children.Clear();
            IndexCombinationPageData cmbpd = IndexCombinationManager.Instance.GetPageIndexCombinations(PageName);
            int index = 0;
            if(cmbpd?.Combinations != null)
            {
                foreach (IndicatorCombinationDataItem item in cmbpd.Combinations)
                {
                    IndicatorCombinationCard card = new IndicatorCombinationCard(item, PageName);
                    // The running index sets each card's cell. For example, index 6 gives column 6
                    // % 4 = 2 and row 6 / 4 = 1.
                    BottomGrid.AddChild(card, index % MaxColumnCount, index / MaxColumnCount);
                    index++;
                }
            }
            // The counter and the add button are updated after every rebuild, including an empty
            // one, which shows (0/5) and enables adding.
            RefreshMainSelectedStatus();
        }

        /// <summary>
        /// 保存底部表格的组合数据
        /// </summary>
        private void SaveGridData()
        {
            // The array has one slot per card. Each card's slot is row * 4 + column, where 4
            // matches MaxColumnCount, so cards are stored in reading order. For example, row 1,
            // column 0 gives slot 4. The loop treats every child of the grid as an
            // IndicatorCombinationCard.
            IndicatorCombinationDataItem[] IndexCombinationItems = new IndicatorCombinationDataItem[BottomGrid.Children.Count];
            //按行列顺序保存
            foreach (IndicatorCombinationCard child in BottomGrid.Children)
            {
                int index = Grid.GetRow(child) * 4 + Grid.GetColumn(child);
                IndexCombinationItems[index] = child.DataItem;
            }

            IndexCombinationManager.Instance.SaveCombinationDatas(PageName, IndexCombinationItems);
        }
        /// <summary>
        /// 根据组合数量刷新底部信息
        /// </summary>
        private void RefreshMainSelectedStatus()
        {
            int haveCount = BottomGrid.Children.Count;
            // Below the limit the count is plain text. For example, three cards show "(3/5)：" and
            // the add button stays enabled.
            if(haveCount < CombinationMaxCount)
            {
                CombinationCountTbk.Text = $"({haveCount}/{CombinationMaxCount})：";
                AddButton.IsEnabled = true;
            }
            else
            {
                // At the limit, the text is rebuilt from three runs so that only the count uses
                // the CandleRise brush, and adding is disabled. Setting Text in the other branch
                // replaces these runs again.
                CombinationCountTbk.Inlines.Clear();
                Run run1 = new Run { Text = "(" };
                Run runnum = new Run { Text = $"{haveCount}" };
                Run run2 = new Run { Text = $"/{CombinationMaxCount})：" };
                run1.SetForegroundKey(BrushKeys.C2);
                runnum.SetForegroundKey(BrushKeys.CandleRise);
                run2.SetForegroundKey(BrushKeys.C2);

                CombinationCountTbk.Inlines.Add(run1);
                CombinationCountTbk.Inlines.Add(runnum);
                CombinationCountTbk.Inlines.Add(run2);
                AddButton.IsEnabled = false;
            }
        }

        private void AddButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This repeats the limit check from the disabled button, so the handler cannot open a
            // sixth add.
            if (BottomGrid.Children.Count >= CombinationMaxCount) return;

            // The new item gets a name from the manager for this page. It appears as a card only
            // after the details page closes and the grid is rebuilt from stored data.
            Child = DetailsPage;
            var addItem = new IndicatorCombinationDataItem();
            addItem.Name = IndexCombinationManager.Instance.GetNewIndexCombinationName(PageName);
            DetailsPage.SetPageInfos(PageName, addItem, IndicatorInfos);
        }
        #endregion

        #region 跳转到详情界面
        public bool CheckHasUnSave()
        {
            // Returns true when the details page is not showing. Otherwise the result of
            // LeaveDetailsPage decides.
            return Child != DetailsPage || DetailsPage.LeaveDetailsPage();
        }
        /// <summary>
        /// 退出详情界面，返回主面板
        /// </summary>
        private void BackToCombinationMain()
        {
            // MainGrid is put back as the child before the cards are rebuilt, so the refreshed
            // grid is the one on screen.
            Child = MainGrid;
            ResetGridChilds();
        }
        /// <summary>
        /// 进入修改的详情界面
        /// </summary>
        /// <param name="item"></param>
        private void Instance_GotoDetailsPageEvent(IndicatorCombinationDataItem item)
        {
            // The manager's event supplies the item to edit. It is opened with the current page
            // name and indicator list, the same inputs used when adding.
            Child = DetailsPage;
            DetailsPage.SetPageInfos(PageName, item, IndicatorInfos);
        }
        /// <summary>
        /// 刷新界面，
        /// </summary>
        private void Instance_DeleteCombinationEvent()
        {
            // After a delete, rebuilding from stored data also updates the counter and re-enables
            // the add button if the page is now below the limit.
            ResetGridChilds();
        }
        #endregion
    }

    /// <summary>
    /// Holds the old and new flag and name for one item change, with empty names by default. It
    /// also holds IsPython, which starts as true.
    /// </summary>
    public class WrapItemChangeInfo
    {
        public WrapItemChangeInfo()
        {
        }

        public bool is_old_zhutu = false;
        public bool is_new_zhutu = false;
        public string old_name = "";
        public string new_name = "";
        public bool IsPython = true;
    }
}
