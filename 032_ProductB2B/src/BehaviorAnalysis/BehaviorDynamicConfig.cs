/*
 * Keeps the shared BehaviorConfig. It is loaded first from an XML cache and then refreshed by
 * posting to BehaviorConstants.ConfigUrl on a timer. Each successful fetch replaces CurrentConfig,
 * rewrites the cache, and raises UploadIntervalChanged only when the upload interval differs. The
 * poll period is then reset from the fetched PullMinute.
 */
using Weldalio.Core.Protocols;
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;

namespace Product.B2B.BehaviorAnalysis
{
    public class BehaviorDynamicConfig
    {
        private readonly int _PullConfigDefaultMilliseconds = 5 * 60 * 1000;
        /// <summary>
        /// Its Interval starts at the System.Timers default of 100 ms, so the first
        /// SetPeriodicTimeAndStart call always changes it and starts the timer.
        /// </summary>
        private Timer PeriodicPullConfigTimer { get; set; } = new Timer();
        private HttpClient httpClient { get; set; } = new HttpClient();
        public static BehaviorDynamicConfig Instance { get; set; } = new BehaviorDynamicConfig();
        public static BehaviorConfig CurrentConfig { get; set; } = new BehaviorConfig();
        public Action UploadIntervalChanged { get; set; }
        private BehaviorDynamicConfig()
        {
        }

        public async Task InitializeAsync()
        {
            LoadConfigFileCache();
            // The timer callback discards the returned task; failures are caught and logged inside
            // FetchOnlineConfig.
            PeriodicPullConfigTimer.Elapsed += (s, e) => FetchOnlineConfig();
            SetPeriodicTimeAndStart(_PullConfigDefaultMilliseconds);
            await FetchOnlineConfig();
        }

        private void SetPeriodicTimeAndStart(int intervalMilliseconds)
        {
            // The timer restarts only on a change: PullMinute 10 gives 600000 ms, and calling
            // again with 600000 leaves the running timer alone.
            if (PeriodicPullConfigTimer.Interval != intervalMilliseconds)
            {
                PeriodicPullConfigTimer.Interval = intervalMilliseconds;
                PeriodicPullConfigTimer.Start();
            }
        }

        private async Task FetchOnlineConfig()
        {
            try
            {
                var content = "";
                var formContent = new StringContent(content);
                var response = await httpClient.PostAsync(BehaviorConstants.ConfigUrl + "?appkey=" + B2BProduct.PublicKeys.UserBehaviorAppKey, formContent);
                content = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                var config = JsonSerializer.Deserialize<BehaviorConfig>(content, options);
                // A reply whose flag differs from SucceedFlag leaves CurrentConfig unchanged. A
                // null deserialization result throws here and is handled by the catch.
                if (config.flag != BehaviorConfig.SucceedFlag)
                {
                    LogError("行为分析下载配置，报错" + content);
                }
                else
                {
                    var changed = CurrentConfig.UploadIntervalSecond != config.UploadIntervalSecond;
                    CurrentConfig = config;
                    SaveConfigToFile();
                    if (changed)
                    {
                        UploadIntervalChanged?.Invoke();
                    }
                }

                // Runs for both outcomes, using whichever config is now current. Without
                // PullMinute the period falls to one minute (60000 ms), shorter than the initial
                // 300000 ms default.
                if (CurrentConfig.PullMinute.HasValue)
                {
                    SetPeriodicTimeAndStart(CurrentConfig.PullMinute.Value * 60 * 1000);
                }
                else
                {
                    SetPeriodicTimeAndStart(1 * 60 * 1000);
                }
            }
            catch (Exception ex)
            {
                LogError($"请求失败{ex}");
            }
        }
        private string ConfigCacheFile => Path.Combine(BehaviorConstants.BehaviorAnalysisCacheTempFolder, "BehaviorConfig.xml");

        private void LoadConfigFileCache()
        {
            var savedConfig = Utility.Instance.DeserializeWithXML(typeof(BehaviorConfig), ConfigCacheFile) as BehaviorConfig;
            if (savedConfig != null)
                CurrentConfig = savedConfig;
        }
        public void SaveConfigToFile()
        {
            Utility.Instance.SerializeWithXML(typeof(BehaviorConfig), CurrentConfig, ConfigCacheFile);
        }

        private static void LogError(string msg)
        {
            Logger.Error($"[行为分析.配置]{msg}", true);
        }
    }
}
