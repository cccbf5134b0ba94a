/*
 * Supplies, for each quotation page key, the sets of indicator names offered on trend, candle and
 * tick charts. A lazily created single instance fills three dictionaries once, in its constructor.
 * The candle table's Bonds and Fund entries depend on the current token's Level-2 flag at that
 * moment. The three public getters look the page key up and return the stored set, or a new empty
 * set when the key is absent. Candle lookups for IndexFuture, FuturesIndexContract and SHSZ have
 * no stored entry, so each call reads a per-account ini file and falls back to built-in default
 * sets when the file yields no ordinary indicator.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using System.IO;
using Weldalio.UI;
using Serilog.Core;
using Weldalio.Util;
using System.Security.Policy;
using Newtonsoft.Json;

namespace Weldalio.Common
{
    /// <summary>
    /// Callers reach the class only through Instance, because the constructor is private. The three
    /// dictionaries are cleared and filled only by the Init methods, which run only from the
    /// constructor, so the tables keep the shape they had at construction for as long as the
    /// instance exists. The sets inside them are ordinary mutable HashSets handed out by reference.
    /// </summary>
    public class IndicatorConfigManager
    {
        #region 实例
        /// <summary>
        /// Stays null until the first read of Instance and is never reset afterwards, so one
        /// object, with one set of tables, serves every caller.
        /// </summary>
        private static IndicatorConfigManager _manager = null;
        /// <summary>
        /// Guards only the creation step. Two threads that both see a null _manager cannot each
        /// build an instance, because only one of them at a time can get past this lock.
        /// </summary>
        private static object _lock = new object();//实例lock
        /// <summary>
        /// The first read runs the constructor, and with it all three table builders. It must
        /// therefore come after the current token is available, because the constructor reads that
        /// token's Level-2 flag to choose the Bonds and Fund candle sets.
        /// </summary>
        public static IndicatorConfigManager Instance
        {
            get
            {
                // This unlocked check lets every read after the first return at once, without
                // taking the lock.
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        // Checked a second time inside the lock because another thread may have
                        // created the instance while this one waited. Without it, a second
                        // instance with its own freshly built tables would replace the first.
                        if (_manager == null)
                        {
                            // Runs the private constructor, which fills the trend, candle and tick
                            // tables in that order before the reference is published here.
                            _manager = new IndicatorConfigManager();
                        }
                    }
                }
                // Every later read returns this same object.
                return _manager;
            }
        }

        #endregion

        #region 配置信息

        /// <summary>
        /// Filled by InitTrendIndicatorDic with nineteen pages, SHSZ and both index-future pages
        /// among them. A trend lookup never reaches the ini file; it is a plain table lookup.
        /// </summary>
        private Dictionary<string, HashSet<string>> _trendIndicatorsDic = new Dictionary<string, HashSet<string>>();//key:pagename,value：trendindicator
        /// <summary>
        /// Filled by InitCandleIndicatorDic. It holds no entry for IndexFuture,
        /// FuturesIndexContract or SHSZ, and that absence is what sends those three pages down the
        /// ini-file path in GetCandleIndicators. Adding an entry for one of them here would stop
        /// its file from ever being read.
        /// </summary>
        private Dictionary<string, HashSet<string>> _candleIndicatorsDic = new Dictionary<string, HashSet<string>>();//key:pagename,value：candleindicator
        /// <summary>
        /// Holds entries only for GoldSpot, IndexFuture and FuturesIndexContract, so any other page
        /// gets an empty tick set.
        /// </summary>
        private Dictionary<string, HashSet<string>> _tickIndicatorsDic = new Dictionary<string, HashSet<string>>();//key:pagename,value：tickindicator

        
        #endregion

        #region 构造

        /// <summary>
        /// 构造函数
        /// </summary>
        private IndicatorConfigManager()
        {
            // The three builders touch separate dictionaries, so their order among themselves does
            // not change the result. Each clears its dictionary and then adds one entry per page.
            // Dictionary.Add throws ArgumentException if two page-key constants share a value;
            // that would make the constructor, and so the first read of Instance, fail.
            InitTrendIndicatorDic();
            // This is the only builder whose output depends on the Level-2 flag. The flag is read
            // once during this call, so a later change in the token's flag does not alter the
            // stored Bonds and Fund candle entries.
            InitCandleIndicatorDic();
            // The smallest table: three pages with two tick indicators each.
            InitTickIndicatorDic();
        }        

        #endregion

        #region 公开方法

        /// <summary>
        /// Returns the stored set itself, not a copy, so a caller that adds or removes names
        /// changes what every later caller sees for that page. pageName must not be null, because
        /// Dictionary.TryGetValue throws ArgumentNullException for a null key.
        /// </summary>
        public HashSet<string> GetTrendIndicators(string pageName)
        {
            // Placeholder for the out argument; TryGetValue overwrites it whether or not the key
            // is found.
            HashSet<string> list = null;
            if(_trendIndicatorsDic.TryGetValue(pageName,out list))
            {
                return list;
            }
            // A new empty set is built for each miss, so one caller changing it never affects
            // another. Unknown keys and differently cased keys both end up here, since the
            // dictionary uses the default ordinal comparer.
            return new HashSet<string>();
        }
        /// <summary>
        /// Resolution order: the stored table first, then the ini/default path for the three pages
        /// the table lacks, then an empty set. For example, Block is found and its shared stored
        /// set is returned at once; SHSZ misses, so a new set is built from the ini file or the
        /// defaults; an unknown key gets a new empty set.
        /// </summary>
        public HashSet<string> GetCandleIndicators(string pageName)
        {
            HashSet<string> list = null;
            if(_candleIndicatorsDic.TryGetValue(pageName,out list))
            {
                // A stored entry always wins, so for any page in the table the ini file is not
                // consulted at all.
                return list;
            }
            // These three keys are exactly the ones absent from _candleIndicatorsDic, so this
            // branch is the only way they get candle sets. string.Equals here is ordinal and
            // case-sensitive, so the key must match the constant exactly; a null pageName would
            // already have thrown in TryGetValue.
            if(pageName.Equals(QuotationLayoutKeys.IndexFuture) || pageName.Equals(QuotationLayoutKeys.FuturesIndexContract) || pageName.Equals(QuotationLayoutKeys.SHSZ))
            {
                // Not cached: every call rereads the account's ini file and builds a new set, so a
                // change to the file takes effect on the next call. Callers may modify the result
                // freely, without affecting anyone else.
                return GetCandleIndicatorsByPageName(pageName);
            }
            // Any other page absent from the candle table ends here with a fresh empty set.
            return new HashSet<string>();
        }
        /// <summary>
        /// Works like GetTrendIndicators: a hit returns the shared stored set, a miss returns a new
        /// empty one, and a null key throws in TryGetValue.
        /// </summary>
        public HashSet<string> GetTickIndicators(string pageName)
        {
            HashSet<string> list = null;
            // Only GoldSpot, IndexFuture and FuturesIndexContract can hit here.
            if (_tickIndicatorsDic.TryGetValue(pageName, out list))
            {
                return list;
            }
            return new HashSet<string>();
        }

        #endregion

        #region 内部

        /// <summary>
        /// Builds the candle set for one page from the current account's ini file. It reads the
        /// section named after the page, then the Default section, and switches to built-in
        /// defaults when neither yields an ordinary indicator. The fallback below handles only
        /// IndexFuture, FuturesIndexContract and SHSZ, so any other name gets only what the file
        /// lists, or an empty set.
        /// </summary>
        private HashSet<string> GetCandleIndicatorsByPageName(string pageName)
        {
            // Starts empty. On the fallback path it is replaced outright, and at that point it is
            // still empty, so names from the file and default names never mix in one result.
            HashSet<string> result = new HashSet<string>();
            // Becomes true only when at least one non-empty token other than the CFQSet key has
            // been added. It alone decides whether the built-in defaults are used.
            bool useIniIndicators = false;
            // Records that the file listed the CFQSet key. That key is held back from the result
            // during the scan and is put back afterwards only for SHSZ.
            bool useCfq = false;//是否有复权K线指标
            // Taken from the token current at call time, so after a change of logged-in account
            // the next call reads that account's file.
            string account = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
            // The file name is the same for all three pages; the page only selects the section
            // read from it. The path is joined by plain string concatenation onto the application
            // base directory, with backslashes written directly into the literal.
            string iniFile = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\index_setting\\index_show_futures.ini";
            // A missing file is not an error. The ini branch is skipped, useIniIndicators stays
            // false, and the built-in defaults below decide the result.
            if (System.IO.File.Exists(iniFile))
            {
                // Parses the whole file again on each call into a lookup that the two reads below
                // query. The flag passed is a WeldalioHelper option; its effect on section and key
                // names is defined in that helper.
                var iniDic = WeldalioHelper.ParseIniFile(iniFile, Weldalio.Util.ParseIniFlag.SectionKeyUpper);
                // Reads key Candle from the section named by the page key. The empty-string
                // default is returned when that section or key is absent.
                string indicatorString = ini_file.GetPrivateProfileString(iniDic, pageName, "Candle", "");
                // An absent or empty value for the page falls through to the shared Default
                // section.
                if (string.IsNullOrEmpty(indicatorString))
                {
                    // Default is consulted only when the page section gave nothing. A page section
                    // that lists anything therefore overrides Default entirely, even when all it
                    // lists is the CFQSet key; in that case the built-in defaults, not Default,
                    // end up being used.
                    indicatorString = ini_file.GetPrivateProfileString(iniDic, "Default", "Candle", "");
                }
                // A value made only of spaces passes this check. After the spaces are removed it
                // splits into one empty token, adds nothing, and so leads to the built-in
                // defaults.
                if (!string.IsNullOrEmpty(indicatorString))
                {
                    // Removes every space character, including spaces inside names, so a spaced
                    // list and an unspaced list give the same tokens. Tabs and other whitespace
                    // are left as they are, and a name that itself contains a space cannot be
                    // matched as written.
                    indicatorString = indicatorString.Replace(" ","");
                    // Worked example: the value "X, Y,,Z" becomes "X,Y,,Z" and splits into X, Y,
                    // an empty token and Z. The empty token is skipped below, giving {X, Y, Z}. A
                    // repeated name such as "X,X" yields a single X, because the result is a
                    // HashSet.
                    string[] indicators = indicatorString.Split(',');
                    foreach (string s in indicators)
                    {
                        // Skips the empty tokens produced by doubled, leading or trailing commas.
                        if (!string.IsNullOrEmpty(s))
                        {
                            // An ordinal, case-sensitive match against the CFQSet key. A matching
                            // token is never added inside this loop.
                            if (s.Equals(indictorskeys.CandleCFQSet))//是否存在复权线
                            {
                                useCfq = true;
                                // The continue keeps the CFQSet token from setting
                                // useIniIndicators. A list holding only that key, with or without
                                // empty tokens, therefore still falls back to the defaults, and
                                // for SHSZ those defaults include CFQSet anyway.
                                continue;
                            }
                            // Tokens are not checked against any list of known indicators.
                            // Whatever name the file gives is passed on to the caller as written,
                            // after space removal.
                            result.Add(s);
                            // A single ordinary token is enough to suppress the defaults, so a
                            // file listing one name yields a one-name set for that page.
                            useIniIndicators = true;//有匹配成功的指标，一定存在于下方指标中
                        }
                    }
                    // Only SHSZ gets the CFQSet key back, and only when the file also listed an
                    // ordinary name; on the two futures pages it is dropped. Example: for SHSZ the
                    // value "X,<CFQSet key>" gives {X, CFQSet}, while for IndexFuture the same
                    // value gives {X}.
                    if (pageName.Equals(QuotationLayoutKeys.SHSZ) && useIniIndicators && useCfq)
                    {
                        // Added after the loop, so its presence never influenced the decision to
                        // use the file's list.
                        result.Add(indictorskeys.CandleCFQSet);//沪深页的复权线不需要指标配置控制，但需要活跃指标控制
                    }
                }
            }
            //说明初始化使用配置指标失败，采用默认设置指标
            if (!useIniIndicators)
            {
                // Reached when the file is missing, when both sections are empty, or when the
                // value holds only spaces, empty tokens and the CFQSet key. The two futures pages
                // share one default list.
                if (pageName.Equals(QuotationLayoutKeys.IndexFuture) || pageName.Equals(QuotationLayoutKeys.FuturesIndexContract))
                {
                    // The helper builds a new set on every call, so the addition below never leaks
                    // into later defaults or into FuturesIndexContract's result.
                    result = GetDefualtFutureCandleIndicators(pageName);
                    // Only IndexFuture gets CandleTASVolumePack, which the shared futures list
                    // does not contain. It is added only on this fallback path, so an ini list for
                    // IndexFuture includes it only if the file names it.
                    if (pageName.Equals(QuotationLayoutKeys.IndexFuture))
                    {
                        // HashSet.Add would already ignore a duplicate, so this check only skips a
                        // call that would do nothing.
                        if (!result.Contains(indictorskeys.CandleTASVolumePack))
                        {
                            result.Add(indictorskeys.CandleTASVolumePack);
                        }
                    }
                }
                else if (pageName.Equals(QuotationLayoutKeys.SHSZ))
                {
                    // The Level-2 flag is read from the current token at call time here, unlike
                    // the candle table, where it was read once at construction. A change in the
                    // flag therefore changes the SHSZ defaults on the next call.
                    if (Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport.IsLevel2)
                    {
                        // The Level-2 default list is the non-Level-2 list with
                        // CandleFundBarginHuntingPack and CandleCapitalWarehousePack added;
                        // nothing from the other list is removed.
                        result = GetDefualtChinaL2CandleIndicators(pageName);
                    }
                    else
                    {
                        // Used whenever the current token lacks the Level-2 flag.
                        result = GetDefualtChinaCandleIndicators(pageName);
                    }
                }
            }
            // For a page other than the three handled above that has no usable ini list, this is
            // still the empty set created at the start.
            return result;
        }
        /// <summary>
        /// 股指期货默认的df、rb买卖力道指标
        /// </summary>
        private HashSet<string> GetDefualtFutureCandleIndicators(string pageName)
        {
            // Shared by IndexFuture and FuturesIndexContract; pageName is not read, so both pages
            // get identical sets before the caller adds IndexFuture's extra entry. Unlike the SHSZ
            // lists, it has no CFQSet entry and carries the position, basis and other futures
            // packs. HashSet enumeration order is not defined by the collection, so the listing
            // order here promises nothing about display order.
            return new HashSet<string>()
            {
                indictorskeys.CandlePack,
                indictorskeys.CandlePositionPack,
                indictorskeys.candle_volume_pack,
                indictorskeys.CandleFutureQZXPack,
                indictorskeys.candle_amount_pack,
                indictorskeys.CandleBasisPack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack,
                indictorskeys.CandleKDPack,
                indictorskeys.CandleMTMPack,
                indictorskeys.CandlePSYPack,
                indictorskeys.CandleARBRPack,
                indictorskeys.CandleROCPack,
                indictorskeys.CandleADTMPack,
                indictorskeys.CandleATRPack,
                indictorskeys.CandleB3612Pack,
                indictorskeys.CandleCRPack,
                indictorskeys.CandleDBCDPack,
                indictorskeys.CandleDDIPack,
                indictorskeys.CandleMIPack,
                indictorskeys.CandleMICDPack,
                indictorskeys.CandleQHLSRPack,
                indictorskeys.CandleRCPack,
                indictorskeys.CandleRCCDPack,
                indictorskeys.CandleSRDMPack,
                indictorskeys.CandleZDZBPack,
                indictorskeys.CandleShortLinePack,
                indictorskeys.CandleLongLinePack,
                indictorskeys.CandleMainSarPack
            };            
        }
        /// <summary>
        /// 沪深页默认K线指标
        /// </summary>
        private HashSet<string> GetDefualtChinaCandleIndicators(string pageName)
        {
            // Non-Level-2 SHSZ defaults. Along with the Level-2 list below, it mixes key constants
            // with three string literals, DMA, SAR and a Chinese name, and these must match the
            // consuming code's names exactly because no constant ties them together. CFQSet is
            // included, so an SHSZ user without a usable ini list always gets it.
            return new HashSet<string>()
            {
                indictorskeys.CandlePack,
                indictorskeys.CandleCFQSet,
                indictorskeys.candle_volume_pack,
                indictorskeys.candle_amount_pack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleWuXianPu,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleLgtMoneyPack,
                indictorskeys.CandleLgtPositionPack,
                indictorskeys.CandleMainPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack,
                "DMA",
                "SAR",
                "融资融券",
                indictorskeys.CandleOBV_Pack,
                indictorskeys.CandleMainSarPack
                
                
            };
        }
        /// <summary>
        /// 沪深行情L2，默认画线指标中的筹码分布换成资金围歼
        /// 其他都一样
        /// </summary>
        private HashSet<string> GetDefualtChinaL2CandleIndicators(string pageName)
        {
            // Identical to the non-Level-2 list except for CandleFundBarginHuntingPack and
            // CandleCapitalWarehousePack, inserted after CandleExpmaPack. A change to one SHSZ
            // list usually needs the same change in the other, or the two tiers will differ in
            // more than those two packs.
            return new HashSet<string>()
            {
                indictorskeys.CandlePack,
                indictorskeys.CandleCFQSet,
                indictorskeys.candle_volume_pack,
                indictorskeys.candle_amount_pack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleWuXianPu,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleLgtMoneyPack,
                indictorskeys.CandleLgtPositionPack,
                indictorskeys.CandleMainPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleFundBarginHuntingPack,
                indictorskeys.CandleCapitalWarehousePack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack,
                "DMA",
                "SAR",
                "融资融券",
                indictorskeys.CandleOBV_Pack,
                indictorskeys.CandleMainSarPack
                
            };
        }
        #endregion

        #region 分页面指标初始化
        /// <summary>
        /// Fills the trend table with nineteen pages, each mapped to its own fixed set, and every
        /// set contains TrendAndMaPack. Exchange is the only page with BeatPack and one of two
        /// without VolumePack. IndexFuture alone adds TASVolumePack and BigVolumePack. LondonGold,
        /// Bonds and Fund get two entries each.
        /// </summary>
        private void InitTrendIndicatorDic()
        {
            var L2Auth = Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport.IsLevel2;

            // Clearing first means the Add calls below cannot collide with old entries; only two
            // page constants with equal values could make one of them throw.
            _trendIndicatorsDic.Clear();
            //题材板块 SNameABC04F30
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Block, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //昨日涨停 SNameABC04F4B
            _trendIndicatorsDic.Add(QuotationLayoutKeys.YesterdayUpperBlock, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });
            //交易所行情
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Exchange, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.BeatPack,
                                                        indictorskeys.MacdPack,                                                                                          
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //贵金属行情
            _trendIndicatorsDic.Add(QuotationLayoutKeys.GoldSpot, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //期指行情
            _trendIndicatorsDic.Add(QuotationLayoutKeys.IndexFuture, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.PositionPack,
                                                        indictorskeys.TASVolumePack,
                                                        indictorskeys.BigVolumePack,
                                                        indictorskeys.FutureQZXVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack

                                                    });
            //期指行情(近月远月)
            _trendIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndex, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //全球指数
            _trendIndicatorsDic.Add(QuotationLayoutKeys.global, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //港股行情
            _trendIndicatorsDic.Add(QuotationLayoutKeys.hongkong, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });

            //指数行情
            _trendIndicatorsDic.Add(QuotationLayoutKeys.INDEX, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //股指期货合约
            _trendIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndexContract, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.PositionPack,
                                                        indictorskeys.FutureQZXVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //LondonGold
            _trendIndicatorsDic.Add(QuotationLayoutKeys.LondonGold, new HashSet<string>() 
                                                    {
                                                        indictorskeys.TrendAndMaPack,                                                       
                                                        indictorskeys.MacdPack
                                                    });
            //新三板，指数
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoardIndex, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });
            //新三板，股票
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoard, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });     
            //新三板,协议
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoardT, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });   
            //债券
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Bonds, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack
                                                    });       
            //基金
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Fund, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack
                                                    });
            //沪深页
            _trendIndicatorsDic.Add(QuotationLayoutKeys.SHSZ, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.YestodayVolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack,
                                                        indictorskeys.Trend9ZhuanPack
                                                    });
            //英股
            _trendIndicatorsDic.Add(QuotationLayoutKeys.UK, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });
            //美股
            _trendIndicatorsDic.Add(QuotationLayoutKeys.USA, new HashSet<string>()
                                                    {
                                                        indictorskeys.TrendAndMaPack,
                                                        indictorskeys.VolumePack,
                                                        indictorskeys.MacdPack,
                                                        indictorskeys.KdjPack,
                                                        indictorskeys.RsiPack
                                                    });
        }
        /// <summary>
        /// Fills the candle table for sixteen pages: fourteen fixed entries, then Bonds and Fund
        /// chosen by the Level-2 flag. IndexFuture, FuturesIndexContract and SHSZ are not added,
        /// and their absence is what sends them to the ini path. CFQSet appears for hongkong, the
        /// two NewThreeBoard stock pages, UK and USA. CandleSCQXPack appears only for INDEX.
        /// </summary>
        private void InitCandleIndicatorDic()
        {
            // Read once here. Because the instance is built only once, this value fixes the Bonds
            // and Fund entries for as long as the instance exists.
            var L2Auth = Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport.IsLevel2;

            // Starting from an empty dictionary keeps every Add below from meeting an existing
            // key.
            _candleIndicatorsDic.Clear();
            //题材板块 SNameABC04F30
            _candleIndicatorsDic.Add(QuotationLayoutKeys.Block, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });     
            //昨日涨停 SNameABC04F4B
            _candleIndicatorsDic.Add(QuotationLayoutKeys.YesterdayUpperBlock, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //交易所行情
            _candleIndicatorsDic.Add(QuotationLayoutKeys.Exchange, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,                                                        
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //贵金属行情
            _candleIndicatorsDic.Add(QuotationLayoutKeys.GoldSpot, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandlePositionPack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleOBV_Pack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //期指行情(近月远月)
            _candleIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndex, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });           
            //全球指数
            _candleIndicatorsDic.Add(QuotationLayoutKeys.global, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack

                                                    });  
            //港股行情
            _candleIndicatorsDic.Add(QuotationLayoutKeys.hongkong, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.CandlePositionPack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });  

            //指数行情
            _candleIndicatorsDic.Add(QuotationLayoutKeys.INDEX, new HashSet<string>() 
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,                                                        
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleSCQXPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleOBV_Pack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //LondonGold
            _candleIndicatorsDic.Add(QuotationLayoutKeys.LondonGold, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //新三板、指数
            _candleIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoardIndex, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //新三板、股票
            _candleIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoard, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //新三板、协议
            _candleIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoardT, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //英股
            _candleIndicatorsDic.Add(QuotationLayoutKeys.UK, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            //美股
            _candleIndicatorsDic.Add(QuotationLayoutKeys.USA, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });

            // Level-2 Bonds adds CFQSet, CandleFundBarginHuntingPack and
            // CandleCapitalWarehousePack to the other Bonds list, and both Bonds lists keep OBV.
            // Level-2 Fund gains the same two packs but lacks CFQSet, which the non-Level-2 Fund
            // list has.
            if (L2Auth)
            {
                // Example: with the flag true at construction, the Bonds candle set contains
                // CFQSet; with it false at that moment, the set omits CFQSet, however the flag
                // changes later.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Bonds, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleFundBarginHuntingPack,
                                                        indictorskeys.CandleCapitalWarehousePack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleOBV_Pack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
                // Neither Fund list has candle_amount_pack, while both Bonds lists do.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Fund, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,                                                       
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleFundBarginHuntingPack,
                                                        indictorskeys.CandleCapitalWarehousePack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            }
            else
            {
                // Non-Level-2 Bonds: the Level-2 Bonds entries minus CFQSet and the two Level-2
                // packs, in the same order.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Bonds, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.candle_volume_pack,
                                                        indictorskeys.candle_amount_pack,
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleOBV_Pack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
                // Non-Level-2 Fund: the Level-2 Fund entries minus the two Level-2 packs, with
                // CFQSet added after CandlePack.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Fund, new HashSet<string>()
                                                    {
                                                        indictorskeys.CandlePack,
                                                        indictorskeys.CandleCFQSet,
                                                        indictorskeys.candle_volume_pack,                                                        
                                                        indictorskeys.CandleMaPack,
                                                        indictorskeys.CandleMacdPack,
                                                        indictorskeys.CandleKdjPack,
                                                        indictorskeys.CandleBollPack,
                                                        indictorskeys.Candle9ZhuanPack,
                                                        indictorskeys.CandleBbiPack,
                                                        indictorskeys.CandleDkxPack,
                                                        indictorskeys.CandleRsiPack,
                                                        indictorskeys.CandleBiasPack,
                                                        indictorskeys.CandleExpmaPack,
                                                        indictorskeys.CandleWrPack,
                                                        indictorskeys.CandleAsiPack,
                                                        indictorskeys.CandleVrPack,
                                                        indictorskeys.CandleCciPack,
                                                        indictorskeys.CandleEnePack,
                                                        indictorskeys.CandleDmiPack,
                                                        indictorskeys.CandleMainSarPack
                                                    });
            }        
            
        }
        /// <summary>
        /// Fills the tick table with the same two names, TickPack and TickVolumePack, for GoldSpot,
        /// IndexFuture and FuturesIndexContract. Each page gets its own set object, so a caller
        /// that changes one page's tick set leaves the other two untouched.
        /// </summary>
        private void InitTickIndicatorDic()
        {
            // Cleared before filling, as with the other two tables. This table does not depend on
            // the Level-2 flag or on any ini file.
            _tickIndicatorsDic.Clear();

            //贵金属行情
            _tickIndicatorsDic.Add(QuotationLayoutKeys.GoldSpot, new HashSet<string>()
                                                    {
                                                        indictorskeys.TickPack,
                                                        indictorskeys.TickVolumePack
                                                    });

            //期指行情
            _tickIndicatorsDic.Add(QuotationLayoutKeys.IndexFuture, new HashSet<string>()
                                                    {
                                                        indictorskeys.TickPack,
                                                        indictorskeys.TickVolumePack
                                                    });

            //股指期货行情
            _tickIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndexContract, new HashSet<string>()
                                                    {
                                                        indictorskeys.TickPack,
                                                        indictorskeys.TickVolumePack
                                                    });

        }
        #endregion
    }
}
