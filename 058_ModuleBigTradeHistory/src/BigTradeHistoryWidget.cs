/*
 * Shows one security's trade-by-trade history across several side-by-side DataGrids, under a title
 * bar with the security's name, latest price, rise percentage and an optional volume filter.
 * Loading the widget or setting the security calls security_request_data, which asks for quote
 * basics first; only when that reply arrives does it request a batch of trades and subscribe to
 * trade and quote pushes. Replies and pushes are parsed by SaveaDataToDir into BigDataList, and
 * into FilterDataList while filtering, under _sync. The UI thread then sets FirstIndex or
 * FilterFirstIndex, whose setters clamp the window start and repaint the fixed DataTable rows.
 * Resizing rebuilds the grids and tables, keys and the wheel move the selection or scroll,
 * scrolling above the oldest cached trade fetches older trades, and StopDataFeed cancels
 * everything and empties the caches.
 */
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using PageNames = Weldalio.Context.Misc.PageNames;
namespace Module.BigTradeHistory {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Threading;
	using System.Windows.Input;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Data;
	using Weldalio.Sdk;
	using Weldalio.Sdk.Controls;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.Sdk.Misc;
	using Weldalio.Sdk.Quotes;
	using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
	using TradeHistoryReplyData = Weldalio.Sdk.Quotes.TradeHistoryReplyData;
	using Theme = Weldalio.UI.Theme;
	using Weldalio.Core;
	
	public class BigTradeHistoryWidget:Widget, ISecuritySettable{
		/// <summary>
		/// Wires SizeChanged to rebuild the layout and Loaded to start requesting data. The page
		/// grid and title bar are built here, so second_panel already exists by the time Loaded
		/// runs security_request_data.
		/// </summary>
		public BigTradeHistoryWidget(ViewableModule parent_module):base(parent_module)
		{
			// set up sdk field name
			txt_last.SetResourceReference(TextBlock.TextProperty, "Common.PageUpOrDown");
			LatestLabStr.SetContentKey("BigTradeHistory.Lastest");
			RisePercentageLabStr.SetContentKey("BigTradeHistory.Rise");
			CheckBigBox.SetContentKey("BigTradeHistory.Filter");
			this.SizeChanged+=(object sender,SizeChangedEventArgs e)=>OnSizeChanged();
			this.Loaded+=(object sender,RoutedEventArgs e)=>security_request_data();
			InitPageGrid();//main_frame
			InitTitleBar();//title_bar
		}
		
		private Requestor _code_name_requestor = null;
		private string code_name=string.Empty;
		/// <summary>
		/// Target pixel height of one row; OnSizeChanged divides the available height by it to get
		/// grid_row_count.
		/// </summary>
		private double row_height=25; // 每行的高度
		/// <summary>
		/// Target pixel width of one grid; OnSizeChanged divides the widget width by it to get
		/// grid_count.
		/// </summary>
		private double grid_width=320; //每个grid的宽度
		/// <summary>
		/// Reference price for colouring trade prices, taken from the quote reply: previous close,
		/// or pre-settlement for futures and spot when present.
		/// </summary>
		private double pre_close=0;
		
		private const string DEAL_TIME="时间";
		private const string PRICE="成交";
		private const string COUNT="现量";
		private const string BIDS_COUNT="笔数";
		
		// 明细界面第一行的时间grid宽度随grid动态改变
		private Grid page_grid=new Grid();
		/// <summary>
		/// Holds one auto-width column per DataGrid in list_grid, rebuilt on every resize.
		/// </summary>
		private Grid main_grid=new Grid();
		
		private TextBlock txt_last=new TextBlock{VerticalAlignment=VerticalAlignment.Center,HorizontalAlignment=HorizontalAlignment.Right};
		private TextBlock txt_title=new TextBlock();
		private DockPanel dockpanel_title=new DockPanel{Height=20,
			Margin=new Thickness(15,0,15,0),VerticalAlignment=VerticalAlignment.Center};
		
		private List<string> list_caption=new List<string>();
		
		private double main_grid_width;
		private double main_grid_height;
		/// <summary>
		/// Rows per grid and number of grids, both computed in OnSizeChanged; both stay 0 until the
		/// first size change, which StartDataFeed and request_code_name check through RowCount.
		/// </summary>
		private int grid_row_count;
		private int grid_count;
		
		/// <summary>
		/// Cumulative transaction_count of the previous record read in forward order; each trade's
		/// bids count is the difference from it. PreBidCountUp plays the same role for records
		/// fetched by page-up or key-up requests.
		/// </summary>
		private int PreBidCount;// 记录上一次的笔数
		private int PreBidCountUp;
		
		/// <summary>
		/// Chosen from the market in the security setter; the grid Loaded handler uses them to
		/// decide which columns are visible.
		/// </summary>
		private bool _is_show_bids_count;
		private bool _is_show_count;
		
		private CheckBox CheckBigBox=new CheckBox();
		private TransactionHistorySubscriptor _history_subscriptor=null;
		private Requestor _history_requestor = null;
		
		// 可过滤大单的TexBox
		private TextBox DownTexbox;
		private TextBox UpTexbox;
		
		/// <summary>
		/// Parallel to list_data_table: grid i is bound to the DefaultView of table i.
		/// </summary>
		private List<DataGrid> list_grid=new List<DataGrid>();
		private List<DataTable> list_data_table=new List<DataTable>();
		// 查看大单,需要loaded之后,listGrid才有ActualHeight
		private List<transaction_list> item_source_list=new List<transaction_list>();
		
		/// <summary>
		/// Last non-negative selected row of CurrentDataGrid; the key and wheel navigation works
		/// from it.
		/// </summary>
		private int SelectIndex=0;//选中级别12.1新增变量
		/// <summary>
		/// Index in BigDataList of the trade shown in the first row of the first grid.
		/// </summary>
		private int _FirstIndex=0;//为了无缓存请求滚动数据显示用
		private int _FilterFirstIndex=0;//过滤数据缓存使用,非过滤数据为0
		/// <summary>
		/// Set by GridSelectionChanged; it stays null until some grid raises a selection change,
		/// such as the row 0 selection made in the grid Loaded handler.
		/// </summary>
		private DataGrid CurrentDataGrid=null;
		/// <summary>
		/// Total visible rows across all grids, e.g. 3 grids of 20 rows give 60.
		/// </summary>
		private int RowCount{get{return this.grid_row_count*this.grid_count;}}
		/// <summary>
		/// The setter clamps the start to the range 0 through Count minus RowCount, then repaints
		/// inside the lock so the list cannot change mid-read. For example, with Count 100,
		/// RowCount 60 and value 70, Min gives 40. With Count 30, Min gives -30 and Max raises it
		/// to 0.
		/// </summary>
		private int FirstIndex{
			get{
				return _FirstIndex;
			}
			set{
				lock(_sync){
					_FirstIndex=Math.Max(0,Math.Min(value,BigDataList.Count - RowCount));
					ShowDataToView(_FirstIndex,BigDataList);
				}
			}
		}
		/// <summary>
		/// Same clamping and repaint as FirstIndex, but over FilterDataList.
		/// </summary>
		private int FilterFirstIndex{
			get{
				return _FilterFirstIndex;
			}
			set{
				lock(_sync){
					_FilterFirstIndex = Math.Max(0,Math.Min(value,FilterDataList.Count-RowCount));
					ShowDataToView(_FilterFirstIndex,FilterDataList);
				}
			}
		}
		private string _price_format=string.Empty;
		private Weldalio.Core.Security _security = Security.BadSecurity;
		/// <summary>
		/// The interface property forwards to the public one so both paths run the same change
		/// handling.
		/// </summary>
		Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
		public Weldalio.Core.Security security{
			get{return _security;}
			set{
				// Setting the same security again does nothing, so no duplicate requests are sent.
				if(value == _security) return;
				_security = value;
				// These markets get the fourth, bids-count column.
				_is_show_bids_count = _security.Market.IsOneOf(
					Markets.ShenzhenStockA,Markets.ShenzhenStockB,Markets.ShanghaiStockB,Markets.ShanghaiFund,Markets.ShenzhenFund,
					Markets.ShanghaiBond,Markets.ShenzhenBond
				);
				// For these markets the grid Loaded handler hides columns 2 and 3, leaving only
				// time and price.
				_is_show_count=_security.Market.IsOneOf(
				              	Markets.BasicForeignExchange,Markets.ReverseForeignExchange,Markets.CrossForeignExchange
				               );
				// While hidden, nothing is requested; Loaded or StartDataFeed requests the data
				// later.
				if(!IsVisible) return;
				security_request_data();
			}
		}
		
		/// <summary>
		/// Shows the filter panel only for Shanghai/Shenzhen A shares, B shares, bonds and funds,
		/// then starts the quote request that drives everything else.
		/// </summary>
		private void security_request_data(){
			//沪深，B股，基金 保留两位小数 ，其余3位
			if(_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneOfStockB() || _security.Market.IsOneofBonds() || _security.Market.IsOneOfFund()){
				second_panel.Visibility=Visibility.Visible;
			}
			else{
				second_panel.Visibility=Visibility.Collapsed;
			}
			request_code_name();//先解决列头的显示，再请求历史明细数据，防止请求反应延时，从期货转沪深时，显示不对
		}
		
		//请求成交明细全部数据
		private void request_transaction_history_data()
		{
			lock(_sync)
			{
				BigDataList.Clear();
				FilterDataList.Clear();
			}
			var tradereq = new TradeHistoryRequestArgs(_security,RowCount,TradeFields);
			RequestCount=RowCount;
			if(_history_requestor != null){
				_history_requestor.Cancel();
			}
			if(tradereq.IsBad) {
				return;
			}
			_history_requestor=DataService.Current.Provider.SendRequest(tradereq);
			// The reply is handled as KeyAction.None, which GetFirstIndex maps to its default
			// case: show the newest screen.
			_history_requestor.RequestReplied((_,data)=>DoHistoryData(data as TradeHistoryReplyData,KeyAction.None));
	
			// Any earlier subscription is cancelled first, so only one push handler feeds
			// BigDataList.
			var transaction_history_subcription = new TransactionHistorySubscriptionArgs("big_transaction_history_module.request_transaction_history_data",_security,TradeFields);
			if(_history_subscriptor!= null){
				_history_subscriptor.Cancel();
				_history_subscriptor = null;
			}
			_history_subscriptor =
				DataService.Current
				.Provider
				.SendSubscription(transaction_history_subcription)
				.SetPushHandler(
					(_,data)=>done_subscribe_data(data,KeyAction.Subscribe)) as TransactionHistorySubscriptor;
		}

		/// <summary>
		/// Fills one row from a trade. The price colour compares against pre_close within 0.000001:
		/// equal gives highlight, above gives rise, anything else gives fall. With pre_close 10.00,
		/// a price of 10.05 is rise. An empty price parses to 0, so it takes the fall colour, but
		/// its text is empty.
		/// </summary>
		private void insert_to_dr(transaction_list item, DataRow dr) {			
			dr[DEAL_TIME] = new RowValue("", null, new Thickness(0), null, item.m_time, TimeFontSize);
			dr[BIDS_COUNT] = new item_data_value(item.m_bidscount,"Brush.Macro");

			var ColorKey = "Brush.Fall";
			var temp_price = 0.0;
			double.TryParse(item.m_price, out temp_price);
			if(temp_price -pre_close > -0.000001 && temp_price -pre_close < 0.000001) {
				ColorKey="Brush.TextHighlight";
			}else if(temp_price > pre_close) {
				ColorKey="Brush.Rise";
			} 
			// The count column colour follows volclass: "5" is rise, "1" is fall, any other value
			// is highlight. GetMark picks the matching arrow icon.
			dr[PRICE] = new item_data_value(to_text_convert(item,"price"),ColorKey);
			if(item.bids == "5") {
				ColorKey="Brush.Rise";
			}else if(item.bids == "1") {
				ColorKey="Brush.Fall";
			}else {
				ColorKey="Brush.TextHighlight";
			}
			dr[COUNT] = new RowValue(to_text_convert(item,"count"), GetMark(item), new Thickness(0), ColorKey, "", 2);
		}

        /// <summary>
        /// Runs on the push thread. Only the first record of each push is stored, and the repaint
        /// is posted to the dispatcher.
        /// </summary>
        public void done_subscribe_data(PushData data,KeyAction KeyAction)
        {
			var tmp_data=data as TransactionHistoryPushData;
			SaveaDataToDir(tmp_data.data[0],KeyAction);
			Dispatcher.BeginInvoke((Action)(()=>ShowPushData()));
        }
		/// <summary>
		/// The view follows new pushes only when it was showing the newest screen. temp_int is the
		/// new last valid start, and the start before this push was temp_int minus 1. With 101
		/// trades and RowCount 60, temp_int is 41: a view at 40 advances to 41, while a view
		/// scrolled back to 10 stays put. When temp_int is 1 or less, the view always jumps to the
		/// end.
		/// </summary>
		private void ShowPushData(){
			if(IsFilterMode()){
				int temp_int=GetFilterDataListCount()-RowCount;
				if((temp_int > 1) && (FilterFirstIndex != (temp_int-1))) return;
				FilterFirstIndex =GetFilterDataListCount()-RowCount;
			}else{
				int temp_int = GetBigDataListCount()-RowCount;
				if((temp_int > 1) && (FirstIndex != (temp_int-1))) return;
				FirstIndex = GetBigDataListCount()-RowCount;
			}
		}
		/// <summary>
		/// Positions the window after a history reply. For KeyUp and PageUp the older records have
		/// already been sorted to the front, and the subtraction clamps to 0, so the view shows the
		/// start of the list. Subscribe leaves positioning to ShowPushData.
		/// </summary>
		private void GetFirstIndex(KeyAction KeyAction){
        	// RowCount is 0 before the first layout, and clamping would be meaningless then.
        	if(RowCount <= 0)
                   return;
				switch (KeyAction) {
				case KeyAction.KeyUp:
					FirstIndex = FirstIndex - 1;
					break;
				case KeyAction.KeyDown:
					FirstIndex =FirstIndex + 1;
					break;
				case KeyAction.PageUp:
					FirstIndex = FirstIndex-RowCount;
					break;
				// With an active filter, the filter cache is rebuilt from the refreshed list;
				// otherwise the view shows the newest full-list screen.
				case KeyAction.Filter:
					if(IsFilterMode()){
						UpdateConditionCache(UpVolumeCount,DownVolumeCount);
					}else{
						FirstIndex = GetBigDataListCount() - RowCount;
					}
					break;
				case KeyAction.Subscribe:
					break;
				default:
					FirstIndex = GetBigDataListCount() - RowCount;
					break;
				}
        }
		//显示数据到显示界面
		private void ShowDataToView(int CacheIndex,List<KeyValuePair<DateTime,transaction_list>> DataList){
			if(list_data_table.Count <= 0)return;
			var cur_grid_count = DataList.Count;
			int row_count=list_data_table[0].Rows.Count;
			for(int grid_index=0,count=list_data_table.Count; grid_index<count; grid_index++){
				for(int i=0; i<RowCount; i++){
					if(i>= row_count * grid_index && i < row_count*(grid_index+1)){
						int index = i - grid_index * row_count;
						var dr=list_data_table[grid_index].Rows[index];
						if(i < cur_grid_count){
							insert_to_dr(DataList[i+CacheIndex].Value,dr);
						}else{
							insert_to_dr(new transaction_list("","","",""),dr);//数据不足一屏,其他屏置为空
						}						
					}
				}
			}
		}
		//数据清零
		private void ClearAllRowData(){
			if(list_data_table.Count <= 0)return;
			int row_count=list_data_table[0].Rows.Count;
			for(int grid_index=0,count=list_data_table.Count; grid_index<count; grid_index++){
				for(int i=0; i<RowCount; i++){
					if(i>= row_count * grid_index && i < row_count*(grid_index+1)){
						int index = i - grid_index * row_count;
						var dr=list_data_table[grid_index].Rows[index];
						insert_to_dr(new transaction_list("","","",""),dr);//数据不足一屏,其他屏置为空
					}
				}
			}
		}

		public override WidgetLayout CreateDefaultLayout()
        {
			// page_grid is the root: a title row above main_grid.
			return new WidgetLayout { Content=page_grid };
		}

		/// <summary>
		/// Rebuilds main_grid's columns for the current grid_count and re-adds the freshly built
		/// grids. Each grid already carries its column index from InitListGrid.
		/// </summary>
		private void ResizeMainGrid()
		{
			//客户端改变大小时，重新设置主体表格视图
			main_grid.Children.Clear();
			main_grid.ColumnDefinitions.Clear();
			//根据页面大小建立列
			for(int i=0; i<grid_count; i++)
			{
				ColumnDefinition colun_site = new ColumnDefinition();
				main_grid.ColumnDefinitions.Add(colun_site);
				colun_site.Width = GridLength.Auto;
			}
			//添加grid到设定主grid的子项
			foreach(DataGrid grid in list_grid)
			{
				main_grid.Children.Add(grid);
			}
		}
		/// <summary>
		/// Builds one table per grid. The time and count columns hold RowValue, while price and
		/// bids count hold item_data_value, matching what insert_to_dr writes and what the column
		/// converters read. Each table gets grid_row_count blank rows up front, so later repaints
		/// only overwrite cells and never add rows.
		/// </summary>
		private void InitListDataTable()
		{
			//初始吧化数据存储结构
			list_data_table.Clear();
			for(int i=0; i<grid_count; i++)
			{
				DataTable dt=new DataTable();
				list_data_table.Add(dt);
				//grid_count个表，每个表列头设置
				foreach(string text in list_caption)
				{
					DataColumn column=null;
					if(text.Equals(COUNT) || text.Equals(DEAL_TIME)){
						column = new DataColumn(text,typeof(RowValue));
						dt.Columns.Add(column);
					}else{
						column = new DataColumn(text,typeof (item_data_value));
						dt.Columns.Add(column);
					}
				}
			}
			//增加行列，并初始化，为显示数据使用
			foreach(System.Data.DataTable dt in list_data_table)
			{
				for(int i=0; i<grid_row_count; i++)
				{
					dt.Rows.Add();
					DataRow dr=dt.Rows[i];
					dr[DEAL_TIME]=new RowValue("", null, new Thickness(0), null, "", Theme.SmallestFontSize);
					dr[PRICE] = new item_data_value("", null);
					dr[COUNT] = new RowValue("", null, new Thickness(0), null, "", TimeFontSize);
					dr[BIDS_COUNT]=new item_data_value("", null);
				}
			}
		}
		/// <summary>
		/// Creates grid_count read-only grids with no sorting, resizing or reordering. Row height
		/// spreads main_grid_height less 31 pixels over grid_row_count rows. The
		/// AutoGeneratingColumn handler replaces the default columns with custom ones: a template
		/// with an arrow for count, a font-sized label for time, and a coloured text column for the
		/// rest.
		/// </summary>
		private void InitListGrid()
		{
			list_grid.Clear();
			//线条粗细行高，表格设置
			for(int i=0; i<grid_count; i++)
			{
				DataGrid grid=new DataGrid();
				list_grid.Add(grid);
				grid.IsReadOnly=true;
				grid.ClipboardCopyMode=DataGridClipboardCopyMode.None;
				grid.CanUserResizeColumns=false;
				grid.CanUserReorderColumns=false;
				grid.CanUserSortColumns=false;
				grid.BorderThickness=new Thickness(0,1,1,0);
				grid.RowHeight=(main_grid_height-31)/grid_row_count;
				Grid.SetColumn(grid,i);
				grid.AutoGeneratingColumn+=(object sender, DataGridAutoGeneratingColumnEventArgs e)=>
				{
					if(e.PropertyName==COUNT) {
						BindTemplateColumnWithCount(e);
					}else if(e.PropertyName==DEAL_TIME) {
                        BindTemplateColumnWithTime(e);
                    } else {
					
						BindTemplateColumn(sender,e);
					}
				};
			}
		}
		/// <summary>
		/// Binding ItemsSource triggers column generation in caption order. Handlers are attached
		/// here to the grids just created by InitListGrid.
		/// </summary>
		private void ResizeCloumnWidth()
		{
			//动态建表，并绑定，每列不宽度
			for(int i=0; i<list_grid.Count; i++)
			{
				list_grid[i].ItemsSource=list_data_table[i].DefaultView;
				list_grid[i].Name="grid"+i;
				list_grid[i].SelectionMode=DataGridSelectionMode.Single;
				list_grid[i].VerticalScrollBarVisibility=ScrollBarVisibility.Hidden;
				list_grid[i].HorizontalScrollBarVisibility=ScrollBarVisibility.Hidden;
				list_grid[i].PreviewKeyDown+=GridKeyDown;
				list_grid[i].PreviewMouseWheel+=(object sender, MouseWheelEventArgs e)=>OnMouseWheel(sender,e);//滚轮响应
				list_grid[i].MouseDoubleClick+=(object sender, MouseButtonEventArgs e)=>OnMouseDoubleClick(sender, e);// 双击报价
				var _grid = list_grid[i];
				list_grid[i].Loaded+=(object sender, RoutedEventArgs e)=>
				{
					//根据显示的列设置 宽度
					_grid.Columns[2].Visibility=Visibility.Visible;
					if(_is_show_bids_count) {
						_grid.Columns[3].Visibility=Visibility.Visible;
						for(int j = 0; j < 3; j++) {
							_grid.Columns[j].Width = (main_grid.ActualWidth / grid_count / 4);
						}
						_grid.Columns[3].Width= (main_grid.ActualWidth / grid_count / 4-4);
					}
					else if(_is_show_count) {
						_grid.Columns[2].Visibility=Visibility.Collapsed;
						_grid.Columns[3].Visibility=Visibility.Collapsed;
						for(int j = 0; j < 2; j++) {
							_grid.Columns[j].Width = (main_grid.ActualWidth / grid_count / 2);
						}
						_grid.Columns[1].Width= (main_grid.ActualWidth / grid_count / 2-4);
					}
					else {
						_grid.Columns[3].Visibility=Visibility.Collapsed;
						for(int j = 0; j < 2; j++) {
							_grid.Columns[j].Width = (main_grid.ActualWidth / grid_count / 3);
						}
						_grid.Columns[2].Width= (main_grid.ActualWidth / grid_count / 3-4);
					}
					//鼠标点击之后会有listgrid[0]和index当前的grid同时处于选中状态
					//避免这种情况的选择 [0]的选择重置 
					list_grid[0].SelectedIndex=0;
					//设置焦点用来响应上下左右按键
					list_grid[0].Focus();
				};
                list_grid[i].SelectionChanged += (object sender, SelectionChangedEventArgs e) => GridSelectionChanged(sender, e);
                //第二次选择的过程中，响应第一次的选择，更新第一次的选择为不选
                list_grid[i].PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
                {
                    var tmp_grid = (DataGrid)sender;
                    foreach(var item in list_grid) {
                        if(item != tmp_grid) {
                            item.UnselectAll();
                        }
                    }
                };
			}
		}
		/// <summary>
		/// Logs the double-click, switches to the quotation page, then sends the current security
		/// through the keyboard-elf result command.
		/// </summary>
		private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var data = new KeyboardElfResultCastArgs(){new_security=_security, from_type= where_from_type.list}; 
			BratenorData.add_cur_to_module_op("goto_page",BratenorInputDevice.mouse,BratenorUserInput.double_press);
			ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage);
			ConsoleCommands.keyboard_elf_result_cast.command.Execute(data,ParentWindow);
		}
		/// <summary>
		/// The wheel step is the system scroll-line count, capped at grid_row_count minus 1 so one
		/// step crosses at most one grid boundary. The current grid's position in list_grid is
		/// passed on, or 0 when none matches.
		/// </summary>
		private void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var dir=(e.Delta < 0) ? Key.Down : Key.Up;
			var count=Helpers.system_scrollwheel_length;
			if(count >= grid_row_count){count = grid_row_count -1;}
			int index = 0;
			for(int i = 0;i < list_grid.Count;i++){
				if(CurrentDataGrid == list_grid[i]){
					index = i;
				}
			}
			// While a page-back request is in flight, an upward wheel turn is ignored so no
			// second request is sent.
			if(dir == Key.Up && !IsKeyOrPageUp){
				DoKeyUp(count,index);
			} else if(dir == Key.Down) {
				DoKeyDown(count,index);
			}
		}
		/// <summary>
		/// UnselectAll raises this with SelectedIndex -1; skipping -1 keeps SelectIndex on the last
		/// real row.
		/// </summary>
		private void GridSelectionChanged(object sender, SelectionChangedEventArgs e){
			var tmp_grid=sender as DataGrid;
			CurrentDataGrid=tmp_grid;
				if(CurrentDataGrid.SelectedIndex != -1) {
					SelectIndex=CurrentDataGrid.SelectedIndex;
				}
      	}
		//内部远程过滤时，用到单只股票信息请求
		private void request_code_name()
		{
			if(_code_name_requestor != null){
				_code_name_requestor.Cancel();
			}
			if(security.IsBad || RowCount <= 0) {
				return;
			}
			var req = new RealtimeRequestArgs(new[]{_security},_fields);
			_code_name_requestor=DataService.Current.Provider.SendRequest(req);
			_code_name_requestor.RequestReplied((_,data)=>{
				var tmp_quote_data=data as RealtimeReplyData;
				if(!tmp_quote_data.data.ContainsKey(_security)) return;
				code_name=tmp_quote_data.data[_security][QuoteField.security_name].ValueAs<string>();
				double tmp_pre_close = tmp_quote_data.data[_security][QuoteField.prev_close].ValueAs<double>();
				double tmp_pre_setlement = tmp_quote_data.data[_security][QuoteField.pre_settlement].ValueAs<double>();
				if(_security.Market.IsFutureOrSpot() && !double.IsNaN(tmp_pre_setlement)){
					pre_close=tmp_pre_setlement;
				}
				else{
					pre_close=tmp_pre_close;
				}
				var tmp_dic=tmp_quote_data.data[security];
				UpdateInfo(tmp_dic);
				request_transaction_history_data();//总的明细数据保存在BigDataList
				DoSubscription();
			});
			_price_format="F"+_security.Market.Info.DecimalDigits.ToString();
		}

		/// <summary>
		/// Formats the texts on the calling thread and posts only the control updates to the
		/// dispatcher. It serves both the first quote reply and later quote pushes. values strips
		/// each FieldValue to its raw value for the converters.
		/// </summary>
		private void UpdateInfo(Dictionary<Field,FieldValue> dic)
		{
			string latesttext="--";
			string percentagetext="--";
			string code_name=dic[QuoteField.security_name].ValueAs<string>();
			var values=dic.ToDictionary(pair=>pair.Key,pair=>pair.Value.value);
			latesttext=FieldTextConverter.Convert(security,QuoteField.latest,values,FieldValueFormat.etfPrecise);
			percentagetext=FieldTextConverter.Convert(security,QuoteField.rise_percentage,values,FieldValueFormat.percentage);
			Dispatcher.BeginInvoke((Action)(()=>{
            	   txt_title.Text=code_name+" "+_security.Code.ToString()+" 成交明细";
            	  LatestLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security,QuoteField.latest,values,FieldValueColor.rise_fall_by_preclose));
				  RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security,QuoteField.rise_percentage,values,FieldValueColor.rise_fall_by_zero));
            	   LatestLab.Content=latesttext;
            	   RisePercentageLab.Content=percentagetext;
			})); 
		}
		//将明细的列数据转换为显示的数据，例如成交一列显示股价，要将double-》string
        public string to_text_convert(transaction_list trade, string text_id)
        {
            switch(text_id){
				case "time":
					return trade.m_time;
				case "price":
					if(trade.m_price==string.Empty||trade.m_price.Length==0) {
						return trade.m_price;
					}
					var value = Convert.ToDouble(trade.m_price);
					var ret = string.Empty;
					if(string.IsNullOrEmpty(_price_format)){
						ret = string.Format("{0,7:f2}",value);
					}else{
						ret = value.ToString(_price_format);
					}
					return ret;
				case "count":
					return trade.m_count;
				default:
					return "";
        		}
		}

		/// <summary>
		/// Row 0 is a fixed 30-pixel title bar and row 1 takes the rest for the tables. Caption
		/// order here sets the column order everywhere else.
		/// </summary>
		private void InitPageGrid()
        {
            RowDefinition title_row=new RowDefinition();
            page_grid.RowDefinitions.Add(title_row);
            page_grid.RowDefinitions[0].Height=new GridLength(30, GridUnitType.Pixel);
            RowDefinition table_row=new RowDefinition();
            page_grid.RowDefinitions.Add(table_row);

            Grid.SetRow(dockpanel_title, 0);
            page_grid.Children.Add(dockpanel_title); // 添加标题bar设置
            Grid.SetRow(main_grid,1);
            page_grid.Children.Add(main_grid); //表格显示明细
			//初始化列头
			list_caption.Add(DEAL_TIME);
			list_caption.Add(PRICE);
			list_caption.Add(COUNT);
			list_caption.Add(BIDS_COUNT);
        }
		

		private WeldalioIcon QuitImage=new WeldalioIcon("DrawingGroup.Quit");
		private StackPanel second_panel;
		/// <summary>
		/// Builds the title bar. The quit label focuses the current grid and then sends a keyboard
		/// event. The two filter text boxes stay disabled until the checkbox is checked. Each
		/// keystroke parses to an int, which is 0 when empty or invalid, and the volume properties
		/// rebuild the filter cache straight away.
		/// </summary>
		private void InitTitleBar()
		{
			dockpanel_title.LastChildFill=true;
			var first_panel=new StackPanel{Orientation=Orientation.Horizontal};
			
			var label =new Label{Content=QuitImage,BorderThickness=new Thickness(0), Margin=new Thickness(0,0,10,0),
				ToolTip="返回"};
			label.PreviewMouseLeftButtonDown+=(object sender, MouseButtonEventArgs e)=>{
				CurrentDataGrid.Focus();
				OS.SendKeyboardEvent((byte)112,(byte)0,0,0);
			};
			first_panel.Children.Add(label);
			first_panel.Children.Add(txt_title);
			first_panel.Children.Add(LatestLabStr);
			first_panel.Children.Add(LatestLab);
            first_panel.Children.Add(RisePercentageLabStr);
            first_panel.Children.Add(RisePercentageLab);

			second_panel=new StackPanel{Orientation=Orientation.Horizontal,
				HorizontalAlignment=HorizontalAlignment.Center,
				Visibility=Visibility.Collapsed};

			CheckBigBox=new CheckBox{Margin=new Thickness(5,0,5,0),VerticalAlignment=VerticalAlignment.Center,
				VerticalContentAlignment=VerticalAlignment.Center,IsTabStop=false};
			CheckBigBox.SetContentKey("BigTradeHistory.Filter");
			var down_label=new TextBlock{Margin=new Thickness(10,0,5,0)};
			down_label.SetResourceReference(TextBlock.TextProperty,"BigTradeHistory.DDXX");

			DownTexbox=MakeTexBox();
			DownTexbox.TextChanged+=(object sender, TextChangedEventArgs e)=>
			{
				int id = 0;
				int.TryParse(DownTexbox.Text,out id);
				DownVolumeCount =id;
			};
			var up_label=new TextBlock(){Margin=new Thickness(10,0,5,0)};
			up_label.SetResourceReference(TextBlock.TextProperty,"BigTradeHistory.DDSX");

			UpTexbox=MakeTexBox();
			UpTexbox.TextChanged+=(object sender, TextChangedEventArgs e)=>
			{
				var up=0;
				int.TryParse(UpTexbox.Text,out up);
				UpVolumeCount=up;
			};
			// Leaving filter mode disables the bounds and shows the newest screen of the full
			// list.
			CheckBigBox.Unchecked +=(object sender, RoutedEventArgs e)=>{
				DownTexbox.IsEnabled=false;
				UpTexbox.IsEnabled=false;
				CurrentMode=BigMode.Common;
				FirstIndex = GetBigDataListCount() - RowCount;
			};
			// The first check in a feed session replaces the cache with a fresh history request;
			// later checks only re-filter the cache. StopDataFeed resets IsAlreadyFilterMode.
			CheckBigBox.Checked+=(object sender, RoutedEventArgs e)=>
			{
				DownTexbox.IsEnabled=true;
				UpTexbox.IsEnabled=true;
				CurrentMode=BigMode.Filter;
				//必须从完整数据中过滤.requler数据在stop时清除
				if(!IsAlreadyFilterMode){
					RequestAllHistoryData();
				}else{
					UpdateConditionCache(UpVolumeCount,DownVolumeCount);
				}
				IsAlreadyFilterMode=true;
			};
			// Clicks anywhere outside both text boxes return focus to the current grid so arrow
			// keys keep working.
			this.PreviewMouseDown+=(object sender, MouseButtonEventArgs e) =>
			{
				Point pos=Mouse.GetPosition(this);
				IInputElement a=DownTexbox.InputHitTest(pos);
				IInputElement b=UpTexbox.InputHitTest(pos);
				if(a==null && b==null){
					CurrentDataGrid.Focus();
				}
			};
			
			second_panel.Children.Add(CheckBigBox);
			second_panel.Children.Add(down_label);
			second_panel.Children.Add(DownTexbox);
			second_panel.Children.Add(up_label);
			second_panel.Children.Add(UpTexbox);

			// first_panel docks left and txt_last right; second_panel, added last, fills the
			// remaining middle because LastChildFill is true, and is centred there.
			DockPanel.SetDock(first_panel,Dock.Left);
			DockPanel.SetDock(second_panel,Dock.Left);
			DockPanel.SetDock(txt_last,Dock.Right);
			dockpanel_title.Children.Add(first_panel);
			dockpanel_title.Children.Add(txt_last);
			dockpanel_title.Children.Add(second_panel);
			txt_title.HorizontalAlignment=HorizontalAlignment.Center;
			txt_title.VerticalAlignment=VerticalAlignment.Center;
			txt_title.Text="";
			txt_title.SetFontSizeKey("FontSize.Biggest");
			txt_last.SetFontSizeKey("FontSize.Smallest");
		}
        /// <summary>
        /// Used for the price and bids-count columns. The header shows the column name; price is
        /// centred and the others are right-aligned. Foreground is bound to the same cell value
        /// through color_convert with type_id 0, except for the time column.
        /// </summary>
        private void BindTemplateColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) 
		{
            var column=new DataGridTextColumn();
            var column_style=Theme.MakeCellStyleCopy();
			var element_style = new Style(typeof(TextBlock));
			element_style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty,VerticalAlignment.Center));
			var bd=new Binding (e.PropertyName);
			column.Binding=bd;
            
            var c_haeder=new DataGridColumnHeader{Content=e.PropertyName}; 
			if(e.PropertyName == PRICE){    
				c_haeder.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,HorizontalAlignment.Center);
				element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty,TextAlignment.Center));
			}else{
				c_haeder.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,HorizontalAlignment.Right);
				element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty,TextAlignment.Right));
			}
			column.Header=c_haeder;
			
            var foreground_binding=new Binding(e.PropertyName);
            var converter = new color_convert();
            foreground_binding.Converter=converter;
            converter.type_id=0;
            if(e.PropertyName != DEAL_TIME) {
				column_style.Setters.Add(new Setter(Control.ForegroundProperty,foreground_binding));
            }	
			column.CellStyle=column_style;
            column.ElementStyle=element_style;
            e.Column=column;
        }
		/// <summary>
		/// A DockPanel with LastChildFill off docks the image and text both to the right, so the
		/// text sits rightmost with the arrow on its left. Three SpecialConvert instances read the
		/// same RowValue: _id 1 for text, 2 for the image source and 3 for the foreground.
		/// </summary>
		private void BindTemplateColumnWithCount(DataGridAutoGeneratingColumnEventArgs e) 
		{
			var c_haeder=new DataGridColumnHeader{Content=e.PropertyName};
			c_haeder.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,HorizontalAlignment.Right);
            var column=new DataGridTemplateColumn(){Header=c_haeder};
            var datatemplate = new DataTemplate();
			var panel = new FrameworkElementFactory(typeof(DockPanel));
			panel.SetValue(DockPanel.VerticalAlignmentProperty,VerticalAlignment.Center);
			panel.SetValue(DockPanel.LastChildFillProperty,false);
            var textblock=new FrameworkElementFactory(typeof (TextBlock));
            var image=new FrameworkElementFactory(typeof (Image));
			textblock.SetValue(DockPanel.DockProperty,Dock.Right);
            image.SetValue(DockPanel.DockProperty,Dock.Right);
            var foreground_converter=new SpecialConvert();
            var foreground_binding=new Binding(e.PropertyName){Converter = foreground_converter};
            foreground_converter._id=3;
            textblock.SetValue(TextBlock.ForegroundProperty,foreground_binding);
            
            var text_converter=new SpecialConvert();
            var text_binding=new Binding(e.PropertyName){Converter = text_converter};
            text_converter._id=1;
            textblock.SetValue(TextBlock.TextProperty,text_binding);
            
            var image_converter =new SpecialConvert();
            var image_binding=new Binding(e.PropertyName){Converter = image_converter};
            image_converter._id=2;
            image.SetValue(Image.SourceProperty,image_binding);
            image.SetValue(FrameworkElement.HeightProperty,12.0);
            image.SetValue(FrameworkElement.MarginProperty,new Thickness(2,2,2,1));
            image.SetValue(FrameworkElement.VerticalAlignmentProperty,VerticalAlignment.Center);
            panel.AppendChild(image);
            panel.AppendChild(textblock);
            datatemplate.VisualTree=panel;
            column.CellTemplate=datatemplate;
            e.Column=column;
        }
		/// <summary>
		/// Maps volclass "1", "5" and "0" to arrow drawing keys; any other value gives no icon.
		/// </summary>
		private string GetMark(transaction_list trade){
            if(trade.bids=="1") {
                return "DrawingGroup.TradeDownArrowGreen";
            }else if(trade.bids=="5") {
                return "DrawingGroup.TradeUpArrowRise";
            }else if(trade.bids=="0") {
                return "DrawingGroup.TradeUpArrowWhite";
            }else {
                return "";
            }
        }
        private Thickness GetThickness(transaction_list trade)
        {
            if(trade.bids=="1") {
                return new Thickness(5,1,1,1);
            }else if(trade.bids=="5" || trade.bids=="0") {
                return new Thickness(5,1,1,1);
            }else {
                return new Thickness(0);
            }
        }
        /// <summary>
        /// The time cell is a Label whose content uses converter _id 4 and whose font size uses _id
        /// 5, so each RowValue's own font size applies to its cell.
        /// </summary>
        private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e) 
		{
			
			var c_haeder=new DataGridColumnHeader{Content=e.PropertyName};
			c_haeder.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,HorizontalAlignment.Center);
            var column=new DataGridTemplateColumn(){Header=c_haeder};
			var col_style = Theme.MakeCellStyleCopy();
            var datatemplate = new DataTemplate();
			var panel = new FrameworkElementFactory(typeof(Label));
			panel.SetValue(FrameworkElement.VerticalAlignmentProperty,VerticalAlignment.Center);
			var bd=new Binding (e.PropertyName);
			var converter=new SpecialConvert();
			bd.Converter=converter;
			converter._id=4;
			panel.SetValue(ContentControl.ContentProperty,bd);
			panel.SetValue(ContentControl.PaddingProperty,new Thickness(0));
			var bd1=new Binding (e.PropertyName);
			var converter1=new SpecialConvert();
			bd1.Converter=converter1;
			converter1._id=5;
			panel.SetValue(Control.FontSizeProperty,bd1);
			datatemplate.VisualTree=panel;
            column.CellTemplate=datatemplate;
            e.Column=column;
        }
        /// <summary>
        /// Builds a bound box of at most 7 characters, disabled until filtering is on. Escape
        /// returns focus to the grid and sends the same keyboard event as the quit label. Space is
        /// swallowed at key-down. Non-numeric input is rejected, and so is a "0" typed into an
        /// empty box, so values never start with zero.
        /// </summary>
        public TextBox MakeTexBox()
        {
            var temp_textbox=new TextBox(){Text="", MinWidth=80,IsTabStop=false,IsEnabled=false,MaxLength=7};
            temp_textbox.PreviewKeyDown+=(object sender, KeyEventArgs e) =>
            {
                if(e.Key == Key.Escape){
                    CurrentDataGrid.Focus();
					OS.SendKeyboardEvent((byte)112,(byte)0,0,0);
                }
				if(e.Key == Key.Space){
					e.Handled = true;
				}
            };
            temp_textbox.PreviewTextInput+=(object sender, TextCompositionEventArgs e) =>{
                if(!formulas.isNumberic(e.Text)) {
                    e.Handled=true;
                }
				if(temp_textbox.Text.Length==0 && e.Text=="0") {
					temp_textbox.Text="";
					e.Handled=true;
				}
            };
            return temp_textbox;
        }
		//请求所有的历史记录，过滤大单
		private void RequestAllHistoryData(){
			if(_history_subscriptor != null){
				_history_subscriptor.Cancel();
				_history_subscriptor=null;
			}
			if(_history_requestor != null) {
				_history_requestor.Cancel();
			}
			var tradereq=new TradeHistoryRequestArgs(_security,0,0,TradeFields);
			_history_requestor=DataService.Current.Provider.SendRequest(tradereq);
			_history_requestor.RequestReplied((_,data)=>DoHistoryData(data as TradeHistoryReplyData,KeyAction.Filter));

			var transaction_history_subcription = new TransactionHistorySubscriptionArgs("big_transaction_history_module.request_transaction_history_data",_security,TradeFields);
			_history_subscriptor = DataService.Current.Provider.SendSubscription(transaction_history_subcription)
										.SetPushHandler((_,data)=>done_subscribe_data(data,KeyAction.Subscribe)) as TransactionHistorySubscriptor;
			
		}
		//处理请求返回的历史明细数据
		public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action)
		{
			int reply_count=reply.data.Count;
			if(reply_count == 0){
				IsKeyOrPageUp=false;
				Dispatcher.BeginInvoke((Action)(()=>DoReplyDataUI(action)));
				return;
			}
			var first_bids_count=reply.data[0].Item2[QuoteField.transaction_count].ValueAs<double>();
			if(!double.IsNaN(first_bids_count)){
				if(action.Equals(KeyAction.PageUp) || action.Equals(KeyAction.KeyUp)){
					PreBidCountUp=(int)first_bids_count;
				}
			}
			// When the initial reply holds more than RequestCount records, the first one only
			// seeds PreBidCount and is dropped, so the first shown trade gets a real difference.
			if(action.Equals(KeyAction.None) && reply_count > RequestCount){
				PreBidCount=(int)first_bids_count;
				reply.data.RemoveAt(0);
			}
			// Page-back requests ask for two extra records. The first one is dropped when the
			// reply is full, having served as the baseline above, and the last one is always
			// dropped.
			if(action == KeyAction.KeyUp || action == KeyAction.PageUp){
				if(reply_count >= RequestCount){
					reply.data.RemoveAt(0);
				}
				reply.data.RemoveAt(reply.data.Count - 1);
			}
			if(action == KeyAction.Filter){
				lock(_sync){
					BigDataList.Clear();
				}
			}
			// Each record is appended and the list is then sorted by time, so records fetched from
			// earlier times move to the front.
			foreach(var item in reply.data){
				SaveaDataToDir(item,action);
			}
			lock(_sync){
				BigDataList.Sort((rep1,rep2)=>rep1.Key.CompareTo(rep2.Key));
			}
			Dispatcher.BeginInvoke((Action)(()=>DoReplyDataUI(action)));
		}
		/// <summary>
		/// Runs on the UI thread; clearing IsKeyOrPageUp after the window moves lets the next
		/// page-back request go out.
		/// </summary>
		private void DoReplyDataUI(KeyAction action)
		{
			GetFirstIndex(action);
			IsKeyOrPageUp=false;
		}
		/// <summary>
		/// Within a grid, the selection moves up by count. At the top of a later grid, it moves to
		/// the previous grid at grid_row_count minus count plus SelectIndex, e.g. 20 rows, count 3
		/// and SelectIndex 1 give row 18. At the very start of the unfiltered list it fetches
		/// count+2 trades before the first shown trade's time; otherwise it scrolls the window
		/// back.
		/// </summary>
		private void DoKeyUp(int count,int index){
			if(SelectIndex >= count){
				CurrentDataGrid.SelectedIndex=SelectIndex-count;
				return;
			}
			if(CurrentDataGrid != list_grid[0]){
				CurrentDataGrid.UnselectAll();
				list_grid[index-1].Focus();
				var selIndex=grid_row_count - count +SelectIndex;
				if(selIndex > 0){
					list_grid[index-1].SelectedIndex=selIndex;
				}else{
					list_grid[index-1].SelectedIndex=0;
				}
			}else{
				if(index == 0 && SelectIndex == 0 && FirstIndex ==0 && !IsFilterMode()){
					// Nothing is fetched when the time cell in the final row of the last grid
					// converts to an empty string, or when the cache is empty.
					if(list_data_table[list_data_table.Count - 1].Rows[grid_row_count-1][DEAL_TIME].ToString() == ""
						||GetBigDataListCount() <= 0)
						return;
					IsKeyOrPageUp=true;//双重防止
					var cur_info=GetCurIndexInfo(FirstIndex);
					// GetCurIndexInfo returns DateTime.MinValue for an index it cannot serve, and
					// SaveaDataToDir treats 1970 times as empty, so no request is anchored on
					// either.
					if(cur_info.Key.Year < 1970) return;
					var tradereq=new TradeHistoryRequestArgs(_security,cur_info.Key,count+2,TradeFields);
					RequestCount= count + 2;
				    _history_requestor=DataService.Current.Provider.SendRequest(tradereq);
					_history_requestor.RequestReplied((_,data)=>DoHistoryData(data as TradeHistoryReplyData,KeyAction.KeyUp));			
				}else{
					CurrentDataGrid.SelectedIndex=0;
					if(IsFilterMode()){
						FilterFirstIndex -= count;
					} else {
						FirstIndex = FirstIndex-count;	
					}
				}
			}
		}
		/// <summary>
		/// Within a grid, the selection moves down by count. Past the bottom of a grid, it moves to
		/// the next grid at count minus grid_row_count plus SelectIndex, e.g. 20 rows, count 3 and
		/// SelectIndex 18 give row 1. At the bottom of the last grid, the window scrolls forward by
		/// count.
		/// </summary>
		private void DoKeyDown(int count,int index){
			if(SelectIndex+count < grid_row_count){
				CurrentDataGrid.SelectedIndex+=count;
			}else{
				if(index == list_grid.Count - 1 && SelectIndex== grid_row_count-1){
					if(IsFilterMode()){
						FilterFirstIndex = FilterFirstIndex + count;
					} else {
						FirstIndex = FirstIndex + count;	
					}
				}else{
					if(CurrentDataGrid !=list_grid[list_grid.Count-1]){//listgrid最后一个
						CurrentDataGrid.UnselectAll();
						list_grid[index+1].Focus();
						var selectindex=count-grid_row_count+SelectIndex;
						list_grid[index+1].SelectedIndex=selectindex;
					}else{
						CurrentDataGrid.SelectedIndex=grid_row_count-1;
						if(IsFilterMode()){
							FilterFirstIndex = FilterFirstIndex + count;
						} else {
							FirstIndex = FirstIndex + count;	
						}
					}
				}
			}
		}
		/// <summary>
		/// In filter mode the window simply moves back a screen, clamped at 0. On the full list it
		/// moves back when a whole screen is cached above. Otherwise it fetches the missing rows
		/// plus two: at start 15 with RowCount 60, it requests 47.
		/// </summary>
		private void DoPageUp(){
			if(IsFilterMode()){
				FilterFirstIndex = FilterFirstIndex - RowCount;
				return;
			}
			if(FirstIndex >=RowCount){
				FirstIndex=FirstIndex-RowCount;
			}else{
				var temp_count=0;
				if(FirstIndex == 0){
					temp_count=RowCount;
				}else{
					temp_count=RowCount-FirstIndex;
				}
				if(list_data_table[list_data_table.Count - 1].Rows[grid_row_count-1][DEAL_TIME].ToString() == ""
					||GetBigDataListCount() <= 0)
					return;
				IsKeyOrPageUp=true;//双重防止
				var cur_info=GetCurIndexInfo(FirstIndex);
				if(cur_info.Key.Year < 1970) return;
				var tradereq=new TradeHistoryRequestArgs(_security,cur_info.Key,temp_count+2,TradeFields);
				RequestCount= temp_count + 2;
				_history_requestor=DataService.Current.Provider.SendRequest(tradereq);
				_history_requestor.RequestReplied((_,data)=>DoHistoryData(data as TradeHistoryReplyData,KeyAction.PageUp));
			}
		}
		/// <summary>
		/// Left and Right are swallowed so the grid does not move between cells. PageUp (Prior) and
		/// PageDown (Next) move a whole screen, and Up and Down move one row. Upward moves are
		/// ignored while a page-back request is in flight.
		/// </summary>
		private void GridKeyDown(object sender, KeyEventArgs e) {
			if((e.Key == Key.Left) || (e.Key == Key.Right)) {
				e.Handled = true;
			}
			int len_index = 0;
			for(int i=0;i < list_grid.Count; i++){
				if(CurrentDataGrid == list_grid[i]){
					len_index = i;
				}
			}
			if(e.Key == Key.Prior) {
				if(!IsKeyOrPageUp) {
					DoPageUp();
				}
			}else if(e.Key == Key.Next) {
				if(IsFilterMode()){
					FilterFirstIndex +=RowCount;
				}else{
					FirstIndex += RowCount;
				}
			}else if(e.Key==Key.Up) {
				if(!IsKeyOrPageUp) {
					DoKeyUp(1,len_index); //上一个Grid第最后一行+定位当前grid
				}
			}else if(e.Key ==Key.Down ) {
				DoKeyDown(1,len_index);  //哪个grid的 
			}
		}
		/// <summary>
		/// Guards BigDataList and FilterDataList, which reply and push threads write while the UI
		/// thread reads. Nested locks on the same thread, as in UpdateConditionCache setting
		/// FirstIndex, re-enter without blocking.
		/// </summary>
		private object _sync=new object();
		/// <summary>
		/// Example: page height 560 with a 20 px title gives main 530, rows (530 - 30) / 25 = 20,
		/// and width 1000 / 320 gives 3 grids, so RowCount is 60. If no row fits, 38 rows are used;
		/// at least one grid is always made. Rebuild order matters: grids, tables, attaching, then
		/// binding.
		/// </summary>
		private void OnSizeChanged()
		{
			if(page_grid.ActualHeight==0 || page_grid.ActualWidth==0)
				return;
			main_grid_height = page_grid.ActualHeight - dockpanel_title.ActualHeight-10; 
			main_grid_width = this.ActualWidth; 
			grid_row_count = ((int)((main_grid_height - 30)/row_height) <= 0) ? 38: (int)((main_grid_height - 30)/row_height);
			grid_count = ((int)(main_grid_width/grid_width) == 0) ? 1 : (int)(main_grid_width/grid_width);
			InitListGrid();
			InitListDataTable();
			ResizeMainGrid();//处理这一行和另外两行
			ResizeCloumnWidth();
			//请求数据时，全部缓存在List中，改变GridCount时操作List显示客户端，而不是重新从服务器请求（性能change）
			//改变大小的过程分两个阶段,只有大于才需要请求，其他的情况从CACHE中请求
			if(RowCount > PreRowCount  && GetBigDataListCount() < RowCount && !IsAlreadyFilterMode ){
				request_transaction_history_data();
			}else {//如果是小于或者是等于
				if(IsFilterMode( )) {
					FilterFirstIndex = GetFilterDataListCount()-RowCount;
				} else {
					FirstIndex = GetBigDataListCount() - RowCount;
				}
			}
			PreRowCount=RowCount;
		}
		private int PreRowCount;
		/// <summary>
		/// Holds the number of records asked for in the last history request.
		/// </summary>
		private int RequestCount;//和获取到的数据cache对比用来判定是不是第一个数据
		
		private bool IsKeyOrPageUp=false;//防止快速点击，pageup 或者keyup 过多次请求
		
		private Label LatestLabStr=new Label{VerticalAlignment=VerticalAlignment.Center,
			Padding=new Thickness(2,1,2,0),Margin=new Thickness(60,0,0,0)};
		
		private Label RisePercentageLabStr=new Label{VerticalAlignment=VerticalAlignment.Center,
			Padding=new Thickness(2,1,2,0),Margin=new Thickness(10,0,0,0)};
		
		private Label LatestLab=new Label{VerticalAlignment=VerticalAlignment.Center,Margin=new Thickness(3,0,0,0)};
		
		private Label RisePercentageLab=new Label{VerticalAlignment=VerticalAlignment.Center,Margin=new Thickness(3,0,0,0)};

		/// <summary>
		/// Reads the count under the lock because reply and push threads append to the list.
		/// </summary>
		private int GetBigDataListCount()
		{
			var ret=0;
			lock(_sync){
				ret=BigDataList.Count;
			}
			return ret;
		}
		/// <summary>
		/// An index outside the list yields a DateTime.MinValue entry with a blank trade; callers
		/// reject it with their Year &lt; 1970 check.
		/// </summary>
		private KeyValuePair<DateTime,transaction_list> GetCurIndexInfo(int index)
		{
			lock(_sync){
				if(index >= 0 && index < BigDataList.Count){
					return BigDataList[index];
				}
			}
			return new KeyValuePair<DateTime,transaction_list>(DateTime.MinValue,new transaction_list(string.Empty,string.Empty,string.Empty,string.Empty));
		}
		private int GetFilterDataListCount()
		{
			var ret=0;
			lock(_sync){
				ret=FilterDataList.Count;
			}
			return ret;
		}
		/// <summary>
		/// Lower volume bound in lots, compared with transaction_list.Volume; setting it rebuilds
		/// the filter cache on every keystroke.
		/// </summary>
		private int DownVolumeCount
		{
			get{
				return _DownVolumeCount;
			}
			set{
				_DownVolumeCount=value;
				UpdateConditionCache(UpVolumeCount,value);
			}
		}
		private int UpVolumeCount
		{
			get{
				return _UpVolumeCount;
			}
			set{
				_UpVolumeCount=value;
				UpdateConditionCache(value,DownVolumeCount);
			}
		}
		private int _DownVolumeCount;
		private int _UpVolumeCount;
		/// <summary>
		/// True once the full history has been requested in the current feed session.
		/// </summary>
		private bool IsAlreadyFilterMode=false;
		/// <summary>
		/// Every cached trade keyed by time; sorted after each history reply, while pushes are
		/// appended at the end.
		/// </summary>
		private List<KeyValuePair<DateTime,transaction_list>> BigDataList = new List<KeyValuePair<DateTime, transaction_list>>();
		private List<KeyValuePair<DateTime,transaction_list>> FilterDataList = new List<KeyValuePair<DateTime, transaction_list>>();//缓存远程获取到的大单完整数据,随用户设置修改
		
		//用户设置不同的筛选条件时保存到过滤器中
		private void UpdateConditionCache(int up,int down)
		{
			lock(_sync) {
				if(up == 0 && down == 0) {
					FirstIndex = BigDataList.Count - RowCount;                //防止没有请求所有数据就过滤
				} else {
					FilterDataList.Clear();
					foreach(var item in BigDataList) {
						if(up > 0 & down > 0) {
							if(item.Value.Volume >= down && item.Value.Volume <= up) {
								FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(item.Key,item.Value));
							}
						}
						else if(down > 0 && up == 0) {
							if(item.Value.Volume >= down) {
								FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(item.Key,item.Value));
							}
						}
						else if(down == 0 && up > 0) {
							if(item.Value.Volume <= up) {
								FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(item.Key,item.Value));
							}
						}
					}
					if(IsFilterMode()){
						int count=FilterDataList.Count - RowCount;
						FilterFirstIndex = count;
					}
				}
			}
		}

		/// <summary>
		/// Converts one record under the lock. NaN fields become empty strings.
		/// </summary>
		public void SaveaDataToDir(Tuple<DateTime,Dictionary<Field,FieldValue>> tu,KeyAction KeyAction)
		{
			lock(_sync){
				var time=tu.Item1;
				transaction_list cur_trade=new transaction_list("","","","");
				var latest = tu.Item2[QuoteField.latest].ValueAs<double>();
				var latest_transaction_volume=tu.Item2[QuoteField.latest_transaction_volume].ValueAs<double>();
				var volclass=tu.Item2[QuoteField.volclass].ValueAs<double>();
				var transaction_count=tu.Item2[QuoteField.transaction_count].ValueAs<double>();
				string str_latest=string.Empty;
				string str_latest_transaction_volume=string.Empty;
				string str_volclass=string.Empty;
				string str_transaction_count=string.Empty;
				if(!double.IsNaN(latest)){
					str_latest=latest.ToString();
				}
				if(!double.IsNaN(latest_transaction_volume)){
					str_latest_transaction_volume=latest_transaction_volume.ToString();
				}
				if(!double.IsNaN(volclass)){
					str_volclass=volclass.ToString();
				}
				if(!double.IsNaN(transaction_count)){
					str_transaction_count=transaction_count.ToString();
				}
				cur_trade.m_bidscount=string.Empty;
				// The bids count is the absolute difference from the previous cumulative count,
				// e.g. a baseline of 1200 and a value of 1203 give "3". Page-back records use the
				// separate up baseline so forward pushes keep their own.
				if(!double.IsNaN(transaction_count))
				{
					int cur_count=Convert.ToInt32(transaction_count);
					if(KeyAction.Equals(KeyAction.PageUp) || KeyAction.Equals(KeyAction.KeyUp)){
						int up_volume_data_count=cur_count - PreBidCountUp;
						PreBidCountUp=cur_count;
						cur_trade.m_bidscount=Math.Abs(up_volume_data_count).ToString();
						cur_trade.BidCount=cur_count;
					}else{
						var bidscount=cur_count-PreBidCount;
						PreBidCount=cur_count;
						cur_trade.m_bidscount=Math.Abs(bidscount).ToString();
						cur_trade.BidCount=cur_count;
					}			
				}
				if(time.ToString().Length >= 0)
				{
					// Times print as HH:mm:ss, and a 1970 year prints as empty.
					var time_str=time.ToString("HH:mm:ss");
					cur_trade.m_time=time_str;
					if(time.Year == 1970){
						cur_trade.m_time="";
					}
				}
				cur_trade.bids=str_volclass;
				int length=0;
				if(str_latest_transaction_volume != "")
				{
					length=(int)latest_transaction_volume;
				}
				var newCountString=string.Empty;
				// For Hong Kong and US markets, volumes of 10000 or more use integer thousands,
				// e.g. 25400 gives "25K". Futures and spot show the raw number, and other markets
				// format through get_volume with the share count per unit.
				if(_security.Market == Markets.HongkongStock||_security.Market == Markets.UsaNyse||_security.Market==Markets.UsaAmes||_security.Market==Markets.UsaNasdaqQ||_security.Market==Markets.UsaNasdaqS ||_security.Market == Markets.HongkongStockG)
				{
					newCountString = (length < 10000) ? length.ToString() : (length/1000).ToString()+"K";
				} else if (_security.Market.IsFutureOrSpot()) {
                    newCountString=length.ToString();
				}else{
					newCountString = FieldTextConverter.get_volume(length,security.Market.Info.ShareCountPerUnit);
				}
				// Volume is stored in whole lots by integer division, and the filters compare that
				// number.
				cur_trade.Volume = length/(int)security.Market.Info.ShareCountPerUnit;
				cur_trade.m_count = newCountString;
				if(str_latest.Length == 0) {
					cur_trade.m_count=string.Empty;
				}
				cur_trade.m_price=str_latest;
				BigDataList.Add(new KeyValuePair<DateTime,transaction_list>(time,cur_trade));
				// Only pushes are added to the filter list here; history replies reach it through
				// UpdateConditionCache.
				if(KeyAction.Equals(KeyAction.Subscribe) 
				 && IsFilterData(UpVolumeCount,DownVolumeCount,time,cur_trade))
				{
					FilterDataList.Add(new KeyValuePair<DateTime,transaction_list>(time,cur_trade));
				}
			}
		}
		/// <summary>
		/// Applies the same bound rules as UpdateConditionCache to a single pushed trade; both
		/// bounds at 0 means no match.
		/// </summary>
		private bool IsFilterData(int up,int down,DateTime time,transaction_list item){
			if(up == 0 && down == 0) {
				return false;
			}
			if(up > 0 & down > 0) {
				if(item.Volume >= down && item.Volume <= up) {
					return true;
				}
			}
			else if(down > 0 && up == 0) {
				if(item.Volume >= down) {
					return true;
				}
			}
			else if(down == 0 && up > 0) {
				if(item.Volume <= up) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Filtering is active only while the checkbox mode is Filter and at least one bound is
		/// non-zero.
		/// </summary>
		private bool IsFilterMode()
			{
				if(CurrentMode.Equals(BigMode.Common) || ( UpVolumeCount == 0 && DownVolumeCount == 0))
				{return false;}
				else {return true;}
			}
		private BigMode CurrentMode=BigMode.Common;
		
		/// <summary>
		/// Before the first layout there are no rows to fill, so nothing is requested;
		/// OnSizeChanged fills the cache once sizes are known.
		/// </summary>
		public override void StartDataFeed()
		{
			if(grid_row_count == 0 || grid_count == 0) {
				return;
			}
			security_request_data();
		}
		private GenericSubscriptor _subscriptor;
		/// <summary>
		/// Subscribes to latest price and rise percentage; each push holding exactly one security
		/// refreshes the title labels.
		/// </summary>
		private void DoSubscription()
		{
			var _sub=new GenericSubscriptionArgs("security_brief_module.do_sub",security,new List<Field>{
				QuoteField.latest, QuoteField.rise_percentage});
			_subscriptor=DataService.Current.Provider.SendSubscription(_sub)as GenericSubscriptor;
			_subscriptor.SetPushHandler((_,data)=>{
				var tmp=data as GenericSubscribePushData;
				if(tmp.data.Count == 1) {
					UpdateInfo(tmp.data.First());
				}
			});
			}
		/// <summary>
		/// Cancels the four requests and subscriptions and empties both caches. It also unchecks
		/// the filter and resets the filter session, so the next check requests full history again.
		/// RequestCount and PreBidCount restart for the next initial reply.
		/// </summary>
		public override void StopDataFeed()
		{
			if(_history_requestor != null){
				_history_requestor.Cancel();
				_history_requestor=null;
			}
			if(_history_subscriptor != null) {
				_history_subscriptor.Cancel();
				_history_subscriptor=null;
			}
			if(_code_name_requestor != null){
				_code_name_requestor.Cancel();
				_code_name_requestor=null;
			}
			if(_subscriptor != null){
				_subscriptor.Cancel();
				_subscriptor=null;
			}
			lock(_sync){
				BigDataList.Clear();
				FilterDataList.Clear();
			}
			CheckBigBox.IsChecked=false;
			CurrentMode =BigMode.Common;
			IsAlreadyFilterMode=false;
			RequestCount=0;
			PreBidCount=0;
		}
		private double TimeFontSize=Theme.GetFontSize("FontSize.Normal");
		/// <summary>
		/// Fields asked for in request_code_name: the name, reference prices, and the latest and
		/// rise values shown in the title.
		/// </summary>
		private List<Field> _fields=new List<Field>{
			QuoteField.full_code, QuoteField.prev_close, QuoteField.pre_settlement,
			QuoteField.security_name,
			QuoteField.latest,QuoteField.rise_percentage};
		/// <summary>
		/// Fields asked for in every history request and trade subscription; SaveaDataToDir reads
		/// latest, volume, volclass and transaction_count from them.
		/// </summary>
		private List<Field> TradeFields=new List<Field>{
			QuoteField.date_time,
			QuoteField.transaction_amount,QuoteField.volclass,QuoteField.latest_transaction_volume,
			QuoteField.latest,QuoteField.transaction_count,
		};
        //市场触发
		public override void MarketChanged(string market)
		{
			if(market.Length==2 && !_security.IsBad){
				if(_security.Market.ToString().IndexOf(market)==1){
					ClearAllRowData();
					RestartDataFeed();
				}
			}

		}
	}
}
