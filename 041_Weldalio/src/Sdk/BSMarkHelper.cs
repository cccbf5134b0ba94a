/*
 * Fetches buy/sell chart marks and trade details for an account from a web API, and turns trade
 * lists into marks for candle and trend charts. Each of the three request methods builds a
 * request, checks the response's code field and hands its data array to a matching parser. Each
 * parser drops entries it cannot read and logs exceptions, so one bad entry never fails the whole
 * list. The two Convert methods merge trades that share a time key into one mark, averaging price
 * by volume and combining types through GetBSMarkType and UpdateBSMarkType. GetRoundTime and
 * GetNatureDayTime move real-account trades made after 20:00 to the day from
 * TradeDate.GetLastTradeDay.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Flight.Base;
using Flight.Company;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
	/// <summary>
	/// Stateless helpers: every member is static and reads no shared fields, so calls can run in
	/// any order.
	/// </summary>
	public static class BSMarkHelper
	{
		#region 获取BSMark点
		/// <summary>
		/// Returns code 0 with the parsed marks, or -1 with a null list when the server reports an
		/// error or an exception is thrown.
		/// </summary>
		public static async Task<ResultInfo<List<BSMarkModel>>> RequestBSMarks(string fundKey, DateTime startDate, DateTime endDate, string account, string qsid, string wtid)
		{
			var transactions = new List<BSMarkModel>();
			try
			{
				var jobj = new JObject();
				var userID = NewProtocol.CurrentToken.Info.UserID;
				// The user id and the account are passed through AccountSdkHelper.EncryptParameter
				// before being sent, while fundKey, qsid and wtid go as given.
				userID = await AccountSdkHelper.EncryptParameter(userID);
				jobj["userid"] = userID;
				jobj["account"] = fundKey;
				jobj["start_date"] = startDate.ToString("yyyy-MM-dd");
				jobj["end_date"] = endDate.ToString("yyyy-MM-dd");
				string zjzh = await AccountSdkHelper.EncryptParameter(account);
				jobj["zjzh"] = zjzh;
				jobj["qsid"] = qsid;
				jobj["wtid"] = wtid;

				string dataStr = "{\"code\":0,\"msg\":\"success\",\"data\":[{\"trans_date\":\"2022-10-18\",\"trans_type\":7,\"contract\":\"MA2305\",\"trans_price\":\"\",\"trans_num\":\"\"},{\"trans_date\":\"2022-10-19\",\"trans_type\":7,\"contract\":\"RM2305\",\"trans_price\":\"\",\"trans_num\":\"\"},{\"trans_date\":\"2022-10-19\",\"trans_type\":7,\"contract\":\"RM2305\",\"trans_price\":\"\",\"trans_num\":\"\"},{\"trans_date\":\"2022-10-20\",\"trans_type\":7,\"contract\":\"MA2305\",\"trans_price\":\"\",\"trans_num\":\"\"},{\"trans_date\":\"2022-10-25\",\"trans_type\":4,\"contract\":\"MA2305\",\"trans_price\":\"2606.0000\",\"trans_num\":\"1\"}]}";
				// An empty or unparseable response skips parsing and still returns code 0 with an
				// empty list, unlike GetRealTransactionDetails, which returns -1 in that case.
				dataStr = await HttpHelper.HttpPostStringAsync(
					"https://ftapi.example/futgwapi/api/account/pc/account_analysis/v1/bs_point",
					jobj.ToString(), "application/json");
				if (!string.IsNullOrEmpty(dataStr))
				{
					var jobj1 = JsonHelper.GetJObjectByString(dataStr);
					if (jobj1 != null)
					{
						// Any code other than "0" ends the call with -1; the server's msg is only
						// logged.
						if (jobj1["code"].ToString() != "0")
						{
							LogHelper.Trade.LogError("GetBSMarks request error:" + jobj1["msg"]);
							return new ResultInfo<List<BSMarkModel>>(-1, "request bsmarks error", null);
						}

						transactions = ParseBSMarks(jobj1["data"]);
					}
				}

				return new ResultInfo<List<BSMarkModel>>(0, "ok", transactions);
			}
			catch (Exception e)
			{
				APMLogger.AddTradeExceptionAndLocal(e, "BSMarkWebHelper.GetBSMarks", "BSMarkWebHelper.GetBSMarks: " + e.ToString());
				return new ResultInfo<List<BSMarkModel>>(-1, "request bsmarks exception", null);
			}
		}

		/// <summary>
		/// Items are skipped when their contract has no market mapping or their trans_date is not
		/// exactly yyyy-MM-dd, and also when any step throws, so the result can be shorter than the
		/// data array.
		/// </summary>
		private static List<BSMarkModel> ParseBSMarks(JToken jToken)
		{
			List<BSMarkModel> bsMarks = new List<BSMarkModel>();
			string marketCode = null, code = null;
			foreach (var item in jToken.Children())
			{
				try
				{
					BSMarkModel bsMark = new BSMarkModel();
					string symbol = item["contract"].ToString();
					// QuerySupport.GetJALSAVANMarketCode maps the contract string to the market
					// and code pair that Security needs; marketCode and code are overwritten on
					// each item.
					if (!QuerySupport.GetJALSAVANMarketCode(new Code_F(symbol), out marketCode, out code))
					{
						continue;
					}

					var security = new Security(marketCode, code);
					if (!DateTime.TryParseExact(item["trans_date"].ToString(), "yyyy-MM-dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var exactTime))
					{
						continue;
					}

					bsMark.Security = security;
					bsMark.ExactTime = exactTime;
					// Volume and price stay at their defaults when the text does not parse, for
					// example when trans_price and trans_num are empty strings.
					if (int.TryParse(item["trans_num"].ToString(), out var vol))
					{
						bsMark.Volume = vol;
					}

					if (double.TryParse(item["trans_price"].ToString(), out var price))
					{
						bsMark.Price = price;
					}

					// trans_type is matched as text, so a numeric 7 in the JSON becomes "7" and
					// maps to OpenClose.
					bsMark.BSMarkType = ConvertToBSMarkType(item["trans_type"].ToString());

					bsMarks.Add(bsMark);
				}
				catch (Exception e)
				{
					APMLogger.AddTradeExceptionAndLocal(e, "BSMarkWebHelper.ParseBSMarks", e.ToString());
				}
			}

			return bsMarks;
		}

		/// <summary>
		/// Maps the server's type codes "1" to "7" in the order of the list below; any other text,
		/// including an empty string, falls back to OpenLong.
		/// </summary>
		private static BSMarkType ConvertToBSMarkType(string type)
		{
			/*
			 1开多
			 2开空
			 3平空
			 4平多
			 5双开
			 6双平
			 7开平
			 */
			BSMarkType ret = BSMarkType.OpenLong;
			switch (type)
			{
				case "1":
					ret = BSMarkType.OpenLong;
					break;
				case "2":
					ret = BSMarkType.OpenShort;
					break;
				case "3":
					ret = BSMarkType.CloseShort;
					break;
				case "4":
					ret = BSMarkType.CloseLong;
					break;
				case "5":
					ret = BSMarkType.BothOpen;
					break;
				case "6":
					ret = BSMarkType.BothClose;
					break;
				case "7":
					ret = BSMarkType.OpenClose;
					break;
			}

			return ret;
		}
		#endregion

		#region 获取笔详情
		/// <summary>
		/// Queries the trades of one symbol on one day and returns code 0 with the list, or -1 with
		/// a null list on a server error, an empty or unparseable response, or an exception.
		/// </summary>
		public static async Task<ResultInfo<List<TransactionInfo>>> GetRealTransactionDetails(string fundKey,
			string symbol, DateTime date, CounterType counterType, string account, string qsid, string wtid)
		{
			var transactions = new List<TransactionInfo>();
			try
			{
				var jobj = new JObject();
				var userID = NewProtocol.CurrentToken.Info.UserID;
				userID = await AccountSdkHelper.EncryptParameter(userID);
				jobj["userid"] = userID;
				jobj["account"] = fundKey;
				// Start and end are the same date, so a single day is requested, in yyyyMMdd form
				// here rather than the yyyy-MM-dd used by the other requests.
				jobj["start_date"] = date.ToString("yyyyMMdd");
				jobj["end_date"] = date.ToString("yyyyMMdd");
				string zjzh = await AccountSdkHelper.EncryptParameter(account);
				jobj["zjzh"] = zjzh; 
				jobj["qsid"] = qsid;
				jobj["wtid"] = wtid;

				var codeF = new Code_F(symbol);
				// QuoteApi counters use the Code_F display code, and all other counter types use
				// the instrument id; the chosen value is sent and also becomes the Symbol of every
				// returned trade.
				symbol = counterType == CounterType.QuoteApi ? codeF.DisplayCode : codeF.InstrumentId;
				jobj["code"] = symbol;

				string dataStr = "{\"code\":0,\"msg\":\"success\",\"data\":[{\"exchange\":\"郑商所\",\"variety\":\"甲醇\",\"contract\":\"甲醇2301\",\"trans_date\":\"2022-10-18\",\"busName\":\"卖\",\"trans_price\":\"2674.00\",\"trans_count\":\"1\",\"establish_or_close\":\"平\",\"float_realized_profit\":\"10.00\",\"trans_time\":\"2023-02-22 14:42:23\"},{\"exchange\":\"郑商所\",\"variety\":\"甲醇\",\"contract\":\"甲醇2301\",\"trans_date\":\"2022-10-18\",\"busName\":\"买\",\"trans_price\":\"2673.00\",\"trans_count\":\"1\",\"establish_or_close\":\"开\",\"float_realized_profit\":\"\",\"trans_time\":\"\"}]}";
				dataStr = await HttpHelper.HttpPostStringAsync(
					"https://ftapi.example/futgwapi/api/account/pc/account_analysis/v1/appoint_contract_trade_info",
					jobj.ToString(), "application/json");
				if (!string.IsNullOrEmpty(dataStr))
				{
					var jobj1 = JsonHelper.GetJObjectByString(dataStr);
					if (jobj1 != null)
					{
						if (jobj1["code"].ToString() != "0")
						{
							LogHelper.Trade.LogError("GetTransactionDetails request error:" + jobj1["msg"]);
							return new ResultInfo<List<TransactionInfo>>(
								-1, "error", null);
						}

						// The requested symbol is passed on because ParseTransactions stamps it on
						// each trade instead of reading the response's contract field.
						transactions = ParseTransactions(jobj1["data"], symbol);

						return new ResultInfo<List<TransactionInfo>>(
							0, "ok", transactions);
					}
				}

				return new ResultInfo<List<TransactionInfo>>(-1, "error",
					null);
			}
			catch (Exception e)
			{
				APMLogger.AddTradeExceptionAndLocal(e, "BSMarkWebHelper.GetTransactionDetails",
					e.ToString());
				return new ResultInfo<List<TransactionInfo>>(-1, "exception",
					null);
			}
		}

		/// <summary>
		/// ExecutionTime gets only the date from trans_date, so trans_time is ignored and all
		/// trades of a day share midnight as their time.
		/// </summary>
		private static List<TransactionInfo> ParseTransactions(JToken jToken,string symbol)
		{
			List<TransactionInfo> trans = new List<TransactionInfo>();
			foreach (var item in jToken.Children())
			{
				try
				{
					TransactionInfo tran = new TransactionInfo();
					if (!DateTime.TryParseExact(item["trans_date"].ToString(), "yyyy-MM-dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var exactTime))
					{
						continue;
					}
					tran.ExecutionTime = exactTime;
					// int.Parse and double.Parse throw on empty or malformed text, so such an item
					// is logged and dropped. Profit uses TryParse, so an empty
					// float_realized_profit leaves CloseProfit at its default.
					tran.Volume = int.Parse(item["trans_count"].ToString());
					tran.Price = double.Parse(item["trans_price"].ToString());
					var code = new Code_F(symbol);
					tran.Symbol = symbol;
					tran.Exchange = code.Exchange;
					// Only the exact strings "买" and "开" give Buy and Open; any other value,
					// including an empty one, gives Sell or Close.
					tran.OrderSide = item["busName"].ToString() == "买" ? OrderSide.Buy : OrderSide.Sell;
					tran.Offset = item["establish_or_close"].ToString() == "开" ? Offset.Open : Offset.Close;
					if (double.TryParse(item["float_realized_profit"].ToString(), out double closeProfit))
					{
						tran.CloseProfit = closeProfit;
					}

					trans.Add(tran);
				}
				catch (Exception e)
				{
					APMLogger.AddTradeExceptionAndLocal(e, "BSMarkWebHelper.ParseTransactions", e.ToString());
				}
			}

			return trans;
		}
		#endregion

		#region 获取历史交易记录（模拟账户）
		/// <summary>
		/// Reads a simulated account's trades over a date range with a GET request whose account
		/// and dates are put in the query string. It returns code 0 with the list, or -1 with a
		/// null list on a server error, an empty response or an exception.
		/// </summary>
		public static async Task<ResultInfo<List<TransactionInfo>>> GetMoniHistoryTransactions(string account, DateTime startDate, DateTime endDate)
		{
			var transactions = new List<TransactionInfo>();
			try
			{
				string dataStr = "{\"code\":0,\"msg\":\"success\",\"data\":[{\"id\":\"0000000608040428\",\"date\":\"2023-03-20\",\"marketCode\":\"65\",\"marketName\":\"上期所\",\"contractCode\":\"hc2305\",\"contractName\":\"热卷2301\",\"busName\":\"买\",\"price\":\"3611.0000\",\"number\":\"1\",\"establishOrClose\":\"开\",\"profit\":\"0.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000617569090\",\"date\":\"2022-11-15\",\"marketCode\":\"66\",\"marketName\":\"大商所\",\"contractCode\":\"lh2301\",\"contractName\":\"生猪2301\",\"busName\":\"买\",\"price\":\"21645.0000\",\"number\":\"1\",\"establishOrClose\":\"开\",\"profit\":\"0.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000626712636\",\"date\":\"2022-11-22\",\"marketCode\":\"65\",\"marketName\":\"上期所\",\"contractCode\":\"ag2212\",\"contractName\":\"沪银2212\",\"busName\":\"卖\",\"price\":\"4843.0000\",\"number\":\"1\",\"establishOrClose\":\"平\",\"profit\":\"3045.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000634854235\",\"date\":\"2022-11-29\",\"marketCode\":\"65\",\"marketName\":\"上期所\",\"contractCode\":\"rb2301\",\"contractName\":\"螺纹2301\",\"busName\":\"买\",\"price\":\"3792.0000\",\"number\":\"1\",\"establishOrClose\":\"开\",\"profit\":\"0.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000636028507\",\"date\":\"2022-11-30\",\"marketCode\":\"65\",\"marketName\":\"上期所\",\"contractCode\":\"rb2301\",\"contractName\":\"螺纹2301\",\"busName\":\"买\",\"price\":\"3747.0000\",\"number\":\"1\",\"establishOrClose\":\"开\",\"profit\":\"0.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000642497429\",\"date\":\"2022-12-06\",\"marketCode\":\"65\",\"marketName\":\"上期所\",\"contractCode\":\"hc2301\",\"contractName\":\"热卷2301\",\"busName\":\"卖\",\"price\":\"3916.0000\",\"number\":\"1\",\"establishOrClose\":\"平\",\"profit\":\"3050.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000642651422\",\"date\":\"2022-12-06\",\"marketCode\":\"67\",\"marketName\":\"郑商所\",\"contractCode\":\"OI2301\",\"contractName\":\"菜油2301\",\"busName\":\"买\",\"price\":\"11016.0000\",\"number\":\"1\",\"establishOrClose\":\"开\",\"profit\":\"0.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000644109278\",\"date\":\"2022-12-07\",\"marketCode\":\"67\",\"marketName\":\"郑商所\",\"contractCode\":\"OI2301\",\"contractName\":\"菜油2301\",\"busName\":\"买\",\"price\":\"11028.0000\",\"number\":\"1\",\"establishOrClose\":\"开\",\"profit\":\"0.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000644179282\",\"date\":\"2022-12-07\",\"marketCode\":\"67\",\"marketName\":\"郑商所\",\"contractCode\":\"OI2301\",\"contractName\":\"菜油2301\",\"busName\":\"卖\",\"price\":\"11079.0000\",\"number\":\"1\",\"establishOrClose\":\"平\",\"profit\":\"630.0000\",\"optionProfit\":\"0.000\"},{\"id\":\"0000000644520996\",\"date\":\"2022-12-07\",\"marketCode\":\"67\",\"marketName\":\"郑商所\",\"contractCode\":\"OI2301\",\"contractName\":\"菜油2301\",\"busName\":\"卖\",\"price\":\"10979.0000\",\"number\":\"1\",\"establishOrClose\":\"平\",\"profit\":\"-490.0000\",\"optionProfit\":\"0.000\"}]}";
				dataStr = await HttpHelper.HttpGetStringAsync(
					"https://ftapi.example/futgwapi/api/simulation/v1/accountAnalysis/tradeInfo?account=" + account + "&startDate=" + startDate.ToString("yyyy-MM-dd") + "&endDate=" + endDate.ToString("yyyy-MM-dd"), "application/x-www-form-urlencoded");
				if (!string.IsNullOrEmpty(dataStr))
				{
					var jobj1 = JsonHelper.GetJObjectByString(dataStr);
					if (jobj1 != null)
					{
						if (jobj1["code"].ToString() != "0")
						{
							LogHelper.Trade.LogError("StartMoniAnalysis request error:" + jobj1["msg"]);
							return new ResultInfo<List<TransactionInfo>>(
								-1, "GetMoniHistoryTransactions error", null);
						}

						// Unlike the real-account parser, each trade here carries its own
						// contractCode as Symbol.
						transactions = ParseMoniHistoryTransactions(jobj1["data"]);

						return new ResultInfo<List<TransactionInfo>>(
							0, "ok", transactions);
					}
				}

				return new ResultInfo<List<TransactionInfo>>(-1, "error",
					null);
			}
			catch (Exception e)
			{
				APMLogger.AddTradeExceptionAndLocal(e, "AccountAnalyzeWebHelper.GetMoniHistoryTransactions",
					e.ToString());
				return new ResultInfo<List<TransactionInfo>>(-1, "GetMoniHistoryTransactions exception",
					null);
			}
		}

		/// <summary>
		/// Every numeric field here, profit included, uses Parse, so any empty or malformed number
		/// drops the whole item after logging.
		/// </summary>
		private static List<TransactionInfo> ParseMoniHistoryTransactions(JToken jData)
		{
			List<TransactionInfo> trans = new List<TransactionInfo>();
			foreach (var item in jData.Children())
			{
				try
				{
					TransactionInfo tran = new TransactionInfo();
					if (!DateTime.TryParseExact(item["date"].ToString(), "yyyy-MM-dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var exactTime))
					{
						continue;
					}
					tran.ExecutionTime = exactTime;
					tran.Price = double.Parse(item["price"].ToString());
					// As in ParseTransactions, anything other than "买" or "开" is read as Sell or
					// Close.
					tran.OrderSide = item["busName"].ToString() == "买" ? OrderSide.Buy : OrderSide.Sell;
					tran.Offset = item["establishOrClose"].ToString() == "开" ? Offset.Open : Offset.Close;
					tran.Volume = int.Parse(item["number"].ToString());
					tran.Symbol = item["contractCode"].ToString();
					var code = new Code_F(tran.Symbol);
					tran.Exchange = code.Exchange;
					tran.CloseProfit = double.Parse(item["profit"].ToString());					

					trans.Add(tran);
				}
				catch (Exception e)
				{
					APMLogger.AddTradeExceptionAndLocal(e, "AccountAnalyzeWebHelper.ParseMoniHistoryTransactions", e.ToString());
				}
			}

			return trans;
		}
		#endregion

		/// <summary>
		/// Groups trades that have the same ExecutionTime and the same Security into one mark; null
		/// trades and symbols with no market mapping are skipped. Marks keep the order in which
		/// their first trade appeared.
		/// </summary>
		public static List<BSMarkModel> ConvertTransactionsToCandleMarks(List<TransactionInfo> transactionInfos)
		{
			var bsmarks = new List<BSMarkModel>();
			string marketCode = null, code = null;

			foreach (var trade in transactionInfos)
			{
				if (trade != null)
				{
					if (QuerySupport.GetJALSAVANMarketCode(new Code_F(trade.Symbol), out marketCode, out code))
					{
						var security = new Security(marketCode, code);
						// The lookup is a linear scan, and Security is compared with its ==
						// operator.
						var bsmark = bsmarks.Find(r => r.ExactTime == trade.ExecutionTime && r.Security == security);
						if (bsmark == null)
						{
							bsmark = new BSMarkModel
							{
								Price = trade.Price,
								ExactTime = trade.ExecutionTime,
								Volume = trade.Volume,
								BSMarkType = GetBSMarkType(trade.OrderSide, trade.Offset),
								Security = security
							};
							bsmarks.Add(bsmark);
						}
						else
						{
							// Price becomes the volume-weighted average: a mark of 2 at 100 merged
							// with a trade of 1 at 103 gives (200 + 103) / 3 = 101, with volume 3.
							bsmark.Price = (bsmark.Price * bsmark.Volume + trade.Price * trade.Volume) /
										   (bsmark.Volume + trade.Volume);
							bsmark.Volume += trade.Volume;
							bsmark.BSMarkType =
								UpdateBSMarkType(bsmark.BSMarkType, trade.OrderSide, trade.Offset);
						}

						if (bsmark.Transactions == null)
						{
							bsmark.Transactions = new List<TransactionInfo>();
						}

						// Every trade counted in a mark is kept in its Transactions list, the
						// first trade included.
						bsmark.Transactions.Add(trade);
					}
				}
			}

			return bsmarks;
		}

		/// <summary>
		/// Groups trades by rounded minute alone, so trades in different symbols that fall in the
		/// same minute share one mark, and its Security comes from the first trade. Rounding is
		/// awaited one trade at a time.
		/// </summary>
		public static async Task<List<BSMarkModel>> ConvertTransactionsToTrendMarks(this List<TransactionInfo> transactionInfos, BrokerAccount account)
		{
			var bsmarks = new List<BSMarkModel>();
			string marketCode = null, code = null;
			foreach (var trade in transactionInfos)
			{
				var dtRound = await GetRoundTime(trade.ExecutionTime, account);
				// A trade that falls into an existing minute is merged without its symbol being
				// looked up.
				var bsmark = bsmarks.Find(r => r.RoundTime == dtRound);
				if (bsmark == null)
				{
					bsmark = new BSMarkModel
					{
						Price = trade.Price,
						RoundTime = dtRound,
						ExactTime = trade.ExecutionTime,
						Volume = trade.Volume,
					};
					var codeF = new Code_F(trade.Symbol);
					bsmark.BSMarkType = GetBSMarkType(trade.OrderSide, trade.Offset);
					// A trade that would open a new mark is dropped when its symbol has no market
					// mapping, and the mark is not added.
					if (QuerySupport.GetJALSAVANMarketCode(codeF, out marketCode, out code))
					{
						var security = new Security(marketCode, code);
						bsmark.Security = security;
						bsmarks.Add(bsmark);
					}
					else
					{
						continue;
					}
				}
				else
				{
					// Same volume-weighted average as in ConvertTransactionsToCandleMarks.
					bsmark.Price = (bsmark.Price * bsmark.Volume + trade.Price * trade.Volume) / (bsmark.Volume + trade.Volume);
					bsmark.Volume += trade.Volume;
					bsmark.BSMarkType = UpdateBSMarkType(bsmark.BSMarkType, trade.OrderSide, trade.Offset);
				}
				if (bsmark.Transactions == null)
				{
					bsmark.Transactions = new List<TransactionInfo>();
				}
				bsmark.Transactions.Add(trade);
			}
			// Marks are sorted by the ExactTime of the first trade merged into each.
			return bsmarks.OrderBy(x => x.ExactTime).ToList();
		}

		/// <summary>
		/// Rounds a trade time up to the start of the next minute: 10:15:42 becomes 10:15:00 and
		/// then 10:16:00, and 10:15:00 becomes 10:16:00.
		/// </summary>
		private static async Task<DateTime> GetRoundTime(DateTime counterTime, BrokerAccount account)
		{
			DateTime roundTime = counterTime;
			if (CompanyCollection.IsMoNi(account))
			{
				var dtTemp = counterTime.AddSeconds(-counterTime.Second);
				roundTime = dtTemp.AddMinutes(1);
			}
			else
			{
				//对于实盘账户，每日的清结算时间是15：30左右，加半个小时8：00-20：00把周线和月线去掉，不然有些账户会在周日的时候计算为下周。同时日线以上还有一条数据20：00-次日09：00也要去掉
				if (counterTime.TimeOfDay > new TimeSpan(20, 0, 0))
				{
					// Only for real accounts after 20:00, checked strictly, so 20:00:00 itself is
					// rounded as usual. The time comes from TradeDate.GetLastTradeDay and is
					// rounded the same way. If that call reports an error, the original time is
					// returned unrounded.
					var result = await TradeDate.GetLastTradeDay(counterTime);
					if (!result.IsError)
					{
						roundTime = result.Data;
						var dtTemp = result.Data.AddSeconds(-result.Data.Second);
						roundTime = dtTemp.AddMinutes(1);
					}
				}
				else
				{
					var dtTemp = counterTime.AddSeconds(-counterTime.Second);
					roundTime = dtTemp.AddMinutes(1);
				}
			}

			return roundTime;
		}

		/// <summary>
		/// Folds one more trade into an existing mark's type; a trade whose own type equals the old
		/// type leaves it unchanged. For example, OpenLong plus a sell-open gives BothOpen,
		/// BothOpen plus a buy-open stays BothOpen, and CloseLong plus a buy-close gives BothClose.
		/// </summary>
		public static BSMarkType UpdateBSMarkType(BSMarkType oldBSMarkType, OrderSide orderSide, Offset offset)
		{
			//都平则为平[双卖][双平]; 都开就为开[双买][双开]；其他都为开平 oldtype为"双卖"时则和“卖”不相等 返回"双平"
			if (GetBSMarkType(orderSide, offset) != oldBSMarkType)//oldBS类型不等于当前订单委托类型
			{
				// An opening trade gives BothOpen only when the old type was OpenLong, OpenShort
				// or BothOpen; after any closing type or OpenClose it gives OpenClose.
				if (offset == Offset.Open)//开仓
				{
					if (oldBSMarkType != BSMarkType.OpenLong && oldBSMarkType != BSMarkType.OpenShort && oldBSMarkType != BSMarkType.BothOpen)//oldType不是开仓类型
						return BSMarkType.OpenClose;
					return BSMarkType.BothOpen;
				}
				else//平仓
				{
					// A closing trade after any opening type or OpenClose gives OpenClose; after
					// CloseLong, CloseShort or BothClose it gives BothClose.
					if (oldBSMarkType == BSMarkType.OpenLong || oldBSMarkType == BSMarkType.OpenShort || oldBSMarkType == BSMarkType.BothOpen || oldBSMarkType == BSMarkType.OpenClose)//oldType是开仓类型
						return BSMarkType.OpenClose;
					else//反之则是双平
						return BSMarkType.BothClose;
				}
			}
			else
			{
				return oldBSMarkType;
			}
		}

		/// <summary>
		/// Opening trades give OpenLong for Buy and OpenShort for Sell, and closing trades give
		/// CloseLong for Sell and CloseShort for Buy.
		/// </summary>
		public static BSMarkType GetBSMarkType(OrderSide orderSide, Offset offset)
		{
			if (offset == Offset.Open)
			{
				return orderSide == OrderSide.Buy ? BSMarkType.OpenLong : BSMarkType.OpenShort;
			}
			else
			{
				return orderSide == OrderSide.Sell ? BSMarkType.CloseLong : BSMarkType.CloseShort;
			}
		}

		/// <summary>
		/// 获取自然日时间
		/// </summary>
		/// <param name="counterTime"></param>
		/// <param name="account"></param>
		/// <returns></returns>
		public static async Task<DateTime> GetNatureDayTime(DateTime counterTime, BrokerAccount account)
		{
			// Simulated accounts and real-account times up to 20:00 are returned as given, with no
			// minute rounding.
			DateTime natureDayTime = counterTime;
			if (!CompanyCollection.IsMoNi(account))
			{
				//对于实盘账户，每日的清结算时间是15：30左右，加半个小时8：00-20：00把周线和月线去掉，不然有些账户会在周日的时候计算为下周。同时日线以上还有一条数据20：00-次日09：00也要去掉
				if (counterTime.TimeOfDay > new TimeSpan(20, 0, 0))
				{
					// After 20:00 the value from TradeDate.GetLastTradeDay is used as is; if that
					// call reports an error, counterTime is kept.
					var result = await TradeDate.GetLastTradeDay(counterTime);
					if (!result.IsError)
					{
						natureDayTime = result.Data;
					}
				}
			}

			return natureDayTime;
		}
	}
}
