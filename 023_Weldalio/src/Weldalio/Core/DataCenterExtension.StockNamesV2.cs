/*
 * Builds text requests for a DataCenter from market, security, credential and paging inputs and
 * sends each through RequestDataV2Async with a statistics trace object. Every method follows the
 * same order: it defaults the creation time to DateTime.Now, rejects missing or bad input early,
 * builds header and field strings, joins them with JoinAll, attaches trace info and awaits the
 * request. Most methods hand back the raw DataResponseV2, but the stock-name request also unpacks
 * a binary reply into up to three StockNameData tables. The methods share no state beyond the
 * DataCenter passed in.
 */
using App.Text;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Requests the stock-name tables for one market and decodes the reply. It returns null,
        /// not an empty response, when the market is bad, the response is bad, the last segment
        /// overruns the declared size, or the text header has a line without '='.
        /// </summary>
        public static async Task<StockNameData[]> ReqStockNamesV2Async(this DataCenter dataCenter, Market market, string appKey, string userId, string sessionToken, string command, DateTime? createTime = null)
        {
            try
            {
                var now = createTime ?? DateTime.Now;

                // A null return here lets callers tell "no request made" apart from a decoded
                // result, which is always a three-element array.
                if (Market.IsNullOrBad(market))
                {
                    return null;
                }

                var head = StringTable.CachedString1068();

                var field1 = string.Format(StringTable.GetString437(), market);

                // The credential field carries appKey, userId and sessionToken, joined by the same
                // separator and encoded together through EncodeClientVersion.
                var field2 = StringTable.CachedString1069() + Weldalio.Core.Protocols.WeldalioHelper.EncodeClientVersion(appKey + StringTable.GetString587() + userId + StringTable.GetString587() + sessionToken);

                var requestText = JoinAll(new[] { head, field1, field2 });

                // The same trace object goes to the request and is later stamped with the
                // parse-completion time, so both stages land in one record.
                var requestStatisticInfo = CreateStatisticInfo(requestText, command, now);

                var response = await dataCenter.RequestDataV2Async(requestText, requestStatisticInfo);

                if (response.IsBad)
                {
                    return null;
                }

                //用解析出的每一个包来做操作
                var size = BitConverter.ToInt32(response.GetDecodedBytes(), 0);
                // The decoded reply starts with a four-byte length read by BitConverter in machine
                // byte order. A zero-terminated GBK text header follows. After it come three
                // segments, each a four-byte length followed by that many GBK bytes: index, fund
                // and other text.
                var bytes = response.GetDecodedBytes().ToList();
                // This measures the header from offset 4 up to its terminating zero. If no zero
                // byte exists, IndexOf gives -1, Take yields nothing and the next segment is read
                // from offset 4.
                var distanceFrom0ForIni = bytes.Skip(4).ToList().IndexOf(0);
                var data = response.GetDecodedBytes().Skip(4).Take(distanceFrom0ForIni).ToArray();
                var iniText = WeldalioHelper.GbkEncoding.GetString(data);

                // This skips the size word, the header and its zero terminator. For a 10-byte
                // header the terminator sits at 14 and the index length word starts at 15.
                var startIndex4Index = 4 + distanceFrom0ForIni + 1;
                var index4Info = bytes.Skip(startIndex4Index).Take(4).ToArray();
                var length4Index = BitConverter.ToInt32(index4Info, 0);
                var index4Data = bytes.Skip(startIndex4Index + 4).Take(length4Index).ToArray();
                var indexText = WeldalioHelper.GbkEncoding.GetString(index4Data);

                // The next start uses the number of bytes actually taken, not the declared length.
                // With the index at 15 and 100 data bytes, the fund length word starts at 15 + 4 +
                // 100 = 119.
                var startIndex4Fund = startIndex4Index + 4 + index4Data.Length;
                var fundInfo = bytes.Skip(startIndex4Fund).Take(4).ToArray();
                var lengthfund = BitConverter.ToInt32(fundInfo, 0);
                var fundData = bytes.Skip(startIndex4Fund + 4).Take(lengthfund).ToArray();
                var fundText = WeldalioHelper.GbkEncoding.GetString(fundData);

                var startIndex4OtherIni = startIndex4Fund + 4 + fundData.Length;
                var otherIniInfo = bytes.Skip(startIndex4OtherIni).Take(4).ToArray();
                var lengthOtherIni = BitConverter.ToInt32(otherIniInfo, 0);
                // Only this last segment is checked against the leading size; the earlier segments
                // are taken as far as the buffer allows.
                if((startIndex4OtherIni + lengthOtherIni) > size)
                {
                    return null;
                }
                var otherIniData = bytes.Skip(startIndex4OtherIni + 4).Take(lengthOtherIni).ToArray();
                var otherIniText = WeldalioHelper.GbkEncoding.GetString(otherIniData);

                // The order here matters: the j-th entry of the header's value list is paired with
                // iniTexts[j].
                string[] iniTexts = new string[3] { indexText, fundText, otherIniText };
                StockNameData realtimeData = null;
                StockNameData historyData = null;
                StockNameData fundData2 = null;
                // The header is read line by line until the one matching key is found. Any earlier
                // line without an '=' ends the method with null.
                var contents = iniText.Split('\n');
                foreach (var content in contents)
                {
                    var keys = content.Split('=');
                    if (keys.Length <= 1)
                    {
                        return null;
                    }
                    if (keys[0].Equals(StringTable.CachedString1070()))
                    {
                        var splits = keys[1].Split(';');
                        // Each ';'-separated entry can name a realtime, base or history table. The
                        // entry's position picks which binary segment is parsed. A fourth entry
                        // would index past iniTexts and throw, which reaches the catch below.
                        for (var j = 0; j < splits.Length; j++)
                        {
                            if (splits[j].Contains(StringTable.CachedString1071()))
                            {
                                realtimeData = StockNameData.ParseFromIniString(iniTexts[j]);
                                realtimeData.DataTag = StockNameDataTag.Realtime;
                                // The size tag is chosen by marker: the first marker gives
                                // base_name, the second gives large_name, and anything else gives
                                // percent_data. The same rule is repeated for the fund and history
                                // tables.
                                realtimeData.DataSize = splits[j].Contains(StringTable.CachedString1072()) ? StockNameSize.base_name : splits[j].Contains(StringTable.CachedString1073()) ? StockNameSize.large_name : StockNameSize.percent_data;
                            }
                            if (splits[j].Contains(StringTable.CachedString1074()))
                            {
                                fundData2 = StockNameData.ParseFromIniString(iniTexts[j]);
                                fundData2.DataTag = StockNameDataTag.Base;
                                fundData2.DataSize = splits[j].Contains(StringTable.CachedString1072()) ? StockNameSize.base_name : splits[j].Contains(StringTable.CachedString1073()) ? StockNameSize.large_name : StockNameSize.percent_data; 
                            }
                            if (splits[j].Contains(StringTable.CachedString1075()))
                            {
                                historyData = StockNameData.ParseFromIniString(iniTexts[j]);
                                historyData.DataTag = StockNameDataTag.History;
                                historyData.DataSize = splits[j].Contains(StringTable.CachedString1072()) ? StockNameSize.base_name : splits[j].Contains(StringTable.CachedString1073()) ? StockNameSize.large_name : StockNameSize.percent_data;
                            }
                        }
                        // Only the first matching header line is used. Later lines are never
                        // examined, so they cannot cause the null return.
                        break;
                    }
                }
                requestStatisticInfo.TraceTime.ResponseParsingCompletedTime = DateTime.Now;

                // The slots are ordered realtime, history, base. Any table not named in the header
                // stays null in its slot.
                return new StockNameData[3] { realtimeData, historyData, fundData2 };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Requests pushed Level-2 data for a market given as a string. An empty or null market
        /// yields an empty DataResponseV2 without contacting the DataCenter.
        /// </summary>
        public static async Task<DataResponseV2> ReqLevel2BigPushStockDataV2Async(this DataCenter dataCenter, string market, string userToken, string command, DateTime? createTime = null)
        {
            var now = createTime ?? DateTime.Now;

            if (string.IsNullOrEmpty(market))
            {
                return new DataResponseV2();
            }

            var requestHead = StringTable.CachedString1063();

            var request = StringTable.GetString810() + market;

            var parameter = StringTable.CachedString1064() + userToken;
            var requestText = JoinAll(new[] { requestHead, request, parameter });
            
            var requestStatisticInfo = CreateStatisticInfo(requestText, command, now);
            
            var result = await dataCenter.RequestDataV2Async(requestText, requestStatisticInfo);

            return result;
        }

        /// <summary>
        /// Requests Level-2 quote fields for one security. The field list is sent as the FieldID of
        /// each requested QuoteField.
        /// </summary>
        public static async Task<DataResponseV2> ReqLevel2V2Async(this DataCenter dataCenter, Security security, ICollection<QuoteField> quoteFields, bool isStockIndex, string userToken, string tag, string period, DateTime? createTime = null)
        {
            var now = createTime ?? DateTime.Now;

            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            var head = StringTable.CachedString1062();
            var request = string.Format(StringTable.GetString437(), security.Market);
            var secu = string.Format(StringTable.GetString793(), security.Code);
            var field = StringTable.GetString808() + tag + StringTable.CachedString1061() + userToken;
            // For a stock index, a fixed string replaces the tag-and-token field, so tag and
            // userToken are not sent.
            if (isStockIndex)
            {
                field = StringTable.Text64();
            }
            var fiveMarket = JoinFields(StringTable.GetString439(), quoteFields.Select(it => it.FieldID.ToString()), StringTable.Text345());

            var requestText = JoinAll(new[] { head, request, secu, fiveMarket, field });

            // Here the trace object is created directly rather than through CreateStatisticInfo,
            // so it is not built from the request text.
            var statisticTraceInfo = new HqStatisticTraceInfo();

            var result = await dataCenter.RequestDataV2Async(requestText, statisticTraceInfo);

            return result;
        }

        /// <summary>
        /// Requests history for one security. useAlternateFormat selects between two format strings
        /// that take the same three arguments.
        /// </summary>
        public static async Task<DataResponseV2> ReqSecurityHistoryV2Async(this DataCenter dataCenter, Security security, bool useAlternateFormat, string command, DateTime? createTime = null)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            var now = createTime ?? DateTime.Now;

            var head = StringTable.GetString809();

            var request = StringTable.GetString810() + security.Market.ToString();

            var parameter = string.Empty;
            if (!useAlternateFormat)
            {
                // The first three characters of the market's string form are passed separately. A
                // market string shorter than three characters makes Substring throw
                // ArgumentOutOfRangeException.
                parameter = string.Format(StringTable.GetString811(), security.Market.ToString().Substring(0, 3), security.Market.ToString(), security.Code);
            }
            else
            {
                parameter = string.Format(StringTable.GetString812(), security.Market.ToString().Substring(0, 3), security.Market.ToString(), security.Code);
            }

            var requestText = JoinAll(new[] { head, request, parameter });

            var statisticTraceInfo = CreateStatisticInfo(requestText, command, now);

            var result = await dataCenter.RequestDataV2Async(requestText, statisticTraceInfo);

            return result;
        }

        /// <summary>
        /// Requests a market's ini file starting from the given offset. The offset part is placed
        /// before the market part in the joined request.
        /// </summary>
        public static async Task<DataResponseV2> ReqMarketIniFileV2Async(this DataCenter dataCenter, Market market, int offset, string command, DateTime? createTime = null)
        {
            if (Market.IsNullOrBad(market))
            {
                return new DataResponseV2();
            }

            var now = createTime ?? DateTime.Now;

            var head = StringTable.CachedString1065();

            var offsetPart = string.Format(StringTable.CachedString1066(), offset);

            var request = string.Format(StringTable.GetString437(), market);

            var requestText = JoinAll(new[] { head, offsetPart, request });

            var statisticTraceInfo = CreateStatisticInfo(requestText, command, now);

            var result = await dataCenter.RequestDataV2Async(requestText, statisticTraceInfo);

            return result;
        }

        /// <summary>
        /// Requests one page of a market's security list, ranked by a field in the given direction.
        /// </summary>
        public static async Task<DataResponseV2> ReqMarketSecurityListV2Async(this DataCenter dataCenter, Market market, int pageNumber, int pageSize, Field rankField, SortOrder sortOrder, string command, DateTime? createTime = null)
        {
            if (Market.IsNullOrBad(market))
            {
                return new DataResponseV2();
            }

            var now = createTime ?? DateTime.Now;

            var head = StringTable.CachedString1067();
            var request = StringTable.GetString810() + market.ToString();
            var pageNumberPart = string.Format(StringTable.GetString785(), pageNumber);
            var pageSizePart = string.Format(StringTable.GetString786(), pageSize);
            var rankFieldPart = string.Format(StringTable.GetString787(), rankField.FieldID);
            // Only Descending maps to the first direction string; every other SortOrder value
            // falls to the second.
            var directionPart = StringTable.GetString788() + (sortOrder == SortOrder.Descending ? StringTable.GetString695() : StringTable.GetString543());

            var requestText = string.Empty;
            // The 'as' cast gives null for a Field that is not a QuoteField. Only ranking fields
            // found in NczjFields get the extra pair appended after the direction.
            if (NczjFields.IndexOf(rankField as QuoteField) >= 0)
            {
                var extraPart = JoinPair(StringTable.GetString702(), StringTable.GetString792());
                requestText = JoinAll(new[] { head, request, pageNumberPart, pageSizePart, rankFieldPart, directionPart, extraPart });
            }
            else
            {
                requestText = JoinAll(new[] { head, request, pageNumberPart, pageSizePart, rankFieldPart, directionPart });
            }

            var statisticTraceInfo = CreateStatisticInfo(requestText, command, now);

            var result = await dataCenter.RequestDataV2Async(requestText, statisticTraceInfo);

            return result;
        }
    }
}
