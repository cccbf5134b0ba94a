/*
 * Static tables and helpers that the option grids share. The tables map an underlying market to
 * its option markets, to its stock-link keys and to the text exchange names used to look markets
 * up. Concurrent caches keep, for each option, its target contract, month, exercise price and
 * call/put flag; each is filled on first request from a realtime query and then reused. Option
 * lists for an underlying come from stock-link key/value pairs, and index options are loaded once
 * under a semaphore into OptionSecuritiesDic and IndexSecurityList. The static constructor removes
 * the serial option markets from the tables when the configuration turns serial options off.
 * GetAllOptionKindsAsync must complete before GetFutureOptionKind can find anything.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Weldalio.Interface;
namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// Holds only static state, so every cache and table here is shared by all grids in the
    /// process, and a change made by one caller is seen by all of them.
    /// </summary>
    public static class OptionCommon
    {
        /// <summary>
        /// GetNoneDataTip returns this text, with SerialText added in parentheses when the request
        /// is for serial options.
        /// </summary>
        public static readonly string NoneDataTip = "暂无合约数据";
        public static readonly string SerialText = "系列";
        /// <summary>
        /// SerialEn and Normal form the third segment of the keys that GetSecuirtyKey and
        /// GetSelectedSecurityKey build, and GetWebMonthKey compares that segment with SerialEn.
        /// </summary>
        public static readonly string SerialEn = "Serial";
        public static readonly string Normal = "Normal";
        public static readonly string NumberPattern = "\\d+";
        /// <summary>
        /// Matches the first run of digits in a code, so GetMonthFromCode("ab2406C3000") returns
        /// "2406". It is built once from NumberPattern, which is declared on the line above.
        /// </summary>
        public static readonly Regex _numberRegex = new Regex(NumberPattern);
        public static readonly string ExercisePriceTitle = "行权价";

        /// <summary>
        /// Arrow strings kept as shared constants; nothing else in this class reads them.
        /// </summary>
        public static readonly string UP = "↑";
        public static readonly string DOWN = "↓";

        public static readonly string MONTH = "MONTH";
        public static readonly string KINDNAME = "KINDNAME";

        /// <summary>
        /// PUT and CALL form the last segment of the keys built by GetSelectedSecurityKey.
        /// </summary>
        public static readonly string PUT = "PUT";
        public static readonly string CALL = "CALL";
        /// <summary>
        /// A futures code that contains LIANXUCODE or ZHISHUCODE makes
        /// ContainedOptionSecutrityAsync return false, unless the cache already lists options for
        /// that code.
        /// </summary>
        public static readonly string LIANXUCODE = "7777";

        public static readonly string ZHISHUCODE = "8888";

        /// <summary>
        /// A code that contains ZHULIANCODE is swapped for a main-contract code with the same
        /// letters before any stock-link lookup (see ReplaceToMainCodeAsync and
        /// GetMainSecurityByZhuLiuan).
        /// </summary>
        public static readonly string ZHULIANCODE = "9999";

        /// <summary>
        /// Parsed into the ShangNengYuan market further down. GetFutureOptionKind also uses it as
        /// the market_code to match when the code's letters equal ShangNengYuanCodeName.
        /// </summary>
        public static readonly string SHANGHAINENGYUAN = "ShangNengYuan_XuNi";

        /// <summary>
        /// When a code with its digits removed equals this value, several methods use the
        /// ShangNengYuan market in place of the security's own market.
        /// </summary>
        public static readonly string ShangNengYuanCodeName = "sc";
        /// <summary>
        /// Display titles for the option views. Nothing in this class reads them.
        /// </summary>
        public static readonly string QQHQ = "期权行情";
        public static readonly string QQFX = "期权分析";
        public static readonly string QQYD = "期权异动";
        public static readonly string QQPM = "期权排名";
        public static readonly string LQQQ = "临期期权";
        public static readonly string JZSM = "价值扫描";
        public static readonly string MRSY = "买入收益图";
        public static readonly string MCSY = "卖出收益图";
        public static readonly string CLSY = "策略收益图";
        /// <summary>
        /// 临时合约临近交割日
        /// </summary>
        public static int TemporaryLeftDays = 10;
        /// <summary>
        /// 系列market
        /// </summary>
        public static readonly List<string> SerialMarkets = new List<string>()
        {
            "Stock_64_F_OS",
            "Stock_64_F_DL"
        };

        /// <summary>
        /// Empty until GetAllOptionKindsAsync swaps in the list from OptionKindClass, and
        /// GetFutureOptionKind scans it.
        /// </summary>
        public static List<Jalsavan.Sdk.OptionKind> AllOptionKinds = new List<Jalsavan.Sdk.OptionKind>();
        /// <summary>
        /// 临时合约交易期权品种
        /// </summary>
        public static List<Market> TemporaryOptionMarkets = new List<Market>()
        {
            Markets.SHOption,
            Markets.ZZOption,
            Markets.ZZSOption,
            Markets.DLOption,
            Markets.DLSOption,
            Markets.IndexOption,
            Markets.GZOption
        };
        /// <summary>
        /// 期权排名市场
        /// </summary>
        public static readonly List<Market> OptionRankMarkets = new List<Market>()
        {
            Markets.IndexOption,
            Markets.SHOption,
            Markets.ZZOption,
            Markets.ZZSOption,
            Markets.DLOption,
            Markets.DLSOption,
            Markets.GZOption
        };
        /// <summary>
        /// Static field initializers run in the order they are written. So SHANGHAINENGYUAN is
        /// already set when this parse runs, and OptionMarketDic and StocklinkMarketDic below can
        /// use ShangNengYuan as a key.
        /// </summary>
        public static readonly Market ShangNengYuan = Market.Parse(SHANGHAINENGYUAN);
        //商品期货 在具体商品期货期权中交易
        public static Dictionary<Market, List<Market>> OptionMarketDic = new Dictionary<Market, List<Market>>()
        {
            {Markets.ShanghaiFund, new List<Market>(){Markets.SHANGFOption}},
            {Markets.ShenzhenFund, new List<Market>(){Markets.SHENFOption}},
            {Markets.ShanghaiIndex,new List<Market>() { Markets.IndexOption } },
            {Markets.ShenzhenIndex,new List<Market>() { Markets.IndexOption } },
            {Markets.ShangHaiFutures, new List<Market>(){Markets.SHOption}},
            {Markets.DaLianFutures, new List<Market>(){Markets.DLOption,Markets.DLSOption}},
            {Markets.ZhengZhouFutures, new List<Market>(){Markets.ZZOption,Markets.ZZSOption}},
            {OptionCommon.ShangNengYuan, new List<Market>(){Markets.SHOption}},
            {Markets.GuangZhouFutures, new List<Market>(){Markets.GZOption}}
        };

        //目标Market反查市场
        public static Dictionary<string, List<Market>> MarketKindDic = new Dictionary<string, List<Market>>()
        {
            { "上期所",new List<Market>(){Markets.ShangHaiFutures} },
            { "郑商所",new List<Market>(){Markets.ZhengZhouFutures} },
            { "大商所",new List<Market>(){Markets.DaLianFutures} },
            { "上能源",new List<Market>(){OptionCommon.ShangNengYuan} },
            { "广期所",new List<Market>(){Markets.GuangZhouFutures} },
            { "中金所",new List<Market> { Markets.ShanghaiIndex, Markets.ShenzhenIndex} },
            {"上海证券交易所",new List<Market> { Markets.ShanghaiFund } },
            {"深圳证券交易所",new List<Market> { Markets.ShenzhenFund } }
        };

        //关联key
        public static Dictionary<Market, List<string>> StocklinkMarketDic = new Dictionary<Market, List<string>>()
        {
            {Markets.ShanghaiFund, new List<string>(){"Stock_16_F_SO"}},
            {Markets.ShenzhenFund, new List<string>(){"Stock_32_F_SO"}},
            {Markets.ShanghaiIndex,new List<string>() { "Stock_16_X_IO"} },
            {Markets.ShenzhenIndex,new List<string>() { "Stock_32_X_IO"} },
            {Markets.ShangHaiFutures, new List<string>(){"Stock_64_C_SO"}},
            {Markets.DaLianFutures, new List<string>(){"Stock_64_C_DO","Stock_64_F_DL"}},
            {Markets.ZhengZhouFutures, new List<string>(){"Stock_64_C_ZO","Stock_64_F_OS"}},
            {ShangNengYuan, new List<string>(){"Stock_64_C_SO" } },
            {Markets.GuangZhouFutures, new List<string>(){"Stock_UGFF_F_O"}}
        };

        /// <summary>
        /// 是否开启系列期权
        /// </summary>
        public static readonly bool IsEnableSerialOption = true;


        /// <summary>
        /// 期权代码的长度
        /// </summary>
        public static readonly int OptionCodeLength = 6;
        //指数期权 对应 期指的基差
        public static readonly Dictionary<string, string> IndexOptionSecurityCodeDic = new Dictionary<string, string>()
        {
            {"1B0300","IF"},//上证300期权
            {"1B0016","IH"},//上证50期权
            {"1B0852","IM"},//中证1000期权
        };

        /// <summary>
        /// 指数期指
        /// </summary>
        public static readonly HashSet<Security> IndexSecurityList = new HashSet<Security>();

        /// <summary>
        /// 最后需要请求的字段
        /// </summary>
        public static List<QuoteField> OptionRequestFields
        {
            // Builds a new list on each read, so callers can change the result without touching
            // the two source lists.
            get
            {
                // Union keeps the first copy of any field found in both lists. The extended-type
                // fields come first, then the realtime fields.
                return OptionExtDataTypeFields.Union(OptionRealV2Fields).ToList(); ;
            }
        }


        /// <summary>
        /// 持续期约定字段使用实时数据请求
        /// </summary>
        public static readonly QuoteField OptionExpireLeftDays = new QuoteField(900001, "剩余天数", FieldDataType.FieldDataTypeInt32);

        /// <summary>
        /// 期权的 ExtDataType 类型的字段
        /// </summary>
        public static readonly List<QuoteField> OptionExtDataTypeFields = new List<QuoteField>()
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
        /// 期权使用实时数据请求的字段
        /// </summary>
        public static readonly List<QuoteField> OptionRealV2Fields = new List<QuoteField>()
        {
            QuoteFields.lever_ratio,
            QuoteFields.maturity_premia,
            QuoteFields.inner_value,
            QuoteFields.time_value
        };

        /// <summary>
        /// 订阅行情
        /// </summary>
        public static List<QuoteField> SubScribeFields = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.open,
            QuoteFields.futures_rise_amount,
            QuoteFields.futures_rise_percentage
        };
        //期权合约对应基础市场
        public static readonly ConcurrentDictionary<Security, Security> OptionTargetSecurityDic = new ConcurrentDictionary<Security, Security>();
        //期货/指数对应的期权列表
        public static readonly ConcurrentDictionary<Security, List<Security>> OptionSecuritiesDic = new ConcurrentDictionary<Security, List<Security>>();
        /// <summary>
        /// The serial-option counterpart of OptionSecuritiesDic. GetOptionSecuritiesAsync picks one
        /// of the two by its isSerial argument.
        /// </summary>
        public static readonly ConcurrentDictionary<Security, List<Security>> OptionSerialSecuritiesDic = new ConcurrentDictionary<Security, List<Security>>();
        //期权合约对应的行权价，本身价格A字母的添加情况，期权码
        public static readonly Dictionary<Security, string> OptionExePriceDicAppendADic = new Dictionary<Security, string>();
        //期权合约的月份
        public static readonly ConcurrentDictionary<Security, string> OptionSecuritesMonthDic = new ConcurrentDictionary<Security, string>();
        //期权合约的行权价
        public static readonly ConcurrentDictionary<Security, double> OptionSecuritesExePriceDic = new ConcurrentDictionary<Security, double>();
        //基础合约对应行权价列表
        public static readonly ConcurrentDictionary<Security, List<string>> TargetSecurityExePriceListDic = new ConcurrentDictionary<Security, List<string>>();
        //期权合约行权方向
        public static readonly ConcurrentDictionary<Security, bool> OptionSecuritiesCallPutDic = new ConcurrentDictionary<Security, bool>();
        /// <summary>
        /// Set to true only by GetIndexOptionSecuritiesAsync, after a full load. Once true, later
        /// calls return at once and the index tables are never reloaded.
        /// </summary>
        private static bool _isInitializedIndexOption = false;
        /// <summary>
        /// A count of one means that only one index-option load runs at a time. WaitAsync lets a
        /// waiting caller yield its thread rather than block it.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim _indexOptionLock = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Runs once, before the first use of any member of this class. It reads the serial-option
        /// switch synchronously and, when that switch is off, prunes every table that lists serial
        /// markets.
        /// </summary>
        static OptionCommon()
        {
            var config = OperationManager.Getinstance().GetOperationConfigSync(FutureOperationType.IsEnableSerialOption);
            // Only an explicit IsAvailable of 0 turns serial options off. A null config leaves
            // IsEnableSerialOption at true.
            if (config != null && config.IsAvailable == 0)
            {
                // A static readonly field may still be assigned inside the static constructor,
                // which is why this line compiles.
                IsEnableSerialOption = false;
            }

            // Only the second entry of the two-element Zhengzhou and Dalian lists is removed. The
            // remaining StocklinkMarketDic key and OptionMarketDic market stay at index 0, so the
            // index pairing used in GetOptionSecuritiesAsync still holds.
            if (!IsEnableSerialOption)
            {
                TemporaryOptionMarkets.Remove(Markets.ZZSOption);
                OptionRankMarkets.Remove(Markets.ZZSOption);
                OptionMarketDic[Markets.ZhengZhouFutures].Remove(Markets.ZZSOption);
                StocklinkMarketDic[Markets.ZhengZhouFutures].Remove("Stock_64_F_OS");

                TemporaryOptionMarkets.Remove(Markets.DLSOption);
                OptionRankMarkets.Remove(Markets.DLSOption);
                OptionMarketDic[Markets.DaLianFutures].Remove(Markets.DLSOption);
                StocklinkMarketDic[Markets.DaLianFutures].Remove("Stock_64_F_DL");
            }
        }

        /// <summary>
        /// Publishes the new header set on the event bus. The event carries the sender's hash code
        /// so that listeners can tell which grid changed, and the columns as one serialized string.
        /// A null sender throws before anything is published.
        /// </summary>
        public static void RiseGridHeaderChanged(FrameworkElement sender, List<RelatedQuotationDefinition> headerList)
        {
            DistributedEventBus.Instance.Publish(new GridHeaderChangedEventArg()
            {
                SenderHashCode = sender.GetHashCode(),
                ColumnDefinitionsString = JsonHelper.SerializeObjectByModel(headerList)

            });
        }

        #region 计算暴富风格Grid所需数据

        /// <summary>
        /// 获取所有期权品种
        /// </summary>
        /// <returns></returns>
        public static async Task GetAllOptionKindsAsync()
        {
            // Swaps in a new list rather than filling the old one, so a caller that still holds
            // the old reference keeps seeing the old contents.
            AllOptionKinds = await OptionKindClass.Getinstance().GetOptionKindList();
        }


        /// <summary>
        /// 获取证券key
        /// </summary>
        /// <param name="security"></param>
        /// <param name="flag"></param>
        /// <param name="isSerialOption"></param>
        /// <returns></returns>
        public static string GetSecuirtyKey(Security security, string flag, bool isSerialOption)
        {
            // Builds "{security}_{flag}_{Serial|Normal}". For example, a flag of "2406" for a
            // normal option gives "<security>_2406_Normal". GetWebMonthKey reads this string back.
            var strMark = isSerialOption ? SerialEn : Normal;
            return $"{security.ToString()}_{flag.ToString()}_{strMark}";
        }

        public static string GetSelectedSecurityKey(Security security, string flag, bool isSerialOption, bool isCall)
        {
            // Same as GetSecuirtyKey with a fourth segment: CALL when isCall is true, PUT
            // otherwise.
            var strMark = isSerialOption ? SerialEn : Normal;
            var strDirectMark = isCall ? CALL : PUT;

            return $"{security.ToString()}_{flag.ToString()}_{strMark}_{strDirectMark}";
        }


        /// <summary>
        /// 获取暂无数据的提示
        /// </summary>
        /// <param name="isSerialOption"></param>
        /// <returns></returns>
        public static string GetNoneDataTip(bool isSerialOption)
        {
            var strMark = isSerialOption ? SerialText : string.Empty;
            // The serial mark is shown in parentheses; a non-serial request gets the bare tip.
            return string.IsNullOrEmpty(strMark) ? NoneDataTip : NoneDataTip + "(" + strMark + ")";
        }

        /// <summary>
        /// 获取Web月份Key
        /// </summary>
        /// <param name="secuirtyKey"></param>
        /// <returns></returns>
        public static string GetWebMonthKey(string secuirtyKey)
        {
            // Splits on '_' and needs at least three segments, or an index exception is thrown.
            // "S_2406_Serial" gives "2406_Serial", and "S_2406_Normal" gives "2406".
            var elements = secuirtyKey.Split('_');
            var monthKey = elements[1];
            if (elements[2] == SerialEn)
            {
                monthKey = elements[1] + "_" + elements[2];
            }
            else
            {
                monthKey = elements[1];
            }

            return monthKey;
        }


        /// <summary>
        /// 从期权合约代码获取月份
        /// </summary>
        /// <param name="securityCode"></param>
        /// <returns></returns>
        public static string GetMonthFromCode(string securityCode)
        {
            // Returns an empty string when the code has no digits, because a failed Match has an
            // empty Value.
            return _numberRegex.Match(securityCode).Value;
        }


        /// <summary>
        /// 转成码.Market
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<string> GetMonthFromOptionCodeAsync(Security security)
        {

            // A cache hit returns without a request. Only months that parse successfully are
            // cached, so a security whose dates can't be parsed is requested again on each call.
            if (OptionSecuritesMonthDic.TryGetValue(security, out var month))
            {
                return month;
            }

            // Both date fields are requested together, so one round trip covers the expiry day and
            // its exercise-day fallback.
            var fields = new List<QuoteField>() { QuoteFields.option_exercise_day, QuoteFields.option_expire_day };
            var responses = await DataCenterWrap.RequestRealtimeV2(security, fields);
            var realReply = new RealtimeReplyData(responses, new List<Security>() { security }, fields);
            // The responses are reset only after RealtimeReplyData has read them into
            // realReply.data.
            DataResponseV2Extension.Reset(responses);

            string destValue = string.Empty;
            if (realReply.data.TryGetValue(security, out var valuesDic))
            {
                // The expiry day is preferred. The exercise day is used only when the expiry day
                // is absent or its text is empty.
                if (valuesDic.TryGetValue(QuoteFields.option_expire_day, out var value) && !string.IsNullOrEmpty(value.ValueAsString()))
                {
                    destValue = value.ValueAsString();
                }
                else if (valuesDic.TryGetValue(QuoteFields.option_exercise_day, out value))
                {
                    destValue = value.ValueAsString();
                }
                else
                {
                    destValue = string.Empty;
                }
            }

            // Takes the four characters after the first two and parses them as an int. So
            // "20240621" gives 2406, which is returned as "2406". Leading zeros are dropped, so
            // "20050621" gives "506". Text shorter than six characters gives an empty string.
            if (destValue.Length >= 6 && int.TryParse(destValue.Substring(2, 4), out var monthInt))
            {
                OptionSecuritesMonthDic[security] = monthInt.ToString();
                return monthInt.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取期权合约的行权价
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<double?> GetSecurityExecutePrice(Security security)
        {
            // Cached prices are returned directly. A price is cached only when the reply contains
            // the field, and the method returns null otherwise, so a missing price is requested
            // again on the next call.
            if (OptionSecuritesExePriceDic.TryGetValue(security, out double price))
            {
                return price;
            }

            var fields = new List<QuoteField>() { QuoteFields.option_exercise_price };
            var responses = await DataCenterWrap.RequestRealtimeV2(security, fields);

            var realReply = new RealtimeReplyData(responses, new List<Security>() { security }, fields);
            DataResponseV2Extension.Reset(responses);
            if (realReply.data.TryGetValue(security, out var valuesDic) &&
                valuesDic.TryGetValue(QuoteFields.option_exercise_price, out var value))
            {
                OptionSecuritesExePriceDic[security] = value.ValueAsDouble();
                return value.ValueAsDouble();
            }

            return null;
        }

        /// <summary>
        /// 获取合约的行权方向
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<bool?> GetSecurityCallPutFlag(Security security)
        {
            // The flag is cached the same way as the exercise price. The method returns null only
            // when the reply lacks the field.
            if (OptionSecuritiesCallPutDic.TryGetValue(security, out bool isCall))
            {
                return isCall;
            }

            var fields = new List<QuoteField>() { QuoteFields.option_callput_flag };
            var responses = await DataCenterWrap.RequestRealtimeV2(security, fields);
            var realReply = new RealtimeReplyData(responses, new List<Security>() { security }, fields);
            DataResponseV2Extension.Reset(responses);
            if (realReply.data.TryGetValue(security, out var valuesDic) &&
                valuesDic.TryGetValue(QuoteFields.option_callput_flag, out var value))
            {
                // Only the exact text "C" counts as a call. Any other value is cached and returned
                // as false, meaning put.
                OptionSecuritiesCallPutDic[security] = value.ValueAsString() == "C";
                return value.ValueAsString() == "C";
            }

            return null;
        }

        /// <summary>
        /// 获取无月份的代码
        /// </summary>
        /// <param name="securityCode"></param>
        /// <returns></returns>
        public static string GetCodeWidthoutMonth(string securityCode)
        {
            // Removes every run of digits and then trims. "ab2406" becomes "ab", and "ab2406C3000"
            // becomes "abC".
            return Regex.Replace(securityCode, NumberPattern, "", RegexOptions.IgnoreCase).Trim();
        }
        /// <summary>
        /// 从期权合约获取状态空间期权类别信息
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static OptionKind GetFutureOptionKind(Security security)
        {
            // The code without digits is compared with futures_code, and the full code is compared
            // with link_code. Either match is enough, but only within a matching market_code.
            string linkCode = OptionCommon.GetCodeWidthoutMonth(security.Code.ToString());
            string market = security.Market.ToString();
            // For this code stem, the kind is searched under the SHANGHAINENGYUAN market code
            // instead of the security's own market.
            if (linkCode == ShangNengYuanCodeName)
            {
                market = SHANGHAINENGYUAN;
            }
            // Returns the first match in list order. The method returns null when nothing matches,
            // including when AllOptionKinds has not been loaded yet.
            foreach (var optionKind in AllOptionKinds)
            {
                if (optionKind.market_code == market)
                {
                    if (optionKind.futures_code == linkCode || optionKind.link_code == security.Code.ToString())
                    {
                        return optionKind;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// 计算是否为原油期权（SH上能源SC小写期权SC小写大写开头）使用上能源的方式来订阅
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static bool IsUCFSOption(Security security)
        {
            // Makes no request. It relies on OptionTargetSecurityDic already holding the option's
            // target, which GetTargetSecurityAsync adds. Until that entry exists, the method
            // returns false even for a matching option.
            if (security.Market.Equals(Markets.SHOption))
            {
                if (OptionTargetSecurityDic.ContainsKey(security) && Security.IsGood(OptionTargetSecurityDic[security]))
                {
                    var baseSecuriy = OptionTargetSecurityDic[security];
                    string linkCode = OptionCommon.GetCodeWidthoutMonth(baseSecuriy.Code.ToString());
                    var market = baseSecuriy.Market.ToString();
                    // True only when the cached target's code stem equals ShangNengYuanCodeName.
                    return (linkCode == ShangNengYuanCodeName);
                }
            }


            return false;
        }

        /// <summary>
        /// 是否包含期权合约
        /// </summary>
        /// <param name="futuresSecurity"></param>
        /// <returns></returns>
        public static async Task<bool> ContainedOptionSecutrityAsync(Security futuresSecurity)
        {

            // For an index future that is not cached yet, the one-time index-option load runs
            // first, so the cache check below can see index futures.
            if (Security.IsGood(futuresSecurity) && futuresSecurity.Market.Equals(Markets.IndexFuture) && !OptionSecuritiesDic.ContainsKey(futuresSecurity))
            {
                await OptionCommon.GetIndexOptionSecuritiesAsync();
            }

            // A cached, non-empty option list answers true with no stock-link request.
            if (OptionSecuritiesDic.ContainsKey(futuresSecurity) && OptionSecuritiesDic[futuresSecurity].Any())
            {

                return true;
            }

            string code = futuresSecurity.Code.ToString();

            // Checked only after the cache lookup, so a code containing either marker can still
            // return true from the cache.
            if (code.Contains(OptionCommon.LIANXUCODE) || code.Contains(OptionCommon.ZHISHUCODE))
            {
                return false;
            }

            if (code.Contains(OptionCommon.ZHULIANCODE))
            {
                // The main-contract code is used from here on. It is the one compared with the
                // stock-link keys.
                code = await OptionCommon.ReplaceToMainCodeAsync(code);
            }

            string kind = OptionCommon.GetCodeWidthoutMonth(code);

            var market = futuresSecurity.Market;
            if (kind == ShangNengYuanCodeName)
            {
                market = ShangNengYuan;
            }

            List<KeyValuePair<string, string>> stockList = new List<KeyValuePair<string, string>>();
            if (OptionCommon.StocklinkMarketDic.ContainsKey(market))
            {
                // Each stock-link key of the market is fetched in turn. The method returns true at
                // the first pair whose key equals the code. The result is not cached, so each call
                // repeats these requests.
                foreach (var optionKey in OptionCommon.StocklinkMarketDic[market])
                {
                    if (OptionCommon.OptionMarketDic.ContainsKey(market))
                    {
                        stockList = await StockLinkClass.GetInstance().GetStockLinkAsync(optionKey);
                    }
                    foreach (var kv in stockList)
                    {
                        if (kv.Key == code)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;

        }
        /// <summary>
        /// 获取期权标的合约关联期权合约,以及系列期权关系
        /// </summary>
        /// <param name="security"></param>
        /// <param name="isSerial"></param>
        /// <returns></returns>
        public static async Task<List<Security>> GetOptionSecuritiesAsync(Security security, bool isSerial)
        {

            // The serial and normal option lists are cached in separate dictionaries, so the same
            // underlying can have two different lists.
            ConcurrentDictionary<Security, List<Security>> dic = isSerial ? OptionSerialSecuritiesDic : OptionSecuritiesDic;
            // Index futures and both index markets are filled by the one-time index-option load,
            // not by the stock-link parsing below.
            if (Security.IsGood(security) && security.Market.IsOneOf(new Market[] { Markets.IndexFuture, Markets.ShanghaiIndex, Markets.ShenzhenIndex })
                && !dic.ContainsKey(security))
            {
                await OptionCommon.GetIndexOptionSecuritiesAsync();
            }

            List<Security> listNew = new List<Security>();

            // Returns the cached list itself, not a copy.
            if (Security.IsGood(security) && dic.TryGetValue(security, out listNew))
            {
                return listNew;
            }
            string code = security.Code.ToString();

            if (code.Contains(OptionCommon.ZHULIANCODE))
            {
                code = await OptionCommon.ReplaceToMainCodeAsync(code);
            }

            string kind = OptionCommon.GetCodeWidthoutMonth(code);

            var market = security.Market;
            if (kind == ShangNengYuanCodeName)
            {
                market = ShangNengYuan;
            }
            listNew = new List<Security>();
            if (OptionCommon.StocklinkMarketDic.ContainsKey(market))
            {
                foreach (var marketstr in OptionCommon.StocklinkMarketDic[market])
                {
                    List<KeyValuePair<string, string>> list = await StockLinkClass.GetInstance().GetStockLinkAsync(marketstr);
                    bool isSerialMarket = SerialMarkets.Contains(marketstr);
                    // Stock-link keys listed in SerialMarkets supply only serial options, and the
                    // other keys supply only normal ones. Keys on the other side of the request
                    // are skipped after they have been fetched.
                    if (isSerialMarket != isSerial)
                    {
                        continue;
                    }

                    foreach (var kv in list)
                    {
                        if (kv.Key == code)
                        {
                            if (!string.IsNullOrWhiteSpace(kv.Value))
                            {
                                // The value is a comma-separated list of "part:code" entries, and
                                // only the code after the colon is used. For example,
                                // "x:ab2406C3000,y:ab2406P3000" yields two options. Entries
                                // without exactly two parts are ignored.
                                var ls = kv.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (var item in ls)
                                {
                                    var mkSc = item.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                    // The option market is looked up under the security's own
                                    // market, while the stock-link index below uses the possibly
                                    // replaced market.
                                    if (mkSc.Length == 2 && OptionCommon.OptionMarketDic.ContainsKey(security.Market))
                                    {
                                        // With one option market, every code is placed in it.
                                        if (OptionCommon.OptionMarketDic[security.Market].Count == 1)
                                        {
                                            listNew.Add(new Security(OptionCommon.OptionMarketDic[security.Market].FirstOrDefault(), mkSc[1]));
                                        }
                                        else
                                        {
                                            // With two option markets, the position of the
                                            // stock-link key picks the market. For Zhengzhou, the
                                            // key at index 1 ("Stock_64_F_OS") pairs with
                                            // ZZSOption at index 1.
                                            var listOptions = OptionCommon.OptionMarketDic[security.Market];
                                            int index = StocklinkMarketDic[market].IndexOf(marketstr);
                                            if (index < listOptions.Count)
                                            {
                                                listNew.Add(new Security(listOptions[index], mkSc[1]));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The same listNew instance is stored, so options added while later keys are
                    // processed also appear in the cached list. An empty result is never cached,
                    // so it is looked up again on the next call.
                    if (listNew.Any())
                    {
                        dic.TryAdd(security, listNew);
                    }
                }

            }
            return listNew;
        }

        /// <summary>
        /// 获取指数期权列表
        /// </summary>
        /// <returns></returns>
        public static async Task GetIndexOptionSecuritiesAsync()
        {
            // The flag is set only after a complete load under the lock, so a concurrent caller
            // waits for the tables to be filled. If a request throws, the flag stays unset and the
            // load is retried on the next call.
            if (_isInitializedIndexOption)
            {
                return;
            }

            // A second check after the lock is taken covers a caller that waited while another one
            // finished the load.
            await _indexOptionLock.WaitAsync();
            try
            {
            if (_isInitializedIndexOption)
            {
                return;
            }

            List<KeyValuePair<string, string>> listPair = new List<KeyValuePair<string, string>>();
            // Pairs from the Shanghai and Shenzhen index keys are gathered into one list before
            // any parsing.
            foreach (var marketpart in StocklinkMarketDic[Markets.ShanghaiIndex])
            {
                List<KeyValuePair<string, string>> listpd = await StockLinkClass.GetInstance().GetStockLinkAsync(marketpart);
                listPair.AddRange(listpd);
            }
            foreach (var marketpart in StocklinkMarketDic[Markets.ShenzhenIndex])
            {
                List<KeyValuePair<string, string>> listpd = await StockLinkClass.GetInstance().GetStockLinkAsync(marketpart);
                listPair.AddRange(listpd);
            }
            Dictionary<Security, string> securitiesDic = new Dictionary<Security, string>();
            foreach (var pair in listPair)
            {
                if (!string.IsNullOrWhiteSpace(pair.Value))
                {
                    var list = pair.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var ls in list)
                    {
                        var parentIndex = ls.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parentIndex.Length == 2)
                        {
                            // Every code found here becomes an IndexOption security. As a result,
                            // the market test in the second phase always picks the exercise day.
                            var security = new Security(Markets.IndexOption, parentIndex[1]);
                            // Fills OptionTargetSecurityDic for the option as a side effect, which
                            // is what IsUCFSOption and GetIndexStockSecurity later rely on.
                            var key = await GetTargetSecurityAsync(security);
                            // Only pairs whose key is in IndexOptionSecurityCodeDic are queued for
                            // the second phase, with the futures prefix as the value. This happens
                            // even when the option's target is bad.
                            if (IndexOptionSecurityCodeDic.ContainsKey(pair.Key))
                            {
                                securitiesDic.Add(security, IndexOptionSecurityCodeDic[pair.Key]);
                            }
                            if (!Security.IsGood(key))
                            {
                                continue;
                            }
                            // Appends to an existing list. If the list already holds the option,
                            // the else branch's TryAdd fails, because the key exists, and nothing
                            // changes.
                            if (OptionSecuritiesDic.ContainsKey(key) && !OptionSecuritiesDic[key].Contains(security))
                            {
                                OptionSecuritiesDic[key].Add(security);
                            }
                            else
                            {
                                OptionSecuritiesDic.TryAdd(key, new List<Security> { security });
                            }

                            // Each underlying found is recorded so that
                            // GetIndexTargetContractAsync can subscribe it.
                            IndexSecurityList.Add(key);
                        }
                    }
                }
            }
            //到期日
            if (securitiesDic.Any())
            {
                // One batch request covers every queued option, instead of one request per option.
                var responses = await DataCenterWrap.RequestRealtimeV2(securitiesDic.Keys, new List<QuoteField>() { QuoteFields.option_exercise_day, QuoteFields.option_expire_day });
                var realReply = new RealtimeReplyData(responses, securitiesDic.Keys, new List<QuoteField>() { QuoteFields.option_exercise_day, QuoteFields.option_expire_day });
                DataResponseV2Extension.Reset(responses);
                foreach (var info in securitiesDic)
                {
                    var security = info.Key;
                    var month = string.Empty;
                    //获取期权月份
                    if (realReply.data.ContainsKey(security))
                    {
                        var dic = realReply.data[security];
                        // The indexer assumes that both date fields are present in the reply for
                        // this security.
                        var date = security.Market.Equals(Markets.IndexOption) ? dic[QuoteFields.option_exercise_day].ValueAsString() : dic[QuoteFields.option_expire_day].ValueAsString();
                        if (date != null && !date.Equals("--"))
                        {
                            // The month is the four characters after the first two. With prefix
                            // "IF" and "20240621", the future built is "IF2406". Text shorter than
                            // six characters leaves the month empty, so only the prefix is used as
                            // the code.
                            month = date.Length >= 6 ? date.Substring(2, 4) : month;
                            var indexStockSC = new Security(Markets.IndexFuture, info.Value + month);
                            // The option is also listed under the index future with that month, so
                            // a lookup by the future finds the same options.
                            if (Security.IsGood(indexStockSC))
                            {
                                if (OptionSecuritiesDic.ContainsKey(indexStockSC) && !OptionSecuritiesDic[indexStockSC].Contains(security))
                                {
                                    OptionSecuritiesDic[indexStockSC].Add(security);
                                }
                                else
                                {
                                    OptionSecuritiesDic.TryAdd(indexStockSC, new List<Security> { security });
                                }
                                IndexSecurityList.Add(indexStockSC);
                            }
                        }
                    }
                }
            }
            // Set at the end of the try, so an exception leaves the flag false and the finally
            // still releases the lock.
            _isInitializedIndexOption = true;
            }
            finally
            {
                _indexOptionLock.Release();
            }
        }
        /// <summary>
        /// 从代码获取基础合约
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<Security> GetTargetSecurityAsync(Security security)
        {
            // Contains no await, so it finishes synchronously and returns a completed task.
            try
            {
                // Only option markets have a target. Any other market returns BadSecurity without
                // touching the cache.
                if (security.Market.IsOption())
                {
                    if (OptionTargetSecurityDic.ContainsKey(security))
                    {
                        return OptionTargetSecurityDic[security];
                    }
                    //指数期权&&期货期权
                    var secFuture = FutureHelper.GetOptionTargetCode(security);
                    if (Security.IsGood(secFuture))
                    {
                        // Only good targets are cached, so a bad result is computed again on the
                        // next call.
                        OptionTargetSecurityDic.TryAdd(security, secFuture);
                        return secFuture;
                    }
                    else
                    {
                        return Security.BadSecurity;
                    }
                }
                else
                {
                    return Security.BadSecurity;
                }
            }
            catch
            {
                // Any exception is logged with the security's text and turned into BadSecurity, so
                // callers never see it.
                APMLogger.AddErrorLog(nameof(OptionCommon), nameof(GetTargetSecurityAsync), $"GetTargetSecurityAsync error: {security.ToString()}");
                return Security.BadSecurity;
            }
        }

        /// <summary>
        /// 判断是否为系列期权
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static bool IsSerialOption(Security security)
        {
            if (!security.Market.IsOption())
            {
                return false;
            }

            // Strips every digit, then tests the letters that are left. "ab2406MSC3000" becomes
            // "abMSC", which ends with MSC, so the result is true.
            var strCodeNumber = Regex.Replace(security.Code.ToString(), "[0-9]", "");
            if ((strCodeNumber.EndsWith("MSC") || strCodeNumber.EndsWith("MSP") ) && strCodeNumber.Length > 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取需要订阅的期指期权配置合约
        /// </summary>
        /// <returns></returns>
        public static async Task<List<ContractInfo>> GetIndexTargetContractAsync()
        {
            List<ContractInfo> contractList = new List<ContractInfo>();
            // Makes sure the index tables exist before IndexSecurityList is read.
            await GetIndexOptionSecuritiesAsync();
            foreach (var security in OptionCommon.IndexSecurityList)
            {
                // Securities that are neither futures nor spot, such as index underlyings, are
                // passed on with their code only. Futures are converted with ProductClass.Futures.
                if (!security.Market.IsFutureOrSpot())
                {
                    contractList.Add(new ContractInfo { Symbol = security.Code.ToString(), ContractName = string.Empty });
                }
                else
                {
                    contractList.Add(QuerySupport.ConvertSecurityToContractInfo(security, ProductClass.Futures));
                }
            }
            return contractList;
        }

        /// <summary>
        /// 转换为主力
        /// </summary>
        /// <param name="securityCode"></param>
        public static async Task<string> ReplaceToMainCodeAsync(string securityCode)
        {
            // Compares letter stems. For example, "ab9999" has stem "ab", so the first cached main
            // contract whose stem is also "ab" supplies the code. With no match, the code is
            // returned unchanged.
            string code = securityCode;
            string kind = OptionCommon.GetCodeWidthoutMonth(code);
            var mainSecurities = await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
            foreach (var security in mainSecurities)
            {
                string itemKind = OptionCommon.GetCodeWidthoutMonth(security.Code.ToString());
                if (!string.IsNullOrEmpty(itemKind) && itemKind.Equals(kind))
                {
                    return security.Code.ToString();
                }
            }

            return code;

        }

        /// <summary>
        /// 获取主力代码
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<Security> GetMainSecurityByZhuLiuan(Security security)
        {
            var secuirtyCode = security.Code.ToString();
            // Codes without ZHULIANCODE are returned as they are, without loading the
            // main-contract cache.
            if (!secuirtyCode.Contains(ZHULIANCODE))
            {
                return security;
            }

            // Same stem match as ReplaceToMainCodeAsync, but it returns the whole main-contract
            // security.
            string kind = OptionCommon.GetCodeWidthoutMonth(secuirtyCode);
            var mainSecurities = await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
            foreach (var mainSecurity in mainSecurities)
            {
                string itemKind = OptionCommon.GetCodeWidthoutMonth(mainSecurity.Code.ToString());
                if (!string.IsNullOrEmpty(itemKind) && itemKind.Equals(kind))
                {
                    return mainSecurity;
                }
            }

            return security;

        }


        /// <summary>
        /// 获取基础合约价格变化信息
        /// </summary>
        /// <param name="security"></param>
        /// <param name="datalist"></param>
        /// <param name="oldLastPrice"></param>
        /// <param name="newLastPrice"></param>
        /// <param name="lastText"></param>
        /// <param name="amountttext"></param>
        /// <param name="percentagetext"></param>
        /// <param name="PriceBrush"></param>
        /// <returns></returns>
        public static bool GetSecurityPriceInfo(Security security, Dictionary<Field, object> datalist, double oldLastPrice,
            ref double newLastPrice, ref string lastText, ref string amountttext, ref string percentagetext, ref string PriceBrush)
        {
            // Returns false, and leaves every ref argument unchanged, when there is no latest
            // price.
            if (datalist == null || !datalist.ContainsKey(QuoteFields.latest))
            {
                return false;
            }
            //现价

            var dataValue = datalist[QuoteFields.latest].ValueAsDouble();
            // Exact double comparison, so only a changed price rewrites the outputs. A NaN latest
            // never equals oldLastPrice, so it always counts as a change.
            if (dataValue == oldLastPrice)
            {
                return false;
            }

            // Fills every ref output only after a change has been found. The colour key follows
            // the rise amount, not the latest price.
            newLastPrice = dataValue;
            amountttext = FieldTextConverter.Convert(security, QuoteFields.futures_rise_amount, datalist, FieldValueFormat.Symbol);
            percentagetext = FieldTextConverter.Convert(security, QuoteFields.futures_rise_percentage, datalist);
            PriceBrush = FieldColorKeyCoverter.Convert(security, QuoteFields.futures_rise_amount, datalist, FieldValueColor.PriceFormat);

            lastText = FieldTextConverter.Convert(security, QuoteFields.latest, datalist, FieldValueFormat.Base);

            return true;
        }

        public static async Task<Dictionary<Field, object>> RequestLastPriceAsync(Security security)
        {
            Dictionary<Field, object> dic = null;
            // Requests the same fields the grids subscribe to. The method returns null when the
            // reply has no entry for the security.
            var rsp = await DataCenterWrap.RequestRealtimeV2(security, SubScribeFields);
            var reply = new RealtimeReplyData(rsp, SubScribeFields);
            DataResponseV2Extension.Reset(rsp);
            if (reply.data.ContainsKey(security))
            {
                dic = reply.data[security];
                if (dic.ContainsKey(QuoteFields.latest))
                {
                    var dataValue = dic[QuoteFields.latest].ValueAsDouble();
                }
            }

            return dic;


        }


        public static double GetLatestPrice(Dictionary<Field, object> dic)
        {
            // Falls back to prev_close only when latest is absent or NaN. It returns NaN for a
            // null dictionary or when neither field gives a number.
            double price = double.NaN;
            if (dic != null)
            {
                if (dic.ContainsKey(QuoteFields.latest))
                {
                    price = dic[QuoteFields.latest].ValueAsDouble();
                }
                if (double.IsNaN(price) && dic.ContainsKey(QuoteFields.prev_close))
                {
                    price = dic[QuoteFields.prev_close].ValueAsDouble();
                }
            }
            return price;
        }
        #endregion

        #region  临时合约处理所需方法
        /// <summary>
        /// True when expireDate, written as a yyyyMMdd number, is on or before the date
        /// TemporaryLeftDays from now. That covers contracts close to expiry and those already past
        /// it.
        /// </summary>
        public static bool IsTemporaryOption(string expireDate)
        {
            if (string.IsNullOrEmpty(expireDate))
            {
                return false;
            }
            DateTime now = DateTime.Now.AddDays(TemporaryLeftDays);
            // Both dates are compared as yyyyMMdd integers, so numeric order matches date order.
            // Non-numeric expireDate text gives false.
            if (int.TryParse(now.Year.ToString("D4") + now.Month.ToString("D2") + now.Day.ToString("D2"), out int dateValue)
                && int.TryParse(expireDate, out int expireValue))
            {
                if (dateValue >= expireValue)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// 初始化交易期权合约，用来查询标的
        /// </summary>
        /// <returns></returns>
        public static async Task InitTradeOptionContractAsync()
        {
            // The variety data is loaded first, before the cached quote contracts are read.
            await VarietyManager.InitVariety();

            List<ContractInfo> contracts = QuerySupport.ContractInfosFromQuotes;
            contracts = contracts?.FindAll(x => x.ProductClass == ProductClass.Option)?.ToList();
            // The trade contract list is loaded only when the cached quote contracts include no
            // option contract.
            if (contracts == null || !contracts.Any())
            {
                await QuerySupport.InitTradeContractInfos(true, true, true);
            }
        }


        #region OptionCom
        public static Security GetIndexStockSecurity(Security futuresSecurity, out string code)
        {
            code = string.Empty;
            // Works only for an index future whose option list is already cached, for example
            // after GetIndexOptionSecuritiesAsync has run.
            if (futuresSecurity.Market == Markets.IndexFuture && OptionCommon.OptionSecuritiesDic.ContainsKey(futuresSecurity) && OptionCommon.OptionSecuritiesDic[futuresSecurity].Any())
            {
                //中金所
                var futuresSecurityTemp = OptionCommon.OptionSecuritiesDic[futuresSecurity].First();
                // The out code comes from the first cached option, cut to its first six
                // characters. It is set even when the method then returns BadSecurity.
                code = QuerySupport.GetExchangeCode(futuresSecurityTemp);
                if (code.Length >= OptionCodeLength)
                {
                    code = code.Substring(0, 6);
                }

                // The stock underlying is read only from the target cache. No request is made
                // here.
                if (Security.IsGood(futuresSecurityTemp) && OptionTargetSecurityDic.ContainsKey(futuresSecurityTemp))
                {
                    var stockSecurity = OptionTargetSecurityDic[futuresSecurityTemp];
                    if (Security.IsGood(stockSecurity))
                    {
                        return stockSecurity;
                    }
                }
            }

            return Security.BadSecurity;
        }

        public static async Task<List<SecurityMonthModel>> GetFutureSecuritiesWithOptionKind(OptionKind optionKind, Market market)
        {
            if (optionKind == null)
            {
                return new List<SecurityMonthModel>();
            }
            List<SecurityMonthModel> monthModels = new List<SecurityMonthModel>();
            // market must be a key of StocklinkMarketDic, or the indexer throws.
            foreach (var marketStr in OptionCommon.StocklinkMarketDic[market])
            {

                List<KeyValuePair<string, string>> list = await StockLinkClass.GetInstance().GetStockLinkAsync(marketStr);
                var isSerial = OptionCommon.SerialMarkets.Contains(marketStr);

                foreach (var kv in list)
                {
                    // Keys shorter than five characters are skipped. For the rest, the letters
                    // left after removing digits must equal the kind's futures_code.
                    if (kv.Key.Length >= 5)
                    {
                        var kind = Regex.Replace(kv.Key, "[0-9]", "");
                        if (kind.Equals(optionKind.futures_code))
                        {
                            // The first match replaces ShangNengYuan with ShangHaiFutures. The
                            // variable stays replaced for the remaining keys, so all matches are
                            // built on ShangHaiFutures.
                            if (market.Equals(OptionCommon.ShangNengYuan))
                            {
                                market = Markets.ShangHaiFutures;
                            }
                            var security = new Security(market, kv.Key);
                            monthModels.Add(new SecurityMonthModel(security, isSerial));
                        }
                    }
                }
            }

            // Sorted by the security's text. For the same security, the serial entry comes before
            // the normal one.
            monthModels = monthModels.OrderBy(x => x.TarSecurity.ToString()).ThenByDescending(x => x.IsSerial).ToList();
            return monthModels;
        }


        #endregion

        #region 期权交易策略模块

        #region 新行情（订阅 v2 行情） 请求
        /// <summary>
        /// 转换请求字段为v2
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestOptionArgFieldsAsync(IEnumerable<Security> securities, List<QuoteField> fields)
        {
            // Exceptions and timeouts don't fail the call. Whatever responses arrived before the
            // problem are still returned.
            List<DataResponseV2> responseV2List = new List<DataResponseV2>();
            try
            {
                List<QuoteField> extTypeField = new List<QuoteField>();
                List<QuoteField> realV2Fields = new List<QuoteField>();


                // A field can go to either request or to both. A field in neither option list is
                // dropped.
                foreach (var item in fields)
                {
                    if (OptionCommon.OptionExtDataTypeFields.Contains(item))
                    {
                        extTypeField.Add(item);
                    }
                    if (OptionCommon.OptionRealV2Fields.Contains(item))
                    {
                        realV2Fields.Add(item);
                    }
                }

                List<Task<DataResponseV2>> tasksV2Fields = new List<Task<DataResponseV2>>();
                if (extTypeField.Any())
                {
                    // The two requests run one after the other, the extended-type fields first. A
                    // timed-out reply is left out.
                    var extRsp = await DataCenterWrap.RequestOptionArg(securities, extTypeField);
                    if (extRsp != null && !extRsp.IsTimeOutResponse())
                    {
                        responseV2List.AddRange(extRsp);
                    }
                }

                if (realV2Fields.Any())
                {
                    var realRsp = await DataCenterWrap.RequestRealtimeV2(securities, realV2Fields);
                    if (realRsp != null && !realRsp.IsTimeOutResponse())
                    {
                        responseV2List.AddRange(realRsp);
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Logged with its context, and the partial list collected so far is returned.
                APMLogger.AddQuoteExceptionAndLocal(ex, "RequestOptionArgFieldsAsync.OptionCommon", "");
            }

            return responseV2List;

        }

        #endregion

        /// <param name="exePriceStr"></param>
        /// <param name="isAppendA"></param>
        /// <returns></returns>
        public static double GetExercisePrice(string exePriceStr, out bool isAppendA)
        {
            // One trailing "A" is removed before parsing and reported through isAppendA. "3000A"
            // gives 3000 with isAppendA true, and "3000" gives 3000 with isAppendA false.
            if (exePriceStr.EndsWith("A"))
            {
                exePriceStr = exePriceStr.Remove(exePriceStr.Length - 1);
                isAppendA = true;
            }
            else
            {
                isAppendA = false;
            }

            return ((object)exePriceStr).ValueAsDouble();
        }

        /// <summary>
        /// 获取行权价和是否需要添加A
        /// </summary>
        /// <param name="exePriceStr"></param>
        /// <param name="exercisePriceF"></param>
        /// <returns></returns>
        public static bool GetExercisePrice(string exePriceStr, out double priceValue, string exercisePriceF = "F0")
        {
            priceValue = 0;
            // Multi-leg prices are separated by '/'. "3000/3100" returns true with priceValue
            // 3000, because only the first leg's value is kept.
            var exePriceRange = exePriceStr.Split('/');
            if (exePriceRange.Length == 0)
            {
                return false;
            }
            else if (exePriceRange.Length == 1)
            {
                // A single price is parsed with the "A" rule above, and that flag is discarded.
                priceValue = GetExercisePrice(exePriceStr, out var isAppendA);
                return true;
            }

            var checkList = new List<double>();
            foreach (var item in exePriceRange)
            {

                var result = GetExercisePrice(item, out var isAppendA);
                checkList.Add(result);
            }


            priceValue = checkList.FirstOrDefault();
            return true;
        }

        public static double GetExercisePrice(Security optionSecurity, string exePriceStr)
        {

            double exePrice = double.NaN;
            // Strategy securities carry '/'-separated prices, so only they use the range form.
            // Other securities are parsed as one price.
            if (optionSecurity.Market == Markets.OptionStrategy)
            {
                OptionCommon.GetExercisePrice(exePriceStr, out exePrice, "F0");
            }
            else
            {
                exePrice = OptionCommon.GetExercisePrice(exePriceStr, out var isAppendA);
            }

            return exePrice;
        }


        /// <summary>
        /// 获取期权合约部分的最小的行权价格间隔
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static double GetOptionMinPriceStep(Security security)
        {
            // Keyed by the underlying, so security here is the target contract, not an option.
            double minStep = 0.0;
            //基础合约对应行权价列表
            if (OptionCommon.TargetSecurityExePriceListDic.TryGetValue(security, out var exePriceList))
            {
                // Prices are sorted by numeric value, so "950" sorts before "1000". The step is the
                // smallest gap between neighbours in that order, and pairs with an "A" price are
                // skipped.
                var orderExePriceList = exePriceList.OrderBy(x => OptionCommon.GetExercisePrice(x, out bool _)).ToList();
                // Prices {"950","1000","1050A","1100"} give the pairs (950,1000) with a gap of 50,
                // while (1000,1050A) and (1050A,1100) are skipped. The result is 50.
                for (int i = 0; i < orderExePriceList.Count - 1; i++)
                {
                    if (i != orderExePriceList.Count - 1)
                    {
                        var lastPriceS = OptionCommon.GetExercisePrice(orderExePriceList[i], out var isAppendA);
                        if (!isAppendA)
                        {
                            var nextPriceS = OptionCommon.GetExercisePrice(orderExePriceList[i + 1], out var isAppendA3);
                            if (!isAppendA3)
                            {
                                var diff = Math.Abs(nextPriceS - lastPriceS);
                                if (minStep == 0 || diff < minStep)
                                {
                                    minStep = diff;
                                }
                            }
                        }
                    }
                }
            }

            // Rounded to six decimals. The result stays 0 when the underlying has no list, fewer
            // than two prices, or only pairs with an "A" price.
            return minStep = Math.Round(minStep, 6);
        }



        /// <summary>
        /// 应该支持期权合约标的合约
        /// </summary>
        /// <param name="security"></param>
        /// <param name="strategy"></param>
        /// <returns></returns>
        public static async Task<List<OptionStrategySelectModel>> GetOptionStrategyModelsAsync(Security security, OptionStrategy strategy = null)
        {
            List<OptionStrategySelectModel> list = new List<OptionStrategySelectModel>();
            try
            {
                if (Security.IsNullOrBad(security))
                {
                    return list;
                }

                List<bool> tradeDirection = new List<bool>();
                // Buy/sell directions come from the strategy's leg form. They are used only for a
                // single, non-strategy option.
                if (strategy != null && strategy.OptionLegsFormDic.TryGetValue(OptionLegsFormType.TradeDirection, out var tradeDirectsObj))
                {
                    tradeDirection = tradeDirectsObj.Select(item => (bool)item).ToList();
                }


                if (security.Market != Markets.OptionStrategy)
                {
                    // The call flag and exercise price come from the caches or from a realtime
                    // request. If either is null, .Value throws, and the catch below returns the
                    // empty list.
                    var callFlag = await OptionCommon.GetSecurityCallPutFlag(security);
                    var exePrice = await OptionCommon.GetSecurityExecutePrice(security);
                    var targetSecurity = await OptionCommon.GetTargetSecurityAsync(security);
                    var isAppendA = false;
                    // The "A" flag is set only when OptionExePriceDicAppendADic already has an
                    // entry for the security ending in "A". This method never fills that
                    // dictionary.
                    if (OptionCommon.OptionExePriceDicAppendADic.ContainsKey(security) && OptionCommon.OptionExePriceDicAppendADic[security].EndsWith("A"))
                    {
                        isAppendA = true;
                    }

                    // With no direction supplied, the single option defaults to buy.
                    var isBuy = tradeDirection.Count >= 1 ? tradeDirection[0] : true;

                    list.Add(new OptionStrategySelectModel()
                    {
                        IsBuy = isBuy,
                        IsCall = callFlag.Value,
                        ExecutePrice = exePrice.Value,
                        OptionSecurity = security,
                        TargetSecurity = targetSecurity,
                        IsAppendA = isAppendA,
                    });
                }
                else
                {
                    // A strategy code is a comma-separated list of "market:code:quantity" legs. A
                    // positive quantity is a buy, a negative one is a sell, and zero skips the
                    // leg.
                    var optionCodes = security.Code.ToString().Split(',');
                    foreach (var optionCode in optionCodes)
                    {
                        var optionArr = optionCode.Split(':');
                        if (optionArr.Length == 3)
                        {
                            var num = optionArr[2].ValueAsInt32();
                            var sec = new Security(optionArr[0], optionArr[1]);
                            if (Security.IsGood(sec) && num != 0)
                            {
                                var isBuy = num > 0;
                                var callFlag = await OptionCommon.GetSecurityCallPutFlag(sec);
                                var exePrice = await OptionCommon.GetSecurityExecutePrice(sec);
                                var targetSecurity = await OptionCommon.GetTargetSecurityAsync(sec);
                                var isAppendA = false;
                                if (OptionCommon.OptionExePriceDicAppendADic.ContainsKey(sec) && OptionCommon.OptionExePriceDicAppendADic[sec].EndsWith("A"))
                                {
                                    isAppendA = true;
                                }
                                // Unlike the single-option case, a leg without a call flag or
                                // price is skipped instead of ending the whole list.
                                if (callFlag.HasValue && exePrice.HasValue)
                                {
                                    list.Add(new OptionStrategySelectModel()
                                    {
                                        IsBuy = isBuy,
                                        IsCall = callFlag.Value,
                                        ExecutePrice = exePrice.Value,
                                        OptionSecurity = sec,
                                        TargetSecurity = targetSecurity,
                                        IsAppendA = isAppendA,
                                    });


                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with its context. Legs added before the exception are still returned.
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionCommon.GetOptionStrategyModelsAsync", "");
            }

            return list;

        }
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<Security> ConvertToNormalSecurity(Security security, bool convertToOption = true)
        {
            // Only strategy securities are converted. Any other security, and any strategy whose
            // code does not split into at least two parts, is returned unchanged.
            if (!Security.IsNullOrBad(security) && security.Market == Markets.OptionStrategy && !string.IsNullOrEmpty(security.Code.ToString()))
            {
                // Only the first two parts are used. For "m1:c1:1,m2:c2:-1" this is market "m1"
                // and code "c1", so only the first leg is converted.
                var codeStr = security.Code.ToString().Split(':');
                if (codeStr.Length >= 2)
                {
                    var market = codeStr[0];
                    var code = codeStr[1];

                    var originalDestSecurity = new Security(market, code);
                    // With convertToOption true, the leg's option is returned. Otherwise the
                    // option's target is returned, or the strategy itself when no good target is
                    // found.
                    if (convertToOption && originalDestSecurity.Market != Markets.OptionStrategy && originalDestSecurity.Market.IsOption())
                    {
                        return originalDestSecurity;
                    }
                    if (originalDestSecurity.Market != Markets.OptionStrategy && originalDestSecurity.Market.IsOption())
                    {
                        //需要返回基础合约
                        var destSecurity = await OptionCommon.GetTargetSecurityAsync(originalDestSecurity);
                        if (!Security.IsNullOrBad(destSecurity))
                        {
                            return destSecurity;
                        }
                    }
                }
            }
            return security;
        }

        #endregion

        /// <summary>
        /// The option grids' form of setting a paint grid's board with its cached header columns:
        /// the board first (which loads its default columns), then the cached columns in their place.
        /// </summary>
        public static void SetBoardType(this IBoardTypeSettable grid, GridIdentity type, List<RelatedQuotationDefinition> headList)
        {
            // The board must be set first. The cached columns written after it then replace the
            // default ones.
            grid.SetBoardType(type);
            // Each saved column id is cast to uint and resolved as a quote field. If the grid is
            // not an ISecurityGridViewInterface, the columns are skipped without an error.
            var fields = headList.Select(d => (Field)QuoteFieldExtension.GetQuoteField((uint)d.id)).ToList();
            (grid as ISecurityGridViewInterface)?.SetGridColumnHeader(fields, false, true);
        }
    }

}
