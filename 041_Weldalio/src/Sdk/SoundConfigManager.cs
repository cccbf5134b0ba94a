/*
 * Keeps the sound settings (a sound mode and a list of selectable ranges) as camel-case JSON, and
 * caches them for quick checks. The constructor starts a background load. LoadConfigAsync reads
 * the per-user file, or else a file under the modules folder, or else built-in defaults, and
 * repairs whatever it reads. SaveConfigAsync always writes to the per-user path and then replaces
 * the cache that IsOpen and IsOptionsOpen read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;

namespace Weldalio.Sdk
{
   
    public class SoundConfigManager
    {
        private SoundConfig? _SoundConfig;
        public SoundConfig? GetSoundConfig()
        {
            return _SoundConfig;
        }
        
        public SoundConfigManager()
        {
            // The task is not awaited, so the constructor returns before any file is read; until
            // the load ends, GetSoundConfig gives null and both checks give false.
            LoadConfig();
        }

        private async Task LoadConfig()
        {
            var config = await LoadConfigAsync().ConfigureAwait(false);
            _SoundConfig = config;
        }
        
        public bool IsOptionsOpen(string optionsKey)
        {
            // Keys match here ignoring case, although repair matches them ordinally; a missing
            // config, a missing list or a match that is not selected all give false.
            return _SoundConfig?.RangeOptions?.Any(range => string.Equals(range.Key, optionsKey, StringComparison.OrdinalIgnoreCase) && range.IsSelected) == true;
        }
        public bool IsOpen()
        {
            var config = _SoundConfig;
            if (config == null) return false;
            // Mode 0 is off, so the defaults report closed even though every range in them is
            // selected.
            if (config.SoundMode <= 0) return false;
            var options = config.RangeOptions;
            if (options == null) return false;
            return options.Any(option => option.IsSelected);
        }
        /// <summary>
        /// 重置为默认配置
        /// </summary>
        public async Task ResetToDefault()
        {
            var defaultConfig = CreateDefaultConfig();
            await SaveConfigAsync(defaultConfig).ConfigureAwait(false);
            _SoundConfig = defaultConfig;
        }

        // 加载配置文件
        public async Task<SoundConfig> LoadConfigAsync()
        {
            try
            {
                var configPath = GetConfigPath();

                // Reached only when neither file exists. The defaults are written to the user path
                // for the next load, and a failed write lands in the catch below, which still
                // returns defaults.
                if (!File.Exists(configPath))
                {
                    var defaultConfig = CreateDefaultConfig();
                    await SaveConfigAsync(defaultConfig).ConfigureAwait(false);
                    return defaultConfig;
                }
                
                var json = await Task.Run(() => File.ReadAllText(configPath)).ConfigureAwait(false);
                // Property names must be camel case, as SaveConfigAsync writes them. A file with
                // other casing leaves RangeOptions empty, and repair then adds all five ranges,
                // selected. A JSON null makes repair throw.
                var config = JsonSerializer.Deserialize<SoundConfig>(json, GetJsonOptions());
                
                ValidateAndFixConfig(config!);
                
                return config!;
            }
            catch (Exception e)
            {
                // Errors in reading, parsing or repair all end here; the defaults returned are not
                // saved, so the file on disk stays as it was.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "SoundConfigManager", Business = "LoadConfigAsync", Message = "读取配置错误" }, e);
                return CreateDefaultConfig();
            }
        }

        // 保存配置文件
        public async Task SaveConfigAsync(SoundConfig config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            
            try
            {
                // Always the per-user path, even when the settings came from the modules folder,
                // so that file is never written here.
                var configPath = GetUserPath();
                var directory = Path.GetDirectoryName(configPath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                
                var json = JsonSerializer.Serialize(config, GetJsonOptions());
                await Task.Run(() => File.WriteAllText(configPath, json)).ConfigureAwait(false);

                // Set only after the write succeeds; a failure keeps the old cache and is
                // rethrown.
                _SoundConfig = config;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "SoundConfigManager", Business = "SaveConfigAsync", Message = "保存配置失败" }, ex);
                throw;
            }
        }
        
        /// <summary>
        /// 获取JSON序列化选项
        /// </summary>
        private static JsonSerializerOptions GetJsonOptions()
        {
            return new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };
        }
        
        /// <summary>
        /// 创建默认配置
        /// </summary>
        private static SoundConfig CreateDefaultConfig()
        {
            return new SoundConfig
            {
                SoundMode = 0, //关闭
                RangeOptions = new List<RangeOption>
                    {
                        new RangeOption { Key = WatchAssistService.AllMarketOption, IsSelected = true },
                        new RangeOption { Key = WatchAssistService.FavouriteStockOption, IsSelected = true },
                        new RangeOption { Key = WatchAssistService.CurrentStockOption, IsSelected = true },
                        new RangeOption { Key = WatchAssistService.IndexOption, IsSelected = true },
                        new RangeOption { Key = WatchAssistService.BlockOption, IsSelected = true }
                    }
            };
        }
        
        /// <summary>
        /// 验证和修复配置
        /// </summary>
        private static void ValidateAndFixConfig(SoundConfig config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            
            // Only modes 0 to 2 are kept; for example, a stored 5 or -1 becomes 0, which turns
            // sound off.
            if (config.SoundMode < 0 || config.SoundMode > 2)
            {
                config.SoundMode = 0;
            }

            var expectedKeys = new[]
            {
                WatchAssistService.AllMarketOption,
                WatchAssistService.FavouriteStockOption,
                WatchAssistService.CurrentStockOption,
                WatchAssistService.IndexOption,
                WatchAssistService.BlockOption
            };

            // Keys are collected before a null list is replaced and are compared ordinally. A
            // stored key that differs from an expected key only in case does not count, so the
            // expected key is appended as a second entry. Unknown and duplicate keys stay.
            var existingKeys = new HashSet<string>(config.RangeOptions?.Select(o => o.Key) ?? Enumerable.Empty<string>(), StringComparer.Ordinal);
            config.RangeOptions ??= new List<RangeOption>();
            
            foreach (var key in expectedKeys)
            {
                if (!existingKeys.Contains(key))
                {
                    // For example, a file listing two of the five keys ends with those two plus
                    // three appended entries, all selected.
                    config.RangeOptions.Add(new RangeOption { Key = key, IsSelected = true });
                }
            }
        }

        /// <summary>
        /// 获取配置文件路径
        /// </summary>
        private static string GetConfigPath()
        {
            // When the user file is absent, the modules path is returned whether or not it exists;
            // LoadConfigAsync checks that next.
            var path = GetUserPath();
            if (File.Exists(path))
            {
                return path;
            }
        
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "WatchAssist", "sound_config.json");
        }

        private static string GetUserPath()
        {
            return Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "users",
                Helpers.GetCurUserName(),
                "watch_assist",
                "sound_config.json");
        }
    }
    
    public class SoundConfig
    {
        public int SoundMode { get; set; }
        public List<RangeOption> RangeOptions { get; set; } = new List<RangeOption>();
    }

    
    /// <summary>
    /// 范围配置
    /// </summary>
    public class RangeOption
    {
        public string Key { get; set; }
        /// <summary>
        /// Defaults to true, so an entry read without isSelected counts as selected.
        /// </summary>
        public bool IsSelected { get; set; } = true;
    }
}
