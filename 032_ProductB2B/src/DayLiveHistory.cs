/*
 * Tracks which accounts logged in today for each login type, and keeps that record in a JSON cache
 * file so that a restart on the same day does not count the same account again.
 * DayLiveRecord.Instance loads the file lazily on its first call and drops entries whose day
 * string is not today. It then either answers HasTodayLogedIn or, in AddDayLiveAsync, adds an
 * entry and rewrites the file. Entries are LoginTimeInfo values keyed by an MD5 of the account and
 * a yyyy-MM-dd day string, so two equal entries mean the same account on the same calendar day.
 */
using Weldalio.Sdk;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Product.B2B
{
    public class DayLiveHistory        // 日活历史数据
    {
        public List<LoginTimeInfo> GuestViews { get; set; } = new List<LoginTimeInfo>();
        public List<LoginTimeInfo> MarketAndTrades { get; set; } = new List<LoginTimeInfo>();
        public List<LoginTimeInfo> OnlyTrades { get; set; } = new List<LoginTimeInfo>();

        /// <summary>
        /// Keeps only entries whose DayTime string equals today's, so a cache written on an earlier
        /// day is emptied on load. The comparison is exact text, so a day string in any other
        /// format is also dropped.
        /// </summary>
        public void RemoveOtherDay()
        {
            var today = Today;
            OnlyTrades.RemoveAll((d) => { return !IsSameDay(today, d.DayTime); });
            MarketAndTrades.RemoveAll((d) => { return !IsSameDay(today, d.DayTime); });
            GuestViews.RemoveAll((d) => { return !IsSameDay(today, d.DayTime); });
        }

        /// <summary>
        /// Uses the same yyyy-MM-dd format as UserHistory.Today, which is the value DayLiveRecord
        /// stores, so the two compare equal on the same local day.
        /// </summary>
        public static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        public bool IsSameDay(string dayLeft, string dayRight)
        {
            return dayRight == dayLeft;
        }
    }

    public class LoginTimeInfo
    {
        public string AccountSign { get; set; }
        public string DayTime { get; set; }

        public LoginTimeInfo() { }
        public LoginTimeInfo(string account, string day)
        {
            // The raw account is not stored. Equal accounts give equal digests, which is what
            // Equals relies on.
            AccountSign = Utility.Instance.CalculateMD5(account);     // mac或账号 的摘取MD5
            DayTime = day;         // 时间摘要，一天取一次
        }

        /// <summary>
        /// Two entries are equal when both the day and the account digest match. For example, the
        /// same account logging in twice on one day yields two equal entries, so only the first is
        /// stored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return this == null;
            if (!(obj is LoginTimeInfo)) return false;

            var o = obj as LoginTimeInfo;
            return DayTime == o.DayTime && AccountSign == o.AccountSign;
        }

        public override int GetHashCode()
        {
            if (AccountSign == null) return 0;
            return DayTime.GetHashCode() ^ AccountSign.GetHashCode();
        }
    }

    class DayLiveRecord        // 日活数据记录
    {
        /// <summary>
        /// Guards the one-time file load. Both public methods check it before they touch
        /// TodayLiveRecord.
        /// </summary>
        bool _IsFirstLoad = true;
        DayLiveHistory TodayLiveRecord { get; set; } = new DayLiveHistory();

        public DayLiveRecord() { }

        public static DayLiveRecord Instance { get; set; } = new DayLiveRecord();


        /// <summary>
        /// Login types other than the three listed, including OnlyHQ, reach the default branch and
        /// throw. The cache file is rewritten on every call, even when the entry already existed.
        /// </summary>
        public async Task AddDayLiveAsync(LoginTypes loginType, string account)
        {
            if (_IsFirstLoad)
            {
                await LoadTodayRecord();
                _IsFirstLoad = false;
            }

            var todayLoginInfo = new LoginTimeInfo(account, UserHistory.Today);

            // 日历史登录记录表中没有今日登录记录时才加记录，TodayLiveRecord 数据变化后写缓存文件
            switch (loginType)
            {
                case LoginTypes.HQAndWeituo:
                    AddDayRecordIfNotExist(TodayLiveRecord.MarketAndTrades, todayLoginInfo);
                    break;
                case LoginTypes.OnlyWeituo:
                    AddDayRecordIfNotExist(TodayLiveRecord.OnlyTrades, todayLoginInfo);
                    break;
                case LoginTypes.Guest:
                    AddDayRecordIfNotExist(TodayLiveRecord.GuestViews, todayLoginInfo);
                    break;
                default:
                    throw new System.Exception("登录类型增加了, 日活记录未增加相应处理");
            }

            ExportFileCache();
        }

        /// <summary>
        /// Does a linear scan using LoginTimeInfo.Equals, so a second entry for the same account on
        /// the same day is ignored.
        /// </summary>
        void AddDayRecordIfNotExist(List<LoginTimeInfo> list, LoginTimeInfo todayLoginInfo)
        {
            var ifTodayLived = list.Any((d) => d.Equals(todayLoginInfo));
            if (!ifTodayLived)
            {
                list.Add(todayLoginInfo);
            }
        }

        /// <summary>
        /// Works like AddDayLiveAsync, with the same lazy load and the same mapping from login type
        /// to list, but it only reads: nothing is added or written.
        /// </summary>
        public async Task<bool> HasTodayLogedIn(LoginTypes loginType, string account)
        {
            if (_IsFirstLoad)
            {
                await LoadTodayRecord();
                _IsFirstLoad = false;
            }

            var todayLoginInfo = new LoginTimeInfo(account, UserHistory.Today);

            // 判断今日登录记录表中是否有今日登录记录
            switch (loginType)
            {
                case LoginTypes.HQAndWeituo:
                    return IsExistDayRecord(TodayLiveRecord.MarketAndTrades, todayLoginInfo);
                case LoginTypes.OnlyWeituo:
                    return IsExistDayRecord(TodayLiveRecord.OnlyTrades, todayLoginInfo);
                case LoginTypes.Guest:
                    return IsExistDayRecord(TodayLiveRecord.GuestViews, todayLoginInfo);
                default:
                    throw new System.Exception("登录类型增加了, 日活记录未增加相应处理, 函数名HasTodayLogedIn");
            }
        }

        bool IsExistDayRecord(List<LoginTimeInfo> historyRecords, LoginTimeInfo todayLoginInfo)
        {
            return historyRecords.Any((d) => d.Equals(todayLoginInfo));
        }

        /// <summary>
        /// A missing file leaves the empty history in place. If deserializing fails, the file is
        /// deleted and the error logged, so the next export starts a fresh file. A null result
        /// keeps the current history.
        /// </summary>
        async Task LoadTodayRecord()
        {
            if (!File.Exists(CacheFile)) return;
            try
            {
                var todayLiveRecord = await Utility.Instance.DeserializeJsonFileAsync<DayLiveHistory>(CacheFile);
                if (todayLiveRecord != null) TodayLiveRecord = todayLiveRecord;
                TodayLiveRecord?.RemoveOtherDay();
            }
            catch (Exception ex)
            {
                File.Delete(CacheFile);
                Logger.Error("LoadTodayRecord导入日活数据出错。" + ex.ToString(), true);
            }
        }

        /// <summary>
        /// Failures are logged and swallowed, so a write error does not fail the login call. The
        /// in-memory history is still updated.
        /// </summary>
        void ExportFileCache()
        {
            try
            {
                Utility.Instance.SerializeJsonFile(TodayLiveRecord, CacheFile);
            }
            catch (Exception ex)
            {
                Logger.Error("ExportFileCache导出北极星日活数据出错。" + ex.ToString(), true);
            }
        }

        /// <summary>
        /// Computed on each access: the DayLive folder under the user public folder, as returned by
        /// AppPath.GetAndMakeSureFolderCreated, plus DayLiveHistory.json.
        /// </summary>
        string CacheFile
        {
            get
            {
                var cache = Path.Combine(AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.UserPublicFolder, "DayLive")), "DayLiveHistory.json");
                return cache;
            }
        }
    }
}
