using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// 获取问财自己的属性
    /// </summary>
    public class WencaiNewParseExpressionReplyData : ReplyData
    {
        public WencaiNewParseExpressionReplyData(string str_reply)
        {
            try
            {
                var vlist = from node in DataHelpers.JsonToXElement(str_reply).Element("result").Elements()
                            select node;

                List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
                foreach (var item in vlist)//遍历列表
                {
                    foreach (var node in item.Elements())//每一个具体元素
                    {
                        var dic = new Dictionary<string, string>();
                        foreach (var meta in node.Elements())//具体属性
                        {
                            dic[meta.Name.ToString()] = meta.Value;
                        }
                        // The item attribute is read from the parent list element, so every node
                        // under one list shares the same iwencai_name.
                        var attr = item.Attributes().FirstOrDefault(it => it.Name == "item");
                        if (attr != null)
                        {
                            dic["iwencai_name"] = attr.Value.ToString();
                        }
                        list.Add(dic);
                    }
                }
                data = convert_to_Iwencai_field(list);
            }
            catch (Exception)
            {
                // Any parse failure gives an empty list, so callers never see null.
                data = new List<IwencaiField>();//返回null结果会不好
            }
        }
        private List<IwencaiField> convert_to_Iwencai_field(List<Dictionary<string, string>> data)
        {
            var list = new List<IwencaiField>();
            foreach (var item in data)
            {
                string iwencai_name, index_name, show_name, timstamp, index, unit, tracesource_flag, type;
                item.TryGetValue("iwencai_name", out iwencai_name);
                item.TryGetValue("index_name", out index_name);
                item.TryGetValue("show_name", out show_name);
                item.TryGetValue("timestamp", out timstamp);
                item.TryGetValue("index", out index);
                item.TryGetValue("unit", out unit);
                item.TryGetValue("tracesource_flag", out tracesource_flag);
                item.TryGetValue("type", out type);
                // The display name adds "(%)" for percent units and the timestamp in brackets; for
                // example show_name "PE", unit "%", timestamp "20240101" gives "PE(%)[20240101]".
                var tmp = show_name;
                if (unit == "%")
                {
                    tmp += "(%)";
                }
                if (!string.IsNullOrEmpty(timstamp))
                {
                    tmp += "[" + timstamp + "]";
                }
                var field = IwencaiField.from_ui_text(tmp, iwencai_name);
                field.index_name = index_name;
                field.show_name = show_name;
                field.timestamp = timstamp;
                field.type = type;
                field.unit = unit;
                int iIndex = 0;
                // A missing or unparsable index becomes 0, replacing the default of 2.
                int.TryParse(index, out iIndex);
                field.index = iIndex;
                bool bflag = false;
                // A missing or unparsable tracesource_flag becomes false.
                bool.TryParse(tracesource_flag, out  bflag);
                field.tracesource_flag = bflag;
                list.Add(field);
            }
            return list;
        }

        public List<IwencaiField> data { get; private set; }
        public WencaiNewParseExpressionReplyData(List<IwencaiField> data)
        {
            this.data = data;
        }
    }
}
