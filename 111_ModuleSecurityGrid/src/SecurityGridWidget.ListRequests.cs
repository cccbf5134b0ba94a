/*
 * Loads and refreshes the rows of the security grid. Assigning the securities collection cancels
 * the live subscription and any outstanding requests, then asks the cache for the visible list,
 * with separate branches for some blocks. The subscription pushes field changes into the cache and
 * queues them on the UI dispatcher, while Push_ui writes cell changes into table rows and arms a
 * one-shot timer that calls request_securites. Other request methods fetch block lists, have them
 * sorted and paged by the provider, and pass each page to done_realy_data. A per-user custom table
 * is created or changed over HTTP and then queried for a ratio that is reported through
 * UpdateAvgHandle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Weldalio.Core;
namespace Module.SecurityGrid
{
	public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
	{
		public ICollection<Security> securities
		{
			get
			{
				return _securities;
			}
			set
			{
				// The new value is stored before any check, so it is kept even when the widget is
				// hidden or has no server fields to request.
				_securities = value;
				if (!base.IsVisible)
				{
					return;
				}
				// The cache and the old subscription are stopped before anything new is requested,
				// so updates for the previous list cannot arrive after the switch.
				this.cache.StopData();
				if (this.data_subscriptor != null)
				{
					this.data_subscriptor.Cancel();
					this.data_subscriptor = null;
				}
				// Only fields that are not local are sent to the provider. With none left, nothing
				// is requested.
				List<Field> list = (from item in this.fields
				where !item.IsLocal()
				select item).ToList<Field>();
				if (list.Count <= 0)
				{
					return;
				}
				if (this._securities == null || this._securities.Count <= 0)
				{
					this.empty_security_grid();
					return;
				}
				// The rise ratio is fetched at most until the custom table has been checked. Force
				// is passed so the query runs without checking the securities collection.
				if (!this.isHasCheckTable && this.weldalio_func == weldalio_function.WELDALIO_FIRST_RISE_VALUE)
				{
					this.GetRisePercentage(true);
				}
				if (this._block.Equals(Blocks.my_favourite))
				{
					// For the favourites block, repeated securities are dropped. The result is
					// still a List, which find_security_index relies on.
					this._securities = this._securities.Distinct<Security>().ToList<Security>();
				}
				if (this.is_first_requset && this.is_first_requset_selected_first)
				{
					this.data_grid.SelectedIndex = 0;
					this.is_first_requset = false;
				}
				if (this.is_set_main_focus_control)
				{
					this.data_grid.Focus();
					this.is_set_main_focus_control = false;
				}
				// When there is no follow code, the selected security is cast to linked widgets.
				// Otherwise the follow code's row is selected, and holding Left Ctrl or Left Shift
				// extends this to a multiple selection.
				if (this.followcode.IsBad)
				{
					Security security = this.get_selected_security();
					if (!security.IsBad)
					{
						base.cast_security(security);
					}
				}
				else
				{
					this.data_grid.SelectedIndex = this.find_security_index(this.followcode);
					if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
					{
						this.handle_multiSecurities();
					}
				}
				if (this.data_requestor != null)
				{
					this.data_requestor.Cancel();
					this.data_requestor = null;
				}
				if (this.iwencai_requestor != null)
				{
					this.iwencai_requestor.Cancel();
					this.iwencai_requestor = null;
				}
				// The collection sent to the cache can differ from _securities: the index futures
				// branch replaces it with a copy that has extra securities.
				ICollection<Security> collection = this._securities;
				if (this._block.Equals(Blocks.china_hongkong_compare))
				{
					// This block returns here, so cache.RequestData is never called for it.
					this.request_compare_securites();
					return;
				}
				if (this._block.Equals(Blocks.index_futures))
				{
					// Any of these two fields missing from the request list is appended. The three
					// extra securities go only into the request copy, so they never become grid
					// rows.
					QuoteField[] source = new QuoteField[]
					{
						QuoteField.pre_settlement,
						QuoteField.latest
					};
					List<Security> collection2 = new List<Security>
					{
						Security.FromString("USHI1B0016"),
						Security.FromString("USHI1B0905"),
						Security.FromString("USZI399300")
					};
					foreach (QuoteField item in from item in source
					where !list.Contains(item)
					select item)
					{
						list.Add(item);
					}
					collection = new List<Security>();
					(collection as List<Security>).AddRange(this._securities);
					(collection as List<Security>).AddRange(collection2);
				}
				else if (this.is_futures_stock_link)
				{
					this.request_futures_link_stock(this._local_securities);
					if (list.Contains(QuoteField.AGGLZT))
					{
						// AGGLZT is dropped from the request list when futures are linked to
						// stocks.
						list.Remove(QuoteField.AGGLZT);
					}
				}
				this.cache.RequestData(collection, list);
				return;
			}
		}

		/// <summary>
		/// Replaces the push subscription for the current securities and fields. It does nothing
		/// while hidden or when either collection is empty.
		/// </summary>
		private void do_sub_subscribe()
		{
			ICollection<Field> fields = this.fields;
			if (fields.Count <= 0 || this.securities.Count <= 0 || !base.IsVisible)
			{
				return;
			}
			// AGGLZT is removed from the collection returned by the fields getter itself, not from
			// a copy.
			if (fields.Contains(QuoteField.AGGLZT))
			{
				fields.Remove(QuoteField.AGGLZT);
			}
			GenericSubscriptionArgs args = new GenericSubscriptionArgs("SecurityGridModule.do_sub_subscribe", this.securities, fields);
			// The previous subscriptor is cancelled first, so at most one push handler feeds this
			// grid.
			if (this.data_subscriptor != null)
			{
				this.data_subscriptor.Cancel();
				this.data_subscriptor = null;
			}
			this.data_subscriptor = (DataService.Current.Provider.SendSubscription(args) as GenericSubscriptor);
			this.data_subscriptor.SetPushHandler(delegate(Subscriptor sender, PushData data)
			{
				GenericSubscribePushData genericSubscribePushData = data as GenericSubscribePushData;
				List<CellChangeData> list = new List<CellChangeData>();
				// Each pushed row names its security through the full_code field. The cache merges
				// the row and returns the changed cells, which are queued together onto the UI
				// thread as one batch.
				foreach (Dictionary<Field, FieldValue> dictionary in genericSubscribePushData.data)
				{
					Security security = Security.FromString(dictionary[QuoteField.full_code].ValueAs<string>());
					list.Add(this.cache.update_single_security_push_data(security, dictionary));
				}
				this.cache.add_dipacher_operation(base.Dispatcher.BeginInvoke(this.push_ui_cellchanged, new object[]
				{
					list
				}));
			});
		}

		/// <summary>
		/// Builds the identifier of the custom table: "h" plus the block id in lowercase hex,
		/// left-padded with zeros to six characters in total. For example, id 255 gives "ff", so
		/// three zeros are added to make "h000ff". Ids with five or more hex digits get no padding.
		/// Without a block the value is "h00001", or "h00002" when isNew is set.
		/// </summary>
		public string indexid
		{
			get
			{
				string text = "h00001";
				if (!this._block.IsBad)
				{
					text = "h";
					string text2 = Convert.ToString(this.block.id, 16);
					int num = Math.Max(0, 6 - text2.Length - 1);
					for (int i = 0; i < num; i++)
					{
						text += "0";
					}
					text += text2;
				}
				else if (this.isNew)
				{
					text = "h00002";
				}
				return text;
			}
		}

		/// <summary>
		/// Sends the current securities to the custom-table endpoint, with Action naming the
		/// operation ("create" or "change" as called from GetRisePercentage). Codes are grouped by
		/// market into a "MARKET(code,code);MARKET(code)" string. For example, two codes in one
		/// market and one in another give "M1(a,b);M2(c)".
		/// </summary>
		public void ActionSecuritiesToCustomTable(string Action)
		{
			string valueOf = DataService.Current.auth_info.Passport.ValueOf("userid");
			string indexid = this.indexid;
			Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
			// A null collection sends nothing. An empty one still sends a request, with an empty
			// security string.
			if (this._securities == null)
			{
				return;
			}
			foreach (Security security in this._securities)
			{
				string key = security.market.ToString();
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, new List<string>());
				}
				dictionary[key].Add(security.code.ToString());
			}
			string text = string.Empty;
			foreach (KeyValuePair<string, List<string>> keyValuePair in dictionary)
			{
				string text2 = string.Empty;
				foreach (string text3 in keyValuePair.Value)
				{
					if (!string.IsNullOrEmpty(text2))
					{
						text2 += ",";
					}
					text2 += text3;
				}
				if (!string.IsNullOrEmpty(text))
				{
					text += ";";
				}
				text += string.Format("{0}({1})", keyValuePair.Key, text2);
			}
			http_RequestArgs http_RequestArgs = new http_RequestArgs(string.Format(this.CreateUrl, valueOf, indexid, text, Action));
			this.custom_requestor = DataService.Current.Provider.SendRequest(http_RequestArgs);
			this.custom_requestor.DoneUI(delegate(Requestor sender, ReplyData e)
			{
				GC_Timer_Instance.GetInstance().AddNewRequest(sender);
				// Once the table exists, the first-rise function queries the ratio again. That
				// call passes false, so it is skipped if the grid is empty.
				if (!this.isHasCreateTable)
				{
					this.isHasCreateTable = true;
				}
				if (this.weldalio_func == weldalio_function.WELDALIO_FIRST_RISE_VALUE)
				{
					this.GetRisePercentage(false);
				}
			});
		}

		/// <summary>
		/// Queries the custom table for the columns "1,6,10" and reports a ratio through
		/// UpdateAvgHandle. Force skips the check for an empty securities collection.
		/// </summary>
		public void GetRisePercentage(bool Force)
		{
			if (!Force && (this.securities == null || this.securities.Count == 0))
			{
				return;
			}
			string valueOf = DataService.Current.auth_info.Passport.ValueOf("userid");
			string indexid = this.indexid;
			string url = this.QueryUrl;
			object[] array = new object[4];
			array[0] = valueOf;
			array[1] = indexid;
			array[2] = "1,6,10";
			int num = 3;
			var id = this;
			// tempid is incremented on every call and sent as the fourth URL argument, so repeated
			// queries never carry the same value.
			int num2 = id.tempid + 1;
			id.tempid = num2;
			array[num] = num2.ToString();
			http_RequestArgs http_RequestArgs = new http_RequestArgs(string.Format(url, array));
			this.base_requestor = DataService.Current.Provider.SendRequest(http_RequestArgs);
			this.base_requestor.DoneUI(delegate(Requestor sender, ReplyData e)
			{
				http_ReplyData http_ReplyData = e as http_ReplyData;
				GC_Timer_Instance.GetInstance().AddNewRequest(sender);
				// The first reply only checks whether the table exists. A "not found" reply
				// creates it, any other reply changes it to the current list, and the ratio is
				// read on a later call.
				if (!this.isHasCheckTable)
				{
					if (http_ReplyData.data.Trim().Equals("") && this.UpdateAvgHandle != null && this.UpdateAvgHandle.GetInvocationList().Count<Delegate>() != 0)
					{
						// -99999.0 is the value passed to UpdateAvgHandle when no usable ratio
						// exists.
						this.UpdateAvgHandle(-99999.0);
					}
					if (http_ReplyData.data.Contains("ud-index not found"))
					{
						this.ActionSecuritiesToCustomTable("create");
						this.isHasCheckTable = true;
						return;
					}
					this.ActionSecuritiesToCustomTable("change");
					this.isHasCheckTable = true;
					this.isHasCreateTable = true;
					return;
				}
				else
				{
					// The reply is read as two lines: column ids, then values in the same order.
					// The value under "6" becomes the base and the value under "10" the comparison
					// value.
					string[] array2 = http_ReplyData.data.Split(new char[]
					{
						'\n'
					});
					if (array2.Length > 1)
					{
						string[] array3 = array2[0].Split(new char[]
						{
							','
						});
						string[] array4 = array2[1].Split(new char[]
						{
							','
						});
						double num3 = 0.0;
						double num4 = 0.0;
						int num5 = 0;
						foreach (string text in array3)
						{
							if (text == "6")
							{
								double.TryParse(array4[num5], out num3);
							}
							else if (text == "10")
							{
								double.TryParse(array4[num5], out num4);
							}
							num5++;
						}
						if (this.UpdateAvgHandle != null && this.UpdateAvgHandle.GetInvocationList().Count<Delegate>() != 0)
						{
							double obj;
							// A failed parse leaves the value at 0, so a missing or zero base also
							// reports -99999.0. Example: base 10.0 and value 11.5 give (11.5 −
							// 10.0) / 10.0 = 0.15.
							if (double.IsNaN(num4) || double.IsNaN(num3) || num3 <= 0.0)
							{
								obj = -99999.0;
							}
							else
							{
								obj = (num4 - num3) / num3;
							}
							this.UpdateAvgHandle(obj);
						}
					}
					return;
				}
			});
		}

		/// <summary>
		/// Writes a batch of pushed cell changes into their rows, then schedules a refresh if none
		/// is pending.
		/// </summary>
		private void Push_ui(List<CellChangeData> ChangedList)
		{
			if (ChangedList == null)
			{
				return;
			}
			try
			{
				foreach (CellChangeData cellChangeData in ChangedList)
				{
					Security security = cellChangeData.security;
					int row_index = this.find_security_index(security);
					// A security with no row ends the whole method, so later changes in the batch
					// and the timer setup below are skipped.
					if (row_index >= this.data_table.Rows.Count || row_index < 0)
					{
						return;
					}
					DataRow dataRow = this.data_table.Rows[row_index];
					dataRow.BeginEdit();
					if (this.is_has_index)
					{
						// The row number is counted from the first visible row. With visible_begin
						// 20, row 3 shows "24".
						dataRow[0] = new CellData((this.visible_begin + 1 + row_index).ToString(), "Brush.Text", ImageType.IMAGE_ID);
					}
					this.cache.UpdateTableRow(security, dataRow, this.data_table.fields, cellChangeData.fields);
					dataRow.EndEdit();
				}
				// A new timer is created only once. After that the backup reference is reused.
				// Change(8000, -1) fires the timer once, 8 seconds later, and while _timer is set,
				// further pushes do not push the deadline back.
				if (this._timer == null)
				{
					if (this._bktimer != null)
					{
						this._timer = this._bktimer;
					}
					else
					{
						this._timer = new Timer(new TimerCallback(this.timer_request));
						this._bktimer = this._timer;
					}
					if (this._timer != null)
					{
						this._timer.Change(8000, -1);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Asks the provider to sort the given list by the current sort field and order and return
		/// only the page from visible_begin of portview_size rows. The reply's total sets the
		/// scrollbar range.
		/// </summary>
		private void do_jgc_secuities(List<Security> jgc_securities)
		{
			short portview_size = (short)this.manager.portview_size;
			Misc.sort_args<Field> sargs = Misc.sort_args.make_sort_args(this.visible_begin, (int)portview_size, this.sort_order_type, this.sort_field);
			SortedSecurityListRequestArgs args = new SortedSecurityListRequestArgs(jgc_securities, sargs);
			DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor requestor, ReplyData data)
			{
				SortedCollectionReplyData sortedCollectionReplyData = data as SortedCollectionReplyData;
				this.set__scrollbar_maxvalue(sortedCollectionReplyData.total);
				this.done_realy_data(sortedCollectionReplyData.securities);
				if (requestor != null)
				{
					requestor.Cancel();
				}
			});
		}

		/// <summary>
		/// Only the path that waits for the service's reply stores the list in _local_securities. A
		/// reply that arrives after the widget was hidden is ignored.
		/// </summary>
		private void request_jgc_securites()
		{
			if ((short)this.manager.portview_size < 0)
			{
				return;
			}
			if (jgc_data_sevice.instance.is_empty())
			{
				jgc_data_sevice.instance.do_jgc_request();
				jgc_data_sevice.instance.jgc_securities_done_ui(delegate(List<Security> security_list)
				{
					if (!base.IsVisible)
					{
						return;
					}
					this.do_jgc_secuities(security_list);
					this._local_securities = security_list;
				});
				return;
			}
			this.do_jgc_secuities(jgc_data_sevice.instance.securities);
		}

		/// <summary>
		/// Registers the reply handler and then sends the request. The handler stores the list and
		/// fetches the sorted visible page the same way as do_jgc_secuities.
		/// </summary>
		private void request_today_focus_securites()
		{
			FocusBlockDataSevice.instance.today_done_ui(delegate(List<Security> security_list)
			{
				this._local_securities = security_list;
				short portview_size = (short)this.manager.portview_size;
				Misc.sort_args<Field> sargs = Misc.sort_args.make_sort_args(this.visible_begin, (int)portview_size, this.sort_order_type, this.sort_field);
				SortedSecurityListRequestArgs args = new SortedSecurityListRequestArgs(security_list, sargs);
				DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor requestor, ReplyData data)
				{
					SortedCollectionReplyData sortedCollectionReplyData = data as SortedCollectionReplyData;
					this.set__scrollbar_maxvalue(sortedCollectionReplyData.total);
					this.done_realy_data(sortedCollectionReplyData.securities);
					if (requestor != null)
					{
						requestor.Cancel();
					}
				});
			});
			FocusBlockDataSevice.instance.do_today_focus_request();
		}

		/// <summary>
		/// Same flow as request_today_focus_securites, using the recent-block request of the same
		/// service.
		/// </summary>
		private void request_recent_block_securites()
		{
			FocusBlockDataSevice.instance.recent_done_ui(delegate(List<Security> security_list)
			{
				this._local_securities = security_list;
				short portview_size = (short)this.manager.portview_size;
				Misc.sort_args<Field> sargs = Misc.sort_args.make_sort_args(this.visible_begin, (int)portview_size, this.sort_order_type, this.sort_field);
				SortedSecurityListRequestArgs args = new SortedSecurityListRequestArgs(security_list, sargs);
				DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor requestor, ReplyData data)
				{
					SortedCollectionReplyData sortedCollectionReplyData = data as SortedCollectionReplyData;
					this.set__scrollbar_maxvalue(sortedCollectionReplyData.total);
					this.done_realy_data(sortedCollectionReplyData.securities);
					if (requestor != null)
					{
						requestor.Cancel();
					}
				});
			});
			FocusBlockDataSevice.instance.do_recent_focus_request();
		}

		/// <summary>
		/// Requests the exchange rate through one reference security, then sorts the stock list
		/// locally with that rate and shows the visible slice.
		/// </summary>
		private void request_compare_exchange_rate_sort_securites()
		{
			List<Security> list = china_hongkong_compare_data.instance.all_security_list;
			List<Field> list2 = new List<Field>();
			list2.Add(QuoteField.full_code);
			list2.Add(QuoteField.latest);
			list2.Add(QuoteField.exchange_rate);
			list.Add(new Security((Market)"USHI", (Code)"1A0001"));
			RealtimeRequestArgs args = new RealtimeRequestArgs(list, list2);
			if (this.data_requestor != null)
			{
				this.data_requestor.Cancel();
				this.data_requestor = null;
			}
			this.data_requestor = DataService.Current.Provider.SendRequest(args);
			this.data_requestor.DoneUI(delegate(Requestor requestor, ReplyData data)
			{
				Dictionary<Security, Dictionary<Field, FieldValue>> dictionary = (data as RealtimeReplyData).data;
				FieldValue bad_value = FieldValue.bad_value;
				Dictionary<Field, FieldValue> dictionary2;
				// Nothing is shown unless the reference security's reply has an exchange rate. A
				// rate that is not numeric leaves _local_securities as an empty list.
				if (dictionary.TryGetValue(new Security((Market)"USHI", (Code)"1A0001"), out dictionary2) && dictionary2.TryGetValue(QuoteField.exchange_rate, out bad_value))
				{
					List<Security> list3 = new List<Security>();
					this._local_securities = list3;
					double num = 0.0;
					if (bad_value.TryValueAs(out num))
					{
						list3.AddRange(china_hongkong_compare_data.instance.stock_list);
						list3.Sort(new extrange_list_comparer(num, dictionary, this.sort_order_type == Misc.sort_order.ASCENDING));
						// The slice is clamped to the list end. For example, 50 stocks,
						// visible_begin 40 and a 20-row viewport give rows 40 to 49.
						this.done_realy_data(list3.GetRange(this.visible_begin, Math.Max(0, Math.Min(list3.Count - this.visible_begin, (int)(short)this.manager.portview_size))));
					}
				}
				if (requestor != null)
				{
					requestor.Cancel();
				}
			});
		}

		/// <summary>
		/// Sorts the Hong Kong side of the compare list on the provider. When the sort field's id
		/// equals the unsigned negation of latest's id, the sort uses latest. Every other sort
		/// field falls back to rise_percentage. The reply is handled by en.
		/// </summary>
		private void request_compare_hk_sort_securites()
		{
			List<Security> list = china_hongkong_compare_data.instance.stock_list;
			list = china_hongkong_compare_data.instance.get_hk_security_list(list);
			Field field = this.sort_field;
			if (field.id.Equals(0u - QuoteField.latest.id))
			{
				field = QuoteField.latest;
			}
			else
			{
				field = QuoteField.rise_percentage;
			}
			Misc.sort_args<Field> sargs = Misc.sort_args.make_sort_args(this.visible_begin, (int)(short)this.manager.portview_size, this.sort_order_type, field);
			SortedSecurityListRequestArgs args = new SortedSecurityListRequestArgs(list, sargs);
			this.security_list_requestor = DataService.Current.Provider.SendRequest(args);
			this.security_list_requestor.DoneUI(new RequestRepliedEventHandler(this.en));
		}

		/// <summary>
		/// Requests quote and exchange-rate fields for the paired securities of the current list,
		/// plus the reference security, and passes the reply to
		/// update_multiple_security_data_related.
		/// </summary>
		private void request_compare_securites()
		{
			List<Field> list = new List<Field>();
			list.Add(QuoteField.full_code);
			list.Add(QuoteField.security_name);
			list.Add(QuoteField.prev_close);
			list.Add(QuoteField.latest);
			list.Add(QuoteField.rise_percentage);
			list.Add(QuoteField.exchange_rate);
			List<Security> list2 = china_hongkong_compare_data.instance.get_all_security_list(this.securities);
			list2.Add(new Security((Market)"USHI", (Code)"1A0001"));
			RealtimeRequestArgs args = new RealtimeRequestArgs(list2, list);
			this.data_requestor = DataService.Current.Provider.SendRequest(args);
			this.data_requestor.DoneUI(delegate(Requestor requestor, ReplyData data)
			{
				RealtimeReplyData realtimeReplyData = data as RealtimeReplyData;
				this.update_multiple_security_data_related(realtimeReplyData.data);
				GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
			});
		}

		/// <summary>
		/// Runs on a pool thread and moves the work to the UI dispatcher at Send priority. Clearing
		/// _timer there lets the next push arm a new refresh. The refresh is skipped while
		/// is_need_request_after_repeat_keydown is set.
		/// </summary>
		private void timer_request(object obj)
		{
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				if (this._timer == null)
				{
					return;
				}
				this._timer = null;
				if (this.is_need_request_after_repeat_keydown)
				{
					return;
				}
				this.request_securites();
			}), DispatcherPriority.Send, new object[0]);
		}

		private void update_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data)
		{
			this.update_local_field_single_security_data(replied_security, fields_data, false);
		}

		/// <summary>
		/// Requires securities to be a List&lt;Security&gt;. Matching uses Security equality, and
		/// -1 means the security has no row.
		/// </summary>
		private int find_security_index(Security code)
		{
			return (this.securities as List<Security>).IndexOf(code);
		}

		/// <summary>
		/// Writes one security's field values into its row. is_push limits which cells change: the
		/// row number is left alone, and empty pushed values are skipped so the old text stays.
		/// </summary>
		private void update_local_field_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data, bool is_push)
		{
			int num = this.find_security_index(replied_security);
			if (num < 0 || num >= this.data_table.Rows.Count)
			{
				return;
			}
			DataRow dataRow = this.data_table.Rows[num];
			dataRow.BeginEdit();
			if (this.is_has_index && !is_push && this.head_list.Length != 0)
			{
				dataRow[0] = new CellData((this.visible_begin + 1 + num).ToString(), "Brush.Text", ImageType.IMAGE_ID);
			}
			if (this.SecurityNameLabelsDic.Keys.Contains(num))
			{
				this.SecurityNameLabelsDic[num].security = replied_security;
			}
			foreach (KeyValuePair<Field, FieldValue> keyValuePair in fields_data)
			{
				Field field = keyValuePair.Key;
				int num2 = -1;
				// A field's column is found by comparing it with each header's Tag. Except for
				// IwencaiField, the header's own field instance is then used for conversion.
				foreach (KeyValuePair<int, DataGridColumn> keyValuePair2 in this._column_index)
				{
					Field field2 = (keyValuePair2.Value.Header as DataGridColumnHeader).Tag as Field;
					if (field2.Equals(field))
					{
						num2 = keyValuePair2.Key;
						if (field is IwencaiField)
						{
							break;
						}
						field = field2;
						break;
					}
				}
				if (num2 >= 0)
				{
					// Formats and colours come from the column's header definition. A column index
					// beyond head_list falls back to the first entry.
					RelatedQuotationDefinition relatedQuotationDefinition2 = this.head_list[0];
					if (num2 <= this.head_list.Length - 1)
					{
						relatedQuotationDefinition2 = this.head_list[num2];
					}
					if (is_push && string.IsNullOrEmpty(keyValuePair.Value.ToString()))
					{
						continue;
					}
					Field field_arg = field;
					if (num2 < dataRow.Table.Columns.Count)
					{
						CellData cellData = new CellData(FieldTextConverter.Convert(replied_security, field_arg, fields_data, relatedQuotationDefinition2.m_format), FieldColorKeyCoverter.Convert(replied_security, field_arg, fields_data, relatedQuotationDefinition2.m_color), ImageType.IMAGE_ID);
						dataRow[num2] = cellData;
						// For the AI similarity block, the overlap value drives the row's radio
						// button. It is changed only when its state differs, and
						// is_mouse_click_checked is cleared first.
						if (this._block.Equals(Blocks.ai_similiarty_type) && field_arg.id.Equals(QuoteField.AISimiliartyIsOverlap.id) && this.list_radio.Count > num)
						{
							if (cellData.value == "True")
							{
								bool? isChecked = this.list_radio[num].IsChecked;
								bool flag = false;
								if (isChecked.GetValueOrDefault() == flag & isChecked != null)
								{
									this.is_mouse_click_checked = false;
									this.list_radio[num].IsChecked = new bool?(true);
								}
							}
							else
							{
								bool? isChecked = this.list_radio[num].IsChecked;
								bool flag = true;
								if (isChecked.GetValueOrDefault() == flag & isChecked != null)
								{
									this.is_mouse_click_checked = false;
									this.list_radio[num].IsChecked = new bool?(false);
								}
							}
						}
					}
				}
			}
			dataRow.EndEdit();
		}

		/// <summary>
		/// Replaces the bracketed timestamp in a matching Iwencai header's name and updates its
		/// text block and tooltip. It returns true on the first header updated.
		/// </summary>
		private bool update_Iwencai_header(IwencaiField update_field)
		{
			bool result = false;
			foreach (KeyValuePair<IwencaiField, System.Windows.Controls.TextBlock> keyValuePair in this.Iwencai_update_headers)
			{
				if (keyValuePair.Key.Equals(update_field))
				{
					try
					{
						string text = keyValuePair.Key.UniqueName;
						// Parentheses in show_name are escaped, and the pattern captures the text
						// inside the trailing brackets. For example, show_name "Score(x)" matches
						// "Score(x)[old]", which becomes "Score(x)[new]" with the new timestamp.
						string pattern = keyValuePair.Key.show_name.Replace("(", "\\(").Replace(")", "\\)") + "\\[(.+)\\]";
						Match match = Regex.Match(text, pattern);
						if (match.Success)
						{
							// string.Replace changes every occurrence of the captured text in the
							// name, not only the one inside the brackets.
							text = text.Replace(match.Groups[1].Value, update_field.timestamp);
							keyValuePair.Key.DisplayName = text;
							keyValuePair.Key.timestamp = update_field.timestamp;
							keyValuePair.Value.Text = text;
							DataGridColumnHeader dataGridColumnHeader = Helpers.get_nearest_parent_with_type<DataGridColumnHeader>(keyValuePair.Value);
							if (dataGridColumnHeader != null && dataGridColumnHeader.ToolTip != null)
							{
								dataGridColumnHeader.ToolTip = text;
							}
							result = true;
							break;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}
	}
}
