/*
 * Keeps a user's watch list of securities and serves it to a transport layer through query and
 * upload calls, choosing at start-up between a cloud manager (V2 or V3) and a local binary file
 * under the user's folder. Initialize must run once first: it sets the user info that every local
 * path depends on, picks the mode, runs a one-time import of local data into an empty cloud list,
 * and seeds defaults. Queries are serialized by a shared semaphore, fall back to the local cache
 * whenever the cloud gives no usable version, and refresh that cache on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;

namespace Product.B2B
{
    /// <summary>
    /// 自选股管理中心，代表所有自选股相关逻辑，具体的实现有 云端版本/本地版本， 需要先调用 Initialize 函数
    /// </summary>
    public class WatchListCenter : IWatchListDataSource, ILatestVersionGetable
    {
        /// <summary>
        /// The constructor is protected, so this static instance is the only way to reach the class
        /// from outside it and its subclasses.
        /// </summary>
        public static WatchListCenter Instance { get; } = new WatchListCenter();

        /// <summary>
        /// The flag is set only at the end of Initialize, so a call that throws leaves it false and
        /// a later call runs the whole setup again.
        /// </summary>
        private bool IsInitialized = false;
        protected WatchListCenter()
        {
        }

        /// <summary>
        /// 在线自选股管理器，包含脚步
        /// </summary>
        public IStockManager OnlineStockManager { get; set; }

        /// <summary>
        /// 脚本文件的本地绝对路径
        /// </summary>
        private string LocalStockBinPath => Path.Combine(CurrentUserSelfStockFolder, WatchListFileName);

        private const string WatchListFileName = "securitys.bin";

        /// <summary>
        /// The path is built from WatchListUserInfo.Accout, so this path and LocalStockBinPath can
        /// only be used after Initialize has assigned the user info.
        /// </summary>
        public string CurrentUserSelfStockFolder => Path.Combine(AppPath.ExeEntryFolder, "users",this.WatchListUserInfo.Accout, "SelfStock");

        public WatchListUserInfo WatchListUserInfo { get; set; }

        private ImportStatusConfig importStatusConfig;

        /// <summary>
        /// 本地说的列表管理器， 在线模式和离线模式都会用到
        /// </summary>
        private LocalWatchList LocalWatchList { get; set; }
        /// <summary>
        /// 初始化自选股, SDK 只 需要调用此方法进行初始化 (单次调用)
        /// </summary>
        /// <param name="param">脚本文件地址， 详见 PassportWatchListConfig</param>
        /// <param name="version">加载那个版本的脚本， 详见 PassportWatchListConfig</param>
        /// <param name="userInfo">账号信息</param>
        /// <param name="defaultSecurities">默认自选股列表</param>
        /// <returns></returns>
        public async Task Initialize(string param, WatchListVersion version, WatchListUserInfo userInfo, List<Security> defaultSecurities)
        {
            if (IsInitialized)
            {
                // 已经被初始化了
                return;
            }

            this.WatchListUserInfo = userInfo;
            // This line has to run after the user info is set, because the file path is built from
            // the account.
            LocalWatchList = new LocalWatchList(LocalStockBinPath);

            // 判断启用那个模式（云端/本地）
            if (PassportWatchListConfig.EnableOnlineWatchList() && !string.IsNullOrWhiteSpace(param) && version != WatchListVersion.Default)
            {
                LogInfo("启用在线自选股");

                // 创建对应的版本

                // 创建在线自选股管理器
                if (version == WatchListVersion.V2)
                    OnlineStockManager = new WatchListV2();
                else if (version == WatchListVersion.V3)
                    OnlineStockManager = new WatchListV3(this);
                else throw new NotSupportedException("Online walit list version config error.");

                // The manager is initialized before the first query, because QueryWatchlistCore
                // calls its Query method.
                OnlineStockManager.Initialize(param,this.WatchListUserInfo);

                // Passing false keeps the query from overwriting the local file, so
                // ImportLocalSecuritiesAsUserOperations below still reads the user's old local
                // list. The cloud data is cached later, at the SetSecuritiesAndVersion call.
                var queryResult = await QueryWatchlistCore(false);
                bool IsOnlineSuccess = queryResult.IsOnlineSuccess;
                SelfStockStamp StockData = queryResult.StockData;


                // The import runs once per user, with the flag persisted to XML. If the cloud
                // reply succeeds with a non-empty list, nothing is imported, but the flag is still
                // set.
                if (!ImportStatusConfig.HasImported)
                {
                    // An online success with an empty cloud list imports the local list. If the
                    // watch list is still empty after that, the defaults are added.
                    if (IsOnlineSuccess && !StockData.Securities.Any())
                    {
                        // 在线：
                        ImportLocalSecuritiesAsUserOperations();
                        if (!SelfStock.SelfSecuities.Any())
                        {
                            SelfStock.AddRange(defaultSecurities, true);
                        }
                    }
                    else if (!IsOnlineSuccess)
                    {
                        // 离线
                        ImportLocalSecuritiesAsUserOperations();
                    }

                    ImportStatusConfig.HasImported = true;
                    Utility.Instance.SerializeWithXML(typeof(ImportStatusConfig), ImportStatusConfig, ImportStatusConfigCacheFile);

                }

                // On success, the cloud list and its numeric version become the local cache.
                if (IsOnlineSuccess)
                {
                    LocalWatchList.SetSecuritiesAndVersion(StockData.Securities, StockData.VersionNumber);
                }
                else
                {
                    LogError("Initialize 云端请求失败, 加载本地");
                    // Offline, the defaults are added only when no local file exists yet, so an
                    // existing local list is kept as it is.
                    AddDefaultStockIfCacheFileNotExist(defaultSecurities);
                }



            }
            else
            {
                LogInfo("启用本地自选股");
                AddDefaultStockIfCacheFileNotExist(defaultSecurities);
            }

            IsInitialized = true;
        }

        private void ImportLocalSecuritiesAsUserOperations()
        {
            var localList = LoadLocalCacheSecurities();
            if (localList.Any())
            {
                // Passes false as the second argument, while the default-list calls pass true.
                SelfStock.AddRange(localList, false);
            }
        }

        private ImportStatusConfig ImportStatusConfig
        {
            get
            {
                // The config is loaded lazily once. A missing file, or a file that deserializes to
                // something other than ImportStatusConfig, gives a fresh config, so HasImported
                // starts false.
                if (importStatusConfig == null)
                {
                    if (File.Exists(ImportStatusConfigCacheFile))
                    {
                        var config = Utility.Instance.DeserializeWithXML(typeof(ImportStatusConfig), ImportStatusConfigCacheFile) as ImportStatusConfig;
                        importStatusConfig = config ?? new ImportStatusConfig();
                    }
                    else
                    {
                        importStatusConfig = new ImportStatusConfig();
                    }
                }

                return importStatusConfig;
            }
        }

        public static string ImportStatusConfigCacheFile
        {
            get
            {
                // The path uses the static UserName, and reading this property creates the folder
                // if it is missing.
                var path = AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.ExeEntryFolder, "users", UserName, "SelfStock"));
                return Path.Combine(path, "ImportStatusConfig.xml");
            }
        }

        private List<Security> LoadLocalCacheSecurities()
        {

            // The file is read from disk on every call, with no caching.
            return SerializableWachlist.DeserializeFromFile(LocalStockBinPath).DataResult.Securities;
        }

        private void AddDefaultStockIfCacheFileNotExist(List<Security> defaultSecurities)
        {
            // 自选股 没有初始化的话,线下自选股文件不存在
            if (!File.Exists(LocalStockBinPath))
            {
                SelfStock.AddRange(defaultSecurities, true);
            }
        }

        /// <summary>
        /// This holds the latest version string the cloud returned. Once set, it is stamped onto
        /// every later query result.
        /// </summary>
        public string lastOnlineVersion { get; private set; }

        /// <summary>
        /// 传输层获取自选股数据 接口。 返回的避险股有服务端和本地 缓存合并
        /// </summary>
        public async Task<SelfStockStamp> QuerySelfStockStampAsync(string account, string password, long current_version = 0)
        {
           // The account, password and current_version arguments are not used. Each call runs the
           // core query with local caching enabled.
           var data = (await QueryWatchlistCore()).StockData;

           return data;
        }

        /// <summary>
        /// The field is static, so at most one query runs at a time. The permit is released in the
        /// finally block even when the query throws.
        /// </summary>
        private static SemaphoreSlim queryDoneEvent = new SemaphoreSlim(1, 1);

        /// <param name="isSaveLocalCache">是否缓存 云端获取的数据</param>
        private async Task<QueryWatchListResult> QueryWatchlistCore(bool isSaveLocalCache = true)
        {
            await queryDoneEvent.WaitAsync();
            var result = new QueryWatchListResult();

            try
            {
                SelfStockStamp stockData = null;
                // 云端版本
                if (PassportWatchListConfig.EnableOnlineWatchList() && OnlineStockManager != null)
                {
                    stockData = await OnlineStockManager.Query();
                }

                // 本地版本 或 在线版本请求失败
                if (stockData == null || stockData.Version == null || stockData.Version == (-1).ToString())
                {
                    LogDebug("QuerySelfStockStampAsync从本地缓存拿数据");
                    stockData = new SelfStockStamp();
                    stockData.Securities = LocalWatchList.GetSecurities();
                    stockData.Version = LocalWatchList.GetVersion().ToString();
                    result.IsOnlineSuccess = false;
                }
                else
                {
                    LogDebug("QuerySelfStockStampAsync获取云端数据成功" + string.Join(",", stockData.Securities.Select(s => s.ToString()).ToArray()));

                    lastOnlineVersion = stockData.Version;

                    // A version that does not parse as a long, for example "abc", leaves the local
                    // cache as it was.
                    if (isSaveLocalCache && long.TryParse(stockData.Version, out var newVersionNumber))
                        LocalWatchList.SetSecuritiesAndVersion(stockData.Securities, newVersionNumber);

                    result.IsOnlineSuccess = true;
                }

                // After one successful cloud reply with version "42", a later offline fallback
                // also reports "42" instead of the local version.
                if (!string.IsNullOrEmpty(lastOnlineVersion))
                {
                    stockData.Version = lastOnlineVersion;
                }

                LogDebug("WatchListCenter返回的自选股数据(云端/本地): " + string.Join(",", stockData.Securities.Select(s => s.ToString()).ToArray()));
                result.StockData = stockData;

            }
            finally
            {
                queryDoneEvent.Release();
            }

            return result;
        }


        /// <summary>
        /// 传输层向服务器上传 自选股数据。 如果是云端版本则返回是否上传成功
        /// </summary>
        /// <param name="new_full_selfstocks"></param>
        /// <returns></returns>
        public async Task<bool> UploadWatchListsAsync(string user_name, string password, IEnumerable<Security> new_full_selfstocks)
        {
            // Count() enumerates the sequence here, and ToList() below enumerates it again.
            LogDebug($"上传给 传输层/缓存 自选数据(云端/本地): 个数:{ new_full_selfstocks.Count()}");
            // 云端 版本
            if (PassportWatchListConfig.EnableOnlineWatchList() && OnlineStockManager != null)
            {
                // In cloud mode the result comes from the manager and the local file is not
                // written here. In local mode the list is saved and the method always returns
                // true.
                return await OnlineStockManager.Upload(new_full_selfstocks);
            }
            else
            {
                LocalWatchList.SetSecurities(new_full_selfstocks.ToList());
            }
            return true;
        }

        private void LogDebug(string logTxt)
        {
            Logger.Debug("[自选股-数据层]:" + logTxt, true);
        }

        private void LogInfo(string logTxt)
        {
            Logger.Info("[自选股-数据层]:" + logTxt, true);
        }

        private void LogError(string logTxt)
        {
            Logger.Error("[自选股-数据层]:" + logTxt, true);
        }

        /// <summary>
        /// This carries the data together with whether it came from the cloud, which Initialize
        /// needs in order to choose the import and cache steps.
        /// </summary>
        private class QueryWatchListResult
        {
            public SelfStockStamp StockData { get; set; }

            public bool IsOnlineSuccess { get; set; }
        }
    }
}
