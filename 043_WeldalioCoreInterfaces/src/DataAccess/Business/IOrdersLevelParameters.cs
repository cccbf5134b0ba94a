/*
 * Parameters for aggregating one security's orders into levels: which orders, the side as a plain
 * int, the levels as one comma-separated string, a per-level minimum and a price.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IOrdersLevelParameters
    {
        Security Security { get; set; }//订单是那个股票
        OrderLevelsType OrderLevelsType { get; set; }//被聚合的订单信息
        int OrderSide { get; set; }//订单买卖方向 1-买 2-卖
        string OrderLevels { get; set; }//以逗号分隔的聚合档位，默认为"1,5,10,20"百分比的订单数量。
        int MinOrdersPerLevel { get; set; }//每个档位的订单瞬时的最小笔数阈值，默认为3
        bool AllOrders { get; set; }//添加或删除订单信息
        public double price { get; set; }//价格
    }
}
