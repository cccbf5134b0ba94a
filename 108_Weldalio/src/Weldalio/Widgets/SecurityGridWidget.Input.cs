/*
 * Handles mouse-wheel, keyboard and horizontal-scroll input for the security grid. It also keeps
 * the sort header in step with the chosen sort field and clears the grid's cells between data
 * loads. Wheel and key handlers share the paging state visible_begin, total_count, step_count and
 * manager.portview_size. They first move the vertical scrollbar with set_scrollbar_value, or
 * request a window with SetScrollToSpecifyIndex, and then call request_securites to load the rows
 * for the new position. The self-stock page with MainAndFollow set takes its own paging paths,
 * which bypass the loop-to-other-end behaviour used by other pages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.Core.Common;
using Weldalio.Sdk.Warn;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Quotes;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using Weldalio.Resource.Cursors;
using System.Windows.Automation;
using System.ComponentModel.DataAnnotations;
using Weldalio.Core.Interfaces;
using Newtonsoft.Json;
using Button = System.Windows.Controls.Button;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using SelfStockManager = Weldalio.Sdk.SelfStockManager;
using SelfStockHelper = Weldalio.Sdk.SelfStockExtention.SelfStockHelper;
using static Weldalio.UI.Controls.ControlExtension;

namespace Weldalio.Widgets
{
  public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
  {
    /// <summary>
    /// Maps the wheel to a page step: a negative Delta pages down, and any other Delta, including
    /// zero, pages up. It is async void, so e.Handled is set before an await on paths that must
    /// stop routing, because routing ends once the method yields.
    /// </summary>
    public async void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
    {
      var key2 = e.Delta < 0 ? Key.PageDown : Key.PageUp;
      // The viewport size in rows, truncated to short. It is used as the page height in every
      // calculation below.
      var visible_row_count = (short)this.manager.portview_size;
      if (key2 == Key.PageUp)
      {
        // The top row is already shown. Paging further up either wraps to the end of the list or
        // does nothing.
        if (visible_begin <= 0)
        {

          bool loop_page = SystemConfig.Instance.BaseSet.LoopPage;
          // The self-stock page in MainAndFollow mode never wraps. It pages by explicit index
          // requests instead.
          if (this.MainAndFollow != null && weldalio_func == weldalio_function.SelfstockPage)
          {
            loop_page = false;
          }
          // Wrapping only makes sense when the list is longer than one screen. Otherwise the event
          // is swallowed with no request.
          if (loop_page && this.total_count > visible_row_count)
          {
            if (this.MainAndFollow != null && weldalio_func == weldalio_function.SelfstockPage)
            {
              e.Handled = true;
              // MainAndFollow.Item1 with Item2 false selects the request-by-index mode. Item1 and
              // Item2 both true selects the scrollbar mode.
              if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
              {
                if (visible_begin - step_count < visible_row_count)
                {
                  //这样的话就是不能再请求了
                  return;
                }
                else
                {
                  await SetScrollToSpecifyIndex(visible_begin - (int)step_count, visible_row_count, GetSortArgs);//这里是真正的请求
                  if (visible_begin - visible_row_count >= 0)
                  {
                    SetScrollIndexByValue(visible_begin - visible_row_count);//显示效果 

                  }
                  e.Handled = true;
                  return;
                }
              }
              else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
              {
                set_scrollbar_value(total_count - 1, true);
                SetScrollIndexByValue(total_count - 1 + visible_row_count);
                return;
              }
            }
            // Wraps to the end of the list by putting the scrollbar on the last index. The shared
            // tail then requests that window.
            set_scrollbar_value(total_count - 1, true);
          }
          else
          {
            e.Handled = true;
            return;
          }
        }
        else
        {
          // With the left Shift or Ctrl key held, the rows selected before the scroll are kept in
          // MultiSelectSecurities, so the selection survives paging.
          if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
            AddMultiSelecties();

          if (this.MainAndFollow != null && weldalio_func == weldalio_function.SelfstockPage)
          {

            e.Handled = true;
            if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
            {
              // Near the top, the request is clamped to start at visible_row_count instead of
              // going below it. Example: visible_begin 25, step_count 10, 20 rows gives 15 < 20,
              // so the request starts at 20. With visible_begin 30 it would start at 20 as well,
              // via the else branch (30 - 10).
              if (visible_begin - step_count < visible_row_count)
              {
                await SetScrollToSpecifyIndex((int)visible_row_count, visible_row_count, GetSortArgs);
                if (visible_begin - visible_row_count >= 0)
                {
                  // SetScrollIndexByValue is only called with a non-negative value, so the visual
                  // position never goes above the first row.
                  SetScrollIndexByValue(visible_begin - visible_row_count);//显示效果 

                }
                return;
              }
              else
              {
                await SetScrollToSpecifyIndex(visible_begin - (int)step_count, visible_row_count, GetSortArgs);
                if (visible_begin - visible_row_count >= 0)
                {

                  SetScrollIndexByValue(visible_begin - visible_row_count);//显示效果 

                }
                e.Handled = true;
                return;
              }
            }
            else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
            {
              // Scrollbar mode moves up by step_count, clamped at zero. The display index is kept
              // one page below the new start.
              set_scrollbar_value(System.Math.Max(0, visible_begin - step_count), true);
              SetScrollIndexByValue(System.Math.Max(0, visible_begin) + visible_row_count);
              return;
            }

          }
          // In the ordinary case the page moves up by step_count, but never past row 0.
          set_scrollbar_value(System.Math.Max(0, visible_begin - step_count), true);
        }
      }

      if (key2 == Key.PageDown)
      {
        // True once the last row is visible. Example: visible_begin 80, viewport 20, total 100
        // gives 100 > 99, so the bottom has been reached.
        if (visible_begin + this.manager.portview_size > total_count - 1)
        {
          // Futures small mini windows always wrap at the bottom, whatever the global loop-page
          // setting says.
          var c_loop_page = baseIsFuturesSmallWindowMiniSimple || SystemConfig.Instance.BaseSet.LoopPage;
          if (this.MainAndFollow != null && weldalio_func == weldalio_function.SelfstockPage)
          {
            c_loop_page = false;
          }
          if (c_loop_page && this.total_count > visible_row_count)
          {
            if (this.MainAndFollow != null && weldalio_func == weldalio_function.SelfstockPage)
            {

              e.Handled = true;
              if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
              {
                // In request-by-index mode at the bottom, nothing more is requested once the page
                // would run past total_count.
                if (visible_begin + visible_row_count > total_count)
                {
                  //不在请求了
                  return;
                }
                else
                {
                  await SetScrollToSpecifyIndex(visible_begin + (int)step_count + 1, visible_row_count, GetSortArgs);//这里是真正的请求
                  if (visible_begin - visible_row_count >= 0)
                  {

                    SetScrollIndexByValue(visible_begin - visible_row_count);//显示效果 

                  }
                  e.Handled = true;
                  return;
                }
              }
              else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
              {
                set_scrollbar_value(0, true);
                SetScrollIndexByValue(visible_row_count);
                return;
              }
            }
            //跳转到显示开始的地方
            set_scrollbar_value(0, true);
          }
          else
          {
            e.Handled = true;
            return;
          }
        }
        else
        {
          if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
            this.AddMultiSelecties();

          if (this.MainAndFollow != null && weldalio_func == weldalio_function.SelfstockPage)
          {

            if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
            {
              e.Handled = true;
              // Stops once the current page already reaches past the last row.
              if (visible_begin + visible_row_count > total_count)
              {
                return;
              }
              // Keeps the requested window inside the list. Example: total 100, 20 rows, step 10.
              // visible_begin 60 gives 60+10+1+20 = 91, so the request starts at 71. visible_begin
              // 75 gives 106 > 100, so the request is clamped to start at 80.
              if (visible_begin + this.step_count + 1 + visible_row_count > total_count)
              {
                await SetScrollToSpecifyIndex(total_count - visible_row_count, visible_row_count, GetSortArgs);
              }
              else
              {
                await SetScrollToSpecifyIndex(visible_begin + (int)step_count + 1, visible_row_count, GetSortArgs);//这里是真正的请求
              }
              if (visible_begin - visible_row_count >= 0)
              {
                SetScrollIndexByValue(visible_begin - visible_row_count);//显示效果 

              }
              e.Handled = true;
              return;
            }
            else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
            {
              // Scrollbar mode keeps two pages of lookahead. When visible_begin plus two pages
              // reaches total_count, scrolling stops.
              if (visible_begin + 2 * visible_row_count >= this.total_count)
              {
                e.Handled = true;
                return;
              }
              // When fewer than step_count rows remain beyond two pages, the move is shortened to
              // that remainder. Example: total 100, 20 rows, visible_begin 50, step 15. The
              // remainder is 100 - 90 = 10, so the scrollbar goes to 60 rather than 65.
              if (total_count - (visible_begin + 2 * visible_row_count) <= step_count)
              {
                var distance = total_count - visible_begin - 2 * visible_row_count;
                this.SetScrollIndexByValue(visible_begin + visible_row_count);
                set_scrollbar_value(visible_begin + distance, true);
              }
              else
              {

                set_scrollbar_value(visible_begin + step_count, true);
                this.SetScrollIndexByValue(visible_begin + visible_row_count);//显示效果   
              }
              e.Handled = true;
              return;
            }
          }

          // In the ordinary case the page moves down by step_count. The end is handled by the
          // bottom check above on the next wheel event.
          set_scrollbar_value(this.visible_begin + this.step_count, true);
        }
      }

      // Guards against a negative start left by the moves above. It resets to the top and puts the
      // display index one page in.
      if (this.visible_begin < 0)
      {
        set_scrollbar_value(0, true);
        this.SetScrollIndexByValue(visible_row_count);
      }

      e.Handled = true;
      // Common tail for the scrollbar-based paths: it loads the rows for the new visible_begin.
      // The request-by-index paths return earlier and do not reach it.
      request_securites();

    }


    /// <summary>
    /// Setting the sort field also updates the self-stock sort type and the text of the name or
    /// restore column header. QuoteFields.zero means no sort field is chosen.
    /// </summary>
    public Field sort_field
    {
      get => this._sort_field;
      set
      {
        this._sort_field = value;
        if (IsHasCheckNameBlock || is_support_sort_settting)
        {
          // Clearing the sort field switches the shared SelfStockManager to custom order, so the
          // list falls back to the user's own arrangement.
          if (value.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type != SelfStockSortType.SORT_BY_CUSTOM)
          {
            SelfStockManager.instance.sort_type = SelfStockSortType.SORT_BY_CUSTOM;
          }
          ResetRestoreHeadVisibility();
        }

        // Decides whether this grid shows the restore header at all. It applies to mini-app
        // favourite, self or strategy blocks, to market pages of the self-stock or option views,
        // and to futures small windows on favourite, self, strategy or recent blocks.
        bool is_self_block = IsMiniApp && this._block.Equals(Blocks.my_favourite) || IsMiniApp && this._block.IsSelfBlockOrStrategyBlock();
        var isMarketPage = CurrentGridBoardType.BoardType == GridBoardTypes.Futures || CurrentGridBoardType.BoardType == GridBoardTypes.Stock;
        bool is_self_option = isMarketPage && (weldalio_func == weldalio_function.SelfstockPage
                                                            || (isMarketPage && (weldalio_func == weldalio_function.option_exe_price
                                                                                || weldalio_func == weldalio_function.call_put_option)));
        bool is_collect_other_warn = IsFuturesSmallWindow && (_block.Equals(Blocks.my_favourite) || _block.IsSelfBlockOrStrategyBlock() || _block.Equals(Blocks.my_recent));
        if ((is_self_block || is_self_option || is_collect_other_warn) && this.name_restore_head_text != null)
        {
          // Market pages show a sequence-number label when unsorted and a restore label when
          // sorted. Other pages show a name label when unsorted and a cancel-sort label when
          // sorted.
          this.name_restore_head_text.Text =
             value.Equals(QuoteFields.zero)
             ? isMarketPage ? "序号" : "名称"
             : isMarketPage ? "恢复" : "取消排序";
          // A market page with no sorted column header always shows the sequence-number label,
          // overriding the choice above.
          if (this.sort_column_header == null && isMarketPage)
          {
            this.name_restore_head_text.Text = "序号";
          }
          if (value.Equals(QuoteFields.zero))
          {
            SelfStockManager.instance.sort_type = SelfStockSortType.SORT_BY_CUSTOM;
          }
        }
      }
    }

    /// <summary>
    /// Shows the restore header only while some sort is active. It is hidden when there is no sort
    /// field and the order is already custom. It does nothing unless both restore_head and
    /// restore_combo exist.
    /// </summary>
    private void ResetRestoreHeadVisibility()
    {
      if (IsHasCheckNameBlock || is_support_sort_settting)
      {
        if (this.restore_head != null && this.restore_combo != null)
        {
          if (this.sort_field.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.SORT_BY_CUSTOM)
          {
            this.restore_head.Visibility = Visibility.Collapsed;
            return;
          }

          this.restore_head.Visibility = Visibility.Visible;
        }
      }
    }


    /// <summary>
    /// Appends the current selection to MultiSelectSecurities without checking for duplicates.
    /// </summary>
    private void AddMultiSelecties()
    {
      foreach (Security item in this.get_selected_securities())
      {
        this.MultiSelectSecurities.Add(item);
      }
    }

    /// <summary>
    /// In the mini-app title, the wheel first moves the selected row by one within the loaded rows.
    /// Only when the selection is at an edge does it scroll the list by one row and reload.
    /// </summary>
    public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
    {
      var key2 = e.Delta < 0 ? Key.Down : Key.Up;
      if (key2 == Key.Up)
      {
        // With SelectedIndex 0 or -1 (no selection), the selection cannot move up, so control
        // falls through to scrolling by one row.
        if (this.data_grid.SelectedIndex != 0)
        {
          if (this.data_grid.SelectedIndex > 0)
          {
            this.data_grid.SelectedIndex--;
            e.Handled = true;
            return;
          }
        }
      }
      else if (key2 == Key.Down)
      {
        var visible_row_count = (short)this.manager.portview_size;
        if (this.data_grid.SelectedIndex < this.data_table.Rows.Count - 1)
        {
          this.data_grid.SelectedIndex++;
          e.Handled = true;
          return;
        }
        //翻页不再翻页
        if (visible_begin + visible_row_count > total_count - 1)
        {
          e.Handled = true;
          return;
        }
      }
      // Clears followcode before the list moves, so no previously followed security is carried to
      // the new window.
      this.followcode = Security.BadSecurity;
      if (key2 == Key.Up)
      {
        // Moves up one row, clamped at zero.
        set_scrollbar_value(System.Math.Max(0, visible_begin - 1), true);
      }
      else if (key2 == Key.Down)
      {
        set_scrollbar_value(this.visible_begin + 1, true);
      }

      e.Handled = true;
      this.request_securites();//do the query


      // Done after the request, so a negative start is only corrected for the next load.
      if (this.visible_begin < 0)
      {
        set_scrollbar_value(0, true);
      }
    }


    /// <summary>
    /// Any modifier key cancels the action. Insert adds the selection to favourites, and every
    /// other key takes the removal path, chosen by the kind of block being shown.
    /// </summary>
    public static void InsetOrDeleteKeyDown(Weldalio.Core.Block block, List<Security> selected_securities, KeyEventArgs e)
    {
      if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
        return;

      if (e.Key == Key.Insert)
      {
        SelfStockHelper.AddSecurity(selected_securities);
      }
      else if (block.IsSelfBlockOrStrategyBlock())
      {
        // For self or strategy blocks, the securities are removed from that block by id, and block
        // listeners are then notified.
        BlockStockManager.current.DelSecurityToBlock(block.id, selected_securities);
        BlockStockManager.current.NotifyUpdate();
      }
      else if (block == Blocks.LocalStrategy)
      {
        (LocalStrategyManager.Instanse as IStrategyBlockSecuritiesSetable).RemoveSecuritiesFromBlock((LocalStrategyManager.Instanse as IStrategyBlockSetable).CurrentBlockId, selected_securities);
      }
      else
      {
        // Any other block falls back to removing from the self-stock list.
        NewProtocol.SelfStock.RemoveRange(selected_securities);
      }
    }

    /// <summary>
    /// Opens the belongs window for the last selected security, passing whether it is exposed and
    /// an empty name. Nothing happens without a selection or when that security is bad.
    /// </summary>
    private async Task set_belongs_header(bool isexpose)
    {
      if (this.data_grid.SelectedItems.Count < 1)
      {
        return;
      }
      Security security = (this.get_selected_securities().LastOrDefault() as Security);
      if (security != null && !Security.IsNullOrBad(security))
      {
        await BelongsWindow.Current.setContent(new BelongsConfiguare
        {
          IsExposed = isexpose,
          securityName = "",
          security = security,
        });
      }
    }

    /// <summary>
    /// Event-handler form: it also requires a non-empty display name for the last selected row, and
    /// it does not set IsExposed.
    /// </summary>
    private async void set_belongs_header(object sender, RoutedEventArgs e)
    {
      if (this.data_grid.SelectedItems.Count < 1)
      {
        return;
      }
      Security security = (this.get_selected_securities().LastOrDefault() as Security);
      if (security != null && !Security.IsNullOrBad(security))
      {
        string name = this.get_selected_name(this.get_selected_rows().LastOrDefault());

        if (!string.IsNullOrEmpty(name))
        {
          await BelongsWindow.Current.setContent(new BelongsConfiguare
          {
            securityName = name,
            security = security,
          });
        }
      }
    }

    /// <summary>
    /// When an arrow or page key is released after a held key-down, one deferred load is made. The
    /// flag is cleared first, so a later key-up does not repeat the request.
    /// </summary>
    public void on_security_grid_key_up(object sender, KeyEventArgs e)
    {

      if (e.Key.IsOneOf(Key.Up, Key.Down))
      {
        if (is_need_request_after_repeat_keydown)
        {
          is_need_request_after_repeat_keydown = false;
          this.request_securites();
        }
      }
      else if (e.Key.IsOneOf(Key.PageUp, Key.PageDown))
      {
        if (is_need_request_after_repeat_keydown)
        {
          is_need_request_after_repeat_keydown = false;
          this.request_securites();
        }
      }
    }
    //水平滚动条  滚到左侧
    private void scroll_data_grid_to_left()
    {
      //列头横滚动
      double value = GetScrollbar(this.data_grid, "PART_HorizontalScrollBar").Value;
      // Offset 0 means the grid is already scrolled fully left.
      if (value == 0)
      {
        return;
      }
      int checked_count = 0;
      double column_left = 0.0;
      // Finds the first unfrozen column that spans the current horizontal offset by adding up the
      // widths of the visible columns. checked_count counts the columns checked, so FrozenColumnCount + checked_count
      // - 1 is that column.
      for (int i = this.data_grid.FrozenColumnCount; i < this._column_disply_index.Count; i++)
      {
        DataGridColumn dataGridColumn = this._column_disply_index[i];
        checked_count++;
        if (dataGridColumn == null || dataGridColumn.Visibility != Visibility.Collapsed)
        {
          // Example: with two frozen columns, unfrozen widths of 100, 80 and 120, and offset 150,
          // the second unfrozen column covers 100 to 180. The loop stops there with checked_count
          // 2, which gives target index 2 + 2 - 1 = 3. If no column covers the offset, the last
          // scanned column is used.
          if (column_left <= value && value <= column_left + dataGridColumn.ActualWidth)
          {
            break;
          }
          column_left += dataGridColumn.ActualWidth;
        }
      }
      try
      {
        this.data_grid.ScrollIntoView(this.data_grid.SelectedItem, this._column_disply_index[this.data_grid.FrozenColumnCount + checked_count - 1]);
      }
      catch (Exception e)
      {
        // Scrolling can throw for the computed column. The failure is reported to the APM
        // statistics center instead of escaping the handler.
        StatisticApmCenter.Instance.GenerateWidgetApmInfo(
          new Sdk.Apm.WidgetStatisticInfo
          {
            WidgetName = nameof(SecurityGridWidget),
            Business = nameof(scroll_data_grid_to_left),
          },
          e
          );
      }
    }

    //  水平滚动条  滚到右侧
    private void scroll_data_grid_to_right()
    {
      //获取列头横滚动条
      ScrollBar scrollBar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
      // The scrollbar is already at its maximum, so there is nothing to the right.
      if (scrollBar.Value == scrollBar.Maximum)
      {
        return;
      }
      double columns_width = 0;
      int count = 0;
      columns_width = 0;
      int scanned_count = 0;
      //  冻结列宽度总和
      for (int j = 0; j < this.data_grid.FrozenColumnCount; j++)
      {
        DataGridColumn dataGridColumnNew = this._column_disply_index[j];
        if (dataGridColumnNew == null || dataGridColumnNew.Visibility != Visibility.Collapsed)
        {
          // The sum starts with the frozen columns, because they take up the left part of the
          // viewport.
          columns_width += dataGridColumnNew.ActualWidth;
        }
      }
      //  冻结列大于当前列表宽度
      if (columns_width >= this.data_grid.ActualWidth)
      {
        // The frozen columns fill the whole grid, so no unfrozen column can be revealed.
        return;
      }
      //  获取列表右侧剩余宽度
      double right_edge = this.data_grid.ActualWidth + scrollBar.Value;
      for (int k = this.data_grid.FrozenColumnCount + count; k <  _column_disply_index.Count; k++)
      {
        DataGridColumn dataGridColumn = this._column_disply_index[k];
        if (dataGridColumn != null && dataGridColumn.Visibility == Visibility.Collapsed)
        {
          scanned_count++;
        }
        else
        {
          columns_width += dataGridColumn.ActualWidth;
          // Stops at the first column whose right end passes the viewport edge. Rounding and the
          // 1-pixel allowance stop a column that ends exactly at the edge from counting as cut
          // off. Example: width 400, offset 0, frozen 100, columns of 150 each: 250 and 400 pass,
          // and 550 stops the loop with scanned_count 2.
          if (System.Math.Round(columns_width, 0) - 1 > System.Math.Round(right_edge, 0))
          {
            break;
          }
          scanned_count++;
        }
      }
      // Collapsed columns were counted in scanned_count, so this index points at the cut-off
      // column. count stays 0 here.
      int target_index = this.data_grid.FrozenColumnCount + scanned_count + count;
      if (target_index <= this._column_disply_index.Count - 1)
      {
        try
        {
          this.data_grid.ScrollIntoView(this.data_grid.SelectedItem, this._column_disply_index[target_index]);
        }
        catch
        {
        }
      }
      else
      {
        // No column crosses the edge, so the last column in display order is used. Errors here are
        // ignored.
        try
        {
          this.data_grid.ScrollIntoView(this.data_grid.SelectedItem, this._column_disply_index[this._column_disply_index.Count - 1]);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Blanks every loaded row while keeping the rows. It detaches bell animations, replaces each
    /// non-empty cell with an empty unchanged cell on a transparent background, and clears row
    /// background highlights.
    /// </summary>
    private void empty_security_grid()
    {
      if (this.data_grid.Columns.Count == 0)
        return;

      for (int i = 0; i < this.data_grid.Items.Count; i++)
      {
        // The bell column is skipped in the call-option, put-option and exercise-price views.
        if (this.is_calloption == false && this.is_putoption == false && this.is_optionexeprice == false)
        {
          DataGridCell cell = GetCell(this.data_grid, i, this.Bell_ColumIndex);
          if (cell != null)
          {
            // Giving the bell a bad security stops it from showing a warning for a row that no
            // longer holds data.
            AnimatableBell animatableBell = VirtualTreeHelpers.GetFirstVisualChild<AnimatableBell>(cell);

            if (animatableBell != null)
            {
              animatableBell.Security = Security.BadSecurity;
            }
          }
        }

        // data_table.Rows is indexed with the grid item index, so the grid's items and the table's
        // rows must line up one to one.
        DataRow row = this.data_table.Rows[i] as DataRow;
        for (int j = 0; j < this.data_table.Columns.Count; j++)
        {
          CellData cell = row[j] as CellData;
          if (cell != null && !string.IsNullOrEmpty(cell.ToString()))
          {
            CellData real_data = new CellData(string.Empty, BrushKeys.DataUnchanged);
            real_data.background_key = new List<string>() { BrushKeys.Transparent };
            row[j] = real_data;
          }
        }
        if (_backgroundDic != null && _backgroundDic.Count > 0)
        {
          // Only realized row containers can be reset. Virtualized rows get no container and are
          // skipped.
          DataGridRow containerFromIndex = this.data_grid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
          if (containerFromIndex != null)
          {
            containerFromIndex.SetBackgroundKey(BrushKeys.Transparent);
          }
        }
      }
    }

    /// <summary>
    /// Returns null when the row is not realized. If the cell is not generated yet because of
    /// column virtualization, the column is scrolled into view and the lookup is tried once more.
    /// </summary>
    private static DataGridCell GetCell(DataGrid datagrid, int rowIndex, int columnIndex)
    {
      DataGridRow row = datagrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
      if (row != null)
      {
        DataGridCellsPresenter presenter = VirtualTreeHelpers.GetVisualChild<DataGridCellsPresenter>(row);
        DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
        if (cell == null)
        {
          datagrid.ScrollIntoView(row, datagrid.Columns[columnIndex]);
          cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
        }
        return cell;
      }
      return null;
    }


    /// <summary>
    /// Finds the position of the row-number field: the first field whose display name is the sort
    /// label and whose FieldID is 0. It returns -1 when there is none or when no fields are set.
    /// </summary>
    private int GetSortIndex()
    {
      if (this._fields_array == null)
        return -1;

      int index = -1;
      int i = 0;
      foreach (var item in this._fields_array)
      {
        if (FieldEx.GetFieldDisplayName(item) == "排序" && item.FieldID == 0)
        {
          index = i;
          break;
        }

        i++;
      }

      return index;
    }

    /// <summary>
    /// Like empty_security_grid, but it keeps the row-number column filled with absolute 1-based
    /// positions. Example: visible_begin 40 puts "41" in the first row. It does not reset bells or
    /// row backgrounds.
    /// </summary>
    private void empty_security_grid_with_index()
    {
      int index = this.GetSortIndex();
      if (index >= 0)
      {
        for (int i = 0; i < this.data_grid.Items.Count; i++)
        {
          DataRow row = this.data_table.Rows[i] as DataRow;
          for (int j = 0; j < this.data_table.Columns.Count; j++)
          {
            if (j == index)
            {
              row[j] = new CellData(((this.visible_begin + i) + 1).ToString(), BrushKeys.DataUnchanged);
            }
            else
            {
              var cell = row[j] as CellData;
              if (cell != null && !string.IsNullOrEmpty(cell.ToString()))
              {
                CellData real_data = new CellData(string.Empty, BrushKeys.DataUnchanged);
                real_data.background_key = new List<string>() { BrushKeys.Transparent };
                row[j] = real_data;
               
              }
            }
          }
        }
        return;
      }
      // Without a row-number column it falls back to a full clear.
      this.empty_security_grid();
    }

    /// <summary>
    /// 是否是行情资讯类型的请求
    /// </summary>
    public bool is_market_request
    {
      get
      {
        // False on the futures multiples page even for a market block.
        return !is_futures_mutiples_page && _block.isMarketBlock();
      }
    }

    /// <summary>
    /// Filters the favourites list by market: futures only, non-futures only, or, for any other
    /// show type, the full list unchanged.
    /// </summary>
    private async Task<List<Security>> GetSelfSecurities(SelfStockShowType type)
    {
      var list = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
      if (type == SelfStockShowType.Futures)
      {
        return list.Where(f => f.Market.IsFuturesSelf()).ToList();
      }
      else if (type == SelfStockShowType.UnFutures)
      {
        return list.Where(f => !f.Market.IsFuturesSelf()).ToList();
      }
      else
      {
        return list;
      }
    }
  }
}
