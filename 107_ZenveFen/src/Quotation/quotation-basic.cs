#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Quotation {

  #region Enums
  /// <summary>
  /// 协议类型
  /// </summary>
  public enum ProtocolType {
    /// <summary>
    /// Zero means unset, so a valid protocol is never 0.
    /// </summary>
    [pbr::OriginalName("Bad")] Bad = 0,
    [pbr::OriginalName("GRPC")] Grpc = 1,
  }

  /// <summary>
  /// 请求类型
  /// </summary>
  public enum RequestType {
    /// <summary>
    /// 为proto默认值
    /// </summary>
    [pbr::OriginalName("Invalid")] Invalid = 0,
    /// <summary>
    /// WorkerFactory keys its workers on these values, and every handled value needs exactly one
    /// IWorker.
    /// </summary>
    [pbr::OriginalName("RealTime")] RealTime = 1,
    /// <summary>
    /// The numbers are wire values shared with the native library, so they must not be reordered.
    /// </summary>
    [pbr::OriginalName("History")] History = 2,
    /// <summary>
    /// 交易键盘精灵
    /// </summary>
    [pbr::OriginalName("KeyboardELF")] KeyboardElf = 3,
    [pbr::OriginalName("FuzzySecurities")] FuzzySecurities = 4,
    [pbr::OriginalName("FilterSecurities")] FilterSecurities = 5,
    [pbr::OriginalName("MarketInfo")] MarketInfo = 6,
    /// <summary>
    /// 旧版本分时数据
    /// </summary>
    [pbr::OriginalName("TrendData")] TrendData = 7,
    /// <summary>
    /// ------以下为新版本行情的接口数据------
    /// K线数据
    /// </summary>
    [pbr::OriginalName("KlineData")] KlineData = 8,
    /// <summary>
    /// 分时数据时间线
    /// </summary>
    [pbr::OriginalName("TrendTimeLine")] TrendTimeLine = 9,
    /// <summary>
    /// CEF API
    /// </summary>
    [pbr::OriginalName("CefApi")] CefApi = 10,
  }

  /// <summary>
  /// 复权
  /// </summary>
  public enum ReversalType {
    /// <summary>
    /// An unset field reads as NoReversal.
    /// </summary>
    [pbr::OriginalName("NoReversal")] NoReversal = 0,
    [pbr::OriginalName("PreReversal")] PreReversal = 1,
    [pbr::OriginalName("PostReversal")] PostReversal = 2,
  }

  /// <summary>
  ///隆众数据的DefinedSector
  /// </summary>
  public enum StockBlockTypes {
    /// <summary>
    /// Zero means no block.
    /// </summary>
    [pbr::OriginalName("Nothing")] Nothing = 0,
    /// <summary>
    ///SSE_STAR科创板
    /// </summary>
    [pbr::OriginalName("SSE_STAR")] SseStar = 1,
    /// <summary>
    ///ChiNext创业板
    /// </summary>
    [pbr::OriginalName("ChiNext")] ChiNext = 2,
    /// <summary>
    ///Mutual_SH_HK沪港通-港股[正向]
    /// </summary>
    [pbr::OriginalName("Mutual_SH_HK")] MutualShHk = 3,
    /// <summary>
    ///Mutual_SZ_HK深港通-港股[正向]
    /// </summary>
    [pbr::OriginalName("Mutual_SZ_HK")] MutualSzHk = 4,
    /// <summary>
    ///Mutual_HK_SH沪港通-沪股[反向]
    /// </summary>
    [pbr::OriginalName("Mutual_HK_SH")] MutualHkSh = 5,
    /// <summary>
    ///Mutual_HK_SZ深港通-深股[反向]
    /// </summary>
    [pbr::OriginalName("Mutual_HK_SZ")] MutualHkSz = 6,
    /// <summary>
    ///Mutual_HK_ML沪深港通-两融标的[港股]
    /// </summary>
    [pbr::OriginalName("Mutual_HK_ML")] MutualHkMl = 7,
    /// <summary>
    ///Mutual_HK_ML_ETF沪深港通-两融标的[沪股或深股]
    /// </summary>
    [pbr::OriginalName("Mutual_HK_ML_ETF")] MutualHkMlEtf = 8,
    /// <summary>
    ///ReverseRepurchase逆回购
    /// </summary>
    [pbr::OriginalName("ReverseRepurchase")] ReverseRepurchase = 9,
    /// <summary>
    ///NationalBond国债
    /// </summary>
    [pbr::OriginalName("NationalBond")] NationalBond = 10,
    /// <summary>
    ///LocalGovBond地方债
    /// </summary>
    [pbr::OriginalName("LocalGovBond")] LocalGovBond = 11,
    /// <summary>
    ///DiscountedBond贴现国库券
    /// </summary>
    [pbr::OriginalName("DiscountedBond")] DiscountedBond = 12,
    /// <summary>
    ///CorporateBond企业债
    /// </summary>
    [pbr::OriginalName("CorporateBond")] CorporateBond = 13,
    /// <summary>
    ///ConvertibleBond可转换债券
    /// </summary>
    [pbr::OriginalName("ConvertibleBond")] ConvertibleBond = 14,
  }

  /// <summary>
  ///Order
  /// </summary>
  public enum Order {
    /// <summary>
    /// 升序
    /// </summary>
    [pbr::OriginalName("Asc")] Asc = 0,
    /// <summary>
    /// 降序
    /// </summary>
    [pbr::OriginalName("Desc")] Desc = 1,
  }

  #endregion

}

#endregion Designer generated code
