/*
 * Coordinates behavior upload. InitializeAsync stores the base URL, loads the remote config,
 * builds the shared producer and consumer, starts the recorder and wires the timers. Behaviors
 * leave either on the upload timer or, when the configured interval is 0, right after each one is
 * queued. Each upload passes the consumer at most BehaviorCacheSize items with IsNewerFirstUse
 * set, minus event names in NoNeedEvents, and splits user profiles from other behaviors across two
 * endpoints. Without a non-blank URL nothing is set up, and uploads and login or close recording
 * return early.
 */
using Weldalio.Core.Protocols;
using System;
using System.Timers;
using System.Linq;
using System.Threading.Tasks;

using System.Collections.Generic;
using Weldalio.Sdk;


namespace Product.B2B.BehaviorAnalysis
{
    public class BehaviorStrategySender
    {
        private bool hasConfigUrl;
        private const int Real_Time_Interval = 0;
        public static BehaviorStrategySender Instance => _instance.Value;
        static readonly Lazy<BehaviorStrategySender> _instance = new Lazy<BehaviorStrategySender>();
        public async Task InitializeAsync(string url)
        {
            if (url.IsNullOrWhiteSpace())
                return;
            BehaviorConstants.BaseUrl = url;
            hasConfigUrl = true;
            // The handler is attached before the first fetch, so a changed interval from that
            // fetch retimes the upload; InitializeConfig then applies whatever config is current.
            BehaviorDynamicConfig.Instance.UploadIntervalChanged += InitializeConfig;
            await BehaviorDynamicConfig.Instance.InitializeAsync();
            InitializeConfig();
            Producer = new TProducer<BaseBehavior>();
            Customer = new TConsumer<BaseBehavior>();
            await BehaviorData.InitializeRecorderAsync(Producer);
            // Real-time handling hooks ProductCreated only after the recorder has reloaded its
            // file cache.
            Producer.ProductCreated += HandleRealTimeUploadConfig;

            UploadTimer.Elapsed += async (s, e) => await UploadBehaviorsAsync();
        }

        public async Task AddDevideAsync()
        {
            await BehaviorData.AddDevideAsync();
        }

        private void InitializeConfig()
        {
            if (BehaviorDynamicConfig.CurrentConfig.UploadIntervalSecond == null)
            {
                return;
            }
            // Null keeps the timer as it is, and 0 means real-time upload, so the timer is not
            // touched. For example, 30 sets a 30000 ms period.
            var uploadIntervalSecond = (int)BehaviorDynamicConfig.CurrentConfig.UploadIntervalSecond;
            if (uploadIntervalSecond == Real_Time_Interval)
            {
                Logger.Info("[行为分析]服务端配置为：实时上传", true);
                return;
            }
            // The interval is stored in milliseconds, so the configured seconds are converted
            // before comparing.
            if (UploadTimer.Interval != uploadIntervalSecond * 1000)
            {
                UploadTimer.Stop();
                UploadTimer.Interval = uploadIntervalSecond * 1000;
                UploadTimer.Start();
            }

        }
        private async Task UploadBehaviorsAsync()
        {
            if (!hasConfigUrl)
                return;
            // Uploads stop unless the config's upload flag equals EnableUploadFlag and
            // BehaviorCacheSize is set. An empty or missing NoNeedEvents list leaves the filter
            // null.
            if (BehaviorConfig.EnableUploadFlag != BehaviorDynamicConfig.CurrentConfig.upload)
                return;
            Func<BaseBehavior, bool> noNeedFilter = null;
            if (BehaviorDynamicConfig.CurrentConfig.NoNeedEvents != null && BehaviorDynamicConfig.CurrentConfig.NoNeedEvents.Any())
            {
                noNeedFilter = b => !BehaviorDynamicConfig.CurrentConfig.NoNeedEvents.Contains(b.@event);
            }
            if (BehaviorDynamicConfig.CurrentConfig.BehaviorCacheSize != null)
            {
                var arg = new CustomeArgs<BaseBehavior>
                {
                    IsNewerFirstUse = true,
                    FilterPredicate = noNeedFilter,
                    CustomeFunc = PostBehaviors,
                    PerTimeCustomSize = BehaviorDynamicConfig.CurrentConfig.BehaviorCacheSize.Value
                };
                await Customer.DoCustomeAndRemove(Producer, arg);
            }
        }
        private IProducer<BaseBehavior> Producer { get; set; }
        private IConfigurableCustomer<BaseBehavior> Customer { get; set; }
        private System.Timers.Timer UploadTimer { get; set; } = new System.Timers.Timer();
        private BehaviorDataRecorder BehaviorData { get; } = new BehaviorDataRecorder();

        private async Task<bool> PostBehaviors(IEnumerable<BaseBehavior> behavior)
        {
            // An empty batch counts as success. When profiles are present, they go to
            // BindProfileUrl and the rest go to BehaviorUrl at the same time, and the batch
            // succeeds only if both posts do. A batch of only profiles still posts an empty array
            // to BehaviorUrl.
            if (!behavior.Any())
                return true;
            if (behavior.Any(b => b is UserProfile))
            {
                var l = new[]
                {
                    BehaviorNetTransport.HttpPostForm(BehaviorConstants.BindProfileUrl, behavior.Where(be => be is UserProfile)),
                    BehaviorNetTransport.HttpPostForm(BehaviorConstants.BehaviorUrl, behavior.Where(beh => beh is not UserProfile)),
                };
                
                var result = (await Task.WhenAll(l)).ToList();
                return result.TrueForAll(r => r);
            }
            else 
                return await BehaviorNetTransport.HttpPostForm(BehaviorConstants.BehaviorUrl, behavior);
        }

        public async Task UploadLoginSuccess(LoginTypes loginType, string account)
        {
            if (!hasConfigUrl)
                return;
            await BehaviorData.RecordLoginBehaviorAsync(loginType);
        }
        public async Task UploadAppCloseAsync()
        {
            if (!hasConfigUrl)
                return;
            // UploadBehaviorsAsync starts right away, alongside the two recordings. The chain
            // waits for all three before writing the queue to the file, whatever their outcome.
            var page = BehaviorData.RecordCurrentPageBehaviorWhenAppClosingAsync();
            var appclose = BehaviorData.RecordAppCloseBehaviorAsync();
            var upload = UploadBehaviorsAsync();
            await Task.WhenAll(page, appclose).ContinueWith(t => upload).Unwrap().ContinueWith(t => BehaviorData.SaveUserBehaviorsToFile());
        }
        private void HandleRealTimeUploadConfig()
        {
            // Fires on every queued item when the interval is 0; the upload task is not awaited.
            if (BehaviorDynamicConfig.CurrentConfig.UploadIntervalSecond == Real_Time_Interval)
            {
                UploadBehaviorsAsync();
            }
        }
        private static void LogError(string content)
        {
            Logger.Error($"[行为分析]{content}", true);
        }
    }
}
