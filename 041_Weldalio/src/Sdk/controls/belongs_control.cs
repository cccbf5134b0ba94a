/*
 * Shows, for one security, the blocks it belongs to in a read-only DataGrid, with a bar underneath
 * holding a linking checkbox and a hint text. Setting `security` clears the grid's sort state and
 * calls do_request. do_request adds a favourites row if the security is in the user's favourites,
 * then asks the block server for the security's blocks. handle_block_request parses that reply
 * into BlockTable rows and requests the rise percentage of each block index, and
 * handle_realtime_request writes those values in and rebuilds the rows. `list_data` is the grid's
 * ItemsSource and is always changed in place, and the column-sorting fields carry the state of the
 * custom sort between clicks. Double-clicking a row goes to the favourites page or to the market
 * page for that block.
 */
using Weldalio.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{

	public class belongs_control : UserControl, IBelongsConfigurable, ISecuritySettable
	{

		#region CONSTRUCTOR

		/// <summary>
		/// 板块列表状态栏
		/// </summary>
		public belongs_control()
		{
			// Must run before the layout below, because it binds list_data and hooks the column
			// events before data_grid is added to the DockPanel.
			InitGrid();

			#region "UI"

			DockPanel dp = new DockPanel();
			DockPanel dp2 = new DockPanel { VerticalAlignment = VerticalAlignment.Center };
			CheckBox cb = new CheckBox { Content = "进行代码联动" };
			cb.VerticalAlignment = VerticalAlignment.Center;
			cb.VerticalContentAlignment = VerticalAlignment.Center;
			Button btn_close = new Button { Content = "关闭", Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(0, 1, 2, 1) };
			btn_close.Click += (sender, e) =>
			{
				((this.Parent) as WeldalioWindow).Close();
			};
			dp2.AddChild(cb, Dock.Left);
			// Set before the Checked and Unchecked handlers are attached, so this initial value
			// does not fire them; _isConnected already starts as true.
			cb.IsChecked = true;
			cb.Checked += (sender, e) =>
				{
					_isConnected = true;
				};
			cb.Unchecked += (sender, e) =>
				{
					_isConnected = false;
				};
			dp2.AddChild(new TextBlock { Text = "双击进行查看板块" }, Dock.Right);
			// Without this the hint text would fill the rest of the bar instead of staying docked
			// to the right.
			dp2.LastChildFill = false;
			Border border = new Border { BorderThickness = new Thickness(1) };
			border.SetBorderBrushKey("Brush.GridLine");
			border.SetBackgroundKey("Brush.DataGridHeader");
			border.Child = dp2;
			border.Height = 36;
			dp.AddChild(data_grid, Dock.Top);
			dp.AddChild(border, Dock.Bottom);
			// Keeps the 36-high status border at the bottom instead of stretching it to fill the
			// space left by the grid.
			dp.LastChildFill = false;

			Padding = new Thickness(5, 5, 5, 5);
			Content = dp;
			#endregion

		}
		/// <summary>
		/// Follows the checkbox state; in this class it is written only by the two checkbox
		/// handlers and the IsConnected setter.
		/// </summary>
		private bool _isConnected = true;

		public bool IsConnected
		{
			get { return _isConnected; }
			set { _isConnected = value; }
		}

		#endregion CONSTRUCTOR

		#region FIELDS
		/// <summary>
		/// 是否已完成请求
		/// </summary>
		private bool _is_requested = false;

		private int _current_row = 0;

		/// <summary>
		/// Bound as the grid's ItemsSource in InitGrid; every rebuild clears or edits this same
		/// instance so the grid and its default collection view stay attached to it.
		/// </summary>
		private ObservableCollection<BlockTable> list_data = new ObservableCollection<BlockTable>();

		public DataGrid data_grid = new DataGrid { IsReadOnly = true, CanUserSortColumns = true };

		public Requestor belongs_requestor;

		/// <summary>
		/// 列排序使用到的变量
		/// </summary>
		private DataGridColumn last_column = null;//保存最后排序的列
		/// <summary>
		/// Used only by CustomSorting to decide whether the next click on the same column flips the
		/// direction.
		/// </summary>
		private ListSortDirection lastSortDirection;//保存最后排序的方向
		private string lastSortMemberPath;//最后排过序的列名

		//安全对象
		private Security _security = Security.bad_value;
		//名称
		private string _securityname = string.Empty;
		//布尔
		private bool _isExposed = true;
		#endregion FIELDS

		#region SECURITY

		/// <summary>
		/// 安全对象
		/// </summary>
		public Security security
		{
			get { return _security; }
			set
			{
				// A bad security is ignored, so the previous security and the rows already shown
				// stay in place.
				if (value.IsBad) return;
				// Runs before the equality check, so sort arrows and sort descriptions are cleared
				// even when the same security is set again.
				ResetHeader();
				// Same security: no new request is sent; only the favourites row is added or
				// removed and the category sort is put back.
				if (_security == value)
				{
					refreshSelfstock();
					return;
				}
				_security = value;

				// When the control is hidden the new security is stored but nothing is fetched
				// until StartDataFeed is called.
				if (!this.IsVisible)
					return;

				StartDataFeed();
			}
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string securityName
		{
			get { return _securityname; }
			set { _securityname = value; }
		}
		/// <summary>
		/// 是否展示
		/// </summary>
		public bool IsExposed
		{
			get { return _isExposed; }
			set { _isExposed = value; }
		}

		public void StartDataFeed()
		{
			if (_security.IsBad) return;
			// Any exception from do_request is caught here, and belongs_requestor keeps its
			// earlier value.
			try
			{
				belongs_requestor = do_request();
			}
			catch (Exception)
			{
			}
		}

		#endregion SECURITY

		#region REQUEST ACTION

		/// <summary>
		/// 重置表头
		/// </summary>
		private void ResetHeader()
		{
			// Sorting is applied through the default view of list_data, so this is where stored
			// sort descriptions are dropped.
			var options = System.Windows.Data.CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
			if (options != null && options.SortDescriptions != null)
			{
				options.SortDescriptions.Clear();
				foreach (DataGridColumn column in data_grid.Columns)
				{
					// Every header is a DataGridColumnHeader because the AutoGeneratingColumn
					// handler in InitGrid creates them that way.
					var header = column.Header as DataGridColumnHeader;
					var name = header.Content.ToString();
					name = name.Replace("↑", "");
					name = name.Replace("↓", "");
					header.Content = name;
					column.SortDirection = null;
				}
				// Cleared so the next Sorting event does not try to strip an arrow from a header
				// that is already clean.
				last_column = null;
			}
		}

		/// <summary>
		/// 默认排序方式
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		private ObservableCollection<BlockTable> DefaultSorting(List<BlockTable> list)
		{
			//1.先移除自选股以外的项
			var eliminate = list_data.Where(it => it.Category != Category.自选股).ToList<BlockTable>();
			// Every row except the favourites row is removed, so that row keeps its place at index
			// 0 while the new rows are appended after it.
			foreach (var item in eliminate)
			{
				list_data.Remove(item);
			}
			//先添加后排序，否则刘海显示有问题
			foreach (var item in list.OrderBy(it => (int)it.Category).ThenBy(it => it.name).ToList<BlockTable>().Distinct())
			{
				list_data.Add(item);
			}
			return list_data;
		}
		private void refreshSelfstock()
		{
			//添加自选股入口，获取自选股个数
			var result = DataService.Current.Provider.selfstock.query();
			// Membership is decided by comparing code strings, so the favourites row appears only
			// when the current security's code is among the query results.
			bool isAdd = result.Any(it => it.code.ToString().Equals(_security.code.ToString()));
			bool hadAdd = list_data.Any(it => it.name.ToString().Equals("自选股"));
			//若添加但没展示
			if (isAdd && !hadAdd)
			{
				// The row's count is the total number of favourites, not a number of blocks.
				list_data.Insert(0, new BlockTable { name = "自选股", Category = Category.自选股, num = result.Count(), increase = "--" });
			}
			//若取消又展示
			else if (!isAdd & hadAdd)
			{
				BlockTable existBlock = list_data.FirstOrDefault(it => it.name.ToString().Equals("自选股"));
				list_data.Remove(existBlock);
			}
			// Unlike DefaultSorting, this orders the view through a sort description on Category
			// and leaves list_data in its current order.
			var active_sub_page = System.Windows.Data.CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
			active_sub_page.SortDescriptions.Clear();
			//按类别排序
			active_sub_page.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
		}
		/// <summary>
		/// 处理存储涨幅值的数据并排序
		/// </summary>
		/// <param name="__"></param>
		/// <param name="data2"></param>
		private void handle_realtime_request(Requestor __, ReplyData data2)
		{
			// The rows built in handle_block_request travel as user_data, so the reply is matched
			// against those rows and not against list_data.
			var temp_list = (__.request_args as Quotes.RealtimeRequestArgs).user_data as List<BlockTable>;
			var results = (data2 as Quotes.RealtimeReplyData).data;
			foreach (var item in results)
			{
				//查找对应自选股及其涨幅
				BlockTable existBlock = temp_list.FirstOrDefault(it => it.IndexCode == item.Key.ToString());
				if (existBlock != null)
				{
					//fieldvalue不为空
					FieldValue temp_wz = item.Value[QuoteField.rise_percentage];
					if (!(temp_wz.IsBad))
					{
						// increase_value holds the number used for sorting (the template column's
						// SortMemberPath), and increase holds the formatted text shown and
						// coloured in the cell.
						existBlock.increase_value = Double.Parse(item.Value[QuoteField.rise_percentage].ToString());
						//存储涨幅值和显示涨幅值不同增加，1.计算排序，2.存储数据，不用转换回ulong
						existBlock.increase = FieldTextConverter.Convert(item.Key, QuoteField.security_name, item.Value[QuoteField.rise_percentage].ToString(), FieldValueFormat.percentage);
						//当传入的数据为"--",计算结果也为"--";
						if (string.IsNullOrEmpty(temp_wz.ToString()))
						{
							existBlock.increase = "--";
						}
					}
					else
					{
						existBlock.increase = "--";
					}
				}
			}
			// Rows are appended to list_data only now, after their values are filled in, in
			// category and name order.
			DefaultSorting(temp_list);
			_is_requested = true;
			GC_Timer_Instance.GetInstance().AddNewRequest(__);
		}
		/// <summary>
		/// 板块的安全对象请求
		/// </summary>
		/// <param name="a"></param>
		/// <param name="data"></param>
		private void handle_block_request(Requestor a, ReplyData data)
		{

			// The reply is a list of records separated by ';', each with comma-separated fields:
			// block id, name, index code, stock count and category code, as in the sample below.
			string[] dataGroup = (data as Quotes.BlockServerIndustyReplyData)._data.Split(';');
			_current_row = 0;
			List<BlockTable> temp_list = new List<BlockTable>();

			for (int i = 0; i < dataGroup.Length; i++)
			{
				// Empty records and the "0,,,0" record are skipped.
				if (dataGroup[i] != "0,,,0" && !string.IsNullOrEmpty(dataGroup[i]))
				{
					string[] tempGroup = dataGroup[i].Split(',');
					BlockTable dataPacket = new BlockTable();
					// A record with an empty name is dropped; the others must have at least five
					// fields and a numeric count, or indexing or Int32.Parse throws.
					if (!string.IsNullOrEmpty(tempGroup[1]))
					{
						//204997,香港,URFIHK10,69,1,1, 
						dataPacket.BlockId = tempGroup[0];
						dataPacket.name = tempGroup[1].Trim();
						dataPacket.IndexCode = tempGroup[2];
						dataPacket.num = Int32.Parse(tempGroup[3]);
						// Category codes 0 to 3 are mapped; any other code leaves Category at its
						// default value.
						if (tempGroup[4] == "0")
							dataPacket.Category = Category.其他;
						else if (tempGroup[4] == "1")
							dataPacket.Category = Category.行业;
						else if (tempGroup[4] == "2")
							dataPacket.Category = Category.地域;
						else if (tempGroup[4] == "3")
							dataPacket.Category = Category.概念;
						temp_list.Add(dataPacket);
					}
				}
			}
			List<Security> temp_securitylist = new List<Security>();

			//获取指数的market,code获取个股数据
			foreach (var item in temp_list)
			{
				string indexCode = item.IndexCode;
				// Only index codes containing "URFI" are quoted: the first four characters become
				// the market and the rest the code, so "URFIHK10" gives market "URFI" and code
				// "HK10".
				if (indexCode.Contains("URFI"))
				{
					string marketName = indexCode.Substring(0, 4);
					string codeNumber = indexCode.Substring(4).Trim();
					temp_securitylist.Add(new Security(new Market(marketName), new Code(codeNumber)));

				}
			}
			var field = new List<Field>();
			field.Add(QuoteField.rise_percentage);
			// When there is at least one index to quote, adding the rows waits for the realtime
			// reply; otherwise they are added now without rise values.
			if (temp_securitylist.Count() != 0)
			{
				var minimumRequest = new Quotes.RealtimeRequestArgs(temp_securitylist, field);
				minimumRequest.user_data = temp_list;
				DataService.Current.Provider.SendRequest(minimumRequest).DoneUI(handle_realtime_request);
			}

			else
			{
				DefaultSorting(temp_list);
			}
			GC_Timer_Instance.GetInstance().AddNewRequest(a);
		}

		/// <summary>
		/// 执行请求
		/// </summary>
		/// <returns></returns>
		private Requestor do_request()
		{
			// The grid is emptied before the request goes out, so old rows never mix with the new
			// security's rows.
			list_data.Clear();

			var args = new Quotes.BlockServerRequestReleatedBlockIdArgs(_security, Quotes.BlockServerFuncType.get_sercurity_belongs_block);
			var requestor = DataService.Current.Provider.SendRequest(args);
			//添加自选股入口，获取自选股个数
			var result = DataService.Current.Provider.selfstock.query();
			bool isep = result.Any(it => it.code.ToString().Equals(_security.code.ToString()));
			if (isep)
			{
				// This row is inserted before the block reply arrives; DefaultSorting later keeps
				// it at the top.
				list_data.Insert(0, new BlockTable { name = "自选股", Category = Category.自选股, num = result.Count(), increase = "--" });
			}

			// handle_block_request runs once the block server replies; the returned requestor is
			// stored in belongs_requestor.
			requestor.DoneUI(handle_block_request);
			//加载数据用来查看是否有涨幅
			return requestor;
		}
		#endregion REQUEST ACTION

		#region  DATAGRID AND HEADER

		/// <summary>
		/// 初始化列表
		/// </summary>
		private void InitGrid()
		{
			data_grid.Height = 381;
			data_grid.ItemsSource = list_data;

			data_grid.AutoGeneratingColumn += (sender, e) =>
			{
				string name = e.PropertyName;
				// The column header text comes from the property's DisplayAttribute Name when
				// there is one, and falls back to the property name.
				var property = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
				if (property != null)
				{
					var attr = property.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
					if (attr != null)
						name = attr.Name;
				}
				// Headers are real DataGridColumnHeader objects so the Sorting handler and
				// ResetHeader can append and strip the arrow text in Content.
				var header = new DataGridColumnHeader { Content = name };
				//设置表头信息(在数据之前，可以确保)
				HorizontalAlignment temp_alignment = HorizontalAlignment.Left;

				if (e.PropertyName == "num" || e.PropertyName == "increase")
				{
					//涨幅和个数需要右对齐
					temp_alignment = HorizontalAlignment.Right;
					if (e.PropertyName == "num")
					{
						Style tblHeaderStyle = new Style(typeof(TextBlock));
						Setter tblHeaderPropertySetter = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right);
						tblHeaderStyle.Setters.Add(tblHeaderPropertySetter);
						(e.Column as DataGridTextColumn).ElementStyle = tblHeaderStyle;
					}
					if (e.PropertyName == "increase")
					{
						Style tblHeaderStyle = new Style(typeof(TextBlock));
						Setter tblHeaderPropertySetter = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
						tblHeaderStyle.Setters.Add(tblHeaderPropertySetter);
						(e.Column as DataGridTextColumn).ElementStyle = tblHeaderStyle;
						//采用返回模板的方式
						DataGridTemplateColumn column = new DataGridTemplateColumn();
						DataTemplate template = new DataTemplate();
						//列元素基本上是TextBlock多一点
						FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
						Binding background = new System.Windows.Data.Binding(e.PropertyName);
						background.Converter = new cell_color_converter();

						Binding binding = new System.Windows.Data.Binding(e.PropertyName);

						factory.SetValue(TextBlock.TextProperty, binding);
						//采用改变背景色的方式
						factory.SetValue(TextBlock.ForegroundProperty, background);
						factory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
						template.VisualTree = factory;
						column.CellTemplate = template;
						column.CanUserSort = true;
						column.SortMemberPath = "increase_value";
						e.Column = column;


					}

				}
				// These columns are hidden from view: they hold ids and the numeric sort key.
				if (e.PropertyName == "BlockId" || e.PropertyName == "IndexCode" || e.PropertyName == "increase_value")
				{
					e.Column.Visibility = Visibility.Collapsed;
				}
				if (e.PropertyName == "name")
				{
					e.Column.CanUserSort = false;
				}

				header.SetValue(Control.HorizontalContentAlignmentProperty, temp_alignment);
				e.Column.Header = header;
			};
			//添加单击背景色
			data_grid.SelectionChanged += (sender, e) =>
			{
				if (data_grid.SelectedIndex < 0)
					return;
				// ContainerFromIndex returns null when the row has no generated container, so the
				// handler stops in that case.
				var row = data_grid.ItemContainerGenerator.ContainerFromIndex(data_grid.SelectedIndex) as DataGridRow;
				if (row == null)
					return;
				GetVisualChild<DataGridCellsPresenter>(row);

			};

			data_grid.MouseDoubleClick += (sender, e) =>
			{
				KeyboardElfResultCastArgs temp_arg = new KeyboardElfResultCastArgs();
				location_security_args args1 = new location_security_args(_security, where_from_type.is_from_belongs);

				BlockTable selectedRow = data_grid.SelectedItem as BlockTable;
				if (selectedRow != null)
				{
					// Favourites open the favourites page, category 其他 does nothing, and the other
					// categories open the market page with the matching block.
					Category temp_enum = selectedRow.Category;
					//选中的是自选股
					if (temp_enum == Category.自选股)
					{
						//自选股删除"是从板块界面打开的自选股股界面
						args1.target_block = new Block(-1, "自选股");
						//自选股板块的id传-1
						temp_arg.block = Blocks.my_favourite;
						temp_arg.from_type = where_from_type.is_from_belongs;
						temp_arg.new_security = _security;

						var temp_sub_args = new sub_page_path_args("自选股", "自选股", PageNames.FavouritesPage) { from_type = where_from_type.is_from_belongs, belongs_agrs = temp_arg };
						BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.d_click);
						ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.FavouritesPage, null);
						ConsoleCommands.active_sub_page_tabitem.command.Execute(temp_sub_args, Application.Current.MainWindow);
					}
					else if (temp_enum == Category.其他)
					{
						return;
					}
					else
					{
						//根据值进行不同块类型的匹配
						Block targetBlock = Foreach(selectedRow);
						// When no block matches, the market page is still opened, and temp_arg
						// carries no block.
						if (!targetBlock.IsBad)
						{
							temp_arg.block = targetBlock;
							temp_arg.new_security = _security;
							temp_arg.from_type = where_from_type.is_from_belongs;
							args1.target_block = targetBlock;
						}

						BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.d_click);
						ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, temp_arg);
					}

				}
			};
			//列排序

			data_grid.Sorting += (sender, e) =>
				{

					// Removes the arrow from the column that was sorted last, before the newly
					// clicked column gets its own arrow.
					if (last_column != null && last_column.Header is DataGridColumnHeader)
					{
						string headerName = (last_column.Header as DataGridColumnHeader).Content.ToString();
						headerName = headerName.Replace("↑", "");
						headerName = headerName.Replace("↓", "");
						(last_column.Header as DataGridColumnHeader).Content = headerName;
					}


					last_column = e.Column;
					if (last_column.Header is DataGridColumnHeader)
					{
						var headername_ = (last_column.Header as DataGridColumnHeader).Content;
						string arrow = "↑";
						//降序
						if (last_column.SortDirection == ListSortDirection.Ascending)
						{
							arrow = "↓";
						}

						(last_column.Header as DataGridColumnHeader).Content = headername_.ToString() + arrow;
						// The rise column is sorted by CustomSorting, which marks the event
						// handled so the grid's own sort is skipped.
						if (headername_.ToString().Contains("涨幅"))
						{
							CustomSorting(e);
						}
					}
					data_grid.SelectedIndex = -1;
				};

			data_grid.AutoGeneratedColumns += (sender, e) =>
			{
				// Widths are set by position, so there must be at least four generated columns.
				data_grid.Columns[0].Width = 87;
				data_grid.Columns[1].Width = 63;
				data_grid.Columns[2].Width = 60;
				data_grid.Columns[3].Width = 64;
			};
			data_grid.Loaded += (s1, e1) =>
			{
				// The cell style is taken as a resource reference once the grid has loaded.
				data_grid.SetResourceReference(System.Windows.Controls.DataGrid.CellStyleProperty, "constDataGridCellFore");
			};
			data_grid.LoadingRow += (sender, e) =>
			{
				DataGridRow row = e.Row;
				var data = row.DataContext as BlockTable;
				if (data == null) return;
				if (data.increase_value > 0)
				{
					var cell = data_grid.Columns[3].GetCellContent(row);
				}

			};
		}
		#endregion  DATAGRID AND HEADER

		#region 列排序(自定义)

		/// <summary>
		/// 自定义涨幅列排序
		/// </summary>
		/// <param name="e"></param>
		private void CustomSorting(DataGridSortingEventArgs e)
		{
			//1.进行交替重构判断
			e.Handled = true;

			// Clicking the same sort path again flips the direction, and any other path starts
			// ascending; ResetHeader does not clear lastSortMemberPath, so after a security change
			// the first click on the rise column can flip from the earlier direction.
			if (e.Column.SortMemberPath == lastSortMemberPath)
			{
				if (lastSortDirection == ListSortDirection.Descending)
				{
					e.Column.SortDirection = ListSortDirection.Ascending;
				}
				else
				{
					e.Column.SortDirection = ListSortDirection.Descending;
				}
			}
			else
			{
				e.Column.SortDirection = ListSortDirection.Ascending;
			}

			//2.设置变量 
			lastSortMemberPath = e.Column.SortMemberPath;
			lastSortDirection = e.Column.SortDirection.Value;
			//3.清除表头
			var view_source = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
			// With the view's sort descriptions cleared, the grid shows list_data in the order
			// UpdateBySorting writes it.
			view_source.SortDescriptions.Clear();

			//4.数据排序
			UpdateBySorting(lastSortMemberPath, lastSortDirection);

		}

		//数据本身排序
		private void UpdateBySorting(string path, ListSortDirection direction)
		{
			//根据指定的path，进行排序的规定
			if (path.Equals("increase_value"))
			{
				List<BlockTable> list = new List<BlockTable>(list_data);
				// Rows showing "--" form the non-numeric part, which is always ordered by category
				// and then name and appended after the numeric part.
				IEnumerable<BlockTable> temp_nonnumeric = (from it in list where it.increase == "--" select it);
				IEnumerable<BlockTable> temp_numeric = (from it in list where it.increase_value > double.MinValue select it);
				List<BlockTable> final_list = null;

				// Numeric rows with values 2.1 and -0.5 come out as -0.5, 2.1 when ascending and
				// as 2.1, -0.5 when descending, followed by the non-numeric part either way.
				if (direction == ListSortDirection.Ascending)
				{
					//数值部分
					List<BlockTable> firstPart = (from it in temp_numeric orderby it.increase_value ascending select it).ToList<BlockTable>();
					//非数值部分
					List<BlockTable> secondPart = (from it in temp_nonnumeric orderby it.Category ascending, it.name ascending select it).ToList<BlockTable>();
					//拼接,先数值再非数值
					final_list = new List<BlockTable>(firstPart.Concat(secondPart));
				}
				else
				{
					List<BlockTable> firstPart = (from it in temp_numeric orderby it.increase_value descending select it).ToList<BlockTable>();
					List<BlockTable> secondPart = (from it in temp_nonnumeric orderby it.Category ascending, it.name ascending select it).ToList<BlockTable>();
					final_list = new List<BlockTable>(firstPart.Concat(secondPart));
				}
				//重新装载
				list_data.Clear();
				foreach (var item in final_list)
				{
					list_data.Add(item);
				}
			}
		}
		#endregion 列排序

		#region 板块匹配方式
		private Block Foreach(BlockTable bt)
		{
			// Returned unchanged (id -100) for favourites and 其他, which have no block list to
			// search.
			Block blo = new Block { id = -100 };
			if (bt.Category == Category.地域)
			{
				// Lookup is by exact name in the list that matches the row's category.
				blo = Blocks.region_stocks_list.FirstOrDefault(it => it.name.Equals(bt.name));
			}
			else if (bt.Category == Category.概念)
			{
				blo = Blocks.Idea_stocks_list.FirstOrDefault(it => it.name.Equals(bt.name));
			}
			else if (bt.Category == Category.行业)
			{
				blo = Blocks.Industry_stocks_list.FirstOrDefault(it => it.name.Equals(bt.name));
			}
			return blo;
		}
		#endregion 板块匹配方式

		#region 辅助方法
		/// <summary>
		/// 获取子元素
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static T GetVisualChild<T>(Visual parent) where T : Visual
		{
			// Depth-first search that returns the first descendant of type T, or default(T) when
			// none exists.
			T childsss = default(T);
			int numVisuals = VisualTreeHelper.GetChildrenCount(parent);


			for (int i = 0; i < numVisuals; i++)
			{
				Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
				childsss = v as T;
				if (childsss == null)
				{
					childsss = GetVisualChild<T>(v);
				}
				if (childsss != null)
				{
					break;
				}
			}
			return childsss;
		}
		#endregion 辅助方法

		#region Bind并设置颜色
		/// <summary>
		/// 涨幅的三种颜色实现
		/// </summary>
		public class cell_color_converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (value is string)
				{
					//双杠表示没有，最高优先级
					if (value.ToString().Contains("--"))
					{
						return QuickBrushes.DataWhite;
					}
					//加号
					if ((value as string).Contains("+"))
					{
						return QuickBrushes.DataRise;
					}
					//减号
					if ((value as string).Contains("-"))
					{
						return QuickBrushes.DataFall;
					}
				}
				return QuickBrushes.DataWhite;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return value;
			}
		}
		#endregion Bind并设置颜色
	}
}
