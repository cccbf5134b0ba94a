/*
 * Holds per-device settings as a singleton, loaded lazily from LocalSystemConfig.json under
 * users/<Account>/personal_center in the application base directory. Account must be set before
 * Current is first read. Otherwise the path is empty, and a default instance is cached and never
 * loaded from disk. Save writes Current to that path and creates the directory first.
 */
using Weldalio.Core.Helpers;
using Weldalio.Util;
using System;
using System.IO;
using JsonHelper = Weldalio.Util.JsonHelper;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 表示本地系统配置类，仅在本机生效，优先级最高
    /// </summary>
    public class LocalSystemConfig
    {
        private static  LocalSystemConfig _localSystemConfig;

        private static readonly object _lock = new object();
        /// <summary>
        /// Account name that forms the per-user folder in the file path. While it is empty, both
        /// loading and saving are skipped.
        /// </summary>
        public static string Account = string.Empty;

        /// <summary>
        /// The path is recomputed from Account on every use. Changing Account later moves where
        /// Save writes, but it does not reload the cached instance.
        /// </summary>
        private static string _filePath => string.IsNullOrEmpty(Account) ? string.Empty : 
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Account, "personal_center", "LocalSystemConfig.json");

        /// <summary>
        /// 获取或设置 <see cref="LocalBaseSet"/>
        /// 本地系统配置——基础设置
        /// </summary>
        public LocalBaseSet LocalBaseSet { get; set; } = new LocalBaseSet();
        public static LocalSystemConfig Current
        {
            get
            {
                if (_localSystemConfig == null)
                {
                    lock (_lock)
                    {
                        if (!string.IsNullOrEmpty(_filePath))
                        {
                            _localSystemConfig = JsonHelper.ReadJsonFileData<LocalSystemConfig>(_filePath, out bool isDirectoryNotExist);
                            if (isDirectoryNotExist == false)
                            {
                                FileInfo file = new FileInfo(_filePath);
                                WeldalioDirectory.CreateDirectory(file.Directory.FullName);
                            }
                        }
                        
                        // Falls back to defaults when there is no path or the reader returned
                        // null.
                        if (_localSystemConfig == null)
                        {
                            _localSystemConfig = new LocalSystemConfig();
                        }
                    }
                }
                return _localSystemConfig;
            }
        }
        public void Save()
        {
            if (!string.IsNullOrEmpty(_filePath))
            {
                FileInfo file = new FileInfo(_filePath);
                if (!Directory.Exists(file.Directory.FullName))
                {
                    WeldalioDirectory.CreateDirectory(file.Directory.FullName);
                }
                // Writes the cached singleton, not necessarily the instance Save was called on.
                JsonHelper.SaveJsonFile(Current, _filePath);
            }
        }
    }
}
