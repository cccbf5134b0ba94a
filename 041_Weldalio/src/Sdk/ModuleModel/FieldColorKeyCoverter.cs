/*
 * Picks the brush key that colours a quote field's value in a list or table cell. The main
 * `Convert` works in a fixed order. It first applies a user list-setting override, when the status
 * is `Normal` and the field is on the white list. Next it handles cell colours that need no data.
 * Then it checks that the field's value is present and usable. Last, it applies the rule chosen by
 * the cell colour. Depending on the rule, the value is compared with the previous close or
 * settlement, with zero, or with a companion field such as `ZGZF` or `volclass`. All members are
 * static and keep no state of their own; they read the list-setting config, `DataPool` and the
 * security's market. The overload taking the table's colour enum translates it with `ToSdkColor`
 * and then runs the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using Weldalio.Core.Extension;
using Weldalio.Sdk.Config;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Stateless static helpers; every method returns a brush key string, or an empty string from
    /// `GetListSettingColors`, and callers look up the actual brush by that key.
    /// </summary>
    public class FieldColorKeyCoverter
    {
        /// <summary>
        /// 根据用户设定改变字体颜色
        /// </summary>
        /// <param name="id"></param>
        /// <param name="fields_data"></param>
        /// <returns></returns>
        public static string GetListSettingColors(Field id, IReadOnlyDictionary<Field, object> fields_data)
        {
            // An empty string means "no override", which `Convert` tests with `IsNullOrEmpty`
            // before falling back to the cell colour rule.
            string brushKey = "";
            object lastPrice;
            if (!fields_data.TryGetValue(id, out lastPrice))
            {
                return brushKey;
            }
            // Bad values, "--" and empty text give no override, so placeholder cells keep their
            // normal colouring.
            if (lastPrice.IsBad() || lastPrice.ValueAsString() == "--" || lastPrice.ValueAsString() == "")
            {
                return brushKey;
            }
            var listSettingModel = ListSettingControl.GetListSettingConfig(id);
            // The test is strictly greater: with `CompareValue` 5, a value of 7 gets the
            // configured key, while 5 or 4 gets "". A null config or a disabled setting also gives
            // "".
            if (listSettingModel != null && listSettingModel.IsEnabled && lastPrice.ValueAsDouble() > listSettingModel.CompareValue)
            {
                brushKey = listSettingModel.BrushKey;
            }
            return brushKey;
        }

        public static bool is_single_color(FieldValueColor cell_color)
        {
            // These seven colours are fixed; `Convert` returns their key before looking up the
            // field's value, so they colour even a missing or bad value.
            if (cell_color == FieldValueColor.C2 || cell_color == FieldValueColor.None ||
                cell_color == FieldValueColor.L2 || cell_color == FieldValueColor.EmptyColor ||
                cell_color == FieldValueColor.RISE || cell_color == FieldValueColor.DECREASE ||
                cell_color == FieldValueColor.C1)
            {
                return true;
            }

            return false;
        }

        public static string get_compare_base_brush(double value, double base_value)
        {
            // A NaN value counts as equal and gives `C2`. A NaN `base_value` with a real value
            // makes `>` false, so the result is `DataFall`.
            if (value.Equals(base_value) || double.IsNaN(value))
                return BrushKeys.C2;
            else if (value > base_value)
                return BrushKeys.DataRise;
            else
                return BrushKeys.DataFall;
        }

        public static string get_single_brush(FieldValueColor cell_color)
        {
            // `EmptyColor` maps to `DataUnchanged` rather than to `C2`. Any colour not listed here
            // falls to `DataFieldValue`.
            if (cell_color == FieldValueColor.EmptyColor)
        return BrushKeys.DataUnchanged;
    else if (cell_color == FieldValueColor.C2)
        return BrushKeys.C2;
    else if (cell_color == FieldValueColor.L2)
        return BrushKeys.L2;
    else if (cell_color == FieldValueColor.C3)
        return BrushKeys.DataFieldValue;
    else if (cell_color == FieldValueColor.RISE)
        return BrushKeys.DataRise;
    else if (cell_color == FieldValueColor.DECREASE)
        return BrushKeys.DataFall;
    else if (cell_color == FieldValueColor.C1)
        return BrushKeys.C1;
    else
        return BrushKeys.DataFieldValue;

    }

        public static string ConvertWhenByZero(double nowprice)
        {
            // Only the sign of the value matters: 0 gives `DataUnchanged`, 2.5 gives `DataRise`
            // and -1 gives `DataFall`. NaN fails both tests and therefore also gives `DataFall`.
            if (nowprice == 0)
            {
                return BrushKeys.DataUnchanged;
            }
            else if (nowprice > 0)
            {
                return BrushKeys.DataRise;
            }
            else
            {
                return BrushKeys.DataFall;
            }
        }

        /// <summary>
        /// 比较字段值的情况
        /// </summary>
        /// <param name="security"></param>
        /// <param name="id"></param>
        /// <param name="fields_data"></param>
        /// <param name="cell_color"></param>
        /// <returns></returns>
        public static string Convert(Security security, Field id, IReadOnlyDictionary<Field, object> fields_data, FieldValueColor cell_color,ConvertStatus convertStatus = ConvertStatus.Normal)
        {
            // Only `Normal` reaches the list-setting check, along with `Data` and `Font`, which
            // share its value 1. A non-empty list-setting key wins over every cell colour rule
            // below.
            if (convertStatus == ConvertStatus.Normal && ListSettingControl.IsListSettingFieldWhiteList(id))
            {
                string listSettingColor = GetListSettingColors(id, fields_data);
                if (!string.IsNullOrEmpty(listSettingColor))
                {
                    return listSettingColor;
                }
            }


            // `C2` is the fallback for a missing or unusable value, for failed lookups in the
            // rules below, and for colours without a case.
            string brushkey = BrushKeys.C2;
            if (is_single_color(cell_color))
            {
                return get_single_brush(cell_color);
            }

            object object_value;
            // A field absent from `fields_data` keeps `C2`; this matters for every rule in the
            // switch, since each of them reads `object_value` or needs it to be valid.
            if (!fields_data.TryGetValue(id, out object_value))
            {
                return brushkey;
            }

            if ( object_value.IsBad() || object_value.ValueAsString() == "--" || object_value.ValueAsString() == "")
            {
                return brushkey;
            }

            switch (cell_color)
            {
                case FieldValueColor.Default:
                    {
                        object pre;
                        // Markets that compute the rise from the settlement price, and option
                        // markets, compare against `pre_settlement`; all others compare against
                        // `prev_close`.
                        if (!fields_data.TryGetValue(security.Market.IsCalRisePercentByPreSettle() || security.Market.IsOption() ? QuoteFields.pre_settlement : QuoteFields.prev_close, out pre))
                        {
                            // For a settlement-based market whose settlement is missing,
                            // `prev_close` is tried next, and `C2` is returned if that is missing
                            // as well.
                            if (security.Market.IsCalRisePercentByPreSettle() && !fields_data.TryGetValue(QuoteFields.prev_close, out pre))
                            {
                                return brushkey;
                            }
                        }

                        if (security.Market.IsCalRisePercentByPreSettle() || security.Market.IsOption())
                        {
                            // A settlement that is present but NaN is replaced by `prev_close` in
                            // the same way. If `prev_close` is absent, the result is `C2`.
                            if (double.IsNaN(pre.ValueAsDouble()) && !fields_data.TryGetValue(QuoteFields.prev_close, out pre))
                            {
                                return brushkey;
                            }
                        }

                        if (pre.IsBad() || pre.ValueAsString() == "--")
                        {
                            // As a last resort the previous close is read from `DataPool`; a null
                            // result keeps the old `pre`, which then fails the check again and
                            // returns `C2`.
                            object tmp = DataPool.GetValue(security, QuoteFields.prev_close);
                            if (tmp != null)
                                pre = tmp;
                            if (pre.IsBad() || pre.ValueAsString() == "--")
                            {
                                return brushkey;
                            }
                        }

                        // Ids that are not a `QuoteField` become `QuoteFields.zero`, so they never
                        // match the two fields below.
                        QuoteField fieldIdConvert = id is QuoteField ?  id as QuoteField : QuoteFields.zero;
                        if (fieldIdConvert == QuoteFields.YJLX || fieldIdConvert == QuoteFields.HQSYL2) //如果拿到预警信息时，为0则着色使用灰色
                        {
                            //基金暂时订阅了盘前数据，这里需要判断为0，返回灰色
                            if (security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund))
                            {
                                if (object_value.ValueAsDouble() == 0d)
                                {
                                    return brushkey;
                                }
                            }

                        }

                        var ppre = pre.ValueAsDouble();
                        var pnowprice = object_value.ValueAsDouble();
                        // Example: a previous value of 10.0 and a current value of 10.0 give
                        // `DataUnchanged`; 10.5 gives `DataRise` and 9.8 gives `DataFall`.
                        if (pnowprice == ppre)
                        {
                            brushkey = BrushKeys.DataUnchanged;
                        }
                        else
                        {
                            var substractValue = object_value.ValueAsDouble();
                            // For a field in `PriceFileds`, a current value of 0 (for example with
                            // a previous value of 10) keeps `C2` instead of showing a fall.
                            // `substractValue` is the same number as `pnowprice`.
                            if (!FieldTextConverter.PriceFileds.Contains(id) || substractValue != 0)
                                brushkey = (pnowprice > ppre ? BrushKeys.DataRise : BrushKeys.DataFall);
                        }
                    }
                    break;
                /**根据基准值显示颜色用红色和绿色表示大小,但是值为0时特殊处理显示黑色,当前取决于非选择国债指数时会投入的值为0的情况**/
                case FieldValueColor.CompareBaseValue:
                        // The value is compared with zero, not with another field: positive rises,
                        // negative falls.
                        brushkey = ConvertWhenByZero(object_value.ValueAsDouble());
                        break;
                case FieldValueColor.DCompareBaseValue:
                        // The sign is inverted before comparing, so a value of 3 gives `DataFall`
                        // and -3 gives `DataRise`; 0 stays `DataUnchanged`.
                        brushkey = ConvertWhenByZero(0 - object_value.ValueAsDouble());
                        break;
                case FieldValueColor.ContractPriceChangeType:
                    {
                        // This exact string is matched case-sensitively and gets `DataUnchanged`;
                        // any other text goes through `ValueAsDouble`, and a NaN result also
                        // counts as unchanged.
                        if (object_value.ValueAsString().Equals("limitup"))
                    {
                        brushkey = BrushKeys.DataUnchanged;
                    }
                    else
                    {
                        var nowprice = object_value.ValueAsDouble();
                        if (nowprice == 0 || double.IsNaN(nowprice))
                        {
                            brushkey = BrushKeys.DataUnchanged;
                        }
                        else
                        {
                            brushkey = ((nowprice > 0) ? BrushKeys.DataRise : BrushKeys.DataFall);
                        }
                    }
                    }
                  break;
                case FieldValueColor.HKContractPriceChangeType:
                    {
                        // Unlike the rule above, this literal string colours as a rise; numeric
                        // values follow the same zero and NaN handling.
                        if (object_value.ValueAsString().Equals("涨停板"))
                        {
                            brushkey = BrushKeys.DataRise;
                        }
                        else
                        {
                            var nowprice = object_value.ValueAsDouble();
                            if (nowprice == 0 || double.IsNaN(nowprice))
                            {
                                brushkey = BrushKeys.DataUnchanged;
                            }
                            else
                            {
                                brushkey =  nowprice > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
                            }
                        }
                    }
                    break;
                case FieldValueColor.GearingRatioChange:
                    {
                    object zgzf;
                        // The colour comes from the companion `ZGZF` field, not from the cell's
                        // own value; the cell's value still has to pass the earlier checks. If
                        // `ZGZF` is absent, the result is `C2`.
                        if (!fields_data.TryGetValue(QuoteFields.ZGZF, out zgzf))
                        {
                            return brushkey;
                        }
                        var changeValue = zgzf.ValueAsDouble();
                        if (changeValue == 0 || double.IsNaN(changeValue))
                        {
                            brushkey = BrushKeys.DataUnchanged;
                        }
                        else
                        {
                            brushkey = (changeValue > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
                        }
                    }

                    break;
                case FieldValueColor.SelfStock:

          
                        object object_rise_percentage;
                        // The sign of `rise_percentage` decides the colour through
                        // `ConvertWhenByZero`, so NaN shows `DataFall`. When the field is absent,
                        // execution breaks out with `C2`.
                        if (fields_data.TryGetValue(QuoteFields.rise_percentage, out object_rise_percentage))
                        {
                            brushkey = ConvertWhenByZero(object_rise_percentage.ValueAsDouble());
                            return brushkey;
                        }

                    break;

                case FieldValueColor.ChangeState:
                    // For `ZGJC` the key is computed from the security that `BondsQuery` returns
                    // for this security; every other field uses the security itself. The cell's
                    // value only has to pass the earlier checks.
                    if (id.Equals(QuoteFields.ZGJC))
                    {
                        brushkey = Helpers.GetSelfStockBrushColorKey(NewUndirectedGraph.Instance.BondsQuery(security));
                    }
                    else
                    {
                        brushkey = Helpers.GetSelfStockBrushColorKey(security);
                    }
                    
                    break;
                case FieldValueColor.RiseFall:
                    {
                        object pre;
                        // Unlike `Default`, this rule always uses `pre_settlement`, with no
                        // `prev_close` or `DataPool` fallback; it also does not reject "--".
                        if (!fields_data.TryGetValue(QuoteFields.pre_settlement, out pre))
                        {
                            return brushkey;
                        }
                        if (pre.IsBad())
                        {
                           
                            return brushkey;
                        }
                        var ppre = pre.ValueAsDouble();
                        var pnowprice = object_value.ValueAsDouble();
                        if (pnowprice == ppre)
                        {
                            brushkey = BrushKeys.DataUnchanged;
                        }
                        else
                        {
                            brushkey = (pnowprice > ppre ? BrushKeys.DataRise : BrushKeys.DataFall);
                        }
                    }
                    break;

                case FieldValueColor.OpenCloseFlag:
                    // Only these two fields read `volclass`; for any other field this rule leaves
                    // `C2`.
                    if (id.Equals(QuoteFields.open_close_position) || id.Equals(QuoteFields.latest_transaction_volume))
                    {
                        try
                        {
                            
                            // The indexer throws when `volclass` is absent, and the catch below
                            // turns that into `C2`. A failed conversion in `ValueAsInt32` would be
                            // caught the same way.
                            int direction = fields_data[QuoteFields.volclass].ValueAsInt32();

                            string temp = null;

                            switch (direction)
                            {
                                // Class 1 gives `DataFall`, class 5 gives `DataRise`, and any
                                // other number gives `DataUnchanged`.
                                case 1:
                                    temp = BrushKeys.DataFall;
                                    break;
                                case 5:
                                    temp = BrushKeys.DataRise;
                                    break;
                                default:
                                    temp = BrushKeys.DataUnchanged;
                                    break;
                            }

                            return temp;
                        }
                        catch (Exception)
                        {
                            return brushkey;
                        }
                    }

                    break;

                case FieldValueColor.PanelLHB:
                    string trend;
                    object_value.TryValueAsString(out trend);

                    // Text that matches neither substring, and empty text, shows as
                    // `DataUnchanged`; text containing both substrings takes the first branch.
                    brushkey = BrushKeys.DataUnchanged;

                    if (!string.IsNullOrEmpty(trend))
                    {
                        if (trend.Contains("买入"))
                        {
                            brushkey = BrushKeys.DataRise;
                        }
                        else if (trend.Contains("卖出"))
                        {
                            brushkey = BrushKeys.DataFall;                            
                        }
                    }

                    break;
                // `DataFieldValue`, and any colour without a case, returns the `C2` set above.
                case FieldValueColor.DataFieldValue:
                    break;
            }

            return brushkey;
        }

        public static string Convert(Field id, Dictionary<Field, object> fields_data)
        {
            string brushkey = BrushKeys.C2;
            // Only `FieldID` decides the key; the values in `fields_data` are not read. `open` and
            // `low` give `DataFall`, `close` and `high` give `DataRise`, and every other field
            // gives `DataUnchanged`, so the initial `C2` is never returned.
            if (id.FieldID == QuoteFields.open.FieldID)
            {
                brushkey = BrushKeys.DataFall;
            }
            else if (id.FieldID == QuoteFields.close.FieldID)
            {
                brushkey = BrushKeys.DataRise;
            }
            else if (id.FieldID == QuoteFields.high.FieldID)
            {
                brushkey = BrushKeys.DataRise;
            }
            else if (id.FieldID == QuoteFields.low.FieldID)
            {
                brushkey = BrushKeys.DataFall;
            }
            else
            {
                brushkey = BrushKeys.DataUnchanged;
            }

            return brushkey;
        }

        /// <summary>
        /// Only Normal consults the user's list colour settings.
        /// </summary>
        /// <summary>
        /// A column definition's colour rule (<see cref="IDDtos.Color"/>, the table's enum) as the rule of the
        /// same name here; a name that this enum lacks is the plain colour.
        /// </summary>
        public static FieldValueColor ToSdkColor(Weldalio.Table.BaseModel.FieldValueColor color)
        {
            // The colour is matched by its first declared name through `Enum.TryParse`, which is
            // case-sensitive by default; a name that fails to parse becomes `plain`, which has no
            // case in the switch and so colours as `C2`.
            return Enum.TryParse(color.FirstDeclaredName(), out FieldValueColor sdk) ? sdk : FieldValueColor.plain;
        }

        public static string Convert(Security security, Field id, IReadOnlyDictionary<Field, object> fields_data, Weldalio.Table.BaseModel.FieldValueColor cell_color, ConvertStatus convertStatus = ConvertStatus.Normal)
        {
            // After translation this behaves exactly like the main `Convert`, including the
            // list-setting check for `Normal`.
            return Convert(security, id, fields_data, ToSdkColor(cell_color), convertStatus);
        }

        /// <summary>
        /// Aliases share values: `BidAskBoard` is 7, and `Data` and `Font` are 1. `Data` and `Font`
        /// therefore take the list-setting path in `Convert`, while every value other than 1 skips
        /// it.
        /// </summary>
        public enum ConvertStatus
        {
            //正常的着色
            Normal = 1,
            //不是系统着色
            NotSystemSet = 2,
            //实时行情的着色（统计表的证券行），不读用户的列表着色
            RealTime = 3,
            //表格单元格的着色（证券表格的单元格，同正常着色）
            Format = 4,
            //Dark-theme colouring (the fund-info board); it does not read the user's list colours
            DarkMode = 5,
            //Foreground colouring of a title's labels (the level-2 big-trade title); as DarkMode
            Forgournd = 6,
            //The colouring of a panel's labels (the futures best bid/ask panel); as DarkMode
            UseParent = 7,
            //108's futures bid/ask board's labels: as the futures best bid/ask panel's
            BidAskBoard = UseParent,
            //108's new header tags' sector rise rate, recoloured when the list settings change: the normal colouring, which reads them
            Data = Normal,
            //The bottom index bar's rise-rate colour (108 NewQuoteBar), the bar's own key without the user's list colours
            ColorKey = 8,
            //108's quotation page's left list rows' colouring
            Answer = 9,
            //089's sector introduction's leading stocks' names: without the user's list colours
            Bare = 10,
            //108's limit-up ladder's name cells recoloured after a favourites change: the normal colouring
            Font = Normal
        }
    }
}
