/*
 * Turns responses from the data layer into typed reply objects. Most classes have one constructor
 * that parses a DataResponseV2, a DataResponseV3 sequence or a raw string, and a second that takes
 * data already built. Input arrives as rows of a merged DataTable, as XML, or as JSON converted to
 * an XElement by DataHelpers.JsonToXElement. Constructors that parse a response note the start
 * time and finish with AddStatisticInfo. WencaiNewParseExpressionReplyData parses a plain string
 * and records no statistics. Results sit in properties that only the class can set.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using App.Text;

namespace Weldalio.Core
{
    public class InfoMineReplyDataItem
    {
        public DateTime time { get; set; }
        public string title { get; set; }
        public string url { get; set; }
    }

    public class InfoMineReplyData : ReplyData
    {
        /// <summary>
        /// If the response is neither a string nor an Hx file, data stays null, but statistics are
        /// still recorded.
        /// </summary>
        public InfoMineReplyData(DataResponseV2 data_response)
        {
            DateTime parsingStartTime = DateTime.Now;
            if (data_response.IsString)
                ParseFromString(data_response);
            else if (data_response.IsHxFile)
                ParseFromGarvitiaFile(data_response);
            AddStatisticInfo(new List<DataResponse>() { data_response }, parsingStartTime);
        }

        /// <summary>
        /// Each table row becomes one item with an empty url. The time is taken from a column
        /// holding Unix seconds.
        /// </summary>
        public void ParseFromGarvitiaFile(DataResponseV2 data_response)
        {
            var new_data = new List<InfoMineReplyDataItem>();
            var dt = data_response.AsMergedSingleDataTable();

            foreach (DataRow row in dt.Rows)
            {
                // The (int) cast unboxes, so the cell must hold an Int32. A long, a DBNull or any
                // other type throws and ends the whole parse.
                var time = WeldalioHelper.UnixTimeStampToDateTime((int)row[StringTable.CachedString937()]);
                var title = string.Empty;
                // A missing column is caught and leaves the title empty. A cell that is not a
                // string yields null through the 'as' cast.
                try
                {
                    title = row[StringTable.CachedString952()] as string;
                }
                catch { }

                var item = new InfoMineReplyDataItem()
                {
                    time = time,
                    title = title,
                    url = string.Empty,
                };

                new_data.Add(item);
            }
            this.data = new_data;
        }

		/// <summary>
		/// The XML text has one substring replaced before parsing. One root element is read, and
		/// every matched item element becomes an entry whose url is built from a tree node's Url
		/// template.
		/// </summary>
		public void ParseFromString(DataResponseV2 data_response)
		{
			var new_data = new List<InfoMineReplyDataItem>();
			String xmlStr = data_response.AsString().Replace(StringTable.CachedString953(), StringTable.Text64());
			XElement temp = XElement.Parse(xmlStr);
			IEnumerable<XElement> items = temp.XPathSelectElements(StringTable.CachedString954());
			// If the XPath finds no element or the attribute is missing, .Value is called on null
			// and throws before any item is read.
			int rootId = Convert.ToInt32(temp.XPathSelectElement(StringTable.CachedString955()).Attribute(StringTable.CachedString956()).Value);
			InfoTree tree = DataCenterExtension.info_tree;
			rootId = 2054;
			// Every item's url is derived from this one node's Url template.
			InfoTreeNode node = tree.GetTreeNode(rootId);

			foreach (XElement element in items)
			{
				// Element returns null when a child is missing, so an item lacking title, time or
				// id throws NullReferenceException and aborts the parse.
				String title = element.Element(StringTable.CachedString957()).Value;
				String time = element.Element(StringTable.Text101()).Value;
				String id = element.Element(StringTable.Text276()).Value;
				// The time text must be an integer number of Unix seconds. Non-numeric text throws
				// FormatException.
				DateTime pub_date = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(time));
				String url = string.Empty;
				// If the template contains the first token, that token is replaced by a prefix
				// plus the formatted date. Otherwise, if it contains the second token, another
				// token is replaced the same way. When neither is found, url stays empty, and the
				// id replacement below leaves it empty.
				if (node.Url.Contains(StringTable.CachedString958()))
				{
					url = node.Url.Replace(StringTable.CachedString958(), StringTable.CachedString959() + pub_date.ToString(StringTable.Text114()));
				}
				else if (node.Url.Contains(StringTable.CachedString960()))
				{
					url = node.Url.Replace(StringTable.CachedString961(), StringTable.CachedString959() + pub_date.ToString(StringTable.Text114()));
				}
				url = url.Replace(StringTable.CachedString962(), id);

				// The time is converted again from the same text, so it equals pub_date.
				InfoMineReplyDataItem item = new InfoMineReplyDataItem() { time = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(time)), title = title, url = url };
				new_data.Add(item);
			}
			this.data = new_data;
		}

		public List<InfoMineReplyDataItem> data { get; private set; }

        /// <summary>
        /// Constructors that take data already built do not call AddStatisticInfo.
        /// </summary>
        public InfoMineReplyData(List<InfoMineReplyDataItem> data)
        {
            this.data = data;
        }
    }

    public class SearchLikeSecurityReplyData : ReplyData
    {
        public SearchLikeSecurityReplyData(DataResponseV2 data_response)
        {
            DateTime parsingStartTime = DateTime.Now;
            var dt = data_response.AsMergedSingleDataTable();

            var list = new List<Security>();
            foreach (DataRow row in dt.Rows)
            {
                // Each row's cell is read as a string and parsed by Security.FromString, and the
                // list keeps the row order.
                list.Add(Security.FromString(row[StringTable.Text79()] as string));
            }
            securities = list;
            AddStatisticInfo(new List<DataResponse>() { data_response }, parsingStartTime);
        }

        public List<Security> securities { get; private set; }
        public SearchLikeSecurityReplyData(List<Security> securities)
        {
            this.securities = securities;
        }
    }

    public class PriceVolumeStatusReplyData : ReplyData
    {
        public PriceVolumeStatusReplyData(DataResponseV2 data_response)
        {
            DateTime parsingStartTime = DateTime.Now;
            // Rows arrive as dictionaries keyed by Field, and the list returned is stored without
            // being copied.
            var list_PriceVolumeStatusData = data_response.GetDataSetToDictionaryList();
            this.data = list_PriceVolumeStatusData;
            AddStatisticInfo(new List<DataResponse>() { data_response }, parsingStartTime);
        }

        public List<Dictionary<Field, FieldValue>> data { get; private set; }

        public PriceVolumeStatusReplyData(List<Dictionary<Field, FieldValue>> data)
        {
            this.data = data;
        }
    }

    public class ContributionReplyData : ReplyData
    {
        public ContributionReplyData(DataResponseV2 data_response)
        {
            DateTime parsingStartTime = DateTime.Now;
            var data = data_response.GetDataSetToDictionaryList();

            this.contribution_data = data;
            AddStatisticInfo(new List<DataResponse>() { data_response }, parsingStartTime);
        }
        /// <summary>
        /// This field is set only in the constructors and is exposed through a get-only property.
        /// </summary>
        readonly List<Dictionary<Field, FieldValue>> contribution_data;

        public List<Dictionary<Field, FieldValue>> data
        {
            get { return contribution_data; }
        }

        public ContributionReplyData(List<Dictionary<Field, FieldValue>> data)
        {
            this.contribution_data = data;
        }
    }

    public class UnusualEventReplyDataItem
    {
        public UnusualEventReplyDataItem(DateTime date_time, Dictionary<Field, FieldValue> field_values)
        {
            this.date_time = date_time;
            this.field_values = field_values;
        }
        public DateTime date_time { get; private set; }

        public Dictionary<Field, FieldValue> field_values { get; private set; }
    }

    public class UnusualEventReplyData : ReplyData
    {
        public UnusualEventReplyData(DataResponseV2 data_response)
        {
            DateTime parsingStartTime = DateTime.Now;

            // Each row becomes one event. Every column, the time column included, is turned into a
            // Field and its cell value.
            var dt = data_response.AsMergedSingleDataTable();

            var new_data = new List<UnusualEventReplyDataItem>();
            foreach (DataRow row in dt.Rows)
            {
                var date_time = WeldalioHelper.UnixTimeStampToDateTime((int)row[StringTable.CachedString937()]);
                var field_values = new Dictionary<Field, FieldValue>();
                for (int i = 0; i < dt.Columns.Count; ++i)
                {
                    // A column name, once one substring is removed, must parse as a UInt32, or
                    // Convert.ToUInt32 throws. If two columns resolve to the same Field,
                    // Dictionary.Add throws ArgumentException.
                    var k_value_name = dt.Columns[i].ColumnName.Replace(StringTable.CachedString939(), StringTable.Text64());
                    var field = DataModelConstants.GetQuoteField(Convert.ToUInt32(k_value_name), TradeClass.Undefined);
                    field_values.Add(field, new FieldValue(row[i]));
                }
                var item = new UnusualEventReplyDataItem(date_time, field_values);
                new_data.Add(item);
            }
            this.data = new_data;

            AddStatisticInfo(new List<DataResponse>() { data_response }, parsingStartTime);
        }

        public List<UnusualEventReplyDataItem> data { get; private set; }
        /// <summary>
        /// Only the second constructor sets data_ex. After parsing a response it stays null.
        /// </summary>
        public Dictionary<Field, FieldValue> data_ex { get; private set; }
        public UnusualEventReplyData(List<UnusualEventReplyDataItem> data, Dictionary<Field, FieldValue> data_ex)
        {
            this.data = data;
            this.data_ex = data_ex;
        }
    }

    /// <summary>
    /// 非协议返回数据主要用 error_code, error_msg, error_msg, chunks_info来判断数据的正确性
    /// </summary>
    public class WencaiSelectedSecuritiesReplyData : ReplyData
    {
        public string errorcode;

        public string errormsg;

        /// <summary>
        /// JSON is turned into XML and then queried with XPath. If the error code or error message
        /// element is missing, .Value on null throws.
        /// </summary>
        public WencaiSelectedSecuritiesReplyData(DataResponseV2 data_response)
        {
            DateTime parsingStartTime = DateTime.Now;
            string responseXml = data_response.AsString();
            XElement doc = DataHelpers.JsonToXElement(responseXml);

            errorcode = doc.XPathSelectElement(StringTable.CachedString963()).Value;
            errormsg = doc.XPathSelectElement(StringTable.CachedString964()).Value;

            var stocks = new List<Security>();
            var all_data = doc.XPathSelectElements(StringTable.CachedString965());
            foreach (var data in all_data)
            {
                var market = Market.Parse(data.Element(StringTable.Text81()).Value);
                // Codes are split on commas with empty entries dropped, so "a,,b" gives two
                // securities. Each one is paired with the market read from the same element.
                var sub_stocks = data.Element(StringTable.GetString444()).Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(obj => Security.FromString(market, obj));
                stocks.AddRange(sub_stocks);
            }
            this.data = stocks;

            // Every matched chunk element becomes its string value, kept in document order.
            var chunks_info_ele = doc.XPathSelectElements(StringTable.CachedString966());
            this.chunks_info = chunks_info_ele.Select(obj => obj.Value).ToList();
            AddStatisticInfo(new List<DataResponse>() { data_response }, parsingStartTime);
        }

        public List<Security> data { private set; get; }
        public List<string> chunks_info { private set; get; }
        public WencaiSelectedSecuritiesReplyData(List<Security> data, string errorcode, string errormsg, List<string> chunks_info)
        {
            this.data = data;
            this.errorcode = errorcode;
            this.errormsg = errormsg;
            this.chunks_info = chunks_info;
        }
    }

    public class HxStatsReplyDataV3 : ReplyData
    {
        /// <summary>
        /// Entries from all responses are merged here, keyed by Security.
        /// </summary>
        readonly Dictionary<Security, Dictionary<Field, object>> data = new Dictionary<Security, Dictionary<Field, object>>();

        public int TotalCount = 0; // 查询结果总行数

        public Dictionary<Security, Dictionary<Field, object>> Data
        {
            get { return data; }
        }
        /// <summary>
        /// Bad responses are skipped during parsing but are still passed to AddStatisticInfo. A
        /// later response overwrites an earlier response's entry for the same Security.
        /// </summary>
        public HxStatsReplyDataV3(IEnumerable<DataResponseV3> dataResponseV3)
        {
            DateTime parsingStartTime = DateTime.Now;
            foreach (var r in dataResponseV3)
            {
                if (!r.IsBad)
                    addDataResponseV3(r);
            }
            AddStatisticInfo(dataResponseV3, parsingStartTime);
        }

        /// <summary>
        /// Any exception is logged and swallowed. Entries added before the failure stay in Data,
        /// and the constructor goes on to the next response.
        /// </summary>
        void addDataResponseV3(DataResponseV3 r)
        {
            try
            {

                // The header, the TABLE and the count key are all optional. If the count is
                // missing or not an integer, the previous TotalCount is kept. When several
                // responses carry a count, the last valid one wins.
                if(r.header() != null && r.header().TABLE() != null)
                {
                    string totalCount;
                    if(r.header().TABLE().TryGetValue(StringTable.CachedString967(), out totalCount))
                    {
                        int total;
                        if(int.TryParse(totalCount, out total))
                        {
                            TotalCount = total;
                        }
                    }
                }

                var subResponse = r.AsSecurityDic();

                foreach (var item in subResponse)
                {
                    Data[item.Key] = item.Value;
                }
            }
            catch (Exception e)
            {
                Logger.Info(StringTable.CachedString968() + e.ToString(), true);
            }
        }

    }

    /// <summary>
    /// The JSON is parsed into a two-level tree. Each child of the root is a universe, and each
    /// grandchild is an index whose child elements become key/value pairs. The universe's attribute
    /// is copied into each of its indexes.
    /// </summary>
    public class WencaiNewParseExpressionReplyData : ReplyData
    {

        public List<IwencaiField> data { private set; get; }

        public WencaiNewParseExpressionReplyData(string str_reply)
        {
            // Any failure, including one inside transform_to_iwencai_field, leaves data as an
            // empty list, so data is never null after this constructor.
            try
            {
                var doc = DataHelpers.JsonToXElement(str_reply);
                var root = doc.Element(StringTable.CachedString969());
                var universe_items = root.Elements();
                var index_list = new List<Dictionary<string, string>>();
                foreach (var universe_item in universe_items)
                {
                    foreach (var index_item in universe_item.Elements())
                    {
                        var index_info = new Dictionary<string, string>();
                        foreach (var k_v in index_item.Elements())
                            index_info[k_v.Name.ToString()] = k_v.Value;
                        var universe_info = universe_item.Attributes().FirstOrDefault(obj => obj.Name == StringTable.GetString520());
                        if (universe_info != null)
                            index_info[StringTable.CachedString970()] = universe_info.Value.ToString();
                        index_list.Add(index_info);

                    }
                }
                this.data = this.transform_to_iwencai_field(index_list);
            }
            catch (Exception ex)
            {
                this.data = new List<IwencaiField> ();
            }
        }
        /// <summary>
        /// A key that is missing leaves its local null. For example, a missing index id is parsed
        /// to 0, and a check value that is missing or not "true"/"false" becomes false.
        /// </summary>
        private List<IwencaiField> transform_to_iwencai_field(List<Dictionary<string, string>> index_list) {
            var ret = new List<IwencaiField>();
            foreach (var uni_info in index_list)
            {
                string universe_info, name;
                uni_info.TryGetValue(StringTable.CachedString970(), out universe_info);
                string index_name;
                uni_info.TryGetValue(StringTable.CachedString971(), out index_name);
                string show_name;
                uni_info.TryGetValue(StringTable.CachedString972(), out show_name);
                string def;
                uni_info.TryGetValue(StringTable.Text363(), out def);
                string index_id;
                uni_info.TryGetValue(StringTable.CachedString973(), out index_id);
                string unit;
                uni_info.TryGetValue(StringTable.CachedString974(), out unit);
                string check;
                uni_info.TryGetValue(StringTable.CachedString975(), out check);
                string type;
                uni_info.TryGetValue(StringTable.CachedString941(), out type);

                // The display name starts as the show name. A suffix is added when the unit equals
                // one specific string. When def is non-empty, it is wrapped between two strings
                // and appended, so show name X with def D becomes X, open text, D, close text.
                name = show_name;
                if (unit == StringTable.CachedString976()) {
                    name = name + StringTable.CachedString977();   
                }
                if (!string.IsNullOrEmpty(def))
                {
                    name = name + StringTable.GetString597() + def + StringTable.GetString598();
                }

                var inde_f = IwencaiField.from_ui_text(name, universe_info);
                inde_f.index_name = index_name;
                inde_f.show_name = show_name;
                inde_f.timestamp = def;
                inde_f.type = type;
                inde_f.unit = unit;
                int index = 0;
                int.TryParse(index_id, out index);
                inde_f.index = index;
                bool trace_source_flag = false;
                bool.TryParse(check, out trace_source_flag);
                inde_f.tracesource_flag = trace_source_flag;

                ret.Add(inde_f);

            }
            return ret;
        }

       
        public WencaiNewParseExpressionReplyData(List<IwencaiField> data)
        {
            this.data = data;
        }
    }
}
