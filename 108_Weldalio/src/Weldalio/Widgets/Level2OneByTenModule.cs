/*
 * Defines a viewable module that creates a Level2OneByTenWidget bound to itself under the
 * Level2OneByTen widget key, plus the plain data shapes that widget uses. OneByTenData holds one
 * market, code and order side with its price levels, and each OrderLevelData holds one level's
 * price and queued order sizes.
 */
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 盘口PM级买卖十档-中间件模型
    /// </summary>
    public class Level2OneByTenModule : ViewableModule
    {
        public override string WidgetKey => Weldalio.Sdk.ModuleModel.WidgetKeys.Level2OneByTen;

        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget() => new Level2OneByTenWidget(this);
    }

    public class OneByTenData
    {
        public string market { get; set; }
        public string code { get; set; }  
        public int orderside { get; set; }
        public List<OrderLevelData> orderlevels { get; set; }

        /// <summary>
        /// Shapes an orders-by-levels reply for the widget: its levels by level number, each with
        /// its first max_orders queued orders in lots (volume / share_count_per_unit, whole lots;
        /// a unit of 0 counts shares).
        /// </summary>
        public static OneByTenData FromReply(Weldalio.Core.Interfaces.Interface.Reponse.IOrderLevelData reply, uint share_count_per_unit, int max_orders)
        {
            // A unit of 0 is replaced by 1 so the division below cannot fail. For example, with a
            // unit of 100, a volume of 250 becomes 2 lots and the remainder is dropped.
            var unit = share_count_per_unit == 0 ? 1 : share_count_per_unit;
            // Null level or queue lists become empty lists, and a max_orders of 0 or less gives
            // every level an empty queue.
            return new OneByTenData
            {
                market = reply.Market,
                code = reply.Code,
                orderside = reply.OrderSide,
                orderlevels = (reply.OrderLevels ?? new List<Weldalio.Core.Interfaces.Interface.Reponse.IOrderLevel>())
                    .OrderBy(level => level.OrderLevelId)
                    .Select(level => new OrderLevelData
                    {
                        orderlevel = level.OrderLevelId,
                        price = (double)level.Price,
                        ordersque = (level.OrderQueue ?? new List<Weldalio.Core.Interfaces.Interface.Reponse.IOrderLevelItem>())
                            .Take(max_orders).Select(order => (int)(order.Volume / unit)).ToList(),
                    }).ToList(),
            };
        }
    }
    public class OrderLevelData
    {
        public int orderlevel { get; set; }
        public double price { get; set; }
        public List<int> ordersque { get; set; }

    }
}
