/*
 * Keeps a process-wide clock that is set from the Date header of web responses and then advanced
 * locally. The static constructor fetches a network time once and starts a 2-second timer; each
 * tick adds 2 seconds to the stored value, and about once an hour a tick fetches the time again
 * instead. A resume from sleep also triggers a fetch after a short wait. Writers share objLock,
 * and the network fetch runs outside it so ticks are not held up. Trading-hour and holiday checks
 * are built on this clock or on a web service.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Flight.Base;
using Microsoft.Win32;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Text;

namespace Flight.Util
{
    /// <summary>
    /// 时间服务类
    /// </summary>
    public static class DateTimeService
    {
        /// <summary>
        /// 服务器时间
        /// </summary>
        static DateTime _serviceTime;
        /// <summary>
        /// 获取当前服务器时间
        /// </summary>
        public static DateTime ServerTime
        {
            get
            {
                // Reads the field without objLock, so a tick or fetch may update it on another
                // thread at the same moment.
                return _serviceTime;
            }
        }
        /// <summary>
        /// 定时器间隔
        /// </summary>
        static int interval = 2;
        /// <summary>
        /// 定时器循环次数
        /// </summary>
        static long times = 0;
        /// <summary>
        /// 对象锁
        /// </summary>
        static Object objLock = new Object();
        /// <summary>
        /// 静态模块
        /// </summary>
        static DateTimeService()
        {
            //先查一次时间
            _serviceTime = DateTime.Now;
            // Runs on the first use of the class, before the timer exists, so that first use
            // blocks until a fetch ends; each of the three URLs can take up to its 3-second
            // timeout, and all failing falls back to the local clock.
            SetServerTime();
            // The interval is in seconds and the Timer takes milliseconds: 2 * 1000 = 2000 ms.
            Timer timer = new Timer(interval * 1000);
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            timer.Enabled = true;
            /**
             *重复执行
             *设置为false - 执行一次就会关闭定时器
             *设置为true - 定时器一直开启 执行多次
             */
            timer.AutoReset = true;
            // Subscribes for the life of the process; the handler only acts on a resume.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        }

        /// <summary>
        /// 电源模式改变时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            //休眠切换到唤醒
            if (e.Mode == PowerModes.Resume)
            {
                // The wait and fetch run on the thread pool so the system event thread is not
                // blocked for 3 seconds or more. The tick count is left as it is, so the hourly
                // resync keeps its own schedule.
                Task.Run(() =>
                {
                    //休眠结束需要等待3秒，否则休眠状态不能联网查询时间
                    System.Threading.Thread.Sleep(3000);
                    SetServerTime();
                });
            }
        }

        /// <summary>
        /// 定时器逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool resync;
            lock (objLock)
            {
                // 3600 / 2 = 1800: times counts ticks 1 to 1800 while advancing the clock, and the
                // next tick (about 3602 seconds after the last reset) does the resync instead of
                // adding 2 seconds.
                resync = times >= 3600 / interval;
                if (resync)
                {
                    // The count restarts at 0 before the resync, so overlapping ticks do not start another.
                    times = 0;
                }
                else
                {
                    times++;
                    _serviceTime = _serviceTime.AddSeconds(interval);
                }
            }
            if (resync)
            {
                // Called after leaving the lock, because the fetch can take seconds and other
                // ticks must still be able to take objLock meanwhile.
                SetServerTime();
            }
        }

        /// <summary>
        /// 设置服务器时间
        /// </summary>
        private static void SetServerTime()
        {
            // 从互联网获取时间
            DateTime dt = GetNetDateTime();
            // Only the assignment is locked; dt is already fetched, so the lock is held just for
            // the write.
            lock (objLock)
            {
                _serviceTime = dt;
            }
        }

        /// <summary>
        /// 从互联网获取时间
        /// </summary>
        /// <returns></returns>
        public static DateTime GetNetDateTime()
        {
            // The sites are tried in list order, and the first one whose Date header parses wins.
            List<string> list = new List<string>();

            list.Add("http://www.baidu.com");
            list.Add("http://www.taobao.com");
            list.Add("http://www.ntsc.ac.cn");//国家授时中心

            foreach (string url in list)
            {
                string netDateTime = GetNetDateTime(url);
                DateTime dt;
                if (!string.IsNullOrEmpty(netDateTime) && DateTime.TryParse(netDateTime, out dt))
                {
                    return dt;
                }
            }

            // Used when every site fails or gives no usable header, so callers always get a value,
            // here the local machine clock.
            return DateTime.Now;
        }

        /// <summary>
        /// 获取网站的时间
        /// </summary>
        /// <returns></returns>
        private static string GetNetDateTime(string url)
        {
            WebRequest wr = null;
            WebResponse ws = null;
            WebHeaderCollection weBhc = null;
            string webDateTime = string.Empty;
            try
            {
                wr = WebRequest.Create(url);
                // 3000 ms limits how long one site can block before the next is tried.
                wr.Timeout = 3 * 1000;
                wr.Credentials = CredentialCache.DefaultCredentials;
                ws = wr.GetResponse();
                weBhc = ws.Headers;
                foreach (string key in weBhc.AllKeys)
                {
                    // The comparison is case-sensitive and exact.
                    if (key == "Date")
                    {
                        webDateTime = weBhc[key];
                    }
                }
                // An empty string here means the response had no Date header; the caller treats it
                // like a failure.
                return webDateTime;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
                // Errors, including timeouts, are logged and turned into an empty string so the
                // caller moves on to the next site.
                return webDateTime;
            }
            finally
            {
                if (wr != null)
                {
                    // The cleanup steps run on success and failure; each is guarded because a
                    // failure can happen before the request or response exists.
                    wr.Abort();
                }
                if (ws != null)
                {
                    ws.Close();
                }
                if (weBhc != null)
                {
                    weBhc.Clear();
                }
            }
        }

        /// <summary>
        /// 是否为开盘时间
        /// </summary>
        /// <param name="forwardMin">提前多少分钟开始</param>
        /// <param name="backwoardMin">延后多少分钟结束</param>
        /// <returns></returns>
        public static bool IsOpenTime(int forwardMin = 0,int backwoardMin = 0)
        {
            // forwardMin moves each session start earlier and backwoardMin moves each end later.
            // Example with forwardMin = 5: at 08:56, 08:56 + 5 min = 09:01 ≥ 09:00 and 08:56 ≤
            // 15:15, so the day window matches.
            TimeSpan forward = new TimeSpan(0,forwardMin,0);
            TimeSpan backward = new TimeSpan(0, backwoardMin, 0);
            // Two windows: 09:00–15:15 by day, and by night from 21:00 to midnight or from
            // midnight to 02:30. The night test is an OR because it crosses midnight. At 16:00
            // neither matches, so the result is false. Only the time of day is tested, not the
            // date, weekday or holidays.
            if(((_serviceTime.TimeOfDay.Add(forward) >= new TimeSpan(9, 0, 0) && 
                _serviceTime.TimeOfDay <= new TimeSpan(15, 15, 0).Add(backward)) || //股票，金融期货，国债，商品期货
                (_serviceTime.TimeOfDay.Add(forward) >= new TimeSpan(21, 0, 0) || 
                _serviceTime.TimeOfDay <= new TimeSpan(2, 30, 0).Add(backward))))//夜盘
                {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否为节假日
        /// </summary>
        /// <param name="date">要判断的日期</param>
        /// <returns></returns>
        [Obsolete("403 - 禁止访问: 访问被拒绝")]
        public static async Task<bool> IsHolidayByDate(DateTime date)
        {
            bool isHoliday = false;
            WebClient webClient = new WebClient();
            NameValueCollection nameValue = new NameValueCollection
            {
                {"d",date.ToString("yyyyMMdd") }
            };
            try
            {
                // Saturdays and Sundays return true without any request; returning from inside try
                // still runs finally, so the client is disposed.
                DayOfWeek dayofWeek = date.DayOfWeek;
                if (dayofWeek == DayOfWeek.Sunday 
                    || dayofWeek == DayOfWeek.Saturday)
                    return true;

                // Posts the date as form field d in yyyyMMdd form, e.g. 20240101.
                byte[] datas = await webClient.UploadValuesTaskAsync("http://tool.bitefu.net/jiari/", "POST", nameValue);
                string result = Encoding.UTF8.GetString(datas);
                // A body of exactly "1" or "2" counts as a holiday; any other body counts as a
                // working day.
                if (result == "1" || result == "2")
                    isHoliday = true;

            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
                // Any failure counts as not a holiday.
                isHoliday = false;
            }
            finally
            {
                webClient.Dispose();
            }

            return isHoliday;
        }
    }
}
