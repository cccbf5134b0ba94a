/*
 * One queued order at a level: volume, source value, bid flag and timestamp.
 */
using System;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface IOrderLevelItem
    {
        long Volume { get; set; }

        long SourceValue { get; set; }

        bool IsBid { get; set; }

        DateTime Time { get; set; }
    }
}
