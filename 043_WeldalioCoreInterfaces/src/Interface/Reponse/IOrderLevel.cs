/*
 * One price level: decimal price, int count and quantity totals, separate large-order totals, and
 * the queue of individual orders at that price.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface IOrderLevel
    {
        int OrderLevelId { get; set; }

        decimal Price { get; set; }

        int TotalCount { get; set; }

        int TotalQuantity { get; set; }

        int TotalLargeCount { get; set; }

        int TotalLargeQuantity { get; set; }

        IList<IOrderLevelItem> OrderQueue { get; set; }
    }
}
