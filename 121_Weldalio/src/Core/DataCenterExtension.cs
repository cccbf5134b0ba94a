/*
 * Extension methods on DataCenter turn typed arguments (securities, markets, fields, time ranges,
 * sort settings) into protocol request text and pass it to RequestDataV2Async, RequestDataV3Async
 * or the Subscribe methods. V2 requests are key=value pieces joined by '&'. V3 requests are lines
 * joined by '\n'. Most query methods first build an HqStatisticTraceInfo through AddRequestLog,
 * which travels with the request. Multi-field realtime, candle and trend requests go through
 * DistributeRequestIds, which splits fields into groups that each get their own request id.
 * Calculator fields are first swapped for their base fields, multi-security requests are split per
 * market and sent in parallel, and shared static state holds the cached info tree and the locked
 * Bratenor queues that batch usage lines.
 */
using Battlefield.Core;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core.DataModel.Cache;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Operations;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	public static partial class DataCenterExtension
	{
		/// <summary>
		/// Queue length shared by PushBratenor and PushHardwareBratenor. With 20 entries waiting,
		/// the 21st non-urgent call flushes all 21 lines in one request.
		/// </summary>
		private const int BratenorChannelMaxCount = 20;

		/// <summary>
		/// One planned request: a protocol request id, the fields to ask for under it and,
		/// optionally, the securities it targets. DistributeRequestIds creates these. The
		/// calculator helpers fill in securities and merge them, and RequestRealtimeV2 sends one
		/// request per info, per market.
		/// </summary>
		public class QuoteFieldRequestInfo
		{
			/// <summary>
			/// Fields sent in this request's datatype list, despite the name. DistributeRequestIds
			/// fills it with one sorted group, sometimes with date_time added.
			/// </summary>
			public List<QuoteField> request_ids;
			/// <summary>
			/// Protocol request id taken from one of the classification id tables.
			/// ResetClaculatorIds leaves it at 0 in push mode.
			/// </summary>
			public int request_id;
			/// <summary>
			/// Target securities. When null, RequestRealtimeV2 falls back to the caller's own
			/// securities.
			/// </summary>
			public List<Security> securities;
			public int FuncPeriod;

			/// <summary>
			/// Two infos can merge only when their request ids match and the first security of each
			/// has the same market. First throws on an empty list and a null list throws too. Both
			/// callers catch any exception and append the info unmerged.
			/// </summary>
			public bool IsCanMerge(QuoteFieldRequestInfo info)
			{
				if (this.securities.First<Security>().Market == info.securities.First<Security>().Market && this.request_id == info.request_id)
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// Appends the securities and fields from info that this one lacks, keeping the
			/// existing order. IndexOf uses equality, so repeats are skipped: merging fields [a,b]
			/// with [b,c] yields [a,b,c].
			/// </summary>
			public void Merge(QuoteFieldRequestInfo info)
			{
				foreach (Security item in info.securities)
				{
					if (this.securities.IndexOf(item) < 0)
					{
						this.securities.Add(item);
					}
				}
				foreach (QuoteField quoteField in info.request_ids)
				{
					if (this.request_ids.IndexOf(quoteField) < 0)
					{
						this.request_ids.Add(quoteField);
					}
				}
			}
		}

		/// <summary>
		/// Selects the id table in DistributeRequestIds and decides how date_time, prev_close,
		/// pre_settlement and finance fields are grouped.
		/// </summary>
		private enum RequestType
		{
			realtime,
			candle,
			trend
		}

		/// <summary>
		/// Requests the stock name tables for a market (request id 241) and parses the binary reply
		/// into three StockNameData entries. The three version strings are joined with ';' and
		/// encoded into stocknamever. Returns null for a bad market, a failed response, a malformed
		/// name-type line, or a third part that would run past the declared total length. Parse
		/// exceptions are rethrown to the caller.
		/// </summary>
		public static async Task<StockNameData[]> RequestMarketStockNames(this DataCenter data_center, Market market, string real = "", string history = "", string baseStr = "", string pageId = "", DateTime? businessSendTime = null)
		{
			// A missing send time becomes now, so the trace record and the log time describe this
			// call. The other request methods default it the same way.
			businessSendTime = businessSendTime ?? DateTime.Now;
			try
			{
				if (Market.IsNullOrBad(market))
				{
					return null;
				}
				string NewRid = "id=241";
				string Newmarket = $"market={market}";
				string Newstocknamever = "stocknamever=" + WeldalioHelper.EncodeClientVersion(real + ";" + history + ";" + baseStr);
				string request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					NewRid,
					Newmarket,
					Newstocknamever
				});
				// AddRequestLog logs the request when logging is enabled and returns the trace
				// record passed with the request. The same object is stamped with the parse
				// completion time further down.
				HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
				DataResponseV2 data_package = await data_center.RequestDataV2Async(request, staticInfo);
				if (data_package.IsBad)
				{
					return null;
				}
				// Reply layout: a 4-byte total length, NUL-terminated GBK name-type text, then
				// three parts, each a 4-byte length followed by that many GBK bytes. BitConverter
				// reads each length in the machine's byte order.
				int totalLength = BitConverter.ToInt32(data_package.DecompressedBytes, 0);
				List<byte> buffLst = data_package.DecompressedBytes.ToList<byte>();
				// The length of the name-type text is the position of the first zero byte after
				// the 4-byte header. If no zero byte exists, IndexOf gives -1 and Take(-1) yields
				// nothing.
				int nameTypeLength = buffLst.Skip(4).ToList<byte>().IndexOf((byte)0);
				byte[] nameTypeBytes = data_package.DecompressedBytes.Skip(4).Take(nameTypeLength).ToArray<byte>();
				string NameType = WeldalioHelper.GbkEncoding.GetString(nameTypeBytes);
				// Skips the header, the text and its terminating zero. For example, 10 bytes of
				// name-type text put the first part's length prefix at offset 15.
				int offset = 4 + nameTypeLength + 1;
				int partLength = BitConverter.ToInt32(buffLst.Skip(offset).Take(4).ToArray<byte>(), 0);
				byte[] firstPartBytes = buffLst.Skip(offset + 4).Take(partLength).ToArray<byte>();
				string firstPart = WeldalioHelper.GbkEncoding.GetString(firstPartBytes);
				// Advances past the 4-byte prefix and the bytes actually taken. This is fewer than
				// partLength when the buffer ends early.
				offset = offset + 4 + firstPartBytes.Length;
				partLength = BitConverter.ToInt32(buffLst.Skip(offset).Take(4).ToArray<byte>(), 0);
				byte[] secondPartBytes = buffLst.Skip(offset + 4).Take(partLength).ToArray<byte>();
				string secondPart = WeldalioHelper.GbkEncoding.GetString(secondPartBytes);
				offset = offset + 4 + secondPartBytes.Length;
				// Only the third part is checked against the declared total. If offset plus its
				// length exceeds that total, the whole reply is rejected with null.
				int lastLength = BitConverter.ToInt32(buffLst.Skip(offset).Take(4).ToArray<byte>(), 0);
				if (offset + lastLength > totalLength)
				{
					return null;
				}
				byte[] thirdPartBytes = buffLst.Skip(offset + 4).Take(lastLength).ToArray<byte>();
				string thirdPart = WeldalioHelper.GbkEncoding.GetString(thirdPartBytes);
				// Parts are indexed in reply order. The upnametype entry at position i describes
				// key_value[i].
				string[] key_value = new string[]
				{
					firstPart,
					secondPart,
					thirdPart
				};
				StockNameData realName = null;
				StockNameData baseName = null;
				StockNameData historyName = null;
				// The name-type text holds '\n'-separated key=value lines. Any line before
				// upnametype that lacks '=' rejects the reply with null. The loop stops after the
				// first upnametype line.
				foreach (string part in NameType.Split(new char[]
				{
					'\n'
				}))
				{
					string[] dataKeyValue = part.Split(new char[]
					{
						'='
					});
					if (dataKeyValue.Length <= 1)
					{
						return null;
					}
					if (dataKeyValue[0].Equals("upnametype"))
					{
						// upnametype lists up to three ';'-separated names, one per part. Each
						// name says which table its part holds (real, base or history) and its
						// size kind. A fourth name would index past the three-element key_value
						// and throw.
						string[] lst = dataKeyValue[1].Split(new char[]
						{
							';'
						});
						for (int i = 0; i < lst.Length; i++)
						{
							if (lst[i].Contains("real"))
							{
								realName = StockNameData.ParseFromIniString(key_value[i]);
								realName.DataTag = StockNameDataTag.Realtime;
								// Size kind: a name containing 'diff' gives 0, otherwise 'full'
								// gives 1, otherwise 2, cast to StockNameSize. For example, a name
								// 'realdiff' at position 0 makes part 0 realtime data with size 0.
								realName.DataSize = (StockNameSize)(lst[i].Contains("diff") ? 0 : (lst[i].Contains("full") ? 1 : 2));
							}
							// These checks are not exclusive. A name containing two of the tags
							// fills both entries from the same part.
							if (lst[i].Contains("base"))
							{
								baseName = StockNameData.ParseFromIniString(key_value[i]);
								baseName.DataTag = StockNameDataTag.Base;
								baseName.DataSize = (StockNameSize)(lst[i].Contains("diff") ? 0 : (lst[i].Contains("full") ? 1 : 2));
							}
							if (lst[i].Contains("history"))
							{
								historyName = StockNameData.ParseFromIniString(key_value[i]);
								historyName.DataTag = StockNameDataTag.History;
								historyName.DataSize = (StockNameSize)(lst[i].Contains("diff") ? 0 : (lst[i].Contains("full") ? 1 : 2));
							}
						}
						break;
					}
				}
				staticInfo.TraceTime.ResponseParsingCompletedTime = DateTime.Now;
				// The returned order is realtime, history, base, which differs from the part order
				// in the reply. Any table not named in upnametype is null.
				return new StockNameData[]
				{
					realName,
					historyName,
					baseName
				};
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Request id 226 for one security. A bad security yields an empty DataResponseV2 and
		/// nothing is sent. Most single-security methods below follow the same pattern.
		/// </summary>
		public static async Task<DataResponseV2> RequestBidAsk500Rank(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=226";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// DateTime overload. DateTime.MinValue means no end and sends end=0. Any other time
		/// becomes a timestamp using the security's time zone and daylight flag from
		/// PublicDictionary, and is then narrowed to int for the int overload.
		/// </summary>
		public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter data_center, Security security, DateTime endtime, int count, ICollection<QuoteField> fields, string date = null, bool is_detail = false, string filter = null, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			long end = 0L;
			int time_zone = PublicDictionary.instance.get_time_zone(security);
			bool time_daylight = PublicDictionary.instance.get_time_daylights(security);
			if (!endtime.Equals(DateTime.MinValue))
			{
				end = endtime.ToTimeStamp(time_zone, time_daylight);
			}
			return await data_center.RequestTradeHistoryV2(security, (int)end, count, fields, date, is_detail, filter, pageId, businessSendTime);
		}

		/// <summary>
		/// Trade history, request id 205. start is the negated count, so a count of 50 sends
		/// start=-50 along with end.
		/// </summary>
		public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter data_center, Security security, int endtime, int count, ICollection<QuoteField> fields, string date = null, bool is_detail = false, string filter = null, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=205";
			string Newstart = $"start={-count}";
			string Newend = $"end={endtime}";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			// datatype lists each field's FieldID joined by commas. For example, fields with ids
			// 10 and 11 give datatype=10,11.
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			// Optional pieces stay as empty strings when absent. string.Join still places '&'
			// around them, so a missing date yields '...&end=0&&datatype=...'.
			string NewDateType = string.Empty;
			if (!string.IsNullOrEmpty(date))
			{
				NewDateType = "date=" + date;
			}
			string NewTracedetail = $"tracedetail={(is_detail ? 1 : 0)}";
			string newfilter = "";
			if (!string.IsNullOrEmpty(filter))
			{
				newfilter = "tracefilter=" + filter;
			}
			// The detailed form adds tracedetail=1. The other form leaves the key out instead of
			// sending tracedetail=0.
			string request = is_detail ? DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				NewDateType,
				NewTracedetail,
				Newdataype,
				newfilter
			}) : DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				NewDateType,
				Newdataype,
				newfilter
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Same time conversion as the DateTime overload of RequestTradeHistoryV2, for the request
		/// id 230 variant, which has no filter.
		/// </summary>
		public static async Task<DataResponseV2> RequestTASTradeHistoryV2(this DataCenter data_center, Security security, DateTime endtime, int count, ICollection<QuoteField> fields, string date = null, bool is_detail = false, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			long end = 0L;
			int time_zone = PublicDictionary.instance.get_time_zone(security);
			bool time_daylight = PublicDictionary.instance.get_time_daylights(security);
			if (!endtime.Equals(DateTime.MinValue))
			{
				end = endtime.ToTimeStamp(time_zone, time_daylight);
			}
			return await data_center.RequestTASTradeHistoryV2(security, (int)end, count, fields, date, is_detail, pageId, businessSendTime);
		}

		/// <summary>
		/// Mirrors the int overload of RequestTradeHistoryV2, using request id 230 and no
		/// tracefilter key.
		/// </summary>
		public static async Task<DataResponseV2> RequestTASTradeHistoryV2(this DataCenter data_center, Security security, int endtime, int count, ICollection<QuoteField> fields, string date = null, bool is_detail = false, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=230";
			string Newstart = $"start={-count}";
			string Newend = $"end={endtime}";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string NewDateType = string.Empty;
			if (!string.IsNullOrEmpty(date))
			{
				NewDateType = "date=" + date;
			}
			string NewTracedetail = $"tracedetail={(is_detail ? 1 : 0)}";
			string request = is_detail ? DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				NewDateType,
				NewTracedetail,
				Newdataype
			}) : DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				NewDateType,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Trend request for one field group. For request id 207 with IsAutoAddBaseId set, latest
		/// and date_time are appended when missing. Other ids send the fields as given.
		/// </summary>
		public static async Task<DataResponseV2> RequestTrendV2(this DataCenter data_center, int reuqest_id, Security security, string date, IEnumerable<QuoteField> fields, bool IsAutoAddBaseId = true, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			// Copied into a new list so the appended fields do not change the caller's collection.
			List<QuoteField> real_fields = fields.ToList<QuoteField>();
			if (reuqest_id == 207 && IsAutoAddBaseId)
			{
				if (real_fields.IndexOf(QuoteFields.latest) < 0)
				{
					real_fields.Add(QuoteFields.latest);
				}
				if (real_fields.IndexOf(QuoteFields.date_time) < 0)
				{
					real_fields.Add(QuoteFields.date_time);
				}
			}
			string Newid = $"id={reuqest_id}";
			// date is sent as given. Unlike the history methods there is no empty check here, so a
			// null date sends 'date='.
			string NewDateType = "date=" + date;
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in real_fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newid,
				Newmarket,
				Newcode,
				NewDateType,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Sends one trend request per split group, each with that group's own id and fields.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestTrendV2(this DataCenter data_center, Security security, string date, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new List<DataResponseV2>();
			}
			// Trend mode drops finance fields, puts HQ fields under 207 with date_time added, and
			// puts all other fields under 208 with date_time first. The groups are requested in
			// parallel and the results come back in group order.
			List<DataCenterExtension.QuoteFieldRequestInfo> dataCenterExtensionQuoteFieldRequestInfos = DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.trend);
			List<Task<DataResponseV2>> tasks = new List<Task<DataResponseV2>>();
			foreach (DataCenterExtension.QuoteFieldRequestInfo info in dataCenterExtensionQuoteFieldRequestInfos)
			{
				// Each group goes through the single-group overload with IsAutoAddBaseId true, so
				// the 207 group also gains latest.
				tasks.Add(data_center.RequestTrendV2(info.request_id, security, date, info.request_ids, true, pageId, businessSendTime));
			}
			return await Task.WhenAll<DataResponseV2>(tasks.ToArray());
		}

		/// <summary>
		/// Transaction details (request id 220) between two DateTimes, converted to Unix
		/// timestamps.
		/// </summary>
		public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security, IEnumerable<QuoteField> fields, DateTime start_time, DateTime end_time, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=220";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			long l_start_time = start_time.DateTimeToUnixTimeStamp();
			long l_end_time = end_time.DateTimeToUnixTimeStamp();
			// For the four foreign exchange markets, both timestamps move forward by 28800 seconds
			// (8 hours) before sending. Other markets send them unchanged.
			if (security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange))
			{
				l_start_time += 28800L;
				l_end_time += 28800L;
			}
			string Newstart = $"start={l_start_time}";
			string Newend = $"end={l_end_time}";
			string Newdataype = DataCenterExtension.MakeKeyValues(
				"datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Count form: start is -Count. end=0 is sent when end_time is DateTime.MinValue; otherwise
		/// the end timestamp is sent, with the same foreign exchange shift as the range overload.
		/// </summary>
		public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security, IEnumerable<QuoteField> fields, int Count, DateTime end_time, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=220";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newstart = $"start={-Count}";
			string Newend;
			if (end_time.Equals(DateTime.MinValue))
			{
				Newend = "end=0";
			}
			else
			{
				long l_end_time = end_time.DateTimeToUnixTimeStamp();
				if (security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange))
				{
					l_end_time += 28800L;
				}
				Newend = $"end={l_end_time}";
			}
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Raw timestamp form: start and end are sent exactly as given, with no foreign exchange
		/// shift.
		/// </summary>
		public static async Task<DataResponseV2> RequestTransactionDetailV2(this DataCenter data_center, Security security, IEnumerable<QuoteField> fields, long start_time, long end_time, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=220";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newstart = $"start={start_time}";
			string Newend = $"end={end_time}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Sorted list of securities linked to one security, request id 7. linkcode uses the
		/// security's whole text form instead of separate market and code keys.
		/// </summary>
		public static async Task<DataResponseV2> RequestRelatedSecuritiesV2(this DataCenter data_center, Security security, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=7";
			string Newlinkcode = $"linkcode={security}";
			string Newsortbegin = $"sortbegin={sort_begin}";
			string Newsortcount = $"sortcount={sort_count}";
			string Newsortid = $"sortid={sort_field.FieldID}";
			// Sort order is sent as D for descending and A otherwise.
			string Newsortorder = "sortorder=" + ((sort_order == SortOrder.DESC) ? "D" : "A");
			string request;
			// Sorting by a field in realtime_year_period_field adds FuncPeriod=28673. The realtime
			// and other sort requests add the same key for that field.
			if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
			{
				string Comonick = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					Newlinkcode,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder,
					Comonick
				});
			}
			else
			{
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					Newlinkcode,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder
				});
			}
			DataCenter dataCenter = data_center;
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			// JoinKeyValuesV2 over a single string returns it unchanged, so the text sent equals
			// request.
			return await dataCenter.RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				request
			}), staticInfo);
		}

		/// <summary>
		/// Info tree cache shared by all callers. It stays null until RequestInfoTreeV2 parses a
		/// tree successfully; after that, tree requests return it without contacting the server.
		/// </summary>
		public static InfoTree info_tree
		{
			get;
			internal set;
		} = null;

		/// <summary>
		/// Fetches a file through request id 1007, with the path already base64-encoded by the
		/// caller and sent under urlbase64.
		/// </summary>
		public static async Task<DataResponseV2> RequestInfoServerFileBase64V2(this DataCenter data_center, string base64_path, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1007";
			string Newpath = "urlbase64=" + base64_path;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newpath
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Same request id 1007, with the path sent as plain text under URL.
		/// </summary>
		public static async Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter data_center, string path, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1007";
			string Newpath = "URL=" + path;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newpath
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		public static async Task<DataResponseV2> RequestStockLinkV2(this DataCenter data_center, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			// A fixed request string; no pieces are joined.
			string request = "id=103&reqid=19&filename=stocklink.ini&downloadcrc=0";
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 260. An empty market skips the request; timeIndex is sent as given, even when
		/// empty.
		/// </summary>
		public static async Task<DataResponseV2> RequestMarketCheck(this DataCenter data_center, string market, string timeIndex, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (string.IsNullOrEmpty(market))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=260";
			string Newmarket = "market=" + market;
			string NewIndex = "timeindexday=" + timeIndex;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				NewIndex
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Downloads a file by numeric id through request id 101, with downloadcrc=0.
		/// </summary>
		public static async Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter data_center, uint file_id, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=101";
			string Newcrc = "downloadcrc=0";
			string Newfileid = $"reqid={file_id}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newcrc,
				Newfileid
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		public static async Task<DataResponseV2> RequestTodayTimeInfoV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newresid = "id=209";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newresid,
				Newmarket,
				Newcode
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 305. start and end are passed through as strings, without conversion.
		/// </summary>
		public static async Task<DataResponseV2> RequestUSABeforeOrAfterV2(this DataCenter data_center, Security security, string start, string end, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=305";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string Newstart = "start=" + start;
			string Newend = "end=" + end;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype,
				Newstart,
				Newend
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 240. versionFlag is sent under timemaa and is 0 by default.
		/// </summary>
		public static async Task<DataResponseV2> RequestMarketIniFileV2(this DataCenter data_center, Market market, int versionFlag = 0, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newresid = "id=240";
			string NewVersion = $"timemaa={versionFlag}";
			string Newmarket = $"market={market}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newresid,
				NewVersion,
				Newmarket
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 102 with funcid 10. code uses the whole security text and there is no
		/// bad-security check; interpolating a null security gives 'code='.
		/// </summary>
		public static async Task<DataResponseV2> RequestDetailsIndustry(this DataCenter dataCenter, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=10";
			string stock_code = $"code={security}";
			string industry = "industry=details";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				stock_code,
				industry
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await dataCenter.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 102, funcid 14, for many securities. Bad securities are dropped and the rest
		/// are grouped by market into one codelist: codes c1 and c2 in market M1 plus c3 in M2 give
		/// codelist=M1(c1,c2);M2(c3). If no valid security remains, no request is sent.
		/// </summary>
		public static async Task<DataResponseV2> RequestIndustryNameV2(this DataCenter data_center, IEnumerable<Security> securities, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string Funcid = "funcid=14";
			Dictionary<Market, IEnumerable<Code>> market_codes_map = (from t in securities
			where !Security.IsNullOrBad(t)
			select t).GroupBy((Security s) => s.Market).ToDictionary(g => g.Key, (IGrouping<Market, Security> g) => from s in g
				select s.Code);
			if (market_codes_map.Count == 0)
			{
				return new DataResponseV2();
			}
			string Newcodelist = "codelist=" + string.Join(";", market_codes_map.Select(kv => string.Format("{0}({1})", kv.Key, string.Join(",", from code in kv.Value
				select code.ToString()))));
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Funcid,
				Newcodelist
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Same request and grouping as RequestIndustryNameV2, plus the extra induestry=name key.
		/// </summary>
		public static async Task<DataResponseV2> RequestBelongIndustryNameV2(this DataCenter data_center, IEnumerable<Security> securities, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string Funcid = "funcid=14";
			Dictionary<Market, IEnumerable<Code>> market_codes_map = (from t in securities
			where !Security.IsNullOrBad(t)
			select t).GroupBy((Security s) => s.Market).ToDictionary(g => g.Key, (IGrouping<Market, Security> g) => from s in g
				select s.Code);
			if (market_codes_map.Count == 0)
			{
				return new DataResponseV2();
			}
			string Newcodelist = "codelist=" + string.Join(";", market_codes_map.Select(kv => string.Format("{0}({1})", kv.Key, string.Join(",", from code in kv.Value
				select code.ToString()))));
			string Newinfo = "induestry=name";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Funcid,
				Newcodelist,
				Newinfo
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Same market-grouped codelist as RequestIndustryNameV2, with funcid 15.
		/// </summary>
		public static async Task<DataResponseV2> RequestFutureLinkedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string Funcid = "funcid=15";
			Dictionary<Market, IEnumerable<Code>> market_codes_map = (from t in securities
			where !Security.IsNullOrBad(t)
			select t).GroupBy((Security s) => s.Market).ToDictionary(g => g.Key, (IGrouping<Market, Security> g) => from s in g
				select s.Code);
			if (market_codes_map.Count == 0)
			{
				return new DataResponseV2();
			}
			string Newcodelist = "codelist=" + string.Join(";", market_codes_map.Select(kv => string.Format("{0}({1})", kv.Key, string.Join(",", from code in kv.Value
				select code.ToString()))));
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Funcid,
				Newcodelist
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 102, funcid 18, for one security's market and code.
		/// </summary>
		public static async Task<DataResponseV2> RequestSecurityBlockNamesV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=102";
			string FuncID = "funcid=18";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				Newmarket,
				Newcode
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Fixed block name CHINAFUTURELINK with funcid 16. No argument changes the request text.
		/// </summary>
		public static async Task<DataResponseV2> RequestFutureStockRelativeContentV2(this DataCenter data_center, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=16";
			string BlockName = "blockname=CHINAFUTURELINK";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				BlockName
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 102, funcid 5, for one security's market and code.
		/// </summary>
		public static async Task<DataResponseV2> RequestAHRelativeSecurityV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=5";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				Newmarket,
				Newcode
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		public static async Task<DataResponseV2> RequestBlockContentV2(this DataCenter data_center, uint block_id, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=12";
			// The block id is written in uppercase hex with a 0x prefix, so 255 becomes
			// blockid=0xFF. The sorted industry request writes the same id without the prefix.
			string Blockid = "blockid=0x" + block_id.ToString("X");
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				Blockid
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Looks up a block by name with funcid 4. The name is sent as given.
		/// </summary>
		public static async Task<DataResponseV2> RequestBlockIDV2(this DataCenter data_center, string block_name, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=4";
			string Newname = "blockname=" + block_name;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				Newname
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Sorted block members, funcid 22. sortid is fixed at 84 whatever args.sort_by is. The
		/// block id is plain hex, so 255 gives blockid=FF.
		/// </summary>
		public static async Task<DataResponseV2> RequestIndustrySortedSecuritiesV2(this DataCenter data_center, int block_id, SortArgs args, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=22";
			string Blockid = "blockid=" + block_id.ToString("X");
			string Newsortbegin = $"sortbegin={args.begin}";
			string Newsortcount = $"sortcount={args.count}";
			string Newsortid = "sortid=84";
			string Newsortorder = "sortorder=" + ((args.order == SortOrder.DESC) ? "D" : "A");
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				Blockid,
				Newsortid,
				Newsortbegin,
				Newsortcount,
				Newsortorder
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// funcid 21 over a security list grouped by market into codelist, such as
		/// M1(c1,c2);M2(c3). Unlike RequestIndustryNameV2 there is no validity filter or empty
		/// check, so an empty list still sends 'codelist='.
		/// </summary>
		public static async Task<DataResponseV2> RequestIndustrySortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, SortArgs args, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=102";
			string FuncID = "funcid=21";
			Dictionary<Market, IEnumerable<Code>> market_codes_map = (from s in securities
			group s by s.Market).ToDictionary(g => g.Key, (IGrouping<Market, Security> g) => from s in g
				select s.Code);
			string Newcodelist = "codelist=" + string.Join(";", market_codes_map.Select(kv => string.Format("{0}({1})", kv.Key, string.Join(",", from code in kv.Value
				select code.ToString()))));
			string Newsortbegin = $"sortbegin={args.begin}";
			string Newsortcount = $"sortcount={args.count}";
			string Newsortid = "sortid=84";
			string Newsortorder = "sortorder=" + ((args.order == SortOrder.DESC) ? "D" : "A");
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				FuncID,
				Newcodelist,
				Newsortid,
				Newsortbegin,
				Newsortcount,
				Newsortorder
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 1005 with infoid 2053 over a date range. Both dates are written as eight
		/// digits, yyyyMMdd.
		/// </summary>
		public static async Task<DataResponseV2> RequestInfoMinesHistoryDetailV2(this DataCenter data_center, Security security, DateTime start_time, DateTime end_time, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			// Loads the info tree first if it is not cached, even when the security is bad. A
			// failed load leaves info_tree null, and the request still goes out.
			if (DataCenterExtension.info_tree == null)
			{
				DataCenterExtension.info_tree = await data_center.RequestInfoTreeV2(pageId, null);
			}
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=1005";
			string Newinfoid = "infoid=2053";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newstart = "start=" + start_time.ToString("yyyyMMdd");
			string Newend = "end=" + end_time.ToString("yyyyMMdd");
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newinfoid,
				Newmarket,
				Newcode,
				Newstart,
				Newend
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 1002 with a fixed window, start=-186 and end=0.
		/// </summary>
		public static async Task<DataResponseV2> RequestRealtimeInfoMinesHistoryV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=1002";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newstart = "start=-186";
			string Newend = "end=0";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		public static async Task<DataResponseV2> RequestRealtimeInfoMinesDetailsV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1006";
			string Newinfoid = "infoid=2054";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			// Seconds since 1970 computed from UTC time. Start is one day (86400 s) earlier,
			// formatted as a double.
			double utc_now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			string Newstart = $"start={utc_now - 86400.0}";
			string Newend = "end=-1";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newinfoid,
				Newmarket,
				Newcode,
				Newstart,
				Newend
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 1003 for one security's market and code.
		/// </summary>
		public static async Task<DataResponseV2> RequestRealtimeInfoMinesV2(this DataCenter data_center, Security security, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1003";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 9, with the codes comma-joined into codelist. Returns an empty response when
		/// ListNullCheck flags the list, or when the list has entries and every one is null or
		/// empty.
		/// </summary>
		public static async Task<DataResponseV2> RequestFuzzySecurityV2(this DataCenter data_center, IEnumerable<string> codes, string pageId = "", DateTime? businessSendTime = null)
		{
			if (codes.ListNullCheck<string>() || (codes.Any<string>() && codes.All((string p) => string.IsNullOrEmpty(p))))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=9";
			string Newcodes = DataCenterExtension.MakeKeyValues("codelist", codes);
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newcodes
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 10 for one security and the chosen fields.
		/// </summary>
		public static async Task<DataResponseV2> RequestPriceVolumeDistributionV2(this DataCenter data_center, Security security, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=10";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 21. The sort and validity keys use capitalised names, and Sortorder is sent
		/// as given rather than mapped to D or A.
		/// </summary>
		public static async Task<DataResponseV2> RequestContributionV2(this DataCenter data_center, Security security, int SortId, string Sortorder, int SortBegin, int SortCount, long ValidBegin, long ValidEnd, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=21";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string NewSortBegin = string.Format("SortBegin={0}", SortBegin);
			string NewSortCount = string.Format("SortCount={0}", SortCount);
			string NewSortID = string.Format("SortId={0}", SortId);
			string NewSortorder = "Sortorder=" + Sortorder;
			string NewValidBegin = string.Format("ValidBegin={0}", ValidBegin);
			string NewValidEnd = string.Format("ValidEnd={0}", ValidEnd);
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype,
				NewSortBegin,
				NewSortCount,
				NewSortID,
				NewSortorder,
				NewValidBegin,
				NewValidEnd
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 1701. string.Join over a one-element array is just the market's text.
		/// </summary>
		public static async Task<DataResponseV2> RequestShortTermEventsV2(this DataCenter data_center, Market market, int max_count, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1701";
			string Newmarket = DataCenterExtension.MakeKeyValue("market", string.Join(",", new object[]
			{
				market
			}));
			string newMaxCount = $"maxcount={max_count}";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				newMaxCount
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// V3 form of short-term events. Each call takes the next instance id from
		/// InstanceIDProvider, and the market is sent as its OldID. Optional pieces left null
		/// (codes, timeStamp, dataType) still appear as empty lines, because JoinKeyValuesV3 joins
		/// nulls as empty strings.
		/// </summary>
		public static async Task<DataResponseV3> RequestShortTermEventsV3Async(this DataCenter data_center, Market market, int max_count, long? timeStamp = null, IEnumerable<Code> codes = null, List<string> dataType = null, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataResponseV3();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			int newInstID = (int)Weldalio.New.Internals.InstanceIDProvider.GetNext();
			string NewInstID = "instid=" + newInstID;
			string NewMethod = "method=qurealorder";
			string NewReType = "reqtype=4";
			string NewMarket = "market=" + market.Info.OldID.ToString();
			// codelist wraps the codes in the market's OldID: OldID 17 with codes c1 and c2 gives
			// codelist=17(c1,c2).
			string NewCodeList = ((codes != null) ? ("codelist=" + market.Info.OldID.ToString() + "(" + DataCenterExtension.JoinKeyCodelist(from code in codes
				select code.ToString()) + ")") : null);
			string newMaxCount = "maxcount=" + max_count.ToString();
			string newTimeStamp = ((timeStamp == null) ? null : ("endtime=" + timeStamp));
			string dataTypeStr = ((dataType == null) ? null : DataCenterExtension.MakeKeyValues("datatype", dataType));
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewInstID,
				NewMethod,
				NewReType,
				NewMarket,
				NewCodeList,
				newMaxCount,
				newTimeStamp,
				dataTypeStr
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// One calcprice request for a single market. Every code info is followed by a comma, so
		/// [a,b] gives codeinfo=a,b, with a trailing comma. It uses its own send time and an empty
		/// page id.
		/// </summary>
		private static async Task<DataResponseV3> RequestCalcPriceV3Async(this DataCenter data_center, Market market, IEnumerable<string> codeInfoList)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataResponseV3();
			}
			DateTime nBusinessSendTime = DateTime.Now;
			int newInstID = (int)Weldalio.New.Internals.InstanceIDProvider.GetNext();
			string instID = "instid=" + newInstID.ToString();
			string method = "method=calcprice";
			string subtype = "subtype=calcprice";
			string rightstype = "rightstype=forward";
			string marketParam = "market=" + market.OldIdOrNewMarket;
			string codeinfoStr = "codeinfo=";
			foreach (string codeInfoComma in codeInfoList)
			{
				codeinfoStr = codeinfoStr + codeInfoComma + ",";
			}
			string rettype = "rettype=json";
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				instID,
				method,
				subtype,
				rightstype,
				marketParam,
				codeinfoStr,
				rettype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, "", new DateTime?(nBusinessSendTime), "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// Groups the (security, code info) pairs by the security's market and sends one calcprice
		/// request per market in parallel. The result array has one response per market.
		/// </summary>
		public static async Task<DataResponseV3[]> RequestCalcPriceV3Async(this DataCenter data_center, IEnumerable<KeyValuePair<Security, string>> codeInfoList)
		{
			Dictionary<Market, List<string>> marketCodeMap = new Dictionary<Market, List<string>>();
			foreach (KeyValuePair<Security, string> code2code in codeInfoList)
			{
				Market market = code2code.Key.Market;
				List<string> code = null;
				marketCodeMap.TryGetValue(market, out code);
				if (code == null)
				{
					code = new List<string>();
					marketCodeMap[market] = code;
				}
				code.Add(code2code.Value);
			}
			List<Task<DataResponseV3>> taskList = new List<Task<DataResponseV3>>();
			foreach (KeyValuePair<Market, List<string>> kv in marketCodeMap)
			{
				taskList.Add(DataCenterExtension.RequestCalcPriceV3Async(data_center, kv.Key, kv.Value));
			}
			return await Task.WhenAll<DataResponseV3>(taskList);
		}

		/// <summary>
		/// Default market set for the free-text stock query. It delegates to the overload that
		/// takes markets.
		/// </summary>
		public static async Task<DataResponseV2> RequestWencaiStocksV2(this DataCenter data_center, string query_text, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			return await data_center.RequestWencaiStocksV2(query_text, new Market[]
			{
				Markets.USHA,
				Markets.USZA,
				Markets.USHT,
				Markets.QuitArrange
			}, pageId, businessSendTime);
		}

		/// <summary>
		/// Request id 1601. The markets are comma-joined under one market key, and query_text is
		/// sent as given.
		/// </summary>
		public static async Task<DataResponseV2> RequestWencaiStocksV2(this DataCenter data_center, string query_text, IEnumerable<Market> markets, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1601";
			string Newmarket = DataCenterExtension.MakeKeyValue("market", string.Join<Market>(",", markets));
			string wencai_query_key = "querykey=" + query_text;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				wencai_query_key
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Request id 1600 for one market. fields, indexs and timespan are sent as parallel comma
		/// lists under querykey, keyindex and timestamp, so entry i of each describes the same
		/// query.
		/// </summary>
		public static async Task<DataResponseV2> RequestWencaiRealtime(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<string> fields, IEnumerable<string> indexs, IEnumerable<string> timespan, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market) || !codes.Any<Code>())
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1600";
			string Newmarket = DataCenterExtension.MakeKeyValue("market", market.ToString());
			string NewCodelist = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string wencai_query_key = DataCenterExtension.MakeKeyValues("querykey", fields);
			string wencai_key_index = DataCenterExtension.MakeKeyValues("keyindex", indexs);
			string wencaiTimespan = DataCenterExtension.MakeKeyValues("timestamp", timespan);
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				NewCodelist,
				wencai_query_key,
				wencai_key_index,
				wencaiTimespan
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			DataResponseV2 data = await data_center.RequestDataV2Async(request, staticInfo);
			// Tags the response with its market. The multi-security overload sends one of these
			// per market and returns them together.
			data.requestInfo = market;
			return data;
		}

		/// <summary>
		/// Groups securities by market, keeping their order within each market. A null security
		/// throws when its Market is read.
		/// </summary>
		private static Dictionary<Market, List<Security>> CategorizeCodesByMarket(IEnumerable<Security> listSecurities)
		{
			Dictionary<Market, List<Security>> ret = new Dictionary<Market, List<Security>>();
			foreach (Security sec in listSecurities)
			{
				List<Security> maket = null;
				ret.TryGetValue(sec.Market, out maket);
				if (maket == null)
				{
					maket = new List<Security>();
					ret[sec.Market] = maket;
				}
				maket.Add(sec);
			}
			return ret;
		}

		/// <summary>
		/// Splits securities by market and runs one Wencai request per market in parallel.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<string> fields, IEnumerable<string> indexs, IEnumerable<string> timespan, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			Dictionary<Market, List<Security>> map = DataCenterExtension.CategorizeCodesByMarket(securities);
			List<Task<DataResponseV2>> taskList = new List<Task<DataResponseV2>>();
			foreach (KeyValuePair<Market, List<Security>> kv in map)
			{
				IEnumerable<Code> lstCodes = from s in kv.Value
				                             select s.Code;
				taskList.Add(data_center.RequestWencaiRealtime(kv.Key, lstCodes, fields, indexs, timespan, pageId, businessSendTime));
			}
			return await Task.WhenAll<DataResponseV2>(taskList);
		}

		/// <summary>
		/// Projects each IwencaiField into the three parallel lists. All three queries enumerate
		/// fields in the same order, so positions line up.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<IwencaiField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			return await data_center.RequestWencaiRealtime(securities, 
			                                               from item in fields
			                                               select item.ui_text, 
			                                               from item in fields
			                                               select item.index.ToString(), 
			                                               from item in fields
			                                               select item.timestamp, pageId, businessSendTime);
		}

		/// <summary>
		/// Sorted Wencai data is fetched as a realtime query on the sort field alone. The cast
		/// relies on sort_by being an IwencaiField, which RequestSortedSecuritiesV2 checks before
		/// calling.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestWencaiSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, SortArgs sort_args, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			return await data_center.RequestWencaiRealtime(securities, new List<IwencaiField>
			{
				sort_args.sort_by as IwencaiField
			}, pageId, businessSendTime);
		}

		/// <summary>
		/// Wencai sort within a block, request id 1600. Unlike the other sort requests, order is 1
		/// for descending and 0 otherwise, and sortid is fixed at 0 while keyindex carries the
		/// field.
		/// </summary>
		public static async Task<DataResponseV2> RequestWencaiCollectionV2(this DataCenter data_center, int block_id, int sort_begin, int sort_count, IwencaiField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=1600";
			string NewQueryKey = "querykey=" + sort_field.ui_text;
			string Newsortbegin = $"sortbegin={sort_begin}";
			string Newsortcount = $"sortcount={sort_count}";
			string newqkeyindex = $"keyindex={sort_field.index}";
			string NewBlockid = "blockid=" + block_id.ToString("X");
			string Newsortorder = "sortorder=" + ((sort_order == SortOrder.DESC) ? "1" : "0");
			string needmarket = "needmarket=1";
			string Newsortid = "sortid=0";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				NewQueryKey,
				Newsortbegin,
				Newsortcount,
				newqkeyindex,
				Newsortorder,
				needmarket,
				Newsortid,
				NewBlockid
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// A plain HTTP GET outside the DataCenter connection. query_text is URI-escaped before it
		/// is appended to the path.
		/// </summary>
		public static async Task<string> RequestQueryWencaiV2(this DataCenter data_center, string query_text)
		{
			return await Globals.HttpGetStringAsync("http://zx.newsfeed.example/i/index/index/app/11/q/" + Uri.EscapeDataString(query_text), false);
		}

		/// <summary>
		/// Core realtime request for one market, one request id and a field list. Repeated fields
		/// are removed from datatype. A bad market or an empty code list returns an empty response.
		/// </summary>
		public static async Task<DataResponseV2> RequestRealtimeV2(this DataCenter data_center, int id, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null, string traceId = "")
		{
			if (Market.IsNullOrBad(market) || !codes.Any<Code>())
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newid = DataCenterExtension.MakeKeyValue("id", id.ToString());
			string Newmarket = DataCenterExtension.MakeKeyValue("market", market.ToString());
			string Newcodelist = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields.Distinct<QuoteField>()
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newid,
				Newmarket,
				Newcodelist,
				Newdataype
			});
			// FuncPeriod=28673 is added only for request id 202, when the field list is no longer
			// than realtime_year_period_field (one entry) and contains a field from it. So [NCZJ]
			// gets the key, while [NCZJ, X] does not because the count is 2. The count is taken
			// before Distinct.
			bool codes_field = fields.Count<QuoteField>() <= DataCenterExtension.realtime_year_period_field.Count;
			if (id == 202 && codes_field)
			{
				IEnumerable<QuoteField> year_period = from item in fields
				where DataCenterExtension.realtime_year_period_field.IndexOf(item) >= 0
				select item;
				if (year_period.Any<QuoteField>())
				{
					string Comonick = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
					request = DataCenterExtension.JoinKeyValuesV2(new string[]
					{
						Newid,
						Newmarket,
						Newcodelist,
						Newdataype,
						Comonick
					});
				}
			}
			// The caller's traceId is kept, so all the requests made by one RequestRealtimeV2 call
			// share it.
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, traceId);
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Level-2 request with a fixed datatype of 10. start is sent only when it is non-empty.
		/// </summary>
		public static async Task<DataResponseV2> RequestLevel2Data(this DataCenter data_center, int request_id, Security security, string start, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newid = DataCenterExtension.MakeKeyValue("id", request_id.ToString());
			string Newmarket = DataCenterExtension.MakeKeyValue("market", security.Market.ToString());
			string Newcode = DataCenterExtension.MakeKeyValue("code", security.Code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValue("datatype", "10");
			string request;
			if (!string.IsNullOrEmpty(start))
			{
				string Newstart = DataCenterExtension.MakeKeyValue("start", start);
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newid,
					Newmarket,
					Newcode,
					Newdataype,
					Newstart
				});
				HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
				return await data_center.RequestDataV2Async(request, staticInfo);
			}
			request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newid,
				Newmarket,
				Newcode,
				Newdataype
			});
			HqStatisticTraceInfo traceInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, traceInfo);
		}

		/// <summary>
		/// Builds the trace record for a request. When Logger.EnableRequestLog is set, it also
		/// writes the request, with the calling module's name, to the debug log. DataCenter.Current
		/// must be set because its user id is read. An empty traceId gets a new GUID. LogTime is
		/// the formatted send time only when businessSendTime has a value, while BusinessSendTime
		/// falls back to now.
		/// </summary>
		internal static HqStatisticTraceInfo AddRequestLog(string request_param_str, string pageId, DateTime? businessSendTime, string traceId = "")
		{
			DateTime sendTime = businessSendTime ?? DateTime.Now;
			if (Logger.EnableRequestLog)
			{
				string method = Battlefield.Core.Helpers.GetStackTraceModelName();
				Logger.Debug("\r\n request:" + method + "=>" + request_param_str + "\r\n", true);
			}
			return new HqStatisticTraceInfo
			{
				Uid = DataCenter.Current.UserToken.UserId,
				Traceid = (string.IsNullOrEmpty(traceId) ? Guid.NewGuid().ToString() : traceId),
				Pageid = pageId,
				Var = HealthReport.GetExeVersion(),
				LogTime = (businessSendTime.HasValue ? businessSendTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss.fff") : null),
				TraceTime = new ElkTraceTime
				{
					BusinessSendTime = sendTime
				}
			};
		}

		/// <summary>
		/// Auction data via request id 242, using a file path built from the market text. For
		/// market text ABCD and code 123, the closing form is /quote/auction/ABC/ABCD_CLOSE_123.dat
		/// and the other form leaves out _CLOSE. The market text needs at least three characters,
		/// or Substring throws.
		/// </summary>
		public static async Task<DataResponseV2> RequestMarketIndexAuction(this DataCenter data_center, Security security, bool isClose = true, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=242";
			string Newmarket = "market=" + security.Market.ToString();
			string NewCode;
			if (!isClose)
			{
				NewCode = $"url=/quote/auction/{security.Market.ToString().Substring(0, 3)}/{security.Market.ToString()}_{security.Code}.dat";
			}
			else
			{
				NewCode = $"url=/quote/auction/{security.Market.ToString().Substring(0, 3)}/{security.Market.ToString()}_CLOSE_{security.Code}.dat";
			}
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				NewCode
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Moves every field that appears in target_fields out of fields and into its own request
		/// groups. fields is reassigned to a deferred query that excludes them, so each later call
		/// filters the result of the earlier ones. When no field matches, nothing changes.
		/// </summary>
		private static void UpdateQuoteFieldRequestInfoList(ref IEnumerable<QuoteField> fields, List<QuoteField> target_fields, List<DataCenterExtension.QuoteFieldRequestInfo> infos, DataCenterExtension.RequestType type)
		{
			IEnumerable<QuoteField> ret = from item in fields
			where target_fields.IndexOf(item) >= 0
			select item;
			if (ret.Any<QuoteField>())
			{
				infos.AddRange(DataCenterExtension.DistributeRequestIds(ret, type));
				fields = from item in fields
				where target_fields.IndexOf(item) < 0
				select item;
			}
		}

		/// <summary>
		/// Peels off, in turn, the fields of each special list, so each set gets its own realtime
		/// requests instead of sharing one with the rest; the remaining fields are distributed
		/// last. For example, [A, industry, NCZJ] produces the industry groups, then the NCZJ
		/// groups, then A's groups.
		/// </summary>
		private static List<DataCenterExtension.QuoteFieldRequestInfo> ClassifiedRealTimeRequestIds(IEnumerable<Security> codes, IEnumerable<QuoteField> fields)
		{
			List<DataCenterExtension.QuoteFieldRequestInfo> retInfos = new List<DataCenterExtension.QuoteFieldRequestInfo>();
			DataCenterExtension.UpdateQuoteFieldRequestInfoList(ref fields, DataCenterExtension.realtime_trend_fields, retInfos, DataCenterExtension.RequestType.realtime);
			DataCenterExtension.UpdateQuoteFieldRequestInfoList(ref fields, DataCenterExtension.realtime_candle_field, retInfos, DataCenterExtension.RequestType.realtime);
			DataCenterExtension.UpdateQuoteFieldRequestInfoList(ref fields, DataCenterExtension.realtime_Industy_field, retInfos, DataCenterExtension.RequestType.realtime);
			DataCenterExtension.UpdateQuoteFieldRequestInfoList(ref fields, DataCenterExtension.realtime_posistion_field, retInfos, DataCenterExtension.RequestType.realtime);
			DataCenterExtension.UpdateQuoteFieldRequestInfoList(ref fields, DataCenterExtension.realtime_exchanged_field, retInfos, DataCenterExtension.RequestType.realtime);
			DataCenterExtension.UpdateQuoteFieldRequestInfoList(ref fields, DataCenterExtension.realtime_year_period_field, retInfos, DataCenterExtension.RequestType.realtime);
			retInfos.AddRange(DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.realtime));
			return retInfos;
		}

		/// <summary>
		/// Sorts fields into groups and gives each group a request id from the table for type. HQ
		/// fields go to the base group. For candle and trend, date_time is held back and added
		/// later; for candle, prev_close and pre_settlement go to a relative group. HQ finance
		/// fields are dropped for trend; otherwise DQLTG gets its own group and the others form the
		/// finance group. All remaining fields form the drive group.
		/// </summary>
		private static List<DataCenterExtension.QuoteFieldRequestInfo> DistributeRequestIds(IEnumerable<QuoteField> fields, DataCenterExtension.RequestType type)
		{
			List<DataCenterExtension.QuoteFieldRequestInfo> retInfos = new List<DataCenterExtension.QuoteFieldRequestInfo>();
			List<QuoteField> baseFields = new List<QuoteField>();
			List<QuoteField> hqfinanceFields = new List<QuoteField>();
			List<QuoteField> driveFields = new List<QuoteField>();
			List<QuoteField> relativeFields = new List<QuoteField>();
			List<QuoteField> QDBFields = new List<QuoteField>();
			foreach (QuoteField field in fields)
			{
				if (field.IsBelongsToHQ())
				{
					// For candle and trend, date_time is skipped here and put back when the base
					// group is built.
					if (!field.Equals(QuoteFields.date_time) || (type != DataCenterExtension.RequestType.candle && type != DataCenterExtension.RequestType.trend))
					{
						if (field.Equals(QuoteFields.prev_close) || field.Equals(QuoteFields.pre_settlement))
						{
							if (type == DataCenterExtension.RequestType.candle)
							{
								relativeFields.Add(field);
								continue;
							}
						}
						baseFields.Add(field);
					}
				}
				else if (field.IsBelongsToHQFinance())
				{
					if (type != DataCenterExtension.RequestType.trend)
					{
						// DQLTG is matched by FieldID and replaced by the QuoteFields instance.
						if (field.FieldID == QuoteFields.DQLTG.FieldID)
						{
							QDBFields.Add(QuoteFields.DQLTG);
						}
						else
						{
							hqfinanceFields.Add(field);
						}
					}
				}
				else
				{
					driveFields.Add(field);
				}
			}
			// Id tables are indexed by group: 0 base, 1 finance and DQLTG, 2 drive, 3 relative.
			// Only candle fills the relative group, and candle has the one table with four
			// entries.
			List<int> classfic_request_ids = DataCenterExtension.realtime_classfic_request_ids;
			if (type == DataCenterExtension.RequestType.candle)
			{
				classfic_request_ids = DataCenterExtension.candle_classfic_request_ids;
			}
			if (type == DataCenterExtension.RequestType.trend)
			{
				classfic_request_ids = DataCenterExtension.trend_classfic_request_ids;
			}
			// Infos are added in the order base, finance, drive, DQLTG, relative. An empty group
			// produces no info.
			if (baseFields.Any<QuoteField>())
			{
				if (type == DataCenterExtension.RequestType.candle || type == DataCenterExtension.RequestType.trend)
				{
					// For candle and trend, the base group gets date_time back here, since it was
					// held out of the group above.
					if (baseFields.IndexOf(QuoteFields.date_time) < 0)
					{
						baseFields.Insert(0, QuoteFields.date_time);
					}
				}
				// Sorting follows QuoteField's own comparison, so date_time ends up wherever that
				// order places it, not necessarily at index 0.
				baseFields.Sort();
				retInfos.Add(new DataCenterExtension.QuoteFieldRequestInfo
				{
					request_ids = baseFields,
					request_id = classfic_request_ids[0]
				});
			}
			if (hqfinanceFields.Any<QuoteField>())
			{
				// Finance fields get date_time only for candle; trend never reaches here because
				// its finance fields were dropped. Distinct removes repeats, which the base group
				// does not do.
				if (type == DataCenterExtension.RequestType.candle)
				{
					hqfinanceFields.Insert(0, QuoteFields.date_time);
				}
				hqfinanceFields.Sort();
				retInfos.Add(new DataCenterExtension.QuoteFieldRequestInfo
				{
					request_ids = hqfinanceFields.Distinct<QuoteField>().ToList<QuoteField>(),
					request_id = classfic_request_ids[1]
				});
			}
			// Drive fields get date_time for both candle and trend.
			if (driveFields.Any<QuoteField>())
			{
				if (type == DataCenterExtension.RequestType.candle || type == DataCenterExtension.RequestType.trend)
				{
					driveFields.Insert(0, QuoteFields.date_time);
				}
				driveFields.Sort();
				DataCenterExtension.QuoteFieldRequestInfo relative_info = new DataCenterExtension.QuoteFieldRequestInfo
				{
					request_ids = driveFields,
					request_id = classfic_request_ids[2]
				};
				retInfos.Add(relative_info);
			}
			// The DQLTG group shares index 1 with the finance group, so it becomes a second
			// request under the same id. It is not sorted.
			if (QDBFields.Any<QuoteField>())
			{
				if (type == DataCenterExtension.RequestType.candle)
				{
					QDBFields.Insert(0, QuoteFields.date_time);
				}
				retInfos.Add(new DataCenterExtension.QuoteFieldRequestInfo
				{
					request_ids = QDBFields.Distinct<QuoteField>().ToList<QuoteField>(),
					request_id = classfic_request_ids[1]
				});
			}
			// Only candle fills this group, which is sent under the fourth candle id.
			if (relativeFields.Any<QuoteField>())
			{
				if (type == DataCenterExtension.RequestType.candle)
				{
					relativeFields.Insert(0, QuoteFields.date_time);
				}
				relativeFields.Sort();
				retInfos.Add(new DataCenterExtension.QuoteFieldRequestInfo
				{
					request_ids = relativeFields,
					request_id = classfic_request_ids[3]
				});
			}
			return retInfos;
		}

		/// <summary>
		/// For special calculator fields, collects their related base fields and targets them at
		/// the securities that NewUndirectedGraph links to the request's securities. baseids grows
		/// across calculator fields, so each pass redistributes every base field collected so far;
		/// merging by market and request id keeps fields and securities from repeating. fields
		/// itself is not changed. An empty securities sequence produces nothing.
		/// </summary>
		public static List<DataCenterExtension.QuoteFieldRequestInfo> ResetSpeicalClaculatorIds(IEnumerable<Security> securities, List<QuoteField> fields)
		{
			List<DataCenterExtension.QuoteFieldRequestInfo> retInfos = new List<DataCenterExtension.QuoteFieldRequestInfo>();
			List<QuoteField> ids = fields.Where((QuoteField id) => CalculatorCenter.IsSpecialCalclatorId(id)).ToList<QuoteField>();
			if (ids.Any<QuoteField>())
			{
				List<QuoteField> baseids = new List<QuoteField>();
				foreach (QuoteField calcId in ids)
				{
					foreach (QuoteField nid in CalculatorCenter.GetCalcBaseRelatedIds(calcId))
					{
						if (baseids.IndexOf(nid) < 0)
						{
							baseids.Add(nid);
						}
					}
					// securities is enumerated again on every pass, once by ToList and again by
					// Query.
					if (securities.ToList<Security>().Count > 0)
					{
						List<Security> relatedSecurities = NewUndirectedGraph.Instance.Query(securities).ToList<Security>();
						List<DataCenterExtension.QuoteFieldRequestInfo> infos = DataCenterExtension.DistributeRequestIds(baseids.ToList<QuoteField>(), DataCenterExtension.RequestType.realtime);
						if (infos.Any<DataCenterExtension.QuoteFieldRequestInfo>())
						{
							foreach (DataCenterExtension.QuoteFieldRequestInfo info in infos)
							{
								info.securities = relatedSecurities;
								if (retInfos.Count <= 0)
								{
									retInfos.Add(info);
								}
								else
								{
									try
									{
										// Merges into the first info with the same request id and
										// first-security market. If IsCanMerge throws, for example
										// on an empty securities list, the info is appended
										// unmerged instead.
										DataCenterExtension.QuoteFieldRequestInfo marsonInfo = retInfos.Find((DataCenterExtension.QuoteFieldRequestInfo o) => o.IsCanMerge(info));
										if (marsonInfo != null)
										{
											marsonInfo.Merge(info);
										}
										else
										{
											retInfos.Add(info);
										}
									}
									catch (Exception)
									{
										retInfos.Add(info);
									}
								}
							}
						}
					}
				}
			}
			return retInfos;
		}

		/// <summary>
		/// Replaces each calculator field in fields with its base fields, changing the caller's
		/// list, and returns extra requests for the codes each calculator also needs. With isPush
		/// the infos are returned as built, with request_id 0. Otherwise their fields are
		/// distributed into realtime groups and merged, as in ResetSpeicalClaculatorIds.
		/// </summary>
		public static List<DataCenterExtension.QuoteFieldRequestInfo> ResetClaculatorIds(List<QuoteField> fields, bool isPush = false)
		{
			List<DataCenterExtension.QuoteFieldRequestInfo> retInfos = new List<DataCenterExtension.QuoteFieldRequestInfo>();
			// ids is a separate list, so removing items from fields inside the loop does not
			// disturb the iteration.
			List<QuoteField> ids = fields.Where((QuoteField id) => CalculatorCenter.IsCalclatorId(id)).ToList<QuoteField>();
			if (ids.Any<QuoteField>())
			{
				foreach (QuoteField calcId in ids)
				{
					fields.Remove(calcId);
					foreach (QuoteField nid in CalculatorCenter.GetCalcBaseIds(calcId))
					{
						// A base field already present is not added again, so two calculators
						// sharing a base field request it once.
						if (fields.IndexOf(nid) < 0)
						{
							fields.Add(nid);
						}
					}
					foreach (CalculatorReleatedCodeInfo codeInfo in CalculatorCenter.GetCalcReleatedCodeInfos(calcId))
					{
						if (isPush)
						{
							retInfos.Add(new DataCenterExtension.QuoteFieldRequestInfo
							{
								securities = codeInfo.Securities.ToList<Security>(),
								request_ids = codeInfo.Fields.ToList<QuoteField>()
							});
						}
						else
						{
							List<DataCenterExtension.QuoteFieldRequestInfo> infos = DataCenterExtension.DistributeRequestIds(codeInfo.Fields, DataCenterExtension.RequestType.realtime);
							if (infos.Any<DataCenterExtension.QuoteFieldRequestInfo>())
							{
								foreach (DataCenterExtension.QuoteFieldRequestInfo info in infos)
								{
									info.securities = codeInfo.Securities.ToList<Security>();
									if (retInfos.Count <= 0)
									{
										retInfos.Add(info);
									}
									else
									{
										try
										{
											DataCenterExtension.QuoteFieldRequestInfo marsonInfo = retInfos.Find((DataCenterExtension.QuoteFieldRequestInfo o) => o.IsCanMerge(info));
											if (marsonInfo != null)
											{
												marsonInfo.Merge(info);
											}
											else
											{
												retInfos.Add(info);
											}
										}
										catch (Exception)
										{
											retInfos.Add(info);
										}
									}
								}
							}
						}
					}
				}
			}
			return retInfos;
		}

		/// <summary>
		/// Single-security convenience. It passes a null send time, so the list overload sets a new
		/// one.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, Security security, IEnumerable<QuoteField> req_fields, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new List<DataResponseV2>();
			}
			List<Security> securities = new List<Security>
			{
				security
			};
			return await data_center.RequestRealtimeV2(securities, req_fields, pageId, null, "");
		}

		/// <summary>
		/// Full realtime pipeline. Special calculator groups, calculator swaps and classified
		/// groups are combined into one list of infos. Each info is sent for its own securities, or
		/// the caller's when it has none, split by market, all in parallel under one shared
		/// traceId. Results are flattened in info order, then market order.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields, string pageId = "", DateTime? businessSendTime = null, string traceId = "")
		{
			List<DataResponseV2> result = new List<DataResponseV2>();
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (securities == null || reqFields == null)
			{
				return result;
			}
			// Returns an empty list when every security is bad or every field is null. A mix of
			// good and bad entries still goes ahead.
			if (securities.All((Security security) => Security.IsNullOrBad(security)) || reqFields.All((QuoteField field) => field == null))
			{
				return result;
			}
			List<QuoteField> fields = reqFields.ToList<QuoteField>();
			List<DataCenterExtension.QuoteFieldRequestInfo> infos = new List<DataCenterExtension.QuoteFieldRequestInfo>();
			// Order matters here. ResetSpeicalClaculatorIds must see fields before
			// ResetClaculatorIds removes the calculator fields, and ClassifiedRealTimeRequestIds
			// must see the list after the swap.
			infos.AddRange(DataCenterExtension.ResetSpeicalClaculatorIds(securities, fields));
			infos.AddRange(DataCenterExtension.ResetClaculatorIds(fields, false));
			infos.AddRange(DataCenterExtension.ClassifiedRealTimeRequestIds(securities, fields));
			traceId = (string.IsNullOrEmpty(traceId) ? Guid.NewGuid().ToString() : traceId);
			List<Task<IEnumerable<DataResponseV2>>> tasks = new List<Task<IEnumerable<DataResponseV2>>>();
			foreach (var entry in from info in infos
			let request_id = info.request_id
			let target_securities = (info.securities != null) ? info.securities : securities
			select new
			{
				request_id,
				target_securities,
				info
			})
			{
				tasks.Add(data_center.RequestRealtimeV2(entry.request_id, entry.target_securities, entry.info.request_ids, pageId, businessSendTime, traceId));
			}
			IEnumerable<DataResponseV2>[] infoArr = await Task.WhenAll<IEnumerable<DataResponseV2>>(tasks.ToArray());
			IEnumerable<DataResponseV2>[] array = infoArr;
			for (int i = 0; i < array.Length; i++)
			{
				foreach (DataResponseV2 item in array[i])
				{
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the request with DistributeCacheService into values already cached and values
		/// that must still be fetched. Only the latter are requested, through RequestRealtimeV2
		/// under one shared traceId. An empty pageId is replaced by the method name.
		/// </summary>
		public static async Task<DataResponseV2WithCacheInfo> RequestRealTimeV2WithCache(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields, string pageId = "", DateTime? businessSendTime = null)
		{
			DataResponseV2WithCacheInfo ret = new DataResponseV2WithCacheInfo
			{
				CacheResponse = new Dictionary<Security, Dictionary<Field, object>>(),
				RealTimeResponse = new List<DataResponseV2>()
			};
			businessSendTime = businessSendTime ?? DateTime.Now;
			pageId = (string.IsNullOrEmpty(pageId) ? "RequestRealTimeV2WithCache" : pageId);
			DataResponseV2WithCacheInfo result;
			if (securities == null || reqFields == null)
			{
				result = ret;
			}
			else if (securities.All((Security security) => Security.IsNullOrBad(security)) || reqFields.All((QuoteField field) => field == null))
			{
				result = ret;
			}
			else
			{
				RequestRealTimeDispatchInfo requestInfo = DistributeCacheService.GetRealTimeDisPatchInfo(securities, reqFields);
				string traceId = Guid.NewGuid().ToString();
				List<Task<IEnumerable<DataResponseV2>>> tasks = new List<Task<IEnumerable<DataResponseV2>>>();
				foreach (RealTimeDispatchInfo info in requestInfo.RealTimeInfos)
				{
					tasks.Add(dataCenter.RequestRealtimeV2(info.Securities, info.Reqfields, pageId, businessSendTime, traceId));
				}
				IEnumerable<DataResponseV2>[] infoArr = await Task.WhenAll<IEnumerable<DataResponseV2>>(tasks.ToArray());
				List<DataResponseV2> reqResult = new List<DataResponseV2>();
				IEnumerable<DataResponseV2>[] array = infoArr;
				for (int i = 0; i < array.Length; i++)
				{
					foreach (DataResponseV2 item in array[i])
					{
						reqResult.Add(item);
					}
				}
				// CacheResponse is replaced by the dispatch info's map only on this path. The
				// early returns keep the empty dictionary.
				ret.CacheResponse = requestInfo.CacheInfos;
				ret.RealTimeResponse = reqResult;
				result = ret;
			}
			return result;
		}

		/// <summary>
		/// Sends one request id to many securities: they are grouped by market and one request per
		/// market is issued in parallel.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter data_center, int id, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null, string traceId = "")
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			Dictionary<Market, List<Security>> map = DataCenterExtension.CategorizeCodesByMarket(securities);
			List<Task<DataResponseV2>> taskList = new List<Task<DataResponseV2>>();
			foreach (KeyValuePair<Market, List<Security>> kv in map)
			{
				IEnumerable<Code> lstCodes = from s in kv.Value
				                             select s.Code;
				taskList.Add(data_center.RequestRealtimeV2(id, kv.Key, lstCodes, fields, pageId, businessSendTime, traceId));
			}
			return await Task.WhenAll<DataResponseV2>(taskList);
		}

		/// <summary>
		/// Option argument request for many securities, one request per market. full_code is added
		/// to the field list once here, so every per-market request carries it.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestOptionArg(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			Dictionary<Market, List<Security>> map = DataCenterExtension.CategorizeCodesByMarket(securities);
			List<QuoteField> reqFields = fields.ToList<QuoteField>();
			if (reqFields.IndexOf(QuoteFields.full_code) < 0)
			{
				reqFields.Add(QuoteFields.full_code);
			}
			List<Task<DataResponseV2>> taskList = new List<Task<DataResponseV2>>();
			foreach (KeyValuePair<Market, List<Security>> kv in map)
			{
				IEnumerable<Code> lstCodes = from s in kv.Value
				                             select s.Code;
				taskList.Add(data_center.RequestOptionArg(kv.Key, lstCodes, reqFields, pageId, businessSendTime));
			}
			return await Task.WhenAll<DataResponseV2>(taskList);
		}

		/// <summary>
		/// Request id 202 with the extmod shopt key. datatype lists every field, including
		/// full_code, while extdatatype lists the same fields without full_code.
		/// </summary>
		public static async Task<DataResponseV2> RequestOptionArg(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market) || !codes.Any<Code>())
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newid = DataCenterExtension.MakeKeyValue("id", "202");
			string Newmarket = DataCenterExtension.MakeKeyValue("market", market.ToString());
			string Newcodelist = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			List<QuoteField> exfields = (from field in fields
			where !field.Equals(QuoteFields.full_code)
			select field).ToList<QuoteField>();
			string Newexdataype = DataCenterExtension.MakeKeyValues("extdatatype", 
				from field in exfields
				select field.FieldID.ToString());
			string Newmodname = DataCenterExtension.MakeKeyValue("extmod", "shopt");
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newid,
				Newmarket,
				Newcodelist,
				Newdataype,
				Newexdataype,
				Newmodname
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Candle request by count. The Period becomes its real id and the right arguments become
		/// protocol strings. end_time must be numeric text: Convert.ToInt64 throws on anything else
		/// and turns a null string into 0.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, Period period, long count, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new List<DataResponseV2>();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Right = RightConverter.ToProtocolString(rights_args.Status);
			string Rights_Opt = RightConverter.VolumeToProtocolString(rights_args.IsVolumeExclude);
			return await data_center.RequestCandleV2(security, (uint)period.GetRealId(), count, Convert.ToInt64(end_time), fields, Right, Rights_Opt, pageId, businessSendTime);
		}

		/// <summary>
		/// Candle request by start and end text. Both times are passed through unchanged.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, Period period, string start_time, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new List<DataResponseV2>();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Right = RightConverter.ToProtocolString(rights_args.Status);
			string Rights_Opt = RightConverter.VolumeToProtocolString(rights_args.IsVolumeExclude);
			return await data_center.RequestCandleV2(security, (uint)period.GetRealId(), start_time, end_time, fields, Right, Rights_Opt, pageId, businessSendTime);
		}

		/// <summary>
		/// Splits the fields into candle groups (ids 210 to 213), requests each group in parallel
		/// and tags only the first response with the security.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, uint period, long count, long end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new List<DataResponseV2>();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			List<DataCenterExtension.QuoteFieldRequestInfo> infos = DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.candle);
			List<Task<DataResponseV2>> tasks = new List<Task<DataResponseV2>>();
			foreach (DataCenterExtension.QuoteFieldRequestInfo info in infos)
			{
				tasks.Add(data_center.RequestCandleV2(info.request_id, security, period, count, end_time, info.request_ids, Right, Rights_Opt, pageId, businessSendTime));
			}
			DataResponseV2[] datas = await Task.WhenAll<DataResponseV2>(tasks.ToArray());
			// Only datas[0] carries requestSecurity. With no groups the array is empty and nothing
			// is tagged.
			if (datas.Length >= 1)
			{
				datas[0].requestSecurity = security;
			}
			return datas;
		}

		/// <summary>
		/// Range form of the grouped candle request. The bad-security check happens in the
		/// per-group method, which then returns empty responses.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter data_center, Security security, uint period, string start_time, string end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			List<DataCenterExtension.QuoteFieldRequestInfo> infos = DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.candle);
			List<Task<DataResponseV2>> tasks = new List<Task<DataResponseV2>>();
			foreach (DataCenterExtension.QuoteFieldRequestInfo info in infos)
			{
				tasks.Add(data_center.RequestCandleV2(info.request_id, security, period, start_time, end_time, info.request_ids, Right, Rights_Opt, pageId, businessSendTime));
			}
			DataResponseV2[] datas = await Task.WhenAll<DataResponseV2>(tasks.ToArray());
			if (datas.Length >= 1)
			{
				datas[0].requestSecurity = security;
			}
			return datas;
		}

		/// <summary>
		/// One candle group, with start and end sent as given.
		/// </summary>
		private static async Task<DataResponseV2> RequestCandleV2(this DataCenter data_center, int id, Security code, uint period, string start_time, string end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(code))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newid = DataCenterExtension.MakeKeyValue("id", id.ToString());
			string Newmarket = DataCenterExtension.MakeKeyValue("market", code.Market.ToString());
			string Newcode = DataCenterExtension.MakeKeyValue("code", code.Code.ToString());
			string Newstart = DataCenterExtension.MakeKeyValue("start", start_time.ToString());
			string Newend = DataCenterExtension.MakeKeyValue("end", end_time.ToString());
			string Newperiod = DataCenterExtension.MakeKeyValue("period", period.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			List<string> strs = new List<string>
			{
				Newid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				Newdataype,
				Newperiod
			};
			// Right and Rights_Opt are sent only for markets that are neither futures/spot nor
			// options, and only when non-empty. For those markets both strings must be non-null,
			// because Length is read.
			if (!code.Market.IsFutureOrSpot() && !code.Market.IsOption())
			{
				if (Right.Length > 0)
				{
					strs.Add(DataCenterExtension.MakeKeyValue("fuquan", Right));
				}
				if (Rights_Opt.Length > 0)
				{
					strs.Add(DataCenterExtension.MakeKeyValue("fuquanopt", Rights_Opt));
				}
			}
			string request = DataCenterExtension.JoinKeyValuesV2(strs.ToArray());
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Count form of one candle group. start is the negated count, so 100 gives start=-100.
		/// </summary>
		private static async Task<DataResponseV2> RequestCandleV2(this DataCenter data_center, int id, Security code, uint period, long count, long end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(code))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newid = DataCenterExtension.MakeKeyValue("id", id.ToString());
			string Newmarket = DataCenterExtension.MakeKeyValue("market", code.Market.ToString());
			string Newcode = DataCenterExtension.MakeKeyValue("code", code.Code.ToString());
			string Newstart = DataCenterExtension.MakeKeyValue("start", (-count).ToString());
			string Newend = DataCenterExtension.MakeKeyValue("end", end_time.ToString());
			string Newperiod = DataCenterExtension.MakeKeyValue("period", period.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			List<string> strs = new List<string>
			{
				Newid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				Newdataype,
				Newperiod
			};
			if (!code.Market.IsFutureOrSpot() && !code.Market.IsOption())
			{
				if (Right.Length > 0)
				{
					strs.Add(DataCenterExtension.MakeKeyValue("fuquan", Right));
				}
				if (Rights_Opt.Length > 0)
				{
					strs.Add(DataCenterExtension.MakeKeyValue("fuquanopt", Rights_Opt));
				}
			}
			string request = DataCenterExtension.JoinKeyValuesV2(strs.ToArray());
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Chooses the sort route from the sort field. An IwencaiField goes to the Wencai realtime
		/// query, industry goes to the industry sort (funcid 21), and anything else goes to the id
		/// 7 sort. Each result is returned as a sequence.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV2>> RequestSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, SortArgs sort_args, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (sort_args.sort_by is IwencaiField)
			{
				return await data_center.RequestWencaiSortedSecuritiesV2(securities, sort_args, pageId, businessSendTime);
			}
			if (sort_args.sort_by.Equals(QuoteFields.industry))
			{
				DataResponseV2[] dataindustry = new DataResponseV2[]
				{
					await data_center.RequestIndustrySortedSecuritiesV2(securities, sort_args, pageId, businessSendTime)
				};
				return dataindustry;
			}
			DataResponseV2[] data = new DataResponseV2[]
			{
				await data_center.RequestSortedSecuritiesV2(securities, sort_args.begin, sort_args.count, sort_args.sort_by as QuoteField, sort_args.order, pageId, businessSendTime)
			};
			return data;
		}

		/// <summary>
		/// Sorts a security list through request id 7. Bad securities are dropped and the rest are
		/// grouped by market into blockcodelist, such as M1(c1,c2);M2(c3). If no valid security
		/// remains, an empty response is returned without a request.
		/// </summary>
		public static async Task<DataResponseV2> RequestSortedSecuritiesV2(this DataCenter data_center, IEnumerable<Security> securities, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=7";
			Dictionary<Market, IEnumerable<Code>> market_codes_map = (from t in securities
			where !Security.IsNullOrBad(t)
			select t).GroupBy((Security s) => s.Market).ToDictionary(g => g.Key, (IGrouping<Market, Security> g) => from s in g
				select s.Code);
			if (market_codes_map.Count == 0)
			{
				return new DataResponseV2();
			}
			string Newcodelist = "blockcodelist=" + string.Join(";", market_codes_map.Select(kv => string.Format("{0}({1})", kv.Key, string.Join(",", from code in kv.Value
				select code.ToString()))));
			string Newsortbegin = $"sortbegin={sort_begin}";
			string Newsortcount = $"sortcount={sort_count}";
			string Newsortid = $"sortid={sort_field.FieldID}";
			string Newsortorder = "sortorder=" + ((sort_order == SortOrder.DESC) ? "D" : "A");
			string request = string.Empty;
			// Adds FuncPeriod when sorting by a field in realtime_year_period_field, as
			// RequestRelatedSecuritiesV2 does.
			if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
			{
				string Comonick = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					Newcodelist,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder,
					Comonick
				});
			}
			else
			{
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					Newcodelist,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder
				});
			}
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Same routing as RequestSortedSecuritiesV2, but for a block id. The default route also
		/// passes the exclusion settings from sort_args.
		/// </summary>
		public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter data_center, int block_id, SortArgs sort_args, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (sort_args.sort_by is IwencaiField)
			{
				return await data_center.RequestWencaiCollectionV2(block_id, sort_args.begin, sort_args.count, sort_args.sort_by as IwencaiField, sort_args.order, pageId, businessSendTime);
			}
			if (sort_args.sort_by.Equals(QuoteFields.industry))
			{
				DataResponseV2 dataindustry = await data_center.RequestIndustrySortedSecuritiesV2(block_id, sort_args, pageId, businessSendTime);
				return dataindustry;
			}
			DataResponseV2 data = await data_center.RequestSortedCollectionV2(block_id, sort_args.begin, sort_args.count, sort_args.sort_by as QuoteField, sort_args.order, sort_args.excludeOption, sort_args.excludeCodes, sort_args.excludeBlockIds, pageId, businessSendTime);
			return data;
		}

		/// <summary>
		/// Block sort via request id 7 with reqflag=blockserver. The three exclusion keys are
		/// always sent, with empty values when unset.
		/// </summary>
		public static async Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter data_center, int block_id, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, ExcludeOption exclude_option, IEnumerable<string> exclude_codes, ExcludeBlockIds exclude_block_ids, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=7";
			string NewBlock = "blockid=" + block_id.ToString("X");
			string NewReqFlag = "reqflag=blockserver";
			string Newsortbegin = $"sortbegin={sort_begin}";
			string Newsortcount = $"sortcount={sort_count}";
			string Newsortid = $"sortid={sort_field.FieldID}";
			string Newsortorder = "sortorder=" + ((sort_order == SortOrder.DESC) ? "D" : "A");
			// ExcludeOption is written as its numeric value via format d. None gives an empty
			// value.
			string NewExcludeOption = "excludeoption=" + (exclude_option.Equals(ExcludeOption.None) ? string.Empty : exclude_option.ToString("d"));
			string NewExcludeCodes = "excludecodes=" + ((exclude_codes == null) ? string.Empty : string.Join(",", exclude_codes));
			// ExcludeBlockIds is written as flag names via format f, with spaces removed, so flags
			// A and B combined become A,B. None gives an empty value.
			string NewExcludeBlockIds = "excludeblockids=" + (exclude_block_ids.Equals(ExcludeBlockIds.None) ? string.Empty : exclude_block_ids.ToString("f").Replace(" ", string.Empty));
			string request = string.Empty;
			if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
			{
				string Comonick = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					NewBlock,
					NewReqFlag,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder,
					Comonick,
					NewExcludeOption,
					NewExcludeCodes,
					NewExcludeBlockIds
				});
			}
			else
			{
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					NewBlock,
					NewReqFlag,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder,
					NewExcludeOption,
					NewExcludeCodes,
					NewExcludeBlockIds
				});
			}
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Block sort without the exclusion keys; otherwise it matches RequestSortedCollectionV2.
		/// </summary>
		public static async Task<DataResponseV2> RequestSortedBlockContentV2(this DataCenter data_center, int block_id, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=7";
			string NewBlock = "blockid=" + block_id.ToString("X");
			string NewBlockBelongReqFlag = "reqflag=blockserver";
			string Newsortbegin = $"sortbegin={sort_begin}";
			string Newsortcount = $"sortcount={sort_count}";
			string Newsortid = $"sortid={sort_field.FieldID}";
			string Newsortorder = "sortorder=" + ((sort_order == SortOrder.DESC) ? "D" : "A");
			string request = string.Empty;
			if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
			{
				string Comonick = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					NewBlock,
					NewBlockBelongReqFlag,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder,
					Comonick
				});
			}
			else
			{
				request = DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newrid,
					NewBlock,
					NewBlockBelongReqFlag,
					Newsortbegin,
					Newsortcount,
					Newsortid,
					Newsortorder
				});
			}
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Single-market form. A bad market returns an empty response before delegating.
		/// </summary>
		public static async Task<DataResponseV2> RequestMarketSecurityListV2(this DataCenter data_center, Market market, int sort_begin, int sort_count, Field sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataResponseV2();
			}
			return await data_center.RequestMarketsSecurityListV2Async(new[] { market }, sort_begin, sort_count, sort_field, sort_order, pageId, businessSendTime);
		}

		/// <summary>
		/// The market list request (id 6) over one or more markets, named comma-joined in one "market" key as
		/// RequestWencaiStocksV2 does; RequestMarketSecurityListV2 sends it for one market.
		/// </summary>
		public static async Task<DataResponseV2> RequestMarketsSecurityListV2Async(this DataCenter data_center, IEnumerable<Market> markets, int sort_begin, int sort_count, Field sort_field, SortOrder sort_order, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			var kvs = new List<string>
			{
				"id=6",
				DataCenterExtension.MakeKeyValues("market", markets.Select(market => market.ToString())),
				$"sortbegin={sort_begin}",
				$"sortcount={sort_count}",
				$"sortid={sort_field.FieldID}",
				"sortorder=" + ((sort_order == SortOrder.DESC) ? "D" : "A")
			};
			// sort_field is cast to QuoteField. A Field of another type becomes null, which
			// IndexOf does not find, so no FuncPeriod is added.
			if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field as QuoteField) >= 0)
			{
				kvs.Add(DataCenterExtension.MakeKeyValue("FuncPeriod", "28673"));
			}
			string request = DataCenterExtension.JoinKeyValuesV2(kvs.ToArray());
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Pattern search, request id 8. The key is sent as given.
		/// </summary>
		public static async Task<DataResponseV2> RequestQuerySecuritiesV2(this DataCenter data_center, string query_key, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=8";
			string NewQueryKey = "pattern=" + query_key;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				NewQueryKey
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Same pattern search, with needmarket passed through.
		/// </summary>
		public static async Task<DataResponseV2> RequestQuerySecuritiesWithMarketV2(this DataCenter data_center, string query_key, string needmarket, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string Newrid = "id=8";
			string NewQueryKey = "pattern=" + query_key;
			string Newmarket = "needmarket=" + needmarket;
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				NewQueryKey,
				Newmarket
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Auction data, request id 204, with start and end sent as given.
		/// </summary>
		public static async Task<DataResponseV2> RequestAuctionV2(this DataCenter data_center, Security security, string start, string end, IEnumerable<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=204";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newstart = "start=" + start;
			string Newend = "end=" + end;
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newstart,
				Newend,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Makes sure the info tree is cached, then requests the info list with no start time
		/// (LastTextTime=0).
		/// </summary>
		public static async Task<DataResponseV2> RequestSecurityInfoListV2(this DataCenter data_center, Security security, InfoType info_field, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (DataCenterExtension.info_tree == null)
			{
				DataCenterExtension.info_tree = await data_center.RequestInfoTreeV2(pageId, businessSendTime);
			}
			return await data_center.RequestSecurityInfoListV2(security, info_field, DateTime.MinValue, 0, pageId, businessSendTime);
		}

		/// <summary>
		/// Returns the cached tree when present. Otherwise it requests id 1000 with lastmodify=0
		/// and parses the reply. A failed response, an empty body or any parse error returns null
		/// and leaves the cache empty, so the next call tries again.
		/// </summary>
		public static async Task<InfoTree> RequestInfoTreeV2(this DataCenter dataCenter, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (DataCenterExtension.info_tree != null)
			{
				return DataCenterExtension.info_tree;
			}
			string Newrid = "id=1000";
			string Newlastmodify = "lastmodify=0";
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newlastmodify
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			DataResponseV2 data_request = await dataCenter.RequestDataV2Async(request, staticInfo);
			if (data_request.IsBad)
			{
				return null;
			}
			byte[] byt_array = data_request.AsBytes();
			if (byt_array == null || byt_array.Length == 0)
			{
				return null;
			}
			try
			{
				// Layout: 4 leading bytes are skipped, then comes a UltiTextDataV1 header whose
				// ItemCount gives the number of items. Each item is a UltiTextDataItemV1 followed
				// by its name, url, extension and appendix, as GBK bytes of the lengths stored in
				// the item.
				int index = 4;
				UltiTextDataV1 ultiTextInfo = DataCenterExtension.ByteArrayToStructure<UltiTextDataV1>(byt_array, index);
				index += Marshal.SizeOf<UltiTextDataV1>();
				InfoTree returnValue = new InfoTree();
				for (int i = 0; i < ultiTextInfo.ItemCount; i++)
				{
					UltiTextDataItemV1 itemInfo = DataCenterExtension.ByteArrayToStructure<UltiTextDataItemV1>(byt_array, index);
					index += Marshal.SizeOf<UltiTextDataItemV1>();
					// Each string read advances index by its stored length, so the next item
					// starts right after the appendix. A length that runs past the array throws,
					// and the catch returns null.
					string name = Encoding.GetEncoding("GBK").GetString(byt_array, index, (int)itemInfo.name_length);
					index += itemInfo.name_length;
					string urlpath = Encoding.GetEncoding("GBK").GetString(byt_array, index, (int)itemInfo.url_length);
					index += itemInfo.url_length;
					string extension = Encoding.GetEncoding("GBK").GetString(byt_array, index, (int)itemInfo.extension_length);
					index += itemInfo.extension_length;
					string appendix = Encoding.GetEncoding("GBK").GetString(byt_array, index, (int)itemInfo.appendix_length);
					index += itemInfo.appendix_length;
					InfoTreeNode node = new InfoTreeNode
					{
						NodeID = itemInfo.node_id,
						ParentNodeID = itemInfo.parent_node_id,
						InfoType = itemInfo.type,
						Name = name,
						Url = urlpath,
						Extension = extension,
						Appendix = appendix
					};
					// Nodes are stored by NodeID, so a repeated id overwrites the earlier node.
					returnValue.tree_nodes[(int)node.NodeID] = node;
				}
				data_request.TraceTimeInfo.TraceTime.ResponseParsingCompletedTime = DateTime.Now;
				DataCenterExtension.info_tree = returnValue;
			}
			catch (Exception)
			{
				return null;
			}
			return DataCenterExtension.info_tree;
		}

		/// <summary>
		/// Copies Marshal.SizeOf&lt;T&gt;() bytes, starting at startIndex, into unmanaged memory
		/// and marshals them into T. The buffer is freed even when copying throws, for example when
		/// fewer bytes remain than the struct needs.
		/// </summary>
		private static T ByteArrayToStructure<T>(byte[] bytes, int startIndex) where T : struct
		{
			int size = Marshal.SizeOf<T>();
			IntPtr buffer = Marshal.AllocHGlobal(size);
			T result;
			try
			{
				Marshal.Copy(bytes, startIndex, buffer, size);
				result = Marshal.PtrToStructure<T>(buffer);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			return result;
		}

		/// <summary>
		/// Info list request, id 1001. summary is set from info_field: 1 for the three reading
		/// types, otherwise 0. LastTextTime is 0 for DateTime.MinValue, otherwise the Unix
		/// timestamp of start.
		/// </summary>
		public static async Task<DataResponseV2> RequestSecurityInfoListV2(this DataCenter data_center, Security security, InfoType info_field, DateTime start, int summary = 0, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			summary = (info_field == InfoType.jalsavan_tape_reading || info_field == InfoType.market_trend_reading || info_field == InfoType.into_kxyd) ? 1 : 0;
			string Newrid = "id=1001";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newinfodid = $"textid={(int)info_field}";
			string Newstart = "LastTextTime=0";
			if (start != DateTime.MinValue)
			{
				Newstart = string.Format("LastTextTime={0}", start.DateTimeToUnixTimeStamp());
			}
			string Newexsummary = string.Format("summary={0}", summary);
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newinfodid,
				Newstart,
				Newexsummary
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Level-2 orders, request id 225. With isCheckNew, one element carries two pairs,
		/// end=0&amp;start=-10000. Without it, the empty element leaves a trailing '&amp;'.
		/// </summary>
		public static async Task<DataResponseV2> RequestLevel2OredrV2(this DataCenter data_center, Security security, ICollection<QuoteField> fields, bool isCheckNew = false, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=225";
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string newstart = "";
			if (isCheckNew)
			{
				newstart = "end=0&start=-10000";
			}
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype,
				newstart
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Level-2 one-by-one data under a request id chosen by the caller.
		/// </summary>
		public static async Task<DataResponseV2> RequestLevel2OneByeOneV2(this DataCenter data_center, int requestId, Security security, ICollection<QuoteField> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			if (Security.IsNullOrBad(security))
			{
				return new DataResponseV2();
			}
			string Newrid = "id=" + requestId.ToString();
			string Newmarket = $"market={security.Market}";
			string Newcode = $"code={security.Code}";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(request, staticInfo);
		}

		/// <summary>
		/// Push subscription, id 10101, with the code sent as codelist. Returns the job from
		/// SubscribeDataV2Async, or an empty DataPushJob for a bad security.
		/// </summary>
		public static DataPushJob SubscribeTrendV2(this DataCenter data_center, string name, Security security, ICollection<QuoteField> fields)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataPushJob();
			}
			string Newrid = "id=10101";
			string Newmarket = $"market={security.Market}";
			string Newcode = "codelist=" + security.Code;
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			});
			return data_center.SubscribeDataV2Async(request);
		}

		/// <summary>
		/// Bid push, id 10122, with the same shape as SubscribeTrendV2.
		/// </summary>
		public static DataPushJob SubscribeBidV2(this DataCenter data_center, string name, Security security, ICollection<QuoteField> fields)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataPushJob();
			}
			string Newrid = "id=10122";
			string Newmarket = $"market={security.Market}";
			string Newcode = "codelist=" + security.Code;
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			});
			return data_center.SubscribeDataV2Async(request);
		}

		/// <summary>
		/// Realtime push for one security, id 10001 with addpushinfo=1. full_code is added when it
		/// is missing.
		/// </summary>
		public static DataPushJob SubscribeRealtimeV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> req_fields)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			List<QuoteField> fields = req_fields.ToList<QuoteField>();
			if (fields.IndexOf(QuoteFields.full_code) < 0)
			{
				fields.Add(QuoteFields.full_code);
			}
			// Swaps calculator fields in the list for their base fields before datatype is built
			// from it.
			DataCenterExtension.ResetClaculatorIds(fields, true);
			List<Code> codes = new List<Code>
			{
				sec.Code
			};
			string Newrid = "id=10001";
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string addpushinfo = "addpushinfo=1";
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype,
				addpushinfo
			}));
		}

		/// <summary>
		/// Market-level realtime push. A bad market or an empty code list gives an empty job.
		/// Fields are sent as given, without adding full_code.
		/// </summary>
		public static DataPushJob SubscribeRealtimeV2(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields)
		{
			if (Market.IsNullOrBad(market) || !codes.Any<Code>())
			{
				return new DataPushJob();
			}
			string Newrid = "id=10001";
			string Newmarket = $"market={market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string addpushinfo = "addpushinfo=1";
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype,
				addpushinfo
			}));
		}

		/// <summary>
		/// Capital flow push, id 10200, for one security.
		/// </summary>
		public static DataPushJob SubscribeCapitalFlowV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			List<Code> codes = new List<Code>
			{
				sec.Code
			};
			string Newrid = "id=10200";
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			}));
		}

		/// <summary>
		/// Realtime push for many securities. One job per market carries the main fields, and each
		/// calculator info adds one job per market of its own securities with its own fields.
		/// full_code is added to the main list and to every info's fields.
		/// </summary>
		public static IEnumerable<DataPushJob> SubscribeRealtimeV2(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<QuoteField> Reqfields)
		{
			List<QuoteField> fields = Reqfields.ToList<QuoteField>();
			if (fields.IndexOf(QuoteFields.full_code) < 0)
			{
				fields.Add(QuoteFields.full_code);
			}
			// The special calculator infos are built before ResetClaculatorIds strips calculator
			// fields from fields, the same order as in RequestRealtimeV2.
			List<DataCenterExtension.QuoteFieldRequestInfo> infos = DataCenterExtension.ResetSpeicalClaculatorIds(securities, fields);
			infos.AddRange(DataCenterExtension.ResetClaculatorIds(fields, true));
			Dictionary<Market, List<Security>> map = DataCenterExtension.CategorizeCodesByMarket(securities);
			List<DataPushJob> joblist = new List<DataPushJob>();
			foreach (KeyValuePair<Market, List<Security>> kv in map)
			{
				IEnumerable<Code> lstCodes = from s in kv.Value
				                             select s.Code;
				DataPushJob job = data_center.SubscribeRealtimeV2(kv.Key, lstCodes, fields);
				joblist.Add(job);
			}
			foreach (DataCenterExtension.QuoteFieldRequestInfo info in infos)
			{
				if (info.request_ids.IndexOf(QuoteFields.full_code) < 0)
				{
					info.request_ids.Add(QuoteFields.full_code);
				}
				// Every info here has securities set by the helper that built it, so each one is
				// grouped by its own markets.
				foreach (KeyValuePair<Market, List<Security>> infoMarket in DataCenterExtension.CategorizeCodesByMarket(info.securities))
				{
					IEnumerable<Code> infoCodes = from s in infoMarket.Value
					                              select s.Code;
					DataPushJob infoJob = data_center.SubscribeRealtimeV2(infoMarket.Key, infoCodes, info.request_ids);
					joblist.Add(infoJob);
				}
			}
			return joblist;
		}

		/// <summary>
		/// Big trade push in V3 form, with the next instance id. market and codelist use the
		/// market's OldID, and money carries the lower limit.
		/// </summary>
		public static DataPushJob SubscribeBigTradeV3(this DataCenter data_center, Market market, IEnumerable<Code> codes, string action, int LowerLimit)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataPushJob();
			}
			int newInstID = (int)Weldalio.New.Internals.InstanceIDProvider.GetNext();
			string NewInstID = "instid=" + newInstID.ToString();
			string NewMethod = "method=subfundcalc";
			string NewMarket = "market=" + market.Info.OldID.ToString();
			string NewCodeList = string.Format("codelist={0}({1})", market.Info.OldID, string.Join<Code>(",", from code in codes
				select code));
			string newmoney = "money=" + LowerLimit.ToString();
			string newAction = "action=" + action;
			return data_center.SubscribeDataV3Async(DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewInstID,
				NewMethod,
				NewMarket,
				NewCodeList,
				newAction,
				newmoney
			}));
		}

		/// <summary>
		/// Level-2 rank push under a request id chosen by the caller, for one security. No datatype
		/// is sent.
		/// </summary>
		public static DataPushJob SubscribeLevel2RankV2(this DataCenter data_center, int requestid, Security sec)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			string Newid = "id=" + requestid;
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValue("codelist", sec.Code.ToString());
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newid,
				Newmarket,
				Newcode
			}));
		}

		/// <summary>
		/// Trade history push, id 10121, for one security.
		/// </summary>
		public static DataPushJob SubscribeTradeHistoryV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			List<Code> codes = new List<Code>
			{
				sec.Code
			};
			string Newrid = "id=10121";
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			}));
		}

		/// <summary>
		/// Time-and-sales trade history push, id 10125, for one security.
		/// </summary>
		public static DataPushJob SubscribeTASTradeHistoryV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			List<Code> codes = new List<Code>
			{
				sec.Code
			};
			string Newrid = "id=10125";
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			}));
		}

		/// <summary>
		/// Trader detail push, id 10201, for one security.
		/// </summary>
		public static DataPushJob SubscribeTraderDetailV2(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			List<Code> codes = new List<Code>
			{
				sec.Code
			};
			string Newrid = "id=10201";
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			}));
		}

		/// <summary>
		/// Bid/ask rank push, id 10207, for one security.
		/// </summary>
		public static DataPushJob SubscribeBidAsk500Rank(this DataCenter data_center, Security sec, IEnumerable<QuoteField> fields)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataPushJob();
			}
			List<Code> codes = new List<Code>
			{
				sec.Code
			};
			string Newrid = "id=10207";
			string Newmarket = $"market={sec.Market}";
			string Newcode = DataCenterExtension.MakeKeyValues("codelist", 
				from code in codes
				select code.ToString());
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			}));
		}

		/// <summary>
		/// Short-term events push, id 1700, for one market.
		/// </summary>
		public static DataPushJob SubscribeShortTermEventsV2(this DataCenter data_center, Market market)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataPushJob();
			}
			string Newrid = "id=1700";
			string Newmarket = $"market={market}";
			return data_center.SubscribeDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket
			}));
		}

		/// <summary>
		/// V3 short-term events subscription using the next instance id. It sends
		/// accept_ziptype=snappy and the market as its OldID.
		/// </summary>
		public static DataPushJob SubscribeShortTermEventsV3(this DataCenter data_center, Market market, string action)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataPushJob();
			}
			int newInstID = (int)Weldalio.New.Internals.InstanceIDProvider.GetNext();
			string NewInstID = "instid=" + newInstID.ToString();
			string NewMethod = "method=subrealorder";
			string NewMarket = "market=" + market.Info.OldID.ToString();
			string newAction = "action=" + action;
			string newAcceptZipType = "accept_ziptype=snappy";
			return data_center.SubscribeDataV3Async(DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewInstID,
				NewMethod,
				NewMarket,
				newAction,
				newAcceptZipType
			}));
		}

		/// <summary>
		/// Level-2 order push under a request id chosen by the caller.
		/// </summary>
		public static DataPushJob SubscribeLevel2Order(this DataCenter data_center, int SubscribeId, Security security, ICollection<QuoteField> fields)
		{
			if (Security.IsNullOrBad(security))
			{
				return new DataPushJob();
			}
			string Newrid = "id=" + SubscribeId;
			string Newmarket = $"market={security.Market}";
			string Newcode = "codelist=" + security.Code;
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newrid,
				Newmarket,
				Newcode,
				Newdataype
			});
			return data_center.SubscribeDataV2Async(request);
		}

		/// <summary>
		/// Joins V2 pieces with '&amp;'. Null and empty pieces become empty segments but keep their
		/// separators.
		/// </summary>
		internal static string JoinKeyValuesV2(params string[] kvs)
		{
			return string.Join("&", kvs);
		}

		/// <summary>
		/// Joins V3 pieces with newlines, handling null and empty pieces the same way.
		/// </summary>
		internal static string JoinKeyValuesV3(params string[] kvs)
		{
			return string.Join("\n", kvs);
		}

		internal static string JoinKeyCodelist(IEnumerable<string> values)
		{
			return string.Join(",", values);
		}

		internal static string MakeKeyValue(string key, string value)
		{
			return key + "=" + value;
		}

		/// <summary>
		/// For example, key datatype with values 10 and 11 gives datatype=10,11. An empty sequence
		/// gives datatype=.
		/// </summary>
		internal static string MakeKeyValues(string key, IEnumerable<string> values)
		{
			return key + "=" + string.Join(",", values);
		}

		/// <summary>
		/// ClassifiedRealTimeRequestIds peels off each of these lists, so their fields travel in
		/// their own realtime requests.
		/// </summary>
		private static readonly List<QuoteField> realtime_trend_fields = new List<QuoteField>
		{
			QuoteFields.BLOCK_ACCER
		};

		private static readonly List<QuoteField> realtime_candle_field = new List<QuoteField>
		{
			QuoteFields.ZHANGDIFU_5D,
			QuoteFields.ZHANGDIFU_10D,
			QuoteFields.ZHANGDIFU_20D
		};

		private static readonly List<QuoteField> realtime_Industy_field = new List<QuoteField>
		{
			QuoteFields.industry
		};

		private static readonly List<QuoteField> realtime_posistion_field = new List<QuoteField>
		{
			QuoteFields.pre_posistion,
			QuoteFields.position_increase_daily
		};

		private static readonly List<QuoteField> realtime_exchanged_field = new List<QuoteField>
		{
			QuoteFields.CDR_YJL
		};

		/// <summary>
		/// Internal because the sort requests check it too. Requesting or sorting by a field in
		/// this list adds FuncPeriod=28673.
		/// </summary>
		internal static readonly List<QuoteField> realtime_year_period_field = new List<QuoteField>
		{
			QuoteFields.NCZJ
		};

		/// <summary>
		/// Realtime group ids by group index: base, finance, drive.
		/// </summary>
		private static List<int> realtime_classfic_request_ids = new List<int>
		{
			200,
			201,
			202
		};

		/// <summary>
		/// Candle group ids by group index: base, finance, drive, relative.
		/// </summary>
		private static List<int> candle_classfic_request_ids = new List<int>
		{
			210,
			211,
			212,
			213
		};

		/// <summary>
		/// Trend group ids. Indexes 1 and 2 both map to 208; trend drops finance fields, so only
		/// drive fields go out under 208.
		/// </summary>
		private static List<int> trend_classfic_request_ids = new List<int>
		{
			207,
			208,
			208
		};

		/// <summary>
		/// Maps info types to external list feeds, exposed through OtherInfoRoutes.
		/// </summary>
		private static Dictionary<InfoType, string> c_other_info_routes = new Dictionary<InfoType, string>
		{
			{
				InfoType.sh_to_hk_news,
				"http://stock.newsfeed.example/hgtxw_list/index.xml"
			},
			{
				InfoType.hk_news,
				"http://stock.newsfeed.example/hks/hknews_list/index.xml"
			},
			{
				InfoType.hk_pan_info,
				"http://stock.newsfeed.example/hks/ggydg_list/index.xml"
			},
			{
				InfoType.foreign_exchange_news,
				"http://index.newsfeed.example/list/510/index.xml"
			},
			{
				InfoType.foreign_exchange_fx,
				"http://index.newsfeed.example/list/whfx/index.xml"
			},
			{
				InfoType.foreign_exchange_cj,
				"http://index.newsfeed.example/list/gjcj/index.xml"
			},
			{
				InfoType.golabl_market,
				"http://index.newsfeed.example/list/583/index.xml"
			},
			{
				InfoType.golabl_finance,
				"http://index.newsfeed.example/list/582/index.xml"
			},
			{
				InfoType.golabl_economic_data,
				"http://news.newsfeed.example/cjzx_list/index.xml"
			},
			{
				InfoType.multiply_futures,
				"http://goodsfu.newsfeed.example/qhgd_list/index.xml"
			},
			{
				InfoType.guzhuan_news,
				"http://ai.newsfeed.example/transfer/openapi/transfer/?webapp=5&websource=1&limit=100&listid=cl_020001"
			},
			{
				InfoType.guzhuan_news2,
				"http://ai.newsfeed.example/transfer/openapi/transfer/?webapp=5&websource=1&limit=100&listid=cl_020002"
			}
		};

		/// <summary>
		/// Returns the shared dictionary itself, so a change made through it is seen by every
		/// caller.
		/// </summary>
		public static Dictionary<InfoType, string> OtherInfoRoutes
		{
			get
			{
				return DataCenterExtension.c_other_info_routes;
			}
		}

		private static HttpClient http_client { get; set; } = new HttpClient();

		/// <summary>
		/// Batches usage-statistics lines. Without isRightNow a value is only queued until
		/// BratenorChannelMaxCount (20) entries are waiting. The next value after that triggers a send
		/// of the queue and that value. With isRightNow the
		/// queue and the value are flushed at once. All shared state is guarded by
		/// _bratenorOperationLocker.
		/// </summary>
		public static async Task PushBratenor(this DataCenter dataCenter, string value, bool isRightNow)
		{
			// The key is taken with Interlocked before the lock, so every queued value gets a
			// distinct dictionary key.
			int key = Interlocked.Increment(ref DataCenterExtension.id);
			byte[] reqBytes = null;
			object bratenorOperationLocker = DataCenterExtension._bratenorOperationLocker;
			lock (bratenorOperationLocker)
			{
				if (!isRightNow && DataCenterExtension.BratenorTemporaryStore.Count < DataCenterExtension.BratenorChannelMaxCount)
				{
					DataCenterExtension.BratenorTemporaryStore.Add(key, value);
					return;
				}
				// Each queued line gets a trailing CRLF. The current value is appended last,
				// without one.
				foreach (KeyValuePair<int, string> entry in DataCenterExtension.BratenorTemporaryStore)
				{
					DataCenterExtension.BratenorBuffer.Append(entry.Value + "\r\n");
				}
				DataCenterExtension.BratenorTemporaryStore.Clear();
				DataCenterExtension.BratenorBuffer.Append(value);
				// The buffer is empty only when nothing was queued and the value adds nothing. In
				// that case no request is made.
				if (DataCenterExtension.BratenorBuffer.Length == 0)
				{
					return;
				}
				// The buffer is encoded and cleared while still under the lock, so the bytes are a
				// consistent snapshot and what other callers append later is kept for their send.
				reqBytes = WeldalioHelper.GbkEncoding.GetBytes(DataCenterExtension.BratenorBuffer.ToString());
				DataCenterExtension.BratenorBuffer.Clear();
			}
			// The send runs outside the lock: GBK bytes, snappy-compressed, base64 under data,
			// request id 1507 and no trace record.
			if (reqBytes != null)
			{
				string strData = Convert.ToBase64String(PackUnzipper.CompressSnappyBytes(reqBytes));
				string Newid = "id=1507";
				string NewUaFlag = "UaFlag=BASED";
				string Newdata = "data=" + strData;
				await dataCenter.RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newid,
					NewUaFlag,
					Newdata
				}), null);
			}
		}

		/// <summary>
		/// Sends one value at once, with no batching: GBK bytes, snappy-compressed, base64, request
		/// id 1509.
		/// </summary>
		public static async Task PushBratenorC13(this DataCenter dataCenter, string value)
		{
			byte[] res = WeldalioHelper.GbkEncoding.GetBytes(value);
			if (res != null)
			{
				string strData = Convert.ToBase64String(PackUnzipper.CompressSnappyBytes(res));
				string Newid = "id=1509";
				string NewUaFlag = "UaFlag=BASED";
				string Newdata = "data=" + strData;
				await dataCenter.RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newid,
					NewUaFlag,
					Newdata
				}), null);
			}
		}

		/// <summary>
		/// Same batching as PushBratenor but for hardware lines. It uses its own lock, a plain list
		/// instead of a keyed dictionary, and UTF-8 instead of GBK.
		/// </summary>
		public static async Task PushHardwareBratenor(this DataCenter dataCenter, string value, bool isRightNow)
		{
			byte[] reqBytes = null;
			object bratenorHardwareLocker = DataCenterExtension._bratenorHardwareLocker;
			lock (bratenorHardwareLocker)
			{
				if (!isRightNow && DataCenterExtension.BratenorHardwareTemporaryStore.Count < DataCenterExtension.BratenorChannelMaxCount)
				{
					DataCenterExtension.BratenorHardwareTemporaryStore.Add(value);
					return;
				}
				foreach (string entry in DataCenterExtension.BratenorHardwareTemporaryStore)
				{
					DataCenterExtension.BratenorHardwareBuffer.Append(entry + "\r\n");
				}
				DataCenterExtension.BratenorHardwareTemporaryStore.Clear();
				DataCenterExtension.BratenorHardwareBuffer.Append(value);
				if (DataCenterExtension.BratenorHardwareBuffer.Length == 0)
				{
					return;
				}
				// UTF-8 here, where PushBratenor uses GBK.
				reqBytes = Encoding.UTF8.GetBytes(DataCenterExtension.BratenorHardwareBuffer.ToString());
				DataCenterExtension.BratenorHardwareBuffer.Clear();
			}
			if (reqBytes != null)
			{
				string strData = Convert.ToBase64String(PackUnzipper.CompressSnappyBytes(reqBytes));
				// Request id 1508. Compression and base64 are the same as in PushBratenor.
				string Newid = "id=1508";
				string NewUaFlag = "UaFlag=BASED";
				string Newdata = "data=" + strData;
				await dataCenter.RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
				{
					Newid,
					NewUaFlag,
					Newdata
				}), null);
			}
		}

		/// <summary>
		/// Sends bytes prepared by the caller, base64 only with no compression, under request id
		/// 1504.
		/// </summary>
		public static async Task PushC8Bratenor(this DataCenter dataCenter, byte[] bufferBytes)
		{
			string strData = Convert.ToBase64String(bufferBytes);
			string Newid = "id=1504";
			string NewUaFlag = "UaFlag=BASED";
			string Newdata = "data=" + strData;
			await dataCenter.RequestDataV2Async(DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				Newid,
				NewUaFlag,
				Newdata
			}), null);
		}

		/// <summary>
		/// V3 fund calculation query without an instance id. codelist uses the market's OldID,
		/// period is fixed and money carries the lower limit.
		/// </summary>
		public static async Task<DataResponseV3> RequestSuperCashV3(this DataCenter data_center, Market market, IEnumerable<Code> codes, int LowerLimit, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market))
			{
				return new DataResponseV3();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=qufundcalc";
			string NewMarket = "market=" + market.Info.OldID.ToString();
			string NewCodeList = string.Format("codelist={0}({1})", market.Info.OldID, string.Join<Code>(",", from code in codes
				select code));
			string newperiod = "period=7169";
			string newmoney = "money=" + LowerLimit.ToString();
			string NewRetType = "rettype=hqfile";
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				NewMarket,
				NewCodeList,
				newperiod,
				newmoney,
				NewRetType
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// V3 order detail lookup for one order sequence number, with the market sent as its OldID.
		/// </summary>
		public static async Task<DataResponseV3> RequsetOrderDetailV3(this DataCenter data_center, Security sec, long orderbumb, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Security.IsNullOrBad(sec))
			{
				return new DataResponseV3();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=orderkeeper";
			string NewMarket = "market=" + sec.Market.Info.OldID.ToString();
			string NewCode = "code=" + sec.Code.ToString();
			string neworder = "orderseq=" + orderbumb.ToString();
			string newsubtype = "subtype=1";
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				NewMarket,
				NewCode,
				neworder,
				newsubtype
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// Splits securities by market and sends one V3 Wencai request per market in parallel.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV3>> RequestWencaiRealtimeV3(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<string> fields, IEnumerable<int> indexs, IEnumerable<string> timespan, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			Dictionary<Market, List<Security>> map = DataCenterExtension.CategorizeCodesByMarket(securities);
			List<Task<DataResponseV3>> taskList = new List<Task<DataResponseV3>>();
			foreach (KeyValuePair<Market, List<Security>> kv in map)
			{
				IEnumerable<Code> lstCodes = from s in kv.Value
				                             select s.Code;
				taskList.Add(data_center.RequestWencaiRealtimeV3(kv.Key, lstCodes, fields, indexs, timespan, pageId, businessSendTime));
			}
			return await Task.WhenAll<DataResponseV3>(taskList);
		}

		/// <summary>
		/// V3 Wencai request. The request text has only the method line; the parameters travel as a
		/// JSON body built by hand, with codes, query keys and timestamps quoted and key indexes
		/// left as numbers. For example, market M, codes c1 and c2, one key k with index 3 and
		/// timestamp t give
		/// {"market":"M","codelist":["c1","c2"],"querykey":["k"],"keyindex":[3],"timestamp":["t"]}.
		/// </summary>
		public static async Task<DataResponseV3> RequestWencaiRealtimeV3(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<string> fields, IEnumerable<int> indexs, IEnumerable<string> timespan, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market) || !codes.Any<Code>())
			{
				return new DataResponseV3();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=quwencai";
			DataCenterExtension.WencaiRealtimeInfo wencaiInfo = new DataCenterExtension.WencaiRealtimeInfo(market.ToString(), (from it in codes
				select it.ToString()).ToArray<string>(), fields.ToArray<string>(), indexs.ToArray<int>(), timespan.ToArray<string>());
			string NewDataJson = "{\"market\":\"" + wencaiInfo.market + "\",\"codelist\":[" + string.Join(",", from item in wencaiInfo.codelist
				select "\"" + item.ToString() + "\"") + "],\"querykey\":[" + string.Join(",", from item in fields
				select "\"" + item + "\"") + "],\"keyindex\":[" + string.Join<int>(",", indexs) + "],\"timestamp\":[" + string.Join(",", from item in timespan
				select "\"" + item + "\"") + "]}";
			// JoinKeyValuesV2 over one piece returns it unchanged.
			string request = DataCenterExtension.JoinKeyValuesV2(new string[]
			{
				NewMethod
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			DataResponseV3 data = await data_center.RequestDataV3Async(request, NewDataJson, staticInfo);
			// The response carries the parameters it answers, so per-market results can be matched
			// up.
			data.requestInfo = wencaiInfo;
			return data;
		}

		/// <summary>
		/// V3 statscalc for updownlimit data on one market. Unlike the other V3 methods, market and
		/// codelist use the market's text, not its OldID.
		/// </summary>
		public static async Task<DataResponseV3> RequestStatscalcRealtimeV3(this DataCenter data_center, Market market, IEnumerable<Code> codes, IEnumerable<Field> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			if (Market.IsNullOrBad(market) || !codes.Any<Code>())
			{
				return new DataResponseV3();
			}
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=statscalc";
			string Newdataclass = "dataclass=updownlimit";
			string NewMarket = "market=" + market.ToString();
			string newtime = "datetime=0(0-0)";
			string newperiod = "period=0";
			string Newdataype = DataCenterExtension.MakeKeyValues("datatype", 
				from field in fields
				select field.FieldID.ToString());
			string NewCodeList = string.Format("codelist={0}({1})", market, string.Join<Code>(",", from code in codes
				select code));
			string NewRetType = "rettype=hqfile";
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				Newdataclass,
				NewMarket,
				newtime,
				newperiod,
				Newdataype,
				NewCodeList,
				NewRetType
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// Per-market fan-out of RequestStatscalcRealtimeV3, with the requests running in parallel.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV3>> RequestStatscalcRealtimeV3(this DataCenter data_center, IEnumerable<Security> securities, IEnumerable<Field> fields, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			Dictionary<Market, List<Security>> map = DataCenterExtension.CategorizeCodesByMarket(securities);
			List<Task<DataResponseV3>> taskList = new List<Task<DataResponseV3>>();
			foreach (KeyValuePair<Market, List<Security>> kv in map)
			{
				IEnumerable<Code> lstCodes = from s in kv.Value
				                             select s.Code;
				taskList.Add(data_center.RequestStatscalcRealtimeV3(kv.Key, lstCodes, fields, pageId, businessSendTime));
			}
			return await Task.WhenAll<DataResponseV3>(taskList);
		}

		/// <summary>
		/// V3 udns login or logout. appid is sent only on login.
		/// </summary>
		public static async Task<DataResponseV3> RequestPersonalizedChannelLogin(this DataCenter data_center, bool isLogin, string appid, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=udns";
			string Newaction = isLogin ? "action=login" : "action=logout";
			string Newappid = "appid=" + appid;
			string request = (!isLogin) ? DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				Newaction
			}) : DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				Newaction,
				Newappid
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// udns updatecheckstatus, with the push ids passed through.
		/// </summary>
		public static async Task<DataResponseV3> SendUpdateCheckStatus(this DataCenter data_center, string pushid, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=udns";
			string Newaction = "action=updatecheckstatus";
			string Newpushid = "pushids=" + pushid;
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				Newaction,
				Newpushid
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// udns pushmsgs, with the push ids passed through.
		/// </summary>
		public static async Task<DataResponseV3> SendReplyPushMsgs(this DataCenter data_center, string pushid, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=udns";
			string Newaction = "action=pushmsgs";
			string Newpushid = "pushids=" + pushid;
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				Newaction,
				Newpushid
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// One select request per market string, run in parallel. Each string goes out as that
		/// request's codelist.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV3>> RequestStatSelectRealtimeV3(this DataCenter data_center, IEnumerable<string> markets, string cal_id, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			List<Task<DataResponseV3>> taskList = new List<Task<DataResponseV3>>();
			foreach (string market in markets)
			{
				taskList.Add(data_center.RequestSelectRealtimeV3(cal_id, market, pageId, businessSendTime));
			}
			return await Task.WhenAll<DataResponseV3>(taskList);
		}

		/// <summary>
		/// Select request with a fixed market line of USHA, period 0 and ttl 1000. codelyst and
		/// cal_id are passed through.
		/// </summary>
		public static async Task<DataResponseV3> RequestSelectRealtimeV3(this DataCenter data_center, string cal_id, string codelyst, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=select";
			string NewCodelyst = "codelist=" + codelyst;
			string newdatatime = "datetime=0(0-0)";
			string NewSelectBy = "selectby=" + cal_id;
			string NewTTL = "ttl=1000";
			string NewMarket = "market=USHA";
			string newPeriod = "period=0";
			string NewRetType = "rettype=hqfile";
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				NewCodelyst,
				newdatatime,
				NewSelectBy,
				NewTTL,
				NewMarket,
				newPeriod,
				NewRetType
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(request, staticInfo);
		}

		/// <summary>
		/// Builds a single statssort request and returns its response in a one-element list.
		/// Markets and exclude codes each get a trailing comma and code lists a trailing semicolon,
		/// so markets M1 and M2 give market=M1,M2,. The sort field's id is sent as both sortby and
		/// datatype.
		/// </summary>
		public static async Task<IEnumerable<DataResponseV3>> RequestStatssortRealtimeV3(this DataCenter data_center, IEnumerable<string> marketes, IEnumerable<string> reCodeListes, SortArgs sort_args, List<string> listExcludeCodes, string pageId = "", DateTime? businessSendTime = null)
		{
			List<DataResponseV3> TaskList = new List<DataResponseV3>();
			businessSendTime = businessSendTime ?? DateTime.Now;
			string NewMethod = "method=statssort";
			string NewMarket = "";
			string NewCodeList = "";
			string NewExcludeCodes = "";
			foreach (string market in marketes)
			{
				NewMarket = NewMarket + market + ",";
			}
			foreach (string code in reCodeListes)
			{
				NewCodeList = NewCodeList + code + ";";
			}
			foreach (string ExCode in listExcludeCodes)
			{
				NewExcludeCodes = NewExcludeCodes + ExCode + ",";
			}
			string NewRealMarket = "market=" + NewMarket;
			string NewRealCode = "codelist=" + NewCodeList;
			string NewRealTime = string.Format("sortby={0}", sort_args.sort_by.FieldID);
			string NewsortID = string.Format("datatype={0}", sort_args.sort_by.FieldID);
			string Newsortorder = "sortdir=" + ((sort_args.order == SortOrder.DESC) ? "D" : "A");
			string NewSortBegin = string.Format("sortbegin={0}", sort_args.begin);
			string NewSortCount = string.Format("sortcount={0}", sort_args.count);
			string NewDataClass = "dataclass=updownlimit";
			string NewRealExcludeCode = "excludecodes=" + NewExcludeCodes;
			string newPeriod = "period=0";
			string NewTimedatetime = "datetime=0(0-0)";
			string NewRetType = "rettype=hqfile";
			string request = DataCenterExtension.JoinKeyValuesV3(new string[]
			{
				NewMethod,
				NewRealMarket,
				NewRealCode,
				NewRealTime,
				NewsortID,
				Newsortorder,
				NewSortBegin,
				NewSortCount,
				NewRealExcludeCode,
				NewDataClass,
				newPeriod,
				NewTimedatetime,
				NewRetType
			});
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(request, pageId, businessSendTime, "");
			TaskList.Add(await data_center.RequestDataV3Async(request, staticInfo));
			return TaskList;
		}

		/// <summary>
		/// Sends a V2 request string built by the caller, with only trace logging added.
		/// </summary>
		public static async Task<DataResponseV2> RequestV2(this DataCenter data_center, string reqinfo, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(reqinfo, pageId, businessSendTime, "");
			return await data_center.RequestDataV2Async(reqinfo, staticInfo);
		}

		/// <summary>
		/// V3 counterpart of RequestV2.
		/// </summary>
		public static async Task<DataResponseV3> RequestV3(this DataCenter data_center, string reqinfo, string pageId = "", DateTime? businessSendTime = null)
		{
			businessSendTime = businessSendTime ?? DateTime.Now;
			HqStatisticTraceInfo staticInfo = DataCenterExtension.AddRequestLog(reqinfo, pageId, businessSendTime, "");
			return await data_center.RequestDataV3Async(reqinfo, staticInfo);
		}

		/// <summary>
		/// Flush buffer for PushBratenor. It is only touched under _bratenorOperationLocker and is
		/// cleared before the lock is released.
		/// </summary>
		private static StringBuilder BratenorBuffer = new StringBuilder();

		/// <summary>
		/// Lines waiting for a flush, keyed by the Interlocked counter.
		/// </summary>
		private static Dictionary<int, string> BratenorTemporaryStore = new Dictionary<int, string>();

		/// <summary>
		/// Guards BratenorBuffer and BratenorTemporaryStore.
		/// </summary>
		private static object _bratenorOperationLocker = new object();

		/// <summary>
		/// Only touched through Interlocked.Increment, which provides unique keys for
		/// BratenorTemporaryStore.
		/// </summary>
		private static int id = 0;

		/// <summary>
		/// Hardware counterpart of BratenorBuffer, guarded by _bratenorHardwareLocker.
		/// </summary>
		private static StringBuilder BratenorHardwareBuffer = new StringBuilder();

		/// <summary>
		/// Hardware queue. A plain list is used because no keys are needed.
		/// </summary>
		private static List<string> BratenorHardwareTemporaryStore = new List<string>();

		/// <summary>
		/// Guards BratenorHardwareBuffer and BratenorHardwareTemporaryStore.
		/// </summary>
		private static object _bratenorHardwareLocker = new object();

		/// <summary>
		/// Parameters of one V3 Wencai request, attached to its response as requestInfo.
		/// </summary>
		public class WencaiRealtimeInfo
		{
			public WencaiRealtimeInfo(string market, string[] codelist, string[] querykey, int[] keyindex, string[] timestamp)
			{
				this.market = market;
				this.codelist = codelist;
				this.querykey = querykey;
				this.keyindex = keyindex;
				this.timestamp = timestamp;
			}

			public string market;

			public string[] codelist;

			public string[] querykey;

			public int[] keyindex;

			public string[] timestamp;
		}
	}
}
