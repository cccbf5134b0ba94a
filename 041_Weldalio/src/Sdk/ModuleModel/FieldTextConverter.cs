/*
 * Turns raw quote values into the text shown in table cells. The main Convert takes a security, a
 * field id, the value and a FieldValueFormat, and branches on the format to pick decimals, a sign,
 * a percent sign, or a 万/亿 or K/M/B unit. Some formats also read other fields of the same row from
 * fields_data, such as the previous close, the settlement price or the suspension flag. The 万/亿
 * text is used only when the UI language is zh_cn or zh_tw; any other language goes through
 * GetQFWNumber. The other public methods are smaller helpers: overloads that look the value up in
 * a row or adapt the table's enums, background brush keys, market-specific status text, and a
 * converter for raw data types.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 行情单元格文本转换工具类
    /// </summary>
    /// 
    #region 文本转换
    public class FieldTextConverter
    {
        const string EMPTY_SLASH = "--";

        /// <summary>
        /// The twenty order-book price levels, bid 1 to 10 then ask 1 to 10. In the price formats,
        /// a zero at one of these levels falls through to the "--" default instead of being
        /// formatted as 0.
        /// </summary>
        static public QuoteField[] PriceFileds = { QuoteFields.bid_price_1, QuoteFields.bid_price_2, QuoteFields.bid_price_3, QuoteFields.bid_price_4, QuoteFields.bid_price_5, QuoteFields.bid_price_6, QuoteFields.bid_price_7, QuoteFields.bid_price_8, QuoteFields.bid_price_9, QuoteFields.bid_price_10,
                                                                QuoteFields.ask_price_1, QuoteFields.ask_price_2, QuoteFields.ask_price_3, QuoteFields.ask_price_4, QuoteFields.ask_price_5, QuoteFields.ask_price_6, QuoteFields.ask_price_7, QuoteFields.ask_price_8, QuoteFields.ask_price_9, QuoteFields.ask_price_10};

        /// <summary>
        /// Text for each DefineText value under ZC003_DefineText. A DefineText value that has no
        /// entry here shows "--".
        /// </summary>
        static private Dictionary<DefineText, string> DefineTextStrDic { get; } = new Dictionary<DefineText, string>
        {
            { DefineText.None, "--"},
            { DefineText.Yes, "是" },
            { DefineText.No, "否" },
            { DefineText.Allow, "允许" },
            { DefineText.Forbid, "禁止" }
        };

        /// <summary>
        /// Formats that still reach their own case when the value is bad, "--" or empty, instead of
        /// taking the early return in the main Convert. Each of these cases then decides its own
        /// text for a missing value.
        /// </summary>
        static private List<FieldValueFormat> UnEmptySlashCellFormat { get; } = new List<FieldValueFormat>() 
        {
            FieldValueFormat.QFWmg_status, FieldValueFormat.QFWSimpleRaisePercent, FieldValueFormat.QFWSimpleRaisePercentwithpercent, FieldValueFormat.QFWSF, FieldValueFormat.QFWPriceType
        };

        /// <summary>
        /// Fields whose QFWPct text gets a trailing "%", and so does QFWPer, which reuses QFWPct.
        /// Fields are matched with Equals.
        /// </summary>
        static public List<Field> ListPercentField { get; } = new List<Field>
        {
            QuoteFields.ZHANGDIFU_5D,QuoteFields.ZHANGDIFU_10D,
            QuoteFields.ZHANGDIFU_20D,QuoteFields.JieHuoBi,
            QuoteFields.turnover_rate,QuoteFields.amplitude,
            QuoteFields.TodayHighestPercentage,QuoteFields.TodayHighestPercentageDifference,
            QuoteFields.AuctionTurnoverRate,DataModelConstants.GetDataApiField(939851776u, "auction_yd_ratio"),QuoteFields.real_turnover_rate
        };

        /// <summary>
        /// Fields whose bad or empty value shows "--" instead of the value's own text. The main
        /// Convert matches them by FieldID.
        /// </summary>
        public static readonly List<QuoteField> _unSupportFields = new List<QuoteField>()
        {
            QuoteFields.OPENBOARDNUM, QuoteFields.LOCKLIMITBOARDRADIOLASTYEAR, QuoteFields.REASON, QuoteFields.LOCKEDVALUE, QuoteFields.LOCKEDVOLUME, QuoteFields.LIMITDOWNTYPE, QuoteFields.FIRSTLIMITDOWN, QuoteFields.LASTLIMITDOWN
        };

        #region Hongkong
        /// <summary>
        /// Unit suffixes for ten thousand and hundred million, in simplified and traditional forms.
        /// GetWan and GetYi pick one by the current language.
        /// </summary>
        private static string wan_cn = "万";
        private static string wan_tw = "萬";
        private static string yi_cn = "亿";
        private static string yi_tw = "億";
        #endregion

        #region QFW
        /// <summary>
        /// Scales a count by unit, then writes it with a 亿 or 万 suffix in Chinese, or through
        /// GetQFWNumber in other languages. The volume, capital-flow and holdings formats pass the
        /// market's ShareCountPerUnit as unit; Convert(FieldDataType) passes 1.
        /// </summary>
        public static string get_volume(double value, uint unit)
        {
            // Anything within one millionth of zero prints as "0" before any division, so tiny
            // noise never shows as "0.00万".
            if (value > -1E-06 && value < 1E-06)
                return "0";
            // A unit of 100 turns 3,456,789 shares into 34,567.89 lots before the unit split.
            value = value / (double)unit;
            // Outside Chinese the K/M/B text is used with no decimals at K scale. Negative values
            // go through unchanged, since GetQFWNumber only scales positive ones.
            if (Languages.CurrentLanguageID != "zh_cn" && Languages.CurrentLanguageID != "zh_tw")
                return GetQFWNumber(value, 0);
            double inYi = value / 100000000.0;
            if (Math.Abs(inYi) > 1.0)
            {
                if ((double)Math.Abs(inYi) <= 10000.0)
                    return inYi.ToString("F2") + GetYi();
                // Above 10000亿 the quotient in 亿 goes through this method again before 亿 is
                // appended. 1.5e12 gives inYi = 15000, which becomes "1.50万" and then "1.50万亿".
                return get_volume(inYi, 1U) + GetYi();
            }
            // Only reached when the value is at most 1亿. 34,567.89 gives inWan 3.4567 and the text
            // "3.46万".
            double inWan = value / 10000.0;
            if ((double)Math.Abs(inWan) > 1.0)
                return inWan.ToString("F2") + GetWan();
            // Values of 10,000 or less print as whole numbers in the scaled unit.
            return value.ToString("F0");
        }

        /// <summary>
        /// Boxes the string as an object so that the object overload does all the formatting. A
        /// numeric string is then read through the same value helpers as a number.
        /// </summary>
        public static string Convert(Weldalio.Core.Security security, Weldalio.Core.Field id, string str_value, FieldValueFormat cell_format, IReadOnlyDictionary<Weldalio.Core.Field, object> fields_data)
        {
            object field_value = str_value;
            return Convert(security, id, field_value, cell_format, fields_data);
        }

        /// <summary>
        /// Formats a value by its storage type alone, with no security or format. Doubles switch to
        /// 万/亿 only above 10,000 in magnitude, Int64 values use fixed 亿 and 万 thresholds, and Int32
        /// values trim the 亿 text to four characters.
        /// </summary>
        public static string Convert(FieldDataType type, object value, Weldalio.Core.Field defaultField = null)
        {

            //A股市值处理 转换成“亿”为单位的处理，精度保持2位小数
            //万元转亿的计算超过8位有效数字时精度会丢失，要注意位数。
            switch (type)
            {
                case FieldDataType.Double:
                    if (!value.IsBad())
                    {
                        double d = value.ValueAsDouble();
                        // Values of 10,000 or less in magnitude keep two decimals and no unit.
                        // Larger ones are split by get_volume with unit 1, with the sign stripped
                        // first and put back afterwards.
                        if (d > 10000 || d < -10000)
                        {
                            bool posi = true;
                            if (d < 0)
                            {
                                d = Math.Abs(d);
                                posi = false;

                            }
                            // Passing the magnitude keeps get_volume's thresholds working for
                            // negatives. -250,000,000 gives "2.50亿", then "-2.50亿".
                            var result = get_volume(d, 1);
                            return posi == true ? result : "-" + result;
                        }
                        else
                        {
                            return d.ToString("F2");
                        }
                    }
                    else
                    {
                        return EMPTY_SLASH;
                    }
                case FieldDataType.Int64:
                    if (!value.IsBad())
                    {
                        long val = value.ValueAsInt64();
                        bool posi = true;
                        if (val < 0)
                        {
                            val = Math.Abs(val);
                            posi = false;
                        }
                        // Above 1亿 in magnitude: two decimals below 10000亿, none from there on.
                        // 1,234,567,890 gives "12.35亿".
                        double database = val / 100000000.0;
                        if (database > 1)
                        {
                            string result = (database >= 10000 ? database.ToString("F0") : database.ToString("F2")) + GetYi();
                            if (posi != true)
                                result = "-" + result;
                            return result;
                        }
                        else
                        {
                            // At most 1亿: amounts above 1万 are rounded to two decimals and printed
                            // with the double's default text, so 15,000 gives "1.5万". Amounts up
                            // to 1万 print as the plain integer.
                            database = val / 10000.0;
                            string result = (database > 1) ? Math.Round(database, 2).ToString() + GetWan() : val.ToString();
                            if (posi != true)
                                result = "-" + result;
                            return result;
                        }
                    }
                    else
                    {
                        return EMPTY_SLASH;
                    }
                case FieldDataType.Int32:
                    if (!value.IsBad())
                    {
                        // The value is read as a double, so a NaN from the value helper shows "--"
                        // instead of a number.
                        double val = value.ValueAsDouble();
                        if (double.IsNaN(val))
                        {
                            return EMPTY_SLASH;
                        }
                        bool posi = true;
                        if (val < 0)
                        {
                            val = Math.Abs(val);
                            posi = false;
                        }
                        double database = (double)val / 100000000.0;
                        // From 1亿 up the text is shortened until it is at most four characters.
                        // 12.345亿 becomes "12.35亿" (six characters), then "12.3亿" (five), then
                        // "12亿". A value of 1.23亿 stops at "1.2亿".
                        if (database >= 1)
                        {
                            string result = database.ToString("F2") + GetYi();
                            if (result.Length > 4)
                            {
                                // eg:1234亿
                                result = database.ToString("F1") + GetYi();
                                if (result.Length > 4)
                                {
                                    result = database.ToString("F0") + GetYi();
                                }
                            }

                            if (posi != true)
                                result = "-" + result;
                            return result;
                        }
                        else
                        {
                            // Below 1亿 the value is shown as whole 万 with no decimals. 12,345,678
                            // gives 1234.5678 and then "1235万".
                            database = (double)val / 10000.0;
                            string result = database.ToString("F0") + GetWan();
                            if (posi != true)
                                result = "-" + result;
                            return result;
                        }

                    }
                    else
                    {
                        return EMPTY_SLASH;
                    }

                default:
                    // Fields whose ui_text names margin trading (融资融券) become the marker "R" when
                    // their value contains that text, and an empty string otherwise.
                    if (defaultField is Weldalio.Core.IwencaiField && (defaultField as Weldalio.Core.IwencaiField).ui_text.Contains("融资融券"))
                    {
                        if (defaultField is Weldalio.Core.IwencaiField)
                        {
                            return value.ValueAsString().Contains("融资融券") ? "R" : "";
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        // Any other type shows its value text passed through the current-language
                        // table.
                        string str = value.ValueAsString();
                        str = Languages.GetCurrentLanguageText(str, false, false);
                        return str;
                    }
            }

        }
        /// <summary>
        /// Writes a positive number with a B, M or K suffix by the first scale above 1. From 1000
        /// at a scale upward, the text drops its decimals and gets group separators. 2,500,000
        /// gives "2.50 M" and 3,400,000,000,000 gives "3,400 B".
        /// </summary>
        public static string GetQFWNumber(double value, int decim)
        {
            double val = value / 1000000000;
            if (val > 1)
            {
                return (val >= 1000 ? val.ToString("###,###") : val.ToString("F2")) + " B";
            }
            val = value / 1000000;
            if (val > 1)
            {
                return (val >= 1000 ? val.ToString("###,###") : val.ToString("F2")) + " M";
            }
            val = value / 1000;
            if (val > 1)
            {
                // At K scale the value is rounded with Math.Round's default to-even rule, so with
                // decim 0, 1500 gives 1.5, which rounds to "2 K", and 2500 gives "2 K" as well.
                return Math.Round(val, decim) + " K";
            }
            else
            {
                // Values of 1000 or less, and any zero or negative value, print with the double's
                // default text and no suffix.
                return value.ToString();
            }
        }
        #endregion

        /// <summary>A value's text in a format that reads no other field of its row (089's sector introduction).</summary>
        public static string Convert(Weldalio.Core.Security security, Weldalio.Core.Field id, object field_value, FieldValueFormat cell_format) => Convert(security, id, field_value, cell_format, null);

        // 返回字段显示的文字, 注意, field_value 如果是 null，意味着没有值，对于带有颜色提示的列，应该为白色，而类似于数字这样的列，应该没有值。
        public static string Convert(Weldalio.Core.Security security, Weldalio.Core.Field id, object field_value, FieldValueFormat cell_format, IReadOnlyDictionary<Weldalio.Core.Field, object> fields_data)
        {
            // Formats that end in break, and formats that have no case, return this "--".
            var str_value = "--";

            // text_status shows the result of GetText, or "--" when GetText returns an empty
            // string. The bad-value filter below does not apply to it.
            if (cell_format == FieldValueFormat.text_status)
            {
                if(GetText(security, id, field_value) != "")
                    return GetText(security, id, field_value);
                else
                    return EMPTY_SLASH;
            }
            #region 排除全空或者bad的状况
            // A bad, "--" or empty value returns early unless its format handles missing values
            // itself. The returned text is the value's own text, or "--" for fields listed in
            // _unSupportFields.
            if ((field_value.IsBad() || field_value.ValueAsString() == EMPTY_SLASH || field_value.ValueAsString() == "") && !UnEmptySlashCellFormat.Contains(cell_format)
                && cell_format != FieldValueFormat.QFWSimpleRaisePercent && cell_format != FieldValueFormat.QFWSimpleRaisePercentwithpercent && cell_format != FieldValueFormat.QFWSF)
            {
                if (id == null)
                {
                    return field_value.ValueAsString();
                }
                else
                {
                    var unSupportField = _unSupportFields.FirstOrDefault(item => item.FieldID == id.FieldID);
                    return unSupportField == null ? field_value.ValueAsString() : EMPTY_SLASH;
                }
            }
            #endregion
            switch (cell_format)
            {
                case FieldValueFormat.String:
                    return GetText(security, id, field_value);
                // A value that is not a DefineText is shown as plain text through the String case.
                case FieldValueFormat.ZC003_DefineText:
                    if (field_value is DefineText)
                    {
                        if (DefineTextStrDic.TryGetValue((DefineText)field_value, out var defineText))
                            return defineText;
                        return EMPTY_SLASH;
                    }
                    else
                    {
                        return Convert(security, id, field_value, FieldValueFormat.String, fields_data);
                    }
                case FieldValueFormat.QFWMultiples:
                    {
                        // Multiples show two decimals and an "X" suffix. A value that rounds to
                        // "0.00", such as 0.004, is shown as "--" instead.
                        double multiple = field_value.ValueAsDouble();
                        if (Double.IsNaN(multiple))
                            return EMPTY_SLASH;
                        str_value = multiple.ToString("F2");
                        if (str_value == "0.00")
                            return EMPTY_SLASH;
                        return str_value + "X";
                    }
                case FieldValueFormat.QFWCustomLimitup:
                    // The literal string "limitup" shows the translated limit-up text. A number is
                    // shown as a signed percentage, and zero is "0.00%" with no sign.
                    if (field_value.ValueAsString() == "limitup") return Languages.GetCurrentLanguageText("涨停",false,false);
                    double limitPercent = field_value.ValueAsDouble();
                    if (limitPercent == 0)
                        return "0.00%";
                    if (Double.IsNaN(limitPercent))
                        return EMPTY_SLASH;
                    if (limitPercent > 0)
                        return "+" + limitPercent.ToString("F2") + "%";
                    else
                        return limitPercent.ToString("F2") + "%";
                case FieldValueFormat.QFWmg_status:
                    // A value equal to the margin-trading text shows the marker "R". Any other
                    // value, including a bad one, since this format is in UnEmptySlashCellFormat,
                    // shows an empty cell.
                    if (field_value.ValueAsString() == "融资融券")
                    {
                        return "R";
                    }
                    else
                    {
                        return "";
                    }
                case FieldValueFormat.QFWHMBZ://亿，pct（两位小数）
                case FieldValueFormat.QFWHBB:
                case FieldValueFormat.QFWXSG:
                case FieldValueFormat.WAN:
                    // Amount formats. The sign is taken off first, so that the 亿/万 thresholds act
                    // on magnitude. QFWHBB never shows a minus sign; the other three formats put
                    // it back.
                    double amount = field_value.ValueAsDouble();
                    bool posi = true;
                    if (amount < 0)
                    {
                        amount = Math.Abs(amount);
                        posi = false;
                    }
                    // Converts stored units to plain units before the K/M/B text or the 亿/万 split.
                    // WAN and GM are held in 亿 (×1e8); QFWXSG, SYGM and ZQYE are held in 万 (×1e4).
                    IsNeedDataFormat(id, cell_format, ref amount);
                    if (Languages.CurrentLanguageID != "zh_cn" && Languages.CurrentLanguageID != "zh_tw")
                    {
                        // FXSGB gets whole K values and other fields get two decimals. The M and B
                        // scales ignore this argument.
                        str_value = GetQFWNumber(amount, QuoteFields.FXSGB.Equals(id) ? 0 : 2);
                        return posi == true || cell_format == FieldValueFormat.QFWHBB ? str_value : "-" + str_value;
                    }
                    // Above 1亿, the text drops its decimals from 10,000亿 up for A shares, but
                    // already from 1,000亿 up for US and Hong Kong securities. 2.5e12 gives
                    // "25000亿". This branch then breaks out of the switch and returns str_value at
                    // the end.
                    double scaledAmount = amount / 100000000;
                    if (scaledAmount > 1)
                    {
                        int dec = 10000;
                        if (security.Market.IsOneOfUsa() || security.Market.IsOneOfHongkong())
                        {
                            dec = 1000;
                        }
                        str_value = (scaledAmount >= dec ? scaledAmount.ToString("F0") : scaledAmount.ToString("F2")) + GetYi();
                        if (posi != true && cell_format != FieldValueFormat.QFWHBB)
                            str_value = "-" + str_value;
                    }
                    else
                    {
                        // At most 1亿: the rounding used depends on the field. FXSGB is rounded to
                        // whole 万, so 123,456 gives "12万".
                        scaledAmount = amount / 10000;

                        if (id.Equals(QuoteFields.FXSGB))
                        {
                            str_value = scaledAmount > 1 ? Math.Round(scaledAmount, 0) + GetWan() : amount.ToString();
                        }
                        else
                        {
                            if (id.Equals(QuoteFields.SYGM) || id.Equals(QuoteFields.GM) || id.Equals(QuoteFields.ZQYE))
                            {
                                // SYGM, GM and ZQYE keep four significant digits, so 12,345,670
                                // gives 1234.567 and then "1235万".
                                str_value = scaledAmount > 1 ? scaledAmount.ToString("G4") + GetWan() : amount.ToString();
                            }
                            else
                            {
                                // US and Hong Kong amounts lose decimals as they grow. Above 1000万
                                // they are rounded to whole 万, and above 100万 to one decimal,
                                // before the two-decimal rounding below.
                                if (security.Market.IsOneOfUsa() || security.Market.IsOneOfHongkong())
                                {
                                    if (scaledAmount > 1000)
                                        scaledAmount = Math.Round(scaledAmount, 0);
                                    else if (scaledAmount > 100)
                                        scaledAmount = Math.Round(scaledAmount, 1);
                                }
                                // An amount of exactly 1万 prints as the plain number, 10000,
                                // instead of "1万". At or below 1万 in general, the plain amount is
                                // shown with four significant digits.
                                if (scaledAmount == 1)
                                    str_value = amount.ToString();
                                else
                                    str_value = scaledAmount > 1 ? Math.Round(scaledAmount, 2) + GetWan() : amount.ToString("G4");
                            }
                        }

                        if (posi != true && cell_format != FieldValueFormat.QFWHBB)
                            str_value = "-" + str_value;
                        return str_value;

                    }
                    break;
                case FieldValueFormat.QFWPct:
                    double percent = field_value.ValueAsDouble();
                    int percentDecimals;
                    // Shanghai B shares show three decimals and all other markets two.
                    if (security.Market == Markets.ShanghaiStockB)
                        percentDecimals = 3;
                    else
                        percentDecimals = 2;

                    // Values too small to show at that precision are cleared to zero so that no
                    // "-0.00" appears. With two decimals, -0.004 shows "0.00", and 0.009 also
                    // shows "0.00" instead of "0.01".
                    if (DirtyIsZero(percent, percentDecimals))
                    {
                        percent = 0.0;
                    }

                    // Only rise_percentage gets an explicit "+" for positive values. Other fields
                    // keep just the minus sign that ToString gives.
                    if (id.Equals(QuoteFields.rise_percentage) && percent > 0)
                    {
                        str_value = "+" + (security.Market == Markets.ShanghaiStockB ? percent.ToString("F3") : percent.ToString("F2"));
                    }
                    else
                    {
                        str_value = security.Market == Markets.ShanghaiStockB ? percent.ToString("F3") : percent.ToString("F2");
                    }

                    if (ListPercentField.Contains(id))
                    {
                        return str_value + "%";
                    }
                    return str_value;
                case FieldValueFormat.QFWStock:/*三个小数*/
                    double stockValue = field_value.ValueAsDouble();
                    str_value = stockValue.ToString("F3");
                    return str_value;
                case FieldValueFormat.QFWRange:/*@收益增长*/
                    double growth = field_value.ValueAsDouble();
                    str_value = growth.ToString("F2");
                    if (str_value == "0.00")
                        return EMPTY_SLASH;
                    return str_value;
                case FieldValueFormat.QFWYoy:/*@同比*/
                    double yoy = field_value.ValueAsDouble();
                    str_value = yoy.ToString("F3");
                    if (str_value == "0.000")
                        return EMPTY_SLASH;
                    return str_value;
                case FieldValueFormat.QFWHBL:
                    double hbl = field_value.ValueAsDouble();
                    str_value = hbl.ToString("F4");
                    return str_value;
                case FieldValueFormat.QFWAddH:
                    // The value is shown with its sign flipped, to the security's code decimals,
                    // or to two when the security is null or bad.
                    double negated = -field_value.ValueAsDouble();
                    uint addHDecimals = Weldalio.Core.Security.IsNullOrBad(security) ? 2 : security.GetCodeDecimal();
                    str_value = negated.ToString("F" + addHDecimals);
                    return str_value;
                //交易时间
                case FieldValueFormat.QFWTradeTime:
                    // A zero timestamp shows "--". Any other value goes through the Unix-timestamp
                    // helper and is shown as time of day only.
                    Int64 tradeTime = field_value.ValueAsInt64();
                    str_value = tradeTime == 0 ? EMPTY_SLASH : WeldalioHelper.UnixTimeStampToDateTime((Int64)tradeTime).ToString("HH:mm:ss");
                    return str_value;
                case FieldValueFormat.QFWPriceType:
                case FieldValueFormat.QFWUpDown:
                case FieldValueFormat.QFWZAF:
                    // A missing latest price falls back to the previous close, or to the
                    // settlement price where the market uses it, taken from the same row. This
                    // needs fields_data for the lookup.
                    if (id.Equals(QuoteFields.latest) && field_value.IsBad())
                    {
                        field_value = GetPreCloseFieldValue(security, fields_data);
                    }

                    // QFWPriceType skips the early filter, so a value that is still missing after
                    // the fallback is returned as its own text here.
                    if ((field_value.IsBad() || field_value.ValueAsString() == EMPTY_SLASH || field_value.ValueAsString() == ""))
                    {
                        return field_value.ValueAsString();
                    }

                    double price = field_value.ValueAsDouble();
                    // A zero at an order-book price level skips formatting and breaks to the
                    // default "--". Any other price uses the security's code decimals.
                    if (!PriceFileds.Contains(id) || price != 0)
                    {
                        uint priceDecimals = Weldalio.Core.Security.IsNullOrBad(security) ? 2 : security.GetCodeDecimal();
                        str_value = price.ToString("F" + priceDecimals);
                        // For this future type, the QZXCCBHL field is shown as a whole number
                        // whatever the code decimals are.
                        if (Helpers.IsQzxFuture(security) && id.FieldID == QuoteFields.QZXCCBHL.FieldID)
                        {
                            str_value = price.ToString("F0");
                        }
                        if (cell_format == FieldValueFormat.QFWUpDown)
                        {
                            // QFWUpDown adds an arrow by comparing with the row's previous close.
                            // Markets that compute the rise from the previous settlement compare
                            // with pre_settlement instead, when it is present and not NaN. An
                            // equal price, or a row without prev_close, gets no arrow.
                            if (fields_data != null && fields_data.TryGetValue(QuoteFields.prev_close, out var pre_cloase))
                            {
                                var reference = fields_data[QuoteFields.prev_close].ValueAsDouble();
                                if (security.Market.IsCalRisePercentByPreSettle())
                                {
                                    var preSettlePrice = fields_data.TryGetValue(QuoteFields.pre_settlement, out var pre_settle) ? pre_settle.ValueAsDouble() : double.NaN;
                                    if (!double.IsNaN(preSettlePrice))
                                    {
                                        reference = preSettlePrice;
                                    }
                                }
                                if (price > reference)
                                    str_value += "↑";
                                else if (price < reference)
                                    str_value += "↓";
                            }
                        }
                        else if (cell_format == FieldValueFormat.QFWZAF && price > 0)
                        {
                            str_value = "+" + str_value;
                        }
                        return str_value;
                    }
                    break;
                case FieldValueFormat.QFWRises:
                    {
                        // Rounded to three decimals first, so the sign test sees the displayed
                        // value. 0.0004 becomes 0 and gets no "+".
                        double rise = field_value.ValueAsDouble();
                        rise = Math.Round(rise, 3);
                        str_value = (id.Equals(QuoteFields.rise_percentage) && rise > 0) ? "+" + rise.ToString("F3") : rise.ToString("F3");
                        return str_value;
                    }
                case FieldValueFormat.QFWCONTRACT:
                    double contractValue = field_value.ValueAsDouble();
                    // An exercise price shows three decimals on the two option markets named here,
                    // and no decimals elsewhere. Other contract fields pick their decimals by
                    // market, from four down to one.
                    if (id.Equals(QuoteFields.exerciseprice))
                    {
                        if (!security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption))
                        {
                            str_value = contractValue.ToString("F0");
                        }
                        else
                        {
                            str_value = contractValue.ToString("F3");
                            return str_value;
                        }
                    }
                    else
                    {
                        if (security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption))
                            str_value = contractValue.ToString("F4");
                        else if (security.Market.IsOneOf(Markets.IndexOption))
                            str_value = contractValue.ToString("F3");
                        else if (security.Market.IsOneOf(Markets.SHOption))
                            str_value = contractValue.ToString("F2");
                        else
                        {
                            str_value = contractValue.ToString("F1");
                        }
                    }
                    return str_value;
                case FieldValueFormat.QFWHand:
                case FieldValueFormat.QFWVol:
                    double volume = field_value.ValueAsDouble();
                    // Divides the share count by the market's lot size before the 万/亿 split, so
                    // volumes show in lots.
                    uint volumeUnit = security.Market.Info.ShareCountPerUnit;
                    str_value = get_volume(volume, volumeUnit);
                    return str_value;
                case FieldValueFormat.QFWQSH:
                    double qsh = field_value.ValueAsDouble();
                    uint qshUnit = security.Market.Info.ShareCountPerUnit;
                    // Only the magnitude is shown; the sign of the value is dropped.
                    str_value = get_volume(Math.Abs(qsh), qshUnit);
                    return str_value;
                case FieldValueFormat.QFWZJL:
                    double zjl = field_value.ValueAsDouble();
                    uint zjlUnit = security.Market.Info.ShareCountPerUnit;
                    // The magnitude is scaled, then the sign is put back: "-" for outflow and "+"
                    // for inflow. Zero gets no sign.
                    str_value = get_volume(Math.Abs(zjl), zjlUnit);

                    if (zjl < 0)
                        str_value = "-" + str_value;
                    if (zjl > 0)
                        return "+" + str_value;
                    return str_value;
                case FieldValueFormat.QFWGTColumn://沪深股通持股金额单位为元
                    double holding = field_value.ValueAsDouble();
                    uint holdingUnit = security.Market.Info.ShareCountPerUnit;
                    str_value = get_volume(holding, holdingUnit);
                    return str_value;
                case FieldValueFormat.QFWIncrFund://允许显示负数
                    {
                        // A positive amount gets "+" and a negative one "-". Amounts below 0.001
                        // in magnitude get no sign.
                        double fund = field_value.ValueAsDouble();
                        double fundMagnitude = Math.Abs(fund);
                        // The 亿 value is rounded to two decimals before the threshold test.
                        // 100,400,000 rounds to 1.00, which is not above 1, so it is shown in 万 as
                        // "10040万". The default double text drops trailing zeros, so 1.5亿 prints
                        // as "1.5亿".
                        double scaledFund = Math.Round(fundMagnitude / 100000000, 2);
                        string sign = fund > 0 ? "+" : "-";
                        if (DirtyIsZero(fundMagnitude, 3))
                            sign = "";
                        if (Languages.CurrentLanguageID != "zh_cn" && Languages.CurrentLanguageID != "zh_tw")
                        {
                            str_value = GetQFWNumber(fundMagnitude, 0);
                            return sign + str_value;
                        }
                        if (scaledFund > 1)
                        {
                            return (sign + scaledFund + GetYi());
                        }
                        else
                        {
                            scaledFund = Math.Round(fundMagnitude / 10000, 2);
                            str_value = (scaledFund > 1) ? scaledFund + GetWan() : fundMagnitude.ToString("F2");
                            str_value = sign + str_value;
                            return str_value;
                        }
                    }
                case FieldValueFormat.QFWSInt://单位为个
                    double count = field_value.ValueAsDouble();
                    // Counts show with the double's default text, with "+" for positive values.
                    if (count > 0)
                        return "+" + count.ToString();
                    else
                        return count.ToString();
                case FieldValueFormat.QFWQFWPct:
                    double pct = field_value.ValueAsDouble();
                    if (pct != 0)
                    {
                        if (pct > 0)
                            return "+" + pct.ToString("F2") + "%";
                        else
                            return pct.ToString("F2") + "%";
                    }
                    else
                        return "0.00%";
                case FieldValueFormat.QFWCustomLimitPercent://涨停板显示
                    // The value is compared with the string "涨停板" by Equals, so only a string
                    // value matches. A numeric value that reads as NaN returns its own text.
                    if (field_value.Equals("涨停板")) return "涨停板";
                    double customLimitPercent = field_value.ValueAsDouble();
                    if (customLimitPercent == 0)
                        return "0.00%";
                    if (Double.IsNaN(customLimitPercent))
                        return field_value.ValueAsString();
                    if (customLimitPercent > 0)
                        return "+" + customLimitPercent.ToString("F2") + "%";
                    else
                        return customLimitPercent.ToString("F2") + "%";
                case FieldValueFormat.QFWPctPoint:
                    double pctPoint = field_value.ValueAsDouble();
                    if (pctPoint != 0)
                        return pctPoint.ToString("F2") + "%";
                    else
                        return "0.00%";
                case FieldValueFormat.QFWCNYA://单位为  亿  ，
                    // The amount is formatted as QFWHMBZ and then given a currency prefix: "$ "
                    // for US securities, and "HK$ " for Hong Kong securities that are not
                    // RMB-traded.
                    str_value = Convert(security, id, field_value, FieldValueFormat.QFWHMBZ, fields_data);
                    if (security.Market.IsOneOfUsa())
                        return "$ " + str_value;
                    else if (security.Market.IsOneOfHongkong() && !SecurityToBlock.instance.IsHKCNYSecurity(security))
                        return "HK$ " + str_value;
                    else
                        return str_value;
                case FieldValueFormat.QFWPer://百分比，增加区分港股和欧美股
                    // The value is formatted as QFWPct and then given the same currency prefixes
                    // as QFWCNYA.
                    str_value = Convert(security, id, field_value, FieldValueFormat.QFWPct, fields_data);
                    if (security.Market.IsOneOfUsa())
                        return "$ " + str_value;
                    else if (security.Market.IsOneOfHongkong() && !SecurityToBlock.instance.IsHKCNYSecurity(security))
                        return "HK$ " + str_value;
                    else
                        return str_value;
                #region sub5指标显示转换
                case FieldValueFormat.ZYSub5:
                    double sub5 = field_value.ValueAsDouble();
                    if (sub5 == 0)
                        return "0%";
                    // Values above 100 drop their decimals, so 123.456 gives "123%" while 12.345
                    // gives "12.35%". Zero prints as "0%".
                    if (sub5 > 100)
                        return sub5.ToString("F0") + "%";
                    else
                        return sub5.ToString("F2") + "%";
                #endregion
                #region 财务指标  小数位2位   带%
                case FieldValueFormat.ZYIndex:
                    // The value is a fraction, so 0.1234 gives "12.34%".
                    double ratio = field_value.ValueAsDouble();
                    if (ratio == 0)
                        return "0%";
                    else
                        return (ratio * 100).ToString("F2") + "%";
                #endregion
                case FieldValueFormat.SimplePercent:
                    // The value is a fraction, so 0.0125 gives "+1.25%". Zero gives "0.00%" with
                    // no sign.
                    double percentValue = field_value.ValueAsDouble() * 100;
                    if (percentValue == 0)
                        return "0.00%";
                    if (percentValue > 0)
                        return "+" + percentValue.ToString("F2") + "%";
                    else
                        return percentValue.ToString("F2") + "%";
                case FieldValueFormat.QFWSF://市盈亏，注意，负数不显示，返回"亏损"
                    // QFWSF is in UnEmptySlashCellFormat, so it must handle missing values itself.
                    // Zero is "--". A negative value is "亏损", or "负资产" for the price-to-book
                    // ratio. The NaN check comes after the negative check because NaN fails every
                    // comparison.
                    double valuation = field_value.ValueAsDouble();
                    if (valuation == 0) return EMPTY_SLASH;
                    if (valuation < 0)
                    {
                        //市净率是负资产
                        if (!id.Equals(QuoteFields.price_to_book_ratio))
                        {
                            return "亏损";
                        }
                        else
                        {
                            return "负资产";
                        }
                    }
                    if (Double.IsNaN(valuation))//没有市盈率时显示--
                    {
                        // For a NaN value, the security's own pool value is checked. If DataPool
                        // has nothing, the cell shows "--"; otherwise it shows the loss text. Ids
                        // that are not quote fields show "--".
                        if (id is QuoteField)
                        {
                            var quoteField = DataPool.GetValue(security, id as QuoteField);
                            if (quoteField == null) return EMPTY_SLASH;
                            //市净率是负资产
                            if (!id.Equals(QuoteFields.price_to_book_ratio))
                            {
                                return "亏损";
                            }
                            else
                            {
                                return "负资产";
                            }
                        }
                        else
                            return EMPTY_SLASH;
                    }
                    //b股的市盈率保留三位小数
                    if (security.Market == Markets.ShanghaiStockB)
                       return  valuation.ToString("F3");
                    return valuation.ToString("F2");
                case FieldValueFormat.QFWPE://市盈亏，注意，负数不显示，返回"亏损"
                    double pe = field_value.ValueAsDouble();
                    // Values up to 0.000001, including zero and negatives, show the translated
                    // loss text. Larger values show three decimals.
                    if (pe <= 0.000001)
                        return Languages.GetCurrentLanguageText("亏损");
                    else
                        return pe.ToString("F3");
                case FieldValueFormat.QFWYe:
                    double balance = field_value.ValueAsDouble();
                    // Zero and negative balances show "--", so the Math.Abs below only ever sees
                    // positive values.
                    if (balance <= 0) return EMPTY_SLASH;
                    double absValue = Math.Abs(balance);
                    if (Languages.CurrentLanguageID != "zh_cn" && Languages.CurrentLanguageID != "zh_tw")
                    {
                        str_value = GetQFWNumber(balance, 0);
                        return str_value;
                    }
                    // As in QFWIncrFund, the 亿 value is rounded to two decimals before the test.
                    // Values that round to 1.00亿 or less show in 万, and amounts up to 1万 show with
                    // two decimals and no unit.
                    double scaledBalance = Math.Round(absValue / 100000000, 2);
                    if (scaledBalance > 1)
                    {
                        return (scaledBalance + GetYi());
                    }
                    else
                    {
                        scaledBalance = Math.Round(absValue / 10000, 2);
                        str_value = (scaledBalance > 1) ? scaledBalance + GetWan() : absValue.ToString("F2");
                        return str_value;
                    }
                case FieldValueFormat.QFWHkHgtIsNanhuiStock:
                    double nanhuiValue = field_value.ValueAsDouble();
                    // A positive value shows "否" and anything else shows "是". QFWDaparts below
                    // uses the opposite mapping.
                    str_value = nanhuiValue > 0 ? "否" : "是";
                    return str_value;
                case FieldValueFormat.QFWDaparts:
                    double dapartsValue = field_value.ValueAsDouble();
                    str_value = dapartsValue > 0 ? "是" : "否";
                    return str_value;
                case FieldValueFormat.QFWzdcj_yc:
                    double zdcjValue = field_value.ValueAsDouble();
                    str_value = zdcjValue > 0 ? "+" + zdcjValue.ToString("F2") : zdcjValue.ToString("F2");
                    return str_value;
                case FieldValueFormat.QFWdate:
                    // The first four characters are the year and the next four are the period end.
                    // A value ending in 0930 shows "<year>年三季报". A period end that is not in the
                    // table returns the text unchanged. A non-empty value shorter than eight
                    // characters makes Substring throw.
                    Dictionary<string, string> periodNames = new Dictionary<string, string> { { "0331", "一季" }, { "0630", "中" }, { "0930", "三季" }, { "1231", "年" } };
                    string reportFormat = "{0}年{1}报";
                    string reportDate = field_value.ValueAsString();
                    if (!string.IsNullOrEmpty(reportDate))
                    {
                        var year = reportDate.Substring(0, 4);
                        var periodEnd = reportDate.Substring(4, 4);
                        string periodName = string.Empty;
                        if (!periodNames.TryGetValue(periodEnd, out periodName))
                        {
                            return reportDate;
                        }
                        return string.Format(reportFormat, year, periodName);
                    }
                    return reportDate;
                case FieldValueFormat.QFWSimpleRaisePercent:
                    // The suspension flag comes from the row when present, and otherwise from the
                    // security's pool value. This reads fields_data directly, so this format needs
                    // a non-null dictionary.
                    string stop_brand = "";
                    if (!fields_data.ContainsKey(QuoteFields.stop_brand))
                    {
                        var q_stop_brand = DataPool.GetValue(security, QuoteFields.stop_brand);
                        if (q_stop_brand is { })
                        {
                            var r_stop_brand = q_stop_brand.ValueAsString();
                            if (!string.IsNullOrEmpty(r_stop_brand)) stop_brand = r_stop_brand;
                        }
                    }

                    if (fields_data.ContainsKey(QuoteFields.stop_brand) || !string.IsNullOrEmpty(stop_brand))
                    {
                        if (string.IsNullOrEmpty(stop_brand))
                        {
                            stop_brand = fields_data[QuoteFields.stop_brand].ValueAsString();
                        }
                        // Only rise_percentage is replaced by status text, and only when
                        // Helpers.IsSecurityTrading returns true for this flag. IsTemporayStop
                        // then chooses between the two suspension texts.
                        if (Helpers.IsSecurityTrading(security, stop_brand) && id.Equals(QuoteFields.rise_percentage))
                        {
                            ProductStatusHelper pHelper = new ProductStatusHelper(security, stop_brand);

                            if (!pHelper.IsTemporayStop())
                            {
                                return "停牌";
                            }
                            else
                            {
                                return "临时停牌";
                            }
                        }
                    }

                    // QFWSimpleRaisePercent is exempt from the early filter, so a missing latest
                    // price first falls back to the previous close, and anything still missing
                    // shows "--".
                    if (field_value.IsBad() && id.Equals(QuoteFields.latest))
                    {
                        field_value = GetPreCloseFieldValue(security, fields_data);
                    }
                    if (field_value.IsBad() || field_value.ValueAsString() == EMPTY_SLASH)
                    {
                        return EMPTY_SLASH;
                    }
                    double risePercent = field_value.ValueAsDouble();
                    // The three rise-percentage fields get "+" for positive values and market
                    // decimals (three for Shanghai B shares). Any other field uses the security's
                    // code decimals and no added sign.
                    if (id.Equals(QuoteFields.rise_percentage) || id.Equals(QuoteFields.USaBeforeRisePercentage) || id.Equals(QuoteFields.UsaAfterRisePercentage))
                    {
                        str_value = (risePercent > 0) ? "+" + (security.Market == Markets.ShanghaiStockB ? risePercent.ToString("F3") : risePercent.ToString("F2"))
                            : security.Market == Markets.ShanghaiStockB ? risePercent.ToString("F3") : risePercent.ToString("F2");
                    }
                    else
                    {
                        uint decimals = Weldalio.Core.Security.IsNullOrBad(security) ? 2 : security.GetCodeDecimal();
                        str_value = risePercent.ToString("F" + decimals);
                    }
                    return str_value;
                case FieldValueFormat.QFWSimpleRaisePercentwithpercent:
                    // "%" is added only when the rise text parses as a number. Status text such as
                    // "停牌", and "--", pass through unchanged.
                    var riseText = Convert(security, id, field_value, FieldValueFormat.QFWSimpleRaisePercent, fields_data);
                    double parsed = 0.0;
                    if (!double.TryParse(riseText, out parsed)) { return riseText; }
                    return riseText + "%";
                case FieldValueFormat.QFWRiseLimitState:
                    return RiseUpLimitStateText(field_value);
                case FieldValueFormat.QFWRiseLimitType:
                    return RiseUpLimitTypeText(field_value);
                case FieldValueFormat.Hundred_million_Format:
                    double plainAmount = field_value.ValueAsDouble();
                    // The value is held in 万, so it is first scaled to plain units. 1.5 becomes
                    // 15,000.
                    plainAmount = plainAmount * 10000;
                    bool plainIsPositive = true;
                    if (plainAmount < 0)
                    {
                        plainAmount = Math.Abs(plainAmount);
                        plainIsPositive = false;
                    }
                    if (Languages.CurrentLanguageID != "zh_cn" && Languages.CurrentLanguageID != "zh_tw")
                    {
                        str_value = GetQFWNumber(plainAmount, 0);
                        return plainIsPositive ? str_value : "-" + str_value;
                    }

                    // Above 1亿: two decimals below 10,000亿 and none from there on, then a break to
                    // the final return. At most 1亿: the value is rounded to whole 万, or shown as
                    // the plain number up to 1万.
                    double plainScaled = plainAmount / 100000000;
                    if (plainScaled > 1)
                    {
                        str_value = (plainScaled >= 10000 ? plainScaled.ToString("F0") : plainScaled.ToString("F2")) + GetYi();
                        if (plainIsPositive != true)
                            str_value = "-" + str_value;
                    }
                    else
                    {
                        plainScaled = plainAmount / 10000;
                        str_value = (plainScaled > 1) ? Math.Round(plainScaled, 0) + GetWan() : plainAmount.ToString();
                        if (plainIsPositive != true)
                            str_value = "-" + str_value;
                        return str_value;
                    }
                    break;
                case FieldValueFormat.QFWDAY://单位为个
                    double days = field_value.ValueAsDouble();
                    // Day counts are rounded to whole numbers, and a NaN count shows "--".
                    if (!double.IsNaN(days))
                        return days.ToString("F0");
                    return EMPTY_SLASH;
                case FieldValueFormat.QFWRiseUpLimit:
                    // The text helper is picked by FieldID. Any other field keeps the default
                    // "--".
                    if (id.FieldID == QuoteFields.RiseLimitState.FieldID)
                    {
                        str_value = RiseUpLimitStateText(field_value);
                    }
                    else if (id.FieldID == QuoteFields.RiseLimitType.FieldID)
                    {
                        str_value = RiseUpLimitTypeText(field_value);
                    }
                    return str_value;
                case FieldValueFormat.HH_MM:
                    DateTime dt;
                    // Parses the value as a date and time and prints it as yyyyMMdd. Text that
                    // does not parse shows "--".
                    if (DateTime.TryParse(field_value.ValueAsString(),out dt))
                    {
                        return dt.ToString("yyyyMMdd");
                    }
                    return EMPTY_SLASH;
            }
            return str_value;
        }
        /// <summary>
        /// Maps the limit-up board type codes 30, 20 and 10 to their names. Any other value is
        /// returned as-is if it is a non-empty string, and otherwise shows "--".
        /// </summary>
        private static string RiseUpLimitTypeText(object field_value)
        {
            var type = field_value.ValueAsInt64();
            if (type == 30)
            {
                return "一字板";
            }
            else if (type == 20)
            {
                return "T字板";
            }
            else if (type == 10)
            {
                return "换手板";
            }
            else
            {
                string str = field_value as string;
                if (str == null || string.IsNullOrEmpty(str)) return EMPTY_SLASH;
                return str;
            }
        }
        /// <summary>
        /// Reads a packed limit-up streak. Bits 16 to 23 hold highDays and bits 0 to 7 hold times.
        /// Equal counts give "首板" for 1 or "N连板", so (3&lt;&lt;16)|3 gives "3连板", while
        /// (2&lt;&lt;16)|5 gives "5天2板". A zero value falls back to the value's own string, or to
        /// "--".
        /// </summary>
        public static string RiseUpLimitStateText(object field_value)
        {
            var value = field_value.ValueAsInt64();
            if (value == 0)
            {
                string str = field_value as string;
                if (str == null || string.IsNullOrEmpty(str)) return EMPTY_SLASH;
                return str;
            }
            var highDays = (value >> 16) & 0xFF;
            var times = (value >> 0) & 0xFF;
            if (highDays == times)
            {
                if (highDays == 1)
                {
                    return "首板";
                }
                else
                {
                    return string.Format("{0}连板", times);
                }
            }
            else
            {
                return string.Format("{0}天{1}板", times, highDays);
            }
        }

        /// <summary>
        /// Picks the reference price that replaces a missing latest price. Markets that compute the
        /// rise from settlement, and option markets, try pre_settlement first. If that pick is
        /// judged bad, a prev_close that is not bad is used. Otherwise the result stays null.
        /// </summary>
        private static object GetPreCloseFieldValue(Weldalio.Core.Security security, IReadOnlyDictionary<Weldalio.Core.Field, object> fields_data)
        {
            object pre_cloase = null;
            if (security.Market.IsCalRisePercentByPreSettle() || security.Market.IsOption())
            {
                if (fields_data.TryGetValue(QuoteFields.pre_settlement, out var pre_settlement))
                {
                    pre_cloase = pre_settlement;
                }
            }
            if (pre_cloase.IsBad())
            {
                if (fields_data.TryGetValue(QuoteFields.prev_close, out var pre_cloase1) && !pre_cloase1.IsBad())
                {
                    pre_cloase = pre_cloase1;
                }
            }
            return pre_cloase;
        }
        /// <summary>
        /// True when value lies strictly between -10^-digits and 10^-digits. With digits 3 the
        /// bound is 0.001, so 0.0009 counts as zero and 0.001 does not.
        /// </summary>
        public static bool DirtyIsZero(double value, int digits)
        {
            double tiny_value = 1 / Math.Pow(10, digits);

            return value < tiny_value && value > -1 * tiny_value;
        }
        /// <summary>
        /// Rescales amounts held in larger units, in place through ref. The WAN format wins over
        /// any field check, so 1.5 becomes 150,000,000. Fields without a rule keep their value.
        /// </summary>
        private static void IsNeedDataFormat(Weldalio.Core.Field id, FieldValueFormat cellFormat, ref double value)
        {
            if (cellFormat == FieldValueFormat.WAN || id.Equals(QuoteFields.GM))
            {
                value = value * 100000000;
            }
            else if (cellFormat == FieldValueFormat.QFWXSG || id.Equals(QuoteFields.SYGM) || id.Equals(QuoteFields.ZQYE))
            {
                value = value * 10000;
            }
        }

        #region TW
        /// <summary>
        /// Traditional characters are used only for zh_tw; every other language gets the simplified
        /// suffix.
        /// </summary>
        public static string GetWan()
        {
            if (Languages.CurrentLanguageID == "zh_tw")
                return wan_tw;
            else
                return wan_cn;//默认为简体cn
        }
        public static string GetYi()
        {
            if (Languages.CurrentLanguageID == "zh_tw")
                return yi_tw;
            return yi_cn;//默认为简体cn
        }
        #endregion

        /// <summary>
        /// Returns brush keys for a cell's background. The default is a one-item list holding
        /// Transparent. A RISE_UP_LIMIT column whose value is the text "limitup" gets F1 and Red4
        /// instead.
        /// </summary>
        public static List<string> IsChangeBackGroud(Weldalio.Core.Security security, Weldalio.Core.Field id, IDictionary<Weldalio.Core.Field, object> fields_data, FieldValueColor cell_color)
        {
            // 先判断是否要改色，决定返回默认透明色还是有色背景
            List<string> brushKeys = new List<string> { BrushKeys.Transparent };
            // A field that is not in the row, or whose value is bad or empty, keeps the
            // transparent default.
            if (!fields_data.TryGetValue(id, out var field_value))
                return brushKeys;
            if (field_value.IsBad() || field_value.ValueAsString() == EMPTY_SLASH || field_value.ValueAsString() == "")
                return brushKeys;
            if (cell_color == FieldValueColor.RISE_UP_LIMIT && field_value.ValueAsString().Equals("limitup"))
            {
                brushKeys.Clear();
                brushKeys.Add(BrushKeys.F1);
                brushKeys.Add(BrushKeys.Red4);
            }
            return brushKeys;
        }

        /// <summary>
        /// Looks the field up in the row and formats it with the row passed along, so that formats
        /// which read other fields work. A missing key or a DBNull value shows "--".
        /// </summary>
        public static string Convert(Weldalio.Core.Security security, Weldalio.Core.Field id, IReadOnlyDictionary<Weldalio.Core.Field, object> fields_data, FieldValueFormat cell_format = FieldValueFormat.text)
        {
            string str_value = EMPTY_SLASH;

            if (fields_data.TryGetValue(id, out object field_value) && field_value != System.DBNull.Value)
            {
                return Convert(security, id, field_value, cell_format, fields_data);
            }
            else
            {
                return str_value;
            }
        }

        /// <summary>
        /// Turns a value into display text, with code maps for New Third Board, Beijing and USTD
        /// securities. Whatever the branch produces passes through the current-language table
        /// before it is returned.
        /// </summary>
        public static string GetText(Weldalio.Core.Security security, Weldalio.Core.Field id, object field_value)
        {
            string str = field_value.ValueAsString();
            string result = EMPTY_SLASH;
            if ((security.Market.IsOneOfNewThreeOrBeiJing() || security.Market.IsOneOf(Markets.USTD)))
            {
                if (id.Equals(QuoteFields.ZQJB))
                {
                    result = NewThreeBoardHelper.GetZQJBText(security, str, result);
                }
                else if (id.Equals(QuoteFields.stop_brand))
                {
                    // The trading-mode flag maps by letter. A letter that is not listed keeps the
                    // "--" default.
                    if (str == "T")
                        result = "协议交易";
                    else if (str == "M")
                        result = "做市交易";
                    else if (str == "B")
                        result = "集合及连续竞价交易";
                    else if (str == "C")
                        result = "集合竞价交易";
                    else if (str == "P")
                        result = "发行方式";
                    else if (str == "O")
                        result = "其他";
                }
                else if (id.Equals(QuoteFields.HBZL))
                {
                    // Only the currency codes "00" and "02" have names. Other codes show "--".
                    if (str == "00")
                        result = "人民币";
                    if (str == "02")
                        result = "美元";
                }
                else if (id.Equals(QuoteFields.HYZL))
                {
                    List<Block> beiJiaBlocks = null;
                    if (SecurityToBlock.instance.IsBeiJingA(security))
                    {
                        //北交所A股的板块不能仅写死北证100-只需要写死北交所A股那个板块即可
                        beiJiaBlocks = InitTransXml.GetBlockAreaByBlockId(57336);
                    }
                    else
                    {
                        beiJiaBlocks = InitTransXml.GetBlockAreaByBlockId(56012); //北交所板块
                    }
                    // The industry name is that of the first block that both the reference area
                    // and this security's own blocks contain, in the reference list's order. If
                    // they share none, the text is "--".
                    List<Block> haveBlocks = InitTransXml.GetAllBlockBySecurityCode(security);
                    List<Block> idList = beiJiaBlocks.Intersect(haveBlocks).ToList();
                    if (idList.Count > 0)
                    {
                        result = InitTransXml.GetBlockNameByBlockId(idList.First());
                    }
                }
                else
                {
                    result = str;
                }
            }
            else
            {
                // Outside these markets the trading-mode flag always shows "--", and other fields
                // show their raw text.
                if (id.Equals(QuoteFields.stop_brand))
                    return EMPTY_SLASH;
                result = str;
            }

            result = Languages.GetCurrentLanguageText(result, false, false);

            return result;
        }

        /// <summary>
        /// 指数类型与停牌标志组合显示样式
        /// </summary>
        /// <param name="security"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetZRZTText(Weldalio.Core.Security security, Dictionary<Field, object> data)
        {
            string zrztvalue = "";
            // Both TPBZ and ZRZT must be in the row, and the security must be a New Third Board or
            // Beijing one. Otherwise the result is an empty string.
            if (data.ContainsKey(QuoteFields.TPBZ) && data.ContainsKey(QuoteFields.ZRZT) &&
                security.Market.IsOneOfNewThreeOrBeiJing())
            {
                // Values are found by scanning the entries with Key.Equals.
                var tpbz = data.FirstOrDefault(it => it.Key.Equals(QuoteFields.TPBZ)).Value.ValueAsString();
                var zrzt = data.FirstOrDefault(it => it.Key.Equals(QuoteFields.ZRZT)).Value.ValueAsString();
                if (zrzt == "N" && tpbz == "F")
                {
                    //正常交易
                    zrztvalue = "正常交易";
                }
                else if (zrzt == "N" && tpbz == "T")
                {
                    //停牌无申报
                    zrztvalue = "停牌无申报";
                }
                else if (zrzt == "N" && tpbz == "H")
                {
                    zrztvalue = "停牌有申报"; 
                }
                else if (zrzt == "Y" && tpbz == "F")
                {
                    //首日挂牌，正常交易
                    zrztvalue = "首日挂牌，正常交易";
                }
                else if (zrzt == "Y" && tpbz == "T")
                {
                    //首日挂牌，停牌无申报
                    zrztvalue = "首日挂牌，停牌无申报";
                }
                else if (zrzt == "Y" && tpbz == "H")
                {
                    //首日挂牌，停牌有申报
                    zrztvalue = "首日挂牌，停牌有申报";
                }
                else if (zrzt == "D" && tpbz == "F")
                {
                    //新增股票挂牌交易，正常交易
                    zrztvalue = "新增股票挂牌交易，正常交易";
                }
                else if (zrzt == "D" && tpbz == "T")
                {
                    //新增股票挂牌交易，停牌无申报
                    zrztvalue = "新增股票挂牌交易，停牌无申报";
                }
                else if (zrzt == "D" && tpbz == "H")
                {
                    //新增股票挂牌交易，停牌有申报
                    zrztvalue = "新增股票挂牌交易，停牌有申报";
                }
                else if (zrzt == "I" && tpbz == "F")
                {
                    //询价，正常交易
                    zrztvalue = "询价，正常交易";
                }
                else if (zrzt == "I" && tpbz == "T")
                {
                    //询价，停牌无申报
                    zrztvalue = "询价，停牌无申报";
                }
                else if (zrzt == "I" && tpbz == "H")
                {
                    //询价，停牌有申报
                    zrztvalue = "询价，停牌有申报";
                }
                else if (zrzt == "F" && tpbz == "F")
                {
                    //申购，正常交易
                    zrztvalue = "申购，正常交易";
                }
                else if (zrzt == "F" && tpbz == "T")
                {
                    //申购，停牌无申报
                    zrztvalue = "申购，停牌无申报";
                }
                else if (zrzt == "F" && tpbz == "H")
                {
                    //申购，停牌有申报
                    zrztvalue = "申购，停牌有申报";
                }

            }

            return zrztvalue;
        }



        /// <summary>
        /// A column definition's format (<see cref="IDDtos.Format"/>, the table's enum) as the format of the
        /// same name here; a name that this enum lacks formats as text.
        /// </summary>
        public static FieldValueFormat ToSdkFormat(Weldalio.Table.BaseModel.FieldValueFormat format)
        {
            // Relies on both enums sharing member names: the table value's first declared name is
            // parsed as this enum. A name that fails to parse gives FieldValueFormat.text.
            return Enum.TryParse(format.FirstDeclaredName(), out FieldValueFormat sdk) ? sdk : FieldValueFormat.text;
        }

        public static List<string> IsChangeBackGroud(Weldalio.Core.Security security, Weldalio.Core.Field id, IDictionary<Weldalio.Core.Field, object> fields_data, Weldalio.Table.BaseModel.FieldValueColor cell_color)
        {
            // Converts the table's colour enum with FieldColorKeyCoverter, then applies the same
            // brush rule.
            return IsChangeBackGroud(security, id, fields_data, FieldColorKeyCoverter.ToSdkColor(cell_color));
        }

        public static string Convert(Weldalio.Core.Security security, Weldalio.Core.Field id, IReadOnlyDictionary<Weldalio.Core.Field, object> fields_data, Weldalio.Table.BaseModel.FieldValueFormat cell_format)
        {
            // Maps the table's format by name with ToSdkFormat, then looks the field up in the row
            // as the row-based overload does.
            return Convert(security, id, fields_data, ToSdkFormat(cell_format));
        }
    }
    #endregion
}
