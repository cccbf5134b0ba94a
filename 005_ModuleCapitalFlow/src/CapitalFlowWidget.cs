/*
 * Shows the capital flow of one security. It asks once for eight buy and sell figures, four size
 * classes each way, and then takes pushed updates of the same figures. From these it works out net
 * flows and shares, then draws a bar chart of net flow per class above a ring chart of each
 * figure's share, with one tooltip shared by all slices. Data goes from do_all_request through the
 * reply or push handlers into request_current_security_data, and from there over the Dispatcher
 * into repaint, which rebuilds both canvases with make_txt_canvas and make_arc_canvas.
 * _lastedData, the arc fields, _dic_arc, actul_width and arc_tip are shared state. MakeArc must
 * assign the arc fields before _dic_arc is filled and before compare runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Expression.Shapes;
using Microsoft.Expression.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;

namespace Module.CapitalFlow
{
    public class CapitalFlowWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.ModuleModel.IFieldsSettable, Weldalio.Sdk.ModuleModel.IShowArtCanvas
    {
        #region 成员变量

        /// <summary>
        /// left&right边距
        /// </summary>
        static double alignment_width = 42;
        /// <summary>
        /// Width of arc_chart.in_dock. The constructor and its SizeChanged handler refresh it, and
        /// all ring and bar geometry derives from it. For example, a width of 300 gives a ring
        /// diameter of 300 - 2*42 = 216.
        /// </summary>
        double actul_width;
        public int bar_num = 3;
        /// <summary>
        /// Set again on every bar repaint as (actul_width - 5*bar_alignment_width) / 4. A width of
        /// 325 gives (325 - 125) / 4 = 50 per bar.
        /// </summary>
        double bar_width = 15;
        /// <summary>
        /// The security setter sets these two flags, and repaint reads them to collapse or show the
        /// bar canvas and the ring canvas.
        /// </summary>
        bool is_bar_show = false;
        bool is_pie_show = false;
        /// <summary>
        /// Subtracted from each percentage label's top in make_arc_canvas, which lifts the label
        /// slightly.
        /// </summary>
        int padding_top = 10;
        /// <summary>
        /// SetArtCanvasHeight lowers both font sizes to 12. The change only shows on the next
        /// repaint, because labels take the size when they are created.
        /// </summary>
        int arc_text_fontsize = 14;
        int arc_Anlyses_fontsize = 15;
        string arc_Anlyses_fontsizeFontKeys = "FontSize.Normal";
        /// <summary>
        /// Horizontal gap before each of the four bars. There are five gaps in all, counting the
        /// one after the last bar, hence the 5 in the bar_width formula.
        /// </summary>
        int bar_alignment_width = 25;
        /// <summary>
        /// Hosted chart control. repaint fills its main_panel, the constructor reads its in_dock
        /// for the width, and make_txt_canvas writes its in_lb, out_lb and only_in_lb header
        /// labels.
        /// </summary>
        ArcChart arc_chart = new ArcChart();
        /// <summary>
        /// Evaluated once, when the widget is built. It picks the field list, the subscription
        /// type, the net-flow formula and the tooltip divisor and unit.
        /// </summary>
        bool is_level2 = Weldalio.Sdk.DataService.Current.auth_info.IsServicePermission(36, 1);
        /// <summary>
        /// Both are cancelled before being replaced in do_all_request and in StopDataFeed, so a
        /// reply for an earlier security cannot keep arriving.
        /// </summary>
        Requestor _realtime_requestor;
        Subscriptor _realtime_subscriptor;
        object lock_obj = new object();

        /// <summary>
        /// 存储每个峰位对应的值
        /// </summary>
        public class CapitalFlowData
        {
            /// <summary>
            /// 净 流好流出大小差
            /// </summary>
            public double only_in;
            /// <summary>
            /// Net inflow per class, in minus out, scaled down by 10000 and truncated to an
            /// integer. In level-2 mode it is also weighted by average price.
            /// </summary>
            public double only_bigger_in;
            public double only_big_in;
            public double only_middle_in;
            public double only_small_in;

            /// <summary>
            /// Total inflow and outflow, scaled the same way as the net values. make_txt_canvas
            /// writes them into the header labels.
            /// </summary>
            public double sum_in, sum_out;
            public double bigger_in, bigger_out;
            public double big_in, big_out;
            public double middle_in, middle_out;
            public double small_in, small_out;

            /// <summary>
            /// Only filled from the level-2 field list. There are no P_ values for the small class.
            /// </summary>
            public double p_bigger_in, p_bigger_out;
            public double p_big_in, p_big_out;
            public double p_middle_in, p_middle_out;

            /// <summary>
            /// amount comes from transaction_amount and estimate from transaction_volume. Their
            /// ratio is the average price used by the level-2 formulas.
            /// </summary>
            public double amount;
            public double estimate;

            /// <summary>
            /// Total of the eight raw in and out values. A total of zero means there is nothing to
            /// draw, and it is the denominator of every share.
            /// </summary>
            public double get_sum() { return bigger_in + bigger_out + big_in + big_out + middle_in + middle_out + small_in + small_out; }

            /// <summary>
            /// Keyed by the BIGBUYMONEY and BIGSELLMONEY fields even in level-2 mode. Its insertion
            /// order must match _dic_arc, because make_arc_canvas pairs the two by a running index.
            /// </summary>
            public Dictionary<QuoteField, double> _dic_percent = new Dictionary<QuoteField, double>();
            /// <summary>
            /// Maps each percentage label to the arc it describes, so hovering the label highlights
            /// that slice.
            /// </summary>
            public Dictionary<TextBlock, Arc> _dic_txt_arc = new Dictionary<TextBlock, Arc>();

            /// <summary>
            /// Arcs keyed the same way as _dic_percent. make_arc_canvas looks them up to find each
            /// slice's center angle.
            /// </summary>
            public Dictionary<QuoteField, Arc> arc_dictionary = new Dictionary<QuoteField, Arc>();
        }
        /// <summary>
        /// Last data that was painted. repaint reuses it after a width change, and compare reads
        /// its raw values for the tooltip text.
        /// </summary>
        CapitalFlowData _lastedData = new CapitalFlowData();
        ScrollViewer temp_scroll = new ScrollViewer();
        /// <summary>
        /// Arc fields in the order small_in, middle_in, big_in, bigger_in, bigger_out, big_out,
        /// middle_out, small_out, matching _dic_percent so that an index can pair a label with its
        /// slice.
        /// </summary>
        List<Arc> _dic_arc = new List<Arc>();
        #endregion

        #region 圆心
        //圆心
        public Arc arc_small_in;
        public Arc arc_middle_in;
        public Arc arc_big_in;
        public Arc arc_bigger_in;

        public Arc arc_bigger_out;
        public Arc arc_big_out;
        public Arc arc_middle_out;
        public Arc arc_small_out;
        #endregion
        /// <summary>
        /// Starts as the bad security, so do_all_request does nothing until a real one is set.
        /// </summary>
        Security _security = Security.BadSecurity;
        /// <summary>
        /// The explicit interface member only forwards to the security property, so both paths run
        /// the same setter logic.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// An unchanged value is ignored. Markets other than JalsavanIndex show both charts. For
        /// JalsavanIndex, a code containing "883900" shows only the bars, and any other code hides
        /// both and shrinks the widget to 88. Markets outside the listed set collapse the widget
        /// without requesting data. Otherwise a request is made only while the widget is visible,
        /// and inside a TabItem only while that tab is selected. Before the request, _lastedData is
        /// reset and the zero-data ring is drawn.
        /// </summary>
        public Security security { get { return _security; } set { if (_security == value) return; _security = value; if (!_security.Market.IsOneOf(Markets.JalsavanIndex)) { is_bar_show = true; is_pie_show = true; } else { if (_security.Code.ToString().Contains("883900")) { is_bar_show = true; is_pie_show = false; } else { is_bar_show = false; is_pie_show = false; this.Height = 88; arc_chart.Height = 88; } } if (!_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.JalsavanIndex, Markets.QuitArrange)) { Visibility = System.Windows.Visibility.Collapsed; return; } else { Visibility = System.Windows.Visibility.Visible; if (!IsVisible) return; if (Parent is TabItem) if (!(Parent as TabItem).IsSelected) return; _lastedData = new CapitalFlowData(); do_sum_is_zero(_lastedData); do_all_request(); } } }

        /// <summary>
        /// Index 1 to 4 pairs are read as the bigger, big, middle and small classes, in that order.
        /// </summary>
        List<Field> _fields = new List<Field>() { QuoteField.BIGBUYMONEY1, QuoteField.BIGSELLMONEY1, QuoteField.BIGBUYMONEY2, QuoteField.BIGSELLMONEY2, QuoteField.BIGBUYMONEY3, QuoteField.BIGSELLMONEY3, QuoteField.BIGBUYMONEY4, QuoteField.BIGSELLMONEY4 };
        /// <summary>
        /// The volume-based level-2 list. The P_ fields add to the first three classes, and
        /// transaction_volume and transaction_amount give the average price.
        /// </summary>
        List<Field> _l2fields = new List<Field>() { QuoteField.BIGBUY1, QuoteField.BIGSELL1, QuoteField.BIGBUY2, QuoteField.BIGSELL2, QuoteField.BIGBUY3, QuoteField.BIGSELL3, QuoteField.BIGBUY4, QuoteField.BIGSELL4, QuoteField.P_BIGBUY1, QuoteField.P_BIGSELL1, QuoteField.P_BIGBUY2, QuoteField.P_BIGSELL2, QuoteField.P_BIGBUY3, QuoteField.P_BIGSELL3, QuoteField.transaction_volume, QuoteField.transaction_amount };

        /// <summary>
        /// Sends a one-shot snapshot request and then opens a live subscription, both for the
        /// current security and the field list that suits the level-2 permission.
        /// </summary>
        public void do_all_request()
        {
            if (_realtime_requestor != null) _realtime_requestor.Cancel();
            // A null or bad security stops here, after the old requestor is cancelled but before
            // the old subscriptor is.
            if (Security.IsNullOrBad(security)) return;

            RealtimeRequestArgs realtime_request_args = new RealtimeRequestArgs(new Security[] { _security },
                is_level2 ? _l2fields : _fields);
            _realtime_requestor = DataService.Current.Provider.SendRequest(realtime_request_args);
            // The reply dictionary is keyed by security. A reply without an entry for the current
            // _security is dropped, which also covers a reply that lands after the security
            // changed.
            _realtime_requestor.RequestReplied((_, data) =>
                {
                    RealtimeReplyData reply = data as RealtimeReplyData;
                    if (!reply.data.ContainsKey(_security)) return;
                    request_current_security_data(reply.data[_security]);
                });
            // Request failures are shown to the user in a message box on the UI thread.
            _realtime_requestor.FailUI((_, data) =>
                {
                    MessageBox.Show(data.message);
                });
            
            if (_realtime_subscriptor != null) _realtime_subscriptor.Cancel();
            // Level-2 data comes from a generic subscription. Otherwise a
            // CapitalFlowSubscriptionArgs is used. Both route pushes through do_subscribe.
            if (is_level2)
            {
                GenericSubscriptionArgs subscription_args = new GenericSubscriptionArgs("capital_flow",
                    new Security[] { _security }, _l2fields);
                _realtime_subscriptor = DataService.Current.Provider.SendSubscription(subscription_args)
            .SetPushHandler((_, data) => do_subscribe(data));
            }
            else
            {
                CapitalFlowSubscriptionArgs subscription_args = new CapitalFlowSubscriptionArgs("capital_flow",
            new Security[] { _security }, _fields);
                _realtime_subscriptor = DataService.Current.Provider.SendSubscription(subscription_args)
            .SetPushHandler((_, data) => do_subscribe(data));
            }
        }
        /// <summary>
        /// Only the first row of a push is used. An empty push is ignored, so the last drawing
        /// stays on screen.
        /// </summary>
        public void do_subscribe(PushData reply)
        {

            if ((reply as GenericSubscribePushData).data.Count <= 0) return;
            Dictionary<Field, FieldValue> data = (reply as GenericSubscribePushData).data[0];
            request_current_security_data(data);
        }

        /// <summary>
        /// Called from reply and push callbacks. It parses values into a fresh CapitalFlowData,
        /// derives the net figures, shares and slice angles, and then hands all UI work to the
        /// Dispatcher, since arcs and text blocks must be created on the UI thread.
        /// </summary>
        public void request_current_security_data(Dictionary<Field, FieldValue> dic_value)
        {
            double sum = 0;
            CapitalFlowData data = new CapitalFlowData();
            // Money fields and their volume counterparts write the same members, so if both
            // appeared, the one met later in the loop would win. Each NaN becomes 0 so that one
            // missing value does not turn every sum and share into NaN.
            foreach (Field f in dic_value.Keys)
            {
                if (f.FieldID == QuoteField.BIGBUYMONEY1.FieldID)
                { dic_value[f].TryValueAs<double>(out data.bigger_in); if (double.IsNaN(data.bigger_in)) { data.bigger_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELLMONEY1.FieldID)
                { dic_value[f].TryValueAs<double>(out data.bigger_out); if (double.IsNaN(data.bigger_out)) { data.bigger_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUYMONEY2.FieldID)
                { dic_value[f].TryValueAs<double>(out data.big_in); if (double.IsNaN(data.big_in)) { data.big_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELLMONEY2.FieldID)
                { dic_value[f].TryValueAs<double>(out data.big_out); if (double.IsNaN(data.big_out)) { data.big_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUYMONEY3.FieldID)
                { dic_value[f].TryValueAs<double>(out data.middle_in); if (double.IsNaN(data.middle_in)) { data.middle_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELLMONEY3.FieldID)
                { dic_value[f].TryValueAs<double>(out data.middle_out); if (double.IsNaN(data.middle_out)) { data.middle_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUYMONEY4.FieldID)
                { dic_value[f].TryValueAs<double>(out data.small_in); if (double.IsNaN(data.small_in)) { data.small_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELLMONEY4.FieldID)
                { dic_value[f].TryValueAs<double>(out data.small_out); if (double.IsNaN(data.small_out)) { data.small_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUY1.FieldID)
                { dic_value[f].TryValueAs<double>(out data.bigger_in); if (double.IsNaN(data.bigger_in)) { data.bigger_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELL1.FieldID)
                { dic_value[f].TryValueAs<double>(out data.bigger_out); if (double.IsNaN(data.bigger_out)) { data.bigger_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUY2.FieldID)
                { dic_value[f].TryValueAs<double>(out data.big_in); if (double.IsNaN(data.big_in)) { data.big_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELL2.FieldID)
                { dic_value[f].TryValueAs<double>(out data.big_out); if (double.IsNaN(data.big_out)) { data.big_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUY3.FieldID)
                { dic_value[f].TryValueAs<double>(out data.middle_in); if (double.IsNaN(data.middle_in)) { data.middle_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELL3.FieldID)
                { dic_value[f].TryValueAs<double>(out data.middle_out); if (double.IsNaN(data.middle_out)) { data.middle_out = 0; } }

                if (f.FieldID == QuoteField.BIGBUY4.FieldID)
                { dic_value[f].TryValueAs<double>(out data.small_in); if (double.IsNaN(data.small_in)) { data.small_in = 0; } }

                if (f.FieldID == QuoteField.BIGSELL4.FieldID)
                { dic_value[f].TryValueAs<double>(out data.small_out); if (double.IsNaN(data.small_out)) { data.small_out = 0; } }

                if (f.FieldID == QuoteField.P_BIGBUY1.FieldID)
                { dic_value[f].TryValueAs<double>(out data.p_bigger_in); if (double.IsNaN(data.p_bigger_in)) { data.p_bigger_in = 0; } }

                if (f.FieldID == QuoteField.P_BIGSELL1.FieldID)
                { dic_value[f].TryValueAs<double>(out data.p_bigger_out); if (double.IsNaN(data.p_bigger_out)) { data.p_bigger_out = 0; } }

                if (f.FieldID == QuoteField.P_BIGBUY2.FieldID)
                { dic_value[f].TryValueAs<double>(out data.p_big_in); if (double.IsNaN(data.p_big_in)) { data.p_big_in = 0; } }

                if (f.FieldID == QuoteField.P_BIGSELL2.FieldID)
                { dic_value[f].TryValueAs<double>(out data.p_big_out); if (double.IsNaN(data.p_big_out)) { data.p_big_out = 0; } }

                if (f.FieldID == QuoteField.P_BIGBUY3.FieldID)
                { dic_value[f].TryValueAs<double>(out data.p_middle_in); if (double.IsNaN(data.p_middle_in)) { data.p_middle_in = 0; } }

                if (f.FieldID == QuoteField.P_BIGSELL3.FieldID)
                { dic_value[f].TryValueAs<double>(out data.p_middle_out); if (double.IsNaN(data.p_middle_out)) { data.p_middle_out = 0; } }

                if (f.FieldID == QuoteField.transaction_amount.FieldID)
                { dic_value[f].TryValueAs<double>(out data.amount); if (double.IsNaN(data.amount)) { data.amount = 0; } }

                if (f.FieldID == QuoteField.transaction_volume.FieldID)
                { dic_value[f].TryValueAs<double>(out data.estimate); if (double.IsNaN(data.estimate)) { data.estimate = 0; } }
            }
            sum = data.get_sum();
            // No flow at all: the widget shows the zero-data ring and empty bars instead of
            // dividing by zero.
            if (sum == 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    arc_chart.main_panel.Visibility = System.Windows.Visibility.Visible;
                    _lastedData = new CapitalFlowData();
                    do_sum_is_zero(_lastedData);
                }));
                return;
            }
            // Each raw value's share of the eight-way total, so the eight shares add up to 1.
            double bigger_in_percent = data.bigger_in / sum;
            double bigger_out_percent = data.bigger_out / sum;
            double big_in_percent = data.big_in / sum;
            double big_out_percent = data.big_out / sum;
            double middle_in_percent = data.middle_in / sum;
            double middle_out_percent = data.middle_out / sum;
            double small_in_percent = data.small_in / sum;
            double small_out_percent = data.small_out / sum;

            double avgPrice = 0;
            // With zero volume the average price stays 0, so every level-2 net and total computes
            // to 0.
            if (data.estimate != 0)
            {
                avgPrice = data.amount / data.estimate;
            }

            if (is_level2)
            {
                // In level-2 mode only_in covers just the bigger and big classes, plus their P_
                // parts, times average price divided by 10000. only_small_in is the negative of
                // the other three nets, so the four nets sum to about zero. For example, nets of
                // 30, 20 and -10 give a small net of -40.
                data.only_in = (int)(avgPrice * (data.bigger_in + data.p_bigger_in - data.bigger_out - data.p_bigger_out + data.big_in + data.p_big_in - data.big_out - data.p_big_out) / 10000);
                data.only_bigger_in = (int)(avgPrice * (data.bigger_in + data.p_bigger_in - data.bigger_out - data.p_bigger_out) / 10000);
                data.only_big_in = (int)(avgPrice * (data.big_in + data.p_big_in - data.big_out - data.p_big_out) / 10000);
                data.only_middle_in = (int)(avgPrice * (data.middle_in + data.p_middle_in - data.middle_out - data.p_middle_out) / 10000);
                data.only_small_in = (int)-(data.only_bigger_in + data.only_big_in + data.only_middle_in);

                data.sum_in = (int)(avgPrice * (data.bigger_in + data.p_bigger_in + data.big_in + data.p_big_in) / 10000);
                data.sum_out = (int)(avgPrice * (data.bigger_out + data.p_bigger_out + data.big_out + data.p_big_out) / 10000);
            }
            else
            {
                // Raw money values divided by 10000 and truncated. For example, bigger_in
                // 1,250,000 and bigger_out 500,000 give only_bigger_in (1,250,000 - 500,000) /
                // 10000 = 75.
                data.only_in = (int)((data.bigger_in - data.bigger_out + data.big_in - data.big_out + data.middle_in - data.middle_out + data.small_in - data.small_out) / 10000);
                data.only_bigger_in = (int)((data.bigger_in - data.bigger_out) / 10000);
                data.only_big_in = (int)((data.big_in - data.big_out) / 10000);
                data.only_middle_in = (int)((data.middle_in - data.middle_out) / 10000);
                data.only_small_in = (int)((data.small_in - data.small_out) / 10000);

                data.sum_in = (int)((data.bigger_in + data.big_in + data.middle_in + data.small_in) / 10000);
                data.sum_out = (int)((data.bigger_out + data.big_out + data.middle_out + data.small_out) / 10000);
            }

            // Entries go in slice order, the inflows from small to bigger and then the outflows
            // from bigger to small. The loop in make_arc_canvas and the order of _dic_arc both
            // rely on this.
            data._dic_percent.Clear();
            data._dic_percent.Add(QuoteField.BIGBUYMONEY4, small_in_percent);
            data._dic_percent.Add(QuoteField.BIGBUYMONEY3, middle_in_percent);
            data._dic_percent.Add(QuoteField.BIGBUYMONEY2, big_in_percent);
            data._dic_percent.Add(QuoteField.BIGBUYMONEY1, bigger_in_percent);
            data._dic_percent.Add(QuoteField.BIGSELLMONEY1, bigger_out_percent);
            data._dic_percent.Add(QuoteField.BIGSELLMONEY2, big_out_percent);
            data._dic_percent.Add(QuoteField.BIGSELLMONEY3, middle_out_percent);
            data._dic_percent.Add(QuoteField.BIGSELLMONEY4, small_out_percent);
            
            // Cumulative end angles, each share truncated to whole degrees before adding. The last
            // outflow slice ends at a fixed 360, so it takes up all the truncation loss. For
            // example, bigger_in 0.25 gives 90, and big_in 0.125 then ends at 135.
            int bigger_in_end = (int)(bigger_in_percent * 360);
            int big_in_end = bigger_in_end + (int)(big_in_percent * 360);
            int minddle_in_end = big_in_end + (int)(middle_in_percent * 360);
            int small_in_end = minddle_in_end + (int)(small_in_percent * 360);
            int small_out_end = small_in_end + (int)(small_out_percent * 360);
            int middle_out_end = small_out_end + (int)(middle_out_percent * 360);
            int big_out_end = middle_out_end + (int)(big_out_percent * 360);
            // Passing data as the action argument keeps this update's object, and the UI-thread
            // code assigns its arcs and then stores it as _lastedData.
            Dispatcher.BeginInvoke(new Action<CapitalFlowData>((d) => 
            {
                arc_chart.main_panel.Visibility = System.Windows.Visibility.Visible;
                // Going round the ring, the inflows run from bigger to small and the outflows from
                // small to bigger, so the two bigger slices meet at the 0/360 boundary. Each
                // MakeArc call also overwrites the matching arc field.
                d.arc_dictionary = new Dictionary<QuoteField, Arc>()
                {
                    { QuoteField.BIGBUYMONEY1, MakeArc(0, bigger_in_end,
                        "big_buy_1_brush","Brush.Bar", ref arc_bigger_in) },
                    { QuoteField.BIGBUYMONEY2, MakeArc(bigger_in_end, big_in_end,
                            "big_buy_2_brush","Brush.Bar", ref arc_big_in) },
                    { QuoteField.BIGBUYMONEY3, MakeArc(big_in_end, minddle_in_end,
                            "big_buy_3_brush","Brush.Bar", ref arc_middle_in) },
                    { QuoteField.BIGBUYMONEY4, MakeArc(minddle_in_end, small_in_end,
                            "big_buy_4_brush","Brush.Bar", ref arc_small_in) },

                    { QuoteField.BIGSELLMONEY4, MakeArc(small_in_end, small_out_end,
                        "big_sell_4_brush","Brush.Bar", ref arc_small_out) },
                    { QuoteField.BIGSELLMONEY3, MakeArc(small_out_end, middle_out_end,
                        "big_sell_3_brush","Brush.Bar", ref arc_middle_out) },
                    { QuoteField.BIGSELLMONEY2, MakeArc(middle_out_end, big_out_end,
                        "big_sell_2_brush","Brush.Bar", ref arc_big_out) },
                    { QuoteField.BIGSELLMONEY1, MakeArc(big_out_end, 360,
                        "big_sell_1_brush","Brush.Bar", ref arc_bigger_out) },


                };
                // Rebuilt after the arc fields are reassigned above. Otherwise it would hold the
                // arcs of the previous update.
                _dic_arc.Clear();
                _dic_arc.Add(arc_small_in);
                _dic_arc.Add(arc_middle_in);
                _dic_arc.Add(arc_big_in);
                _dic_arc.Add(arc_bigger_in);

                _dic_arc.Add(arc_bigger_out);
                _dic_arc.Add(arc_big_out);
                _dic_arc.Add(arc_middle_out);
                _dic_arc.Add(arc_small_out);

                // repaint runs before _lastedData is replaced, so repaint draws from its argument
                // and not from the field.
                repaint(d);
                _lastedData = d;
            }), data);
        }


        /// <summary>
        /// Builds the ring canvas: the slice arcs, a percentage label at the middle of each slice
        /// of 6% or more, the shared tooltip, and a caption in the centre.
        /// </summary>
        Canvas make_arc_canvas(double sum_in, double sum_out, CapitalFlowData data)
        {
            Canvas m_canvas = new Canvas();
            int step_index = 0;
            data._dic_txt_arc.Clear();
            // When every total is zero, as in the data from do_sum_is_zero, an empty canvas is
            // returned. repaint then draws only its background ring.
            if (sum_in == 0 && sum_out == 0 && data.middle_in + data.small_in == 0 && data.middle_out + data.small_out == 0)
            {
                return m_canvas;
            }
            foreach (var arc in data.arc_dictionary)
            {
                m_canvas.Children.Add(arc.Value);
            }
            foreach (var d in data._dic_percent)
            {
                TextBlock txt = new TextBlock();
                // Slices under 6% get no label, but step_index still advances, so later labels
                // stay paired with the right arc in _dic_arc.
                if (d.Value < 0.06)
                {
                    step_index++;
                    continue;
                }
                // Rounded twice, first to one decimal and then to a whole number. A share of
                // 0.1234 gives 12.3 and then "12%".
                double temp_per = Math.Round(d.Value * 100, 1);
                txt.Text = (int)Math.Round(temp_per) + "%";
                txt.Foreground = Brushes.White;
                Canvas.SetZIndex(txt, 101);
                m_canvas.Children.Add(txt);
                // The label sits at the middle angle of its slice, at 82% of the outer radius,
                // measured from the centre of the ring's square.
                double centerAngle = (data.arc_dictionary[d.Key].StartAngle + data.arc_dictionary[d.Key].EndAngle) / 2;
                centerAngle = centerAngle < 0 ? 360 + centerAngle : centerAngle;
                double radius = actul_width / 2 - alignment_width;
                // The sine term becomes the left coordinate and the cosine term the top. At angle
                // 0 the label is centred horizontally and above the centre, and at 90 it is to the
                // right, so angles run clockwise from the top.
                double Ysink = Math.Sin(centerAngle / 360 * 2 * 3.14) * radius * 0.82;
                double Xsink = Math.Cos(centerAngle / 360 * 2 * 3.14) * radius * 0.82;
                Ysink = (actul_width - alignment_width * 2) / 2 + Ysink;
                if (Xsink < 0)
                {
                    Xsink = (actul_width - alignment_width * 2) / 2 + Math.Abs(Xsink) + txt.DesiredSize.Height / 2 - padding_top;
                }
                else
                {
                    Xsink = (actul_width - alignment_width * 2) / 2 - Xsink - txt.DesiredSize.Height / 2 - padding_top;
                }
                txt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(txt, Ysink - txt.DesiredSize.Width / 2);
                Canvas.SetTop(txt, Xsink);
                // Only labels with a matching index in _dic_arc get a slice to highlight.
                // MouseLeave checks the map, while MouseEnter looks the label up directly.
                if (_dic_arc.Count > step_index)
                    data._dic_txt_arc.Add(txt, _dic_arc[step_index]);
                txt.MouseEnter += (sender, e) => on_mouse_enter(sender, e, data._dic_txt_arc[txt]);
                txt.MouseLeave += (sender, e) => { if (data._dic_txt_arc.ContainsKey(txt)) on_mouse_leave(sender, e, data._dic_txt_arc[txt]); };
                txt.MouseMove += (sender, e) => on_mouse_move(sender, e, is_arc: false);
                step_index++;
            }

            // The single tooltip instance moves to the new canvas on each repaint. repaint removes
            // it from the old canvas first, because a WPF element can have only one parent.
            m_canvas.Children.Add(arc_tip);
            TextBlock anlyses = new TextBlock() 
            {
                Text="资金占比",  
            };
            anlyses.SetFontSizeKey(arc_Anlyses_fontsizeFontKeys);
            anlyses.SetForegroundKey("Label.Static.Foreground");
            // Measured at once so the caption can be centred in the ring from its DesiredSize
            // before any layout pass.
            anlyses.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(anlyses, (actul_width - alignment_width * 2) / 2 - anlyses.DesiredSize.Width / 2);
            Canvas.SetTop(anlyses, (actul_width - alignment_width * 2) / 2 - anlyses.DesiredSize.Height / 2);
            m_canvas.Children.Add(anlyses);
            // The visible text comes from this UI text key, which replaces the literal set above.
            anlyses.set_ui_text("CapitalFlow.CapitalRatio");
            return m_canvas;
        }

        /// <summary>
        /// Builds the bar chart of the four net values around a horizontal zero axis and fills the
        /// header labels. The returned canvas's Tag holds the height it needs, and repaint uses it
        /// to place the ring canvas below.
        /// </summary>
        Canvas make_txt_canvas(double only_in, double only_bigger_in, double only_big_in, double only_middle_in,
            double only_small_in, double sum_in, double sum_out)
        {
            Canvas m_canvas = new Canvas() { Tag = 0 };
            double temp_canvas_height = 0;
            // With no totals and a zero small net, only the headers are set and the height is 0,
            // so no bars, axis or labels are drawn.
            if (sum_in == 0 && sum_out == 0 && only_small_in == 0)
            {
                arc_chart.in_lb.Content = sum_in.ToString();
                arc_chart.in_lb.SetForegroundKey("Brush.Rise");
                arc_chart.out_lb.Content = sum_out.ToString();
                arc_chart.out_lb.SetForegroundKey("Brush.Fall");
                arc_chart.only_in_lb.Content = "0";
                arc_chart.only_in_lb.SetForegroundKey("Brush.TextHighlight");
                m_canvas.Tag = temp_canvas_height;
                return m_canvas;
            }
            double abs_bigger_in = Math.Abs(only_bigger_in);
            double abs_big_in = Math.Abs(only_big_in);
            double abs_middle_in = Math.Abs(only_middle_in);
            double abs_small_in = Math.Abs(only_small_in);
            Dictionary<int, double> tempdic = new Dictionary<int, double>();
            tempdic.Add(0, only_bigger_in);
            tempdic.Add(1, only_big_in);
            tempdic.Add(2, only_middle_in);
            tempdic.Add(3, only_small_in);
            // max is the largest absolute net of the four. max_big keeps the sign of the net with
            // that size. On a tie the bigger class wins, because the check below overrides.
            double max = abs_big_in > abs_middle_in ? abs_big_in > abs_small_in ? abs_big_in : abs_small_in : abs_middle_in > abs_small_in ?
                abs_middle_in : abs_small_in;
            max = abs_bigger_in > max ? abs_bigger_in : max;
            double max_small = 0;
            double max_big = Math.Abs(only_big_in) == max ? only_big_in :
                (max == Math.Abs(only_middle_in) ? only_middle_in : only_small_in);
            if (Math.Abs(only_bigger_in) == max)
            {
                max_big = only_bigger_in;
            }

            //取到超出的部分
            if (max_big >= 0)
            {
                foreach (var d in tempdic.Values)
                {
                    if (d < 0)
                    {
                        max_small = Math.Min(max_small, d);
                    }
                }
            }
            else
            {
                foreach (var d in tempdic.Values)
                {
                    if (d > 0)
                    {
                        max_small = Math.Max(max_small, d);
                    }
                }

            }
            bar_width = (actul_width - 5 * bar_alignment_width) / 4;
            max_small = Math.Abs(max_small);

            TextBlock only_bigger_in_lb = new TextBlock();
            TextBlock only_big_in_lb = new TextBlock();
            TextBlock only_middle_in_lb = new TextBlock();
            TextBlock only_small_in_lb = new TextBlock();

            TextBlock only_bigger_in_contain_lb = new TextBlock();
            TextBlock only_big_in_contain_lb = new TextBlock();
            TextBlock only_middle_in_contain_lb = new TextBlock();
            TextBlock only_small_in_contain_lb = new TextBlock();

            //主力净入 大单 中单 小单
            only_bigger_in_lb = make_textblock_by_key(
                "CapitalFlow.LargeNet", arc_text_fontsize, "Label.Static.Foreground", bar_width / 2 + bar_alignment_width - arc_text_fontsize * 3 / 2, 0, m_canvas);
            only_big_in_lb = make_textblock_by_key(
                "CapitalFlow.Big", arc_text_fontsize, "Label.Static.Foreground", bar_width * 1.5 + bar_alignment_width * 2 - arc_text_fontsize * 3 / 2, 0, m_canvas);
            only_middle_in_lb = make_textblock_by_key(
                "CapitalFlow.Middle", arc_text_fontsize, "Label.Static.Foreground", bar_width * 2.5 + bar_alignment_width * 3 - arc_text_fontsize * 3 / 2, 0, m_canvas);
            only_small_in_lb = make_textblock_by_key(
                "CapitalFlow.Small", arc_text_fontsize, "Label.Static.Foreground", bar_width * 3.5 + bar_alignment_width * 4 - arc_text_fontsize * 3 / 2, 0, m_canvas);

            //数字
            only_bigger_in_contain_lb = make_textblock(only_bigger_in.ToString(), arc_Anlyses_fontsize, "Brush.Rise", bar_alignment_width, 0, m_canvas);
            only_big_in_contain_lb = make_textblock(only_big_in.ToString(), arc_Anlyses_fontsize, "Brush.Rise", bar_width + bar_alignment_width * 2, 0, m_canvas);
            only_middle_in_contain_lb = make_textblock(only_middle_in.ToString(), arc_Anlyses_fontsize, "Brush.Rise", bar_width * 2 + bar_alignment_width * 3, 0, m_canvas);
            only_small_in_contain_lb = make_textblock(only_small_in.ToString(), arc_Anlyses_fontsize, "Brush.Rise", bar_width * 3 + bar_alignment_width * 4, 0, m_canvas);

            DockPanel only_bigger_panel = new DockPanel();
            DockPanel only_big_panel = new DockPanel();
            DockPanel only_middle_panel = new DockPanel();
            DockPanel only_small_panel = new DockPanel();

            //4个柱状图
            only_bigger_panel = new DockPanel()
            {
                Width = bar_width,
                Height = Math.Abs(only_bigger_in) / (max + max_small) * (122 - only_big_in_lb.DesiredSize.Height - only_big_in_contain_lb.DesiredSize.Height)
            };
            Canvas.SetLeft(only_bigger_panel, bar_alignment_width);
            m_canvas.Children.Add(only_bigger_panel);

            only_big_panel = new DockPanel()
            {
                Width = bar_width,
                Height = Math.Abs(only_big_in) / (max + max_small) * (122 - only_big_in_lb.DesiredSize.Height - only_big_in_contain_lb.DesiredSize.Height)
            };
            Canvas.SetLeft(only_big_panel, bar_alignment_width * 2 + bar_width);
            m_canvas.Children.Add(only_big_panel);

            only_middle_panel = new DockPanel()
            {
                Width = bar_width,
                Height = Math.Abs(only_middle_in) / (max + max_small) * (122 - only_big_in_lb.DesiredSize.Height - only_big_in_contain_lb.DesiredSize.Height)
            };
            Canvas.SetLeft(only_middle_panel, bar_alignment_width * 3 + bar_width * 2);
            m_canvas.Children.Add(only_middle_panel);

            only_small_panel = new DockPanel()
            {
                Width = bar_width,
                Height = Math.Abs(only_small_in) / (max + max_small) * (122 - only_big_in_lb.DesiredSize.Height - only_big_in_contain_lb.DesiredSize.Height)
            };
            Canvas.SetLeft(only_small_panel, bar_alignment_width * 4 + bar_width * 3);
            m_canvas.Children.Add(only_small_panel);

            //零轴
            double temp_top = 0;
            // The zero axis sits below the tallest positive bar and its number label when the
            // largest net is positive. Otherwise it sits that far above the bottom of the 122
            // band.
            if (max_big >= 0)
            {
                temp_top = 0 + only_big_in_contain_lb.DesiredSize.Height
                    + Math.Abs(max_big) / (max + max_small) * (122 - only_big_in_lb.DesiredSize.Height - only_big_in_contain_lb.DesiredSize.Height);
            }
            else
            {
                temp_top = 122 - only_big_in_contain_lb.DesiredSize.Height
                    - Math.Abs(max_big) / (max + max_small) * (122 - only_big_in_lb.DesiredSize.Height - only_big_in_contain_lb.DesiredSize.Height);
            }
            double temp_only_bigger_in_height = 0;
            double temp_only_big_in_height = 0;
            double temp_only_middle_in_height = 0;
            double temp_only_small_in_height = 0;
            // Nets that are all zero while the totals are not give 0/0 above. This guard keeps the
            // axis at the top instead of NaN.
            if (double.IsNaN(temp_top)) temp_top = 0;
            // A positive bar stands on the axis, with its name below the axis and a "+" number
            // above the bar. A negative bar hangs below, with the name above the axis and the
            // number under the bar. The number is then measured again and centred over the bar's
            // width.
            if (only_bigger_in >= 0)
            {
                Canvas.SetTop(only_bigger_in_lb, temp_top + 2);
                only_bigger_in_contain_lb.Text = "+" + only_bigger_in_contain_lb.Text;
                only_bigger_in_contain_lb.SetForegroundKey("big_buy_1_brush");
                Canvas.SetTop(only_bigger_in_contain_lb, temp_top - only_bigger_panel.Height - 2 - only_bigger_in_contain_lb.DesiredSize.Height);
                Canvas.SetTop(only_bigger_panel, temp_top - only_bigger_panel.Height);
                only_bigger_panel.SetBackgroundKey("big_buy_1_brush");
                temp_only_bigger_in_height = only_bigger_panel.Height + only_bigger_in_contain_lb.DesiredSize.Height;

                only_bigger_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_bigger_in_contain_lb);
                Canvas.SetLeft(only_bigger_in_contain_lb, X - (only_bigger_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(only_bigger_in_lb, temp_top - 2 - only_bigger_in_lb.DesiredSize.Height);
                Canvas.SetTop(only_bigger_in_contain_lb, temp_top + only_bigger_panel.Height + 2);
                Canvas.SetTop(only_bigger_panel, temp_top);
                only_bigger_panel.SetBackgroundKey("big_sell_1_brush");
                only_bigger_in_contain_lb.SetForegroundKey("big_sell_1_brush");
                temp_only_bigger_in_height = -(only_bigger_panel.Height + only_bigger_in_contain_lb.DesiredSize.Height);
                only_bigger_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_bigger_in_contain_lb);
                Canvas.SetLeft(only_bigger_in_contain_lb, X - (only_bigger_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            if (only_big_in >= 0)
            {
                Canvas.SetTop(only_big_in_lb, temp_top + 2);
                only_big_in_contain_lb.Text = "+" + only_big_in_contain_lb.Text;
                only_big_in_contain_lb.SetForegroundKey("big_buy_2_brush");
                Canvas.SetTop(only_big_in_contain_lb, temp_top - only_big_panel.Height - 2 - only_big_in_contain_lb.DesiredSize.Height);
                Canvas.SetTop(only_big_panel, temp_top - only_big_panel.Height);
                only_big_panel.SetBackgroundKey("big_buy_2_brush");

                temp_only_big_in_height = only_big_panel.Height + only_big_in_contain_lb.DesiredSize.Height;

                only_big_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_big_in_contain_lb);
                Canvas.SetLeft(only_big_in_contain_lb, X - (only_big_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(only_big_in_lb, temp_top - 2 - only_big_in_lb.DesiredSize.Height);
                Canvas.SetTop(only_big_in_contain_lb, temp_top + only_big_panel.Height + 2);
                Canvas.SetTop(only_big_panel, temp_top);
                only_big_panel.SetBackgroundKey("big_sell_2_brush");
                only_big_in_contain_lb.SetForegroundKey("big_sell_2_brush");
                temp_only_big_in_height = -(only_big_panel.Height + only_big_in_contain_lb.DesiredSize.Height);
                only_big_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_big_in_contain_lb);
                Canvas.SetLeft(only_big_in_contain_lb, X - (only_big_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            if (only_middle_in >= 0)
            {
                Canvas.SetTop(only_middle_in_lb, temp_top + 2);
                only_middle_in_contain_lb.Text = "+" + only_middle_in_contain_lb.Text;
                only_middle_in_contain_lb.SetForegroundKey("big_buy_3_brush");
                Canvas.SetTop(only_middle_in_contain_lb, temp_top - only_middle_panel.Height - 2 - only_middle_in_contain_lb.DesiredSize.Height);
                Canvas.SetTop(only_middle_panel, temp_top - only_middle_panel.Height);
                only_middle_panel.SetBackgroundKey("big_buy_3_brush");

                temp_only_middle_in_height = only_middle_panel.Height + only_middle_in_contain_lb.DesiredSize.Height;

                only_middle_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_middle_in_contain_lb);
                Canvas.SetLeft(only_middle_in_contain_lb, X - (only_middle_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(only_middle_in_lb, temp_top - 2 - only_middle_in_lb.DesiredSize.Height);
                Canvas.SetTop(only_middle_in_contain_lb, temp_top + only_middle_panel.Height + 2);
                Canvas.SetTop(only_middle_panel, temp_top);
                only_middle_panel.SetBackgroundKey("big_sell_3_brush");
                only_middle_in_contain_lb.SetForegroundKey("big_sell_3_brush");
                temp_only_middle_in_height = -(only_middle_panel.Height + only_middle_in_contain_lb.DesiredSize.Height);
                only_middle_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_middle_in_contain_lb);
                Canvas.SetLeft(only_middle_in_contain_lb, X - (only_middle_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            if (only_small_in >= 0)
            {
                Canvas.SetTop(only_small_in_lb, temp_top + 2);
                only_small_in_contain_lb.Text = "+" + only_small_in_contain_lb.Text;
                only_small_in_contain_lb.SetForegroundKey("big_buy_4_brush");
                Canvas.SetTop(only_small_in_contain_lb, temp_top - only_small_panel.Height - 2 - only_small_in_contain_lb.DesiredSize.Height);
                Canvas.SetTop(only_small_panel, temp_top - only_small_panel.Height);
                only_small_panel.SetBackgroundKey("big_buy_4_brush");
                temp_only_small_in_height = only_small_panel.Height + only_small_in_contain_lb.DesiredSize.Height;

                only_small_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_small_in_contain_lb);
                Canvas.SetLeft(only_small_in_contain_lb, X - (only_small_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(only_small_in_lb, temp_top - 2 - only_small_in_lb.DesiredSize.Height);
                Canvas.SetTop(only_small_in_contain_lb, temp_top + only_small_panel.Height + 2);
                Canvas.SetTop(only_small_panel, temp_top);
                only_small_panel.SetBackgroundKey("big_sell_4_brush");
                only_small_in_contain_lb.SetForegroundKey("big_sell_4_brush");
                temp_only_small_in_height = -(only_small_panel.Height + only_small_in_contain_lb.DesiredSize.Height);

                only_small_in_contain_lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double X = Canvas.GetLeft(only_small_in_contain_lb);
                Canvas.SetLeft(only_small_in_contain_lb, X - (only_small_in_contain_lb.DesiredSize.Width - bar_width) / 2);
            }

            // The needed height is the highest positive extent plus the deepest negative extent
            // plus one number label. When all bars are on one side, a name label's height is added
            // for the names on the other side of the axis.
            var ordered_heights = from it in
                                      new List<double>() { temp_only_small_in_height, temp_only_middle_in_height, temp_only_big_in_height, temp_only_bigger_in_height }
                                  orderby it descending
                                  select it;
            var positive_heights = ordered_heights.Where(it => it >= 0);
            var negative_heights = ordered_heights.Where(it => it < 0);
            double maxHeight = (positive_heights.Count() >= 1 ? positive_heights.Max() : 0) +
                                Math.Abs(negative_heights.Count() >= 1 ? negative_heights.Min() : 0) + only_bigger_in_contain_lb.DesiredSize.Height;
            if (negative_heights.Count() == 0 || positive_heights.Count() == 0)
            { maxHeight += only_big_in_lb.DesiredSize.Height; }
            temp_canvas_height = maxHeight;
            m_canvas.Tag = temp_canvas_height;
            // The zero axis runs from the first bar's left edge to the fourth bar's right edge, at
            // temp_top.
            Line line = new Line();
            line.SetResourceReference(Line.StrokeProperty, "Background_brush");
            line.X1 = bar_alignment_width;
            line.X2 = bar_width * 4 + bar_alignment_width * 4;
            line.Y1 = temp_top;
            line.Y2 = temp_top;
            line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            m_canvas.Children.Add(line);


            //四个指标值
            arc_chart.in_lb.Content = sum_in.ToString();
            arc_chart.in_lb.SetForegroundKey("Brush.Rise");
            arc_chart.out_lb.Content = sum_out.ToString();
            arc_chart.out_lb.SetForegroundKey("Brush.Fall");
            arc_chart.only_in_lb.Content = only_in.ToString();
            // Net inflow is coloured rise when it is zero or positive and fall when negative,
            // while the in and out totals always keep fixed colours.
            if (only_in >= 0)
            {
                arc_chart.only_in_lb.SetForegroundKey("Brush.Rise");
            }
            else
            {
                arc_chart.only_in_lb.SetForegroundKey("Brush.Fall");
            }


            return m_canvas;
        }

        /// <summary>
        /// Both helpers add the text block to the canvas and measure it straight away, so callers
        /// can use DesiredSize for positioning before WPF runs layout.
        /// </summary>
        TextBlock make_textblock_by_key(string content_key, int font_size, string brush_resource_string, double temp_left, double temp_top, Canvas m_canvas)
        {
            TextBlock tx = new TextBlock();
            tx.set_ui_text(content_key);
            tx.FontSize = font_size;
            tx.SetForegroundKey(brush_resource_string);
            Canvas.SetLeft(tx, temp_left);
            Canvas.SetTop(tx, temp_top);
            m_canvas.Children.Add(tx);
            tx.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return tx;
        }
        TextBlock make_textblock(string content, int font_size, string brush_resource_string, double temp_left, double temp_top, Canvas m_canvas)
        {
            TextBlock tx = new TextBlock();
            tx.Text = content;
            tx.FontSize = font_size;
            tx.SetForegroundKey(brush_resource_string);
            Canvas.SetLeft(tx, temp_left);
            Canvas.SetTop(tx, temp_top);
            m_canvas.Children.Add(tx);
            tx.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return tx;
        }
        /// <summary>
        /// Builds a ring slice whose thickness is 35% of its size and stores it in the field passed
        /// by ref. The zero-data style, with a "Brush.Rise" stroke, gets a 1-pixel outline and no
        /// mouse handlers, so that ring does not react to hovering.
        /// </summary>
        public Arc MakeArc(double start_angle, double end_angle, string fill_res_key, string stroke_res_key, ref Arc arc)
        {
            arc = new Arc()
            {
                Width = actul_width - 2 * alignment_width,
                Height = actul_width - 2 * alignment_width,
                ArcThicknessUnit = UnitType.Percent,
                ArcThickness = 0.35,
                Stretch = Stretch.None,
                StartAngle = start_angle,
                EndAngle = end_angle,
                StrokeThickness = 0,
            };
            arc.SetResourceReference(Arc.FillProperty, fill_res_key);
            arc.SetResourceReference(Arc.StrokeProperty, stroke_res_key);
            Canvas.SetZIndex(arc, 0);
            if (stroke_res_key == "Brush.Rise")
            {
                arc.StrokeThickness = 1;
                return arc;
            }
            arc.MouseEnter += (sender, e) => on_mouse_enter(sender, e, null);
            arc.MouseLeave += (sender, e) => on_mouse_leave(sender, e, null);
            arc.MouseMove += (sender, e) => on_mouse_move(sender, e, is_arc: true);

            return arc;
        }

        /// <summary>
        /// One tooltip for the whole ring. compare rewrites its text for the hovered slice and
        /// on_mouse_move positions it.
        /// </summary>
        txt_panel_tip arc_tip = new txt_panel_tip();

        /// <summary>
        /// Finds the hovered slice by reference against the arc fields and fills the tooltip from
        /// _lastedData. Level-2 values are divided by 100 and shown with a unit, others are divided
        /// by 10000 with none. For example, small_in 356,789 without level-2 shows 35.
        /// </summary>
        void compare(ref txt_panel_tip arc_tip, Arc arc)
        {
            if (arc == arc_small_in)
            {
                arc_tip.m_title.Text = "流入小单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.small_in / 100)).ToString() : ((int)(_lastedData.small_in / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_buy_4_brush");
            }
            if (arc == arc_middle_in)
            {
                arc_tip.m_title.Text = "流入中单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.middle_in / 100)).ToString() : ((int)(_lastedData.middle_in / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_buy_3_brush");
            }
            if (arc == arc_big_in)
            {
                arc_tip.m_title.Text = "流入大单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.big_in / 100)).ToString() : ((int)(_lastedData.big_in / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_buy_2_brush");
            }
            if (arc == arc_bigger_in)
            {
                arc_tip.m_title.Text = "流入特大单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.bigger_in / 100)).ToString() : ((int)(_lastedData.bigger_in / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_buy_1_brush");
            }
            if (arc == arc_bigger_out)
            {
                arc_tip.m_title.Text = "流出特大单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.bigger_out / 100)).ToString() : ((int)(_lastedData.bigger_out / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_sell_1_brush");
            }
            if (arc == arc_big_out)
            {
                arc_tip.m_title.Text = "流出大单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.big_out / 100)).ToString() : ((int)(_lastedData.big_out / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_sell_2_brush");
            }
            if (arc == arc_middle_out)
            {
                arc_tip.m_title.Text = "流出中单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.middle_out / 100)).ToString() : ((int)(_lastedData.middle_out / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_sell_3_brush");
            }
            if (arc == arc_small_out)
            {
                arc_tip.m_title.Text = "流出小单:";
                arc_tip.m_text.Text = is_level2 ? ((int)(_lastedData.small_out / 100)).ToString() : ((int)(_lastedData.small_out / 10000)).ToString();
                arc_tip.m_text.SetForegroundKey("big_sell_4_brush");
            }
            arc_tip.m_unit.Text = is_level2 ? "手" : "";
        }
        /// <summary>
        /// A null arc means the sender is the slice itself, while a label passes its mapped slice.
        /// Painting the stroke with the fill at 6 pixels and lifting the slice to z 100 makes it
        /// look bigger than its neighbours. Labels sit at 101 and the tooltip at 102, so both stay
        /// on top.
        /// </summary>
        void on_mouse_enter(object sender, MouseEventArgs e, FrameworkElement arc)
        {
            {
                if (sender == null)
                {
                    return;
                }
                Arc ar = new Arc();
                if (arc == null)
                {
                    ar = sender as Arc;
                }
                else
                {
                    ar = arc as Arc;
                }
                compare(ref arc_tip, ar);
                ar.Stroke = ar.Fill;
                ar.StrokeThickness = 6;
                Canvas.SetZIndex(ar, 100);
                arc_tip.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Restores the normal stroke resource, zero thickness and z 0. The tooltip is hidden only
        /// when the mouse still has a target element.
        /// </summary>
        void on_mouse_leave(object sender, MouseEventArgs e, FrameworkElement arc)
        {
            if (sender == null)
            {
                return;
            }
            Arc ar = new Arc();
            if (arc == null)
            {
                ar = sender as Arc;
            }
            else
            {
                ar = arc as Arc;
            }
            ar.SetResourceReference(Arc.StrokeProperty, "Brush.Bar");
            ar.StrokeThickness = 0;
            Canvas.SetZIndex(ar, 0);

            if (e.MouseDevice.Target != null)
            {
                arc_tip.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Centres the tooltip horizontally over the pointer, with its bottom at the pointer, in
        /// the parent canvas's coordinates. Left is clamped so it goes no further out than
        /// alignment_width on either side, and top to at least -30, before a further 10-pixel lift.
        /// For example, a 100-wide tooltip at X = 20 gives -30, which is kept since 30 &lt; 42.
        /// </summary>
        void on_mouse_move(object sender, MouseEventArgs e, bool is_arc)
        {
            if (sender == null)
            {
                return;
            }
            double X = 0;
            double Y = 0;
            if (is_arc)
            {
                X = e.GetPosition((((Arc)sender).Parent as Canvas)).X - 0;
                Y = e.GetPosition((((Arc)sender).Parent as Canvas)).Y - 0;
            }
            else
            {
                X = e.GetPosition((((TextBlock)sender).Parent as Canvas)).X - 0;
                Y = e.GetPosition((((TextBlock)sender).Parent as Canvas)).Y - 0;
            }
            this.arc_tip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double temp_arc_tip_left = X - arc_tip.DesiredSize.Width / 2;
            double temp_arc_tip_top = Y - arc_tip.DesiredSize.Height;
            if (temp_arc_tip_left < 0 && -temp_arc_tip_left > alignment_width)
            {
                temp_arc_tip_left = -alignment_width;
            }
            if (temp_arc_tip_left + arc_tip.DesiredSize.Width + alignment_width >= actul_width)
            {
                temp_arc_tip_left = actul_width - arc_tip.DesiredSize.Width - alignment_width;
            }
            if (temp_arc_tip_top < -30)
            {
                temp_arc_tip_top = -30;
            }
            Canvas.SetLeft(arc_tip, temp_arc_tip_left);
            Canvas.SetTop(arc_tip, temp_arc_tip_top - 10);
        }

        /// <summary>
        /// The chart goes inside an auto-scrolling viewer, so a tall bar area plus ring can scroll
        /// instead of being cut off.
        /// </summary>
        public override Weldalio.Sdk.ModuleModel.WidgetLayout CreateDefaultLayout()
        {
            Weldalio.Sdk.ModuleModel.WidgetLayout result = new Weldalio.Sdk.ModuleModel.WidgetLayout();
            temp_scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            temp_scroll.Content = arc_chart;
            temp_scroll.VerticalAlignment = VerticalAlignment.Stretch;
            result.Content = temp_scroll;
            arc_chart.MinHeight = 88;
            return result;
        }

        public override void StartDataFeed()
        {
            // Requests only when both code and market are non-empty, so the initial bad security
            // starts no feed.
            if (_security.Code != "" && _security.Market != "")
                do_all_request();
        }

        public override void StopDataFeed()
        {
            if (_realtime_requestor != null)
                _realtime_requestor.Cancel();
            if (_realtime_subscriptor != null)
                _realtime_subscriptor.Cancel();
        }
        /// <summary>
        /// When false, repaint builds no ring canvas at all, whatever is_pie_show says.
        /// </summary>
        bool _isShowArtCanvas = true;
        public bool isShowArtCanvas
        {
            get { return _isShowArtCanvas; }
            set { _isShowArtCanvas = value; }
        }
        /// <summary>
        /// in_dock's ActualWidth is 0 until WPF has run layout, so the real width arrives through
        /// SizeChanged. Each width change redraws the last data at the new size. The starting
        /// height of 450 is later overridden for index securities, and by SetArtCanvasHeight.
        /// </summary>
        public CapitalFlowWidget(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {
            actul_width = arc_chart.in_dock.ActualWidth;

            Canvas.SetZIndex(arc_tip, 102);
            arc_chart.Height = 450;
            arc_chart.VerticalAlignment = VerticalAlignment.Top;
            arc_chart.VerticalContentAlignment = VerticalAlignment.Top;
            arc_chart.in_dock.SizeChanged += (sender, e) => { if (e.WidthChanged) { actul_width = arc_chart.in_dock.ActualWidth; repaint(_lastedData); } };
        }

        /// <summary>
        /// Draws the zero-data state: one full-circle arc in the placeholder style, with a share of
        /// 1, then a repaint. The arc_small_in field is left pointing at this arc.
        /// </summary>
        public void do_sum_is_zero(CapitalFlowData data)
        {
            data.arc_dictionary = new Dictionary<QuoteField, Arc>()
                {
                    { QuoteField.BIGBUYMONEY4, MakeArc(0, 360,
                            "Brush.Module","Brush.Rise", ref arc_small_in) },
                };
            data._dic_percent.Add(QuoteField.BIGBUYMONEY4, 1);
            repaint(data);
        }

        /// <summary>
        /// Clears and removes every Canvas in main_panel first, which frees the reused arcs and the
        /// shared tooltip so they can join new canvases. It then sizes the arcs to the current
        /// width and adds the bar canvas, followed by the ring canvas.
        /// </summary>
        void repaint(CapitalFlowData data)
        {
            for (int i = arc_chart.main_panel.Children.Count - 1; i >= 0; i--)
            {
                UIElement m_child = arc_chart.main_panel.Children[i];
                if (m_child is Canvas)
                {
                    for (int j = (m_child as Canvas).Children.Count - 1; j >= 0; j--)
                    {
                        UIElement mm_child = (m_child as Canvas).Children[j];
                        if (mm_child is txt_panel_tip)
                            (m_child as Canvas).Children.Remove(mm_child as txt_panel_tip);
                        if (mm_child is Arc)
                            (m_child as Canvas).Children.Remove(mm_child as Arc);
                        if (mm_child is Line)
                            (m_child as Canvas).Children.Remove(mm_child as Line);
                        if (mm_child is DockPanel)
                            (m_child as Canvas).Children.Remove(mm_child as DockPanel);
                        if (mm_child is TextBlock)
                            (m_child as Canvas).Children.Remove(mm_child as TextBlock);
                    }
                    arc_chart.main_panel.Children.Remove(m_child as Canvas);
                }
            }
            // The arcs are reused between repaints, for example after a width change, so their
            // size is set again from the current actul_width.
            for (int i = 0; i < data.arc_dictionary.Count; i++)
            {
                data.arc_dictionary.ElementAt(i).Value.Width = actul_width - 2 * alignment_width;
                data.arc_dictionary.ElementAt(i).Value.Height = actul_width - 2 * alignment_width;
            }

            var txt_canvas = make_txt_canvas(data.only_in, data.only_bigger_in, data.only_big_in,
                   data.only_middle_in, data.only_small_in, data.sum_in, data.sum_out);
            // The background ring is 5% of the radius larger than the slices and is offset up and
            // left by half that. That keeps it centred behind them, and z -1 puts it underneath.
            Arc ac = new Arc()
            {
                Width = actul_width - 2 * alignment_width + (actul_width / 2 - alignment_width) * 0.05,
                Height = actul_width - 2 * alignment_width + (actul_width / 2 - alignment_width) * 0.05,
                ArcThicknessUnit = UnitType.Percent,
                ArcThickness = 0.4,
                Stretch = Stretch.None,
                StartAngle = 0,
                EndAngle = 360,
                StrokeThickness = 0,
            };
            if (!is_bar_show)
            {
                txt_canvas.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                txt_canvas.Visibility = System.Windows.Visibility.Visible;
            }
            txt_canvas.Name = "txt_canvas";
            txt_canvas.Margin = new Thickness(0, 20, 0, 0);
            ac.Margin = new Thickness(-(actul_width / 2 - alignment_width) * 0.025, -(actul_width / 2 - alignment_width) * 0.025, 0, 0);
            ac.SetResourceReference(Arc.FillProperty, "Background_brush");
            ac.SetResourceReference(Arc.StrokeProperty, "Brush.Bar");
            Canvas.SetZIndex(ac, -1);
            DockPanel.SetDock(txt_canvas, Dock.Top);
            arc_chart.main_panel.Children.Add(txt_canvas);

            var mm_canvas = new Canvas();
            if (isShowArtCanvas)
            {
				mm_canvas = make_arc_canvas(data.sum_in, data.sum_out, data);
                mm_canvas.Children.Add(ac);
                mm_canvas.Name = "arc_canvas";
                // The ring canvas starts 10 pixels below the bar canvas's needed height, read back
                // from its Tag.
                mm_canvas.Margin = new Thickness(alignment_width, double.Parse(txt_canvas.Tag.ToString()) + 10, 0, 0);
                mm_canvas.Height = actul_width - 2 * alignment_width + 2;
                if (!is_pie_show)
                {
                    mm_canvas.Visibility = System.Windows.Visibility.Collapsed;
                    ac.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    mm_canvas.Visibility = System.Windows.Visibility.Visible;
                    ac.Visibility = System.Windows.Visibility.Visible;
                }
                DockPanel.SetDock(mm_canvas, Dock.Top);
                arc_chart.main_panel.Children.Add(mm_canvas);
            }
        }
        /// <summary>
        /// Restarts the feed only for a two-character market name found at index 1 of the current
        /// good security's market string.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
                if (Security.IsGood(_security))
                    if (_security.Market.ToString().IndexOf(market) == 1)
                        RestartDataFeed();
        }

        #region IFieldsSettable成员
        
        /// <summary>
        /// Reports the field list for the current permission level. The setter ignores whatever is
        /// assigned.
        /// </summary>
        public ICollection<Field> fields
        {
            get
            {
                return is_level2 ? _l2fields : _fields;
            }
            set
            {
            }
        }

        #endregion

        /// <summary>
        /// Switches to a compact style: a new chart height, smaller fonts and a smaller row height
        /// on the chart. The font fields only affect labels created on the next repaint.
        /// </summary>
        public void SetArtCanvasHeight(double Height)
        {
            arc_chart.Height = Height;
            arc_text_fontsize = 12;
            arc_Anlyses_fontsize = 12;
            arc_chart.header_fontsize = "FontSize.Smaller";
            arc_chart.row_height = 20;
            arc_chart.SetLableFontSize();
        }
    }
}
