/*
 * Defines a small XML-serializable name/value store for watch-assist settings, together with the
 * key names and default values used with it. TextNode keeps a list of WatchAssistItem entries, and
 * its GetValue and SetValue methods look entries up by exact name. WatchKeys gives each setting
 * both as a bare name and as a path-form key with a "check_node/" or "text_node/" prefix.
 * GetDefaultValue answers path-form check keys with the strings "true" or "false".
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.CompositeControl.WatchAssist
{
    public class TextNode
    {
        /// <summary>
        /// Returns the Value of the first item whose Name matches with ordinal, case-sensitive
        /// equality. The result is null when Items is null, when no item matches, or when the
        /// matching item has no value.
        /// </summary>
        public string GetValue(string name)
        {
            if (Items == null)
            {
                return null;
            }

            return Items.FirstOrDefault(i => i.Name == name)?.Value;
        }

        /// <summary>
        /// Works as an upsert, and rebuilds the list first if Items was set to null. With duplicate
        /// names, only the first match is updated.
        /// </summary>
        public void SetValue(string name, string value)
        {
            if (Items == null)
            {
                Items = new List<WatchAssistItem>();
            }

            var v = Items.FirstOrDefault(i => i.Name == name);
            if (v != null)
            {
                v.Value = value;
            }
            else
            {
                Items.Add(new WatchAssistItem() { Name = name, Value = value});
            }
        }

        /// <summary>
        /// XmlSerializer writes each entry as a repeated &lt;item&gt; element directly inside the
        /// node, with no wrapping list element.
        /// </summary>
        [XmlElement("item")]
        public List<WatchAssistItem> Items { get; set; } = new List<WatchAssistItem>();
     
    }


    public class WatchAssistItem
    {
        /// <summary>
        /// Name and Value are serialized as attributes, e.g. &lt;item name="sel_volume"
        /// value="..."/&gt;.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }   

        [XmlAttribute("value")]
        public string Value { get; set; }
    }

    public sealed class WatchKeys
    {
        public const string m_version = "verison";
        public const string WatchAssist = "watch_assist";
        public const string CheckNode = "check_node";
        public const string TextNode = "text_node";

        public const string CJYD = "cjyd";
        public const string DBMR = "dbmr";
        public const string DBMC = "dbmc";
        public const string TDZDBUY = "tdzdbuy";
        public const string TDBDBUY = "tdbdbuy";
        public const string TDZDMSell = "tdzdsell";
        public const string TDBDMSell = "tdbdsell";
        public const string ZSYD = "zsyd";
        public const string FZTB = "fztb";
        public const string DKZTB = "dkztb";
        public const string FDTB = "fdtb";
        public const string DKDTB = "dkdtb";
        public const string JSLS = "jsls";
        public const string MLDY = "mldy";
        public const string GDYD = "gdyd";
        public const string BigBuy = "bigbuy";
        public const string BigSell = "bigsell";
        public const string TractorBuy = "tractorbuy";
        public const string TractorSell = "tractorsell";
        public const string YJWDD = "yjwdd";
        public const string YJWYD = "yjwyd";
        public const string SelVolume = "sel_volume";
        public const string SeLPercent = "sel_percent";

        /// <summary>
        /// Each path-form key joins CheckNode or TextNode to the bare key with a '/'.
        /// </summary>
        public const string C_CJYD = "check_node/cjyd";
        public const string C_DBMR = "check_node/dbmr";
        public const string C_DBMC = "check_node/dbmc";
        public const string C_TDZDBUY = "check_node/tdzdbuy";
        public const string C_TDBDBUY = "check_node/tdbdbuy";
        public const string C_TDZDMSell = "check_node/tdzdsell";
        public const string C_TDBDMSell = "check_node/tdbdsell";
        public const string C_ZSYD = "check_node/zsyd";
        public const string C_FZTB = "check_node/fztb";
        public const string C_DKZTB = "check_node/dkztb";
        public const string C_FDTB = "check_node/fdtb";
        public const string C_DKDTB = "check_node/dkdtb";
        public const string C_JSLS = "check_node/jsls";
        public const string C_MLDY = "check_node/mldy";
        public const string C_GDYD = "check_node/gdyd";
        public const string C_BigBuy = "check_node/bigbuy";
        public const string C_BigSell = "check_node/bigsell";
        public const string C_TractorBuy = "check_node/tractorbuy";
        public const string C_TractorSell = "check_node/tractorsell";
        public const string C_YJWDD = "check_node/yjwdd";
        public const string C_YJWYD = "check_node/yjwyd";

        public const string T_SelVolume = "text_node/sel_volume";
        public const string T_SeLPercent = "text_node/sel_percent";

        /// <summary>
        /// Matches only path-form check keys. Any other key falls to the default "false", including
        /// bare names, text_node keys and unlisted check keys such as C_CJYD. For example, C_BigBuy
        /// gives "true" but BigBuy ("bigbuy") gives "false". Only the four TD keys and C_BigBuy and
        /// C_BigSell default to "true". The results are strings, not bools.
        /// </summary>
        public static string GetDefaultValue(string key)
        {
            switch (key)
            {
                case C_TDZDBUY: return "true";
                case C_TDBDBUY: return "true";
                case C_TDZDMSell: return "true";
                case C_TDBDMSell: return "true";
                case C_GDYD: return "false";
                case C_BigBuy: return "true";
                case C_BigSell: return "true";
                case C_TractorBuy: return "false"; 
                case C_TractorSell: return "false";
                case C_YJWDD: return "false";
                case C_YJWYD: return "false";
                default: return "false";
            }
        }
    }

}
