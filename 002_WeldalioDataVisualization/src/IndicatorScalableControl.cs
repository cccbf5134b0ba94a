/*
 * Builds a horizontal strip of indicator toggle buttons above a chart. It holds a main and a
 * deputy indicator panel and, once MakeSwitchTag runs, a combination panel plus two radio tags
 * that switch between the common-indicator view and the combination view. Buttons that callers add
 * are indexed by pack key so they can be checked or unchecked by key. Whenever the visible
 * selection changes, the control builds lists of main and deputy pack keys and raises
 * ShowPacksEventHandler. Edits made in the combination view are saved through
 * IndexCombinationManager.SetPageIndicators, and the checked combination button is then unchecked.
 */
namespace Weldalio.DataVisualization
{
    using Weldalio.Context;
    using Weldalio.Context.Interface;
    using Weldalio.ContextImpl;
    using Weldalio.Core.Auth;
    using Weldalio.Core.Auth.V1;
    using Weldalio.DataVisualization.Component;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Sdk;
    using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Tip;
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

    /// <summary>
    /// A Border whose only child is MainGrid. The grid's column layout depends on the chart type
    /// passed to the constructor.
    /// </summary>
    public class IndicatorScalableControl : Border
    {
        /// <summary>
        /// 指标组名称
        /// </summary>
        public string IndicatorGroupName { get; set; }


        /// <summary>
        /// Width cap in pixels for combination buttons. A button whose natural width is larger than
        /// this gets its name as a tooltip, because its text is trimmed with an ellipsis.
        /// </summary>
        public const int ToggleButtonMaxWidth = 113;

        /// <summary>
        /// Created collapsed. Only the candle layout places it in the grid, in column 6.
        /// </summary>
        public WeldalioSecondaryBorderButton IndexManagerBtn;

        /// <summary>
        /// Arguments are (deputy pack keys, main pack keys, closeAll), with the deputy list first.
        /// ClearAllIndicator passes null for both lists.
        /// </summary>
        public event Action<List<string>, List<string>, bool> ShowPacksEventHandler;

        private Grid MainGrid { get; } = new Grid();

        /// <summary>
        /// Maps pack key to button for the buttons added through AddIndexBtn. Combination buttons
        /// are never stored here.
        /// </summary>
        private Dictionary<string, ToggleButton> IndexBtnDic { get; } = new Dictionary<string, ToggleButton>();

        /// <summary>
        /// 主图指标面板
        /// </summary>
        internal IndicatorScalableItemPanel MainIndexPanel { get; } = new IndicatorScalableItemPanel();

        /// <summary>
        /// 副图指标面板
        /// </summary>
        internal IndicatorScalableItemPanel DeputyIndexPanel { get; } = new IndicatorScalableItemPanel();

        /// <summary>
        /// Placed in the grid only by MakeSwitchTag, in column 1, which it shares with
        /// DeputyIndexPanel. The two tag handlers keep only one of these two panels visible.
        /// </summary>
        internal IndicatorScalableItemPanel CombinationPanel { get; } = new IndicatorScalableItemPanel();

        /// <summary>
        /// Returns the deputy panel for false and the main panel for true. The combination panel is
        /// never returned.
        /// </summary>
        public IndicatorScalableItemPanel GetIndexPanel(bool isMain)
        {
            if (isMain == false)
            {
                return this.DeputyIndexPanel;
            }
            else
            {
                return this.MainIndexPanel;
            }
        }

        /// <summary>
        /// 主图的建立，是图表建立自己独立的Grid
        /// </summary>
        /// <param name="chart">The chart.</param>
        public IndicatorScalableControl(BaseChartGroup chart)
        {
            // Both buttons are created before the layout is built, so that the candle layout can
            // place IndexManagerBtn. IndexEditBtn is not placed by this class.
            this.IndexManagerBtn = new WeldalioSecondaryBorderButton() { ContentKey = "IndexManager.Setting", Visibility = Visibility.Collapsed, Margin = new Thickness(2, 0, 2, 0) };
            this.IndexEditBtn = new Label() { Margin = new Thickness(2, 0, 2, 0), Content = new WeldalioIcon("DrawingGroup.Tool.Edit") { IconStretch = Stretch.Uniform }, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

            // A TrendChartGroup gets the four-column trend layout, which has only the deputy
            // panel. Every other chart gets the seven-column candle layout.
            if (chart is TrendChartGroup)
            {
                this.InitTrendMainGrid();
            }
            else
            {
                this.InitCandleMainGrid();
            }
            base.Child = this.MainGrid;
            // The handler unsubscribes itself, so it runs on the first load only.
            this.Loaded += this.IndicatorScalableControl_Loaded;
        }

        /// <summary>
        /// True when the switch tags were never created or when the common-indicator tag is
        /// checked. False means the combination view is active, and most public methods branch on
        /// this value.
        /// </summary>
        public bool IsIndexSelected => this.IndexTag == null || this.IndexTag.IsChecked == true;

        private void IndicatorScalableControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Checking IndexTag raises IndexTag_Checked, which publishes the first indicator
            // packs. Without switch tags, loading does nothing more.
            this.Loaded -= this.IndicatorScalableControl_Loaded;
            if (this.IndexTag != null)
            {
                this.IndexTag.IsChecked = true;
            }
        }

        /// <summary>
        /// Panels that are not visible are skipped by ResizePanel, so only the visible ones are
        /// resized.
        /// </summary>
        private void ResizeAllPanel()
        {
            this.ResizePanel(this.MainIndexPanel);
            this.ResizePanel(this.DeputyIndexPanel);
            this.ResizePanel(this.CombinationPanel);
        }

        private void ResizePanel(IndicatorScalableItemPanel panel)
        {
            if (panel != null && panel.Visibility == Visibility.Visible)
            {
                panel.ResizePanel();
            }
        }

        /// <summary>
        /// 初始化K线指标面板
        /// </summary>
        private void InitCandleMainGrid()
        {
            // Seven columns: 0 auto for the switch tags, 1 deputy panel, 2 a 16px gap, 3 main
            // panel, 4 a 70px gap, 5 auto, 6 auto for the manager button. The 60 and 40 star
            // widths split the remaining width 60:40 between the deputy and main panels.
            this.MainGrid.AddColumns(GridLength.Auto, new GridLength(60, GridUnitType.Star), new GridLength(16, GridUnitType.Pixel), new GridLength(40, GridUnitType.Star), new GridLength(70, GridUnitType.Pixel), GridLength.Auto, GridLength.Auto);
            this.MainGrid.AddChild(this.DeputyIndexPanel, 1, 0);
            this.MainGrid.AddChild(this.MainIndexPanel, 3, 0);
            this.MainGrid.AddChild(this.IndexManagerBtn, 6, 0);
            this.DeputyIndexPanel.MoreBtnClickEvent += this.DeputyIndexPanel_MoreBtnClickEvent;
            this.MainIndexPanel.MoreBtnClickEvent += this.MainIndexPanel_MoreBtnClickEvent;
        }

        /// <summary>
        /// 初始化分时指标面板
        /// </summary>
        private void InitTrendMainGrid()
        {
            // Four columns: the tags, the deputy panel, a 65px gap, and a last auto column that
            // AddRightElement fills. The main panel is not placed here, and its MoreBtnClickEvent
            // is not hooked.
            this.MainGrid.AddColumns(GridLength.Auto, new GridLength(60, GridUnitType.Star), new GridLength(65, GridUnitType.Pixel), GridLength.Auto);
            this.MainGrid.AddChild(this.DeputyIndexPanel, 1, 0);
            this.DeputyIndexPanel.MoreBtnClickEvent += this.DeputyIndexPanel_MoreBtnClickEvent;
        }

        private void MainIndexPanel_MoreBtnClickEvent()
        {
            // Sends a user action through WeldalioBratenor.Current with a fixed numeric id and a
            // fixed series of label strings. The deputy handler below differs only in its id and
            // its last label.
            WeldalioBratenor.Current.SendActionNew(25085, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "常用指标", "更多主图");
        }

        private void DeputyIndexPanel_MoreBtnClickEvent()
        {
            WeldalioBratenor.Current.SendActionNew(25128, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", "常用指标", "更多副图");
        }

        // Switch Index and IndexComination
        private WeldalioButtonGroup SwitchPanel { get; set; }

        private WeldalioColorRadioButton IndexTag { get; set; }

        private WeldalioColorRadioButton CombinationTag { get; set; }

        /// <summary>
        /// Returns at once if the tags already exist, so repeated calls are harmless. Both radio
        /// buttons share the GroupName "SwitchTag", so checking one unchecks the other.
        /// </summary>
        public void MakeSwitchTag()
        {
            if (this.SwitchPanel != null)
            {
                return;
            }
            this.SwitchPanel = new WeldalioButtonGroup() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 12, 0) };
            this.IndexTag = new WeldalioColorRadioButton() { GroupName = "SwitchTag", Size = WidgetSize.Small };
            this.CombinationTag = new WeldalioColorRadioButton() { GroupName = "SwitchTag", Size = WidgetSize.Small };
            this.IndexTag.set_ui_text("IndicatorCombination.Group.CommonlyUsed");
            this.CombinationTag.set_ui_text("IndicatorCombination.Group.Combination");
            this.IndexTag.Checked += this.IndexTag_Checked;
            this.CombinationTag.Checked += this.CombinationTag_Checked;

            this.SwitchPanel.Children.Add(this.IndexTag);
            this.SwitchPanel.Children.Add(this.CombinationTag);
            // The tags go in column 0. The combination panel goes in column 1, on top of the
            // deputy panel, and the Checked handlers decide which of the two is visible.
            this.MainGrid.AddChild(this.SwitchPanel, 0, 0);
            this.MainGrid.AddChild(this.CombinationPanel, 1, 0);
            // Depends on IndicatorGroupName. If the name is still empty at this point, the
            // combination panel stays empty until RefreshCombinationPanel runs.
            this.CreateCombinationBtns();
            this.SwitchPanel.IsVisibleChanged += this.SwitchPanel_IsVisibleChanged;
        }

        private void SwitchPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes itself the first time the switch panel becomes visible. It takes no
            // other action.
            if ((bool)e.NewValue)
            {
                this.SwitchPanel.IsVisibleChanged -= this.SwitchPanel_IsVisibleChanged;
            }
        }

        private void IndexTag_Checked(object sender, RoutedEventArgs e)
        {
            // Visibility is set before ResizeAllPanel, because ResizePanel skips panels that are
            // not visible.
            this.MainIndexPanel.Visibility = Visibility.Visible;
            this.DeputyIndexPanel.Visibility = Visibility.Visible;
            this.CombinationPanel.Visibility = Visibility.Collapsed;
            this.ShowIndexPack(true);
            this.ResizeAllPanel();
            // Records in the shared BratenorData that the common-indicator view is active.
            // CombinationTag_Checked sets it to true.
            BratenorData.IsCombinationSelected = false;
            WeldalioBratenor.Current.SendActionNew(
                25129,
                WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                "个股",
                "图表",
                "K线",
                "常用指标"
                );
        }

        private void ShowIndexPack(bool closeAll)
        {
            var imainpacks = new List<string>();
            var isubpacks = new List<string>();
            // Reads the comma-separated pack list saved under "candle_index" for this group. The
            // order of the output follows this saved order, not the order of the buttons.
            var orderindexstr = personal_center.instance.GetLayoutValue(IndicatorGroupName, "candle_index");
            // Only checked buttons that are registered in IndexBtnDic take part in the match.
            var checkedBtns = this.IndexBtnDic.Values.Where(it => it.IsChecked == true).ToList();
            foreach (var item in orderindexstr.Split(separator: new char[] { ',' }, options: StringSplitOptions.RemoveEmptyEntries))
            {
                string name;
                // Each saved entry is turned into a name to compare. CandleBollMelviNexPack and
                // keys without a display name go through ChartHelpers.RecoverValue, and other keys
                // use key_to_display_name. The name is then matched against a button's PackKey or
                // PackName.
                if (!item.Equals(IndicatorKeys.CandleBollMelviNexPack) && system_variable_instance.instance.key_to_display_name.TryGetValue(item, out var t))
                {
                    name = t;
                }
                else
                {
                    name = ChartHelpers.RecoverValue(item);
                }
                foreach (var btn in checkedBtns)
                {
                    if (btn.Tag is IndicatorInfo indicatorInfo)
                    {
                        // Example: saved "A,B" where B is checked and its info is a main pack, and
                        // A is unchecked. The result is a main list holding B's PackKey and an
                        // empty deputy list.
                        if (indicatorInfo.PackKey == name || indicatorInfo.PackName == name)
                        {
                            if (indicatorInfo.IsMainPack)
                            {
                                if (!imainpacks.Contains(indicatorInfo.PackKey))
                                {
                                    imainpacks.Add(indicatorInfo.PackKey);
                                }
                            }
                            else
                            {
                                if (!isubpacks.Contains(indicatorInfo.PackKey))
                                {
                                    isubpacks.Add(indicatorInfo.PackKey);
                                }
                            }
                            // Stops at the first checked button that matches this saved entry. The
                            // Contains checks above keep each pack key from appearing twice.
                            break;
                        }
                    }
                }
            }
            this.ShowPacksEventHandler?.Invoke(isubpacks, imainpacks, closeAll);
        }

        /// <summary>
        /// Handles three cases. A checked combination button publishes its own lists. Otherwise the
        /// page's saved SelectedItemId is used to check the matching button. If no button matches,
        /// the page's stored lists are published. With no combination buttons at all, two empty
        /// lists are published.
        /// </summary>
        public void ShowCombinationPack()
        {
            List<string> imainpacks = new List<string>(), isubpacks = new List<string>();
            var btns = this.CombinationPanel.IndexBtnList;
            if (btns.Any())
            {
                var checkbtn = btns.FirstOrDefault(it => it.IsChecked == true);
                if (checkbtn != null && checkbtn.Tag is IndicatorCombinationDataItem cb)
                {
                    imainpacks.AddRange(cb.MainIndicatorList);
                    isubpacks.AddRange(cb.DeputyIndicatorList);
                    this.ShowPacksEventHandler?.Invoke(isubpacks, imainpacks, true);
                }
                else
                {
                    var page = IndexCombinationManager.Instance.GetPageIndexCombinations(this.IndicatorGroupName);
                    ToggleButton selCb = null;
                    if (page is not null)
                    {
                        selCb = btns.FirstOrDefault(it => (it.Tag as IndicatorCombinationDataItem).ID == page.SelectedItemId);
                    }
                    if (selCb is not null)
                    {
                        // Setting IsChecked raises CombinationBtn_Checked, which calls this method
                        // again. On that call the checked button is found and its lists are
                        // published.
                        selCb.IsChecked = true;
                    }
                    else
                    {
                        this.ShowPacksEventHandler?.Invoke(page.DeputyIndicatorList, page.MainIndicatorList, true);
                    }
                }
            }
            else
            {
                this.ShowPacksEventHandler?.Invoke(isubpacks, imainpacks, true);
            }
        }

        /// <summary>
        /// Works only in the common-indicator view. It first looks up the key as a pack key;
        /// failing that, it resolves the key as a script name through PineScriptManagerImpl and
        /// looks up the script's ID. Returns true only when a button was found and set.
        /// </summary>
        public bool SetBtnChecked(string packKey, bool ischecked)
        {
            if (this.IsIndexSelected)
            {
                var button = this.GetIndexBtnByKey(packKey);
                if (button != null)
                {
                    button.IsChecked = ischecked;
                    return true;
                }
                else
                {
                    var script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByName(packKey);
                    if (script is not null)
                    {
                        button = this.GetIndexBtnByKey(script.ID);
                        if (button != null)
                        {
                            button.IsChecked = ischecked;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private void CombinationTag_Checked(object sender, RoutedEventArgs e)
        {
            // Mirrors IndexTag_Checked: the combination panel is shown before resizing, and the
            // packs are published from the selected combination.
            this.MainIndexPanel.Visibility = Visibility.Collapsed;
            this.DeputyIndexPanel.Visibility = Visibility.Collapsed;
            this.CombinationPanel.Visibility = Visibility.Visible;
            this.ShowCombinationPack();
            this.ResizeAllPanel();
            BratenorData.IsCombinationSelected = true;
            WeldalioBratenor.Current.SendActionNew(
                25131,
                WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown,
                "个股",
                "图表",
                "K线",
                "组合指标"
                );
        }

        private void CreateCombinationBtns()
        {
            // Returns without clearing when there is no group name. Otherwise it rebuilds the
            // panel from scratch, one toggle per combination stored for the page.
            if (string.IsNullOrEmpty(this.IndicatorGroupName))
            {
                return;
            }
            this.CombinationPanel.ClearBtns();
            var combineInd = IndexCombinationManager.Instance.GetPageIndexCombinations(this.IndicatorGroupName);

            foreach (var item in combineInd.Combinations)
            {
                var toggle = new WeldalioTextToggleButton
                {
                    Tag = item,
                    Size = WidgetSize.Small,
                    Content = new TextBlock()
                    {
                        Text = item.Name,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                };
                // Measuring with unlimited space gives the button's natural text width before
                // MaxWidth limits it. That width decides whether a tooltip is needed.
                toggle.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                toggle.ToolTip = toggle.DesiredSize.Width > ToggleButtonMaxWidth ? item.Name : null;
                toggle.MaxWidth = ToggleButtonMaxWidth;
                // Checked handles selection, and Click handles the user unchecking a button.
                // Setting IsChecked in code does not raise Click.
                toggle.Checked += this.CombinationBtn_Checked;
                toggle.Click += this.CombinationBtn_Click;
                this.CombinationPanel.AddIndexBtn(toggle);
            }
        }

        private void ClearAllIndicator()
        {
            // Null lists with closeAll true ask the handler to clear every shown pack.
            ShowPacksEventHandler?.Invoke(null, null, true);
        }

        private void CombinationBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when a click leaves the button unchecked. It clears the shown indicators,
            // clears the page's stored lists by passing nulls, and reports a text naming the
            // removed combination.
            if (sender is ToggleButton btn && btn.IsChecked is false)
            {
                this.ClearAllIndicator();
                IndexCombinationManager.Instance.SetPageIndicators(this.IndicatorGroupName, null, null);
                if (btn.Tag is IndicatorCombinationDataItem cb)
                {
                    OnUserActionHandler?.Invoke(string.Concat("组合指标移除 ", cb.Name));
                }
            }
        }

        private void CombinationBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The toggles behave as a single selection by hand: every other combination button is
            // unchecked. This happens in code, so their Click handlers do not fire and the stored
            // page indicators are not cleared.
            foreach (var item in this.CombinationPanel.IndexBtnList)
            {
                if (item != sender)
                {
                    item.IsChecked = false;
                }
            }
            // Saves the chosen combination's ID as the page selection before publishing, so that
            // ShowCombinationPack and later loads agree on it.
            IndexCombinationManager.Instance.SetPageSelected(this.IndicatorGroupName, ((sender as ToggleButton).Tag as IndicatorCombinationDataItem).ID);
            if (sender is ToggleButton btn)
            {
                if (btn.Tag is IndicatorCombinationDataItem cb)
                {
                    OnUserActionHandler?.Invoke(string.Concat("组合指标添加 ", cb.Name));
                }
            }

            this.ShowCombinationPack();
        }

        public Label IndexEditBtn { get; }

        public void AddRightElement(UIElement element)
        {
            // Always uses the last column, row 0: column 6 in the candle layout and column 3 in
            // the trend layout. In the candle layout it shares that column with IndexManagerBtn.
            this.MainGrid.AddChild(element, this.MainGrid.ColumnDefinitions.Count - 1, 0);
        }

        public void AddIndexBtn(string packKey, ToggleButton btn, bool isMain)
        {
            // The first registration of a key wins. A duplicate key is ignored, and its button is
            // not added to any panel.
            if (this.IndexBtnDic.ContainsKey(packKey))
            {
                return;
            }
            if (isMain)
            {
                this.MainIndexPanel.AddIndexBtn(btn);
            }
            else
            {
                this.DeputyIndexPanel.AddIndexBtn(btn);
            }
            this.IndexBtnDic[packKey] = btn;
        }

        /// <summary>
        /// Clears the key index and both indicator panels. Combination buttons are left alone.
        /// </summary>
        public void ClearIndexBtns()
        {
            this.IndexBtnDic.Clear();
            this.MainIndexPanel.ClearBtns();
            this.DeputyIndexPanel.ClearBtns();
        }

        public void RefreshIndexPanel(bool closeAll)
        {
            // Does nothing in the combination view. Otherwise it resizes only the main and deputy
            // panels and then republishes their packs.
            if (!this.IsIndexSelected)
            {
                return;
            }
            this.ResizePanel(this.MainIndexPanel);
            this.ResizePanel(this.DeputyIndexPanel);
            this.ShowIndexPack(closeAll);
        }

        public void RefreshCombinationPanel()
        {
            // The buttons are always rebuilt, but resizing and publishing happen only when the
            // combination view is active.
            this.CreateCombinationBtns();
            if (this.IsIndexSelected)
            {
                return;
            }
            this.ResizePanel(this.CombinationPanel);
            this.ShowCombinationPack();
        }

        public void RemoveBtn(ToggleButton btn, bool isMain)
        {
            // Only buttons tagged with IndicatorInfo are removed. isMain must match the panel the
            // button was added to. After removal, the packs are republished with closeAll true.
            if (btn.Tag is IndicatorInfo indicatorInfo)
            {
                if (isMain)
                {
                    this.MainIndexPanel.RemoveBtn(btn);
                }
                else
                {
                    this.DeputyIndexPanel.RemoveBtn(btn);
                }
                this.IndexBtnDic.Remove(indicatorInfo.PackKey);
                this.RefreshIndexPanel(true);
            }
        }

        public List<string> GetDeputyAllIndexPackKeys()
        {
            List<string> btnPackKeys = null;
            // In the combination view this returns every deputy pack that can be selected. In the
            // common view it returns the PackKey of each deputy button, in panel order.
            if (!this.IsIndexSelected)
            {
                btnPackKeys = this.GetCanSelectPackKeys();
            }
            else
            {
                btnPackKeys = this.DeputyIndexPanel.IndexBtnList.Select(it => (it.Tag as IndicatorInfo).PackKey).ToList();
            }
            return btnPackKeys;
        }

        public List<string> GetSelectedPackKeys(bool isMain)
        {
            // Only the combination view has a selection tracked here. In the common view an empty
            // list is returned.
            if (!this.IsIndexSelected)
            {
                this.GetSelectedIndicators(out var cmm, out var sub);
                return isMain ? cmm : sub;
            }
            return new List<string>();
        }

        private List<string> GetCanSelectPackKeys()
        {
            var spackkeys = new List<string>();
            // The starting list depends on whether the current user's pass is level 2. ToList
            // makes a new list, so the additions below do not change the shared CommonPackName
            // list.
            var isLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            if (isLevel2)
            {
                spackkeys = CommonPackName.Level2ListMelvinexPackname.ToList();
            }
            else
            {
                spackkeys = CommonPackName.Level1ListMelvinexPackname.ToList();
            }

            // Adds the non-main packs from the .py custom indicator files. The pack named 主力净额 is
            // added only for level 2 users.
            foreach (var indicatorPackInfoobj in Weldalio.Sdk.IndicatorFileManager.GetCustomIndicatorPathFilesListWithSuffix(false, ".py"))
            {
                if (indicatorPackInfoobj.IsMainPack)
                {
                    continue;
                }
                if (indicatorPackInfoobj.PackName == "主力净额" && !isLevel2)
                {
                    continue;
                }
                if (!spackkeys.Contains(indicatorPackInfoobj.PackName))
                {
                    spackkeys.Add(indicatorPackInfoobj.PackName);
                }
            }

            foreach (var indicatorPackInfoobj in Weldalio.Sdk.IndicatorFileManager.GetUserCustomIndicatorDicWithSuffix(".py").Values.ToList())
            {
                if (indicatorPackInfoobj.IsMainPack)
                {
                    continue;
                }
                if (!spackkeys.Contains(indicatorPackInfoobj.PackName))
                {
                    spackkeys.Add(indicatorPackInfoobj.PackName);
                }
            }

            // Custom models are added by name only when they are neither drafts nor main
            // indicators. Across all three sources, names already in the list are skipped.
            foreach (var model in IndicatorConfig.GetCustomIndicatorModels())
            {
                if (!model.IsDraft && !model.IsMain && !spackkeys.Contains(model.Name))
                {
                    spackkeys.Add(model.Name);
                }
            }
            return spackkeys;
        }

        /// <summary>
        /// Returns null when the key is not registered.
        /// </summary>
        public ToggleButton GetIndexBtnByKey(string indictorKey)
        {
            if (this.IndexBtnDic.TryGetValue(indictorKey, out var btn))
            {
                return btn;
            }
            return null;
        }

        public void GetSelectedIndicators(out List<string> mainPackKeys, out List<string> deputyPackKeys)
        {
            // The lists are new, so callers can edit them before passing them to
            // SetPageIndicators.
            mainPackKeys = new List<string>();
            deputyPackKeys = new List<string>();
            // A checked combination button's lists take priority. Otherwise the page's stored
            // lists are used, and a null list there is read as empty.
            var button = this.CombinationPanel.IndexBtnList.FirstOrDefault(it => it.IsChecked == true);
            if (button != null)
            {
                if (button.Tag is IndicatorCombinationDataItem cb)
                {
                    mainPackKeys.AddRange(cb.MainIndicatorList);
                    deputyPackKeys.AddRange(cb.DeputyIndicatorList);
                    return;
                }
            }
            var page = IndexCombinationManager.Instance.GetPageIndexCombinations(this.IndicatorGroupName);
            mainPackKeys.AddRange(page.MainIndicatorList ?? new());
            deputyPackKeys.AddRange(page.DeputyIndicatorList ?? new());
        }

        /// <summary>
        /// 如果组合指标选中了，关闭选中的按钮，说明发生了修改
        /// </summary>
        private void CloseCombinationBtnChecked()
        {
            if (this.IsIndexSelected)
            {
                return;
            }
            // Unchecking a combination button means the stored indicators no longer match a saved
            // combination. Because this is done in code, Click does not fire and the stored lists
            // are kept.
            var btn = this.CombinationPanel.IndexBtnList.FirstOrDefault(it => it.IsChecked == true);
            if (btn != null)
            {
                btn.IsChecked = false;
            }
        }

        /// <summary>
        /// Replaces the key in place, keeping its position in each list. Example: deputy [A,B,C]
        /// with B replaced by D gives index 1, then [A,C], then [A,D,C]. Only the first occurrence
        /// is replaced.
        /// </summary>
        public void ReplaceCombinationIndicator(string oldPackKey, string newPackKey)
        {
            if (this.IsIndexSelected)
            {
                return;
            }
            this.GetSelectedIndicators(out var mainpackkeys, out var subpackkeys);
            if (subpackkeys.Contains(oldPackKey))
            {
                var index = subpackkeys.IndexOf(oldPackKey);
                subpackkeys.Remove(oldPackKey);
                subpackkeys.Insert(index, newPackKey);
            }
            if (mainpackkeys.Contains(oldPackKey))
            {
                var index = mainpackkeys.IndexOf(oldPackKey);
                mainpackkeys.Remove(oldPackKey);
                mainpackkeys.Insert(index, newPackKey);
            }
            IndexCombinationManager.Instance.SetPageIndicators(this.IndicatorGroupName, mainpackkeys, subpackkeys);
            this.CloseCombinationBtnChecked();
        }

        /// <summary>
        /// Removes the first occurrence from both lists, saves them, and unchecks the current
        /// combination button.
        /// </summary>
        public void RemoveCombinationIndicator(string packKey)
        {
            if (this.IsIndexSelected)
            {
                return;
            }
            this.GetSelectedIndicators(out var mainpackkeys, out var subpackkeys);
            subpackkeys.Remove(packKey);
            mainpackkeys.Remove(packKey);
            IndexCombinationManager.Instance.SetPageIndicators(this.IndicatorGroupName, mainpackkeys, subpackkeys);
            this.CloseCombinationBtnChecked();
        }

        public void AddCombinationIndicator(string packKey, bool isMain)
        {
            if (this.IsIndexSelected)
            {
                return;
            }
            // The guest policy is checked before anything is read or saved. A refused key shows a
            // message box and changes nothing.
            if (!GuestIndicatorPolicy.IsAllowOpenIndicator(packKey))
            {
                Helpers.ShowGuestUserMessageBox(518d, 516d);
                return;
            }
            this.GetSelectedIndicators(out var mainpackkeys, out var subpackkeys);
            if (isMain)
            {
                // The main list is capped. With 5 keys already present, a tip is shown and nothing
                // is saved; with 4, the key is added to make 5. The deputy list has no cap, and
                // duplicates are skipped in both lists.
                if (mainpackkeys.Count >= 5)
                {
                    TippBox.Show("Common.TipBox.ReachMaxIndexNum", base.Parent as UIElement, PlacementMode.Center, 3);
                    return;
                }
                mainpackkeys.TryAddWithoutDuplicates(packKey);
            }
            else
            {
                if (!subpackkeys.Contains(packKey))
                {
                    subpackkeys.Add(packKey);
                }
            }
            IndexCombinationManager.Instance.SetPageIndicators(this.IndicatorGroupName, mainpackkeys, subpackkeys);
            this.CloseCombinationBtnChecked();
        }

        /// <summary>
        /// Works only on visible panels. If a button is checked, it is unchecked; in the
        /// combination panel this also clears the shown packs and the stored page lists. If none is
        /// checked, the button returned by GetSelectedNextBtn(true) is checked.
        /// </summary>
        public void HideIndicator(IndicatorScalableItemPanel panel)
        {
            if (panel == null || !panel.IsVisible)
            {
                return;
            }
            var selBtn = panel.GetSelectedBtn();
            if (selBtn != null)
            {
                selBtn.IsChecked = false;
                if (panel == this.CombinationPanel)
                {
                    this.ClearAllIndicator();
                    IndexCombinationManager.Instance.SetPageIndicators(this.IndicatorGroupName, null, null);
                }
            }
            else
            {
                var btn = panel.GetSelectedNextBtn(true);
                if (btn != null)
                {
                    btn.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Moves the checked state from the current button to the one GetSelectedNextBtn returns
        /// for the given direction. Nothing happens when these are the same button.
        /// </summary>
        public void SwitchIndicator(IndicatorScalableItemPanel panel, bool isPositive = true)
        {
            if (panel == null || !panel.IsVisible)
            {
                return;
            }
            var selBtn = panel.GetSelectedBtn();
            var targetBtn = panel.GetSelectedNextBtn(isPositive);
            if (selBtn == targetBtn)
            {
                return;
            }
            if (selBtn != null)
            {
                selBtn.IsChecked = false;
            }
            if (targetBtn != null)
            {
                targetBtn.IsChecked = true;
            }
        }

        /// <summary>
        /// Receives a text describing each combination that is added or removed.
        /// </summary>
        public Action<string> OnUserActionHandler { get; set; }
    }
}
