namespace Weldalio.Sdk;

using System;
using Weldalio.Core;
using Weldalio.Sdk.Misc;

/// <summary>
/// Gets the server time from BratenorService; it adds no caching or offset of its own.
/// </summary>
public class ServerTimerManager
{
    public static ServerTimerManager current = new ServerTimerManager();
    public ServerTimerManager()
    {
    }
    public long GetServerTime()
    {
        return DataService.Current.FindService<BratenorService>().GetServerTime();
    }

    public DateTime GetServerDateTime()
    {
        // The raw server time is converted with converter.to_datetime.
        return converter.to_datetime((long)DataService.Current.FindService<BratenorService>().GetServerTime());
    }
}
