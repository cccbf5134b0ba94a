/*
 * Builds an editing page for one indicator combination: a name that can be renamed in place, and
 * main and deputy indicators moved between selected and unselected tag panels. SetPageInfos stores
 * the combination and the candidate indicators, then calls Reload, which rebuilds every tag panel
 * and count label. SetPageInfos must run before the page is used, because the click, leave and
 * save paths all read DataItem. Leaving or saving takes a snapshot of the selected panels and the
 * name through GetPageSelectedItem, checks it through IndexCombinationManager, and raises
 * CloseDetailsPage on success.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Closing is only signalled through CloseDetailsPage; the page never hides or removes itself.
    /// </summary>
    public class IndicatorCombinationDetailsPage : Border
    {
        /// <summary>
        /// The warning tip now on screen, if any; ShowWarningTips closes it before opening another,
        /// so this field tracks at most one tip.
        /// </summary>
        private MildTip _warningMildTip;

        Grid MainGrid { get; } = new Grid();

        /// <summary>
        /// Raised by ClosePage after a successful save, or after leaving without saving.
        /// </summary>
        public event Action CloseDetailsPage;

        /// <summary>
        /// The grid is filled before it becomes Child, so all named panels exist once construction
        /// ends; their tags stay empty until SetPageInfos.
        /// </summary>
        public IndicatorCombinationDetailsPage()
        {
            InitMainGrid();

            Margin = new Thickness(12, 0, 0, 0);
            Child = MainGrid;
        }

        private void ClosePage()
        {
            CloseDetailsPage?.Invoke();
        }

        private void InitMainGrid()
        {
            // The five rows hold the back icon, the name, the selected box, the unselected list
            // and the buttons. Only the fourth row is star-sized, so the scrollable unselected
            // list takes all remaining height while the other rows size to their content.
            MainGrid.AddRows(GridLength.Auto,GridLength.Auto,GridLength.Auto,new GridLength(10,GridUnitType.Star), GridLength.Auto);
            WeldalioIcon backIcon = new WeldalioIcon("DrawingGroup.GoBack")
            {
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            // The back icon shares the Cancel handler, so going back runs the same unsaved-change
            // check as the Cancel button.
            backIcon.PreviewMouseLeftButtonDown += CancelBtn_PreviewMouseLeftButtonDown;

            MainGrid.AddChild(backIcon, 0, 0);
            MainGrid.AddChild(MakeCombinationNameElement(), 0, 1);
            MainGrid.AddChild(MakeSelectedIndexElement(), 0, 2);
            MainGrid.AddChild(MakeUnSelectedIndexElement(), 0, 3);
            MainGrid.AddChild(MakeSaveBtnElement(), 0, 4);
        }

        /// <summary>
        /// PageName is passed to IndexCombinationManager for both the duplicate-name check and the
        /// save. DataItem is the stored combination that change detection compares against.
        /// </summary>
        string PageName { get; set; }
        IndicatorCombinationDataItem DataItem { get; set; }
        /// <summary>
        /// A candidate's position in these lists becomes both the child index of its unselected tag
        /// and the Default stored in its drag model.
        /// </summary>
        List<IndicatorPackInfo> AllMainIndexs { get; set; }
        List<IndicatorPackInfo> AllDeputyIndexs { get; set; }
        /// <summary>
        /// Splits the indicators by IsMainPack; for example [A(main), B, C(main)] gives
        /// AllMainIndexs [A, C] and AllDeputyIndexs [B]. Calling this again with another item
        /// discards unsaved edits on the page without asking.
        /// </summary>
        public void SetPageInfos(string pageName, IndicatorCombinationDataItem dataItem, List<IndicatorPackInfo> indicators)
        {
            PageName = pageName;
            DataItem = dataItem;
            AllMainIndexs = indicators.Where(it => it.IsMainPack).ToList();
            AllDeputyIndexs = indicators.Where(it => !it.IsMainPack).ToList();

            Reload();
        }

        private void Reload()
        {
            // The name goes into both the label and the editor, and CloseEditPanel drops any
            // half-finished rename, so the page always starts in display mode.
            NameTbk.Text = DataItem.Name;
            NameTxt.Text = DataItem.Name;
            CloseEditPanel();

            // The panels must be rebuilt before the three refresh calls, because those calls read
            // the child counts of the selected panels.
            ReloadIndexWpnItems();

            RefreshMainSelectedStatus();
            RefreshDeputySelectedStatus();
            RefreshSelectedStatus();
        }

        /// <summary>
        /// Maps a selected pack name to the index of its unselected tag. It is only meaningful
        /// inside ReloadIndexWpnItems, which clears it before the main pass and again before the
        /// deputy pass.
        /// </summary>
        Dictionary<string, int> IndexDefaultDic { get; } = new Dictionary<string, int>();
        /// <summary>
        /// Each candidate gets an unselected tag whose Default is its position, so a child's index
        /// in an unselected panel equals its Default. After this, those tags are only hidden or
        /// shown, never removed or reordered. Example: candidates [MA, BOLL, SAR] with saved [SAR,
        /// MA] give unselected Defaults 0, 1 and 2, with 0 and 2 collapsed. The selected tags are
        /// then SAR (Default 2) and MA (Default 0), in saved order.
        /// </summary>
        private void ReloadIndexWpnItems()
        {
            MainSelectedWpn.Children.Clear();
            DeputySelectedWpn.Children.Clear();
            MainUnSelectedWpn.Children.Clear();
            DeputyUnSelectedWpn.Children.Clear();
            IndexDefaultDic.Clear();

            int indexDefault = 0;
            foreach(var indexInfo in AllMainIndexs)
            {
                WeldalioDragTag unSelectedDragTag = MakeDragTag(indexInfo.PackName, indexDefault);
                unSelectedDragTag.OnItemClick += MainIndexsOnItemClick;
                unSelectedDragTag.HasChecked = false;
                MainUnSelectedWpn.Children.Add(unSelectedDragTag);

                // A candidate that is already saved stays in the panel but collapsed, so later
                // indexes do not shift. If a pack name repeats among the candidates, the
                // dictionary keeps the later index.
                if (DataItem.MainIndicatorList.Contains(indexInfo.PackName))
                {
                    unSelectedDragTag.Visibility = Visibility.Collapsed;
                    IndexDefaultDic[indexInfo.PackName] = indexDefault;
                }
                indexDefault++;
            }

            // Selected tags follow the saved list's order, not the candidate order, and a name
            // saved twice gets two selected tags.
            foreach (var name in DataItem.MainIndicatorList)
            {
                // A saved name that is not in AllMainIndexs gets Default -1, so removing it shows
                // no unselected tag.
                int defaultIdx = IndexDefaultDic.TryGetValue(name, out int foundIdx) ? foundIdx : -1;
                WeldalioDragTag selectedDragTag = MakeDragTag(name, defaultIdx);
                selectedDragTag.OnItemClick += MainIndexsOnItemClick;
                selectedDragTag.HasChecked = true;
                MainSelectedWpn.Children.Add(selectedDragTag);
            }

            // The counter and dictionary are reset because deputy Defaults index
            // DeputyUnSelectedWpn, which again starts at 0.
            indexDefault = 0;
            IndexDefaultDic.Clear();
            foreach (var indexInfo in AllDeputyIndexs)
            {
                WeldalioDragTag unSelectedDragTag = MakeDragTag(indexInfo.PackName, indexDefault);
                unSelectedDragTag.OnItemClick += DeputyIndicatorsOnItemClick;
                unSelectedDragTag.HasChecked = false;
                DeputyUnSelectedWpn.Children.Add(unSelectedDragTag);

                if (DataItem.DeputyIndicatorList.Contains(indexInfo.PackName))
                {
                    unSelectedDragTag.Visibility = Visibility.Collapsed;
                    IndexDefaultDic[indexInfo.PackName] = indexDefault;
                }
                indexDefault++;
            }

            // Mirrors the main pass: selected tags follow the saved deputy order, and a name with
            // no candidate gets Default -1.
            foreach (var name in DataItem.DeputyIndicatorList)
            {
                int defaultIdx = IndexDefaultDic.TryGetValue(name, out int foundIdx) ? foundIdx : -1;
                WeldalioDragTag selectedDragTag = MakeDragTag(name, defaultIdx);
                selectedDragTag.OnItemClick += DeputyIndicatorsOnItemClick;
                selectedDragTag.HasChecked = true;
                DeputySelectedWpn.Children.Add(selectedDragTag);
            }
        }
        
        /// <summary>
        /// Below the cap of 5 the label is plain text such as "(3/5)：". At 5 or more it is rebuilt
        /// from three runs, so that only the count uses the CandleRise brush. Assigning Text after
        /// the count drops again replaces those runs.
        /// </summary>
        private void RefreshMainSelectedStatus()
        {
            int selectedCount= MainSelectedWpn.Children.Count;
            if (selectedCount < 5)
            {
                MainCountTbk.Text= $"({selectedCount}/{5})：";
            }
            else
            {
                // Inlines are cleared first so that repeated refreshes at the cap do not append a
                // second copy of the runs.
                MainCountTbk.Inlines.Clear();
                Run wordRun = new Run()
                {
                    Text = "(",
                };
                Run countRun = new Run()
                {
                    Text = $"{selectedCount}",
                };
                Run specialCountRun = new Run()
                {
                    Text = $"/{5})：",
                };
                wordRun.SetForegroundKey(BrushKeys.C2);
                countRun.SetForegroundKey(BrushKeys.CandleRise);
                specialCountRun.SetForegroundKey(BrushKeys.C2);
                MainCountTbk.Inlines.Add(wordRun);
                MainCountTbk.Inlines.Add(countRun);
                MainCountTbk.Inlines.Add(specialCountRun);
            }
        }

        /// <summary>
        /// Deputy counterpart with a cap of 10; for example "(10/10)：" is shown with the 10
        /// highlighted.
        /// </summary>
        private void RefreshDeputySelectedStatus()
        {
            int selectedCount = DeputySelectedWpn.Children.Count;
            if (selectedCount < 10)
            {
                DeputyCountTbk.Text = $"({selectedCount}/{10})：";
            }
            else
            {
                DeputyCountTbk.Inlines.Clear();
                Run wordRun = new Run()
                {
                    Text = "(",
                };
                Run countRun = new Run()
                {
                    Text = $"{selectedCount}",
                };
                Run specialCountRun = new Run()
                {
                    Text = $"/{10})：",
                };
                wordRun.SetForegroundKey(BrushKeys.C2);
                countRun.SetForegroundKey(BrushKeys.CandleRise);
                specialCountRun.SetForegroundKey(BrushKeys.C2);
                DeputyCountTbk.Inlines.Add(wordRun);
                DeputyCountTbk.Inlines.Add(countRun);
                DeputyCountTbk.Inlines.Add(specialCountRun);
            }
        }

        /// <summary>
        /// Looks up a child by index with a bounds check. It returns null for a Default of -1 or
        /// any other out-of-range value, and the Add branches treat null as nothing to move.
        /// </summary>
        private UIElement GetChild(Panel panel, int index)
        {
            if (index >= 0 && index < panel.Children.Count)
                return panel.Children[index];

            return null;
        }

        /// <summary>
        /// Every main tag uses this handler, selected or not, and the ActionType sets the
        /// direction. Add hides the unselected tag at Default and appends a new checked tag built
        /// from the same model. Any other action removes the selected tag and shows the unselected
        /// one again. Both paths end by refreshing the count label and the selected box.
        /// </summary>
        private void MainIndexsOnItemClick(object model, ActionType type)
        {
            if (model is IndicatorCombinationDragDataModel dataModel)
            {
                if (type == ActionType.Add) 
                {
                    UIElement unSelect = GetChild(MainUnSelectedWpn, dataModel.Default);
                    // The cap is checked before visibility, so at 5 selections a click only shows
                    // the warning, anchored on the clicked candidate, and changes nothing.
                    if (MainSelectedWpn.Children.Count >= 5)
                    {
                        ShowWarningTips(unSelect, $"主图指标最多选中{5}个。");
                        return;
                    }
                    else if (unSelect != null && unSelect.Visibility==Visibility.Visible)
                    {
                        // This branch is reached only while the candidate is still visible, so a
                        // repeated Add for the same model does not create a second selected tag.
                        unSelect.Visibility = Visibility.Collapsed;
                        // The new tag reuses the clicked model, so its Default still points at the
                        // hidden candidate when the tag is later removed.
                        WeldalioDragTag selectDragTag = MakeDragTag(dataModel);
                        selectDragTag.HasChecked = true;
                        selectDragTag.OnItemClick += MainIndexsOnItemClick;
                        MainSelectedWpn.Children.Add(selectDragTag);
                    }
                }
                else
                {
                    // A tag is matched by comparing its content text with the model's Name, which
                    // holds the display name, and only the first match is removed. The break stops
                    // the enumeration right after the collection changes.
                    foreach (var child in MainSelectedWpn.Children)
                    {
                        if(child is WeldalioDragTag dragTag && dragTag.Content.ToString()== dataModel.Name)
                        {
                            dragTag.OnItemClick -= MainIndexsOnItemClick;
                            MainSelectedWpn.Children.Remove(dragTag);
                            break;
                        }
                    }
                    // A Default of -1, which comes from a saved name with no candidate, fails this
                    // check, so nothing reappears in the unselected panel.
                    if (dataModel.Default>=0 && dataModel.Default< MainUnSelectedWpn.Children.Count)
                    {
                        MainUnSelectedWpn.Children[dataModel.Default].Visibility = Visibility.Visible;
                    }
                }
                RefreshMainSelectedStatus();
                RefreshSelectedStatus();
            }
        }

        /// <summary>
        /// Deputy mirror of MainIndexsOnItemClick, working on the deputy panels with a cap of 10.
        /// The same Default index rule links each selected tag to its unselected tag.
        /// </summary>
        private void DeputyIndicatorsOnItemClick(object model, ActionType type)
        {
            if (model is IndicatorCombinationDragDataModel dataModel)
            {
                if (type == ActionType.Add)
                {
                    UIElement unSelect = GetChild(DeputyUnSelectedWpn, dataModel.Default);
                    // At 10 deputy selections the warning is shown and the click changes nothing.
                    if (DeputySelectedWpn.Children.Count >= 10)
                    {
                        ShowWarningTips(unSelect, $"副图指标最多选中{10}个。");
                        return;
                    }
                    else if (unSelect!=null && unSelect.Visibility == Visibility.Visible)
                    {
                        unSelect.Visibility = Visibility.Collapsed;
                        WeldalioDragTag selectDragTag = MakeDragTag(dataModel);
                        selectDragTag.HasChecked = true;
                        selectDragTag.OnItemClick += DeputyIndicatorsOnItemClick;
                        DeputySelectedWpn.Children.Add(selectDragTag);
                    }
                }
                else
                {
                    foreach (var child in DeputySelectedWpn.Children)
                    {
                        if (child is WeldalioDragTag dragTag && dragTag.Content.ToString() == dataModel.Name)
                        {
                            dragTag.OnItemClick -= DeputyIndicatorsOnItemClick;
                            DeputySelectedWpn.Children.Remove(dragTag);
                            break;
                        }
                    }
                    if (dataModel.Default >= 0 && dataModel.Default < DeputyUnSelectedWpn.Children.Count)
                    {
                        DeputyUnSelectedWpn.Children[dataModel.Default].Visibility = Visibility.Visible;
                    }
                }
                RefreshDeputySelectedStatus();
                RefreshSelectedStatus();
            }
        }

        /// <summary>
        /// Does nothing unless the anchor is a FrameworkElement, so a null anchor from GetChild
        /// shows no tip. The text is passed through GetCurrentLanguageText before it is displayed.
        /// </summary>
        private void ShowWarningTips(UIElement element, string text)
        {
            if(element is FrameworkElement frameworkElemen)
            {
                // The previous tip is closed first so that only the newest warning stays open.
                if (_warningMildTip != null)
                {
                    _warningMildTip.CloseTip();
                    _warningMildTip = null;
                }

                _warningMildTip = CreatMildTip(frameworkElemen);
                _warningMildTip.Text = GetCurrentLanguageText(text, false, false);
                _warningMildTip.OpenTip();
            }
        }

        /// <summary>
        /// Creates a warning-styled tip anchored to the element, with zero offset and LeftTop
        /// placement. AutoCloseDuration is 5, so the tip closes on its own.
        /// </summary>
        private MildTip CreatMildTip(FrameworkElement element)
        {
            MildTip dockTip = new MildTip(element);
            dockTip.Offset = new ValueTuple<double, double>(0, 0);
            dockTip.IconGeometryKey = "DrawingGroup.WarningTip";
            dockTip.CornerRadius = new CornerRadius(2);
            dockTip.BorderThickness = new Thickness(1);
            dockTip.AutoCloseDuration = 5;
            dockTip.DirectionType = DirectionType.LeftTop;
            return dockTip;
        }

        /// <summary>
        /// The display panel and the edit panel share one grid cell; ShowEditPanel and
        /// CloseEditPanel toggle their visibility so that only one is visible at a time.
        /// </summary>
        DockPanel NameShowPanel { get; } = new DockPanel
        {
            LastChildFill = false,
        };
        DockPanel NameEditPanel { get; } = new DockPanel
        {
            LastChildFill = false,
            Visibility = Visibility.Collapsed,
        };
        /// <summary>
        /// NameTbk holds the working name, and GetPageSelectedItem writes it into the item. NameTxt
        /// accepts at most 10 characters.
        /// </summary>
        TextBlock NameTbk { get; } = new TextBlock();
        WeldalioStatisticsTextBox NameTxt { get; } = new WeldalioStatisticsTextBox { Width =120, MaxLength=10 };
        /// <summary>
        /// Both panels go into cell (0,0) of a grid with a fixed height of 23, so switching between
        /// display and edit mode does not shift the rows below.
        /// </summary>
        private UIElement MakeCombinationNameElement()
        {
            Grid grid = new Grid()
            {
                Margin = new Thickness(0, 12, 0, 0),
                Height = 23,
            };

            NameTbk.SetFontSizeKey(FontKeys.Bigger);
            NameTbk.FontWeight = FontWeights.Bold;
            var editBtn = new WeldalioIcon("Drawline.Tool.LianXu")
            {
                Margin = new Thickness(12, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };
            editBtn.PreviewMouseLeftButtonDown += EditIcon_PreviewMouseLeftButtonDown;
            NameShowPanel.AddChild(NameTbk, Dock.Left);
            NameShowPanel.AddChild(editBtn, Dock.Left);
            grid.AddChild(NameShowPanel,0, 0);

            var okBtn = new WeldalioTextButton() { VerticalAlignment = VerticalAlignment.Center, Size = WidgetSize.Small };
            var cancelBtn = new WeldalioTextButton() { VerticalAlignment = VerticalAlignment.Center, Size = WidgetSize.Small };
            okBtn.set_ui_text("Common.Save");
            cancelBtn.set_ui_text("Common.Cancel");
            okBtn.Margin = new Thickness(8, 0, 0, 0);
            cancelBtn.Margin = new Thickness(4, 0, 0, 0);
            okBtn.SetFontSizeKey(FontKeys.Smaller);
            cancelBtn.SetFontSizeKey(FontKeys.Smaller);
            okBtn.PreviewMouseLeftButtonDown += NameSaveBtn_PreviewMouseLeftButtonDown;
            cancelBtn.PreviewMouseLeftButtonDown += NameCancelBtn_PreviewMouseLeftButtonDown;
            NameEditPanel.AddChild(NameTxt, Dock.Left);
            NameEditPanel.AddChild(okBtn, Dock.Left);
            NameEditPanel.AddChild(cancelBtn, Dock.Left);
            grid.AddChild(NameEditPanel, 0, 0);

            return grid;
        }
        private void EditIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The editor is seeded from the label, not from DataItem.Name, so an earlier accepted
            // rename is what gets edited.
            NameTxt.Text = NameTbk.Text;
            ShowEditPanel();
        }
        private void NameSaveBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SaveCombinationName();
        }

        /// <summary>
        /// An empty or whitespace-only entry keeps the old label and just closes the editor.
        /// Otherwise the text is trimmed at both ends; for example "  A B " becomes "A B", which
        /// becomes the label. DataItem is not changed here.
        /// </summary>
        private void SaveCombinationName()
        {
            var newName = NameTxt.Text.Trim();
            if (!string.IsNullOrEmpty(newName))
            {
                // The character class covers backslash, slash, colon, asterisk, both angle
                // brackets and pipe, so "MA/BOLL" is rejected. The early return shows a tip and
                // leaves the editor open with the label unchanged.
                if (Regex.IsMatch(newName, @"[\\\/:*<>|]"))
                {
                    IndexCombinationNotify.ShowTipsMsg("组合名称不能包含特殊字符");
                    return;
                }

                NameTbk.Text = newName;
            }

            CloseEditPanel();
        }

        private void NameCancelBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseEditPanel();
        }

        /// <summary>
        /// Focus plus a zero-length selection at Text.Length puts the caret after the last
        /// character, and ScrollToEnd keeps that end in view.
        /// </summary>
        private void ShowEditPanel()
        {
            NameShowPanel.Visibility = Visibility.Collapsed;
            NameEditPanel.Visibility = Visibility.Visible;
            NameTxt.Focus();
            NameTxt.Select(NameTxt.Text.Length, 0);
            NameTxt.ScrollToEnd();
        }
        private void CloseEditPanel()
        {
            NameShowPanel.Visibility = Visibility.Visible;
            NameEditPanel.Visibility = Visibility.Collapsed;
        }



        /// <summary>
        /// The selected panels may hold only WeldalioDragTag children, because GetPageSelectedItem
        /// casts each one. The unselected panels keep one tag per candidate in candidate order,
        /// indexed by Default.
        /// </summary>
        WrapPanel MainSelectedWpn { get; } = new WrapPanel();
        WrapPanel DeputySelectedWpn { get; } = new WrapPanel();
        /// <summary>
        /// The -8 left margin cancels each tag's 8-unit left margin, so the first tag in a row
        /// lines up with the headings above it.
        /// </summary>
        WrapPanel MainUnSelectedWpn { get; } = new WrapPanel()
        {
            Margin = new Thickness(-8, 4, 0, 0),
        };
        WrapPanel DeputyUnSelectedWpn { get; } = new WrapPanel()
        {
            Margin = new Thickness(-8, 4, 0, 0),
        };

        TextBlock MainCountTbk { get; } = new TextBlock() { VerticalAlignment = VerticalAlignment.Top };
        TextBlock DeputyCountTbk { get; } = new TextBlock() { VerticalAlignment = VerticalAlignment.Top };

        Border SelectedBorder { get; } = new Border { Margin = new Thickness(0, 12, 0, 0), BorderThickness = new Thickness(1) };
        Grid SelecetdGrid { get; } = new Grid() { Margin = new Thickness(12, 8, 12, 16) };
        Grid SelecetdTipsGrid { get; } = new Grid();
        /// <summary>
        /// Swaps the border's child. It shows the grid of selected panels while either side has a
        /// selection, and the tips grid when both sides are empty. The panels stay inside
        /// SelecetdGrid while it is swapped out, so their tags are kept.
        /// </summary>
        private void RefreshSelectedStatus()
        {
            if (MainSelectedWpn.Children.Count > 0 || DeputySelectedWpn.Children.Count > 0)
            {
                SelectedBorder.Child = SelecetdGrid;
            }
            else
            {
                SelectedBorder.Child = SelecetdTipsGrid;
            }
        }
        /// <summary>
        /// Lays out two columns, 120 wide for main and the rest for deputy. Row 0 holds each
        /// heading and count, and row 1 holds the selected panels. WrapBehaviors are attached only
        /// to the selected panels. The tips grid is also built here so that RefreshSelectedStatus
        /// can swap to it.
        /// </summary>
        private UIElement MakeSelectedIndexElement()
        {
            SelectedBorder.MinHeight = 88;
            SelectedBorder.SetBorderBrushKey(BrushKeys.F3);

            SelecetdGrid.AddRows(GridLength.Auto,GridLength.Auto);
            SelecetdGrid.AddColumns(new GridLength(120), new GridLength(10,GridUnitType.Star));
            TextBlock MainTbk = new TextBlock() { VerticalAlignment = VerticalAlignment.Top };
            TextBlock DeputyTbk = new TextBlock() { VerticalAlignment = VerticalAlignment.Top };
            MainTbk.set_ui_text("IndicatorCombination.MainIndicator");
            DeputyTbk.set_ui_text("IndicatorCombination.DeputyIndicator");

            DockPanel mainPanel = new DockPanel {LastChildFill=false, Margin = new Thickness(0, 10, 0, 0), MinHeight = 21 };
            DockPanel deputyPanel = new DockPanel {LastChildFill=false, Margin = new Thickness(0, 10, 0, 0), MinHeight = 21 };
            mainPanel.AddChild(MainTbk, Dock.Left);
            mainPanel.AddChild(MainCountTbk, Dock.Left);
            deputyPanel.AddChild(DeputyTbk, Dock.Left);
            deputyPanel.AddChild(DeputyCountTbk, Dock.Left);

            MainTbk.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
            MainCountTbk.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
            DeputyTbk.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
            DeputyCountTbk.SetForegroundKey(Weldalio.UI.BrushKeys.C2);

            SelecetdGrid.AddChild(mainPanel, 0, 0);
            SelecetdGrid.AddChild(deputyPanel, 0, 1);

            WrapBehaviors mainBehaviors = new WrapBehaviors();
            WrapBehaviors deputyBehaviors = new WrapBehaviors();
            mainBehaviors.Attach(MainSelectedWpn);
            deputyBehaviors.Attach(DeputySelectedWpn);

            SelecetdGrid.AddChild(MainSelectedWpn, 1, 0);
            SelecetdGrid.AddChild(DeputySelectedWpn, 1, 1);

            MakeSelectedIndexTipsElement();
            return SelectedBorder;
        }

        private UIElement MakeUnSelectedIndexElement()
        {
            // Horizontal scrolling is disabled, so the wrap panels wrap to the page width instead
            // of growing sideways; only vertical scrolling is offered.
            var scrView = new ScrollViewer {  HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Focusable = false }; ;
            DockPanel UnSelectedPanel = new DockPanel { LastChildFill = false};
            TextBlock MainIndexTbk = new TextBlock { Margin = new Thickness(0, 16, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            MainIndexTbk.set_ui_text("IndicatorCombination.UnSelectedIndicator");
            MainIndexTbk.SetFontSizeKey(FontKeys.Normal);
            MainIndexTbk.SetForegroundKey(BrushKeys.C2);
            MainIndexTbk.FontWeight = FontWeights.Bold;

            UnSelectedPanel.AddChild(MainIndexTbk, Dock.Top);
            TextBlock mainTbk = new TextBlock { Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            mainTbk.set_ui_text("IndicatorCombination.MainIndicator");
            mainTbk.SetFontSizeKey(FontKeys.Smaller);
            mainTbk.SetForegroundKey(BrushKeys.C2);
            UnSelectedPanel.AddChild(mainTbk, Dock.Top);
            UnSelectedPanel.AddChild(MainUnSelectedWpn, Dock.Top);
            TextBlock DeputyTbk = new TextBlock { Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            DeputyTbk.set_ui_text("IndicatorCombination.DeputyIndicator");
            DeputyTbk.SetFontSizeKey(FontKeys.Smaller);
            DeputyTbk.SetForegroundKey(BrushKeys.C2);
            UnSelectedPanel.AddChild(DeputyTbk, Dock.Top);
            UnSelectedPanel.AddChild(DeputyUnSelectedWpn, Dock.Top);

            scrView.Content = UnSelectedPanel;
            return scrView;
        }

        private void MakeSelectedIndexTipsElement()
        {
            SelecetdTipsGrid.Margin = new Thickness(0);
            SelecetdTipsGrid.HorizontalAlignment = HorizontalAlignment.Center;
            SelecetdTipsGrid.VerticalAlignment = VerticalAlignment.Center;

            TextBlock MainTbk = new TextBlock() { VerticalAlignment= VerticalAlignment.Center };
            MainTbk.set_ui_text("IndicatorCombination.SelecetdTips");
            MainTbk.SetFontSizeKey(FontKeys.Smaller);
            MainTbk.SetForegroundKey(BrushKeys.C2);
            SelecetdTipsGrid.AddChild(MainTbk, 0, 0);
        }

        /// <summary>
        /// Both buttons dock right. Cancel is added first, so it sits at the far right with Save to
        /// its left.
        /// </summary>
        private UIElement MakeSaveBtnElement()
        {
            DockPanel buttonsPanel = new DockPanel { LastChildFill = false, Margin = new Thickness(16) };
            var okBtn = new WeldalioPrimaryButton() { ContentKey = "Common.DialogSave", Margin = new Thickness(0, 0, 12, 0) };
            var cancelBtn = new WeldalioSecondaryButton() { ContentKey = "Common.DialogCancel" };
            okBtn.PreviewMouseLeftButtonDown += IndexSaveBtn_PreviewMouseLeftButtonDown;
            cancelBtn.PreviewMouseLeftButtonDown += CancelBtn_PreviewMouseLeftButtonDown;
            buttonsPanel.AddChild(cancelBtn, Dock.Right);
            buttonsPanel.AddChild(okBtn, Dock.Right);

            return buttonsPanel;
        }

        private void CancelBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LeaveDetailsPage();
        }

        /// <summary>
        /// Returns true when the page was closed and false when it stays open. The snapshot is
        /// taken with isSave false, which drops any open rename. Changes are detected by the name
        /// and by order-sensitive list comparison, so reordering alone counts as a change. With no
        /// change the page closes at once. Otherwise the prompt decides: null stays, true goes
        /// through SavePage, and false closes without saving.
        /// </summary>
        public bool LeaveDetailsPage()
        {
            var OldModel = GetPageSelectedItem(false);
            // Starts as false so that an unchanged page falls through to the close branch.
            bool? isSave = false;
            if (!OldModel.Name.Equals(DataItem.Name) || !OldModel.MainIndicatorList.SequenceEqual(DataItem.MainIndicatorList) || !OldModel.DeputyIndicatorList.SequenceEqual(DataItem.DeputyIndicatorList))
            {
                isSave = IndexCombinationNotify.ShowSaveMsg("是否要保存对组合指标的修改？\r\n如果不保存，更改的内容将丢失");
            }

            // A null answer from the prompt keeps the page open.
            if (!isSave.HasValue)
            {
                return false;
            }

            if (isSave == true)
            {
                return SavePage(OldModel);
            }
            else
            {
                ClosePage();
                return true;
            }
        }

        /// <summary>
        /// Rejects a name that IndexCombinationManager reports as repeated for this page, and a
        /// combination with no indicators on either side. Either rejection shows a tip and returns
        /// false with the page left open. Only when both checks pass is the item saved and
        /// CloseDetailsPage raised.
        /// </summary>
        private bool SavePage(IndicatorCombinationDataItem item)
        {
            if (IndexCombinationManager.Instance.IsNameRepeat(PageName, item))
            {
                IndexCombinationNotify.ShowTipsMsg("组合名称重复");
                return false;
            }

            if (item.MainIndicatorList.Any() == false && item.DeputyIndicatorList.Any() == false)
            {
                IndexCombinationNotify.ShowTipsMsg("至少选择一个指标");
                return false;
            }

            IndexCombinationManager.Instance.SavePageIndexCombination(PageName, item);
            ClosePage();
            return true;
        }

        private void IndexSaveBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // SavePage's result is ignored here; on rejection the tip is the only feedback and the
            // page stays as it is.
            var item = GetPageSelectedItem(true);
            SavePage(item);
        }

        /// <summary>
        /// Builds a new item with DataItem's ID, the selected pack names in panel order, and the
        /// label's name. If the editor is open, isSave true tries to commit the typed name and
        /// false discards it. Name is read only afterwards, so a rejected name leaves the previous
        /// label text in the item. DataItem is never modified.
        /// </summary>
        private IndicatorCombinationDataItem GetPageSelectedItem(bool isSave)
        {
            var item = new IndicatorCombinationDataItem();
            item.ID = DataItem.ID;

            List<string> mainList= new List<string>();
            List<string> deputyList = new List<string>();
            // Every child of the selected panels is cast straight to WeldalioDragTag, so those
            // panels must hold nothing else.
            foreach (var child in MainSelectedWpn.Children)
            {
                if (((WeldalioDragTag)child).model is IndicatorCombinationDragDataModel model) 
                {
                    // PackName, not the display name, is what the item stores.
                    mainList.Add(model.PackName);
                }
            }

            foreach (var child in DeputySelectedWpn.Children)
            {
                if (((WeldalioDragTag)child).model is IndicatorCombinationDragDataModel model)
                {
                    deputyList.Add(model.PackName);
                }
            }

            item.MainIndicatorList = mainList;
            item.DeputyIndicatorList = deputyList;
            if (NameEditPanel.Visibility == Visibility.Visible)
            {
                if (isSave)
                {
                    SaveCombinationName();
                }
                else
                {
                    CloseEditPanel();
                }
            }
            item.Name = NameTbk.Text;

            return item;
        }

        /// <summary>
        /// The tag shows the display name from key_to_display_name, falling back to the pack name
        /// when there is no entry or the entry is empty. PackName keeps the key that gets saved.
        /// Default is the index in the unselected panel, or -1 when there is none.
        /// </summary>
        private WeldalioDragTag MakeDragTag(string packName, int Default = -1)
        {
            system_variable_instance.instance.key_to_display_name.TryGetValue(packName, out string dispName);
            if (string.IsNullOrEmpty(dispName))
                dispName = packName;

            IndicatorCombinationDragDataModel model = new IndicatorCombinationDragDataModel() { Name = dispName, PackName = packName, Default = Default };
            return MakeDragTag(model);
        }


        private WeldalioDragTag MakeDragTag(IDragDataModel model)
        {
            // Every tag has a fixed width of 97 and 8-unit top and left margins, and does not
            // accept drops.
            WeldalioDragTag dragTag = new WeldalioDragTag(model)
            {
                AllowDrop = false,
                Margin = new Thickness(8, 8, 0, 0),
                Width = 97,
            };

            return dragTag;
        }
    }
}
