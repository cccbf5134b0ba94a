#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Normal {

  #region Enums
  /// <summary>
  /// 基金类型
  /// </summary>
  public enum FundType {
    /// <summary>
    /// 基金
    /// </summary>
    [pbr::OriginalName("Fund")] Fund = 0,
    /// <summary>
    /// 房地产投资基金
    /// </summary>
    [pbr::OriginalName("REITS")] Reits = 1,
    /// <summary>
    /// ETF
    /// </summary>
    [pbr::OriginalName("ETF")] Etf = 2,
    /// <summary>
    /// Basket
    /// </summary>
    [pbr::OriginalName("Basket")] Basket = 3,
    /// <summary>
    /// LOF
    /// </summary>
    [pbr::OriginalName("LOF")] Lof = 4,
    /// <summary>
    /// 货基
    /// </summary>
    [pbr::OriginalName("MoneyMarket")] MoneyMarket = 5,
  }

  /// <summary>
  /// An unset order type reads as Subscription.
  /// </summary>
  public enum FundOrderType {
    /// <summary>
    /// 认购
    /// </summary>
    [pbr::OriginalName("Subscription")] Subscription = 0,
    /// <summary>
    /// 申购
    /// </summary>
    [pbr::OriginalName("Purchase")] Purchase = 1,
    /// <summary>
    /// 赎回
    /// </summary>
    [pbr::OriginalName("Redemption")] Redemption = 2,
  }

  /// <summary>
  /// 股票分类,两地一板
  /// </summary>
  public enum StockType {
    /// <summary>
    /// An unset stock type reads as Restricted.
    /// </summary>
    [pbr::OriginalName("Restricted")] Restricted = 0,
    [pbr::OriginalName("Unrestricted")] Unrestricted = 1,
  }

  /// <summary>
  /// 债券回购方向
  /// </summary>
  public enum BondRepurchaseDirection {
    /// <summary>
    /// 融资回购
    /// </summary>
    [pbr::OriginalName("Repo")] Repo = 0,
    /// <summary>
    /// 融券回购
    /// </summary>
    [pbr::OriginalName("Reverse")] Reverse = 1,
  }

  #endregion

}

#endregion Designer generated code
