/*
 * Carries one order record filled by OrderReplyParser: time, decoded price and count, record and
 * total counters, order length as OrderOptions, per-order volumes, and the source code and market.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes
{
    public class OrderReplyItem : IOrderReplyItem
    {
        public uint Time { get; set; }
        public double Price { get; set; }
        public double Count { get; set; }
        public uint Record { get; set; }
        public uint Total { get; set; }
        public uint OrderOptions { get; set; }
        public List<int>? Volumes { get; set; }
        public string? Oldcode { get; set; }
        public byte OldMarket { get; set; }
    }
}
