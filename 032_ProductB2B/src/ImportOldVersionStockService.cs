/*
 * Decides, once for each pair of service number and account, whether to offer merging local
 * watch-list securities into the logged-in phone's list. Separately, it pulls an account's old
 * cloud watch list into the local list once per account. Two XML files under
 * users/public/StockServiceNumber record what has been done: a map from service number to accounts
 * for the merge prompt, and a list of accounts for the old-list download. Both load lazily behind
 * double-checked locks on one shared static locker, change under that lock and are rewritten in
 * full after each addition.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.Interfaces;

namespace Product.B2B
{
    public class ImportOldVersionStockService
    {
        /// <summary>
        /// Process-wide instance; the constructor is private, so code outside the class gets the
        /// service only through this property.
        /// </summary>
        public static ImportOldVersionStockService Current { get; set; } = new ImportOldVersionStockService();
        private ImportOldVersionStockService()
        {

        }
        /// <summary>
        /// Static lock shared by both lazy loaders and by every read or update of the two status
        /// records.
        /// </summary>
        private static volatile object cofigLocker = new object();
        private const string GUEST_ACCOUNT = "guest";

        private readonly object importLocker = new object();
        /// <summary>
        /// Does nothing unless a service number is logged in. The pair is recorded after the prompt
        /// whether or not the user merges, and also when there are no securities, so the prompt
        /// appears at most once per pair. Dispatcher.Invoke blocks until the modal dialog closes,
        /// so the record is written only after the user answers.
        /// </summary>
        public void DoImportOldStockIfNeed(WatchListUserInfo userInfo, List<Weldalio.Sdk.UserSecurity> securities)
        {
            if (!ServiceNumberCenter.Current.IsLogined)
            {
                Weldalio.Core.Protocols.Logger.Info("服务号未登录, 无法导入自选", true);
                return;
            }
            var accountId = userInfo.Accout;
            var serviceNumber = ServiceNumberCenter.Current.CurrentServiceNumber;
            if (!this.HasImportedLocalToService(serviceNumber, accountId))
            {
                if (securities.Any())
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.NotifyImportSecurities(accountId, securities.Select(s => new Weldalio.Core.Security(s.Market, s.Code)));
                    });
                }
                this.AddConfigAndSave(serviceNumber, userInfo.Accout);
            }
        }

        /// <summary>
        /// Returns the old cloud list from WatchListV2, or an empty list when the query yields
        /// nothing, has no version, or has version "-1". Callers cannot tell a failed fetch from an
        /// empty list.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Weldalio.Sdk.UserSecurity>> ImportAccountWatchList(string oldStockUrl, WatchListUserInfo userInfo)
        {
	        var watcher = new WatchListV2();
			watcher.Initialize(oldStockUrl, userInfo);
			var stamp = await watcher.Query();
			if (stamp == null || stamp.Version == null || stamp.Version == (-1).ToString()) // 获取老版
			{
				LogError("获取老版云端自选股失败");
				return new List<Weldalio.Sdk.UserSecurity>();
			}
			return stamp.Securities;
		}
        /// <summary>
        /// Skips accounts already in the download record. Otherwise it appends the fetched
        /// securities to the local list and records the account, even when the fetch failed and
        /// returned an empty list, so that account is not fetched again.
        /// </summary>
        public async System.Threading.Tasks.Task ImportOldWatchListToLocal(string oldStockUrl, WatchListUserInfo userInfo)
        {
            if (this.HasImportedOldVersionStock(userInfo.Accout)) 
                return;

            var ss = await this.ImportAccountWatchList(oldStockUrl, userInfo);
            SelfStock.AddRange(ss,false);
            AddConfigAndSave(userInfo.Accout);
        }
        /// <summary>
        /// The Yes handler syncs the local list, adds the securities with the flag set to true,
        /// then closes the dialog; No only closes it. The lazy securities sequence is enumerated
        /// once for the count in the message and again on merge.
        /// </summary>
        private void NotifyImportSecurities(string account, IEnumerable<Weldalio.Core.Security> securities)
        {
            var box = new NotifyBox();
            box.RightButton.Click += (sender, e) =>
            {
                Window window = Window.GetWindow(sender as DependencyObject);
                window.Close();
                e.Handled = true;
            };
            box.LeftButton.Click += async (sender, e) =>
            {
                await SelfStock.SyncNow(SelfStockOptions.SyncNormal);
                SelfStock.AddRange(securities,true);

                Window window = Window.GetWindow(sender as DependencyObject);
                window.Close();
                e.Handled = true;
            };
            box.Mode = NotifyType.YesOrNo;
            box.MessageContent.Width = 330;
            box.MessageContent.Text = Theme.Languages.GetCurrentLanguageText(string.Format("您好，检测到本地有{0}只自选股数据，是否将该自选股数据合并至手机号{1}？", securities.Count(), ServiceNumberCenter.Current.CurrentPhoneNumberWithSecretMark), true);
            box.RightButton.ui_text("LoginPhoneNumber.Merge.No");
            box.RightButton.MinWidth = 150;
            box.LeftButton.ui_text("LoginPhoneNumber.Merge.Yes");
            box.LeftButton.MinWidth = 100;
            box.ImageLabel.Visibility = Visibility.Collapsed;
            // The window is 380 by 180, centred on screen and owned by the main window; ShowDialog
            // blocks the caller until a button closes it.
            Window win = box.MakeNotifyWindow(box, 380, 180, WindowStartupLocation.CenterScreen, Application.Current.MainWindow, "自选股合并提示");

            win.ShowDialog();
        }
        
        private static void LogError(string txt)
        {
            Weldalio.Core.Protocols.Logger.Error("[自选服务号-导入老版自选]" + txt, true);
        }

        #region 文件管理
        private SerializableDictionary<string, List<string>> importStatusConfig;
        private List<string> downloadStatusConfig;

        /// <summary>
        /// Loads the merge record on first use; a missing file, or a result that is not the
        /// expected type, gives an empty map. The second null check inside the lock stops two
        /// threads from both loading.
        /// </summary>
        private SerializableDictionary<string, List<string>> ImportStatueConfig
        {
            get
            {
                if (this.importStatusConfig == null)
                {
                    lock (cofigLocker)
                    {
                        if (this.importStatusConfig == null)
                        {
                            if (File.Exists(ImportStatusConfigCacheFile))
                            {
                                var xml = Utility.Instance.DeserializeWithXML(typeof(SerializableDictionary<string, List<string>>), ImportStatusConfigCacheFile) as SerializableDictionary<string, List<string>>;
                                this.importStatusConfig = xml ?? new SerializableDictionary<string, List<string>>();
                            }
                            else
                            {
                                this.importStatusConfig = new SerializableDictionary<string, List<string>>();
                            }
                        }
                    }
                }
                return this.importStatusConfig;
            }
        }

        /// <summary>
        /// Same lazy pattern as ImportStatueConfig, for the list of accounts whose old cloud list
        /// has been downloaded.
        /// </summary>
        private List<string> DownloadStatueConfig
        {
            get
            {
                if (this.downloadStatusConfig == null)
                {
                    lock (cofigLocker)
                    {
                        if (this.downloadStatusConfig == null)
                        {
                            if (File.Exists(DownloadStatusConfigCacheFile))
                            {
                                var xml = Utility.Instance.DeserializeWithXML(typeof(List<string>), DownloadStatusConfigCacheFile) as List<string>;
                                this.downloadStatusConfig = xml ?? new List<string>();
                            }
                            else
                            {
                                this.downloadStatusConfig = new List<string>();
                            }
                        }
                    }
                }
                return this.downloadStatusConfig;
            }
        }


        public bool HasImportedOldVersionStock(string currentAccount)
        {
            lock (cofigLocker)
            {
                return this.DownloadStatueConfig.Contains(currentAccount);
            }
        }

        /// <summary>
        /// Adds the account only if absent, so repeated calls leave no duplicates, then rewrites
        /// the whole list to disk outside the lock.
        /// </summary>
        public void AddConfigAndSave(string currentAccount)
        {
            lock (cofigLocker)
            {
                if (!this.DownloadStatueConfig.Contains(currentAccount))
                {
                    this.DownloadStatueConfig.Add(currentAccount);
                }
            }
            Utility.Instance.SerializeWithXML(typeof(List<string>), this.DownloadStatueConfig, DownloadStatusConfigCacheFile);
        }

        /// <summary>
        /// True only when the service number has an entry and that entry's list holds the account;
        /// reading the property here also triggers the first load of the file.
        /// </summary>
        public bool HasImportedLocalToService(string serviceNumber, string currentAccount)
        {
            lock (cofigLocker)
            {
                return this.ImportStatueConfig.ContainsKey(serviceNumber)
                && this.ImportStatueConfig[serviceNumber].Contains(currentAccount);
            }
        }

        /// <summary>
        /// Uses the backing field rather than the property, so it relies on ImportStatueConfig
        /// having been read first, as DoImportOldStockIfNeed does through
        /// HasImportedLocalToService. The account is appended with no duplicate check.
        /// </summary>
        private void AddConfigAndSave(string serviceNumber, string fundAccount)
        {
            lock (cofigLocker)
            {
                if (!this.importStatusConfig.ContainsKey(serviceNumber))
                {
                    this.importStatusConfig[serviceNumber] = new List<string>();
                }
                this.importStatusConfig[serviceNumber].Add(fundAccount);
            }
            Utility.Instance.SerializeWithXML(typeof(SerializableDictionary<string, List<string>>), this.importStatusConfig, ImportStatusConfigCacheFile);
        }

        /// <summary>
        /// Each read rebuilds the path and ensures the folder exists before joining on the file
        /// name.
        /// </summary>
        private static string ImportStatusConfigCacheFile
        {
            get
            {
                return Path.Combine(AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.ExeEntryFolder, "users", "public", "StockServiceNumber")),
                    "ImportOldVersionStockStatue.xml");
            }
        }

        private static string DownloadStatusConfigCacheFile
        {
            get
            {
                return Path.Combine(AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.ExeEntryFolder, "users", "public", "StockServiceNumber")),
                    "DownloadOldVersionStockToLocal.xml");
            }
        }
        #endregion

    }
}
