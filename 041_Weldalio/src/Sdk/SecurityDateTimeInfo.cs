/*
 * Holds day start, night start and end times, and a night-trade flag.
 */
using System;

namespace Weldalio.Sdk;

public class SecurityDateTimeInfo
{
    public DateTime DayStartTime;
    public DateTime NightStartTime;
    public DateTime NightEndTime;
    public bool HasNightTrade;
}
