/*
 * Picks a column layout, sort defaults and frozen-column settings for a quote grid from the block
 * or board type it shows, and runs the grid's data feed. set_list_head and SetFavoriteBoardType
 * choose m_board_type and then build the columns at once through CreateCloumns. For board types 37
 * to 41, when list_head_scheme_manager.instance.isStartClound is true, they defer that work to a
 * DispatcherTimer and a handler registered with the manager, both of which call CreateColumns.
 * CreateCloumns and SetBoardType turn the manager's definitions for m_board_type into the fields
 * list. StartDataFeed and StopDataFeed pair favourite-change subscriptions with request_securites
 * and cache.StopData, while self_stock_changed and Do_ResultTriggered refresh per-row name labels
 * cached in SecurityNameLabelsDic by row index. Handlers on singleton data sources are added once
 * per widget, guarded by boolean flags.
 */
using Battlefield.Engine;
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Battlefield.Standard.Widgets
{
	public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
	{
        #region data

		/// <summary>
		/// Each flag is set to true when its anonymous handler is first added and is never reset
		/// here, so each widget has at most one such subscription per source.
		/// </summary>
		private bool chinaHongkongCompareHooked;
		private bool selfStockChangedHooked;
		private bool goodFutureCompareHooked;
		private bool marketFutureCompareHooked;
		private bool financeFutureCompareHooked;

		/// <summary>
		/// Set a list head type and table fields by a block id <para>
		/// Note: Some blocks may lose frozon attribute in this method,please make sure frozon attribute set after call this method </para>
		/// </summary>
		public void set_list_head(Block id)
		{

			// Branch order decides the result: a check-name block wins over every later else-if in
			// this chain. The separate chain starting at the UsaZGG test and the is_special_grid
			// checks can still overwrite m_board_type afterwards.
			if (IsHasCheckNameBlock)
			{
		        // A mini app gets one frozen column, hidden scrolling, no row or column resizing
		        // and no grid lines, and its board type is fixed.
		        if (IsMiniApp)
				{
		            data_grid.FrozenColumnCount = 1;
		           	data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
		            data_grid.CanUserResizeRows = false;
		            data_grid.CanUserResizeColumns = false;
		            scroll_bar.Visibility = Visibility.Hidden;
		            frozencolumncount = 1;
		            data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
		            m_board_type = board_type.小程序窗口;
		        } 
		        // Both inner branches assign favorite_type. The only difference is that
		        // isNeed_get_board_type is raised when the board was still default and the cloud
		        // start flag is set.
		        if(!IsMiniApp)
		        {
					if (m_board_type == board_type.默认 && list_head_scheme_manager.instance.isStartClound)
					{
						m_board_type = list_head_scheme_manager.instance.favorite_type;
						isNeed_get_board_type = true;
					}
					else
					{
						m_board_type = list_head_scheme_manager.instance.favorite_type;
					}
		        }
				// Setting QuoteFields.zero for both the sort field and the default field leaves
				// the check-name list with no sort column.
				sort_field = QuoteFields.zero;
				defaultFiled = QuoteFields.zero;
			}
			else if (id.isBlockStockId)
			{
				m_board_type = list_head_scheme_manager.instance.favorite_type;
				sort_field = QuoteFields.zero;
				defaultFiled = QuoteFields.zero;
			}
			else if (id == Blocks.local_securities)
			{
				m_board_type = board_type.单纯股票代码;
				if (is_auto_set_head_list)
				{
					m_board_type = Weldalio.Sdk.board_type.沪深市场;
					sort_field = QuoteFields.full_code;
					sort_order_type = SortOrder.Descending;
				}
				else if (is_strategy_mode)
				{
					m_board_type = Weldalio.Sdk.board_type.量化交易动态参数;
				}
				else if (is_futures_stock_link)
				{
					sort_order_type = SortOrder.Descending;
					sort_field = QuoteFields.full_code;
					m_board_type = board_type.股期联动;
				}
				else if (is_MainContractorKind)
				{
					sort_field = QuoteFields.zero;
					m_board_type = board_type.期货行情_带持仓等;
				}
				else if (is_quamevik_for_option)
				{
					sort_order_type = SortOrder.Descending;
					sort_field = QuoteFields.full_code;
					m_board_type = Weldalio.Sdk.board_type.标的关联期货合约行情表;
				}
				else if (is_calloption)
				{
					sort_order_type = SortOrder.Descending;
					sort_field = QuoteFields.option_exercise_price;
					m_board_type = Weldalio.Sdk.board_type.认购合约全量实时数据表;
                    data_grid.FrozenColumnCount = 0;
                    frozencolumncount = 0;
                    data_grid.CanUserSortColumns = false;
                    data_grid.CanUserResizeColumns = false;
                    data_grid.CanUserReorderColumns = false;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
				else if (is_putoption)
				{
					sort_order_type = SortOrder.Descending;
					sort_field = QuoteFields.option_exercise_price;
					m_board_type = Weldalio.Sdk.board_type.认沽合约全量实时数据表;
                    data_grid.FrozenColumnCount = 0;
                    frozencolumncount = 0;
                    data_grid.CanUserSortColumns = false;
                    data_grid.CanUserResizeColumns = false;
                    data_grid.CanUserReorderColumns = false;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    // The put-option grid also replaces its cell style with a copy that sets
                    // Focusable to false, so its cells cannot take keyboard focus.
                    var style = Theme.MakeCellStyleCopy();
                    style.Setters.Add(new Setter(FocusableProperty, false));
                    data_grid.CellStyle = style;
				}
				else if (is_optionexeprice)
				{
					sort_order_type = SortOrder.Descending;
					m_board_type = Weldalio.Sdk.board_type.期权行权价列表;
                    data_grid.FrozenColumnCount = 0;
                    frozencolumncount = 0;
                    data_grid.CanUserSortColumns = false;
                    data_grid.CanUserResizeColumns = false;
                    data_grid.CanUserReorderColumns = false;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
					// With IsHitTestVisible false, the exercise-price list ignores all mouse
					// input, including clicks and scrolling inside the grid.
					data_grid.IsHitTestVisible = false;
				}
			}
			else if (id == Blocks.shang_futures || id == Blocks.da_shang_futures || id == Blocks.zheng_shang_futures)
			{
				m_board_type = board_type.期货行情_带持仓等;
				sort_order_type = SortOrder.Descending;
				sort_field = QuoteFields.full_code;
			}
			else if (id.TotalilyEquals(Blocks.basic_foregin_exchange))
			{
				m_board_type = Weldalio.Sdk.board_type.沪深市场;
				sort_field = QuoteFields.full_code;
				sort_order_type = SortOrder.Descending;
			}
			else if (id == Blocks.sh_sz_index || id == Blocks.sz_index || id == Blocks.shxl_index || id == Blocks.szxl_index || id == Blocks.zzxl_index)
			{
				m_board_type = board_type.指数扩展;
			}
			else if (id == Blocks.important_index)
			{
				m_board_type = board_type.基础指数;
				// For example, a special grid on important_index sorts ascending by
				// rise_percentage, while a normal grid sorts descending by full_code. The
				// is_special_grid block further down then overrides the board type to 洞察盘面版.
				sort_field = (is_special_grid ? QuoteFields.rise_percentage : QuoteFields.full_code);
				sort_order_type = (is_special_grid ? SortOrder.Ascending : SortOrder.Descending);
			}
			else if (id == Blocks.hk_all || id == Blocks.hk_through || id == Blocks.hk_sz || id == Blocks.qs_hk_through || id == Blocks.qs_hk_sz)
			{
				m_board_type = board_type.港股市场;
			}
			else if (id == Blocks.all_usa || id == Blocks.famous_usa_stock)
			{
				m_board_type = board_type.美股行情;
			}
			else if (id == Blocks.china_hongkong_compare)
			{
				m_board_type = board_type.A股令可转债比较;
				// The anonymous handler is subscribed once per widget and is never removed.
				if (!chinaHongkongCompareHooked)
				{
					chinaHongkongCompareHooked = true;
					// Every data change on this source runs request_securites again for this
					// widget.
					china_hongkong_compare_data.instance.receive_data_changed += delegate
					{
						request_securites();
					};
				}
			}
			else if (id == Blocks.my_recent)
			{
				m_board_type = board_type.最近浏览;
				sort_field = QuoteFields.zero;
			}
			else if (id == Blocks.jalsavan_hs_bk || id == Blocks.hy_index_bk || id == Blocks.dy_index_bk || id == Blocks.gn_index_bk || id == Blocks.dp_fx_bk)
			{
				m_board_type = board_type.板块行情订阅;
			}
			else if (id == Blocks.shang_night || id == Blocks.da_shang_night || id == Blocks.zheng_shang_night)
			{
				sort_order_type = SortOrder.Descending;
				sort_field = QuoteFields.full_code;
				m_board_type = board_type.期货行情_带持仓等;
			}
			else if (!(id == Blocks.industry_type))
			{
				// Index and government futures, and the Golbal* blocks, are handled in this nested
				// test. Blocks that match none of them keep the board type they had before.
				if (id == Blocks.index_futures || id == Blocks.country_futures)
				{
					m_board_type = board_type.中金所期货行情;
					sort_field = QuoteFields.full_code;
					sort_order_type = SortOrder.Descending;
				}
				else if (id == Blocks.GolbalAsia || id == Blocks.GolbalBigChina || id == Blocks.GolbalEurope || id.TotalilyEquals(Blocks.GolbalExrate) || id == Blocks.GolbalShangping || id == Blocks.GolbalUsa)
				{
					m_board_type = board_type.全球行情;
					sort_field = QuoteFields.full_code;
					sort_order_type = SortOrder.Descending;
					data_grid.FrozenColumnCount = 3;
					frozencolumncount = 3;
					data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				}
			}
			// This chain runs whatever the first one chose. For example, famous_usa_stock is first
			// given 美股行情 and is then overwritten here with 美股行情扩展 and three frozen columns.
			if (id == Blocks.UsaZGG || id == Blocks.famous_usa_stock || id == Blocks.UsaETF)
			{
				if (id == Blocks.UsaETF)
				{
					m_board_type = board_type.美股ETF行情扩展;
				}
				else
				{
					m_board_type = board_type.美股行情扩展;
				}
				data_grid.FrozenColumnCount = 3;
				frozencolumncount = 3;
			}
			else if (id == Blocks.shanghai_gold_exchange)
			{
				m_board_type = board_type.贵金属行情;
				sort_field = QuoteFields.full_code;
				sort_order_type = SortOrder.Descending;
			}
            else if (id == Blocks.MarketView_ZTGG)
            {
                m_board_type = Weldalio.Sdk.board_type.美股中概股;
                data_grid.FrozenColumnCount = 3;
			    frozencolumncount = 3;
            }
            else if (id == Blocks.MarketView_ZBGG)
            {
                m_board_type = Weldalio.Sdk.board_type.美股中韩等其他国家;
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
            }
			else if (id == Blocks.huigou_bonds)
			{
				m_board_type = board_type.沪深债券;
				sort_field = QuoteFields.full_code;
				sort_order_type = SortOrder.Descending;
			}
			else if (id == Blocks.hushen_bonds || id == Blocks.shangzheng_bonds || id == Blocks.shenzhen_bonds || id == Blocks.guo_bonds || id == Blocks.tie_bonds || id == Blocks.difang_bonds || id == Blocks.qiye_bonds || id == Blocks.kezhuan_bonds)
			{
				m_board_type = board_type.交易所类阳光债;
				sort_field = QuoteFields.full_code;
				sort_order_type = SortOrder.Descending;
			}
			else if (id == Blocks.xiaogongmu_bonds)
			{
				m_board_type = board_type.基础行情_打分法;
				sort_field = QuoteFields.full_code;
				sort_order_type = SortOrder.Descending;
			}
			else if (id == Blocks.today_focus_block || id == Blocks.recent_focus_block || id == Blocks.jgc)
			{
				m_board_type = ((id == Blocks.jgc) ? board_type.异动股排行 : board_type.聚焦大板块);
				sort_field = QuoteFields.rise_percentage;
				sort_order_type = SortOrder.Ascending;
				data_grid.FrozenColumnCount = 1;
				data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				frozencolumncount = 1;
				scroll_bar.Visibility = Visibility.Hidden;
			}
			else if (id == Blocks.sh_sz_close_fund || id == Blocks.sh_close_fund || id == Blocks.sz_close_fund || id == Blocks.lofs_fund || id == Blocks.t_zero_fund || id == Blocks.etf_fund || id == Blocks.classification_fund)
			{
				m_board_type = board_type.场内基金;
				sort_field = QuoteFields.rise_percentage;
				sort_order_type = SortOrder.Ascending;
			}
			else if (id == Blocks.market_type)
			{
				if (is_uk_market)
				{
					m_board_type = board_type.英国交易所行情;
				}
			}
			else if (id == Blocks.famous_uk_stock || id == Blocks.england_GDR || id == Blocks.cn_GDR)
			{
				m_board_type = board_type.英国交易所行情;
			}
			else if (id == Blocks.ai_similiarty_type)
			{
				m_board_type = board_type.Ai相似度排序表;
				sort_order_type = SortOrder.Ascending;
				sort_field = QuoteFields.AI_Similiarty;
			}
			else if (id == Blocks.ai_similarty_belong_block_type)
			{
				m_board_type = board_type.Ai相似度排序所属行业概念表;
			}
			// The range test relies on Block's ordering operators: any id from sh_sz_a to sz_t
			// inclusive, and cyb, become 沪深指数 on a special grid.
			if (is_special_grid)
			{
				if (Blocks.sh_sz_a <= id && id <= Blocks.sz_t || id == Blocks.cyb)
				{
					m_board_type = board_type.沪深指数;
				}
				if (id == Blocks.important_index)
				{
					m_board_type = board_type.洞察盘面版;
				}
				if (id == Blocks.industry_type)
				{
					m_board_type = board_type.行业概念;
				}
			}
			// Deferred path: a 100 ms timer at Send priority is created only once and then reused.
			// If SetFavoriteBoardType created the timer first, it keeps that method's 400 ms
			// interval.
			if ((int)this.m_board_type >= 37 && (int)this.m_board_type <= 41 && list_head_scheme_manager.instance.isStartClound)
			{
				if (ColumnsCreateTimer==null)
				{
					ColumnsCreateTimer = new DispatcherTimer(DispatcherPriority.Send)
					{
						Interval = new TimeSpan(0, 0, 0, 0, 100)
					};
					// Tick is hooked only when the timer is created, so restarting the timer does
					// not add duplicate handlers.
					ColumnsCreateTimer.Tick += CreateColumns;
				}
				// CreateColumns is also handed to the scheme manager, so the columns can be built
				// either by a manager callback or by a timer tick.
				list_head_scheme_manager.instance.RegistorHanler(CreateColumns);
			    ColumnsCreateTimer.Start();
			}
			else
			{
				CreateCloumns();
			}
		}

		public void SetFavoriteBoardType(board_type type)
		{
			// Both sort fields are cleared before the columns are built, so a favourites board
			// starts with no sort column.
			m_board_type = type;
			sort_field = QuoteFields.zero;
			defaultFiled = QuoteFields.zero;
			// A null Dragbehavor is used as the condition to hook favourite-change refresh and
			// GridChanged. The handlers are added only once per widget, and are never removed.
			if (Dragbehavor == null && !selfStockChangedHooked)
			{
				selfStockChangedHooked = true;
				SelfStock.SelfStockChanged += delegate
				{
					if (base.IsVisible && _block.Equals(Blocks.my_favourite))
					{
						request_securites();
					}
				};
				// bgx is attached under the same one-time guard as the SelfStockChanged handler.
				list_head_scheme_manager.instance.GridChanged += bgx;
			}
			// The same deferral rule applies as in set_list_head: board types 37 to 41 with the
			// cloud start flag set wait for CreateColumns, and all others build at once.
			if ((int)m_board_type >= 37 && (int)m_board_type <= 41 && list_head_scheme_manager.instance.isStartClound)
			{
				if (ColumnsCreateTimer == null)
				{
					ColumnsCreateTimer = new DispatcherTimer(DispatcherPriority.Send)
					{
						Interval = new TimeSpan(0, 0, 0, 0, 400)
					};
					ColumnsCreateTimer.Tick += CreateColumns;
				}

                list_head_scheme_manager.instance.RegistorHanler(CreateColumns);
			    ColumnsCreateTimer.Start();
			}
			else
			{
				CreateCloumns();
			}
		}
		/// <summary>
		/// The first call that finds the grid with no columns builds the fields, stops the timer,
		/// marks the request list for recalculation and requests data. Calls made once columns
		/// exist return at once.
		/// </summary>
		private void CreateColumns(object o, EventArgs e)
		{
			if (data_grid.Columns.Count > 0)
			{
				return;
			}
			CreateCloumns();
			this.ColumnsCreateTimer?.Stop();
			is_need_calc_request_list = true;
			request_securites();
		}

		private void CreateCloumns()
		{
			// When the manager has no definitions for this board type, head_list and fields keep
			// their previous values.
			var relatedQuotationDefinitionList = list_head_scheme_manager.instance.get_items_defs(m_board_type);
			if (relatedQuotationDefinitionList == null)
			{
				return;
			}
			head_list = relatedQuotationDefinitionList.ToArray();

            
            List<Field> fieldsList = new List<Field>();
            

            // A definition with empty itext becomes a string QuoteField keyed by its id cast to
            // uint. Otherwise the code reuses an IwencaiField stored in related_obj, or parses one
            // from the name and itext.
            foreach (var f in head_list)
            {
                if (string.IsNullOrEmpty(f.itext))
                {
                    fieldsList.Add(new QuoteField((uint)f.id, f.name,
                        FieldDataType.String));
                }
                else
                {
                    if (f.related_obj != null && f.related_obj is IwencaiField)
                    {
                        fieldsList.Add((f.related_obj as IwencaiField));
                    }
                    else
                    {
                        fieldsList.Add(IwencaiField.from_ui_text(f.name, f.itext));
                    }

                }
            }

            // fields is assigned once, with the complete list, after the loop.
            fields = fieldsList;

		}

		public override void StartDataFeed()
		{
			// The cache feed is stopped before either branch starts a new one.
			cache.StopData();
			// industry_type does not request a securities list; the stored _security is assigned
			// back to the security property instead.
			if (_block == Blocks.industry_type)
			{
				security = _security;
			}
			else
			{
				// Favourites subscribe to two change sources, and StopDataFeed removes both. Start
				// and Stop must alternate, because each Start adds the handlers again with no
				// guard.
				if (_block.Equals(Blocks.my_favourite))
				{
					SelfStockManager.instance.self_stock_changed += self_stock_changed;
					ini_file.self_stock_changed += self_stock_changed;
				}
				request_securites();
			}
		}

		/// <summary>
		/// Only rows whose code appears in the event's codes are touched, and only the
		/// security_name column is updated. The row index num assumes data_table rows are in the
		/// same order as _securities.
		/// </summary>
		public void self_stock_changed(object sender, EventArgs e)
		{
			SelfStockChangedArgs selfStockChangedArgs = e as SelfStockChangedArgs;
			List<Field> list = new List<Field>
			{
				QuoteFields.security_name
			};
			int num = 0;
			if (_securities == null)
			{
				return;
			}
			foreach (Security security in _securities)
			{
				// For example, with five securities and three table rows, indexes 3 and 4 are
				// skipped even if their codes changed.
				if (num >= data_table.Rows.Count || !selfStockChangedArgs.codes.Contains(security.ToString()))
				{
					num++;
					continue;
				}
				DataRow dataRow = data_table.Rows[num];
				dataRow.BeginEdit();
				// A label is looked up in SecurityNameLabelsDic first. On a miss, it is found as
				// the first SecurityNameLabel inside the cell in column Bell_ColumIndex and then
				// cached under the row index.
				if (SecurityNameLabelsDic.Keys.Contains(num))
				{
					SecurityNameLabelsDic[num].security = security;
				}
				else
				{
					DataGridCell cell = Warn.GetCell(data_grid, num, Bell_ColumIndex);
					if (cell != null)
					{
						SecurityNameLabel first_visual_child = Helpers.get_first_visual_child<SecurityNameLabel>(cell);
						if (first_visual_child != null)
						{
							first_visual_child.security = security;
							SecurityNameLabelsDic[num] = first_visual_child;
						}
					}
				}
				// If resetting the cached name data fails, the error is logged and the row is
				// still refreshed.
				try
				{
					cache.reset_check_name_data(security);
				}
				catch (Exception ex)
				{
					Logger.Error(string.Format("error:{0}", ex.Message), true);
				}
				UpdateTableRow(security, dataRow, data_table.fields, list, false);
				num++;
				dataRow.EndEdit();
			}
		}

		public override void StopDataFeed()
		{
			// Clearing _timer happens before the cache and the push feed are stopped.
			_timer = null;
			cache.StopData();
			PushStop();
			if (_block.Equals(Blocks.my_favourite))
			{
				SelfStockManager.instance.self_stock_changed -= self_stock_changed;
				ini_file.self_stock_changed -= self_stock_changed;
			}
		}

		/// <summary>
		/// Nothing happens unless securities is a List&lt;Security&gt;. The row is the first index
		/// that IndexOf finds for e.security.
		/// </summary>
		public void Do_ResultTriggered(object sender, AlertEventArgs e)
		{
			List<Security> list = securities as List<Security>;
			if (list == null)
			{
				return;
			}
			int num = list.IndexOf(e.security);
			try
			{
				if (num >= 0)
				{
					if (SecurityNameLabelsDic.Keys.Contains(num))
					{
						SecurityNameLabelsDic[num].security = e.security;
					}
					else
					{
						DataGridCell cell = Warn.GetCell(data_grid, num, Bell_ColumIndex);
						if (cell != null)
						{
							SecurityNameLabel first_visual_child = Helpers.get_first_visual_child<SecurityNameLabel>(cell);
							if (first_visual_child != null)
							{
								first_visual_child.security = e.security;
								SecurityNameLabelsDic[num] = first_visual_child;
							}
						}
					}
					// If no label was cached or found for the row, this lookup throws, and the
					// empty catch drops the alert for that row.
					SecurityNameLabelsDic[num].bell.Do_ResultTriggered(this, e);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Only a visible widget restarts its feed; the market argument is not read.
		/// </summary>
		public void MarketChanged(string market)
		{
			if (base.IsVisible)
			{
				base.RestartDataFeed();
			}
		}

		/// <summary>
		/// Builds fields from the manager's definitions the same way CreateCloumns does, and then
		/// applies board-specific hooks, sort settings and frozen columns. Later checks override
		/// earlier ones.
		/// </summary>
		public void SetBoardType(board_type type)
		{
			m_board_type = type;
            // As in CreateCloumns, nothing more is set up if the board type has no definitions.
            var headDef1 = list_head_scheme_manager.instance.get_items_defs(m_board_type);
			if (headDef1 == null)
			{
				return;
			}
			head_list = headDef1.ToArray();
            
            List<Field> fieldsList = new List<Field>();
            

            foreach (var f in head_list)
            {
                if (string.IsNullOrEmpty(f.itext))
                {
                    fieldsList.Add(new QuoteField((uint)f.id, f.name,
                        FieldDataType.String));
                }
                else
                {
                    if (f.related_obj != null && f.related_obj is IwencaiField)
                    {
                        fieldsList.Add((f.related_obj as IwencaiField));
                    }
                    else
                    {
                        fieldsList.Add(IwencaiField.from_ui_text(f.name, f.itext));
                    }

                }
            }

            fields = fieldsList;
            
			// Removing bgy before adding it keeps exactly one subscription when this method runs
			// repeatedly.
			if (m_board_type == board_type.自选名股_持续更新 || m_board_type == Weldalio.Sdk.board_type.合成恒生指数)
			{
				list_head_scheme_manager.instance.GridChanged -= bgy;
				list_head_scheme_manager.instance.GridChanged += bgy;
			}
			if (m_board_type == Weldalio.Sdk.board_type.美股中韩等其他国家 || m_board_type == Weldalio.Sdk.board_type.美股中概股)
			{
				data_grid.FrozenColumnCount = 3;
				frozencolumncount = 3;
			}
			// The compare-data hooks are added only when the field list includes
			// position_increase_daily. Each of the three sources is hooked at most once.
			if (fieldsList.Any(delegate(Field it)
			{
				return it.FieldID.Equals(QuoteFields.position_increase_daily.FieldID);
			}))
			{
				if (is_block_custom_sorting && !goodFutureCompareHooked)
				{
					goodFutureCompareHooked = true;
					// This handler does nothing while is_market_request is true, and the market
					// handler below requests only when it is true. A given change therefore
					// triggers at most one of the two handlers.
					good_future_compare_data.instance.receive_data_changed += delegate
					{
						if (is_market_request)
						{
							return;
						}
						request_securites();
					};
				}
				if (is_market_custom_sorting && !marketFutureCompareHooked)
				{
					marketFutureCompareHooked = true;
					market_future_compare_data.instance.receive_data_changed += delegate
					{
						if (is_market_request)
						{
							request_securites();
						}
					};
				}
				if (m_board_type == board_type.金融期货行情 && !financeFutureCompareHooked)
				{
					financeFutureCompareHooked = true;
					finance_future_compare_data.instance.receive_data_changed += delegate
					{
						request_securites();
					};
				}
			}
			// 商品期货行情 gets ascending order and three frozen columns but keeps its previous
			// sort_field. Only the other three board types switch to futures_rise_percentage.
			if (m_board_type == board_type.专业指数 || m_board_type == Weldalio.Sdk.board_type.金融期货行情 || m_board_type == Weldalio.Sdk.board_type.商品期货行情 || m_board_type == Weldalio.Sdk.board_type.国际期货行情)
			{
				if (m_board_type == board_type.专业指数 || m_board_type == Weldalio.Sdk.board_type.金融期货行情 || m_board_type == Weldalio.Sdk.board_type.国际期货行情)
				{
					sort_field = QuoteFields.futures_rise_percentage;
				}
				sort_order_type = SortOrder.Ascending;
				data_grid.FrozenColumnCount = 3;
				frozencolumncount = 3;
				data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			}
			// Board types whose integer value is 52 through 55 also freeze three columns.
			if ((int)m_board_type >= 52 && (int)m_board_type <= 55)
			{
				data_grid.FrozenColumnCount = 3;
				frozencolumncount = 3;
			}
			if (m_board_type == board_type.基础行情)
			{
				data_grid.FrozenColumnCount = 1;
				frozencolumncount = 1;
			}
		}

		/// <summary>
		/// The as casts give null when field is not a QuoteField, which clears both the sort field
		/// and the default field.
		/// </summary>
		public void SetDefaultFields(Field field, SortOrder order)
		{
			sort_field = field as QuoteField;
			defaultFiled = field as QuoteField;
			sort_order_type = order;
		}

		/// <summary>
		/// The header and the rows share row_height, and the font size is set through a resource
		/// key rather than a fixed value.
		/// </summary>
		public void SetGrid(string fontSizeProperty)
		{
			data_grid.ColumnHeaderHeight = row_height;
			data_grid.RowHeight = row_height;
			data_grid.SetFontSizeKey(fontSizeProperty);
			data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
		}
        #endregion
    }
}
