/*
 * Builds a WPF quotation sub-page for a block. The main area holds a chart over a collapsible news
 * tab strip, and a 264-wide right column stacks the security header, a quote board, a capital-flow
 * plugin and a constituent-stock grid. The constructor splits the root layouter and fills each
 * cell from the Make* helpers, which also wire the events that link widgets. The constituent grid
 * reports its count to a label, the header's name event resolves args.block, and the "show full
 * list" button sends those args to another page. handled_keyboard_event takes a security from a
 * keyboard-elf cast, sets it (which forces the grid back to the industry block), changes page and
 * restores a bottom tab selection.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using PageNames = Weldalio.Context.Misc.PageNames;
using StockWarn = Weldalio.Sdk.StockWarn;
namespace Weldalio.NanoApps.LegacyPages
{
    public class BlockSubPage : QuotationSubPage, ISubPageHandlers
    {

        /// <summary>
        /// Constituent grid created in MakeRightBottomWidget; set_special_grid_block_id casts it to
        /// IBlockSettable, so it has to exist before security is assigned.
        /// </summary>
        Widget sub_security_grid_widget;
        /// <summary>
        /// Kept as a field because the full-list button reads its current security code through
        /// ISecuritySettable when clicked.
        /// </summary>
        Widget brief_board;
        /// <summary>
        /// One instance shared across handlers: the header-name handler fills block, the button
        /// fills new_security, and the same object goes both to GotoPage and to the keyboard-elf
        /// command.
        /// </summary>
        KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
        /// <summary>
        /// Created at field initialisation and returned by MakeRightBottomWidget once the panel and
        /// its text header are added.
        /// </summary>
        WidgetContainer sub_security_grid_container = new WidgetContainer();//传入到MakeSecurityGrid()的参数
        /// <summary>
        /// Replaced only when an incoming cast carries a valid security, so it keeps the last
        /// accepted args passed to ChangePage.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public BlockSubPage(string Key)
        {
            // page_name must be set first, because MakeChargroup below uses it to load the
            // indicator configuration.
            page_name = Key;
            //根布局器
            var rootLayouter = MakeRootLayouter();
            // The main area takes all remaining width (star), while the right bar sizes Auto and
            // is then pinned to 264.
            rootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            //第一个菜单
            var level1Layouter = rootLayouter.ChildCell_0;
            //右侧信息栏，m_RightBar
            right_layouter = rootLayouter.ChildCell_1;
            right_layouter.Width = 264;
            //第一个菜单的分割线
            level1Layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var upperLayouter = level1Layouter.ChildCell_0;
            // The bottom cell is Auto height, so it follows the bottom container's own height (179
            // expanded).
            bottom_layouter = level1Layouter.ChildCell_1;
            //m_Main的第一行：GridWidget + scaleToarea
            upperLayouter.SetContent(MakeChargroup());
            //m_Main的第二行的快捷栏
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            // btn_lgt, inherited from the base page, is placed on the right of the tab header row.
            BottomContainer.AddRightControl(btn_lgt);
            //m_RightBar部分：创建右部布局器
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var rightBarUpper = right_layouter.ChildCell_0;
            var rightBarBottom = right_layouter.ChildCell_1;
            // Header and quote board both take their natural heights.
            rightBarUpper.DivideToChilds(Dock.Top, GridLength.Auto, GridLength.Auto);
            // Capital flow gets its natural height and the constituent grid fills what is left.
            rightBarBottom.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100,GridUnitType.Star));
            //m_RightBar部分：添加
            rightBarUpper.ChildCell_0.SetContent(MakeHeader(Key));
            rightBarUpper.ChildCell_1.SetContent(MakeStatusBoard());
            rightBarBottom.ChildCell_0.SetContent(MakeZijin());
            // Called after MakeHeader; this helper subscribes to security_header's GetSecurityName
            // event.
            rightBarBottom.ChildCell_1.SetContent(MakeRightBottomWidget());
            //根节点
            Child = rootLayouter;
        }
        /// <summary>
        /// The trend and candle indicator sets for page_name are assigned to the base properties
        /// before MakeChartContainer is called.
        /// </summary>
        Widget MakeChargroup()
        {
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return (MakeChartContainer());
        }

        /// <summary>
        /// Invalid or null securities leave the grid untouched; otherwise the grid's Block is set
        /// back to industry_type, and only when it differs, so an unchanged block is not
        /// reassigned.
        /// </summary>
        void set_special_grid_block_id(Security se) {
            if(Security.IsNullOrBad(se))
            {
                return;
            }
            if((sub_security_grid_widget as IBlockSettable).Block != Weldalio.DataModel.Business.Blocks.industry_type)
            {
                (sub_security_grid_widget as IBlockSettable).Block = Weldalio.DataModel.Business.Blocks.industry_type;
            }
        }
        /// <summary>
        /// The setter ignores null, so the last non-null security stays. It stores _security,
        /// resets the grid block, then forwards to the base setter, in that order.
        /// </summary>
        public override Weldalio.Core.Security security
        {
            get
            {
                return _security;
            }
            set
            {
                if (value !=null)
                {
                    _security = value;
                    set_special_grid_block_id(value);
                    base.security = value;
                }
            }
        }

        /// <summary>
        /// The getter returns a constant regardless of what the setter passed to the base, so this
        /// page always reports title, indicator and left button for the trend chart; the following
        /// overrides fix the other flag sets the same way.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                return TrendComponentTypes.Title | TrendComponentTypes.Indicater | TrendComponentTypes.LeftButton;
            }
            set
            {
                base.TrendComponentTypes = value;
            }
        }
        public override CandleComponentTypes CandleComponentTypes
        {
            get
            {
                return CandleComponentTypes.Title | CandleComponentTypes.RightButton;
            }
            set
            {
                base.CandleComponentTypes = value;
            }
        }
        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            get
            {
                return CandleMenuToolTypes.Plot| CandleMenuToolTypes.Style;
            }
            set
            {
                base.CandleMenuToolTypes = value;
            }
        }
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get
            {
                return CandleMenuItemsTypes.Things | CandleMenuItemsTypes.Style;
            }
            set
            {
                base.CandleMenuItemsTypes = value;
            }
        }
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get
            {
                return TrendMenuToolTypes.Plot | TrendMenuToolTypes.Style;
            }
            set
            {
                base.TrendMenuToolTypes = value;
            }
        }
        //11、第二行：快捷栏中的TabItems
        WidgetContainer MakeBottomContainer()
        {
            // Expanded height is 179; the -1 top margin shifts the strip up one pixel over the
            // element above it.
            var tc = new WidgetContainer
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };
            var appendix_tab = tc;
            // The base helper adds the collapse behaviour that set_tag_height and the height check
            // in handled_keyboard_event rely on.
            AddCollapseBottomBehavor(appendix_tab);
            //资讯
            Widget info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            // The tab header text comes from the resource key "Product.Info"; Name is set
            // separately below.
            var newsTabItem = TabItemHelp.MakeTemp("Product.Info"/*资讯*/, null, appendix_tab);
            newsTabItem.Content = info_box;
            newsTabItem.Name = "资讯";
            appendix_tab.Items.Add(newsTabItem);

            // Preview fires before the tab handles the press, so the container height is adjusted
            // before the selection changes.
            newsTabItem.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };
            // A cleared selection gives a null item and is skipped; only tabs with a header are
            // reported through SendActionNew.
            appendix_tab.SelectionChanged += (sender, e) =>
            {
                var item = appendix_tab.SelectedItem as TabItem;
                if (item?.Header != null)
                    SendActionNew(item, e.Source);
            };

            // Showing the tab makes the news box visible; hiding it resets tab_index to 0.
            newsTabItem.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue == true)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                    tab_index = 0;
            };
            return appendix_tab;
        }

        //20、m_RightBar部分：添加行情盘口Widget
        WidgetContainer MakeStatusBoard()
        {

            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;

            var m_StatusBoard = new WidgetContainer();
            // Wraps the board under a text header from the resource "Common.Func.QuotationBoard".
            m_StatusBoard.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);

            return m_StatusBoard;
        }

        //23、LayoutManager控制，这里指定它显示的位置
        WidgetContainer MakeZijin()
        {
            var result = new WidgetContainer();
            // The capital-flow plugin is created by name and used as a child widget inside this
            // page's layout.
            var plugin_zijin = PluginInfoFactory.CreatePlugin("CapitalFlowMT").AsWidget();
            plugin_zijin.CastGroup = WidgetGroups.InLayout;
            plugin_zijin.IsChildWidget = true;
            result.SetBorderBrushKey(BrushKeys.L1);
            // A 1-pixel top border in brush L1 separates it from the quote board above.
            result.BorderThickness = new Thickness(0, 1, 0, 0);
            result.SetSingleWidget(plugin_zijin, "Common.Fund", "资金", Visibility.Visible);
            return result;
        }
        //22:右侧底部添加成分股信息
        WidgetContainer MakeRightBottomWidget()
        {
            DockPanel down_content_panel = new DockPanel();
            DockPanel head_display_panel = new DockPanel
            {
                LastChildFill = false,
            };
            head_display_panel.SetBackgroundKey(BrushKeys.F1);

            // Captured by the count handler below, which overwrites it on each report.
            var securitiesCount = 0;
            var securityCount = new Label { Padding = new Thickness(4, 0 ,4, 0), Content = $"共有{securitiesCount}只成分股" };//根据block的成分股数量，更新此label的文本内容。
            var transBtn = new Button { Padding = new Thickness(4, 0, 4, 0) };//这个edit呢，是点击按钮后切换到的页面的输入区域显示的内容
            transBtn.set_ui_text("Product.ShowFullList");
            head_display_panel.AddChild(securityCount, Dock.Left);
            head_display_panel.AddChild(transBtn, Dock.Right);

            sub_security_grid_widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            //先切换到象险股（确保表头的样式是对的，但是还不知道为什么要切换，比较重要的是它在切换过程中向获取到了代码表数据，现在想办法还是获取到代码表数据）
            ((sub_security_grid_widget as IFunctionSettable)).weldalio_func = weldalio_function.self_select;
            ((sub_security_grid_widget as IFunctionSettable)).weldalio_func = weldalio_function.trivial;
            sub_security_grid_widget.CastGroup = WidgetGroups.InLayout;
            (sub_security_grid_widget as ISpecialTemp).is_special_grid = true;
            // Net sequence on the grid: function self_select, then trivial, special grid flag,
            // block industry_type, and finally function depth_hot.
            sub_security_grid_widget.CastGroupType = WidgetGroupType.DataVisualization;
            //切换到了行业
            (((sub_security_grid_widget as IBlockSettable))).Block = Weldalio.DataModel.Business.Blocks.industry_type;
            (sub_security_grid_widget as IFunctionSettable).weldalio_func = weldalio_function.depth_hot;
            //初始化为缩小、行间分割线有
            sub_security_grid_widget.BorderThickness = new Thickness(0, 1, 0, 0);
            //以下事件处理都是为了成分股信息的正确显示，要响应行业板块的切换
            (sub_security_grid_widget as IConstituentStock).UpdateSecurityLabel += 
                (count, block) => 
            {
                // For example a count of 35 sets the label to "共有35只成分股" and enables the button; a
                // count of 0 disables it.
                securitiesCount = count;
                securityCount.Content = $"共有{securitiesCount}只成分股";
                transBtn.IsEnabled = securitiesCount != 0;
            };
            transBtn.Click += (sender, e) =>
            {
                // Builds a "SPECIAL" security from the quote board's current code, records a
                // goto_page operation, navigates to ChineseMarketPage with args, then runs the
                // keyboard-elf cast command on the main window with the same args.
                args.new_security = new Security("SPECIAL", (brief_board as ISecuritySettable).Security.Code);
                BratenorData.add_cur_to_module_op("goto_page");
                ModuleHost.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            };
            (security_header as IGetSecurityNameStock).GetSecurityName += (string securityName) =>
            {
                // Search order is index, idea, region, then industry lists; each later list is
                // tried only while block is still null, so the first name match wins.
                args.block = Weldalio.DataModel.Business.Blocks.index_stocks_list.FirstOrDefault(it => it.name.Equals(securityName));
                args.block = args.block == null ? Weldalio.DataModel.Business.Blocks.Idea_stocks_list.FirstOrDefault(it => it.name.Equals(securityName)) : args.block;
                args.block = args.block == null ? Weldalio.DataModel.Business.Blocks.region_stocks_list.FirstOrDefault(it => it.name.Equals(securityName)) : args.block;
                args.block = args.block == null ? Weldalio.DataModel.Business.Blocks.Industry_stocks_list.FirstOrDefault(it => it.name.Equals(securityName)) : args.block;
                
                // A name found in none of the four lists collapses the button, because args.block
                // stays null.
                transBtn.Visibility = args.block == null ? Visibility.Collapsed : Visibility.Visible;
            };

            down_content_panel.AddChild(head_display_panel, Dock.Top);
            down_content_panel.AddChild(sub_security_grid_widget, Dock.Top);

            // The panel is placed under a text header from the resource "Common.ConstitutStock".
            sub_security_grid_container.AddWidgetTextHeader(down_content_panel, "Common.ConstitutStock", "详情", Visibility.Visible);

            sub_security_grid_container.BorderThickness = new Thickness(0, 1, 0, 0);
            sub_security_grid_container.SetBorderBrushKey(BrushKeys.L1);

            return sub_security_grid_container;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // An invalid or null security returns before any state changes, including pre_args.
            var se = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(se))
            {
                return;
            }
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            
            // The security is set even when it equals the current one, so each cast resets the
            // grid block before ChangePage runs.
            security = se;
            ChangePage(pre_args);
                StockWarn.WarnController.Instance.Security = se;
            //先判断有没有选中的标签
            if (BottomContainer.SelectedIndex < 0)
            {
                //如果没有选中的标签，则遍历处理，得到可见的第一个Tab，并设置选中状态
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    // Only the first visible tab is selected; the break stops after it.
                    nextitem.IsSelected = true;
                    break;
                }
                //以防万一，如果select仍为-1，则设置其为第一个
                if (BottomContainer.SelectedIndex < 0)
                {
                    // Reached when no tab is visible, so index 0 is chosen anyway.
                    BottomContainer.SelectedIndex = 0;
                }
            }
            //以防万一，如果没有头，且高度为26（没有收缩），则强制收缩
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                // 26 is the header-only height, against 179 expanded; clearing the selection keeps
                // the container at that height.
                BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
