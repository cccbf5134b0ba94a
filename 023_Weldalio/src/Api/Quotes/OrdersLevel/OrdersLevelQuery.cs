/*
 * Parameters for an order-levels query, normally filled by the constructor, which overwrites the
 * side, levels, minimum and all-orders initial values.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Net.Http;
using App.Text;

namespace Api.Quotes.OrdersLevel
{
    class OrdersLevelQuery : IOrdersLevelParameters
    {
        public Security Security { get; set; }

        public OrderLevelsType OrderLevelsType { get; set; }

        public int OrderSide { get; set; } = 1;

        public string OrderLevels { get; set; } = StringTable.Text110();

        /// <summary>
        /// This 1000 never survives construction, because the only constructor assigns
        /// minOrdersPerLevel, which defaults to 200.
        /// </summary>
        public int MinOrdersPerLevel { get; set; } = 1000;

        public bool AllOrders { get; set; } = false;

        /// <summary>
        /// The constructor does not set OrderLevelsType or price, so they stay at their defaults
        /// until assigned.
        /// </summary>
        public double price { get; set; } = 0;

        public OrdersLevelQuery(Security security, int orderside, string orderlevels,
            int minOrdersPerLevel = 200, bool allOrders = false)
        {
            this.Security = security;
            this.OrderSide = orderside;
            this.OrderLevels = orderlevels;
            this.MinOrdersPerLevel = minOrdersPerLevel;
            this.AllOrders = allOrders;
        }

    }
}
