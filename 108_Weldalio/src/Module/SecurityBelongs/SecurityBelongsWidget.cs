/*
 * Lists the blocks that the current security belongs to, each with its rise percentage, in a
 * sortable DataGrid. Setting security calls StartDataFeed, and the request then runs through
 * do_request and handle_block_request into handle_realtime_request. do_request clears list_data,
 * adds a "自选股" row when the security is in SelfStock, and requests the block names.
 * handle_block_request parses that reply into BlockTable rows and requests rise_percentage for the
 * index codes. DefaultSorting then moves the rows into list_data, which is the grid's ItemsSource.
 * After each await the captured security is compared with _security, so a reply for a security
 * that has since been replaced adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Media;
using System.ComponentModel;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Data;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Windows.Input;
using Weldalio.Core.Protocols;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.DataModel.Business;
using Weldalio.Context.Misc;
using ReplyData = Weldalio.Sdk.ReplyData;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using QuickBrushes = Weldalio.UI.QuickBrushes;
namespace Module.SecurityBelongs{
	/// <summary>
	/// Every row the grid shows lives in list_data, so sorting, refreshing and loading all change
	/// that one collection in place.
	/// </summary>
	public class SecurityBelongsWidget : Widget, IBelongsConfigurable, ISecuritySettable,GridControllable {
		/// <summary>
		/// Set to true once handle_realtime_request has filled in the rise values.
		/// </summary>
		bool _is_requested;
		int _current_row;

		bool _is_watch_scroll_change;//看当前是不是滚动导致
		/// <summary>
		/// InitGrid binds this as ItemsSource, so code must change it in place and never replace
		/// it; otherwise the grid keeps showing the old instance.
		/// </summary>
		ObservableCollection<BlockTable> list_data = new ObservableCollection< BlockTable>();
		public DataGrid data_grid=new DataGrid{IsReadOnly=true,CanUserSortColumns=true};
		/// <summary>
		/// Starts true to match the checkbox, which is checked before its handlers are attached.
		/// </summary>
		bool _isConnected=true;
		/// <summary>
		/// Starts bad, so StartDataFeed does nothing until a valid security is assigned.
		/// </summary>
		Security _security = Security.BadSecurity;
		string _securityname=string.Empty;
		bool _isExposed=true;
		string urlFormat="http://203.0.113.10:8023/?funcid={0}&code={1}&market={2}";
		/// <summary>
		/// Holds the column whose header carries the ↑/↓ arrow, so the next sort can strip it.
		/// </summary>
		System.Windows.Controls.DataGridColumn last_column;
		/// <summary>
		/// lastSortDirection and lastSortMemberPath let CustomSorting flip the direction on a
		/// repeat click; ResetHeader clears the path, so the next click starts ascending.
		/// </summary>
		System.ComponentModel.ListSortDirection lastSortDirection;
		string lastSortMemberPath;
		/// <summary>
		/// Always reports true, and assignments have no effect.
		/// </summary>
		public override bool isLogicSealMember {
			get {
				return true;
			}
			set {

			}
		}
		public SecurityBelongsWidget(ViewableModule parent_module) : base(parent_module) {

		}
		/// <summary>
		/// InitGrid runs first so the grid has its ItemsSource and handlers before it is placed.
		/// The layout puts the grid at the top and a 36-high bar at the bottom, with the link
		/// checkbox on its left and a hint on its right.
		/// </summary>
		public override WidgetLayout CreateDefaultLayout() {
			WidgetLayout widget_layout = new WidgetLayout();
			//增加排序事件
			InitGrid();
			//top
			DockPanel panel = new DockPanel(); //panel包括checkbox和说明
			DockPanel pad = new DockPanel {VerticalAlignment=VerticalAlignment.Center};
			CheckBox checkbox = new CheckBox {
				Content="进行代码联动",
			};
			checkbox.VerticalAlignment=VerticalAlignment.Center;
			checkbox.VerticalContentAlignment=VerticalAlignment.Center;

			Button btn = new Button() {
				Content = "关闭",
				Padding=new Thickness(3,0,3,0),
				Margin=new Thickness(0,1,2,1)
			};
			// Closes the window reached through Parent, which the widget expects to be a
			// WeldalioWindow.
			btn.Click += (sender, e) => {
				Window window = (Parent as WeldalioWindow) as Window;
				window.Close();
			};
			pad.AddChild(checkbox, Dock.Left);
			// Setting IsChecked before subscribing means the initial value raises no Checked
			// handler; _isConnected is already true.
			checkbox.IsChecked=true;
			
			checkbox.Checked+=(sender,e)=>{
				_isConnected=true;
			};
			checkbox.Unchecked+=(sender,e)=>{
				_isConnected=false;
			};
			pad.AddChild(new TextBlock {
				Text = "双击进行查看板块"
			}, Dock.Right);
			// With LastChildFill off, the hint text docks right instead of stretching over the
			// remaining width.
			pad.LastChildFill = false;
			//border
			Border border = new Border {
				BorderThickness=new Thickness(1),		
			};
			border.SetBorderBrushKey(BrushKeys.GridLine);
			border.SetBackgroundKey(BrushKeys.DataGridHeader);
			border.Child = pad;
			border.Height=36;			
			panel.AddChild(data_grid, Dock.Top);
			panel.AddChild(border, Dock.Bottom);
			// Keeps the bar at its 36 height at the bottom instead of letting it fill the space
			// left under the grid.
			panel.LastChildFill = false;
			Padding = new Thickness(5,5,5,5);			
			widget_layout.Content = panel;
			return widget_layout;
		}
		public bool IsConnected{
			get{return _isConnected;}
			set{_isConnected=value;}
		}
		/// <summary>
		/// Forwards the interface property to security, so both paths apply the same rules.
		/// </summary>
		Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
		/// <summary>
		/// A bad value is ignored. Every valid assignment clears the sort headers, even when the
		/// security is unchanged. When it is unchanged, only the "自选股" row and the Category order
		/// are refreshed. A new security is stored even while hidden, but it is fetched only while
		/// the widget is visible.
		/// </summary>
		public Security security {
			get {
				return _security;
				
			}
			set {				
				if (value.IsBad)
					return;
				ResetHeader();
				if (_security == value){
					// 点击自选股
					refreshSelfstock();
					return;
				}
				_security = value;
				if (!IsVisible)
					return;			
				StartDataFeed();
			}
		}
		public string securityName { get { return _securityname; } set { _securityname = value; } }

		public bool IsExposed
		{
			get { return _isExposed; }
			set { _isExposed = value; }
		}

		/// <summary>
		/// A failed request can leave the list cleared or only partly filled; the error is
		/// logged.
		/// </summary>
		public override async void StartDataFeed() {
			if (_security.IsBad)
				return;
			// The method is async void, so an exception not caught here would not return to the
			// caller; it is logged instead.
			try {
				await do_request();
			} catch (Exception ex) {
				Logger.Error(ex.ToString());
			}
		}
		/// <summary>
		/// Strips ↑ and ↓ from every header, clears each column's SortDirection and the view's sort
		/// descriptions, and forgets the last sorted column. Nothing happens if the grid has no
		/// default view. Headers are the DataGridColumnHeader objects set during column generation.
		/// </summary>
		void ResetHeader() {
				ICollectionView dataView = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
				if (dataView != null && dataView.SortDescriptions != null) {
					dataView.SortDescriptions.Clear();
					foreach (DataGridColumn column in data_grid.Columns) {
						var header = column.Header as DataGridColumnHeader;
					    string value = header.Content.ToString();  
						value = value.Replace("↑", "");  
						value = value.Replace("↓", "");  
						header.Content = value; 
						column.SortDirection = default(ListSortDirection?);
					}
					last_column=null;
					lastSortMemberPath=null;
				}
		}
		//测试
		async Task do_test_request() {
			list_data.Clear();
			string url = string.Format(urlFormat,18,_security.Code.ToString(),_security.Market.ToString());
			List<Security> sec=await SelfStock.Query();
			if(sec.Any(it=>it.Code.ToString().Equals(_security.Code.ToString())))
				list_data.Insert(0, new BlockTable {name="自选股",Category=Category.CustomBlock,num=sec.Count ,increase="--"});

			string[] array=(await Globals.HttpGetStringAsync(url)).Split(new char[]{';'});
			_current_row = 0;
			List<BlockTable> datalist=new List<BlockTable>();
			// Records are ';'-separated, and each has comma fields: id, name, index code, count
			// and category. Empty segments, such as one after a trailing ';', and the exact record
			// "0,,,0" are skipped. A count that is not an integer makes int.Parse throw.
			for (var i = 0; i < array.Length; i++){
				if(array[i]=="0,,,0" || string.IsNullOrEmpty(array[i])){

				}
				else {
					string[] data=array[i].Split(new char[]{','});
					var item=new BlockTable();
					if(!string.IsNullOrEmpty(data[1]) && !string.IsNullOrEmpty(data[2])){
						item.BlockId=data[0];
						item.name=data[1];
						item.IndexCode=data[2];
						item.num=int.Parse(data[3]);
						if(data[4]=="0")   
						 	item.Category=Category.其他;
						else 
							item.Category=(Category)System.Enum.ToObject(typeof(Category),int.Parse(data[4]));
						datalist.Add(item);
					}
				}
			}
			List<Security> list=new List<Security>();
			foreach(var bt in datalist){
				string code=bt.IndexCode;
				// Only index codes containing "URFI" are quoted. The first four characters become
				// the market and the trimmed rest the code; for example, "URFI000001 " gives
				// market "URFI" and code "000001".
				if(code.Contains("URFI")){
					string market=code.Substring(0,4);
					string cod=code.Substring(4).Trim();
					list.Add(new Security (market,new Code(cod)));
				}
			}
			DefaultSorting(datalist);
			List<QuoteField> req_field = new List<QuoteField> (){
				QuoteFields.rise_percentage
			};
			if(list.Count!=0){
				var replies=await NewProtocol.DataCenter.RequestRealtimeV2(list,req_field);	
				var data=new RealtimeReplyData(new Weldalio.Core.RealtimeReplyData(replies,req_field));
				replies.Reset();
				foreach (var item in data.data){
					// Rows are looked up in list_data because DefaultSorting has already moved
					// them there.
					var blockRow=list_data.FirstOrDefault(it=>it.IndexCode==item.Key.ToString());
					if(blockRow!=null){
						var _v=item.Value[QuoteFields.rise_percentage];
						if(!_v.IsBad){
							blockRow.increase_value = double.Parse(item.Value[QuoteFields.rise_percentage].ToString());
							blockRow.increase=FieldTextConverter.Convert(item.Key, QuoteFields.security_name,item.Value[QuoteFields.rise_percentage].ToString(),FieldValueFormat.precise,null);
							if(string.IsNullOrEmpty(_v.ToString()))
								blockRow.increase="--";
						}
						else {
							blockRow.increase="--";
						}
					}
				}
			}else{
				list_data.Clear();
			}
		}
		/// <summary>
		/// Removes every row whose Category is not the enum's zero value, then appends the new rows
		/// ordered by Category and then name. The returned collection is list_data itself.
		/// </summary>
		ObservableCollection<BlockTable> DefaultSorting(List<BlockTable> list){
			foreach (var item in list_data.Where(it=>it.Category!=0).ToList()){
				list_data.Remove(item);
			}
			foreach (var item in list.OrderBy(it=>it.Category).ThenBy(it=>it.name).ToList().Distinct()){
				list_data.Add(item);
			}
			return list_data;
		}
		/// <summary>
		/// Runs when the same security is assigned again. It compares only code strings, so the
		/// market plays no part. It adds the "自选股" row at the top when the security has joined the
		/// self-stock list, and removes the row when it has left. It then re-sorts the view by
		/// Category ascending.
		/// </summary>
		async void refreshSelfstock(){
			List<Security> sec=await SelfStock.Query();
			bool a=sec.Any(it=>it.Code.ToString().Equals(_security.Code.ToString()));
			bool b=list_data.Any(it=>it.name.ToString().Equals("自选股"));
			if(a && !b)
				list_data.Insert(0, new BlockTable {name="自选股",Category=Category.CustomBlock,num=sec.Count ,increase="--"});
			else if(!a&&b){
				var data=list_data.FirstOrDefault(it=>it.name.ToString().Equals("自选股"));
				list_data.Remove(data);
			}
			ICollectionView dataView = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
			dataView.SortDescriptions.Clear();
			dataView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
		}
		/// <summary>
		/// Reply keys are matched to rows by the IndexCode string. A bad value shows "--".
		/// double.Parse throws on a non-numeric string, and StartDataFeed logs that exception.
		/// </summary>
		void handle_realtime_request(ReplyData data2,List<BlockTable> datalist){
			// data2 is the RealtimeReplyData that handle_block_request builds.
			var data = data2 as RealtimeReplyData;
			foreach (var item in data.data){
				var blockRow=datalist.FirstOrDefault(it=>it.IndexCode==item.Key.ToString());
				if(blockRow!=null){
					var _v=item.Value[QuoteFields.rise_percentage];
					if(!_v.IsBad){
						blockRow.increase_value = double.Parse(item.Value[QuoteFields.rise_percentage].ToString());
						blockRow.increase=FieldTextConverter.Convert(item.Key, QuoteFields.security_name,item.Value[QuoteFields.rise_percentage].ToString(),FieldValueFormat.precise,null);
						if(string.IsNullOrEmpty(_v.ToString()))
							blockRow.increase="--";
					}
					else {
						blockRow.increase="--";
					}
				}
			}
			// The rows move into list_data only after their rise values are set, so the grid never
			// shows them without values when a quote arrived.
			DefaultSorting(datalist);
			_is_requested=true;
		}
		/// <summary>
		/// An empty reply leaves list_data as do_request left it: empty, or holding only the "自选股"
		/// row.
		/// </summary>
		async Task handle_block_request(string reply_string){
			if (string.IsNullOrEmpty(reply_string))
				return;
			string[] array=reply_string.Split(new char[]{';'});
			_current_row = 0;
			List<BlockTable> datalist=new List<BlockTable>();
			for (var i = 0; i < array.Length; i++){
				if(array[i]=="0,,,0" || string.IsNullOrEmpty(array[i])){

				}
				else {
					string[] data=array[i].Split(new char[]{','});
					var item=new BlockTable();
					// A row needs a non-empty name, which is trimmed. Fields up to the fifth are
					// read by index, so each record must have at least five comma-separated
					// fields.
					if(!string.IsNullOrEmpty(data[1])){
						item.BlockId=data[0];
						item.name=data[1].Trim();
						item.IndexCode=data[2];
						item.num=int.Parse(data[3]);
						// A category of "0" becomes Category.其他, which double-click ignores.
						// Values other than 0 to 3 leave Category at its default.
						if(data[4]=="0")   item.Category=Category.其他;
						else if(data[4]=="1")	item.Category=Category.CSRC;
						else if(data[4]=="2")	item.Category=Category.Regional;
						else if(data[4]=="3")	item.Category=Category.Industry;
						datalist.Add(item);
					}
				}
			}
			List<Security> list=new List<Security>();
			foreach(var bt in datalist){
				string code=bt.IndexCode;
				if(code.Contains("URFI")){
					string sec=code.Substring(0,4);
					string cod=code.Substring(4).Trim();
					list.Add(new Security (sec,new Code(cod)));
				}
			}
			List<QuoteField> req_field = new List<QuoteField> (){
				QuoteFields.rise_percentage
			};
			// With no quotable index code, the rows are shown straight away and keep their default
			// rise text.
			if(list.Count!=0){
				Security this_security=_security;
				var replies=await NewProtocol.DataCenter.RequestRealtimeV2(list,req_field);	
				var data=new RealtimeReplyData(new Weldalio.Core.RealtimeReplyData(replies,req_field));
				replies.Reset();
				// A reply for an earlier security is dropped.
				if(this_security!=_security)
					return;
				handle_realtime_request(data,datalist);
			}else{
				DefaultSorting(datalist);
			}
		}
		/// <summary>
		/// The list is cleared before the first await, so the grid empties at once while the new
		/// data loads. The "自选股" row goes in first; block rows are appended after it later.
		/// </summary>
		async Task do_request() {
			Security this_security=_security;
			list_data.Clear();
			List<Security> sec=await SelfStock.Query();
			// A run for an earlier security stops after each await, so it adds no rows.
			if(this_security!=_security)
				return;
			if(sec.Any(it=>it.Code.ToString().Equals(_security.Code.ToString())))
				list_data.Insert(0, new BlockTable {name="自选股",Category=Category.CustomBlock,num=sec.Count ,increase="--"});
			//将包含板块代码
			var blockNames = (await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(_security)).AsString();
			if(this_security!=_security)
				return;
			await handle_block_request(blockNames);
		}
		/// <summary>
		/// Columns are generated from BlockTable properties. Each header becomes a
		/// DataGridColumnHeader whose text comes from the property's DisplayAttribute name, or from
		/// the property name if it has none. ResetHeader and the Sorting handler edit that header's
		/// Content.
		/// </summary>
		private void InitGrid() {
			data_grid.Height=381;
			data_grid.ItemsSource = list_data;
			data_grid.AutoGeneratingColumn += (sender, e) => {
					string header =e.PropertyName;
					var propInfo =(e.PropertyDescriptor as PropertyDescriptor)
													.ComponentType.GetProperties()
													.FirstOrDefault(x => x.Name == e.PropertyName);
					if (propInfo != null) {
						var displayAttribute = propInfo.GetCustomAttributes(true)
							.OfType<DisplayAttribute>()
							.FirstOrDefault();

						if (displayAttribute != null) {
							header = displayAttribute.Name;
						}
					}
					DataGridColumnHeader head = new DataGridColumnHeader{
								Content =header
					};

					HorizontalAlignment alig=HorizontalAlignment.Left;
					// The count is right-aligned. The increase column is replaced by a template
					// column whose text color comes from cell_color_converter.
					if(e.PropertyName=="num" || e.PropertyName=="increase"	){
						alig=HorizontalAlignment.Right;
						if(e.PropertyName=="num"){
							Style aaa=new Style(typeof(System.Windows.Controls.TextBlock));
							Setter setter =new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right);
							aaa.Setters.Add(setter);
							(e.Column as DataGridTextColumn).ElementStyle=aaa;
						}
						if(e.PropertyName=="increase"){
							Style aaa=new Style(typeof(System.Windows.Controls.TextBlock));
							Setter setter =new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
							aaa.Setters.Add(setter);
							(e.Column as DataGridTextColumn).ElementStyle=aaa;

							DataGridTemplateColumn increaseColumn = new DataGridTemplateColumn();
							DataTemplate cellTemplate = new DataTemplate();
							FrameworkElementFactory infoTextFactory = new FrameworkElementFactory(typeof(TextBlock));
							Binding colorBinding = new Binding(e.PropertyName) {
								Converter = new cell_color_converter()
							};
							Binding binding = new Binding(e.PropertyName);
							TextBlock infoTextTemplate = new TextBlock();
							
							infoTextFactory.SetValue(TextBlock.TextProperty,binding);
							infoTextFactory.SetValue(TextBlock.ForegroundProperty, colorBinding);
							infoTextFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
							cellTemplate.VisualTree = infoTextFactory;
							increaseColumn.CellTemplate=cellTemplate;
							increaseColumn.CanUserSort=true;
							// Sorting by increase_value orders the column by number instead of by
							// its formatted text, and this path is what UpdateBySorting checks
							// for.
							increaseColumn.SortMemberPath="increase_value";
							e.Column=increaseColumn;

						}

					}
					// These columns stay in the grid as bindable data but are not shown.
					if(e.PropertyName=="BlockId" ||e.PropertyName=="IndexCode" || e.PropertyName=="increase_value" ){
						e.Column.Visibility=Visibility.Collapsed;
					}
					if(e.PropertyName=="name"){
						e.Column.CanUserSort=false;
					}
					head.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,alig);
					e.Column.Header=head;
			};
			// Returns when nothing is selected or when the selected row's container has not been
			// generated yet.
			data_grid.SelectionChanged+=(sender,e)=>{
				if(data_grid.SelectedIndex<0)   return;  //数据没加载出来之前选中后下面报异常！！

				var row = data_grid.ItemContainerGenerator.ContainerFromIndex(data_grid.SelectedIndex) as DataGridRow;
				if(row==null) return;//用于板块中连续双击判断
				var cellsPresenter = GetVisualChild<DataGridCellsPresenter>(row);
				

			};
			data_grid.MouseDoubleClick += OnBlockDoubleClick;
			// Moves the arrow from the previously sorted header to this one. SortDirection still
			// holds the value from before this sort, so Ascending shows ↓ and anything else shows
			// ↑. Headers containing "涨幅" are sorted by CustomSorting; the selection is cleared
			// after every sort.
			data_grid.Sorting+=(sender,e) => {
				if (last_column!=null && last_column.Header is DataGridColumnHeader) {  
					var oldHeader = last_column.Header as DataGridColumnHeader;
				    string value = oldHeader.Content.ToString();  
					value = value.Replace("↑", "");  
					value = value.Replace("↓", "");  
					oldHeader.Content = value; 
				} 
				last_column=e.Column;
				if(last_column.Header is DataGridColumnHeader){
					var newHeader=last_column.Header as DataGridColumnHeader;
					var content=newHeader.Content;
					string direction = "↑";
					if (last_column.SortDirection == ListSortDirection.Ascending){
						direction = "↓";
					}
					newHeader.Content = $"{content}{direction}";
					if(content.ToString().Contains("涨幅")){
						CustomSorting(e);
					}
				}
				data_grid.SelectedIndex = -1;
				return;
			};
			// Widths go by column index, including collapsed columns, and are set after every
			// column has been generated.
			data_grid.AutoGeneratedColumns+=async(sender,e)=>{
					data_grid.Columns[0].Width=87;
					data_grid.Columns[1].Width=63;
					data_grid.Columns[2].Width=60;
					data_grid.Columns[3].Width=64;
			};
			data_grid.Loaded+=(s1,e1) => {
					// A resource reference lets the cell style follow later changes to the
					// "constDataGridCellFore" resource.
					data_grid.SetResourceReference(DataGrid.CellStyleProperty,"constDataGridCellFore");
			};
			// Runs for each row as it is realized; rows whose DataContext is not a BlockTable are
			// skipped.
			data_grid.LoadingRow+=async(sender,e)=>{
						var row=e.Row;
						var bt=row.DataContext as BlockTable;
						if(bt==null)  return;
						if(bt.increase_value>0){
							var aa = data_grid.Columns[3].GetCellContent(row) as DataGridCell;
						}
			}; 
		}
		/// <summary>
		/// Marking the event handled stops the grid's own sort. A repeat click on the same path
		/// flips the direction, and a new path starts ascending: three clicks give Ascending,
		/// Descending, Ascending. The view's sort descriptions are cleared so they do not reorder
		/// the list that UpdateBySorting builds by hand.
		/// </summary>
		private void CustomSorting(DataGridSortingEventArgs e)
        {
            e.Handled = true;

            if (e.Column.SortMemberPath == this.lastSortMemberPath)
            {
                if (this.lastSortDirection == ListSortDirection.Ascending)
                {
                    e.Column.SortDirection = ListSortDirection.Descending;
                }
                else
                {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }

            this.lastSortDirection = e.Column.SortDirection.Value;
            this.lastSortMemberPath = e.Column.SortMemberPath;

            ICollectionView dataView = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
            dataView.SortDescriptions.Clear();
 
            this.UpdateBySorting(this.lastSortMemberPath, this.lastSortDirection);
        }
        /// <summary>
        /// Acts only on increase_value. Rows whose increase_value is above double.MinValue are
        /// ordered by value in the chosen direction. Rows showing "--" follow them in both
        /// directions, ordered by Category and then name. list_data is then cleared and refilled in
        /// that order.
        /// </summary>
        private void UpdateBySorting(string path, ListSortDirection direction)
        {
			if(path.Equals("increase_value")){
				//先排序数据符合的
				//再添加不符合的(lastIndex)
				List<BlockTable> Listdati=new List<BlockTable>(list_data);
				IEnumerable<BlockTable> bad=Listdati.Where(it=>it.increase=="--");
				IEnumerable<BlockTable> good= Listdati.Where(it=>it.increase_value>double.MinValue);

				List<BlockTable> orderList=null;
				if(direction == ListSortDirection.Ascending){
					var sortedGood=good.OrderBy(it => it.increase_value).ToList();
					var sortedBad=bad.OrderBy(it=>it.Category).ThenBy(it=>it.name).ToList();
					orderList=new List<BlockTable>(sortedGood.Concat(sortedBad)); 
				}
				else{
					var sortedGood=good.OrderByDescending(it => it.increase_value).ToList();
					var sortedBad=bad.OrderBy(it=>it.Category).ThenBy(it=>it.name).ToList();
					orderList=new List<BlockTable>(sortedGood.Concat(sortedBad));
				}
                    
				list_data.Clear();
				foreach (var item in orderList)
				{
					list_data.Add(item);
				}
			}
        }
		/// <summary>
		/// Finds a Block by the row's name. Regional rows search region_stocks_list, Industry rows
		/// Idea_stocks_list, and CSRC rows Industry_stocks_list. Any other category returns the new
		/// Block(-100).
		/// </summary>
		private Block Foreach(BlockTable  bt ){
			var aa=new Block(-100);
			if(bt.Category == Category.Regional){
					aa= Blocks.region_stocks_list.FirstOrDefault(it=>it.name.Equals(bt.name));
			}
			else if(bt.Category==Category.Industry){
				aa= Blocks.Idea_stocks_list.FirstOrDefault(it=>it.name.Equals(bt.name));
			}
			else if(bt.Category==Category.CSRC){
				aa= Blocks.Industry_stocks_list.FirstOrDefault(it=>it.name.Equals(bt.name));
			}
			return aa;
		}
		/// <summary>
		/// Searches the visual tree depth-first and returns the first descendant of type T, or null
		/// when there is none.
		/// </summary>
		public static T GetVisualChild<T>(Visual parent) where T : Visual
		{
			T child = default(T);
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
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
		/// MarketChanged does nothing, and neither does StopDataFeed, so a request in flight still
		/// completes and fills the list unless the security changes.
		/// </summary>
		public override void MarketChanged(string market) {

		}

		public override void StopDataFeed() {

		}
		/// <summary>
		/// Does nothing on an empty grid.
		/// </summary>
		public void ScrollToTop()
		{
			if (data_grid.Items.Count >= 1)
				data_grid.ScrollIntoView(data_grid.Items[0]);
		}
		/// <summary>
		/// Maps the increase text to a brush. "--" is checked before "-" so the placeholder gets
		/// DataWhite and not DataFall; "+1.20%" gives DataRise and "-0.50%" gives DataFall. Other
		/// text, and values that are not strings, get DataWhite.
		/// </summary>
		public class cell_color_converter:IValueConverter
		{
			public object Convert(object value,Type targetType,object parameter,System.Globalization.CultureInfo culture){
				if(value is string){
					if(value.ToString().Contains("--")){
						return QuickBrushes.DataWhite;
					}
					else if ((value as string).Contains("+")){
						return QuickBrushes.DataRise;
					}
					else if ((value as string).Contains("-")){
						return QuickBrushes.DataFall;
					}
				}
				return QuickBrushes.DataWhite;
			}
			public object ConvertBack(object value,Type targetType,object parameter,System.Globalization.CultureInfo culture){
				return value;
			}
		}
		/// <summary>
		/// Applies the same guards as the SelectionChanged handler attached in InitGrid.
		/// </summary>
		private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
				if(data_grid.SelectedIndex<0)   return;  //数据没加载出来之前选中后下面报异常！！

				var row = data_grid.ItemContainerGenerator.ContainerFromIndex(data_grid.SelectedIndex) as DataGridRow;
				if(row==null) return;//用于板块中连续双击判断
				var cellsPresenter = GetVisualChild<DataGridCellsPresenter>(row);
				
		}

		/// <summary>
		/// A "自选股" row opens the favourites page and then activates its sub-page tab through a
		/// console command. Any other row with a category other than 其他 opens the Chinese market
		/// page. result carries the block only when Foreach found one that is not bad. Nothing
		/// happens when no row is selected.
		/// </summary>
		private void OnBlockDoubleClick(object sender, MouseButtonEventArgs e)
		{
        KeyboardElfResultCastArgs result = new KeyboardElfResultCastArgs();
				location_security_args _out_jump=new location_security_args(_security,where_from_type.SAB);
				var selected_row=data_grid.SelectedItem as BlockTable;
				if(selected_row!=null){
					if(selected_row.Category==Category.CustomBlock){
						_out_jump.target_block=new Block(-1,"自选股");
						result.block=Blocks.my_favourite;
						result.from_type=where_from_type.SAB;
						result.new_security=_security;
						//选中的
						sub_page_path_args args=new sub_page_path_args ("自选股","自选股", PageNames.FavouritesPage){from_type=where_from_type.SAB,extra_agrs=result};
						BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.click);
						//消除弹出框
						ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.FavouritesPage);
						
						ConsoleCommands.active_sub_page_tabitem.command.Execute(args,Application.Current.MainWindow);
						return;
					}
					// Category.其他 rows open nothing.
					if(selected_row.Category==Category.其他) return;
					var clicked_block=Foreach(selected_row);
					if(!clicked_block.IsBad){
						result.block=clicked_block;
						result.new_security=_security;
						result.from_type=where_from_type.SAB;
						_out_jump.target_block=clicked_block;
					}
				
					BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.click);
					ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage,result);
				}
		}

		private async void OnResetColumnWidths(object sender, EventArgs e)
		{
					data_grid.Columns[0].Width=87;
					data_grid.Columns[1].Width=63;
					data_grid.Columns[2].Width=60;
					data_grid.Columns[3].Width=64;
		}

		/// <summary>
		/// Matches the Loaded handler in InitGrid.
		/// </summary>
		private void OnSetCellStyle(object s1, RoutedEventArgs e1)
		{
					data_grid.SetResourceReference(DataGrid.CellStyleProperty,"constDataGridCellFore");
		}

		/// <summary>
		/// Matches the LoadingRow handler in InitGrid.
		/// </summary>
		private async void OnGridLoadingRow(object sender,DataGridRowEventArgs e)
		{
			var row=e.Row;
			var bt=row.DataContext as BlockTable;
			if(bt==null)  return;
			if(bt.increase_value>0){
				var aa = data_grid.Columns[3].GetCellContent(row) as DataGridCell;
			}
		}
	}
	
}
