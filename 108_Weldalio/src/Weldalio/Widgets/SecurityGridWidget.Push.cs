/*
 * Loads quote data into the security grid and keeps it updated from realtime pushes. Assigning
 * Securities while the widget is visible stops the previous cache request and push jobs, notifies
 * listeners, updates the count label, and builds a block-specific field list for the field cache.
 * do_sub_subscribe opens realtime push jobs that report to DoSubScribeReply. DoSubScribeReply
 * merges each push into the cache and queues cell changes under a lock, then posts at most one
 * pending background dispatcher operation to flush them to push_ui_cellchanged. PushStop must run
 * before re-subscribing so old jobs stop delivering.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
	public partial class SecurityGridWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Context.ISecuritiesSettable, Weldalio.Context.IFieldsSettable, Weldalio.Sdk.ModuleModel.ISecurityCastable, Weldalio.Context.IBlockSettable, Weldalio.Context.ISecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, Weldalio.Sdk.ModuleModel.IMarketSupportable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.ILocalSecuritiesSettable, Weldalio.Sdk.IFavoriteSchemeSettable, Weldalio.Sdk.IBoardTypeSettable, Weldalio.Sdk.IBoardTypeSettable2, Weldalio.Sdk.ModuleModel.IBelongsLocation, Weldalio.Sdk.ModuleModel.IConstituentStock, Weldalio.Sdk.ModuleModel.IGridConf, Weldalio.Sdk.ModuleModel.IMiniAppConfig, Weldalio.Sdk.ModuleModel.ISecondCastGroup, Weldalio.Context.IIndexSettable, Weldalio.Sdk.ModuleModel.IScollToSpecifyIndex, Weldalio.Sdk.ModuleModel.IMainAndFollow, Weldalio.Sdk.ModuleModel.ISetStockPoolDataSettable, Weldalio.Sdk.ModuleModel.IShanghaiFuturesGettabe, Weldalio.UI.IWeekEventLanguage, Weldalio.Sdk.ModuleModel.IChangeCodeNotify, Weldalio.Sdk.ModuleModel.ILocalDataSettable, Weldalio.Sdk.ModuleModel.INotSupportSortFieldsSettable, Weldalio.Sdk.ModuleModel.ISecuritiesChangedable, Weldalio.Sdk.ModuleModel.IGotoMainWindow, Weldalio.Sdk.ModuleModel.IFrozenColumnCountSettable, Weldalio.Sdk.ModuleModel.IResetColumnSettable, Weldalio.Sdk.ModuleModel.ISecurityGridConfig, Weldalio.Sdk.ModuleModel.ISetSecurityGridUI, Weldalio.Sdk.ModuleModel.ISecurityGridVScrollPositionChanged, Weldalio.Sdk.ModuleModel.IInjectMenus, Weldalio.Sdk.Interface.ISmallWindowConfig, Weldalio.Sdk.ModuleModel.ILocalSecuritiesCallBackAble, Weldalio.UI.INewThemeColorChangedInterface, Weldalio.Sdk.IOverlapFunction, Weldalio.Sdk.ModuleModel.IStoreBlockSettable, Weldalio.Core.ITimerCallBackSettable, Weldalio.Sdk.ModuleModel.ICellShowProvider, Weldalio.Sdk.Plugin.ICustomBusinessCast, Weldalio.Context.Interface.MCP.IMcpGetDataInterface, Weldalio.Sdk.ISealedContainerInterface, Weldalio.Context.IClawContext
	{
		// The getter returns the stored list as is. The setter stores the filtered value even when
		// hidden, but requests data only while IsVisible is true.
		public ICollection<Security> Securities
		{
			get
			{
				return _securities;
			}
			set
			{
				_securities = FilterByLineUpHeader(value);

				if (IsVisible) {
					// The old cache request and push jobs are stopped before anything else, so
					// replies for the previous list do not reach the grid.
					cache.StopData();
					PushStop();
					// Favourites can hold the same security twice. De-duplicating here keeps the
					// listeners, the label, the request and the grid free of repeats.
					if (_block == Weldalio.DataModel.Business.Blocks.my_favourite && _securities != null) _securities = _securities.Distinct().ToList();

					if (securities_changed != null) {
						securities_changed(_securities, total_count);
					}

					// The label is updated only when at least one handler is attached. With
					// securities present it shows the larger of the loaded count and total_count:
					// 20 loaded with a total_count of 150 shows 150.
					if (UpdateSecurityLabel != null && UpdateSecurityLabel.GetInvocationList().Length > 0) {
						// On an empty list, favourites with MainAndFollow set report total_count
						// clamped at zero, so -1 shows 0. Every other empty case reports 0.
						if (_securities == null || _securities.Count == 0) {
							if (_block == Weldalio.DataModel.Business.Blocks.my_favourite && MainAndFollow != null) {
								UpdateSecurityLabel(Math.Max(0, total_count), _block);
							} else { UpdateSecurityLabel(0, _block); }
						}
						else UpdateSecurityLabel(Math.Max(_securities.Count, total_count) , _block);
					}
					// Local and TelsaTix fields are filled elsewhere, so only the remaining fields go
					// to the field cache. With none of them left, nothing is requested.
					var Require_FieldCache_fields = Fields.Where(item => !item.IsBelongsToLocal() && !item.IsBelongsToTelsaTix()).ToList();

					// This return comes before the empty-list check below, so with no cache fields
					// an empty list does not clear the grid.
					if (Require_FieldCache_fields.Count <= 0) return;
					// For call options the grid scrolls once to the last entry of
					// _column_disply_index. The flag keeps later assignments from scrolling again.
					if (is_calloption && !_isLocateOptionColumn)
					{
						_isLocateOptionColumn = true;
						data_grid.ScrollIntoView(data_grid.SelectedItem, _column_disply_index[_column_disply_index.Count - 1]);
					}



					// An empty list clears the grid and skips selection, focus and the cache
					// request.
					if (_securities == null || _securities.Count <= 0) { empty_security_grid(); return; }
					if (IsHasCheckTable == false && this.weldalio_func == weldalio_function.WELDALIO_FUNCTION_GET_SPECIAL_QUANTIZATION) {
						GetRisePercentage(true);
					}
					// The first row is selected only on the first request, and only when
					// is_first_requset_selected_first allows it.
					if (is_first_requset && is_first_requset_selected_first)
					{
						data_grid.SelectedIndex = 0;
						is_first_requset = false;
					}

					if (is_set_main_focus_control)
					{
						// Focus is deferred to Input priority and the flag is cleared, so focus is
						// taken once per request of it.
						Dispatcher.BeginInvoke( new Action(() => {
							data_grid.Focus();
						}), DispatcherPriority.Input);
						is_set_main_focus_control = false;
					}

					// Selection and casting of the selected security happen before the data
					// request is sent.
					SetNormalSelectItem();
					var request_sec = _securities.ToList();
					// The Hong Kong comparison block uses its own request path, so the field cache
					// is not asked for anything.
					if (_block == Weldalio.DataModel.Business.Blocks.china_hongkong_compare) {
						request_compare_securites();
						return;
					}else if (_block == Weldalio.DataModel.Business.Blocks.index_futures) {
						// Index futures always need pre_settlement and latest, so either one is
						// appended when the column set lacks it.
						foreach (var item in new[] { QuoteFields.pre_settlement, QuoteFields.latest }.Where(item => !Require_FieldCache_fields.Contains(item)))
						{
							Require_FieldCache_fields.Add(item);
						}
						request_sec = new List<Security>();
						request_sec.AddRange(_securities);
					} else if (_block == Weldalio.DataModel.Business.Blocks.local_securities) {
						// For option grids the option-argument fields are dropped from the cache
						// request and pre_settlement is added.
						if (this.is_calloption || this.is_putoption) {
							Require_FieldCache_fields = Require_FieldCache_fields.Where(x => !optionArgFields.Contains(x)).ToList();
							Require_FieldCache_fields.TryAddWithoutDuplicates(QuoteFields.pre_settlement);
						}
                    }else if (is_futures_stock_link){
                        // The linked-stock value comes from a separate request over
                        // _local_securities, not _securities, so AGGLZT is taken out of the cache
                        // fields. That request is async void and is not awaited.
                        request_futures_link_stock(_local_securities);
                        Require_FieldCache_fields.Remove(QuoteFields.AGGLZT);
                    }
					// The request covers request_sec, which by now is a copy of _securities, with
					// the block-adjusted field list.
					cache.RequestData(request_sec, Require_FieldCache_fields);
				}
			}
		}
 
		// Gives "h00001" for a bad block unless isNew is set, in which case it gives "h00002".
		// Otherwise it builds "high" plus zero padding plus the lowercase hex of Block.id. The
		// padding is max(0, 5 - hex length): Block.id 26 gives "1a", three zeros, and "high0001a".
		public string indexid
        {
			get
			{
				var index_id = "h00001";
				if (!_block.IsBad) {
					index_id = "high";
					var pre_block_id = Convert.ToString(Block.id, 16);
					for (int i = 0, num_zero = Math.Max(0, 6 - pre_block_id.Length - 1) ; i < num_zero; ++i)
					{
						index_id += "0";
					}
					index_id += pre_block_id;
				} else if (isNew) {
					index_id = "h00002";
				} 
				return index_id;
			}
		}

		public bool IsHasCheckTable { get;  set; }

		// Handlers are detached before the jobs are stopped and cleared. Then the timer
		// registration made in do_sub_subscribe and the option-argument timer are stopped too.
		public void PushStop()
		{
			foreach (var push_job in push_jobs)
			{
				push_job.Pushed -= DoSubScribeReply;
			}
			push_jobs.ForEach(job => job.Stop());
			push_jobs.Clear();
            Weldalio.Core.GlobalTimers.Instance.UnRegistry(this);
            _requestOptionArgTimer?.Stop();
        }

		// Async void push handler. A push whose keys include none of the current Securities is
		// ignored, so pushes left over from an earlier list are dropped.
		public async void DoSubScribeReply(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse rsp_v2)
		{
			var data = (rsp_v2 as Weldalio.Core.Protocols.DataResponseV2).AsPushChanged();
			var secs = Securities.ToList();
			if (!data.Keys.ToList().Where(se => secs.Contains(se)).Any()) return;
			
			
			// The push is parsed with SubScribe_fields, the list recorded when the jobs were
			// created.
			var sub_data = new Weldalio.Api.Quotes.GenericSubscribePushData(rsp_v2 as Weldalio.Core.Protocols.DataResponseV2, SubScribe_fields);
			foreach (Dictionary<Core.Field, object> security_data in sub_data.data)
			{
				var replied_security = (Security)security_data[QuoteFields.full_code];

                // For these markets a cache-backed realtime request for ListFields is awaited
                // before the limit prices are read.
                if (replied_security.Market.IsOneOf(Weldalio.DataModel.Business.Markets.ShanghaiStockA, Weldalio.DataModel.Business.Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange)) {
                    _ = new RealtimeReplyDataWithCache(await Weldalio.Core.DataCenterExtension.RequestRealTimeV2WithCache(Weldalio.Sdk.NewProtocol.DataCenter, new List<Security> { replied_security }, ListFields), ListFields);
                }

                // The upper and lower limit prices go to the cache update along with the pushed
                // values. Only a result with changed fields is queued.
                double upper = Weldalio.Core.Protocols.DataPool.GetDoubleValue(replied_security, QuoteFields.upperlim);
				double lower = Weldalio.Core.Protocols.DataPool.GetDoubleValue(replied_security, QuoteFields.lowerlim);
				var changedata = cache.update_single_security_push_data(replied_security, security_data, upper, lower);
                if (changedata.fields.Count > 0) {
					AddPushChangeData(changedata);
				}
			}
			if (GetPushChangeDataCount() > 0)
			{
				// Coalescing: while an earlier flush is still pending, this handler returns
				// without posting another. The pending flush drains the queue only when it runs,
				// so it also takes the entries added here.
				if (PushUIOperation != null && PushUIOperation.Status == DispatcherOperationStatus.Pending) return;
				 PushUIOperation = Dispatcher.InvokeAsync(() => {
					var changeDatas = PeekAllPushChangeData();
                    push_ui_cellchanged?.Invoke(changeDatas, false);
                }, DispatcherPriority.Background);
			}
		}

        // Swaps in a fresh list under the same lock used by the add and count methods, and hands
        // the old list to the caller. Entries added after the swap wait for the next flush.
        private List<CellChangeData> PeekAllPushChangeData()
        {
            lock (this)
            {
				var data = PushUIChangedList;
				PushUIChangedList = new List<CellChangeData>();
				return data;
            }
        }

        private int GetPushChangeDataCount()
        {
            lock (this)
            {
				return PushUIChangedList.Count;
            }
        }

        private void AddPushChangeData(CellChangeData change_data)
        {
            lock (this)
            {
                PushUIChangedList.Add(change_data);
            }
        }

        // Returns without requesting when there are no securities or the block is null or bad.
        // Force is not read here.
        public async void GetRisePercentage(bool Force)
        {
            if (Securities == null || Securities.Count == 0 || Block.IsNullOrBad(Block)) return;
            // Self-defined, favourite and strategy blocks get their rise percentage from TelsaTix.
            // All other blocks go to Garvitia, and each request gets a new tempid.
            if (Block.IsSelfDefineBlock() || Block.Equals(Blocks.my_favourite) || Block.IsStrategyBlock())
            {
                await this.RequestTelsatixPercentage(Block);
                return;
            }
            // tempid is incremented before the call, so each Garvitia request carries a value one
            // higher than the last.
            await this.RequestGarvitiaPercentage(Block, ++tempid);
        }

		#region 沪港通子应用

		// Resolves the block's market through get_block_market, then requests one page (begin,
		// Count) in the current sort. For ShanghaiEngery with unusual_type sortable, it fetches
		// the whole list (0, 0) and requests unusual_type for all of it. The reply is then built
		// with the exchange id and the same begin and Count. The market is stored on the reply so
		// the caller can reuse it.
		private async Task<MarketListReplyData> GetReqeustSecurityByMarket(Block m_block, int begin, short Count)
		{
			var market = null as Market;
			get_block_market(m_block, ref market);
			MarketListReplyData reply;

			if (m_block == Blocks.ShanghaiEngery && !NotSupportSortFields.Contains(QuoteFields.unusual_type)) {
				var all_data = new MarketListReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type));
				// 请求异动类型数据
				reply = new MarketListReplyData((await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(all_data.securities, new[] { QuoteFields.unusual_type })).FirstOrDefault(), m_block.GetExchangeIdByBlock(), begin, Count);
			} else {
				reply = new MarketListReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestMarketSecurityListV2(market, begin, Count, sort_field, sort_order_type));
			}

			reply.market = market;

			return reply;
		}

		private async void ResquestSecurityByMarket(Block m_block)
		{
			try
			{
			// The page starts at visible_begin and is as long as the manager's viewport, narrowed
			// to Int16.
			var reply = await GetReqeustSecurityByMarket(m_block, visible_begin, (Int16)(this.manager.portview_size));


			// The scrollbar range comes from the server's total count, not from the page size.
			this.SetScrollbarMaxvalue(reply.total_count);
			done_realy_data(reply.securities);


			// 交易中心主界面需求，将热点期货服务晚于行情盘口替换
			if (m_block.isMarketBlock())
			{
				// For market blocks the full list is fetched again, ShanghaiEngery sorted by
				// unusual_type with a 0..1024 window. Names are then requested for those
				// securities, and the result goes to after_getting_futures.
				var market = reply.market;

				if (m_block == Blocks.ShanghaiEngery && !NotSupportSortFields.Contains(QuoteFields.unusual_type)) {

					reply = new MarketListReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.unusual_type, sort_order_type), m_block.GetExchangeIdByBlock(), 0, 1024);
				}else{
					reply = new MarketListReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type));

				}

                var real_time_data = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(reply.securities, new[] { QuoteFields.security_name });

				var reply_data = new RealtimeReplyData(real_time_data);
				// The response is reset only after RealtimeReplyData has been built from it.
				DataResponseExtension.Reset(real_time_data);

                // The delegate is copied to a local before the null check, so a handler removed in
                // between is not invoked through a null reference.
                futures_handler futures_handler_temp = after_getting_futures; if (futures_handler_temp != null) futures_handler_temp((Dictionary<Security, Dictionary<Field, object>>)reply_data.data, m_block); return;
			}
			}
			catch (Exception ex)
			{
				// Any failure in the sequence is reported to APM and not rethrown. As an async
				// void method, nothing else could observe it.
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new() { WidgetName = nameof(SecurityGridWidget), Business = nameof(ResquestSecurityByMarket) }, ex);
			}
		}
		#endregion

		// Sets the text of the first HotCountText under Parent. Without one, nothing happens.
		private void replacecounttext(string str)
		{
			var tempobj = VirtualTreeHelpers.GetFirstVisualChild<HotCountText>(this.Parent);
			if (tempobj != null) { tempobj.Text = str; }

        }

        #region 行情业务中绑定了统一盘口详情组件的情况
        // Gives the first Hotnametext under Parent the current security, but only if its own
        // security is null or bad, so a set value is never overwritten.
        void CheckHotSecurityName()
        {
            var tempobj = VirtualTreeHelpers.GetFirstVisualChild<Hotnametext>(this.Parent);
            if (tempobj != null) { if (tempobj is ISecuritySettable ioj && Security.IsNullOrBad(ioj.Security)) ioj.Security = _security; }

        } 
        #endregion

        // Each reply line is split on commas. Lines with fewer than two parts are skipped. In the
        // first part, the first four characters are the market and the rest is the code, and the
        // second part becomes the AGGLZT value. Because entries are added with Add, a security
        // repeated in the reply throws.
        private async void request_futures_link_stock(List<Security> my_security)
        {
            string reply_str = (await NewProtocol.DataCenter.RequestFutureLinkedSecuritiesV2(my_security)).AsString();
            Dictionary<Security, Dictionary<Field, object>> security_datas = new Dictionary<Security, Dictionary<Field, object>>();
            string[] replies = reply_str.Split('\n');
            for (int i = 0; i < replies.Length; i++)
            {
                string[] cskmarlz = replies[i].Split(',');
                if (cskmarlz.Length > 1)
                {
                    string csmark = cskmarlz[0].Substring(0, 4);
                    string cscode = cskmarlz[0].Substring(4, cskmarlz[0].Length - 4);
                    Security cs = new Security(csmark, cscode);
                    string lzstr = cskmarlz[1];
                    Dictionary<Field, object> itemFildValue = new Dictionary<Field, object>() { { QuoteFields.AGGLZT, lzstr } };
                    security_datas.Add(cs, itemFildValue);
                }
            }
            // The parsed values go into the grid through update_multiple_security_data, outside
            // the field cache.
            update_multiple_security_data(security_datas);
        }

        #region 热点线图方面
        // Raises RaiseSecurityCaches only when the application's main window is a WeldalioWindow.
        // Otherwise the call does nothing.
        private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
        {
            if (System.Windows.Application.Current.MainWindow is Weldalio.UI.Controls.WeldalioWindow main)
            {
                main.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.RaiseSecurityCaches, new Weldalio.Sdk.LastSecuritiesArgs() { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
            }
        }
        #endregion

        private void SetNormalSelectItem()
        {
			//area代码块
			#region followcode设置了，可能是关联阅读，可能是二次定位
			if (Security.IsNullOrBad(followcode) == false)
			{
                // With followcode set, its row is selected later on the dispatcher. Holding left
                // Ctrl or left Shift also restores the pending multi-selection and skips the rest.
                Dispatcher.BeginInvoke(new Action(() => { data_grid.SelectedIndex = find_security_index(followcode); }));
                if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift))
                {
                    handle_multiSecurities();
                    return;
                }

            }
            #endregion
            //area代码块
            #region followcode == null，可能是首次进入或者换证券
            else
            {
				// Without followcode, the currently selected security is cast. When none is
				// selected, a limit-up pool with more than one row falls back to selecting the
				// first row.
				var cur_select_security = get_selected_security();
				if (!Security.IsNullOrBad(cur_select_security))
				{
					cast_security(cur_select_security);
					if (BelongsWindow.Current.CanEidt() && is_releted_page_linkage) set_belongs_header(false);
                    if (is_quamevik_for_option)
                    {
						SendProcessMessage?.Invoke(cur_select_security, null);
					}
					
				}
                else if (IsLimitUpPool == true && data_grid.Items.Count > 1)
                {
					data_grid.UnselectAll();
					data_grid.SelectedIndex = 0;
				}
            }
            #endregion
        }

		// Returns when there are no fields, no securities, or the widget is hidden. Otherwise it
		// replaces all push jobs with a new subscription.
		async Task do_sub_subscribe()
		{
			var fields = Fields;
			if (fields.Count <= 0 || Securities.Count <= 0 || IsVisible == false) {
				return;
			}
			// AGGLZT 是经由 FUTURES_STOCK_LINK 请求的数据，无法通过 SUBSCRIBE_REALTIME 请求
			fields.Remove(QuoteFields.AGGLZT);

			if (this.is_calloption || this.is_putoption)
			{
				fields = fields.Where(x => !optionArgFields.Contains(x)).ToList();
			}
			List<QuoteField> require_fields = new List<QuoteField>();
			foreach (var field in fields)
			{
				// Only QuoteField instances can be subscribed, so other field kinds are left out.
				if (field is QuoteField) require_fields.Add(field as QuoteField);
			}
			// Existing jobs are stopped first so that subscriptions do not pile up and
			// DoSubScribeReply is not attached twice.
			PushStop();
			if (IsVisible)
			{
				if ((this.is_calloption|| this.is_putoption) && !require_fields.Contains(QuoteFields.pre_settlement))
					require_fields.Add(QuoteFields.pre_settlement);

				// Bad securities are excluded from the subscription, and every returned job is
				// wired to DoSubScribeReply before being tracked.
				var sg_jobs = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(Securities.Where(item => !Security.IsNullOrBad(item)), require_fields);
				foreach (Weldalio.Core.Protocols.DataPushJob job in sg_jobs)
				{
					job.Pushed += DoSubScribeReply;
				}
				SubScribe_fields = require_fields;

				push_jobs.AddRange(sg_jobs);
				// Sorting by the zero field also registers this widget with the global timers,
				// with the value 3. PushStop undoes that registration.
				if (_sort_field != null && _sort_field.Equals(QuoteFields.zero))
				{
					Weldalio.Core.GlobalTimers.Instance.Registry(this, 3);
				}

				//每次执行1次 请求超盘期权 专用指标
				_requestOptionArgTimer?.Start();
			}
		}

		#region 多股模式
		// An industry-type block over a JalsavanIndex security first looks up the board's name and
		// raises the event with a block carrying that name. A failed lookup is reported to APM.
		private async void handle_multistock_request(SortedResult reply)
		{

			if (_block == Weldalio.DataModel.Business.Blocks.industry_type && Security.Market.Equals(Weldalio.DataModel.Business.Markets.JalsavanIndex))
			{
				var board_info = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, new List<QuoteField> { QuoteFields.security_name });
				try
				{
					var boardData = new RealtimeReplyDataWithCache(board_info);
					// The response is reset only after RealtimeReplyDataWithCache has wrapped it.
					DataResponseExtension.Reset(board_info.RealTimeResponse);
					var boardName = ((Dictionary<Security, Dictionary<Field, object>>)boardData.Data)[_security][QuoteFields.security_name].ValueAsString();
					WeldalioRiseSecuritiesEvent(new Block(_block.id, boardName), reply.Securities as List<Weldalio.Core.Security>, followcode);
				}
				catch (Exception er)
				{
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new() { WidgetName = nameof(SecurityGridWidget), Business = nameof(handle_multistock_request) }, er);
				}
			}
			else
			{
				var block = _block;
				Weldalio.Core.Security follow_security = followcode;
				// These blocks are re-created with the widget's Name so the event carries the
				// grid's own title.
				if (_block == Weldalio.DataModel.Business.Blocks.local_securities || _block == Weldalio.DataModel.Business.Blocks.stock_pool 
                    || _block == Weldalio.DataModel.Business.Blocks.MultitrayStock_pool || _block == Weldalio.DataModel.Business.Blocks.AchievementStock_pool 
                    || _block == Weldalio.DataModel.Business.Blocks.market_type)
				{
					block = new Block((_block.id), Name);
				}

				// An empty reply falls back to _local_securities instead of raising the event with
				// no securities.
				if (reply.Securities == null || reply.Securities.Count == 0)
				{
					WeldalioRiseSecuritiesEvent(block, _local_securities, follow_security);
					return;
				}

				WeldalioRiseSecuritiesEvent(block, reply.Securities.ToList(), follow_security);
			}
		}


		// Selects the grid rows for the pending multi-selection. UnNeedSelectedChanged is set
		// during the additions and cleared afterward.
		private void handle_multiSecurities()
		{
			UnNeedSelectedChanged = true;
			List<Security> tempSecurities = new List<Security>();
			foreach (Security se in MultiSelectSecurities)
			{
				int index = (this.Securities as List<Security>).IndexOf(se);
				// A security is selected only when its position in Securities is also a valid row
				// index in the grid.
				if (index >= 0 && index < data_grid.Items.Count)
				{
					data_grid.SelectedItems.Add(data_grid.Items[index]);
					tempSecurities.Add(se);
				}
			}

			// Matched securities are removed from MultiSelectSecurities, so only the unmatched
			// ones stay pending for a later call.
			MultiSelectSecurities.ExceptWith(tempSecurities);
			UnNeedSelectedChanged = false;
		}
		#endregion
	}
}
