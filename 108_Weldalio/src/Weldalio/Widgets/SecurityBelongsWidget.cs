/*
 * Shows which blocks the current Security belongs to, in a grid: a favourites row, one row per
 * custom block, and the blocks the server reports, each with its live rise percentage. Setting
 * Security clears any sort. A new value on a visible widget runs StartDataFeed, then do_request,
 * then handle_block_request, and optionally handle_realtime_request. Every path ends by writing
 * into list_data, the one collection bound to data_grid. In do_request and handle_block_request,
 * each server await is followed by a check that _security has not changed, so replies for an
 * earlier security are dropped. A sort on the increase column bypasses the grid's own sort and
 * rebuilds list_data in CustomSorting and UpdateBySorting. Double-clicking a row navigates to the
 * page for that block.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using System.Threading.Tasks;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ReplyData = Weldalio.Core.ReplyData;
using PageNames = Weldalio.Context.Misc.PageNames;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Widgets
{
    public class SecurityBelongsWidget : Weldalio.Sdk.ModuleModel.Widget, IBelongsConfigurable, ISecuritySettable, GridControllable
    {
        /// <summary>
        /// 进行代码联动字段
        /// </summary>
        public bool IsConnected { get; set; } = true;
        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }
        /// <summary>
        /// The only collection bound to data_grid. Every refresh changes it in place with Clear,
        /// Insert, Add and Remove instead of replacing it, so the ItemsSource binding and its
        /// default view stay the same object.
        /// </summary>
        private ObservableCollection<BlockTable> list_data = new ObservableCollection<BlockTable>();
        /// <summary>
        /// Column whose header currently carries a ↑/↓ mark. The Sorting handler strips the mark
        /// from it before marking the newly clicked column, and ResetHeader sets it back to null.
        /// </summary>
        private DataGridColumn last_column;
        private Security _security = Security.BadSecurity;
        public DataGrid data_grid = new DataGrid() { IsReadOnly = true, CanUserSortColumns = true };
        /// <summary>
        /// Direction and path of the last custom sort. CustomSorting flips the direction only when
        /// the same path is clicked again. ResetHeader nulls the path, so the first click after a
        /// security change starts at ascending.
        /// </summary>
        private ListSortDirection lastSortDirection = ListSortDirection.Ascending;
        private string lastSortMemberPath;

        public string securityName { get; set; } = string.Empty;

        /// <summary>
        /// 表示一个组件不可以被配置成卡片浮窗，如：资料、笔记、财务。
        /// 这只是一个提示性质的标识，用于不允许转换提醒通知。
        /// </summary>
        public bool IsExposed { get; set; } = true;

        private string urlFormat = $"http://intranet.example:8023/?funcid={{0}}&code={{1}}&market={{2}}";

        /// <summary>
        /// Builds the whole layout once; the grid and all its event handlers live as long as the
        /// widget.
        /// </summary>
        public SecurityBelongsWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.Child = CreateDefaultLayout();
        }

        /// <summary>
        /// Maps BlockTable property names to header text; any property not listed keeps its own
        /// name as header. The Sorting handler looks for the increase header's text to decide when
        /// to call CustomSorting.
        /// </summary>
        private Dictionary<string, string> FieldValuePair = new Dictionary<string, string>()
        {
            { "name", "板块名称"},
            { "Category", "类型" },
            { "num", " 品种数" },
            { "increase", "涨幅" }
        };

        /// <summary>
        /// InitGrid runs first, so ItemsSource and the column handlers are wired before the grid is
        /// docked. The grid is docked on top and the 36-pixel title bar below it. LastChildFill is
        /// false so neither child stretches to fill the rest.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            var userControl = new UserControl();
            userControl.SetDefaultFontConfig();

            this.InitGrid();

            DockPanel header = new DockPanel();
            DockPanel titleDock = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
            };
            var checkbox = new CheckBox() { Content = "进行代码联动", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };

            Button close_button = new Button() { Content = "关闭", Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(0, 1, 2, 1) };
            // Closes only when the widget's Parent is a WeldalioWindow; in any other host the
            // click does nothing.
            close_button.Click += (sender, e) =>
            {
                if (Parent is not WeldalioWindow weldalioWindow)
                {
                    return;
                }

                weldalioWindow.Close();
            };

            titleDock.AddChild(checkbox, Dock.Left);
            // Starts checked to match IsConnected's initial true; the two handlers keep the
            // property in step with the box.
            checkbox.IsChecked = true;
            checkbox.Checked += (sender, e) => IsConnected = true;
            checkbox.Unchecked += (sender, e) => IsConnected = false;
            titleDock.AddChild(new TextBlock() { Text = "双击进行查看板块" }, Dock.Right);
            titleDock.LastChildFill = false;

            //完成标题
            Border title_grid = new Border()
            {
                BorderThickness = new Thickness(1)
            };
            title_grid.SetBorderBrushKey(BrushKeys.L1);
            title_grid.SetBackgroundKey(BrushKeys.F2);
            title_grid.Child = titleDock;
            title_grid.Height = 36;

            header.AddChild(data_grid, Dock.Top);
            header.AddChild(title_grid, Dock.Bottom);
            header.LastChildFill = false;

            this.Padding = new Thickness(5, 5, 5, 5);
            userControl.Content = header;

            return userControl;
        }

        /// <summary>
        /// Null or bad values are ignored entirely. Any valid assignment first clears the current
        /// sort through ResetHeader. Assigning the same security only refreshes the favourites row
        /// through refreshSelfstock. A different security is stored, then reloaded through
        /// StartDataFeed.
        /// </summary>
        public Security Security
        {
            get { return this._security; }
            set
            {
                if (Security.IsNullOrBad(value))
                {
                    return;
                }

                ResetHeader();
                if (this._security == value)
                {
                    refreshSelfstock();
                    return;
                }
                this._security = value;

                // When hidden, the new value is kept but no request is made; loading waits for a
                // later StartDataFeed call.
                if (!this.IsVisible)
                {
                    return;
                }

                this.StartDataFeed();
            }
        }

        /// <summary>
        /// async void: a failed request leaves the list as partly filled and the error is
        /// logged.
        /// </summary>
        public override async void StartDataFeed()
        {
            // Without a valid security there is nothing to query, so the call returns before
            // touching list_data.
            if (Security.IsNullOrBad(this._security))
            {
                return;
            }
            // Because do_request is awaited, exceptions from both server calls and from reply
            // parsing reach this catch instead of escaping the async void method.
            try
            {
                await this.do_request();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Undoes every sort mark: clears the default view's SortDescriptions, strips the ↑/↓
        /// suffix from each header, and clears each column's SortDirection. It also forgets
        /// last_column and lastSortMemberPath. The cast to DataGridColumnHeader relies on
        /// AutoGeneratingColumn giving every generated column such a header. Nothing happens while
        /// the grid has no default view.
        /// </summary>
        private void ResetHeader()
        {
            var dataView = CollectionViewSource.GetDefaultView(this.data_grid.ItemsSource);
            if (dataView != null && dataView.SortDescriptions is not null)
            {
                dataView.SortDescriptions.Clear();

                foreach (var column in this.data_grid.Columns)
                {
                    DataGridColumnHeader columnHeader = column.Header as DataGridColumnHeader;
                    var str = columnHeader.Content.ToString();
                    str = str.Replace("↑", "");
                    str = str.Replace("↓", "");
                    columnHeader.Content = str;
                    column.SortDirection = null;
                }
                this.last_column = null;
                this.lastSortMemberPath = null;
            }
        }

        /// <summary>
        /// Merges server rows into list_data. First it removes every row except MyFavourite and
        /// CustomBlock rows, which do_request added itself. It then appends the incoming rows
        /// ordered by Category enum value and then by name, with duplicates dropped by BlockTable's
        /// equality. Example: incoming (industry, "B"), (industry, "A") are appended as A, then B,
        /// after the kept rows.
        /// </summary>
        private ObservableCollection<BlockTable> DefaultSorting(List<BlockTable> list)
        {
            IEnumerable<BlockTable> itemsToRemove = list_data.Where(it => { return it.Category != Category.MyFavourite && it.Category != Category.CustomBlock; }).ToList();
            foreach (var item in itemsToRemove)
            {
                list_data.Remove(item);
            }
            List<BlockTable> sorted_list = list.OrderBy(it => it.Category).ThenBy(it => it.name).ToList();
            List<BlockTable> uniqueList = sorted_list.Distinct().ToList();
            foreach (var item in uniqueList)
            {
                list_data.Add(item);
            }
            return list_data;
        }

        /// <summary>
        /// 刷新自选股板块主动属性
        /// </summary>
        private async void refreshSelfstock()
        {
            // Called when the same security is set again: re-queries the favourites list and only
            // adds or removes the row named comparedName, leaving block rows untouched.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }

            List<Security> datalist = await NewProtocol.SelfStock.Query();
            // Matches on the Code string alone, so the market is not compared; a bad match is
            // turned into null so the later tests need only a null check.
            Security s = datalist.FirstOrDefault((it) => it.Code.ToString().Equals(_security.Code.ToString()));
            if (Security.IsNullOrBad(s))
            {
                s = null;
            }
            String comparedName = "自选股";
            bool hasCompared = list_data.Any((it) => it.name.ToString().Equals(comparedName));
            // Inserting at 0 keeps the favourites row first; num is the size of the whole
            // favourites list.
            if (s != null && !hasCompared)
            {
                list_data.Insert(0, new BlockTable()
                {
                    name = comparedName,
                    Category = Category.MyFavourite,
                    num = datalist.Count,
                    increase = "--"
                });
            }
            else if (s == null && hasCompared)
            {
                BlockTable bt2 = list_data.FirstOrDefault(it => it.name.ToString().Equals(comparedName));
                list_data.Remove(bt2);
            }
            // Re-applies a Category-ascending view sort, so the view order no longer follows any
            // order UpdateBySorting left in list_data.
            var view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Writes the rise percentage into each row whose IndexCode equals a reply key's string
        /// form; rows with no matching key keep their existing values. A bad rise_percentage, or
        /// one whose text is empty, yields "--". It ends in DefaultSorting, so these rows replace
        /// the previous server rows.
        /// </summary>
        private void handle_realtime_request(ReplyData data2, List<BlockTable> datalist)
        {
            RealtimeReplyData rec_data = data2 as RealtimeReplyData;
            foreach (var item in rec_data.data)
            {
                BlockTable bt = datalist.FirstOrDefault(it => it.IndexCode == item.Key.ToString());
                if (bt is not null)
                {
                    var TempIncrease = item.Value[QuoteFields.rise_percentage];
                    if (!TempIncrease.IsBad())
                    {
                        // increase_value is the numeric key used by UpdateBySorting and the
                        // LoadingRow check; increase is the display text, formatted as a Number
                        // field.
                        bt.increase_value = double.Parse(item.Value[QuoteFields.rise_percentage].ToString());
                        bt.increase = FieldTextConverter.Convert(item.Key, QuoteFields.security_name, item.Value[QuoteFields.rise_percentage].ToString(), FieldValueFormat.Number, null);
                        if (string.IsNullOrEmpty(TempIncrease.ToString()))
                        {
                            bt.increase = "--";
                        }
                    }
                    else
                    {
                        bt.increase = "--";
                    }
                }
            }
            DefaultSorting(datalist);
        }

        /// <summary>
        /// Parses the block-names reply: entries are split on ';' and fields on ','. Field 0 is
        /// BlockId, 1 is name (trimmed), 2 is IndexCode, 3 is num, and 4 is a category code where
        /// 0–3 map to StockExchange, industry, region and idea. Empty entries, the literal "0,,,0"
        /// and entries with an empty name are skipped; any other category code leaves Category at
        /// its default. Example: "12,Banks ,URFI000001,40,1" gives BlockId "12", name "Banks", num
        /// 40, Category.industry.
        /// </summary>
        private async Task handle_block_request(string reply_string)
        {
            if (string.IsNullOrEmpty(reply_string))
            {
                return;
            }

            string[] array = reply_string.Split(';');
            List<BlockTable> datalist = new List<BlockTable>();
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != "0,,,0" && !string.IsNullOrEmpty(array[i]))
                {
                    string[] blockFields = array[i].Split(',');
                    BlockTable blockinfo = new BlockTable();
                    if (!string.IsNullOrEmpty(blockFields[1]))
                    {
                        blockinfo.BlockId = blockFields[0];
                        blockinfo.name = blockFields[1].Trim();
                        blockinfo.IndexCode = blockFields[2];
                        blockinfo.num = int.Parse(blockFields[3]);
                        if (blockFields[4] == "0")
                        {
                            blockinfo.Category = Category.StockExchange;
                        }
                        else if (blockFields[4] == "1")
                        {
                            blockinfo.Category = Category.industry;
                        }
                        else if (blockFields[4] == "2")
                        {
                            blockinfo.Category = Category.region;
                        }
                        else if (blockFields[4] == "3")
                        {
                            blockinfo.Category = Category.idea;
                        }
                        datalist.Add(blockinfo);
                    }
                }
            }
            // Only index codes containing URFI get a quote request. The first four characters
            // become the market and the trimmed rest the code, e.g. "URFI000001" becomes ("URFI",
            // "000001").
            List<Security> stocskList = new List<Security>();
            foreach (BlockTable bt in datalist)
            {
                string indexCode = bt.IndexCode;
                if (indexCode.Contains("URFI"))
                {
                    string market = indexCode.Substring(0, 4);
                    string code = indexCode.Substring(4).Trim();
                    stocskList.Add(new Security(market, new Code(code)));
                }
            }
            List<QuoteField> req_field = new List<QuoteField>() { QuoteFields.rise_percentage };
            // With no such codes the rows are merged at once, with no quote request.
            if (stocskList.Count != 0)
            {
                Security this_security = this._security;
                var data2 = await NewProtocol.DataCenter.RequestRealtimeV2(stocskList, req_field, "");
                RealtimeReplyData realtimeReplyData = new RealtimeReplyData(data2, req_field);
                DataResponseExtension.Reset(data2);
                // The security was captured before the await; if it changed meanwhile, the reply
                // is discarded so old blocks do not enter the new security's list.
                if (this_security != _security)
                {
                    return;
                }
                this.handle_realtime_request(realtimeReplyData, datalist);
            }
            else
            {
                DefaultSorting(datalist);
            }
        }

        /// <summary>
        /// Rebuilds list_data for _security in three stages. First comes a favourites row, if the
        /// code is in the favourites list. Next, one CustomBlock row for each local block that
        /// contains the security. Last, the server's blocks through handle_block_request.
        /// this_security records the target so each await can be checked for a switch.
        /// </summary>
        private async Task do_request()
        {
            Security this_security = this._security;
            // 清空原有内容，防止出现延时多次响应
            this.list_data.Clear();
            //泛板块信息 Query
            List<Security> list = await NewProtocol.SelfStock.Query();
            if (this_security != _security)
            {
                return;
            }
            if (list.Any((Security it) => it.Code.ToString().Equals(_security.Code.ToString())))
            {
                this.list_data.Insert(0, new BlockTable()
                {
                    name = "自选股",
                    Category = Category.MyFavourite,
                    num = list.Count,
                    increase = "--"
                });
            }

            //指数成分股
            foreach (BlockStockSubItem s in NewProtocol.BlockStock.Getblocklist())
            {
                // Custom blocks match by Security equality, unlike the favourites check, which
                // compares only code strings; each match is appended after the rows already
                // present.
                if (s.securities.Any((Security it) => it == _security))
                {
                    this.list_data.Insert(this.list_data.Count, new BlockTable()
                    {
                        name = s.name,
                        Category = Category.CustomBlock,
                        num = s.securities.Count,
                        increase = "--",
                        BlockId = s.id.ToString()
                    });
                }
            }

            DataResponseV2 data = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(_security);
            if (this_security != _security)
            {
                return;      // 修复快速浏览和表格可能有问题的情况
            }

            string text = data.AsString();
            await this.handle_block_request(text);
        }

        /// <summary>
        /// Binds data_grid to list_data and wires every grid handler. Columns are generated from
        /// BlockTable's public properties and customised per property in AutoGeneratingColumn.
        /// </summary>
        private void InitGrid()
        {
            this.data_grid.Height = 381;
            this.data_grid.ItemsSource = this.list_data;
            this.data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                string str = string.Empty;
                if (!FieldValuePair.TryGetValue(e.PropertyName, out str))
                {
                    str = e.PropertyName;
                }
                DataGridColumnHeader columnHeader = new DataGridColumnHeader() { Content = str };
                HorizontalAlignment align = HorizontalAlignment.Left;
                // Numeric columns get right-aligned headers; all others stay left-aligned.
                if (e.PropertyName == "num" || e.PropertyName == "increase")
                {
                    align = HorizontalAlignment.Right;
                }

                if(e.PropertyName == "num")
                {
                    Style textblockstyle = new Style(typeof(TextBlock));
                    Setter setter = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    textblockstyle.Setters.Add(setter);
                    (e.Column as DataGridTextColumn).ElementStyle = textblockstyle;
                }

                if (e.PropertyName == "increase")
                {
                    Style textblockstyle = new Style(typeof(TextBlock));
                    Setter setter = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    textblockstyle.Setters.Add(setter);
                    (e.Column as DataGridTextColumn).ElementStyle = textblockstyle;

                    // increase is replaced by a template column. Its text and foreground both bind
                    // to increase, with the colour coming from cell_color_converter. Sorting uses
                    // the hidden numeric increase_value, so values compare as numbers rather than
                    // as text.
                    DataGridTemplateColumn templateColumn = new DataGridTemplateColumn();
                    DataTemplate dataTemplate = new DataTemplate();
                    
                    FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
                    Binding foregroundBinding = new Binding(e.PropertyName)
                    {
                        Converter = new cell_color_converter()
                    };
                    Binding binding = new Binding(e.PropertyName);
                    textBlockFactory.SetValue(TextBlock.TextProperty, binding);
                    textBlockFactory.SetValue(TextBlock.ForegroundProperty, foregroundBinding);
                    textBlockFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);

                    dataTemplate.VisualTree = textBlockFactory;
                    templateColumn.CellTemplate = dataTemplate;
                    templateColumn.CanUserSort = true;
                    templateColumn.SortMemberPath = "increase_value";
                    e.Column = templateColumn;
                }

                // Collapsed rather than removed: these hold ids and the numeric sort key, not
                // display data.
                if (e.PropertyName == "BlockId" || e.PropertyName == "IndexCode" || e.PropertyName == "increase_value")
                {
                    e.Column.Visibility = Visibility.Collapsed;
                }

                // Block names cannot be sorted by the user.
                if (e.PropertyName == "name")
                {
                    e.Column.CanUserSort = false;
                }

                columnHeader.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, align);
                e.Column.Header = columnHeader;
            };
            this.data_grid.SelectionChanged += (sender, e) =>
            {
                if (data_grid.SelectedIndex < 0)
                {
                    return;
                }
                DataGridRow rowContainer = this.data_grid.ItemContainerGenerator.ContainerFromIndex(data_grid.SelectedIndex) as DataGridRow;
                if (rowContainer is null)
                {
                    return;
                }

                DataGridCellsPresenter presenter = VirtualTreeHelpers.GetVisualChild<DataGridCellsPresenter>(rowContainer);
            };
            this.data_grid.MouseDoubleClick += OnDataGridMouseDoubleClick;
            // Moves the sort mark. It strips ↑/↓ from the previously marked header and appends one
            // to the clicked column. SortDirection still holds the direction from before this
            // click, so Ascending, which is about to become descending, gets ↓, while null or
            // Descending gets ↑. Headers containing the increase text go to CustomSorting; other
            // columns use the DataGrid's own sort.
            this.data_grid.Sorting += (sender, e) =>
            {
                if (this.last_column is not null)
                {
                    if (last_column.Header is DataGridColumnHeader)
                    {
                        String str = (last_column.Header as DataGridColumnHeader).Content.ToString();
                        str = str.Replace("↑", "");
                        str = str.Replace("↓", "");
                        (last_column.Header as DataGridColumnHeader).Content = str;
                    }
                }
                this.last_column = e.Column;
                // 添加标记
                if (last_column.Header is DataGridColumnHeader)
                {
                    object name = (last_column.Header as DataGridColumnHeader).Content;
                    String flag = "↑";
                    if (last_column.SortDirection == ListSortDirection.Ascending)
                    {
                        flag = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = name.ToString() + flag;
                    if (name.ToString().Contains("涨幅"))
                    {
                        CustomSorting(e);
                    }
                }
                // The selection is cleared after every sort.
                this.data_grid.SelectedIndex = -1;
            };
            data_grid.AutoGeneratedColumns += async (sender, e) =>
            {
                // Indices count generated columns in BlockTable property order, including
                // collapsed ones; at least four columns must exist.
                data_grid.Columns[0].Width = 87;
                data_grid.Columns[1].Width = 63;
                data_grid.Columns[2].Width = 60;
                data_grid.Columns[3].Width = 64;
            };
            this.data_grid.Loaded += (s1, e1) =>
            {
                // A resource reference rather than a fixed style, so the cell style follows later
                // changes to that resource.
                this.data_grid.SetResourceReference(DataGrid.CellStyleProperty, "constDataGridCellFore");
            };

            this.data_grid.LoadingRow += async (sender, e) =>
            {
                var row = e.Row;
                var info = (row.DataContext as BlockTable);

                if (info == null)
                {
                    return;
                }

                if (info.increase_value > 0.0d)
                {
                    data_grid.Columns[3].GetCellContent(row);
                }
            };
        }

        /// <summary>
        /// Navigates by the selected row's Category. MyFavourite and CustomBlock rows open the
        /// favourites page sub-tab with that block, StockExchange rows do nothing, and the
        /// remaining categories open ChineseMarketPage. A minimised main window is woken first,
        /// even when no row is selected.
        /// </summary>
        private void OnDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                ConsoleCommands.small_window_awake_main_window.command.Execute(null, Application.Current.MainWindow);
            }

            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
            BlockTable security = data_grid.SelectedItem as BlockTable;

            if(security == null)
            {
                return;
            }

            Category category = security.Category;

            if (category == Category.MyFavourite)
            {
                args.block = Blocks.my_favourite;
                args.from_type = where_from_type.SAB;
                args.new_security = _security;
                var sp_args = new sub_page_path_args("自选股", "自选股", PageNames.FavouritesPage) { from_type = where_from_type.SAB, extra_agrs = args };

                BratenorData.add_cur_to_module_op("goto_page");
                ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage);
                ConsoleCommands.active_sub_page_tabitem.command.Execute(sp_args, Application.Current.MainWindow);
            }
            else if (category == Category.StockExchange)
            {
                // 目前不支持沪深京地区的切换查看
                return;
            }
            else if (category == Category.CustomBlock)
            {
                try
                {
                    // BlockId comes from the custom block's numeric id; a conversion failure is
                    // logged and navigation is skipped.
                    int id = Convert.ToInt32(security.BlockId);
                    args.block = new Block(id, security.name);
                    args.new_security = _security;
                    args.from_type = where_from_type.SAB;
                    var sp_args = new sub_page_path_args("自选股", "自选股", PageNames.FavouritesPage) { from_type = where_from_type.SAB, extra_agrs = args };

                    BratenorData.add_cur_to_module_op("goto_page");
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage);
                    ConsoleCommands.active_sub_page_tabitem.command.Execute(sp_args, Application.Current.MainWindow);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
            }
            else
            {
                // When Foreach finds nothing or a bad block, args stays empty and the page still
                // opens, just without a preselected block or security.
                Block block = Foreach(security);
                if (block is not null && !block.IsBad)
                {
                    args.block = block;
                    args.new_security = _security;
                    args.from_type = where_from_type.SAB;
                }
                BratenorData.add_cur_to_module_op("goto_page");
                ModuleHost.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
            }
        }

        /// <summary>
        /// 自定义参数排序方式
        /// </summary>
        /// <param name="e"></param>
        private void CustomSorting(DataGridSortingEventArgs e)
        {
            // Handled stops the DataGrid's own sort for this column. The direction flips only when
            // the same SortMemberPath is clicked twice in a row; a new path starts at ascending.
            // Example: three clicks give Ascending, Descending, Ascending. The view's
            // SortDescriptions are cleared so the grid shows list_data in exactly the order
            // UpdateBySorting writes.
            e.Handled = true;
            if (e.Column.SortMemberPath == lastSortMemberPath)
            {
                if (lastSortDirection == ListSortDirection.Ascending)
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
            lastSortDirection = e.Column.SortDirection.Value;
            lastSortMemberPath = e.Column.SortMemberPath;
            ICollectionView view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
            view.SortDescriptions.Clear();
            UpdateBySorting(lastSortMemberPath, lastSortDirection);
        }

        /// <summary>
        /// 根据指定参数对表格进行排序
        /// </summary>
        /// <param name="path">排序字段</param>
        /// <param name="direction">排序方式</param>
        private void UpdateBySorting(string path, ListSortDirection direction)
        {
            // Only increase_value is handled; any other path leaves list_data as it is. From a
            // snapshot, since list_data is cleared before refilling, it orders every row whose
            // increase_value is above double.MinValue by that value in the requested direction. It
            // then appends the rows whose text is "--", ordered by Category then name in both
            // directions. Example, descending with 2.1, -0.5, 0.8: 2.1, 0.8, -0.5.
            if (path.Equals("increase_value"))
            {
                var list = new List<BlockTable>(list_data);
                var itemsWithIncreaseValue = list
                    .Where(it => it.increase == "--");

                var itemsWithNegativeValue = list
                    .Where(it => it.increase_value > double.MinValue);

                List<BlockTable> sortedList = null;
                if (direction == ListSortDirection.Ascending)
                {
                    var ascendingItems = itemsWithNegativeValue
                        .OrderBy(it => it.increase_value)
                        .ToList();

                    var defaultSortedItems = itemsWithIncreaseValue
                        .OrderBy(it => it.Category)
                        .ThenBy(it => it.name)
                        .ToList();

                    sortedList = new List<BlockTable>(
                        ascendingItems.Concat(defaultSortedItems)
                    );
                }
                else
                {
                    var descendingItems = itemsWithNegativeValue
                        .OrderByDescending(it => it.increase_value)
                        .ToList();

                    var rankLastItems = itemsWithIncreaseValue
                        .OrderBy(it => it.Category)
                        .ThenBy(it => it.name)
                        .ToList();

                    sortedList = new List<BlockTable>(
                        descendingItems.Concat(rankLastItems)
                    );
                }
                // 将sortedList中的元素填充到list_data中，并清除原来的集合
                this.list_data.Clear();
                foreach (var item in sortedList)
                {
                    this.list_data.Add(item);
                }
            }
        }

        /// <summary>
        /// Finds the Block with the same name in the list for the row's region, idea or industry
        /// Category, and returns null when none matches. For any other Category it returns the
        /// placeholder Block(-100, empty), which the caller then tests with IsBad.
        /// </summary>
        private Block Foreach(BlockTable bt)
        {
            Block bl = new Block(-100, string.Empty);
            if (bt.Category == Category.region)
            {
                bl = Blocks.region_stocks_list.FirstOrDefault(it => it.name.Equals(bt.name));

            }
            else if (bt.Category == Category.idea)
            {
                bl = Blocks.Idea_stocks_list.FirstOrDefault(it => it.name.Equals(bt.name));
            }
            else if (bt.Category == Category.industry)
            {
                bl = Blocks.Industry_stocks_list.FirstOrDefault(it => it.name.Equals(bt.name));
            }
            return bl;
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StopDataFeed()
        {
        }

        public void ScrollToTop()
        {
            // Guards the empty grid, where Items[0] would not exist.
            if (this.data_grid.Items.Count >= 1)
            {
                this.data_grid.ScrollIntoView(this.data_grid.Items[0]);
            }
        }

        /// <summary>
        /// Picks the foreground from the increase text. "--" is tested before "-", so a missing
        /// value shows as unchanged rather than falling. Text with "+" is rise, text with "-" is
        /// fall, and anything else, including non-string values, is unchanged. Example: "+1.20"
        /// gives DataRise and "-0.35" gives DataFall.
        /// </summary>
        public class cell_color_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is string)
                {
                    if (value.ToString().Contains("--"))
                    {
                        return Theme.Brushes[BrushKeys.DataUnchanged];
                    }
                    else if ((value as string).Contains("+"))
                    {
                        return Theme.Brushes[BrushKeys.DataRise];
                    }
                    else if ((value as string).Contains("-"))
                    {
                        return Theme.Brushes[BrushKeys.DataFall];
                    }
                }
                return Theme.Brushes[BrushKeys.DataUnchanged];
            }

            /// <summary>
            /// Used one-way only; returns the incoming value unchanged.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }
    }
}
