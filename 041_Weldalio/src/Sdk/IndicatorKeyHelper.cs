/*
 * Maps indicator names to fixed indicator ID strings. GetInditorID upper-cases the given name and
 * selects the ID through a switch, returning an empty string for an unknown name. With no name at
 * all it returns the candle-chart or trend ID, depending on isCandle. The constants hold the same
 * IDs, and several switch cases repeat them as literals instead of referring to them.
 */
using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Two pairs of constants share a value: DMA and 新DMA, and 一目均衡表演示 and 大单成交量. An ID alone
    /// therefore cannot tell the members of a pair apart.
    /// </summary>
    public static class IndicatorKeyHelper
    {
        /// <summary>
        /// 趋势分析
        /// </summary>
        public const string TREND = "109C8";
        /// <summary>
        /// K线
        /// </summary>
        public const string KLINE = "C09C8";
        /// <summary>
        /// 持仓量
        /// </summary>
        public const string 持仓量 = "20A9F";
        /// <summary>
        /// 成交额
        /// </summary>
        public const string 成交额 = "9C89DB";
        /// <summary>
        /// 成交量
        /// </summary>
        public const string 成交量 = "3089DA";
        /// <summary>
        /// KDJ
        /// </summary>
        public const string KDJ = "1A09C8";
        /// <summary>
        /// MACD
        /// </summary>
        public const string MACD = "3E8C93";
        /// <summary>
        /// RSI
        /// </summary>
        public const string RSI = "3009C8";
        /// <summary>
        /// WR
        /// </summary>
        public const string WR = "3109C8";
        /// <summary>
        /// VR
        /// </summary>
        public const string VR = "2C09C8";
        /// <summary>
        /// KD
        /// </summary>
        public const string KD = "80DAF";
        /// <summary>
        /// BIAS
        /// </summary>
        public const string BIAS = "3509C8";
        /// <summary>
        /// DMA
        /// </summary>
        public const string DMA = "3F09CF";
        /// <summary>
        /// 主力买卖
        /// </summary>
        public const string 主力买卖 = "20C0D";
        /// <summary>
        /// BOLL
        /// </summary>
        public const string BOLL = "3D09CB";
        /// <summary>
        /// SAR
        /// </summary>
        public const string SAR = "1609D3";
        /// <summary>
        /// CCI
        /// </summary>
        public const string CCI = "3189D4";
        /// <summary>
        /// DMI
        /// </summary>
        public const string DMI = "2609C8";
        /// <summary>
        /// EXPMA
        /// </summary>
        public const string EXPMA = "2809C8";
        /// <summary>
        /// ASI
        /// </summary>
        public const string ASI = "2E09C8";
        /// <summary>
        /// ARBR
        /// </summary>
        public const string ARBR = "2A09C8";
        /// <summary>
        /// OBV
        /// </summary>
        public const string OBV = "2D09C8";
        /// <summary>
        /// BBI
        /// </summary>
        public const string BBI = "1F09CF";
        /// <summary>
        /// TRIX
        /// </summary>
        public const string TRIX = "2909C8";
        /// <summary>
        /// DPO
        /// </summary>
        public const string DPO = "50CCC";
        /// <summary>
        /// ROC
        /// </summary>
        public const string ROC = "3309C8";
        /// <summary>
        /// ADTM
        /// </summary>
        public const string ADTM = "F09CE";
        /// <summary>
        /// 基差
        /// </summary>
        public const string 基差 = "A0A11";
        /// <summary>
        /// 一目均衡表演示
        /// </summary>
        public const string 一目均衡表演示 = "40A14";
        /// <summary>
        /// B3612
        /// </summary>
        public const string B3612 = "40A12";
        /// <summary>
        /// QHLSR
        /// </summary>
        public const string QHLSR = "40A11";
        /// <summary>
        /// RC
        /// </summary>
        public const string RC = "40A15";
        /// <summary>
        /// ZDZB
        /// </summary>
        public const string ZDZB = "40A13";
        /// <summary>
        /// CR
        /// </summary>
        public const string CR = "2B09C8";
        /// <summary>
        /// MICD
        /// </summary>
        public const string MICD = "609D0";
        /// <summary>
        /// RCCD
        /// </summary>
        public const string RCCD = "809D0";
        /// <summary>
        /// SRDM
        /// </summary>
        public const string SRDM = "1309D0";
        /// <summary>
        /// MI
        /// </summary>
        public const string MI = "1409D0";
        /// <summary>
        /// PSY
        /// </summary>
        public const string PSY = "1489D5";
        /// <summary>
        /// DBCD
        /// </summary>
        public const string DBCD = "D09D0";
        /// <summary>
        /// MTM
        /// </summary>
        public const string MTM = "E09CE";
        /// <summary>
        /// SHORT短线
        /// </summary>
        public const string SHORT短线 = "20AA7";
        /// <summary>
        /// LON长线
        /// </summary>
        public const string LON长线 = "1309CA";
        /// <summary>
        /// 陆股通资金
        /// </summary>
        public const string 陆股通资金 = "20CB5";
        /// <summary>
        /// 陆股通持股
        /// </summary>
        public const string 陆股通持股 = "20CD4";
        /// <summary>
        /// 融资融券
        /// </summary>
        public const string 融资融券 = "309E2";
        /// <summary>
        /// 成交对比
        /// </summary>
        public const string 成交对比 = "30CF4";
        /// <summary>
        /// 新DMA
        /// </summary>
        public const string 新DMA = "3F09CF";
        /// <summary>
        /// 大单成交量
        /// </summary>
        public const string 大单成交量 = "40A14";
        /// <summary>
        /// ATR
        /// </summary>
        public const string ATR = "2109CE";
        /// <summary>
        /// DDI
        /// </summary>
        public const string DDI = "1109D0";
        /// <summary>
        /// 跳动量
        /// </summary>
        public const string 跳动量 = "3109D8";

        

        /// <summary>
        /// isCandle matters only when indicatorKey is null or empty; any non-empty key is decided
        /// by the switch alone.
        /// </summary>
        public static string GetInditorID(bool isCandle,string indicatorKey)
        {
            // Callers get an empty string, never null, for a name the switch does not know.
            string InditorID = "";
            if (!string.IsNullOrEmpty(indicatorKey))
            {
                // ToUpper makes matching case-insensitive for Latin letters, so "macd" and "Macd"
                // both reach the MACD case and give 3E8C93. Every case label must therefore be
                // written in upper case to be reachable through this switch.
                switch (indicatorKey.ToUpper())
                {
                    // Chinese characters have no case, so these names pass through ToUpper
                    // unchanged and must match exactly, without extra spaces or punctuation.
                    case "持仓量":
                        InditorID = 持仓量;
                        break;
                    case "成交额":
                        InditorID = 成交额;
                        break;
                    case "成交量":
                        InditorID = 成交量;
                        break;
                    // The literal equals the KDJ constant; if that constant changes, this literal
                    // must change with it.
                    case "KDJ":
                        InditorID = "1A09C8";
                        break;
                    // Likewise a literal copy of the MACD constant.
                    case "MACD":
                        InditorID = "3E8C93";
                        break;
                    // Cases that name a constant, like this one, follow any change to that
                    // constant automatically.
                    case "RSI":
                        InditorID = RSI;
                        break;
                    case "WR":
                        InditorID = WR;
                        break;
                    case "VR":
                        InditorID = VR;
                        break;
                    case "kdj":
                        InditorID = KDJ;
                        break;
                    case "KD":
                        InditorID = KD;
                        break;
                    case "BIAS":
                        InditorID = BIAS;
                        break;
                    // Resolves to 3F09CF, the same ID the 新DMA case returns further down.
                    case "DMA":
                        InditorID = DMA;
                        break;
                    // 主力买卖 and BOLL below return literals that equal their constants, so both must
                    // be kept in step with them.
                    case "主力买卖":
                        InditorID = "20C0D";
                        break;
                    case "BOLL":
                        InditorID = "3D09CB"; ;
                        break;
                    case "SAR":
                        InditorID = SAR;
                        break;
                    case "CCI":
                        InditorID = CCI;
                        break;
                    case "DMI":
                        InditorID = DMI;
                        break;
                    case "EXPMA":
                        InditorID = EXPMA;
                        break;
                    case "ASI":
                        InditorID = ASI;
                        break;
                    case "ARBR":
                        InditorID = ARBR;
                        break;
                    case "OBV":
                        InditorID = OBV;
                        break;
                    case "BBI":
                        InditorID = BBI;
                        break;
                    case "TRIX":
                        InditorID = TRIX;
                        break;
                    case "DPO":
                        InditorID = DPO;
                        break;
                    // From here down to MTM every case returns a literal rather than the constant
                    // of the same name. The values currently agree, so a change to any of those
                    // constants has to be repeated here.
                    case "ROC":
                        InditorID = "3309C8";
                        break;
                    case "ADTM":
                        InditorID = "F09CE";
                        break;
                    case "基差":
                        InditorID = "A0A11";
                        break;
                    // 一目均衡表演示 here and 大单成交量 below both return 40A14.
                    case "一目均衡表演示":
                        InditorID = "40A14";
                        break;
                    case "B3612":
                        InditorID = "40A12";
                        break;
                    case "QHLSR":
                        InditorID = "40A11";
                        break;
                    case "RC":
                        InditorID = "40A15";
                        break;
                    case "ZDZB":
                        InditorID = "40A13";
                        break;
                    case "CR":
                        InditorID = "2B09C8";
                        break;
                    case "MICD":
                        InditorID = "609D0";
                        break;
                    case "RCCD":
                        InditorID = "809D0";
                        break;
                    case "SRDM":
                        InditorID = "1309D0";
                        break;
                    case "MI":
                        InditorID = "1409D0";
                        break;
                    case "PSY":
                        InditorID = "1489D5";
                        break;
                    case "DBCD":
                        InditorID = "D09D0";
                        break;
                    case "MTM":
                        InditorID = "E09CE";
                        break;
                    // Only the Latin part is upper-cased, so "short短线" also matches here, while a
                    // different Chinese suffix does not.
                    case "SHORT短线":
                        InditorID = SHORT短线;
                        break;
                    case "LON长线":
                        InditorID = LON长线;
                        break;
                    case "陆股通资金":
                        InditorID = 陆股通资金;
                        break;
                    case "陆股通持股":
                        InditorID = 陆股通持股;
                        break;
                    case "融资融券":
                        InditorID = 融资融券;
                        break;
                    case "成交对比":
                        InditorID = 成交对比;
                        break;
                    // Same ID as 一目均衡表演示 above, matching the shared constant value.
                    case "大单成交量":
                        InditorID = "40A14";
                        break;
                    // Same ID as the DMA case, as with the constants.
                    case "新DMA":
                        InditorID = "3F09CF";
                        break;
                    case "ATR":
                        InditorID = ATR;
                        break;
                    case "DDI":
                        InditorID = DDI;
                        break;
                    case "跳动量":
                        InditorID = 跳动量;
                        break;
                    // Any unknown name lands here, including one that differs from a label only in
                    // spacing or punctuation.
                    default:
                        InditorID = "";
                        break;
                }
            }
            else
            {
                // The only branch where isCandle is read: a null or empty key selects the KLINE ID
                // when it is true and the TREND ID otherwise.
                if (isCandle)
                {
                    InditorID = KLINE;
                }
                else
                {
                    InditorID = TREND;
                }
            }
            // Every path assigns a string, so the result is never null.
            return InditorID;
        }
    }
}
