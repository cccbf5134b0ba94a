/*
 * Lets option-related pages reach the handlers bound to one option-calculator window, keyed by a
 * window id, through a single shared OptionPageHelper, and holds a table of chart indicator ids.
 * RegisterEvent copies the delegate each private event holds at that moment into nine
 * dictionaries, one for each kind of request, and UnregisterEvent drops a window's entries from
 * all of them. Each Get, Set or Show method looks up the window's entry in its own dictionary and
 * invokes it. A call for a window with no entry does nothing, and a getter then returns
 * string.Empty. IndicatorIds is a separate static table of string ids for time-share, candlestick
 * and tick chart indicators.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk {
    /// <summary>
    /// 扩展期权相关页面跟主界面的交互。
    /// </summary>
    public class OptionPageHelper {
        /// <summary>
        /// 扩展该对象时，保证线程安全
        /// </summary>
        private static OptionPageHelper _instance = null;
        /// <summary>
        /// Lock object used only while the shared instance is being created; the dictionary
        /// accesses below take no lock.
        /// </summary>
        private static readonly object _locker = new object();
        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check stops two
        /// threads that both saw null from each creating an instance, so every caller gets the same
        /// object.
        /// </summary>
        public static OptionPageHelper GetInstance() {
            if (_instance == null) {
                lock (_locker) {
                    if (_instance == null) {
                        _instance = new OptionPageHelper();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Maps a window id to the handler that supplies that window's volume data. The setter is
        /// public, so callers can replace the whole map or add entries without RegisterEvent, and a
        /// stored value may be null.
        /// </summary>
        public Dictionary<string, Func<string, string>> GetVolumeDataEventDic { get; set; } = new Dictionary<string, Func<string, string>>();
        /// <summary>
        /// RegisterEvent copies this event's current delegate into the dictionary above. Delegates
        /// are immutable, so handlers added to the event after a window registers do not reach that
        /// window's stored entry.
        /// </summary>
        private event Func<string, string> GetVolumeDataEvent;

        public Dictionary<string, Func<string, string>> GetPositionDataEventDic { get; set; } = new Dictionary<string, Func<string, string>>();
        private event Func<string, string> GetPositionDataEvent;

        public Dictionary<string, Func<string, string>> GetVolatilityDataEventDic { get; set; } = new Dictionary<string, Func<string, string>>();
        private event Func<string, string> GetVolatilityDataEvent;

        public Dictionary<string, Func<string, string>> GetLatestPriceDataEventDic { get; set; } = new Dictionary<string, Func<string, string>>();
        private event Func<string, string> GetLatestPriceDataEvent;

        public Dictionary<string, Func<string, string>> GetSelectedPriceEventDic { get; set; } = new Dictionary<string, Func<string, string>>();
        private event Func<string, string> GetSelectedPriceEvent;

        /// <summary>
        /// The setter-style handlers return nothing. Most take two strings, but the trade-type
        /// handler takes two bools, so each dictionary's value type must match the signature of its
        /// own event.
        /// </summary>
        public Dictionary<string, Action<string, string>> SetSelectedPriceEventDic { get; set; } = new Dictionary<string, Action<string, string>>();
        private event Action<string, string> SetSelectedPriceEvent;

        public Dictionary<string, Action<string, string>> ShowTipsEventDic { get; set; } = new Dictionary<string, Action<string, string>>();
        private event Action<string, string> ShowTipsEvent;

        public Dictionary<string, Action<bool, bool>> SetTradeTypeEventDic { get; set; } = new Dictionary<string, Action<bool, bool>>();
        private event Action<bool, bool> SetTradeTypeEvent;

        public Dictionary<string, Action<string, string>> SetOptionSecurityEventDic { get; set; } = new Dictionary<string, Action<string, string>>();
        private event Action<string, string> SetOptionSecurityEvent;

        /// <summary>
        /// A private constructor leaves GetInstance as the only way to get an instance.
        /// </summary>
        private OptionPageHelper() {

        }

        /// <summary>
        /// 注册事件，期权计算器界面初始化完后就注册。
        /// 保存所有的期权计算器窗口的绑定事件。
        /// </summary>
        public void RegisterEvent(string windowID) {
            // An existing entry is left in place, so registering the same window again never
            // overwrites handlers that are already stored. A null windowID makes the dictionary
            // throw ArgumentNullException at the first check, before any map changes.
            if (!GetVolumeDataEventDic.ContainsKey(windowID))
                GetVolumeDataEventDic.Add(windowID, GetVolumeDataEvent);
            if (!GetPositionDataEventDic.ContainsKey(windowID))
                GetPositionDataEventDic.Add(windowID, GetPositionDataEvent);
            if (!GetVolatilityDataEventDic.ContainsKey(windowID))
                GetVolatilityDataEventDic.Add(windowID, GetVolatilityDataEvent);
            if (!GetLatestPriceDataEventDic.ContainsKey(windowID))
                GetLatestPriceDataEventDic.Add(windowID, GetLatestPriceDataEvent);
            if (!GetSelectedPriceEventDic.ContainsKey(windowID))
                GetSelectedPriceEventDic.Add(windowID, GetSelectedPriceEvent);
            if (!SetSelectedPriceEventDic.ContainsKey(windowID))
                SetSelectedPriceEventDic.Add(windowID, SetSelectedPriceEvent);
            if (!ShowTipsEventDic.ContainsKey(windowID))
                ShowTipsEventDic.Add(windowID, ShowTipsEvent);
            if (!SetTradeTypeEventDic.ContainsKey(windowID))
                SetTradeTypeEventDic.Add(windowID, SetTradeTypeEvent);
            if (!SetOptionSecurityEventDic.ContainsKey(windowID))
                SetOptionSecurityEventDic.Add(windowID, SetOptionSecurityEvent);
        }

        /// <summary>
        /// 反注册事件，关闭指定窗口的期权计算器。
        /// 删除指定期权计算器的绑定事件。
        /// </summary>
        /// <param name="windowID"></param>
        public void UnregisterEvent(string windowID) {
            // Each dictionary is checked on its own, so a window that is missing from some maps is
            // still removed from the rest.
            if (GetVolumeDataEventDic.ContainsKey(windowID))
                GetVolumeDataEventDic.Remove(windowID);
            if (GetPositionDataEventDic.ContainsKey(windowID))
                GetPositionDataEventDic.Remove(windowID);
            if (GetVolatilityDataEventDic.ContainsKey(windowID))
                GetVolatilityDataEventDic.Remove(windowID);
            if (GetLatestPriceDataEventDic.ContainsKey(windowID))
                GetLatestPriceDataEventDic.Remove(windowID);
            if (GetSelectedPriceEventDic.ContainsKey(windowID))
                GetSelectedPriceEventDic.Remove(windowID);
            if (SetSelectedPriceEventDic.ContainsKey(windowID))
                SetSelectedPriceEventDic.Remove(windowID);
            if (ShowTipsEventDic.ContainsKey(windowID))
                ShowTipsEventDic.Remove(windowID);
            // Dictionary.Remove returns false for a missing key instead of throwing, so these two
            // unguarded calls behave the same way as the guarded removals above.
            SetTradeTypeEventDic.Remove(windowID);
            SetOptionSecurityEventDic.Remove(windowID);
        }

        /// <summary>
        /// 提供给各个期权相关的页面，获取期权成交量数据
        /// </summary>
        public string GetAllVolumeData(string windowID) {
            // There are three outcomes: string.Empty when the window has no entry; null when the
            // entry holds a null delegate, because ?.Invoke yields null and replaces the default;
            // otherwise the handler's return value. The handler receives the window id as its
            // argument.
            string result = string.Empty;
            if (GetVolumeDataEventDic.TryGetValue(windowID, out var action)) {
                result = action?.Invoke(windowID);
            }
            return result;
        }

        /// <summary>
        /// 提供给各个期权相关的页面，获取期权持仓量数据
        /// </summary>
        public string GetAllPositionData(string windowID) {
            // Uses the same lookup and the same three outcomes as GetAllVolumeData, but reads the
            // position-data dictionary.
            string result = string.Empty;
            if (GetPositionDataEventDic.TryGetValue(windowID, out var action)) {
                result = action?.Invoke(windowID);
            }
            return result;
        }

        /// <summary>
        /// 提供给各个期权相关的页面，获取期权隐含波动率数据
        /// </summary>
        public string GetAllVolatilityData(string windowID) {
            // Uses the same lookup and outcomes as GetAllVolumeData, but reads the volatility
            // dictionary.
            string result = string.Empty;
            if (GetVolatilityDataEventDic.TryGetValue(windowID, out var action)) {
                result = action?.Invoke(windowID);
            }
            return result;
        }

        /// <summary>
        /// 提供给各个期权相关的页面，获取期权的最新价格数据
        /// </summary>
        public string GetAllLatestPriceData(string windowID) {
            // Uses the same lookup and outcomes as GetAllVolumeData, but reads the latest-price
            // dictionary.
            string result = string.Empty;
            if (GetLatestPriceDataEventDic.TryGetValue(windowID, out var action)) {
                result = action?.Invoke(windowID);
            }
            return result;
        }

        /// <summary>
        /// 提供给期权相关页面，获取期权选中的价格数据
        /// </summary>
        public string GetSelectedPriceData(string windowID) {
            // Uses the same lookup and outcomes as GetAllVolumeData, but reads the selected-price
            // getter dictionary, which is separate from the setter dictionary used by
            // SetSelectedPriceData.
            string result = string.Empty;
            if (GetSelectedPriceEventDic.TryGetValue(windowID, out var action)) {
                result = action?.Invoke(windowID);
            }
            return result;
        }

        /// <summary>
        /// 提供给期权相关页面，设置期权选中的价格数据
        /// </summary>
        public void SetSelectedPriceData(string priceList, string windowID) {
            // The handler is called with priceList first and windowID second, the same order as
            // this method's parameters. Nothing happens when the window has no entry or its entry
            // is null.
            if (SetSelectedPriceEventDic.TryGetValue(windowID, out var action)) {
                action?.Invoke(priceList, windowID);
            }
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="msg"></param>
        public void ShowClientMSG(string msg, string windowID) {
            // Passes the message and then the window id to the window's tips handler. Nothing is
            // shown when no entry exists.
            if (ShowTipsEventDic.TryGetValue(windowID, out var action)) {
                action?.Invoke(msg, windowID);
            }
        }

        /// <summary>
        /// 设置委托单买卖方向
        /// </summary>
        public void SetTradeType(bool isBuy, bool isCall, string windowID) {
            // Here windowID only chooses which handler runs. The handler receives only the two
            // flags, for example (true, false) when isBuy is true and isCall is false.
            if (SetTradeTypeEventDic.TryGetValue(windowID, out var action)) {
                action?.Invoke(isBuy, isCall);
            }
        }

        /// <summary>
        /// 设置列表中选中期权
        /// </summary>
        public void SetOptionSecurity(string market, string code, string windowID) {
            // As with SetTradeType, the window id only selects the handler. The handler receives
            // the market first and the code second.
            if (SetOptionSecurityEventDic.TryGetValue(windowID, out var action)) {
                action?.Invoke(market, code);
            }
        }
    }

    /// <summary>
    /// Static table of indicator ids as strings. The ids cannot share a numeric type, because some
    /// are digits only while others contain letters.
    /// </summary>
    public class IndicatorIds {
        /// <summary>
        /// These are static readonly fields rather than const, so assemblies that use them read the
        /// values at run time instead of compiling copies of them in.
        /// </summary>
        public static readonly string TrendVolumeIndicatorId = "74430365401571586"; //分时-成交量
        /// <summary>
        /// Static field initializers run in textual order. TrendAverageIndicatorId below copies
        /// this field, so this declaration must stay above it, or that field would be initialized
        /// to null.
        /// </summary>
        public static readonly string TrendIndicatorId = "74430365402362115"; //分时-分时图
        /// <summary>
        /// Default string equality is ordinal and case-sensitive, so letter case is part of each
        /// id: this one is in lower case, while the candlestick ids with letters are in upper case.
        /// </summary>
        public static readonly string TrendPositionIndicatorId = "2989d8"; //分时-持仓量
        public static readonly string TrendYesterdayVolumeIndicatorId = "74430365402362114"; //分时-昨量
        public static readonly string TrendBeatIndicatorId = "74430365402358019"; //分时-打单
        public static readonly string TrendMacdIndicatorId = "98c0f"; //分时-MACD
        public static readonly string TrendKdjIndicatorId = "98c10"; //分时-KDJ
        public static readonly string TrendRsiIndicatorId = "98c11"; //分时-RSI
        public static readonly string TrendFutureQZXVolumeIndicatorId = "73661961245671685"; //分时-期指量
        public static readonly string Trend9ZhuanIndicatorId = "73661961245663493"; //分时-9转
        public static readonly string TrendBigVolumeIndicatorId = "74430365401567490"; //分时-现手
        public static readonly string TrendTASVolumeIndicatorId = "73661961245675781"; //分时-转换的成交量
        // 分时-均价: the average line is drawn by the trend chart's own pack (TrendDataHandler), so it is that pack's id.
        public static readonly string TrendAverageIndicatorId = TrendIndicatorId;

        /// <summary>
        /// The candlestick ids start here. Each field holds one id string that is set when the
        /// class is first used.
        /// </summary>
        public static readonly string CandleIndicatorId = "74430365402366210"; //K线-K线图
        public static readonly string CandleVolumeIndicatorId = "3089DA"; //K线-成交量
        public static readonly string CandleAmountIndicatorId = "9C89DB"; //K线-成交额
        public static readonly string CandleMacdIndicatorId = "3E8C93"; //K线-MACD
        public static readonly string CandleKdjIndicatorId = "1A09C8"; //K线-KDJ
        public static readonly string CandleBollIndicatorId = "3D09CB"; //K线-BOLL
        public static readonly string Candle9ZhuanIndicatorId = "73661961245667588"; //K线-9转
        public static readonly string CandleBbiIndicatorId = "80371282532307207"; //K线-BBI
        public static readonly string CandleRsiIndicatorId = "3009C8"; //K线-RSI
        public static readonly string CandleBiasIndicatorId = "3509C8"; //K线-BIAS
        public static readonly string CandleExpmaIndicatorId = "2809C8"; //K线-EXPMA
        public static readonly string CandleWrIndicatorId = "50C83"; //K线-WR
        public static readonly string CandleAsiIndicatorId = "2E09C8"; //K线-ASI
        public static readonly string CandleVrIndicatorId = "2C09C8"; //K线-VR
        public static readonly string CandleCciIndicatorId = "3189D4"; //K线-CCI
        public static readonly string CandleEneIndicatorId = "QIHUOENE"; //K线-ENE
        public static readonly string CandleDkxIndicatorId = "432"; //K线-DKX
        public static readonly string CandleDmiIndicatorId = "2609C8"; //K线-DMI
        public static readonly string CandlePositionIndicatorId = "20A9F"; //K线-持仓量
        public static readonly string CandleMaIndicatorId = "1C09C8"; //K线-MA
        public static readonly string CandleOBVIndicatorId = "2D09C8"; //K线-OBV
        public static readonly string CandleLgtPositionIndicatorId = "74430365402358018"; //K线-龙虎持仓
        public static readonly string CandleLgtMoneyIndicatorId = "74430365402353923"; //K线-龙虎金额
        public static readonly string CandleFutureQZXIndicatorId = "73661961245675780"; //K线-期现
        public static readonly string CandleWuXianPuIndicatorId = "73661961245663492"; //K线-五线谱
        public static readonly string CandleBasisIndicatorId = "73661961245671684"; //K线-基差
        public static readonly string CandleKDIndicatorId = "80DAF"; //K线-KD
        public static readonly string CandleMTMIndicatorId = "61942286711509255"; //K线-MTM
        public static readonly string CandlePSYIndicatorId = "61942286711521543";//K线-PSY
        public static readonly string CandleARBRIndicatorId = "2A09C8";//K线-ARBR
        public static readonly string CandleROCIndicatorId = "61942286711525638";//K线-ROC
        public static readonly string CandleADTMIndicatorId = "61942286711492870";//K线-ADTM
        public static readonly string CandleATRIndicatorId = "2109CE";//K线-ATR
        public static readonly string CandleB3612IndicatorId = "61942286711488775";//K线-3612
        public static readonly string CandleCRIndicatorId = "61942286711488774";//K线-CR
        public static readonly string CandleDBCDIndicatorId = "61942286711484679";//K线-DBCD
        public static readonly string CandleDDIIndicatorId = "61942286711484678";//K线-DDI
        public static readonly string CandleMIIndicatorId = "61942286711480583";//K线-MI
        public static readonly string CandleMICDIndicatorId = "61942286711480582";//K线-MICD
        public static readonly string CandleQHLSRIndicatorId = "61942286711476487";//K线-QHLSR
        public static readonly string CandleRCIndicatorId = "61942286711476486";//K线-RC
        public static readonly string CandleRCCDIndicatorId = "61942286711472391";//K线-RCCD
        public static readonly string CandleSRDMIndicatorId = "61942286711472390";//K线-SRDM
        public static readonly string CandleZDZBIndicatorId = "61942286711468295";//K线-ZDZB
        public static readonly string CandleShortLineIndicatorId = "61942286711468294";//K线-ShortLine
        public static readonly string CandleLongLineIndicatorId = "61942286711464199";//K线-LongLine
        public static readonly string CandleTASVolumeIndicatorId = "73661961245679876";//K线-转换值的成交额
        public static readonly string CandleMainSarIndicatorId = "1609D3";//K线-SAR主图指标
        public static readonly string CandleFunctionIndicatorId = "74430365401583875";//K线-Function公式主图指标
        public static readonly string CandleMyLanguageIndicatorId = "74430365401575682";//K线-MyLanguae副图指标
        public static readonly string CandleMainMyLanguageIndicatorId = "74430365401571587";//K线-MyLanguae主图指标
        public static readonly string CandleMASSIndicatorId = "80371282532315398";//K线-MASS
        public static readonly string CandleMFIIndicatorId = "80371282532315399";//K线-MFI
        public static readonly string CandlePRICEOSCIndicatorId = "80371282532319494";//K线-PRICEOSC
        public static readonly string CandleSLOWKDIndicatorId = "80371282532319495";//K线-SLOWKD
        public static readonly string CandleSRMIIndicatorId = "78959030999257354";//K线-SRMI
        public static readonly string CandleZLJCIndicatorId = "78959030999257355";//K线-ZLJC
        public static readonly string CandleZLMMIndicatorId = "78959030999261450";//K线-ZLMM
        public static readonly string CandleADIndicatorId = "78959030999261451";//K线-AD
        public static readonly string CandleMVIndicatorId = "78959030999265546";//K线-MV
        public static readonly string CandlePVTIndicatorId = "78959030999265547";//K线-PVT
        public static readonly string CandleVOSCIndicatorId = "78959030999269642";//K线-VOSC
        public static readonly string CandleVROCIndicatorId = "78959030999269643";//K线-VROC
        public static readonly string CandleVRSIIndicatorId = "78959030999273738";//K线-VRSI
        public static readonly string CandleWADIndicatorId = "78959030999273739";//K线-WAD
        public static readonly string CandleWVADIndicatorId = "75492750799409416";//K线-WVAD
        public static readonly string CandleBBIBOLLIndicatorId = "75492750799409417";//K线-BBIBOLL
        public static readonly string CandleCDPIndicatorId = "75492750799413512";//K线-CDP
        public static readonly string CandleENVIndicatorId = "75492750799413513";//K线-ENV
        public static readonly string CandleSPIndicatorId = "75492750799417608";//K线-SP
        public static readonly string CandleHCLIndicatorId = "75492750799417609";//K线-HCL
        public static readonly string CandlePUBUIndicatorId = "75492750799421704";//K线-PUBU
        public static readonly string CandleMIKEIndicatorId = "75492750799421705";//K线-MIKE
        public static readonly string CandleRiseFallIndicatorId = "74430365401575683"; //涨跌家数
        public static readonly string CandleCommodityIndicatorId = "74360288657096969";//商指

        /// <summary>
        /// The comments on the ids from here on drop the K线- prefix used above, but the field names
        /// still start with Candle, except for the two Tick ids at the end.
        /// </summary>
        public static readonly string CandleDMAIndicatorId = "3F09CF";//DMA
        public static readonly string CandleSARViceIndicatorId = "78874741137617033";//SARVice
        public static readonly string CandleRZRQIndicatorId = "75492750799425800";//融资融券
        public static readonly string CandleBBIViceIndicatorId = "1F09CF";//BBI
        public static readonly string CandleDPOIndicatorId = "50CCC";//DPO
        public static readonly string CandleTRIXIndicatorId = "2909C8";//TRIX
        public static readonly string CandleNewDMAIndicatorId = "78874741137617032";//NEWDMA
        public static readonly string CandleZLJEIndicatorId = "75492750799425801";//ZLJE
        public static readonly string CandleYMJHBYSIndicatorId = "75190785138962692";//YMJHBYS
        /// <summary>
        /// The tick ids close the table. Like every field in this class, they are assigned once
        /// during type initialization and are read-only afterwards.
        /// </summary>
        public static readonly string TickIndicatorId = "74430365401579778"; //分价图
        public static readonly string TickVolumeIndicatorId = "74430365401567491"; //分价图-成交量
    }
}
