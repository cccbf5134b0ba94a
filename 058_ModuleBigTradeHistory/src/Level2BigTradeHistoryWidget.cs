/*
 * Builds a panel with a title bar for the current security above two hosted child widgets, and
 * keeps the title's name, latest price and rise percentage up to date. Setting the security passes
 * it to both children. When the widget is visible, it also sends a one-off realtime request and
 * then opens a subscription for later price and rise pushes. Both reply paths feed UpdateInfo,
 * which formats the values and posts the label updates through the dispatcher. StartDataFeed,
 * StopDataFeed and MarketChanged tie the request and the subscription to the host's feed
 * lifecycle.
 */
using System;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Weldalio.Sdk.Controls;
using System.Windows.Input;
using System.Linq;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.BigTradeHistory
{
	public class Level2BigTradeHistoryWidget : Widget,ISecuritySettable
	{
		/// <summary>
		/// Both child widgets come from host modules when the field is initialized, and they
		/// receive the security through ISecuritySettable in the setter.
		/// </summary>
		Widget big_transaction_history = ModuleHost.GetViewableModule(InternalKeys.SingleBigTradeHistory).CreateWidget();
		Widget trade_detail_nav = ModuleHost.GetViewableModule(InternalKeys.TradingDetails).CreateWidget();
		Security _security = Security.BadSecurity;
		Requestor _code_name_requestor;
		TextBlock txt_last = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
		TextBlock txt_title = new TextBlock();
		DockPanel dockpanel_title = new DockPanel() { Height = 20, Margin = new Thickness(15, 5, 15, 5), VerticalAlignment = VerticalAlignment.Center };
		WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");
		DockPanel MainDoc = new DockPanel();
		GenericSubscriptor _subscriptor;
		/// <summary>
		/// Fields for the one-off request; the subscription asks only for latest and
		/// rise_percentage.
		/// </summary>
		List<Field> _fields = new List<Field>() { QuoteField.full_code, QuoteField.security_name, QuoteField.latest, QuoteField.rise_percentage };

		// The framework casts securities through ISecuritySettable.Security.
		Security ISecuritySettable.Security { get => security; set => security = value; }

		public Security security
		{
			get { return _security; }
			set
			{
				// An unchanged security is ignored, so the children are not reset and no duplicate
				// request is sent.
				if (value == _security) return;
				_security = value;
				(big_transaction_history as ISecuritySettable).Security = value;
				(trade_detail_nav as ISecuritySettable).Security = value;
				// While hidden, the children still get the new security, but the title data waits
				// until StartDataFeed calls request_code_name.
				if (!IsVisible)
					return;
				request_code_name();
			}
		}
		Label LatestLabStr = new Label() { VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(2, 1, 2, 0),Margin = new Thickness(60, 0, 0, 0) };
		Label RisePercentageLabStr = new Label() { VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(2, 1, 2, 0), Margin = new Thickness(10, 0, 0, 0) };
		Label LatestLab = new Label() {VerticalAlignment = VerticalAlignment.Center,Margin = new Thickness(3, 0, 0, 0)};
		Label RisePercentageLab = new Label() { VerticalAlignment = VerticalAlignment.Center ,Margin = new Thickness(3, 0, 0, 0)};
		public Level2BigTradeHistoryWidget(ViewableModule parent_module):base(parent_module)
		{
			txt_last.SetResourceReference(TextBlock.TextProperty, "Common.PageUpOrDown");
			LatestLabStr.SetContentKey("BigTradeHistory.Lastest");
			RisePercentageLabStr.SetContentKey("BigTradeHistory.Rise");
			InitTitleBar();
			(trade_detail_nav as ISetBigTradeDetails).IsBigTradeMode = true;
			DockPanel.SetDock(dockpanel_title, Dock.Top);
			DockPanel DockTrade = new DockPanel();
			// Both children dock right, and DockTrade keeps the default LastChildFill, so
			// big_transaction_history sits at the far right and trade_detail_nav fills the
			// remaining space.
			DockPanel.SetDock(big_transaction_history, Dock.Right);
			DockPanel.SetDock(trade_detail_nav, Dock.Right);
			DockTrade.Children.Add(big_transaction_history);
			DockTrade.Children.Add(trade_detail_nav);
			trade_detail_nav.Margin = new Thickness(0, 0, 10, 0);
			DockPanel.SetDock(DockTrade, Dock.Top);
			MainDoc.Children.Add(dockpanel_title);
			MainDoc.Children.Add(DockTrade);
			Background = Brushes.Transparent;
			Focusable = true;
			// Escape moves keyboard focus back to the widget itself, as Loaded does on first
			// display.
			PreviewKeyDown += (_, e) => { if (e.Key == System.Windows.Input.Key.Escape) { Focus(); } };
			Loaded += (_, e) => Focus();
			this.SetBorderBrushKey("Brush.GridLine");
		}
		void InitTitleBar()
		{
			// txt_last is the last child, so it fills the space left after pageSwitch and its
			// right alignment places it at the far end.
			dockpanel_title.LastChildFill = true;

			StackPanel pageSwitch = new StackPanel()
			{
				Orientation = System.Windows.Controls.Orientation.Horizontal,
				VerticalAlignment = VerticalAlignment.Center
			};

			Label quitLabel = new Label()
			{
				Content = QuitImage,
				Margin = new Thickness(0, 0, 10, 0),
				ToolTip = "返回",
				VerticalAlignment = VerticalAlignment.Center
			};

			quitLabel.PreviewMouseLeftButtonDown += (sender, e) =>
			{
				OS.SendKeyboardEvent(0x70, 0, 0, 0);
			};

			pageSwitch.Children.Add(quitLabel);
			pageSwitch.Children.Add(txt_title);
			pageSwitch.Children.Add(LatestLabStr);
			pageSwitch.Children.Add(LatestLab);
			pageSwitch.Children.Add(RisePercentageLabStr);
			pageSwitch.Children.Add(RisePercentageLab);

			DockPanel.SetDock(pageSwitch, Dock.Left);
			DockPanel.SetDock(txt_last, Dock.Right);
			dockpanel_title.Children.Add(pageSwitch);
			dockpanel_title.Children.Add(txt_last);

			txt_title.HorizontalAlignment = HorizontalAlignment.Center;
			txt_title.VerticalAlignment = VerticalAlignment.Center;
			txt_title.Text = "";
			txt_title.SetFontSizeKey("FontSize.Biggest");
			txt_last.SetFontSizeKey("FontSize.Smallest");
		}
		void request_code_name()
		{
			// Cancels any earlier reply so that a stale security's data cannot overwrite the
			// title.
			_code_name_requestor?.Cancel();

			if (security.IsBad) return;

			RealtimeRequestArgs args = new RealtimeRequestArgs(new Security[] { _security }, _fields);
			_code_name_requestor = DataService.Current.Provider.SendRequest(args);
			_code_name_requestor.RequestReplied((_, data) =>
			{
				var recved_data = data as RealtimeReplyData;
				// Replies that lack the current security are dropped, for example when the
				// security has changed since the request was sent.
				if (!recved_data.data.ContainsKey(_security)) return;
				var dic = recved_data.data[security];
				UpdateInfo(dic);
			});

			// The push subscription starts only after a valid security has passed the IsBad check
			// above.
			DoSubscription();
		}
			void UpdateInfo(Dictionary<Field, FieldValue> dic)
        {
			String latesttext = "--";
			String percentagetext = "--";
			// Reads the name before the values are flattened into a plain dictionary for the
			// converters.
			var code_name = dic[QuoteField.security_name].ValueAs<String>();
			var values = dic.ToDictionary(pair => pair.Key, pair => pair.Value.value);
			// A zero price shows as empty instead of a misleading zero.
			latesttext = values.TryGetValue(QuoteField.latest, out object latest) && latest is double price && price == 0 ? string.Empty : FieldTextConverter.Convert(this.security, QuoteField.latest, values, FieldValueFormat.etfPrecise);
			percentagetext = FieldTextConverter.Convert(this.security, QuoteField.rise_percentage, values, FieldValueFormat.Percentage);
			// Formatting happens on the calling thread, and only the control updates are
			// marshalled to the widget's dispatcher.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				txt_title.Text = code_name + " " + _security.Code + " 成交明细";
				// The latest price colour compares against the previous close, while the rise
				// colour uses the negate_rise_fall_by_zero rule.
				LatestLab.SetForegroundKey(FieldColorKeyCoverter.Convert(this.security, QuoteField.latest, values, FieldValueColor.rise_fall_by_preclose));
				RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(this.security, QuoteField.rise_percentage, values, FieldValueColor.negate_rise_fall_by_zero));
				LatestLab.Content = latesttext;
				RisePercentageLab.Content = percentagetext;
			}));
		}
		public override WidgetLayout CreateDefaultLayout()
		{
			return new WidgetLayout()
			{
				Content = MainDoc,
			};
		}

		public override void StartDataFeed()
		{
			request_code_name();
		}
		void DoSubscription()
		{
			GenericSubscriptionArgs args = new GenericSubscriptionArgs("security_brief_module.do_sub", security, new List<Field> { QuoteField.latest, QuoteField.rise_percentage });
			_subscriptor = DataService.Current.Provider.SendSubscription(args) as GenericSubscriptor;
			_subscriptor.SetPushHandler((_, data) =>
			{
				var recv_data = data as GenericSubscribePushData;
				// Only pushes that carry exactly one entry update the labels; empty or multi-entry
				// pushes are ignored.
				if (recv_data.data.Count == 1)
				{
					UpdateInfo(recv_data.data.First());
				}

			});
		}

		public override void StopDataFeed()
		{
			// Clearing both handles means a later request_code_name has nothing old to cancel.
			_code_name_requestor?.Cancel();
			_code_name_requestor = null;
			_subscriptor?.Cancel();
			_subscriptor = null;
		}

		public override void MarketChanged(string market)
		{
			// Only two-character market codes are considered.
			if (market.Length == 2)
			{
				if (_security.IsBad) return;
				// Restarts only when the code appears starting at index 1 of the security's market
				// text; for a market text "XAB" and code "AB", IndexOf returns 1 and the feed
				// restarts.
				if (security.Market.ToString().IndexOf(market) == 1)
				{
					RestartDataFeed();
				}
			}
		}
	}
}
