/*
 * Builds and drives the quote "brief board" panel for the current security. It hosts an embedded
 * security-brief widget inside a scroll viewer and picks which quote fields it shows and how they
 * are laid out, based on the display mode and the security's market. On each security change,
 * on_security_changed picks a field list and passes it to change_field. change_field turns each
 * field into a LabelConfig, works out the row count, decides whether the collapse dots apply, and
 * hands the result to the widget. Two other paths run on user actions. In the single-row mode,
 * clicks and a shell command collapse and expand the panel. In the 差异化 mode, a download link
 * scrapes a page for a report link and opens it in a browser window.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Media;
using System.Text.RegularExpressions;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Theme = Weldalio.UI.Theme;


namespace Module.SecurityBriefBoard
{
    /// <summary>
    /// Layout with a settable mode. Before the mode setter or anything reading dock_panel runs, the
    /// constructor must have finished building the popup, the scroll viewer and the dock panel.
    /// </summary>
    class default_layout : WidgetLayout, i_mode_settable
    {
        /// <summary>
        /// Maps fields to UI text resource keys. change_field uses these keys only in 差异化 mode,
        /// turning each matched key into a fixed wrapping tooltip on that field's label.
        /// </summary>
        public Dictionary<Field, string> FieldTooltip = new Dictionary<Field, string> { 
            {QuoteField.static_price_earnings,"SecurityBriefBoard.SYL" },
            {QuoteField.price_earnings_ttm,"SecurityBriefBoard.SYLTTM" },
            {QuoteField.MGYL,"SecurityBriefBoard.EPS" },
            {QuoteField.net_assets_per_share,"SecurityBriefBoard.MGJZC" },
            {QuoteField.MGGJJ,"SecurityBriefBoard.MGGJJ" },
            {QuoteField.MGWFPLR,"SecurityBriefBoard.MGWFPLR" },
            {QuoteField.MGXJL,"SecurityBriefBoard.MGXJL" },
            {QuoteField.ROE,"SecurityBriefBoard.ROE" },
            {QuoteField.GDZS,"SecurityBriefBoard.GDZS" },
            {QuoteField.GDRSBHL,"SecurityBriefBoard.GDRSBHL" }
        };
        /// <summary>
        /// Request and subscription handles opened by start_data_service. stop_data_service cancels
        /// every handle and then clears both lists.
        /// </summary>
        readonly List<Requestor> _requestors = new List<Requestor>();
        readonly List<Subscriptor> _subscriptor = new List<Subscriptor>();
        /// <summary>
        /// Stays non-null only while a report window is open. The window's Closed handler sets it
        /// back to null, so the next download click builds a new window.
        /// </summary>
        WebControl _browser_control;
        /// <summary>
        /// Fields whose value is shown without a label name. on_security_changed resets this list
        /// to null every time and only fills it for futures and precious-metal layouts, so a list
        /// from one market never carries over to another.
        /// </summary>
        List<Field> _fields_of_hide_lable_name;
        readonly ISecuritySettable _brief_Widget;
        readonly ScrollViewer _scroll_view;
        Label dot3 = new Label();
        DockPanel dock_panel;
        TextBlock m_tip_text_block;
        /// <summary>
        /// Height the scroll viewer is toggled to: 75 when collapsed, NaN (auto size) when
        /// expanded.
        /// </summary>
        double common_brief_height = double.NaN;
        bool is_need_dot3_visiable = true;
        /// <summary>
        /// Report listing address. The download click handler writes it just before
        /// on_show_web_dialog reads it, so the two must run in that order.
        /// </summary>
        string url = string.Empty;
        /// <summary>
        /// Transient "no report" tip. It is shown centered on the owner window, and m_tip_timer
        /// closes it two seconds after it opens.
        /// </summary>
        Popup m_popup = new Popup();
        DispatcherTimer m_tip_timer = new DispatcherTimer();
        brief_board_mode_type _mode;

        /// <summary>
        /// Display mode that drives which field lists on_security_changed picks and how
        /// change_field sizes labels. Setting it reaches into dock_panel, so it must not be set
        /// before the constructor has built the panel.
        /// </summary>
        public brief_board_mode_type mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                // Only the 单行 mode gets the initial expand/collapse hint; the other modes leave
                // the dock panel tooltip as it was.
                if (value == brief_board_mode_type.单行)
                {
                    dock_panel.set_text_tooltip("SecurityBriefBoard.CanUp");
                }
            }
        }

        /// <summary>
        /// Builds the tip popup, creates the embedded brief widget, and stacks the collapse dots
        /// under the scroll viewer in a dock panel that becomes this layout's content.
        /// </summary>
        public default_layout()
        {
            // One-shot behaviour: each tick closes the tip and stops the timer, so every Start()
            // gives exactly one two-second display.
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Tick += (sender, e) =>
            {
                m_popup.IsOpen = false;
                m_tip_timer.Stop();
            };
            m_popup.Focusable = true;
            m_popup.Width = double.NaN;
            m_popup.Height = 42;
            m_popup.AllowsTransparency = true;
            m_popup.Placement = PlacementMode.Center;
            m_popup.StaysOpen = true;
            m_popup.IsOpen = false;
            m_tip_text_block = new TextBlock();
            m_tip_text_block.set_ui_text("SecurityBriefBoard.NoReport");
            var lbl = new Label() { Padding = new Thickness(5, 2, 5, 2) };
            var bd = new Border() { CornerRadius = new CornerRadius(3) };
            bd.Child = lbl;
            bd.SetBackgroundKey("Brush.Border");
            m_popup.Child = bd;
            lbl.Content = m_tip_text_block;
            lbl.Width = double.NaN;
            lbl.MaxWidth = 450;
            lbl.Height = 40;
            m_tip_text_block.SetForegroundKey("Brush.TextHighlight");
            m_tip_text_block.SetFontSizeKey("FontSize.Biggest");
            lbl.HorizontalContentAlignment = HorizontalAlignment.Center;
            lbl.VerticalContentAlignment = VerticalAlignment.Center;
            Padding = new Thickness(4, 0, 4, 0);
            // The created widget must implement ISecuritySettable, IShowStopBrandSettable and
            // IFieldLayoutsSettable. The casts here and in change_field are used without null
            // checks, so a widget missing any of them throws.
            var widget = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            _brief_Widget = widget as ISecuritySettable;

            (_brief_Widget as IShowStopBrandSettable).IsStopShow = false;
            // mode is read here before any caller can set it, so the vertical bar starts from the
            // default value of _mode. Later layouts switch it through change_field's
            // is_show_scroll flag.
            _scroll_view = new ScrollViewer
            {
                Content = _brief_Widget,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = mode == brief_board_mode_type.差异化 ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden,
            };

            this.SetBackgroundKey("Brush.Module");
            var path = AppDomain.CurrentDomain.BaseDirectory;
            dot3 = new Label
            {
                Content = "●●●",
                Visibility = Visibility.Hidden,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(0),
            };
            dot3.SetFontSizeKey("FontSize.Smallest");
            dot3.SetForegroundKey("Brush.HighLight");
            DockPanel.SetDock(dot3, Dock.Bottom);
            // dot3 is added first and docked to the bottom. With LastChildFill, the scroll viewer
            // added last takes the remaining space above the dots.
            dock_panel = new DockPanel { LastChildFill = true, };
            dock_panel.AddChild(dot3, Dock.Bottom);
            dock_panel.AddChild(_scroll_view, Dock.Top);
            Content = dock_panel;
        }
        /// <summary>
        /// Whether the current layout is tall enough to offer collapsing. Setting it to true only
        /// enables the hand cursor, the hint and auto height; it does not collapse anything.
        /// Setting it to false hides the dots and removes the hint.
        /// </summary>
        bool NeedDot3Visiable
        {
            get
            {
                return is_need_dot3_visiable;
            }
            set
            {
                is_need_dot3_visiable = value;
                if (is_need_dot3_visiable)
                {
                    dock_panel.set_text_tooltip("SecurityBriefBoard.CanUp");
                    dock_panel.Cursor = Cursors.Hand;
                    dock_panel.Height = double.NaN;
                }
                else
                {
                    dock_panel.ToolTip = null;
                    dock_panel.Cursor = Cursors.Arrow;
                    dot3.Visibility = Visibility.Hidden;
                    // The Shanghai/Shenzhen A, B and ShanghaiRisk markets keep whatever heights
                    // they already have. Every other market is reset to auto height, because only
                    // those listed markets ever turn collapsing on (see change_field).
                    if (!current_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA,
                        Markets.ShenzhenStockB, Markets.ShanghaiRisk))
                    {
                        _scroll_view.Height = double.NaN;
                        dock_panel.Height = double.NaN;
                    }
                }
            }
        }
        /// <summary>
        /// Forces the collapsed state (scroll viewer 75, panel 80, dots visible). It does nothing
        /// in 差异化 mode or when the current layout does not need collapsing.
        /// </summary>
        public override void reset_dot3()
        {
            if (mode == brief_board_mode_type.差异化)
            {
                return;
            }

            if (!NeedDot3Visiable)
            {
                return;
            }
            // The panel is 5 taller than the scroll viewer, which leaves room for the dot row
            // docked at the bottom.
            _scroll_view.Height = 75;
            dock_panel.set_text_tooltip("SecurityBriefBoard.CanDown");
            dock_panel.Height = 80;
            dot3.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// Entry point that installs the collapse/expand handlers. Each call attaches another click
        /// handler to dock_panel, so it is meant to run once per layout instance.
        /// </summary>
        public override void RegisteredSetDot3()
        {
            set_dot3();
        }
        /// <summary>
        /// Wires a click toggle and a shell "shrink" command to collapse and expand the panel. In
        /// 差异化 mode it attaches nothing, because that mode scrolls instead of collapsing.
        /// </summary>
        private void set_dot3()
        {
            if (mode == brief_board_mode_type.差异化)
            {
                return;
            }

            // Clicks are ignored unless the current layout enabled collapsing through
            // NeedDot3Visiable.
            dock_panel.MouseLeftButtonUp += (sender, e) =>
                {
                    if ( ! is_need_dot3_visiable)
                    {
                        return;
                    }

                    // NaN never equals 75, so an auto-sized viewer becomes 75 (collapsed), and a
                    // collapsed viewer at 75 becomes NaN (expanded). Example: height NaN → 75,
                    // dots shown, panel 80; next click → NaN, dots hidden, panel auto.
                    common_brief_height = _scroll_view.Height != 75 ? 75 : double.NaN;
                    _scroll_view.Height = common_brief_height;
                    if (_scroll_view.Height == 75)
                    {
                        dock_panel.set_text_tooltip("SecurityBriefBoard.CanDown");
                        dock_panel.Height = common_brief_height + 5;
                        dot3.Visibility = Visibility.Visible;
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown,
                            new[] { "折叠盘口数据", "盘口" });
                    }
                    else
                    {
                        dot3.Visibility = Visibility.Hidden;
                        dock_panel.set_text_tooltip("SecurityBriefBoard.CanUp");
                        dock_panel.Height = double.NaN;
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown,
                            new[] { "展开盘口数据", "盘口" });
                    }
                };
            // The command only collapses and never expands. When the viewer is already at 75 it
            // leaves everything, including dot visibility, as it is.
            ExecutedRoutedEventHandler shrink_handler = (e, ec) =>
                {
                    if (_scroll_view.Height != 75)
                    {
                        common_brief_height = 75;
                        _scroll_view.Height = common_brief_height;
                        dock_panel.set_text_tooltip("SecurityBriefBoard.CanDown");
                        dock_panel.Height = common_brief_height + 5;
                    }
                };
            // The command binding is shared beyond this layout. The cast assumes
            // app_module_shrink_spage is a ConsoleCommand.
            var shrink_binding = (ConsoleCommands.app_module_shrink_spage as ConsoleCommand).command_binding;
            shrink_binding.Executed += shrink_handler;
            // Unsubscribing on Unloaded stops the command from acting on a layout that is off
            // screen.
            Unloaded += (s, e) => shrink_binding.Executed -= shrink_handler;
            // Removing the handler before re-adding it keeps only one subscription from this
            // handler when the layout is loaded again after an unload.
            Loaded += (s, e) =>
                {
                    shrink_binding.Executed -= shrink_handler;
                    shrink_binding.Executed += shrink_handler;
                };
        }

        /// <summary>
        /// True only for the Shanghai and Shenzhen fund markets. These always get a fresh layout,
        /// because their field list depends on block membership and not on market alone.
        /// </summary>
        bool is_fund_market(Market _market)
        {
            return _market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund);
        }
        /// <summary>
        /// Rebuilds the field layout for the new security, unless the new one is bad (then nothing
        /// changes) or the old and new markets share a layout group. The field list depends on mode
        /// first and market second. The layout is sent to the widget by change_field, and the
        /// security is then assigned again at the end.
        /// </summary>
        public override void on_security_changed(Security old_security)
        {
            if (current_security.IsBad)
            {
                return;
            }

            _fields_of_hide_lable_name = null;
            // Skips the rebuild when both markets fall in the same get_market_group group, for
            // example one Hong Kong stock to another (both 4). Group 0 covers every unlisted
            // market, so two unlisted markets also keep the current layout. The skip does not
            // apply after a bad previous security or for funds.
            if ( get_market_group (old_security.Market)   == get_market_group (current_security.Market)
                && !old_security.IsBad
                && !is_fund_market(current_security.Market)  
                )
            {
                _brief_Widget.Security = current_security;
                return;
            }
            // In 单行 mode the field list is chosen by market, and the first matching branch wins.
            // Lists are read in pairs across 2 columns, except the UsaIndex list, which uses 1
            // column.
            if (mode == brief_board_mode_type.单行)
            {
                if (current_security.Market == Markets.ShanghaiIndex || current_security.Market == Markets.ShenzhenIndex)
                {
                    change_field(new List<Field>
                    {
                        QuoteField.latest, QuoteField.open, 
                        QuoteField.rise_amount,QuoteField.high, 
                        QuoteField.rise_percentage, QuoteField.low, 
                        QuoteField.transaction_volume, QuoteField.volume_ratio, 
                        QuoteField.transaction_amount, QuoteField.latest_transaction_volume, 
                        QuoteField.amplitude,QuoteField.prev_close, 
                        QuoteField.total_capitalization, QuoteField.zero,
                        QuoteField.shared_capitalization, QuoteField.zero,
                        QuoteField.bid_count,QuoteField.rise_count,
                        QuoteField.ask_count, QuoteField.PPJS,
                        QuoteField.price_to_earning_ratio_new,QuoteField.fall_count,
                        QuoteField.BUYMONEY5,QuoteField.SELLMONEY5
                    }, 2);
                }
                else if (current_security.Market == Markets.BasicForeignExchange || current_security.Market == Markets.ReverseForeignExchange || current_security.Market == Markets.CrossForeignExchange)
                {
                    change_field(new List<Field>
                    {
                        QuoteField.buy_in, QuoteField.buy_out, 
                        QuoteField.open,QuoteField.prev_close, 
                        QuoteField.high,QuoteField.low,
                    }, 2);
                }
                else if (current_security.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                {
                    change_field(new List<Field>
                    {
                        QuoteField.ask_price_1, QuoteField.ask_count_1, 
                        QuoteField.bid_price_1, QuoteField.bid_count_1, 
                        QuoteField.open, QuoteField.market_capitalization,
                        QuoteField.prev_close, QuoteField.JLR,
                        QuoteField.high, QuoteField.turnover_rate,
                        QuoteField.low, QuoteField.price_to_book_ratio,
                        QuoteField.transaction_volume,QuoteField.price_to_earning_ratio_new,
                        QuoteField.year_high,QuoteField.zero,
                        QuoteField.year_low,QuoteField.zero
                    }, 2);
                }
                else if(current_security.Code.ToString().Contains("883900"))
                {
                   // Picked by a substring match on the security code rather than by market.
                   // Because the Jalsavan, Hong Kong and later checks come after it, this branch
                   // wins for any code containing that literal that reaches this point.
                   change_field(new List<Field>
                    {
                        QuoteField.latest, QuoteField.open, 
                        QuoteField.rise_amount,QuoteField.turnover_NewYestodayrate, 
                        QuoteField.rise_percentage,QuoteField.volume_ratio,
                        QuoteField.transaction_volume,QuoteField.transaction_amount,
                    }, 2);
                }
                else if(current_security.Market == Markets.JalsavanIndex)
                {
                    change_field(new List<Field>
                    {
                        QuoteField.high,QuoteField.latest_transaction_volume,
                        QuoteField.low,QuoteField.transaction_volume, 
                        QuoteField.amplitude,QuoteField.volume_ratio, 
                        QuoteField.DDJE,QuoteField.zero, 
                        QuoteField.transaction_amount,QuoteField.zero
                    }, 2);
                }
                else if (current_security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongFund, Markets.HongkongB, Markets.HongkongD,Markets.HongkongW))
                {
                    change_field(new List<Field>
                    {
                        QuoteField.open, QuoteField.market_capitalization ,
                        QuoteField.prev_close, QuoteField.transaction_amount ,
                        QuoteField.high, QuoteField.turnover_rate,
                        QuoteField.low, QuoteField.price_to_book_ratio,
                        QuoteField.amplitude, QuoteField.price_to_earning_ratio_new,
                        QuoteField.transaction_volume,QuoteField.volume_ratio,
                        QuoteField.out_volume,QuoteField.in_volume,
                        QuoteField.trading_unit,QuoteField.MGYL,
                        QuoteField.lower_spread,QuoteField.trading_count,
                        QuoteField.ZGJ52Z,QuoteField.ZDJ52Z,
                     }, 2);
                }
                else if (current_security.Market == Markets.HongkongIndex)
                {
                    change_field(new List<Field>
                    {
                        QuoteField.open, QuoteField.zero,
                        QuoteField.prev_close,QuoteField.zero,
                        QuoteField.high, QuoteField.zero,
                        QuoteField.low,QuoteField.zero,
                        QuoteField.transaction_volume,QuoteField.zero,
                    }, 2);
                }
                
                else if (current_security.Market == Markets.UsaIndex)
                {
                    change_field(new List<Field>
                    {
                        QuoteField.open, 
                        QuoteField.prev_close,QuoteField.high,
                        QuoteField.low,QuoteField.transaction_volume,
                    }, 1);
                }
                else if (current_security.Market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
                {
                    // The order-book count fields and the commission difference show only their
                    // values, sitting beside the related price or ratio label.
                    _fields_of_hide_lable_name = new List<Field>() { 
                        QuoteField.futures_commission_difference,QuoteField.ask_count_1,
                        QuoteField.bid_count_1
                    };
                    change_field(new List<Field>
                    {
                        QuoteField.futures_commission_ratio, 
                        QuoteField.futures_commission_difference, 
                        QuoteField.separator,  QuoteField.separator,
                        QuoteField.ask_price_1, QuoteField.ask_count_1, 
                        QuoteField.bid_price_1, QuoteField.bid_count_1, 
                        QuoteField.separator, QuoteField.separator,
                        QuoteField.open, 
                        QuoteField.futures_price_diff, 
                        QuoteField.upperlim, 
                        QuoteField.subject_rise, QuoteField.lowerlim, 
                        QuoteField.position_increase_daily, QuoteField.high, 
                        QuoteField.pre_posistion, QuoteField.low,                     
                        QuoteField.position_increase, QuoteField.index_futures_average, 
                        QuoteField.position, QuoteField.amplitude, 
                        QuoteField.open_close_position,  QuoteField.pre_settlement, 
                        QuoteField.latest_transaction_volume,  QuoteField.settlement_price,
                        QuoteField.transaction_volume, QuoteField.volume_ratio,  
                        QuoteField.out_volume, 
                        QuoteField.transaction_amount, QuoteField.in_volume, 
                    
                    }, 2);
                }
                else if (current_security.Market.IsOneOf(Markets.ShangHaiGold))
                {
                    change_field(new List<Field>
                    {
                         QuoteField.latest,
                       QuoteField.open,  QuoteField.futures_rise_amount,
                       QuoteField.prev_close,              QuoteField.futures_rise_percentage,
                       QuoteField.high, 
                       QuoteField.amplitude,              QuoteField.low,
                       QuoteField.latest_transaction_volume,
                       QuoteField.index_futures_average,              QuoteField.transaction_volume,
                       QuoteField.transaction_amount,            QuoteField.upperlim,
                       QuoteField.lowerlim,
                       QuoteField.settlement_price,              QuoteField.pre_settlement,
                       QuoteField.position_increase_daily,  QuoteField.position,
                       QuoteField.out_volume,
                       QuoteField.in_volume,
                    }, 2);
                 }
                else if (is_fund_market(current_security.Market))
                {
                    // Funds are split further by block membership in fund_change_field.
                    fund_change_field(current_security);
                }
                else if (current_security.Market.IsOneofBonds())
                {
                    change_field(new List<Field>
                    {
                         QuoteField.latest,
                       QuoteField.open,  QuoteField.rise_amount,
                       QuoteField.high,               QuoteField.rise_percentage,
                       QuoteField.low, 
                       QuoteField.amplitude,              QuoteField.volume_ratio,
                       QuoteField.latest_transaction_volume,
                        QuoteField.Income, QuoteField.FromID( 13,"总手"),
                        QuoteField.FromID(80, "利息"), QuoteField.FromID(19, "金额"),
                       QuoteField.FullPrice,
                       QuoteField.out_volume,
                       QuoteField.in_volume,
                    }, 2);
                 }
                else if (current_security.Market == Markets.PreciousMetal )
                {
                    _fields_of_hide_lable_name = new List<Field>() { 
                        QuoteField.ask_count_1,
                        QuoteField.bid_count_1
                    };
                    change_field(new List<Field>
                    {
                         QuoteField.ask_price_1, 
                       QuoteField.ask_count_1, 
                       QuoteField.bid_price_1, 
                       QuoteField.bid_count_1, 
                        QuoteField.separator,  QuoteField.separator,
                       QuoteField.latest,
                       QuoteField.open,  QuoteField.rise_amount,
                       QuoteField.high,               QuoteField.rise_percentage,
                       QuoteField.low, 
                       QuoteField.amplitude,              QuoteField.prev_close

                    }, 2);
                }
                else if(current_security.Market.IsOneOfNewThree())
                {
                    change_field(new List<Field>
                    {
                       QuoteField.latest,
                       QuoteField.open,  QuoteField.rise_amount,
                       QuoteField.high,               QuoteField.rise_percentage,
                       QuoteField.low, 
                       QuoteField.amplitude,QuoteField.average_price,
                       QuoteField. transaction_volume,QuoteField.turnover_rate,
                       QuoteField.transaction_amount, QuoteField.MGYL,
                       QuoteField.ZGB, QuoteField.FXSGB
                    }, 2);
                }
                else
                {
                    // Any market not matched above uses the user-customised field list held by
                    // tape_custom_manager, laid out in 2 columns.
                    List<Field> status_field = tape_custom_manager.current.status_field;
                    change_field(status_field, 2);
                }
            }
            else if (mode == brief_board_mode_type.完整)
            {
                // Single column with vertical scrolling turned on.
                change_field(new List<Field>
                {
                    QuoteField.trading_unit,QuoteField.lower_spread,
                    QuoteField.trading_count,QuoteField.ZGJ52Z,QuoteField.ZDJ52Z,
                }, 1,true);
            }
            else if (mode == brief_board_mode_type.标准)
            {
                // The same field is listed twice in one column, with scrolling on.
                change_field(new List<Field>
                {
               QuoteField.m_nflag,QuoteField.m_nflag,
                }, 1,true );
            }
            else if(mode == brief_board_mode_type.差异化)
            {
                // 差异化 mode: New Third Board markets, the HongkongStock market, and everything else
                // each get their own single-column, scrolling list. Only the last list includes
                // the CWGXSJ download row and most of the FieldTooltip fields.
                if (current_security.Market.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT))
                {
                    change_field(new List<Field>
                {
                    QuoteField. ZQJB,
                    QuoteField.FromID(127,"转让类型"), QuoteField.SCFC ,
                    QuoteField.ZSSSL, QuoteField.TPBZ,
                    QuoteField.HBZL, QuoteField.HYZL
                    }, 1, true);
                }
                else if(current_security.Market.IsOneOf(Markets.HongkongStock))
                {
                    change_field(new List<Field>
                   {
                        QuoteField.static_price_earnings,QuoteField.price_to_book_ratio,
                        QuoteField.JLR, QuoteField.dynamic_earnings_per_share,
                        QuoteField.net_assets_per_share, QuoteField.market_capitalization,
                        QuoteField.LTSZ, QuoteField.ZGB,
                        QuoteField.outstanding_shares, QuoteField.zylrl,
                        QuoteField.jzcsyl, QuoteField.ZCFZBL
                   }, 1, true);
                }
                else
                {
                    change_field(new List<Field>
                    {
                        QuoteField.CWGXSJ, QuoteField.separator,
                        QuoteField.ZYZB, QuoteField.static_price_earnings,QuoteField.price_earnings_ttm,
                        QuoteField.MGYL, QuoteField.net_assets_per_share,
                        QuoteField.MGGJJ, QuoteField.MGWFPLR,
                        QuoteField.ROE, QuoteField.GDZS,
                        QuoteField.GDRSBHL,QuoteField.separator,
                        QuoteField.LRB,QuoteField.ZYYWSR,
                        QuoteField.ZYZZL, QuoteField.ZYYWLR, 
                        QuoteField.YYLRZZL, QuoteField.JLR,
                        QuoteField.JLRZZL,QuoteField.separator,
                        QuoteField.ZCFZB, QuoteField.ZCZJ,
                        QuoteField.FZHJ, QuoteField.total_shareholders_equity,
                        QuoteField.separator,QuoteField.XJLLB,
                        QuoteField.JYJE, QuoteField.TZXJLJE,
                        QuoteField.CZXJLJE,
                   }, 1, true);
            }
            }
            else if (mode == brief_board_mode_type.详细)
            {
                // Requires tape_custom_manager's tab page definitions to contain an entry named
                // "gsgy" with at least two fields whose related objects are IwencaiField.
                // Otherwise Find or the indexing or copy calls throw. Only the copy of the first
                // field is renamed before it is laid out.
                moduleinfo modulein = tape_custom_manager.current.tab_page_definition.Find(item => item.ModuleName == "gsgy");
                IwencaiField iwf_profile = modulein.fields[0].related_obj as IwencaiField;
                IwencaiField iwf_mainb = modulein.fields[1].related_obj as IwencaiField;
                var iwf_extra = iwf_profile.copy();
                iwf_extra.DisplayName = "主营业务";
                var iwf2_extra = iwf_mainb.copy();
                change_field(new List<Field>
                {
                    QuoteField.GSJBXX,QuoteField.zero,
                    iwf_extra,QuoteField.zero,
                    iwf2_extra,QuoteField.zero,
                    QuoteField.CWGXSJ,QuoteField.zero,
                    QuoteField.separator,QuoteField.separator,
                    QuoteField.ZYZB,QuoteField.zero,
                    QuoteField.static_price_earnings,QuoteField.price_earnings_ttm,
                    QuoteField.MGYL, QuoteField.net_assets_per_share,
                    QuoteField.MGWFPLR, QuoteField.ROE,
                    QuoteField.GDZS,QuoteField.MGGJJ,
                    QuoteField.separator,QuoteField.separator,
                    QuoteField.LRB,QuoteField.zero,
                    QuoteField.ZYYWSR,QuoteField.ZYZZL, 
                    QuoteField.ZYYWLR, QuoteField.YYLRZZL,
                    QuoteField.JLR,QuoteField.JLRZZL,
                    QuoteField.separator,QuoteField.separator,
                    QuoteField.ZCFZB,QuoteField.zero,
                    QuoteField.ZCZJ,
                    QuoteField.FZHJ, QuoteField.total_shareholders_equity,
                    QuoteField.zero,QuoteField.XJLLB,
                    QuoteField.zero,QuoteField.JYJE,
                    QuoteField.TZXJLJE,QuoteField.CZXJLJE,
                   
                }, 2, true);
            }

            // Every mode branch that rebuilt the layout has already set this inside change_field.
            // An unmatched mode value skips change_field, so only this assignment runs.
            _brief_Widget.Security = current_security;
        }

        /// <summary>
        /// Buckets markets that share one 单行 layout, so that switching within a bucket keeps the
        /// layout. Checks run in order, and the first match wins. Example: UsaNyse and UsaNasdaqQ
        /// both return 2. Any market not listed returns 0.
        /// </summary>
        static int get_market_group (Market market)
        {
            if (market == Markets.ShanghaiIndex || market == Markets.ShenzhenIndex)
            {
                return 1;
            }
            else if (market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
            {
                return 2;
            }
            else if (market == Markets.JalsavanIndex)
            {
                return 3;
            }
            else if (market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongFund,
                Markets.HongkongB, Markets.HongkongD, Markets.HongkongW))
            {
                return 4;
            }
            else if (market == Markets.HongkongIndex)
            {
                return 5;
            }
            else if (market == Markets.UsaIndex)
            {
                return 6;
            }
            else if (market.IsFutureOrSpot())
            {
                return 7;
            }
            else if (market == Markets.ShenzhenFund || market == Markets.ShanghaiFund)
            {
                return 8;
            }
            else if (market == Markets.BasicForeignExchange || market == Markets.ReverseForeignExchange
                || market == Markets.CrossForeignExchange)
            {
                return 9;
            }
            // 0 is a shared catch-all, so all unlisted markets count as one group in
            // on_security_changed.
            return 0;
        }

        /// <summary>
        /// Picks a 2-column fund layout by block membership. Closed funds are checked first, then
        /// ETFs, then t_zero/lofs funds; any other fund falls to the last list. The closed-fund and
        /// fallback lists are identical field for field.
        /// </summary>
        public void fund_change_field(Security current_security)
        {
            if (collection_profile.is_security_belong_block(current_security, Blocks.sh_sz_close_fund))
            {
                change_field(new List<Field>
                {
                    QuoteField.open, QuoteField.JJJZ,
                    QuoteField.high, QuoteField.market_capitalization,
                    QuoteField.low, QuoteField.turnover_rate,
                    QuoteField.average_price, QuoteField.upperlim,
                    QuoteField.amplitude, QuoteField.lowerlim,
                    QuoteField.latest_transaction_volume, QuoteField.volume_ratio,
                    QuoteField.transaction_volume, QuoteField.out_volume,
                    QuoteField.transaction_amount, QuoteField.in_volume,
                }, 2);
            }
            else if (collection_profile.is_security_belong_block(current_security, Blocks.etf_fund))
            {
                change_field(new List<Field>
                {
                    QuoteField.open, QuoteField.YJLX,
                    QuoteField.high, QuoteField.ETFYJ,
                    QuoteField.low, QuoteField.market_capitalization,
                    QuoteField.average_price, QuoteField.ETFYJL,
                    QuoteField.amplitude, QuoteField.HQSYL,
                    QuoteField.latest_transaction_volume, QuoteField.ETFJZZD,
                    QuoteField.transaction_volume, QuoteField.ETFJZZDF,
                    QuoteField.transaction_amount, QuoteField.upperlim,
                    QuoteField.in_volume, QuoteField.lowerlim,
                    QuoteField.out_volume, QuoteField.volume_ratio,
                }, 2);
            }
            else if (collection_profile.is_security_belong_block(current_security, Blocks.t_zero_fund) ||
                collection_profile.is_security_belong_block(current_security, Blocks.lofs_fund))
            {
                change_field(new List<Field>
                {
                    QuoteField.open, QuoteField.JJJZ,
                    QuoteField.high, QuoteField.HQSYL2   ,
                    QuoteField.low, QuoteField.market_capitalization,
                    QuoteField.average_price, QuoteField.upperlim,
                    QuoteField.amplitude, QuoteField.lowerlim,
                    QuoteField.latest_transaction_volume, QuoteField.volume_ratio,
                    QuoteField.transaction_volume, QuoteField.out_volume,
                    QuoteField.transaction_amount, QuoteField.in_volume,
                }, 2);
            }
            else
            {
                change_field(new List<Field>
                {
                    QuoteField.open, QuoteField.JJJZ,
                    QuoteField.high, QuoteField.market_capitalization,
                    QuoteField.low, QuoteField.turnover_rate,
                    QuoteField.average_price, QuoteField.upperlim,
                    QuoteField.amplitude, QuoteField.lowerlim,
                    QuoteField.latest_transaction_volume, QuoteField.volume_ratio,
                    QuoteField.transaction_volume, QuoteField.out_volume,
                    QuoteField.transaction_amount, QuoteField.in_volume,
                }, 2);
            }
        }

        /// <summary>
        /// Turns a field list into a SecurityFieldAndLayouts and applies it to the widget. Each
        /// field gets a LabelConfig with format, colour, offset and visibility. A FieldID of 0
        /// merges into the previous label, and 差异化 mode adds tooltips and a download row. The row
        /// count comes from the field count and column_count. column_count must be nonzero, because
        /// it is a divisor below.
        /// </summary>
        void change_field(ICollection<Field> fields, uint column_count, bool is_show_scroll = false, bool is_need_push = true)
        {
            // Fields is the caller's collection itself, so the field order in each list above is
            // exactly the label order.
            SecurityFieldAndLayouts old_fields_and_layouts = new SecurityFieldAndLayouts
            {
                isWhereFrom = BriefBoardType.Normal,
                Fields = fields,
                LabelLayout =
                    {
                        label_configs = new List<LabelConfig>(),
                        column_count = column_count,
                    }
            };

            LabelConfig lastLabelConfig = null;
            // lastLabelConfig carries the previous field's config forward, so a zero-ID entry can
            // widen the label before it.
            for (int i = 0; i < old_fields_and_layouts.Fields.Count; i++)
            {
                var item = old_fields_and_layouts.Fields.ElementAt(i);
                FieldValueFormat f_format;
                // Fields without a registered format or colour fall back to Default formatting and
                // to colouring against the previous close.
                if (!FieldConvertors.TextMap.TryGetValue(item, out f_format))
                {
                    f_format = FieldValueFormat.Default;
                }
                FieldValueColor f_color;
                if (!FieldConvertors.ColorMap.TryGetValue(item, out f_color))
                {
                    f_color = FieldValueColor.CompareAgainstPreClose;
                }
                var fsize = Theme.ResourceAsBaseType<double>("FontSize.Normal");
                var name = item.FieldUniqueID;
                // Fields registered in Helpers.ExtentionField get the second tuple item appended
                // to their name before it is measured.
                if (Helpers.ExtentionField.Keys.Contains(item))
                {
                    name = name + Helpers.ExtentionField[item].Item2;
                }
                var name_size = OS.make_formatted_text(name, QuickBrushes.DataAxisLabel, fsize);

                // Only single-column layouts get an offset: 125 normally, 0 in 差异化 mode.
                // Multi-column layouts keep 0.
                int dx = 0;
                if (old_fields_and_layouts.LabelLayout.column_count == 1)
                {
                    if (mode == brief_board_mode_type.差异化)
                    {
                        dx = 0;
                    }
                    else
                    {
                        dx += 125;
                    }
                }
                var is_show = true;
                // Stays true unless the current layout filled the hide list and this field is in
                // it.
                if (_fields_of_hide_lable_name != null)
                {
                    is_show = !_fields_of_hide_lable_name.Contains(item);
                }

                // A FieldID of 0 is treated as a filler after a real field. The previous label
                // spans two columns and moves 119 further right, and the filler itself is hidden.
                // Example: open followed by a zero-ID field gives one wide open label and one
                // hidden slot. A zero-ID field first in the list has no previous label and keeps
                // its normal config.
                if (item.FieldID == 0 && lastLabelConfig != null)
                {
                    lastLabelConfig.IsSpan2Columns = true;
                    lastLabelConfig.dx += 119;
                    dx = 0;
                    is_show = false;

                }
                var label_config = new LabelConfig(dx, is_show, f_color, f_format);
                // HYZL, TPBZ and every IwencaiField replace the config built above with a fixed
                // right-aligned, bold label at offset 170. The result of the merge logic for these
                // fields is discarded.
                if (item.Equals(QuoteField.HYZL) || item.Equals(QuoteField.TPBZ) || item is IwencaiField)
                {
                    label_config = new LabelConfig(170, double.NaN, is_show, f_color, f_format,
                        HorizontalAlignment.Right, VerticalAlignment.Center, "FontSize.Normal") { bold_font = true };
                }
                
                // Tooltip setup here is only in 差异化 mode. A field found in FieldTooltip gets a
                // fixed, 360-wide wrapping tooltip loaded from its resource key.
                if (mode == brief_board_mode_type.差异化)
                {
                    string tooltip;
                    if (FieldTooltip.TryGetValue(item, out tooltip))
                    {
                        TextBlock tip3 = new TextBlock();
                        tip3.set_ui_text(tooltip);
                        tip3.Width = 360;
                        tip3.TextWrapping = TextWrapping.Wrap;
                        label_config.is_show_tip = true;
                        label_config.is_tip_fixed = true;
                        label_config.tooltip = tip3;
                    }

                    // The CWGXSJ field is drawn as a custom panel: a time label on the left, and
                    // on the right a download link that changes brush on hover.
                    if (item.Equals(QuoteField.CWGXSJ))
                    {
                        var urlFormat = "{0}/{1}/finance.html";
                        DockPanel container = new DockPanel { LastChildFill = false };
                        Label time = new Label { Content = "" };
                        Label download = new Label();
                        download.set_ui_text("SecurityBriefBoard.DownReport");
                        WeldalioIcon image = new WeldalioIcon("DrawingGroup.FinancialDownload", "Brush.Text", "Brush.ExtraHighLight");
                        DockPanel dock_panel_cai = new DockPanel();
                        dock_panel_cai.MouseLeave += (s, e) =>
                        {
                            download.SetForegroundKey("Brush.Text");
                            image.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Text");
                        };
                        dock_panel_cai.MouseEnter += (s, e) =>
                        {
                            download.SetForegroundKey("Brush.ExtraHighLight");
                            image.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.ExtraHighLight");
                        };
                        download.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        Label imagelabel = new Label { Content = image, Height = 18, Width = 18, Padding = new Thickness(2) };
                        dock_panel_cai.AddChild(imagelabel, Dock.Right);
                        dock_panel_cai.AddChild(download, Dock.Right);
                        // The click builds a report period label from the time label's text and
                        // opens the report search. It needs the text to be empty or at least six
                        // characters long, because Substring throws on shorter text.
                        dock_panel_cai.MouseLeftButtonDown += (sender, e) =>
                        {
                            string date = string.Empty;
                            string qu = string.Empty;
                            string kind = string.Empty;
                            // An empty label leaves date and kind empty, which sends
                            // on_show_web_dialog straight to its newest-report fallback.
                            if (!string.IsNullOrEmpty(time.Content.ToString()))
                            {
                                date = time.Content.ToString().Substring(0, 4) + "年";
                                Regex ObjRegex = new Regex("[0-9]");
                                // For all-digit text, characters 4–5 are a month, bucketed into
                                // four literals: 1–3, 4–6, 7–9, and anything else. Example:
                                // "202309" gives month 9, the third bucket. "202312" gives the
                                // fourth, which the switch below leaves as is.
                                if (ObjRegex.Matches(time.Content.ToString()).Count == time.Content.ToString().Length)
                                {
                                    qu = time.Content.ToString().Substring(4, 2);
                                    int num = int.Parse(qu);
                                    if (num >= 1 && num <= 3)
                                    {
                                        qu = "一";
                                    }
                                    else if (num >= 4 && num <= 6)
                                    {
                                        qu = "中";
                                    }
                                    else if (num >= 7 && num <= 9)
                                    {
                                        qu = "三";
                                    }
                                    else
                                    {
                                        qu = "年";
                                    }
                                }
                                else
                                {
                                    // Text containing any non-digit is read differently: the
                                    // single character at index 5 becomes the period literal.
                                    qu = time.Content.ToString().Substring(5, 1);
                                }
                                kind = qu;
                                // Three of the period literals are expanded into longer search
                                // words. Any other value, including the fourth bucket, is used
                                // unchanged.
                                switch (qu)
                                {
                                    case "一":
                                        kind = "第一";
                                        break;
                                    case "中":
                                        kind = "半年";
                                        break;
                                    case "三":
                                        kind = "第三";
                                        break;
                                }
                            }
                            
                            // Writes the shared url field that on_show_web_dialog fetches next.
                            // The action report is sent even when the security is bad.
                            url = string.Format(urlFormat, "http://basic.finance.example", this.current_security.Code);
                            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown,
                                new[] { "财报下载", "财务", "盘口" });
                            // For BadSecurity the url has been set and the action sent, but no
                            // dialog opens.
                            if (this.current_security != Security.BadSecurity)
                            {
                                on_show_web_dialog(date + kind);
                            }
                        };
                        container.AddChild(dock_panel_cai, Dock.Right);
                        container.AddChild(time, Dock.Left);
                        label_config.is_custom = true;
                        label_config.customPanel = container;
                        label_config.ValueFormat = FieldValueFormat.SecurityTimeMonth;
                        // The time label keeps its own config in Tag, which ties the custom panel
                        // to its field config.
                        time.Tag = label_config;
                        
                    }

                }
                // Every label, including merged and special ones, gets the same small left margin.
                label_config.margin_th = new Thickness(4, 0, 0, 0);
                lastLabelConfig = label_config;
                old_fields_and_layouts.LabelLayout.label_configs.Add(label_config);
            }
            
            // Rows are rounded up. Example: 15 fields in 2 columns gives 15/2 = 7 with remainder
            // 1, so 8 rows. 24 fields give exactly 12.
            var remainder = fields.Count % (int)column_count;
            var lineNumber = (uint)(fields.Count / column_count);
            if (remainder > 0)
            {
                old_fields_and_layouts.LabelLayout.row_count = lineNumber + 1;
            }
            else
            {
                old_fields_and_layouts.LabelLayout.row_count = lineNumber;
            }

            if (mode == brief_board_mode_type.单行)
            {
                var is_belong = current_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                    Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk);
                // Collapsing is offered only in 单行 mode, only for more than 3 rows, and only on
                // the listed markets. Example: a Shanghai A stock with 24 fields in 2 columns has
                // 12 rows, so it becomes true. The non-short-circuit & evaluates both sides, which
                // is harmless for two booleans.
                NeedDot3Visiable = old_fields_and_layouts.LabelLayout.row_count > 3 & is_belong;
            }
            else if (mode == brief_board_mode_type.差异化)
            {
                dot3.Visibility = Visibility.Hidden;
            }
            // Only turns vertical scrolling on. Nothing in this class sets it back to Hidden after
            // construction, so it stays Auto for later layouts too.
            if (is_show_scroll)
            {
                _scroll_view.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                _scroll_view.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }

            // The layout is handed over before the security is set, so the widget already has the
            // new fields when the security changes.
            old_fields_and_layouts.IsNeedPush = is_need_push;
            ((IFieldLayoutsSettable)_brief_Widget).fields_and_layouts = old_fields_and_layouts;

            _brief_Widget.Security = current_security;
        }

        /// <summary>
        /// Looks for a report PDF link on the page at url and shows it in a browser window. It
        /// first tries a link matching the requested period, then falls back to the newest PDF on
        /// the page. If nothing is found, or anything throws, it shows the two-second "no report"
        /// tip instead.
        /// </summary>
        private void on_show_web_dialog(string content)
        {
            // Anchors the tip to the owning window, so PlacementMode.Center centres it there.
            m_popup.PlacementTarget = Window.GetWindow(this);
            WeldalioWindow web_window = null;

            string web_url = string.Empty;
            int is_can_show_web = 0;
            try
            {
                // A blocking fetch on the UI thread. Any exception from the fetch or the parsing
                // below is caught and shows the tip.
                var a = WebRequestHelper.Get(url);
                Regex urlRegex = new Regex(@"(http://disclosure.szse.cn/|http://static.sse.com.cn/).*?" + content);
                Regex urlRegex_Date = new Regex(@"(http://disclosure.szse.cn/|http://static.sse.com.cn/).*?(PDF|pdf)");
                Match match = urlRegex.Match(a);

                // An empty period forces the fallback, even if the match below succeeds and sets
                // web_url.
                if (string.IsNullOrEmpty(content))
                {
                    is_can_show_web = 1;
                }

                if (match == null || string.IsNullOrEmpty(match.Value))
                {
                    is_can_show_web = 1;

                }
                else
                {
                    // The first match may run past the PDF link, so it is narrowed to the shortest
                    // span from the host prefix to the first PDF/pdf.
                    var match2 = urlRegex_Date.Match(match.Value);
                    if (match2 == null || string.IsNullOrEmpty(match2.Value))
                    {
                        is_can_show_web = 1;
                    }
                    else
                    {
                        web_url = match2.Value;                       
                    }
                }

                // Fallback: takes the path segment just before each PDF's file name as a date and
                // keeps the greatest one.
                if (is_can_show_web == 1) // 没有今年
                {
                    MatchCollection matchs2 = urlRegex_Date.Matches(a);
                    List<CaiReport> list = new List<CaiReport>();
                    foreach (Match url_temp in matchs2)
                    {
                        // Example: for "p/q/20230428/r.pdf", the last "/" is at 12, so
                        // datelastindex is 11. The last "/" in the first 11 characters is at 3, so
                        // dateindex is 4. The extracted segment is "20230428".
                        int datelastindex = url_temp.Value.LastIndexOf("/") - 1;
                        int dateindex = url_temp.Value.Substring(0, datelastindex).LastIndexOf("/") + 1;
                        string date = url_temp.Value.Substring(dateindex, datelastindex - dateindex + 1);
                        list.Add(new CaiReport { Date = date, Url = url_temp.Value });
                    }

                    // Dates are compared as strings. With no PDF links, FirstOrDefault returns
                    // null, the .Url access throws, and the catch shows the tip.
                    web_url = list.OrderByDescending(it =>it.Date).FirstOrDefault().Url;
                    if (string.IsNullOrEmpty(web_url))
                    {
                        is_can_show_web = 1;
                    }
                    else
                    {
                        is_can_show_web = 0;
                    }

                }
                // Flag value 1 means no usable link was found.
                if (is_can_show_web == 1)
                {
                    m_popup.IsOpen = true;
                    m_tip_timer.Start();
                    return;
                }
            }
            catch (Exception)
            {
                // Any failure during the fetch or parsing ends the same way as "not found": the
                // tip shows for two seconds.
                m_popup.IsOpen = true;
                m_tip_timer.Start();
                return;
            }


            // One browser window at a time. The first successful lookup builds a hidden window,
            // loads the URL, then shows it. Later lookups while it is open reuse the same browser
            // and only navigate it.
            if (_browser_control == null)
            {
                _browser_control = new WebControl(ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard));

                if (web_window == null)
                {
                    web_window = new WeldalioWindow(true, false);
                    web_window.EnableEscapeQuit();
                    web_window.Width = 950;
                    web_window.Height = 700;
                    web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    web_window.Owner = Window.GetWindow(this) as WeldalioWindow;
                    web_window.ShowInTaskbar = false;
                    web_window.Visibility = Visibility.Hidden;

                    web_window.Loaded += (sender2, e2) =>
                    {
                        web_window.SetTitleContent("");
                        web_window.Title = "财报";
                        web_window.MinimizeButton.Visibility = Visibility.Hidden;
                    };
                    // Closing the window disposes the browser and clears the field, so the next
                    // lookup builds a fresh window.
                    web_window.Closed += (sender3, e3) =>
                    {
                        _browser_control?._webbrowser.Dispose();
                        _browser_control = null;
                        web_window = null;
                    };
                }

                web_window.Content = _browser_control;
                _browser_control._webbrowser.Navigate(web_url);

                web_window.Visibility = Visibility.Visible;
            }
            else
            {
                // Reuses the open window's browser, so a second report replaces the first.
                _browser_control._webbrowser.Navigate(web_url);
            }
        }

        /// <summary>
        /// Runs only for futures/spot markets. It fetches prev_close and latest once, then
        /// subscribes to updates for a fixed set of three securities.
        /// </summary>
        public override void start_data_service()
        {
            if (current_security.Market.IsFutureOrSpot())
            {
                Security[] securities = new[]
                { 
                     Security.FromString("USHI1B0016"), //IF当月
                     Security.FromString("USHI1B0905"), //TF主连
                     Security.FromString("USZI399300")};//沪深300

                QuoteField[] fields = new[] { 
                        QuoteField.prev_close,
                        QuoteField.latest,
                    };
                // Both handles are kept so stop_data_service can cancel them. Calling start twice
                // without a stop adds a second pair, and stop then cancels both pairs.
                _requestors.Add(DataService.Current.Provider.SendRequest(new RealtimeRequestArgs(securities, fields)));
                _subscriptor.Add(DataService.Current.Provider.SendSubscription(new GenericSubscriptionArgs("brief_board.start", securities, fields)));
            }
        }

        /// <summary>
        /// Rebuilds with the user's custom status fields in 2 columns, then points the widget at
        /// the given security. That overrides the current_security that change_field assigned.
        /// </summary>
        public override void resload_default_layout(Security cursecurity)
        {
            List<Field> status_field = tape_custom_manager.current.status_field;
            change_field(status_field, 2);
            _brief_Widget.Security = cursecurity;
        }
        /// <summary>
        /// Cancels and clears every open request and subscription, so a repeated call finds empty
        /// lists and does nothing.
        /// </summary>
        public override void stop_data_service()
        {
            foreach(var requestor in _requestors)
            {
                requestor.Cancel();
            }
            _requestors.Clear();
            foreach (var subscribe in _subscriptor)
            {
                subscribe.Cancel();
            }
            _subscriptor.Clear();
        }
    }
}
