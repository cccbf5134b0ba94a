/*
 * Keeps built-in parameter sets for the indicator packs registered in the two init methods, keyed
 * by pack key, and serves their strings, values, bounds, colors, show flags and line names. It
 * also serves per-period parameters and line styles read from each account's ini files. One
 * instance, reached through the locked Instance getter over the Singleton base, fills a single
 * dictionary in its constructor. Each entry in that dictionary also holds two per-period caches,
 * ParamDic and LineInfoDic. GetParamList, SetParamList and GetLineInfoList fill those caches on
 * first use for a period by calling LoadParam. LoadParam picks an ini file from the account, pack
 * name and period, checks the stored list with IsParamCorrect and falls back to the built-in
 * defaults.
 */
using Weldalio.Core;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public partial class IndicatorParamterManager : Weldalio.Util.Singleton<IndicatorParamterManager>
    {
        /// <summary>
        /// Guards the creation branch in Instance, so only one thread at a time can run the base
        /// lookup while _manager is still null.
        /// </summary>
        private static Object _lock = new object();


        /// <summary>
        /// Holds the result of the base Singleton lookup; once it is set, Instance returns it
        /// without taking the lock.
        /// </summary>
        private static IndicatorParamterManager _manager;
        /// <summary>
        /// Double-checked locking. The outer null test skips the lock on every call after the
        /// first. The inner test stops a thread that waited on the lock from running the lookup
        /// again after the first thread has set _manager.
        /// </summary>
        public static IndicatorParamterManager Instance
        {
            get
            {
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        if (_manager == null)
                        {
                            // The call is qualified with the base type on purpose. An unqualified
                            // GetInstance() here would bind to this class's own static
                            // GetInstance, which reads Instance again while _manager is still
                            // null. The lock is re-entrant for the same thread, so that would
                            // recurse until the stack overflows.
                            _manager = Weldalio.Util.Singleton<IndicatorParamterManager>.GetInstance();
                        }
                    }
                }
                return _manager;
            }
        }

        /// <summary>
        /// Static shortcut that goes through the locked Instance getter rather than straight to the
        /// base lookup.
        /// </summary>
        public static IndicatorParamterManager GetInstance() => Instance;

        /// <summary>
        /// Whether the indicator-overlay usage event has been sent this session (the title panels send it once).
        /// </summary>
        public bool HasSendMainIndicatorBratenor { get; set; }

        /// <summary>
        /// 默认的参数集
        /// </summary>
        Dictionary<string, IndicatorSetParamter> DefualtParamterDic = new Dictionary<string, IndicatorSetParamter>();
        /// <summary>
        /// Set only while LoadParam re-runs itself after copying the shipped CandleMaPack default
        /// file. The nested run sees the flag and skips the copy. If the copied file still yields
        /// no line settings, that run ends in the built-in defaults instead of copying and
        /// recursing again.
        /// </summary>
        private bool _isLoadingDefaultMa = false;
        /// <summary>
        /// Fills the default table: trend packs first, then candle packs. Both write through the
        /// dictionary indexer, so if two keys ever compared equal, the later entry would replace
        /// the earlier one instead of throwing.
        /// </summary>
        private IndicatorParamterManager()
        {
            InitTrendIndicatorParamter();
            InitCandleIndicatorParamter();
        }
        /// <summary>
        /// Registers the four packs that do not go in the candle method: MacdPack, KdjPack, RsiPack
        /// and YesterdayVolumePack. Each entry is six lists handed to IndicatorSetParamter:
        /// strings, integer values, integer pairs, 0/1 flags, more strings and names.
        /// </summary>
        private void InitTrendIndicatorParamter()
        {
            //趋势指标
            DefualtParamterDic[IndicatorKeys.MacdPack] = new IndicatorSetParamter(
                new List<string> { "短周期", "长周期", "移动平均周期" },
                new List<int> { 12, 26, 9 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 40), new KeyValuePair<int, int>(10, 200), new KeyValuePair<int, int>(2, 40) },
                new List<int> { 1, 1, 1 },
                new List<string> { "15", "4" },
                new List<string> { "DIFF", "DEA" }
                );
            // Uses the same literals as CandleKdjPack below, yet the two keys are separate
            // entries, each with its own per-period caches.
            DefualtParamterDic[IndicatorKeys.KdjPack] = new IndicatorSetParamter(
                new List<string> { "计算周期", "移动平均周期", "移动平均周期" },
                new List<int> { 9, 3, 3 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(2, 40), new KeyValuePair<int, int>(2, 40) },
                new List<int> { 1, 1, 1 },
                new List<string> { "4", "10", "19" },
                new List<string> { "K", "D", "J" }
                );

            // Three values 6, 12 and 24, each paired with (2, 200); CandleRsiPack repeats these
            // literals.
            DefualtParamterDic[IndicatorKeys.RsiPack] = new IndicatorSetParamter(
                new List<string> { "移动平均周期", "移动平均周期", "移动平均周期" },
                new List<int> { 6, 12, 24 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 200), new KeyValuePair<int, int>(2, 200), new KeyValuePair<int, int>(2, 200) },
                new List<int> { 1, 1, 1 },
                new List<string> { "4", "6", "10" },
                new List<string> { "RSI1", "RSI2", "RSI3" }
                );
            // Its pairs list is empty, while the other trend packs give one pair per value.
            DefualtParamterDic[IndicatorKeys.YesterdayVolumePack] = new IndicatorSetParamter(
                new List<string> { "今日总量", "明日总量" },
                new List<int> { 9, 3, 3 },
                new List<KeyValuePair<int, int>> { },
                new List<int> { 1, 1 },
                new List<string> { "15", "7" },
                new List<string> { "今日", "昨日" }
                );


        }
        /// <summary>
        /// Registers the candle packs in one run of dictionary writes. Every accessor below finds
        /// packs only in this dictionary. LoadParam also needs the key in
        /// system_variable_instance.instance.DicKeyToPackName, or it loads nothing for it.
        /// </summary>
        private void InitCandleIndicatorParamter()
        {
            //K线指标
            DefualtParamterDic[IndicatorKeys.CandleBiasPack] = new IndicatorSetParamter(
               new List<String> { "乖离率", "乖离率", "乖离率" },
               new List<Int32> { 6, 12, 24 },
               new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 300), new KeyValuePair<Int32, Int32>(1, 300), new KeyValuePair<Int32, Int32>(1, 300) },
               new List<int> { 1, 1, 1 },
                new List<string> { "4", "10", "0" },
               new List<String> { "BIAS1", "BIAS2", "BIAS3" }
               );
            // Same numbers as KdjPack: values 9, 3, 3 with pairs (1,100), (2,40), (2,40), three
            // flags and names K, D, J.
            DefualtParamterDic[IndicatorKeys.CandleKdjPack] = new IndicatorSetParamter(
                new List<string> { "计算周期", "移动平均周期", "移动平均周期" },
                new List<int> { 9, 3, 3 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(2, 40), new KeyValuePair<int, int>(2, 40) },
                new List<int> { 1, 1, 1 },
                new List<string> { "4", "10", "19" },
                new List<string> { "K", "D", "J" }
                );
            // Unlike MacdPack, this entry has a third string in its fifth list and a third name,
            // while the three values and pairs are the same.
            DefualtParamterDic[IndicatorKeys.CandleMacdPack] = new IndicatorSetParamter(
                new List<string> { "短周期", "长周期", "移动平均周期" },
                new List<int> { 12, 26, 9 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 40), new KeyValuePair<int, int>(10, 200), new KeyValuePair<int, int>(2, 40) },
                new List<int> { 1, 1, 1 },
                new List<string> { "15", "4", "0" },
                new List<string> { "DIFF", "DEA", "解读" }
                );
            // Same literals as RsiPack: values 6, 12, 24, each with (2, 200).
            DefualtParamterDic[IndicatorKeys.CandleRsiPack] = new IndicatorSetParamter(
                new List<string> { "移动平均周期", "移动平均周期", "移动平均周期" },
                new List<int> { 6, 12, 24 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 200), new KeyValuePair<int, int>(2, 200), new KeyValuePair<int, int>(2, 200) },
                new List<int> { 1, 1, 1 },
                new List<string> { "4", "6", "10" },
                new List<string> { "RSI1", "RSI2", "RSI3" }
                );
            // CandleVolumePack, CandleAmountPack, CandleFutureQZXPack and CandleTASVolumePack all
            // use values 5, 10, 20, pairs (1, 999) and flags 1, 1, 0. Their fifth lists differ
            // between the first two and the last two.
            DefualtParamterDic[IndicatorKeys.CandleVolumePack] = new IndicatorSetParamter(
                new List<string> { "移动平均周期", "移动平均周期", "移动平均周期" },
                new List<int> { 5, 10, 20 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999) },
                new List<int> { 1, 1, 0 },
                new List<string> { "4", "15", "10" },
                new List<string> { "MA1", "MA2", "MA3" }
                );
            // Four strings, values and pairs, but five flags, five strings and five names. List
            // lengths need not match each other, because the readers below check each list's
            // bounds on its own before indexing it.
            DefualtParamterDic[IndicatorKeys.CandleBollPack] = new IndicatorSetParamter(
                new List<string> { "计算周期", "股票参数特性", "移动平均周期", "移动平均周期" },
                new List<int> { 20, 2, 5, 10 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 120), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999) },
                new List<int> { 1, 1, 1, 0, 0 },
                new List<string> { "6", "0", "5", "15", "7" },
                new List<string> { "MID", "UPPER", "LOWER", "MA1", "MA2" }
                );
            // Eight slots. The last three values are 0, and every pair starts at 0, where most
            // other packs start at 1 or 2. LoadParam treats this key, and only this one,
            // specially: it reads groups and lines from the period-less file and can copy in a
            // shipped default file.
            DefualtParamterDic[IndicatorKeys.CandleMaPack] = new IndicatorSetParamter(
                new List<string> { "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期" },
                new List<int> { 5, 10, 20, 30, 60, 0, 0, 0 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999) },
                new List<int> { 1, 1, 1, 1, 1, 0, 0, 0 },
                new List<string> { "15", "4", "18", "6", "10", "2", "14", "1" },
                new List<string> { "MA1", "MA2", "MA3", "MA4", "MA5", "MA6", "MA7", "MA8" }
                );

            // Same three values and pairs as CandleKdjPack, but only two strings and two names, K
            // and D.
            DefualtParamterDic[IndicatorKeys.CandleKDPack] = new IndicatorSetParamter(
                new List<string> { "计算周期", "移动平均周期", "移动平均周期" },
                new List<int> { 9, 3, 3 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(2, 40), new KeyValuePair<int, int>(2, 40) },
                new List<int> { 1, 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "K", "D" }
                );
            // Two values, both 6, each paired with (1, 100).
            DefualtParamterDic[IndicatorKeys.CandleMTMPack] = new IndicatorSetParamter(
                new List<string> { "间隔天数", "移动平均周期" },
                new List<int> { 6, 6 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "MTM", "MTMMA" }
                );
            DefualtParamterDic[IndicatorKeys.CandlePSYPack] = new IndicatorSetParamter(
                new List<string> { "天数", "移动平均周期" },
                new List<int> { 12, 6 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 100), new KeyValuePair<int, int>(2, 100) },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "PSY", "PSYMA" }
                );
            // One string, one value and one pair, but two flags, strings and names (AR and BR).
            DefualtParamterDic[IndicatorKeys.CandleARBRPack] = new IndicatorSetParamter(
               new List<string> { "周期" },
               new List<int> { 26 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 300) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "AR", "BR" }
               );
            // CandleROCPack and the next entry, CandleADTMPack, share strings and pairs; they
            // differ in values, 24 and 20 here against 23 and 8 there.
            DefualtParamterDic[IndicatorKeys.CandleROCPack] = new IndicatorSetParamter(
                new List<string> { "N天前", "移动平均周期" },
                new List<int> { 24, 20 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "ROC", "ROCMA" }
                );
            DefualtParamterDic[IndicatorKeys.CandleADTMPack] = new IndicatorSetParamter(
               new List<string> { "N天前", "移动平均周期" },
               new List<int> { 23, 8 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "ADTM", "ADTMMA" }
               );
            DefualtParamterDic[IndicatorKeys.CandleATRPack] = new IndicatorSetParamter(
               new List<string> { "周期数" },
               new List<int> { 26 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 300) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "TR", "ATR" }
               );
            // The first list is empty, and the pairs list holds a single new KeyValuePair<int,
            // int>(), which is the pair (0, 0), beside two values.
            DefualtParamterDic[IndicatorKeys.CandleB3612Pack] = new IndicatorSetParamter(
                new List<string> { },
                new List<int> { 36, 12 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>() },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "B36", "B612" }
                );
            // Five values, each with a pair. The first pair (5, 300) differs from the (1, 100)
            // given to the four later values.
            DefualtParamterDic[IndicatorKeys.CandleCRPack] = new IndicatorSetParamter(
               new List<string> { "周期", "M1周期", "M2周期", "M3周期", "M4周期" },
               new List<int> { 26, 5, 10, 20, 40 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 300), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
               new List<int> { 1, 1, 1, 1, 1 },
               new List<string> { "4", "10", "6", "5", "15" },
               new List<string> { "CR", "CRMA1", "CRMA2", "CRMA3", "CRMA4" }
               );
            // Three values, pairs, flags and strings, but two names.
            DefualtParamterDic[IndicatorKeys.CandleDBCDPack] = new IndicatorSetParamter(
               new List<string> { "计算周期", "移动平均周期", "加权值" },
               new List<int> { 5, 16, 76 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
               new List<int> { 1, 1, 1 },
               new List<string> { "4", "10", "13" },
               new List<string> { "DBCD", "MM" }
               );
            // Same literals as CandleVolumePack above.
            DefualtParamterDic[IndicatorKeys.CandleAmountPack] = new IndicatorSetParamter(
                new List<string> { "移动平均周期", "移动平均周期", "移动平均周期" },
                new List<int> { 5, 10, 20 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999) },
                new List<int> { 1, 1, 0 },
                new List<string> { "4", "15", "10" },
                new List<string> { "MA1", "MA2", "MA3" }
                );
            // One value, an empty pairs list, and four flags and strings against two names.
            DefualtParamterDic[IndicatorKeys.CandleBasisPack] = new IndicatorSetParamter(
                new List<string> { "周期" },
                new List<int> { 5 },
                new List<KeyValuePair<int, int>> { },
                new List<int> { 1, 1, 0, 0 },
                new List<string> { "4", "15", "4", "10" },
                new List<string> { "收盘价", "现折价" }
                );
            // Values 26 and 10 with pairs (5, 300) and (1, 300).
            DefualtParamterDic[IndicatorKeys.CandleAsiPack] = new IndicatorSetParamter(
                new List<string> { "移动平均周期", "移动平均周期" },
                new List<int> { 26, 10 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 300), new KeyValuePair<int, int>(1, 300) },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "ASI", "ASIT" }
                );
            DefualtParamterDic[IndicatorKeys.CandleWrPack] = new IndicatorSetParamter(
                new List<string> { "威廉指标1", "威廉指标2" },
                new List<int> { 6, 10 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 100), new KeyValuePair<int, int>(2, 100) },
                new List<int> { 1, 1 },
                new List<string> { "15", "4" },
                new List<string> { "WR1", "WR2" }
                );
            // Four values with four pairs and flags, but two strings and two names.
            DefualtParamterDic[IndicatorKeys.CandleDDIPack] = new IndicatorSetParamter(
               new List<string> { "计算周期", "移动平均周期", "移动平均周期", "加权值" },
               new List<int> { 13, 30, 10, 5 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
               new List<int> { 1, 1, 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "ADDI", "AD" }
               );
            DefualtParamterDic[IndicatorKeys.CandleMIPack] = new IndicatorSetParamter(
               new List<string> { "计算周期" },
               new List<Int32> { 12 },
               new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 300) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "A", "MI" }
               );
            // Three values and pairs against two flags, strings and names.
            DefualtParamterDic[IndicatorKeys.CandleMICDPack] = new IndicatorSetParamter(
              new List<string> { "计算周期", "计算周期", "计算周期" },
              new List<int> { 3, 10, 20 },
              new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
              new List<int> { 1, 1 },
              new List<string> { "4", "10" },
              new List<string> { "DIF", "MICD" }
              );
            // No strings in the first list and no pairs, with values 5 and 10.
            DefualtParamterDic[IndicatorKeys.CandleQHLSRPack] = new IndicatorSetParamter(
              new List<string> { },
              new List<int> { 5, 10, },
              new List<KeyValuePair<int, int>> { },
              new List<int> { 1, 1 },
              new List<string> { "4", "10" },
              new List<string> { "QHL5", "QHL10" }
              );
            // Single value, single pair and single line; its one name, ATR, also appears in
            // CandleATRPack.
            DefualtParamterDic[IndicatorKeys.CandleRCPack] = new IndicatorSetParamter(
             new List<string> { "计算周期" },
             new List<int> { 50 },
             new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100) },
             new List<int> { 1 },
             new List<string> { "7" },
             new List<string> { "ATR" }
             );
            // Values 59, 21 and 28 with three (1, 100) pairs and two lines.
            DefualtParamterDic[IndicatorKeys.CandleRCCDPack] = new IndicatorSetParamter(
               new List<string> { "计算周期", "移动计算周期", "移动计算周期" },
               new List<int> { 59, 21, 28 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "RCCD", "DIF" }
               );
            DefualtParamterDic[IndicatorKeys.CandleSRDMPack] = new IndicatorSetParamter(
               new List<string> { "计算周期" },
               new List<int> { 30 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "SRDM", "ASRDM" }
               );
            // Values 125, 5 and 20 sit inside the pairs (5, 250), (1, 20) and (5, 60) in turn.
            DefualtParamterDic[IndicatorKeys.CandleZDZBPack] = new IndicatorSetParamter(
               new List<string> { "计算周期", "移动计算周期", "移动计算周期" },
               new List<int> { 125, 5, 20 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 250), new KeyValuePair<int, int>(1, 20), new KeyValuePair<int, int>(5, 60) },
               new List<int> { 1, 1 },
               new List<string> { "4", "10" },
               new List<string> { "B", "D" }
               );
            // CandleShortLinePack and the next entry, CandleLongLinePack, have empty first lists
            // and no pairs, with values 1 and 1; only their first names differ.
            DefualtParamterDic[IndicatorKeys.CandleShortLinePack] = new IndicatorSetParamter(
                new List<string> { },
                new List<int> { 1, 1 },
                new List<KeyValuePair<int, int>> { },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "SHORT", "MA"}
                );
            DefualtParamterDic[IndicatorKeys.CandleLongLinePack] = new IndicatorSetParamter(
                new List<string> { },
                new List<int> { 1, 1 },
                new List<KeyValuePair<int, int>> {  },
                new List<int> { 1, 1 },
                new List<string> { "4", "10" },
                new List<string> { "LONG", "MA" }
                );
            // The values 26, 100 and 200 each fall inside their matching pair: (1, 300), (1, 150)
            // and (150, 300). Both the fifth and sixth lists have one entry.
            DefualtParamterDic[IndicatorKeys.CandleVrPack] = new IndicatorSetParamter(
                new List<string> { "计算周期", "下限", "上限" },
                new List<int> { 26, 100, 200 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 150), new KeyValuePair<int, int>(150, 300) },
                new List<int> { 1, 1, 1 },
                new List<string> { "6" },
                new List<string> { "VR" }
                );
            // One value, 14, paired with (1, 100), one flag and one name.
            DefualtParamterDic[IndicatorKeys.CandleCciPack] = new IndicatorSetParamter(
                new List<string> { "计算周期" },
                new List<int> { 14 },
                new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100) },
                new List<int> { 1 },
                new List<string> { "9" },
                new List<string> { "CCI" }
                );
            // Two values, 14 and 6, but four flags, strings and names: DI1, DI2, ADX and ADXR.
            DefualtParamterDic[IndicatorKeys.CandleDmiPack] = new IndicatorSetParamter(
               new List<string> { "计算周期", "计算周期" },
               new List<int> { 14, 6 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 300) },
               new List<int> { 1, 1, 1, 1 },
               new List<string> { "7", "10", "5", "9" },
               new List<string> { "DI1", "DI2", "ADX", "ADXR" }
               );
            // Same pair shape as CandleMaPack, eight slots starting at 0, with six non-zero values
            // from 5 to 250. The names begin with BBI and 收盘价 rather than MA1 and MA2.
            DefualtParamterDic[IndicatorKeys.CandleExpmaPack] = new IndicatorSetParamter(
               new List<string> { "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期" },
               new List<int> { 5, 10, 20, 60, 120, 250, 0, 0 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999) },
               new List<int> { 1, 1, 1, 1, 0, 0, 0, 0 },
               new List<string> { "15", "7", "13", "3", "6", "12", "1", "0" },
               new List<string> { "BBI", "收盘价", "MA3", "MA4", "MA5", "MA6", "MA7", "MA8" }
               );
            // Four values 3, 6, 12 and 24, each with (1, 300), but only two flags, strings and
            // names.
            DefualtParamterDic[IndicatorKeys.CandleBbiPack] = new IndicatorSetParamter(
               new List<string> { "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期" },
               new List<int> { 3, 6, 12, 24 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 300) },
               new List<int> { 1, 0 },
               new List<string> { "7", "17" },
               new List<string> { "BBI", "收盘价" }
               );
            // One value, 10, with pair (2, 120), against two names DKX and MADKX.
            DefualtParamterDic[IndicatorKeys.CandleDkxPack] = new IndicatorSetParamter(
              new List<string> { "计算周期" },
              new List<Int32> { 10 },
              new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(2, 120) },
              new List<int> { 1, 1 },
              new List<string> { "15", "4" },
              new List<string> { "DKX", "MADKX" }
              );
            // Values 10, 11 and 9 with pairs (2,120), (1,100) and (1,100).
            DefualtParamterDic[IndicatorKeys.CandleEnePack] = new IndicatorSetParamter(
                new List<string> { "计算周期", "计算周期", "计算周期" },
                new List<Int32> { 10, 11, 9 },
                new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(2, 120), new KeyValuePair<Int32, Int32>(1, 100), new KeyValuePair<Int32, Int32>(1, 100) },
                new List<int> { 1, 1, 1 },
                new List<string> { "6", "0", "5" },
                new List<string> { "ENE", "UPPER", "LOWER" }
                );
            // Five values from 5 to 60 against four strings and four pairs, so the fifth value has
            // no pair at its index.
            DefualtParamterDic[IndicatorKeys.CandleWuXianPu] = new IndicatorSetParamter(
                  new List<string> { "计算周期", "股票参数特性", "移动平均周期", "移动平均周期" },
                  new List<Int32> { 5, 10, 20, 30, 60 },
                  new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(2, 120), new KeyValuePair<Int32, Int32>(1, 100), new KeyValuePair<Int32, Int32>(1, 999), new KeyValuePair<Int32, Int32>(1, 999) },
                  new List<int> { 1, 1, 1, 1, 1 },
                  new List<string> { "15", "7", "13", "6", "3" },
                  new List<string> { "价值线", "乐观点", "相对乐观点", "相对悲观点", "悲观点" }
                  );
            // Same values, pairs and flags as CandleVolumePack, with the fifth list 15, 7, 13.
            DefualtParamterDic[IndicatorKeys.CandleFutureQZXPack] = new IndicatorSetParamter(
                    new List<string> { "移动平均周期", "移动平均周期", "移动平均周期" },
                    new List<Int32> { 5, 10, 20 },
                    new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 999), new KeyValuePair<Int32, Int32>(1, 999), new KeyValuePair<Int32, Int32>(1, 999) },
                    new List<int> { 1, 1, 0 },
                    new List<string> { "15", "7", "13" },
                    new List<string> { "MA1", "MA2", "MA3" }
                    );
            DefualtParamterDic[IndicatorKeys.CandleTASVolumePack] = new IndicatorSetParamter(
               new List<string> { "移动平均周期", "移动平均周期", "移动平均周期" },
               new List<int> { 5, 10, 20 },
               new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999) },
               new List<int> { 1, 1, 0 },
               new List<string> { "15", "7", "13" },
               new List<string> { "MA1", "MA2", "MA3" }
               );
            // CandleOBVPack, CandleLgtMoneyPack, CandleLgtPositionPack and Candle9ZhuanPack are
            // built from identical literals. Each call still creates its own new List instances,
            // so no two entries are handed the same list objects.
            DefualtParamterDic[IndicatorKeys.CandleOBVPack] = new IndicatorSetParamter(
            new List<string> { "计算周期", "计算周期" },
            new List<Int32> { 14, 6 },
            new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 300), new KeyValuePair<Int32, Int32>(1, 300) },
            new List<int> { 1, 1 },
            new List<string> { "7", "10", "5", "9" },
            new List<string> { "MA1", "MA2", "MA3" }
            );

            DefualtParamterDic[IndicatorKeys.CandleLgtMoneyPack] = new IndicatorSetParamter(
               new List<string> { "计算周期", "计算周期" },
               new List<Int32> { 14, 6 },
               new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 300), new KeyValuePair<Int32, Int32>(1, 300) },
               new List<int> { 1, 1 },
               new List<string> { "7", "10", "5", "9" },
               new List<string> { "MA1", "MA2", "MA3" }
               );
            DefualtParamterDic[IndicatorKeys.CandleLgtPositionPack] = new IndicatorSetParamter(
              new List<string> { "计算周期", "计算周期" },
              new List<Int32> { 14, 6 },
              new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 300), new KeyValuePair<Int32, Int32>(1, 300) },
              new List<int> { 1, 1 },
              new List<string> { "7", "10", "5", "9" },
              new List<string> { "MA1", "MA2", "MA3" }
              );

            DefualtParamterDic[IndicatorKeys.Candle9ZhuanPack] = new IndicatorSetParamter(
              new List<string> { "计算周期", "计算周期" },
              new List<Int32> { 14, 6 },
              new List<KeyValuePair<Int32, Int32>> { new KeyValuePair<Int32, Int32>(1, 300), new KeyValuePair<Int32, Int32>(1, 300) },
              new List<int> { 1, 1 },
              new List<string> { "7", "10", "5", "9" },
              new List<string> { "MA1", "MA2", "MA3" }
              );

        }
        /// <summary>
        /// 包是否存在
        /// </summary>
        /// <param name="packKey"></param>
        /// <returns></returns>
        public bool IsContainsParamter(string packKey)
        {
            // Only this built-in table counts; a key missing here gives false even if other tables
            // know it.
            return DefualtParamterDic.ContainsKey(packKey);
        }
        /// <summary>
        /// 包的默认参数名称
        /// </summary>
        /// <param name="packKey"></param>
        /// <returns></returns>
        public List<string> GetDefaultLeftParamName(string packKey)
        {
            // An unknown key gives a new empty list, never null, so callers can iterate the result
            // directly. The four getters below follow the same rule.
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                return setParamter.GetDefaultLeftParamName();
            }
            return new List<string>();
        }
        /// <summary>
        /// 包的默认参数
        /// </summary>
        /// <param name="packKey"></param>
        /// <returns></returns>
        public List<Int32> GetDefaultParam(string packKey)
        {
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                return setParamter.GetDefaultParam();
            }
            return new List<int>();
        }
        /// <summary>
        /// Line names seed IndicatorLineInfo.name in GetLineInfoList. They are also the ini keys
        /// under which LoadParam reads each line's width, color and show setting.
        /// </summary>
        public List<string> GetLineNameList(string packKey)
        {
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                return setParamter.GetLineNameList();
            }
            return new List<string>();
        }
        /// <summary>
        /// LoadParam and GetParamsInfoList treat only the value 1 as shown; 0 or any other value
        /// hides the line.
        /// </summary>
        public List<int> GetDefaultShow(string packKey)
        {
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                return setParamter.GetDefaultShow();
            }
            return new List<int>();
        }
        /// <summary>
        /// LoadParam's default branch assigns these strings to ColorIndex line by line, in list
        /// order.
        /// </summary>
        public List<string> GetDefaultColor(string packKey)
        {
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                return setParamter.GetDefaultColor();
            }
            return new List<string>();
        }
        /// <summary>
        /// The pack's parameters as infos, one per parameter caption: the period's value (the
        /// default where the period has none), the default, the allowed range where one is given,
        /// and the show flag of its place among the defaults (1 shows). Unknown keys give none.
        /// </summary>
        public List<IndicatorParamsInfo> GetParamsInfoList(string packKey, Period period)
        {
            // An unknown pack is answered before GetParamList, so no ini load is attempted for it.
            if (!DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                return new List<IndicatorParamsInfo>();
            }
            // Goes through GetParamList, so the first call for a period may read the account's ini
            // file and cache both the parameters and the line info for that period.
            var values = GetParamList(packKey, period);
            var defaults = setParamter.GetDefaultParam();
            var shows = setParamter.GetDefaultShow();
            // A null ParamMinMaxList is treated as no bounds, which leaves Min and Max at 0 for
            // every row.
            var ranges = setParamter.ParamMinMaxList ?? new List<KeyValuePair<int, int>>();
            // One row per string, matched by index with the other lists, each list bounds-checked
            // on its own. Example: strings A, B and C, loaded values {20} and defaults {20, 2, 5}.
            // The rows get ParamValue 20 from the loaded list, then 2 and 5 from the defaults.
            return setParamter.GetDefaultLeftParamName().Select((name, i) => new IndicatorParamsInfo
            {
                DisplayName = name,
                _defaultParamValue = i < defaults.Count ? defaults[i] : 0,
                ParamValue = i < values.Count ? values[i] : (i < defaults.Count ? defaults[i] : 0),
                Min = i < ranges.Count ? ranges[i].Key : 0,
                Max = i < ranges.Count ? ranges[i].Value : 0,
                IsShow = i < shows.Count && shows[i] == 1,
                _defaultIsShow = i < shows.Count && shows[i] == 1,
            }).ToList();
        }
        /// <summary>
        /// The pack's scheme for the period: this table keeps one scheme a pack (id 0), whichever id
        /// is asked (-100, the current one), with the period's parameters and lines. A pack without
        /// parameters or lines gives none.
        /// </summary>
        public IndicatorScheme GetIndicatorConfigParamter(string packKey, Period period, int schemeId)
        {
            // An unknown pack gives null here, unlike the list getters, which give empty lists, so
            // callers need to test the result.
            if (!DefualtParamterDic.ContainsKey(packKey))
            {
                return null;
            }
            // A new scheme is built on every call, so changes made to it are not kept in this
            // manager.
            var scheme = new IndicatorScheme();
            // Filled first so that the load it may trigger has already populated LineInfoDic for
            // the period. The next line then returns that same cached list.
            scheme.IndicatorParamter.ParamList = GetParamsInfoList(packKey, period);
            scheme.IndicatorParamter.LineInfoList = GetLineInfoList(packKey, period);
            return scheme;
        }
        /// <summary>
        /// 获取包的最大最小参数列表
        /// </summary>
        /// <param name="packKey"></param>
        /// <returns></returns>
        public List<KeyValuePair<Int32, Int32>> GetParamMinMaxList(string packKey)
        {
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                // Returns what the entry holds under ParamMinMaxList, as IsParamCorrect and
                // GetParamsInfoList read it.
                return setParamter.ParamMinMaxList;
            }
            return new List<KeyValuePair<Int32, Int32>>();
        }
        /// <summary>
        /// 请求参数集
        /// </summary>
        /// <param name="packKey"></param>
        /// <returns></returns>
        public List<int> GetParamList(string packKey, Period period)
        {
            // Lazy per-period load. A cached list is returned as is; otherwise LoadParam runs once
            // for the period.
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                if (!setParamter.ParamDic.ContainsKey(period))
                {

                    // Line info is created before LoadParam because LoadParam calls
                    // GetLineInfoList. If the period were missing there, GetLineInfoList would
                    // create it and start a nested LoadParam, and the file would be read twice.
                    if (!setParamter.LineInfoDic.ContainsKey(period))
                    {
                        // Each line info starts with only its name; LoadParam then sets width,
                        // color and show on these objects.
                        List<IndicatorLineInfo> line_list = new List<IndicatorLineInfo>();
                        foreach (var item in setParamter.GetLineNameList())
                        {
                            line_list.Add(new IndicatorLineInfo() { name = item });
                        }
                        setParamter.LineInfoDic[period] = line_list;
                    }
                    // LoadParam can return without caching anything, for instance when the pack
                    // has no entry in DicKeyToPackName or the settings folder cannot be created.
                    LoadParam(packKey, period);
                }
                // Hence TryGetValue here. After such a failed load the defaults are returned
                // without being cached, so the next call tries the file again.
                if (setParamter.ParamDic.TryGetValue(period, out var loadedList))
                {
                    return loadedList;
                }
                return setParamter.GetDefaultParam();
            }
            // An unknown pack gives an empty list, as the other getters do.
            return new List<int>();
        }
        /// <summary>
        /// 设置参数集
        /// </summary>
        /// <param name="packKey"></param>
        /// <param name="period"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public List<int> SetParamList(string packKey, Period period, List<int> paramList)
        {
            // Loads the period first, when it is not cached yet, so its line styles come from the
            // file. Only after that does it overwrite the loaded parameters with the caller's
            // list; in the reverse order the file would win.
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                if (!setParamter.ParamDic.ContainsKey(period))
                {

                    // Same pre-creation as in GetParamList, so LoadParam fills these line objects
                    // without starting a nested load.
                    if (!setParamter.LineInfoDic.ContainsKey(period))
                    {
                        List<IndicatorLineInfo> line_list = new List<IndicatorLineInfo>();
                        foreach (var item in setParamter.GetLineNameList())
                        {
                            line_list.Add(new IndicatorLineInfo() { name = item });
                        }
                        setParamter.LineInfoDic[period] = line_list;
                    }
                    LoadParam(packKey, period);
                }
                // Stores the caller's list object itself in the cache and returns it. No range
                // check runs, and nothing in this method writes to the ini file.
                return setParamter.ParamDic[period] = paramList;
            }
            // For an unknown pack nothing is stored and an empty list is returned.
            return new List<int>();
        }
        /// <summary>
        /// 请求线的配色
        /// </summary>
        /// <param name="packKey"></param>
        /// <returns></returns>
        public List<IndicatorLineInfo> GetLineInfoList(string packKey, Period period)
        {
            if (DefualtParamterDic.TryGetValue(packKey, out var setParamter))
            {
                // The new list is stored before LoadParam runs. LoadParam's own GetLineInfoList
                // call then finds it and fills these same objects in place instead of starting
                // another load.
                if (!setParamter.LineInfoDic.ContainsKey(period))
                {
                    List<IndicatorLineInfo> line_list = new List<IndicatorLineInfo>();
                    foreach (var item in setParamter.GetLineNameList())
                    {
                        line_list.Add(new IndicatorLineInfo() { name = item });
                    }
                    setParamter.LineInfoDic[period] = line_list;
                    LoadParam(packKey, period);
                }
                // Returns the cached list itself, so width, color and show changes made through it
                // by one caller are seen by every later caller for this pack and period.
                return setParamter.LineInfoDic[period];
            }
            return new List<IndicatorLineInfo>();
        }
        public bool IsParamCorrect(String key, List<int> load_list_param)
        {
            // A pack missing from the default table never passes.
            if (!DefualtParamterDic.ContainsKey(key))
            { return false; }
            var minMaxList = DefualtParamterDic[key];
            // A null list, or one whose length differs from ParamMinMaxList, fails outright. A
            // saved list with a missing or extra value is therefore rejected as a whole.
            if (load_list_param != null && load_list_param.Count == minMaxList.ParamMinMaxList.Count)
            {
                var isPassed = true;
                for (var i = 0; i < load_list_param.Count; i++)
                {
                    // Bounds are inclusive at both ends, and one value out of range fails the
                    // whole list. Example with pairs (5,40), (10,200), (2,40): {12,26,9} passes,
                    // {4,26,9} fails on 4 < 5, and {12,26} already failed on its length.
                    isPassed &= load_list_param[i] >= minMaxList.ParamMinMaxList[i].Key
                        && load_list_param[i] <= minMaxList.ParamMinMaxList[i].Value;
                }
                return isPassed;
            }
            return false;
        }
        /// <summary>
        /// 加载参数
        /// </summary>
        /// <param name="packKey"></param>
        /// <param name="period"></param>
        public void LoadParam(string packKey, Period period)
        {
            // A pack name is needed to build the file name. Without one nothing is loaded, and the
            // period's caches stay as the caller left them.
            if (!system_variable_instance.instance.DicKeyToPackName.ContainsKey(packKey))
                return;
            if (!DefualtParamterDic.ContainsKey(packKey))
                return;
            // The period's name becomes part of the per-period file name.
            string sperid = period.name;
            var mySetting = DefualtParamterDic[packKey];
            var packName = system_variable_instance.instance.DicKeyToPackName[packKey];
            // Settings live under the program folder in users\<account>\index_setting\. The
            // account comes from NewProtocol.CurrentToken.Info, which must be reachable whenever a
            // load runs.
            string account = NewProtocol.CurrentToken.Info.Account;
            string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\" + "index_setting\\";
            // remotefilepre tracks the same file's path relative to the account folder. It is
            // appended to UsersDirectoryManager's upload list when this method rewrites
            // select_group.
            var remotefilepre = "index_setting\\";
            // The subfolder comes from the key's text, compared case-insensitively. A key
            // containing CANDLE goes to candle, one containing TICK goes to tick, and every other
            // key goes to trend. CANDLE is tested first, so a key containing both words goes to
            // candle.
            if (packKey.ToUpper().Contains("CANDLE"))
            {
                path += "candle\\";
                remotefilepre += "candle\\";
            }
            else if (packKey.ToUpper().Contains("TICK"))
            {
                path += "tick\\";
                remotefilepre += "tick\\";
            }
            else
            {
                path += "trend\\";
                remotefilepre += "trend\\";
            }
            // If the folder is missing and cannot be created, the method returns silently with
            // nothing cached.
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    return;
                }
            }
            // Two candidate files: NEW_<pack>_<period>.ini for one period and NEW_<pack>.ini
            // shared by all periods. Example: pack name MA and period name D give NEW_MA_D.ini,
            // used when it exists, else NEW_MA.ini.
            string filename_period = path + @"NEW_" + packName + "_" + sperid + ".ini";
            string filename = path + @"NEW_" + packName + ".ini";
            // From here on, path holds the chosen file rather than the folder.
            if (System.IO.File.Exists(filename_period))
            {
                path = filename_period;
                remotefilepre += "NEW_" + packName + "_" + sperid + ".ini";

            }
            else
            {
                path += @"NEW_" + packName + ".ini";
                remotefilepre += "NEW_" + packName + ".ini";
            }
            // For every pack but CandleMaPack, filename becomes the chosen file, so selection,
            // groups and line styles all come from one file. CandleMaPack keeps filename on the
            // shared NEW_<pack>.ini. Its select_group can come from the per-period file, while
            // group values and line styles always come from the shared one.
            if (!packKey.Equals(IndicatorKeys.CandleMaPack))
            {
                filename = path;
            }
            // Gets the cached line list for the period. Callers create it before calling, so this
            // fills those same objects rather than starting another load.
            var lineinfoList = GetLineInfoList(packKey, period);
            // Set only by the line fields below, never by the parameter list. A file with a
            // parameter group but no line entries therefore still ends in the default branch,
            // which replaces the loaded parameters with the defaults.
            bool isLoadedConfig = false;
            if (System.IO.File.Exists(path))
            {
                // select_group in [config] names the active group; an empty value falls back to
                // the fixed default group name.
                string group = ini_file.GetPrivateProfileString("config", "select_group", string.Empty, path);
                if (String.IsNullOrEmpty(group))
                {
                    group = "默认参数";
                }
                StringBuilder sbParam = new StringBuilder(1024);
                sbParam.Append(ini_file.GetPrivateProfileString("group", group, string.Empty, filename));
                // If the named group has no entry in [group], the default group is tried instead,
                // its name is written back as select_group, and the file is queued for upload. The
                // write happens even when the default group is empty too.
                if (String.IsNullOrEmpty(sbParam.ToString()))
                {
                    group = "默认参数";
                    sbParam = new StringBuilder(1024);
                    sbParam.Append(ini_file.GetPrivateProfileString("group", group, string.Empty, filename));
                    WinApi.WritePrivateProfileString("config", "select_group", group, path);
                    UsersDirectoryManager.instance.uploadfiles += remotefilepre;
                }
                // If both lookups came back empty, no parameters are set here. isLoadedConfig
                // stays false, and the default branch below supplies everything.
                if (!string.IsNullOrEmpty(sbParam.ToString()))
                {
                    // Comma-separated integers. Empty pieces are skipped, and a piece
                    // Convert.ToInt32 cannot read becomes 0. Example: "20,,x,5" gives {20, 0, 5}.
                    string[] ptr = sbParam.ToString().Split(new char[] { ',' });
                    List<int> load_list_param = new List<int>();
                    foreach (string temptr in ptr)
                    {
                        if (string.IsNullOrEmpty(temptr))
                        {
                            continue;
                        }
                        int val = 0;
                        try
                        {
                            val = Convert.ToInt32(temptr);
                        }
                        catch (Exception ex)
                        {

                        }
                        load_list_param.Add(val);
                    }
                    // The parsed list is kept only when IsParamCorrect accepts it; otherwise the
                    // defaults replace it. A 0 from an unreadable piece fails any pair whose lower
                    // end is above 0.
                    if (IsParamCorrect(packKey, load_list_param))
                    {
                        mySetting.ParamDic[period] = load_list_param;
                    }
                    else
                    {
                        mySetting.ParamDic[period] = mySetting.GetDefaultParam();
                    }
                    //线条设置
                    int itr = 0;
                    // Each line reads the key named after the line in the section named after the
                    // group (not in [group]), as width,color,show.
                    foreach (var item in lineinfoList)
                    {
                        string[] tempptr = ini_file.GetPrivateProfileString(group, item.name, String.Empty, filename).Split(new char[] { ',' });
                        if (tempptr.Length >= 1 && !String.IsNullOrEmpty(tempptr[0]))
                        {
                            int iLineWidth = 1;
                            try
                            {
                                iLineWidth = Convert.ToInt32(tempptr[0]);
                            }
                            catch (Exception ex)
                            {

                            }
                            // Width is kept within 1 to 9; a value out of that range, or
                            // unreadable, becomes 1. Example: "12,15,1" gives width 1, color "15",
                            // shown.
                            if (iLineWidth > 9 || iLineWidth < 1)
                            {
                                iLineWidth = 1;
                            }
                            item.LineWidth = iLineWidth;
                            isLoadedConfig = true;
                        }
                        if (tempptr.Length >= 2 && !String.IsNullOrEmpty(tempptr[1]))
                        {
                            // The color text is stored as is, without any check.
                            item.ColorIndex = tempptr[1];
                            isLoadedConfig = true;
                        }
                        if (tempptr.Length >= 3 && !String.IsNullOrEmpty(tempptr[2]))
                        {
                            // Only "0" hides the line; any other non-empty text, such as "1" or
                            // "yes", shows it.
                            if (tempptr[2] == "0")
                            {
                                item.IsShow = false;
                            }
                            else
                            {
                                item.IsShow = true;
                            }
                            isLoadedConfig = true;
                        }
                        itr++;
                    }
                }
            }

            // Reached when no line field was read, including when no file exists at all.
            if (!isLoadedConfig)
            {
                // CandleMaPack first tries a shipped default file: it is copied over the shared
                // NEW_<pack>.ini, then LoadParam runs again to read it.
                if (packKey.Equals(IndicatorKeys.CandleMaPack))
                {
                    string defaultpath = Weldalio.Sdk.Directories.Portable + "\\document\\default_param\\NEW_" + packName + ".ini";
                    // The guard flag stops the nested run from copying again. That run falls
                    // through to the built-in defaults if the copied file still gives no line
                    // settings.
                    if (System.IO.File.Exists(defaultpath) && !_isLoadingDefaultMa)
                    {
                        try
                        {
                            // Copy errors are swallowed; the nested load still runs and reads
                            // whatever file is there, or none.
                            System.IO.File.Copy(defaultpath, filename, true);

                        }
                        catch (Exception)
                        {

                        }
                        // The finally block resets the flag even if the nested load throws, so
                        // later loads can copy the file again.
                        _isLoadingDefaultMa = true;
                        try
                        {
                            LoadParam(packKey, period);
                        }
                        finally
                        {
                            _isLoadingDefaultMa = false;
                        }
                        // Skips the built-in defaults below, because the nested run has already
                        // set the period's parameters, either from the file or from the defaults.
                        return;
                    }
                }
                //默认参数
                mySetting.ParamDic[period] = mySetting.GetDefaultParam();
                //线条设置
                //-----颜色
                List<string> array_color = mySetting.GetDefaultColor();
                //-----是否显示
                List<int> array_show = mySetting.GetDefaultShow();
                int itr = 0;
                foreach (var item in lineinfoList)
                {
                    if (itr >= array_color.Count)
                        return;
                    item.ColorIndex = array_color[itr];
                    item.LineWidth = 1;//默认1；
                    try
                    {
                        // A line with no show flag at its index counts as hidden.
                        if (itr < array_show.Count && array_show[itr] == 1)
                        {
                            item.IsShow = true; ;
                        }
                        else
                        {
                            item.IsShow = false;
                        }
                        itr++;
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }

    }
}
