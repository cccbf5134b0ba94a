/*
 * Builds a quotation sub-page for a Hong Kong security and wires its panels. Two layout builders
 * pair a list of quote fields with per-row label configs, matched by index, and both normalize
 * spacing the same way. Other builders create the bottom tab container (seats and news widgets)
 * and a container that hosts the brief board widget. The right-panel button cycles the tape grids
 * and right grid through a fixed visibility sequence, then reports and saves the new state. The
 * keyboard handler accepts a new security, makes sure a bottom tab is selected, and may switch the
 * chart to the trend page depending on where the selection came from.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;

namespace Product.Voyager
{
    public class HongkongSubPageL2 : QuotationSubPage
        , ISubPageHandlers
    {
        /// <summary>
        /// Row height handed to every LabelConfig in both layout builders; it is static, so all
        /// instances share it.
        /// </summary>
        static double label_height = 20;
        WidgetContainer bid_ask_container;

        /// <summary>
        /// Returns a one-column, 13-row layout, with one row per field. Fields and label_configs
        /// are paired by position: config i styles field i. The two lists must stay the same
        /// length, or the loop below indexes past the end of label_configs and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        security_field_and_layouts MakeCWLayout()
        {
            var filed_and_layouts = new security_field_and_layouts
            {
                fields =
                new List<Field>
                {
                    QuoteField.FromID ( 2946, "市盈率（静）"),
                    QuoteField.price_earnings_ttm ,
                    QuoteField.FromID(2947, "市净率"),
                    QuoteField.FromID(619, "净利润"),
                    QuoteField.FromID(1002, "每股收益"),
                    QuoteField.net_assets_per_share,
                    QuoteField.market_capitalization,
                    QuoteField.FromID(3475914, "流通市值"),
                    QuoteField.ZGB,
                    QuoteField.FromID(407, "流通股本"),
                    QuoteField.FromID(3279305, "主营利润率"),
                    QuoteField.FromID(1015, "净资产收益率"),
                    QuoteField.FromID(2034121, "资产负债率"),
                }
            };
            // row_count equals the 13 fields listed above, one field per row.
            filed_and_layouts.label_layout.column_count = 1;
            filed_and_layouts.label_layout.row_count = 13;
            filed_and_layouts.isWhereFrom = brief_board_mode_type.三值三列;
            // Each entry sets the value color, number format and alignment for the field at the
            // same index, so reordering fields means reordering these entries too.
            filed_and_layouts.label_layout.label_configs = new List<LabelConfig>{
                new LabelConfig(0,label_height,true,FieldValueColor.上涨红下跌绿,FieldValueFormat.Int,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.人民币金额,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.上涨红下跌绿,FieldValueFormat.Int,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),

                new LabelConfig(0,label_height,true,FieldValueColor.涨跌通用,FieldValueFormat.一位小数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.黄色,FieldValueFormat.择股宝百分比,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.涨跌通用,FieldValueFormat.Int,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.一位小数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.一位小数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.一位小数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.一位小数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.百分数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.百分数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.百分数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),

                };
            // i walks label_configs in step with the fields loop.
            int i = 0;
            // Font size read from the theme resource "FontSize.Normal", the same key each
            // LabelConfig names.
            var w = Theme.ResourceAsBaseType<double>(@"FontSize.Normal");
            foreach (Field field in filed_and_layouts.fields)
            {
                OS.make_formatted_text(field.UniqueName, QuickBrushes.DataAxisLabel, w);
                int dx = 0;

                // Every row ends with dx 0, a 4-unit left padding on the field and a 4-unit left
                // and right margin, whatever the constructor set.
                filed_and_layouts.label_layout.label_configs[i].dx = dx;
                filed_and_layouts.label_layout.label_configs[i].field_left_padding = new Thickness(4, 0, 0, 0);
                filed_and_layouts.label_layout.label_configs[i].margin_th = new Thickness(4, 0, 4, 0);
                i++;
            }

            return filed_and_layouts;
        }

        // 交易单位布局
        security_field_and_layouts MakeJiaoYiDanWeiLayout()
        {
            // Follows the same pattern as MakeCWLayout, but with five fields, so row_count and the
            // config list both hold five entries.
            var filed_and_layouts = new security_field_and_layouts
            {
                fields =
                 new List<Field>
                 {
                    QuoteField.trading_unit,
                    QuoteField.lower_spread ,
                    QuoteField.trading_count,
                    QuoteField.FromID(970, "52周最高价"),
                    QuoteField.FromID(971, "52周最低价"),
                }
            };
            filed_and_layouts.label_layout.column_count = 1;
            filed_and_layouts.label_layout.row_count = 5;
            filed_and_layouts.isWhereFrom = brief_board_mode_type.三值三列;
            // Five configs, one per field in order; this count must match the field count.
            filed_and_layouts.label_layout.label_configs = new List<LabelConfig>{
                  new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.默认,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                  new LabelConfig(0,label_height,true,FieldValueColor.上涨红下跌绿,FieldValueFormat.择股宝百分比,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                  new LabelConfig(0,label_height,true,FieldValueColor.白色,FieldValueFormat.一位小数,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                  new LabelConfig(0,label_height,true,FieldValueColor.上涨红下跌绿,FieldValueFormat.择股宝百分比,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),

                  new LabelConfig(0,label_height,true,FieldValueColor.上涨红下跌绿,FieldValueFormat.择股宝百分比,
                    HorizontalAlignment.Right,VerticalAlignment.Top,"FontSize.Normal",false,false,false,FieldValueColor.灰色),
                };
            // Applies the same spacing normalization as MakeCWLayout, row by row.
            int i = 0;
            var w = Theme.ResourceAsBaseType<double>(@"FontSize.Normal");
            foreach (Field field in filed_and_layouts.fields)
            {
                OS.make_formatted_text(field.UniqueName, QuickBrushes.DataAxisLabel, w);
                int dx = 0;

                filed_and_layouts.label_layout.label_configs[i].dx = dx;
                filed_and_layouts.label_layout.label_configs[i].field_left_padding = new Thickness(4, 0, 0, 0);
                filed_and_layouts.label_layout.label_configs[i].margin_th = new Thickness(4, 0, 4, 0);
                i++;
            }

            return filed_and_layouts;
        }

        /// <summary>
        /// Builds the label that shows and hides the right side of the page; its click handler owns
        /// the visibility of tape_grid, tape_grid2 and right_grid.
        /// </summary>
        public override System.Windows.Controls.Label MakeControlButton_RightPanel()
        {
            // The two drawing keys are swapped depending on whether right_grid is visible now, so
            // the starting icon matches the current state.
            var button = right_grid.Visibility == Visibility.Visible
                    ? Theme.MakeBoolStatusLabel(@"DrawingGroup.RightPanel", @"DrawingGroup.LeftPanel")
                    : Theme.MakeBoolStatusLabel(@"DrawingGroup.LeftPanel", @"DrawingGroup.RightPanel");

            // Each click moves one step through a cycle. From collapsed, all three grids open.
            // With all three open, only tape_grid2 closes. The next click closes tape_grid and
            // right_grid. If right_grid is open but both tapes are closed, all three reopen.
            // Example: all visible, then click 1 hides tape_grid2, click 2 collapses the right
            // side, and click 3 shows everything again.
            button.MouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
            {
                // Runs before any visibility change below.
                NotifyRightButtonChanged();
                if (right_grid.Visibility == Visibility.Collapsed)
                {
                    tape_grid2.Visibility = Visibility.Visible;
                    tape_grid.Visibility = Visibility.Visible;
                    right_grid.Visibility = Visibility.Visible;
                }
                else
                {
                    if (tape_grid2.Visibility == Visibility.Visible)
                    {
                        tape_grid2.Visibility = Visibility.Collapsed;
                        // Replaces the icon with the label's Tag; this happens only on the step
                        // that hides tape_grid2.
                        button.Content = button.Tag;
                    }
                    else if (tape_grid.Visibility == Visibility.Visible)
                    {
                        tape_grid.Visibility = Visibility.Collapsed;
                        right_grid.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        tape_grid.Visibility = Visibility.Visible;
                        tape_grid2.Visibility = Visibility.Visible;
                        right_grid.Visibility = Visibility.Visible;
                    }
                }
                (ConsoleCommands.chart_titile_bar_command as ConsoleCommand).command.Execute(right_grid.Visibility, Application.Current.MainWindow);
                Bratenor.Current.SendAction(@"", @"", @"右侧收缩.content", Bratenor.input_mode_type.触摸, @"");
                var is_show = (right_grid.Visibility == Visibility.Visible ? true : false);
                // Saves the state as lower-case "true" or "false" under a key path that includes
                // page_name, so each page keeps its own saved button state.
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", is_show.ToString().ToLower());
            });
            button.Name = @"ShowHideRight";

            return button;
        }

        /// <summary>
        /// Wraps the child in a 1-unit border whose brush comes from the theme key "Brush.Border".
        /// </summary>
        Border MakeOneBorder(UIElement chid)
        {
            var border = new Border() { Child = chid };
            border.SetBorderBrushKey("Brush.Border");
            border.BorderThickness = new Thickness(1.0);
            return border;
        }

        /// <summary>
        /// Builds a tab container with two tabs, seats first and the news box second, each created
        /// from ModuleHost and placed in the InLayout widget group.
        /// </summary>
        private WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer(false);

            var seat = ModuleHost.GetViewableModule(InternalKeys.HkSeats).CreateWidget();
            seat.CastGroup = WidgetGroups.InLayout;
            var titem = new TabItemAnimation("Product.Seats", seat, appendix_tab);
            appendix_tab.Items.Add(titem);

            var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;
            // This tab is built with null content, and the news box is then assigned through
            // Content.
            var ipGrid = new TabItemAnimation("Product.Info", null, appendix_tab)
            {
                Content = info_box,
                Name = "资讯",
            };
            appendix_tab.Items.Add(ipGrid);
            // PreviewMouseDown runs before the tab's own mouse handling, so set_tag_height is
            // applied to the container before the selection changes. The seats tab does the same
            // below.
            ipGrid.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                set_tag_height(appendix_tab);
            });

            titem.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                set_tag_height(appendix_tab);
            });
            // The two tabs share the same logic: becoming visible shows info_box, and becoming
            // hidden resets tab_index to 0.
            titem.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {
                var isChecked = (bool)e.NewValue;
                if (isChecked)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
            });
            ipGrid.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {
                var isChecked = (bool)e.NewValue;
                if (isChecked)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
            });
            // Reports only user-driven tab switches. The selected tab must be under the mouse and
            // have a Border header, and the event source must be the TabControl itself. The source
            // check matters because SelectionChanged also bubbles up from selectors inside tab
            // content.
            appendix_tab.SelectionChanged += new SelectionChangedEventHandler((sender, e) =>
            {
                var member = appendix_tab.SelectedItem as TabItem;
                if (member == null || member.Header == null || !member.IsMouseOver || !(member.Header is Border) || !(e.Source is TabControl))
                {
                    return;
                }
                var header = (member.Header as Border);
                // The tab's name is the first TextBlock found inside the header border. With no
                // TextBlock, nothing is reported.
                var text_label = header.find_visual_children<TextBlock>().FirstOrDefault();
                if (text_label == null)
                {
                    return;
                }

                // The same tab text goes to both action trackers, one call after the other.
                Bratenor.Current.SendAction(@"", @"", @"券商席位.content", Bratenor.input_mode_type.Tab, text_label.Text);
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.pointing, BratenorUserInput.Tab, BratenorBurying.FurtherExpanded, text_label.Text);

            });



            return appendix_tab;
        }

        /// <summary>
        /// Creates the brief board widget, keeps it in the brief_board field, and hosts it as the
        /// container's single widget.
        /// </summary>
        private WidgetContainer create_status_board1()
        {

            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            var wc = new WidgetContainer(true);
            wc.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return wc;
        }

        List<Field> RealTimeFields;
        List<LabelConfig> RealTimeConfig;
        /// <summary>
        /// Holds the last accepted keyboard result; it is replaced only when the new security
        /// passes the IsBad check.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = null;
        /// <summary>
        /// e.Parameter must be a KeyboardElfResultCastArgs, because its new_security is read with
        /// no null check.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var new_sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            // A bad security is ignored entirely, and page state is left as it was.
            if (!new_sec.IsBad)
            {
                pre_args = e.Parameter as KeyboardElfResultCastArgs;
                security = new_sec;
                StockWarn.GetInstance.security = new_sec;

                // When no bottom tab is selected, the first visible tab is chosen. If no tab is
                // visible, index 0 is forced instead.
                if (BottomContainer.SelectedIndex < 0)
                {
                    foreach (var nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible == true))
                    {
                        nextitem.IsSelected = true;
                        break;
                    }

                    if (BottomContainer.SelectedIndex < 0)
                    {
                        BottomContainer.SelectedIndex = 0;
                    }
                }
                // When the container is exactly 26 high and its tab content is not visible, the
                // selection is cleared again, which undoes the choice made above.
                if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
                {
                    BottomContainer.SelectedIndex = -1;
                }

                // Only these four sources can switch the chart, and only while this page is not
                // visible; the chart set is then told to show the "TREND" page.
                if (pre_args.from_type == where_from_type.搜索框 || pre_args.from_type == where_from_type.自选股 ||
                    pre_args.from_type == where_from_type.选股器 || pre_args.from_type == where_from_type.分时走势关联股票)
                {
                    if (this.IsVisible == false)
                    {
                        (this.ChartGridModule as IQuotationChartSet).change_page("TREND");
                    }
                }

                // Runs for every accepted security, whatever its source.
                ShowBottomContainer = true;

            }
        }



        /// <summary>
        /// Set by create_status_board1 when the status board container is built.
        /// </summary>
        Widget brief_board;
    }
}
