/*
 * Renders the quote board's bid/ask ladder and the panels around it. Incoming quote dictionaries
 * go through update_data, which fills the mapped labels with volume or money text, colours them
 * and stores the dictionary in lastedCache. SetShowType later re-renders that cache under the _syc
 * lock, once the control is loaded. get_current_fields builds the subscribed field list, keeping
 * the deeper levels only for level2 accounts. An iwencai request fills the limit-up or limit-down
 * reason, and hover handlers drive QuickTip popups and line colours.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.DrawLineLib;
using Weldalio.LayoutManager.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Widgets.BidAskBoard;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Xaml.Behaviors;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;
using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using operaType = Module.BidAskBoard.operaType;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorMouseInput = Weldalio.Sdk.BratenorMouseInput;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins
{
    public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions, NewBidAskBoardMTGeneralSettings,
        NewBidAskBoardMTSecureSettings>,
        ISecuritySettable,
        ITradeInterface,
        IBidAskDateReplyed,
        ISetFields,
        IQuickTipInterface,
        ISetHeaderVisibility,
        ISetBidAskBoardSpecial,
        IBidCountShowTypeSettable,
        IShieldFunctionSettable,
        IFixedWidget,
        IMultiStockController,
        IDisposable,
        IMcpComponentInstance,
        IMcpGetDataInterface,
        IClawContext,
        IMcpCapabilityProvider
    {
        /// <summary>
        /// Gives the full-speed ask view the cache's sell side and the full-speed bid view its buy
        /// side, so each view pairs with the opposite-named side of cache.
        /// </summary>
        private void CacheSend()
        {
            fullSpeedAsk.cachedata = cache.SellData;
            fullSpeedBid.cachedata = cache.BuyData;
        }

        /// <summary>
        /// Set from the hovered element's Tag in Item_MouseEnter. update_data uses it to refresh
        /// the open multi-data popup, and it stays null until the first hover.
        /// </summary>
        private QuoteField PopupField { get; set; }

        /// <summary>
        /// A double-click on the bid list runs QuickMaiChu on that list, unless MouseWithBoard is
        /// shielded for this board, in which case the click does nothing.
        /// </summary>
        private void Bid_list_box_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.MouseWithBoard))
            {
                BoardMenuManager.QuickMaiChu(bid_list_box);
            }
        }

        /// <summary>
        /// This mirrors the bid handler: QuickMaiRu is run on the ask list, and MouseWithBoard
        /// shielding blocks it the same way.
        /// </summary>
        private void Ask_list_box_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.MouseWithBoard))
            {
                BoardMenuManager.QuickMaiRu(ask_list_box);
            }
        }

        /// <summary>
        /// 创建一行按钮上面的字段表行的控件。
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private Widget create_board_Widget(List<Field> fields)
        {
            // Builds a SecurityBrief child widget that shows the given fields in one row, marked
            // as coming from the bid board.
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            // The child widget gets the same super-trade-cache flag as this board, so both read
            // from the same setting.
            if (IsDataFromSuperTradeCache)
            {
                ((widget as ITradeInterface)!).IsDataFromSuperTradeCache = true;
            }

            widget.Padding = new Thickness(4, 0, 4, 0);
            var layout_setable = widget as IFieldLayoutsSettable;
            SecurityFieldAndLayouts info = new()
            {
                Fields = fields,
                isWhereFrom = BriefBoardType.BidBoard,
            };
            // The two label configs below line up with the two columns in order. The first column
            // ignores tooltips, and the second colours its value with the five-step red/green
            // comparison.
            info.LabelLayout.column_count = 2;
            info.LabelLayout.row_count = 1;
            info.LabelLayout.label_configs = new List<LabelConfig>()
            {
                new LabelConfig()
                {
                    IgnoreToolTip = true,
                    margin_th = new Thickness(4, 0, 4, 0),
                },
                new LabelConfig()
                {
                    margin_th = new Thickness(4, 0, 4, 0),
                    ValueColor = FieldValueColor.DynamicFiveStepRedGreenByCompareWhite,
                },
            };
            // The layout is assigned only after info is fully built, so the child receives the
            // fields and label configs together.
            layout_setable!.fields_and_layouts = info;
            return widget;
        }

        /// <summary>
        /// 据收到的委托单状态进行显示和隐藏委托单区域。
        /// </summary>
        /// <param name="data"></param>
        void SetJjHelayoiut(Dictionary<Field, object> data)
        {
            // The bidding widget may not exist for this board, and then there is nothing to
            // toggle.
            if (BiddingWidget is null)
            {
                return;
            }

            if (data.ContainsKey(QuoteFields.stop_brand))
            {
                // The stop_brand prefix chooses the area. For example, a value starting with "O0"
                // or "C111" shows BiddingWidget and hides Level2Dock, and any other value does the
                // reverse. When stop_brand is absent, both visibilities are left as they were and
                // only a warning is logged.
                var value = data[QuoteFields.stop_brand].ValueAsString();
                if (value.StartsWith("O0") || value.StartsWith("C111"))
                {
                    BiddingWidget.Visibility = Visibility.Visible;
                    Level2Dock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BiddingWidget.Visibility = Visibility.Collapsed;
                    Level2Dock.Visibility = Visibility.Visible;
                }
            }
            else
            {
                Logger.Warning("have no stop_brand");
            }
        }

        /// <summary>
        /// Parses the UI text into an iwencai field, keeps it in retry_iwencai_field and requests
        /// it for the current security alone. The reply is written on the UI thread to the limit-up
        /// or limit-down reason label, chosen by the text. _iwencai_timer is restarted with a new
        /// time_try_count.
        /// </summary>
        async Task request_Iwencai_UpperOrLimitResult_distribution(string text)
        {
            retry_iwencai_field = IwencaiField.from_ui_text(text);
            // This request is awaited outside the try block, so a failure here reaches the caller
            // rather than the APM handler below.
            var iwencai_result = await NewProtocol.DataCenter.RequestWencaiRealtime(
                new List<Security>
                        {
                            _security
                        },
                new List<IwencaiField>() { retry_iwencai_field as IwencaiField },
                "个股");
            try
            {
                WencaiRealtimeReplyData iwencai_reply = new WencaiRealtimeReplyData(iwencai_result, null);
                var reply = iwencai_reply.data.FirstOrDefault();
                // An empty reply shows "--" and sets time_try_count to 1 before restarting the
                // timer.
                if (iwencai_reply.data.Count == 0)
                {
                    await Dispatcher.BeginInvoke(new Action(()=>
                    {
                        LimitUpAnalysis[LimitAnalysisType.LimitAnalysis].Content = "--";
                    }));
                    time_try_count = 1;
                    _iwencai_timer.Start();
                    return;
                }

                // The try count depends on the reply. It is set to 1 if any requested field came
                // back unreplied, otherwise to 5, and the timer is restarted in both cases.
                time_try_count = iwencai_reply.notReplyedFields.Count > 0 ? 1 : 5;
                _iwencai_timer.Start();
                // 查找第一个包含"涨停原因"的字段
                if (text.Contains("涨停原因"))
                {
                    // Takes the first reply entry whose key text contains the limit-up reason
                    // phrase, which is the same phrase tested in text.
                    var upperResult = reply.Value.FirstOrDefault(q => q.Key.ToString().Contains("涨停原因"));
                    await Dispatcher.BeginInvoke(new Action(()=>
                    {
                        LimitUpAnalysis[LimitAnalysisType.LimitAnalysis].Content = upperResult.Value.ToString();
                    }));
                }
                else
                {
                    // Any text without the limit-up phrase lands here. The first key containing
                    // the limit-down reason phrase fills LimitDownAnalysis.
                    var upperResult = reply.Value.FirstOrDefault(q => q.Key.ToString().Contains("跌停原因"));
                    await Dispatcher.BeginInvoke(new Action(()=>
                    {
                        LimitDownAnalysis[LimitAnalysisType.LimitAnalysis].Content = upperResult.Value.ToString();
                    }));
                }
            }
            catch (Exception e)
            {
                // Exceptions from parsing or display are reported to APM with this widget's and
                // method's names. The labels keep whatever they showed before.
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new()
                {
                    WidgetName = nameof(NewBidAskBoardMTPlugin),
                    Business = nameof(request_Iwencai_UpperOrLimitResult_distribution)
                }, e);
            }
        } 
        /// <summary>
        /// Returns the first reply row whose queryField value has the same string form as
        /// queryValue, converted to an object dictionary. It returns null when there are no rows or
        /// no match, or when queryField is null and queryValue is "--".
        /// </summary>
        private Dictionary<Field, object> QueryRealyVolumeData(PriceVolumeStatusReplyData reply, Field queryField,
            object queryValue)
        {
            if (queryField == null && queryValue.ToString().Equals("--"))
            {
                return null;
            }

            var matchingDictionary = reply.data?.FirstOrDefault(q => q[queryField].ToString() == queryValue.ToString());
            if (matchingDictionary != null)
            {
                return matchingDictionary.ConvertToObjectDic();
            }

            return null;
        }

        /// <summary>
        /// Applies a binary operation to two quote values. It returns a boxed double or the string
        /// "--", so callers must handle both types.
        /// </summary>
        private static object CalSpecificValue(object numerator, object denominator, operaType operatype)
        {
            // Any bad, "--" or NaN operand short-circuits to "--" before any arithmetic.
            if (numerator.IsBad() || denominator.IsBad() || numerator.ToString().Equals("--") ||
                denominator.ToString().Equals("--") || double.IsNaN(numerator.ValueAsDouble()) ||
                double.IsNaN(denominator.ValueAsDouble()))
            {
                return "--";
            }

            // An operaType outside the four cases leaves this as NaN, which the NaN check below
            // turns into "--".
            var cal_value = double.NaN;
            switch (operatype)
            {
                case operaType.divide:
                    // For example, dividing 10 by 4 gives 2.5, which is returned as a double if
                    // IsBad accepts it.
                    cal_value = numerator.ValueAsDouble() / denominator.ValueAsDouble();
                    break;
                case operaType.plus:
                    cal_value = numerator.ValueAsDouble() + denominator.ValueAsDouble();
                    break;
                case operaType.reduce:
                    cal_value = numerator.ValueAsDouble() - denominator.ValueAsDouble();
                    break;
                case operaType.times:
                    cal_value = numerator.ValueAsDouble() * denominator.ValueAsDouble();
                    break;
            }

            if (double.IsNaN(cal_value))
            {
                return "--";
            }

            var returnValue = cal_value;
            return returnValue.IsBad() ? "--" : returnValue;
        }

        /// <summary>
        /// Clears the caller's list and refills it in a fixed order: prev_close, bid counts, ask
        /// counts, bid prices, ask prices, limit fields, then stop_brand, open, all_buy_count and
        /// all_sell_count. The list must be non-null.
        /// </summary>
        static void get_current_fields(ref List<QuoteField> current_fields)
        {
            current_fields.Clear();
            var is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();
            current_fields.Add(QuoteFields.prev_close);
            foreach (var i in BidAskConstDefine.bid_count_filed_id)
            {
                // Without level2, fields whose FieldID lies in the inclusive range from level 6 to
                // level 10 are skipped. The test is purely on FieldID ordering, so any ID outside
                // that range is always kept. The same rule applies to all four loops.
                if (is_level2 ||
                    i.FieldID < QuoteFields.bid_count_6.FieldID ||
                    i.FieldID > QuoteFields.bid_count_10.FieldID)
                {
                    current_fields.Add(i);
                }
            }

            foreach (var i in BidAskConstDefine.ask_count_filed_id)
            {
                if (is_level2 ||
                    i.FieldID < QuoteFields.ask_count_6.FieldID ||
                    i.FieldID > QuoteFields.ask_count_10.FieldID)
                {
                    current_fields.Add(i);
                }
            }

            foreach (var i in BidAskConstDefine.bid_price_filed_id)
            {
                if (is_level2 ||
                    i.FieldID < QuoteFields.bid_price_6.FieldID ||
                    i.FieldID > QuoteFields.bid_price_10.FieldID)
                {
                    current_fields.Add(i);
                }
            }

            foreach (var i in BidAskConstDefine.ask_price_filed_id)
            {
                if (is_level2 ||
                    i.FieldID < QuoteFields.ask_price_6.FieldID ||
                    i.FieldID > QuoteFields.ask_price_10.FieldID)
                {
                    current_fields.Add(i);
                }
            }

            foreach (var i in BidAskConstDefine.LimitUpperAndLowerFiledId)
            {
                current_fields.Add(i);
            }

            current_fields.Add(QuoteFields.stop_brand);
            current_fields.Add(QuoteFields.open);
            current_fields.Add(QuoteFields.all_buy_count);
            current_fields.Add(QuoteFields.all_sell_count);
        }

        /// <summary>
        /// Renders one quote dictionary into the mapped labels. Keys with no label in
        /// map_id_to_label_struct are ignored. After that, the spread, the commission line and the
        /// open multi-data tip are updated.
        /// </summary>
        void update_data(Dictionary<Field, object> data)
        {
            string str_value = "";
            string key = "";
            if (data.ContainsKey(QuoteFields.stop_brand))
            {
                // Only the first character of stop_brand is used, as the market-order marker
                // checked further down.
                str_value = data[QuoteFields.stop_brand].ValueAsString();
                if (str_value.Length > 0)
                    key = str_value.Substring(0, 1);
            }

            // This runs before any label or stored value is overwritten by this update.
            get_last_bid_ask_count();

            foreach (var i in data)
            {
                new_label_with_layout layout;
                if (map_id_to_label_struct.TryGetValue(i.Key, out layout))
                {
                    var label = layout.label;
                    var config = layout.config;
                    // The numeric value is stored and written back into the map, so the entry
                    // holds the latest value even when its label text is not redrawn.
                    layout.value = i.Value.ValueAsDouble();
                    map_id_to_label_struct[i.Key] = layout;
                    if (config is not null)
                    {
                        // Count fields have a paired price field, and their amount is count ×
                        // price. For example, 300 × 12.5 gives 3750. If the paired price is
                        // missing from the same dictionary, the count label is left unchanged.
                        if (BidAskConstDefine.DicCountIdToPricId.TryGetValue(i.Key, out var price_title))
                        {
                            var label_extra = layout.extra_label;
                            if (data.TryGetValue(price_title, out var price_value))
                            {
                                var amount = layout.value * price_value.ValueAsDouble();
                                // When the marker is C, U, A or O, the level-2 count uses the
                                // level-1 price of the same side. This happens only if that price
                                // is positive; otherwise the paired price stays in use.
                                if (!string.IsNullOrEmpty(str_value))
                                {
                                    // 这些是市价委托的字符，委托价格列的位置不对
                                    if (key == "C" || key == "U" || key == "A" || key == "O")
                                    {
                                        // 卖一位置的价格按买一处理
                                        if (i.Key.FieldID == QuoteFields.ask_count_2.FieldID)
                                        {
                                            if (data.TryGetValue(QuoteFields.ask_price_1, out var tmp_price_value))
                                            {
                                                var tmp_price = tmp_price_value.ValueAsDouble();
                                                if (tmp_price > 0)
                                                {
                                                    amount = layout.value * tmp_price;
                                                }
                                            }
                                        }
                                        else if (i.Key.FieldID == QuoteFields.bid_count_2.FieldID)
                                        {
                                            if (data.TryGetValue(QuoteFields.bid_price_1, out var tmp_price_value))
                                            {
                                                var tmp_price = tmp_price_value.ValueAsDouble();
                                                if (tmp_price > 0)
                                                {
                                                    amount = layout.value * tmp_price;
                                                }
                                            }
                                        }
                                    }
                                }

                                var money_text = FieldTextConverter.Convert(FieldDataType.Amount, amount);
                                var text = FieldTextConverter.Convert(Security, i.Key, data, config.ValueFormat);
                                // float_show puts the volume in the main label and the money in
                                // the extra label, and money_show swaps them. Any other show type
                                // leaves both labels as they were.
                                if (bid_count_show_type == bid_count_show_type.float_show)
                                {
                                    label.Content = text;
                                    label_extra.Content = money_text;
                                }
                                else if (bid_count_show_type == bid_count_show_type.money_show)
                                {
                                    label.Content = money_text;
                                    label_extra.Content = text;
                                }

                                map_id_to_label_struct[i.Key] = layout;
                            }
                        }
                        else
                        {
                            // Labels without a paired price reset weight and tooltip before being
                            // filled. The bold rule below can then re-apply emphasis on each
                            // update.
                            label.FontWeight = FontWeights.Normal;
                            label.ToolTip = null;
                            label.Content = FieldTextConverter.Convert(Security, i.Key, data, config.ValueFormat);
                        }
                        // Single-colour configs use a fixed brush key. Other configs compute a key
                        // from this field and the rest of the dictionary.
                        if (FieldColorKeyCoverter.is_single_color(config.ValueColor))
                        {
                            label.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(config.ValueColor));
                        }
                        else
                        {
                            label.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, i.Key, data,
                                config.ValueColor));
                        }

                        // For Shanghai futures and five-quote options, the level-1 bid and ask
                        // prices are shown in bold.
                        if (_security.Market.IsShangHaiFutures() || _security.Market.IsFiveQuotationOption())
                        {
                            if (i.Key.Equals(QuoteFields.ask_price_1) || i.Key.Equals(QuoteFields.bid_price_1))
                            {
                                label.FontWeight = FontWeights.Bold;
                            }
                        }
                    }
                }
            }

            int k = 0;
            // Spread calculation, spread display and the commission line run after the labels, and
            // each reads the same dictionary.
            calc_bid_sak_diff(data, k);
            update_bid_ask_diff(data);
            update_commission_line(data);

            if (QuickTip != null && QuickTip.IsInitialed
                                 && QuickTip.IsBidAskFloatVisible() //多数据
                                 && PopupField != null)
            {
                //如果集合竞价区有变化，需要更新到多数据tip中去。
                QuickTip.UpdatePopup(PopupField);
            }

            // Kept so SetShowType can re-render the last quote without waiting for new data.
            lastedCache = data;
        }

        /// <summary>
        /// When set, hovering over the commission line points it at the board's current security.
        /// </summary>
        internal ISecuritySettable security_part { get; set; } = null; //用来重置焦点中的security对象的..

        /// <summary>
        /// 文案提示
        /// </summary>
        private void Commission_line_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hiding the tip also restores the Red4 and Green4 line brushes that the mouse-enter
            // handler replaced.
            QuickTip.HideTip();
            ask_line.Stroke = Theme.Brushes[BrushKeys.Red4];
            ask_line.Fill = Theme.Brushes[BrushKeys.Red4];
            bid_line.Stroke = Theme.Brushes[BrushKeys.Green4];
            bid_line.Fill = Theme.Brushes[BrushKeys.Green4];
        }

        private void Commission_line_MouseEnter(object sender, MouseEventArgs e)
        {
            // QuickTip is initialised lazily on the first hover, and the item hover handler does
            // the same.
            if (!QuickTip.IsInitialed)
            {
                QuickTip.Initial(this);
            }

            QuickTip.ShowCommissionWidget(commission_line);
            // While hovered, the ask and bid lines switch to the rise and fall colours.
            ask_line.Stroke = Theme.Brushes[BrushKeys.DataRise];
            ask_line.Fill = Theme.Brushes[BrushKeys.DataRise];
            bid_line.Stroke = Theme.Brushes[BrushKeys.DataFall];
            bid_line.Fill = Theme.Brushes[BrushKeys.DataFall];
            if (security_part != null)
            {
                security_part.Security = _security;
            }
        }

        private void Item_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovers are ignored while dragging, so no popup or tracking event is fired mid-drag.
            if (_isDraging)
            {
                return;
            }

            if (!QuickTip.IsInitialed)
            {
                QuickTip.Initial(this);
            }
            var type = sender as FrameworkElement;
            PopupField = type.Tag as QuoteField;
            QuickTip.ShowBidAskStack(type, PopupField);
            // Sends a tracking action for the hovered level, tagged with the field's display name.
            WeldalioBratenor.Current.SendActionNew(
                25175,
                WeldalioBratenor.NoneKey,
                new BratenorMouseInput { Left_value = BratenorUserInput.Dropdown },
                "个股",
                "盘口",
                "买卖档位",
                PopupField.DisplayName
            );
        }

        private double handlewidth(double width)
        {
            // Clamps a width to between 9 and ActualWidth − 9. For example, with ActualWidth 200,
            // 5 becomes 9 and 250 becomes 191. If ActualWidth is below 18, the upper bound wins
            // and the result drops below 9.
            return Math.Min(Math.Max(width, 9), ActualWidth - 9);
        }

        /// <summary>
        /// Returns the outline of a shape 4 units tall. Cases 0 to 3 give a polygon or a point, and
        /// any other i gives an empty collection.
        /// </summary>
        static PointCollection getPointCollection(int i, double width)
        {
            // Evaluates to 2, the horizontal inset used for the slanted edge.
            var skewFactor = 4.0 / Math.Sqrt(4); // The amount of top left corner to make vertical
            var points = new PointCollection();
            switch (i)
            {
                // For example, width 50 gives (0,0), (50,0), (48,4) and (0,4), which slants the
                // right edge inward at the bottom.
                case 0: //倾斜
                    points.Add(new Point(0, 0));
                    points.Add(new Point(width, 0));
                    points.Add(new Point(width - skewFactor, 4));
                    points.Add(new Point(0, 4));
                    break;
                case 1: //左边直角
                    points.Add(new Point(skewFactor, 0));
                    points.Add(new Point(width, 0));
                    points.Add(new Point(width, 4));
                    points.Add(new Point(0, 4));
                    break;
                case 2: //右边直角
                    points.Add(new Point(0, 0));
                    points.Add(new Point(width, 0));
                    points.Add(new Point(width, 4));
                    points.Add(new Point(0, 4));
                    break;
                case 3: //左上角
                    points.Add(new Point(0, 0));
                    break;
            }

            return points;
        }

        /// <summary>
        /// This is the mode update_data consults to decide which label gets volume and which gets
        /// money.
        /// </summary>
        private bid_count_show_type bid_count_show_type { get; set; }
        public bid_count_show_type? _fixedShowType { get; set; } = null;
        /// <summary>
        /// Assigning null lets ShowMoney decide, choosing money_show when it is true and float_show
        /// otherwise. A non-null value overrides ShowMoney. Either way the result is applied at
        /// once through SetShowType.
        /// </summary>
        public bid_count_show_type? FixedShowType
        {
            get
            {
                return _fixedShowType;
            }
            set
            {
                _fixedShowType = value;
                bid_count_show_type = _fixedShowType ?? (ShowMoney ? Weldalio.Sdk.bid_count_show_type.money_show : Weldalio.Sdk.bid_count_show_type.float_show);
                SetShowType(bid_count_show_type);
            }
        }

        /// <summary>
        /// Stores the mode, refreshes the title and passes the mode to the bidding, bid and ask
        /// widgets that implement IBidCountShow. Under _syc, and only once the control is loaded,
        /// the cached quote is re-rendered so labels switch without waiting for new data.
        /// </summary>
        private void SetShowType(bid_count_show_type type)
        {
            bid_count_show_type = type;
            SetTitle();
            if (BiddingWidget is IBidCountShow bidCountShow)
            {
                bidCountShow.SetBidCountShowType(bid_count_show_type);
            }
            if (bid_Widget is IBidCountShow bid_iBidCountShow)
            {
                bid_iBidCountShow.SetBidCountShowType(bid_count_show_type);
            }
            if (ask_Widget is IBidCountShow ask_iBidCountShow)
            {
                ask_iBidCountShow.SetBidCountShowType(bid_count_show_type);
            }
            lock (_syc)
            {
                if (IsLoaded)
                    update_data(lastedCache);
            }
        }

        /// <summary>
        /// The value is stored even when MTPluginTitleBar is null, and it is applied to the title
        /// bar only when the bar exists at assignment time.
        /// </summary>
        public Visibility HeaderVisibility
        {
            get { return _headerVisibility; }
            set
            {
                _headerVisibility = value;
                if (MTPluginTitleBar != null)
                {
                    MTPluginTitleBar.Visibility = _headerVisibility;
                }
            }
        }
    }
}
