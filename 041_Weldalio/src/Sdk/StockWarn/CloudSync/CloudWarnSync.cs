/*
 * Bridges the stock-warning sync interface to cloud services reached through static members of
 * CloudSession. It covers rule fetch, save, delete and enable, one day's triggered-alert records,
 * push channel and frequency settings, and the condition catalog with its disk cache. Every cloud
 * call runs inside Call. After a message containing 402, Call reconfigures the session and retries
 * once; on other failures it yields the default value, so callers get null rather than exceptions.
 * GetPushSettingsAsync caches the Others push settings, which SetPushSettingsAsync sends back, so
 * reading settings before writing them keeps that part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;

namespace Weldalio.Sdk.StockWarn.CloudSync
{
    /// <summary>
    /// 基于云端的 <see cref="IWarnSync"/> 实现。全部调用均依赖已登录的 UGC 会话；
    /// 运行时异常降级为返回默认值而不向上抛出，以免打断盯盘主流程。
    /// </summary>
    public sealed class CloudWarnSync : IWarnSync
    {
        /// <summary>
        /// Market code sent with every catalog request, so the catalog is fetched for this one
        /// market whichever securities the rules use.
        /// </summary>
        private const string CatalogMarketCode = "33";

        private readonly CloudSession _session;
        private readonly CloudConditionCache _cache;

        public CloudWarnSync(CloudSession session)
        {
            _session = session;
            _cache = new CloudConditionCache();
            // The lambda reads AvailabilityChanged when the session raises its event, so handlers
            // subscribed after construction are still notified; the null-conditional call does
            // nothing when there are none.
            _session.AvailabilityChanged += () => AvailabilityChanged?.Invoke();
        }

        public bool IsAvailable => _session.IsAvailable;

        public event Action AvailabilityChanged;

        #region 规则

        public Task<IReadOnlyList<RemoteRule>> FetchRulesAsync()
        {
            return Call<IReadOnlyList<RemoteRule>>(async () =>
            {
                var list = await CloudSession.StockWarnService.Get(new StockWarnDataGetDto { UserId = CloudSession.UserId })
                    .ConfigureAwait(false);
                var result = new List<RemoteRule>();
                // A null response becomes an empty sequence, giving an empty list. Members are
                // bound by name at runtime through dynamic, so a missing member throws inside Call
                // and the whole fetch returns null.
                foreach (dynamic grp in list ?? Enumerable.Empty<StockWarnDataDto>())
                {
                    // The security is mapped once per group and shared by all rules in that group.
                    var security = CloudMap.ToSecurity((string)grp.MarketCode, (string)grp.Code);
                    foreach (var info in (IEnumerable<dynamic>)grp.WarnInfos)
                    {
                        // Enabled is true only when WarnStatus is exactly "1"; any other value,
                        // including null, reads as disabled. CondId goes through object.ToString,
                        // so numeric and string ids both end up as text.
                        result.Add(new RemoteRule
                        {
                            Id = (string)info.Id,
                            Security = security,
                            SecurityName = (string)grp.Name,
                            Enabled = (string)info.WarnStatus == "1",
                            Frequency = CloudMap.ToFrequency((string)info.Frequency),
                            // WarnIndexs 元素取 CondId/IndexText/IndexValue
                            Conditions = ((IEnumerable<dynamic>)info.WarnIndexs)
                                .Select(ix => new RemoteRuleCondition
                                {
                                    CondId = ((object)ix.CondId).ToString(),
                                    IndexText = (string)ix.IndexText,
                                    Value = (string)ix.IndexValue,
                                }).ToList(),
                        });
                    }
                }
                return result;
            });
        }

        public Task UpsertRuleAsync(string id, Security security, string securityName,
            IReadOnlyList<RemoteRuleCondition> conditions, int frequency)
        {
            return Call(async () =>
            {
                // Whatever the rule's previous state, the saved rule is sent with WarnStatus "1"
                // and WarnType "0". Each CondId goes through int.Parse, so a non-numeric id throws
                // here and no request is sent.
                var dto = new StockWarnSettingDto
                {
                    Id = id,
                    UserId = CloudSession.UserId,
                    MarketCode = CloudMap.MarketCodeOf(security),
                    Code = security.Code.ToString(),
                    Name = securityName,
                    WarnStatus = "1",
                    WarnType = "0",
                    Frequency = frequency.ToString(),
                    WarnIndexs = conditions.Select(c => new StockWarnIndexDto
                        { CondId = int.Parse(c.CondId), IndexValue = c.Value }).ToList(),
                };
                await CloudSession.StockWarnService.AddOrUpdate(new StockWarnAddOrUpdateDto { Info = dto })
                    .ConfigureAwait(false);
                // Returning true makes the lambda a Func<Task<bool>> that fits Call<T>. The method
                // exposes a plain Task, so neither this value nor the false produced on failure
                // reaches callers.
                return true;
            });
        }

        public Task DeleteRulesAsync(IReadOnlyList<string> ids)
        {
            return Call(async () =>
            {
                // All ids go out in one batch request; a null ids list throws before sending and
                // Call absorbs it.
                await CloudSession.StockWarnService.DeleteBatch(new StockWarnDeleteBatchDto
                {
                    UserId = CloudSession.UserId,
                    WarnIds = ids.ToList(),
                }).ConfigureAwait(false);
                return true;
            });
        }

        /// <summary>启停规则：调用专用的启用 / 停用接口。</summary>
        public Task SetRuleEnabledAsync(string id, bool enabled)
        {
            return Call(async () =>
            {
                // The flag chooses between two separate endpoints rather than sending a status
                // value.
                if (enabled)
                    await CloudSession.StockWarnService.EnableStockWarnAsync(
                        new StockWarnEnableSetDto { UserId = CloudSession.UserId, WarnId = id }).ConfigureAwait(false);
                else
                    await CloudSession.StockWarnService.DisableStockWarnAsync(
                        new StockWarnDisableSetDto { UserId = CloudSession.UserId, WarnId = id }).ConfigureAwait(false);
                return true;
            });
        }

        #endregion

        #region 云端提醒

        public Task<IReadOnlyList<RemoteEvent>> FetchEventsAsync(DateTime day)
        {
            return Call<IReadOnlyList<RemoteEvent>>(async () =>
            {
                // The same date string is used as both start and end, so the query covers only
                // that one calendar day.
                string d = day.ToString("yyyy-MM-dd");
                var list = await CloudSession.PushService.GetPushRecords(new WarnPushRecordGetDto
                {
                    UserId = CloudSession.UserId, StartTime = d, EndTime = d,
                }).ConfigureAwait(false);
                var result = new List<RemoteEvent>();
                foreach (dynamic grp in list ?? Enumerable.Empty<WarnPushRecordDataDto>())
                {
                    var security = CloudMap.ToSecurity((string)grp.MarketCode, (string)grp.Code);
                    foreach (var item in (IEnumerable<dynamic>)grp.Infos)
                    {
                        result.Add(new RemoteEvent
                        {
                            TouchId = (string)item.TouchId,
                            Security = security,
                            SecurityName = (string)grp.Name,
                            TouchText = (string)item.TouchText,
                            TouchTime = CloudMap.RegularizeTime((string)item.TouchTime),
                        });
                    }
                }
                return result;
            });
        }

        #endregion

        #region 页

        /// <summary>
        /// Holds Others from the most recent GetPushSettingsAsync. It stays null until that call
        /// runs, or when the response has no setting, and SetPushSettingsAsync sends whatever is
        /// here.
        /// </summary>
        private IList<OtherWarnPushSettingDto> _othersPushSetting;

        public Task<PushSettings> GetPushSettingsAsync()
        {
            return Call(async () =>
            {
                var setting = await CloudSession.PushService.GetSetting(new WarnPushSettingGetDto { UserId = CloudSession.UserId })
                    .ConfigureAwait(false);
                _othersPushSetting = setting?.Others; // 缓存以回传 Others 无损写回
                var fr = await CloudSession.PushService.GetFrequencyAsync(new WarnPushFrequencyGetDto { UserId = CloudSession.UserId })
                    .ConfigureAwait(false);
                // A null frequency response gives a Frequency of 0.
                return new PushSettings
                {
                    Channel = CloudMap.ToChannel(setting?.Weldalio),
                    Frequency = fr?.Frequency ?? 0,
                };
            });
        }

        public Task SetPushSettingsAsync(PushSettings settings)
        {
            return Call(async () =>
            {
                // The two writes run in sequence. If the first throws, the frequency is not sent;
                // if the second throws, the channel change has already been applied.
                await CloudSession.PushService.SetSetting(new WarnPushSettingSetDto
                {
                    UserId = CloudSession.UserId,
                    Setting = new WarnPushSettingDto
                    {
                        Weldalio = CloudMap.ToWeldalioSetting(settings.Channel),
                        Others = _othersPushSetting, // 回传缓存，防止 Others 置空
                    },
                }).ConfigureAwait(false);
                await CloudSession.PushService.SetFrequencyAsync(new WarnPushFrequencySetDto
                {
                    UserId = CloudSession.UserId,
                    Frequency = settings.Frequency,
                }).ConfigureAwait(false);
                return true;
            });
        }

        #endregion

        #region 条件目录

        /// <summary>只读目录：有磁盘缓存时即时返回并在后台刷新回写；
        /// 无缓存时走云端拉取并回写。</summary>
        public async Task<IReadOnlyList<ConditionDescriptor>> GetConditionCatalogAsync()
        {
            // Read returns null when there is no usable cache, which selects the blocking path
            // below.
            var cached = CloudConditionCache.Read();
            if (cached != null)
            {
                // Not awaited. Call catches every error and Write runs only after GetAll succeeds,
                // so a failed fetch leaves the existing cache file as it was.
                RefreshCatalogAsync(); // 后台刷新写盘，不阻塞本次返回
                return CloudMap.ToDescriptors(cached);
            }
            // First-run path: the caller waits for the network fetch, and its result is also
            // written to disk for later calls.
            var fresh = await RefreshCatalogAsync().ConfigureAwait(false);
            return CloudMap.ToDescriptors(fresh);
        }

        /// <summary>拉取并回写；失败时返回 null。</summary>
        private Task<IEnumerable<WarnTypeDto>> RefreshCatalogAsync()
        {
            return Call<IEnumerable<WarnTypeDto>>(async () =>
            {
                var items = await CloudSession.TypeService.GetAll(new WarnTypeGetAllDto { MarketCode = CatalogMarketCode })
                    .ConfigureAwait(false);
                // Writing before returning lets the next GetConditionCatalogAsync answer from
                // disk.
                CloudConditionCache.Write(items);
                return items;
            });
        }

        public async Task<string> GetConditionDefaultValueAsync(Security security, string condId)
        {
            // An invalid security yields "--" without any network call.
            if (Security.IsNullOrBad(security)) return "--";
            string v = await Call(async () => await CloudSession.StockWarnService.GetDefaultValue(
                new StockWarnDefaultValueGetDto
                {
                    CondId = condId,
                    Code = security.Code.ToString(),
                    MarketCode = CloudMap.MarketCodeOf(security),
                }).ConfigureAwait(false)).ConfigureAwait(false);
            // A failed call gives null through Call's default; null and an empty answer both map
            // to the "--" placeholder.
            return string.IsNullOrEmpty(v) ? "--" : v;
        }

        #endregion

        #region 运行时安全包装

        /// <summary>统一执行：402 权限错误 → 重新配置会话后重试一次；
        /// 其它任何异常返回 default，不向上抛出以免打断盯盘主流程。</summary>
        private async Task<T> Call<T>(Func<Task<T>> op)
        {
            // The same op delegate is invoked again on retry, so it must be safe to run twice.
            try
            {
                return await op().ConfigureAwait(false);
            }
            catch (Exception ex) when (Is402(ex))
            {
                // Reconfigures the session, then retries exactly once. A second failure of any
                // kind, including another 402, returns default with no further attempts.
                _session.ReconfigureOn402();
                try { return await op().ConfigureAwait(false); } catch { return default; }
            }
            catch
            {
                // Any non-402 exception ends here, giving null for reference results and false for
                // the bool-returning wrappers.
                return default;
            }
        }

        /// <summary>
        /// Classification rests only on message text: any exception whose Message contains the
        /// characters 402 anywhere takes the retry path.
        /// </summary>
        private static bool Is402(Exception ex) =>
            ex != null && ex.Message != null && ex.Message.Contains("402");

        #endregion
    }
}
