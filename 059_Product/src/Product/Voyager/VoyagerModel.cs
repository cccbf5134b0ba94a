/*
 * Builds a quote bar for one security: a brief-quote widget, a name label, and an arrow image
 * whose drawing comes from comparing the current price with yesterday's one-minute series at the
 * matching trading minute. CurrentValue is set from double field values in
 * StatusBarItem_StateBarEvent, and YesTodayValues is filled by a caller-supplied callback through
 * ResetMarketData; RefreshRiseFall combines both. Hovering opens a trend-chart popup that is built
 * once and reused, and a click that is not a right click goes to the quotation page and sends an
 * action. QuoteBarManager stacks bars in a dock panel and reads them back as a list or by
 * position.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.Context.Misc;
using Wd = Weldalio.Sdk.ModuleModel;

namespace Product.Voyager
{
    /// <summary>
    /// Plain data holder for a piece of display text with its link, font size and font colour.
    /// </summary>
    public class ad_info_item
    {
        public string text = string.Empty;
        public string ad_url = string.Empty;
        public int font_size;
        public string font_color = string.Empty;
    }

    public class QuoteBar : UserControl
    {
        /// <summary>
        /// Both flags are static, so they are shared by every QuoteBar;
        /// IsEqualsCurrentDataAndYestodayData is overwritten by each IsPriceRise call and reflects
        /// the last bar refreshed.
        /// </summary>
        public static bool IsUsefulDay = false;//对比昨日数据的时候，判断当前是否有效的一天，周六周日无
        public static bool IsEqualsCurrentDataAndYestodayData = false;//判断当前行情价格和昨日价格是否一样，一样则走平。
        /// <summary>
        /// Keyed by trading-minute index (0 to 240, as IsPriceRise computes it); ResetMarketData
        /// hands this same instance to its callback so it can be filled in place.
        /// </summary>
        public Dictionary<int, double> YesTodayValues = new Dictionary<int, double>();//获取的昨日一分钟数据
        public DockPanel ControllerForDock = new DockPanel() { LastChildFill = false };//控件模板Dock面板
        public Image ArrowImage = new Image();//涨跌幅图标存放控件

        /// <summary>
        /// 下箭头
        /// </summary>
        public string DownArrowResKey = "DrawingGroup.TradeDownArrowGreen";
        /// <summary>
        /// 上箭头
        /// </summary>
        public string UpArrowResKey = "DrawingGroup.TradeUpArrowRise";
        public double CurrentValue = 0;//当前价格

        public QuoteBar()
        {
            this.MouseEnter += HandleMouseEnter;
            this.MouseLeave += HandleMouseLeave;
            this.MouseDown += HandleMouseDown;
            ItemRootDock = new DockPanel() { LastChildFill = false };
            // The brief is bound to whatever ItemSecurity holds at this point; HandleMouseEnter
            // later reads the security back from the brief, not from ItemSecurity.
            brief = make_brief(this.ItemSecurity);
            Brief_label = make_name_label("");
            this.Content = ItemRootDock;
        }

        /// <summary>
        /// Only double values matter: they become CurrentValue, and the arrow is recomputed only
        /// while the brief widget is visible.
        /// </summary>
        private void StatusBarItem_StateBarEvent(Security sec, FieldValue value)
        {
            if (value.value is double)
            {
                CurrentValue = (double)value.value;
            }
            if (value.value is double)
            {
                double cppd = (double)value.value;
                if (brief.IsVisible)
                {
                    RefreshRiseFall();
                }
            }
        }
        public Widget brief;//基础行情控件
        public Popup trend_popup; //走势图popup
        public Security ItemSecurity;//当前标的
        public string ItemSecurityName;  //标的
        public DockPanel ItemRootDock; //最后一层Dock面板，用于存放控件
        public Label Brief_label;
        public ISecuritySettable PopupChart;//用于走势图标的存放变更。
        #region 判定控件
        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The button is compared by its enum name, so right clicks return before navigating or
            // sending the action.
            if (e.ChangedButton.ToString().Equals("Right"))
                return;

            GoToPageBySecurity(this.ItemSecurity);
            // The label's content goes as the single action argument; it is null if the content is
            // not a string.
            WeldalioBratenor.Current.SendActionAnywhere(25043, PageNames.GlobalPage, BratenorInputDevice.none, BratenorUserInput.none, BratenorBurying.none, new string[] { (this.Brief_label.Content as string) });
        }

        /// <summary>
        /// 是否实时标的代码
        /// </summary>
        /// <param name="mar"></param>
        /// <returns></returns>
        private bool IsNeedresetData(string mar)
        {
            bool r = false;
            if (!Security.IsNullOrBad(ItemSecurity))
            {
                // The market's text must first occur starting at its second character, e.g. "XAB"
                // matches "AB" but "ABX" (index 0) does not.
                if (ItemSecurity.Market.ToString().IndexOf(mar) == 1)
                    r = true;
            }
            return r;
        }

        /// <summary>
        /// 重新请求行情数据
        /// </summary>
        /// <param name="act"></param>
        public void ResetMarketData(string str, Action<Security, Dictionary<int, double>> act)
        {
            // Nothing happens when the security is null or bad, the market test fails, or act is
            // null; otherwise act gets the security and the live YesTodayValues.
            if (IsNeedresetData(str))
            {
                if (act != null)
                {
                    act(ItemSecurity, YesTodayValues);
                }
            }
        }

        /// <summary>
        /// 跳转行情界面
        /// </summary>
        /// <param name="sec"></param>
        private void GoToPageBySecurity(Security sec)
        {
            if (!Security.IsNullOrBad(sec))
            {
                var args = new KeyboardElfResultCastArgs();
                args.new_security = sec;
                args.from_type = where_from_type.quotation_bar;
                // The page is switched first, then the keyboard-elf command carries the security
                // to it, tagged as coming from the quotation bar.
                BratenorData.add_cur_to_module_op("goto_page");
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }
        }
        #endregion

        /// <summary>
        /// 是否涨跌，这里只用了一分钟数据
        /// </summary>
        private bool IsPriceRise()
        {
            int Hours = 0;
            int Minutes = 0;
            // Server time is preferred; any exception falls back to the local clock.
            try
            {
                DateTime dt = DataCenter.ServerTimeV2;
                Hours = dt.Hour;
                Minutes = dt.Minute;
            }
            catch (Exception e)
            {
                var dateTimeSafe = DateTime.Now;
                Hours = dateTimeSafe.Hour;
                Minutes = dateTimeSafe.Minute;
            }
            var nowHour = Hours;
            int m = Minutes;

            // Converts to minutes since midnight, then maps to a trading-minute index: 570 is
            // 9:30, 690 is 11:30 and 780 is 13:00.
            m = nowHour * 60 + m;
            // Up to 11:30 inclusive: from 9:30 the index is m - 570 (10:15 gives 615 - 570 = 45,
            // 11:30 gives 120); before 9:30 it is -1.
            if (m <= 690)
            {
                if (m >= 570)
                {
                    if (nowHour == 9)
                    {
                        // Here m is already at least 570, so this test always passes and 9:30 to
                        // 9:59 maps to 0 to 29.
                        if (m > 30)
                            m = m - 570;
                    }
                    else if (nowHour == 10)
                    {
                        m = m - 570;
                    }
                    else if (nowHour == 11)
                    {
                        m = m - 570;
                    }
                }
                else
                {
                    m = -1;
                }
            }
            else if (m > 690 && m <= 779)
            {
                // 11:31 to 12:59 holds the morning's last index, 120.
                m = 120;
            }
            else if (m > 779)
            {
                if (nowHour == 13)
                {
                    // The afternoon continues after 120: 13:20 gives 120 + 800 - 780 = 140; from
                    // 15:00 the index stays at 240.
                    m = 120 + m - 780;
                }
                else if (nowHour == 14)
                {
                    m = 120 + m - 780;
                }
                else if (nowHour >= 15)
                {
                    m = 240;
                }
                else
                {
                    m = -1;
                }
            }

            double yestoday_list_sum = 0;

            if (YesTodayValues.Count > 0 && m >= 0)
            {
                // Keeps keys up to m + 1 and takes the last value in enumeration order as
                // yesterday's reference; at 10:15 (m = 45) keys 0 to 46 are kept.
                var yestoday_results = YesTodayValues.Where(item => item.Key < m + 2).ToDictionary(k => k.Key, v => v.Value);
                var lt = yestoday_results.Values;
                if (lt.Count != 0)
                {
                    yestoday_list_sum = lt.Last();
                }
                else
                {
                    yestoday_list_sum = 0;
                }
            }
            else
            {
                yestoday_list_sum = 0;
            }


            // Reset on every call so a flat result from an earlier call does not carry over.
            IsEqualsCurrentDataAndYestodayData = false;
            // A missing or non-positive reference counts as flat. Flat and falling both return
            // false, so SetRise shows the down arrow for either.
            if (yestoday_list_sum <= 0)
            {
                IsEqualsCurrentDataAndYestodayData = true;
                return false;
            }
            else
            {
                if (CurrentValue > yestoday_list_sum)
                {
                    return true;
                }
                else if (CurrentValue == yestoday_list_sum)
                {
                    IsEqualsCurrentDataAndYestodayData = true;
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }
        public void RefreshRiseFall()
        {
            var is_rise = this.IsPriceRise();
            this.SetRise(is_rise);
        }
        #region make控件
        /// <summary>
        /// 基础行情控件，模板控件
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public Widget make_brief(Security security)
        {
            // The four fields and the four label configs are matched by position: latest price,
            // rise amount, rise percentage, turnover.
            var brief = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            brief.Margin = new Thickness(0, 1, 0, 0);
            var fal = new SecurityFieldAndLayouts();
            fal.Fields = new List<Field>() { QuoteFields.latest, QuoteFields.rise_amount, QuoteFields.rise_percentage, QuoteFields.transaction_amount };
            // One row of five columns holds the four labels.
            fal.LabelLayout.column_count = 5;
            fal.LabelLayout.row_count = 1;
            // Latest price is red in general format; the rise amount and percentage take automatic
            // colour with two decimals and a percent sign, and turnover is gray and abbreviated.
            var LastPrice_label_config = new LabelConfig(double.NaN, false, FieldValueColor.red, FieldValueFormat.general, FieldValueColor.none, false);
            LastPrice_label_config.margin_th = new Thickness(6, 0, 4, 0);
            var RiseFallRange_label_config = new LabelConfig(double.NaN, false, FieldValueColor.auto, FieldValueFormat.Percent2WithPercentSign, FieldValueColor.none, false);
            RiseFallRange_label_config.margin_th = new Thickness(4, 0, 4, 0);
            var RiseFallValue_label_config = new LabelConfig(double.NaN, false, FieldValueColor.auto, FieldValueFormat.floatingPoint2, FieldValueColor.none, false);
            RiseFallValue_label_config.margin_th = new Thickness(4, 0, 4, 0);
            var TurnoverVolume_label_config = new LabelConfig(double.NaN, false, FieldValueColor.gray, FieldValueFormat.abbreviation, FieldValueColor.none, false);
            TurnoverVolume_label_config.margin_th = new Thickness(4, 0, 4, 0);
            fal.LabelLayout.label_configs = new List<LabelConfig>() { LastPrice_label_config, RiseFallValue_label_config, RiseFallRange_label_config, TurnoverVolume_label_config };
            (brief as IFieldLayoutsSettable).fields_and_layouts = fal;
            (brief as ISecuritySettable).security = security;
            return brief;
        }
        /// <summary>
        /// 鼠标离开控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The popup has StaysOpen set, so it does not close on outside clicks; closing relies
            // on this handler.
            if (this.trend_popup != null)
            {
                this.trend_popup.IsOpen = false;
            }
        }

        /// <summary>
        /// 鼠标悬浮控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The popup is built on first hover and reused; MakeTrendPopup also assigns
            // PopupChart, so it must run before PopupChart is used below.
            if (this.trend_popup == null)
            {
                this.trend_popup = MakeTrendPopup();
            }
            // The chart is rebound on every hover, so it follows the brief if its security
            // changes.
            this.PopupChart.security = (this.brief as ISecuritySettable).security;
            this.trend_popup.PlacementTarget = sender as UIElement;
            this.trend_popup.IsOpen = true;
        }

        /// <summary>
        /// make文本显示控件
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public Label make_name_label(string content)
        {
            // Content must not be null; every semicolon is removed, e.g. "ABC;" shows as "ABC".
            var label = new Label() { Margin = new Thickness(0, 1, 0, 0) };
            string res_content = content;
            if (res_content.Contains(";"))
            {
                res_content = res_content.Replace(";", "");
            }
            label.Content = res_content;
            label.SetForegroundKey(BrushKeys.SecurityName);
            return label;
        }
        /// <summary>
        /// 设置是否涨或者不涨
        /// </summary>
        /// <param name="is_rise"></param>
        public void SetRise(bool is_rise)
        {
            if (is_rise)
            {
                // Both arrows are drawings looked up by resource key in the theme.
                this.ArrowImage.Source = Theme.MakeDrawingImageFromDrawing(this.UpArrowResKey as string);
            }
            else
            {
                this.ArrowImage.Source = Theme.MakeDrawingImageFromDrawing(this.DownArrowResKey as string);
            }
        }

        /// <summary>
        /// 走势图悬浮
        /// </summary>
        /// <returns></returns>
        private Popup MakeTrendPopup()
        {
            var popup = new Popup();
            // Chart group with the trend/MA and volume indicators, info bar and tag hidden.
            var tb = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            this.PopupChart = tb as ISecuritySettable;
            tb.CastGroup = WidgetGroups.InLayout;
            (tb as IChartFamilySettable).family = chart_family.main;
            (tb as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            (tb as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            tb.BorderThickness = new Thickness(2d);
            (tb as Weldalio.Sdk.IChartGroupConfigurable).show_tag = false;
            var dp = new DockPanel();
            dp.Children.Add(tb);
            // A fixed 560 by 390 popup above its placement target, wrapped in a border using the
            // pop_window_border brush.
            popup.Width = 560;
            popup.Height = 390;
            popup.Placement = PlacementMode.Top;
            popup.StaysOpen = true;
            var border = new Border();
            border.SetBorderBrushKey("pop_window_border");
            border.BorderThickness = new Thickness(1);
            border.Child = dp;
            popup.Child = border;
            return popup;
        }
        #endregion
    }

    public class QuoteBarManager : UserControl
    {
        public DockPanel root_dock = new DockPanel() { LastChildFill = false };

        public QuoteBarManager()
        {
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.Content = this.root_dock;
        }

        public void Add(QuoteBar sbi)
        {
            // Bars are docked in the order they are added; GetItem indexes follow that order.
            this.root_dock.Children.Add(sbi);
        }
        public void Remove(QuoteBar sbi)
        {
            this.root_dock.Children.Remove(sbi);
        }
        public List<QuoteBar> Bars
        {
            get
            {
                var bs = new List<QuoteBar>();
                foreach (var item in this.root_dock.Children)
                {
                    // Any child that is not a QuoteBar becomes a null entry rather than being
                    // skipped.
                    bs.Add(item as QuoteBar);
                }
                return bs;
            }
        }

        public QuoteBar GetItem(int index)
        {
            // Walks the children counting positions; a negative or too-large index returns null.
            int i = 0;
            var children = root_dock.Children;
            foreach (var it in children)
            {
                if (i == index)
                {
                    return it as QuoteBar;
                }
                i++;
            }
            return null;
        }
    }
}
