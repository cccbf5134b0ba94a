/*
 * Shows a grid of quote and financial fields for one security and keeps it filled from a one-off
 * realtime request plus, when the grid asks for pushes, a live subscription. A realtime reply that
 * carries CWGXSJ triggers a financial candle request; its reply triggers one candle request per
 * extra field, and those replies store baseline values in shared fields. The subscription push
 * handler then uses those baselines to recompute GDRSBHL and YYLRZZL on every push. Two modes
 * bypass the data service: commit mode waits for OnCommitDataReady, and the SuperTrade cache mode
 * fills the grid from SuperTradeCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Weldalio.Sdk.Cache;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;

namespace Module.SecurityBrief {
	public class SecurityBriefWidget : Widget, ISecuritySettable, IFieldLayoutsSettable, ICommitRequest, i_get_navi_height, ITradeInterface, IShowStopBrandSettable, IStateBarData{
		public FieldGrid _field_grid = new FieldGrid();
		/// <summary>
		/// Routes the interface setter through the security property, so values set through
		/// ISecuritySettable get the same checks and feed restart.
		/// </summary>
		Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
		public Security security {
			get {
				return _security;
			}
			set {
				// A bad value is dropped and the current security is kept. A valid one is passed
				// to the grid at once, but the feed only restarts while the widget is visible.
				if (value.IsBad)
					return;

				_security = value;
				_field_grid.Security = value;

				if (_security.IsBad)
					return;

				if (!IsVisible)
					return;

				StartDataFeed();
			}
		}
		public IEnumerable<Field> current_fields;
		public IEnumerable<Field> extra_fields;

		Grid content_grid;
		Timer _timer = new Timer();
	    
	    /// <summary>
	    /// Last percentages computed from the baselines below. They are overwritten by both the
	    /// candle reply path and the push handler.
	    /// </summary>
	    double GDZSBHL=0;
	    double ZYYWLRZZL=0;
        /// <summary>
        /// Baselines written by handle_cw_request_sub_request and read by the push handler in
        /// do_subscription. While they are still 0, pushes produce an empty value instead of a
        /// percentage.
        /// </summary>
        double gdzs_history;
        double zyywlr_history;
	    private bool _IsStopShow = false;
	    public bool IsStopShow
	    {
	        get
	        {
	            return _IsStopShow;
	        }
	        set
	        {
	            _IsStopShow = value;
	        }
	    }
	    GridSplitter splitter = new GridSplitter();
    
		public Security _security = Security.BadSecurity;

        public SecurityBriefWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            
        }

	    public GenericSubscriptor brief_subscriptor = null;

	    public Requestor brief_requestor = null;

	    /// <summary>
	    /// Turns the configured display fields into the fields to request. Derived fields request
	    /// their inputs instead of themselves. The inputs for GDRSBHL and YYLRZZL are also
	    /// collected in extra_fields, and each entry later drives its own financial candle request.
	    /// extra_fields is always replaced with a new list, so the value passed in is ignored.
	    /// </summary>
	    void get_current_fields(ref List<Field> req_fields, ref List<Field> extra_fields) {
			extra_fields = new List<Field>();

			foreach (var it in current_fields) {
				if (it == QuoteField.CWGXSJ) {
					req_fields.Add(QuoteField.CWGXSJ);
				} else if (it == QuoteField.MGGJJ ){
					req_fields.Add(QuoteField.GJJ);
					req_fields.Add(QuoteField.total_capital_stock);
				} else if (it == QuoteField.MGXJL ){
					req_fields.Add(QuoteField.JYJE);
					req_fields.Add(QuoteField.ZGB);
                } else if (it == QuoteField.GDRSBHL)
                {
                    req_fields.Add(QuoteField.GDZS);
                    extra_fields.Add(QuoteField.GDZS);
				}else if( it == QuoteField.YYLRZZL ){
					req_fields.Add(QuoteField.ZYYWLR);
					extra_fields.Add(QuoteField.ZYYWLR);
				} else if (it == QuoteField.MGWFPLR) {
					req_fields.Add(QuoteField.WFPLR);
					req_fields.Add(QuoteField.total_capital_stock);
				} else {
                    // stop_brand is added at most once, and only for the four A/B markets when
                    // IsStopShow is set and the field has the rise_percentage ID. It goes in just
                    // before that field.
                    if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB) && _IsStopShow && it.FieldID == QuoteField.rise_percentage.FieldID) 
                    {//如果是沪深指数且不包含停牌见水印字段时 增添停牌见水印字段                       
                        if (!req_fields.Contains(QuoteField.stop_brand))
                        {
                            req_fields.Add(QuoteField.stop_brand);
                        }
                    }
					req_fields.Add(it);
				}
			}
		}

		/// <summary>
		/// Second step of the financial chain. The request's user_data holds the realtime snapshot
		/// and the extra fields from handle_realtime_request. The last candle's date_time is shown
		/// as CWGXSJ, and it anchors the target dates for the per-field history requests.
		/// </summary>
		void handle_cw_request(Requestor re, ReplyData dta) {
			var re_it = re.request_args as CandleRequestArgs;

			var it_data = re_it.user_data as
				Tuple<Dictionary<Field, FieldValue>, List<Field>>;

			var prev_data = it_data.Item1;
			var extra_fields = it_data.Item2;

			var data = dta as CandleReplyData;
            // With no candles there is no date to anchor on, so the requestor is handed back
            // without updating the grid.
            if (data.data.Count == 0)
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(re);
                return;
            }
            var CWGXSJ = data.data.Last()?[QuoteField.date_time];
            
            string CWGXSJString = CWGXSJ.ToString();
            Dictionary<Field, FieldValue> got = new Dictionary<Field, FieldValue>() { { QuoteField.CWGXSJ, (FieldValue)CWGXSJ } };
			Dispatcher.BeginInvoke(new Action(() => { _field_grid.update_data(got.ConvertToObjectDic(), false); })) ;

		    double GDZSQJ = 0;
            var GDZS = prev_data.Where(it => it.Key == QuoteField.GDZS);
            // Current values are taken from the realtime snapshot as trimmed strings. A missing
            // field becomes "--", which the sub-request handler treats as unusable because it
            // contains "-".
            string gdzsString = GDZS.Count() < 1 ? "--" : GDZS.First().Value.ToString().Trim();
            var ZYYWLR = prev_data.Where(it => it.Key == QuoteField.ZYYWLR);
            string zyywlrString = ZYYWLR.Count() < 1 ? "--" : ZYYWLR.First().Value.ToString().Trim();

            if (!string.IsNullOrEmpty(CWGXSJString) && !CWGXSJString.Contains("--"))
            {
                // Example: if the date string starts with 20230930, year is 2023. GDZSTime becomes
                // "20221231", the year-end before. ZYYWTime becomes "2022" plus the remaining
                // "0930", the same period one year earlier.
                int year = Int32.Parse(CWGXSJString.Substring(0, 4));
                GDZSQJ = year;
                GDZSQJ = GDZSQJ - 1;              
                int four = year - 1;
                var GDZSTime = GDZSQJ + "1231";
                var ZYYWTime = four + CWGXSJString.Substring(4, CWGXSJString.Length - 4);

                foreach (var it in extra_fields) {
				    var fs = new List<Field>();

				    fs.Add(QuoteField.date_time);
				    fs.Add(it);

			        // Each request asks for date_time plus one extra field. That way each reply
			        // holds exactly one of the two inputs, and the sub-request handler can tell
			        // them apart.
			        var ax = new CandleRequestArgs(security, Periods.candle_financial, "0", 0L,
                    new RightArgs { Status = RightStatus.no_right }, fs, true);
					// user_data is set before SendRequest. The reply handler returns early if it
					// finds no tuple in user_data.
					ax.user_data = new Tuple<string, string, string, string>(GDZSTime, gdzsString, ZYYWTime,zyywlrString);
					var kx1 = DataService.Current.Provider.SendRequest(ax);
					kx1.RequestReplied(handle_cw_request_sub_request);

					kx1.FailUI((a, data) => {
						MessageBox.Show(data.message);
						GC_Timer_Instance.GetInstance().AddNewRequest(a);
					});
				}

                if(extra_fields.Count > 0){
					_timer = new Timer() { Interval = 1000 };
					_timer.Elapsed += (sender, e) => {do_request();};
				}
			}

			GC_Timer_Instance.GetInstance().AddNewRequest(re);
		}

		object _deferred_lock = new object();
		private object _deferred_lock2 = new object();

        /// <summary>
        /// Final step of the financial chain. It finds the candle whose date_time equals the target
        /// date from the tuple, stores its value as the baseline, and computes the percentage
        /// change of the current value against it. For example, a current value of 1100 against a
        /// baseline of 1000 gives (1100-1000)/1000*100 = 10.
        /// </summary>
        void handle_cw_request_sub_request(Requestor r, ReplyData d)
        {
            CandleRequestArgs it = r.request_args as CandleRequestArgs;
            GC_Timer_Instance.GetInstance().AddNewRequest(r);
            var prev_args = it.user_data as Tuple<string, string, string, string>;
            if (prev_args == null)
            {
                return;
            }
            var GDZSTime = prev_args.Item1;
            var gdzsString = prev_args.Item2;
            var ZYYWTime = prev_args.Item3;
            var zYYWLRString = prev_args.Item4;
            // user_data is cleared once it has been read. A repeated reply for the same requestor
            // then hits the null check above and does nothing.
            it.user_data = null;

            var data = d as CandleReplyData;
            // Only the first candle's keys are checked to decide which of the two fields this
            // reply carries. An empty reply matches neither branch and leaves both flags at 0.
            var item = data.data.Count >= 1 ? data.data[0] : new Dictionary<Field, FieldValue>();
            var extra_dic = new Dictionary<Field, FieldValue>();
            int flagGDZS = 0;
            int flagYYLR = 0;

            lock (_deferred_lock)
            {
                if (item.Keys.Contains(QuoteField.GDZS))
                {
                    var FirstData = data.data.FirstOrDefault(q => q[QuoteField.date_time].ToString().Trim().Equals(GDZSTime));

                    var dynmaic_gdzs = FirstData?[QuoteField.GDZS];
                    // Returns without touching the grid when the matching row is missing or empty,
                    // or when either value contains "-". That covers the "--" placeholder and any
                    // negative number.
                    if (dynmaic_gdzs == null || string.IsNullOrEmpty(dynmaic_gdzs.ToString())
                        || dynmaic_gdzs.ToString().Contains("-") || gdzsString.ToString().Contains("-"))
                    {
                        return;
                    }
                    gdzs_history = double.Parse(dynmaic_gdzs.ToString());
                    // A zero baseline would divide by zero, so it shows an empty value instead.
                    // The flag is still set so the grid clears any earlier percentage.
                    if (gdzs_history == 0)
                    {
                        flagGDZS = 1;
                        extra_dic[QuoteField.GDRSBHL] = new FieldValue();
                        
                    }
                    else
                    {
                        double ADGDZS = double.Parse(gdzsString);
                        GDZSBHL = ((ADGDZS - gdzs_history) / gdzs_history)*100;
                        extra_dic[QuoteField.GDRSBHL] = new FieldValue(GDZSBHL);
                        flagGDZS = 1;
                    }
                }
                else if (item.Keys.Contains(QuoteField.ZYYWLR))
                {
                    var SecondData = data.data.FirstOrDefault(q => q[QuoteField.date_time].ToString().Trim().Equals(ZYYWTime));

                    var dynamic_zyywlr = SecondData?[QuoteField.ZYYWLR];                         
                    if (dynamic_zyywlr != null && !string.IsNullOrEmpty(dynamic_zyywlr.ToString()) && !dynamic_zyywlr.ToString().Contains("-") && !zYYWLRString.ToString().Contains("-"))
                    {
                        zyywlr_history = double.Parse(dynamic_zyywlr.ToString());
                        if (zyywlr_history == 0)
                        {
                            flagYYLR = 1;
                            extra_dic[QuoteField.YYLRZZL] = new FieldValue();                           
                        }
                        else
                        {
                            double ADZYYWLR = double.Parse(zYYWLRString);
                            ZYYWLRZZL = (ADZYYWLR - zyywlr_history) / zyywlr_history * 100;
                            extra_dic[QuoteField.YYLRZZL] = new FieldValue(ZYYWLRZZL);
                            flagYYLR = 1;
                        }
                    }
                }

            }
            // The grid is updated on the UI thread. The flags are captured by the lambda, so only
            // replies that produced a value reach update_data.
            Dispatcher.BeginInvoke(new Action(() =>
            {           
                lock (_deferred_lock)
                {
                    if (flagGDZS == 1 || flagYYLR == 1)
                    {
                        _field_grid.update_data(extra_dic.ConvertToObjectDic(), false);
                    }
                }            
            }));

        }

		/// <summary>
		/// Handles the realtime reply sent by do_request. The extra fields travel in user_data and
		/// are cleared after reading. The grid update is always queued to the UI thread. A
		/// financial candle request is started first when the reply includes CWGXSJ.
		/// </summary>
		void handle_realtime_request(Requestor Requestor, ReplyData data) {
			var re_it = Requestor.request_args as RealtimeRequestArgs;
            var extra_field = re_it.user_data as List<Field>;//传过来的字段

			re_it.user_data = null;

			var rep_data = data as RealtimeReplyData;
            
			if (rep_data.data.Count == 0) {
				GC_Timer_Instance.GetInstance().AddNewRequest(Requestor);
				return;
			}

			if (rep_data.data.ElementAt(0).Value.Any(it => it.Key == QuoteField.CWGXSJ)) {
				var prev_data = new Dictionary<Field, FieldValue>();
                // Both derived fields start as empty values. Until the candle chain fills them in,
                // the snapshot passed on never carries stale numbers for them.
                prev_data[QuoteField.GDRSBHL] = new FieldValue();
                prev_data[QuoteField.YYLRZZL] = new FieldValue();
                Security t;

				//保证锁内的运算不要耗费过多时间，以免产生死锁
				lock (_deferred_lock2) {
					// The reply may belong to an earlier security. When the current one is absent,
					// the chain stops here and the UI update below is skipped as well.
					if (!rep_data.data.ContainsKey(_security)) {
						GC_Timer_Instance.GetInstance().AddNewRequest(Requestor);
						return ;
					}

					// The security is copied inside the lock. The candle request then uses the
					// same security whose values were just copied, even if the property changes
					// afterwards.
					t = _security;

					foreach (var it in rep_data.data[_security]) {
						prev_data[it.Key] = it.Value;
					}
				}

				var req_fields = new List<Field>() { QuoteField.JLR};
				var ax = new CandleRequestArgs(t, Periods.candle_financial, "0", 0L,
					new RightArgs { Status = RightStatus.no_right }, req_fields, true);

				ax.user_data = new Tuple<Dictionary<Field, FieldValue>, List<Field>>(prev_data, extra_field);
				var kx2 = DataService.Current.Provider.SendRequest(ax);

				kx2.RequestReplied(handle_cw_request);
			}

			GC_Timer_Instance.GetInstance().AddNewRequest(Requestor);
			Dispatcher.BeginInvoke(new Action<RealtimeReplyData>(handle_cw_begininvoke), rep_data);
		}

		/// <summary>
		/// Runs on the UI thread. CWGXSJ is removed from the realtime data because that field is
		/// shown from the candle date instead. The reply dictionary itself is modified. If the
		/// security or transaction_amount is missing, the lookup throws and the catch ends the
		/// update without changes.
		/// </summary>
		void handle_cw_begininvoke(RealtimeReplyData reply)
		{
			try
			{
				lock (_deferred_lock2)
				{
					if (reply.data[_security].ContainsKey(QuoteField.CWGXSJ))
						reply.data[_security].Remove(QuoteField.CWGXSJ);

					_field_grid.update_data(reply.data[_security].ConvertToObjectDic(), false);
                    if (IsStateBar)//如果是状态栏要将实时推送更新的内容传过去                                        
                    {
                        StateBarEvent?.Invoke(_security, reply.data[_security][QuoteField.transaction_amount]);//创建StateBar实时事件                       
                    }
                    
                }
            }
			catch (Exception)
			{
				
			}
		}

		/// <summary>
		/// Sends the one-off realtime request. It returns null in commit mode, where data arrives
		/// through OnCommitDataReady, and in cache mode. In cache mode every requested field is
		/// written as bad_value, and nothing goes to the data service.
		/// </summary>
		Requestor do_request() {
			if (is_commit_request)
				return null;

			List<Field> req_fields = new List<Field>();
			List<Field> extra_fields = null;
			get_current_fields(ref req_fields, ref extra_fields);
		    RealtimeRequestArgs ax;
            
            if (_IsDataFromSuperTradeCache)
		    {            
		        var dic = new Dictionary<Field,FieldValue>();
		        foreach (var q in req_fields)
		        {
		            dic[q] = FieldValue.bad_value;
		        }
				//使用传入的超交易缓存中取值
                update_data(dic);
		        return null;
			}

            ax = new RealtimeRequestArgs(new Security[] { _security }, req_fields);		          
			
			// The extra fields ride along to handle_realtime_request, which passes them into the
			// financial candle chain.
			ax.user_data = extra_fields;
			var reqq = DataService.Current.Provider.SendRequest(ax);

			reqq.RequestReplied(handle_realtime_request);
			reqq.FailUI((a, data) => {
							MessageBox.Show(data.message);
							GC_Timer_Instance.GetInstance().AddNewRequest(a);
						});

			return reqq;
		}

		/// <summary>
		/// Opens the push subscription. Any earlier subscriptor is cancelled first, so only one is
		/// ever active. Returns null in cache mode.
		/// </summary>
		GenericSubscriptor do_subscription() {

		    if (_IsDataFromSuperTradeCache)
		    {
                return null;
		    }

            List<Field> req_fields = new List<Field>();
			List<Field> extra_fields = new List<Field>();
			get_current_fields(ref req_fields, ref extra_fields);
			var ax = new GenericSubscriptionArgs("security_brief_module.do_sub", _security, req_fields);

			if (brief_subscriptor != null) {
				brief_subscriptor.Cancel();
				brief_subscriptor = null;
			}
			
			var subber = DataService.Current.Provider.SendSubscription(ax) as GenericSubscriptor;

			subber.SetPushHandlerByUiThread((_, data) => {
				var handler = data as GenericSubscribePushData;

				// Pushes are ignored unless they carry exactly one record, which is taken as the
				// current security's.
				if (handler.data.Count != 1)
					return;

				var it = handler.data.First();
                // Recomputes GDRSBHL from the pushed value and the stored baseline. Empty values
                // or values containing "-" clear the field instead of producing a number.
                if (it.ContainsKey(QuoteField.GDZS))
                {
                    //动态股东人数计算
                    var dynmaic_gdzs = it[QuoteField.GDZS];                                       
                    string ADGDZS = dynmaic_gdzs.ToString();
                   if (!string.IsNullOrEmpty(ADGDZS) && !ADGDZS.Contains("-"))
                    { 
                        double ADgdzs = double.Parse(ADGDZS);                    
                        if (gdzs_history == 0)
                        {
                            it[QuoteField.GDRSBHL] = new FieldValue();                       
                        }
                        else
                        {
                            GDZSBHL = ((ADgdzs - gdzs_history) / gdzs_history)*100;
                            it[QuoteField.GDRSBHL] = new FieldValue(GDZSBHL);
                        }
                    }
                    else
                    {
                        it[QuoteField.GDRSBHL] = new FieldValue();
                    }
                }
                
                 if (it.ContainsKey(QuoteField.ZYYWLR))
                    {
                        var  dynmaic_zyywlr = it[QuoteField.ZYYWLR];
                        string ADDYNAMIC_ZYYWLR = dynmaic_zyywlr.ToString();
                        if (!string.IsNullOrEmpty(ADDYNAMIC_ZYYWLR) && !ADDYNAMIC_ZYYWLR.Contains("-"))
                        {
                            double ADZYYWLR = double.Parse(ADDYNAMIC_ZYYWLR);
                            if (zyywlr_history == 0)
                            {
                                it[QuoteField.YYLRZZL] = new FieldValue();  
                            }
                            else
                            {
                                ZYYWLRZZL = (ADZYYWLR - zyywlr_history) / zyywlr_history * 100;
                                it[QuoteField.YYLRZZL] = new FieldValue(ZYYWLRZZL);
                            }
                    }
                        else
                        {
                            it[QuoteField.YYLRZZL] = new FieldValue();
                        }
                }

               
                if (it.ContainsKey(QuoteField.CWGXSJ))
					it.Remove(QuoteField.CWGXSJ);

				// Unlike the realtime path, pushes pass true to update_data.
				_field_grid.update_data(it.ConvertToObjectDic(), true);
                if (IsStateBar)//如果是状态栏要将实时推送更新的内容传过去                                        
                {
                    StateBarEvent?.Invoke(_security, it[QuoteField.transaction_amount]);//创建StateBar实时事件                       
                }

			});

			return subber;
		}

		/// <summary>
		/// Applies a layout. The grid is rebuilt only when its row or column count differs;
		/// otherwise only the labels are reset. offline8 boards use a separate reset method.
		/// </summary>
		public SecurityFieldAndLayouts fields_and_layouts {
			set {
				current_fields = value.Fields;
				_field_grid.IsPriceChangeFlash = value.IsShowPriceBackgroundFlash;
				_field_grid.IsNeedPush = value.IsNeedPush;
				
				if (_field_grid.ActualGrid?.ColumnDefinitions.Count != value.LabelLayout.column_count
				    || _field_grid.ActualGrid?.RowDefinitions.Count != value.LabelLayout.row_count)
				{

				    if (value.isWhereFrom == BriefBoardType.offline8)
				    {
				        _field_grid.reset_labels_and_gridNormal(value.LabelLayout.column_count,
				            value.LabelLayout.row_count, current_fields, value.LabelLayout.label_configs,
				            value.isWhereFrom);
				    }
				    else
				    {
                        _field_grid.ResetLabelsAndGrid(value.LabelLayout.column_count,
				            value.LabelLayout.row_count, current_fields, value.LabelLayout.label_configs);
                    }

				} else {
					_field_grid.reset_labels(current_fields, value.LabelLayout.label_configs);
				}

				//如果字段列表中包含动态市盈率，就应加上每股税后利润
				if (current_fields == null)
					return;

				// From here the caller's own list is changed, because the cast does not copy it.
				// Fields that are not a List<Field> are left unchanged. These additions come after
				// the grid layout above has already used the list.
				var current_fields_temp = current_fields as List<Field>;
				if (current_fields_temp == null)
					return;

                current_fields_temp.Add(QuoteField.prev_close);                

                // Removes every zero placeholder field, including any added before this line.
                current_fields_temp.RemoveAll(remove_zero_predic);
                
                // When dynamic_price_earning_ratio is present, dynamic_earnings_per_share is
                // requested as well. It is appended after the labels were built, so it is
                // requested without a label of its own.
                if (current_fields_temp.IndexOf(QuoteField.dynamic_price_earning_ratio) >= 0) {
					current_fields_temp.Add(QuoteField.dynamic_earnings_per_share);
				}
            }
		}

		/// <summary>
		/// When set, do_request sends nothing and the grid is filled only through
		/// OnCommitDataReady.
		/// </summary>
		bool is_commit_request = false;
		public bool IsCommitRequest {
			get { return is_commit_request; }
			set { is_commit_request = value; }
		}

		private bool _IsDataFromSuperTradeCache = false;
		public bool IsDataFromSuperTradeCache
		{
		    get { return _IsDataFromSuperTradeCache; }
		    set { _IsDataFromSuperTradeCache = value; }
		}

        public event StateBarHandler StateBarEvent;
        #region 超交易的回放
        /// <summary>
        /// Setting this reads the cache for the current security at that time and shows the result.
        /// Only current fields that are QuoteField instances are asked for.
        /// </summary>
        private DateTime _CurTime = DateTime.MinValue;
        public DateTime CurTime
		{
			get
			{
				return _CurTime;
			}
			set
			{
				_CurTime = value;

				var data = SuperTradeCache.instance.GetData(_security, value, current_fields?.OfType<QuoteField>().ToList());
				update_data(data);
			}
		}
        #endregion
		  
        private void update_data(Dictionary<Field, FieldValue> data)
        {           
            _field_grid.update_data(data.ConvertToObjectDic(), false);            
        }

        /// <summary>
        /// Predicate for RemoveAll in the layout setter. It matches only QuoteField.zero.
        /// </summary>
        private bool remove_zero_predic(Field field)
        {
            if (field.Equals(QuoteField.zero))
            {
                return true;
            }
            return false;
        }
        public override WidgetLayout CreateDefaultLayout() {
			return new WidgetLayout(){ Content = _field_grid };
		}

		/// <summary>
		/// Does nothing for a bad security. Stopping first cancels any earlier request and
		/// subscription, so a restart never leaves two feeds running. The subscription is opened
		/// only when the grid needs pushes.
		/// </summary>
		public override void StartDataFeed() {
			if (_security.IsBad)
				return;

			try {
				StopDataFeed();
				brief_requestor = do_request();

				if (_field_grid.IsNeedPush)
				{
				    brief_subscriptor = do_subscription();
				}
			} catch (Exception) {}
		}

		public override void StopDataFeed() {
			if (brief_subscriptor != null) {
				brief_subscriptor.Cancel();
				brief_subscriptor = null;
			}

			if (brief_requestor != null) {
				brief_requestor.Cancel();
				brief_requestor = null;
			}
		}

		/// <summary>
		/// Restarts only for a two-character market string found starting at the second character
		/// of the security's market name. For example, "AB" would match a market named "XAB".
		/// </summary>
		public override void MarketChanged(string market) {
			if (market.Length == 2 && !_security.IsBad) {
				if (_security.Market.ToString().IndexOf(market) == 1)
					RestartDataFeed();
			}
		}

		/// <summary>
		/// Only applies data in commit mode, and only the entry for the current security.
		/// </summary>
		public void OnCommitDataReady(Dictionary<Security, Dictionary<Field, object>> data) {
			if (is_commit_request && data.ContainsKey(_security)) {
				_field_grid.update_data(data[_security], false);
			}
		}

		/// <summary>
		/// When true, both the realtime path and the push path raise StateBarEvent with the
		/// security's transaction_amount.
		/// </summary>
		bool _IsStateBar=false;
		public bool IsStateBar
        {
            get
            {
                return _IsStateBar;
            }
            set
            {
                _IsStateBar = value;
            }
        }

        public double GetHeight()
        {
            return ActualHeight;

        }
    }
}
