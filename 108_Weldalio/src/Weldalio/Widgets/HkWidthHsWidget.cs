/*
 * Shows, beside a Hong Kong or Shanghai/Shenzhen A-share security, the price and rise of its
 * paired listing in the other market and the A/H premium between the two. Setting Security finds
 * the pair through UndirectedGraph and starts a chain of calls. DoRequestAsync fetches an exchange
 * rate from the fixed Szzs security, and SZHandleReplied then fetches quotes for both securities.
 * HandleReplied copies those quotes into the shared AHPREMIUM instance and calls
 * DoSubscriptionAsync, whose pushes reach Hsub_Push, which keeps updating that instance. Each
 * update ends in UpdateUI on the UI thread. Hovering the left part opens a trend chart of the
 * pair, and clicking it opens the pair on the quotation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets;

public class HkWidthHsWidget : Widget, ISecuritySettable, IWeekEventFont
{
	private TextBlock StrBlock1;

	private TextBlock PriceAndRisePercentageBlock;

	private TextBlock StrBlock2;

	private TextBlock YiJiaBlock;

	private DockPanel MainDock;

	/// <summary>
	/// One-off quote fields for both securities; HandleReplied reads each of them by indexer.
	/// </summary>
	private List<QuoteField> RequestFields;

	private List<QuoteField> SzFields;

	/// <summary>
	/// Push fields only; pushes never refresh prev close or name, so those keep the values from the
	/// initial reply.
	/// </summary>
	private List<QuoteField> SubscrFields;

	private Security _security;

	private TopMostPopup trend_popup;

	private ISecuritySettable PopupChart;

	/// <summary>
	/// Used only as the source of exchange_rate; it is both requested and subscribed.
	/// </summary>
	private Security Szzs;

	/// <summary>
	/// First counterpart found; null or BadSecurity means there is no pair, and the click, hover
	/// and request paths check for that.
	/// </summary>
	private Security LinkedSec;

	/// <summary>
	/// Single calculation state shared by initial replies and pushes; each overwrites only the
	/// fields it received.
	/// </summary>
	private AHPREMIUM AhMember;

	private int UiThread;

	private List<Security> my_securites;

	/// <summary>
	/// Active subscriptions; StopDataFeed and DoSubscriptionAsync stop and clear them before
	/// anything new is added.
	/// </summary>
	private List<DataPushJob> push_jobs;

	/// <summary>
	/// Reads as true whatever is assigned; the setter discards the value.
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

	public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThread;

	public Security Security
	{
		get
		{
			return _security;
		}
		// The old pushes are stopped and Init clears LinkedSec and the linked list first, so a
		// security with no A/H pair leaves nothing stale behind for the click, hover or push
		// handlers.
		set
		{
			StopDataFeed();
			Init();
			_security = value;
			// A Hong Kong security gets the A-share label and keeps only A-share counterparts, and
			// an A-share security gets the reverse. Any other market collapses the widget and
			// returns without a request.
			if (value.Market.IsOneOfHongkong())
			{
				StrBlock1.Text = "A股: ";
				my_securites = UndirectedGraph.Instance.Query(value).Where((Security it) => it.Market.IsOneOfShanghaiShenzhenStockA()).ToList();
			}
			else if (value.Market.IsOneOfShanghaiShenzhenStockA())
			{
				StrBlock1.Text = "H股: ";
				my_securites = UndirectedGraph.Instance.Query(value).Where((Security it) => it.Market.IsOneOfHongkong()).ToList();
			}
			else
			{
				base.Visibility = Visibility.Collapsed;
				return;
			}
			// With several counterparts only the first is shown.
			if (my_securites?.Count > 0)
			{
				base.Visibility = Visibility.Visible;
				LinkedSec = my_securites.FirstOrDefault();
				DoRequestAsync();
			}
			else
			{
				base.Visibility = Visibility.Collapsed;
			}
		}
	}

	public HkWidthHsWidget(ViewableModule parent_module)
		: base(parent_module)
	{
		StrBlock1 = new TextBlock
		{
			FontSize = 12.0,
			Padding = new Thickness(3.0, 0.0, 0.0, 0.0),
			Text = "H股: ",
			VerticalAlignment = VerticalAlignment.Center
		};
		PriceAndRisePercentageBlock = new TextBlock
		{
			FontSize = 12.0,
			Padding = Weldalio.Sdk.ThickNessHelper.zero,
			Text = "",
			VerticalAlignment = VerticalAlignment.Center
		};
		StrBlock2 = new TextBlock
		{
			FontSize = 12.0,
			Padding = Weldalio.Sdk.ThickNessHelper.zero,
			Text = "溢价(A/H): ",
			HorizontalAlignment = HorizontalAlignment.Right,
			VerticalAlignment = VerticalAlignment.Center
		};
		YiJiaBlock = new TextBlock
		{
			FontSize = 12.0,
			Padding = new Thickness(0.0, 0.0, 4.0, 0.0),
			Text = "",
			VerticalAlignment = VerticalAlignment.Center
		};
		MainDock = new DockPanel
		{
			LastChildFill = true
		};
		RequestFields = new List<QuoteField>
		{
			QuoteFields.security_name,
			QuoteFields.prev_close,
			QuoteFields.latest,
			QuoteFields.rise_percentage
		};
		SzFields = new List<QuoteField>
		{
			QuoteFields.exchange_rate
		};
		SubscrFields = new List<QuoteField>
		{
			QuoteFields.latest,
			QuoteFields.rise_percentage,
			QuoteFields.exchange_rate
		};
		// Until Security is set, the getter returns BadSecurity, so StartDataFeed and
		// MarketChanged do nothing.
		_security = Weldalio.Core.Security.BadSecurity;
		Szzs = Weldalio.Core.Security.FromString((Market)"USHI", "1A0001");
		LinkedSec = Weldalio.Core.Security.BadSecurity;
		AhMember = new AHPREMIUM();
		// Thread id captured here so IsUiThread can tell whether a reply needs marshalling through
		// the Dispatcher.
		UiThread = Thread.CurrentThread.ManagedThreadId;
		push_jobs = new List<DataPushJob>();
		base.Height = Helpers.SetHeight(FontKeys.Smaller, 3);
		base.VerticalAlignment = VerticalAlignment.Center;
		base.Child = (UIElement)(object)CreateDefaultLayout();
		base.WidgetKey = WidgetKeys.HkWidthHs;
		base.BorderThickness = new Thickness(0.0, 0.0, 0.0, 1.0);
		BorderExtension.SetBorderBrushKey(this, BrushKeys.L2);
		DockPanel.SetDock(StrBlock1, Dock.Left);
		DockPanel.SetDock(PriceAndRisePercentageBlock, Dock.Left);
		// PriceAndRisePercentageBlock is the last child, so it fills the space after the label.
		DockPanel docleft = new DockPanel();
		((Panel)docleft).Children.Add((UIElement)(object)StrBlock1);
		((Panel)docleft).Children.Add((UIElement)(object)PriceAndRisePercentageBlock);
		DockPanel.SetDock(StrBlock2, Dock.Right);
		DockPanel.SetDock(YiJiaBlock, Dock.Right);
		// Both children dock right, so the first added (YiJiaBlock) sits at the right edge and
		// StrBlock2 to its left, reading as label then value. In MainDock, docright is the last
		// child and fills the rest because of LastChildFill.
		DockPanel docright = new DockPanel();
		((Panel)docright).Children.Add((UIElement)(object)YiJiaBlock);
		((Panel)docright).Children.Add((UIElement)(object)StrBlock2);
		DockPanel.SetDock(docleft, Dock.Left);
		DockPanel.SetDock(docright, Dock.Right);
		((Panel)MainDock).Children.Add((UIElement)(object)docleft);
		((Panel)MainDock).Children.Add((UIElement)(object)docright);
		((UIElement)docleft).MouseEnter += Docleft_MouseEnter;
		((UIElement)docleft).MouseLeave += Docleft_MouseLeave;
		((UIElement)docleft).PreviewMouseLeftButtonDown += Docleft_PreviewMouseLeftButtonDown;
		((UIElement)docright).MouseEnter += Docright_MouseEnter;
		// Attached here and re-attached on each Loaded after a removal, so the handler is attached
		// once even when Loaded follows this line or fires again after Unloaded.
		china_hongkong_compare_data.instance.receive_data_changed += Instance_receive_data_changed;
		((FrameworkElement)this).Loaded += delegate
		{
			china_hongkong_compare_data.instance.receive_data_changed -= Instance_receive_data_changed;
			china_hongkong_compare_data.instance.receive_data_changed += Instance_receive_data_changed;
		};
		((FrameworkElement)this).Unloaded += delegate
		{
			china_hongkong_compare_data.instance.receive_data_changed -= Instance_receive_data_changed;
		};
		base.Padding = new Thickness(0.0, 1.0, 0.0, 1.0);
		// Stays collapsed until the Security setter finds a pair.
		base.Visibility = Visibility.Collapsed;
	}

	private void Docleft_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// Switches the main window to the quotation page and casts the pair as the new security
		// there.
		if (!Weldalio.Core.Security.IsNullOrBad(LinkedSec))
		{
			KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs
			{
				new_security = LinkedSec
			};
			ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
			((RoutedCommand)ConsoleCommands.keyboard_elf_result_cast.command).Execute(args, Application.Current.MainWindow);
			WeldalioBratenor.Current.SendActionAnywhere(24981, PageNames.QuotationPage, BratenorInputDevice.MouseAndKeyboard, BratenorUserInput.Click, BratenorBurying.Visit, "AH关联");
		}
	}

	private void Init()
	{
		LinkedSec = null;
		my_securites?.Clear();
	}

	private void Instance_receive_data_changed(object e, EventArgs args)
	{
		// If the pair is not known yet, reassigning Security reruns the setter, which queries the
		// graph again. Otherwise only a fresh request is needed.
		if (china_hongkong_compare_data.instance.IsLinkedSecurity(Security))
		{
			if (Weldalio.Core.Security.IsNullOrBad(LinkedSec))
			{
				Security = Security;
				return;
			}
			base.Visibility = Visibility.Visible;
			DoRequestAsync();
		}
		else
		{
			base.Visibility = Visibility.Collapsed;
		}
	}

	private void Docleft_MouseEnter(object sender, MouseEventArgs e)
	{
		StrBlock1.TextDecorations = TextDecorations.Underline;
		PriceAndRisePercentageBlock.TextDecorations = TextDecorations.Underline;
		// Created once; MakeTrendPopup also sets PopupChart, which must exist before the
		// assignment below.
		if (trend_popup == null)
		{
			trend_popup = MakeTrendPopup();
		}
		if (!Weldalio.Core.Security.IsNullOrBad(LinkedSec))
		{
			PopupChart.Security = LinkedSec;
			((Popup)trend_popup).PlacementTarget = sender as DockPanel;
			((Popup)trend_popup).IsOpen = true;
		}
		// Tracking is sent on every enter, even when no pair exists.
		WeldalioBratenor.Current.SendActionAnywhere(24982, PageNames.QuotationPage, BratenorInputDevice.MouseAndKeyboard, BratenorUserInput.Show, BratenorBurying.Visit, "AH关联", "浮窗查看");
	}

	private void Docleft_MouseLeave(object sender, MouseEventArgs e)
	{
		StrBlock1.TextDecorations = null;
		PriceAndRisePercentageBlock.TextDecorations = null;
		if (trend_popup != null)
		{
			((Popup)trend_popup).IsOpen = false;
		}
	}

	private void Docright_MouseEnter(object sender, MouseEventArgs e)
	{
		((FrameworkElement)(sender as DockPanel)).ToolTip = "A/H股溢价是指同时发行A股和H股的\r\n上市公司，经过汇率换算和股份转换，\r\nA股市场的价格高于H股市场价格的幅度\r\n" + AhMember.SecurityName + "H股票换算价格(人民币)：" + AhMember.HuanSuanPrice.ToString("F2");
	}

	private TopMostPopup MakeTrendPopup()
	{
		TopMostPopup popup = new TopMostPopup
		{
			Focusable = true,
			IsActiovePop = false,
			Topmost = false
		};
		Widget child = Helpers.MakeChartNumber01(ChartGroupBarTypes.Qut);
		PopupChart = (object)child as ISecuritySettable;
		child.CastGroup = WidgetGroups.InLayout;
		DockPanel dockpanel = new DockPanel();
		((Panel)dockpanel).Children.Add((UIElement)(object)child);
		popup.Width = 400.0;
		popup.Height = 270.0;
		((Popup)popup).Placement = PlacementMode.Left;
		((Popup)popup).StaysOpen = true;
		Border border = new Border();
		BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
		border.BorderThickness = new Thickness(1.0);
		border.Child = (UIElement)(object)dockpanel;
		((Popup)popup).Child = (UIElement)(object)border;
		return popup;
	}

	public UserControl CreateDefaultLayout()
	{
		UserControl user_control = new UserControl();
		user_control.Content = MainDock;
		user_control.SetDefaultFontConfig();
		return user_control;
	}

	private async Task DoRequestAsync()
	{
		// IsVisible is false while the widget is collapsed or not shown. A later StartDataFeed or
		// receive_data_changed call retries the request.
		if (!((UIElement)this).IsVisible)
		{
			return;
		}
		// Stops pushes from a previous pair before the new request starts.
		StopDataFeed();
		if (my_securites == null)
		{
			return;
		}
		// The exchange rate is fetched first because both the converted price and the premium
		// depend on it.
		if (!Weldalio.Core.Security.IsNullOrBad(LinkedSec))
		{
			IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestRealtimeV2(Szzs, SzFields);
			RealtimeReplyData data = new RealtimeReplyData(datas);
			datas.Reset();
			// The continuation after the await may not run on the captured UI thread, so the reply
			// is handed to the Dispatcher synchronously there.
			if (IsUiThread)
			{
				SZHandleReplied(data);
			}
			else
			{
				((DispatcherObject)this).Dispatcher.Invoke(new Action<RealtimeReplyData>(SZHandleRepliedInvoke), data);
			}
		}
	}

	private void SZHandleRepliedInvoke(RealtimeReplyData replyData)
	{
		SZHandleReplied(replyData);
	}

	private async void SZHandleReplied(RealtimeReplyData Reply)
	{
		try
		{
			// Without a Szzs entry the chain ends here: no pair quotes are requested and no
			// subscription is made.
			if (Reply.data == null || !((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)(object)Reply.data).ContainsKey(Szzs))
			{
				return;
			}
			Dictionary<Field, object> szdata = null;
			if (!((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)(object)Reply.data).TryGetValue(Szzs, out szdata))
			{
				return;
			}
			// A missing rate keeps the previous value. While it is still 0, CalacAH returns NaN
			// and the premium shows "--".
			if (szdata.TryGetValue(QuoteFields.exchange_rate, out var exchange_rate))
			{
				AhMember.ExchangeRate = exchange_rate.ValueAsDouble();
			}
			// The pair request runs only after the rate is stored, so UpdateUI inside
			// HandleReplied already uses it. Exceptions from here, HandleReplied included, reach
			// the catch below instead of escaping this async void method.
			if (!(LinkedSec == null))
			{
				RealtimeReplyDataWithCache data = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new Weldalio.Core.Security[2] { Security, LinkedSec }, RequestFields), RequestFields);
				HandleReplied(data);
			}
		}
		catch (Exception e)
		{
			StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
			{
				WidgetName = "NewHeaderTagWidget",
				Business = "DoRequestAsync"
			}, e);
		}
	}

	private void HandleReplied(RealtimeReplyDataWithCache data)
	{
		// Both securities must be present. After that, every RequestFields entry must exist in
		// both dictionaries, or the indexers throw into the caller's catch.
		if (!((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)(object)data.Data).ContainsKey(LinkedSec) || !((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)(object)data.Data).ContainsKey(Security))
		{
			return;
		}
		Dictionary<Field, object> linkdata = ((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)(object)data.Data)[LinkedSec];
		Dictionary<Field, object> headdata = ((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)(object)data.Data)[Security];
		AhMember.linkedPreClose = linkdata[QuoteFields.prev_close].ValueAsDouble();
		AhMember.Linked_LastestPrice = linkdata[QuoteFields.latest].ValueAsDouble();
		AhMember.link_rise_percentage = linkdata[QuoteFields.rise_percentage].ValueAsDouble();
		AhMember.SecurityName = linkdata[QuoteFields.security_name].ValueAsString();
		AhMember.LastestPrice = headdata[QuoteFields.latest].ValueAsDouble();
		AhMember.PreClose = headdata[QuoteFields.prev_close].ValueAsDouble();
		AhMember.LinkedSec = LinkedSec;
		AhMember.HeaderSec = Security;
		UpdateUI();
		// Subscribing only after a full initial reply means pushes adjust values that are already
		// set.
		DoSubscriptionAsync();
	}

	private void UpdateUI()
	{
		PriceAndRisePercentageBlock.Text = AhMember.CalcPrice();
		PriceAndRisePercentageBlock.SetForegroundKey(AhMember.GetPriceForeground());
		// CalacAH also refreshes HuanSuanPrice, which the Docright tooltip reads.
		double d = AhMember.CalacAH();
		// NaN replaces the formatted text with "--". Otherwise the sign picks the colour: 25.00%
		// gets the rise brush, -3.10% the fall brush and 0.00% the unchanged brush.
		YiJiaBlock.Text = $"{d:F2}%";
		if (double.IsNaN(d))
		{
			YiJiaBlock.Text = "--";
			YiJiaBlock.SetForegroundKey(BrushKeys.C2);
		}
		else if (d > 0.0)
		{
			YiJiaBlock.SetForegroundKey(BrushKeys.DataRise);
		}
		else if (d < 0.0)
		{
			YiJiaBlock.SetForegroundKey(BrushKeys.DataFall);
		}
		else
		{
			YiJiaBlock.SetForegroundKey(BrushKeys.DataUnchanged);
		}
	}

	private void DoSubscriptionAsync()
	{
		List<DataPushJob> list = push_jobs;
		if (list != null)
		{
			list.Stop();
		}
		push_jobs?.Clear();
		// A hidden widget keeps no subscription.
		if (base.IsVisible)
		{
			// One subscription covers the pair and Szzs, so rate pushes reach the same handler.
			IEnumerable<DataPushJob> jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Weldalio.Core.Security> { Security, LinkedSec, Szzs }, SubscrFields);
			foreach (DataPushJob job in jobs)
			{
				job.Pushed += Hsub_Push;
			}
			push_jobs.AddRange(jobs);
		}
	}

	private void Hsub_Push(DataPushJob push_job, DataResponse rsp_v2)
	{
		GenericSubscribePushData replydata;
		Dictionary<Weldalio.Core.Security, List<QuoteField>> changed = ((DataResponse)((object)rsp_v2 as DataResponseV2)).AsPushChanged();
		// Pushes for other securities are ignored. Dispatcher.Invoke blocks the push thread until
		// the UI update finishes.
		if (changed.ContainsKey(Security) || changed.ContainsKey(LinkedSec) || changed.ContainsKey(Szzs))
		{
			replydata = new GenericSubscribePushData((IDataResponse)(object)(rsp_v2 as DataResponseV2), SubscrFields);
			((DispatcherObject)this).Dispatcher.Invoke(new Action(delegate
			{
				Dictionary<Field, object> head_data = replydata.find_data_by_security(Security);
				Dictionary<Field, object> linked_data = replydata.find_data_by_security(LinkedSec);
				Dictionary<Field, object> sz_data = replydata.find_data_by_security(Szzs);
				if (head_data != null && head_data.ContainsKey(QuoteFields.latest))
				{
					AhMember.LastestPrice = head_data[QuoteFields.latest].ValueAsDouble();
				}
				// Linked price and rise are updated only together, so the price text and its rise
				// come from the same push.
				if (linked_data != null && linked_data.ContainsKey(QuoteFields.latest) && linked_data.ContainsKey(QuoteFields.rise_percentage))
				{
					AhMember.Linked_LastestPrice = linked_data[QuoteFields.latest].ValueAsDouble();
					AhMember.link_rise_percentage = linked_data[QuoteFields.rise_percentage].ValueAsDouble();
				}
				if (sz_data != null && sz_data.ContainsKey(QuoteFields.exchange_rate))
				{
					AhMember.ExchangeRate = sz_data[QuoteFields.exchange_rate].ValueAsDouble();
				}
				UpdateUI();
			}));
		}
	}

	public override void MarketChanged(string market)
	{
		// For a security whose market string is "USHI", the argument "SH" is found at index 1 and
		// refreshes the data, while "HI" is found at index 2 and is ignored.
		if (market.Length == 2 && !Weldalio.Core.Security.IsNullOrBad(_security) && ((object)_security.Market).ToString().IndexOf(market) == 1)
		{
			DoRequestAsync();
		}
	}

	public override void StartDataFeed()
	{
		if (!Weldalio.Core.Security.IsNullOrBad(Security))
		{
			DoRequestAsync();
		}
	}

	public override void StopDataFeed()
	{
		List<DataPushJob> list = push_jobs;
		if (list != null)
		{
			list.Stop();
		}
		push_jobs?.Clear();
	}

	public void FontSizeChangedEvent(Type managerType, EventArgs e)
	{
		// Same height calculation as in the constructor, re-run after a font size change.
		base.Height = Helpers.SetHeight(FontKeys.Smaller, 3);
	}
}
/// <summary>
/// Holds both sides' quotes and the exchange rate. HeaderSec is the displayed security and
/// LinkedSec its pair; the calculations below read these fields.
/// </summary>
public class AHPREMIUM
{
	public double PreClose;

	public double linkedPreClose;

	public double Linked_LastestPrice;

	public double LastestPrice;

	public double link_rise_percentage;

	public double HuanSuanPrice;

	/// <summary>
	/// CalacAH multiplies this by 0.01, so it is taken as the rate per 100 units.
	/// </summary>
	public double ExchangeRate;

	public Security LinkedSec;

	public Security HeaderSec;

	public string SecurityName = string.Empty;

	/// <summary>
	/// Latest prices that are NaN or 0 fall back to prev close. The result is always the A price
	/// relative to the converted H price, in percent. With an H price of 10, a rate of 92 and an A
	/// price of 11.5: HuanSuanPrice = 9.2, (11.5 - 9.2) / 9.2 = 0.25, and the result is 25. A zero
	/// rate or price gives Infinity or NaN, which is returned as NaN.
	/// </summary>
	public double CalacAH()
	{
		double result = 0.0;
		double linked_price = Linked_LastestPrice;
		double price = LastestPrice;
		if (double.IsNaN(linked_price) || linked_price == 0.0)
		{
			linked_price = linkedPreClose;
		}
		if (double.IsNaN(price) || price == 0.0)
		{
			price = PreClose;
		}
		// If the header is the A share, the linked H price is converted; otherwise the header is
		// the H side and its own price is converted.
		if (HeaderSec.Market.IsOneOfShanghaiShenzhenStockA())
		{
			HuanSuanPrice = linked_price * ExchangeRate * 0.01;
			result = (price - HuanSuanPrice) / (linked_price * ExchangeRate * 0.01);
		}
		else
		{
			HuanSuanPrice = price * ExchangeRate * 0.01;
			result = (linked_price - HuanSuanPrice) / (price * ExchangeRate * 0.01);
		}
		result *= 100.0;
		if (!double.IsNaN(result) && !double.IsInfinity(result))
		{
			return result;
		}
		return double.NaN;
	}

	public string CalcPrice()
	{
		// Decimal places come from the linked security, so a value of 3 formats 12.3456 as 12.346.
		uint codeDecimal = collection_profile.GetCodeDecimal(LinkedSec);
		string format = "F" + codeDecimal;
		string price_text = string.Empty;
		string rise_text = string.Empty;
		price_text = Linked_LastestPrice.ToString(format);
		// Only positive rises get a "+", so the text reads like "8.50 (+1.25%)".
		rise_text = ((!(link_rise_percentage > 0.0)) ? link_rise_percentage.ToString("F2") : $"+{link_rise_percentage:F2}");
		// Without a latest price, prev close is shown with a 0.00 rise.
		if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0.0)
		{
			price_text = linkedPreClose.ToString(format);
			rise_text = (0.0).ToString("F2");
		}
		return $"{price_text} ({rise_text}%)";
	}

	public string GetPriceForeground()
	{
		// The colour compares the latest price with prev close; a missing latest price counts as
		// unchanged.
		if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0.0)
		{
			return BrushKeys.DataUnchanged;
		}
		if (Linked_LastestPrice > linkedPreClose)
		{
			return BrushKeys.DataRise;
		}
		if (Linked_LastestPrice == linkedPreClose)
		{
			return BrushKeys.DataUnchanged;
		}
		return BrushKeys.DataFall;
	}
}
