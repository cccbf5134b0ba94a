/*
 * Quote push data with one extra settable IsFull flag; the Data map is inherited.
 */
#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Models
{
    public interface IRankSubscribeData : IQuoteSubscribeData
    {
        bool IsFull { get; set; }
    }
}
