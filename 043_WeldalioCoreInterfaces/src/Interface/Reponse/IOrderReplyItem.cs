/*
 * One order row, with Time as uint, Price and Count as double, a list of int volumes, and Oldcode
 * and OldMarket fields.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface IOrderReplyItem
    {
        uint Time { get; set; }

        double Price { get; set; }

        double Count { get; set; }

        uint Record { get; set; }

        uint Total { get; set; }

        uint OrderOptions { get; set; }

        List<int> Volumes { get; set; }

        string Oldcode { get; set; }

        byte OldMarket { get; set; }
    }
}
