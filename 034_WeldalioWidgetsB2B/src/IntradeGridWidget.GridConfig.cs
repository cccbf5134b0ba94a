/*
 * Lays out and reconfigures the columns, sorting, look and scrolling of a quote grid widget whose
 * rows are securities and whose columns are fields. ReloadedType takes a column command as an
 * action string and either moves, deletes, adds or swaps columns, or rebuilds the grid with a sort
 * chosen from the current block and function flags. The weldalio_func setter turns one function
 * value into flags that other code reads. The grid event handlers keep _column_disply_index in
 * step with the columns the user drags. ColumnDisplayIndexChangedStop pauses that tracking while
 * code sets DisplayIndex itself, and RevertColumnTimer_Tick later puts every column back from the
 * map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget
                                           , ISecuritiesSettable
                                           , IFieldsSettable
                                           , ISecurityCastable
                                           , IBlockSettable
                                           , ISecuritySettable
                                           , ISpecialTemp
                                           , ISecurityGridConfigurable
                                           , IMarketSupportable
                                           , IFunctionSettable
                                           , ILocalSecuritiesSettable
                                           , IIntradeBoardTypeSettable
                                           , IBelongsLocation
                                           , IConstituentStock
                                           , IGridConf
                                           , ISecondCastGroup
                                           , IIndexSettable
                                           , IScollToSpecifyIndex
                                           , IMainAndFollow
                                           , ISetStockPoolDataSettable
                                           , IShanghaiFuturesGettabe
                                           , IWeekEventLanguage
                                           , IIntradeLocalDataSettable
                                           , ISecuritiesChangedable
                                           , IGotoMainWindow
                                           , IFrozenColumnCountSettable
                                           , ILocalDataChanged
                                           , IIntradeQueryCountSettable
                                           , ISecurityGridVScrollPositionChanged
                                           , IIntradeGridMenuItems
                                           , IIntradeRequestFields
                                           , ISecurityGridConfig
                                           , ISetSecurityGridUI
                                           , IIntradeGridMouseEvents
    {
     // Holds the handlers added through RegistorGotoSecuriyChartingHandler. The list must exist
     // before the first registration, because Add is called on it directly.
     private List<EventHandler> GotoSecuriyChartingHandlerList { get; set; }

     // Swaps the grid's wencai columns for those in column_array and keeps the existing columns
     // where it can. First every wencai column is hidden and turned into a blank slot, and the
     // other columns are ordered to match column_array. Then each new wencai definition takes the
     // leftmost hidden slot. Too many definitions, or any exception, falls back to a full "reset"
     // rebuild.
     private void ChangeStrategyColumn(RelatedQuotationDefinition[] column_array)
     {
      try
      {
       // Existing columns cannot hold more definitions than there are columns, so the grid is
       // rebuilt instead. The disabled list is cleared first because the rebuild drops those
       // columns.
       if (column_array.Length > data_grid.Columns.Count)
       {
        DisableWencaiColumnList.Clear();
        ReloadedType(m_b2b_board_type,column_array,"reset");
        return;
       }

       // Puts the header sort back to rise percentage, descending, before any column moves.
       update_header2(QuoteFields.rise_percentage, SortOrder.DESCENT);
       // Stops data_grid_ColumnDisplayIndexChanged from recording the DisplayIndex changes made
       // below as user reordering.
       ColumnDisplayIndexChangedStop = true;
       var after_reload_defs = column_array.ToList();
       // Only definitions tied to an IwencaiField need a slot. The rest are placed by the column
       // loop that follows.
       var temp_lists = column_array.Where(def => def.related_obj is not null && def.related_obj is Weldalio.Core.IwencaiField).ToList();
       // Blank slots are stacked from the right end inward. With 10 columns, the first blank gets
       // DisplayIndex 9 and the next gets 8.
       var index = data_grid.Columns.Count - 1;
       foreach (DataGridColumn c in data_grid.Columns)
       {
        if (c.Header is DataGridColumnHeader header)
        {
         Field dic = header.Tag as Field;
         // Each current wencai column is hidden at zero width and its tag becomes the zero field,
         // so the check below treats it as a blank slot. It is added to DisableWencaiColumnList
         // only once.
         if (dic is Weldalio.Core.IwencaiField)
         {
          if (DisableWencaiColumnList.IndexOf(c) < 0)
           DisableWencaiColumnList.Add(c);
          header.Tag = QuoteFields.zero;
          c.MinWidth = 0;
          c.Width = 0;
          dic = QuoteFields.zero;
         }

         // A zero field with no display name counts as a blank and goes to the right end. Any
         // other column takes the position of its definition within column_array.
         if (dic.Equals(QuoteFields.zero) && string.IsNullOrEmpty(dic.GetFieldDisplayName()))
         {
          c.DisplayIndex = index--;
          _column_disply_index[c.DisplayIndex] = c;
         }
         else
         {
          var columnDef = this.m_conrol_columns_defs[dic];
          c.DisplayIndex = after_reload_defs.IndexOf(columnDef);
          _column_disply_index[c.DisplayIndex] = c;
         }
        }
       }

       var new_fields = new List<Field>();
       var new_defs = new List<RelatedQuotationDefinition>();
       foreach (var quote_def in temp_lists)
       {
        if (quote_def is not null && quote_def.related_obj is not null)
        {
         var wen_field = quote_def.related_obj as Weldalio.Core.IwencaiField;
         // A new wencai definition can reuse a slot only while hidden columns remain. Any others
         // are collected in new_fields and new_defs instead.
         if (DisableWencaiColumnList.Count > 0)
         {
          //按照禁用列的顺序

          DataGridColumn firstColumn = null;
          // Picks the hidden column with the lowest position in data_grid.Columns, which is
          // collection order, not display order. If hidden columns sit at indexes 7 and 4, the one
          // at 4 is chosen.
          int maxIndex = int.MaxValue;
          foreach (var item in DisableWencaiColumnList)
          {
          
           //获取Columns位置
           var index2 = data_grid.Columns.IndexOf(item);
           if (index2 < maxIndex)
           {
            firstColumn = item;//最靠前
            maxIndex = index2;
           }
          }

          if (firstColumn is null)
           return;
          // Shows the slot again at the definition's width, with a minimum width of 20, and links
          // the field to its definition so later lookups by field work.
          firstColumn.MinWidth = 20;
          firstColumn.Width = quote_def.width;
          m_conrol_columns_defs[wen_field] = quote_def;

          var header = firstColumn.Header as DataGridColumnHeader;
          // The header Tag carries the field. It is the same value read above to find wencai
          // columns, and by the reorder handler.
          header.Tag = wen_field;

          if (header.Content is TextBlock t)
          {
           t.Text = quote_def.name;
           header.ToolTip = quote_def.name;
          }

          // Removing the slot here makes the next definition take the next hidden column.
          DisableWencaiColumnList.Remove(firstColumn);
          firstColumn.DisplayIndex = after_reload_defs.IndexOf(quote_def);
          _column_disply_index[firstColumn.DisplayIndex] = firstColumn;

          // Finds this column's data index in _column_index. The field is replaced at that index
          // in data_table.fields and passed to the cache at that index plus one. First throws if
          // the column is not mapped, which sends control to the reset below.
          var index3 = _column_index.First((co) => co.Value == firstColumn).Key;
          (data_table.fields as List<Field>)[index3] = wen_field;
          cache.SetIwencaiField(index3 + 1, wen_field, quote_def);
         }
         else
         {
          new_fields.Add(wen_field);
          new_defs.Add(quote_def);
         }
        }
       }

      }
      catch (Exception e)
      {
       // Any failure during the in-place swap falls back to rebuilding every column.
       ReloadedType(m_b2b_board_type, column_array, "reset");
      }

      // Turns reorder tracking back on and marks the request list for recalculation. The data feed
      // then restarts so the changed fields are requested.
      ColumnDisplayIndexChangedStop = false;
      is_need_calc_request_list = true;
      base.RestartDataFeed();
     }
     // Acts only when type matches this grid's board type and the grid already has columns.
     // "drag", "del", "strategy" and "add" each go to their own handler and return. "reset" first
     // picks a sort field and order. "reset" and any other action then stop the feed, rebuild the
     // columns and request securities again.
     public void ReloadedType(intrade_board_type type, RelatedQuotationDefinition[] column_array, string action)
     {
      if (type == m_b2b_board_type)
      {
       if (data_grid.Columns.Count == 0)
        return;

       if (action == "drag")
       {
        reset_column_pos(column_array);
        return;
       }

       if (action == "del")
       {
        delete_column_by_command(column_array);
        return;
       }

       if (action == "strategy")
       {
        ChangeStrategyColumn(column_array);
        return;
       }

       if (action == "add")
       {
        add_column_by_command(column_array);
        return;
       }

       if (action == "reset")
       {
        // Blocks with a name check, self or strategy blocks and the recent list get no sort field
        // at all.
        if (IsHasCheckNameBlock || block.IsSelfBlockOrStrategyBlock() || block == Blocks.my_recent)
        {
         sort_field = QuoteFields.zero;
         defaultFiled = QuoteFields.zero;
        }
        else if (block == Blocks.local_securities)
        {
         // For local securities the sort depends on flags set by weldalio_func, checked in this
         // order. If none of the three flags is set, the current sort is kept.
         if (is_auto_set_head_list)
         {
          sort_field = QuoteFields.full_code;
          sort_order_type = SortOrder.DEFAULT;
         }
         else if(is_uk_market)//英股
         {
          sort_field = QuoteFields.rise_percentage;
          sort_order_type = SortOrder.DEFAULT;
         }
         else if(is_futures_stock_link)
         {
          sort_order_type = SortOrder.DEFAULT;
          sort_field = QuoteFields.full_code;      
         }
        }
        else if (block == Blocks.shang_futures
         || block == Blocks.da_shang_futures
         || block == Blocks.zheng_shang_futures
         || block.TotalilyEquals(Blocks.basic_foregin_exchange)
         || block == Blocks.shang_night
         || block == Blocks.da_shang_night
         || block == Blocks.zheng_shang_night
         || block == Blocks.index_futures
         || block == Blocks.country_futures
         || block == Blocks.GolbalAsia
         || block == Blocks.GolbalBigChina
         || block == Blocks.GolbalEurope
         || block.TotalilyEquals(Blocks.GolbalExrate)
         || block == Blocks.GolbalShangping
         || block == Blocks.GolbalUsa
         || block == Blocks.shanghai_gold_exchange
         )
        {
         // Futures, night-session, forex, global-market and gold-exchange blocks sort by code in
         // default order. Two of these blocks are matched with TotalilyEquals, and the rest with
         // ==.
         sort_order_type = SortOrder.DEFAULT;
         sort_field = QuoteFields.full_code;
        }
        else if (block == Blocks.important_index)
        {
         // The important-index block sorts by rise percentage, descending, only on a special grid.
         // Otherwise it sorts by code.
         sort_field = is_special_grid ? QuoteFields.rise_percentage : QuoteFields.full_code;
         sort_order_type = is_special_grid ? SortOrder.DESCENT : SortOrder.DEFAULT;
        }
        else
        {
         // Any other block sorts by rise percentage, descending.
         sort_field = QuoteFields.rise_percentage;
         sort_order_type = SortOrder.DESCENT;
        }
       }

       // The order matters. The feed stops, the request list is marked for recalculation, the
       // columns are rebuilt for the board type, and only then are securities requested for the
       // new layout.
       StopDataFeed();

       is_need_calc_request_list = true;
       re_create_colums(type, column_array);

       request_securites();
      }
     }

     public intrade_board_type GetBordType()
     {
      return this.m_b2b_board_type;
     }

     /// <summary>
     /// 设置冻结列数
     /// </summary>
     /// <param name="count"></param>
     public void SetFrozenColumnCount(int count)
     {
      // Also kept in frozencolumncount, because scroll_thumb_DragDelta sets the grid's own value
      // to 0 while the scroll thumb is dragged.
      data_grid.FrozenColumnCount = count;
      frozencolumncount = count;

     }
     /// <summary>
     /// 设置datagrid的背景色
     /// </summary>
     /// <param name="BackGroundKey">styles中背景色的key: GridLineStyle</param>
     public void SetDataGridBackGround(string BackGroundKey)
     {
      data_grid.SetBackgroundKey(BackGroundKey);
     }
     /// <summary>
     /// 设置行数据的背景色分隔
     /// </summary>
     /// <param name="count">分隔行数</param>
     public void SetAlternativeCount(int count)
     {

      // With a count of 2, rows alternate between the two row backgrounds set by
      // SetAlternativeBackGround.
      data_grid.AlternationCount = count;
     }
     /// <summary>
     /// 设置行数据的背景色
     /// </summary>
     /// <param name="DefaultBrush">背景色1: GridLineStyle</param>
     /// <param name="AlternativeBrush">背景色2：GridLineInfoStyle</param>
     public void SetAlternativeBackGround(string DefaultBrush, string AlternativeBrush)
     {
      // Both brushes are bound as resource references, so they follow the resource if its value
      // changes. They do not take a fixed copy.
      data_grid.SetResourceReference(DataGrid.RowBackgroundProperty, DefaultBrush);
      data_grid.SetResourceReference(DataGrid.AlternatingRowBackgroundProperty, AlternativeBrush);
     }

     /// <summary>
     /// 设置固定行数
     /// </summary>
     public int FixedRowCount
     {
      get { return _FixedRowCount; }
      set
      {
       // Acts only when the value changes. It sizes the scrollbar viewport, then adds empty rows
       // until data_table has at least that many. Lowering the value removes no rows; going from 0
       // rows to 20 adds 20 empty rows.
       if (_FixedRowCount != value)
       {
        _FixedRowCount = value;
        set_scrollbar_view_port_size(value);
        while (data_table.Rows.Count < value)
        {
         data_table.Rows.Add(new Object[0]);
        }
       }

      }
     }

     /// <summary>
     /// 设置字体大小
     /// </summary>
     public string FixedFontSizeKey
     {
      get { return _FixedFontSize; }
      set
      {
       // Only stores the key. Nothing on screen changes here.
       _FixedFontSize = value;
      }
     }

     /// <summary>
     /// 设置行高
     /// </summary>
     public double FixedRowHeight
     {
      get { return _FixedRowHeight; }
      set
      {
       data_grid.RowHeight = value;
       _FixedRowHeight = value;
      }
     }

     /// <summary>
     /// 隐藏滚动条
     /// </summary>
     public void HideScrollBar()
     {
      // Hides both the grid's built-in horizontal bar and the widget's own vertical scroll_bar.
      data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
      this.scroll_bar.Visibility = Visibility.Collapsed;
     }

     private Brush HeaderBackGroundBrush { get; set; }
     private string HeaderBrushKey { get; set; }
     // Only stores the key and brush. Neither is applied to the header here.
     public void SetHeaderBackGround(string brushkey, Brush DefaultBrush)
     {
      this.HeaderBrushKey = brushkey;
      this.HeaderBackGroundBrush = DefaultBrush;
     }

     private double Columnpadding { get; set; }
     public void SetColumnPadding(double width)
     {
      this.Columnpadding = width;
     }
     #region 链接设置相关

     /// <summary>
     /// 板块指数 || 行业设置 || 择时管理工具-择时备选股 || 择时策略工具 || 分时上涨动力 || 分时上涨后劲/分时下跌后劲 || 分时冲高回落/分时探底回升 || 跟卖/跟买前5 || 细价股指数 || 风格指数 || 多因子策略-股票池 || 择时管理工具-择时意见 || 分类指数 || 地域板块 || 牛熊分界线 || 指数管理-协议指数、实时指数
     /// </summary>
     public Weldalio.Sdk.ModuleModel.weldalio_function weldalio_func
     {
      get { return _weldalio_func; }
      // Each function value sets its own flag or grid option, and some also attach handlers or
      // create a timer. Flags set by an earlier value are not cleared when a new value is
      // assigned. Values not listed here are stored without any side effect.
      set
      {
       if (value == weldalio_function.futures_stock_link)//期比现
       {
        is_set_main_focus_control = true;
       }
       else if (value == weldalio_function.futures_stock_listlink)
       {
        is_set_main_focus_control = true;
        data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
       }
       else if (value == weldalio_function.futures_secondary_stock_listlink)
       {
        is_set_secondary_focus_control = true;
       }
       else if (value == weldalio_function.purchaseorshelling)//买入升序，卖出降序
       {
        is_first_requset_selected_first = false;
       }
       else if(value == weldalio_function.strategy_mode)
       {
        is_strategy_mode = true;
       }
       else if (value == weldalio_function.sector_self_component_stock)//板块指数-成份股
       {
        // When the grid loses focus, the followed security is cleared and no row stays selected.
        data_grid.LostFocus += (object sender, RoutedEventArgs e) =>
        {
         followcode = Security.BadSecurity;
         data_grid.UnselectAll();
        };
       }
       else if (value == weldalio_function.performance_yanbao)//业绩预告header
       {
        empty_security_grid();
       }
       else if (value == weldalio_function.frontbuys_frontsells)//上涨动力/下跌后劲
       {
        is_auto_set_head_list = true;
       }
       else if (value == weldalio_function.futures_stock_float)
       {
        is_futures_stock_link = true;
       }
       else if (value == weldalio_function.futures_second_stock_float)
       {
        is_second_futures_stock_link = true;
       }
       else if (value == weldalio_function.main_contractor_list)
       {
        is_MainContractorKind = true;
       }
       else if (value == weldalio_function.main_contractor_listhousehold)
       {
        is_MainContractorList = true;
       }
       else if (value == weldalio_function.estimate_rank_function)//评级排行图标链接功能
       {
        is_releted_page_linkage = false;
       }
       else if (value == weldalio_function.all_quote_page)//全景图
       {
        is_in_quotation_page = true;
       }
       else if (value == weldalio_function.new3board_self)  //新三板-自选股
       {
        is_new_three_self = true;
       }
       else if (value == weldalio_function.new3board_new)   //新三板-扩容股
       {
        is_new_three_new = true;
       }
       else if (value == weldalio_function.new3board_add)   //新三板-增发
       {
        is_new_three_add = true;
       }
       else if (value == weldalio_function.sh_convertible_bond) //可转债-上证可转债
       {
        is_sh_bond = true;
       }
       else if (value == weldalio_function.sz_convertible_bond) //可转债-深圳可转债
       {
        is_sz_bond = true;
       }
       else if (value == weldalio_function.more_industry_page)
       {
        is_industry_in_quotion_page = true;
       }
       else if (value == weldalio_function.PublicFundAllHorizontalScorll) //公募产品全部竖线横滑
       {
        is_float_horizontal_scrollbar = true;
        data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
       }
       else if (value == weldalio_function.futures_mutiples_main) //期现套利 期主
       {
        is_futures_mutiples_page = true;
       }
       else if (value == weldalio_function.futures_mutiples_plate) //期现套利 板块
       {
        is_futures_main = true;
       }
       else if (value == weldalio_function.customsorting)
       {
        //2023-02-16 板块指数-自定义排序功能点击 做排序操作
        is_block_custom_sorting = true; 
       }
       else if (value == weldalio_function.customsorting_marketsoverviewa)
       {
        //2023-02-16 市场总貌-A股-自定义排序
        is_market_custom_sorting = true;
       }
       else if(value == weldalio_function.uk_market)
       {
        //2023-03-16 英股
        is_uk_market = true;
       }
       else if(value == weldalio_function.option_second_page)
       {
        is_option_second = true;
       }
       else if (value == weldalio_function.mini_timeshares)
       {
        // Mini Trend小时线展示逻辑
        is_show_mini_trend = true;

        // Moving the mouse off the grid closes the mini trend popup and stops its timer.
        this.data_grid.MouseLeave += (sender, e) =>
        {
         if (this.mini_trend_pop != null)
         {
          mini_trend_pop.IsOpen = false;
          MiniTrendPopupTimer.Stop();
         }
        };
       }
       else if(value == weldalio_function.quamevik2option_stock)
       {
        is_quamevik_for_option = true;
       }
       else if(value == weldalio_function.fundcalloption)
       {
        is_calloption = true;
        // The System.Timers.Timer is created with a 2000 ms interval but not started here. Its
        // Elapsed event is raised on a thread-pool thread, not the UI thread.
        _requestOptionArgTimer = new Timer();
        _requestOptionArgTimer.Interval = 2000;//2秒发1次请求
        _requestOptionArgTimer.Elapsed += _requestOptionArgTimer_Elapsed;
       }
       else if(value == weldalio_function.fundputoption)
       {
        is_putoption = true;
        _requestOptionArgTimer = new Timer();
        _requestOptionArgTimer.Interval = 2000;//2秒发1次请求
        _requestOptionArgTimer.Elapsed += _requestOptionArgTimer_Elapsed;
       }
       else if(value == weldalio_function.optionexeprice)
       {
        is_optionexeprice = true;
        // The exercise-price grid keeps a fixed column order and sort, so the user can neither
        // sort nor reorder columns.
        this.data_grid.CanUserSortColumns = false;
        this.data_grid.CanUserReorderColumns = false;
       }

       // The value is stored after the flags are set, so the getter returns the last value
       // assigned.
       _weldalio_func = value;
      }
     }

     public int VisibleRowBegin
     {
      get
      {
       return this.visible_begin;
      }
      set
      {
       // Passes true to set_scrollbar_value. set_position passes false and then requests
       // securities itself.
       this.set_scrollbar_value(value, true);
      }
     }

     public event Action VisibleRowChangedDelegate;

     public int VisibleRowCount
     {
      get
      {
       // Goes through an Int16 cast, so only viewport sizes within the Int16 range come back
       // unchanged.
       return (Int16)manager.portview_size;
      }
     }

     public int TotalRowCount
     {
      // The setter acts only for the local-securities block. There the scrollbar maximum becomes
      // the larger of the local list count and the value, so 30 local items and a value of 25 give
      // 30. The getter returns total_count, which this setter does not change.
      set
      {
       if (_block == Blocks.local_securities)
       {
        int local_count = 0;
        if (_local_securities is not null)
        {
         local_count = _local_securities.Count;
        }

        this.set__scrollbar_maxvalue(Math.Max(local_count, value));
       }
      }
      get
      {
       return this.total_count;
      }
     }

     public void RegistorGotoSecuriyChartingHandler(EventHandler handler)
     {
      this.GotoSecuriyChartingHandlerList.Add(handler);
     }
     #endregion
     public event GridVScrollChanged VScrollChanged;

     public void set_position(int value)
     {
      set_scrollbar_value(value, false);
      request_securites();
     }
     /// <summary>
     /// 关闭调整datagrid列宽
     /// </summary>
     public void DisableResizeColumns()
     {
      data_grid.CanUserResizeColumns = false;
     }

     #region IDataGridConfig实现

     public void SetHorizontalScrollBarVisibility(bool showHorizontalScrollBar)
     {
      this.data_grid.HorizontalScrollBarVisibility = showHorizontalScrollBar ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
     }
     #endregion

     #region simple Action code impl


     private void data_grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
     {
      on_preview_mouse_down(sender, e);
     }
     private void data_grid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
     {
      // The request list is marked for recalculation on every move, even while tracking is paused.
      is_need_calc_request_list = true;
      if (ColumnDisplayIndexChangedStop)
       return;
      DataGridColumn length;
      // Looks up the column already recorded at the new position. If that column is the sort
      // column (field ID 0, display name "排序"), the move is undone instead of recorded.
      if (this._column_disply_index.TryGetValue(e.Column.DisplayIndex, out length))
      {
       Field field = (length.Header as DataGridColumnHeader).Tag as Field;
       if (field.FieldID == 0u && field.GetFieldDisplayName().Equals("排序"))
       {
        RevertColumns();
        return;
       }
      }      
      this._column_disply_index[e.Column.DisplayIndex] = e.Column;
     }
     // Runs only while the widget is visible, and only when no valid security has been chosen yet.
     // It fills the arguments from the selected row. The index is absolute: row 3 selected with
     // visible_begin at 100 gives 103.
     private void keyboard_elf_result_cast_Executed(object sender, ExecutedRoutedEventArgs e)
     {
      if (IsVisible is false)
       return;
      KeyboardElfResultCastArgs args = e.Parameter as KeyboardElfResultCastArgs;
      if (!Security.IsNullOrBad(args.new_security))
       return;
      int num = this.data_grid.SelectedIndex;
      List<Security> list = (this.securities as List<Security>);
      if (list != null && num < list.Count && num >= 0)
      {
       args.new_security = list[num];
       args.block = _block;
       args.index = num + visible_begin;
       args.order = this.sort_order_type;
       args.sort_id = this.sort_field;
       args.link_security = this._security;
       args.from_type = where_from_type.grid;
       args.source = this;
      }
     }
     private void scroll_thumb_DragDelta(object sender, DragDeltaEventArgs e)
     {
      // Frozen columns are turned off while the scroll thumb is dragged. SetFrozenColumnCount
      // keeps the count in frozencolumncount.
      this.data_grid.FrozenColumnCount = 0;
     }
     private void scroll_thumb_DragCompleted(object sender, DragCompletedEventArgs e)
     {
      // Queues on_mouse_up on the dispatcher at Send priority, so it runs after the drag-completed
      // event has finished.
      this.Dispatcher.BeginInvoke(new Action(on_mouse_up), System.Windows.Threading.DispatcherPriority.Send, new Object[0]);
     }
     // While a column is dragged, a white-bordered label the width of the column floats in a popup
     // under the drag indicator. The popup is moved up by the header height, and the label spans
     // the grid height minus 14. The label and popup are created once and reused on later drags.
     private void data_grid_ColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
     {
      try
      {
       e.DropLocationIndicator.Background = Brushes.White;
       this.DataGridIndicator = e.DragIndicator;
       this.DataGridIndicator.BorderThickness = ThickNessHelper.zero;
       DragedColumn = e.Column;
       if (DrageColumnLabel is null)
       {
        Label _label = new Label();
        _label.BorderThickness = new Thickness(1);
        _label.BorderBrush = Brushes.White;
        DrageColumnLabel = _label;
       }
       DrageColumnLabel.Width = DragedColumn.ActualWidth;
       DrageColumnLabel.Height = data_grid.ActualHeight - 14;
       if (_Dragedpopup == null)
       {
        _Dragedpopup = new Popup { Child = DrageColumnLabel };
        _Dragedpopup.AllowsTransparency = true;
        _Dragedpopup.Placement = PlacementMode.Bottom;
       }
       if (DataGridIndicator != null)
       {
        this._Dragedpopup.PlacementTarget = DataGridIndicator;
        this._Dragedpopup.VerticalOffset = -header_actual_height;
        this._Dragedpopup.HorizontalOffset = 0;
       }
       if (this._Dragedpopup != null)
       {
        _Dragedpopup.IsOpen = true;
       }
      }
      catch (Exception ex)
      {
      }

     }
     private void column_header_DragDelta(object sender, DragDeltaEventArgs e)
     {
      if (this._Dragedpopup != null)
      {
       // The popup follows the horizontal drag, and is open only while the grid's drag indicator
       // is visible.
       this._Dragedpopup.HorizontalOffset = e.HorizontalChange;
       this._Dragedpopup.IsOpen = this.DataGridIndicator.Visibility == Visibility.Visible ? true : false;
      }
     }
     private void column_header_DragCompleted(object sender, DragCompletedEventArgs e)
     {
      if (this._Dragedpopup != null)
      {
       this._Dragedpopup.IsOpen = false;
      }
     }
     private async void data_grid_SizeChanged(object sender, SizeChangedEventArgs e)
     {
      // Ignored until the widget is both loaded and visible.
      if (IsVisible is false || IsLoaded is false)
       return;

      if (MainAndFollow is not null)
      {
       e.Handled = true;
       // For main/follow grids the rows are laid out again at once. The main grid then scrolls
       // back to visible_begin through the awaited call, and the follow grid scrolls by value.
       if (!MainAndFollow.Item2)//第一个参数为主表，第二个参数为从表
       {
        updatelayout_rowsByBlockSameCol(null, null);
        await this.SetScrollToSpecifyIndex(this.visible_begin, -1, this.GetSortArgs);
       }
       else
       {
        UpdateLayoutRows();
        this.SetScrollIndexByValue(this.GetVisibleBegin);
       }
       return;
      }
      // Any other grid leaves the relayout to UpdateLayoutRowsTimer, which uses a 20 ms interval
      // when the parent window is maximized.
      if ((ParentWindow is not null) && (ParentWindow.WindowState == WindowState.Maximized))
      {
       UpdateLayoutRowsTimer.Interval = 20;
      }
      UpdateLayoutRowsTimer.Start();
     }

     private void widget_Loaded(object sender, RoutedEventArgs e)
     {
      #region loaded事件
      if (IsVisible is false || IsLoaded is false)
       return;

      if ((ParentWindow is not null) && (ParentWindow.WindowState == WindowState.Maximized))
      {
       UpdateLayoutRowsTimer.Interval = 20;
      }

      UpdateLayoutRowsTimer.Start();

      InitRadioEvent();

      // The template's scroll viewer and horizontal bar are looked up by part name only while
      // still null. This keeps ScrollChanged subscribed once across repeated Loaded events.
      if (scrollView == null)
      {
       scrollView = GetScrollViewer(data_grid, "DG_ScrollViewer");
       if (scrollView != null)
       {
        scrollView.ScrollChanged += scrollView_ValueChanged;
       }
      }
      if (hScrollBar == null)
      {
       hScrollBar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
      }
      #endregion
     }

     private void RevertColumnTimer_Tick(object sender, EventArgs e)
     {
      // Does nothing while a message box is shown. The timer keeps running, so the revert is tried
      // again on the next tick.
      if (isMessageBoxControlShow)
      {
       return;
      }

      // Puts every column back at the DisplayIndex recorded in _column_disply_index, turns reorder
      // tracking back on and shows the tip. An exception returns before Stop, so the next tick
      // tries again.
      try
      {
       foreach (KeyValuePair<int, DataGridColumn> item in _column_disply_index)
       {
        item.Value.DisplayIndex = item.Key;
       }
       ColumnDisplayIndexChangedStop = false;
       ShowColumnChangeTip();
      }
      catch (Exception) { return; }
      RevertColumnTimer.Stop();
     }
     #endregion
    }
    
}
