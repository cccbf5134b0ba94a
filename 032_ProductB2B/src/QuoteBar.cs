/*
 * Shows one security as a compact quote strip: a brief widget with latest price, change, change
 * percent and turnover, a name label, and an arrow image that switches between up and down
 * drawings. Rise or fall comes from comparing CurrentValue with an entry of YesTodayValues chosen
 * by the current trading minute, which IsPriceRise works out and RefreshRiseFall passes to
 * SetRise. Hovering opens a trend chart popup that is built on first use, leaving closes it, and
 * any click except a right click opens the quotation page for ItemSecurity. ResetMarketData lets
 * outside code refill YesTodayValues when the security's market matches.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Widgets;
using Weldalio.Core.DataModel;
using static Weldalio.Sdk.NewProtocol;
using System.Collections.Generic;
using Weldalio.Api.Quotes.DataModel;
using Weldalio.Context.Misc;

namespace Product.B2B
{
    public class QuoteBar : UserControl
    {
        public Weldalio.Sdk.ModuleModel.Widget brief;

        /// <summary>
        /// Keys are read as trading-minute offsets by IsPriceRise, which compares CurrentValue with
        /// the entry it picks from here.
        /// </summary>
        public Dictionary<int, double> YesTodayValues = new Dictionary<int, double>();
        public Popup trend_popup;
        public Security ItemSecurity;
        public string ItemSecurityName;

        public DockPanel ItemRootDock;
        public Label Brief_label;

        public DockPanel ControllerForDock = new DockPanel { LastChildFill = false };
        public Image ArrowImage = new Image();
        public static bool IsUsefulDay = false;

        public String DownArrowResKey = "DrawingGroup.TradeDownArrowGreen";
        public String UpArrowResKey = "DrawingGroup.TradeUpArrowRise";

        /// <summary>
        /// Static, so every bar shares it and it holds the result of whichever bar last ran
        /// IsPriceRise. It is true when the comparison value is zero or below, or when it equals
        /// CurrentValue.
        /// </summary>
        public static bool IsEqualsCurrentDataAndYestodayData = false;

        /// <summary>
        /// Stays null until MakeTrendPopup runs on the first mouse enter.
        /// </summary>
        public ISecuritySettable PopupChart;
        /// <summary>
        /// Updated by StatusBarItem_StateBarEvent whenever the pushed value is a double.
        /// </summary>
        public double CurrentValue = 0;

        public QuoteBar()
        {
            MouseEnter += HandleMouseEnter;
            MouseLeave += HandleMouseLeave;
            MouseDown += HandleMouseDown; ;

            ItemRootDock = new DockPanel() { LastChildFill = false };
            // ItemSecurity is still null at this point, so the brief widget starts with no
            // security.
            brief = make_brief(ItemSecurity);
            Brief_label = make_name_label("");
            Content = ItemRootDock;
        }
        /// <summary>
        /// Stores a double field value as CurrentValue, then refreshes the arrow only while the
        /// brief widget is visible. Non-double values change nothing.
        /// </summary>
        void StatusBarItem_StateBarEvent(Security sec, FieldValue value)
        {
            if (value.value is double)
            {
                double val = (double)value.value;
                CurrentValue = val;
            }
            if (value.value is double)
            {
                double val = (Double)value.value;
                if (brief.IsVisible)
                {
                    RefreshRiseFall();
                }
            }
        }
        void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A right click ends here, with no navigation and no action sent.
            if (e.ChangedButton.ToString().Equals("Right"))
            {
                return;
            }
            GoToPageBySecurity(ItemSecurity);
            // Runs on every non-right click, even when GoToPageBySecurity did nothing because the
            // security was null or bad.
            WeldalioBratenor.Current.SendActionAnywhere(25043, PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Burying, Brief_label.Content as string);
        }
        /// <summary>
        /// True only when the market's text contains mar starting at index 1. A null or bad
        /// security gives false.
        /// </summary>
        private bool IsNeedresetData(string mar)
        {
            if (!Security.IsNullOrBad(ItemSecurity) && ItemSecurity.Market.ToString().IndexOf(mar) == 1)
                return true;
            else
                return false;
        }
        public void ResetMarketData(string str, Action<Security, Dictionary<int, double>> act)
        {
            if (IsNeedresetData(str))
            {
                if (null != act)
                {
                    // Passes this bar's own dictionary, so the callback can refill the data that
                    // IsPriceRise reads.
                    act(ItemSecurity, YesTodayValues);
                }
            }
        }
        void GoToPageBySecurity(Security sec)
        {
            Security goto_sec = sec;
            // Nothing happens for a null or bad security.
            if (!Security.IsNullOrBad(goto_sec))
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs
                {
                    new_security = goto_sec,
                    from_type = where_from_type.table_view
                };
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.Click);
                // Switches to the quotation page first, then sends the chosen security through the
                // keyboard result command.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }
        }
        private bool IsPriceRise()
        {
            int now_hour = 0;
            int now_minu = 0;
            // If reading server time throws, the local clock is used instead.
            try
            {
                var sTime = NewProtocol.DataCenter.ServerTimeV2;
                now_hour = sTime.Hour;
                now_minu = sTime.Minute;
            }
            catch (Exception)
            {
                now_hour = DateTime.Now.Hour;
                now_minu = DateTime.Now.Minute;
            }
            //计算现在是第几分钟
            int m = now_hour * 60 + now_minu;
            // Turns the time of day into a trading-minute index m. Before 9:30 it is -1. From 9:30
            // to 11:30 it is the minutes since 9:30 (10:00 gives 30). During the midday break it
            // stays at 120. In the 13:00 and 14:00 hours it is 120 plus the minutes since 13:00
            // (13:15 gives 135). From 15:00 on it is 240.
            if (m <= 690)
            {
                if (m >= 570)
                {
                    if (now_hour == 9)
                    {
                        if (m > 30)
                            m -= 570;
                    }
                    else if (now_hour == 10)
                    {
                        m -= 570;
                    }
                    else if (now_hour == 11)
                    {
                        m -= 570;
                    }
                }
                else
                    m = -1;
            }
            else if (m > 690 && m < 780)
            {
                m = 120;
            }
            else if (m > 779)
            {
                if (now_hour == 13)
                {
                    m = 120 + m - 780;
                }
                else if (now_hour == 14)
                {
                    m = 120 + m - 780;
                }
                else if (now_hour >= 15)
                {
                    m = 240;
                }
                else
                    m = -1;
            }
            bool val = IsUsefulDay;
            double yestoday_list_sum = 0;

            void cnt(Dictionary<int, double> yestoday_results)
            {
                if (yestoday_results.Count > 0 && m >= 0)
                {
                    // Takes the last value, in enumeration order, among the keys below m + 2. At m
                    // = 30 that means keys up to 31. With no such keys, or with m = -1, the
                    // comparison value is 0.
                    var values = yestoday_results.Where(item => item.Key < m + 2).ToDictionary(k => k.Key, v => v.Value).Values;
                    if (values.Count != 0)
                        yestoday_list_sum = values.Last();
                    else
                        yestoday_list_sum = 0;
                }
                else
                    yestoday_list_sum = 0;
            }

            cnt(YesTodayValues);

            IsEqualsCurrentDataAndYestodayData = false;
            // A comparison value of zero or below counts as no rise.
            if (yestoday_list_sum <= 0)
            {
                IsEqualsCurrentDataAndYestodayData = true;
                return false;
            }
            else
            {
                // Only a strictly higher current value counts as a rise. An equal value sets the
                // shared equality flag, and a lower value returns false without setting it.
                if (CurrentValue > yestoday_list_sum)
                    return true;
                else if (CurrentValue == yestoday_list_sum)
                {
                    IsEqualsCurrentDataAndYestodayData = true;
                    return false;
                }
                return false;
            }
        }
        public void RefreshRiseFall()
        {
            bool is_rise = IsPriceRise();
            SetRise(is_rise);
        }
        #region make
        /// <summary>
        /// The four label configs are listed in the same order as the four fields (latest, rise
        /// amount, rise percentage, turnover). Latest gets a left margin of 6 and the others 4.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.Widget make_brief(Security security)
        {
            Weldalio.Sdk.ModuleModel.Widget bri = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            bri.Margin = new Thickness(0, 1, 0, 0);
            SecurityFieldAndLayouts sfl = new SecurityFieldAndLayouts();
            sfl.Fields = new List<Field>();
            sfl.Fields.Add(QuoteFields.latest);
            sfl.Fields.Add(QuoteFields.rise_amount);
            sfl.Fields.Add(QuoteFields.rise_percentage);
            sfl.Fields.Add(QuoteFields.transaction_amount);
            sfl.LabelLayout.column_count = 5;
            sfl.LabelLayout.row_count = 1;
            LabelConfig latest_lable = new LabelConfig(double.NaN, false, FieldValueColor.Is_Latest, FieldValueFormat.Is_Latest, FieldValueColor.Normal, false);
            LabelConfig rise_amount_lable = new LabelConfig(double.NaN, false, FieldValueColor.Is_Rise, FieldValueFormat.Is_Float_1, FieldValueColor.Normal, false);
            LabelConfig rise_percentage_lable = new LabelConfig(double.NaN, false, FieldValueColor.Is_Rise, FieldValueFormat.Is_Add_Percent_2, FieldValueColor.Normal, false);
            LabelConfig qukuai_total_lable = new LabelConfig(double.NaN, false, FieldValueColor.Is_Amount, FieldValueFormat.Is_Amount_5, FieldValueColor.Normal, false);
            latest_lable.margin_th = new Thickness(6, 0, 4, 0);
            qukuai_total_lable.margin_th = new Thickness(4, 0, 4, 0);
            rise_amount_lable.margin_th = new Thickness(4, 0, 4, 0);
            rise_percentage_lable.margin_th = new Thickness(4, 0, 4, 0);
            sfl.LabelLayout.label_configs = new List<LabelConfig>() { latest_lable, rise_amount_lable, rise_percentage_lable, qukuai_total_lable };
            ((IFieldLayoutsSettable)bri).fields_and_layouts = sfl;
            (bri as ISecuritySettable).Security = security;
            return bri;
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (trend_popup != null)
                trend_popup.IsOpen = false;
        }
        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            if (null == trend_popup)
            {
                trend_popup = MakeTrendPopup();
            }
            // PopupChart is set by MakeTrendPopup, so the popup must be created before this line
            // runs. The chart follows whatever security the brief widget currently holds.
            PopupChart.Security = (brief as ISecuritySettable).Security;
            trend_popup.PlacementTarget = sender as UIElement;
            trend_popup.IsOpen = true;
        }
        public Label make_name_label(string content)
        {
            Label label = new Label();
            label.Margin = new Thickness(0, 1, 0, 0);
            string str = content;
            // Semicolons are removed from the displayed name. content must not be null, because
            // Contains is called on it.
            if (str.Contains(";"))
            {
                str=str.Replace(";", "");
            }
            label.Content = str;
            label.SetForegroundKey(BrushKeys.SecurityName);
            return label;
        }

        /// <summary>
        /// false covers both a fall and an unchanged price, so both show the down arrow.
        /// </summary>
        public void SetRise(bool is_rise)
        {
            if (is_rise)
            {
                ArrowImage.Source = Theme.Drawings[UpArrowResKey];
            }
            else
            {
                ArrowImage.Source = Theme.Drawings[DownArrowResKey];
            }
        }

        Popup MakeTrendPopup()
        {
            Popup popup = new Popup();

            Weldalio.Sdk.ModuleModel.Widget w = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            PopupChart = w as ISecuritySettable;
            w.CastGroup = WidgetGroups.InLayout;
            (w as IChartFamilySettable).family = chart_family.trend;
            (w as i_indictorKeys_settable).indicatorKeys = new HashSet<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            (w as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (w as IChartGroupConfigurable).show_tag = false;
            (w as IFunctionSettable).weldalio_func = weldalio_function.quote_bar_trend;
            DockPanel root = new DockPanel();
            root.Children.Add(w);
            popup.Width = 560;
            popup.Height = 390;
            popup.Placement = PlacementMode.Top;
            // StaysOpen is true, so the popup closes only when HandleMouseLeave sets IsOpen to
            // false.
            popup.StaysOpen = true;
            Border border = new Border();
            border.SetBorderBrushKey(BrushKeys.L4);
            border.BorderThickness = new Thickness(1);
            border.Child = root;
            popup.Child = border;
            return popup;
        }

        #endregion

    }
}
