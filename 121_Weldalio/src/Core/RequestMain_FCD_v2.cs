/*
 * Turns raw server responses into typed reply objects: a pushed bid/ask rank list, a rank reply
 * split into buy and sell rows, the securities listed in a block, and a map from code to computed
 * price. The ReplyData types that parse one DataResponseV2 take DateTime.Now before parsing and
 * hand it with the response to AddStatisticInfo afterwards. BlockContent parses a plain text list,
 * and CalcPriceReplyData reads JSON out of each DataResponseV3 with System.Text.Json.
 */
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    public class BidAsk500RankPushData : ReplyData
    {
        public List<Dictionary<Field, FieldValue>> data { get; private set; }
        /// <summary>
        /// Becomes true when a marker row (latest equal to double.MinValue) has a transaction
        /// volume above 0.9, and nothing here sets it back to false.
        /// </summary>
        public bool is_full;
        /// <summary>
        /// Set only when the response's extra dictionary carries full_code; otherwise it stays
        /// null.
        /// </summary>
        public Security code;
        public BidAsk500RankPushData(DataResponseV2 rsp_v2)
        {
            DateTime requestTime = DateTime.Now;
            LoadResponseV2(rsp_v2);
            AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, requestTime);
        }

        /// <summary>
        /// A row is dropped when it lacks any of volclass, latest or transaction_volume. A row
        /// whose latest is double.MinValue is a marker that only feeds is_full and is never added.
        /// Every other row is copied field by field into a new dictionary.
        /// </summary>
        private void LoadResponseV2(DataResponseV2 data_response_v2)
        {
            FieldValue fv;
            if (data_response_v2.GetExtraDic().TryGetValue(QuoteFields.full_code, out fv))
            {
                code = new Security(fv.ToString());
            }
            List<Dictionary<Field, FieldValue>> data_list = data_response_v2.GetDataSetToDictionaryList();
            List<Dictionary<Field, FieldValue>> temp_data = new List<Dictionary<Field, FieldValue>>();
            foreach (var iter in data_list)
            {
                if (iter.ContainsKey(QuoteFields.volclass) && iter.ContainsKey(QuoteFields.latest) && iter.ContainsKey(QuoteFields.transaction_volume))
                {
                    Dictionary<Field, FieldValue> d = new Dictionary<Field, FieldValue>();
                    double latest = iter[QuoteFields.latest].ValueAsDouble();
                    double tran_volume = iter[QuoteFields.transaction_volume].ValueAsDouble();
                    // For example, a marker row with volume 1 sets is_full, while one with volume
                    // 0 is skipped and changes nothing.
                    if (latest == double.MinValue)
                    {
                        if (tran_volume > 0.9)
                        {
                            is_full = true;
                        }
                        continue;
                    }
                    else
                    {
                        foreach (var iter2 in iter)
                        {
                            d[iter2.Key] = iter2.Value;
                        }
                    }
                    temp_data.Add(d);
                }
            }
            // data is replaced as a whole, so it always holds only the rows from this response.
            data = temp_data;
        }
    }

    public class BidAsk500RankReplyData : ReplyData
    {
        public List<Dictionary<Field, FieldValue>> buy_data { get; private set; }
        public List<Dictionary<Field, FieldValue>> sell_data { get; private set; }
        /// <summary>
        /// Only the list-based constructor sets this, so it is null on objects built from a
        /// response.
        /// </summary>
        public Dictionary<Field, FieldValue> data_ex { get; private set; }

        public BidAsk500RankReplyData(DataResponseV2 rsp_v2)
        {
            DateTime requestTime = DateTime.Now;
            List<Dictionary<Field, FieldValue>> data_list = rsp_v2.GetDataSetToDictionaryList();
            // Field 12 under the Shanghai trade class is read as bit flags: bit 1 marks a buy row
            // and bit 2 a sell row. A value of 3 puts the row in both lists and 0 in neither.
            // Every row must carry this field, or the indexer throws.
            QuoteField fiedl12 = DataModelConstants.GetQuoteField(12, TradeClass.Shanghai);
            buy_data = data_list.Where(d => (d[fiedl12].ValueAsInt32() & 1) != 0).ToList();
            sell_data = data_list.Where(d => (d[fiedl12].ValueAsInt32() & 2) != 0).ToList();
            AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, requestTime);
        }

        /// <summary>
        /// Keeps the given lists and dictionary as passed and records no statistics.
        /// </summary>
        public BidAsk500RankReplyData(List<Dictionary<Field, FieldValue>> buy, List<Dictionary<Field, FieldValue>> sell, Dictionary<Field, FieldValue> data_ex)
        {
            this.buy_data = buy;
            this.sell_data = sell;
            this.data_ex = data_ex;
        }
    }

    public class BlockContent
    {
        public List<Security> Securities { get; } = new List<Security>();
        /// <summary>
        /// The text is a run of ';'-separated entries, each a market followed by codes in brackets.
        /// Splitting on '(', ',' and ')' with empty parts removed turns "X(a,b);Y(c)" into codes a
        /// and b under market X and code c under market Y. An empty string gives an empty list.
        /// </summary>
        public static BlockContent ParseFromDataResponseV2(DataResponseV2 data_response)
        {
            BlockContent content = new BlockContent();

            var str = data_response.AsString();
            var block_contents = str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in block_contents)
            {
                var block = s.Split(new[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                Market mk = Market.Parse(block[0]);
                block.RemoveAt(0);
                foreach (var code in block)
                {
                    Code c = new Code(code);
                    content.Securities.Add(new Security(mk, c));
                }
            }
            return content;
        }

    }


    public class CalcPriceReplyData : ReplyData
    {
        public Dictionary<string, double> data { get; }
        /// <summary>
        /// Bad responses are skipped. Any parse exception is swallowed, so one malformed response
        /// does not stop the others from being read.
        /// </summary>
        public CalcPriceReplyData(DataResponseV3[] data_response)
        {
            data = new Dictionary<string, double>();
            foreach (var it in data_response)
            {
                if (it.IsBad) continue;
                string str = it.AsString();
                try
                {
                    // str中包含n个json串，而jsonarray解析会将null部分作为json解析，导致解析失败，因此根据0截断字符串
                    var i = str.LastIndexOf('\0');
                    // A response with no NUL character adds nothing, even if its whole text is
                    // valid JSON.
                    if (i == -1) continue;
                    var sub_str = str.Substring(i+1);
                    var json_data = Weldalio.Core.Helpers.JsonHelper.NewDeserializeObjectByString<CalcPriceJsonData>(sub_str);
                    if(json_data != null && json_data.Data != null && json_data.Data.Length > 0)
                    {
                        foreach(var d in json_data.Data)
                        {
                            // A code seen again, in the same response or in a later one,
                            // overwrites the earlier price.
                            data[d.Codelist] = d.Price;
                        }
                    }
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Maps a body shaped as {"data":[{"codelist":…,"price":…}]}.
        /// </summary>
        public class CalcPriceJsonData
        {
            [System.Text.Json.Serialization.JsonPropertyName("data")]
            public CalcPriceJsonItemData[] Data { get; set; }
        }

        public class CalcPriceJsonItemData
        {
            [System.Text.Json.Serialization.JsonPropertyName("codelist")]
            public string Codelist { get; set; }
            [System.Text.Json.Serialization.JsonPropertyName("price")]
            public double Price { get; set; }
        }
    }
}
