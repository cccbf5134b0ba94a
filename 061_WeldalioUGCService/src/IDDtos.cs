using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Weldalio.UGC.Service;

namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// Names are read and written as JSON text, and unknow is 0, so it is also the default value.
    /// </summary>
    public enum IDDtosTypes
    {
        unknow,
        hq,
        iwc,
        telsatix,
        telsatix_index,
        intrade,
        /// <summary>A data-API column (its code in DataAPIData).</summary>
        DataAPI,
        /// <summary>The row-number column a favourites' scheme leads with.</summary>
        排序,
        /// <summary>A column of several numbers (the security grid's).</summary>
        DoubleArray,
        /// <summary>The smart stock pick's iwencai and Telsatix-indicator columns.</summary>
        Wencai,
        TelsatixIc,
        // The wencai header search's name for an iwencai field column (RelatedObj the IwencaiField, as iwc).
        IWencai = iwc,
        // The table-head MCP tool's names: an iwencai and a Telsatix column, and for a column the field library lacks,
        // one with an id (custom) and one without.
        IwencaiField = iwc,
        TelsaTixField = telsatix,
        CustomField = 11,
        SimpleField = 12,
        // The grid header charts' names of the three kinds (DataToChartConfig.GetFieldType).
        HQ = hq,
        IWENCAI = iwc,
        TELSATIX = telsatix,
        // A bare quote column of a field id (108's grid header charts, for an id no header holds).
        RealTimeK = hq,
    }

    public enum ColumnAlignment
    {
        Auto = 0,
        Left = 1,
        Right = 2,
        Center = 3,
        // The names the 108 table's header and helper test an alignment by (none: not set).
        none = Auto, RIGHT = Right, CENTER = Center,
        Default = Auto,
        // The option chain's: text columns (code, name, industry) left, every other column right.
        Unify = 4,
    }

    public enum FieldValueColor
    {
        custom = 0,
        code_name,
        self_name,
        check_number,
        check_color,
        focus_list,
        index_check,
        plain,
        macro,
        rise_fall_by_preclose,
        rise_fall_by_preclose_for_ah,
        negate_rise_fall_by_zero,
        rise_fall_by_zero,
        internal_external_ratio,
        long_short_ratio,
        rise_fall_by_zero_and_limitup,
        rise_fall_by_rise_percentage,
        rise_fall_by_pre_settlement,
        rise,
        fall,
        rise_fall_by_zhangdiefu,
        white,
        yellow,
        purple,
        green,
        blue,
        black,
        notify,
        rise_fall_by_text,
        white_text,
        rise_fall_by_rise_percent,
        COMMON,
        /// <summary>The name the Wencai cells give the colour by the value's sign against zero.</summary>
        ZeroColor = rise_fall_by_zero,
        // The security grid's names (108 SecurityGridWidget): no colour and its coloured-text column, the colour by the sign against zero.
        No_Color = 32,
        // 108's field item's starting colour: no colour (the same as No_Color).
        None = No_Color,
        CaiZiDuan = 33,
        Number_By_Zero = rise_fall_by_zero,
        // The smart stock pick's colour of an iwencai column's second value.
        COLOR_INDEX_VALUE2 = 34,
        // The wencai header search's colour of an added iwencai column.
        cwTip = 35,
        // The table-head MCP tool's colours of a new column: the common colour.
        Default = plain,
        Normal = plain,
        // 108's new header tags' sector rise rate, by its sign (the SDK colour of that name).
        WithData = 36,
    }

    public enum FieldValueFormat
    {
        text = 0,
        number,
        check,
        percentage,
        precise,
        precise_3,
        precise_4,
        market_precise,
        etfPrecise,
        ggdx_precise,
        market_precise_with_arrow,
        selfstock_precise,
        option_precise,
        volume,             //成交量格式化格式
        detail_volume,      //数值中万亿符量格式化（仅在键盘精灵使用）
        market_volume,      //行情成交量格式化格式
        plus_volume,
        plus_precise,
        plus_int,
        plus_unit_int,
        plus_market_precise,
        plus_market_volume,
        market_volume_no_plus,         //行情成交量格式化格式(不带+)
        number_no_plus,             //数值格式化(不带+)
        no_demo_money,              //行情成交量格式化格式(无万亿符)
        time,
        earning_ratio,
        earning_ratio3,
        earning_ratio_money,
        number_with_minus,
        market_volume_no_unit,      //行情成交量格式化(无万亿符)
        percentage_no_plus,
        percentage_no_plus_nodecimal,   //百分比格式化 - 无小数位，无+
        ratio_to_percentage,        //比率转百分比
        r_text,                     //研报数据格式化
        ggdx_text,                  //公告日线格式化
        annual_seasons_report,      //一年生成季报标识字段格式化
        percentage_with_limitup,
        brand_precise,              //多券商数据
        brand_percentage,           //多券商数据
        new_share,                  //新股字段
        cdr_earning_text,           //CDR公司的收益率
        cdr_tpq_text,               //CDR公司的市盈率
        money,                      //带元的截断单位、
        money_precise,              //金额的几位小数
        RiseUpLimitState,           //涨停状态字段格式化
        RiseUpLimitType,            //涨停原因字段格式化
        number_of_uint32,           //uint32 -1转-
        percentage_show_historylimitUp,//大于一字比作为历史字段展示
        classification_tag,         //专家分类
        precise2EndWithX,
        number_negate,              //取反的数值格式化(不带+)
        timestamp_to_normaltime,    //时间戳格式化成yyyyMMdd格式
        milliseconds_timestamp_to_normaltime,//毫秒时间戳格式化成yyyyMMdd格式
        DefineText,
        CompareZeroArrow,
        number_wan,                 //数值万为单位 <id:4506,tt:3997,tp:15>
        number_yi,                  //数值亿为单位 <id:4505,tt:3997,tp:11023>
        DateTimeToDateStr,
        ratio_to_percentage_with_plus,  //比率转百分比,<=0期间,带+
        ENumTipsStopBkType, // rise/latest columns that also show the stop mark (stop_brand)
        /// <summary>The name the Wencai cells give the percentage format.</summary>
        Percentage = percentage,
        // The security grid's names (108 SecurityGridWidget): a whole number, the rise rate, the trading-halt and
        // the full-code columns' formats, a percentage.
        Integer = 61,
        RiseRate = 62,
        Stop = 63,
        FullCode = 64,
        Percent = percentage,
        // The smart stock pick's default format: text (the value 0's format).
        DEFAULT = text,
        // The wencai header search's format of an added iwencai column.
        cw_100 = 65,
        // The table-head MCP tool's format of a new column: text (the value 0's format).
        NoFormat = text,
        // The grid header charts' formats (DataToChartConfig: those whose charts take "%" as their unit or the
        // except_vol_unit rule): a percentage, the others.
        PERCENT = percentage,
        PERCENT_WITH_SIGN = 66,
        STOCK_VERUNIT = 67,
        EXPAND_A = 68,
        UNIT_WITH_SINGLE_DPPOINT = 69,
        MARKET_CAP_SPECIAL = 70,
        MARKET_CAP_SPECIAL_PERSEC = 71,
        PERCENT_BEFORE = 72,
        PERCENT_BEFORE_WITH_DPPOINT1 = 73,
        PERCENT_BEFORE_WITH_DPPOINT2 = 74,
        PERCENT_BEFORE_WITH_DPPOINT3 = 75,
        DPPOINT_3_WITH_PERCENT = 76,
    }

    public enum SchemePreviewStates
    {
        Default = 0,
        Add = 1,
        Remove = 2,
        Update = 3,                     //修改列宽
        ReName = 4,
        Switch = 5,                     //切换数据方案
        ChangedOrder = 6,               //修改列顺序

        // The names newer callers give the same states: settled (None, Enabled), not yet added to
        // the cloud (未保存), and the short forms of Remove, ReName and ChangedOrder.
        None = Default,
        Enabled = Default,
        未保存 = Add,
        Delete = Remove,
        Rename = ReName,
        ChangeOrder = ChangedOrder,
    }

    public static class HeadDefines
    {
        public const int IWC_DATA_OPT_UPDATE = 0x0001;
        public const int IWC_DATA_OPT_PERCENT = 0x0002;
        public const int IWC_DATA_OPT_ORIGIN = 0x0004;
        public const int IWC_DATA_OPT_DATA_SEP = 0x0008;
        public const int IWC_DATA_OPT_DATA_COLOR = 0x0010;

        public const int IWC_DATA_OPT_SHOW_UNIT = 0x0040;

        /// <summary>
        /// Mask over the show-type nibble. It covers SHOW_DETAIL and SHOW_MORE.
        /// </summary>
        public const int IWC_DATA_OPT_SHOWTYPE = 0xf0000;
        public const int IWC_DATA_OPT_SHOW_DETAIL = 0x10000;
        public const int IWC_DATA_OPT_SHOW_MORE = 0x20000;
    }

    public class UGCIdDefine
    {
        public const int SecurityNamePCId = 55;
        public const int FullCodeMobileId = 8197;

        public const int SecurityNameMobileId = 3902222;

        public const int LatestMobileId = 20490;


        //本地业绩追踪字段id开始
        public const int LocalIdStart = 900000;

        //本地业绩追踪字段id结束
        public const int LocalIdEnd = 901000;
    }    

    /// <summary>
    /// One named column layout, whose "ids" list holds the columns in order.
    /// </summary>
    public class SchemeDto
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("source_id")]
        public string SourceId { get; set; } = "-1";

        [JsonProperty("source_type")]
        public string SourceType { get; set; } = "user";

        [JsonProperty("ids")]
        public List<IDDtos> IDDtos { get; set; }

        /// <summary>The table the scheme is made for; null for a header group of the quote lists.</summary>
        [JsonProperty("identity", NullValueHandling = NullValueHandling.Ignore)]
        public SchemeIdentity Identity { get; set; }

        /// <summary>The category the scheme is saved under among its table's views.</summary>
        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category { get; set; }

        [JsonIgnore]
        public SchemePreviewStates SchemePreviewState { get; set; }

        [JsonIgnore]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Newtonsoft calls ShouldSerializeX methods by name to decide whether X is written.
        /// </summary>
        public bool ShouldSerializeIsChanged()
        {
            return FieldDirector.IsLocal;
        }

        public static SchemeDto CreateNewSchemeDto(string id, string name, string sourceId, string sourceType, List<IDDtos> iDDtos)
        {
            return new SchemeDto
            {
                ID = id,
                Name = name,
                SourceId = sourceId,
                SourceType = sourceType,
                IDDtos = iDDtos.ToList(),
            };
        }
    }

    /// <summary>
    /// One column: its id, its data source and how it is displayed.
    /// </summary>
    public class IDDtos : IEquatable<IDDtos>, IComparable<IDDtos>
    {
        /// <summary>
        /// Only WeldalioWidth is set here. The serialized width stays at its default of 90.
        /// </summary>
        public IDDtos(string name, int id, FieldValueColor color, FieldValueFormat format, double width)
        {
            FieldName = name;
            ID = id;
            Color = color;
            Format = format;
            WeldalioWidth = width;
        }

        public IDDtos()
        {
 
        }

        [JsonProperty("id")]
        [JsonConverter(typeof(StringToIntConverter))]
        public int ID { get; set; }

        [JsonIgnore]
        public string FieldName { get; set; }

        [JsonProperty("type")]
        [JsonConverter(typeof(StringToIDDtosTypesConverter))]
        public IDDtosTypes Type { get; set; }

        [JsonProperty("iwc_data")]
        public IWenCaiData IWenCaiData { get; set; }

        [JsonProperty("data")]
        public TelsaTixData TelsaTixData { get; set; }

        [JsonIgnore]
        public TelsatixIndexData TelsaTixIndexData { get; set; }

        [JsonIgnore]
        public IntradeData IntradeData { get; set; }

        public DataAPIData DataAPIData { get; set; }

        /// <summary>
        /// Not serialized. JSON width goes through Width.
        /// </summary>
        [JsonIgnore]
        public double WeldalioWidth { get; set; } = 90;

        [JsonProperty("width")]
        public double Width { get; set; } = 90;

        [JsonIgnore]
        public FieldValueColor Color { get; set; }

        [JsonIgnore]
        public FieldValueFormat Format { get; set; }

        [JsonIgnore]
        public object RelatedObj { get; set; }
        
        [JsonIgnore]
        public ColumnAlignment Alignment { get; set; }

        [JsonIgnore]
        public string FontSize { get; set; }
        
        [JsonIgnore]
        public long RealID 
        { 
            get 
            {
                // -1 marks "not computed yet". Ids at or below zero are returned as they are and
                // never cached. Any other result is cached, so changing ID after the first read
                // does not change RealID.
                if (_realId == -1)
                {

                    if (ID <= 0)
                    {
                        return ID;
                    }

                    // Local ids, 900000 to 901000 inclusive, pass through unmasked.
                    if (ID >= UGCIdDefine.LocalIdStart && ID <= UGCIdDefine.LocalIdEnd)
                    {
                        _realId = ID;
                        return ID;
                    }

                    // The mobile security-name id maps to the PC id 55 rather than being masked.
                    if (ID == UGCIdDefine.SecurityNameMobileId)
                    {
                        _realId = UGCIdDefine.SecurityNamePCId;
                    }
                    else
                    {
                        // Clearing the 0x7000 bits maps a variant id to its base id, e.g. 20490
                        // (0x500A) becomes 10 (0x000A). Mixing int with this uint constant gives a
                        // long, so no sign issue arises.
                        _realId = ID & 0xffff8fff;
                    }
                }
                return _realId;
            } 
        }

        [JsonIgnore]
        private long _realId = -1;

        [JsonIgnore]
        private string _key = string.Empty;
        
        [JsonIgnore]
        public string Key
        {
            get 
            {
                // The key is cached once it is non-empty. If it is empty, for example because
                // TelsaTixData or its DataId is missing, it is recomputed on the next read. Later
                // changes to Type or data do not change a cached key.
                if (!string.IsNullOrEmpty(_key))
                {
                    return _key;
                }
                if (Type == IDDtosTypes.telsatix)
                {
                    if (TelsaTixData != null)
                    {
                        _key = TelsaTixData.DataId;
                    }

                }
                else if (Type == IDDtosTypes.iwc)
                {
                    if (IWenCaiData != null)
                    {
                        // Chunk followed by ChunkIndex, e.g. Chunk "a" with index 2 gives "a2".
                        _key = $"{IWenCaiData.Chunk}{IWenCaiData.ChunkIndex}";
                    }
                }
                else
                {
                    // All other types, including unknow, use the masked id, e.g. ID 20490 gives
                    // key "10".
                    _key = RealID.ToString();
                }
                return _key; 
            }
        }

        public bool ShouldSerializeFieldName()
        {
            return FieldDirector.IsLocal;
        }

        public bool ShouldSerializeAlignment()
        {
            return FieldDirector.IsLocal;
        }

        public bool ShouldSerializeColor()
        {
            return FieldDirector.IsLocal;
        }

        public bool ShouldSerializeFormat()
        {
            return FieldDirector.IsLocal;
        }

        /// <summary>
        /// Ordering and equality depend only on Key, so two entries of different types with
        /// matching keys compare equal.
        /// </summary>
        public int CompareTo(IDDtos other)
        {
            return Key.CompareTo(other.Key);
        }

        public bool Equals(IDDtos other)
        {
            return Key.Equals(other.Key);
        }
    }

    public class TelsaTixData
    {
        [JsonProperty("index_name")]
        public string IndexName { get; set; }

        [JsonProperty("show_name")]
        public string ShowName { get; set; }

        [JsonProperty("data_id")]
        public string DataId { get; set; }

        [JsonIgnore]
        private string _displayName { get; set; }

        /// <summary>
        /// The getter's fallback is what gets serialized, so after a round trip the derived name
        /// comes back as an explicit value.
        /// </summary>
        [JsonProperty("display_name")]
        public string DisplayName 
        { 
            get
            {
                // An explicitly set name wins. Otherwise ShowName is used, with TimeStamp in
                // brackets when present, e.g. "X" and "t" give "X[t]". With no ShowName the result
                // is empty.
                if (string.IsNullOrEmpty(_displayName))
                {
                    if (!string.IsNullOrEmpty(ShowName))
                    {
                        if (!string.IsNullOrEmpty(TimeStamp))
                        {
                            return $"{ShowName}[{TimeStamp}]";
                        }
                        else
                        {
                            return ShowName;
                        }
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return _displayName;
                }
            }
            set
            {
                _displayName = value;
            }
        }

        [JsonProperty("extra")]
        public string Extra { get; set; }

        [JsonProperty("time_stamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("option")]
        public int Option { get; set; } = 1;

        [JsonIgnore]
        public string Unit { get; set; }
        
        [JsonProperty("scheme")]
        public string Scheme { get; set; } = string.Empty;

        [JsonIgnore]
        public string Type { get; set; }
    }

    public class IWenCaiData
    {
        [JsonIgnore]
        public bool IsTracesourceFlag
        {
            get
            {
                // True only when the origin bit 0x0004 is set, e.g. Option 6 gives true and Option
                // 3 gives false.
                return (Option & HeadDefines.IWC_DATA_OPT_ORIGIN) == HeadDefines.IWC_DATA_OPT_ORIGIN;
            }
        }

        [JsonIgnore]
        public int IwcId { get; set; }

        [JsonProperty("chunk")]
        public string Chunk { get; set; }

        [JsonProperty("index_show_name")]
        public string IndexShowName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("option")]
        public int Option { get; set; }

        [JsonProperty("scheme")]
        public string Scheme { get; set; }

        [JsonProperty("show_name")]
        public string ShowName { get; set; }

        [JsonProperty("time_stamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// Defaults to 2 when chunk_index is absent, which changes the iwc key.
        /// </summary>
        [JsonProperty("chunk_index")]
        public int ChunkIndex { get; set; } = 2;

        [JsonIgnore]
        public string Unit { get; set; }
        
        [JsonIgnore]
        public string WencaiType { get; set; }
    }

    public class TelsatixIndexData
    {
        public string Name { get; set; }

        public string TelsatixId { get; set; }
    }

    public class IntradeData
    {
        public string IntradeID { get; set; }
    }
    /// <summary>
    /// Applied through the attribute on ID. Newtonsoft uses an attribute converter without asking
    /// CanConvert.
    /// </summary>
    class StringToIntConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader,
                                         Type objectType,
                                         object existingValue,
                                         JsonSerializer serializer)
        {
            var value = Newtonsoft.Json.Linq.JToken.Load(reader);

            // Only a JSON string holding an integer is accepted: "20490" reads as 20490. A bare
            // number, null or other text reads as -1.
            if (value.Type == Newtonsoft.Json.Linq.JTokenType.String && int.TryParse(value.ToString(), out int stringValue))
            {
                return stringValue;
            }
            else
            {
                return -1;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is int)
            {
                var intValue = (int)value;
                // The id is written back as a string, e.g. 55 becomes "55", so the read side
                // accepts it.
                writer.WriteValue(intValue.ToString());
            }
        }
    }
    class StringToIDDtosTypesConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IDDtosTypes);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = Newtonsoft.Json.Linq.JToken.Load(reader);

            // Matching on names is case-sensitive: "telsatix" reads as telsatix, while "Telsatix" and any
            // non-string token read as unknow. Numeric strings also parse.
            if (value.Type == Newtonsoft.Json.Linq.JTokenType.String && Enum.TryParse<IDDtosTypes>(value.ToString(), out var stringValue))
            {
                return (IDDtosTypes)stringValue;
            }
            else
            {
                return IDDtosTypes.unknow;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is IDDtosTypes)
            {
                var valueType = (IDDtosTypes)value;
                // Enum member names are the wire format, so renaming a member changes the JSON; of a value's
                // names the first declared is written (the later ones are other files' aliases).
                writer.WriteValue(typeof(IDDtosTypes).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .FirstOrDefault(f => (IDDtosTypes)f.GetValue(null) == valueType)?.Name ?? valueType.ToString());
            }
        }
    }
}
