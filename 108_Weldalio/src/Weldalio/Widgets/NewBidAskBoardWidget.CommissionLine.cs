/*
 * Turns a quote snapshot into the bid/ask board's labels, buy/sell ratio bar, hover tips and
 * widget visibility. update_data is the hub: it fills every mapped level label, recomputes the
 * bid/ask difference, redraws the commission bar through update_commission_line, refreshes an open
 * popup and stores the snapshot in lastedCache. SetShowType and the FixedShowType setter switch
 * between count and amount display and replay lastedCache under the _syc lock, so the labels are
 * redrawn without waiting for new data. The field list built by get_current_fields includes
 * level-2 depth only for level-2 passports. The double-click handlers and the mouse handlers add
 * quick trading and QuickTip popups.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.BidAskBoard;
using IWshRuntimeLibrary;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using operaType = Module.BidAskBoard.operaType;
using Weldalio.DataModel.Business;
namespace Weldalio.Widgets
{
	public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
	{
		private void CacheSend()
		{
			// Hands the cached sell and buy data to the full-speed ask and bid views.
			fullSpeedAsk.cachedata = cache.SellData;
			fullSpeedBid.cachedata = cache.BuyData;
		}
		private void Bid_list_box_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// A shielded account-trade function disables double-click trading completely.
			if (ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.AccountTrade))
			{
				return;
			}
			// Passes the bid list so the quick order takes its context from the selected bid row.
			BoardMenuManager.QuickMaiChu(bid_list_box);
		}

		private void Ask_list_box_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.AccountTrade))
			{
				return;
			}
			BoardMenuManager.QuickMaiRu(ask_list_box);
		}

        Widget create_board_Widget(List<Field> fields)
        {
            // Builds a brief widget with a single row of two labels. The first label uses plain
            // text and the second uses strong colour, and both show field names.
            Widget boardWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            // Only the true case is forwarded; the created widget keeps its own default otherwise.
            if (IsDataFromSuperTradeCache)
                (boardWidget as ITradeInterface).IsDataFromSuperTradeCache = true;

            boardWidget.Padding = new Thickness(4, 0, 4, 0);

            // The cast assumes the SecurityBrief widget implements IFieldLayoutsSettable;
            // otherwise the assignment below throws on null.
            IFieldLayoutsSettable board_layout = boardWidget as IFieldLayoutsSettable;
#pragma warning disable CS8625 // 无法将 null 字面量转换为非 null 的引用类型。
            SecurityFieldAndLayouts sfl = new SecurityFieldAndLayouts
#pragma warning restore CS8625 // 无法将 null 字面量转换为非 null 的引用类型。
            {

                Fields = fields,
                isWhereFrom = BriefBoardType.BidAskWidget
            };
            sfl.LabelLayout.column_count = 2;
            sfl.LabelLayout.row_count = 1;
#pragma warning disable CA1854 // 尽可能使用 “Dictionary.TryGetValue(TKey, out TValue)” 而不是 “Dictionary.ContainsKey(TKey)”
            sfl.LabelLayout.label_configs = new List<LabelConfig>{
                new LabelConfig(
                    dx:double.NaN,
                    show_field_name:true,
                    field_name_color:FieldValueColor.Normal3,
                    format: FieldValueFormat.Text,
                    color:FieldValueColor.Description
                )
                {
                    bold_font = false,
                    margin_th=new Thickness(4,0,4,0)
                },
            new LabelConfig(
                    dx:double.NaN,
                    show_field_name:true,
                    field_name_color:FieldValueColor.Normal2,
                    format:FieldValueFormat.StrongColor,
                    color:FieldValueColor.Description
                )
                {
                    bold_font = false,
                    margin_th=new Thickness(4,0,4,0)
                }};
#pragma warning restore CA1854 // 尽可能使用 “Dictionary.TryGetValue(TKey, out TValue)” 而不是 “Dictionary.ContainsKey(TKey)”

			board_layout.fields_and_layouts = sfl;

			return boardWidget;
		}

		private void SetJjHelayoiut(Dictionary<Field, object> data)
		{
			if (BiddingWidget == null)
				return;
			if (data.ContainsKey(QuoteFields.stop_brand))
			{
				string str = data[QuoteFields.stop_brand].ValueAsString();
				// The stop_brand prefix chooses which panel is shown: either the bidding widget or
				// the level-2 dock, never both.
				if (str.StartsWith("O0") || str.StartsWith("C111"))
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
				// Without stop_brand both panels keep their current visibility.
				Logger.Warning("have no stop_brand");
			}
		}

		private void SetJWeiTuoJiHeStr(Dictionary<Field, object> data)
		{
			if (data.ContainsKey(QuoteFields.stop_brand))
			{
				string str = data[QuoteFields.stop_brand].ValueAsString();
				// Strings shorter than two characters are stored whole. For example, "X" stays
				// "X", while "ABC" becomes "AB".
				if (str.Length >= 2)
				{
					str = str.Substring(0, 2);
				}

				StopBrandStr = str;
				// The prefix is forwarded only for Shenzhen A shares and only while the detail
				// widget is visible. A hidden widget does not get it until the next update.
				if (Security.Market.IsOneOf(Markets.ShenzhenStockA))
				{
					if (BidAskBoardManager.Current.WeiTuoDetailWidget != null && BidAskBoardManager.Current.WeiTuoDetailWidget.IsVisible)
					{
						(BidAskBoardManager.Current.WeiTuoDetailWidget as IWeiTuoDetailSetJiHeable).StopBrand = str;
					}
				}
			}
		}

		private async Task request_Iwencai_UpperOrLimitResult_distribution(string text)
		{
			// The field is kept in retry_iwencai_field so that later requests can reuse it.
			retry_iwencai_field = IwencaiField.from_ui_text(text);

			var requstresult = await NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security> { _security },
				new List<IwencaiField> { retry_iwencai_field as IwencaiField });

            try
			{
				WencaiRealtimeReplyData reply = new(requstresult, null);
				var firstSecurity = reply.data.FirstOrDefault();
				// An empty reply shows "--" and restarts the timer with a try count of 1.
				if(reply.data.Count == 0)
				{
					await this.Dispatcher.BeginInvoke(new Action(() =>
					{
						lbl_First_Three_Tip.Text = "--";
					}));
					time_try_count = 1;
					_iwencai_timer.Start();
					return;
				}

				// The try count is set before the timer restarts: 1 when some fields were not
				// answered, and 5 when every field was answered.
				if (reply.notReplyedFields.Count > 0)
				{
					time_try_count = 1;
				}
				else
				{
					time_try_count = 5;
				}
				_iwencai_timer.Start();

				// The request text chooses the target. Limit-up reason text goes to
				// lbl_First_Three_Tip, and any other text is treated as limit-down and goes to
				// Bidlbl_First_Tip.
				if (text.Contains("涨停原因"))
				{
					var upperResult = firstSecurity.Value.FirstOrDefault(q => q.Key.ToString().Contains("涨停原因"));
					await this.Dispatcher.BeginInvoke(new Action(() =>
					{
						lbl_First_Three_Tip.Text = Theme.Languages.GetCurrentLanguageText(upperResult.Value.ToString(), false);
					}));
					return;
				}

				var lowerResult = firstSecurity.Value.FirstOrDefault(q => q.Key.ToString().Contains("跌停原因"));
				await this.Dispatcher.BeginInvoke(new Action(() =>
				{
					Bidlbl_First_Tip.Text = Theme.Languages.GetCurrentLanguageText(lowerResult.Value.ToString(), false);
				}));
			}
			catch (Exception ex)
			{
				// Failures, including a reply row with no matching key, are reported to APM
				// instead of being rethrown. The UI label keeps its previous text.
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
				{
					WidgetName = "NewBidAskBoardWidget",
					Business = "request_Iwencai_UpperOrLimitResult_distribution"
				}, ex);
			}
		}

		private void done_realy_data(PriceVolumeStatusReplyData reply, Core.Field queryField, object queryValue)
		{
			// resultDic is written under _syc, the same lock that SetShowType uses around
			// update_data.
			lock (_syc)
			{
				var data = reply.data;

				// A null field together with the "--" value clears the result.
				if (queryField == null && queryValue.ToString().Equals("--"))
				{
					resultDic = null;
					return;
				}

				// Uses the first row whose queryField value has the same string form as
				// queryValue. If no row matches, or the data is null, resultDic keeps its previous
				// value.
				var firstResult = reply.data?.FirstOrDefault(q => q[queryField].ToString() == queryValue.ToString());
				if (firstResult != null)
				{
					resultDic = firstResult.ConvertToObjectDic();
				}
			}
		}

		private object CalSpecificValue(object numerator, object denominator, operaType operatype)
		{
			// Any bad, "--" or NaN operand short-circuits to the "--" text, so callers get either
			// a double or that string.
			if (numerator.IsBad() || denominator.IsBad() ||
				numerator.ToString().Equals("--") || denominator.ToString().Equals("--") ||
				double.IsNaN(numerator.ValueAsDouble()) || double.IsNaN(denominator.ValueAsDouble()))
			{
				return "--";
			}

			// An operaType with no case leaves NaN, which becomes "--" below. For example,
			// Division of 10 by 4 gives 2.5.
			double calResult = double.NaN;

			switch (operatype)
			{
				case operaType.Division:
					calResult = numerator.ValueAsDouble() / denominator.ValueAsDouble();
					break;
				case operaType.Add:
					calResult = numerator.ValueAsDouble() + denominator.ValueAsDouble();
					break;
				case operaType.Minus:
					calResult = numerator.ValueAsDouble() - denominator.ValueAsDouble();
					break;
				case operaType.Ride:
					calResult = numerator.ValueAsDouble() * denominator.ValueAsDouble();
					break;
			}

			if (double.IsNaN(calResult))
			{
				return "--";
			}

			double result = calResult;

			// The IsBad check repeats on the result so that values it rejects, such as those from
			// dividing by zero, also become "--".
			if (result.IsBad())
			{
				return "--";
			}

			return result;
		}

		private void get_current_fields(ref List<QuoteField> current_fields)
		{
			// The list is cleared first, so every call rebuilds the full request rather than
			// appending to it.
			current_fields.Clear();

			// Without level-2 rights, ids 6–10 on each side are skipped, leaving five depth levels
			// per list. With level-2 rights all levels are added.
			bool have_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();

			current_fields.Add(QuoteFields.prev_close); // 1: 昨收盘价
			foreach (var field_id in BidAskConstDefine.bid_count_filed_id)//3 - 7 (5): 买1手数量~5
			{

				if (have_level2
                    || field_id.FieldID < QuoteFields.bid_count_6.FieldID
                    || field_id.FieldID > QuoteFields.bid_count_10.FieldID)
					current_fields.Add(field_id);
			}

			foreach (var field_id in BidAskConstDefine.ask_count_filed_id)//3 - 7 (5): 卖1手数量~5
			{
				if (have_level2
                    || field_id.FieldID < QuoteFields.ask_count_6.FieldID
                    || field_id.FieldID > QuoteFields.ask_count_10.FieldID)
					current_fields.Add(field_id);
			}


			foreach (var field_id in BidAskConstDefine.bid_price_filed_id)//3 - 7 (6): 买1价格~5
			{
				if (have_level2
                || field_id.FieldID < QuoteFields.bid_price_6.FieldID
                || field_id.FieldID > QuoteFields.bid_price_10.FieldID)
					current_fields.Add(field_id);
			}

			foreach (var field_id in BidAskConstDefine.ask_price_filed_id)//3 - 7 (6): 卖1价格~5
			{
				if (have_level2
                || field_id.FieldID < QuoteFields.ask_price_6.FieldID
                || field_id.FieldID > QuoteFields.ask_price_10.FieldID)
					current_fields.Add(field_id);
			}

			foreach (var field_id in BidAskConstDefine.LimitUpperAndLowerFiledId)
				current_fields.Add(field_id);

			// stop_brand must be requested because update_data, SetJjHelayoiut and
			// SetJWeiTuoJiHeStr all branch on it.
			current_fields.Add(QuoteFields.stop_brand);
			current_fields.Add(QuoteFields.open);

			// The all-buy and all-sell totals feed the level-2 branch of update_commission_line.
			current_fields.Add(QuoteFields.all_buy_count);
			current_fields.Add(QuoteFields.all_sell_count);


		}
		/// <summary>
		/// 更新数据
		/// </summary>
		/// <param name="data"></param>
		private void update_data(Dictionary<Field, object> data)
		{
			String stopstr = "";
			String prefix_key = "";
			// prefix_key holds the first character of stop_brand, or stays empty when the field is
			// missing or blank.
			if (data.ContainsKey(QuoteFields.stop_brand))
			{
				stopstr = data[QuoteFields.stop_brand].ValueAsString();
				if (stopstr.Length > 0)
				{
					prefix_key = stopstr.Substring(0, 1);
				}
			}

			get_last_bid_ask_count();

			foreach (var item in data)
			{
				if (map_id_to_label_struct.TryGetValue(item.Key, out var new_struct))
				{
					var label = new_struct.label;
					var config = new_struct.config;

					// The struct is a copy, so it must be written back into the map for the new
					// numeric value to stick.
					new_struct.value = item.Value.ValueAsDouble();
					map_id_to_label_struct[item.Key] = new_struct;


					if (config != null)
					{
						// Count fields that map to a price field also get an amount, count ×
						// price. For example, 300 × 12.5 gives 3750 yuan.
						if (BidAskConstDefine.DicCountIdToPricId.TryGetValue(item.Key, out var key))
						{
							var extra_label = new_struct.extra_label;
							if (data.TryGetValue(key, out var obj))
							{
								double value = new_struct.value * obj.ValueAsDouble();
								if (string.IsNullOrEmpty(stopstr) == false)
								{
									// For these stop_brand prefixes, level-2 counts are valued at
									// the level-1 price on the same side, but only when that price
									// is positive.
									if (prefix_key == "C"
											|| prefix_key == "U"
											|| prefix_key == "A"
											|| prefix_key == "O")
									{
										if (item.Key.FieldID == QuoteFields.ask_count_2.FieldID)
										{
											if (data.TryGetValue(QuoteFields.ask_price_1, out var price))
											{
												double d_price = price.ValueAsDouble();
												if (d_price > 0)
													value = new_struct.value * d_price;
											}
										}
										else if (item.Key.FieldID == QuoteFields.bid_count_2.FieldID)
										{
											if (data.TryGetValue(QuoteFields.bid_price_1, out var price))
											{
												double d_price = price.ValueAsDouble();
												if (d_price > 0)
													value = new_struct.value * d_price;
											}
										}
									}
								}

								string res = FieldTextConverter.Convert(Weldalio.Core.FieldDataType.AmountYuan, value);
								string res2 = FieldTextConverter.Convert(Security, item.Key, data, config.ValueFormat);
                                // In hand mode the main label shows the formatted count and the
                                // extra label shows the amount. Money mode swaps them. Any other
                                // mode leaves both labels unchanged.
                                if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.hand)
								{
									label.Content = res2;
									extra_label.Content = res;
								}
                                else if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.money)
								{
									label.Content = res;
									extra_label.Content = res2;
								}

								map_id_to_label_struct[item.Key] = new_struct;
							}
						}
						else
						{
							// Non-count fields reset the weight and tooltip, so state left on a
							// recycled label does not carry over.
							label.FontWeight = FontWeights.Normal;
							label.ToolTip = null;
							label.Content = FieldTextConverter.Convert(Security, item.Key, data, config.ValueFormat);
						}
					}


					if (config != null)
					{
						if (FieldColorKeyCoverter.is_single_color(config.ValueColor))
						{
							label.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(config.ValueColor));
						}
						else
						{
							label.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, item.Key, data, config.ValueColor));
						}
						// On Shanghai futures and five-level options the first bid and ask prices
						// are drawn bold.
						if (_security.Market.IsShangHaiFutures() || _security.Market.IsFiveQuotationOption())
						{
							if (item.Key.Equals(QuoteFields.ask_price_1)  //卖价
								|| item.Key.Equals(QuoteFields.bid_price_1))  //买价
							{
								label.FontWeight = FontWeights.Bold;
							}
						}

					}

				}
			}

			int index = 0;
			// The difference is calculated from the same snapshot before the commission bar is
			// drawn.
			calc_bid_sak_diff(data, index);
			update_bid_ask_diff(data, index);

			update_commission_line(data);

			// Refreshes the hovered level's popup only while it is showing.
			if (QuickTip != null && QuickTip.IsInitialed && QuickTip.IsBidAskFloatVisible() && PopupField != null)
			{
				QuickTip.UpdatePopup(PopupField);
			}
			// The snapshot is kept so that SetShowType can redraw it when the display mode
			// changes.
			lastedCache = data;
		}
		///委比
		private void update_commission_line(Dictionary<Field, object> data)
		{
			// The number of ask rows sets how many count fields are summed. It must not exceed the
			// length of the count id arrays.
			int item_count = ask_list_box.Items.Count;

			double commissionBuy = 0;
			double commissionSell = 0;

			// In level-2 mode the exchange's all-buy and all-sell totals are used, with NaN
			// treated as 0. Other modes sum the visible level counts.
			if (_key == "level2")
			{
				if (data.TryGetValue(QuoteFields.all_sell_count, out var sell_count))
				{
					commissionSell = sell_count.ValueAsDouble();

					if (double.IsNaN(commissionSell))
						commissionSell = 0;
				}


				if (data.TryGetValue(QuoteFields.all_buy_count, out var buy_count))
				{
					commissionBuy = buy_count.ValueAsDouble();

					if (double.IsNaN(commissionBuy))
						commissionBuy = 0;
				}
			}
			else
			{
				for (uint i = 0; i < item_count; ++i)
				{
					commissionBuy += get_field_value(BidAskConstDefine.bid_count_filed_id[i]);
					commissionSell += get_field_value(BidAskConstDefine.ask_count_filed_id[i]);
				}
			}

			if (commission_line != null)
			{
				// The ask polygon takes the buy share of the width and the bid polygon takes the
				// sell share. Equal totals, including 0 and 0, split the width in half so nothing
				// is divided by zero. For example, buy 300, sell 100 and width 200 give 150 and
				// 50.
				double sell_width = commissionBuy == commissionSell ? ActualWidth / 2 : (commissionBuy) / (commissionSell + commissionBuy) * ActualWidth;
				double buy_width = commissionBuy == commissionSell ? ActualWidth / 2 : (commissionSell) / (commissionSell + commissionBuy) * ActualWidth;
				// The fill follows the hover state, so redraws made during a hover keep the hover
				// colours.
				if (commission_line.IsMouseOver)
				{
					ask_line.Fill = Theme.Brushes[BrushKeys.DataRise];
					bid_line.Fill = Theme.Brushes[BrushKeys.DataFall];
				}
				else
				{
					ask_line.Fill = Theme.Brushes[BrushKeys.Red4];
					bid_line.Fill = Theme.Brushes[BrushKeys.Green4];
				}
				ask_line.HorizontalAlignment = HorizontalAlignment.Left;
				bid_line.HorizontalAlignment = HorizontalAlignment.Right;

				// When one total is 0, one polygon collapses to a single point and the other spans
				// the whole width. Otherwise both widths are clamped by handlewidth.
				if (sell_width != 0 && buy_width != 0)
				{
					ask_line.Points = getPointCollection(0, handlewidth(sell_width) - 1);
					bid_line.Points = getPointCollection(1, handlewidth(buy_width) - 1);
				}
				else if (sell_width == 0)
				{
					ask_line.Points = getPointCollection(3, 0);
					bid_line.Points = getPointCollection(2, ActualWidth);
				}
				else if (buy_width == 0)
				{
					ask_line.Points = getPointCollection(2, ActualWidth);
					bid_line.Points = getPointCollection(3, 0);
				}

				// Children and handlers are attached only on the first draw. Later calls only
				// replace the points and fills.
				if (commission_line.Children.Count == 0)
				{
					commission_line.AddChild(ask_line, Dock.Left);
					commission_line.AddChild(bid_line, Dock.Right);


					commission_line.MouseEnter += Commission_line_MouseEnter;
					commission_line.MouseLeave += Commission_line_MouseLeave;
				}
			}
		}

		internal ISecuritySettable security_part { get; set; }

		private void Commission_line_MouseLeave(object sender, MouseEventArgs e)
		{
			// Restores the resting colours that update_commission_line uses when the bar is not
			// hovered.
			QuickTip.HideTip();
			ask_line.Stroke = Theme.Brushes[BrushKeys.Red4];
			ask_line.Fill = Theme.Brushes[BrushKeys.Red4];
			bid_line.Stroke = Theme.Brushes[BrushKeys.Green4];
			bid_line.Fill = Theme.Brushes[BrushKeys.Green4];


		}

		private void Commission_line_MouseEnter(object sender, MouseEventArgs e)
		{

			// QuickTip is initialised on the first hover instead of at construction.
			if (!QuickTip.IsInitialed)
			{
				QuickTip.Initial(this);
			}

			QuickTip.ShowCommissionWidget(commission_line);


			ask_line.Stroke = Theme.Brushes[BrushKeys.DataRise];
			ask_line.Fill = Theme.Brushes[BrushKeys.DataRise];
			bid_line.Stroke = Theme.Brushes[BrushKeys.DataFall];
			bid_line.Fill = Theme.Brushes[BrushKeys.DataFall];

			// Points security_part at the current security while the commission tip is shown.
			if (security_part != null)
			{
				security_part.Security = _security;
			}

		}


		QuoteField PopupField { get; set; }
		private void Item_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hover popups are suppressed while a drag is in progress.
			if (_isDraging)
			{
				return;
			}
			if (!QuickTip.IsInitialed)
			{
				QuickTip.Initial(this);

			}
			var item_root = sender as FrameworkElement;
			// Every level row must carry its QuoteField in Tag. PopupField is remembered so
			// update_data can refresh the popup.
			PopupField = item_root.Tag as Weldalio.Core.QuoteField;
			QuickTip.ShowBidAskStack(item_root, PopupField);

            WeldalioBratenor.Current.SendActionNew(25175, WeldalioBratenor.NoneKey, new BratenorMouseInput()
            {
                Left_value = BratenorUserInput.Hover
            }, "个股", "盘口", "买卖档位", PopupField.DisplayName);
		}

		double handlewidth(double width)
		{
			// Keeps a 9-pixel minimum on each side. For example, with a width of 200, 3 becomes 9
			// and 195 becomes 191.
			return Math.Min(Math.Max(width, 9), ActualWidth - 9);
		}

		private PointCollection getPointCollection(int i, double width)
		{

			// ew evaluates to 2 and is the horizontal offset of the slanted edge where the two
			// polygons meet.
			double ew = 4 / Math.Sqrt(4);
			var points = new PointCollection();
			switch (i)
			{
				// Case 0 is the left polygon, slanted on its right end. Case 1 is the right
				// polygon, slanted on its left end. Case 2 is a plain rectangle, and case 3 is a
				// single point that draws nothing visible.
				case 0:
					{
						{
							points.Add(new Point(0, 0));
							points.Add(new Point(width, 0));
							points.Add(new Point(width - ew, 4));
							points.Add(new Point(0, 4));
						}
					}
					break;
				case 1:
					{
						points.Add(new Point(ew, 0));
						points.Add(new Point(width, 0));
						points.Add(new Point(width, 4));
						points.Add(new Point(0, 4));
					}
					break;
				case 2:
					{
						points.Add(new Point(0, 0));
						points.Add(new Point(width, 0));
						points.Add(new Point(width, 4));
						points.Add(new Point(0, 4));
					}
					break;
				case 3:
					{
						points.Add(new Point(0, 0));
					}
					break;

			}
			return points;
		}
        private Weldalio.Sdk.bid_count_show_type bid_count_show_type { get; set; }
        private void SetShowType(Weldalio.Sdk.bid_count_show_type type)
		{
			// The mode is stored first so that the title and the child widgets all read the same
			// value.
			bid_count_show_type = type;
			SetTitle();
			if (BiddingWidget is IBidCountShow bid)
			{
				bid.SetBidCountShowType(bid_count_show_type);
			}
			if (bid_Widget is IBidCountShow bid1)
			{
				bid1.SetBidCountShowType(bid_count_show_type);
			}
			if (ask_Widget is IBidCountShow bid2)
			{
				bid2.SetBidCountShowType(bid_count_show_type);
			}
            // The replay is locked against other writers that use _syc. It runs only once the
            // widget is loaded.
            lock(_syc)
            {
                if (IsLoaded)
                    update_data(lastedCache);
            }
		}

		private bool is_ellipse_show { get; set; }




		#region IBidCountShowTypeSettable
		public Weldalio.Sdk.bid_count_show_type? _fixedShowType { get; set; }
		public Weldalio.Sdk.bid_count_show_type? FixedShowType 
		{ 
			get { return _fixedShowType; } 
			set 
			{
				_fixedShowType = value;
				// Clearing the fixed type falls back to the user's money or hand preference. A
				// non-null value overrides that preference.
				if(_fixedShowType == null)
				{
                    bid_count_show_type = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true" ? Weldalio.Sdk.bid_count_show_type.money : Weldalio.Sdk.bid_count_show_type.hand;
				}
				SetShowType((_fixedShowType == null) ? bid_count_show_type : (Weldalio.Sdk.bid_count_show_type)_fixedShowType);
			}
		}
		#endregion

		string show_count { get; set; }

		#region ISetHeaderVisibility 成员

		public Visibility HeaderVisibility
		{
			get { return _headerVisibility; }
			set
			{
				// The value is stored even before header_title exists, but it is applied only when
				// the header is present.
				_headerVisibility = value;
				if (header_title != null)
					header_title.Visibility = _headerVisibility;
			}
		}

		#endregion
	}
}
