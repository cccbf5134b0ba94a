/*
 * Holds the state and setup of a panel that lists large trades for one security. The panel has a
 * DataGrid bound to list_data, filter controls (date picker, time slider, number boxes), summary
 * text blocks and caches of per-trade records. StartDoRequest fetches the picked day's transaction
 * detail and hands it to OnHandleReply, while reset_state and ClearCache return the view and
 * caches to an empty start. The share button turns the filter, price limits and trades into XML
 * and uploads it as a share code. SetData reads that same XML back into list_all_trade_data, locks
 * the inputs and redraws through out_put_data and out_put_trade_map.
 */
using Weldalio.Core;
using Weldalio.Plugin;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using HuaAdmin;
using HuaAdmin.DataCenterLogin;
using HuaAdmin.Main;
using HuaAdmin.Module;
using Microsoft.Expression.Media;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;

namespace Weldalio.Widgets
{
	public partial class NewBigTradeAnlysis : UserControl, INewThemeColorChangedInterface

	{
		private Button btn_cal;
		private Button btn_clear;
		private Button btn_reset_push;
		private NumberOnlyTextBox tb1;
		private NumberOnlyTextBox tb2;
		public Widget m_chart;

		private DatePicker picker;
		private DoubleSlider slider;

		/// <summary>
		/// Mirrored into slider.is_filter; reset_state clears both so the time filter starts off.
		/// </summary>
		private bool _is_filter_time;

		/// <summary>
		/// Whether new pushed rows should keep the grid scrolled to the end. reset_state sets it
		/// true, and the ScrollChanged handler in InitGrid turns it off when the user scrolls up
		/// and back on when they reach the bottom.
		/// </summary>
		private bool _is_to_end_when_push;

		/// <summary>
		/// Gate for the ScrollChanged handler; while false, scrolling never changes
		/// _is_to_end_when_push. reset_state sets it false.
		/// </summary>
		private bool _is_watch_scroll_change;

		/// <summary>
		/// Set by StartDoRequest to 15:00:00 and 09:25:00 of the requested day before each
		/// transaction request.
		/// </summary>
		private DateTime end_time;
		private DateTime start_time;

		private DockPanel panel_bottom_button;

		private TextBlock tb_buy;
		private TextBlock tb_sell;
		private TextBlock tb_jmr;
		private TextBlock tb_0_10;
		private TextBlock tb_10_30;
		private TextBlock tb_30_100;
		private TextBlock tb_100;

		private NomalBtn btn_makert;

		private FrameworkElement shared_button;

		/// <summary>
		/// All three are written into the share XML with two decimals and read back by SetData; a
		/// failed parse there leaves the value at 0.
		/// </summary>
		double _uplimit_price = 0;//当天涨停价
		double _lowerlimit_price = 0;//当天跌停价
		double _prev_close_price = 0;//昨天收盘价

		private TextBox tb_security;

		private Security _security;

		private DataGrid data_grid;
		/// <summary>
		/// ItemsSource of data_grid; reset_state detaches and reattaches it so the grid rebinds.
		/// </summary>
		private ObservableCollection<BigTradeTableClass> list_data;

		private System.Windows.Controls.ContextMenu DisplayMenu;

		private UI.Controls.WeldalioIconConst shared_image;

		private System.Windows.Controls.Primitives.Popup m_popup;
		public TextBlock m_tip_text_block;
		private DispatcherTimer m_tip_timer;

		/// <summary>
		/// Root element name of the share XML. SetData searches for the literal
		/// "WeldalioSuperTrade", so shared content can only be read back while this value matches
		/// that literal.
		/// </summary>
		private String Function = "WeldalioSuperTrade";

		private Label HuaCodeTipLabel;
		private WeldalioIcon about;

		// 数字称 交易映射关系
		SortedList<double, data_struct> dic_index_to_price_volume = new SortedList<double, data_struct>(new DuplicateKeyComparer<double>());



		/// <summary>
		/// One slot per bucket; reset_state replaces it with a fresh 21-element array, dropping
		/// earlier contents.
		/// </summary>
		every_trade_struct[] list_every_trade;

		/// <summary>
		/// Empties the grid collection, the price map and both trade lists; summary texts, slider
		/// and menu options are left as they are.
		/// </summary>
		private void ClearCache()
		{
			list_data.Clear();
			dic_index_to_price_volume.Clear();
			list_all_trade_data.Clear();
			list_show_data.Clear();
		}
		
		/// <summary>
		/// First runs request_next("") synchronously on the UI thread through Dispatcher.Invoke,
		/// then awaits the transaction request for the picked date. Requires picker.SelectedDate to
		/// have a value, since .Value is read directly.
		/// </summary>
		private async void StartDoRequest()
		{
			this.Dispatcher.Invoke(() =>
			{
				this.request_next("");
			});

			// The loop body runs only for i = 0, so exactly the selected date is considered; a
			// Saturday or Sunday selection sends no request at all.
			for (int i = 0; i >= 0; i--)
			{
				DateTime date = picker.SelectedDate.Value.AddDays(i * -1);

				if (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday)
					continue;

				// The request window is the same calendar day from 09:25:00 to 15:00:00, built
				// from the date's year, month and day so its time part is ignored.
				end_time = new DateTime(date.Year, date.Month, date.Day, 15, 0, 0);
                start_time = new DateTime(date.Year, date.Month, date.Day, 9, 25, 0);
                // request_fileds must already be filled; the raw reply is wrapped in
                // TransactionDetailReplyData and passed straight to OnHandleReply.
                TransactionDetailReplyData recv_data = new TransactionDetailReplyData(await NewProtocol.DataCenter.RequestTransactionDetailV2(_security, request_fileds, start_time, end_time, "", null));
				OnHandleReply(recv_data);
			}
		}

		/// <summary>
		/// Returns filters, scroll-follow state, summary texts, menu options and the trade map to
		/// their start values, then redraws the map.
		/// </summary>
		public void reset_state()
		{
			_is_filter_time = false;
			slider.is_filter = _is_filter_time;
			btn_reset_push.IsEnabled = false;
			_is_to_end_when_push = true;
			_is_watch_scroll_change = false;

			// The slider is put back to its full range before reset() so no narrowed time window
			// survives.
			slider.left_value = slider.left_value_min;
			slider.right_value = slider.right_value_max;
			slider.left_value_min = slider.left_value_min;
			slider.right_value_max = slider.right_value_max;
			slider.reset();

			tb_buy.Text = "";
			tb_sell.Text = "";
			tb_jmr.Text = "";
			tb_0_10.Text = "";
			tb_10_30.Text = "";
			tb_30_100.Text = "";
			tb_100.Text = "";

			// All three display options are switched on again, and change_menu_title_name then
			// refreshes the menu captions to match.
			check_menu_instance.get_instance().Option_DaBan = true;
			check_menu_instance.get_instance().Option_Sell = true;
			check_menu_instance.get_instance().Option_Buy = true;
			// Assigning null and then list_data forces the grid to rebind even though the
			// collection object is unchanged.
			data_grid.ItemsSource = null;
			data_grid.ItemsSource = list_data;
			change_menu_title_name();

			list_every_trade = new every_trade_struct[21];

			// Redraws the map from the freshly emptied array.
			out_put_trade_map();
		}
		/// <summary>
		/// The setter only takes effect while the control is not visible; when visible, the
		/// assignment is ignored. Otherwise it clears list_show_data and pushes the security into
		/// the text box, the slider and, when present, the chart (which must implement
		/// ISecuritySettable).
		/// </summary>
		public Security security
		{
			get
			{
				return _security;
			}
			set
			{
				if (this.IsVisible)
					return;

				list_show_data.Clear();
				tb_security.Text = value.ToString();
				_security = value;
				slider.security = value;
				if (m_chart != null)
				{
					(m_chart as ISecuritySettable).Security = value;
				}
			}
		}

		/// <summary>
		/// Binds the grid and wires its column generation, fixed widths, scroll-follow tracking,
		/// sort arrows and row colors. The display menu is created only on the first call.
		/// </summary>
		private void InitGrid()
		{
			data_grid.RowHeight = 26;

			this.data_grid.ItemsSource = this.list_data;
			this.data_grid.SelectionMode = DataGridSelectionMode.Single;
			this.data_grid.EnableRowVirtualization = true;
			this.data_grid.EnableColumnVirtualization = true;

			// Each generated column's caption comes from the property's DisplayAttribute name,
			// falling back to the property name. Header and cell for "money" and "ave" are
			// right-aligned and all others left-aligned, each with horizontal padding.
			data_grid.AutoGeneratingColumn += (object sender, DataGridAutoGeneratingColumnEventArgs e) =>
			{
				var displayName = e.PropertyName;
				var property = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
				if (property != null)
				{
					var attribute = property.GetCustomAttributes(true).OfType<System.ComponentModel.DataAnnotations.DisplayAttribute>().FirstOrDefault();
					if (attribute != null)
					{
						displayName = attribute.Name;
					}
				}

				DataGridColumnHeader header = new DataGridColumnHeader
				{
					Content = displayName
				};

				if (e.PropertyName == "money" || e.PropertyName == "ave")
				{
					header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
				}
				else
				{
					header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
				}

				header.SetValue(Control.PaddingProperty, new Thickness(10, 0, 10, 0));
				e.Column.Header = header;

				DataGridTextColumn column1 = new DataGridTextColumn
				{
					//数据列header
					Header = header,
					
				};
				Style Style1 = new Style(typeof(TextBlock));

				if (e.PropertyName == "money" || e.PropertyName == "ave")
				{
					Style1.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Right));
				}
				else
				{
					Style1.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left));
				}

				Style1.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Center));
				Style1.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center));
				column1.ElementStyle = Style1;
				Style1.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0)));
				// The auto column is replaced by a text column bound by property name, and the
				// "info" column is then given its template by BindTemplateColumnWithCount.
				Binding binding = new Binding(e.PropertyName);
				column1.Binding = binding;
				e.Column = column1;
				if (e.PropertyName == "info") // 为Info这一列设置模版
				{
					BindTemplateColumnWithCount(e);
				}
			};
			// Sets fixed widths by position; at least five generated columns are needed, or the
			// indexer throws.
			data_grid.AutoGeneratedColumns += (object sender, EventArgs e) =>
			{
				data_grid.Columns[0].Width = 94;
				data_grid.Columns[1].Width = 90;
				data_grid.Columns[2].Width = 115;
				data_grid.Columns[3].Width = 95;
				data_grid.Columns[4].Width = 180;
			};
			// Captured by the Sorting handler so the arrow can be removed from the previously
			// sorted header.
			var lastColumn = default(DataGridColumn);
			data_grid.Loaded += (s, e1) =>
			{
				try
				{
					// GetTemplateChild is non-public, so reflection is used to reach the grid's
					// internal "DG_ScrollViewer". Any failure is reported to the statistics center
					// and logged rather than thrown.
					ScrollViewer scrollView = typeof(DataGrid).GetMethod("GetTemplateChild",
						BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data_grid, new object[] { "DG_ScrollViewer" })
						as ScrollViewer;

					if (scrollView != null)
					{
						scrollView.ScrollChanged += (object sender, ScrollChangedEventArgs e) =>
						{
							if (!_is_watch_scroll_change)
							{
								return;
							}
							// Offsets are compared with Items.Count, which treats scroll units as
							// rows. Example with 100 rows and a viewport of 20: scrolling up to
							// offset 70 gives 90 <= 100 and stops following. Scrolling down to
							// offset 80 gives 100 >= 100 and starts following again.
							if (_is_to_end_when_push)
							{
								if (e.VerticalChange < 0 &&
									data_grid.Items.Count > e.ViewportHeight &&
									e.VerticalOffset + e.ViewportHeight <=
									data_grid.Items.Count)
								{
									_is_to_end_when_push = false;
								}
							}
							else
							{
								if (e.VerticalChange > 0 &&
									data_grid.Items.Count > e.ViewportHeight &&
									e.VerticalOffset + e.ViewportHeight >=
									data_grid.Items.Count)
								{
									_is_to_end_when_push = true;
								}
							}
						};
					}
				}
				catch (Exception ex)
				{
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "NewBigTradeAnlysis", Business = "InitGrid" }, ex);
					Protocols.Logger.Error("NewBigTradeAnlysis.data_grid.Loaded:" + ex.Message, true);
				}
			};
			// Keeps a single arrow on screen: the old header loses any "↑"/"↓", then the clicked
			// header gets one.
			data_grid.Sorting += (object sender, DataGridSortingEventArgs e) =>
			{
				//替换上一次改变的数据
				if (lastColumn != null)
				{
					if (lastColumn.Header is DataGridColumnHeader)
					{
						var content = (((lastColumn.Header as DataGridColumnHeader).Content)).ToString();
						content = content.Replace("↑", "");
						content = content.Replace("↓", "");
						(lastColumn.Header as DataGridColumnHeader).Content = content;
					}

				}

				lastColumn = e.Column;

				if (lastColumn.Header is DataGridColumnHeader)
				{
					var content = (((lastColumn.Header as DataGridColumnHeader).Content));
					var replace = "↑";

					// Sorting fires before the grid changes SortDirection, so a column that is
					// Ascending now is about to sort descending and gets "↓"; null or Descending
					// gets "↑".
					if (lastColumn.SortDirection == ListSortDirection.Ascending)
					{
						replace = "↓";
					}

					(lastColumn.Header as DataGridColumnHeader).Content = content + replace;
				}

				// Clears the selection so no row stays highlighted at a new position after the
				// sort.
				data_grid.SelectedIndex = -1;
			};
			// Rows whose fang_xiang contains either sell-direction text use the DataFall brush,
			// and every other row uses DataRise. Rows without a BigTradeTableClass context are
			// left unstyled.
			data_grid.LoadingRow += (object sender, DataGridRowEventArgs e) =>
			{
				var row = e.Row;
				var data = row.DataContext as BigTradeTableClass;
				if (data == null)
				{
					return;
				}
				if (data.fang_xiang.IndexOf("主动卖出") >= 0 || data.fang_xiang.IndexOf("被动卖出") >= 0)
				{
					row.SetForegroundKey(Weldalio.UI.BrushKeys.DataFall);
				}
				else
				{
					row.SetForegroundKey(Weldalio.UI.BrushKeys.DataRise);
				}
			};

			if (DisplayMenu == null)
			{
				DisplayMenu = MakeDisplayMenu();
				change_menu_title_name();
			}
		}

		/// <summary>
		/// Depth-first search that returns the first visual descendant of type T in child order, or
		/// null when none exists.
		/// </summary>
		public static T GetVisualChild<T>(Visual parent) where T : Visual
		{
			T child = default(T);
			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
				child = v as T;
				if (child == null)
				{
					child = GetVisualChild<T>(v);
				}
				if (child != null)
				{
					break;
				}
			}
			return child;
		}



		/// <summary>
		/// Builds the share link (icon plus label) that highlights on hover and, on click, uploads
		/// the current data as a share code.
		/// </summary>
		FrameworkElement CreateSharedButton()
		{
			var download = new Label() { Content = "分享" };
			shared_image = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.Sharing");
			var dockPanel = new DockPanel { VerticalAlignment = VerticalAlignment.Bottom };
			SetImageColorChanged(shared_image, Weldalio.UI.BrushKeys.C2);
			dockPanel.MouseLeave += (s, e) =>
			{
				download.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
				SetImageColorChanged(shared_image, Weldalio.UI.BrushKeys.C2);
			};

			dockPanel.MouseEnter += (s, e) =>
			{
				download.SetForegroundKey(Weldalio.UI.BrushKeys.C4);
				SetImageColorChanged(shared_image, Weldalio.UI.BrushKeys.C4);
			};
			shared_image.Height = 14;
			shared_image.Margin = new Thickness(0, 3, 0, 0);
			dockPanel.AddChild(download, Dock.Right);
			dockPanel.AddChild(shared_image, Dock.Right);
			DockPanel.SetDock(dockPanel, Dock.Right);
			// With nothing in list_show_data, only the "create content first" tip is shown. An
			// upload result of -1 shows the network error dialog. Otherwise a modal window owned
			// by parent_window displays the generated code, titled with the security name.
			dockPanel.MouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
			{
				if (this.list_show_data.Count <= 0)
				{
					ShowWaitingDialog();
					return;
				}
				//bratenor 统计分享
				WeldalioBratenor.Current.SendActionInPage(24947, BratenorInputDevice.Mouse, BratenorUserInput.Mouse, BratenorBurying.Click, new string[] { "分享", "L2-超级资金" });

				string content = CreateHuaCodeSharedContent();
				string uid = HuaCodeManager.instance.CreateGUid();
				var result = await HuaCodeManager.instance.UploadHuaCodeText(uid, "BigTradeAnlysis", content, false);
				if (result == -1)
				{
					ShowNetErrorDialog();
					return;
				}

				string subject = String.Format("【{0}】今日盘中超级资金", security_name.Trim());

				HuaCodeCopySharedControl syncContol = new HuaCodeCopySharedControl(HuaCodeManager.instance.CreateHuaCodeWithTitile(uid, subject, 1));
				var window = new WeldalioWindow(false, false);
				window.Height = 200;
				window.Width = 345;
				window.Owner = this.parent_window;
				window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				window.ResizeMode = ResizeMode.NoResize;
				window.ShowInTaskbar = false;
				window.Content = syncContol;
				window.BorderThickness = new Thickness(1);
				window.HideMaxAndMinBtn();
				window.EnableEscapeQuit();

				window.Loaded += (sender1, e1) =>
				{
					(sender1 as WeldalioWindow).SetTitleContent("花口令");
				};

				window.Closing += (object sender1, CancelEventArgs e1) =>
				{
					// On close, the owner is reactivated only when it is a WeldalioWindow.
					WeldalioWindow p = (sender1 as WeldalioWindow).Owner as WeldalioWindow;
					if (p != null)
					{
						p.Activate();
					}
				};

				window.ShowDialog();
			};
			return dockPanel;
		}

		/// <summary>
		/// Single-button notice: the left button and the image are collapsed, and the window is
		/// closed when ShowDialog returns true.
		/// </summary>
		private void ShowNetErrorDialog()
		{
			var content = new NotifyBox
			{
				Mode = NotifyType.SubmitCancel,
				MessageContent = { Text = "访问服务器异常，请检查您的网络状况，或稍后重试！" },
			};
			content.MessageContent.Width = 280;
			content.MessageTitle.Content = "花口令分享失败";
			content.MessageTitle.HorizontalContentAlignment = HorizontalAlignment.Center;
			content.MessageTitle.SetForegroundKey(Weldalio.UI.BrushKeys.C2);

			content.LeftButton.Visibility = Visibility.Collapsed;
			content.RightButton.Content = "知道了";
			content.ImageLabel.Visibility = Visibility.Collapsed;

			var window = content.MakeNotifyWindow(content, 322, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
			if (window.ShowDialog().Value)
			{
				window.Close();
			}
		}

		/// <summary>
		/// The popup is built once and reused. Opening it starts m_tip_timer, whose first tick
		/// closes it and stops the timer, so the tip stays about 2 seconds. m_tip_timer must
		/// already exist before the first call.
		/// </summary>
		private void ShowWaitingDialog()
		{
			if (m_popup == null)
			{
				m_popup = new Popup();
				Label label = new Label();
				label.Padding = new Thickness(5, 2, 5, 2);
				Border border = new Border();
				border.CornerRadius = new CornerRadius(3);
				border.Child = label;
				border.SetBackgroundKey(Weldalio.UI.BrushKeys.L2);
				m_popup.Child = border;
				m_tip_text_block = new TextBlock();
				label.Content = m_tip_text_block;
				label.Width = double.NaN;
				label.MaxWidth = 450;
				label.Height = 40;
				m_tip_text_block.SetForegroundKey(Weldalio.UI.BrushKeys.DataUnchanged);
				m_tip_text_block.SetFontSizeKey(Weldalio.UI.FontKeys.Bigger);
				label.HorizontalContentAlignment = HorizontalAlignment.Center;
				label.VerticalContentAlignment = VerticalAlignment.Center;
				m_popup.Focusable = true;
				m_popup.Width = double.NaN;
				m_popup.Height = 42;
				m_popup.AllowsTransparency = true;
				m_popup.Placement = PlacementMode.Center;
				m_popup.StaysOpen = true;
				m_popup.IsOpen = false;
				m_popup.PlacementTarget = this;
				m_popup.Opened += (sender, e) =>
				{
					m_tip_timer.Start();
				};
				m_tip_timer.Interval = new TimeSpan(0, 0, 2);
				m_tip_timer.Tick += (sender, e) =>
				{
					m_popup.IsOpen = false;
					m_tip_timer.Stop();
				};
			}
			m_popup.IsOpen = true;
			m_tip_text_block.Text = "请创建内容后再分享";
		}

		/// <summary>
		/// Produces the share XML: root attributes for market, code, name, filter text and the
		/// three prices, plus a "data" child filled by AppendTradeData. security must be set, and
		/// the prices use "F2", so 10.456 becomes "10.46".
		/// </summary>
		private string CreateHuaCodeSharedContent()
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
			// The root element name is the same "WeldalioSuperTrade" that SetData looks for when it
			// reads a shared code.
			XmlElement rootNote = (XmlElement)xmlDoc.CreateElement(Function);
			xmlDoc.AppendChild(rootNote);
			rootNote.SetAttribute("weldalio_market", this.security.Market.ToString());
			rootNote.SetAttribute("code", this.security.Code.ToString());
			rootNote.SetAttribute("name", security_name);
			rootNote.SetAttribute("filter", this.tb1.Text);
			rootNote.SetAttribute("preclose", _prev_close_price.ToString("F2"));
			rootNote.SetAttribute("uplimit", _uplimit_price.ToString("F2"));
			rootNote.SetAttribute("downlimit", _lowerlimit_price.ToString("F2"));

			XmlElement dataTotalNote = xmlDoc.CreateElement("data");

			AppendTradeData(xmlDoc, dataTotalNote);

			rootNote.AppendChild(dataTotalNote);
			return xmlDoc.InnerXml;
		}

		/// <summary>
		/// Turns the control into a read-only view of shared content. If the root is missing, it
		/// returns after only clearing list_all_trade_data and hiding the share and market buttons.
		/// The code, weldalio_market, name and filter attributes, data/count, and each item's trade
		/// and moneys are read without null checks; the three price attributes are optional.
		/// </summary>
		public void SetData(HuaCodeHead head, string Data)
		{
			list_all_trade_data.Clear();
			shared_button.Visibility = Visibility.Collapsed;
			btn_makert.Visibility = Visibility.Collapsed;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(Data);
			XmlNode rootNote = xmlDoc.SelectSingleNode("WeldalioSuperTrade");
			if (rootNote == null)
			{
				return;
			}
			XmlAttribute attr = rootNote.Attributes["code"];
			slider.security = new Security(rootNote.Attributes["weldalio_market"].Value, attr.Value);
			XmlAttribute nameObj = rootNote.Attributes["name"];
			main_textbox.Text = attr.Value + " " + nameObj.Value;
			main_textbox.IsEnabled = false;
			tb1.Text = rootNote.Attributes["filter"].Value;
			tb1.IsEnabled = false;
			tb2.IsEnabled = false;
			// limit_start becomes the shared filter value, or 0 when the text is not numeric.
			double.TryParse(tb1.Text, out limit_start);
			// The slider is fixed to today's 09:30 to 15:00, whatever day the data came from.
			slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
			slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
			slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
			slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);

			XmlAttribute prcloseObj = rootNote.Attributes["preclose"];
			if (prcloseObj != null) double.TryParse(prcloseObj.Value, out _prev_close_price);
			XmlAttribute uplimitObj = rootNote.Attributes["uplimit"];
			if (uplimitObj != null) double.TryParse(uplimitObj.Value, out _uplimit_price);
			uplimitObj = rootNote.Attributes["downlimit"];
			if (uplimitObj != null) double.TryParse(uplimitObj.Value, out _lowerlimit_price);

			// HuaCodeTipLabel being null marks the first call, so the bottom-panel additions and
			// the hiding of the calculate and clear buttons happen only once per control.
			if (HuaCodeTipLabel == null)
			{
				panel_bottom_button.Children.Add(about);

				HuaCodeTipLabel = new Label { Content = "———来自远航版花口令分享", VerticalAlignment = VerticalAlignment.Center };
				panel_bottom_button.Children.Add(HuaCodeTipLabel);
				DockPanel.SetDock(HuaCodeTipLabel, Dock.Right);

				var openFormulabyoutsideBtn = new Button { Content = "使用说明", Margin = new Thickness(0, 0, 14, 0) };
				openFormulabyoutsideBtn.SetBackgroundKey(Weldalio.UI.BrushKeys.T3);
				panel_bottom_button.Children.Add(openFormulabyoutsideBtn);
				DockPanel.SetDock(openFormulabyoutsideBtn, Dock.Left);
				openFormulabyoutsideBtn.Click += (object sender, RoutedEventArgs e) =>
				{
					this.ShowHelpDialog();
				};

				btn_cal.Visibility = Visibility.Collapsed;
				btn_clear.Visibility = Visibility.Collapsed;

				about.Margin = new Thickness(6, 0, 6, 0);
				about.VerticalAlignment = VerticalAlignment.Center;
				about.ToolTip = "花口令最多为您分享了200条数据，此花口令可能超出了范围，部分数据未显示完整";
				DockPanel.SetDock(about, Dock.Right);
			}
			var datasNote = xmlDoc.SelectSingleNode("WeldalioSuperTrade/data");
			string count = datasNote.Attributes["count"].Value;
			int n = 0;
			Int32.TryParse(count, out n);
			// The notice icon shows when count is 200 or more: "200" shows it, while "150" or a
			// non-numeric count (parsed as 0) hides it.
			about.Visibility = n >= 200 ? Visibility.Visible : Visibility.Collapsed;
			foreach (XmlNode itemNote in datasNote.ChildNodes)
			{

				string szLeft = itemNote.Attributes["trade"].Value;
				string szRight = itemNote.Attributes["moneys"].Value;

				// Each item's trade and moneys strings are rebuilt into one record via
				// FromHuaCodeString and appended in document order.
				per_trade_data_struct txBeam = per_trade_data_struct.FromHuaCodeString(szLeft, szRight);
				list_all_trade_data.Add(txBeam);
			}

			// The table and the trade map are redrawn from the rebuilt list before the inputs are
			// locked.
			out_put_data(true);

			out_put_trade_map();

			tb1.IsEnabled = false;
			tb2.IsEnabled = false;
			main_textbox.IsEnabled = false;

			picker.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Field list passed to RequestTransactionDetailV2 in StartDoRequest.
		/// </summary>
		private List<QuoteField> request_fileds;
		/// <summary>
		/// list_all_trade_data holds every decoded trade (SetData fills it from shared XML). The
		/// share click tests list_show_data and treats an empty list as "nothing to share".
		/// </summary>
		private List<per_trade_data_struct> list_all_trade_data = new List<per_trade_data_struct>();
		private List<per_trade_data_struct> list_show_data = new List<per_trade_data_struct>();

		/// <summary>
		/// Filter threshold parsed from tb1 in SetData.
		/// </summary>
		private double limit_start;

		public TextBox main_textbox;
		public WeldalioWindow parent_window;

		/// <summary>
		/// Written into the share XML and trimmed for the share subject, so it must be non-null
		/// when sharing.
		/// </summary>
		string security_name;
	}
}
