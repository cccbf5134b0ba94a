/*
 * Builds a grid of large trades for the whole market or for the user's own stock list, using both
 * exchanges. Refresh_DataAsync fetches each exchange's trades and passes the merged map to
 * market_cash_replyAsync. That method sums each stock's trades into four flows and keeps trades
 * above the chosen amount. It stores the per-stock sums in dic_tabclass, requests name, change and
 * float value, and fills list_data as TabHeaderClass rows. Column headers sort through hidden
 * integer copies of the values. Clicking "查看详情" opens a detail window fed from dic_tabclass.
 * Double-clicking a row switches the quote page to that stock.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Runtime;
using System.Threading.Tasks;
using Weldalio.Api.Quotes;
using System.Windows.Threading;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;
using PageNames = Weldalio.Context.Misc.PageNames;
using table_class = Weldalio.Widgets.UserControl1.table_class; // the per-stock flow sums: the same class as the panel beside it

namespace Weldalio.Widgets
{
  public class AllMarketTradeWidget : Widget
  {
    /// <summary>
    /// The getter always returns true and the setter discards any assigned value.
    /// </summary>
    public override bool isLogicSealMember { get => true; set { } }

    /// <summary>
    /// Row model for the grid. Each visible column is a display string, and each numeric column
    /// also has an int_ copy that UpdateBySorting uses as its sort key. Without that copy, sorting
    /// would compare text such as "900万" and "1200万" as strings.
    /// </summary>
    public class TabHeaderClass
    {
      [Display(Name = "名称")]
      public string name { get; set; }
      [Display(Name = "主动买入")]
      public string zhudong_buy { get; set; }
      [Display(Name = "主动卖出")]
      public string zhudong_sell { get; set; }
      [Display(Name = "被动买入")]
      public string beidong_buy { get; set; }
      [Display(Name = "被动卖出")]
      public string beidong_sell { get; set; }
      [Display(Name = "资金净额")]
      public string total { get; set; }
      [Display(Name = "涨幅")]
      public string rise_percent { get; set; }
      [Display(Name = "流通市值")]
      public string shizhi { get; set; }
      [Display(Name = "操作")]
      public string link { get; set; }
      public string code { get; set; }
      public int int_shizhi { get; set; }
      public int int_zhudong_buy { get; set; }
      public int int_beidong_buy { get; set; }
      public int int_zhudong_sell { get; set; }
      public int int_beidong_sell { get; set; }
      public int int_total { get; set; }
      public double int_rise_percent { get; set; }
      /// <summary>
      /// Arguments arrive already formatted, so each int_ value is rebuilt by removing every
      /// character except digits and '-' and then parsing the rest. A null, empty, unparsable or
      /// out-of-range result leaves that value at 0.
      /// </summary>
      public TabHeaderClass(string co,string na, string shi, string zhub, string beib, string zhus, string beis, string to, string rise,string li)
      {
        this.code = co;
        this.name = na;
        this.shizhi = shi;
        this.zhudong_buy = zhub;
        this.beidong_buy = beib;
        this.zhudong_sell = zhus;
        this.beidong_sell = beis;
        this.total = to;
        this.rise_percent = rise;
        this.link = li;
        try
        {
          // For example, "123亿" becomes 123 and "-1234万" becomes -1234.
          this.int_shizhi = System.Convert.ToInt32(Regex.Replace(this.shizhi, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_shizhi = 0;
        }
        try
        {
          this.int_zhudong_buy = System.Convert.ToInt32(Regex.Replace(this.zhudong_buy, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_zhudong_buy = 0;
        }
        try
        {
          this.int_zhudong_sell = System.Convert.ToInt32(Regex.Replace(this.zhudong_sell, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_zhudong_sell = 0;
        }
        try
        {
          this.int_beidong_sell = System.Convert.ToInt32(Regex.Replace(this.beidong_sell, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_beidong_sell = 0;
        }
        try
        {
          this.int_beidong_buy = System.Convert.ToInt32(Regex.Replace(this.beidong_buy, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_beidong_buy = 0;
        }
        try
        {
          this.int_total = System.Convert.ToInt32(Regex.Replace(this.total, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_total = 0;
        }
        try
        {
          // The decimal point is removed too, so "+1.23%" gives 123 and "-0.50%" gives -50. Rise
          // strings always carry two decimals, so the order of the values stays correct even
          // though their scale is 100 times the percent.
          this.int_rise_percent = System.Convert.ToInt32(Regex.Replace(this.rise_percent, "[^0-9\\-]", ""));
        }
        catch (System.Exception e)
        {
          int_rise_percent = 0;
        }
      }
    }
    /// <summary>
    /// This collection backs the grid. Refresh_DataAsync, UpdateBySorting and the dispatcher fill
    /// all clear and refill it in place rather than replacing it.
    /// </summary>
    private ObservableCollection<TabHeaderClass> list_data = new ObservableCollection<TabHeaderClass>();
    private DockPanel MainDoc = new DockPanel();
    private ComboBox cb_market = new ComboBox() { Focusable=false ,MinWidth=60};
    private ComboBox cb_sel = new ComboBox() { Margin = new Thickness(5,0,5,0), MinWidth = 60 ,Focusable=false};
    private DataGrid data_grid = new DataGrid() { BorderThickness = new Thickness(1) }; 
    private WeldalioPrimaryButton btn_refresh = new WeldalioPrimaryButton() { Content = "刷新" ,HorizontalAlignment= HorizontalAlignment.Right};
    private TextBlock tb_state = new TextBlock() { Margin = new Thickness(5,0, 0, 0) };
    /// <summary>
    /// Per-stock flow sums and trade detail lists, keyed by Security.ToString(). Rows use the same
    /// string as their code, which lets the "查看详情" click find a row's details.
    /// </summary>
    private Dictionary<string,table_class> dic_tabclass = new Dictionary<string, table_class>();
    private WeldalioPrimaryButton btn_downlaod = new WeldalioPrimaryButton() { Content ="下载" ,Width =80, HorizontalAlignment = HorizontalAlignment.Right };
    private CheckBox check_filter = new CheckBox() { IsChecked = false, Content = " 只显示竞价" };
    private bool is_download = false;
    /// <summary>
    /// Top to bottom, the layout is the filter panel, the grid, and a bottom bar holding the
    /// refresh button. Super users also get a download button in that bar.
    /// </summary>
    public AllMarketTradeWidget(ViewableModule parent_module) : base(parent_module)
    {
      var root = new DockPanel() { Margin=new Thickness(0,15,0,0)};
      root.AddChild(btn_refresh, Dock.Right);
      MainDoc.AddChild(InitFirstPanel(), Dock.Top);
      MainDoc.AddChild(root, Dock.Bottom);
      // The grid is added last so that, as the DockPanel's last child, it fills the space left
      // between the top panel and the bottom bar.
      MainDoc.AddChild(data_grid, Dock.Top);
      Padding = new Thickness(15,0, 15, 15);
      MainDoc.SetBackgroundKey(BrushKeys.F2);
      SetBackgroundKey(BrushKeys.F2);

      btn_refresh.Click += Btn_refresh_ClickAsync;
      // The download button only appears for super users, but its click handler is attached either
      // way.
      if (RuntimeMonitor.Current.IsSuperUsers())
      {
        root.AddChild(btn_downlaod, Dock.Right);
      }
      btn_downlaod.Click += (object sender, RoutedEventArgs e) => { download(); };
      this.Child = MainDoc;  
    }

    private async void download()
    {
      is_download = true;
      await Refresh_DataAsync();
    }

    private async void Btn_refresh_ClickAsync(object sender, RoutedEventArgs e)
    {
      await Refresh_DataAsync();
    }

    /// <summary>
    /// Builds the top bar: a market selector (all market or own stocks) and a status text on the
    /// left. On the right sit the trade-amount threshold selector, counted in 10,000-yuan units,
    /// and the auction-only filter for super users. Calls InitGrid first, so the grid is set up
    /// before any refresh can run.
    /// </summary>
    private DockPanel InitFirstPanel()
    {
      var root = new DockPanel()
      {
        LastChildFill = false,
        Margin = new Thickness(0,5,0,5),
      };
      InitGrid();
      cb_market.Items.Add(new ComboBoxItem { Content="全市场"});
      cb_market.Items.Add(new ComboBoxItem { Content = "自选股" });
      cb_sel.Items.Add(new ComboBoxItem { Content="100" });
      cb_sel.Items.Add(new ComboBoxItem { Content="500" });
      cb_sel.Items.Add(new ComboBoxItem { Content="1000" });
      cb_sel.Items.Add(new ComboBoxItem { Content="2000" });
      // The selections are set before the SelectionChanged handlers are attached below, so
      // building the panel does not start a refresh. Index 2 gives a threshold of 1000.
      cb_market.SelectedIndex = 0;
      cb_sel.SelectedIndex = 2;
      TextBlock tb_tip = new TextBlock { Text = "计算大于：" };
      TextBlock tb_tip2 = new TextBlock { Text = "万元" };
      root.AddChild(cb_market, Dock.Left);
      root.AddChild(tb_state, Dock.Left);
      if (RuntimeMonitor.Current.IsSuperUsers())
      {
        root.AddChild(check_filter, Dock.Right);
      }
      // Right-docked children stack inward from the right edge. Adding them in this order makes
      // the bar read "计算大于： [amount] 万元" followed by the filter, from left to right.
      root.AddChild(tb_tip2, Dock.Right);
      root.AddChild(cb_sel, Dock.Right);
      root.AddChild(tb_tip, Dock.Right);
      cb_market.SelectionChanged += Cb_market_SelectionChangedAsync;
      cb_sel.SelectionChanged += Cb_sel_SelectionChangedAsync;
      return root;
    }
    /// <summary>
    /// Mirrors cb_market: 0 means the whole market, 1 means only stocks in list_self.
    /// market_cash_replyAsync reads it during each refresh.
    /// </summary>
    private int sel_index = 0;
    private async void Cb_market_SelectionChangedAsync(object sender, SelectionChangedEventArgs e)
    {
      // Stores the index before refreshing, so the new filter applies to this fetch.
      sel_index = cb_market.SelectedIndex;
      await Refresh_DataAsync();
    }
    private async void Cb_sel_SelectionChangedAsync(object sender, SelectionChangedEventArgs e)
    {
      await Refresh_DataAsync();
    }
    /// <summary>
    /// Configures a read-only, single-select, virtualized grid over list_data. It also attaches
    /// handlers for column generation, detail clicks, double-click navigation and custom sorting.
    /// </summary>
    private void InitGrid()
    {
      data_grid.RowHeight = 23;
      data_grid.IsReadOnly = true;
      data_grid.ItemsSource = list_data;
      data_grid.SelectionMode = DataGridSelectionMode.Single;
      data_grid.EnableRowVirtualization = true;
      data_grid.EnableColumnVirtualization = true;
      data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
      data_grid.CanUserReorderColumns = false;
      data_grid.CanUserResizeColumns = false;
      // Runs once per TabHeaderClass property. It builds a centered header from the property's
      // Display name, a fixed 84-wide text column, and a foreground colour bound to the same
      // property through mini_color_convert.
      data_grid.AutoGeneratingColumn += (object sender, DataGridAutoGeneratingColumnEventArgs e) =>
      {
        string displayName = e.PropertyName;
        // The header text falls back to the raw property name when the property has no
        // DisplayAttribute, as with code and the int_ fields.
        PropertyInfo property = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
        if (null != property)
        {
          DisplayAttribute attribute = property.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
          if (null != attribute)
          {
            displayName = attribute.Name;
          }
        }
        DataGridColumnHeader dataGridColumnHeader = new DataGridColumnHeader() { Content = displayName };
        dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
        dataGridColumnHeader.SetValue(Control.FontSizeProperty, Theme.Fonts.Smaller);
        var newColumn = new DataGridTextColumn
        {
          Header = dataGridColumnHeader,
        };

        var cell_style = Theme.MakeCellStyleCopy();

        var new_style = new Style(typeof(TextBlock));
        new_style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
        new_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Smaller));
        new_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
        new_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 4, 0)));


        newColumn.Binding = new Binding(e.PropertyName);
        newColumn.Width = 84;
        // A second binding to the same property, used only to drive the cell foreground through
        // the converter set below.
        var bind = new Binding(e.PropertyName);


        mini_color_convert convert = new mini_color_convert();
        // Hides code and every property whose name contains "int", which covers all the int_ sort
        // keys. The grid still sorts through those keys, but they are not shown.
        if (e.PropertyName == "code" || e.PropertyName.Contains("int"))
        {
          convert.type_id = color_type.text;
          newColumn.Visibility = Visibility.Collapsed;
          newColumn.Width = 0;
        }
        else if (e.PropertyName == "name")
        {
          // The name column adds left-alignment and left-padding setters on top of the
          // right-aligned defaults in new_style.
          convert.type_id = color_type.text;
          new_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left));
          new_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(8, 0, 0, 0)));
        }
        else if (e.PropertyName == "link")
        {
          // The link column header is right-aligned to match its cells.
          convert.type_id = color_type.blue;
          dataGridColumnHeader.SetValue(Border.PaddingProperty, new Thickness(0, 0, 4, 0));
          dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
        }
        else if (e.PropertyName == "shizhi" || e.PropertyName == "zhudong_buy" || e.PropertyName == "beidong_buy")
        {
          // Buying flows and float value use the rise colour type, and the two sell columns below
          // use the fall type.
          convert.type_id = color_type.rise;
          if (e.PropertyName == "shizhi")
          {
          }
        }
        else if (e.PropertyName == "zhudong_sell" || e.PropertyName == "beidong_sell")
        {
          convert.type_id = color_type.fall;
        }
        else
        {
          // What reaches here are total and rise_percent. They use the rise_fall colour type, so
          // the colour depends on the value itself.
          convert.type_id = color_type.rise_fall;
          if (e.PropertyName == "rise_percent")
          {
            dataGridColumnHeader.SetValue(Border.PaddingProperty, new Thickness(0, 0, 4, 0));
            dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
          }
        }
        newColumn.ElementStyle = new_style;
        bind.Converter = convert;

        // The foreground binds through the converter on each cell. The text itself comes from
        // newColumn.Binding.
        cell_style.Setters.Add(new Setter(Control.ForegroundProperty, bind));
        newColumn.CellStyle = cell_style;
        e.Column = newColumn;
      };
      data_grid.PreviewMouseDoubleClick += Data_grid_PreviewMouseDoubleClick;

      // These locals are captured by the click handler below, so they live as long as the handler.
      // They let later clicks reuse the last detail window while it is still open.
      WeldalioWindow last_window = null;
      BigTradeDetail last_Detail = null;
      data_grid.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
      {
        // Only a click on the "查看详情" text is handled here. Any other click is passed on, so row
        // selection keeps working.
        if (e.OriginalSource is System.Windows.Controls.TextBlock && (e.OriginalSource as System.Windows.Controls.TextBlock).Text == "查看详情")
        {
          try
          {
            DependencyObject obj = e.OriginalSource as DependencyObject;
            DataGridRow find_row = Helpers.get_nearest_parent_with_type<System.Windows.Controls.DataGridRow>(obj);

            if (null != find_row)
            {
              string code = (find_row.Item as TabHeaderClass).code;
              table_class temp_item = null;
              // A row whose code has no entry in dic_tabclass opens nothing.
              if (dic_tabclass.TryGetValue(code, out temp_item))
              {
                // If the previous window and its detail view are both visible, that window is
                // refilled and retitled instead of opening a second one. A title reads
                // "name(code)大单详情".
                if (null != last_window && last_window.IsVisible && null != last_Detail && last_Detail.IsVisible)
                {
                  last_Detail.SetData(temp_item.list_Value);
                  var temp_res = find_row.Item as TabHeaderClass;
                  string title = string.Format("{0}({1})大单详情", temp_res.name, Security.FromString(temp_res.code).Code);
                  last_window.Title = title;
                  last_window.SetTitleContent(title);
                  last_window.Show();
                  e.Handled = true;
                  return;
                }
                // Builds a fixed 350 by 360 window owned by this widget's window and centred on
                // it. The title is set on Loaded, after the caption bar exists.
                WeldalioWindow module_window = new WeldalioWindow(true, false);
                last_window = module_window;
                var detail = new BigTradeDetail();
                last_Detail = detail;
                detail.SetData(temp_item.list_Value);
                module_window.Content = detail;

                module_window.ResizeMode = System.Windows.ResizeMode.NoResize;
                module_window.Width = 350;
                module_window.Height = 360;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                module_window.Owner = Window.GetWindow(this);
                module_window.Focus();

                module_window.HideMaxBtn();
                module_window.Loaded += (object sender1, RoutedEventArgs e1) =>
                {
                  var res = find_row.Item as TabHeaderClass;
                  string title = string.Format("{0}({1})大单详情", res.name, Security.FromString(res.code).Code);
                  module_window.Title = title;
                  module_window.SetTitleContent(title);
                  module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                };
                // Unloaded detaches the detail view from the window.
                module_window.Unloaded += (s1, e1) =>
                {
                  module_window.Content = null;
                };
                module_window.Show();

              }
            }

          }
          catch (Exception e1)
          {
          }
          // The click is marked handled even when the lookup finds nothing or throws, so a detail
          // click never also selects the row.
          e.Handled = true;
        }
        else
        {
          e.Handled = false;
        }
      };
      // Remembers the last sorted column so the next sort can remove its ↑ or ↓ arrow before
      // marking the new column.
      DataGridColumn last_column = null;
      data_grid.Sorting += (object sender, DataGridSortingEventArgs e) =>
      {
        if (null != last_column && last_column.Header is DataGridColumnHeader)
        {
          string temp_header = (last_column.Header as DataGridColumnHeader).Content.ToString();
          temp_header = temp_header.Replace("↑", "");
          temp_header = temp_header.Replace("↓", "");
          (last_column.Header as DataGridColumnHeader).Content = temp_header;
        }
        // For example, sorting "主动买入" twice gives ↑ and then ↓: ascending first, then descending
        // because the same path was last sorted ascending. A third sort gives ↑ again.
        last_column = e.Column;
        if (last_column.Header is DataGridColumnHeader)
        {
          object sender_obj = (last_column.Header as DataGridColumnHeader).Content;
          // The arrow is chosen from the last sorted path and direction: the same column sorted
          // ascending shows ↓, anything else shows ↑. This matches the direction CustomSorting is about to set.
          string new_str = "↑";
          if (last_column.SortMemberPath == lastSortMemberPath && lastSortDirection == ListSortDirection.Ascending)
          {
            new_str = "↓";
          }
          string save_title = sender_obj.ToString();
          // Columns titled with "代码", "名称" or "操作" get no arrow and are not passed to
          // CustomSorting. Since e.Handled stays false, the grid's own sorting handles them.
          if (!save_title.Contains("代码") && !save_title.Contains("名称") && !save_title.Contains("操作"))
          {
            (last_column.Header as DataGridColumnHeader).Content = sender_obj.ToString() + new_str;
            CustomSorting(e);
          }
          
        }
        (data_grid as Selector).SelectedIndex = -1;
      };
    }

    private void Data_grid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // The row is found from the clicked element's DataContext, so a double-click on a header or
      // on empty grid space does nothing.
      IInputElement element = data_grid.InputHitTest(e.GetPosition(data_grid));
      if (element != null)
      {
        FrameworkElement elementFromPosition = element as FrameworkElement;
        if (elementFromPosition != null)
        {
          TabHeaderClass item = elementFromPosition.DataContext as TabHeaderClass;
          if (item != null)
          {
            var temp_code = item.code;
            KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs();
            arg.new_security = Weldalio.Core.Security.FromString(temp_code);
            if (Security.IsNullOrBad(arg.new_security))
            {
              return;
            }
            // Navigation only happens when the row's security differs from Helpers._Security. It
            // opens the quotation page and then executes the keyboard_elf_result_cast command with
            // the new security.
            if (Helpers._Security != arg.new_security)
            {
              ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
              ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, Application.Current.MainWindow);
            }
          }
        }
      }     
    }
    private List<Security> list_self = new List<Security>();
    /// <summary>
    /// The threshold in 10,000-yuan units. Refresh_DataAsync resets it from cb_sel before each
    /// fetch, and market_cash_replyAsync compares each trade amount against cb_money * 10000.
    /// </summary>
    private double cb_money = 1000;
    /// <summary>
    /// Marks the event handled so the grid does not sort the view itself, works out the new
    /// direction, and then reorders list_data through UpdateBySorting.
    /// </summary>
    private void CustomSorting(DataGridSortingEventArgs e)
    {
      e.Handled = true;

      // A new column always starts ascending. Sorting the same path again flips the stored
      // direction.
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

      this.lastSortDirection = e.Column.SortDirection.Value;
      this.lastSortMemberPath = e.Column.SortMemberPath;
      // Removes the default int_zhudong_buy sort that Refresh_DataAsync added. Otherwise the view
      // would keep reordering rows by that key over the manual order.
      CollectionViewSource.GetDefaultView(data_grid.ItemsSource).SortDescriptions.Clear();

      UpdateBySorting(lastSortMemberPath, lastSortDirection);
    }
    private ListSortDirection lastSortDirection = ListSortDirection.Ascending;
    private string lastSortMemberPath;
    private void UpdateBySorting(string path, ListSortDirection direction)
    {
      // Sorts a copy by the int_ key that matches the clicked column, for the seven numeric paths,
      // using LINQ's stable ordering. It then refills list_data in that order, so rows with equal
      // keys keep their current relative order.
      var temp_list = new List<TabHeaderClass>(list_data);
      List<TabHeaderClass> list_sort = null;
      if (direction == ListSortDirection.Ascending)
      {
        if (path.Equals("rise_percent"))
        {
          list_sort = temp_list.OrderBy(it => it.int_rise_percent).ToList();
        }
        else if (path.Equals("shizhi"))
        {
          list_sort = temp_list.OrderBy(it => it.int_shizhi).ToList();
        }
        else if (path.Equals("zhudong_buy"))
        {
          list_sort = temp_list.OrderBy(it => it.int_zhudong_buy).ToList();
        }
        else if (path.Equals("zhudong_sell"))
        {
          list_sort = temp_list.OrderBy(it => it.int_zhudong_sell).ToList();
        }
        else if (path.Equals("beidong_buy"))
        {
          list_sort = temp_list.OrderBy(it => it.int_beidong_buy).ToList();
        }
        else if (path.Equals("beidong_sell"))
        {
          list_sort = temp_list.OrderBy(it => it.int_beidong_sell).ToList();
        }
        else if (path.Equals("total"))
        {
          list_sort = temp_list.OrderBy(it => it.int_total).ToList();
        }
      }
      else
      {
        if (path.Equals("rise_percent"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_rise_percent).ToList();
        }
        else if (path.Equals("shizhi"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_shizhi).ToList();
        }
        else if (path.Equals("zhudong_buy"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_zhudong_buy).ToList();
        }
        else if (path.Equals("zhudong_sell"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_zhudong_sell).ToList();
        }
        else if (path.Equals("beidong_buy"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_beidong_buy).ToList();
        }
        else if (path.Equals("beidong_sell"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_beidong_sell).ToList();
        }
        else if (path.Equals("total"))
        {
          list_sort = temp_list.OrderByDescending(it => it.int_total).ToList();
        }
      }
      list_data.Clear();

      foreach (var item in list_sort)
      {
        list_data.Add(item);
      }
      // Refreshes the default view so the grid redraws with the new order of list_data.
      CollectionViewSource.GetDefaultView(data_grid.ItemsSource).Refresh();
    }
    /// <summary>
    /// Disables or enables the market selector, the threshold selector and the refresh button while
    /// a fetch runs. The download button and the filter checkbox are left as they are.
    /// </summary>
    private void SetEnable(bool isable)
    {
      cb_market.IsEnabled = isable;
      cb_sel.IsEnabled = isable;
      btn_refresh.IsEnabled = isable;
    }
    /// <summary>
    /// A full reload. It clears the grid, fetches large trades from both exchanges, applies the
    /// amount threshold and the market filter, then fills the grid on the dispatcher. Controls stay
    /// disabled until the fill finishes.
    /// </summary>
    public async Task Refresh_DataAsync()
    {
      // Detaching and reattaching list_data resets the view. The new default view is then sorted
      // by active-buy amount, highest first, until the user sorts a column.
      data_grid.ItemsSource = null;
      list_data.Clear();
      data_grid.ItemsSource = list_data;
      var temp_view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
      temp_view.SortDescriptions.Clear();
      // This sort description stays on the view until CustomSorting clears it.
      temp_view.SortDescriptions.Add(new SortDescription("int_zhudong_buy", ListSortDirection.Descending));
      tb_state.Text = "正在请求，请稍后。。。";
      dic_tabclass.Clear();
      SetEnable(false);
      // Maps the selector index to a threshold: 0 gives 100, 1 gives 500, 2 gives 1000, and
      // anything else gives 2000.
      if (cb_sel.SelectedIndex == 0)
      {
        cb_money = 100;
      }
      else if (cb_sel.SelectedIndex == 1)
      {
        cb_money = 500;
      }
      else if (cb_sel.SelectedIndex == 2)
      {
        cb_money = 1000;
      }
      else
      {
        cb_money = 2000;
      }
      var list_code = new List<Code>();
      // The code list is empty, and the same empty list is passed for both exchanges. Each reply
      // is parsed on a worker thread through Task.Run.
      var rsp_v3 = await NewProtocol.DataCenter.RequestSuperCashV3(Market.Parse("USHA"), list_code, 1000000, "", null);
      var reply =await Task.Run(()=> new SuperCashReplyData(rsp_v3, 0));
      var rsp_v31 = await NewProtocol.DataCenter.RequestSuperCashV3(Market.Parse("USZA"), list_code, 1000000, "", null);
      var reply_sz=await Task.Run(() => new SuperCashReplyData(rsp_v31, 0));
      // Union compares whole key/value pairs, and each value is a list. So this assumes the two
      // exchanges return distinct codes, because ToDictionary throws on a repeated key.
      var total_dic = reply.Dic_Code_To_List_Data.Union(reply_sz.Dic_Code_To_List_Data).ToDictionary(kv => kv.Key, kv => kv.Value);
      // The user's own list is fetched on every refresh, even when the whole-market view is
      // selected. market_cash_replyAsync only consults it when sel_index is 1.
      list_self = await NewProtocol.SelfStock.Query();
      await market_cash_replyAsync(total_dic);
    }

    /// <summary>
    /// Groups each stock's trades into four flow sums plus a detail list, keeps only stocks with at
    /// least one trade above the threshold, and then requests name, change and float value for
    /// those stocks. Any exception stops the fill, shows a failure status and re-enables the controls.
    /// </summary>
    private async Task market_cash_replyAsync(Dictionary<string, List<Dictionary<uint, string>>> list_Data)
    {
      List<TabHeaderClass> list_temp;
      try
      {

        var list_secuirty = new List<Security>();
        foreach (KeyValuePair<string, List<Dictionary<uint, string>>> kv in list_Data)
        {
          string temp_code = kv.Key;
          // The exchange is inferred from the code's first digit: codes starting with '6' go to
          // the "USHA" market and all others to "USZA".
          Security security = new Security(Market.Parse("USZA"), new Code(temp_code));
          if (temp_code[0] == '6')
          {
            security = new Security(Market.Parse("USHA"), new Code(temp_code));
          }
          // In own-stock mode, a stock that is not in list_self is skipped before any of its
          // trades are summed.
          if (this.sel_index == 1 )
          {
            if (!list_self.Contains(security))
            {
              continue;
            }
          }
          list_secuirty.Add(security);
          List<Dictionary<uint, string>> res = kv.Value;
          double total_in = 0;
          double total_sell = 0;
          double zhudong_in = 0;
          double beidong_sell = 0;
          var list_value = new List<big_trade_detail_class>();
          bool isHasValue = false;
          foreach (Dictionary<uint, string> item in res)
          {
            // A trade dictionary with fewer than four entries is skipped, because the four fields
            // read below would not all be there.
            if (item.Count < 4)
            {
              continue;
            }
            string code = item[QuoteFields.date_time.FieldID];
            string volclass = item[QuoteFields.volclass.FieldID];
            string transaction_volume = item[QuoteFields.transaction_volume.FieldID];
            string transaction_amount = item[QuoteFields.transaction_amount.FieldID];
            // The time field is converted to a DateTime. When the auction filter is checked, only
            // trades stamped exactly 9:25 are counted.
            DateTime dateTime = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(code), -28800, false);
            //前端过滤竞价时间
            if(this.check_filter.IsChecked!=true||(dateTime.Hour == 9 && dateTime.Minute == 25)){
              double current_value = Convert.ToDouble(transaction_amount);
              double current_amount = Convert.ToDouble(transaction_volume);
              // This is the average price of the trade: amount divided by volume. It is shown in
              // the detail list.
              double total_avg = current_value / current_amount;
              // Trades below the threshold are dropped. For example, with cb_money at 1000, a
              // trade of 8,000,000 is skipped and one of 12,000,000 is kept.
              if (current_value < cb_money * 10000)
              {
                continue;
              }
              // Set as soon as one trade passes the threshold, even if its volclass is none of the
              // four handled below. In that case the stock is kept with all sums at zero.
              isHasValue = true;
              // Volclass 1, 2, -1 and -2 add to separate sums and are labelled 主动买入, 被动买入, 主动卖出
              // and 被动卖出 in the detail list. Amounts there are shown in units of 10,000, rounded.
              if (volclass == "1")
              {


                total_in += current_value;

                list_value.Add(new big_trade_detail_class(dateTime.ToString("HH:mm:ss"), "主动买入", (current_value / 10000).ToString("F0") + "万", total_avg.ToString("F2")));
              }
              else if (volclass == "2")
              {
                zhudong_in += current_value;

                list_value.Add(new big_trade_detail_class(dateTime.ToString("HH:mm:ss"), "被动买入", (current_value / 10000).ToString("F0") + "万", total_avg.ToString("F2")));
              }
              else if (volclass == "-1")
              {
                total_sell += current_value;

                list_value.Add(new big_trade_detail_class(dateTime.ToString("HH:mm:ss"), "主动卖出", (current_value / 10000).ToString("F0") + "万", total_avg.ToString("F2")));
              }
              else if (volclass == "-2")
              {
                beidong_sell += current_value;

                list_value.Add(new big_trade_detail_class(dateTime.ToString("HH:mm:ss"), "被动卖出", (current_value / 10000).ToString("F0") + "万", total_avg.ToString("F2")));
              }
            }

          }
          // A stock with no qualifying trade is removed from the quote request and gets no
          // dic_tabclass entry, so it produces no row.
          if (!isHasValue)
          {
            list_secuirty.Remove(security);
            continue;
          }
          // The net amount is both buy sums minus both sell sums. For example, 30,000,000 +
          // 10,000,000 − 20,000,000 − 0 gives 20,000,000, shown as "2000万".
          var total = total_in + zhudong_in - total_sell -beidong_sell ;
          var temp_item = new table_class(total_in, total_sell, zhudong_in, beidong_sell, total, list_value);
          this.dic_tabclass[security.ToString()] = temp_item;
        }
        // Only the stocks that passed the filters are sent to the real-time request, which asks
        // for name, rise percentage and float value (LTSZ).
        HashSet<QuoteField> all_fields = new HashSet<Weldalio.Core.QuoteField>() { QuoteFields.full_code, QuoteFields.security_name, QuoteFields.rise_percentage, QuoteFields.LTSZ };
        var rsp = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(list_secuirty, all_fields, "", null);
        var req = new RealtimeReplyDataWithCache(rsp, all_fields);
        list_temp = new List<TabHeaderClass>();
        foreach (var item in req.Data)
        {
          var temp_se = item.Key;
          string name = req.Data[temp_se][QuoteFields.security_name].ValueAsString();
          double temp_rise = req.Data[temp_se][QuoteFields.rise_percentage].ValueAsDouble();
          double temp_LTSZ = req.Data[temp_se][QuoteFields.LTSZ].ValueAsDouble();
          table_class lis_res = null;
          // Rows are built only for quoted stocks that also have flow sums, matched by the same
          // ToString key.
          if (this.dic_tabclass.TryGetValue(temp_se.ToString(), out lis_res))
          {
            // For example, 1.234 becomes "+1.23%". A zero or negative value gets no "+" sign.
            string str_risep = temp_rise.ToString("F2") + "%";
            if (temp_rise > 0)
            {
              str_risep = "+" + str_risep;
            }
            // Float value is shown in units of 100,000,000 (亿) and flows in units of 10,000 (万),
            // both rounded. For example, an LTSZ of 12,345,678,901 shows as "123亿".
            list_temp.Add(new TabHeaderClass(temp_se.ToString(), name, (temp_LTSZ / 100000000).ToString("F0") + "亿", (lis_res.Zhudong_Buy / 10000).ToString("F0") + "万", (lis_res.BeiDong_Buy / 10000).ToString("F0") + "万", (lis_res.Zhudong_Sell / 10000).ToString("F0") + "万", (lis_res.BeiDong_sell / 10000).ToString("F0") + "万", (lis_res.total / 10000).ToString("F0") + "万", str_risep, "查看详情"));
          }
        }
        // Fills the grid at Send priority. It re-enables the controls only after every row is
        // added, and stamps the status with server time.
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          list_data.Clear();
          foreach (var item in list_temp)
          {
            list_data.Add(item);
          }
          tb_state.Text = "数据更新于 " + NewProtocol.DataCenter.ServerTimeV2.ToString("MM-dd HH:mm:ss");
          SetEnable(true);

        }), DispatcherPriority.Send);
      }
      catch (Exception e)
      {
        // Any exception from summing, requesting or row building ends up here. No rows are added;
        // the status shows failure and the controls are re-enabled.
        this.Dispatcher.Invoke(new System.Action(() =>
        {
          tb_state.Text = "请求失败";
          SetEnable(true);
        }));
      }
    }
    /// <summary>
    /// Wraps a full refresh so that failures before market_cash_replyAsync also reset the status
    /// and the controls. Exceptions inside market_cash_replyAsync are already handled there.
    /// </summary>
    private async void DoRequestAsync()
    {
      try
      {
        await Refresh_DataAsync();
      }
      catch (Exception)
      {
        tb_state.Text = "请求失败";
        SetEnable(true);
      }
    }
    public override void MarketChanged(string market)
    {
    }
    /// <summary>
    /// Each start of the data feed triggers a full reload.
    /// </summary>
    public override void StartDataFeed()
    {
      DoRequestAsync();
    }
    /// <summary>
    /// Stopping only empties the grid. The per-stock sums in dic_tabclass stay until the next
    /// refresh clears them.
    /// </summary>
    public override void StopDataFeed()
    {
      data_grid.ItemsSource = null;
      list_data.Clear();
      data_grid.ItemsSource = list_data;
    }
  }
}
