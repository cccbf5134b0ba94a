#define ADD_LIST


using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Ribbon;
using System.Xml.Serialization;


using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using StockControlSvc.Model;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Internals;
namespace Weldalio.Widgets.B2B
{
	public partial class IntradeGridWidget 
        : Widget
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
        ,IIndexSettable
        ,IScollToSpecifyIndex
        ,IMainAndFollow
        , ISetStockPoolDataSettable
        , IShanghaiFuturesGettabe
        , IWeekEventLanguage//add for weekend
  
        ,IIntradeLocalDataSettable
        ,ISecuritiesChangedable
        ,IGotoMainWindow//交易相关
        ,IFrozenColumnCountSettable
        , ILocalDataChanged
        ,IIntradeQueryCountSettable
        ,ISecurityGridVScrollPositionChanged
        ,IIntradeGridMenuItems//与MetaData的桥梁，套利详情根据Metadata生成菜单项
        ,IIntradeRequestFields
        ,ISecurityGridConfig
        ,ISetSecurityGridUI
        ,IIntradeGridMouseEvents
	{
        private void BindingExtrendCellPopup(object obj, EventArgs e)
        {
            ConsoleCommands.app_window_active_command.command_binding.Executed += new ExecutedRoutedEventHandler(HandleWhenWindowActieve);
        }
        private void HandleWhenWindowActieveSourcePopup(object obj, EventArgs e)
        {
            if (this.source_popup.IsOpen )
            {
                this.SourcePopupTimer.Stop();
                this.source_popup.IsOpen = false;
            }
            if (this.mini_trend_pop != null && this.mini_trend_pop.IsOpen)
            {
                this.MiniTrendPopupTimer.Stop();
                this.mini_trend_pop.IsOpen = false;
            }

            ConsoleCommands.app_window_active_command.command_binding.Executed -= new ExecutedRoutedEventHandler(HandleWhenWindowActieveSourcePopup); ;
        }
        private void BindingSourcePopupPopup(object obj, EventArgs e)
        {
            ConsoleCommands.app_window_active_command.command_binding.Executed += new ExecutedRoutedEventHandler(HandleWhenWindowActieveSourcePopup);
        }


        /// <summary>
        ///窗体设置宽高请求
        /// </summary>
        /// <param name="wid"></param>
        /// <param name="heig"></param>
        private void SetWindowRect(string wid, string heig,bool isFromeMeta)
        {
            
            if (wid.Length == 0 || heig.Length == 0 || source_popup == null) return;
            try
            {
                if (!isFromeMeta)
                {
                    IsInternaleApiSet = true;
                }
                if (isFromeMeta && IsInternaleApiSet)
                {
                    return;
                }
                double w = Convert.ToDouble(wid);
                double h = Convert.ToDouble(heig);
                source_popup.Width =w;
                source_popup.Height =h;
            }
            catch (Exception)
            {
                source_popup.Width = 414;
                source_popup.Height = 328;
            }
        }

        protected void on_source_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!this.source_popup.IsOpen)
            {
                WeldalioWindow win = obj as WeldalioWindow;
                if (win != null)
                {
                    win.MouseMove -= on_source_pop_mouse_move;
                }
                return;
            }


            Point pos = e.GetPosition(this.data_grid);
            var rect = new Rect(0,
                                0,
                                this.data_grid.ActualWidth,
                                this.data_grid.ActualHeight);

            if (!rect.Contains(pos) || pos.Y<25)
            {
                this.SourcePopupTimer.Stop();
                this.source_popup.IsOpen = false;

                this.ExtrendPopupTimer.Stop();
                this.extrend_cell_popup.IsOpen = false;

                WeldalioWindow win = obj as WeldalioWindow;
                if (win != null)
                {
                    win.MouseMove -= on_source_pop_mouse_move;
                }
            }
        }

        protected void on_extrend_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!this.extrend_cell_popup.IsOpen)
            {
                WeldalioWindow win = obj as WeldalioWindow;
                if (win != null)
                {
                    win.MouseMove -= on_extrend_pop_mouse_move;
                }
                return;
            }


            Point pos = e.GetPosition(this.data_grid);
            Rect rect = new Rect(
                0, 0, this.data_grid.ActualWidth, this.data_grid.ActualHeight
                );

            if (!rect.Contains(pos) || pos.Y < 25)
            {
                this.ExtrendPopupTimer.Stop();
                this.extrend_cell_popup.IsOpen = false;

                WeldalioWindow win = obj as WeldalioWindow;
                if (win != null)
                {
                    win.MouseMove -= on_extrend_pop_mouse_move;
                }
            }
        }
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(this.data_grid);
            IInputElement hit_obj = this.data_grid.InputHitTest(pos);
            if (!HandleSpecialRedirect(hit_obj))
            {
                go_to_quotation_page();
            }
        }

        private bool HandleSpecialRedirect(IInputElement hit_obj)
        {
            if (hit_obj != null && hit_obj is DependencyObject)
            {
                ScrollBar bar = Helpers.get_nearest_parent_with_type<ScrollBar>(hit_obj as DependencyObject);
                if (bar != null)
                {
                    // 被单击到scrollbar了，直接返回吧
                    return true;
                }

                if (_block == Blocks.china_hongkong_compare)
                {
                    int normal_input_field = this.GetCurrentInputField(hit_obj);
                    if(normal_input_field != Int32.MinValue)
                    {
                        if (normal_input_field < 0 || normal_input_field == QuoteFields.AH_PREMIUM.FieldID)
                        {
                            Core.Security clicked_security = get_selected_security();
                            if (!Core.Security.IsNullOrBad(clicked_security))
                            {
                                clicked_security = china_hongkong_compare_data.instance.get_hk_security(clicked_security);
                                List<Core.Security> hongkong_securities = china_hongkong_compare_data.instance.get_hk_security_list(this.securities);
                                this.handle_go_to_quotation_page(this._block, hongkong_securities, clicked_security);
                                return true;
                            }
                        }
                    }

                // 部分专业字段集("港股", block) 点击数据之后，点击到 港A比价界面的问题
                Core.Security clicked_security1 = get_selected_security(); 
                if (!Core.Security.IsNullOrBad(clicked_security1))
                {
                    if (((int)sort_field.FieldID < 0 || this.sort_field.Equals(QuoteFields.AH_PREMIUM)))
                    {
                        List<Core.Security> china_securities = china_hongkong_compare_data.instance.get_stock_security_list(this.securities);
                        this.handle_go_to_quotation_page(this._block, china_securities, clicked_security1);
                        return true;
                    }
                }
                }
            }
            return false;
        }

        private int GetCurrentInputField(IInputElement hit_obj)
        {
            DataGridCell src = Helpers.get_nearest_parent_with_type<DataGridCell>(hit_obj as DependencyObject);
            if (src != null)
            {
                Field src_field = ((DataGridColumnHeader)src.Column.Header).Tag as Field;
                return (int)(src_field.FieldID);
            }
            return Int32.MinValue;
        }

        public bool is_convert_to_bad(params Block[] ids)
        {
            return ids.Any<Block>(item => this._block == item);
        }
        /// <summary>
        /// 获得当前block数据部分的id
        /// </summary>
        /// <returns></returns>
        private Block get_quotation_block_id()
        {
            return this._block;
        }
#region requeset go to quotation page
        public void handle_go_to_quotation_page(Block OnBlock, List<Core.Security> codes)
        {
            this.handle_go_to_quotation_page(OnBlock, codes, this.followcode);
        }

        public void handle_go_to_quotation_page(Block OnBlock, List<Core.Security> codes, Core.Security code)
        {
            try
            {
                if (codes == null || code == null)
                {
                    return;
                }
                int index = codes.IndexOf(code);
                var result_parameters = new KeyboardElfResultCastArgs();
                if (codes != null && index < codes.Count && index >= 0)
                {


#if ADD_LIST
                    result_parameters.new_security = codes[index];
                    if (this.weldalio_func == weldalio_function.SECURITY_ARBITRAGE_DETAIL)
                    {
                        Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_parameters,
                       Application.Current.MainWindow);
                        return;
                    }
#endif

                    result_parameters.index = index;
                    result_parameters.order = this.sort_order_type;

                    if (sort_field is QuoteField && (int)sort_field.FieldID < 0 || sort_field.Equals(QuoteFields.AH_PREMIUM))
                    {
                        result_parameters.sort_id = QuoteFields.zero;
                    }
                    else
                    {
                        result_parameters.sort_id = sort_field;
                    }

                    result_parameters.link_security = this._security;
                    result_parameters.from_type = where_from_type.microstructure;
                    result_parameters.source = this;
                    result_parameters.total_count = this.total_count;
                    result_parameters.block = OnBlock;
                    result_parameters.securities = codes;
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                    if (this.ParentWindow == null)
                    {
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_parameters,
                        Application.Current.MainWindow);
                    }
                    else
                    {
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_parameters,
                        this.IsgotoMainWindow ? Application.Current.MainWindow : this.ParentWindow);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Protocols.Logger.Info(ex.Message);
            }
        }

#region goto quotation page
        /// <summary>
        /// 来自我的最近  跳转到详情的时候根据当前的排序进行刷新
        /// </summary>
        /// <returns></returns>
        private async Task GoToQuotationPageFromRecent()
        {
            List<Core.Security> list = UserConfig.Current.securities;
            if (list.Count <= 0)
            {
                return;
            }
            
            if (sort_field.Equals(QuoteFields.zero))
            {
                this.handle_go_to_quotation_page(this._block, list);
                return;
            }

            SortArgs _grid_sort_args = new SortArgs(0, list.Count, this.sort_order_type, this.sort_field);
            Core.Protocols.DataResponseV2 response = await DataCenter.RequestSortedSecuritiesV2(list, _grid_sort_args);
            SortedCollectionReplyData scrd = new SortedCollectionReplyData(response,_grid_sort_args);
            this.handle_goto_security_list(scrd.securities);
        }

        private async Task GoToQuotationPageFromLocalSecurities()
        {
            List<Core.Security> list = this._local_securities;
            if (list == null || list.Count <= 0)
            {
                return;
            }

            if (sort_field == null || sort_field == QuoteFields.zero || sort_field.IsLocal())
            {
                this.handle_go_to_quotation_page(this._block, this._local_securities);
                return;
            }


            SortArgs _grid_sort_args = new SortArgs(0, 0, this.sort_order_type, this.sort_field);
            Core.Protocols.DataResponseV2 response = await DataCenter.RequestSortedSecuritiesV2(list, _grid_sort_args);
            SortedCollectionReplyData scrd = new SortedCollectionReplyData(response, _grid_sort_args);
            this.handle_goto_security_list(scrd.securities);
        }

        private async Task GoToQuotationPageFromStockBlock()
        {
            List<Core.Security> list = this._local_securities;
            if (list == null || list.Count <= 0)
            {
                return;
            }

            if (sort_field.Equals(QuoteFields.zero))
            {
                this.handle_go_to_quotation_page(this._block, list);
                return;
            }

            SortArgs _grid_sort_args;

            if (sort_field is IwencaiField)
            {
                _grid_sort_args = new SortArgs(0, list.Count, this.sort_order_type, this.sort_field);
            }
            else
            {
                _grid_sort_args = new SortArgs(0, 0, this.sort_order_type, this.sort_field);
            }

            Core.Protocols.DataResponseV2 response = await DataCenter.RequestSortedSecuritiesV2(list, _grid_sort_args);
            SortedCollectionReplyData scrd = new SortedCollectionReplyData(response, _grid_sort_args);
            
            this.handle_goto_security_list(scrd.securities);
        }

       
        private async Task GoToQuotationPageFromIndustry()
        {
            if (Core.Security.IsNullOrBad(_security) || sort_field == null || sort_field.IsBad)//近3日净流入这个排序在北向环境是不能用的，必须要给个合法的排序
            {
                if (securities != null)
                {
                    this.handle_go_to_quotation_page(this._block, securities.ToList());
                }
                else
                {
                    Core.Protocols.Logger.Info("请求参数异常");
                }
                return;
            }
            try
            {
                SortArgs _grid_sort_args = new SortArgs(0, 0, this.sort_order_type, this.sort_field);
                Core.Protocols.DataResponseV2 response = await this.DataCenter.RequestRelatedSecuritiesV2(this._security, 0, 0, sort_field as QuoteField, this.sort_order_type);
                if (response.IsBad)
                {
                    if (securities != null)
                    {
                        this.handle_go_to_quotation_page(this._block, securities.ToList());
                    }
                    return;
                }
                SortedCollectionReplyData scrd = new SortedCollectionReplyData(response);
                this.handle_goto_security_list(scrd.securities);
            }
            catch (Exception ex)
            {
                if (securities != null)
                {
                    this.handle_go_to_quotation_page(this._block, securities.ToList());
                }
                Core.Protocols.Logger.Info("");
            }
        }

        private async Task GoToQuotationPageFromFavorite()
        {
            List<Core.Security> data = await this.GetSelfSecurities();

            // 用户的自选可能有很多，发给服务器的指定获得排序的集合，首次发的时候要发全部的集合id
            if (sort_field is IwencaiField)
            {
                SortArgs _grid_sort_args = new SortArgs(Math.Max(0, visible_begin - 100)
                    , data.Count, this.sort_order_type, this.sort_field);
                DataResponseV2 response = await DataCenter.RequestSortedSecuritiesV2(data, _grid_sort_args);
                SortedCollectionReplyData ss = new SortedCollectionReplyData(response, _grid_sort_args);
                this.handle_goto_security_list(ss.securities);
            }
            else
            {
                SortArgs _grid_sort_args = new SortArgs(0, data.Count, this.sort_order_type, this.sort_field);
                DataResponseV2 response = await DataCenter.RequestSortedSecuritiesV2(data, _grid_sort_args);
                SortedCollectionReplyData scrd = new SortedCollectionReplyData(response, new SortArgs(0, 0, this.sort_order_type, this.sort_field));
                this.handle_goto_security_list(scrd.securities);
            }
        }
        #endregion
        public async Task request_go_to_quotation_page()
        {
            if (this._block.IsBad || Core.Security.IsNullOrBad(followcode))
            {
                return;
            }

            // 选择了多只股票，进入详情的时候，只包括选择的股票
            if (data_grid.SelectedItems.Count > 1)
            {
                List<Security> list = this.get_selected_securities();
                if (list.Count > 0)
                {
                    this.handle_go_to_quotation_page(this._block, list);
                    return;
                }
            }

            SortArgs _grid_sort_args = new SortArgs(0, 0, this.sort_order_type, this.sort_field);
            if (_block.Equals(Blocks.my_favourite) && sort_field.Equals(QuoteFields.zero))
            {

                List<Core.Security> data = await this.GetSelfSecurities();
                this.handle_go_to_quotation_page(this._block, data);
            }
            
            // 如果进入的是我的最近
            else if(this._block.Equals(Weldalio.Core.Blocks.my_recent))
            {
                await this.GoToQuotationPageFromRecent();
            }
            // 如果是自选系列板块或者策略板块
            else if (this._block.IsSelfBlockOrStrategyBlock())
            {
                await this.GoToQuotationPageFromStockBlock();
            }
            else if (this._block == Blocks.local_securities || IsStockPool)
            {
                await this.GoToQuotationPageFromLocalSecurities();
            }
            else if (_block == Core.Blocks.my_favourite)
            {
                await this.GoToQuotationPageFromFavorite();
            }
            else if (_block == Core.Blocks.china_hongkong_compare)
            {
                await this.GoToQuotationPageFromHongkongCompare();
            }
            else if(_block == Core.Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
            {
                if (_local_securities == null || _local_securities.Count <= 0)
                {
                    return;
                }
                this.handle_go_to_quotation_page(
                    new Block(this._block.id, this.Name), this._local_securities);
                return;
            }
            else if (_block == Core.Blocks.industry_type)
            {
                await this.GoToQuotationPageFromIndustry();
            }
               
            else if (_block.isMarketBlock() && !is_futures_mutiples_page)
            {
                Market market = null;
                this.get_block_market(_block, ref market);
                Core.Protocols.DataResponseV2 response =
                    await this.DataCenter.RequestMarketSecurityListV2(market, 0, 0, this.sort_field, this.sort_order_type);
                MarketListReplyData rmld = new MarketListReplyData(response);

                if (_block == Core.Blocks.ShanghaiEngery || _block == Core.Blocks.shang_futures)
                {
                    IEnumerable<DataResponseV2> datas= await this.DataCenter.RequestRealtimeV2(rmld.securities, new List<QuoteField>() { QuoteFields.unusual_type });
                    rmld = new MarketListReplyData(datas.FirstOrDefault(), _block.GetExchangeIdByBlock(), 0, rmld.total_count);
                }
                this.handle_goto_security_list(rmld.securities, false);
            }
            else if (_block == Core.Blocks.market_type)
            {
                Market market = null;
                if (is_uk_market)
                {
                    market = Core.Markets.UKQBYG;
                }
                if (market == null || market.IsBad)
                {
                    return;
                }
                Core.MarketListReplyData mld = new Core.MarketListReplyData(await this.DataCenter.RequestMarketSecurityListV2(market, 0, 0, this.sort_field, this.sort_order_type));
                this.handle_goto_security_list(mld.securities, false);
            }
            else if (_block == Core.Blocks.xiaogongmu_bonds)
            {
                short page_size = (short)manager.portview_size;

                if (is_sh_bond)
                {
                    List<Security> list = await DealBond("L", "", page_size, false);
                    this.handle_goto_security_list(list);
                }
                else if (is_sz_bond)
                {
                    List<Security> list = await this.DealBond("\x0001", "\x0002", page_size, false);
                    this.handle_goto_security_list(list);
                }
            }
            else if (_block == Core.Blocks.jigouxiaogongmu_bonds)
            {
                short page_szie = (short)manager.portview_size;

                if (is_sz_bond)
                {
                    List<Security> list = await DealBond("\x0002", "", page_szie, true);
                    this.handle_goto_security_list(list);
                }

            }
            else
            {
                if (_grid_sort_args.IsBad)
                {
                    return;
                }

                if (this.sort_field is IwencaiField)
                {
                    _grid_sort_args.begin = Math.Max(0, visible_begin - 100);
                    _grid_sort_args.count = 200;
                }

                var content = await this.DataCenter.RequestSortedCollectionV2(_block.id, _grid_sort_args);
                SortedCollectionReplyData scrd = new SortedCollectionReplyData(content, _grid_sort_args);
                this.handle_goto_security_list(scrd.securities);
            }
        }
     
        private async void handle_goto_security_list(List<Core.Security> data ,bool is_reply_sorted_collection = true)
		{
            if (_block == Blocks.industry_type && Security.Market.Equals(Markets.JalsavanIndex))
            {
                List<Core.Security> request_data = new List<Security> { _security };
                List<QuoteField> fields = new List<QuoteField> { QuoteFields.security_name };
                IEnumerable<DataResponseV2> result = await this.DataCenter.RequestRealtimeV2(request_data, fields);
                RealtimeReplyData rrd = new RealtimeReplyData(result);
                try
                {
                    result.Reset();
                    string block_name = rrd.data[_security][QuoteFields.security_name].ValueAsString();
                    this.handle_go_to_quotation_page(new Block(this._block.id, block_name), data);
                }
                catch (Exception ex)
                {
                    Core.Protocols.Logger.Info(ex.Message);
                    this.handle_go_to_quotation_page(new Block(this._block.id, "关联板块"), data);
                }

                return;
            }
			if (data == null)
			{
				return;
			}
            if (data.Count > 0)
            {
                this._local_securities = data;
            }

            Block block = this._block;
			if (_block == Core.Blocks.local_securities || 
                _block == Core.Blocks.stock_pool || 
                is_futures_mutiples_page  || 
                _block == Blocks.MultitrayStock_pool ||
                _block == Core.Blocks.market_type  )// 多只股票页面（包括异动市场的多只股票）出现大批量代码缺失导致到详情空
			{
                block = new Block(this._block.id, this.Name); 
            }
            

            if (is_reply_sorted_collection && local_securities != null)
            {
                if (data.Count != local_securities.Count)
                {
                    handle_go_to_quotation_page(block, this._local_securities);
                    return;
                }
            }

            handle_go_to_quotation_page(block, data);
			
		}
#endregion
    }
}
