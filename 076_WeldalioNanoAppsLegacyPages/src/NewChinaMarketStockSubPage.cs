/*
 * Builds a quotation sub-page for one security. It has a chart area with a collapsible bottom tab
 * strip on the left, and a resizable right panel holding a header and a tabbed detail widget. The
 * constructor splits a root layouter three times, then LoadItems fills the cells with
 * ChartGridModule, the header, the right widget and BottomContainer. Their builders, MakeChargroup
 * and MakeBottomContainer, are what the CreateChartGridModule and CreateBottomContainer overrides
 * return. Most tabs build their widget on the first press or selection, handing it the security
 * current at that moment. The right column's width is saved through personal_center and restored
 * whenever the panel becomes visible again, and handled_keyboard_event moves the page and its
 * dependent widgets to a newly chosen security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.IO;
using Weldalio.Sdk.Misc;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using Weldalio.Core.DataModel;
using System.Windows.Ink;
using System.Windows.Threading;
using StockWarn = Weldalio.Sdk.StockWarn;

namespace Weldalio.NanoApps.LegacyPages
{
	/// <summary>
	/// Also implements ISubPageHandlers; handled_keyboard_event is the entry point that switches
	/// the shown security from keyboard-elf results.
	/// </summary>
	public class NewChinaMarketStockSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// The getter reads the _security field, while the setter forwards only non-null values to
        /// the base setter, so assigning null leaves the current security in place.
        /// </summary>
        public override Security security
        {
            get
            { return _security; }
            set
            {
                if (value == null) return;
                base.security = value;
            }
        }

        public ISecurityCastable default_castor { get; set; }

        private double DefaultNormalFontSize = Theme.Fonts.Normal;
        private Dictionary<string, FrameworkElement> ModuleDictionary = new Dictionary<string, FrameworkElement>();
        private Label btn_Diy = new Label() { BorderThickness = ThickNessHelper.zero, ToolTip = "自定义盘口", Margin = new Thickness(1, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
        /// <summary>
        /// Holds the arguments of the most recent accepted keyboard event; it starts as an empty
        /// instance so it is never null before the first event arrives.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        /// <summary>
        /// Key becomes page_name, which keys the persisted layout state, the indicator section
        /// looked up in the ini file and the indicator registration in MakeChargroup.
        /// </summary>
        public NewChinaMarketStockSubPage(string Key)
        {
            page_name = Key;
            middle_right_layouter = MakeRootLayouter();
            middle_right_layouter.Splitter.IsEnabled = true;
            // First split: the left child takes all remaining width (star) and the right child
            // sizes to its content (Auto); ChildCell_0 becomes the chart-and-bottom column and
            // ChildCell_1 the right panel.
            middle_right_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);//divide 1 

            var last = middle_right_layouter.ActualGrid.ColumnDefinitions.Last();
            // A zero minimum lets the right column shrink to 0 px when the panel is hidden;
            // Right_layouter_IsVisibleChanged raises it to 250 while the panel is shown.
            last.MinWidth = 0;
            RecursiveLayouter cell_0 = middle_right_layouter.ChildCell_0;
            right_layouter = middle_right_layouter.ChildCell_1;

            // Second split of the left column: the chart on top takes the remaining height and the
            // bottom tab container below sizes to its own height.
            cell_0.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto); // divide 2
            bottom_layouter = cell_0.ChildCell_1;
            // Third split of the right panel: the header sits on top at its natural height and the
            // detail widget fills the rest.
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star)); // divide 3

            this.Child = middle_right_layouter;
            // Caps the right column at 600 px, which also bounds how far the splitter can widen
            // it.
            last.MaxWidth = 600;
            // The size handler is attached to right_layouter itself, so the e.NewSize it receives
            // is the right panel's size, not the root's.
            right_layouter.SizeChanged += Middle_right_layouter_SizeChanged;
            right_layouter.IsVisibleChanged += Right_layouter_IsVisibleChanged;

            // Must run after all three splits, because LoadItems fills ChildCell_0 and ChildCell_1
            // of each divided cell.
            LoadItems();
        }
        /// <summary>
        /// Stores the grid in either order relative to chart creation: if the chart is already
        /// placed it receives the grid now, otherwise CreateChartGridModule applies foatGrid when
        /// it builds the chart.
        /// </summary>
        public override void SetFloatwindowDockgrid(Grid grid)
        {
            foatGrid = grid;
            if (IsLoadedChart)
            {
                (ChartGridModule as IQuotationChartSet).dock_grid = foatGrid;
            }
        }
        /// <summary>
        /// Builds the chart group through MakeChargroup and hands it any dock grid that
        /// SetFloatwindowDockgrid delivered earlier.
        /// </summary>
        protected override Widget CreateChartGridModule()
        {
            Widget widget = this.MakeChargroup();
            if (foatGrid != null)
            {
                (widget as IQuotationChartSet).dock_grid = foatGrid;
            }
            return widget;
        }
        protected override WidgetContainer CreateBottomContainer()
        {
            return this.MakeBottomContainer();
        }

        /// <summary>
        /// Set only by LoadItems, after the chart has been placed; SetFloatwindowDockgrid uses it
        /// to decide whether to forward the grid immediately.
        /// </summary>
        bool IsLoadedChart { get; set; }
        Grid foatGrid;
        /// <summary>
        /// Fills the cells created in the constructor: chart top-left, header and detail widget on
        /// the right, bottom tab container below the chart.
        /// </summary>
        private void LoadItems()
        {
            var cell_0 = middle_right_layouter.ChildCell_0;
            cell_0.ChildCell_0.SetContent(ChartGridModule);
            IsLoadedChart = true;
            
            
            var right_tmp_0 = right_layouter.ChildCell_0;
            var right_tmp_1 = right_layouter.ChildCell_1;
            var headerControl = MakeHeader(page_name);
            right_tmp_0.SetContent(headerControl);          
            right_tmp_1.SetContent(MakeRightBottomWidget(page_name));

            // Points at the same cell the constructor already assigned to bottom_layouter.
            bottom_layouter = cell_0.ChildCell_1;
            bottom_layouter.SetContent(BottomContainer);
            // btn_lgt is placed on the right side of the bottom container's tab strip.
            BottomContainer.AddRightControl(btn_lgt);
            ShowBottomContainer = true;
        }

        /// <summary>
        /// Manages the right column when the panel's visibility flips. On showing, it restores the
        /// width kept from the last hide, else the persisted "//right_layout_width", else 260 px,
        /// unless this page's collapsed state is stored, which keeps the column at 0. On hiding, it
        /// remembers the current width, zeroes the column and disables the splitter. Example:
        /// hiding at 320 px sets right_layout_wid to 320, and the next show sets the column back to
        /// 320 px.
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Raising MinWidth before setting Width keeps a restored column from being
                // narrower than 250 px.
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 250;

                // This page's "collapsed_button" layout value contains
                // "quotation_page_right_button" when the panel was collapsed by the toggle; in
                // that case the column stays at 0 even though the panel is visible.
                if (personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
                {
                    middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                }
                else
                {
                    double tgt_width = 0;
                    middle_right_layouter.Splitter.IsEnabled = true;
                    if (right_layout_wid > 0)
                    {
                        tgt_width = right_layout_wid;
                        middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(tgt_width, GridUnitType.Pixel);
                    }
                    else
                    {
                        var right_grid_width = personal_center.instance.GetValue("//right_layout_width");
                        // Empty, whitespace-only or the literal "bad_value" in the stored setting
                        // all fall back to a 260 px column.
                        if (string.IsNullOrEmpty(right_grid_width) || string.IsNullOrWhiteSpace(right_grid_width) || right_grid_width.Equals("bad_value"))
                        {
                            middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(260, GridUnitType.Pixel);
                        }
                        else
                        {
                            int out_width = -1;
                            int.TryParse(right_grid_width, out out_width);
                            tgt_width = (out_width == -1) ? 260 : out_width;
                            // A stored "300" gives a 300 px column, still bounded by the 250 px
                            // minimum and 600 px maximum set on this column.
                            middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(tgt_width, GridUnitType.Pixel);
                        }
                    }
                }
            }
            else
            {
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().MinWidth = 0;
                // The width is captured before it is zeroed, so the next show can put the column
                // back at the same size.
                right_layout_wid = middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width.Value;
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                middle_right_layouter.Splitter.IsEnabled = false;
            }
        }
        
        /// <summary>
        /// Keeps the column width in step with the right panel and persists it. While hidden the
        /// column is forced to 0 with the splitter off. While visible the panel's new width becomes
        /// the column width, and it is saved as an integer truncated by the cast: a width of 287.6
        /// is stored as "287".
        /// </summary>
        private void Middle_right_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!right_layouter.IsVisible)
            {
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                middle_right_layouter.Splitter.IsEnabled = false;
            }
            else
            {
                middle_right_layouter.ActualGrid.ColumnDefinitions.Last().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
                personal_center.instance.SetValue("//right_layout_width", ((int)e.NewSize.Width).ToString(), true);

                middle_right_layouter.Splitter.IsEnabled = true;
            }
        }

        /// <summary>
        /// Chooses the candle indicator set for this page, registers it, then builds the chart
        /// container. The fixed trend set is always used. Candle indicators come from the "Candle"
        /// key of this page's section in the account's index_show.ini, falling back to the
        /// "Default" section. Example: "MA, MACD" becomes "MA,MACD" and then the set {MA, MACD}.
        /// With no file, an empty key, or no usable entries, the long built-in list is used
        /// instead.
        /// </summary>
        Widget MakeChargroup()
        {
            trendindicator = new HashSet<string>() {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.SaleStrengthPack,};

            bool is_true = false;
            bool cfq_exists = false;
            var account = NewProtocol.CurrentToken.Info.Account;
            // The ini path is per account: the application base directory, then
            // users\<account>\index_setting\index_show.ini.
            string ini = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\index_setting\\index_show.ini";
            if (System.IO.File.Exists(ini))
            {
                IniDictionary dinitors = WeldalioHelper.ParseIniFile(ini, WeldalioHelper.ParseIniFlag.AllowEmptyKeys);
                String strs = ini_file.GetPrivateProfileString(dinitors, page_name, "Candle", "");
                if (String.IsNullOrEmpty(strs))
                    strs = ini_file.GetPrivateProfileString(dinitors, "Default", "Candle", "");
                if (!string.IsNullOrEmpty(strs))
                {
                    // Spaces are removed before splitting, so "A, B" yields the keys "A" and "B"
                    // without leading blanks.
                    strs = strs.Replace(" ", "");
                    string[] indit = strs.Split(',');
                    candleindicator = new HashSet<string>();

                    foreach (var x in indit)
                    {
                        // Empty entries, such as those produced by a trailing comma, are skipped.
                        if (string.IsNullOrEmpty(x)) continue;
                        // An entry equal to indictorskeys.CandleCFQSet is held back and does not
                        // count as a real indicator.
                        if (x.Equals(indictorskeys.CandleCFQSet))
                        {
                            cfq_exists = true;
                            continue;
                        }                      
                        candleindicator.Add(x);
                        is_true = true;
                    }

                    // CandleCFQSet is re-added only when at least one other indicator was listed;
                    // a line holding only that entry falls through to the default list.
                    if (is_true && cfq_exists)
                        candleindicator.Add(indictorskeys.CandleCFQSet);

                }
            }
            // is_true is false when the file is missing, both keys are empty, or every entry was
            // empty or CandleCFQSet.
            if (!is_true)
            {
                candleindicator = new HashSet<string>() {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleCFQSet,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack,
                    indictorskeys.CandleDmiPack,
                    "DMA", "SAR", "融资融券", "ARBR", "BBI", "DPO", "MTM", "TRIX",
                    "新DMA",
                    indictorskeys.CandleOBV_Pack
                };
            }
            // Registers the chosen set under page_name before the chart container is built,
            // replacing any earlier entry for this page.
            system_variable_instance.instance.DicPageNameToIndicator[page_name] = candleindicator as HashSet<string>;
            Widget widget = MakeChartContainer();
            // Registers the new chart group under this page name with the line-drawing tools
            // before it is returned.
            DrawLineTools_instance.instance.AddChartGroupToPageName(page_name, widget);
            return widget;
        }

        /// <summary>
        /// 窗口显示隐藏按钮
        /// </summary>
        /// <returns></returns>
        public override System.Windows.Controls.Label MakeControlButton_RightPanel()
        {
            Label btn_pinned;
            if (personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
            {
                btn_pinned = WeldalioIcon.MakeBoolStatusLabel("DrawingGroup.LeftPanel", "DrawingGroup.RightPanel");
            }
            else
            {
                btn_pinned = WeldalioIcon.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
            }
            btn_pinned.MouseLeftButtonDown += (s2, e2) =>
            {
                // NotifyRightButtonChanged runs before the visibility changes.
                this.NotifyRightButtonChanged();
                if (right_layouter.Visibility == Visibility.Visible)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", "true");
                    right_layouter.Visibility = Visibility.Collapsed;
                }
                else
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", "false");
                    right_layouter.Visibility = Visibility.Visible;
                }
                // right_grid's current Visibility is passed as the command parameter, with the
                // main window as the command target.
                var para = right_grid.Visibility;
                ConsoleCommands.chart_titile_bar_command.command.Execute(para, System.Windows.Application.Current.MainWindow);
            };
            btn_pinned.Name = "ShowHideRight";
            return btn_pinned;
        }
        #region bottom;
        /// <summary>
        /// Fields for the bottom tabs; everything except info_box and the tab items themselves
        /// stays null until its tab is first pressed.
        /// </summary>
        Widget info_box;
        TabItem info_industry_tag;
        TabItem info_YanBao;
        releted_page stub_relative_label;
        TabItem relative_quotation_tag;
        TabItem info_tag;
        AiSimilarityPage aiSillarity;

        TabItem AI_similarity_tag;
        /// <summary>
        /// The right column width remembered at the last hide; 0 means no width has been remembered
        /// yet.
        /// </summary>
        private double right_layout_wid = 0;

         /// <summary>
         /// Builds the 179 px bottom tab container. The info tab's news box is created at once. The
         /// research report, industry news, related quotation and similar-stock tabs create their
         /// content on the first PreviewMouseDown, each using the security current at that moment.
         /// Every press calls set_tag_height. The Loaded handler and handled_keyboard_event show or
         /// hide the market-dependent tabs.
         /// </summary>
         WidgetContainer MakeBottomContainer()
        {
            WidgetContainer appendix_tab = new WidgetContainer()
            {
                Height = 179,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin=new Thickness(0,-1,0,0)
            };
            appendix_tab.AddCollapseBottomBehavor();
            SetBottomContainerState(appendix_tab);
            // BottomBehavorSizeChanged is attached here, and a second SizeChanged handler is added
            // further down.
            appendix_tab.SizeChanged += new SizeChangedEventHandler(BottomBehavorSizeChanged);

            // Unlike the other tabs, the news box is created immediately and receives the default
            // security when it loads.
            info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            info_box.Loaded += this.AddDefaultSecurity;
            info_tag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_tag.Content = info_box;
            info_tag.Name = "资讯";
            appendix_tab.AddItem(info_tag);

            // 研报板块
            info_YanBao = TabItemHelp.MakeTemp("Product.YanBao", null, appendix_tab);
            info_YanBao.Name = "研报";
            // The research report tab is created and wired up in every case, but it joins the
            // container only when this special config is true; the second argument passed with it
            // is true.
            if (Helpers.GetSpecialConfig(Functions.策略系统股票池_研报, true))
                appendix_tab.AddItem(info_YanBao);

            info_industry_tag = TabItemHelp.MakeTemp("Product.InfoIndustry", null, appendix_tab);
            info_industry_tag.Name = "行业资讯";
            appendix_tab.AddItem(info_industry_tag);

            relative_quotation_tag = TabItemHelp.MakeTemp("Product.RelativeQuotation", null, appendix_tab);
            // The chained assignment gives both this tab and the page itself the same Name.
            relative_quotation_tag.Name = this.Name = "关联报价";
            relative_quotation_tag.IsTabStop = false;

            appendix_tab.AddItem(relative_quotation_tag);
            AI_similarity_tag = TabItemHelp.MakeTemp("Product.AISimilarity", null, appendix_tab);
            Label AI_label = new Label();
            AI_similarity_tag.Header = AI_label;
            // Resource references let the header text and tooltip follow whatever resource
            // dictionary is active.
            AI_label.SetResourceReference(Label.ContentProperty, "Product.AISimilarity");
            AI_label.SetResourceReference(Label.ToolTipProperty, "Product.AISimilarity.ToolTip");
            AI_similarity_tag.Name = "相似个股";
            appendix_tab.AddItem(AI_similarity_tag);
            info_tag.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                set_tag_height(appendix_tab);
            });

            // The similar-stock page is created on the first press only; later presses reuse it.
            AI_similarity_tag.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                if (aiSillarity == null)
                {
                    aiSillarity = new AiSimilarityPage();
                    aiSillarity.Set_Security(security);
                    AI_similarity_tag.Content = aiSillarity;
                }

                set_tag_height(appendix_tab);
            });

            // The research report widget is created only when the tab has no content, so repeated
            // presses keep the first instance.
            info_YanBao.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                if (info_YanBao.Content == null)
                {
                    var yanbao = ModuleHost.CreateWidget(WidgetKeys.ResearchReport);
                    yanbao.CastGroup = WidgetGroups.InLayout;

                    yanbao.IsChildWidget = true;
                    (yanbao as ISecuritySettable).security = security;
                    info_YanBao.Content = yanbao;
                }

                set_tag_height(appendix_tab);

            });
            // Uses the same news box widget type as the info tab, switched to industry news
            // through IInfoTypeSettable.
            info_industry_tag.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                if (info_industry_tag.Content == null)
                {
                    Widget newsbox = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
                    (newsbox as IInfoTypeSettable).is_industry_news_box = true;
                    newsbox.CastGroup = WidgetGroups.InLayout;

                    newsbox.IsChildWidget = true;
                    (newsbox as ISecuritySettable).security = security;
                    info_industry_tag.Content = newsbox;
                }

                set_tag_height(appendix_tab);
            });
            // Both lists get the StockRelation function before the security is assigned.
            relative_quotation_tag.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                if (relative_quotation_tag.Content == null)
                {
                    stub_relative_label = new releted_page();
                    (stub_relative_label.stock_list as IFunctionSettable).weldalio_func = weldalio_function.StockRelation;
                    (stub_relative_label.block_list as IFunctionSettable).weldalio_func = weldalio_function.StockRelation;

                    stub_relative_label.security = security;

                    relative_quotation_tag.Content = stub_relative_label;

                }
                set_tag_height(appendix_tab);
                
            });

            // Plain MouseDown on the research tab also calls set_tag_height, in addition to its
            // preview handler above.
            info_YanBao.MouseDown += new MouseButtonEventHandler((s, e) =>
            {
                set_tag_height(appendix_tab);
            });
            appendix_tab.SelectionChanged += OnAppendixTtabSSelectionChanged;

            // When the research, industry and related tabs are all collapsed, clicking the
            // container focuses the info tab and makes both it and its widget visible.
            appendix_tab.MouseLeftButtonDown += new MouseButtonEventHandler((s, e) =>
            {
                if (info_YanBao.Visibility == Visibility.Collapsed
             && info_industry_tag.Visibility == Visibility.Collapsed
            && relative_quotation_tag.Visibility == Visibility.Collapsed)
                {
                    info_tag.Focus();
                    info_tag.Visibility = Visibility.Visible;
                    ((info_tag.Content as Widget)).Visibility = Visibility.Visible;
                }
            });

            // On load the news box is shown. With no security, the handler stops there and tab
            // visibility is left unchanged. Otherwise markets for which IsHideBottomPartialTag is
            // true get only the info tab, which is also selected, and all other markets get all
            // tabs.
            appendix_tab.Loaded += new RoutedEventHandler((sender, e) =>
            {                
                if (this.info_box != null)
                {
                    this.info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
                if (this.security == null) return;
                if (MarketSubPageExtention.IsHideBottomPartialTag(this.security.Market))
                {
                    info_YanBao.Visibility = Visibility.Collapsed;
                    info_industry_tag.Visibility = Visibility.Collapsed;
                    relative_quotation_tag.Visibility = Visibility.Collapsed;
                    AI_similarity_tag.Visibility = Visibility.Collapsed;
                    if (this.info_box != null) (sender as TabControl).SelectedItem = this.info_tag;
                }
                else
                {
                    info_YanBao.Visibility = Visibility.Visible;
                    info_industry_tag.Visibility = Visibility.Visible;
                    relative_quotation_tag.Visibility = Visibility.Visible;
                    AI_similarity_tag.Visibility = Visibility.Visible;
                }
            });
            // When a height change leaves BottomContainer below 30 px, the news box and the
            // related lists are collapsed.
            appendix_tab.SizeChanged += ((sender2, e2) =>
            {
                if (BottomContainer.Height < 30 && e2.HeightChanged)
                {
                    info_box.Visibility = Visibility.Collapsed;
                    if(stub_relative_label!=null){
                        stub_relative_label.block_list.Visibility = Visibility.Collapsed;
                        stub_relative_label.stock_list.Visibility = Visibility.Collapsed;
                    }
                }
                
            });

            // Showing the related tab shows its page again if it exists; hiding the tab resets
            // tab_index to 0.
            relative_quotation_tag.IsVisibleChanged += ((sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    tab_index = 0;
                }
            });
            return appendix_tab;
        }

        DockPanel TestDock = new DockPanel() { Opacity = 0.7, VerticalAlignment = VerticalAlignment.Center, Width = 160 };
        RecursiveLayouter middle_right_layouter;
        Grid allgrid = new Grid();

        /// <summary>
        /// Keeps only the selected tab's heavy content visible: the news box, the related lists and
        /// the similar-stock page and lists are each shown only while their own tab is selected. It
        /// then reports header clicks and returns focus to the chart group.
        /// </summary>
        void OnAppendixTtabSSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (info_box != null && info_tag != null && info_tag.IsSelected)
            {
                info_box.Visibility = Visibility.Visible;
            }
            else
            {
                info_box.Visibility = Visibility.Collapsed;
            }

            if (relative_quotation_tag != null && relative_quotation_tag.IsSelected)
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Visible;
                    stub_relative_label.stock_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Collapsed;
                    stub_relative_label.stock_list.Visibility = Visibility.Collapsed;
                }
            }

            if (AI_similarity_tag != null && AI_similarity_tag.IsSelected)
            {
                if (aiSillarity != null)
                {
                    aiSillarity.Visibility = Visibility.Visible;
                    aiSillarity.stock_list.Visibility = Visibility.Visible;
                    aiSillarity.block_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (aiSillarity != null)
                {
                    aiSillarity.Visibility = Visibility.Collapsed;
                    aiSillarity.stock_list.Visibility = Visibility.Collapsed;
                    aiSillarity.block_list.Visibility = Visibility.Collapsed;
                }
            }

            try
            {
                TabItem item_sector = (sender as TabControl).SelectedItem as TabItem;
                // Reports only selections made by the mouse on a Border header. The e.Source check
                // ignores SelectionChanged events that bubble up from selectors nested inside the
                // tabs.
                if (item_sector != null && item_sector.Header != null && item_sector.IsMouseOver && item_sector.Header is Border
                    && e.Source is TabControl)
                {
                    TextBlock textBlock = Helpers.find_visual_children<TextBlock>(item_sector.Header as Border).FirstOrDefault();
                    if (textBlock != null)
                    {
                        // Sends action 25063 with the text of the first TextBlock found in the
                        // header.
                        WeldalioBratenor.Current.SendActionInPage(25063, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { textBlock.Text });
                    }
                }
                // Focus is not handed back to the chart while the similar-stock tab is selected
                // with its page created.
                if (AI_similarity_tag != null && AI_similarity_tag.IsSelected && aiSillarity != null)
                {
                    return;
                }
                (ChartGridModule as IQuotationChartSet).foucs_return_to_chart_group = true;
            }
            catch (Exception)
            {
            }
        }

        protected virtual bool ShowOperationActivity
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The right-hand detail container and the widgets it hosts beyond the first tab.
        /// </summary>
        protected WidgetContainer right_container;
        Widget brief_board;
        Widget ChipsDistribution_Widget;

        /// <summary>
        /// Builds the right-hand tab container with its tabs placed at the bottom. The first tab
        /// stacks Makeothertags(Key), a bid/ask board, a watch widget and trading history, each
        /// given the default security on load. The chip tab is added hidden and toggled by the
        /// chart's candle notification. The money, finance and gene tabs start empty and are filled
        /// on first selection.
        /// </summary>
        private WidgetContainer MakeRightBottomWidget(string Key)
        {
            right_container = new WidgetContainer()
            {
                TabStripPlacement = Dock.Bottom,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = Visibility.Visible
            };
            var board = ModuleHost.CreateWidget(WidgetKeys.NewBidAskBoard);
            (board as ISetFields).SetFields("");
            board.CastGroup = WidgetGroups.InLayout;

            brief_board = ModuleHost.CreateWidget(WidgetKeys.NewWatchWidget);
            brief_board.CastGroup = WidgetGroups.InLayout;
            brief_board.BorderThickness = new Thickness(0, 1, 0, 0);

            board.Loaded += this.AddDefaultSecurity;
            brief_board.Loaded += this.AddDefaultSecurity;

            var trading_history = ModuleHost.CreateWidget(WidgetKeys.NewTradingHistory);
            trading_history.CastGroup = WidgetGroups.InLayout;
            trading_history.BorderThickness = new Thickness(0, 1, 0, 0);
            trading_history.Loaded += this.AddDefaultSecurity;

            DockPanel brief_dockpanel = new DockPanel();
            DockPanel stack = Makeothertags(Key);
            brief_dockpanel.AddChild(stack, Dock.Top);
            brief_dockpanel.AddChild(board, Dock.Top);
            brief_dockpanel.AddChild(brief_board, Dock.Top);
            brief_dockpanel.AddChild(trading_history, Dock.Top);

            right_container.AddWidget_Animation(brief_dockpanel, "Common.Brief", "明细");

            // Must run before the next line, which adds the ChipsDistribution_Widget field that
            // this call assigns.
            create_chipstribution();

            ChipsItem = right_container.AddWidget_Animation(ChipsDistribution_Widget, "Product.Jeton", "筹码"); //加筹码分布

            ChipsItem.Visibility = Visibility.Collapsed;    //筹码分布默认隐藏

            // Starts on the detail tab.
            right_container.SelectedIndex = 0;


            (ChartGridModule as IQuotationEvent).QuotationCandleNotify += ((sender, e) =>
            {
                var thischart = (ChartGridModule as IQuotationChartSet);
                if ((bool)e.NewValue)
                {
                    thischart.chipButton.Visibility = Visibility.Visible;
                    ChipsItem.Visibility = Visibility.Visible;
                }
                else
                {
                    if (ChipsItem.IsSelected)
                    {
                        right_container.SelectedIndex = 0;
                    }
                    ChipsItem.Visibility = Visibility.Collapsed;
                    thischart.chipButton.Visibility = Visibility.Collapsed;

                }
            });


            // These three tabs start with null content; the SelectionChanged handler below fills
            // them.
            capital_tag = right_container.AddWidget_Animation(null, "Product.Buttom.Money", "资金");
            var finance_tag = right_container.AddWidget_Animation(null, "Product.Buttom.Finance", "财务");
            gene_tag = right_container.AddWidget_Animation(null, "Product.Buttom.Gene", "股性");
            // Creates at most one lazy widget per event, through the else-if chain: finance, money
            // or gene, whichever is selected and still empty. It then syncs the chip view: while
            // the chip tab is selected, the chart's jeton control is pointed at the chip widget's
            // if different and notified, and the chart's chip button is hidden; otherwise the
            // button is shown whenever the chip tab is visible.
            right_container.SelectionChanged += ((sender, e) =>
            {
                if (finance_tag.IsSelected && finance_tag.Content == null)
                {
                    Widget finance = ModuleHost.CreateWidget(WidgetKeys.FinancePage);
                    finance.Loaded += this.AddDefaultSecurity;
                    finance.CastGroup = WidgetGroups.InLayout;
                    finance_tag.Content = finance;
                }
                else if (capital_tag.IsSelected && capital_tag.Content == null)
                {
                    Widget capital = ModuleHost.CreateWidget(WidgetKeys.CapitalFlow);
                    capital.Loaded += this.AddDefaultSecurity;
                    capital.CastGroup = WidgetGroups.InLayout;
                    capital_tag.Content = capital;
                }
                else if (gene_tag.IsSelected && gene_tag.Content == null)
                {
                    Widget chanYeLianAnalysis = ModuleHost.CreateWidget(WidgetKeys.LimitupGene);
                    chanYeLianAnalysis.Loaded += this.AddDefaultSecurity;
                    chanYeLianAnalysis.CastGroup = WidgetGroups.InLayout;
                    gene_tag.Content = chanYeLianAnalysis;
                }

                var thischart = (ChartGridModule as IQuotationChartSet);
                if (ChipsItem.IsSelected)
                {
                    if ((ChartGridModule as i_jeton_control_setable).get_jeton_control == null || !(ChartGridModule as i_jeton_control_setable).get_jeton_control.Equals((ChipsDistribution_Widget as i_jeton_control_setable).get_jeton_control))
                    {
                        (ChartGridModule as i_jeton_control_setable).get_jeton_control = (ChipsDistribution_Widget as i_jeton_control_setable).get_jeton_control;
                        (ChartGridModule as i_jeton_control_setable).get_jeton_control.notify_data_changed();
                    }
                    thischart.chipButton.Visibility = Visibility.Collapsed;
                }
                else if (ChipsItem.IsVisible)
                {
                    thischart.chipButton.Visibility = Visibility.Visible;
                }
            });


            return right_container;
        }

        /// <summary>
        /// The stretch alignment is applied only when the widget was created and implements
        /// i_jeton_control_setable.
        /// </summary>
        void create_chipstribution()
        {
            ChipsDistribution_Widget = ModuleHost.CreateWidget(WidgetKeys.ChipsDistribution); //筹码结构 
            if ((ChipsDistribution_Widget != null) && (ChipsDistribution_Widget is i_jeton_control_setable))
                (ChipsDistribution_Widget as FrameworkElement).HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Switches the page to the security chosen through the keyboard elf. Null or bad
        /// securities are ignored. For a new security it updates the warning singleton and chip
        /// widget, relabels the industry news tab and resets tab visibility for the market. For the
        /// four listed source types it switches the chart to TREND when the page is not visible.
        /// Finally it makes sure a visible bottom tab is selected.
        /// </summary>
        public async void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security args_new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(args_new_security)) return;
            pre_args = e.Parameter as KeyboardElfResultCastArgs;

            if (this.security != args_new_security)
            {
                // Assigning here goes through the security setter, which forwards the value to the
                // base class.
                this.security = args_new_security;
                if (pre_args.from_type == where_from_type.JustCode || pre_args.from_type == where_from_type.JustKey || pre_args.from_type == where_from_type.search_key || pre_args.from_type == where_from_type.muban_out)
                {
                    if (this.IsVisible == false)
                    {
                        (ChartGridModule as IQuotationChartSet).change_page("TREND");
                    }
                }
                StockWarn.GetInstance.security = args_new_security;
                if (ChipsDistribution_Widget != null)
                {
                    (ChipsDistribution_Widget as ISecuritySettable).security = args_new_security;
                }

                // Walks every bottom tab, matching the industry tab by its header text.
                foreach (var subitem in BottomContainer.Items)
                {
                    TabItem tab = subitem as TabItem;
                    string strheader = "";
                    if (tab.Header is Border)
                    {
                        strheader = tab.Header.ToString();
                    }
                    else
                    {
                        strheader = tab.Header.ToString();
                    }

                    if (strheader.Contains("行业资讯"))//如果行业资讯存在
                    {
                        // Industry headers are fetched only for the three listed markets; other
                        // markets get the plain label and the tab is deselected.
                        bool exisit = args_new_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk);
                        if (!exisit)
                        {
                            tab.IsSelected = false;
                            tab.Header = "行业资讯";
                        }
                        if (exisit)
                        {
                            // After this await another call may have switched the security. In
                            // that case the method returns so the older reply does not overwrite
                            // the newer state, and the selection repair below is skipped as well.
                            var industry = (await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { args_new_security })).AsString();
                            if (this.security != args_new_security)
                            {
                                return;
                            }
                            if (industry == null)
                            {
                                // A null reply leaves the loop entirely; the selection repair
                                // below still runs.
                                break;
                            }
                            var split = industry.Split(',');
                            // A reply such as "x,Banks,y" has three parts, so the middle one,
                            // "Banks", becomes the label; a reply with fewer than three parts is
                            // used whole.
                            if (split.Length >= 3)
                            {
                                industry = split[1];
                            }
                            if (!string.IsNullOrEmpty(industry))
                            {
                                // Names longer than six characters are cut to their first six
                                // before being placed in the brackets.
                                if (industry.Length > 6)
                                    industry = industry.Substring(0, 6);
                                tab.Header = "行业资讯[" + industry + "]";
                            }
                            else
                            {
                                tab.Header = "行业资讯";
                            }
                        }
                    }
                    // Runs on each pass of the loop and sets the same four tabs from the new
                    // security's market.
                    if (MarketSubPageExtention.IsHideBottomPartialTag(args_new_security.Market))
                    {
                        info_YanBao.Visibility = Visibility.Collapsed;
                        info_industry_tag.Visibility = Visibility.Collapsed;
                        relative_quotation_tag.Visibility = Visibility.Collapsed;
                        AI_similarity_tag.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        info_YanBao.Visibility = Visibility.Visible;
                        info_industry_tag.Visibility = Visibility.Visible;
                        relative_quotation_tag.Visibility = Visibility.Visible;
                        AI_similarity_tag.Visibility = Visibility.Visible;
                    }

                }
            }
            else
            {
                if (pre_args.from_type == where_from_type.JustCode || pre_args.from_type == where_from_type.JustKey || pre_args.from_type == where_from_type.search_key || pre_args.from_type == where_from_type.muban_out)
                {
                    if (this.IsVisible == false)
                    {
                        (ChartGridModule as IQuotationChartSet).change_page("TREND");
                    }
                }
            }
            // Repairs the selection when nothing is selected or the selected tab has been
            // collapsed. The first tab whose IsVisible is true is selected, and if that leaves
            // nothing selected, index 0 is used.
            if (BottomContainer.SelectedIndex < 0 ||
                ((BottomContainer.SelectedItem as TabItem).Visibility != Visibility.Visible))
            {
                foreach (TabItem nextitem in (BottomContainer.Items.Cast<TabItem>()).Where(nextitem => nextitem.IsVisible))
                {
                    if (nextitem != null)
                    {
                        nextitem.IsSelected = true;
                        break;
                    }
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }

          
            // When the tab content is hidden and the container is exactly 26 px high, the
            // selection is cleared so no tab is shown as selected.
            if (BottomContainer.IsTagContentVisible() == false && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Assigned in MakeRightBottomWidget and shown or hidden by the chart's candle
        /// notification.
        /// </summary>
        private TabItem ChipsItem;
        private TabItem gene_tag;
        private TabItem capital_tag;
        #endregion
    }
}
