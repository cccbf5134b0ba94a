/*
 * Keeps, for each quotation page key, the sets of indicator identifiers offered on trend, candle
 * and tick charts; the single shared instance builds all three maps in its constructor. Trend sets
 * are fixed at that point, pass through a configured blacklist, and are read without locking.
 * Candle sets are guarded by the static lock: GetCandleIndicators returns a cached set, or, for
 * SHSZ and the two futures keys when nothing is cached, builds a list from the current account's
 * index_show.ini and falls back to built-in defaults chosen by the IsLevel2 check.
 * ClearCandleCache and RefreshCandleCacheSync drop or rebuild a cached candle entry so later reads
 * see a changed file. The constructor and the file path both read NewProtocol.CurrentToken, so a
 * token must exist before Instance is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 指标配置管理
    /// </summary>
    public class IndicatorConfigManager
    {
        #region 私有字段
        /// <summary>
        /// Trend sets keyed by page key. InitTrendIndicatorDic fills this map and then replaces it
        /// with a blacklist-filtered copy; after construction nothing in this file writes to it,
        /// which is why GetTrendIndicators reads it without the lock.
        /// </summary>
        private Dictionary<string, HashSet<string>> _trendIndicatorsDic = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Candle sets keyed by page key. Outside construction every read and write happens under
        /// _lock, because RefreshCandleCacheSync and ClearCandleCache change entries while
        /// GetCandleIndicators may be reading. SHSZ and FuturesIndexContract have no entry until
        /// RefreshCandleCacheSync stores one.
        /// </summary>
        private Dictionary<string, HashSet<string>> _candleIndicatorsDic = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Tick sets for GoldSpot, IndexFuture and FuturesIndexContract only; InitTickIndicatorDic
        /// is the only code in this file that writes to this map.
        /// </summary>
        private Dictionary<string, HashSet<string>> _tickIndicatorsDic = new Dictionary<string, HashSet<string>>();
        #endregion

        #region 单例

        /// <summary>
        /// One static lock does two jobs: it serializes creation of the singleton and guards
        /// _candleIndicatorsDic. The constructor runs inside this lock, so candle initialization is
        /// covered as well.
        /// </summary>
        private static object _lock = new object();
        private static IndicatorConfigManager _manager;
        /// <summary>
        /// Double-checked creation: the outer null test skips locking once the instance exists, and
        /// the inner test stops a thread that waited on the lock from building a second instance.
        /// The first access runs the constructor, which calls IsLevel2 on the current token, so
        /// Instance must not be touched before a token exists.
        /// </summary>
        public static IndicatorConfigManager Instance
        {
            get
            {
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        if (_manager == null)
                        {
                            _manager = new IndicatorConfigManager();
                        }
                    }
                }
                return _manager;
            }
        }

        
        /// <summary>
        /// Private, so Instance is the only way to obtain the object. The three maps are filled
        /// here once for the life of the singleton, so the IsLevel2 result seen at this moment
        /// fixes the trend set for SHSZ and the candle sets for Bonds, Fund, REITs and USTM.
        /// </summary>
        private IndicatorConfigManager()
        {
            // The three steps are independent, each filling its own map; only the trend step
            // applies the blacklist, so candle and tick sets keep every built-in identifier.
            InitTrendIndicatorDic();
            InitCandleIndicatorDic();
            InitTickIndicatorDic();
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 清理K线指标配置的缓存
        /// </summary>
        public void ClearCandleCache()
        {
            lock (_lock)
            {
                // Only the SHSZ entry goes; other pages keep their built-in sets. Afterwards
                // GetCandleIndicators(SHSZ) finds no entry and rebuilds the list from the ini file
                // on every call until RefreshCandleCacheSync stores one again. Remove on a missing
                // key just returns false, so a second call changes nothing.
                _candleIndicatorsDic.Remove(QuotationLayoutKeys.SHSZ);
            }
        }

        /// <summary>
        /// 同步刷新K线指标配置的缓存.（因为清理后 快捷栏会先获取指标，导致快捷栏读取的缓存是老的，暂时先这样刷新。后面默认K线优化了再优化）
        /// </summary>
        public void RefreshCandleCacheSync(string pageName=null)
        {
            // A null page name means SHSZ, the same entry ClearCandleCache removes.
            if (pageName == null)
            {
                pageName = QuotationLayoutKeys.SHSZ;
            }
            // The rebuild runs while _lock is held, so GetCandleIndicators callers wait until the
            // file has been read and the new set stored, and never find the entry missing halfway
            // through. The ini read and parse therefore run inside the lock too.
            lock (_lock)
            {
                // If GetCandleIndicatorList throws, the entry stays removed and the page falls
                // back to the uncached path in GetCandleIndicators. When the build succeeds, the
                // indexer assignment below would replace an existing entry even without this
                // removal.
                _candleIndicatorsDic.Remove(pageName);
                // Wrapping in a HashSet drops duplicates, such as a pack that ModifyIfUserFirstRun
                // inserts when the user's list already holds it. For a page other than SHSZ,
                // IndexFuture and FuturesIndexContract with no usable user entry the list is
                // empty, so an empty set replaces the built-in one.
                var set = new HashSet<string>(GetCandleIndicatorList(pageName));
                // Stored even when empty, so later reads hit the cache and skip the file until the
                // next clear or refresh.
                _candleIndicatorsDic[pageName] = set;
            }
        }

        /// <summary>
        /// 获取分时指标集
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public HashSet<string> GetTrendIndicators(string pageName)
        {
            // No lock is taken, which holds only because this map is not written after
            // construction. The stored set itself is returned, so a caller that adds or removes
            // items changes what every later caller gets; an unknown page gets a new empty set. A
            // null pageName makes TryGetValue throw ArgumentNullException.
            return _trendIndicatorsDic.TryGetValue(pageName, out var set) ? set : new HashSet<string>();
        }

        /// <summary>
        /// 获取Ｋ线指标集
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public HashSet<string> GetCandleIndicators(string pageName)
        {
            HashSet<string> set;
            // Only the cache lookup is locked; the fallback build below runs outside the lock, so
            // two callers may each build and receive their own list for the same page.
            lock (_lock)
            {
                // A hit covers every page added in InitCandleIndicatorDic, including IndexFuture,
                // plus whatever RefreshCandleCacheSync has stored. Cached sets are returned by
                // reference, so all callers share them.
                if (_candleIndicatorsDic.TryGetValue(pageName, out set))
                {
                    return set;
                }
            }
            // Only these three pages get a computed set when nothing is cached, and the result is
            // not stored, so the ini file is read again on each call. After construction this path
            // serves SHSZ and FuturesIndexContract, and IndexFuture only when its entry is
            // missing.
            if (pageName.Equals(QuotationLayoutKeys.IndexFuture) || pageName.Equals(QuotationLayoutKeys.FuturesIndexContract) || pageName.Equals(QuotationLayoutKeys.SHSZ))
            {
                set = new HashSet<string>(GetCandleIndicatorList(pageName));
                return set;
            }
            // Any other uncached page, for example one not listed in InitCandleIndicatorDic, gets
            // an empty set rather than null.
            return new HashSet<string>();
        }

        /// <summary>
        /// 获取上证深证页面的K线默认指标
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        private List<string> GetCandleIndicatorList(string pageName)
        {
            // Result list. With user entries its order follows the ini value plus any first-run
            // inserts; with defaults it follows the enumeration of the default HashSet.
            List<string> indicatorsLists = new List<string>();
            // Set once at least one entry other than CandleCFQSet is read. It decides both whether
            // ModifyIfUserFirstRun runs and whether the built-in defaults replace the user list.
            bool isGetUserIndicatorsFlag = false;
            // Records that CandleCFQSet appeared in the user value, so it can be appended at the
            // end for SHSZ.
            bool isFQFilter = false;
            // 读取配置文件
            var user = NewProtocol.CurrentToken.Info.Account;
            // Built on each call from the current token's account, so a change of account is
            // picked up on the next build; account a1, for example, maps to
            // users\a1\index_setting\index_show.ini under the application base directory.
            var fullname = AppDomain.CurrentDomain.BaseDirectory + @"users\" + user + @"\index_setting\index_show.ini";
            // Without the file all user handling is skipped, both flags stay false, and the
            // defaults below decide the result.
            if (File.Exists(fullname))
            {
                // The whole file is parsed on each call; nothing in this method keeps the parsed
                // result.
                var kv = WeldalioHelper.ParseIniFile(fullname, WeldalioHelper.ParseIniFlag.AddKeyword);
                // Looks up the Candle value stored under the page's own name first; the
                // empty-string fallback marks it as absent.
                string values = ini_file.GetPrivateProfileString(kv, pageName, "Candle", string.Empty);
                if (string.IsNullOrEmpty(values))
                {
                    // A page without its own value uses the one stored under Default; only when
                    // both are empty do the built-in sets apply.
                    values = ini_file.GetPrivateProfileString(kv, "Default", "Candle", string.Empty);
                }

                if (!string.IsNullOrEmpty(values))
                {
                    // Spaces are removed everywhere, not just around commas, so "A, B ,C" splits
                    // cleanly into A, B and C without trimming each piece.
                    values = values.Replace(" ", "");
                    // Empty pieces from doubled or trailing commas are skipped, so "A,,B," yields
                    // only A and B.
                    foreach (var item in values.Split(','))
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            // CandleCFQSet is held back instead of added in place, so for SHSZ it
                            // ends up last and for every other page it is dropped from the user
                            // list.
                            if (item.Equals(indictorskeys.CandleCFQSet))
                            {
                                isFQFilter = true;
                            }
                            else
                            {
                                // Duplicates in the ini value are kept here; GetCandleIndicators
                                // and RefreshCandleCacheSync remove them when they wrap the list
                                // in a HashSet.
                                indicatorsLists.Add(item);
                                if (!isGetUserIndicatorsFlag)
                                {
                                    isGetUserIndicatorsFlag = true;
                                }
                            }
                        }
                    }

                    // CandleCFQSet returns only for SHSZ and only alongside a real indicator. For
                    // SHSZ, the value "A,X,B" with X equal to CandleCFQSet gives [A, B, X]; a
                    // value of just "X" leaves the list empty and the flag false, so the defaults
                    // are used instead.
                    if (pageName.Equals(QuotationLayoutKeys.SHSZ) && isGetUserIndicatorsFlag && isFQFilter)
                    {
                        indicatorsLists.Add(indictorskeys.CandleCFQSet);
                    }
                }


                // The first-run insertion applies only to lists read from the user's file, never
                // to built-in defaults.
                if (isGetUserIndicatorsFlag)
                {
                    //处理用户初次加载时自动切换新的组合包指标，老用户不切换
                    try
                    {
                        // Changes indicatorsLists in place; if it throws after the first insert,
                        // that insert stays in the returned list.
                        ModifyIfUserFirstRun(indicatorsLists, pageName);
                    }
                    catch (System.Exception e)
                    {
                        // The exception is reported through StatisticApmCenter and not rethrown,
                        // so the user's list is still returned.
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(IndicatorConfigManager), Business = nameof(ModifyIfUserFirstRun) }, e);
                    }
                }
            }


            // Reached when there is no file, no Candle value under either name, or only
            // CandleCFQSet was listed.
            if (!isGetUserIndicatorsFlag)
            {
                // Both futures pages share one default set, created afresh on each call.
                if (pageName.Equals(QuotationLayoutKeys.IndexFuture) || pageName.Equals(QuotationLayoutKeys.FuturesIndexContract))
                {
                    indicatorsLists = GetDefualtFutureCandleIndicators(pageName).ToList();
                    // Only IndexFuture gets CandleTASVolumePack appended at the end; the Contains
                    // check keeps it from appearing twice if the default set already holds it.
                    if (pageName.Equals(QuotationLayoutKeys.IndexFuture) && !indicatorsLists.Contains(indictorskeys.CandleTASVolumePack))
                    {
                        indicatorsLists.Add(indictorskeys.CandleTASVolumePack);
                    }
                }
                else if (pageName.Equals(QuotationLayoutKeys.SHSZ))
                {
                    // IsLevel2 is checked on every call here, unlike the construction-time sets,
                    // so a change in authorization affects SHSZ defaults on the next build. Pages
                    // other than these three leave the list empty.
                    indicatorsLists = NewProtocol.CurrentToken.AuthPassport.IsLevel2() ? GetDefualtChinaL2CandleIndicators(pageName).ToList() : GetDefualtChinaCandleIndicators(pageName).ToList();
                }
            }
            // Never null: an empty list means neither the user file nor a built-in default applied
            // to this page.
            return indicatorsLists;
        }

        /// <summary>
        /// 获取L2默认K线指标（包括L2和普通指标）
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public List<string> GetL2DefaultCandleIndicatorList(string pageName)
        {
            // Passes isAllDefault true, so the result adds CandleLgtMoneyPack and
            // CandleLgtPositionPack to the regular Level-2 SHSZ defaults. A new list is returned
            // on each call, so changing it affects no other caller.
            return GetDefualtChinaL2CandleIndicators(pageName, true).ToList();
        }

        /// <summary>
        /// 针对初次使用的用户，自动切换新的组合包指标
        /// </summary>
        /// <param name="listIndicators"></param>
        /// <param name="pageName"></param>
        private void ModifyIfUserFirstRun(List<string> listIndicators, string pageName)
        {
            // Counts deputy indicators met during the scan; the scan stops at the fifth.
            int posMagicWave = 0;
            // Declared outside the loop because after the scan it is the insert position, and
            // after the first insert it points just past the new item so the second pack lands
            // right behind it.
            int i = 0;
            // Only SHSZ lists are changed; for any other page the list comes back untouched.
            if (pageName == QuotationLayoutKeys.SHSZ)
            {
                // Any value other than the exact string "true", including a missing setting,
                // counts as not yet configured.
                if (personal_center.instance.GetValue("function_set/run_once/magic_wave_configed") != "true")
                {
                    // Example: for [A, d1, d2, B, d3, d4, d5, C] where d1 to d5 pass
                    // IsCandleDeputyIndicator, the loop stops with i = 6, the index of d5. With
                    // fewer than five deputies it runs to the end and i equals Count.
                    for (; i < listIndicators.Count; i++)
                    {
                        // Only items IsCandleDeputyIndicator accepts are counted; other items are
                        // passed over but still advance i.
                        if (IndicatorHelper.IsCandleDeputyIndicator(listIndicators[i]))
                        {
                            posMagicWave++;
                            if (posMagicWave >= 5)
                            {
                                break;
                            }
                        }
                    }
                    // Inserting at i puts the pack just before the fifth deputy, or at the end. In
                    // the example the list becomes [A, d1, d2, B, d3, d4, MagicWave, d5, C] and i
                    // moves to 7.
                    listIndicators.Insert(i++, indictorskeys.CandleMagicWavePack);
                }

                // Tested independently of the first setting, so either pack, both or neither may
                // be inserted.
                if (personal_center.instance.GetValue("function_set/run_once/main_capital_configed") != "true")
                {
                    // Lands right after CandleMagicWavePack when that was inserted, at index 7 in
                    // the example; otherwise i is still 0 and this pack goes to the front. Neither
                    // insert checks whether the pack is already in the list.
                    listIndicators.Insert(i, indictorskeys.CandleMainCapitalPack);
                }
            }
        }

        /// <summary>
        /// Default candle set for IndexFuture and FuturesIndexContract when the user file gives no
        /// entries. A new set is created on every call, so a caller can change it without affecting
        /// other results.
        /// </summary>
        private HashSet<string> GetDefualtFutureCandleIndicators(string pageName)
        {
            var indicatorList = new HashSet<string>()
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
                indictorskeys.CandleBollMelviNexPack,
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
            };
            return indicatorList;
        }

        /// <summary>
        /// Default SHSZ candle set for accounts without Level-2 authorization; it also becomes the
        /// cached USTM entry in that case. A new set is created on each call.
        /// </summary>
        private HashSet<string> GetDefualtChinaCandleIndicators(string pageName)
        {
            // Entries listed a second time below the template comment are already present, so the
            // HashSet initializer keeps one copy and they do not change the set.
            var indicatorList = new HashSet<string>()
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
                indictorskeys.CandleMainCapitalPack,
                indictorskeys.CandleMagicWavePack,
                indictorskeys.CandleAuctionDealPack,
                indictorskeys.CandleAuctionYdRatioPack,
                indictorskeys.CandleMainPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBollMelviNexPack,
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
                "ARBR",
                "BBI",
                "DPO",
                "MTM",
                "TRIX",
                "新DMA",
                indictorskeys.CandleOBV_Pack,
                //模板来的
                indictorskeys.CandleMaPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleWuXianPu,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleEnePack,
            };
            return indicatorList;
        }

        /// <summary>
        /// Level-2 default candle set, used by the SHSZ fallback in GetCandleIndicatorList and the
        /// Level-2 USTM entry, both with isAllDefault false, and by GetL2DefaultCandleIndicatorList
        /// with true. Each call returns a new set.
        /// </summary>
        private HashSet<string> GetDefualtChinaL2CandleIndicators(string pageName, bool isAllDefault = false)
        {
            HashSet<string> indicatorList;
            // As in the non-Level-2 set, repeated entries, such as CandleFundBarginHuntingPack and
            // those below the template comment, collapse to one element each.
            indicatorList = new HashSet<string>()
            {
                indictorskeys.CandlePack,
                indictorskeys.CandleCFQSet,
                indictorskeys.candle_volume_pack,
                indictorskeys.candle_amount_pack,
                indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleMagicWavePack,
                indictorskeys.CandleMainCapitalPack,
                "主力净额",
                indictorskeys.CandleFundBarginHuntingPack,
                indictorskeys.CandleCapitalWarehousePack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleWuXianPu,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleFundBarginHuntingPack,
                indictorskeys.CandleCapitalWarehousePack,
                "融资融券",
                "ARBR",
                "BBI",
                "DPO",
                "MTM",
                "TRIX",
                "新DMA",
                indictorskeys.CandleAuctionDealPack,
                indictorskeys.CandleAuctionYdRatioPack,
                indictorskeys.CandleMainPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBollMelviNexPack,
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
                indictorskeys.CandleOBV_Pack,
                //模板来的
                indictorskeys.CandleMaPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleWuXianPu,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleEnePack,
            };
            // The two Lgt packs are added only for the full default list, so the SHSZ fallback and
            // the USTM entry never get them from this method.
            if (isAllDefault)
            {
                indicatorList.Add(indictorskeys.CandleLgtMoneyPack);
                indicatorList.Add(indictorskeys.CandleLgtPositionPack);
            }

            // The set goes straight to the caller and is not kept here, so changes made by one
            // caller stay local to it.
            return indicatorList;
        }
        #endregion

        #region 私有方法
        //初始化分时指标集
        private void InitTrendIndicatorDic()
        {
            // Read once for the whole trend setup; the two SHSZ variants below differ only in
            // TrendBigMoneyPack, which the Level-2 variant adds.
            var isLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            // Dictionary.Add throws ArgumentException for a key already present, so the map must
            // start empty and every page key added below must be distinct.
            _trendIndicatorsDic.Clear();
            // Block, YesterdayUpperBlock, Bonds and Fund all receive this same eight-pack set.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Block, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.Trend9ZhuanPack,
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.YesterdayUpperBlock, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.Trend9ZhuanPack,
            });
            // Exchange has BeatPack in place of the volume packs and no KDJ or RSI.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Exchange, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.BeatPack,
                indictorskeys.MacdPack,
                indictorskeys.Trend9ZhuanPack,
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.GoldSpot, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.Trend9ZhuanPack
            });
            // IndexFuture and FuturesIndexContract hold the same eight packs listed in a different
            // order; PositionPack and FutureQZXVolumePack appear in no other trend set.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.IndexFuture, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.PositionPack,
                indictorskeys.VolumePack,
                indictorskeys.FutureQZXVolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.Trend9ZhuanPack
            });
            // FuturesIndex, global, hongkong, HSGT, UK and USA all receive this same six-pack set.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndex, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.global, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.hongkong, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.Trend9ZhuanPack
            });

            // INDEX and NewThreeBoardIndex share this set and are the only trend pages with
            // ImmediateVolumeRatioPack and BbiPack.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.INDEX, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.ImmediateVolumeRatioPack,
                indictorskeys.BbiPack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.SaleStrengthPack,
                indictorskeys.Trend9ZhuanPack
            });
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
            // The smallest trend set, with two packs.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.LondonGold, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.MacdPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoardIndex, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.ImmediateVolumeRatioPack,
                indictorskeys.BbiPack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.SaleStrengthPack,
                indictorskeys.Trend9ZhuanPack
            });
            // NewThreeBoard and NewThreeBoardT receive identical seven-pack sets.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoard, new HashSet<string>()
            {
                    indictorskeys.TrendAndMaPack,
                    indictorskeys.VolumePack,
                    indictorskeys.MacdPack,
                    indictorskeys.KdjPack,
                    indictorskeys.RsiPack,
                    indictorskeys.YestodayVolumePack,
                    indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewThreeBoardT, new HashSet<string>()
            {
                    indictorskeys.TrendAndMaPack,
                    indictorskeys.VolumePack,
                    indictorskeys.MacdPack,
                    indictorskeys.KdjPack,
                    indictorskeys.RsiPack,
                    indictorskeys.YestodayVolumePack,
                    indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Bonds, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.Fund, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.REITs, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.HSGT, new HashSet<string>()
            {
                    indictorskeys.TrendAndMaPack,
                    indictorskeys.VolumePack,
                    indictorskeys.MacdPack,
                    indictorskeys.KdjPack,
                    indictorskeys.RsiPack,
                    indictorskeys.Trend9ZhuanPack
            });
            // GetTrendIndicators returns this set only for this exact key; a key that is not in
            // the map gets an empty set instead.
            _trendIndicatorsDic.Add(QuotationLayoutKeys.NewQuotationOrMarketDefault, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.MacdPack
            });
            // SHSZ is the only trend page whose set depends on IsLevel2.
            if (isLevel2)
            {
                _trendIndicatorsDic.Add(QuotationLayoutKeys.SHSZ, new HashSet<string>()
                {
                    indictorskeys.TrendAndMaPack,
                    indictorskeys.VolumePack,
                    indictorskeys.YestodayVolumePack,
                    indictorskeys.TrendBigMoneyPack,
                    indictorskeys.VolumeRatioPack,
                    indictorskeys.MacdPack,
                    indictorskeys.KdjPack,
                    indictorskeys.RsiPack,
                    indictorskeys.BollfsPack,
                    indictorskeys.SaleStrengthPack,
                    indictorskeys.Trend9ZhuanPack,
                    indictorskeys.TrendAiTopBottom,
                });

            }
            else
            {
                _trendIndicatorsDic.Add(QuotationLayoutKeys.SHSZ, new HashSet<string>()
                {
                    indictorskeys.TrendAndMaPack,
                    indictorskeys.VolumePack,
                    indictorskeys.YestodayVolumePack,
                    indictorskeys.VolumeRatioPack,
                    indictorskeys.MacdPack,
                    indictorskeys.KdjPack,
                    indictorskeys.RsiPack,
                    indictorskeys.BollfsPack,
                    indictorskeys.SaleStrengthPack,
                    indictorskeys.Trend9ZhuanPack,
                    indictorskeys.TrendAiTopBottom,
                });
            }
            _trendIndicatorsDic.Add(QuotationLayoutKeys.UK, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.Trend9ZhuanPack
            });
            _trendIndicatorsDic.Add(QuotationLayoutKeys.USA, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.Trend9ZhuanPack
            });
            // USTM comes from QuotationPageKeys rather than QuotationLayoutKeys, so its value must
            // differ from every layout key used above; its set matches the non-Level-2 SHSZ set
            // regardless of authorization.
            _trendIndicatorsDic.Add(QuotationPageKeys.USTM, new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack,
                indictorskeys.YestodayVolumePack,
                indictorskeys.VolumeRatioPack,
                indictorskeys.MacdPack,
                indictorskeys.KdjPack,
                indictorskeys.RsiPack,
                indictorskeys.BollfsPack,
                indictorskeys.SaleStrengthPack,
                indictorskeys.Trend9ZhuanPack,
                indictorskeys.TrendAiTopBottom,
            });

            // The blacklist is read once here, so later changes to it do not reach the trend sets
            // built during construction.
            var blackList = Helpers.GetSpecialConfigSet(Functions.IndexBlackList);
            // Builds a new map in which each set is a new HashSet without blacklisted identifiers;
            // {TrendAndMaPack, MacdPack} with MacdPack blacklisted leaves {TrendAndMaPack}. Pages
            // keep their key even if the filter empties their set, and the candle and tick sets
            // are not filtered.
            _trendIndicatorsDic = _trendIndicatorsDic.ToDictionary(x => x.Key, y => y.Value.Except(blackList).ToHashSet());
        }

        //初始化K线指标集

        /// <summary>
        /// PC报价默认指标 Weldalio.Core.QuotationLayoutKeys 对应新模板
        /// </summary>
        private void InitCandleIndicatorDic()
        {
                // Same duplicate-key rule as the trend setup. SHSZ and FuturesIndexContract are
                // not added, which is why GetCandleIndicators builds them from the user file.
                _candleIndicatorsDic.Clear();
                // Block's set matches YesterdayUpperBlock's except for candle_amount_pack and
                // CandleWuXianPu, which only Block has.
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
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
                    indictorskeys.CandleBollMelviNexPack, 
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
                // Exchange has no volume or amount pack, unlike the other market sets.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Exchange, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack, 
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
                // GoldSpot adds CandlePositionPack and CandleOBV_Pack to the general set.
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack, indictorskeys.CandleOBV_Pack,
                });

                // Because IndexFuture is cached here, GetCandleIndicators returns this built-in
                // set and skips the user file and the CandleTASVolumePack addition while the entry
                // exists; FuturesIndexContract, having no entry, always takes that path.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.IndexFuture, new HashSet<string>()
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
                _candleIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndex, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack, 
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
                // The general set: the candle pack with volume, amount and the common technical
                // indicator packs; several pages below are this set plus one or two additions.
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack, 
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
                // hongkong, NewThreeBoard, NewThreeBoardT, UK, USA and HSGT all receive the global
                // set plus CandleCFQSet.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.hongkong, new HashSet<string>()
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
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack, 
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });

                // INDEX and NewThreeBoardIndex share this set, the only cached candle sets holding
                // CandleSCQXPack.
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    "融资融券",
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleSCQXPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack, indictorskeys.CandleOBV_Pack
                });
                _candleIndicatorsDic.Add(QuotationLayoutKeys.LondonGold, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack, 
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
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
                        indictorskeys.CandleWuXianPu,
                        indictorskeys.CandleBbiPack,
                        indictorskeys.CandleDkxPack,
                        "融资融券",
                        indictorskeys.CandleRsiPack,
                        indictorskeys.CandleBollMelviNexPack,
                        indictorskeys.CandleSCQXPack,
                        indictorskeys.CandleBiasPack,
                        indictorskeys.CandleExpmaPack,
                        indictorskeys.CandleWrPack,
                        indictorskeys.CandleAsiPack,
                        indictorskeys.CandleVrPack,
                        indictorskeys.CandleCciPack,
                        indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack, indictorskeys.CandleOBV_Pack
                });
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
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
                        indictorskeys.CandleWuXianPu,
                        indictorskeys.CandleBbiPack,
                        indictorskeys.CandleDkxPack,
                        indictorskeys.CandleRsiPack,
                        indictorskeys.CandleBollMelviNexPack,
                        indictorskeys.CandleBiasPack,
                        indictorskeys.CandleExpmaPack,
                        indictorskeys.CandleWrPack,
                        indictorskeys.CandleAsiPack,
                        indictorskeys.CandleVrPack,
                        indictorskeys.CandleCciPack,
                        indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,
                });
                _candleIndicatorsDic.Add(QuotationLayoutKeys.HSGT, new HashSet<string>()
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
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack,

                });
                // As with trend sets, GetCandleIndicators returns this only for this exact key; an
                // unlisted key gets an empty set.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.NewQuotationOrMarketDefault, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
            // Chooses which of two variants is stored for Bonds, Fund, REITs and USTM; the choice
            // stays fixed for the life of the singleton.
            var isLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            //L2权限用户 加载新增L2专属指标
            if (isLevel2)
            {
                // The Level-2 Bonds, Fund and REITs sets add CandleFundBarginHuntingPack and
                // CandleCapitalWarehousePack. Here Bonds carries CandleCFQSet while Fund and REITs
                // do not, the reverse of the non-Level-2 variants below.
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Bonds, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleCFQSet,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleFundBarginHuntingPack,
                    indictorskeys.CandleCapitalWarehousePack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack, indictorskeys.CandleOBV_Pack,
                });
                _candleIndicatorsDic.Add(QuotationLayoutKeys.Fund, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleFundBarginHuntingPack,
                    indictorskeys.CandleCapitalWarehousePack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack

                });
                _candleIndicatorsDic.Add(QuotationLayoutKeys.REITs, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack, 
                    indictorskeys.CandleFundBarginHuntingPack,
                    indictorskeys.CandleCapitalWarehousePack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
                // USTM is built by the same method as the Level-2 SHSZ fallback with isAllDefault
                // false, so it lacks the two Lgt packs; being cached, it never reads the user's
                // ini file.
                _candleIndicatorsDic.Add(QuotationPageKeys.USTM, GetDefualtChinaL2CandleIndicators(QuotationPageKeys.USTM));

            }
            else
            {
                // Without Level-2, Bonds keeps the general set plus CandleOBV_Pack but gets
                // neither CandleCFQSet nor the two Level-2 fund packs.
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack, 
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack, indictorskeys.CandleOBV_Pack

                });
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
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack

                });
                _candleIndicatorsDic.Add(QuotationLayoutKeys.REITs, new HashSet<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleCFQSet,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack, 
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBollMelviNexPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack
                });
                // Non-Level-2 USTM uses the regular SHSZ default set; because the entry is cached,
                // USTM never reads the user's ini file.
                _candleIndicatorsDic.Add(QuotationPageKeys.USTM, GetDefualtChinaCandleIndicators(QuotationPageKeys.USTM));
            }
        }

        /// <summary>
        /// Fills the tick sets with the same two packs for each of three pages, with no IsLevel2 or
        /// blacklist handling.
        /// </summary>
        private void InitTickIndicatorDic()
        {
                // Cleared before adding for the same duplicate-key reason as the other
                // initializers.
                _tickIndicatorsDic.Clear();
                // Each page gets its own HashSet instance, so a change to one page's set does not
                // show up in another's.
                _tickIndicatorsDic.Add(QuotationLayoutKeys.GoldSpot, new HashSet<string>()
                {
                    indictorskeys.TickPack,
                    indictorskeys.TickVolumePack
                });
                _tickIndicatorsDic.Add(QuotationLayoutKeys.IndexFuture, new HashSet<string>()
                {
                    indictorskeys.TickPack,
                    indictorskeys.TickVolumePack
                });
                _tickIndicatorsDic.Add(QuotationLayoutKeys.FuturesIndexContract, new HashSet<string>()
                {
                    indictorskeys.TickPack,
                    indictorskeys.TickVolumePack
                });
        }
        #endregion
    }
}
