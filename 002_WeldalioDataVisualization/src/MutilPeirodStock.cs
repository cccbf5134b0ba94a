/*
 * Shows a grid of chart widgets, each on its own period, arranged by a layout chosen inside one of
 * three menu schemes, and saves each scheme's periods and indicator lists to a per-account ini
 * file. A drop-down menu, built on first press, holds the three scheme items, a layout selector
 * popup per scheme and four link toggles bound to MutilPeriodLinkConfig.Instance. _selectIndex
 * (scheme), _layoutIndex (layout) and _isReset (layout already applied) are shared by every path.
 * Load runs SetlayoutInfo, which creates and places the widgets, and then SetIndicatorPeriod,
 * which configures them; Save runs before either index changes and when the grid is hidden.
 * Callbacks registered on each chart pass crosshair, indicator and date changes to the other
 * visible charts.
 */
using Weldalio.Common;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// User control that owns the chart grid, the split button shown in TabItem and the scheme
    /// menu; it also answers chart-group shortcuts through ShortCutNotify.
    /// </summary>
    public class MutilPeirodStock : WeakEventUserControl, IChartGroupShortCut
    {
        /// <summary>
        /// Stays null until the first press on the drop-down arrow; CreateLinkItem and Item_Checked
        /// both use it, so they only run after that first press.
        /// </summary>
        ContextMenu MultiMenu;

        private Split_Button MultiPeriodSplitButton;

        /// <summary>
        /// Every child added to this grid is a Border that wraps one chart widget, and
        /// listAllWidget keeps the same order, so widget i sits in the i-th Border.
        /// </summary>
        private Grid gird;
        private List<Widget> listAllWidget;

        /// <summary>
        /// One slot per scheme, indexed by the menu item's Tag minus one (Tag 1 to 3 gives slots 0
        /// to 2); Item_MouseEnter fills a slot the first time that item is hovered.
        /// </summary>
        List<MultiPeriodLayoutSelector> layouts = new List<MultiPeriodLayoutSelector>() { null, null, null };
        List<Popup> popups = new List<Popup>() { null, null, null };

        /// <summary>
        /// Kept as fields so LinkItemClick can tell whether the crosshair link item was the one
        /// clicked.
        /// </summary>
        MenuItem _reticleLinkItem;
        MenuItem _datePointLinkItem;
        MenuItem _indicatorLinkItem;
        MenuItem _dateRangeLinkItem;

        /// <summary>
        /// Scheme number 1 to 3; -1 means it has not yet been read from MutilPeriodLayoutConfig,
        /// and Save does nothing while it is -1.
        /// </summary>
        int _selectIndex = -1;
        /// <summary>
        /// Layout within the current scheme; -1 means not yet read. Load fills it from config, and
        /// Save skips writing while it is -1.
        /// </summary>
        int _layoutIndex = -1;
        /// <summary>
        /// True once SetlayoutInfo has applied the current layout. Every change of scheme or layout
        /// clears it so that the next Load rebuilds the grid.
        /// </summary>
        bool _isReset = false;

        /// <summary>
        /// Tag control whose content is the split button; picking a scheme or a layout sets it
        /// checked.
        /// </summary>
        public WeldalioTag TabItem { get; }

        /// <summary>
        /// Builds the button, grid and tab; the menu is built later, on the first press of the
        /// drop-down arrow.
        /// </summary>
        public MutilPeirodStock(IMainChartGroupParamter parent_widget)
        {
            MultiPeriodSplitButton = new Split_Button("多周期图", "Charting.MutilPeirod");
            gird = new Grid();
            listAllWidget = new List<Widget>();

            TabItem = new WeldalioTag() { Margin = new Thickness(2, 2, 2, 2), Padding = new Thickness(7, 0, 3, 0), Size = WidgetSize.Normal };
            TabItem.Content = MultiPeriodSplitButton;

            this.SetBackgroundKey(BrushKeys.F1);
            this.Child = gird;

            // One-shot hook: grid visibility is only watched after this control has become visible
            // once.
            IsVisibleChanged += MutilPeirodStock_IsVisibleChanged;


            // Preview handler, so it runs before the button reacts. The first press builds the
            // menu and every press toggles it open or closed.
            MultiPeriodSplitButton.DropDownButton.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                #region 左上角三角形按钮的模型菜单

                if (MultiMenu == null)
                {
                    // Read before the items are created so that the initial check mark matches the
                    // saved scheme.
                    _selectIndex = MutilPeriodLayoutConfig.GetSelectOption(PageName);

                    MultiMenu = new ContextMenu();

                    var MultiPeriodMenuItem1 = new MenuItem()
                    {
                        Header = "多周期组合1",
                        Tag = 1,
                    };
                    MultiPeriodMenuItem1.Click += Item_Click;

                    MultiPeriodMenuItem1.MouseEnter += Item_MouseEnter;
                    MultiPeriodMenuItem1.MouseLeave += Item_MouseLeave;
                    MultiMenu.Items.Add(MultiPeriodMenuItem1);

                    var MultiPeriodMenuItem2 = new MenuItem()
                    {
                        Header = "多周期组合2",
                        Tag = 2,
                    };
                    MultiPeriodMenuItem2.Click += Item_Click;
                    MultiPeriodMenuItem2.MouseEnter += Item_MouseEnter;
                    MultiPeriodMenuItem2.MouseLeave += Item_MouseLeave;
                    MultiMenu.Items.Add(MultiPeriodMenuItem2);

                    var MultiPeriodMenuItem3 = new MenuItem()
                    {
                        Header = "多周期组合3",
                        Tag = 3,

                    };
                    MultiPeriodMenuItem3.Click += Item_Click;
                    MultiPeriodMenuItem3.MouseEnter += Item_MouseEnter;
                    MultiPeriodMenuItem3.MouseLeave += Item_MouseLeave;
                    MultiMenu.Items.Add(MultiPeriodMenuItem3);

                    // Moves the menu 55 units left of its default position under the drop-down
                    // button.
                    MultiMenu.HorizontalOffset -= 55;

                    // Any value other than 2 or 3, including -1 for a page with no saved choice,
                    // checks scheme 1.
                    switch (_selectIndex)
                    {
                        case 1:
                        default:
                            MultiPeriodMenuItem1.IsChecked = true;
                            break;
                        case 2:
                            MultiPeriodMenuItem2.IsChecked = true;
                            break;
                        case 3:
                            MultiPeriodMenuItem3.IsChecked = true;
                            break;
                    }
                    // Attached after the initial IsChecked is set, so the startup check does not
                    // run Item_Checked and cause a save and reload.
                    MultiPeriodMenuItem1.Checked += Item_Checked;
                    MultiPeriodMenuItem2.Checked += Item_Checked;
                    MultiPeriodMenuItem3.Checked += Item_Checked;

                    MultiMenu.PlacementTarget = MultiPeriodSplitButton.DropDownButton;
                    MultiMenu.Placement = PlacementMode.Bottom;

                    // CreateLinkItem adds each link item to MultiMenu itself, which is why the
                    // menu must already exist here; the four items follow the separator in this
                    // order.
                    MultiMenu.Items.Add(new SpliterMenuItem());
                    _reticleLinkItem = CreateLinkItem("ReticleLink", "MutilPeriod.ReticleLink", "MutilPeriod.ReticleLink.Tip", "十字线联动");
                    _datePointLinkItem = CreateLinkItem("DatePointLink", "MutilPeriod.TimePointLink", "MutilPeriod.TimePointLink.Tip", "时点联动");
                    _dateRangeLinkItem = CreateLinkItem("DateRangeLink", "MutilPeriod.TimeRangeLink", "MutilPeriod.TimeRangeLink.Tip", "时间范围联动");
                    _indicatorLinkItem = CreateLinkItem("IndicatorLink", "MutilPeriod.IndicatorLink", "MutilPeriod.IndicatorLink.Tip", "指标联动");
                }
                #endregion
                // Toggling means a second press on the arrow closes an open menu.
                MultiMenu.IsOpen = !MultiMenu.IsOpen;
            };

        }

        /// <summary>
        /// Runs only until the first visible state; after that, Gird_IsVisibleChanged takes over
        /// the load and save work.
        /// </summary>
        private void MutilPeirodStock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                IsVisibleChanged -= MutilPeirodStock_IsVisibleChanged;

                gird.IsVisibleChanged += Gird_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Highlights the hovered chart's Border with L4 and resets every other one to L2. The
        /// casts hold because CreateWidget only adds Borders to the grid.
        /// </summary>
        private void Chart_group_MouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (var ele in gird.Children)
            {
                if ((ele as Border).IsMouseOver)
                {
                    (ele as Border).SetBorderBrushKey(BrushKeys.L4);
                }
                else
                {
                    (ele as Border).SetBorderBrushKey(BrushKeys.L2);
                }
            }
        }

        /// <summary>
        /// Makes the three scheme items act like radio buttons. Link items are left out because
        /// their Tag is a string, not an int. Unchecking raises Unchecked rather than Checked, so
        /// this handler does not call itself again.
        /// </summary>
        private void Item_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in MultiMenu.Items.OfType<MenuItem>().Where(it => !it.Equals(sender) && it.Tag is int))
            {
                if (item.IsChecked)
                {
                    // Saves under the old scheme before _selectIndex changes. Example: with scheme
                    // 1 checked, clicking scheme 3 writes MutilPeriod1.ini and scheme 1's layout
                    // index first, and only then switches to 3.
                    Save();

                    MutilPeriodLayoutConfig.SavePageSelectIndex(PageName, _selectIndex, _layoutIndex);

                    item.IsChecked = false;
                }
            }
            // A check that does not change the scheme, such as the one Layoutchanged raises, only
            // clears the other items and does not reload.
            if (_selectIndex != (int)(sender as MenuItem).Tag)
            {
                _selectIndex = (int)(sender as MenuItem).Tag;
                // Each scheme remembers its own layout, so switching scheme restores that scheme's
                // last layout.
                _layoutIndex = MutilPeriodLayoutConfig.GetPageSelectIndex(PageName, _selectIndex);
                MutilPeriodLayoutConfig.SaveSelectOption(PageName, _selectIndex);
                _isReset = false;
                // A hidden control does not load now; the next time the grid becomes visible,
                // Gird_IsVisibleChanged runs Load with the new indices.
                if (IsVisible)
                {
                    Load();
                }
            }
        }

        /// <summary>
        /// Leaves the popup open when the pointer has moved from the item onto the popup; the
        /// popup's own MouseLeave closes it later.
        /// </summary>
        private void Item_MouseLeave(object sender, MouseEventArgs e)
        {
            int index = (int)(sender as MenuItem).Tag;
            if (popups[index - 1] != null && !popups[index - 1].IsMouseOver)
            {
                popups[index - 1].IsOpen = false;
            }
        }

        /// <summary>
        /// Creates the layout selector and its popup for the hovered scheme on first hover,
        /// starting from that scheme's stored layout, and opens the popup on every hover.
        /// </summary>
        private void Item_MouseEnter(object sender, MouseEventArgs e)
        {
            int index = (int)(sender as MenuItem).Tag;

            if (layouts[index - 1] == null)
            {
                layouts[index - 1] = new MultiPeriodLayoutSelector(MutilPeriodLayoutConfig.GetPageSelectIndex(PageName, index), true);
                // Handles a layout being picked in the popup for scheme index. The index and
                // sender captured here are those of the hover that created the popup.
                layouts[index - 1].Layoutchanged += (o, e2) =>
                {
                    // The same scheme and layout already on screen need nothing more, so saving
                    // and reloading are skipped.
                    if (_selectIndex == index && _layoutIndex == layouts[index - 1].CurSelectIndex && IsVisible)
                    {
                        return;
                    }

                    // Save runs while the old indices are still set, so the old layout's periods
                    // go to the old section before the switch.
                    Save();

                    _selectIndex = index;
                    _layoutIndex = layouts[index - 1].CurSelectIndex;
                    _isReset = false;

                    // The layout's display text is looked up by its TipKey and sent with the
                    // scheme number in the SendActionNew call.
                    var layoutText = Theme.Strings[MutilPeriodLayoutConfig.GetLayoutByIndex(_layoutIndex).TipKey];
                    WeldalioBratenor.Current.SendActionNew(28911, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "多周期图", $"多周期方案{index}.{layoutText}");

                    if (IsVisible)
                    {
                        Load();
                    }

                    // Checking the menu item raises Item_Checked. Because _selectIndex already
                    // equals index, that handler only clears the other scheme items and does not
                    // reload again.
                    TabItem.IsChecked = true;
                    (sender as MenuItem).IsChecked = true;

                    // Closes both the popup and the menu once a layout has been applied.
                    popups[index - 1].IsOpen = false;
                    MultiMenu.IsOpen = false;
                };

                popups[index - 1] = new Popup()
                {
                    Child = layouts[index - 1],
                };
                popups[index - 1].PlacementTarget = sender as MenuItem;
                popups[index - 1].Placement = PlacementMode.Custom;
                popups[index - 1].MouseLeave += (b, c) =>
                {
                    popups[index - 1].IsOpen = false;
                };
                // WPF tries the placements in order: first to the right of the item, overlapping
                // it by 2 units, then to its left, also overlapping by 2 units, when the right
                // side has no room.
                popups[index - 1].CustomPopupPlacementCallback = (size, targetSize, offset) =>
                {
                    var rightPlacement = new CustomPopupPlacement(new Point(targetSize.Width - 2, 0), PopupPrimaryAxis.Horizontal);
                    var leftPlacement = new CustomPopupPlacement(new Point(-size.Width + 2, 0), PopupPrimaryAxis.Horizontal);

                    return new CustomPopupPlacement[] { rightPlacement, leftPlacement };
                };
            }
            // With StaysOpen set, clicks elsewhere do not close the popup; only the MouseLeave
            // handlers or a layout choice close it.
            popups[index - 1].StaysOpen = true;
            popups[index - 1].IsOpen = true;
        }

        /// <summary>
        /// Setting IsChecked raises Item_Checked when the item was not already checked, and that
        /// handler switches the scheme.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).IsChecked = true;
            TabItem.IsChecked = true;
        }


        /// <summary>
        /// Hiding the grid saves the widgets and both indices, then adds the four MutilPeriod ini
        /// paths to the manager's uploadfiles. Showing it runs Load, which reapplies the layout
        /// only when _isReset has been cleared.
        /// </summary>
        private void Gird_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && !(bool)e.NewValue)
            {
                Save();
                MutilPeriodLayoutConfig.SavePageSelectIndex(PageName, _selectIndex, _layoutIndex);
                MutilPeriodLayoutConfig.SaveSelectOption(PageName, _selectIndex);

                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod.ini";
                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod1.ini";
                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod2.ini";
                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod3.ini";
            }
            else
            {
                Load();
            }
        }

        /// <summary>
        /// Writes the shown widgets' settings to
        /// users\&lt;account&gt;\index_setting\MutilPeriod{scheme}.ini under the section
        /// "{PageName}_SubLayout{layout}". Example: scheme 2, layout 5 and PageName "P" write
        /// section "P_SubLayout5" in MutilPeriod2.ini. Any exception is reported to
        /// StatisticApmCenter and then dropped.
        /// </summary>
        public void Save()
        {
            if (_layoutIndex == -1 || _selectIndex == -1)
            {
                return;
            }
            try
            {
                string configPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + NewProtocol.CurrentToken.Info.Account + "\\index_setting\\";
                // The directory is created if missing so that the profile writes have a folder to
                // write into.
                if (!System.IO.Directory.Exists(configPath))
                {
                    System.IO.Directory.CreateDirectory(configPath);
                }
                configPath += $"MutilPeriod{_selectIndex}.ini";

                string sectionKey = $"{PageName}_SubLayout{_layoutIndex}";
                List<string> tempPeriods = new List<string>();
                for (int i = 0; i < listAllWidget.Count; i++)
                {
                    Widget it = listAllWidget[i];
                    // Stops at the first hidden widget. SetlayoutInfo shows exactly the first
                    // count widgets, so the visible ones form a prefix and the key numbers match
                    // their positions.
                    if (!it.IsVisible)
                        break;
                    tempPeriods.Add((it as IPeriodSettable).module_period.Id().ToString());
                    // The trend list goes through the byte-array overload with GbkEncoding bytes,
                    // while the candle list and Period use the string overload.
                    WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes(sectionKey), WeldalioHelper.GbkEncoding.GetBytes($"TrendSelectIndex{i}"), WeldalioHelper.GbkEncoding.GetBytes(string.Join(",", (it as IIndicatorSettable).MiniTrendIndicator)), configPath);
                    WinApi.WritePrivateProfileString(sectionKey, $"CandleSelectIndex{i}", string.Join(",", (it as IIndicatorSettable).MiniCandleIndicator), configPath);
                }
                // With no visible widget, the existing Period entry is left unchanged instead of
                // being overwritten with an empty value.
                if (tempPeriods.Count > 0)
                {
                    WinApi.WritePrivateProfileString(sectionKey, "Period", string.Join(",", tempPeriods), configPath);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeirodStock",
                    Business = "Save",
                }, ex);
            }
        }

        /// <summary>
        /// Fills any -1 index from config, then builds the layout and then applies periods. The
        /// order matters because SetlayoutInfo creates the widgets that SetIndicatorPeriod
        /// configures. Exceptions are reported to StatisticApmCenter and dropped.
        /// </summary>
        public void Load()
        {
            try
            {
                if (_selectIndex == -1)
                {
                    _selectIndex = MutilPeriodLayoutConfig.GetSelectOption(PageName);
                }
                if (_layoutIndex == -1)
                {
                    _layoutIndex = MutilPeriodLayoutConfig.GetPageSelectIndex(PageName, _selectIndex);
                }

                SetlayoutInfo();
                SetIndicatorPeriod();
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeirodStock",
                    Business = "Load",
                }, ex);
            }
        }

        /// <summary>
        /// 验证周期是否合法，避免拿到了不能用的周期。
        /// </summary>
        /// <param name="periodString">经得到的周期</param>
        /// <returns>一个周期</returns>
        private Period IsValidePeriod(string periodString)
        {
            // Matches the string against each Id() of perod_list; an empty or unknown string gives
            // Periods.day. Example: "" yields day.
            return (from p in perod_list where p.Id().ToString().Equals(periodString) select p).FirstOrDefault() ?? Periods.day;
        }

        /// <summary>
        /// 设定布局
        /// </summary>
        private void SetlayoutInfo()
        {
            if (_isReset)
            {
                return;
            }
            _isReset = true;
            var layout = MutilPeriodLayoutConfig.GetLayoutByIndex(_layoutIndex);
            // count sets how many widgets CreateWidget guarantees and, apart from BigSmall, how
            // many are shown at the end.
            int count = MutilPeriodLayoutConfig.GetDefaultChartCount(_layoutIndex);
            CreateWidget(count);

            gird.ColumnDefinitions.Clear();
            gird.RowDefinitions.Clear();
            switch (layout.LayoutType)
            {
                // Plain Row by Col grid with equal star sizes. Widget i*Col+j goes to row i and
                // column j; for example, with Col 3 and Row 2, widget 4 sits at row 1, column 1.
                // This needs at least Row*Col widgets.
                case LayoutType.Fixed:
                    //构造足够多的行和列。
                    gird.set_grid_column_row(layout.Col, layout.Row);
                    //填充每一行和每一列的宽度
                    for (int i = 0; i < layout.Row; i++)
                    {
                        gird.RowDefinitions[i].Height = new GridLength(50, GridUnitType.Star);
                        for (int j = 0; j < layout.Col; j++)
                        {
                            gird.ColumnDefinitions[j].Width = new GridLength(50, GridUnitType.Star);

                            int index = i * layout.Col + j;
                            Grid.SetRow(listAllWidget[index].Parent as Border, i);
                            Grid.SetColumn(listAllWidget[index].Parent as Border, j);
                            Grid.SetRowSpan(listAllWidget[index].Parent as Border, 1);
                            Grid.SetColumnSpan(listAllWidget[index].Parent as Border, 1);
                        }
                    }
                    break;
                // Two columns: the left holds layout.Row charts and the right holds layout.Col
                // charts. The grid gets LCM(Row, Col) rows so that both sides divide it evenly.
                case LayoutType.ColFixed:
                    //最小公倍数
                    var gridRowCount = CommonHelpers.GetLeastCommonMultiple(layout.Row, layout.Col);
                    gird.set_grid_column_row(2, gridRowCount);
                    gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                    gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
                    for (int i = 0; i < gridRowCount; i++)
                    {
                        gird.RowDefinitions[i].Height = new GridLength(50, GridUnitType.Star);
                    }

                    // Widgets are handed out alternately, left then right. Example: Row 2, Col 3
                    // gives 6 rows, left span 3 and right span 2. Widget 0 goes left at row 0,
                    // widget 1 right at row 0, widget 2 left at row 3, widget 3 right at row 2 and
                    // widget 4 right at row 4.
                    int colFixedIndex = 0;
                    int leftRowSpan = gridRowCount / layout.Row;
                    int rightRowSpan = gridRowCount / layout.Col;
                    // The loop runs to the larger of Row and Col; each side stops taking widgets
                    // once it has its own count.
                    for (int i = 0; i < layout.Row || i < layout.Col; i++)
                    {
                        if (i < layout.Row)
                        {
                            Grid.SetRow(listAllWidget[colFixedIndex].Parent as Border, i * leftRowSpan);
                            Grid.SetColumn(listAllWidget[colFixedIndex].Parent as Border, 0);
                            Grid.SetRowSpan(listAllWidget[colFixedIndex].Parent as Border, leftRowSpan);
                            Grid.SetColumnSpan(listAllWidget[colFixedIndex].Parent as Border, 1);
                            colFixedIndex++;
                        }
                        if (i < layout.Col)
                        {
                            Grid.SetRow(listAllWidget[colFixedIndex].Parent as Border, i * rightRowSpan);
                            Grid.SetColumn(listAllWidget[colFixedIndex].Parent as Border, 1);
                            Grid.SetRowSpan(listAllWidget[colFixedIndex].Parent as Border, rightRowSpan);
                            Grid.SetColumnSpan(listAllWidget[colFixedIndex].Parent as Border, 1);
                            colFixedIndex++;
                        }
                    }
                    break;
                // Two rows: the top holds layout.Row charts and the bottom holds layout.Col
                // charts, over LCM(Row, Col) columns. Unlike ColFixed, all top widgets are placed
                // first and then the bottom ones.
                case LayoutType.RowFixed:
                    //最小公倍数
                    var gridColumnCount = CommonHelpers.GetLeastCommonMultiple(layout.Row, layout.Col);
                    gird.set_grid_column_row(gridColumnCount, 2);
                    gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                    gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                    for (int i = 0; i < gridColumnCount; i++)
                    {
                        gird.ColumnDefinitions[i].Width = new GridLength(50, GridUnitType.Star);
                    }
                    int rowFixedIndex = 0;
                    // Example: Row 2, Col 3 gives 6 columns. Widgets 0 and 1 span 3 columns from
                    // columns 0 and 3, and widgets 2, 3 and 4 span 2 columns from columns 0, 2 and
                    // 4.
                    var topColumnSpan = gridColumnCount / layout.Row;
                   

                    for (int i = 0; i < layout.Row; i++)
                    {
                        Grid.SetRow(listAllWidget[rowFixedIndex].Parent as Border, 0);
                        Grid.SetColumn(listAllWidget[rowFixedIndex].Parent as Border, i * topColumnSpan);
                        Grid.SetColumnSpan(listAllWidget[rowFixedIndex].Parent as Border, topColumnSpan);
                        Grid.SetRowSpan(listAllWidget[rowFixedIndex].Parent as Border, 1);
                        rowFixedIndex++;
                    }
                    var bottomColumnSpan = gridColumnCount / layout.Col;
                    for (int i = 0; i < layout.Col; i++)
                    {
                        Grid.SetRow(listAllWidget[rowFixedIndex].Parent as Border, 1);
                        Grid.SetColumn(listAllWidget[rowFixedIndex].Parent as Border, i * bottomColumnSpan);
                        Grid.SetColumnSpan(listAllWidget[rowFixedIndex].Parent as Border, bottomColumnSpan);
                        Grid.SetRowSpan(listAllWidget[rowFixedIndex].Parent as Border, 1);
                        rowFixedIndex++;
                    }
                    break;
                // Fixed 3 by 3 grid: widget 0 spans the top-left 2 by 2 block, widgets 1 and 2
                // fill the right column of rows 0 and 1, and widgets 3 to 5 fill the bottom row.
                // Six widgets are indexed, and count is replaced by Col+Row only for the
                // visibility loop below.
                case LayoutType.BigSmall:
                    count = layout.Col + layout.Row;
                    gird.set_grid_column_row(3, 3);
                    gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                    gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
                    gird.ColumnDefinitions[2].Width = new GridLength(50, GridUnitType.Star);
                    gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                    gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                    gird.RowDefinitions[2].Height = new GridLength(50, GridUnitType.Star);
                    int bigSmallIndex = 0;

                    Grid.SetRow(listAllWidget[bigSmallIndex].Parent as Border, 0);
                    Grid.SetColumn(listAllWidget[bigSmallIndex].Parent as Border, 0);
                    Grid.SetColumnSpan(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetRowSpan(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    bigSmallIndex++;

                    Grid.SetRow(listAllWidget[bigSmallIndex].Parent as Border, 0);
                    Grid.SetColumn(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetColumnSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetRowSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    bigSmallIndex++;

                    Grid.SetRow(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetColumn(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetColumnSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetRowSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    bigSmallIndex++;

                    Grid.SetRow(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetColumn(listAllWidget[bigSmallIndex].Parent as Border, 0);
                    Grid.SetColumnSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetRowSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    bigSmallIndex++;

                    Grid.SetRow(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetColumn(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetColumnSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetRowSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    bigSmallIndex++;

                    Grid.SetRow(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetColumn(listAllWidget[bigSmallIndex].Parent as Border, 2);
                    Grid.SetColumnSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);
                    Grid.SetRowSpan(listAllWidget[bigSmallIndex].Parent as Border, 1);

                    break;
                // Any other layout type only gets 2 by 2 definitions; no widget is given a cell
                // here.
                default:
                    gird.set_grid_column_row(2, 2);
                    break;
            }
            // Widgets past count are collapsed, not removed, so they keep their settings if a
            // later layout shows them again.
            for (int i = 0; i < listAllWidget.Count; i++)
            {
                if (i >= count)
                {
                    (listAllWidget[i].Parent as Border).Visibility = Visibility.Collapsed;
                }
                else
                {
                    (listAllWidget[i].Parent as Border).Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Acts on the first widget's security, falling back to Helpers._Security when the list is
        /// empty or that widget does not implement ISecuritySettable.
        /// </summary>
        public void ShortCutNotify(QuamevikShortCutType shortCut, object paramter = null)
        {
            Weldalio.Core.Security sec = Helpers._Security;
            var securitySettable = listAllWidget.FirstOrDefault() as ISecuritySettable;
            if (securitySettable != null)
                sec = securitySettable.Security;
            switch (shortCut)
            {
                case QuamevikShortCutType.RemoveSelfStock:
                    NewProtocol.SelfStock.Remove(sec);
                    break;
                case QuamevikShortCutType.AddSelfStock:
                    NewProtocol.SelfStock.Add(sec, true);
                    break;
                // Needs the KeyEventArgs in paramter and a widget under the pointer. The crosshair
                // is hidden on every widget only when the hovered one shows it, and only then is
                // the key marked handled.
                case QuamevikShortCutType.SwitchShowCorssCurse:
                    if (paramter == null)
                        return;
                    var currentUnflodMinChartGroup = listAllWidget.FirstOrDefault(it => it.IsMouseOver);
                    if (currentUnflodMinChartGroup == null)
                        return;
                    if ((currentUnflodMinChartGroup.Child as IChartGroupGetable).CurrentChartGroup.menu_is_show_cross_line)
                    {
                        listAllWidget.ForEach(wid => (wid.Child as IChartGroupGetable).CurrentChartGroup.menu_is_show_cross_line = false);
                        (paramter as System.Windows.Input.KeyEventArgs).Handled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilt on every read: the sorted show-periods with Periods.trend put first, so a stored
        /// trend id is also accepted by IsValidePeriod.
        /// </summary>
        private List<Core.Period> perod_list
        {
            get
            {
                var priod_list = Helpers.sort_list_period(Helpers.GetShowPeriods(true));
                priod_list.Insert(0, Periods.trend);
                return priod_list;
            }
        }


        /// <summary>
        /// Prefix for ini section names and key for MutilPeriodLayoutConfig, so it must be set
        /// before the menu is first opened and before Load runs.
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// 菜单联动项被点击后记录对应的选项值，并切换图状态
        /// </summary>
        private MenuItemWithLabel CreateLinkItem(string bindingKey, string headerKey, string tipsKey, string bratenorStr)
        {
            MenuItemWithLabel item = new MenuItemWithLabel()
            {
                Tag = bratenorStr
            };
            item.SetBinding(MenuItem.IsCheckedProperty, new Binding(bindingKey) { Source = MutilPeriodLinkConfig.Instance });
            item.Click += LinkItemClick;

            var headerStackPanel = new DockPanel() { LastChildFill = false };
            var textBlock = new TextBlock();
            textBlock.SetTextKey(headerKey);

            headerStackPanel.Children.Add(textBlock);
            var iconBorder = new Border() { CornerRadius = new System.Windows.CornerRadius(5), Margin = new Thickness(0, 0, 5, 0) };
            var icon = new WeldalioIcon("DrawingGroup.EmptyAsk") { Width = 16, Height = 16, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            var tips = new TextBlock() { Width = 244, TextWrapping = TextWrapping.Wrap }.set_ui_text(tipsKey);
            icon.ToolTip = tips;
            iconBorder.Child = icon;
            headerStackPanel.AddChild(iconBorder, Dock.Right);
            item.Header = headerStackPanel;

            Grid.SetColumnSpan(headerStackPanel, 2);

            MultiMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Flips the check state itself and then reports the new state through SendActionNew.
        /// </summary>
        private void LinkItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                item.IsChecked = !item.IsChecked;
                // When the crosshair link is turned off, each visible chart not under the pointer
                // gets MoveToDate with default dates, day period and NaN price, so crosshairs left
                // by the link are reset.
                if (sender == _reticleLinkItem && !_reticleLinkItem.IsChecked)
                {
                    //如果关闭十字线联动，需要重置其他联动图的十字线
                    foreach (var chart_group in listAllWidget)
                    {
                        if (!chart_group.IsMouseOver && chart_group.IsVisible)
                        {
                            (chart_group as IChartGroupForMultiChart).MoveToDate(default(DateTime), default(DateTime), Periods.day, true, double.NaN);
                        }
                    }
                }

                WeldalioBratenor.Current.SendActionNew(28893, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "多周期图", item.Tag?.ToString(), item.IsChecked ? "开启" : "关闭");                
            }
        }

        /// <summary>
        /// 创建筐体
        /// </summary>
        /// <param name="count">筐体数量</param>
        private void CreateWidget(int count)
        {
            if (listAllWidget.Count >= count)
            {
                return;
            }
            for (int i = listAllWidget.Count; i < count; i++)
            {
                var chart_group = Helpers.MakeChartNumber01(ChartGroupBarTypes.HorizontalWithLeftPriceAxis);
                chart_group.MouseDown += Chart_group_MouseDown;
                Security sec = default;
                if (!ModuleHost.Product.MainWidget.TryGetQuotationPageSecurity(out sec))
                {
                    sec = Helpers._Security;
                }
                (chart_group as ISecuritySettable).Security = sec;
                listAllWidget.Add(chart_group);
                (chart_group as IChartGroupForMultiChart).RegistryFuncCallBack((date, priceValue) =>
                {
                    if (!MutilPeriodLinkConfig.Instance.ReticleLink)
                    {
                        return;
                    }
                    if (!listAllWidget.Any(it => (it.Child as IChartGroupGetable).CurrentChartGroup.menu_is_show_cross_line))
                    {
                        return;
                    }
                    var chartGroup = chart_group as IChartGroupForMultiChart;
                    var preDate = chartGroup.GetPreCrossDatetime(date);
                    var period = (chartGroup as IPeriodSettable).module_period;

                    foreach (var chart_group in listAllWidget)
                    {
                        if (!chart_group.IsMouseOver && chart_group.IsVisible)
                        {
                            (chart_group as IChartGroupForMultiChart).MoveToDate(date, preDate, period, true, priceValue);
                        }
                    }
                });
                (chart_group as IChartGroupForMultiChart).RegistryIndicatorCallBack((period, indicators, source) =>
                        {
                            if (!MutilPeriodLinkConfig.Instance.IndicatorLink)
                            {
                                return;
                            }
                            foreach (var chart_group in listAllWidget)
                            {
                                if (chart_group.IsVisible)
                                {
                                    (chart_group as IIndicatorSettable).IndicatorChange(period, indicators, source);
                                }
                            }
                        });
                (chart_group as IChartDateLink).RegisterDateLinkage((dateLinkEventArgs) =>
                {
                    if (!MutilPeriodLinkConfig.Instance.DatePointLink && dateLinkEventArgs.DateLinkType == DateLinkType.TimeNode ||
                     !MutilPeriodLinkConfig.Instance.DateRangeLink && dateLinkEventArgs.DateLinkType == DateLinkType.TimeRange)
                    {
                        return;
                    }

                    var chartGroup = chart_group as IChartGroupForMultiChart;
                    // Only a range needs the date before BeginDate, read from the source chart's
                    // cache; a time point uses the default date.
                    var preDate = dateLinkEventArgs.DateLinkType != DateLinkType.TimeRange
                    ? default(DateTime)
                    : chartGroup.GetPreDatetimeInCache(dateLinkEventArgs.BeginDate);
                    foreach (var chart_group in listAllWidget)
                    {
                        // Targets are the visible charts not under the pointer; charts that do not
                        // implement IChangeTrendCanldeSettable are skipped by the null-conditional
                        // calls.
                        if (chart_group.IsVisible && !chart_group.IsMouseOver)
                        {
                            if (dateLinkEventArgs.DateLinkType == DateLinkType.TimeRange)
                            {
                                (chart_group as IChangeTrendCanldeSettable)?.SetDateRange(preDate, dateLinkEventArgs.Period, dateLinkEventArgs.BeginDate, dateLinkEventArgs.EndDate);
                            }
                            else
                            {
                                (chart_group as IChangeTrendCanldeSettable)?.SetIntermediateTime(dateLinkEventArgs.Period, dateLinkEventArgs.BeginDate);
                            }
                        }
                    }
                });
                // Only the first widget ever created starts highlighted with L4; later ones start
                // with L2 until Chart_group_MouseDown changes them.
                var border = new Border() { BorderThickness = new Thickness(1), Margin = new Thickness(2), Child = chart_group }
                .SetBorderBrushKey(i == 0 ? BrushKeys.L4 : BrushKeys.L2);
                gird.Children.Add(border);
            }
        }

        /// <summary>
        ///  根据“配置文件”设计图应用的指标和周期。
        /// </summary>
        private void SetIndicatorPeriod()
        {
            try
            {
                var configPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + NewProtocol.CurrentToken.Info.Account + "\\index_setting\\";
                if (!System.IO.Directory.Exists(configPath))
                {
                    System.IO.Directory.CreateDirectory(configPath);
                }
                configPath += $"MutilPeriod{_selectIndex}.ini";
                if (!System.IO.File.Exists(configPath))
                {
                    // Creates an empty file when none exists, so ParseIniFile always has a file
                    // and every lookup falls back to its default.
                    using (System.IO.File.Create(configPath)) { }
                }
                var count = MutilPeriodLayoutConfig.GetDefaultChartCount(_layoutIndex);

                IniDictionary fileDicDefaultWs_userdef_option = WeldalioHelper.ParseIniFile(configPath);

                // The Period entry is the comma list that Save writes for this page and layout.
                var ns = ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, $"{PageName}_SubLayout{_layoutIndex}", "Period", "").Split(',');
                // Fewer than two entries, including a missing key, which splits to one empty
                // string, means this section cannot be used. The code then takes the layout's
                // default periods, or the MutilPeriod_N sections when CanUseOldConfig allows it
                // and MutilPeriod_0 has a CandlePeriod.
                if (ns.Length < 2)
                {
                    if (!MutilPeriodLayoutConfig.CanUseOldConfig(PageName, _layoutIndex) || string.IsNullOrEmpty(ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, $"MutilPeriod_0", "CandlePeriod", "")))
                    {                        
                        ns = MutilPeriodLayoutConfig.GetDefaultPeriodByIndex(_layoutIndex).Split(',');
                    }
                    else
                    {
                        var util = MutilPeriodLayoutConfig.GetLayoutByIndex(_layoutIndex);
                        var rows = util.Col;
                        for (int i = 0; i < listAllWidget.Count && i < count; i++)
                        {
                            var chart_group = listAllWidget[i];
                            // Maps widget i to section i when i is below util.Col, otherwise to
                            // i+3-Col. Example: with Col 2, widgets 0 and 1 read sections 0 and 1,
                            // and widgets 2 and 3 read sections 3 and 4.
                            var tempSection = "MutilPeriod_" + (i >= rows ? i + 3 - rows : i).ToString();
                            var periodStr = ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, tempSection, "CandlePeriod", "");
                            var period = IsValidePeriod(periodStr);
                            (chart_group as IIndicatorSettable).MiniTrendIndicator = ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, tempSection, "TrendSelectIndex", string.Join(",", Weldalio.Common.ChartGroupFactory.GetIntance().MiniTrendIndicator)).Split(',').Distinct().ToList();
                            (chart_group as IIndicatorSettable).MiniCandleIndicator = ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, tempSection, "CandleSelectIndex", string.Join(",", Weldalio.Common.ChartGroupFactory.GetIntance().MiniCandleIndicator)).Split(',').Distinct().ToList();
                            (chart_group as IPeriodSettable).IsPeriodInit = true;
                            (chart_group as IPeriodSettable).module_period = period;
                            (chart_group as IPeriodSettable).IsPeriodInit = false;
                        }
                        // The MutilPeriod_N sections have already set every widget, so the
                        // per-index loop below is skipped.
                        return;
                    }

                }

                // Widgets beyond the period list get Periods.day. Indicator lists fall back to the
                // ChartGroupFactory defaults and are de-duplicated after splitting. module_period
                // is set between IsPeriodInit true and false.
                for (int i = 0; i < listAllWidget.Count && i < count; i++)
                {
                    var chart_group = listAllWidget[i];
                    // Each stored entry passes through IsValidePeriod, so an unknown id becomes
                    // day.
                    var period = i >= ns.Length ? Periods.day : IsValidePeriod(ns[i]);
                    (chart_group as IIndicatorSettable).MiniTrendIndicator = ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, $"{PageName}_SubLayout{_layoutIndex}", $"TrendSelectIndex{i}", string.Join(",", Weldalio.Common.ChartGroupFactory.GetIntance().MiniTrendIndicator)).Split(',').Distinct().ToList();
                    (chart_group as IIndicatorSettable).MiniCandleIndicator = ini_file.GetPrivateProfileString(fileDicDefaultWs_userdef_option, $"{PageName}_SubLayout{_layoutIndex}", $"CandleSelectIndex{i}", string.Join(",", Weldalio.Common.ChartGroupFactory.GetIntance().MiniCandleIndicator)).Split(',').Distinct().ToList();

                    (chart_group as IPeriodSettable).IsPeriodInit = true;
                    (chart_group as IPeriodSettable).module_period = period;
                    (chart_group as IPeriodSettable).IsPeriodInit = false;
                }

            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeirodStock",
                    Business = "SetIndicatorPeriod",
                }, ex);
            }

        }
    }
}
