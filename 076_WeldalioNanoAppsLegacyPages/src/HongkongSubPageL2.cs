using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
#if !Client
#endif
using Weldalio.DataModel.Business;
using Weldalio.Table;
#if !Client
using Weldalio.Widgets;
#endif
using System.Windows;
using System.Windows.Controls;
using static Weldalio.Sdk.ModuleModel.ModuleHost;

namespace Weldalio.NanoApps.LegacyPages
{
    public class HongkongSubPageL2 : QuotationSubPage, ISubPageHandlers, IWeekEventFont
    {

        private Sdk.FuturesLayout RightLayouterChild0;
        private Sdk.FuturesLayout RightLayouterChild1;

        private SecurityFieldAndLayouts MakeCWLayout()
        {
            var securityFieldAndLayouts = new SecurityFieldAndLayouts()
            {
                Fields = new List<Field>()
                  {
                      new QuoteField(2946,"市盈率（静）"),
                      QuoteFields.price_earnings_ttm,
                      new QuoteField(2947,"市净率"),
                      new QuoteField(619,"净利润"),
                      new QuoteField(1002,"每股收益"),
                      QuoteFields.net_assets_per_share,
                      QuoteFields.market_capitalization,
                      new QuoteField(3475914,"流通市值"),
                      QuoteFields.ZGB,
                      new QuoteField(407,"流通股本"),
                      new QuoteField(3279305,"主营利润率"),
                      new QuoteField(1015,"净资产收益率"),
                      new QuoteField(2034121,"资产负债率") 
                  },
            };

            securityFieldAndLayouts.LabelLayout.column_count = 1;
            securityFieldAndLayouts.LabelLayout.row_count = 13;
            securityFieldAndLayouts.isWhereFrom = BriefBoardType.KeyboardToHongkongJJL2;
            securityFieldAndLayouts.LabelLayout.label_configs = new List<LabelConfig>()
                  {
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_BOARD, FieldValueColor.C1, false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_BOARD, FieldValueColor.C1, false),
                      new LabelConfig(0.0,true, FieldValueColor.RiseFall, FieldValueFormat.FMT_BILLION, FieldValueColor.C1, false),
                      new LabelConfig(0.0,true, FieldValueColor.Bold, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1, false),
                      new LabelConfig(0.0,true, FieldValueColor.Orange, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
                      new LabelConfig(0.0,true, FieldValueColor.Bold, FieldValueFormat.FMT_BILLION, FieldValueColor.C1, false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1 , false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1 , false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1 , false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1 , false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_PERCENT, FieldValueColor.C1 , false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_PERCENT, FieldValueColor.C1 , false),
                      new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_PERCENT, FieldValueColor.C1 , false)
                  };

            int idx = 0;
            double fontSize = Fonts.Normal;
            foreach (var field in securityFieldAndLayouts.Fields)
            {
                var ft = Fonts.MakeFormattedText(field.DisplayName, Brushes[BrushKeys.C1], fontSize);
                int length = 0;
                securityFieldAndLayouts.LabelLayout.label_configs[idx].Width = length;
                securityFieldAndLayouts.LabelLayout.label_configs[idx].field_left_padding = new Thickness(4,0,0,0);
                securityFieldAndLayouts.LabelLayout.label_configs[idx].margin_th = new Thickness(4,0,4,0);
                idx++;
            }

            return securityFieldAndLayouts;
        }

        private SecurityFieldAndLayouts MakeJiaoYiDanWeiLayout()
        {
            var securityFieldAndLayouts = new SecurityFieldAndLayouts()
            {
                Fields = new List<Field>()
                {
                    QuoteFields.trading_unit,
                    QuoteFields.lower_spread,
                    QuoteFields.trading_count,
                    new QuoteField(970,"52周最高价"),
                    new QuoteField(971,"52周最低价")
                },
            };

            securityFieldAndLayouts.LabelLayout.column_count = 1;
            securityFieldAndLayouts.LabelLayout.row_count = 5;
            securityFieldAndLayouts.isWhereFrom = BriefBoardType.KeyboardToHongkongJJL2;
            securityFieldAndLayouts.LabelLayout.label_configs = new List<LabelConfig>()
            {
                new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_DEC, FieldValueColor.C1, false),
                new LabelConfig(0.0,true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
                new LabelConfig(0.0,true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1, false),
                new LabelConfig(0.0,true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
                new LabelConfig(0.0,true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false)
            };

            int idx = 0;
            double fontSize = Fonts.Normal;
            foreach (var field in securityFieldAndLayouts.Fields)
            {
                var ft = Fonts.MakeFormattedText(field.DisplayName, Brushes[BrushKeys.C1], fontSize);
                int length = 0;
                securityFieldAndLayouts.LabelLayout.label_configs[idx].Width = length;
                securityFieldAndLayouts.LabelLayout.label_configs[idx].field_left_padding = new Thickness(4,0,0,0);
                securityFieldAndLayouts.LabelLayout.label_configs[idx].margin_th = new Thickness(4,0,4,0);
                idx++;
            }

            return securityFieldAndLayouts;
        }

        //实时指标区域fields
        List<Field> RealTimeFields = new List<Field>() {
            QuoteFields.latest,
            QuoteFields.average_price,
            QuoteFields.rise_amount,
            QuoteFields.open,
            QuoteFields.rise_percentage,
            QuoteFields.high,
            QuoteFields.amplitude,
            QuoteFields.low,
            QuoteFields.transaction_volume,
            QuoteFields.volume_ratio,
            QuoteFields.transaction_amount,
            QuoteFields.turnover_rate,
            QuoteFields.out_volume,
            QuoteFields.in_volume,
        };

        List<LabelConfig> RealTimeConfig = new List<LabelConfig>()
        {
            new LabelConfig(0.0, true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Bold, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Bold, FieldValueFormat.FMT_PERCENT, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Stable, FieldValueFormat.FMT_PERCENT_EX, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.RiseFall, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Stable, FieldValueFormat.FMT_DATA_2, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Stable, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Stable, FieldValueFormat.FMT_PERCENT_EX, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.RiseFall, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1, false),
            new LabelConfig(0.0, true, FieldValueColor.Green, FieldValueFormat.FMT_NORMAL, FieldValueColor.C1, false),
        };

        private Weldalio.Sdk.KeyboardElfResultCastArgs pre_args = new Sdk.KeyboardElfResultCastArgs();
        public HongkongSubPageL2(string Key)
        {
            this.page_name = Key;

            var rootLayout = MakeRootLayouter();
            rootLayout.DivideToChilds(Dock.Left, new GridLength(100.0, GridUnitType.Star), GridLength.Auto);
            var left_chargroup_layouter = rootLayout.ChildCell_0;
            this.right_layouter = rootLayout.ChildCell_1;

            left_chargroup_layouter.DivideToChilds(Dock.Top, new GridLength(100.0, GridUnitType.Star), GridLength.Auto);
            var chart_layouter = left_chargroup_layouter.ChildCell_0;
            this.bottom_layouter = left_chargroup_layouter.ChildCell_1;
            chart_layouter.SetContent(MakeChargroup());
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            BottomContainer.AddRightControl(btn_lgt);

            this.right_layouter.DivideToChilds(Dock.Left,
                new GridLength(50.0, GridUnitType.Star),
                new GridLength(50.0, GridUnitType.Star));
            RightLayouterChild0 = right_layouter.ChildCell_0;
            RightLayouterChild0.Width = 253;
            RightLayouterChild1 = right_layouter.ChildCell_1;
            RightLayouterChild1.Width = 252;

            RightLayouterChild0.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100.0, GridUnitType.Star));
            var right_top_layouter = RightLayouterChild0.ChildCell_0;
            var right_bottom_layouter = RightLayouterChild0.ChildCell_1;
            right_top_layouter.SetContent(MakeHeader(Key));
            right_bottom_layouter.SetContent(MakeRightBottomWidget());
            RightLayouterChild1.SetContent(MakeGrid2RightBottomWidget());

            InitRightWidh();

            this.Child = rootLayout;
        }

        private Widget MakeChargroup()
        {
            //左边指标
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return MakeChartContainer();
        }

        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                return TrendComponentTypes.HasAveragePrice | TrendComponentTypes.HasTransactionVolume;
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
                return CandleComponentTypes.HasVolume | CandleComponentTypes.HasPeriods;
            }
            set
            {
                base.CandleComponentTypes = value;
            }
        }

        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get
            {
                return CandleMenuItemsTypes.NewHands | CandleMenuItemsTypes.DrawLine;
            }
            set
            {
                base.CandleMenuItemsTypes = value;
            }
        }

        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get
            {
                return TrendMenuItemsTypes.NewHands | TrendMenuItemsTypes.VolumeStatistics;
            }
            set
            {
                base.TrendMenuItemsTypes = value;
            }
        }

        private WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer()
            {
                Height = 179.0,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };

            AddCollapseBottomBehavor(appendix_tab);

            var seats = (Widget)CreateWidget(WidgetKeys.HkSeats);
            seats.CastGroup = WidgetGroups.InLayout;
            var seats_tab = TabItemHelp.MakeTemp("Product.Seats", seats, appendix_tab);
            appendix_tab.Items.Add(seats_tab);

            var info_box = CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var info_tab = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_tab.Content = info_box;
            info_tab.Name = "资讯";
            appendix_tab.Items.Add(info_tab);
            info_tab.PreviewMouseDown += (_, e) => {set_tag_height(appendix_tab); };
            seats_tab.PreviewMouseDown+= (_, e) => {set_tag_height(appendix_tab); };
            seats_tab.IsVisibleChanged += (o, e) =>
            {
                if ((bool)e.NewValue)
                    info_box.Visibility = Visibility.Visible;
                else
                    tab_index = 0;
            };
            info_tab.IsVisibleChanged += (o, e) =>
            {
                if ((bool)e.NewValue)
                    info_box.Visibility = Visibility.Visible;
                else
                    tab_index = 0;
            };
            appendix_tab.SelectionChanged += (o, e) =>
            {
                var tb = appendix_tab.SelectedItem as TabItem;
                if (tb?.Header != null)
                    SendActionNew(tb, e.Source);
            };
            return appendix_tab;
        }

        private DockPanel MakeRightBottomWidget()
        {
            DockPanel panel = new DockPanel();
            panel.SetBackgroundKey(BrushKeys.Yellow6);

            DockPanel topBar = Makeothertags(page_name);
            panel.AddChild(topBar, Dock.Top);

            Widget bidAskBoard = MakeBidAskBoard();

            Widget trading_history = (Widget)CreateWidget(WidgetKeys.TradingHistory);
            trading_history.CastGroup = WidgetGroups.InLayout;
            trading_history.BorderThickness = new Thickness(0, 1, 0, 0);

            panel.AddChild(bidAskBoard, Dock.Top);
            panel.AddChild(trading_history, Dock.Top);

            return panel;
        }

        private DockPanel MakeGrid2RightBottomWidget()
        {
            DockPanel panel = new DockPanel();

            Widget broker_seat_onelevel = (Widget)CreateWidget(WidgetKeys.SecurityBrief);
            broker_seat_onelevel.CastGroup = WidgetGroups.InLayout;
            (broker_seat_onelevel as IFieldLayoutsSettable).fields_and_layouts = MakeJiaoYiDanWeiLayout();
            broker_seat_onelevel.BorderThickness = new Thickness(0, 1, 0, 0);

            Widget broker_seat_twolevel = (Widget)CreateWidget(WidgetKeys.HkExtra);
            broker_seat_twolevel.CastGroup = WidgetGroups.InLayout;
            broker_seat_twolevel.BorderThickness = new Thickness(0, 1, 0, 0);

            Widget CW = (Widget)CreateWidget(WidgetKeys.SecurityBrief);
            CW.CastGroup = WidgetGroups.InLayout;
            (CW as IFieldLayoutsSettable).fields_and_layouts = MakeCWLayout();
            CW.BorderThickness = new Thickness(0, 1, 0, 0);

            panel.AddChild(MakeStatusBoard(), Dock.Top);
            panel.AddChild(broker_seat_onelevel, Dock.Top);
            panel.AddChild(broker_seat_twolevel, Dock.Top);
            panel.AddChild(CW, Dock.Top);

            return panel;
        }

        private Widget brief_board;
        private Widget MakeStatusBoard()
        {
            brief_board = CreateWidget(WidgetKeys.SecurityBrief);
            brief_board.Padding = new Thickness(4, 0, 4, 0);
            var briefBoardLayout = new SecurityFieldAndLayouts()
            {
                Fields = this.RealTimeFields
            };
            briefBoardLayout.LabelLayout.column_count = 2;
            briefBoardLayout.LabelLayout.row_count = 7;
            briefBoardLayout.isWhereFrom = BriefBoardType.KeyboardToHongkongJJL2;

            briefBoardLayout.LabelLayout.label_configs = RealTimeConfig;

            var fontSize = Fonts.Normal;
            int idx = 0;
            foreach (var field in briefBoardLayout.Fields)
            {
                var ft = Fonts.MakeFormattedText(field.DisplayName, Brushes[BrushKeys.C1], fontSize);
                int length = 0;
                briefBoardLayout.LabelLayout.label_configs[idx].Width = length;
                briefBoardLayout.LabelLayout.label_configs[idx].margin_th = new Thickness(4, 0, 0, 0);
                idx++;
            }

            (brief_board as IFieldLayoutsSettable).fields_and_layouts = briefBoardLayout;
            brief_board.CastGroup = WidgetGroups.InLayout;
            return brief_board;
        }

        private Widget MakeBidAskBoard()
        {
            var widget = (Widget)Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
            (widget as ISetFields).SetFields("HongKongLevel2");
            widget.CastGroup = WidgetGroups.InLayout;
            return widget;
        }

        public void handled_keyboard_event(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var sn = (e.Parameter as Sdk.KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(sn))
                return;

            pre_args = (e.Parameter as Sdk.KeyboardElfResultCastArgs);
            security = sn;

            ChangePage(pre_args);

            WarnController.Instance.Security = sn;

            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem item in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    item.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                    BottomContainer.SelectedIndex = 0;
            }

            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
                BottomContainer.SelectedIndex = -1;
        }

        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            InitRightWidh();
        }

        private void InitRightWidh()
        {
            if (RightLayouterChild0 == null)
                return;

            if (Fonts.IsBigger)
            {
                RightLayouterChild0.Width = 290;
                RightLayouterChild1.Width = 290;
            }
            else if (Fonts.IsBiggest)
            {
                RightLayouterChild0.Width = 300;
                RightLayouterChild1.Width = 300;
            }
            else
            {
                RightLayouterChild0.Width = 253;
                RightLayouterChild1.Width = 252;
            }
        }

    }

}
