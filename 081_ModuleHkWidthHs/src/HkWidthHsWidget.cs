/*
 * Shows, beside a Hong Kong or Shanghai/Shenzhen A-share security, the price of its linked
 * security and the premium between the two, and lets the user preview the linked security on hover
 * or open it on click. Setting security clears the old link and feeds, then checks the shared
 * china_hongkong_compare_data pair list, and the widget stays visible only for a listed pair.
 * DoRequest first fetches the exchange rate from Szzs. SZHandleReplied then requests both
 * securities, and HandleReplied fills the shared AHPREMIUM instance and starts a subscription
 * whose pushes keep it current. UpdateUI turns AhMember into text and colour keys after every
 * reply and push.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Core;
using Weldalio.Common;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Module.HkWidthHs {
	/// <summary>
	/// Holds the quotes of one linked pair and derives the display values from them; the widget
	/// keeps a single instance and overwrites its fields on each reply and push.
	/// </summary>
	public class AHPREMIUM {
		public double PreClose = 0;
		public double linkedPreClose = 0;
		public double Linked_LastestPrice = 0;
		public double LastestPrice = 0;
		public double link_rise_percentage = 0;
		public double HuanSuanPrice = 0;
		public double ExchangeRate = 0;
		public string SecurityName = string.Empty;

		public Security LinkedSec = default(Security);
		public Security HeaderSec = default(Security);
		public AHPREMIUM() {
		}
		/// <summary>
		/// Returns the A price's premium over the converted H price, in percent, falling back to
		/// previous closes when a latest price is NaN or zero. HeaderSec decides which side is
		/// converted: for an A-share header the linked price is converted, otherwise the header
		/// price is. Example: A price 12, H price 10 and ExchangeRate 90 give HuanSuanPrice
		/// 10*90*0.01 = 9 and (12-9)/9*100 = 33.33. HuanSuanPrice is stored as a side effect and
		/// later read by the tooltip.
		/// </summary>
		public double CalacAH() {
			double aprice = 0;
			double prclose = Linked_LastestPrice;
			double prclose_h = LastestPrice;

			if (double.IsNaN(prclose) || prclose == 0) {
				prclose = linkedPreClose;
			}
			if (double.IsNaN(prclose_h) || prclose_h== 0) {
				prclose_h = PreClose;
			}

			if (HeaderSec.Market.IsOneOfShanghaiShenzhenStockA()) {
				HuanSuanPrice = prclose * ExchangeRate* 0.01;
				aprice = (prclose_h - HuanSuanPrice) / (prclose* ExchangeRate* 0.01);
			}
			else {
				HuanSuanPrice = prclose_h*ExchangeRate* 0.01;
				aprice = (prclose-HuanSuanPrice ) / (prclose_h* ExchangeRate* 0.01);
			}
			aprice *= 100;
			return aprice;
		}
		/// <summary>
		/// Formats the linked price with the linked market's decimal digits and the rise percentage
		/// with two decimals, adding a plus sign only when the rise is positive. Example:
		/// DecimalDigits 3, price 10.5 and rise 1.234 give "10.500 (+1.23%)". When the latest price
		/// is NaN or zero, the previous close is shown with 0.00.
		/// </summary>
		public string CalcPrice() {
			string ret = string.Empty;
			uint decimatl = LinkedSec.Market.Info.DecimalDigits;
			string str = "F"+decimatl.ToString();
			string linkPrice = string.Empty;
			string PreCloseStr=string.Empty;
			linkPrice = Linked_LastestPrice.ToString(str);
			if (link_rise_percentage > 0)
			{
				PreCloseStr = string.Format("+{0}", link_rise_percentage.ToString("F2"));
			}
			else {
			    PreCloseStr = link_rise_percentage. ToString("F2");
			}
			if (double.IsNaN(Linked_LastestPrice)||Linked_LastestPrice==0) {
				linkPrice = linkedPreClose.ToString(str);
			    PreCloseStr = 0.ToString("F2");
			}
			ret = string.Format("{0} ({1}%)", linkPrice,PreCloseStr);
			return ret;
		}
		/// <summary>
		/// Picks a brush resource key by comparing the linked latest price with its previous close;
		/// a NaN or zero price uses the neutral highlight brush.
		/// </summary>
		public string GetPriceForeground() {
			if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0) {
				return "Brush.TextHighlight";
			}
			else if (Linked_LastestPrice > linkedPreClose)
				return "Brush.Rise";
			else if (Linked_LastestPrice == linkedPreClose)
				return "Brush.TextHighlight";
			else
				return "Brush.Fall";
		}
	}


	public class HkWidthHsWidget : Widget , ISecuritySettable {

		/// <summary>
		/// Forwards to security, so a security set through the interface runs the same reset and
		/// lookup as a direct set.
		/// </summary>
		Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
		public Security security {
			get { return _security; }
			set {
				// Clears the previous link and stops the previous feeds before the new security is
				// stored, so a click, hover or pending reply never uses a stale link.
				Init();
				StopDataFeed();
				_security = value;
				// Hong Kong securities get the A-share prefix and A-shares get the H-share prefix;
				// any other market collapses the widget and returns before the lookup, so no feed
				// starts.
				if (value.Market.IsOneOfHongkong()) {
					StrBlock1.Text = "A股: ";
				}
				else if (value.Market.IsOneOfShanghaiShenzhenStockA()) {
					StrBlock1.Text = "H股: ";
				}
				else {
					Visibility = System.Windows.Visibility.Collapsed;
					return;
				}
				// While the list has not loaded, visibility is left unchanged and
				// Instance_receive_data_changed decides once the list arrives.
				List<Security> _linkedlist = LoadedLinkList();
				if (_linkedlist != null) {
					if (china_hongkong_compare_data.instance.IsLinkedSecurity(value)) {
						// Visibility is set before DoRequest because DoRequest returns at once
						// while IsVisible is false.
						Visibility = Visibility.Visible;
						DoRequest();
					}
					else
					{
						Visibility = Visibility.Collapsed;
					}
				}
			}
		}

		TextBlock StrBlock1 = new TextBlock() { FontSize=12,Padding= new System.Windows.Thickness(4,0,0,0),Text="H股: " };
		TextBlock PriceAndRisePercentageBlock = new TextBlock() { FontSize = 12, Padding = new System.Windows.Thickness(0), Text = "" };
		TextBlock StrBlock2 = new TextBlock() { FontSize = 12, Padding = new System.Windows.Thickness(0), Text = "溢价(A/H): " };
		TextBlock YiJiaBlock = new TextBlock() { FontSize = 12, Padding = new System.Windows.Thickness(0,0,4,0), Text = "" };
		/// <summary>
		/// With LastChildFill off, the right panel stays at the right edge instead of stretching to
		/// fill the remaining space.
		/// </summary>
		DockPanel MainDock = new DockPanel() { LastChildFill = false };
		/// <summary>
		/// Previous close and name are fetched only once; SubscrFields leaves them out, so pushes
		/// refresh only latest prices, the rise percentage and the exchange rate.
		/// </summary>
		List<Field> RequestFields = new List<Field>() { QuoteField.security_name, QuoteField.prev_close, QuoteField.latest, QuoteField.rise_percentage };
		List<Field> SzFields = new List<Field>() { QuoteField.exchange_rate };
		List<Field> SubscrFields = new List<Field>() { QuoteField.latest, QuoteField.rise_percentage ,QuoteField.exchange_rate};
		Requestor HRequestor = null;
		Requestor SZRequestor = null;
		GenericSubscriptor Hsubscriptor = null;
		Security _security = Security.BadSecurity;
		TopMostPopup trend_popup = null;
		ISecuritySettable PopupChart=null;
		/// <summary>
		/// A fixed security used only as the source of exchange_rate: it is requested before the
		/// pair and is included in the subscription.
		/// </summary>
		Security Szzs = new Security((Market)"USHI",new Code("1A0001"));
		/// <summary>
		/// Stays default(Security) until DoRequest resolves it; click and hover act only when it is
		/// not bad.
		/// </summary>
		Security LinkedSec = default(Security);
		AHPREMIUM AhMember = new AHPREMIUM();
		/// <summary>
		/// The widget starts collapsed until a linked pair is confirmed.
		/// </summary>
		public HkWidthHsWidget(ViewableModule parent_module) : base(parent_module) {
			BorderThickness = new Thickness(0, 1, 0, 0);
			this.SetBorderBrushKey ("Brush.Border");
			DockPanel.SetDock(StrBlock1, Dock.Left);
			DockPanel.SetDock(PriceAndRisePercentageBlock, Dock.Left);
			DockPanel left=new DockPanel();
			left.Children.Add(StrBlock1);
			left.Children.Add(PriceAndRisePercentageBlock);

			DockPanel.SetDock(StrBlock2, Dock.Right);
			DockPanel.SetDock(YiJiaBlock, Dock.Right);
			DockPanel right = new DockPanel();
			// Both right-hand blocks dock right; YiJiaBlock is added first, so it takes the outer
			// edge and StrBlock2 sits to its left.
			right.Children.Add(YiJiaBlock);
			right.Children.Add(StrBlock2);

			DockPanel.SetDock(left, Dock.Left);
			DockPanel.SetDock(right, Dock.Right);
			this.MainDock.Children.Add( left);
			this.MainDock.Children.Add( right);


			left.MouseEnter += Docleft_MouseEnter;
			left.MouseLeave += Docleft_MouseLeave;
			left.PreviewMouseLeftButtonDown += Docleft_PreviewMouseLeftButtonDown;
			right.MouseEnter += Docright_MouseEnter;


			china_hongkong_compare_data.instance.receive_data_changed += Instance_receive_data_changed;
			// The shared list would otherwise keep a closed widget alive, so the handler is
			// released on Unloaded and attached again on Loaded.
			Loaded += (sender, e) => {
				china_hongkong_compare_data.instance.receive_data_changed -= Instance_receive_data_changed;
				china_hongkong_compare_data.instance.receive_data_changed += Instance_receive_data_changed;
			};
			Unloaded += (sender, e) => {
				china_hongkong_compare_data.instance.receive_data_changed -= Instance_receive_data_changed;
			};
			Padding = new Thickness(0, 1, 0, 1);
			Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Switches to the quotation page, then casts LinkedSec through the keyboard result
		/// command, then records the click action.
		/// </summary>
		private void Docleft_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if (!LinkedSec.IsBad) {
				KeyboardElfResultCastArgs ar = new KeyboardElfResultCastArgs() { new_security = LinkedSec };
				ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
				ConsoleCommands.keyboard_elf_result_cast.command.Execute(ar, Application.Current.MainWindow);
				WeldalioBratenor.Current.SendActionAnywhere(24981, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.LeftClick, BratenorBurying.Button, new string[] { "个股.AH关联" });
			}
		}

		/// <summary>
		/// Resets only LinkedSec; AhMember keeps the previous pair's values until the next reply
		/// overwrites them.
		/// </summary>
		private void Init() {
			LinkedSec = default(Security);
		}

		/// <summary>
		/// The A/H pair list once it has loaded, else null (a load is started; its arrival raises
		/// receive_data_changed).
		/// </summary>
		private static List<Security> LoadedLinkList() {
			var load = china_hongkong_compare_data.instance.get_stock_list();
			return load.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? load.Result : null;
		}

		/// <summary>
		/// Re-checks the current security when the shared list changes, so a security set before
		/// the list loaded is shown and requested here.
		/// </summary>
		private void Instance_receive_data_changed(object e, stocklist_changed_args args) {
			if (china_hongkong_compare_data.instance.IsLinkedSecurity(security)) {
				Visibility = Visibility.Visible;
				DoRequest();
			}
			else {
				Visibility = Visibility.Collapsed;
			}
		}

		private void Docleft_MouseEnter(object sender, MouseEventArgs e) {
			StrBlock1.TextDecorations = TextDecorations.Underline;
			PriceAndRisePercentageBlock.TextDecorations = TextDecorations.Underline;
			// The popup and its chart are built once, on the first hover, and reused; later hovers
			// only change the chart's security.
			if (trend_popup == null) {
				trend_popup = MakeTrendPopup();
			}
			if (!LinkedSec.IsBad) {
				PopupChart.Security = LinkedSec;
				trend_popup.PlacementTarget = sender as UIElement;
				trend_popup.IsOpen = true;
			}
			// The hover action is recorded even when no linked security has been resolved.
			WeldalioBratenor.Current.SendActionAnywhere(24982, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.MouseHover, BratenorBurying.Button, new string[] { "个股.AH关联_浮窗查看" });

		}

		private void Docleft_MouseLeave(object sender, MouseEventArgs e) {
			StrBlock1.TextDecorations = null;
			PriceAndRisePercentageBlock.TextDecorations =null;
			if (this.trend_popup != null) {
				this.trend_popup.IsOpen = false;
			}
		}


		private void Docright_MouseEnter(object sender, MouseEventArgs e) {
			DockPanel docpannel = sender as DockPanel;
			// The tooltip is rebuilt on every hover so it carries the name and HuanSuanPrice from
			// the latest reply and CalacAH.
			docpannel.ToolTip = string.Format("AH股溢价是指同时具有A股和H股的上市公\r\n司，其两地经汇率换算后的股票价格，A股\r\n市场的股票价格高于H股市场的股票价格的\r\n幅度就是AH股溢价。\r\n{1}H股票换算价格(人民币)：{0}", AhMember.HuanSuanPrice.ToString("F2"),AhMember.SecurityName);
		}

		/// <summary>
		/// Builds a 400 by 270 popup, placed to the left of its target, that holds a chart widget
		/// from the ChartGroup module configured through its interfaces; PopupChart keeps the chart
		/// so that hovers can set its security.
		/// </summary>
		private TopMostPopup MakeTrendPopup() {
			var popup = new TopMostPopup() { Focusable = true, IsActiovePop = false ,Topmost=false};
			var chart = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
			this.PopupChart =chart as ISecuritySettable;
			chart.CastGroup = WidgetGroups.InLayout;
			(chart as IChartFamilySettable).family = chart_family.Us;
			(chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
			(chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
			chart.BorderThickness = new Thickness(2);
			(chart as IChartGroupConfigurable).show_tag = false;
			var pannel = new DockPanel();
			pannel.Children.Add(chart);
			popup.Width = 400;
			popup.Height = 270;
			popup.Placement = PlacementMode.Left;
			popup.StaysOpen = true;
			Border border = new Border();
			border.SetBorderBrushKey("pop_window_border");
			border.BorderThickness = new Thickness(1);
			border.Child = pannel;
			popup.Child = border;
			return popup;
		}

		public override WidgetLayout CreateDefaultLayout() {
			WidgetLayout ret = new WidgetLayout() { Content = MainDock };
			return ret;
		}

		/// <summary>
		/// Nothing happens while the widget is hidden or the pair list has not loaded. Old feeds
		/// are stopped first so that only one chain runs at a time. The exchange rate is requested
		/// before the pair, so ExchangeRate is already stored when HandleReplied first draws.
		/// </summary>
		private void DoRequest() {
			if (!IsVisible) return;
			StopDataFeed();
			List<Security> _linkedlist = LoadedLinkList();
			if (_linkedlist == null)
				return;
			LinkedSec = china_hongkong_compare_data.instance.GetLinkedSecurity(security);
			if (!LinkedSec.IsBad)
			{
				RealtimeRequestArgs request_arg = new RealtimeRequestArgs(new Security[] { Szzs }, SzFields);
				SZRequestor = DataService.Current.Provider.SendRequest(request_arg);
				SZRequestor.DoneUI(SZHandleReplied);
			}
		}

		/// <summary>
		/// Stores the rate, hands the finished requestor to GC_Timer_Instance, and only then
		/// requests both securities. An exception, such as a reply that lacks Szzs, is logged and
		/// ends the chain without a pair request.
		/// </summary>
		private void SZHandleReplied(Requestor req, ReplyData data) {
			try
			{
				RealtimeReplyData rdata = data as RealtimeReplyData;
				var fieldvaler = rdata.data[Szzs];
				AhMember.ExchangeRate = fieldvaler[QuoteField.exchange_rate].ValueAs<double>();
				GC_Timer_Instance.GetInstance().AddNewRequest(req);
				RealtimeRequestArgs request_arg = new RealtimeRequestArgs(new Security[] { security,LinkedSec}, RequestFields );
				HRequestor = DataService.Current.Provider.SendRequest(request_arg);
				HRequestor.DoneUI(HandleReplied);
			}
			catch (Exception es) {
				logger.output(es.ToString(), new object[0]);
			}
		}
		/// <summary>
		/// Copies the linked security's quotes and name and the header's latest price and previous
		/// close into AhMember, redraws, then subscribes so that later changes arrive as pushes.
		/// </summary>
		private void HandleReplied(Requestor req, ReplyData data) {
			RealtimeReplyData rtdata = data as RealtimeReplyData;
			var fieldval = rtdata.data[LinkedSec];
			var fieldvalHeader = rtdata.data[security];

			this.AhMember.linkedPreClose = fieldval[QuoteField.prev_close].ValueAs<double>();
			this.AhMember.Linked_LastestPrice = fieldval[QuoteField.latest].ValueAs<double>();
			this.AhMember.link_rise_percentage = fieldval[QuoteField.rise_percentage].ValueAs<double>();
			this.AhMember.SecurityName = fieldval[QuoteField.security_name].ValueAs<string>();
			this.AhMember.LastestPrice = fieldvalHeader[QuoteField.latest].ValueAs<double>();
			this.AhMember.PreClose= fieldvalHeader[QuoteField.prev_close].ValueAs<double>();
			this.AhMember.LinkedSec = LinkedSec;
			this.AhMember.HeaderSec = security;
			UpdateUI();
			GC_Timer_Instance.GetInstance().AddNewRequest(req);
			DoSubscription();
		}

		/// <summary>
		/// The premium text is written before the NaN check, which replaces it with "--" when
		/// CalacAH returns NaN, as with all-zero prices (0/0). Otherwise a positive premium uses
		/// the rise brush, a negative one the fall brush and zero the highlight brush.
		/// </summary>
		private void UpdateUI() {
			PriceAndRisePercentageBlock.Text = AhMember.CalcPrice();
			PriceAndRisePercentageBlock.SetForegroundKey( AhMember.GetPriceForeground());
			double price = AhMember.CalacAH();
			YiJiaBlock.Text = string.Format("{0}%", price.ToString("F2"));
			if (double.IsNaN(price)) {
				YiJiaBlock.Text = "--";
				YiJiaBlock.SetForegroundKey("Brush.Text");
				return;
			}
			if (price > 0) {
				YiJiaBlock.SetForegroundKey("Brush.Rise");
			}
			else if (price < 0) {
				YiJiaBlock.SetForegroundKey("Brush.Fall");
			}
			else {
				YiJiaBlock.SetForegroundKey("Brush.TextHighlight");
			}
		}
		/// <summary>
		/// The handler runs on the UI thread and updates only the securities found in each push, so
		/// a push for one security leaves the other values in place before redrawing.
		/// </summary>
		private void DoSubscription() {
			var arg = new GenericSubscriptionArgs("HkWidthHs", new Security[] { this.security, LinkedSec,Szzs}, SubscrFields);
			Hsubscriptor = DataService.Current.Provider.SendSubscription(arg) as GenericSubscriptor;
			Hsubscriptor.SetPushHandlerByUiThread((sender, data) => {
				var pushData = data as GenericSubscribePushData;
				var fvHeader = pushData.find_data_by_security(security);
				var fv = pushData.find_data_by_security(LinkedSec);
				var fvSzAv= pushData.find_data_by_security(Szzs);
				if (fvHeader != null) {
					AhMember.LastestPrice = fvHeader[QuoteField.latest].ValueAs<double>();
				}
				if (fv != null) {
					AhMember.Linked_LastestPrice = fv[QuoteField.latest].ValueAs<double>();
					AhMember.link_rise_percentage = fv[QuoteField.rise_percentage].ValueAs<double>();
				}
				if (fvSzAv != null) {
					AhMember.ExchangeRate = fvSzAv[QuoteField.exchange_rate].ValueAs<double>();
				}
				UpdateUI();
			});

		}
		/// <summary>
		/// Re-requests only when the two-character code appears in the security's market string
		/// starting at its second character; codes of other lengths and matches at other positions
		/// are ignored.
		/// </summary>
		public override void MarketChanged(string market) {
			if (market.Length == 2) {
				if (!_security.IsBad && _security.Market.ToString().IndexOf(market) == 1) {
					DoRequest();
				}
			}
		}
		public override void StartDataFeed() {
			// A bad security starts nothing; DoRequest still requires visibility and a loaded pair
			// list.
			if (security.IsBad) 	return;
				DoRequest();
		}

		/// <summary>
		/// Each active requestor and the subscription is cancelled and cleared, so a second call
		/// finds nothing to cancel; the setter and DoRequest rely on this.
		/// </summary>
		public override void StopDataFeed() {
			if (HRequestor != null) {
				HRequestor.Cancel();
				HRequestor = null;
			}
			if (Hsubscriptor != null) {
				Hsubscriptor.Cancel();
				Hsubscriptor = null;
			}
			if (this.SZRequestor != null) {
				SZRequestor.Cancel();
				this.SZRequestor = null;
			}
		}
	}


}
