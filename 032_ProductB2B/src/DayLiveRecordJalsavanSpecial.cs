/*
 * Reports one daily-active event per machine or account to a remote endpoint, and remembers what
 * was already reported today in an XML cache file beside the executable. UpdateDayLiveAsync loads
 * the cache once, then routes each login type to a Record method. That method builds a hashed
 * record and returns early if an equal record is already in DayLiveData. Otherwise it stores the
 * record and sends a POST whose only payload is the User-Agent string, and the cache is written
 * only after the server answers OK. The UserHistory types hold MD5 digests plus a yyyy-MM-dd day,
 * and their Equals decides what counts as already reported.
 */
using Weldalio.Sdk;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Net;

namespace Product.B2B
{
    public class DayLiveRecordJalsavanSpecial        // 上传北极星日活数据
    {
        /// <summary>
        /// Set after the first load, so the cache file is read at most once per instance.
        /// </summary>
        bool _IsFirstLoad = true;
        /// <summary>
        /// The POST target. The request body is empty, so all report data travels in the User-Agent
        /// header.
        /// </summary>
        readonly Uri ServerUri = new Uri(@"http://daylive.example/operationapi/systemtime");
        DayLiveData TodayLiveRecord { get; set; } = new DayLiveData();

        /// <summary>
        /// The constructor is private, so callers go through Instance.
        /// </summary>
        DayLiveRecordJalsavanSpecial() { }

        public static DayLiveRecordJalsavanSpecial Instance { get; set; } = new DayLiveRecordJalsavanSpecial();

        /// <summary>
        /// OnlyHQ logins are accepted but record nothing. Any login type not listed throws
        /// NotSupportedException.
        /// </summary>
        public async Task UpdateDayLiveAsync(LoginTypes loginType, string account)
        {
            if (_IsFirstLoad)
            {
                LoadTodayRecord();
                _IsFirstLoad = false;
            }

            switch (loginType)
            {
                case LoginTypes.HQAndWeituo:
                    await RecordMarketTrade(account);
                    break;
                case LoginTypes.OnlyWeituo:
                    await RecordTrade(account);
                    break;
                case LoginTypes.Guest:
                    await RecordMarket();
                    break;
                case LoginTypes.OnlyHQ:
                    break;
                default:
                    throw new NotSupportedException("登录类型增加了, 日活记录未增加相应处理");
            }
        }

        async Task RecordMarket()
        {
            // Guest records are keyed by machine, not by account. Every guest login on one machine
            // on one day maps to the same record, so it is uploaded once.
            var market = new UserHistory(Utility.Instance.GetMacAddress("-"), UserHistory.Today);
            if (market.Equals(TodayLiveRecord.Market))
            {
                return;
            }
            // The record is set before the upload and put back if the upload fails, so a failed
            // upload is neither written to the file nor skipped on a later attempt.
            var previousMarket = TodayLiveRecord.Market;
            TodayLiveRecord.Market = market;
            var agentPara = MakeUserAgent("yhs", market.HashMac);

            if (!await UploadAndExportLocalAsync(agentPara))
            {
                TodayLiveRecord.Market = previousMarket;
            }
        }

        async Task RecordTrade(string account)
        {
            // TradeUserHistory equality compares only the MAC digest and the day. Once a trade
            // record exists for this machine today, later trade-only logins on it return here
            // whatever the account.
            var trade = new TradeUserHistory(account, Utility.Instance.GetMacAddress("-"), UserHistory.Today);
            var existTrade = TodayLiveRecord.Trades.Any((d) => d.Equals(trade));
            if (existTrade)
            {
                return;
            }
            // The record is stored before the upload and stays in memory even if the upload fails,
            // so later calls in this session return early. It reaches the file only when a later
            // export succeeds.
            TodayLiveRecord.Trades.Add(trade);
            var agentPara = MakeUserAgent("yhf", trade.HashAccount);
            await UploadAndExportLocalAsync(agentPara);
        }

        /// <summary>
        /// A market-and-trade login is matched by account, MAC and day. It also adds a trade
        /// record, which makes later trade-only logins from this machine today return early in
        /// RecordTrade.
        /// </summary>
        async Task RecordMarketTrade(string account)
        {
            var hqwtData = new LoginUserHistory(account, Utility.Instance.GetMacAddress("-"), UserHistory.Today);
            if (TodayLiveRecord.MarketAndTrades.Any((d) => d.Equals(hqwtData)))
            {
                return;
            }
            TodayLiveRecord.MarketAndTrades.Add(hqwtData);

            var trade = new TradeUserHistory(account, Utility.Instance.GetMacAddress("-"), UserHistory.Today);
            TodayLiveRecord.Trades.Add(trade);
            var agentPara = MakeUserAgent("yhh", hqwtData.HashAccount);

            await UploadAndExportLocalAsync(agentPara);
        }

        /// <summary>
        /// Example: dayLiveType "yhh" gives "hxid/&lt;digest&gt; hxat/yhh yhbuild/&lt;exe
        /// version&gt; innerversion/&lt;name&gt; qsid/&lt;QSID&gt;", where a Windows name such as
        /// "Windows 10" becomes "win 10".
        /// </summary>
        string MakeUserAgent(string dayLiveType, string hxid)        // 拼接指定格式的UserAgent
        {
            return "hxid/" + hxid + " hxat/" + dayLiveType + " yhbuild/" + Helpers.GetExeVersion() +
              " innerversion/" + Helpers.GetWindowsVersionName().Replace("Windows", "win")
              + " qsid/" + B2BProduct.Config.QSID;
        }

        /// <summary>
        /// Returns true only when the server replied OK, and in that case the cache file is then
        /// rewritten. On false, nothing is exported.
        /// </summary>
        async Task<bool> UploadAndExportLocalAsync(string agentPara)
        {
            if (await UploadDayLiveDataAsync(agentPara))
            {
                Export();         // 上传成功才导出到缓存文件
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any exception is logged and turned into false; this includes connection errors and
        /// HttpWebRequest's WebException for error status codes. A response that does not throw but
        /// is not OK also gives false.
        /// </summary>
        async Task<bool> UploadDayLiveDataAsync(string agentPara)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(ServerUri);
                request.Method = "POST";
                request.ContentType = @"application/x-www-form-urlencoded";
                request.UserAgent = agentPara;
                request.Timeout = 3000;
                using (var response = await request.GetResponseAsync() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("UploadDayLiveDataAsync传送失败：" + ex.ToString(), true);
            }
            return false;
        }

        /// <summary>
        /// Reads the XML synchronously. On any failure the file is deleted and the error logged, so
        /// a corrupt cache is discarded and rebuilt on the next successful upload.
        /// </summary>
        void LoadTodayRecord()
        {
            if (!File.Exists(CacheFile)) return;
            try
            {
                using (FileStream fs = File.OpenRead(CacheFile))
                using (TextReader reader = new StreamReader(fs))
                {
                    var xmlSer = new XmlSerializer(typeof(DayLiveData));
                    TodayLiveRecord = xmlSer.Deserialize(reader) as DayLiveData;
                    // Drops records from earlier days, so a cache left over from a previous day
                    // does not block today's uploads.
                    TodayLiveRecord.RemoveOtherDay();
                }
            }
            catch (Exception ex)
            {
                File.Delete(CacheFile);
                Logger.Error("LoadTodayRecord导入日活数据出错。" + ex.ToString(), true);
            }
        }

        void Export()
        {
            try
            {
                // FileMode.Create truncates any existing file, so each export replaces the whole
                // cache with the current in-memory state.
                using (FileStream fs = File.Open(CacheFile, FileMode.Create))
                using (TextWriter writer = new StreamWriter(fs))
                {
                    var xmlSer = new XmlSerializer(typeof(DayLiveData));
                    xmlSer.Serialize(writer, TodayLiveRecord);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Export导出日活数据出错。" + ex.ToString(), true);
            }
        }

        /// <summary>
        /// Resolved on every access from the entry assembly's location: a Cache folder next to the
        /// executable, created if absent, holding DayLiveRecord.xml.
        /// </summary>
        string CacheFile
        {
            get
            {
                var path = Assembly.GetEntryAssembly().Location;
                var di = new System.IO.FileInfo(path);
                string folder = Path.Combine(di.DirectoryName, "Cache");
                if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }
                var cache = Path.Combine(folder, "DayLiveRecord.xml");
                return cache;
            }
        }
    }

    public class DayLiveData
    {
        public UserHistory Market { get; set; } = new UserHistory();
        public List<LoginUserHistory> MarketAndTrades { get; set; } = new List<LoginUserHistory>();
        public List<TradeUserHistory> Trades { get; set; } = new List<TradeUserHistory>();

        /// <summary>
        /// Market is a single value rather than a list, so a stale one is replaced by an empty
        /// UserHistory that holds no day or digest.
        /// </summary>
        public void RemoveOtherDay()
        {
            var today = UserHistory.Today;
            if (!Market.IsSameDay(today))
            {
                Market = new UserHistory();
            }
            MarketAndTrades.RemoveAll((d) => { return !d.IsSameDay(today); });
            Trades.RemoveAll((d) => { return !d.IsSameDay(today); });
        }
    }

    public class UserHistory
    {
        [XmlElement("DayTime")]
        public string DayTime { get; set; }
        [XmlElement("HashMac")]
        public string HashMac { get; set; }

        /// <summary>
        /// Gives the local date as yyyy-MM-dd. Both trackers use it as the day string, and every
        /// day comparison here is an exact string match.
        /// </summary>
        public static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        public UserHistory() { }
        public UserHistory(string mac, string day)
        {
            DayTime = day;
            HashMac = Utility.Instance.CalculateMD5(mac);
        }

        public bool IsSameDay(string yyyymmddStr)
        {
            return DayTime == yyyymmddStr;
        }

        /// <summary>
        /// Equal when the MAC digest and the day match. LoginUserHistory calls this for the shared
        /// fields, and TradeUserHistory uses it as its whole equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return this == null;
            if (!(obj is UserHistory)) return false;

            var o = obj as UserHistory;
            return HashMac == o.HashMac && DayTime == o.DayTime;
        }

        public override int GetHashCode()
        {
            if (HashMac == null) return 0;
            return HashMac.GetHashCode() ^ DayTime.GetHashCode();
        }
    }

    /// <summary>
    /// 登录股票行情或套利委托
    /// </summary>
    public class LoginUserHistory : UserHistory
    {
        [XmlElement("HashAccount")]
        public string HashAccount { get; set; }

        public LoginUserHistory() { }

        public LoginUserHistory(string account, string mac, string day)
        : base(mac, day)
        {
            HashAccount = Utility.Instance.CalculateMD5(account);
        }

        /// <summary>
        /// Because of the type check, a plain UserHistory or TradeUserHistory is not equal to a
        /// LoginUserHistory. A matching account digest is also required on top of the base fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return this == null;
            if (!(obj is LoginUserHistory)) return false;

            var o = obj as LoginUserHistory;
            return base.Equals(obj) && HashAccount == o.HashAccount;
        }

        public override int GetHashCode()
        {
            if (HashAccount == null) return 0;
            return base.GetHashCode() ^ HashAccount.GetHashCode();
        }
    }

    public class TradeUserHistory : UserHistory
    {
        /// <summary>
        /// XmlSerializer writes this as an element by default, because it is a public property,
        /// even without an attribute.
        /// </summary>
        public string HashAccount { get; set; }

        public TradeUserHistory() { }

        public TradeUserHistory(string account, string mac, string day)
        : base(mac, day)
        {
            HashAccount = Utility.Instance.CalculateMD5(account);
        }

        /// <summary>
        /// Delegates to UserHistory, so HashAccount takes no part in equality or in matching within
        /// Trades.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (HashAccount == null) return 0;
            return base.GetHashCode();
        }
    }
}
