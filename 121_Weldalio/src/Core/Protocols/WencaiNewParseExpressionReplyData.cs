/*
 * Parses a JSON stock-screening reply into a list of IwencaiField objects. The reply is first
 * turned into an XElement tree, and each child of every group under "result" is flattened into a
 * string dictionary of its element names and values, tagged with the group's "item" attribute when
 * present. convert_to_Iwencai_field then maps each dictionary to one field, building a display
 * title from the name, unit and timestamp. Any exception during parsing leaves data as an empty
 * list, and a second constructor wraps an existing list as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Helpers;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 自然语言选股接口new版本，返回数据是json格式。
    /// </summary>
    public class WencaiNewParseExpressionReplyData : ReplyData
    {
        /// <summary>
        /// After the string constructor this is never null, because failures yield an empty list;
        /// the list constructor stores whatever it receives.
        /// </summary>
        public List<IwencaiField> data { get; private set; }
        public WencaiNewParseExpressionReplyData(string str_reply)
        {
            try
            {
                var js = DataHelpers.JsonToXElement(str_reply);
                // If "result" is absent, Element returns null and the call to Elements throws; the
                // catch below turns that into an empty list.
                var data_arr = js.Element("result").Elements();
                List<Dictionary<string, string>> source_data = new List<Dictionary<string, string>>();
                foreach (var item in data_arr)
                {
                    // Each child of a group becomes one row, so a group with three children adds
                    // three dictionaries.
                    foreach (var it_data in item.Elements())
                    {
                        Dictionary<string, string> sub = new Dictionary<string, string>();
                        foreach (var it in it_data.Elements())
                        {
                            // If a row has two child elements with the same name, the later value
                            // overwrites the earlier one.
                            sub[it.Name.ToString()] = it.Value;
                        }
                        //head
                        var iwencai_name_attr = item.Attributes().FirstOrDefault(it => it.Name == "item");
                        if(iwencai_name_attr!=null)
                            sub["iwencai_name"] = iwencai_name_attr.Value.ToString();

                        source_data.Add(sub);
                    }
                }
                data = convert_to_Iwencai_field(source_data);
            }
            catch(Exception) {
                data = new List<IwencaiField>();
            }
        }

        /// <summary>
        /// 旧格式内容转为列表
        /// </summary>
        /// <param name="data">返回的内容json</param>
        private List<IwencaiField> convert_to_Iwencai_field(List<Dictionary<string, string>> data)
        {
                
            List<IwencaiField> dst_data = new List<IwencaiField>();
            foreach (var item in data)
            {
                // TryGetValue leaves the variable null when the key is missing, so absent keys
                // become null fields.
                item.TryGetValue("iwencai_name", out string iwencai_name);
                item.TryGetValue("index_name", out string index_name);
                item.TryGetValue("show_name", out string show_name);
                item.TryGetValue("timestamp", out string timestamp);

                item.TryGetValue("index", out string index);
                item.TryGetValue("unit", out string unit);
                item.TryGetValue("tracesource_flag", out string _tracesource_flag);
                item.TryGetValue("type", out string type);

                // Title example: show_name "Close", unit "%", timestamp "5d" gives "Close(%)[5d]";
                // with no unit or timestamp the title is just show_name.
                string title = show_name;
                if (unit == "%")
                    title += "(%)";
                if (!string.IsNullOrEmpty(timestamp))
                    title += "[" + timestamp + "]";

                IwencaiField field = IwencaiField.from_ui_text(title,iwencai_name);
                field.index_name = index_name;
                field.show_name = show_name;
                field.timestamp = timestamp;
                field.type = type;
                field.unit = unit;
                int _index = 0;
                // A missing or non-numeric index leaves _index at 0.
                int.TryParse(index, out _index);
                field.index = _index;
                bool _tracesource_flag_bool = false;
                // bool.TryParse accepts only "true" or "false" in any letter case, so values such
                // as "1" leave the flag false.
                bool.TryParse(_tracesource_flag, out _tracesource_flag_bool);
                field.tracesource_flag = _tracesource_flag_bool;
                dst_data.Add(field);
            }
            return dst_data;
        }

        public WencaiNewParseExpressionReplyData(List<IwencaiField> data)
        {
            this.data = data;
        }


    }
}
