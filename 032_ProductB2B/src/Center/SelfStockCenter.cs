/*
 * Coordinates the watchlist for the running user through one shared instance holding a local file
 * manager and, when created, an online one. Initialize runs once and always stores null in its
 * parameter. As a result, LocalMode becomes true, only the local manager is created, and
 * NeedLoadDefaultSecurities is raised when no list file exists. Query caches its result for five
 * seconds and uses a one-slot semaphore with the isQuerying flag so concurrent callers share a
 * single fetch. It tries the online manager first and falls back to the local one. Upload writes
 * locally before any online push.
 */
using Weldalio.Core;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using Weldalio.Sdk;
using System.Reflection;
using System.Runtime.CompilerServices;
using Product.B2B.Defines;
using Product.B2B.Modules;
using System.IO;
using System.Windows.Controls;
using Weldalio.UI.Theming;
using System.Xml.Serialization;
using System.Windows;

namespace Product.B2B.Center
{
    public class SelfStockCenter
    {
        protected SelfStockCenter() { }

        public static SelfStockCenter Instance { get; } = new SelfStockCenter();
        /// <summary>
        /// These fields are static, so the cache, timestamp and semaphore are shared across the
        /// whole process.
        /// </summary>
        private static SelfStockStamp selfStockStamp = null;
        private static DateTime lastQueryTime = DateTime.MinValue;
        private static bool isQuerying = false;
        private static SemaphoreSlim queryDoneEvent = new SemaphoreSlim(1,1);
        private static string lastOnlineVersion { get; set; }

        protected bool? LocalMode { get; set; }
        /// <summary>
        /// LocalMode is set only in Initialize, so a null value means Initialize has not run.
        /// </summary>
        public bool IsInitialized { get { return LocalMode != null; } }
        protected IStockManager LocalStockManager { get; set; }
        protected IStockManager OnlineStockManager { get; set; }

        /// <summary>
        /// Resolves to users\&lt;user&gt;\SelfStock\securitys.bin beside the entry assembly and
        /// creates the folder on every read; the file holds the XML written by LocalStockManager.
        /// </summary>
        private string LocalStockBinPath
        {
            get
            {
                var user_path = Weldalio.Sdk.NewProtocol.UserName;
                var dir = System.IO.Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName, $"users\\{user_path}\\SelfStock\\");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                return dir + "securitys.bin";
            }
        }

        /// <summary>
        /// The lock on the instance makes a second concurrent call wait, then return through the
        /// IsInitialized check.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Initialize(string param, UserInfo userInfo)
        {
            //单例
            if (IsInitialized)
                return;

            param = null;//文件形式
            if (string.IsNullOrEmpty(param))
            {
                LocalMode = true;
            }
            else
                LocalMode = false;

            LocalStockManager = new LocalStockManager();
            LocalStockManager.Initialize(LocalStockBinPath, userInfo);
            if (LocalMode == false)
            {
                OnlineStockManager = new OnlineStockManager();
                OnlineStockManager.Initialize(param, userInfo);
            }
            else
            {
                // Checked after the local manager loads, and that load deletes a file that
                // deserialized to null, so that case also asks for the default securities.
                if (File.Exists(LocalStockBinPath) == false)
                    NeedLoadDefaultSecurities = true;
            }
        }

        public async Task<SelfStockStamp> Query(string user_name, string password, int current_version = 0)
        {
            // A stamp fetched 3 seconds ago is returned as is; at 6 seconds a new fetch starts.
            if (selfStockStamp != null)
            {
                var timesub = DateTime.Now - lastQueryTime;
                if (timesub.TotalSeconds < 5)
                {
                    return selfStockStamp;
                }
            }
            if (isQuerying)
            {
                // Waits up to 5 s for the running fetch. On success, the slot is given back at
                // once and the cached stamp is returned; on timeout, the call falls through and
                // blocks below.
                bool complete = await queryDoneEvent.WaitAsync(5000);
                if (complete)
                {
                    queryDoneEvent.Release();
                    return selfStockStamp;
                }
            }
            //等
            queryDoneEvent.Wait();

            isQuerying = true;
            SelfStockStamp stamp = null;
            //先查询线上的
            if (OnlineStockManager != null)
                stamp = await OnlineStockManager.Query();
            //若有异常，再查询本地的
            if (stamp == null || String.IsNullOrEmpty(stamp.Version))
                stamp = await LocalStockManager.Query();
            else
            {
                lastOnlineVersion = stamp.Version;
            }
            // Once an online version has been seen, it replaces the Version of every later stamp,
            // including local ones: online "abc" followed by a failed online call still yields
            // "abc".
            if (string.IsNullOrEmpty(lastOnlineVersion) == false)
            {
                stamp.Version = lastOnlineVersion;
            }
            selfStockStamp = stamp;
            lastQueryTime = DateTime.Now;
            isQuerying = false;
            queryDoneEvent.Release();
            return selfStockStamp;
        }

        public async Task<bool> Upload(string user_name, string password, IEnumerable<Security> new_full_selfstocks)
        {
            //同时把本地存一份
            var result = await LocalStockManager.Upload(new_full_selfstocks);

            // When an online manager exists, its result replaces the local one, so a local write
            // failure is hidden by an online success.
            if (OnlineStockManager != null)
                result = await OnlineStockManager.Upload(new_full_selfstocks);

            return result;
        }

        public bool NeedLoadDefaultSecurities { get; set; }
    }

}
