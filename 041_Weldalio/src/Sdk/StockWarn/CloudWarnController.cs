/*
 * Wraps the cloud stock-warning services behind one shared instance. It covers warning settings,
 * push channels, push frequency, the condition list and today's push records. Each service is
 * reached through a property that, when configuration is missing, calls Init to rebuild it from
 * the site cookie and returns null for that read. Each public method treats a null service as a
 * quiet no-op or a fallback value. Failures are logged, reported to APM, and swallowed, and any
 * error message containing "402" triggers Init. GetPushSetting caches other people's push
 * channels, which AddOrUpdate and SetPushSetting write back, and the condition list is mirrored in
 * a per-user JSON file.
 */
using Domain.Shared.Const;
using Domain.Shared.Enum;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.Application.Contracts.Service;
using Weldalio.UGD.DataProtocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Sdk.StockWarn
{
    internal class CloudWarnController
    {
        /// <summary>
        /// Condition list last read from the local JSON file. It is set only by the read path of
        /// LocalDataReadOrWrite, so a write compares new server data against the most recent read,
        /// not against the most recent write.
        /// </summary>
        private IEnumerable<WarnTypeDto> _localConditionData;

        /// <summary>
        /// Other people's push channels from the latest GetPushSetting call. AddOrUpdate and
        /// SetPushSetting send it back unchanged, so they keep those channels only if
        /// GetPushSetting has already filled it. It is null before the first call.
        /// </summary>
        private IList<OtherWarnPushSettingDto> _othersPushSettingOthers;

        /// <summary>
        /// Display names keyed by security. AddOrUpdate indexes this directly, so a security
        /// without an entry throws KeyNotFoundException inside its try; the error is logged and
        /// reported, and nothing is saved.
        /// </summary>
        public Dictionary<Security, string> CodeNameMap { get; set; } = new Dictionary<Security, string>();

        public Dictionary<Security, Dictionary<Field, object>> DataMap { get; set; } = new Dictionary<Security, Dictionary<Field, object>>();

        /// <summary>
        /// Set to true when a changed condition list is written to disk, and to false when
        /// GetAllWarnConditionsFromLocal serves the cached list. Callers can poll it to learn
        /// whether the conditions they show are stale.
        /// </summary>
        public bool IsNeedReFeedCondition { get; set; } = true;

        /// <summary>
        /// Single shared controller, created eagerly. All cached state in the fields above is
        /// therefore shared by every caller.
        /// </summary>
        public static CloudWarnController Instance { get; } = new CloudWarnController();

        /// <summary>
        /// Every read logs the masked cookie and returns the service held by UGDManager. The cookie
        /// value itself is not passed to the service. When configuration is null the getter calls
        /// Init but still returns null, so only a later read can return the service. Callers read
        /// the property twice: once for the null check and once for the call.
        /// </summary>
        private IStockWarnSettingApplicationService StockWarnSettingApplicationService
        {
            get
            {
                if (ConfigurationManager.Instance.Configuration != null)
                {
                    var cookie = ConfigurationManager.Instance.Configuration["warnCookie"];

                    Logger.Prompt($"协议层COOKIE = {MaskCookie(cookie)}", true);
                    return UGDManager.Instance.StockWarnService;
                }
                else
                {
                    Init();
                }

                return null;
            }
        }

        /// <summary>
        /// Same pattern as the setting service: logs the masked cookie on each read, and returns
        /// null after calling Init when configuration is missing.
        /// </summary>
        private IWarnPushApplicationService WarnPushApplicationService
        {
            get
            {
                if (ConfigurationManager.Instance.Configuration != null)
                {
                    var cookie = ConfigurationManager.Instance.Configuration["warnCookie"];

                    Logger.Prompt($"协议层COOKIE = {MaskCookie(cookie)}", true);

                    return UGDManager.Instance.PushService;
                }
                else
                {
                    Init();
                }

                return null;
            }
        }

        /// <summary>
        /// Same pattern again, for the service that lists warning condition types.
        /// </summary>
        private IWarnTypeApplicationService WarnTypeApplicationService
        {
            get
            {
                if (ConfigurationManager.Instance.Configuration != null)
                {
                    var cookie = ConfigurationManager.Instance.Configuration["warnCookie"];

                    Logger.Prompt($"协议层COOKIE = {MaskCookie(cookie)}", true);
                    return UGDManager.Instance.TypeService;
                }
                else
                {
                    Init();
                }

                return null;
            }
        }

        /// <summary>
        /// An Id that is null or empty means add. Otherwise the setting with that Id is edited,
        /// using WarnController's cached channel and frequency and, when given, the DTO being
        /// edited as the base. The target security must have an entry in CodeNameMap. Failures are
        /// swallowed, so the caller gets no signal that nothing was saved.
        /// </summary>
        internal async Task AddOrUpdate(Security security, List<StockWarnIndexDto> warnIndexs, string Id = null, StockWarnSettingDto editingCloudStockWarnSettingDto = null)
        {
            try
            {
                // Defaults for a new warning. On an edit this object is replaced by
                // editingCloudStockWarnSettingDto, whose Id, code, push setting, frequency, name
                // and indexes are then overwritten below.
                var stockWarnSettingDto = new StockWarnSettingDto
                {
                    Frequency = "0",
                    WarnStatus = "1",
                    WarnType = "0"
                };
                // This fetch also refreshes _othersPushSettingOthers. An edit needs that too, even
                // though the Weldalio channel is then replaced below. That keeps the other people's
                // push channels in the saved setting.
                var weldalio = await GetPushSetting();
                var pushSetting = new WarnPushSettingDto
                {
                    Weldalio = weldalio,
                    Others = this._othersPushSettingOthers
                };
                // Fetched on both paths. On an edit the value is discarded in favour of
                // WarnController's cached frequency.
                var frequency = await GetPushFrequency();

                if (!string.IsNullOrEmpty(Id))
                {
                    // On an edit the Weldalio channel comes from WarnController, not from the
                    // server. If that cache is null, the check below returns without saving.
                    pushSetting.Weldalio = WarnController.Instance.WeldalioWarnPushSettingDto;
                    frequency = WarnController.Instance.WeldalioWarnPushFrequency;
                    if (editingCloudStockWarnSettingDto != null)
                    {
                        stockWarnSettingDto = editingCloudStockWarnSettingDto;
                    }
                }

                // On an add this is never null, because GetPushSetting always fills Weldalio in
                // its finally block. Only an edit with no cached WarnController channel stops
                // here.
                if (pushSetting.Weldalio == null)
                {
                    return;
                }

                stockWarnSettingDto.Id = Id;
                // The market is sent as its old numeric ID in string form, the same form Convert
                // parses back into a Security when reading lists.
                stockWarnSettingDto.MarketCode = security.Market.Info.OldID.ToString();
                stockWarnSettingDto.Code = security.Code.ToString();
                stockWarnSettingDto.PushSetting = pushSetting;
                // The integer frequency is sent as text, so a fetched 0 becomes "0", matching the
                // default string used for new warnings.
                stockWarnSettingDto.Frequency = frequency.ToString();

                stockWarnSettingDto.Name = CodeNameMap[security];
                // An edited setting keeps its stored UserId. Only a missing one is filled from the
                // current login token.
                if (string.IsNullOrEmpty(stockWarnSettingDto.UserId))
                {
                    stockWarnSettingDto.UserId = GetUserId();
                }

                stockWarnSettingDto.WarnIndexs = warnIndexs;

                var dto = new StockWarnAddOrUpdateDto
                {
                    Info = stockWarnSettingDto
                };

                // Serialized only for the log line; the service receives the DTO object itself.
                var s = JsonSerializer.Serialize(dto);
                Logger.Prompt($"添加或修改入参为{s}", true);

                // A null here means Init was just attempted. The warning is not saved, and no
                // retry happens in this call.
                if (StockWarnSettingApplicationService == null)
                {
                    Logger.Prompt("StockWarnSettingApplicationService is null", true);
                    return;
                }
                await StockWarnSettingApplicationService.AddOrUpdate(dto);
            }
            catch (Exception e)
            {
                // The exception stops here. The error handler below calls Init only if the message
                // text contains "402".
                Logger.Error($"修改/新增预警失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = nameof(CloudWarnController), Business = "AddOrUpdate", Message = "修改或添加预警" },
                    e);

                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// 改变云预警状态
        /// </summary>
        /// <param name="warnId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public async Task ChangeCloudStockWarnStatus(string warnId, bool status)
        {
            try
            {
                if (StockWarnSettingApplicationService == null)
                {
                    Logger.Prompt("StockWarnSettingApplicationService is null", true);
                    return;
                }
                // True enables and false disables. Each direction uses its own DTO type and
                // service call with the same user and warning Id.
                if (status)
                {
                    var dto = new StockWarnEnableSetDto
                    {
                        UserId = GetUserId(),
                        WarnId = warnId,
                    };
                    await StockWarnSettingApplicationService.EnableStockWarnAsync(dto);
                }
                else
                {
                    var dto = new StockWarnDisableSetDto
                    {
                        UserId = GetUserId(),
                        WarnId = warnId,
                    };
                    await StockWarnSettingApplicationService.DisableStockWarnAsync(dto);
                }
            }
            catch (Exception e)
            {
                // Both directions share this handler, so the log does not say which one failed.
                Logger.Error($"修改预警启用（停用）状态出错{e.StackTrace}|{e.Message}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = nameof(CloudWarnController), Business = "ChangeCloudStockWarnStatus", Message = "修改云预警启用（停用）状态" },
                    e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// 批量删除预警
        /// </summary>
        /// <param name="warnIds"></param>
        /// <returns></returns>
        public async Task DeleteBatch(List<string> warnIds)
        {
            try
            {
                // The Id list is passed through as given. An empty list is still sent to the
                // service.
                var dto = new StockWarnDeleteBatchDto
                {
                    UserId = GetUserId(),
                    WarnIds = warnIds
                };
                if (StockWarnSettingApplicationService == null)
                {
                    Logger.Prompt("StockWarnSettingApplicationService is null", true);
                    return;
                }
                // Deletion is keyed by user plus Ids, so Ids belonging to another user are sent
                // under the current user's Id.
                await StockWarnSettingApplicationService.DeleteBatch(dto);
            }
            catch (Exception e)
            {
                Logger.Error($"批量删除出错{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = nameof(CloudWarnController), Business = "DeleteBatch", Message = "批量删除预警" },
                    e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// 停用预警
        /// </summary>
        /// <param name="warnId"></param>
        /// <returns></returns>
        public async Task DisableStockWarn(string warnId)
        {
            try
            {
                // Sends the same request as ChangeCloudStockWarnStatus with status false. Here the
                // DTO is built before the service check.
                var dto = new StockWarnDisableSetDto
                {
                    UserId = GetUserId(),
                    WarnId = warnId,
                };
                if (StockWarnSettingApplicationService == null)
                {
                    Logger.Prompt("StockWarnSettingApplicationService is null", true);
                    return;
                }
                await StockWarnSettingApplicationService.DisableStockWarnAsync(dto);
            }
            catch (Exception e)
            {
                Logger.Error($"停用预警出错{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = nameof(CloudWarnController), Business = "DisableStockWarn", Message = "启用预警" },
                    e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// 第一次云预警的话设置默认的推送通道
        /// </summary>
        /// <returns></returns>
        public async Task FirstPushSetting()
        {
            // Reads the service once outside the background task to bail out early. The task reads
            // it again for each call, and each read logs the cookie.
            if (WarnPushApplicationService == null)
            {
                return;
            }
            //设置推送时不设置他人，他人对应的推送方式置空
            await Task.Run(async () =>
            {
                try
                {
                    // Three cases follow. If there is no stored setting, a default with empty
                    // Others is written. If the Weldalio part is incomplete, only that part is
                    // replaced and written back. If the setting is complete, nothing is written,
                    // so a user's existing choice is never overwritten here.
                    var dto = new WarnPushSettingGetDto
                    {
                        UserId = GetUserId()
                    };
                    var data = await WarnPushApplicationService.GetSetting(dto);

                    if (data == null)
                    {
                        Logger.Prompt("获取推送通道返回data为null", true);

                        data = new WarnPushSettingDto
                        {
                            Weldalio = new WeldalioWarnPushSettingDto
                            {
                                Status = "1",
                                Type = new List<WeldalioWarnPushType> { WeldalioWarnPushType.客户端 }
                            },
                            Others = new List<OtherWarnPushSettingDto>()
                        };
                        var setDto = new WarnPushSettingSetDto
                        {
                            UserId = GetUserId(),
                            Setting = data
                        };

                        await WarnPushApplicationService.SetSetting(setDto);
                        return;
                    }

                    // Status and Type must both be present. A Weldalio object with either one
                    // missing counts as unset.
                    if (data.Weldalio == null || data.Weldalio.Status == null || data.Weldalio.Type == null)
                    {
                        Logger.Prompt($"推送通道设置,返回hevo通道为null", true);

                        // Only the Weldalio channel is replaced, so the Others returned by the
                        // server are written back as they were.
                        data.Weldalio = new WeldalioWarnPushSettingDto
                        {
                            Status = "1",
                            Type = new List<WeldalioWarnPushType> { WeldalioWarnPushType.客户端 }
                        };

                        var setDto = new WarnPushSettingSetDto
                        {
                            UserId = GetUserId(),
                            Setting = data
                        };

                        await WarnPushApplicationService.SetSetting(setDto);
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Runs inside Task.Run, so errors here never reach the awaiting caller.
                    Logger.Error($"第一次获取推送通道设置失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = nameof(CloudWarnController),
                        Business = "FirstPushSetting"
                    }, e);
                    // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                    CloudStockWarnErrorHandler(e.Message);
                }
            });
        }

        /// <summary>
        /// 获取全部条件
        /// </summary>
        /// <returns></returns>
        internal async Task<IEnumerable<WarnTypeDto>> GetAllWarnConditions()
        {
            // The condition list is always requested with this one fixed market code, independent
            // of any security.
            var dto = new WarnTypeGetAllDto
            {
                MarketCode = "33"
            };
            try
            {
                if (WarnTypeApplicationService == null)
                {
                    Logger.Prompt("WarnTypeApplicationService is null", true);
                    return new List<WarnTypeDto>();
                }
                // Configuration is indexed directly here. This relies on the property check above,
                // which returns non-null only when configuration exists.
                Logger.Prompt($"获取全部预警条件前协议层COOKIE = {MaskCookie(ConfigurationManager.Instance.Configuration["warnCookie"])}", true);
                var data = await WarnTypeApplicationService.GetAll(dto);
                // Every successful fetch is mirrored to the local file. The file changes, and
                // IsNeedReFeedCondition becomes true, only when the content differs from the last
                // read.
                LocalDataReadOrWrite(false, data);
                return data;
            }
            catch (Exception e)
            {
                Logger.Error($"获取全部预警条件失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
                // Callers get an empty list on failure, the same result as a server with no
                // conditions.
                var data = new List<WarnTypeDto>();
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "GetAllWarnConditions",
                    Message = "获取全部预警条件"
                },
                e);
                return data;
            }
        }

        /// <summary>
        /// Reads the cached file first. A non-empty cache is returned at once, and a server refresh
        /// is started in the background. Otherwise the server is awaited directly.
        /// </summary>
        internal async Task<IEnumerable<WarnTypeDto>> GetAllWarnConditionsFromLocal()
        {
            LocalDataReadOrWrite(true);
            if (_localConditionData != null && _localConditionData.Any())
            {
                // Cleared before the refresh starts. If the refresh finds different data,
                // LocalDataReadOrWrite sets the flag back to true, telling callers to reload.
                IsNeedReFeedCondition = false;
                // Not awaited. Errors are handled inside GetAllWarnConditions, and the refreshed
                // list reaches callers only through the file and the flag.
                GetAllWarnConditions();
                return _localConditionData;
            }

            return await GetAllWarnConditions();
        }

        /// <summary>
        /// 获取默认值
        /// </summary>
        /// <param name="security"></param>
        /// <param name="condId"></param>
        /// <returns>返回默认值</returns>
        internal async Task<string> GetDefaultValue(Security security, string condId)
        {
            // "--" is the result for a bad security, a missing service, or any failure.
            var defaultValue = "--";
            if (Security.IsNullOrBad(security))
            {
                return defaultValue;
            }
            try
            {
                // A default is asked for one condition on one security. The market is again sent
                // as its old numeric ID.
                var dto = new StockWarnDefaultValueGetDto
                {
                    CondId = condId,
                    Code = security.Code.ToString(),
                    MarketCode = security.Market.Info.OldID.ToString()
                };
                var s = JsonSerializer.Serialize(dto);
                Logger.Prompt($"获取默认值设置入参为{s}", true);

                if (StockWarnSettingApplicationService == null)
                {
                    Logger.Prompt("StockWarnSettingApplicationService is null", true);
                    return defaultValue;
                }
                Logger.Prompt($"获取默认值前协议层COOKIE = {MaskCookie(ConfigurationManager.Instance.Configuration["warnCookie"])}", true);

                // The service's value is returned as is, with no check or reformatting.
                defaultValue = await StockWarnSettingApplicationService.GetDefaultValue(dto);
                Logger.Prompt($"获取默认值后协议层COOKIE = {MaskCookie(ConfigurationManager.Instance.Configuration["warnCookie"])}", true);

                return defaultValue;
            }
            catch (Exception e)
            {
                Logger.Error($"获取默认值出错{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                CloudStockWarnErrorHandler(e.Message);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "GetDefaultValue",
                    Message = "获取默认值"
                },
                e);
                return defaultValue;
            }
        }

        /// <summary>
        /// 获取推送频率设置
        /// </summary>
        /// <returns>返回推送频率</returns>
        public async Task<int> GetPushFrequency()
        {
            // Starts at 0, so a missing service or a failed call yields frequency 0.
            var data = new WarnPushFrequencyDto
            {
                Frequency = 0
            };
            try
            {
                var dto = new WarnPushFrequencyGetDto
                {
                    UserId = GetUserId()
                };
                var s = JsonSerializer.Serialize(dto);
                Logger.Prompt($"获取预警频率设置入参为{s}", true);

                if (WarnPushApplicationService != null)
                {
                    // The whole frequency DTO is replaced by the service result; only its
                    // Frequency field is returned.
                    data = await WarnPushApplicationService.GetFrequencyAsync(dto);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"获取预警频率设置失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "GetPushFrequency",
                    Message = "获取预警频率"
                },
                e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }

            return data.Frequency;
        }

        internal async Task<List<StockWarnMessageSecurityListData>> GetPushRecords()
        {
            // Runs on a thread-pool task, and the start and end dates are both today's local date
            // in yyyy-MM-dd form, so only today's pushes are fetched.
            return await Task.Run(async () =>
            {
                var dto = new WarnPushRecordGetDto
                {
                    UserId = GetUserId(),
                    StartTime = DateTime.Now.ToString("yyyy-MM-dd"),
                    EndTime = DateTime.Now.ToString("yyyy-MM-dd")
                };
                // Built up as records are converted and returned even after an exception. A
                // failure midway therefore yields the groups converted so far.
                var MessageSecurityListDatas = new List<StockWarnMessageSecurityListData>();
                try
                {
                    var s = JsonSerializer.Serialize(dto);
                    Logger.Prompt($"获取历史推送入参为{s}", true);
                    if (WarnPushApplicationService == null)
                    {
                        Logger.Prompt("warnPushApplicationService is null", true);
                        return MessageSecurityListDatas;
                    }

                    Logger.Prompt($"获取历史推送前协议层COOKIE = {MaskCookie(ConfigurationManager.Instance.Configuration["warnCookie"])}", true);
                    var data = await WarnPushApplicationService.GetPushRecords(dto);
                    Logger.Prompt($"获取历史推送后协议层COOKIE = {MaskCookie(ConfigurationManager.Instance.Configuration["warnCookie"])}", true);
                    var ss = JsonSerializer.Serialize(data);
                    Logger.Prompt($"获取历史推送数据为{ss}", true);
                    if (data.Count > 0)
                    {
                        foreach (var recordDataDto in data)
                        {
                            // One Security is built per record group and shared by each message in
                            // that group.
                            var sec = Convert(recordDataDto.MarketCode, recordDataDto.Code);

                            var stockWarnMessageDatas = new List<StockWarnMessageData>();
                            foreach (var info in recordDataDto.Infos)
                            {
                                var msg = new StockWarnMessageData
                                {
                                    Security = sec,
                                    Code = recordDataDto.Code,
                                    MarketCode = recordDataDto.MarketCode,
                                    TouchText = info.TouchText,
                                    TouchTime = DateTime.TryParse(info.TouchTime, out var time) ? time.ToString(@"yyyy\/MM\/dd HH:mm:ss") : info.TouchTime,
                                    TouchId = info.TouchId,
                                    Dto = info
                                };
                                stockWarnMessageDatas.Add(msg);
                            }
                            // Each group keeps its raw DTO next to the converted messages, so
                            // callers can reach the server fields directly.
                            var msgSec = new StockWarnMessageSecurityListData
                            {
                                Security = sec,
                                StockWarnMessageDataList = stockWarnMessageDatas,
                                Name = recordDataDto.Name,
                                DataDto = recordDataDto
                            };
                            MessageSecurityListDatas.Add(msgSec);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"获取历史推送数据失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);

                    CloudStockWarnErrorHandler(e.Message);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = nameof(CloudWarnController),
                        Business = "GetPushRecords",
                        Message = "获取历史预警消息"
                    },
                    e);
                }
                return MessageSecurityListDatas;
            });
        }

        /// <summary>
        /// 获取推送通道的设置
        /// </summary>
        /// <returns>hevo推送方式</returns>
        internal async Task<WeldalioWarnPushSettingDto> GetPushSetting()
        {
            // Stays null when the service is missing or the call fails. The finally block then
            // supplies the default.
            WarnPushSettingDto data = null;
            try
            {
                var dto = new WarnPushSettingGetDto
                {
                    UserId = GetUserId()
                };
                var this_dto = JsonSerializer.Serialize(dto);
                Logger.Prompt($"获取推送通道设置入参为{this_dto}", true);
                if (WarnPushApplicationService != null)
                {
                    // The full setting includes both the Weldalio channel and other people's
                    // channels. Only the Weldalio part is returned, while Others goes to the field
                    // below.
                    data = await WarnPushApplicationService.GetSetting(dto);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"获取推送通道设置失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "GetPushSetting",
                    Message = "获取推送通道设置"
                },
                e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
            finally
            {
                // The finally block guarantees a non-null setting whatever happened above. When
                // there is no data, or its Weldalio part is incomplete, the default becomes an
                // enabled client channel. Only the Weldalio part is replaced, so the returned
                // Others survive.
                if (data == null)
                {
                    Logger.Prompt("获取推送通道返回data为null", true);
                    data = new WarnPushSettingDto
                    {
                        Weldalio = new WeldalioWarnPushSettingDto
                        {
                            Status = "1",
                            Type = new List<WeldalioWarnPushType> { WeldalioWarnPushType.客户端 },
                        },
                        Others = new List<OtherWarnPushSettingDto>()
                    };
                }
                else if (data.Weldalio == null || data.Weldalio.Status == null || data.Weldalio.Type == null)
                {
                    Logger.Prompt($"添加或修改时请求推送通道设置,返回hevo通道为null", true);
                    data.Weldalio = new WeldalioWarnPushSettingDto
                    {
                        Status = "1",
                        Type = new List<WeldalioWarnPushType> { WeldalioWarnPushType.客户端 },
                    };
                }
                else
                {
                    // Serialized only for logging, and only when the server's setting was
                    // complete.
                    var pushSetting = JsonSerializer.Serialize(data);
                    Logger.Prompt($"获取推送通道设置为{pushSetting}", true);
                }
            }

            // Side effect that SetPushSetting and AddOrUpdate depend on. After the no-data default
            // this is an empty list, so a later save writes empty Others. If the server returned a
            // setting with null Others, null is cached.
            _othersPushSettingOthers = data.Others;
            return data.Weldalio;
        }

        /// <summary>
        /// 请求个股预警，并进行数据处理
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        public async Task<List<WarnSecurityListData>> GetWarnConditionListData(Security sec = null)
        {
            // A null or bad security fetches every warning of the user. A good one adds its code
            // and old market ID as a filter.
            return await Task.Run(async () =>
            {
                var dto = new StockWarnDataGetDto
                {
                    UserId = GetUserId()
                };
                if (Security.IsGood(sec))
                {
                    dto.Code = sec.Code.ToString();
                    dto.MarketCode = sec.Market.Info.OldID.ToString();
                }
                // Returned as null, not as an empty list, when the service is missing, the server
                // returns null, or a failure happens before the list is created.
                List<WarnSecurityListData> securityListDatas = null;
                try
                {
                    var d = JsonSerializer.Serialize(dto);
                    Logger.Prompt($"获取预警列表入参为{d}", true);
                    if (StockWarnSettingApplicationService == null)
                    {
                        Logger.Prompt("StockWarnSettingApplicationService is null", true);
                        return securityListDatas;
                    }
                    var data = await StockWarnSettingApplicationService.Get(dto);

                    var s = JsonSerializer.Serialize(data);
                    Logger.Prompt($"获取预警列表入为{s}", true);
                    if (data == null)
                    {
                        return securityListDatas;
                    }
                    securityListDatas = new List<WarnSecurityListData>();

                    foreach (var investor in data)
                    {
                        // One Security is built per server group and shared by all of its warning
                        // rows.
                        var warnSecurity = Convert(investor.MarketCode, investor.Code);
                        var securityData = new List<StockWarnListData>();

                        foreach (var introInfo in investor.WarnInfos)
                        {
                            var item = new StockWarnListData
                            {
                                Security = warnSecurity,
                                CondId = introInfo.WarnIndexs.FirstOrDefault().CondId,
                                IndexText = introInfo.WarnIndexs.FirstOrDefault().IndexText,
                                DataItemDto = introInfo,
                                IsCloudWarn = true
                            };
                            // Enum.TryParse accepts either a member name or a numeric string. A
                            // value that does not parse leaves the item's default frequency.
                            if (Enum.TryParse<WarnPushFrequency>(introInfo.Frequency, out var frequency))
                            {
                                item.Frequency = frequency;
                            }
                            // Only the exact string "1" counts as enabled. Any other value,
                            // including null, is disabled.
                            item.WarnStatus = introInfo.WarnStatus == "1";

                            securityData.Add(item);
                        }

                        var securityListData = new WarnSecurityListData
                        {
                            Security = warnSecurity,
                            StockWarnSingleDataList = securityData,
                            Name = investor.Name,
                            DataDto = investor
                        };
                        // On an exception the rows added so far are still returned.
                        securityListDatas.Add(securityListData);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"获取列表数据失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = nameof(CloudWarnController),
                        Business = "GetWarnConditionListData",
                        Message = "请求个股预警，并进行数据处理"
                    },
                    e);
                    CloudStockWarnErrorHandler(e.Message);
                }
                return securityListDatas;
            });
        }

        /// <summary>
        /// 设置推送频率
        /// </summary>
        /// <param name="frequency">推送频率</param>
        /// <returns>设置结果</returns>
        public async Task SetPushFrequency(int frequency)
        {
            Logger.Prompt("进入设置预警频率", true);
            try
            {
                // The frequency is sent as given, with no range check.
                var dto = new WarnPushFrequencySetDto
                {
                    UserId = GetUserId(),
                    Frequency = frequency
                };
                var s = JsonSerializer.Serialize(dto);
                Logger.Prompt($"设置预警频率入参为{s}", true);

                // When the service is missing nothing is sent, and no error is logged or raised.
                if (WarnPushApplicationService != null)
                {
                    await WarnPushApplicationService.SetFrequencyAsync(dto);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"设置预警频率失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "SetPushFrequency",
                    Message = "设置预警频率"
                },
                e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// 设置推送通道
        /// </summary>
        /// <param name="weldalioWarnPushSettingDto"></param>
        /// <returns>设置结果</returns>
        public async Task SetPushSetting(WeldalioWarnPushSettingDto weldalioWarnPushSettingDto)
        {
            Logger.Prompt("进入设置推送通道设置", true);
            try
            {
                // Others comes from the last GetPushSetting call. Without one it is null, and null
                // is what the server receives for other people's channels.
                var pushSetting = new WarnPushSettingDto
                {
                    Weldalio = weldalioWarnPushSettingDto,
                    Others = this._othersPushSettingOthers
                };
                var dto = new WarnPushSettingSetDto
                {
                    UserId = GetUserId(),
                    Setting = pushSetting
                };
                var s = JsonSerializer.Serialize(dto);
                Logger.Prompt($"设置推送通道设置入参为{s}", true);
                // As with the frequency setter, a missing service silently skips the save.
                if (WarnPushApplicationService != null)
                {
                    await WarnPushApplicationService.SetSetting(dto);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"设置推送通道失败{e.StackTrace}|{e.Message}|{e.GetType()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "SetPushSetting",
                    Message = "设置推送通道设置"
                },
                e);
                // 根据异常内容应答HTTP402则重新初始化（COOKIE变化）
                CloudStockWarnErrorHandler(e.Message);
            }
        }

        internal string GetUserId()
        {
            // The user comes from the current protocol login token. Every request in this
            // controller is scoped by this Id.
            return NewProtocol.CurrentToken.Info.UserID;
        }

        private void CloudStockWarnErrorHandler(string message)
        {
            // A plain substring test on the message text. Any message containing "402" anywhere,
            // not only an HTTP status, triggers reinitialization.
            if (message.Contains("402"))
            {
                Init();
            }
        }

        /// <summary>
        /// 将market和code转换成对象Security
        /// </summary>
        /// <param name="marketCode"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        private Security Convert(string marketCode, string code)
        {
            // Inverse of the old-ID form used when sending market codes, e.g. the string made from
            // OldID parses back to the same market.
            return new Security(Market.ParseFromOldID(marketCode), code);
        }

        private static string MaskCookie(string cookie)
        {
            // Logs show only whether a cookie exists, never its value.
            return string.IsNullOrEmpty(cookie) ? "<empty>" : "***";
        }

        /// <summary>
        /// Rebuilds the configuration from the official-site cookie. It is skipped when that cookie
        /// is empty or equal to the one already configured, so repeated calls after a 402 do
        /// nothing until the cookie changes.
        /// </summary>
        private void Init()
        {
            Logger.Warning($"尝试重新初始化云预警接口", true);
            var cookie = CookieManager.GetOfficialSiteCookie();
            Logger.Prompt($"COOKIE = {MaskCookie(cookie)}", true);
            if (string.IsNullOrEmpty(cookie))
            {
                Logger.Prompt("云预警协议层尝试初始化失败，cookie为空", true);
                return;
            }
            // The null-conditional matters, because the service getters call Init exactly when
            // Configuration is null.
            if (cookie == ConfigurationManager.Instance.Configuration?["warnCookie"])
            {
                Logger.Prompt("云预警协议层尝试初始化失败，cookie相等，不需要重新初始化", true);
                return;
            }

            // The new configuration holds only the warnCookie entry.
            var config = new Dictionary<string, string>
            {
                {"warnCookie",cookie},
            };

            // The configuration is rebuilt from the dictionary, together with the appsettings.json
            // path under the workspace folder of the app directory.
            ConfigurationManager.Instance.Init(config, false, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace/appsettings.json"));
            var cf = ConfigurationManager.Instance.Configuration["warnCookie"];
            Logger.Prompt($"init后协议层COOKIE = {MaskCookie(cf)}", true);

            // Success is logged only when the value read back equals the cookie just supplied. A
            // mismatch leaves no separate log line.
            if (cookie == cf)
            {
                Logger.Info($"云预警协议层初始化成功", true);
            }
        }

        /// <summary>
        /// 预警条件本地读取或写入
        /// </summary>
        /// <param name="data">写入本地的数据</param>
        private void LocalDataReadOrWrite(bool IsRead, IEnumerable<WarnTypeDto> data = null)
        {
            // One cache file per current user, under the users folder of the app directory.
            string saveLocalDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                    "users",
                                                    Helpers.GetCurUserName(),
                                                    "CloudWarnConditionData.json");
            try
            {
                // Reading opens an existing file only. On first run the missing file throws inside
                // the try, and that is logged and reported like any other failure. Writing creates
                // the file when it is absent.
                using (Stream stream = new FileStream(saveLocalDataPath, IsRead ? FileMode.Open : FileMode.OpenOrCreate, IsRead ? FileAccess.Read : FileAccess.Write))
                {
                    if (!IsRead && data != null)
                    {
                        var jsonValue = JsonSerializer.Serialize(data);

                        // On first run the cache is null and serializes to the text null, so any
                        // real list differs and is written.
                        var localJsonValue = JsonSerializer.Serialize(_localConditionData);

                        // Returning here skips the flag update too, so unchanged data never raises
                        // IsNeedReFeedCondition.
                        if (localJsonValue.Equals(jsonValue))
                        {
                            //如果写入的数据和读取的一样，则不写入
                            return;
                        }

                        // Truncates before writing, so a shorter list leaves no trailing bytes
                        // from the old content.
                        stream.SetLength(0);
                        StreamWriter writer = new StreamWriter(stream);
                        writer.WriteLine(jsonValue);
                        writer.Close();
                        // Set only after new content has been written.
                        IsNeedReFeedCondition = true;
                    }
                    else
                    {
                        // An empty file leaves the previously loaded cache in place.
                        if (stream.Length < 1)
                        {
                            return;
                        }

                        StreamReader reader = new StreamReader(stream);
                        string readerValue = reader.ReadToEnd();
                        reader.Close();
                        // Replaces the cache wholesale. If deserialization fails, the catch keeps
                        // the previous value.
                        _localConditionData = JsonSerializer.Deserialize<IEnumerable<WarnTypeDto>>(readerValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log and report share one handler for both directions, and operate records
                // whether the read or the write failed.
                var operate = IsRead ? "读取" : "存储";
                Logger.Prompt($"预警条件本地存储失败:{operate}---异常原因:{ex.ToString()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CloudWarnController),
                    Business = "LocalDataReadOrWrite"
                },
                ex);
            };
        }
    }
}
