/*
 * Holds the current service-number login, saves it as XML under users/public/StockServiceNumber
 * and tells listeners on the UI thread when the login state changes. The constructor restores a
 * cached login only if it has not expired and its service number decodes to a non-blank value. It
 * also restores whether the login alert has been turned off for today. LogIn, UpdatePhone and
 * LogOut change the in-memory info and its file, while IsLogined recomputes the state on each read
 * and raises the change event when the result differs from the last one seen.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.IO;
using System.Windows;

namespace Product.B2B
{
    public class ServiceNumberCenter
    {
        /// <summary>
        /// Set from outside; CurrentPhoneNumberWithSecretMark and other classes read through it.
        /// </summary>
        public static ServiceNumberCenter Current { get; set; }
        private ServiceNumberLoginInfo LoginServeNumbRespondData { get; set; } = new ServiceNumberLoginInfo();
        private bool _isLogined = false;
        private const string accountFileName = "ServiceNumberConfig.xml";

        public event Action IsLoginedChangeed;
        /// <summary>
        /// Starts true; the constructor sets it false when the alert file holds today's date.
        /// </summary>
        private bool isTodayAlertLogin = true;   // 非当天所有登录入口都提醒

        public ServiceNumberCenter(WatchListUserInfo watchListUserInfo)
        {
            this.WatchListUserInfo = watchListUserInfo ?? throw new ArgumentNullException(nameof(watchListUserInfo));
            this.LoadAccountCache();
            LoadAlertLoginStatue();
        }
        public void RaiseLoginedChanged()
        {
            // BeginInvoke queues the handlers on the UI dispatcher and returns at once, so
            // listeners run after the caller finishes.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsLoginedChangeed?.Invoke();
            }));
        }
        /// <summary>
        /// Logged in means a non-blank service number and an expiry that is not in the past; an
        /// expiry that does not parse as a date is not treated as expired. Reading this property is
        /// what raises the change event when the state flips, for example once the expiry time
        /// passes.
        /// </summary>
        public bool IsLogined
        {
            get
            {
                var result = true;
                if (this.LoginServeNumbRespondData == null || string.IsNullOrWhiteSpace(this.CurrentServiceNumber))
                {
                    result = false;
                }
                if (DateTime.TryParse(this.LoginServeNumbRespondData.ExpireTime, out var expireTime))
                {
                    if (expireTime < DateTime.Now)
                    {
                        result = false;
                    }
                }
                if (this._isLogined != result)
                {
                    this._isLogined = result;
                    RaiseLoginedChanged();
                }
                return this._isLogined;
            }
        }
        public string CurrentServiceNumber => this.LoginServeNumbRespondData?.ServiceNo;
        public string CurrentPhoneNumber => this.LoginServeNumbRespondData?.Mob;
        /// <summary>
        /// Shows digits 0–2 and 7–10, e.g. 13812345678 becomes 138****5678; reads through Current,
        /// not this. A phone shorter than 11 characters, or none, is returned as it is.
        /// </summary>
        public string CurrentPhoneNumberWithSecretMark
        {
            get
            {
                var phone = Current?.CurrentPhoneNumber;
                if (phone == null || phone.Length < 11)
                    return phone;
                return phone.Substring(0, 3) + "****" + phone.Substring(7, 4);
            }
        }
        public void UpdatePhone(string newPhone)
        {
            this.LoginServeNumbRespondData.Mob = newPhone;
            this.SaveAccountCache();
        }

        /// <summary>
        /// Raises the event directly; the stored _isLogined value is updated only the next time
        /// IsLogined is read.
        /// </summary>
        public void LogIn(ServiceNumberLoginInfo respond)
        {
            this.LoginServeNumbRespondData = respond;
            this.SaveAccountCache();
            RaiseLoginedChanged();
        }

        public void LogOut()
        {
            // An empty info has no service number, so IsLogined reads false from here on. A failed
            // delete is logged and does not stop the event.
            this.LoginServeNumbRespondData = new ServiceNumberLoginInfo();
            try
            {
                File.Delete(this.LoginInfoFile);
            }
            catch
            {
                LogError("LogOut, 删除登录文件失败");
            }
            RaiseLoginedChanged();
        }
        public string ServiceNumberFolder => Path.Combine(AppPath.ExeEntryFolder, "users", "public", "StockServiceNumber");
        public bool IsTodayAlertLogin
        {
            get => isTodayAlertLogin;
            // False writes today's date to the alert file so the suppression survives a restart on
            // the same day; true deletes the file. File errors are ignored and leave only the
            // in-memory value changed.
            set
            {
                isTodayAlertLogin = value;
                try
                {
                    if (!value)
                    {
                        File.WriteAllText(IsTodayAlertLoginFile, Today);
                    }
                    else
                    {
                        File.Delete((IsTodayAlertLoginFile));
                    }
                }
                catch
                {
                    //do noting
                }
            }
        }
        private void SaveAccountCache()
        {
            try
            {
                // Encodes ServiceNo into the property written as the ServiceNo element. If
                // ServiceNo is null, the encoding call throws and the catch logs it.
                this.LoginServeNumbRespondData.BeforSerializePrepare();
                Utility.Instance.SerializeWithXML(typeof(ServiceNumberLoginInfo), this.LoginServeNumbRespondData, this.LoginInfoFile);
            }
            catch(Exception ex)
            {
                LogError($"保存缓存失败{ex}");
            }
        }

        /// <summary>
        /// Any cache that fails these checks leaves the default empty info, so the user starts
        /// logged out.
        /// </summary>
        private void LoadAccountCache()
        {
            if (File.Exists(LoginInfoFile))
            {
                var cache = Utility.Instance.DeserializeWithXML(typeof(ServiceNumberLoginInfo), LoginInfoFile) as ServiceNumberLoginInfo;
                if (this.IsCacheInValidTime(cache))
                {
                    if (this.IsUserServiceDecodeRight(cache))
                    {
                        this.LoginServeNumbRespondData = cache;
                    }
                }
            }
        }

        private bool IsUserServiceDecodeRight(ServiceNumberLoginInfo cache)
        {
            cache.AfterDeserializeInitialize();
            return !string.IsNullOrWhiteSpace(cache.ServiceNo);
        }

        /// <summary>
        /// Unlike IsLogined, this counts an expiry that is missing or does not parse as invalid.
        /// </summary>
        private bool IsCacheInValidTime(ServiceNumberLoginInfo cache)
        {
            return cache != null
                    && DateTime.TryParse(cache.ExpireTime, out var expireTime)
                    && expireTime > DateTime.Now;
        }

        private string LoginInfoFile => Path.Combine(this.ServiceNumberFolder, accountFileName);

        private static void LogError(string txt)
        {
            Logger.Error("[自选服务号]" + txt, true);
        }
        private WatchListUserInfo WatchListUserInfo { get; set; }

        private void LoadAlertLoginStatue()
        {
            try
            {
                if (File.Exists(IsTodayAlertLoginFile))
                {
                    var isTodayAlertLogin = File.ReadAllText(IsTodayAlertLoginFile);
                    if (isTodayAlertLogin == Today)
                        this.isTodayAlertLogin = false;
                }
            }
            catch
            {
                //dano nothings;
            }
        }
        /// <summary>
        /// Local date in yyyy-MM-dd form, compared as text with the alert file's contents, so the
        /// suppression lapses once the date changes.
        /// </summary>
        private static string Today { get => DateTime.Now.ToString("yyyy-MM-dd"); }
        private string IsTodayAlertLoginFile => Path.Combine(this.ServiceNumberFolder, "IsTodayAlertLogin.txt");
    }
}
