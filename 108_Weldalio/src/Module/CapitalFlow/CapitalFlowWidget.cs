/*
 * Shows a security's capital flow in four order-size tiers, as a bar chart of net inflow per tier
 * and a ring of eight buy and sell shares with a hover tooltip. Setting the security chooses which
 * charts show, paints an empty state and calls do_all_request. do_all_request fetches one
 * snapshot, passes it to request_current_security_data and then subscribes, so later pushes reach
 * the same parser through HandleCaptalSubScribe and do_subscribe. The parser writes into the
 * shared _lastedData under lock_obj, derives net values, shares and arc angles, then posts two
 * dispatcher actions that build the arcs and call repaint. repaint rebuilds both canvases from
 * scratch on every update and on every width change, reusing the arc fields and the single
 * tooltip, so it must detach them from the old canvases first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using System.Reflection;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Quotes;

using Microsoft.Expression.Shapes;
using IDataPushJob = Weldalio.Core.Protocols.DataPushJob;
using RealtimeReplyData = Weldalio.Core.RealtimeReplyData;
using GenericSubscribePushData = Weldalio.Api.Quotes.GenericSubscribePushData;
using static Weldalio.Table.PushJobsExtension;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.Core.Auth.V1;
using System.Windows.Threading;
using System.Linq;

namespace Module.CapitalFlow
{
    public class CapitalFlowWidget : Widget, ISecuritySettable, IShowArtCanvas
    {
        /// <summary>
        /// Always reports true; the setter discards any value assigned to it.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {

            }
        }
        /// <summary>
        /// Holds one security's flow figures and the drawing state derived from them. The *_in and
        /// *_out fields are raw tier amounts as received, the p_ fields are extra level-2 amounts,
        /// only_* and sum_* are the derived values the bar chart shows, and amount and estimate
        /// feed the level-2 scale factor.
        /// </summary>
        public class CapitalFlowData
        {
            /// <summary>
            /// Net inflow across the tiers the active formula counts, scaled by 1/10000 and
            /// truncated toward zero; only_bigger_in through only_small_in hold the same per tier.
            /// </summary>
            public double only_in;
            public double only_bigger_in;
            public double only_big_in;
            public double only_middle_in;
            public double only_small_in;
            public double sum_in;
            public double sum_out;
            public double bigger_in;
            public double bigger_out;
            public double big_in;
            public double big_out;
            public double middle_in;
            public double middle_out;
            public double small_in;
            public double small_out;

            /// <summary>
            /// Level-2 extras added to the matching tier in the level-2 net formulas. get_sum
            /// leaves them out, so they never change the ring shares.
            /// </summary>
            public double p_bigger_in;
            public double p_bigger_out;
            public double p_big_in;
            public double p_big_out;
            public double p_middle_in;
            public double p_middle_out;

            /// <summary>
            /// amount divided by estimate gives the level-2 factor win_proportion; both come only
            /// from level-2 fields and stay 0 otherwise.
            /// </summary>
            public double amount;
            public double estimate;

            /// <summary>
            /// Denominator of the ring shares, made of the eight raw tier amounts only. A result of
            /// 0 makes the parser paint the empty state instead of dividing.
            /// </summary>
            public double get_sum()
            {
                return bigger_in + bigger_out + big_in + big_out + middle_in + middle_out + small_in + small_out;
            }

            /// <summary>
            /// Each tier's share of get_sum, keyed by money field. Its insertion order must match
            /// _dic_arc, because make_arc_canvas pairs the two by position.
            /// </summary>
            public Dictionary<QuoteField, double> _dic_percent = new Dictionary<QuoteField, double>();
            /// <summary>
            /// Maps each visible percent label to the arc it highlights on hover; cleared and
            /// refilled on every make_arc_canvas call.
            /// </summary>
            public Dictionary<TextBlock, Arc> _dic_txt_arc = new Dictionary<TextBlock, Arc>();
            /// <summary>
            /// The ring's arcs keyed by money field; a label's position is taken from its arc's
            /// start and end angles, so every key in _dic_percent needs an entry here.
            /// </summary>
            public Dictionary<QuoteField, Arc> arc_dictionary = new Dictionary<QuoteField, Arc>();
        }
        /// <summary>
        /// The figures currently on screen. repaint draws it again on width changes and compare
        /// reads its raw amounts for the tooltip. The parser writes into this same object rather
        /// than a copy.
        /// </summary>
        private CapitalFlowData _lastedData = new CapitalFlowData();
        public int bar_num = 3;//几个bar
        /// <summary>
        /// Recomputed from the width in make_txt_canvas before any bar is built, so this starting
        /// value never sizes a bar.
        /// </summary>
        private double bar_width = 15; //柱子宽度
        /// <summary>
        /// The eight ring arcs, replaced through MakeArc's ref parameter on each drawn update.
        /// compare finds the hovered tier by comparing an arc with these fields, and _dic_arc lists
        /// them in share order.
        /// </summary>
        public Arc arc_small_in;
        public Arc arc_middle_in;
        public Arc arc_big_in;
        public Arc arc_bigger_in;
        public Arc arc_bigger_out;
        public Arc arc_big_out;
        public Arc arc_middle_out;
        public Arc arc_small_out;
        /// <summary>
        /// Inset on each side of the ring: the ring's diameter is actul_width minus twice this, and
        /// the arc canvas is shifted right by it.
        /// </summary>
        private const double alignment_width = 42;
        /// <summary>
        /// Width of the chart's dock and the basis of every size in both canvases. It is 0 until
        /// WPF lays the dock out; the SizeChanged handler keeps it current.
        /// </summary>
        private double actul_width;
        private int padding_top = 10;
        private int arc_text_fontsize = 14;
        private int arc_Anlyses_fontsize = 15;

        private string arc_Anlyses_fontsizeFontKeys = FontKeys.Normal;

        /// <summary>
        /// Set only by the security setter; repaint collapses the bar canvas when is_bar_show is
        /// false and the ring canvas when is_pie_show is false.
        /// </summary>
        private bool is_bar_show;
        private bool is_pie_show;
        /// <summary>
        /// Gap before, between and after the four bars, five gaps in all, which make_txt_canvas
        /// subtracts before splitting the rest into four equal bar widths.
        /// </summary>
        private int bar_alignment_width = 25;
        /// <summary>
        /// The full chart height, restored on every security change after an index security shrank
        /// the chart to 88; SetArtCanvasHeight overwrites it.
        /// </summary>
        private double chart_height;

        ArcChart arc_chart = new ArcChart();
        /// <summary>
        /// Read once when the widget is built. It selects the field list, the request and
        /// subscription calls, the net formula and the tooltip's divisor and unit.
        /// </summary>
        bool is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
        ScrollViewer temp_scroll = new ScrollViewer();
        /// <summary>
        /// One tooltip shared by every arc and label. A WPF element can have only one parent, so
        /// repaint removes it from the old canvas before make_arc_canvas adds it to the new one.
        /// </summary>
        private txt_panel_tip arc_tip = new txt_panel_tip();

        public CapitalFlowWidget(ViewableModule parent_module) : base(parent_module)
        {

            this.WidgetKey = InternalKeys.CapitalFlow;
            // Usually 0 here because the dock has not been measured yet; the handler below
            // replaces it once the dock gets a width.
            actul_width = arc_chart.in_dock.ActualWidth;
            // Z-index 102 keeps the tooltip above the percent labels at 101 and above a
            // highlighted arc at 100.
            Panel.SetZIndex(arc_tip, 102);
            // chart_height records this height so the security setter can restore it after an
            // index shrank the chart.
            arc_chart.Height = 450;
            chart_height = arc_chart.Height;

            arc_chart.VerticalAlignment = VerticalAlignment.Top;
            arc_chart.VerticalContentAlignment = VerticalAlignment.Top;
            // Only width changes trigger a repaint, since every size in both charts derives from
            // the width. The repaint takes lock_obj so it cannot interleave with the parser
            // writing _lastedData.
            arc_chart.in_dock.SizeChanged += (sender, e) =>
            {
                if (e.WidthChanged)
                {
                    actul_width = arc_chart.in_dock.ActualWidth;
                    lock (lock_obj)
                    {
                        repaint(_lastedData);
                    }
                }
            };
        }
        /// <summary>
        /// The eight arcs in the order small, middle, big, bigger in, then bigger, big, middle,
        /// small out, which is the order of _dic_percent; make_arc_canvas looks up the arc at the
        /// same position as a share.
        /// </summary>
        List<Arc> _dic_arc = new List<Arc>();
        Security _security = Security.BadSecurity;
        /// <summary>
        /// The interface property forwards to security, so setting it runs the same market checks
        /// and request.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get { return _security; }
            set
            {
                // Assigning the same security again returns here, so no new request or
                // subscription starts.
                if (_security == value)
                    return;
                _security = value;

                // Among the index markets, only codes containing 883900 show the bars. Every other
                // index hides both charts and shrinks to an 88 px header; any other security gets
                // the full height back.
                this.Height = double.NaN;
                arc_chart.Height = chart_height;
                if (_security.Market.IsOneOf(new Market[] { Markets.JalsavanIndex, Markets.JalsavanTreeIndustry }))
                {
                    // Matches 883900 anywhere in the code's text, not only as the whole code.
                    if (_security.Code.ToString().Contains("883900"))
                    {
                        is_bar_show = true;
                        is_pie_show = false;
                    }
                    else
                    {
                        is_bar_show = false;
                        is_pie_show = false;
                        this.Height = 88;
                        arc_chart.Height = 88;
                    }
                }
                else
                {
                    is_bar_show = true;
                    is_pie_show = true;
                }
                // Only securities in these markets show the widget. Any other market collapses it
                // and returns before the data is reset or requested.
                if (_security.Market.IsOneOf(new Market[] { Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                    Markets.ShenzhenStockA, Markets.ShenzhenStockB,
                    Markets.ShanghaiRisk, Markets.JalsavanIndex,
                    Markets.QuitArrange, Markets.JalsavanTreeIndustry,
                    Markets.ShanghaiCDR, Markets.ShenzhenCDR }))
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                    return;
                }
                // A hidden widget, or one in an unselected tab, keeps the new security but fetches
                // nothing yet; StartDataFeed is the other path that calls do_all_request.
                if (!IsVisible)
                    return;
                if (this.Parent is TabItem && !(this.Parent as TabItem).IsSelected)
                    return;
                // A fresh data object is painted as the empty state before the request, so the
                // previous security's figures do not stay on screen while the reply is awaited.
                _lastedData = new CapitalFlowData();
                do_sum_is_zero(_lastedData);
                do_all_request();

            }
        }
        /// <summary>
        /// Drops pushes that carry nothing for the current security. The rest are decoded with the
        /// field list chosen by is_level2, the same list DoSubScribe subscribed with.
        /// </summary>
        private void HandleCaptalSubScribe(IDataPushJob pushjob, IDataResponse rsp_v2)
        {
            if (((rsp_v2 as DataResponseV2).AsPushChanged()).ContainsKey(_security) == true)
            {
                var fields = is_level2 ? _l2fields : _fields;
                var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, fields);
                do_subscribe(data);
            }
        }

        /// <summary>
        /// Stops and clears earlier jobs first, so at most one subscription feeds this widget at a
        /// time; a hidden widget ends up with none.
        /// </summary>
        void DoSubScribe()
        {
            RealtimePushJobs?.Stop();
            RealtimePushJobs.Clear();
            if (IsVisible)
            {
                // Level-2 users subscribe to the realtime stream with the level-2 fields, others
                // to the capital-flow stream with the eight money fields. Both routes deliver
                // pushes to HandleCaptalSubScribe.
                if (is_level2)
                {
                    var new_pushjob = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, _l2fields);
                    new_pushjob.Pushed += HandleCaptalSubScribe;
                    RealtimePushJobs.Add(new_pushjob);
                }
                else
                {
                    var new_pushjob = NewProtocol.DataCenter.SubscribeCapitalFlowV2(_security, _fields);
                    new_pushjob.Pushed += HandleCaptalSubScribe;
                    RealtimePushJobs.Add(new_pushjob);
                }
            }
        }
        /// <summary>
        /// Fetches one snapshot, applies it, and only then subscribes, so the first full set of
        /// values is drawn before this call's subscription exists. Uses _security as it is when the
        /// request starts.
        /// </summary>
        public async void do_all_request()
        {
            if (security.IsBad)
                return;
            RealtimeReplyData capital_request_reply = null;
            if (is_level2)
            {
                capital_request_reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(_security, _l2fields), _l2fields);
            }
            else
            {
                capital_request_reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(_security, _fields), _fields);
            }
            // With no row for the security the method returns without subscribing, and the empty
            // state painted by the setter stays.
            if (capital_request_reply.data == null || capital_request_reply.data.ContainsKey(_security) == false)
                return;
            request_current_security_data(capital_request_reply.data[_security]);
            DoSubScribe();
        }
        /// <summary>
        /// Applies one push; an empty push, or one without a row for the current security, changes
        /// nothing.
        /// </summary>
        public void do_subscribe(GenericSubscribePushData reply)
        {
            if (reply.data.Count == 0)
                return;
            var dic_value = reply.find_data_by_security(security);
            if (dic_value != null)
            {
                request_current_security_data(dic_value);
            }
        }
        object lock_obj = new object();
        /// <summary>
        /// Plain field list: one buy and one sell money field for each of four tiers, which the
        /// parser maps as 1 to bigger, 2 to big, 3 to middle and 4 to small, plus full_code.
        /// </summary>
        List<QuoteField> _fields = new List<QuoteField>
        {
            QuoteFields.BIGBUYMONEY1,//特大买成
            QuoteFields.BIGSELLMONEY1,//特大卖成
            QuoteFields.BIGBUYMONEY2,
            QuoteFields.BIGSELLMONEY2,
            QuoteFields.BIGBUYMONEY3,
            QuoteFields.BIGSELLMONEY3,
            QuoteFields.BIGBUYMONEY4,
            QuoteFields.BIGSELLMONEY4,
            QuoteFields.full_code
        };

        /// <summary>
        /// Level-2 list: the four tier buy and sell amounts, the P_ extras for the top three tiers,
        /// and the two transaction figures whose ratio becomes win_proportion.
        /// </summary>
        List<QuoteField> _l2fields = new List<QuoteField>
        {
            QuoteFields.BIGBUY1,
            QuoteFields.BIGSELL1,
            QuoteFields.BIGBUY2,
            QuoteFields.BIGSELL2,
            QuoteFields.BIGBUY3,
            QuoteFields.BIGSELL3,
            QuoteFields.BIGBUY4,
            QuoteFields.BIGSELL4,

            QuoteFields.P_BIGBUY1,
            QuoteFields.P_BIGSELL1,
            QuoteFields.P_BIGBUY2,
            QuoteFields.P_BIGSELL2,
            QuoteFields.P_BIGBUY3,
            QuoteFields.P_BIGSELL3,
            
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.full_code
        };

        /// <summary>
        /// Parses a snapshot or a push into _lastedData, derives the bar and ring values, and posts
        /// the redraw to the UI thread. Members whose fields are absent from dic_value keep their
        /// earlier values, so a partial push updates only what it carries.
        /// </summary>
        public void request_current_security_data(Dictionary<Field, object> dic_value)
        {
            // data is _lastedData itself; every write below changes the shown object directly.
            var data = _lastedData;
            lock (lock_obj)
            {
                // Plain and level-2 IDs of the same tier write to the same members, so one loop
                // serves both field lists. Each NaN is replaced by 0 so the sums and divisions
                // below stay finite.
                foreach (Field f in dic_value.Keys)
                {
                    if (f.FieldID == QuoteFields.BIGBUYMONEY1.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.bigger_in);
                        if (double.IsNaN(data.bigger_in))
                            data.bigger_in = 0;
                    }

                    if (f.FieldID == QuoteFields.BIGSELLMONEY1.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.bigger_out);
                        if (double.IsNaN(data.bigger_out))
                            data.bigger_out = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGBUYMONEY2.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.big_in);
                        if (double.IsNaN(data.big_in))
                            data.big_in = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGSELLMONEY2.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.big_out);
                        if (double.IsNaN(data.big_out))
                            data.big_out = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGBUYMONEY3.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.middle_in);
                        if (double.IsNaN(data.middle_in))
                            data.middle_in = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGSELLMONEY3.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.middle_out);
                        if (double.IsNaN(data.middle_out))
                            data.middle_out = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGBUYMONEY4.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.small_in);
                        if (double.IsNaN(data.small_in))
                            data.small_in = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGSELLMONEY4.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.small_out);
                        if (double.IsNaN(data.small_out))
                            data.small_out = 0;
                    }

                    //level2
                    if (f.FieldID == QuoteFields.BIGBUY1.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.bigger_in);
                        if (double.IsNaN(data.bigger_in))
                            data.bigger_in = 0;
                    }

                    if (f.FieldID == QuoteFields.BIGSELL1.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.bigger_out);
                        if (double.IsNaN(data.bigger_out))
                            data.bigger_out = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGBUY2.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.big_in);
                        if (double.IsNaN(data.big_in))
                            data.big_in = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGSELL2.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.big_out);
                        if (double.IsNaN(data.big_out))
                            data.big_out = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGBUY3.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.middle_in);
                        if (double.IsNaN(data.middle_in))
                            data.middle_in = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGSELL3.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.middle_out);
                        if (double.IsNaN(data.middle_out))
                            data.middle_out = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGBUY4.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.small_in);
                        if (double.IsNaN(data.small_in))
                            data.small_in = 0;
                    }
                    if (f.FieldID == QuoteFields.BIGSELL4.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.small_out);
                        if (double.IsNaN(data.small_out))
                            data.small_out = 0;
                    }

                    //P-一段
                    if (f.FieldID == QuoteFields.P_BIGBUY1.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.p_bigger_in);
                        if (double.IsNaN(data.p_bigger_in))
                            data.p_bigger_in = 0;
                    }
                    if (f.FieldID == QuoteFields.P_BIGSELL1.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.p_bigger_out);
                        if (double.IsNaN(data.p_bigger_out))
                            data.p_bigger_out = 0;
                    }
                    //P-二段
                    if (f.FieldID == QuoteFields.P_BIGBUY2.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.p_big_in);
                        if (double.IsNaN(data.p_big_in))
                            data.p_big_in = 0;
                    }
                    if (f.FieldID == QuoteFields.P_BIGSELL2.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.p_big_out);
                        if (double.IsNaN(data.p_big_out))
                            data.p_big_out = 0;
                    }
                    //P-三段
                    if (f.FieldID == QuoteFields.P_BIGBUY3.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.p_middle_in);
                        if (double.IsNaN(data.p_middle_in))
                            data.p_middle_in = 0;
                    }
                    if (f.FieldID == QuoteFields.P_BIGSELL3.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.p_middle_out);
                        if (double.IsNaN(data.p_middle_out))
                            data.p_middle_out = 0;
                    }
                    //成交量手
                    if (f.FieldID == QuoteFields.transaction_amount.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.amount);

                        if (double.IsNaN(data.amount))
                            data.amount = 0;
                    }

                    //成交额元
                    if (f.FieldID == QuoteFields.transaction_volume.FieldID)
                    {
                        dic_value[f].TryValueAsDouble(out data.estimate);

                        if (double.IsNaN(data.estimate))
                            data.estimate = 0;
                    }
                }
                double sum = data.get_sum();
                // With no raw amounts at all the widget paints a fresh empty state instead of
                // dividing by zero. The reset runs through the dispatcher because it creates and
                // places WPF elements.
                if (sum == 0) //无数据
                {
                    this.Dispatcher.BeginInvoke(
               new Action(
                    () =>
                    {
                        arc_chart.main_panel.Visibility = Visibility.Visible;
                        _lastedData = new CapitalFlowData();
                        do_sum_is_zero(_lastedData);
                    }
                ));

                    return;
                }

                // win_proportion stays 0 when estimate is 0, which makes every level-2 net and
                // total 0 while the ring can still show shares.
                double win_proportion = 0.0;
                if (data.estimate != 0.0)
                {
                    //read.成交额/成交量；因为只是作除数算出占比，1倍真实数据 和10000倍都不影响，如果分母未真实数据，分子若是万元或1万股算法就会不对。
                    win_proportion = data.amount / data.estimate;
                }
                // Level-2 nets add each tier's P_ extra to its amount, scale by win_proportion,
                // divide by 10000 and truncate toward zero. Example: win_proportion 2, bigger_in
                // 60000 and bigger_out 10000 with no extras give 2 × 50000 / 10000 = 10.
                // only_small_in is the negative of the other three, so the four bars sum to zero,
                // and sum_in and sum_out cover only the bigger and big tiers.
                if (is_level2)
                {
                    data.only_in = (int)(win_proportion * (data.bigger_in + data.p_bigger_in - data.bigger_out - data.p_bigger_out + data.big_in + data.p_big_in - data.big_out - data.p_big_out) / 10000);
                    data.only_bigger_in = (int)(win_proportion * (data.bigger_in + data.p_bigger_in - data.bigger_out - data.p_bigger_out) / 10000);
                    data.only_big_in = (int)(win_proportion * (data.big_in + data.p_big_in - data.big_out - data.p_big_out) / 10000);
                    data.only_middle_in = (int)(win_proportion * (data.middle_in + data.p_middle_in - data.middle_out - data.p_middle_out) / 10000);
                    data.only_small_in = -(data.only_bigger_in + data.only_big_in + data.only_middle_in);
                    data.sum_in = (int)(win_proportion * (data.bigger_in + data.p_bigger_in + data.big_in + data.p_big_in) / 10000);
                    data.sum_out = (int)(win_proportion * (data.bigger_out + data.p_bigger_out + data.big_out + data.p_big_out) / 10000);
                }
                else
                {
                    // Plain nets are in minus out per tier, divided by 10000 and truncated toward
                    // zero. Example: bigger_in 1,254,000 and bigger_out 250,000 give 100.4, stored
                    // as 100; the reverse gives -100.4, stored as -100.
                    data.only_in = (int)((data.bigger_in - data.bigger_out + data.big_in - data.big_out + data.middle_in - data.middle_out + data.small_in - data.small_out) / 10000);
                    data.only_bigger_in = (int)((data.bigger_in - data.bigger_out) / 10000);
                    data.only_big_in = (int)((data.big_in - data.big_out) / 10000);
                    data.only_middle_in = (int)((data.middle_in - data.middle_out) / 10000);
                    data.only_small_in = (int)((data.small_in - data.small_out) / 10000);
                    data.sum_in = (int)((data.bigger_in + data.big_in + data.middle_in + data.small_in) / 10000);
                    data.sum_out = (int)((data.bigger_out + data.big_out + data.middle_out + data.small_out) / 10000);
                }


                // Cleared first because Dictionary.Add throws on a key that is already present.
                // The keys go in BUY4 to BUY1 then SELL1 to SELL4, the same order as _dic_arc.
                data._dic_percent.Clear();
                var bigger_in_percent = data.bigger_in / sum;
                var bigger_out_percent = data.bigger_out / sum;
                var big_in = data.big_in / sum;
                // big_in_percent, middle_in_percent and samll_out_percent hold the shares of
                // big_out, middle_out and small_out, and are stored under the matching SELL keys
                // below.
                var big_in_percent = data.big_out / sum;
                var middle_in = data.middle_in / sum;
                var middle_in_percent = data.middle_out / sum;
                var small_in = data.small_in / sum;
                var samll_out_percent = data.small_out / sum;
                data._dic_percent.Add(QuoteFields.BIGBUYMONEY4, small_in);
                data._dic_percent.Add(QuoteFields.BIGBUYMONEY3, middle_in);
                data._dic_percent.Add(QuoteFields.BIGBUYMONEY2, big_in);
                data._dic_percent.Add(QuoteFields.BIGBUYMONEY1, bigger_in_percent);
                data._dic_percent.Add(QuoteFields.BIGSELLMONEY1, bigger_out_percent);
                data._dic_percent.Add(QuoteFields.BIGSELLMONEY2, big_in_percent);
                data._dic_percent.Add(QuoteFields.BIGSELLMONEY3, middle_in_percent);
                data._dic_percent.Add(QuoteFields.BIGSELLMONEY4, samll_out_percent);

                // Cumulative end angles. The buy arcs run up from 0 through bigger, big, middle
                // and small, then the sell arcs through small, middle and big, and the bigger sell
                // arc ends at 360. Each share is truncated to whole degrees, so the last arc takes
                // the lost fractions. Example: sum 1000, bigger_in 250 gives 90; big_in 105 gives
                // 37.8, truncated to 37, so big_in_end is 127.
                int bigger_in_end = (int)(bigger_in_percent * 360.0);
                int big_in_end = bigger_in_end + (int)(big_in * 360.0);
                int minddle_in_end = big_in_end + (int)(middle_in * 360.0);
                int small_in_end = minddle_in_end + (int)(small_in * 360.0);

                int small_out_end = small_in_end + (int)(samll_out_percent * 360.0);
                int middle_out_end = small_out_end + (int)(middle_in_percent * 360.0);
                int big_out_end = middle_out_end + (int)(big_in_percent * 360.0);

                // Arcs are WPF elements, so they are built on the UI thread. The ref arguments
                // replace the arc fields that _dic_arc and compare read. This action and the one
                // below are posted from the same thread at the same priority, so the dispatcher
                // runs this one first and the second sees the new arcs.
                this.Dispatcher.BeginInvoke(
                       new Action<CapitalFlowData>(
                            (a) =>
                            {
                                lock (lock_obj)
                                {
                                    a.arc_dictionary = new Dictionary<QuoteField, Microsoft.Expression.Shapes.Arc>
                                {
                                    {QuoteFields.BIGBUYMONEY1,MakeArc(0,bigger_in_end,"big_buy_1_brush",BrushKeys.Bar,ref arc_bigger_in)},
                                    {QuoteFields.BIGBUYMONEY2,MakeArc(bigger_in_end,big_in_end,"big_buy_2_brush",BrushKeys.Bar,ref arc_big_in)},
                                    {QuoteFields.BIGBUYMONEY3,MakeArc(big_in_end,minddle_in_end,"big_buy_3_brush",BrushKeys.Bar,ref arc_middle_in)},
                                    {QuoteFields.BIGBUYMONEY4,MakeArc(minddle_in_end,small_in_end,"big_buy_4_brush",BrushKeys.Bar,ref arc_small_in)},
                                    {QuoteFields.BIGSELLMONEY4,MakeArc(small_in_end,small_out_end,"big_sell_4_brush",BrushKeys.Bar,ref arc_small_out)},
                                    {QuoteFields.BIGSELLMONEY3,MakeArc(small_out_end,middle_out_end,"big_sell_3_brush",BrushKeys.Bar,ref arc_middle_out)},
                                    {QuoteFields.BIGSELLMONEY2,MakeArc(middle_out_end,big_out_end,"big_sell_2_brush",BrushKeys.Bar,ref arc_big_out)},
                                    {QuoteFields.BIGSELLMONEY1,MakeArc(big_out_end,360,"big_sell_1_brush",BrushKeys.Bar,ref arc_bigger_out)}
                                  };
                                }

                            }

                   ), data);
            }

            // Runs after the arc-building action. It rebuilds _dic_arc from the new arc fields in
            // share order, then repaints and records d as the shown data under the lock.
            this.Dispatcher.BeginInvoke(
                       new Action<CapitalFlowData>(
                            (d) =>
                            {
                                arc_chart.main_panel.Visibility = Visibility.Visible;
                                _dic_arc.Clear();
                                _dic_arc.Add(arc_small_in);
                                _dic_arc.Add(arc_middle_in);
                                _dic_arc.Add(arc_big_in);
                                _dic_arc.Add(arc_bigger_in);
                                _dic_arc.Add(arc_bigger_out);
                                _dic_arc.Add(arc_big_out);
                                _dic_arc.Add(arc_middle_out);
                                _dic_arc.Add(arc_small_out);
                                lock (lock_obj)
                                {
                                    repaint(d);
                                    _lastedData = d;
                                }
                            }

                   ), data);
        }
        /// <summary>
        /// When false, repaint adds no ring canvas at all and only the bar canvas is shown.
        /// </summary>
        public bool isShowArtCanvas
        {
            get; set;
        } = true;
        /// <summary>
        /// Builds the ring canvas: the arcs, a percent label for each tier with at least a 6%
        /// share, the shared tooltip and a centered caption. Each label sits on the bisector of its
        /// arc at 82% of the ring's radius. It returns an empty canvas when both totals and the raw
        /// middle and small amounts are all zero, as for a fresh data object.
        /// </summary>
        private Canvas make_arc_canvas(double sum_in, double sum_out, CapitalFlowData data)
        {
            Canvas m_canvas = new Canvas();
            int column_num = 0;
            int un_tip = 0;
            data._dic_txt_arc.Clear();
            if (sum_in == 0 && sum_out == 0 && data.middle_in + data.small_in == 0 && data.middle_out + data.small_out == 0)
            {
                return m_canvas;
            }
            foreach (var i in data.arc_dictionary)
            {
                m_canvas.Children.Add(i.Value);
            }

            // column_num counts labels made and un_tip counts tiers skipped, so their sum is the
            // loop index. That index picks the arc in _dic_arc at the same position as this share.
            foreach (var i in data._dic_percent)
            {
                TextBlock txt = new TextBlock();
                // Shares under 6% get no label; 0.05 is skipped, 0.06 gets one.
                if (i.Value < 0.06)
                {
                    un_tip++;
                    continue;
                }

                // Rounds twice. 0.2346 becomes 23.5, and Math.Round's default round-half-to-even
                // gives 24; 0.1249 becomes 12.5 and then 12.
                var percent = Math.Round(i.Value * 100, 1);
                txt.Text = (int)(Math.Round(percent)) + "%";
                txt.Foreground = Brushes.White;
                Panel.SetZIndex(txt, 101);
                m_canvas.Children.Add(txt);
                double temp_cross = (data.arc_dictionary[i.Key].StartAngle + data.arc_dictionary[i.Key].EndAngle) / 2;//计算弧度交叉的中间的角度
                // A negative midpoint is moved into the 0 to 360 range by adding a full turn.
                if (temp_cross < 0)
                {
                    temp_cross = 360 + temp_cross;
                }
                // The ring's radius. A width of 300 gives 150 − 42 = 108, so labels sit about 88.6
                // from the center.
                double circle_alignment_width = ((actul_width / 2 - alignment_width)); //圆心的坐标
                // Sine gives x and cosine gives y, so angle 0 lands straight above the center and
                // 90 to its right.
                double center_x = Math.Sin((temp_cross / 360.0) * 2.0 * 3.14) * circle_alignment_width * 0.82;   //计算出来与圆心平分角度线与圆相交处的坐标
                double center_y = Math.Cos((temp_cross / 360.0) * 2.0 * 3.14) * circle_alignment_width * 0.82;
                center_x = circle_alignment_width + center_x;
                txt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // Canvas y grows downward. A negative y is in the lower half and goes below the
                // center, a positive y above it. Lower labels get half their height added and
                // upper labels half their height subtracted, and padding_top raises both by 10.
                if (center_y < 0)
                {
                    center_y = circle_alignment_width + Math.Abs(center_y) + (txt.DesiredSize.Height) / 2 - padding_top;
                }
                else
                {
                    center_y = circle_alignment_width - center_y - (txt.DesiredSize.Height) / 2 - padding_top;
                }

                // Centers the label horizontally on the computed point using its measured width.
                Canvas.SetLeft(txt, center_x - txt.DesiredSize.Width / 2);
                Canvas.SetTop(txt, center_y);
                if (_dic_arc.Count > column_num + un_tip)//防止数组赋值时越界
                {
                    data._dic_txt_arc.Add(txt, _dic_arc[column_num + un_tip]);
                }

                // Hovering a label highlights its mapped arc and shows the tooltip as if the arc
                // itself were hovered. The move handler passes false so the pointer position is
                // read relative to the label's canvas.
                txt.MouseEnter += (sender, e) =>
                {
                    on_mouse_enter(sender, e, data._dic_txt_arc[txt] as FrameworkElement);
                };

                txt.MouseLeave += (sender, e) =>
                {
                    if (data._dic_txt_arc.ContainsKey(txt))
                        on_mouse_leave(sender, e, data._dic_txt_arc[txt] as FrameworkElement);
                };

                txt.MouseMove += (sender, e) =>
                {
                    on_mouse_move(sender, e, false);
                };
                column_num++;
            }
            m_canvas.Children.Add(arc_tip);//最后再add这个出资金流向面板,Z轴最大
            // The caption's center is placed at (radius, radius), the ring's center within this
            // canvas. Width 300 gives left 108 − w/2 and top 108 − h/2.
            TextBlock capital_txt = new TextBlock { Text = "资金占比" };
            capital_txt.SetFontSizeKey(arc_Anlyses_fontsizeFontKeys);
            capital_txt.SetForegroundKey("Label.Static.Foreground");
            capital_txt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(capital_txt, actul_width / 2 - capital_txt.DesiredSize.Width / 2 - alignment_width);
            Canvas.SetTop(capital_txt, ((actul_width - alignment_width * 2) / 2) - capital_txt.DesiredSize.Height / 2);
            m_canvas.Children.Add(capital_txt);
            capital_txt.set_ui_text("CapitalFlow.CapitalRatio");
            return m_canvas;
        }
        /// <summary>
        /// Builds the bar canvas: four bars of net inflow around a shared baseline, with tier
        /// captions, signed values and a baseline line, and fills arc_chart's three total labels.
        /// Its Tag carries the content height, which repaint uses to place the ring below the bars.
        /// </summary>
        private Canvas make_txt_canvas(double only_in, double only_bigger_in, double only_big_in, double only_middle_in, double only_small_in, double sum_in, double sum_out)
        {

            Canvas m_canvas = new Canvas() { Tag = 0 };
            double control_height = 0;//这个柱子占的最大宽度，控制总长
            // When both totals and only_small_in are 0, only the total labels are written and Tag
            // is 0, so the ring starts at the top.
            if (sum_in == 0 && sum_out == 0 && only_small_in == 0)
            {
                arc_chart.in_lb.Content = sum_in.ToString();
                arc_chart.in_lb.SetForegroundKey(BrushKeys.DataRise);
                arc_chart.out_lb.Content = sum_out.ToString();
                arc_chart.out_lb.SetForegroundKey(BrushKeys.DataFall);
                arc_chart.only_in_lb.Content = "0";
                arc_chart.only_in_lb.SetForegroundKey(BrushKeys.DataWhite);
                m_canvas.Tag = control_height;
                return m_canvas;

            }
            // max_bar_data is the largest magnitude of the four nets, and temp_max is the signed
            // net with that magnitude; on a tie bigger wins, then big, middle and small.
            // min_bar_data becomes the largest magnitude on the opposite sign, and their sum is
            // the span the bars share. Example: 300, -100, 50, -50 gives max 300, temp_max 300,
            // min 100, span 400.
            double absolute_bigger_in = Math.Abs(only_bigger_in);
            double absolute_big_in = Math.Abs(only_big_in);
            double absolute_middle_in = Math.Abs(only_middle_in);
            double absolute_small_in = Math.Abs(only_small_in);
            Dictionary<int, double> temp_dic = new Dictionary<int, double>();

            temp_dic.Add(0, only_bigger_in);
            temp_dic.Add(1, only_big_in);
            temp_dic.Add(2, only_middle_in);
            temp_dic.Add(3, only_small_in);


            double max_bar_data = absolute_big_in > absolute_middle_in ? (absolute_big_in > absolute_small_in ? absolute_big_in : absolute_small_in) :
                (absolute_middle_in > absolute_small_in ? absolute_middle_in : absolute_small_in);
            max_bar_data = absolute_bigger_in > max_bar_data ? absolute_bigger_in : max_bar_data;//求绝对值最大的值


            double min_bar_data = 0;//负方向最大值
            double temp_max = Math.Abs(only_big_in) == max_bar_data ? only_big_in : (max_bar_data == Math.Abs(only_middle_in) ? only_middle_in : only_small_in);
            if (Math.Abs(only_bigger_in) == max_bar_data)
            {
                temp_max = only_bigger_in;
            }

            // Only values opposite in sign to temp_max are compared. Starting at 0 leaves
            // min_bar_data at 0 when all four nets share a sign.
            if (temp_max >= 0)
            {
                foreach (var i in temp_dic.Values)
                {
                    if (i < 0)
                    {
                        min_bar_data = Math.Min(min_bar_data, i);
                    }
                }
            }
            else
            {
                foreach (var i in temp_dic.Values)
                {
                    if (i > 0)
                    {
                        min_bar_data = Math.Max(min_bar_data, i);
                    }
                }
            }
            // Five gaps and four bars fill the width: 300 gives (300 − 125) / 4 = 43.75.
            bar_width = (actul_width - 5 * bar_alignment_width) / 4;

            min_bar_data = Math.Abs(min_bar_data);
            TextBlock small_texblock = new TextBlock();
            TextBlock middle_textblock = new TextBlock();
            TextBlock big_texblock = new TextBlock();
            TextBlock bigger_textblock = new TextBlock();
            TextBlock only_small_data = new TextBlock();
            TextBlock only_middle_data = new TextBlock();
            TextBlock only_big_data = new TextBlock();
            TextBlock only_bigger_data = new TextBlock();
            // Captions are centered on each bar using an estimated width of three characters at
            // the font size. small_texblock shows CapitalFlow.LargeNet at the first bar, and
            // bigger_textblock shows CapitalFlow.Small at the fourth.
            small_texblock = make_textblock_by_key("CapitalFlow.LargeNet", arc_text_fontsize, "Label.Static.Foreground", bar_width / 2 + bar_alignment_width - (arc_text_fontsize * 3) / 2, 0, m_canvas);
            big_texblock = make_textblock_by_key("CapitalFlow.Big", arc_text_fontsize, "Label.Static.Foreground", (bar_width * 3) / 2 + (bar_alignment_width * 2) - (arc_text_fontsize * 3) / 2, 0, m_canvas);
            middle_textblock = make_textblock_by_key("CapitalFlow.Middle", arc_text_fontsize, "Label.Static.Foreground", (bar_width * 5) / 2 + (bar_alignment_width * 3) - (arc_text_fontsize * 3) / 2, 0, m_canvas);
            bigger_textblock = make_textblock_by_key("CapitalFlow.Small", arc_text_fontsize, "Label.Static.Foreground", (bar_width * 7) / 2 + (bar_alignment_width * 4) - (arc_text_fontsize * 3) / 2, 0, m_canvas);
            // Value labels start at each bar's left edge and are re-centered once their sign and
            // text are final.
            only_bigger_data = make_textblock(only_bigger_in.ToString(), arc_Anlyses_fontsize, BrushKeys.DataRise, bar_alignment_width, 0, m_canvas);
            only_big_data = make_textblock(only_big_in.ToString(), arc_Anlyses_fontsize, BrushKeys.DataRise, bar_width + bar_alignment_width * 2, 0, m_canvas);
            only_middle_data = make_textblock(only_middle_in.ToString(), arc_Anlyses_fontsize, BrushKeys.DataRise, bar_width * 2 + bar_alignment_width * 3, 0, m_canvas);
            only_small_data = make_textblock(only_small_in.ToString(), arc_Anlyses_fontsize, BrushKeys.DataRise, bar_width * 3 + bar_alignment_width * 4, 0, m_canvas);

            DockPanel bar_bigger_in = new DockPanel();
            DockPanel bar_big_in = new DockPanel();
            DockPanel bar_middle_in = new DockPanel();
            DockPanel bar_small_in = new DockPanel();
            // Bar height is |net| over the span times the drawable height, which is 122 minus one
            // caption and one value label. In the example, with labels of 19 and 20 px, 83 px are
            // drawable: 300 gets 62.25 and -100 gets 20.75. A span of 0 makes the height NaN.
            bar_bigger_in = new DockPanel { Width = bar_width, Height = Math.Abs(only_bigger_in) / (max_bar_data + min_bar_data) * (122 - big_texblock.DesiredSize.Height - only_big_data.DesiredSize.Height) };
            Canvas.SetLeft(bar_bigger_in, bar_alignment_width);
            m_canvas.Children.Add(bar_bigger_in);
            bar_big_in = new DockPanel { Width = bar_width, Height = Math.Abs(only_big_in) / (max_bar_data + min_bar_data) * (122 - big_texblock.DesiredSize.Height - only_big_data.DesiredSize.Height) };
            Canvas.SetLeft(bar_big_in, bar_alignment_width * 2 + bar_width);
            m_canvas.Children.Add(bar_big_in);
            bar_middle_in = new DockPanel { Width = bar_width, Height = Math.Abs(only_middle_in) / (max_bar_data + min_bar_data) * (122 - big_texblock.DesiredSize.Height - only_big_data.DesiredSize.Height) };
            Canvas.SetLeft(bar_middle_in, bar_alignment_width * 3 + bar_width * 2);
            m_canvas.Children.Add(bar_middle_in);
            bar_small_in = new DockPanel { Width = bar_width, Height = Math.Abs(only_small_in) / (max_bar_data + min_bar_data) * (122 - big_texblock.DesiredSize.Height - only_big_data.DesiredSize.Height) };
            Canvas.SetLeft(bar_small_in, bar_alignment_width * 4 + bar_width * 3);
            m_canvas.Children.Add(bar_small_in);

            // Baseline y. With a positive extreme, the tallest bar and its value fit above it: 20
            // + 62.25 = 82.25 in the example. With a negative extreme, the baseline sits that
            // distance above 122, so the deepest bar and its value fit below.
            double temp_sum = 0;
            if (temp_max >= 0)
            {//最大值是正的情况
                temp_sum = 0 + only_big_data.DesiredSize.Height + Math.Abs(temp_max) / (max_bar_data + min_bar_data) * (122 - big_texblock.DesiredSize.Height - only_big_data.DesiredSize.Height);
            }
            else
            {//最大值是负的情况    
                temp_sum = 122 - only_big_data.DesiredSize.Height - Math.Abs(temp_max) / (max_bar_data + min_bar_data) * (122 - big_texblock.DesiredSize.Height - only_big_data.DesiredSize.Height);
            }
            double temp_top_bigger = 0;
            double temp_top_big = 0;
            double temp_top_middle = 0;
            double temp_top_small = 0;
            // A zero span makes the baseline NaN; it falls back to 0 so the lines and labels still
            // get numeric positions.
            if (double.IsNaN(temp_sum))
            {
                temp_sum = 0;
            }
            // A positive net grows up from the baseline, with its value above in the buy brush
            // with a '+' prefix and its caption just below the baseline. A negative net hangs
            // below, with its value underneath in the sell brush and its caption above. temp_top_*
            // records the extent above the baseline as positive and below it as negative.
            if (only_bigger_in >= 0)
            {
                Canvas.SetTop(small_texblock, temp_sum + 2);
                only_bigger_data.Text = "+" + only_bigger_data.Text;
                only_bigger_data.SetForegroundKey("big_buy_1_brush");
                Canvas.SetTop(only_bigger_data, temp_sum - bar_bigger_in.Height - 2 - only_bigger_data.DesiredSize.Height);
                Canvas.SetTop(bar_bigger_in, temp_sum - bar_bigger_in.Height);
                bar_bigger_in.SetBackgroundKey("big_buy_1_brush");
                temp_top_bigger = bar_bigger_in.Height + only_bigger_data.DesiredSize.Height;
                // Measured again after the '+' prefix, so centering uses the final width: the
                // label shifts left by half of (label width − bar width).
                only_bigger_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_bigger_data);
                Canvas.SetLeft(only_bigger_data, temp_left - (only_bigger_data.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(small_texblock, temp_sum - 2 - small_texblock.DesiredSize.Height);
                Canvas.SetTop(only_bigger_data, temp_sum + bar_bigger_in.Height + 2);
                Canvas.SetTop(bar_bigger_in, temp_sum);
                bar_bigger_in.SetBackgroundKey("big_sell_1_brush");
                only_bigger_data.SetForegroundKey("big_sell_1_brush");
                temp_top_bigger = -(bar_bigger_in.Height + only_bigger_data.DesiredSize.Height);
                only_bigger_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_bigger_data);
                Canvas.SetLeft(only_bigger_data, temp_left - (only_bigger_data.DesiredSize.Width - bar_width) / 2);

            }
            // The big, middle and small tiers repeat the same layout with their own brushes and
            // their own temp_top_* values.
            if (only_big_in >= 0)
            {
                Canvas.SetTop(big_texblock, temp_sum + 2);
                only_big_data.Text = "+" + only_big_data.Text;
                only_big_data.SetForegroundKey("big_buy_2_brush");
                Canvas.SetTop(only_big_data, temp_sum - bar_big_in.Height - 2 - only_big_data.DesiredSize.Height);
                Canvas.SetTop(bar_big_in, temp_sum - bar_big_in.Height);
                bar_big_in.SetBackgroundKey("big_buy_2_brush");
                temp_top_big = bar_big_in.Height + only_big_data.DesiredSize.Height;
                only_big_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_big_data);
                Canvas.SetLeft(only_big_data, temp_left - (only_big_data.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(big_texblock, temp_sum - 2 - big_texblock.DesiredSize.Height);
                Canvas.SetTop(only_big_data, temp_sum + bar_big_in.Height + 2);
                Canvas.SetTop(bar_big_in, temp_sum);
                bar_big_in.SetBackgroundKey("big_sell_2_brush");
                only_big_data.SetForegroundKey("big_sell_2_brush");
                temp_top_big = -(bar_big_in.Height + only_big_data.DesiredSize.Height);
                only_big_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_big_data);
                Canvas.SetLeft(only_big_data, temp_left - (only_big_data.DesiredSize.Width - bar_width) / 2);
            }
            if (only_middle_in >= 0)
            {
                Canvas.SetTop(middle_textblock, temp_sum + 2);
                only_middle_data.Text = "+" + only_middle_data.Text;
                only_middle_data.SetForegroundKey("big_buy_3_brush");
                Canvas.SetTop(only_middle_data, temp_sum - bar_middle_in.Height - 2 - only_middle_data.DesiredSize.Height);
                Canvas.SetTop(bar_middle_in, temp_sum - bar_middle_in.Height);
                bar_middle_in.SetBackgroundKey("big_buy_3_brush");
                temp_top_middle = bar_middle_in.Height + only_middle_data.DesiredSize.Height;
                only_middle_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_middle_data);
                Canvas.SetLeft(only_middle_data, temp_left - (only_middle_data.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(middle_textblock, temp_sum - 2 - middle_textblock.DesiredSize.Height);
                Canvas.SetTop(only_middle_data, temp_sum + bar_middle_in.Height + 2);
                Canvas.SetTop(bar_middle_in, temp_sum);
                bar_middle_in.SetBackgroundKey("big_sell_3_brush");
                only_middle_data.SetForegroundKey("big_sell_3_brush");
                temp_top_middle = -(bar_middle_in.Height + only_middle_data.DesiredSize.Height);
                only_middle_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_middle_data);
                Canvas.SetLeft(only_middle_data, temp_left - (only_middle_data.DesiredSize.Width - bar_width) / 2);
            }
            if (only_small_in >= 0)
            {
                Canvas.SetTop(bigger_textblock, temp_sum + 2);
                only_small_data.Text = "+" + only_small_data.Text;
                only_small_data.SetForegroundKey("big_buy_4_brush");
                Canvas.SetTop(only_small_data, temp_sum - bar_small_in.Height - 2 - only_small_data.DesiredSize.Height);
                Canvas.SetTop(bar_small_in, temp_sum - bar_small_in.Height);
                bar_small_in.SetBackgroundKey("big_buy_4_brush");
                temp_top_small = bar_small_in.Height + only_small_data.DesiredSize.Height;
                only_small_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_small_data);
                Canvas.SetLeft(only_small_data, temp_left - (only_small_data.DesiredSize.Width - bar_width) / 2);
            }
            else
            {
                Canvas.SetTop(bigger_textblock, temp_sum - 2 - bigger_textblock.DesiredSize.Height);
                Canvas.SetTop(only_small_data, temp_sum + bar_small_in.Height + 2);
                Canvas.SetTop(bar_small_in, temp_sum);
                bar_small_in.SetBackgroundKey("big_sell_4_brush");
                only_small_data.SetForegroundKey("big_sell_4_brush");
                temp_top_small = -(bar_small_in.Height + only_small_data.DesiredSize.Height);
                only_small_data.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double temp_left = Canvas.GetLeft(only_small_data);
                Canvas.SetLeft(only_small_data, temp_left - (only_small_data.DesiredSize.Width - bar_width) / 2);
            }

            // control_height is the largest extent above, plus the deepest extent below, plus one
            // value label. When every bar is on one side, a caption height is added for the
            // captions on the other side. Example: 300 gives 82.25 and -100 gives -40.75, so the
            // height is 82.25 + 40.75 + 20 = 143.
            var top_list = new List<double>() { temp_top_small, temp_top_middle, temp_top_big, temp_top_bigger }.OrderByDescending(it => it);

            var positive_top_list = top_list.Where(it => it >= 0);
            var negative_top_list = top_list.Where(it => it < 0);

            control_height = (positive_top_list.Count() >= 1 ? positive_top_list.Max() : 0) + Math.Abs(negative_top_list.Count() >= 1 ? negative_top_list.Min() : 0) + only_bigger_data.DesiredSize.Height;
            if (negative_top_list.Count() == 0 || positive_top_list.Count() == 0)
            {
                control_height += big_texblock.DesiredSize.Height;
            }
            m_canvas.Tag = control_height;

            // The baseline runs from the first bar's left edge at one gap to the fourth bar's
            // right edge at four gaps plus four bars.
            Line m_line = new Line();
            m_line.SetResourceReference(Shape.StrokeProperty, "Background_brush");
            m_line.X1 = bar_alignment_width;
            m_line.X2 = bar_width * 4 + (bar_alignment_width * 4);
            m_line.Y1 = temp_sum;
            m_line.Y2 = temp_sum;
            m_line.HorizontalAlignment = HorizontalAlignment.Left;
            m_line.VerticalAlignment = VerticalAlignment.Center;
            m_canvas.Children.Add(m_line);

            // The net label is colored by sign; a net of exactly 0 gets the rise brush.
            arc_chart.in_lb.Content = sum_in.ToString();
            arc_chart.in_lb.SetForegroundKey(BrushKeys.DataRise);
            arc_chart.out_lb.Content = sum_out.ToString();
            arc_chart.out_lb.SetForegroundKey(BrushKeys.DataFall);
            arc_chart.only_in_lb.Content = only_in.ToString();
            if (only_in >= 0)
                arc_chart.only_in_lb.SetForegroundKey(BrushKeys.DataRise);
            else
                arc_chart.only_in_lb.SetForegroundKey(BrushKeys.DataFall);
            return m_canvas;
        }
        /// <summary>
        /// Both text helpers add the block to the canvas and measure it at once, so callers can use
        /// DesiredSize for the layout that follows.
        /// </summary>
        private TextBlock make_textblock_by_key(string content_key, int font_size, string brush_resource_string, double temp_left, double temp_top, Canvas m_canvas)
        {
            TextBlock m_txt = new TextBlock();
            m_txt.set_ui_text(content_key);
            m_txt.FontSize = font_size;
            m_txt.SetForegroundKey(brush_resource_string);
            Canvas.SetLeft(m_txt, temp_left);
            Canvas.SetTop(m_txt, temp_top);
            m_canvas.Children.Add(m_txt);
            m_txt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return m_txt;
        }
        private TextBlock make_textblock(string content, int font_size, string brush_resource_string, double temp_left, double temp_top, Canvas m_canvas)
        {
            TextBlock m_txt = new TextBlock();
            m_txt.Text = content;
            m_txt.FontSize = font_size;
            m_txt.SetForegroundKey(brush_resource_string);
            Canvas.SetLeft(m_txt, temp_left);
            Canvas.SetTop(m_txt, temp_top);
            m_canvas.Children.Add(m_txt);
            m_txt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return m_txt;
        }
        /// <summary>
        /// Builds one ring segment sized to the ring's diameter from the current width and stores
        /// it in the field passed by ref. The stroke brush is set by resource key, so theme changes
        /// reach it.
        /// </summary>
        public Arc MakeArc(double start_angle, double end_angle, string fill_res_key, string stroke_res_key, ref Arc arc)
        {
            arc = new Microsoft.Expression.Shapes.Arc
            {
                Width = actul_width - 2 * alignment_width,
                Height = actul_width - 2 * alignment_width,
                ArcThicknessUnit = Microsoft.Expression.Media.UnitType.Percent,
                ArcThickness = 0.35,
                Stretch = Stretch.None,
                StartAngle = start_angle,
                EndAngle = end_angle,
                StrokeThickness = 0,
            };

            arc.SetResourceReference(Shape.FillProperty, fill_res_key);
            arc.SetResourceReference(Shape.StrokeProperty, stroke_res_key);
            Panel.SetZIndex(arc, 0);

            // A DataRise stroke marks the empty-state ring from do_sum_is_zero. It gets a thin
            // outline and no mouse handlers, so it shows no tooltip.
            if (stroke_res_key == BrushKeys.DataRise)
            {
                arc.StrokeThickness = 1;
                return arc;
            }

            arc.MouseEnter += (sender, e) =>
            {
                on_mouse_enter(sender, e);
            };

            arc.MouseLeave += (sender, e) =>
            {
                on_mouse_leave(sender, e);
            };

            arc.MouseMove += (sender, e) =>
            {
                on_mouse_move(sender, e, true);
            };
            return arc;
        }
        /// <summary>
        /// Fills the tooltip for whichever of the eight arc fields equals arc, reading raw amounts
        /// from _lastedData. Level-2 amounts are divided by 100 with the unit 手, others by 10000
        /// with no unit, both truncated: small_in 1,234,567 shows as 12345 or 123. An arc matching
        /// none of the fields leaves the previous title and value. The ref parameter hides the
        /// field of the same name but refers to it.
        /// </summary>
        private void compare(ref txt_panel_tip arc_tip, Arc arc)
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
        /// An arc passed in means a percent label triggered the call; otherwise the sender itself
        /// is the arc. The highlight copies the fill into a 6 px stroke and raises the arc to
        /// Z-index 100 below the labels.
        /// </summary>
        private void on_mouse_enter(object sender, MouseEventArgs e, FrameworkElement arc = null)
        {
            if (sender == null)
                return;
            Arc m_arc = new Arc();
            if (arc == null)
                m_arc = sender as Arc;
            else
                m_arc = arc as Arc;

            compare(ref arc_tip, m_arc);
            m_arc.Stroke = m_arc.Fill;
            m_arc.StrokeThickness = 6;
            Panel.SetZIndex(m_arc, 100);
            arc_tip.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Undoes the highlight, restoring the Bar stroke brush, zero thickness and Z-index 0.
        /// </summary>
        private void on_mouse_leave(object sender, MouseEventArgs e, FrameworkElement arc = null)
        {
            if (sender == null)
                return;

            Arc m_arc = new Arc();
            if (arc == null)
                m_arc = sender as Arc;
            else
                m_arc = arc as Arc;
            m_arc.SetResourceReference(Shape.StrokeProperty, BrushKeys.Bar);
            m_arc.StrokeThickness = 0;
            Panel.SetZIndex(m_arc, 0);

            // The tooltip is hidden only when the mouse device targets some element; with no
            // target it stays visible.
            if (e.MouseDevice.Target != null)
            {
                arc_tip.Visibility = Visibility.Collapsed;//移动到其他控件
            }
        }
        /// <summary>
        /// Places the shared tooltip centered above the pointer and 10 px higher, in the
        /// coordinates of the canvas holding the sender, then clamps it to the chart's horizontal
        /// bounds and a top of -30.
        /// </summary>
        private void on_mouse_move(object sender, MouseEventArgs e, bool is_arc)
        {
            if (sender == null)
                return;
            double global_x = 0;
            double global_y = 0;

            if (is_arc)
            {
                global_x = e.GetPosition((sender as Arc).Parent as Canvas).X;
                global_y = e.GetPosition((sender as Arc).Parent as Canvas).Y;
            }
            else
            {
                global_x = e.GetPosition(((sender as TextBlock).Parent) as Canvas).X;
                global_y = e.GetPosition(((sender as TextBlock).Parent) as Canvas).Y;
            }
            arc_tip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double left = global_x - arc_tip.DesiredSize.Width / 2;
            double top = global_y - arc_tip.DesiredSize.Height;
            // Because the arc canvas is inset by alignment_width, -alignment_width is its host's
            // left edge. Example with width 300 and a 120 px tip: pointer x 10 gives -50, clamped
            // to -42; pointer x 250 gives 190, and 190 + 120 + 42 ≥ 300, so left becomes 138.
            if (left < 0 && -left > alignment_width)
                left = -alignment_width;
            if (left + arc_tip.DesiredSize.Width + alignment_width >= actul_width)
                left = actul_width - arc_tip.DesiredSize.Width - alignment_width;
            if (top < -30)
            {
                top = -30;
            }

            Canvas.SetLeft(arc_tip, left);
            Canvas.SetTop(arc_tip, top - 10);
        }
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout defaultLayout = new WidgetLayout();
            temp_scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            temp_scroll.Content = arc_chart;
            temp_scroll.VerticalAlignment = VerticalAlignment.Stretch;
            defaultLayout.Content = temp_scroll;

            // 88 matches the height an index security shrinks the chart to, so the chart never
            // collapses below its header.
            arc_chart.MinHeight = 88;
            return defaultLayout;
        }
        /// <summary>
        /// Does nothing without a valid security; otherwise fetches and then subscribes through
        /// do_all_request.
        /// </summary>
        public override void StartDataFeed()
        {
            if (_security.IsBad)
                return;
            this.do_all_request();
        }
        /// <summary>
        /// Stops and clears the push jobs; a later do_all_request or DoSubScribe creates new ones.
        /// </summary>
        public override void StopDataFeed()
        {
            RealtimePushJobs?.Stop();
            RealtimePushJobs.Clear();
        }
        /// <summary>
        /// The live push subscriptions; DoSubScribe keeps at most one here.
        /// </summary>
        private List<IDataPushJob> RealtimePushJobs = new List<IDataPushJob>();
        /// <summary>
        /// Paints the empty state: a single full-circle arc stored in arc_small_in with share 1.
        /// Callers pass a fresh object, because _dic_percent.Add throws on a key already present.
        /// For a fresh object make_arc_canvas returns an empty canvas, so only the background
        /// circle and the zero totals show.
        /// </summary>
        public void do_sum_is_zero(CapitalFlowData data)//data是0
        {

            data.arc_dictionary = new Dictionary<QuoteField, Arc>
            {
                {QuoteFields.BIGBUYMONEY4,MakeArc(0,360,BrushKeys.Module,BrushKeys.DataRise,ref arc_small_in) },
            };
            data._dic_percent.Add(QuoteFields.BIGBUYMONEY4, 1);
            repaint(data);
        }
        /// <summary>
        /// Rebuilds the charts. It walks main_panel's Canvas children backward so removal does not
        /// shift the indices still to visit, and empties each one so the reused arcs and the shared
        /// tooltip can join the new canvas.
        /// </summary>
        private void repaint(CapitalFlowData data)
        {
            for (int i = arc_chart.main_panel.Children.Count - 1; i >= 0; i--)
            {
                var record = arc_chart.main_panel.Children[i];
                if (record is Canvas)
                {
                    for (int j = (record as Canvas).Children.Count - 1; j >= 0; j--)
                    {
                        var subrecord = (record as Canvas).Children[j];
                        if (subrecord is txt_panel_tip)
                        {
                            (record as Canvas).Children.Remove(subrecord as txt_panel_tip);
                        }
                        if (subrecord is Microsoft.Expression.Shapes.Arc)
                        {
                            (record as Canvas).Children.Remove(subrecord as Microsoft.Expression.Shapes.Arc);
                        }
                        if (subrecord is Line)
                        {
                            (record as Canvas).Children.Remove(subrecord as Line);
                        }
                        if (subrecord is DockPanel)
                        {
                            (record as Canvas).Children.Remove(subrecord as DockPanel);
                        }
                        if (subrecord is TextBlock)
                        {
                            (record as Canvas).Children.Remove(subrecord as TextBlock);
                        }
                    }
                    arc_chart.main_panel.Children.Remove(record as Canvas);
                }
            }
            // The arcs may have been built at an older width, so they are resized to the current
            // ring diameter before being added again.
            for (int i = 0; i < data.arc_dictionary.Count; i++)
            {
                data.arc_dictionary.ElementAt(i).Value.Width = actul_width - 2 * alignment_width;
                data.arc_dictionary.ElementAt(i).Value.Height = actul_width - 2 * alignment_width;
            }

            var txt_canvas = make_txt_canvas(data.only_in, data.only_bigger_in, data.only_big_in, data.only_middle_in, data.only_small_in, data.sum_in, data.sum_out);
            // A background ring 5% of the radius wider than the data ring, with a -2.5% margin on
            // the top and left to keep it centered behind it at Z-index -1. Width 300 gives a
            // diameter of 216 + 5.4 = 221.4 and a margin of -2.7.
            Arc back_circle = new Microsoft.Expression.Shapes.Arc
            {
                Width = actul_width - 2 * alignment_width + (actul_width / 2 - alignment_width) * 0.05,
                Height = actul_width - 2 * alignment_width + (actul_width / 2 - alignment_width) * 0.05,
                ArcThicknessUnit = Microsoft.Expression.Media.UnitType.Percent,
                ArcThickness = 0.4,
                Stretch = Stretch.None,
                StartAngle = 0,
                EndAngle = 360,
                StrokeThickness = 0,
            };

            // The bar canvas is always added, even when hidden, because its Tag also decides where
            // the ring starts.
            if (!is_bar_show)
            {
                txt_canvas.Visibility = Visibility.Collapsed;
            }
            else
            {
                txt_canvas.Visibility = Visibility.Visible;
            }
            txt_canvas.Name = "txt_canvas";
            txt_canvas.Margin = new Thickness(0, 20, 0, 0);
            back_circle.Margin = new Thickness(-(actul_width / 2 - alignment_width) * 0.025, -(actul_width / 2 - alignment_width) * 0.025, 0, 0);
            back_circle.SetResourceReference(Shape.FillProperty, "Background_brush");
            back_circle.SetResourceReference(Shape.StrokeProperty, BrushKeys.Bar);
            Panel.SetZIndex(back_circle, -1);
            DockPanel.SetDock(txt_canvas, Dock.Top);
            arc_chart.main_panel.Children.Add(txt_canvas);

            Canvas arc_canvas = new Canvas();
            if (isShowArtCanvas == true)
            {
                arc_canvas = make_arc_canvas(data.sum_in, data.sum_out, data);
                arc_canvas.Children.Add(back_circle);

                arc_canvas.Name = "arc_canvas";
                // The ring starts 10 px below the bar content height carried in Tag, which is
                // parsed back from its text. Its height is the diameter plus 2.
                arc_canvas.Margin = new Thickness(alignment_width, double.Parse(txt_canvas.Tag.ToString()) + 10, 0, 0);
                arc_canvas.Height = actul_width - 2 * alignment_width + 2;
                if (!is_pie_show)
                {
                    arc_canvas.Visibility = Visibility.Collapsed;
                    back_circle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    arc_canvas.Visibility = Visibility.Visible;
                    back_circle.Visibility = Visibility.Visible;
                }
                DockPanel.SetDock(arc_canvas, Dock.Top);
                arc_chart.main_panel.Children.Add(arc_canvas);
            }
        }

        /// <summary>
        /// Restarts the feed only for a two-character market whose first occurrence in the
        /// security's market text starts at index 1.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && security.IsBad == false)
            {
                if (security.Market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
            }
        }
        /// <summary>
        /// Switches to a compact style: sets the chart height, records it in chart_height so the
        /// security setter restores this height rather than 450, and shrinks the fonts and row
        /// height.
        /// </summary>
        public void SetArtCanvasHeight(double Height)
        {
            this.arc_chart.Height = Height;
            chart_height = Height;
            this.arc_text_fontsize = 12;
            this.arc_Anlyses_fontsize = 12;
            this.arc_chart.header_fontsize = FontKeys.Smaller;
            this.arc_chart.row_height = 20;
            this.arc_chart.SetLableFontSize();
        }
    }
}
