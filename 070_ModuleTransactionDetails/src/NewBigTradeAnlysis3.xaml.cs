/*
 * Builds, entirely in code, a WPF panel that fetches one security's trades for a chosen date and
 * shows large trades in a grid, net totals by amount band, and a 21-row bar chart keyed to percent
 * change from the previous close. The constructor creates the controls, wires every handler and
 * sets up four System.Timers timers. The compute button is the main path: it checks the market,
 * reads the amount limits, fetches the previous close to derive limit prices, then sends a
 * transaction-detail request answered by OnHandleReply. Slider moves, resets and limit edits
 * redraw through reset_state, out_put_data and out_put_trade_map.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using Weldalio.Sdk;
using System.Diagnostics;
using Weldalio.Sdk.ModuleModel;
using System.Timers;
using Image = System.Windows.Controls.Image;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Label = System.Windows.Controls.Label;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Rectangle = System.Windows.Shapes.Rectangle;
using Timer = System.Timers.Timer;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading;
using System.Linq.Expressions;
using Weldalio.Sdk.Quotes;
using Media = System.Windows.Media;
using System.Reflection;
using Module.TransactionDetails.Tools;
using Weldalio.Sdk.Misc;

using Weldalio.Core;
using Weldalio.DataModel.Business;
using Theme = Weldalio.UI.Theme;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;
namespace Module.TransactionDetails
{
	public partial class NewBigTradeAnlysis3 : UserControl, IWeakEventListener
	{
		/// <summary>
		/// Every field is created before any layout or handler code runs, so the lambdas wired
		/// further down can rely on these objects existing; the visual tree comes from a DockPanel
		/// assigned to this.Content below.
		/// </summary>
		public NewBigTradeAnlysis3()
		{
			picker = new DatePicker();
			label_date = new TextBlock();
			// The slider's 09:30 and 15:00 bounds match the range that the reset button, the
			// filter toggle and the compute handler later restore.
			slider = new Weldalio.Sdk.Controls.DoubleSlider("09:30", "15:00");
			_is_to_end_when_push = true;
			// These two times are only starting values; each compute replaces them with 09:25 and
			// 15:00 on the picked date before the detail request is built.
			end_time = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 15, 0, 0);
			start_time = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 14, 57, 0);
			list_labei = new List<System.Windows.Controls.DockPanel>();
			lb_right_image = new Button();
			panel_bottom_button = new DockPanel();
			border_top = new Border();
			br_total = new Border();
			br_expand = new Border();
			tb_state = new TextBlock() { Text = "", Height = 70, Margin = new Thickness(5, 5, 0, 0) };
			total_anlysis = new DockPanel();
			tb_buy = new TextBlock();
			tb_sell = new TextBlock();
			tb_jmr = new TextBlock();
			tb_0_10 = new TextBlock();
			tb_10_30 = new TextBlock();
			tb_30_100 = new TextBlock();
			tb_100 = new TextBlock();
			btn_makert = new Weldalio.Sdk.Controls.NomalBtn("") { Content = "全市场大单监控", Margin = new Thickness(4, 0, 0, 0) };
			_l2fields = new List<Weldalio.Core.Field>() { QuoteField.ZDMRJE, QuoteField.ZDMCJE, QuoteField.BDMRJE, QuoteField.BDMCJE };
			tb = new TextBlock();
			list_req = new List<Requestor>();
			// -1 marks the limit prices and previous close as not yet known; compute puts the
			// limit prices back to -1 before each new request, and they are filled only once a
			// previous close arrives.
			_uplimit_price = -1;
			_lowerlimit_price = -1;
			_prev_close_price = -1;
			m_timer = new Timer();
			m_timer_fresh = new Timer();
			m_timer_time_out = new Timer();
			m_timer_queset_ad = new Timer();
			// last_datetime and last_limit_end seed the repeat-click comparison in the compute
			// handler, so a first click never matches a stored request.
			last_datetime = DateTime.Today;
			last_limit_end = 30;
			list_all_code = new List<Security>();

			tb_security = new TextBox();
			data_grid = new DataGrid() { IsReadOnly = true, CanUserSortColumns = true, MinWidth = 500 };
			list_data = new ObservableCollection<BigTradeTableClass>();

			m_tip_text_block = new TextBlock() { Padding = new Thickness(5, 2, 5, 2) };
			m_tip_timer = new DispatcherTimer();

			Function = "WeldalioSuperTrade";
			about = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.About");
			menu_button = new Button() { BorderThickness = new Thickness(0), Background = Brushes.Transparent, Content = "备注▼", Width = 142, FontSize = 14 };
			dic_index_to_price_volume = new SortedList<double, data_struct>();
			newest_datetime = -1;
			// 21 slots, one for each row of the distribution chart built in the loop further down.
			list_every_trade = new every_trade_struct[21];
			// Fields sent with every transaction_detail request: trade time, price, volume class
			// and trade volume.
			request_fileds = new List<Field> { QuoteField.trade_time, QuoteField.latest, QuoteField.volclass, QuoteField.transaction_volume };
			list_all_trade_data = new List<per_trade_data_struct>();
			list_show_data = new List<per_trade_data_struct>();
			// Defaults 30 and 99999 match the initial text of tb1 and tb2.
			limit_start = 30;
			limit_end = 99999;
			dic_time_to_money = new List<struct_time_to_value>();
			main_textbox = new TextBox();
			// Only security_name is requested with this list; the replies feed InitAddDialogData.
			list_fields = new Field[]{
				QuoteField.security_name,

		};
			security_name = string.Empty;
			no_resule_label = new Label() { Content = "没有匹配到合适的股票" };
			tip_lab = new Label() { Content = "输入代码/名称/拼音" };
			pop_up = new TopMostPopup() { Focusable = true, IsActiovePop = false, Topmost = false };
			option_listbox = new ListBox() { MaxHeight = 210, BorderThickness = new Thickness(1) };
			tb_title = new TextBlock();
			tb_btn = new TextBlock { Text = "▼", Width = 17 };
			str_date = "";
			// cb_money is the threshold, in units of ten thousand, that the market-wide callback
			// applies to each trade amount.
			cb_money = 30;
			var content = new DockPanel();
			this.Content = content;

			var pannel_middle = new DockPanel() { Margin = new Thickness(0, 0, 6, 8) };
			var pannel_input = new DockPanel() { Margin = new Thickness(0, 0, 0, 2) };
			var pannel_line = new DockPanel() { Height = 40, Margin = new Thickness(4, 0, 33, 10) };
			var pannel_text = new DockPanel();
			DockPanel.SetDock(pannel_middle, Dock.Top);
			DockPanel.SetDock(pannel_input, Dock.Bottom);
			DockPanel.SetDock(pannel_text, Dock.Bottom);
			DockPanel.SetDock(panel_bottom_button, Dock.Bottom);


			border_top.Margin = new Thickness(10, 5, 10, 2);
			DockPanel.SetDock(border_top, Dock.Top);
			border_top.BorderBrush = QuickBrushes.ModuleBorder;
			border_top.BorderThickness = new Thickness(0);
			// Registers this control, which implements IWeakEventListener, for theme change
			// notifications.
			ThemeColorEventMananger.AddListener(Theme.current, this);// 增加主题事件监听-


			var pannel_title = new DockPanel() { Margin = new Thickness(6, 4, 6, 4) };
			border_top.Child = pannel_title;
			pannel_title.Children.Add(pannel_middle);
			pannel_title.Children.Add(pannel_input);

			// pannel_line is added before border_top; in a DockPanel the earlier child docks
			// first, so the button strip takes the bottom edge before the top border and the
			// remaining area are laid out.
			content.Children.Add(pannel_line);//以线型排布

			content.Children.Add(border_top);//最优级别的控制面板板块
			// Handles market-wide large-trade data: each outer entry holds rows of four strings
			// (timestamp, change type, price, amount). Rows of any other length are skipped, and
			// any conversion failure is swallowed by the catch, which also abandons the entries
			// not yet processed.
			market_cash_reply += (list_Data, is_usha) =>//超级资金 的响应
			{
				try
				{
					foreach (var temp in list_Data)
					{
						List<BigTradeTableClass> list_Value = new List<BigTradeTableClass>();
						foreach (var temp1 in temp.Value)
						{
							if (temp1.Count == 4)
							{
								// The timestamp string is read as Int64 seconds and converted with
								// the same -28800 argument used by the filter toggle below.
								var date = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(temp1[0u]), -28800, false);
								string change_type = temp1[1u];
								string price = temp1[2u];
								var val = Convert.ToDouble(temp1[3u]);
								var p = Convert.ToDouble(price);
								// Amount divided by price gives the share count shown in the last
								// column, to two decimals.
								var v = val / p;

								// With cb_money at 30 the cut is 300000; for example an amount of
								// 450000 at price 15 passes and becomes "45万元" with count
								// 30000.00, while 250000 is dropped.
								if (val < (cb_money * 10000))
									continue;
								// Only change types "1", "2", "-1" and "-2" produce a row; any
								// other code is ignored without error.
								if (change_type == "1")
								{
									list_Value.Add(new BigTradeTableClass(date.ToString("HH:mm:ss"), "主动买入", (val / 10000).ToString("F0") + "万元", v.ToString("F2"), null));
								}
								else if (change_type == "2")
								{
									list_Value.Add(new BigTradeTableClass(date.ToString("HH:mm:ss"), "被动买入", (val / 10000).ToString("F0") + "万元", v.ToString("F2"), null));
								}
								else if (change_type == "-1")
								{
									list_Value.Add(new BigTradeTableClass(date.ToString("HH:mm:ss"), "主动卖出", (val / 10000).ToString("F0") + "万元", v.ToString("F2"), null));
								}
								else if (change_type == "-2")
								{
									list_Value.Add(new BigTradeTableClass(date.ToString("HH:mm:ss"), "被动卖出", (val / 10000).ToString("F0") + "万元", v.ToString("F2"), null));
								}
							}
						}
						// One synchronous Invoke at Send priority per outer entry appends that
						// entry's rows on the UI thread, since list_data is bound to the grid and
						// must change on the dispatcher thread.
						this.Dispatcher.Invoke(new System.Action(() =>
						{

							foreach (var v1 in list_Value)
							{
								list_data.Add(v1);
							}
						}
						), System.Windows.Threading.DispatcherPriority.Send);
					}
				}
				catch (Exception)
				{

				}
			};

			// A one-cell grid hosts pannel_text and, for super users, the hidden chart widget;
			// both occupy the same cell.
			var gridttl = new Grid();
			RowDefinition row = new RowDefinition();
			gridttl.RowDefinitions.Add(row);
			ColumnDefinition col = new ColumnDefinition();
			gridttl.ColumnDefinitions.Add(col);

			gridttl.Children.Add(pannel_text);



			pannel_line.Children.Add(panel_bottom_button);
			DockPanel.SetDock(pannel_line, Dock.Bottom);//设置为靠下
			DockPanel.SetDock(panel_bottom_button, Dock.Top);





			#region 加显示工具条
			slider.Margin = new Thickness(10, 0, 10, 0);

			// Moving either thumb switches on time filtering, enables the restore button and
			// redraws both the grid and the distribution chart from the stored trades, without
			// sending a new request.
			slider.LeftValueChanged += () =>
			{
				_is_filter_time = true;

				slider.is_filter = true;
				btn_reset_push.IsEnabled = true;

				out_put_data(false);
				out_put_trade_map();
			};

			slider.RightValueChanged += () =>
			{
				_is_filter_time = true;

				slider.is_filter = true;
				btn_reset_push.IsEnabled = true;
				out_put_data(false);
				out_put_trade_map();
			};
			panel_slider = new DockPanel { Height = 36, Margin = new Thickness(1, 0, 10, 0) };
			slider.VerticalAlignment = VerticalAlignment.Bottom;

			btn_reset_push = new Button
			{
				Content = " 恢复实时 ",
				IsEnabled = false,
				Height = 25,
				VerticalAlignment = VerticalAlignment.Center,
			};
			// Restore-to-live clears filter state through reset_state, then redraws both views.
			btn_reset_push.Click += (sender, e) =>
			{
				reset_state();

				out_put_data(false);
				out_put_trade_map();
			};

			panel_slider.Children.Add(btn_reset_push);
			panel_slider.Children.Add(slider);


			DockPanel.SetDock(slider, Dock.Left);
			DockPanel.SetDock(btn_reset_push, Dock.Right);
			// Fixed-width column holding the distribution chart, placed inside a scroll viewer so
			// its 21 rows can scroll vertically.
			var pannel_left = new StackPanel { Width = 198, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(3, 0, 3, 0) };


			// A 1-pixel vertical rule separating the three overall totals from the four band
			// totals.
			Rectangle rec = new Rectangle() { Width = 1, Height = 70, Fill = QuickBrushes.BorderGridLine };
			StackPanel wrap = new StackPanel()
			{
				Orientation = Orientation.Vertical,
				Margin = new Thickness(2, 4, 0, 0)

			};

			// Three fixed-width rows for total active buy, total active sell and net large-trade
			// buy; LastChildFill is false so the value text stays docked to the right edge.
			DockPanel pannel_up = new DockPanel() { Width = 200, Margin = new Thickness(4, 0, 10, 0), LastChildFill = false };    //up pannel
			TextBlock jmr = new TextBlock { Text = "总主动买入：" };
			pannel_up.Children.Add(jmr);
			DockPanel.SetDock(jmr, Dock.Left);
			pannel_up.Children.Add(tb_buy);
			DockPanel.SetDock(tb_buy, Dock.Right);

			DockPanel pannel_down = new DockPanel() { Width = 200, Margin = new Thickness(4, 0, 10, 0), LastChildFill = false };    //down pannel
			TextBlock sum = new TextBlock { Text = "总主动卖出：" };
			pannel_down.Children.Add(sum);
			DockPanel.SetDock(sum, Dock.Left);
			pannel_down.Children.Add(tb_sell);
			DockPanel.SetDock(tb_sell, Dock.Right);


			DockPanel pannel_2 = new DockPanel() { Width = 200, Margin = new Thickness(4, 0, 10, 0), LastChildFill = false };
			TextBlock jlr = new TextBlock { Text = "大单净买入：" };
			pannel_2.Children.Add(jlr);
			DockPanel.SetDock(jlr, Dock.Left);
			pannel_2.Children.Add(tb_jmr);
			DockPanel.SetDock(tb_jmr, Dock.Right);


			wrap.Children.Add(pannel_up);
			wrap.Children.Add(pannel_down);

			wrap.Children.Add(pannel_2);


			total_anlysis.Children.Add(wrap);
			total_anlysis.Children.Add(rec);


			StackPanel pannel_right = new StackPanel()
			{
				Orientation = Orientation.Vertical,
				Margin = new Thickness(2, 4, 0, 0)
			};

			StackPanel wrap_left = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };


			StackPanel wrap_right = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };



			pannel_right.Children.Add(wrap_left);
			pannel_right.Children.Add(wrap_right);

			// Four band rows (0-10, 10-30, 30-100 and above 100, in ten-thousands), two per
			// horizontal row, whose value texts are filled elsewhere.
			DockPanel pannel__1 = new DockPanel() { Width = 175, Margin = new Thickness(4, 0, 0, 0), LastChildFill = false };
			TextBlock xzb = new TextBlock { Text = "0-10万净买入" };
			pannel__1.Children.Add(xzb);
			DockPanel.SetDock(xzb, Dock.Left);
			pannel__1.Children.Add(tb_0_10);
			DockPanel.SetDock(tb_0_10, Dock.Right);

			DockPanel pannel__2 = new DockPanel() { Width = 175, Margin = new Thickness(8, 0, 0, 0), LastChildFill = false };
			TextBlock dbr = new TextBlock { Text = "10-30万净买入" };
			pannel__2.Children.Add(dbr);
			DockPanel.SetDock(dbr, Dock.Left);
			pannel__2.Children.Add(tb_10_30);
			DockPanel.SetDock(tb_10_30, Dock.Right);


			DockPanel pannel__3 = new DockPanel() { Width = 175, Margin = new Thickness(4, 0, 0, 0), LastChildFill = false };
			TextBlock hsr = new TextBlock { Text = "30-100万净买入" };
			pannel__3.Children.Add(hsr);
			DockPanel.SetDock(hsr, Dock.Left);
			pannel__3.Children.Add(tb_30_100);
			DockPanel.SetDock(tb_30_100, Dock.Right);

			DockPanel pannel__4 = new DockPanel() { Width = 175, Margin = new Thickness(8, 0, 0, 0), LastChildFill = false };
			TextBlock xiaob = new TextBlock { Text = "100万以上净买入" };
			pannel__4.Children.Add(xiaob);
			DockPanel.SetDock(xiaob, Dock.Left);
			pannel__4.Children.Add(tb_100);
			DockPanel.SetDock(tb_100, Dock.Right);



			wrap_left.Children.Add(pannel__1);
			wrap_left.Children.Add(pannel__2);
			wrap_right.Children.Add(pannel__3);
			wrap_right.Children.Add(pannel__4);


			total_anlysis.Children.Add(pannel_right);

			shared_button = CreateSharedButton();
			shared_button.Width = 50;
			shared_button.Height = 21;
			shared_button.HorizontalAlignment = HorizontalAlignment.Right;

			pannel_right.Children.Add(shared_button);

			total_anlysis.LastChildFill = false;


			// The initial arrow is Left; the Loaded handler picks the arrow again from the saved
			// layout setting each time the control loads.
			var svCountField = InitRightImage(ImageType.Left);
			lb_right_image.Content = svCountField;
			lb_right_image.Height = 60;
			lb_right_image.Width = 12;
			lb_right_image.ToolTip = "隐藏分布图";
			lb_right_image.Click += right_image_click;

			// The horizontal bar is hidden so the 198-pixel chart column never scrolls sideways.
			var sc2 = new ScrollViewer
			{
				Content = pannel_left,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden
			};
			br_total.Child = total_anlysis;
			br_expand.Child = sc2;
			// Docking order matters here: slider on top, collapse button and expandable chart on
			// the right, totals at the bottom; data_grid is added last so it receives whatever
			// space remains.
			pannel_text.Children.Add(panel_slider);
			pannel_text.Children.Add(lb_right_image);//能展开收缩的部分
			pannel_text.Children.Add(br_expand);//能展开收缩的部分
			pannel_text.Children.Add(br_total);//前面的总计
			pannel_text.Children.Add(data_grid);

			data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			data_grid.BorderThickness = new Thickness(1);
			data_grid.BorderBrush = QuickBrushes.ModuleBorder;
			br_total.BorderThickness = new Thickness(1);
			br_total.BorderBrush = QuickBrushes.ModuleBorder;
			br_expand.BorderThickness = new Thickness(1);
			br_expand.BorderBrush = QuickBrushes.ModuleBorder;

			DockPanel.SetDock(br_total, Dock.Bottom);


			DockPanel.SetDock(data_grid, Dock.Left);

			DockPanel.SetDock(panel_slider, Dock.Top);




			DockPanel.SetDock(lb_right_image, Dock.Right);
			DockPanel.SetDock(br_expand, Dock.Right);


			// InitGrid runs after data_grid is in the tree and its border is set.
			InitGrid();



			#endregion

			#region 页面下端的 例子
			run = new Run();
			hyper_link = new Hyperlink(run);
			run.Text = " ";
			run.SetResourceReference(Control.FontSizeProperty, "FontSize.Normal");
			run.Foreground = QuickBrushes.LabelForeground;
			hyper_link.Foreground = QuickBrushes.LabelForeground;
			// Opens the link's URI through the shell; any failure, such as no handler for the
			// scheme, is swallowed.
			hyper_link.RequestNavigate += (sender, e) =>
			{
				try
				{
					Process.Start(e.Uri.AbsoluteUri);
				}
				catch (Exception)
				{

				}
			};
			var tb_sub = new TextBlock();
			tb_sub.Inlines.Add(hyper_link);

			panel_bottom_button.Children.Add(tb_sub);


			tb_sub.HorizontalAlignment = HorizontalAlignment.Center;
			tb_sub.Height = 18;

			// Only super users get an embedded chart widget; it starts collapsed, fixed to a
			// daily-minute chart of one hard-coded security with tags off.
			if (RuntimeMonitor.Current.IsSuperUsers())
			{
				m_chart = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
				gridttl.Children.Add(m_chart);
				DockPanel.SetDock(m_chart, Dock.Top);
				m_chart.BorderThickness = new Thickness(0);

				(m_chart as IChartGroupConfigurable).show_tag = false;
				(m_chart as IChartFamilySettable).family = Weldalio.Sdk.chart_family.DailyMinute;
				(m_chart as ISecuritySettable).Security = new Security(Market.Parse("USHA"), new Code("600000"));
				m_chart.Visibility = Visibility.Collapsed;
			}
			//-------------- 成交明细分布的图
			var tb_distru = new TextBlock
			{
				Text = "成交分布图",
				HorizontalAlignment = HorizontalAlignment.Center,
			};
			tb_distru.SetResourceReference(Control.ForegroundProperty, "Brush.Text");
			pannel_left.Children.Add(tb_distru);

			var right_up_desctip = new DockPanel() { };


			rec_rise = new Rectangle { Width = 10, Height = 10, Fill = QuickBrushes.DataRise, HorizontalAlignment = HorizontalAlignment.Left, Tag = "主买" };
			rec_fall = new Rectangle { Width = 10, Height = 10, Fill = QuickBrushes.DataFall, HorizontalAlignment = HorizontalAlignment.Left, Tag = "主卖" };
			TextBlock tblock = new TextBlock { Text = "主买 ", FontSize = Theme.SmallestFontSize, Margin = new Thickness(5, 0, 0, 0) };
			right_up_desctip.Children.Add(tblock);
			tblock.SetResourceReference(Control.ForegroundProperty, "Brush.Text");
			right_up_desctip.Children.Add(rec_rise);
			tblock = new TextBlock { Text = "主卖 ", FontSize = Theme.SmallestFontSize, Margin = new Thickness(10, 0, 0, 0) };
			right_up_desctip.Children.Add(tblock);
			tblock.SetResourceReference(Control.ForegroundProperty, "Brush.Text");
			right_up_desctip.Children.Add(rec_fall);
			var tblock1 = new TextBlock { Text = "成交金额", FontSize = Theme.SmallestFontSize, Margin = new Thickness(0, 0, 0, 5) };
			tblock1.SetResourceReference(Control.ForegroundProperty, "Brush.Text");
			right_up_desctip.Children.Add(tblock1);
			right_up_desctip.LastChildFill = false;
			DockPanel.SetDock(tblock1, Dock.Right);

			pannel_left.Children.Add(right_up_desctip);

			// Builds the 21 chart rows from i = 20 down to 0, so list_labei[0] is the top row (">
			// +9%") and list_labei[20] the bottom one.
			for (int i = 20; i >= 0; i--)
			{
				DockPanel pannel = new DockPanel();
				var bi = new Label() { Width = 70, FontSize = Theme.SmallestFontSize, HorizontalContentAlignment = HorizontalAlignment.Left };
				pannel.Children.Add(bi);
				bi.Foreground = QuickBrushes.DataRise;
				// Rows 11 to 20 are the rise side and keep the rise brush; every lower index falls
				// into the else branch below.
				if (i == 20)
					bi.Content = "> +9%";
				else if (i == 19)
					bi.Content = "+8%~+9%";
				else if (i == 18)
					bi.Content = "+7%~+8%";
				else if (i == 17)
					bi.Content = "+6%~+7%";
				else if (i == 16)
					bi.Content = "+5%~+6%";
				else if (i == 15)
					bi.Content = "+4%~+5%";
				else if (i == 14)
					bi.Content = "+3%~+4%";
				else if (i == 13)
					bi.Content = "+2%~+3%";
				else if (i == 12)
					bi.Content = "+1%~+2%";
				else if (i == 11)
					bi.Content = "+0%~+1%";
				else
				{
					// Indexes 1 to 10 get a falling range label; index 0 matches no case, so its
					// label stays empty but still takes the fall brush.
					if (i == 10)
					{
						bi.Content = "-1%~+0%";
					}
					else if (i == 9)
					{
						bi.Content = "-2%~-1%";
					}
					else if (i == 8)
					{
						bi.Content = "-3%~-2%";
					}
					else if (i == 7)
					{
						bi.Content = "-4%~-3%";
					}
					else if (i == 6)
					{
						bi.Content = "-5%~-4%";
					}
					else if (i == 5)
					{
						bi.Content = "-6%~-5%";
					}
					else if (i == 4)
					{
						bi.Content = "-7%~-6%";
					}
					else if (i == 3)
					{
						bi.Content = "-8%~-7%";
					}
					else if (i == 2)
					{
						bi.Content = "-9%~-8%";
					}
					else if (i == 1)
					{
						bi.Content = "< -9%";
					}
					bi.Foreground = QuickBrushes.DataFall;
				}
				// Each bar border holds a rise rectangle and a fall rectangle that both start at
				// width 0, so an empty chart shows only the outlined track.
				var xgb = new Border { Height = 15, BorderThickness = new Thickness(1), BorderBrush = Brushes.LightYellow }; //用于边框
				var pannel_bar = new DockPanel();
				xgb.Child = pannel_bar;


				var bar_rise = new Rectangle { Width = 0, Height = 15, Fill = QuickBrushes.DataRise, HorizontalAlignment = HorizontalAlignment.Left, Tag = "主买" };
				var bar_fall = new Rectangle { Width = 0, Height = 15, Fill = QuickBrushes.DataFall, HorizontalAlignment = HorizontalAlignment.Left, Tag = "主卖" };
				pannel_bar.Children.Add(bar_rise);
				pannel_bar.Children.Add(bar_fall);

				pannel.Children.Add(xgb);
				// A zero-width border added after the bar; it shows nothing until some other code
				// gives it a width.
				var li = new Border()
				{
					Width = 0,
					Height = 15,
					BorderThickness = new Thickness(0),
					BorderBrush = QuickBrushes.ModuleBorder,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Left
				};
				pannel.Children.Add(li);


				pannel_left.Children.Add(pannel);


				// Right-docked text for the row's amount; LastChildFill false keeps it pinned
				// right instead of stretching.
				var label = new TextBlock() { Text = "", Width = 60, FontSize = Theme.SmallestFontSize, TextAlignment = System.Windows.TextAlignment.Right, Margin = new Thickness(0, 0, 1, 0) };
				pannel.Children.Add(label);
				pannel.LastChildFill = false;
				DockPanel.SetDock(label, Dock.Right);

				pannel.Width = 200;
				// The panel is stored so other code can reach its label, bars and text by row
				// index.
				list_labei.Add(pannel);
			}


			lb = new Label();
			panel_bottom_button.Children.Add(lb);

			pannel_input.Children.Add(gridttl);

			lb.VerticalAlignment = VerticalAlignment.Center;
			// This keeps the chosen date as yyyyMMdd text. A cleared date leaves the previous text in
			// place.
			picker.SelectedDateChanged += (sender, e) =>
			{
				if (picker.SelectedDate.HasValue)
					str_date = picker.SelectedDate.Value.ToString("yyyyMMdd");
			};

			// Reset clears the grid, returns date, limits, filter and slider to their defaults,
			// then recomputes through btn_cal_click and records a tracking event.
			btn_clear = new Weldalio.UI.Controls.DialogButton() { Content = "重置" };
			btn_clear.Click += (sender, e) =>
			{
				list_data.Clear();
				lb.Content = "";
				// Assigning these texts fires the tb1 and tb2 TextChanged handlers whenever the
				// text actually changes, which also clears the totals and cancels any live
				// subscription.
				picker.SelectedDate = DateTime.Today;
				tb1.Text = "30";
				tb2.Text = "99999";

				_is_filter_time = false;
				slider.is_filter = false;
				btn_reset_push.IsEnabled = false;

				slider.left_value_min = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					9, 30, 0);
				slider.left_value = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					9, 30, 0);
				slider.right_value_max = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					15, 0, 0);
				slider.right_value = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					15, 0, 0);
				// slider.reset runs after both bounds and both thumbs are set, so it sees the full
				// 09:30 to 15:00 range.
				slider.reset();
				_is_watch_scroll_change = false;
				btn_cal_click();

				Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(
					Weldalio.Sdk.BratenorInputDevice.keyboard,
					Weldalio.Sdk.BratenorUserInput.operate,
					Weldalio.Sdk.BratenorBurying.onlyEventTrack,
					"重置",
					"超级资金");
			};

			btn_cal = new Weldalio.UI.Controls.OkButton() { Content = "计算" };
			btn_cal.Margin = new Thickness(0, 0, 10, 0);

			panel_bottom_button.Children.Add(btn_clear);
			panel_bottom_button.Children.Add(btn_cal);
			DockPanel.SetDock(btn_clear, Dock.Right);
			DockPanel.SetDock(btn_cal, Dock.Right);
			panel_bottom_button.LastChildFill = false;
			btn_cal.VerticalAlignment = VerticalAlignment.Center;
			btn_clear.VerticalAlignment = VerticalAlignment.Center;

			// The market-wide monitor button is only added for company users; each click opens a
			// new non-modal window hosting a fresh UserControl1.
			if (RuntimeMonitor.Current.IsCompanyUsers())
			{
				panel_bottom_button.Children.Add(btn_makert);
				btn_makert.Click += (sender, e) =>
				{
					Weldalio.UI.Controls.WeldalioWindow module_window = new Weldalio.UI.Controls.WeldalioWindow(true, true)
						{
							Content = new UserControl1(),
							Width = 807,
							WindowStartupLocation = WindowStartupLocation.CenterScreen,
						};
					module_window.Focus();
					module_window.Height = 540;
					module_window.Owner = Application.Current.MainWindow;
					module_window.EnableEscapeQuit();
					// Title, caption margin and the hidden maximize button are set in Loaded,
					// after the window's template parts exist.
					module_window.Loaded += (sender1, e1) =>
					{
						module_window.Title = "全市场大单监控";
						module_window.SetTitleContent("全市场大单监控");
						module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
						module_window.MaximizeButton.Visibility = Visibility.Collapsed;
					};
					// Dropping the content when the window unloads lets the hosted control be
					// collected along with it.
					module_window.Unloaded += (s1, e1) =>
					{
						module_window.Content = null;
					};//释放对象
					module_window.Show();
				};
			}
			InitIputMainTextBox();
			pannel_middle.Children.Add(main_textbox);
			DockPanel.SetDock(main_textbox, Dock.Left);
			main_textbox.Width = 120;
			main_textbox.Height = 28;
			main_textbox.Margin = new Thickness(0, 0, 10, 0);

			picker.Width = 140;
			picker.Height = 28;
			label_date.Width = 140;
			label_date.Height = 28;

			// The editable date picker is shown only when the current user name is in
			// RuntimeMonitor.ListUsers or when a file exists in the base directory named by the
			// Base64 of that name's default-encoding bytes; all other users see a fixed date
			// label.
			var user_name = Helpers.GetCurUserName();

			if (RuntimeMonitor.ListUsers.Contains(user_name))
			{
				pannel_middle.Children.Add(picker);
			}
			else
			{
				var crnet = System.Text.Encoding.Default.GetBytes(user_name);
				bool exit = File.Exists(AppDomain.CurrentDomain.BaseDirectory + Convert.ToBase64String(crnet));
				if (exit)
				{
					pannel_middle.Children.Add(picker);
				}
				else
				{
					pannel_middle.Children.Add(label_date);
				}
			}

			// Setting the date here also fires SelectedDateChanged, so str_date starts as today's
			// yyyyMMdd.
			picker.SelectedDate = DateTime.Today;
			label_date.Text = DateTime.Today.ToString("yyyy年MM月dd日");
			label_date.Margin = new Thickness(0, 8, 0, 0);
			picker.Margin = new Thickness(0, 0, 16, 0);


			var toggle_filter = new System.Windows.Controls.Primitives.ToggleButton
			{
				Content = " 时间筛选 ",
				Height = 25,
				Margin = new Thickness(3, 0, 4, 0),
				Padding = new Thickness(7, 0, 7, 0),
				FontSize = 13
			};
			pannel_middle.Children.Add(toggle_filter);
			DockPanel.SetDock(toggle_filter, Dock.Right);
			// Showing the filter caps the slider's right bound at the time of the last stored
			// trade, when there is one, so the thumbs cannot be dragged past the data.
			toggle_filter.Checked += (sender, e) =>
			{
				if (list_all_trade_data.Count > 0)
				{
					var timpstamp = list_all_trade_data[list_all_trade_data.Count - 1].time;
					var dttest = Weldalio.Sdk.Misc.converter.to_datetime((long)timpstamp, -28800, false);
					slider.right_value_max = dttest;
				}
				panel_slider.Visibility = Visibility.Visible;
				Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(
					Weldalio.Sdk.BratenorInputDevice.keyboard,
					Weldalio.Sdk.BratenorUserInput.operate,
					Weldalio.Sdk.BratenorBurying.onlyEventTrack,
					"时间筛选",
					"超级资金");
			};
			// Hiding the filter undoes everything the slider handlers turned on, restores the full
			// 09:30 to 15:00 range and redraws the grid only.
			toggle_filter.Unchecked += (sender, e) =>
			{
				panel_slider.Visibility = Visibility.Collapsed;
				_is_filter_time = false;

				slider.is_filter = false;
				btn_reset_push.IsEnabled = false;
				_is_to_end_when_push = true;
				_is_watch_scroll_change = false;

				slider.left_value_min = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					9, 30, 0);
				slider.right_value_max = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					15, 0, 0);
				slider.left_value = slider.left_value_min;
				slider.right_value = slider.right_value_max;
				slider.reset();
				out_put_data(false);
			};
			// IsChecked already defaults to false, so this assignment raises no Unchecked event;
			// the slider panel is collapsed directly on the next line.
			toggle_filter.IsChecked = false;
			panel_slider.Visibility = Visibility.Collapsed;

			pannel_middle.LastChildFill = false;
			// The amount limits use NumberOnlyTextBox with 99999 and 0 as arguments; the compute
			// handler still checks the parsed value against 0 and 99999.
			tb1 = new Weldalio.Sdk.NumberOnlyTextBox(99999, 0)
			{
				Text = "30",
				Width = 61,
				Height = 28,
				VerticalContentAlignment = VerticalAlignment.Center,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(0)
			};
			// Editing either limit invalidates the results shown: it clears the grid and every
			// total, swaps the totals area for the empty state text, resets filter state and
			// cancels any active subscription. The handler is attached after the initial "30" is
			// set, so construction does not trigger it.
			tb1.TextChanged += (s1, e1) =>
			{
				list_data.Clear();
				tb_buy.Text = "";
				tb_sell.Text = "";
				tb_jmr.Text = "";

				br_total.Child = tb_state;
				tb_state.Text = "";

				tb_0_10.Text = "";
				tb_10_30.Text = "";
				tb_30_100.Text = "";
				tb_100.Text = "";
				lb.Content = "";

				reset_state();
				if (data_subscriptor != null)
				{
					data_subscriptor.Cancel();
				}
			};
			tb2 = new Weldalio.Sdk.NumberOnlyTextBox(99999, 0)
			{
				Text = "99999",
				Width = 61,
				Height = 28,
				VerticalContentAlignment = VerticalAlignment.Center,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(0)
			};
			tb2.TextChanged += (s1, e1) =>
			{
				list_data.Clear();
				tb_buy.Text = "";
				tb_sell.Text = "";
				tb_jmr.Text = "";

				br_total.Child = tb_state;
				tb_state.Text = "";

				tb_0_10.Text = "";
				tb_10_30.Text = "";
				tb_30_100.Text = "";
				tb_100.Text = "";
				lb.Content = "";

				reset_state();
				if (data_subscriptor != null)
				{
					data_subscriptor.Cancel();
				}
			};
			// All four limit controls dock Right, so the first one added sits farthest right; left
			// to right they read tb1, "万元至", tb2, "万元".
			var lb0 = new Label() { Height = 26, Width = 53, Content = "万元" };
			DockPanel.SetDock(lb0, Dock.Right);
			pannel_middle.Children.Add(lb0);
			lb0.VerticalAlignment = VerticalAlignment.Center;
			lb0.VerticalContentAlignment = VerticalAlignment.Center;
			lb0.HorizontalContentAlignment = HorizontalAlignment.Center;
			pannel_middle.Children.Add(tb2);
			DockPanel.SetDock(tb2, Dock.Right);
			var lb1 = new Label() { Height = 26, Width = 53, Content = "万元至" };
			DockPanel.SetDock(lb1, Dock.Right);
			pannel_middle.Children.Add(lb1);
			lb1.VerticalAlignment = VerticalAlignment.Center;
			lb1.VerticalContentAlignment = VerticalAlignment.Center;
			lb1.HorizontalContentAlignment = HorizontalAlignment.Center;
			pannel_middle.Children.Add(tb1);
			DockPanel.SetDock(tb1, Dock.Right);
			#endregion

			// Guards the one-time setup in Loaded, because a UserControl can be loaded again each
			// time it re-enters the visual tree.
			is_first_loaded = true;

			this.Loaded += (sender, e) =>
			{
				if (is_first_loaded)
				{
					// Any mouse press inside the control rewrites the input box as code plus name
					// when its Tag holds a WarnTag.
					this.PreviewMouseDown += (sender1, e1) =>
					{
						WarnTag tag = main_textbox.Tag as WarnTag;
						if (tag != null)
						{
							main_textbox.Text = tag.WarnSecurity.Code + " " + tag.Name;
						}
					};
					is_first_loaded = false;
					request_ad();
				}

				// The chart column's expanded state comes from the saved layout setting: only the
				// exact string "true" expands it; any other value, including a missing one,
				// collapses it and shows the Right arrow.
				if (personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") == "true")
				{
					var svCountField_1 = InitRightImage(ImageType.Left);
					lb_right_image.Content = svCountField_1;
					br_expand.Visibility = Visibility.Visible;
				}
				else
				{
					var svCountField_1 = InitRightImage(ImageType.Right);
					lb_right_image.Content = svCountField_1;
					br_expand.Visibility = Visibility.Collapsed;
				}
			};
			// Leaving the tree cancels the live subscription and forces a collection, then queues
			// an immediate clear of the shared request timer on the dispatcher.
			this.Unloaded += (sender, e) =>
			{
				if (data_subscriptor != null)
				{
					data_subscriptor.Cancel();
				}
				GC.Collect();
				this.Dispatcher.BeginInvoke(new System.Action(() =>
				{
					Weldalio.Sdk.GC_Timer_Instance.GetInstance().ClearNow();
				}));

			};

			// Enter, typed directly or through an IME, computes from anywhere in the control
			// except the security input box, which presumably handles its own Enter.
			this.PreviewKeyDown += (sender, e) =>
			{
				if (e.Key == System.Windows.Input.Key.Return || e.ImeProcessedKey == System.Windows.Input.Key.Return)//回车 计算
				{
					if (e.OriginalSource == main_textbox)
						return;
					btn_cal_click();
				}
			};
			// On becoming visible with a parent module, the control resets, refreshes the menu
			// title, restarts the 10-minute timer, syncs the date picker to the trade date and
			// refreshes the security name; on hiding, it stops the timer and the break_stocks
			// requests.
			this.IsVisibleChanged += (s1, e1) =>
			{
				if ((bool)e1.NewValue && _ParentModule != null)
				{
					reset_state();
					change_menu_title_name();
					m_timer_queset_ad.Stop();
					m_timer_queset_ad.Start();
					// This fixed security is used as the probe for trading-session information; an
					// empty session means the data has not been fetched yet.
					Security sec = new Security((Market)"USHI", new Code("1A0001"));
					if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
					{
						// The reply is saved into the session service first, so that GetTradeDate
						// below can read a trade date from it.
						BlockServerRequestReleatedBlockIdArgs args_hsgt = new BlockServerRequestReleatedBlockIdArgs(sec, BlockServerFuncType.GetHkRelateMk);
						DataService.Current.Provider.SendRequest(args_hsgt).DoneUI((sender, e) =>
						{
							BlockServerIndustyReplyData reply = e as BlockServerIndustyReplyData;
							Security hsgt_sec = ((sender.request_args as BlockServerRequestReleatedBlockIdArgs).security as Security);
							time_zone_market_info_service.instance.SaveData(hsgt_sec, reply._data);

							// The local str_date here shadows the field; the field is updated only
							// indirectly, through the picker's SelectedDateChanged handler.
							var str_date = time_zone_market_info_service.instance.GetTradeDate(sec);
							GC_Timer_Instance.GetInstance().AddNewRequest(sender);
							try
							{
								DateTime dt_time = DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
								picker.SelectedDate = dt_time;
							}
							catch (Exception)
							{

								// In this branch a date that fails to parse returns early,
								// skipping the name request and break_stocks.RequestData; the else
								// branch below swallows the same failure and continues.
								return;
							}
							var red111 = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
							DataService.Current.Provider.SendRequest(red111).DoneUI((bb, data) =>
							{
								RealtimeReplyData reply1 = data as RealtimeReplyData;
								InitAddDialogData(reply1, _security);
								Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(bb);
							});
							if (break_stocks != null)
								break_stocks.RequestData();
						});
					}
					else
					{
						// Session data is already cached, so the trade date is read directly
						// without another block-server request.
						var str_date = time_zone_market_info_service.instance.GetTradeDate(sec);
						try
						{
							DateTime dt_time = DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
							picker.SelectedDate = dt_time;
						}
						catch (Exception)
						{
						}
						var red = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
						DataService.Current.Provider.SendRequest(red).DoneUI((bb, data) =>
						{
							RealtimeReplyData reply = data as RealtimeReplyData;
							InitAddDialogData(reply, _security);
							Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(bb);
						});
						if (break_stocks != null)
							break_stocks.RequestData();
					}
				}
				else
				{
					m_timer_queset_ad.Stop();
					//停止请求超级牛散数据
					if (break_stocks != null)
						break_stocks.StopRequest();
				}
			};


			// m_timer opens a 10 s window in which a repeat compute with identical inputs is
			// served locally; m_timer_fresh redisplays 300 ms later; m_timer_time_out ends a
			// pending request after 10 s.
			m_timer.Interval = 10000;
			m_timer_fresh.Interval = 300;
			m_timer_time_out.Interval = 10000;//超时后 停止请求。


			// 600000 ms gives a 10-minute refresh; request_ad runs on the timer's thread-pool
			// thread, not on the dispatcher.
			m_timer_queset_ad.Interval = 600000;
			m_timer_queset_ad.Elapsed += (sender, e) => { request_ad(); };
			m_timer_queset_ad.Start();

			is_delay_request = false;
			// Closing the repeat window; after this a compute always sends a new request.
			m_timer.Elapsed += (sender, e) =>
			{
				is_delay_request = false;
				m_timer.Stop();

			};

			// System.Timers events fire off the UI thread, so request_next is marshalled through
			// Dispatcher.Invoke; the timer is one-shot because it stops itself.
			m_timer_fresh.Elapsed += (sender, e) =>
			{
				this.Dispatcher.Invoke(new System.Action(() =>
				{
					request_next("");//请求
				}));
				m_timer_fresh.Stop();

			};


			// An empty reason asks request_next to redisplay, while this text reports the timeout.
			m_timer_time_out.Elapsed += (sender, e) =>
			{
				this.Dispatcher.Invoke(new System.Action(() =>
				{
					request_next("请求超时");
				}));
				m_timer_time_out.Stop();
			};
			// Compute needs a selected date; without one the click does nothing, not even the
			// tracking calls.
			btn_cal.Click += (se1, e1) =>
			{
				if (!picker.SelectedDate.HasValue)
					return;
				Weldalio.Sdk.Bratenor.Current.SendAction("", "", "超级资金.计算", Bratenor.input_mode_type.both_have, "");
				Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(
					Weldalio.Sdk.BratenorInputDevice.keyboard,
					Weldalio.Sdk.BratenorUserInput.operate,
					Weldalio.Sdk.BratenorBurying.onlyEventTrack,
					"计算金额" + tb1.Text,
					"超级资金");
				_is_to_end_when_push = true;
				_is_watch_scroll_change = false;
				//在计算的时候  去掉箭头符号
				foreach (var p1 in data_grid.Columns)
				{
					if (p1.Header is DataGridColumnHeader)
					{
						var p1_1 = (p1.Header as DataGridColumnHeader).Content;
						if (p1_1 is Button)
						{
							continue;
						}
						var text_11 = p1_1.ToString();
						text_11 = text_11.Replace("↑", "");
						text_11 = text_11.Replace("↓", "");
						(p1.Header as DataGridColumnHeader).Content = text_11;
					}
				}

				// The slider range goes back to 09:30 to 15:00 on every compute, undoing any cap
				// set by the filter toggle.
				this.slider.left_value_min = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					9, 30, 0);
				slider.right_value_max = new DateTime(
					System.DateTime.Today.Year,
					System.DateTime.Today.Month,
					System.DateTime.Today.Day,
					15, 0, 0);




				reset_state();




				// Within 10 s of the last request, the same security, date and limits skip the
				// network. For example, two clicks 3 s apart for the same stock on the same date
				// with limits 30 and 99999 clear the views and redraw from stored data 300 ms
				// later.
				if (is_delay_request)
				{
					try
					{
						// Limits are parsed here too, so the comparison uses the current text. A
						// value outside 0 to 99999 becomes 0 for the start or 30 for the end; a
						// parse failure keeps the previous value for that limit, and also for the
						// end limit if the start limit fails to parse.
						limit_start = Convert.ToDouble(tb1.Text);
						if (limit_start < 0 || limit_start > 99999)
							limit_start = 0;
						limit_end = Convert.ToDouble(tb2.Text);
						if (limit_end < 0 || limit_end > 99999)
							limit_end = 30;
					}
					catch (Exception)
					{

					}
					if (last_security == security)
					{
						if (last_datetime == picker.SelectedDate.Value && limit_start == last_limit_start && limit_end == last_limit_end)
						{
							list_data.Clear();
							tb_buy.Text = "";
							tb_sell.Text = "";
							tb_jmr.Text = "";
							tb_0_10.Text = "";
							tb_10_30.Text = "";
							tb_30_100.Text = "";
							tb_100.Text = "";
							lb.Content = "";

							m_timer_fresh.Stop();
							m_timer_fresh.Start();
							return;
						}
					}
				}

				// The security and date are stored here so the next click can be compared against
				// them within the 10 s window.
				newest_datetime = -1;
				is_delay_request = true;
				last_security = security;
				last_datetime = picker.SelectedDate.Value;


				// m_timer restarts the repeat window, while the timeout timer runs until the
				// unsupported-market or no-data path stops it, or until it fires.
				m_timer.Stop();
				m_timer.Start();
				m_timer_time_out.Start();
				_uplimit_price = -1;
				_lowerlimit_price = -1;

				// Cancelling the earlier subscription before clearing shared data keeps late
				// replies for the old security from mixing with the new result.
				if (data_subscriptor != null)
				{
					data_subscriptor.Cancel();
				}
				// The price-volume map is cleared under lock_obj, the same lock object other code
				// can use when it touches this map.
				lock (lock_obj)
				{
					dic_index_to_price_volume.Clear();
				}

				tb_buy.Text = "";
				tb_sell.Text = "";
				tb_jmr.Text = "";

				tb_0_10.Text = "";
				tb_10_30.Text = "";
				tb_30_100.Text = "";
				tb_100.Text = "";
				lb.Content = "";


				//根据条件  --------价格条件


				if (!security.Market.IsOneOfShanghaiShenzhenStockA() && security.Market != Markets.QuitArrange)
				{
					// Only Shanghai or Shenzhen A shares and the QuitArrange market are computed;
					// anything else shows the unsupported text and returns before any request is
					// sent.
					tb_state.Text = "暂不支持当前品种！";
					br_total.Child = tb_state;
					this.m_timer_time_out.Stop();
					reset_state();
					return;
				}
				// Inputs stay disabled from here on; nothing in this handler re-enables them, so
				// that must happen where the request finishes.
				tb_state.Text = "正在请求";
				br_total.Child = tb_state;
				this.slider.IsEnabled = false;
				this.btn_cal.IsEnabled = false;
				this.btn_clear.IsEnabled = false;
				this.tb1.IsEnabled = false;
				this.tb2.IsEnabled = false;
				this.main_textbox.IsEnabled = false;
				picker.IsEnabled = false;

				//-----设定请求时间
				try
				{
					limit_start = Convert.ToDouble(tb1.Text);
					if (limit_start < 0 || limit_start > 99999)
						limit_start = 0;
					limit_end = Convert.ToDouble(tb2.Text);
					if (limit_end < 0 || limit_end > 99999)
						limit_end = 30;
				}
				catch (Exception)
				{

				}
				// The stored limits are what the next repeat click is compared against.
				last_limit_start = limit_start;
				last_limit_end = limit_end;
				var sec_date = picker.SelectedDate.Value;
				// The detail window spans 09:25 to 15:00 of the picked date; note that end_time is
				// passed before start_time in the request constructor.
				end_time = new System.DateTime(sec_date.Year, sec_date.Month, sec_date.Day, 15, 0, 0);
				start_time = new System.DateTime(sec_date.Year, sec_date.Month, sec_date.Day, 9, 25, 0);
				// The reply only needs previous close here; the other fields ride along in the
				// same request.
				var list_file = new HashSet<Field> { QuoteField.full_code, QuoteField.prev_close, QuoteField.security_name, QuoteField.latest };
				string str_date = picker.SelectedDate.Value.ToString("yyyyMMdd");

				var RealtimeRequestArgs_prev = new RealtimeRequestArgs(_security, list_file);



				// A reply without this security returns silently, leaving the timeout timer to
				// fire request_next with the timeout text after 10 s.
				DataService.Current.Provider.SendRequest(RealtimeRequestArgs_prev).RequestReplied((_, data) =>
				{
					RealtimeReplyData real = data as RealtimeReplyData;
					if (!real.data.ContainsKey(_security))
					{
						//无数据
						return;
					}
					double preclose = real.data[_security][QuoteField.prev_close].ValueAs<double>();
					// A NaN previous close means no trading that day: the message is shown through
					// the dispatcher and the timeout timer is stopped, so no timeout message
					// follows.
					if (Double.IsNaN(preclose))
					{
						//无数据
						this.Dispatcher.Invoke(new System.Action(() =>
						{
							request_next("  该日期暂无交易数据");
						}));
						this.m_timer_time_out.Stop();
						return;
					}
					_prev_close_price = preclose;
					// Limit prices are ±10% of previous close, rounded half-up to cents. For
					// example, previous close 7.33 gives 8.063 + 0.005 = 8.068, ×100 = 806.8,
					// truncated to 806, so 8.06; the lower limit is 6.597 + 0.005 = 6.602, which
					// becomes 660, so 6.60.
					_uplimit_price = (int)((_prev_close_price * 1.1 + 0.005) * 100) / 100.0;
					_lowerlimit_price = (int)((_prev_close_price * 0.9 + 0.005) * 100) / 100.0;
					// Only now, with the limit prices known, is the transaction-detail request
					// sent.
					var request1 = new transaction_detail_RequestArgs(_security, end_time, start_time, request_fileds);
					Requestor req = DataService.Current.Provider.SendRequest(request1);
					// OnHandleReply receives the trade data, and the requestor is handed to the
					// shared timer that manages outstanding requests.
					req.RequestReplied(OnHandleReply);
					Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(req);
				});
			};
		}
	}
}
