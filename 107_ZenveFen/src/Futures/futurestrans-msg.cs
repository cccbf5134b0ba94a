#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Futures {

  #region Enums
  /// <summary>
  /// 显示给用户（买/卖）
  /// </summary>
  public enum FutureEntrustDirection {
    /// <summary>
    /// An unset direction reads as Buy, so check that direction is set on orders.
    /// </summary>
    [pbr::OriginalName("Buy")] Buy = 0,
    [pbr::OriginalName("Sell")] Sell = 1,
  }

  /// <summary>
  /// 开/平
  /// </summary>
  public enum OperationDirection {
    /// <summary>
    /// An unset field reads as Open.
    /// </summary>
    [pbr::OriginalName("Open")] Open = 0,
    [pbr::OriginalName("Close")] Close = 1,
  }

  /// <summary>
  /// 平今/平昨
  /// </summary>
  public enum CloseType {
    /// <summary>
    /// An unset field reads as Today.
    /// </summary>
    [pbr::OriginalName("Today")] Today = 0,
    [pbr::OriginalName("YesToday")] YesToday = 1,
  }

  /// <summary>
  /// 价格类型
  /// </summary>
  public enum PriceType {
    /// <summary>
    /// 限价
    /// </summary>
    [pbr::OriginalName("LimitPrice")] LimitPrice = 0,
    /// <summary>
    /// 排队价
    /// </summary>
    [pbr::OriginalName("QueuingPrice")] QueuingPrice = 1,
    /// <summary>
    /// 对手价
    /// </summary>
    [pbr::OriginalName("CounterPartyPrice")] CounterPartyPrice = 2,
    /// <summary>
    /// 市价
    /// </summary>
    [pbr::OriginalName("MarketPrice")] MarketPrice = 3,
    /// <summary>
    /// 最新价
    /// </summary>
    [pbr::OriginalName("LastPrice")] LastPrice = 4,
    /// <summary>
    /// 超价
    /// </summary>
    [pbr::OriginalName("OverPrice")] OverPrice = 5,
  }

  #endregion

}

#endregion Designer generated code
