/*
 * Builds a WPF panel for listing large stock trades: a status line, a toolbar (download once,
 * timer toggle, add-to-block, date picker, amount threshold, four direction check boxes) and a
 * read-only grid. Downloads run on new threads through download(), which reports failure through
 * the dispatcher and, while timer mode is on, restarts the DispatcherTimer whose tick clears the
 * shared lists and text box and starts the next download. The parsing methods share one
 * comma-separated line layout: field 0 is a time number, 1 the code, 2 a direction and 4 an
 * amount. They drop codes by leading characters, keep amounts over a threshold and sum them per
 * code into text. The UI thread writes limit_money, str_date and the four direction flags, and the
 * download thread reads them as each line is parsed.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using QuoteFields = Weldalio.Core.QuoteFields;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows.Data;
using Microsoft.Win32;
using static Weldalio.UI.Controls.ControlExtension;

namespace Weldalio.Widgets
{
	public partial class TestToolNew : UserControl
	{
		TextBlock tb;
		TextBox tb_box;
		DatePicker picker;
		TextBox number_box;
		/// <summary>
		/// Threshold in units of 10,000: download_url_for_all_code keeps amounts at or above
		/// limit_money * 10000. The 2000 here is replaced by 3000 when the constructor sets
		/// number_box.Text.
		/// </summary>
		double limit_money = 2000;
		/// <summary>
		/// Date as yyyyMMdd, kept in step with the picker by Picker_SelectedDateChanged and put
		/// into the download file name.
		/// </summary>
		string str_date = "";
		/// <summary>
		/// Securities that the add-to-block buttons copy into a new block and that
		/// CreateHuaCodeSharedContent writes out as XML items.
		/// </summary>
		List<Security> list_Sec = new List<Security>();
		Dictionary<Security, string> dic_sec_to_name = new Dictionary<Security, string>();
		CheckBox check_zm = new CheckBox() { Content = "主买", IsChecked = true };
		CheckBox check_zm1 = new CheckBox() { Content = "主卖", IsChecked = true };
		CheckBox check_bm = new CheckBox() { Content = "被买", IsChecked = true };
		CheckBox check_bm1 = new CheckBox() { Content = "被卖", IsChecked = true };

		/// <summary>
		/// The four flags start true to match the check boxes, whose IsChecked is set in their
		/// initializers before any Checked handler is attached, so no event sets them at startup.
		/// </summary>
		bool zm = true;  //主动买入
		bool zm1 = true; //主动卖出
		bool bm = true;  //被动买入
		bool bm1 = true; //被动卖出
		Button btn_timer = new Button() { Content = "定时下载" };
		int timer_value = 30;
		string last_time = "";
		Dictionary<string, table_class> dic_tabclass = new Dictionary<string, table_class>();
		DataGrid data_grid = new DataGrid() { IsReadOnly = true, MinWidth=600,CanUserSortColumns = true };
		/// <summary>
		/// Rows shown by data_grid; it is cleared on the UI thread before each download.
		/// </summary>
		ObservableCollection<BigTradeTableClass> list_grid_data = new ObservableCollection<BigTradeTableClass>();
		Dictionary<string, string> dic_code_to_name = new Dictionary<string, string>();
		private long ticks;
		public TestToolNew()
		{
			this.tb = new TextBlock();
			this.tb_box = new TextBox() { MinWidth = 450 };
			this.picker = new DatePicker();
			this.number_box = new TextBox();
			DockPanel stackpanel = new DockPanel();
			this.Content = stackpanel;
			stackpanel.Children.Add(tb);
			DockPanel dockpanel = new DockPanel();
			stackpanel.Children.Add(dockpanel);
			DockPanel.SetDock(dockpanel, Dock.Bottom);
			{
				Button add_btn = new Button() { Content = "下载一次" };
				add_btn.Click += (sender, e) => {
					do_on_timer_once();
				};
				dockpanel.Children.Add(add_btn);
				btn_timer.Click += (sender, e) => {
					do_on_timer();
				};
				dockpanel.Children.Add(btn_timer);
				Button add_btn_block = new Button() { Content = "一键添加到板块" };
				add_btn_block.Click += (sender, e) => {
					// Needs a selected date: SelectedDate.Value throws if the picker has been
					// cleared. The format puts month and day before a fixed literal suffix.
					string block_name = picker.SelectedDate.Value.ToString("MM月dd日2000万大单");
					Block block = Weldalio.Sdk.Helpers.ShowCreateNewBlockWindow((Weldalio.UI.Controls.WeldalioWindow)Application.Current.MainWindow, block_name);
					// Only a block not flagged IsBad is registered; securities are added, and
					// listeners notified, only when list_Sec has entries.
					if (!block.IsBad)
					{
						BlockStockManager.current.AddBlock(block.name, block.id);
						if (list_Sec.Count > 0) {
							BlockStockManager.current.AddSecurityToBlock(block.id, list_Sec);
							BlockStockManager.current.NotifyUpdate();
						}
					}
				};
				dockpanel.Children.Add(add_btn_block);
				// The handler is attached before SelectedDate is set, so setting today's date
				// already runs it and fills str_date.
				picker.SelectedDateChanged += Picker_SelectedDateChanged;
				picker.SelectedDate = DateTime.Today;
				dockpanel.Children.Add(picker);
				dockpanel.Children.Add(number_box);
				// Text that does not parse as a double leaves the old threshold; for example "500"
				// gives a cut-off of 5,000,000, while "abc" keeps the previous value.
				number_box.TextChanged += (s1, e1) => {
					if (double.TryParse(number_box.Text, out double value))
						limit_money = value;
				};
				// Set after the handler is attached, so limit_money becomes 3000 at startup.
				number_box.Text = "3000";
				// With LastChildFill off, the last toolbar child (check_bm1, added below) keeps
				// its own size instead of filling the rest of the row.
				dockpanel.LastChildFill = false;
				StackPanel stackpanel2 = new StackPanel() { Orientation = Orientation.Horizontal };
				stackpanel2.Children.Add(data_grid);
				DockPanel.SetDock(tb_box, Dock.Left);
				DockPanel.SetDock(data_grid, Dock.Right);
				stackpanel.Children.Add(stackpanel2);
				// Looks up the double-clicked row's code with a fuzzy security search, takes the
				// first result, opens the quotation page and runs the keyboard-elf cast command
				// with it. After the await the code resumes on the UI thread, so it can touch the
				// window directly. The event is marked handled only when the search returned
				// something.
				data_grid.MouseDoubleClick += async (sender, e) => {
					var selected = data_grid.SelectedItem as BigTradeTableClass;
					if (selected == null)
						return;
					string code = selected.code;
					List<string> lists = new List<string>();
					lists.Add(code);
					SearchLikeSecurityReplyData ddd = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(lists, "", null));
					if(ddd.securities.Count > 0)
					{
						Security security = ddd.securities[0];
						if (!Security.IsNullOrBad(security)) {
							KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs() { block = Blocks.iWencai, securities = ddd.securities, new_security = security, from_type = where_from_type.mouse_go };
							Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
							ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
						}
						e.Handled = true;
					}
				};
				dockpanel.Children.Add(check_zm);
				dockpanel.Children.Add(check_zm1);
				dockpanel.Children.Add(check_bm);
				dockpanel.Children.Add(check_bm1);
			}
			tb_box.AcceptsReturn = true;
			tb_box.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
			DockPanel.SetDock(tb_box, Dock.Top);
			DockPanel.SetDock(tb, Dock.Top);

			// Sorts the grid's default view by the property named time, descending. That property
			// is a string, so rows are ordered as text, not as dates.
			data_grid.Loaded += (s1, e1) => {
				var view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
				view.SortDescriptions.Clear();
				view.SortDescriptions.Add(new SortDescription("time", ListSortDirection.Descending));

			};

			// Stopping the timer on unload keeps ticks from starting downloads after the control
			// leaves the visual tree.
			this.Unloaded += (sender, e) => {
				m_tip_timer.Stop();
			};
			// Each tick stops the timer before starting a download. The timer only runs again if
			// download() restarts it while is_on_timer is set.
			m_tip_timer.Tick += (sender, e) => {
				this.list_Sec.Clear();
				this.list_grid_data.Clear();
				this.tb_box.Clear();
				m_tip_timer.Stop();
				// A new Thread is a foreground thread by default, so a running download keeps the
				// process alive until it returns.
				Thread thread = new Thread(download);
				thread.Start();
			};
			// Each check box writes its flag on the UI thread; the download thread reads the flags
			// for each parsed line.
			this.check_zm.Checked += (sender, e) => {
				this.zm = true;
			};
			this.check_zm.Unchecked += (sender, e) => {
				this.zm = false;
			};
			this.check_zm1.Checked += (sender, e) => {
				this.zm1 = true;
			};
			this.check_zm1.Unchecked += (sender, e) => {
				this.zm1 = false;
			};
			this.check_bm.Checked += (sender, e) => {
				this.bm = true;
			};
			this.check_bm.Unchecked += (sender, e) => {
				this.bm = false;
			};
			this.check_bm1.Checked += (sender, e) => {
				this.bm1 = true;
			};
			this.check_bm1.Unchecked += (sender, e) => {
				this.bm1 = false;
			};
			// ItemsSource is set before the grid loads, so the Loaded handler's GetDefaultView
			// sees this collection's view.
			data_grid.ItemsSource = list_grid_data;
			data_grid.SelectionMode = DataGridSelectionMode.Single;
			data_grid.EnableRowVirtualization = true;
			data_grid.EnableColumnVirtualization = true;
			// Columns are generated from the five public properties of BigTradeTableClass; its
			// field code gets none. The indexes 0 to 3 assume at least four generated columns.
			data_grid.AutoGeneratedColumns += (sender, e) => {
				data_grid.Columns[0].Width = 70;
				data_grid.Columns[1].Width = 72;
				data_grid.Columns[2].Width = 82;
				data_grid.Columns[3].Width = 97;
			};
			// With row virtualization, rows are reused and LoadingRow fires again on reuse. Both
			// branches set a foreground and the background is reset each time, so a reused row
			// with a BigTradeTableClass item carries no colour from its last item. Direction text
			// containing active or passive sell gets the fall brush, any other the rise brush.
			data_grid.LoadingRow += (sender, e) => {
				DataGridRow row = e.Row;
				var d = row.DataContext as BigTradeTableClass;
				if (d == null)
					return;
				if (d.fang_xiang.IndexOf("主动卖出") >= 0 || d.fang_xiang.IndexOf("被动卖出") >= 0)
					row.SetForegroundKey(BrushKeys.DataFall);
				else
					row.SetForegroundKey(BrushKeys.DataRise);
				row.SetBackgroundKey(BrushKeys.Transparent);
			};

		}
		DispatcherTimer m_tip_timer = new DispatcherTimer();
		bool is_on_timer = false;
		/// <summary>
		/// Toggles timer mode. Turning it off only clears is_on_timer and relabels the button; a
		/// timer still running fires one more tick, and that tick's download no longer restarts it.
		/// Turning it on resets state, starts the timer and runs a first download at once.
		/// </summary>
		private void do_on_timer()
		{
			if (this.is_on_timer)
			{
				this.is_on_timer = false;
				btn_timer.Content = "定时：关";
			}
			else
			{
				btn_timer.Content = "定时：开";
				this.is_on_timer = true;
				this.ticks = 0;
				this.list_Sec.Clear();
				this.m_tip_timer.Stop();
				// Ticks every 15 seconds; download() restarts the timer after each run, so the
				// next tick comes 15 seconds after a download ends.
				this.m_tip_timer.Interval = new TimeSpan(0, 0, 0, 15);
				this.m_tip_timer.Start();
				this.tb_box.Clear();
				this.list_grid_data.Clear();
				Thread thread = new Thread(download);
				thread.Start();
			}
		}
		/// <summary>
		/// Runs one download without touching is_on_timer. The timer is stopped here, but if timer
		/// mode is on, download() starts it again when it finishes.
		/// </summary>
		private void do_on_timer_once()
		{
			this.ticks = 0;
			this.list_Sec.Clear();
			this.m_tip_timer.Stop();
			this.tb_box.Clear();
			this.list_grid_data.Clear();
			Thread thread = new Thread(download);
			thread.Start();
		}
		List<Field> ReqFileds = new List<Field>() { QuoteFields.security_name };
		/// <summary>
		/// Runs on a worker thread. Any exception from download_url is caught and shown as a
		/// failure status through the dispatcher, and the timer restart below follows in both
		/// cases.
		/// </summary>
		private void download()
		{
			try
			{
				download_url();				
			}
			catch (Exception ideleteexception)
			{
				this.Dispatcher.Invoke(() => {
					this.tb.Text = "更新失败";
				}, DispatcherPriority.Send);
			}
			if (this.is_on_timer)
			{
				// Stop then Start resets the interval, so the wait is counted from the end of this
				// run, not from the last tick.
				this.m_tip_timer.Stop();
				this.m_tip_timer.Start();
			}
		}
		private void download_url()
		{

		}

		/// <summary>
		/// Reads a user-chosen text file of comma-separated trades and sums, per code, the amounts
		/// of trades at 9:25 of at least 300,000: direction "1" adds, "-1" subtracts, other
		/// directions are ignored. Codes whose net exceeds 1,000,000 are printed to tb_box in units
		/// of 10,000. Example: buys of 800,000 and 500,000 and a sell of 200,000 net 1,100,000 and
		/// print as 110.
		/// </summary>
		private void anylsis_jingjia()
		{
			OpenFileDialog openfile = new OpenFileDialog
			{
				Title = "加载涨停文件",
				DefaultExt = "txt",
				Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
				RestoreDirectory = true
			};
			Dictionary<string, double> dic = new Dictionary<string, double>();
			this.tb_box.Clear();
			if (openfile.ShowDialog() == true)
			{
				using (FileStream fs = new FileStream(openfile.FileName, FileMode.Open))
				{
					StreamReader sr = new StreamReader(fs, Encoding.Default);
					string str = "";

					// Lines with fewer than six fields are skipped; a non-numeric time or amount
					// makes Convert throw, and nothing in this method catches it.
					while ((str = sr.ReadLine()) != null)
					{
						string[] str_str = str.Split(',');
						if (str_str.Length >= 6)
						{
							string time = str_str[0];
							string code = str_str[1];
							string fx = str_str[2];
							string b_v = str_str[4];
							string zhu_v = str_str[5];
							// IndexOf(...) != 0 means the code does not start with that text, so
							// codes starting with 1, 5 or 01 are dropped.
							if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("01") != 0)
							{
								DateTime time1 = converter.to_datetime(Convert.ToInt64(time), -28800, false);
								if (time1.Hour == 9 && time1.Minute == 25)
								{
									double number = Convert.ToDouble(b_v);
									if (number >= 300000)
									{
										double zhengli = 0;
										// TryGetValue leaves zhengli at 0 for a code not seen yet,
										// so the first trade starts the sum.
										dic.TryGetValue(code, out zhengli);
										if (fx == "1")
										{
											dic[code] = zhengli + number;
										}
										else if (fx == "-1")
										{
											dic[code] = zhengli - number;
										}
									}
								}
							}
						}
					}
					foreach (var item in dic)
					{
						if (item.Value > 1000000)
						{
							tb_box.AppendText(item.Key + "  买入" + (item.Value / 10000).ToString("F0") + "万元 \r\n");
						}
					}

				}
			}
		}
		/// <summary>
		/// Scans each file directly inside a chosen folder and writes every active buy (direction
		/// "1") of at least 20,000,000, for codes not starting with 1, 5, 9 or 01, to over_2000.txt
		/// in the application folder. FileMode.Create replaces earlier output. Each line holds the
		/// converted time as MMddHHmm, the code and the amount in units of 10,000; 25,000,000
		/// prints as 2500.
		/// </summary>
		private void find_big_trade_over_2000()
		{
			System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.Description = "选择文件夹";
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				using (FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "//over_2000.txt", FileMode.Create))
				{
					using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
					{
						foreach (string currentFile in Directory.GetFiles(dialog.SelectedPath))
						{
							using (FileStream tfs = new FileStream(currentFile, FileMode.Open))
							{
								StreamReader tsr = new StreamReader(tfs, Encoding.Default);
								string str = "";

								while ((str = tsr.ReadLine()) != null)
								{
									string[] str_str = str.Split(',');
									if (str_str.Length >= 6)
									{
										string time = str_str[0];
										string code = str_str[1];
										string fx = str_str[2];
										string b_v = str_str[4];
										string zhu_v = str_str[5];
										if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("9") != 0 && code.IndexOf("01") != 0)
										{
											DateTime time1 = converter.to_datetime(Convert.ToInt64(time), -28800, false);
											double number = Convert.ToDouble(b_v);
											if (number >= 20000000)
											{
												if (fx == "1")
												{
													sw.WriteLine(time1.ToString("MMddHHmm") + "  " + code + "  买入" + (number / 10000).ToString("F0") + "万元");
												}
											}
										}
									}
								}
							}

						}
					}
				}
			}
		}
		/// <summary>
		/// Streams the response of a GET on url into a .temp file in a temp folder beside path,
		/// then moves it to path. Returns true on success and false on any exception, including a
		/// failed move. File.Move throws when path already exists, so the target must be free.
		/// </summary>
		public bool HttpDownload(string url, string path)
		{
			string tempPath = Path.GetDirectoryName(path) + @"\temp";
			Directory.CreateDirectory(tempPath);  //创建临时文件目录 
			string tempFile = tempPath + @"\" + Path.GetFileName(path) + ".temp"; //临时文件
			// A leftover temp file is deleted first. If the delete fails, the error is ignored,
			// and the stream below opens in Create mode, so old bytes are not kept.
			if (File.Exists(tempFile)) {
				try
				{
					File.Delete(tempFile);
				}
				catch (Exception ex)
				{

				}
			}

			FileStream fs = null;
			HttpWebResponse result = null;
			try
			{
				// FileShare.ReadWrite lets other handles open the temp file while it is being
				// written.
				fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

				result = (WebRequest.Create(url) as HttpWebRequest).GetResponse() as HttpWebResponse;
				Stream stream = result.GetResponseStream();
				// Copies in 1024-byte chunks until Read returns 0, which marks the end of the
				// response.
				byte[] bArr = new byte[1024];
				int size = stream.Read(bArr, 0, bArr.Length);
				while (size > 0)
				{
					fs.Write(bArr, 0, size);
					size = stream.Read(bArr, 0, bArr.Length);
				}
				// The file stream is closed before File.Move, since a file this process still
				// holds open cannot be moved. The finally block closes again; closing an already
				// closed stream or response has no further effect.
				fs.Close();
				stream.Close();
				result.Close();

				File.Move(tempFile, path);
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
			finally
			{
				if (fs != null)
					fs.Close();
				if (result != null)
					result.Close();
			}
		}
		/// <summary>
		/// Builds an XML share document: a root element named by Function with version, message and
		/// time attributes, and a data element holding one item per list_Sec entry with market,
		/// code and the name found in dic_sec_to_name; price and security_info are written empty.
		/// The message joins the picked date, limit_money and a fixed suffix, so a threshold of
		/// 3000 appears as 3000 before that suffix. Needs a selected date, like the block button.
		/// </summary>
		private string CreateHuaCodeSharedContent()
		{

			XmlDocument xmldoc = new XmlDocument();
			xmldoc.AppendChild(xmldoc.CreateXmlDeclaration("1.0", "utf-8", ""));

			XmlElement root = xmldoc.CreateElement(Function);
			xmldoc.AppendChild(root);
			string message = picker.SelectedDate.Value.ToString("MM月dd日") + limit_money.ToString()+"万大单分享";
			root.SetAttribute("version", "0");
			root.SetAttribute("message", message);
			root.SetAttribute("time", picker.SelectedDate.Value.ToString("MM月dd日"));
			XmlElement inputElement = xmldoc.CreateElement("data");
			foreach (Security security in list_Sec)
			{
				XmlElement itemElement = xmldoc.CreateElement("item");
				itemElement.SetAttribute("weldalio_market", security.Market.ToString());
				itemElement.SetAttribute("code", security.Code.ToString());
				string name = "";
				dic_sec_to_name.TryGetValue(security, out name);
				itemElement.SetAttribute("name", name);
				itemElement.SetAttribute("price", "");
				itemElement.SetAttribute("security_info", "");
				inputElement.AppendChild(itemElement);
			}
			root.AppendChild(inputElement);
			return xmldoc.InnerXml;
		}
		/// <summary>
		/// 分析所有的代码
		/// </summary>
		private void anylsis_all_code()
		{
			try
			{
				this.Dispatcher.Invoke(() => {
					this.tb.Text = "下载深圳";
				});
				// The file name ends with str_date, so the picker's date selects which day is
				// fetched.
				string url = "http://tradefiles.example:1080/select/sourceFile/sz_"+str_date+ ".txt";
				this.Dispatcher.Invoke(() => {
					tb_box.AppendText("股票名称" + "\t" + "净流入" + "\t" + "买入笔数"+"\t"+"卖出笔数" + "\r\n");
					tb_box.ScrollToEnd();
				});
				download_url_for_all_code(url, true);
				this.Dispatcher.Invoke(() => {
					this.tb.Text = "下载上证";
				});
				url = "http://tradefiles.example:1080/select/sourceFile/sh_" + str_date + ".txt";
				download_url_for_all_code(url, false);	
			}
			catch (Exception ideleteexception)
			{
				this.Dispatcher.Invoke(() => {
					this.tb.Text = "更新失败";
				}, DispatcherPriority.Send);
			}		
		}
		/// <summary>
		/// Fetches url synchronously on the calling thread, shows the elapsed seconds, then keeps
		/// trades whose code does not start with 1, 5, 9, 01 or 20 and whose amount is at least
		/// limit_money * 10000. Kept trades are grouped per code, buys positive and sells negative,
		/// and one tab-separated line per code goes to tb_box. is_first selects the market label
		/// and clears tb_box before the first market.
		/// </summary>
		private void download_url_for_all_code(string url, bool is_first)
		{
			DateTime now = DateTime.Now;
			System.Net.WebClient MyWebClient = new System.Net.WebClient();
			byte[] pageData = MyWebClient.DownloadData(url);
			string out_put = "下载完成，用时:" + (DateTime.Now - now).TotalSeconds.ToString() + "秒";
			string pageHtml = Encoding.Default.GetString(pageData);
			if (is_first) {
				out_put = "深圳" + out_put;
				this.Dispatcher.Invoke(() => {
					tb_box.Clear();
					this.tb.Text = out_put;
				}, DispatcherPriority.Send);
			}
			else {
				out_put = "上证" + out_put;
				this.Dispatcher.Invoke(() => {
					this.tb.Text = out_put;
				}, DispatcherPriority.Send);
			}
			Dictionary<string, List<KeyValuePair<string, double>>> dic_result = new Dictionary<string, List<KeyValuePair<string, double>>>();
			try
			{
				if (string.IsNullOrEmpty(pageHtml))
					return;
				// Replacing \n with @ and splitting on @ yields one entry per line; a \r before
				// each \n stays at the end of that line's last field.
				pageHtml = pageHtml.Replace("\n", "@");
				string[] array_date = pageHtml.Split('@');
				if (is_first)
				{
					this.Dispatcher.Invoke(() => {
						this.tb.Text = "解析深圳";
					});
				}
				else
				{
					this.Dispatcher.Invoke(() => {
						this.tb.Text = "解析上证";
					});
				}
				foreach (string input in array_date)
				{
					string[] str_str = input.Split(',');
					if (str_str.Length >= 6)
					{
						string time = str_str[0];
						string code = str_str[1];
						string fx = str_str[2];
						string b_v = str_str[4];
						string zhu_v = str_str[5];
						if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("9") != 0 && code.IndexOf("01") != 0 && code.IndexOf("20") != 0)
						{
							DateTime time1 = converter.to_datetime(Convert.ToInt64(time), -28800, false);
							double number = Convert.ToDouble(b_v);
							// Example: with limit_money 3000 the cut-off is 30,000,000, so a trade
							// of 35,000,000 passes and one of 25,000,000 is dropped.
							if (number >= limit_money * 10000)
							{
								List<KeyValuePair<string, double>> value = null;
								if (!dic_result.TryGetValue(code, out value))
									value = new List<KeyValuePair<string, double>>();
								// Direction "1" (active buy) and "2" (passive buy) add +amount,
								// "-1" (active sell) and "-2" (passive sell) add -amount, each
								// only while its check box flag is on. Each label carries the
								// converted time.
								if (fx=="1"&&zm)
								{
									KeyValuePair<string, double> item = new KeyValuePair<string, double>(time1.ToString("MM月dd日HH:mm")+"  主动买入", number );
									value.Add(item);
								}
								else if (fx=="2" && bm)
								{
									KeyValuePair<string, double> item = new KeyValuePair<string, double>(time1.ToString("MM月dd日HH:mm") + "  被动买入", number);
									value.Add(item);
								}
								else if (fx=="-1" && zm1)
								{
									KeyValuePair<string, double> item = new KeyValuePair<string, double>(time1.ToString("MM月dd日HH:mm") + "  主动卖出", -number);
									value.Add(item);
								}
								else if (fx == "-2" && bm1)
								{
									KeyValuePair<string, double> item = new KeyValuePair<string, double>(time1.ToString("MM月dd日HH:mm") + "  被动卖出", -number);
									value.Add(item);
								}
								// The list is stored even when no branch added to it, so a code
								// whose big trades were all filtered out by direction still prints
								// a row with 0 total and 0 counts.
								dic_result[code] = value;
							}
						}
					}
				}
				
			}
			catch (Exception ideleteexception)
			{
				// Rethrows with the original stack, so the failure reaches the catch in
				// anylsis_all_code.
				throw;
			}
			// For each code, total is the signed sum, count counts non-negative entries and count1
			// negative ones. Example: an active buy of 35,000,000 and an active sell of 32,000,000
			// give total 3,000,000, printed as 300 in units of 10,000, with counts 1 and 1.
			foreach (var item in dic_result)
			{
				string code = item.Key;
				List<KeyValuePair<string, double>> list_Value =item.Value;
				int count =0;
				int count1 = 0;
				double total = 0;
				foreach (var item1 in list_Value)
				{
					total += item1.Value;
					if (item1.Value >=0)
						count++;
					else
						count1++;
				}
				string show_text ="";
				show_text = code+ "\t" + (total / 10000).ToString("F0")+"\t"+ count.ToString()+"\t"+ count1.ToString() + "\r\n";

				// Each row is appended through its own dispatcher call; show_text is a fresh local
				// per iteration, so each closure appends its own line.
				this.Dispatcher.Invoke(() => {
					
					tb_box.AppendText(show_text);
					tb_box.ScrollToEnd();
				});
			}
			this.Dispatcher.Invoke(() => {
				this.tb.Text = "最后更新时间" + DateTime.Now.ToString("HH:mm:ss");
			}, DispatcherPriority.Send);

		}
		/// <summary>
		/// Orders DateTime values latest first by comparing Ticks; equal values return 1, not 0.
		/// </summary>
		public class MySort : IComparer<DateTime>
		{
			public int Compare(DateTime x, DateTime y)
			{
				var t1 = x.Ticks;
				var t2 = y.Ticks;
				if (t1 > t2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
		}
		/// <summary>
		/// Calls the same one-shot download as the constructor's button.
		/// </summary>
		private void OnDownloadOnceClick(object sender, RoutedEventArgs e)
		{
			this.do_on_timer_once();
		}
		private void OnTimerButtonClick(object sender, RoutedEventArgs e)
		{
			this.do_on_timer();
		}

		private void OnAddToBlockClick(object sender, RoutedEventArgs e)
		{
			string block_name = this.picker.SelectedDate.Value.ToString("MM月dd日2000万大单");
			Block block = Weldalio.Sdk.Helpers.ShowCreateNewBlockWindow((Weldalio.UI.Controls.WeldalioWindow)Application.Current.MainWindow, block_name);
			if (!block.IsBad)
			{
				BlockStockManager.current.AddBlock(block.name, block.id);
				if (this.list_Sec.Count > 0)
				{
					BlockStockManager.current.AddSecurityToBlock(block.id, this.list_Sec);
					BlockStockManager.current.NotifyUpdate();
				}
			}
		}

		/// <summary>
		/// A cleared picker leaves str_date at its last value.
		/// </summary>
		private void Picker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
		    if (this.picker.SelectedDate.HasValue)
		        this.str_date = this.picker.SelectedDate.Value.ToString("yyyyMMdd");
		}

		/// <summary>
		/// Unparsable text keeps the previous threshold.
		/// </summary>
		private void OnLimitMoneyChanged(object s1, TextChangedEventArgs e1)
		{
			if (double.TryParse(this.number_box.Text, out double money))
				this.limit_money = money;
		}

		/// <summary>
		/// Finds the selected row's code by fuzzy search and, on a valid first result, opens the
		/// quotation page and casts that security.
		/// </summary>
		private async void OnGridDoubleClick(object sender, MouseButtonEventArgs e)
		{
			string code = (this.data_grid.SelectedItem as BigTradeTableClass).code;
			List<string> lists = new List<string>();
			lists.Add(code);
			SearchLikeSecurityReplyData ddd = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(lists, "", null));
			if (ddd.securities.Count > 0)
			{
				Security security = ddd.securities[0];
				if (!Security.IsNullOrBad(security))
				{
					KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs() { block = Blocks.iWencai, securities = ddd.securities, new_security = security, from_type = where_from_type.mouse_go };
					Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
					ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
				}
				e.Handled = true;
			}
		}

		private void OnGridLoaded(object s1, RoutedEventArgs e1)
		{
			var view = CollectionViewSource.GetDefaultView(this.data_grid.ItemsSource);
			view.SortDescriptions.Clear();
			view.SortDescriptions.Add(new SortDescription("time", ListSortDirection.Descending));

		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			this.m_tip_timer.Stop();
		}

		/// <summary>
		/// Clears the shared lists and text box, starts a download, then stops the timer so that
		/// only download() restarts it.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			this.list_Sec.Clear();
			this.list_grid_data.Clear();
			this.tb_box.Clear();
			Thread thread = new Thread(this.download);
			thread.Start();
			this.m_tip_timer.Stop();
		}

		private void OnZmChecked(object sender, RoutedEventArgs e)
		{
			this.zm = true;
		}

		private void OnZmUnchecked(object sender, RoutedEventArgs e)
		{
			this.zm = false;
		}

		private void OnZm1Checked(object sender, RoutedEventArgs e)
		{
			this.zm1 = true;
		}

		private void OnZm1Unchecked(object sender, RoutedEventArgs e)
		{
			this.zm1 = false;
		}

		private void OnBmChecked(object sender, RoutedEventArgs e)
		{
			this.bm = true;
		}

		private void OnBmUnchecked(object sender, RoutedEventArgs e)
		{
			this.bm = false;
		}

		private void OnBm1Checked(object sender, RoutedEventArgs e)
		{
			this.bm1 = true;
		}

		private void OnBm1Unchecked(object sender, RoutedEventArgs e)
		{
			this.bm1 = false;
		}

		private void OnGridColumnsGenerated(object sender, EventArgs e)
		{
			this.data_grid.Columns[0].Width = 70;
			this.data_grid.Columns[1].Width = 72;
			this.data_grid.Columns[2].Width = 82;
			this.data_grid.Columns[3].Width = 97;
		}
		/// <summary>
		/// Keyed by DateTime with the default ascending comparer.
		/// </summary>
		SortedDictionary<DateTime, BigTradeTableClass> dic_time_to_value = new SortedDictionary<DateTime, BigTradeTableClass>();
		/// <summary>
		/// Per-code totals for the four trade directions, an overall total and the detail entries;
		/// the constructor assigns its arguments in the order active buy, active sell, passive buy,
		/// passive sell, total, list.
		/// </summary>
		public class table_class
		{
			public double Zhudong_Buy;
			public double Zhudong_Sell;
			public double BeiDong_Buy;
			public double BeiDong_sell;
			public double total;
			public List<big_trade_detail_class> list_Value;
			public table_class(double zb, double zs, double bb, double bs, double to, List<big_trade_detail_class> Value)
			{
				Zhudong_Buy = zb;
				Zhudong_Sell = zs;
				BeiDong_Buy = bb;
				BeiDong_sell = bs;
				total = to;
				list_Value = Value;
			}
		}
		/// <summary>
		/// One grid row. Only the five properties become columns; code is a public field, so it
		/// gets no column but still gives the double-click handlers the code to look up. The
		/// constructor's argument order (time, direction, money, ave, name, code) differs from the
		/// property order.
		/// </summary>
		public class BigTradeTableClass
		{
			[Display(Name = "时间")]
			public string time { get; set; }
			[Display(Name = "股票代码")]
			public string ave { get; set; }
			[Display(Name = "股票名称")]
			public string name { get; set; }
			[Display(Name = "方向")]
			public string fang_xiang { get; set; }
			[Display(Name = "金额")]
			public string money { get; set; }
			public string code;
			public BigTradeTableClass(string ti, string fx, string mo, string av, string nam,string co)
			{
				time = ti;
				fang_xiang = fx;
				money = mo;
				ave = av;
				name = nam;
				code = co;
			}
		}
		/// <summary>
		/// Element name for the root of the XML built by CreateHuaCodeSharedContent.
		/// </summary>
		string Function = "BlockShare";

	}

}
