/*
 * Works out combined quote values, codes and display names for option strategies built from
 * several legs. GetAdapteOperates matches each selected leg with a signed multiplier from the
 * operates list: positive for a buy and negative for a sell. CaculateListGroupSecurityData fills a
 * field dictionary one field at a time through CaculateGroupSecurityData, which gathers the legs'
 * values and passes them to GetGroupSecurityFieldValue. Price-like fields become weighted sums of
 * the legs. rise_amount and rise_percentage are built from values already written to the same
 * dictionary, so the order of the fields matters. GetOptionGroupSecurity encodes the legs as
 * "market:code:signedCount" entries joined by commas, and GetOptionStrategySecurities splits such
 * a code back into its legs.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel.Enum;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;

namespace Weldalio.Sdk.OptionStrategy
{
    /// <summary>
    /// 期权策略工具类
    /// </summary>
    public static class OptionStrategySecurityHelper
    {
        /// <summary>
        /// Only rearranges when there are fewer legs than operates. For each leg it takes the first
        /// entry with the sign that leg needs and removes it from the caller's list. For example,
        /// legs [buy, sell] with ["1","-1","2"] give ["1","-1"] and leave ["2"] in operates.
        /// Otherwise the same operates list is returned unchanged. First throws when no entry of
        /// the needed sign remains.
        /// </summary>
        public static List<string > GetAdapteOperates(List<OptionStrategySelectModel> list, List<string> operates)
        {
            List<string> result = new List<string>();
            if (list.Count < operates.Count)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsBuy)
                    {
                        result.Add(operates.First(o => int.Parse(o) > 0));
                    }
                    else
                    {
                        result.Add(operates.First(o => int.Parse(o) < 0));
                    }
                    // Exactly one entry is added on each pass, so result[i] is this leg's pick.
                    // Remove takes out only the first equal string, so duplicate multipliers are
                    // used up one at a time.
                    operates.Remove(result[i]);
                }
            }
            if (result.Count > 0)
            {
                return result;
            }
            else
            {
                return operates;
            }
        }
        /// <summary>
        /// 计算期权组合指标数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="operates"></param>
        /// <param name="fields"></param>
        /// <param name="data"></param>
        /// <param name="fieldDic">各个字段值</param>
        public static void CaculateListGroupSecurityData(List<Security> list, List<string> operates, List<QuoteField> fields, Dictionary<Security, Dictionary<Field, object>> data, ref Dictionary<Field, object>? fieldDic)
        {
            // With a single leg that has data, fieldDic is replaced by that leg's own dictionary
            // object. Later writes through fieldDic then go into the per-leg data.
            fieldDic ??= new Dictionary<Field, object>();
            if (list.Count == 1 && data.TryGetValue(list[0], out Dictionary<Field, object>? dataDic))
            {
                fieldDic = dataDic;
                return;
            }
            // fieldDic is also passed in as the relay dictionary, so the rise fields read values
            // written earlier in this loop. For example, rise_amount needs latest and prev_close
            // to come before it in fields.
            foreach (QuoteField field in fields)
            {
                if (field.FieldID != QuoteFields.security_name.FieldID)
                {
                    object fieldValue = CaculateGroupSecurityData(list, operates, field, data, fieldDic);
                    fieldDic[field] = fieldValue;
                }
            }
        }

        /// <summary>
        /// Same flow as the Security overload, except the multipliers are first matched to each
        /// leg's buy or sell side through GetAdapteOperates.
        /// </summary>
        public static void CaculateListGroupSecurityData(List<OptionStrategySelectModel> list, List<string> operates, List<QuoteField> fields, Dictionary<Security, Dictionary<Field, object>> data, ref Dictionary<Field, object>? fieldDic)
        {
            fieldDic ??= new Dictionary<Field, object>();
            if (list.Count == 1 && data.TryGetValue(list[0].OptionSecurity, out Dictionary<Field, object>? dataDic))
            {
                fieldDic = dataDic;
                return;
            }
            List<string> adapteOperates = GetAdapteOperates(list, operates);
            foreach (QuoteField field in fields)
            {
                if (field.FieldID != QuoteFields.security_name.FieldID)
                {
                    object fieldValue = CaculateGroupSecurityData(list.GetSecurities(), adapteOperates, field, data, fieldDic);
                    fieldDic[field] = fieldValue;
                }
            }
        }

        /// <summary>
        /// Together with the fields below, these are combined as a weighted sum across the legs.
        /// </summary>
        public static List<QuoteField> OptionExtDataTypeFields { get; } = new List<QuoteField>()
        {
            QuoteFields.implied_volatility,
            QuoteFields.history_volatility,
            QuoteFields.real_lever_ratio,
            QuoteFields.theory_price,
            QuoteFields.delta,
            QuoteFields.gamma,
            QuoteFields.rho,
            QuoteFields.theta,
            QuoteFields.vega
        };

        /// <summary>
        /// Also combined as a weighted sum across the legs.
        /// </summary>
        public static List<QuoteField> OptionRealV2Fields { get; } = new List<QuoteField>()
        {
            QuoteFields.lever_ratio,
            QuoteFields.maturity_premia,
            QuoteFields.inner_value,
            QuoteFields.time_value
        };

        public static List<Field> NotSupportFields { get;} = new List<Field>()
        {
            QuoteFields.futures_rise_one_minutes,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.position,
            QuoteFields.position_increase_daily,
            QuoteFields.implied_volatility,
            QuoteFields.history_volatility,
            QuoteFields.lever_ratio,
            QuoteFields.maturity_premia,
            QuoteFields.inner_value,
            QuoteFields.time_value,
            QuoteFields.real_lever_ratio
        };

        /// <summary>
        /// Values are collected in leg order, and legs without data or without this field are
        /// skipped. A skip makes values shorter than operates, which the count check in
        /// GetGroupSecurityFieldValue turns into NaN.
        /// </summary>
        public static object CaculateGroupSecurityData(List<Security> list, List<string> operates, QuoteField field, Dictionary<Security, Dictionary<Field, object>> data, Dictionary<Field, object>? relayFieldDic)
        {
            if (field.FieldID == QuoteFields.security_name.FieldID)
            {
                return double.NaN;
            }
            List<object> values = new List<object>();
            foreach (Security security in list)
            {
                if (data.TryGetValue(security, out Dictionary<Field, object>? dataDic) && dataDic.TryGetValue(field, out object value))
                {
                    values.Add(value);
                }
            }
            return GetGroupSecurityFieldValue(field, values, operates, relayFieldDic);
        }

        public static object GetGroupSecurityFieldValue(Field field, List<object> values, List<string> operates, Dictionary<Field, object>? relayFieldDic)
        {
            // Weighted sum of value times multiplier. For example, latest 0.52 bought with "1" and
            // 0.31 sold with "-1" gives 0.21. Any null, unparsable or NaN input gives NaN.
            if (field.FieldID == QuoteFields.latest.FieldID || field.FieldID == QuoteFields.ask_price_1.FieldID || field.FieldID == QuoteFields.bid_price_1.FieldID || field.FieldID == QuoteFields.prev_close.FieldID || field.FieldID == QuoteFields.pre_settlement.FieldID || field.FieldID == QuoteFields.open.FieldID || OptionRealV2Fields.Contains(field) || OptionExtDataTypeFields.Contains(field))
            {
                double fieldValue = 0;
                bool success = true;
                for (int i = 0; i < values.Count && i < operates.Count; i++)
                {
                    object value = values[i];
                    string operate = operates[i];
                    if (value == null || operate == null)
                    {
                        success = false;
                        break;
                    }
                    if (!double.TryParse(value.ToString(), out double valueD) || !double.TryParse(operate.ToString(), out double operateD))
                    {
                        success = false;
                        break;
                    }
                    if (double.IsNaN(valueD) || double.IsNaN(operateD))
                    {
                        success = false;
                        break;
                    }
                    fieldValue += valueD * operateD;
                }
                // Lengths are compared after the loop, because the loop stops at the shorter list.
                if (!success || values.Count != operates.Count)
                {
                    return double.NaN;
                }
                return fieldValue;
            }

            // Uses rise_amount / |prev_close| * 100 from the relay dictionary. For example, a rise
            // of 0.05 on a prev_close of -0.25 gives 20, because the absolute value keeps the sign
            // of the rise for a net-credit combination. A prev_close of 0, or values that are
            // missing or not double, give NaN.
            if (field.FieldID == QuoteFields.rise_percentage.FieldID)
            {
                if (relayFieldDic != null && relayFieldDic.TryGetValue(QuoteFields.prev_close, out object prevCloseValue)
                    && relayFieldDic.TryGetValue(QuoteFields.rise_amount, out object riseAmountValue) && prevCloseValue is double prevClose
                    && !double.IsNaN(prevClose) && prevClose != 0 && riseAmountValue is double riseAmount && !double.IsNaN(riseAmount))
                {
                    return riseAmount / Math.Abs(prevClose) * 100;
                }
                return double.NaN;
            }

            // Uses latest minus prev_close, both from the relay dictionary; if either is missing
            // or NaN the result is NaN.
            if (field.FieldID == QuoteFields.rise_amount.FieldID)
            {
                if (relayFieldDic != null && relayFieldDic.TryGetValue(QuoteFields.prev_close, out object prevCloseValue)
                    && relayFieldDic.TryGetValue(QuoteFields.latest, out object latestValue) && prevCloseValue is double prevClose
                    && !double.IsNaN(prevClose) && latestValue is double latest && !double.IsNaN(latest))
                {
                    return latest - (prevClose);
                }
                return double.NaN;
            }

            // Returns the exercise day only if every leg that reported one agrees. Differing days,
            // or no values at all (distinct count 0), give NaN.
            if (field.FieldID == QuoteFields.option_exercise_day.FieldID)
            {
                if (values.Distinct().Count() == 1)
                {
                    return values.FirstOrDefault();
                }
                else
                {
                    return double.NaN;
                }
            }

            // Any field not handled above has no combined value.
            return double.NaN;
        }

        /// <summary>
        /// 获取期权策略的构造组合交易的组合代码
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="optionStrategy"></param>
        /// <returns></returns>
        public static Security GetOptionGroupSecurity(List<Security> securities, Weldalio.Interface.OptionStrategy optionStrategy)
        {
            // The number of securities must equal the strategy's leg count.
            if (securities.Count != optionStrategy.LegCount)
            {
                return Security.BadSecurity;
            }
            string newCode = string.Empty;
            List<bool> isBuyList = new List<bool>();
            // Each entry is cast per leg, so the buy or sell flag for leg i is isBuyList[i].
            if (optionStrategy.OptionLegsFormDic.ContainsKey(OptionLegsFormType.BuyOrSale))
            {
                isBuyList = optionStrategy.OptionLegsFormDic[OptionLegsFormType.BuyOrSale].Select(item => (bool)item).ToList();
            }
            List<int> legsList = new List<int>();
            if (optionStrategy.OptionLegsFormDic.ContainsKey(OptionLegsFormType.OptionLegs))
            {
                legsList = optionStrategy.OptionLegsFormDic[OptionLegsFormType.OptionLegs].Select(item => (int)item).ToList();
            }
            int index = 0;
            foreach (Security security in securities)
            {
                // Each leg covered by legsList uses its configured count; every leg beyond the
                // list uses 1.
                int count = index < legsList.Count ? legsList[index] : 1;
                // Sell legs get a minus sign. A bought leg with count 1 followed by a sold leg
                // with count 2 gives "{market}:{code}:1,{market}:{code}:-2".
                string isOne = isBuyList[index] ? "" : "-";
                // Only the last leg goes without a trailing comma.
                if (index == securities.Count -1)
                {
                    newCode = $"{newCode}{security.Market.ToString()}:{security.Code.ToString()}:{isOne}{count}";
                }
                else
                {
                    newCode = $"{newCode}{security.Market.ToString()}:{security.Code.ToString()}:{isOne}{count},";
                }
                index++;
            }
            // GetOptionStrategySecurities reads this code back into securities.
            return new Security(Markets.OptionStrategy, newCode);
        }

        /// <summary>
        /// The base name comes from the contract of the first model's TargetSecurity, with "系列"
        /// added for ZZSOption legs. If there is no contract info, it comes from the option kind
        /// whose link_code matches, and stays empty if none matches. Each leg then adds 购 or 沽, its
        /// price and an optional A, separated by "/". For example, a base X with a call at 3.5 and
        /// a put at 3.2 marked A gives "X购3.5/沽3.2A".
        /// </summary>
        public static string GetOptionGroupSecurityName(List<OptionStrategySelectModel> selectModels)
        {
            string groupSecurityName = string.Empty;
            if (selectModels.Any())
            {
                Security security = selectModels.First().TargetSecurity;
                Flight.Base.ContractInfo contractInfo = QuerySupport.ConvertSecurityToContractInfo(security, Flight.Base.ProductClass.OPTION);
                if (contractInfo != null)
                {
                    groupSecurityName = contractInfo.ContractName;
                    if (selectModels.First().OptionSecurity.Market == Markets.ZZSOption)
                    {
                        groupSecurityName += "系列";
                    }
                }
                else
                {
                    foreach (OptionKind optionKind in OptionKindClass.Getinstance().OptionKinds)
                    { 
                        if (optionKind.link_code == security.Code.ToString())
                        {
                            groupSecurityName = optionKind.display_name;
                            break;
                        }
                    }
                }
                for (int i = 0; i < selectModels.Count; i++)
                {
                    string isCallText = selectModels[i].IsCall ? "购" : "沽";
                    string isLast = i == selectModels.Count - 1 ? string.Empty : "/";
                    double excutePrice = selectModels[i].ExecutePrice;
                    string isAppendA = selectModels[i].IsAppendA ? "A" : string.Empty;
                    groupSecurityName = $"{groupSecurityName}{isCallText}{excutePrice}{isAppendA}{isLast}";
                }
            }
            return groupSecurityName;
        }

        /// <summary>
        /// Joins the legs' exercise prices with "/", for example 3.5 and 3.2 give "3.5/3.2".
        /// </summary>
        public static string GetOptionGroupSecurityExercisePrice(List<OptionStrategySelectModel> selectModels)
        {
            string exercisePriceString = string.Empty;
            if (selectModels.Any())
            {
                foreach (OptionStrategySelectModel model in selectModels)
                {
                    string symbol = selectModels.IndexOf(model) == selectModels.Count - 1 ? "" : "/";
                    exercisePriceString = $"{exercisePriceString}{model.ExecutePrice}{symbol}";
                }
            }
            return exercisePriceString;
        }

        /// <summary>
        /// 获取期权策略构成的证券
        /// </summary>
        /// <param name="groupSecurity"></param>
        /// <returns></returns>
        public static List<Security> GetOptionStrategySecurities(Security groupSecurity)
        {
            // A non-strategy or bad security gives an empty list. Entries with fewer than three
            // ":" parts are skipped, and the count part is not used here.
            List<Security> securities = new List<Security>();
            if (Security.IsGood(groupSecurity) && groupSecurity.Market == Markets.OptionStrategy)
            {
                string[] originSecurities = groupSecurity.Code.ToString().Split(',');
                foreach (var o in originSecurities)
                {
                    string[] os = o.Split(':');
                    if (os.Length > 2)
                    {
                        Security security = new Security(os[0], os[1]);
                        securities.Add(security);
                    }
                }
            }
            return securities;
        }
    }
}
