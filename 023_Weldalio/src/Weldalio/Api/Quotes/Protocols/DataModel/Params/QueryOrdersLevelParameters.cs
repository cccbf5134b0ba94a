/*
 * Carries a per-level order query: security, order side, level range, minimum order count per
 * level and whether to query all orders.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

/// <summary>
/// 查询逐档委托请求参数
/// </summary>
internal class QueryOrdersLevelParameters : IOrdersLevelParameters
{
    /// <summary>
    /// 获取或设置证券
    /// </summary>
	public Security Security { get; set; }

    /// <summary>
    /// 获取或设置委托方向(0、买，1、卖)
    /// </summary>

    public int OrderSide { get; set; } = 1;

    /// <summary>
    /// 获取或设置需要查询的档数
    /// </summary>
    public string OrderLevels { get; set; } = "1-10";

    // 获取或设置此档委托数目总大于MinOrdersPerLevel的委托才会相应
    public int MinOrdersPerLevel { get; set; } = 1000;

    /// <summary>
    /// 获取或设置[true: 查询全部委托、false：只查询自有委托]
    /// </summary>
    public bool AllOrders { get; set; } = false;

    public OrderLevelsType OrderLevelsType { get; set; }

    public double price { get; set; } = 0;

    /// <summary>
    /// Property initializers run first, and this tuple assignment then overwrites the five listed
    /// values. For example, new(sec, 0, "1-5") yields MinOrdersPerLevel 200, not 1000.
    /// OrderLevelsType and price keep their defaults.
    /// </summary>
    public QueryOrdersLevelParameters(Security security, int orderSide, string orderLevels,
        int minOrdersPerLevel = 200, bool allOrders = false)
    {
        (Security, OrderSide, OrderLevels, MinOrdersPerLevel, AllOrders) =
            (security, orderSide, orderLevels, minOrdersPerLevel, allOrders);
    }
}
