/*
 * Keeps a running offset between the local clock and a network time source so that ServerTime
 * reads as server time. The static constructor syncs once and starts a one-second timer. Each tick
 * raises DataTimeChange with ServerTime, and about once an hour the timer resyncs instead. A
 * system clock change, or resume from sleep, also triggers a resync on the thread pool.
 * ClientServerTimeSpan is the shared state: SetServerTime writes it from GetNetDateTime's result,
 * and every ServerTime read subtracts it from DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using System.Collections.Specialized;
using System.Net;
using System.Timers;

namespace Weldalio.Util;

public static class DateTimeService
{
    public static event Action<DateTime> DataTimeChange;

    public static DateTime ServerTime
    {
        get
        {
            // Subtracting the offset undoes local drift: if the local clock reads 10:00:05 when
            // the server reads 10:00:00, the offset is 5 seconds and ServerTime is local time
            // minus 5 seconds.
            return DateTime.Now - ClientServerTimeSpan;
        }
    }

    /// <summary>
    /// Starts at zero, so ServerTime equals local time until the first sync writes an offset.
    /// </summary>
    public static TimeSpan ClientServerTimeSpan { get; set; } = new TimeSpan(0);

    /// <summary>
    /// Timer period in seconds; the hourly threshold in Timer_Elapsed divides 3600 by it, so it
    /// must stay non-zero.
    /// </summary>
    private static int interval = 1;
    /// <summary>
    /// Ticks since the last resync; only Timer_Elapsed reads and resets it.
    /// </summary>
    private static long times = 0;
    private static object objLock = new object();


    static DateTimeService()
    {
        LogHelper.Quote.LogInfo("begin SetServerTime");
        // Not awaited, so the constructor returns before the network reply arrives and early
        // readers see the zero offset.
        SetServerTime();
        var aTimer = new System.Timers.Timer(interval * 1000);
        aTimer.Elapsed += Timer_Elapsed;
        aTimer.Enabled = true;
        aTimer.AutoReset = true;

        Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        Microsoft.Win32.SystemEvents.TimeChanged += SystemEvents_TimeChanged;
    }

    private static void SystemEvents_TimeChanged(object sender, EventArgs e)
    {
        Task.Run(() =>
        {
            SetServerTime();
        });
    }

    private static void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
    {
        if (e.Mode == Microsoft.Win32.PowerModes.Resume)
        {
            Task.Run(() =>
            {
                // On resume the resync waits three seconds before requesting network time.
                Thread.Sleep(3000);
                SetServerTime();
            });
        }
    }

    private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // With interval 1 the threshold is 3600 ticks, about an hour; on that tick the offset is
        // refreshed and no DataTimeChange is raised.
        if (times >= 3600 / interval)
        {
            SetServerTime();
            times = 0;
            return;
        }
        DataTimeChange?.Invoke(ServerTime);
        times++;
    }

    private static async Task SetServerTime()
    {
        var serverTime = await GetNetDateTime();
        // A malformed response returns DateTime.Now, which sets the offset to about zero; a failed
        // request returns ServerTime, which keeps the previous offset.
        ClientServerTimeSpan = DateTime.Now - serverTime;
        LogHelper.Trade.LogInfo($"--GetServerTime:{serverTime}");
    }

    public static async Task<DateTime> GetNetDateTime()
    {
        var dateTime = DateTime.Now;
        try
        {
            var deviationDateTime = new TimeSpan(0);
            // Captured before the request so that the latency measured later covers both the round
            // trip and the JSON parsing.
            var subDateTime = DateTime.Now;
            var res = await HttpHelper.HttpGetStringAsync("https://time-api.example/futgwapi/api/config/time/v1/get_system_time");
            var temp = JsonHelper.GetJObjectByString(res);
            // Expects a JSON object whose data field parses as a whole number of seconds.
            if (temp == null || !long.TryParse(temp["data"]?.ToString(), out long timeStamp))
            {
                LogHelper.Quote.LogError($"{nameof(DateTimeService)}.{nameof(GetNetDateTime)} resonse error:{res}");
                return res == null ? ServerTime : DateTime.Now;
            }
            // The timestamp is added as seconds to 1970-01-01 08:00 with Kind Utc, so 86400 gives
            // 1970-01-02 08:00.
            var webTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp);
            deviationDateTime = DateTime.Now - subDateTime;
            // TimeSpan.Seconds is only the seconds component, so a delay of 1 minute 3 seconds
            // logs 3.
            LogHelper.Quote.LogInfo($"{nameof(DateTimeService)}.{nameof(GetNetDateTime)}:接口延迟:{deviationDateTime.Seconds}");
            LogHelper.Quote.LogInfo($"{nameof(DateTimeService)}.{nameof(GetNetDateTime)}:获取网络时间:{webTime}");
            // The whole elapsed request time is added to the server value, so a 2-second call
            // yields server time plus 2 seconds.
            dateTime = webTime + deviationDateTime;
            return dateTime;
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"{nameof(DateTimeService)}.{nameof(GetNetDateTime)}:获取网络时间出现异常,异常信息:" + ex.Message);
            return ServerTime;
        }
        finally
        {
            // Logs dateTime, which still holds the local time taken at entry on every path except
            // a successful parse.
            LogHelper.Quote.LogInfo($"{nameof(DateTimeService)}.{nameof(GetNetDateTime)}:获取网络时间:当前网络时间为" + dateTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    [Obsolete("403 - 禁止访问: 访问被拒绝")]
    public static async Task<bool> IsHolidayByDate(DateTime date)
    {
        bool isHoliday = false;
        var webClient = new WebClient();

        // 构造请求数据
        NameValueCollection postData = new NameValueCollection
        {
            { "d", date.ToString("yyyyMMdd") }
        };
        try
        {
            // Saturday and Sunday return true before any request is made.
            var dayOfWeek = date.DayOfWeek;
            if (dayOfWeek == DayOfWeek.Sunday
                || dayOfWeek == DayOfWeek.Saturday)
            {
                return true;
            }
            // 发送请求并获取响应
            byte[] responseData = await webClient.UploadValuesTaskAsync("http://tool.bitefu.net/jiari/", "POST", postData);
            string response = System.Text.Encoding.UTF8.GetString(responseData);
            // Only a body of exactly "1" or "2" counts as a holiday; any other body, or an
            // exception, gives false.
            if (response == "1"
                || response == "2")
            {
                isHoliday = true;
                return true;
            }
        }
        catch (Exception ex)
        {
            LogHelper.Trade.LogError(ex.ToString());
            isHoliday = false;
        }
        finally
        {
            // The client is disposed on every path, including the early weekend return.
            webClient.Dispose();
        }
        return isHoliday;
    }
}
