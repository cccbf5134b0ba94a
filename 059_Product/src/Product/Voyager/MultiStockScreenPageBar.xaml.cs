/*
 * Builds the title bar shown above the multi-stock grid, holding a return button, block name
 * label, layout popup button, period combo, right-module check box and indicator combo. User
 * actions become events: MultiStockPeriodChanged for periods and indicators, and layoutchanged for
 * grid sizes. The owning page handles these events, then calls back into set_period and the public
 * count fields. The period combo is rebuilt from the SDK's period list whenever that list has
 * changed, checked on each show and each set_period call. The previous selection is kept wherever
 * it still exists.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Product.Voyager
{
    class MultiStockScreenPageBar: UserControl
    {
        /// <summary>
        /// Title text; set_name fills it with the fixed prefix followed by the block name.
        /// </summary>
        ShowTipTextBlock label = new ShowTipTextBlock{Width = 140,VerticalAlignment = VerticalAlignment.Center,Padding = new Thickness(6,0,6,0)};
        public CheckBox m_check_box = new CheckBox { Focusable = false, Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(12, 0, 0, 0) };
        private WeldalioIcon image_btn_tip = new WeldalioIcon("DrawingGroup.MuiltiStock");
        /// <summary>
        /// Current grid size, written by the owning page and read when the layout popup opens, so
        /// the popup starts on the size in use.
        /// </summary>
        public int row_count = 2;
        public int col_count = 2;
        /// <summary>
        /// With StaysOpen false, the popup closes on a click outside it.
        /// </summary>
        Popup popup = new Popup() { StaysOpen = false };
        public Button layoutChanged = new Button() { Margin = new Thickness(10, 0, 10, 1) };
        private readonly string head_name = "多股同列"+" | ";
        WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");
        /// <summary>
        /// A Label rather than a Button; its MouseDown calls return_security.
        /// </summary>
        public Label RetrurnButton = new Label() { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center,              
            BorderThickness = new Thickness(0,0,0,0),Padding = new Thickness(5,0,5,0) };
        public ComboBox candle_combo = new ComboBox() {Focusable = false,BorderThickness = new Thickness(1),Margin = new Thickness(0,0,0,1),VerticalContentAlignment = VerticalAlignment.Center };
        public MultiStockScreenPageBar()
        {
            this.SetFontSizeKey("FontSize.Smaller");
            var border = new Border();
            border.BorderThickness = new System.Windows.Thickness(0, 0, 0, 1);

            border.SetBorderBrushKey("Brush.Border");
            var title_panel = new DockPanel();
            // With LastChildFill off, every child keeps its own width and stacks left to right
            // instead of the last one stretching.
            title_panel.LastChildFill = false;
            border.Child = title_panel;
            title_panel.SetBackgroundKey("Brush.ChartTitleBackground");

            RetrurnButton.Content = QuitImage;
            QuitImage.Width = 14;

            title_panel.Children.Add(RetrurnButton);


            var titleBorder = new Border();
            titleBorder.Child = label;
            titleBorder.SetBackgroundKey("Brush.Bar");
            title_panel.Children.Add(titleBorder);
            label.SetForegroundKey("Brush.Plain");
            layoutChanged.SetBackgroundKey("Brush.ChartTitleBackground");
            RetrurnButton.SetBackgroundKey("Brush.ChartTitleBackground");
            title_panel.Children.Add(layoutChanged);

            // Each time the bar is shown, the period combo is checked against the SDK's current
            // period list.
            this.IsVisibleChanged += (sender, e) => 
            {
                if ((bool)e.NewValue)
                {
                    check_need_reset_combox();
                }
            };

            layoutChanged.Click += (sender, e) => 
            {
                // The selector and popup are built on the first click and reused; later clicks
                // only reseed the selector with the current row and column counts.
                if (layout == null)
                {
                    layout = new layoutSelector(true,4);
                    layout.layoutchanged += (o, e2) =>
                    {
                        // Raised with the layout button as sender and the selector's chosen size,
                        // after which the popup closes.
                        layoutchanged?.Invoke(sender, new MutiStockCountChangeArgs { col = layout.layout.col, row = layout.layout.row });
                        popup.IsOpen = false;
                    };
                    popup.Child = layout;
                    // This block runs only on the first click, so the offset ends at 2.
                    popup.VerticalOffset += 2;
                    popup.PlacementTarget = layoutChanged;
                    popup.Placement = PlacementMode.Bottom;

                }
                layout.layout = new layoutInfo(row_count, col_count);
                popup.IsOpen = true;
            };
            // Fills the period combo before the indicator combo is built by MakeCombox.
            init_Combox();
            candle_combo.Margin = new Thickness(2);
            candle_combo.SetBorderBrushKey("Brush.Border");
            title_panel.Children.Add(candle_combo);

            RetrurnButton.MouseDown += return_security;
            DockPanel ss = new DockPanel();
            image_btn_tip.Width = 12;
            image_btn_tip.Margin = new Thickness(2, 0, 5, 0);
            ss.Children.Add(new Label() { Content = "图例", Padding = new Thickness(3, 0, 3, 0) });
            ss.Children.Add(image_btn_tip);
            layoutChanged.Content = ss;
            layoutChanged.BorderThickness = new Thickness(1);
            layoutChanged.Margin = new Thickness(6, 2, 6, 2);
            title_panel.Children.Add(make_check_box("显示盘口"));
            IndexSetCombox = MakeCombox();
            // Hidden until set_period receives a non-trend period; it keeps its selection while
            // hidden.
            IndexSetCombox.Visibility = Visibility.Collapsed;
            title_panel.Children.Add(IndexSetCombox);
            Content = border;
        }
        public void set_name(string name)
        {
            label.Text = head_name + name;
        }
        /// <summary>
        /// Rebuilds the period combo when the SDK list differs from the one it was built from,
        /// either in count or at any position. It then reselects the period shown before the
        /// rebuild. For example, a list growing from 5 to 6 entries clears and refills the combo,
        /// which resets the selection to index 0. select_period then restores the earlier period if
        /// it is still listed.
        /// </summary>
        private void check_need_reset_combox()
        {
            var B = Weldalio.Sdk.Helpers.GetAllPeiods(true);
            // Read before any rebuild, because init_Combox resets the selection.
            var prev_period = (candle_combo.SelectedItem as ComboBoxItem)?.Tag;
            if(All_perod_list != null)
            {
                if (B.Count != All_perod_list.Count)
                {
                    candle_combo.Items.Clear();
                    init_Combox();
                }
                else
                {
                    int i = 0;
                    foreach(Period temp in All_perod_list)
                    {
                        if(temp != B[i])
                        {
                            candle_combo.Items.Clear();
                            init_Combox();
                            break;
                        }
                        i++;
                    }
                }
            }
            if (prev_period != null)
            {
                select_period((Period)prev_period);
            }
            
            
        }
        /// <summary>
        /// Appends items without clearing, so callers other than the constructor clear Items first.
        /// The list is sorted, and trend is inserted at the front when the SDK omits it, so a trend
        /// entry is always present.
        /// </summary>
        public void init_Combox()
        {
            All_perod_list = Weldalio.Sdk.Helpers.GetAllPeiods(true);
            var all_peried = Weldalio.Sdk.Helpers.sort_list_period(All_perod_list);
            //trend至少要保证能显示出来
            if (all_peried.IndexOf(Periods.trend) < 0)
            {
                all_peried.Insert(0, Periods.trend);
            }
            foreach (var p in all_peried)
            {
                // Trend is shown as 分时 and raises a trend event; other periods use their ToString
                // text with the Period as Tag. PreviewMouseDown fires on each click of an item,
                // including one already selected.
                if(p == Periods.trend)
                {
                    var fs_comboBoxItem = new ComboBoxItem() { Tag = p, Content = "分时", Focusable = false, IsTabStop = false };
                    fs_comboBoxItem.PreviewMouseDown += change_to_trend;
                    candle_combo.Items.Add(fs_comboBoxItem);
                }
                else
                {
                    var fs_comboBoxItem = new ComboBoxItem() { Tag = p, Content = p.ToString(), Focusable = false, IsTabStop = false };
                    fs_comboBoxItem.PreviewMouseDown += change_period;
                    candle_combo.Items.Add(fs_comboBoxItem);
                }
            }
            // This selection raises no MultiStockPeriodChanged, since that event comes only from
            // the item mouse handlers and the indicator combo.
            candle_combo.SelectedIndex = 0;
        }
        public void change_to_trend(Object o, MouseButtonEventArgs e)
        {
            MultiStockPeriodChanged?.Invoke(this, new MutiStockPeriodChangeArgs { period = Weldalio.Sdk.Periods.trend });
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.其他, BratenorUserInput.修改参数, BratenorBurying.非埋点, new string[] { "分时", "多股同列" });

        }
        /// <summary>
        /// o is the clicked ComboBoxItem; its Tag holds the Period set in init_Combox.
        /// </summary>
        public void change_period(Object o, MouseButtonEventArgs e)
        {
            var temp = (Period)(o as ComboBoxItem).Tag;
            MultiStockPeriodChanged?.Invoke(this, new MutiStockPeriodChangeArgs { period = temp});
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.其他, BratenorUserInput.修改参数, BratenorBurying.非埋点, new string[] { temp.name, "多股同列" });
            
        }
        public event Weldalio.Sdk.ModuleModel.PageChangedEventHandler MultiStockPeriodChanged;
        /// <summary>
        /// The indicator combo is shown for every period except trend. If the period is missing
        /// from the combo after the rebuild check, the current selection stays.
        /// </summary>
        public void set_period(Period period)
        {
            check_need_reset_combox();
            if(period == Periods.trend)
            {
                IndexSetCombox.Visibility = Visibility.Collapsed;
            }
            else
            {
                IndexSetCombox.Visibility = Visibility.Visible;
            }
            select_period(period);
        }
        private void select_period(Period period)
        {
            foreach (ComboBoxItem item in candle_combo.Items)
            {
                if((Period)item.Tag == period)
                {
                    candle_combo.SelectedItem = item;
                    break;
                }
            }
        }
        /// <summary>
        /// Configures and returns the shared m_check_box field, which the page subscribes to
        /// directly.
        /// </summary>
        private CheckBox make_check_box(string text)
        {
            m_check_box.SetBackgroundKey("Brush.Window");
            m_check_box.Content = text;
            m_check_box.Height = 20;
            return m_check_box;
        }
        public layoutSelector layout;
        public event EventHandler layoutchanged;
        private List<Period> All_perod_list;
        public WeldalioComboBox IndexSetCombox;
        /// <summary>
        /// The Content string is the indicator name: the page matches it against the chart's main
        /// indicator name, and SelectionChanged sends it as cur_show_pack_name.
        /// </summary>
        private void AddComboxItemTop(ComboBox IndexSetCombox, string str)
        {
            var aboxItem = new ComboBoxItem() { Content = str, FontSize = Theme.SmallestFontSize,VerticalContentAlignment = VerticalAlignment.Center };
            aboxItem.SetForegroundKey("TabItem.Static.Foreground");
            IndexSetCombox.Items.Add(aboxItem);
            if (str == "指标")
            {
                aboxItem.Visibility = Visibility.Collapsed;
            }
        }
        private WeldalioComboBox MakeCombox()
        {
            // Also assigns the field, so the constructor's assignment of the return value stores
            // the same instance.
            IndexSetCombox = new WeldalioComboBox() { Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            IndexSetCombox.SetFontSizeKey("FontSize.Smallest");
            IndexSetCombox.SetForegroundKey("Brush.SecurityName");
            AddComboxItemTop(IndexSetCombox, "MA");
            AddComboxItemTop(IndexSetCombox, "BOLL");
            AddComboxItemTop(IndexSetCombox, "牛熊线");
            AddComboxItemTop(IndexSetCombox, "神奇九转");
            AddComboxItemTop(IndexSetCombox, "多空线");
            AddComboxItemTop(IndexSetCombox, "EXPMA");
            AddComboxItemTop(IndexSetCombox, "ENE");
            // Any selection change sends MultiStockPeriodChanged with the selected candle period
            // and the chosen indicator name, for example day with EXPMA. A cleared selection is
            // first reset to the first entry.
            IndexSetCombox.SelectionChanged += (sender, e) => 
            {
                if(IndexSetCombox.SelectedItem == null)
                {
                    IndexSetCombox.SelectedIndex = 0;
                }
                // The period comes from the period combo, which init_Combox leaves at index 0 and
                // select_period only moves to another existing item.
                Period period = (Period)(candle_combo.SelectedItem as ComboBoxItem).Tag;
                MultiStockPeriodChanged?.Invoke(this, new MutiStockPeriodChangeArgs { period = period, cur_show_pack_name = (IndexSetCombox.SelectedItem as ComboBoxItem).Content.ToString() });
            };
            // Showing the combo with nothing selected selects MA, which raises the
            // SelectionChanged handler above.
            IndexSetCombox.IsVisibleChanged += (sender, e) => 
            {
                if (IndexSetCombox.IsVisible && IndexSetCombox.SelectedItem == null)
                {
                    IndexSetCombox.SelectedIndex = 0;
                }
            };
            IndexSetCombox.Focusable = false;
            return IndexSetCombox;
        }
        /// <summary>
        /// When no VoyagerMainWidget ancestor is found, the click does nothing and no action is
        /// sent.
        /// </summary>
        private void return_security(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var _par = Helpers.get_nearest_parent_with_type<VoyagerMainWidget>(this);
            if (_par != null)
            {
                _par.CallReturnBack() ;
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.其他, BratenorUserInput.修改参数, BratenorBurying.非埋点, new string[] { "返回单列表", "多股同列" });
            }
        }
    }
} 
