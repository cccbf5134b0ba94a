/*
 * Runs a pushed log-retrieval task. LogHandleAsync acknowledges the push and RSA-encrypts a fresh
 * random zip password. It then either starts a BS point diagnosis task in the background or builds
 * and uploads an ordinary log package at once. A diagnosis task is saved as an AES-encrypted state
 * file in the current user's folder, changed only under BsDiagnosisStateSync, so
 * TryResumePendingBsDiagnosisTaskAsync can continue it after a restart. The static gate fields
 * name the owning PushEntryId, and waiting loops and cleanup stop acting once another task takes
 * that id. Both upload paths post a password-protected zip as multipart form data, with the
 * encrypted password in a Cookie header, and can add server-listed targetFile paths within byte,
 * count and directory limits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Util;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

using Weldalio.Core;
using Weldalio.Util;
using Weldalio.Common;
using ZipFile = Ionic.Zip.ZipFile;

namespace Weldalio.Sdk.Logs
{
    /// <summary>
    /// All state is static, so every push, the restart resume and both upload paths share one gate,
    /// one per-user state file and the upload guards below.
    /// </summary>
    public static class LogNotification
    {
        /// <summary>
        /// BS点诊断上传互斥标记（防止并发上传）
        /// </summary>
        private static int _bsDiagnosisUploading = 0;

        /// <summary>
        /// BS点诊断回捞默认时长（秒）
        /// </summary>
        private const int BsTraceDefaultDurationSeconds = 1800;

        /// <summary>
        /// BS点诊断重启恢复互斥标记（同一时刻只允许一轮恢复）
        /// </summary>
        private static int _bsDiagnosisResumeRunning = 0;

        /// <summary>
        /// BS点诊断磁盘任务标记加解密派生种子
        /// </summary>
        private const string BsDiagnosisStateKeySeed = "Weldalio.BsDiagnosis.TaskState.Key.v1";
        /// <summary>
        /// Paired with the key seed above, both seeds are hashed with SHA-256 each time a state
        /// file is encrypted or decrypted. Changing either seed makes files written earlier
        /// unreadable, and LoadBsDiagnosisTaskState then reports no pending task.
        /// </summary>
        private const string BsDiagnosisStateIvSeed = "Weldalio.BsDiagnosis.TaskState.Iv.v1";

        /// <summary>
        /// BS诊断任务标记文件魔数前缀（与普通异常标记区分）
        /// </summary>
        private const string BsDiagnosisStateFilePrefix = "BSDIAG1:";

        /// <summary>
        /// targetFile 收集总预算（字节）
        /// </summary>
        private const long TargetFileBudgetBytes = 25165824L;

        /// <summary>
        /// 并入 targetFile 后常规上传包的体积上限（字节）
        /// </summary>
        private const long TargetFileUploadZipCeilingBytes = 30408704L;

        /// <summary>
        /// targetFile 单个文件体积上限（字节）
        /// </summary>
        private const long TargetFileMaxSingleFileBytes = 10485760L;

        /// <summary>
        /// targetFile 最多打包文件数
        /// </summary>
        private const int TargetFileMaxFileCount = 2000;

        /// <summary>
        /// targetFile 最多候选文件数
        /// </summary>
        private const int TargetFileMaxCandidateCount = 5000;

        /// <summary>
        /// Guards every read-then-write of the task state file: start, rollback, finish and
        /// owner-checked saves all take it, so one task's load and the save or delete after it
        /// cannot interleave with another task's.
        /// </summary>
        private static readonly object BsDiagnosisStateSync = new object();

        /// <summary>
        /// BS 诊断门闸是否开启（CopyData RX 层门闸读这个字段）。
        /// 只有当前任务（BsDiagnosisActiveTaskId）结束时才关闭。
        /// </summary>
        private static volatile bool BsDiagnosisGateActive = false;

        /// <summary>
        /// BS点诊断门闸归属任务标识（CopyData RX闸只允许该taskId的任务查询明文）
        /// </summary>
        private static volatile string BsDiagnosisActiveTaskId = null;

        /// <summary>
        /// Always returns true. Any failure is logged and reported to APM instead of being thrown,
        /// including a missing pushEntryId, url or taskInfo field, which throws on the indexer or
        /// on ToString.
        /// </summary>
        public static async Task<bool> LogHandleAsync(JToken jToken, JToken pushMsg, string userId, string specialInfo)
        {
            try
            {
                //1. 生成解压缩密码;
                var password = GenerateRetrievalPassword();
                var model = new LogNotificationModel();

                // 2 回复推送收到消息，取出PushEntryId
                model.PushEntryId = jToken["pushEntryId"].ToString();
                // Each of these fields is read with ToString on the indexer result, so an absent
                // key throws here, before any acknowledgement is sent.
                model.Url = jToken["url"].ToString();
                model.RsaExp = jToken["taskInfo"]["rsaExp"].ToString();
                model.RsaMod = jToken["taskInfo"]["rsaMod"].ToString();
                model.UploadUrl = jToken["taskInfo"]["uploadUrl"].ToString();
                // EncryptPassword reads RsaExp and RsaMod from the model, so this line must stay
                // after them. Only this encrypted form leaves the process, as the secretKey
                // cookie; the plain password only locks the zip.
                model.Password = EncryptPassword(model, password);

                // The acknowledgement is awaited before any collection. If it throws, the catch
                // below skips both the diagnosis task and the ordinary upload.
                await ReplyNotifyAsync(model);

                // 4. 回捞配置：时长(秒)、是否要求打开BS点诊断开关（text/function/expand1/expand2/msg 多字段兼容，忽略大小写与首尾空白）
                var bsTraceParams = TryResolveBsDiagnosisParams(pushMsg, jToken);
                // Falls back to the ordinary upload when the push carries no BS marker and also
                // when starting the diagnosis task fails. A successful start returns at once and
                // leaves the work to a background task.
                if (!bsTraceParams.HasValue || !TryStartBsDiagnosisTask(bsTraceParams.Value.durationSeconds, bsTraceParams.Value.wantsTrace, model, password, userId, specialInfo, jToken))
                {
                    await UploadLogsAsync(model, password, userId, specialInfo, jToken);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("处理日志回捞的消息失败" + ex.Message);
                // Failures are reported under a fixed widget and business name, so every failure
                // of this handler is grouped together.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "LogNotification",
                    Business = "LogHandleAsync"
                }, ex);
            }
            return true;
        }

        private static async Task ReplyNotifyAsync(LogNotificationModel model)
        {
            // The pushEntryId is appended as the only query parameter and the response body is
            // ignored; only an exception from the call matters to the caller.
            await Globals.HttpGetStringAsync(model.Url + "?pushEntryId=" + model.PushEntryId);
        }

        /// <summary>
        /// 解析 BS 点诊断回捞参数；任一候选字段为 BS 标记（bs / bslog / bs-{秒} / bs:{秒}，忽略大小写与首尾空白）即生效并返回时长(秒)，
        /// 优先级：协议 text -> function -> 扩展字段 expand1 -> expand2 -> 推送消息体 function -> expand1 -> expand2
        /// </summary>
        internal static (int durationSeconds, bool wantsTrace)? TryResolveBsDiagnosisParams(JToken pushMsg, JToken protocol)
        {
            // 1. 结构化 JSON：fun_name 为 BS 标记时，时长取 fun_data，其次取标记自带的秒数
            // 2. 纯标记：text/function/expand1/expand2 任一命中 BS 标记
            // 3. 协议兜底：targetFile 路径含 bspointtrace 且不含 ".." 路径逃逸 -> 时长取 taskInfo 时间窗（缺省 1800）
            var candidates = new[]
            {
                ("protocol.text", protocol?["text"]),
                ("protocol.function", protocol?["function"]),
                ("protocol.expand1", protocol?["expand1"]),
                ("protocol.expand2", protocol?["expand2"]),
                ("msg.function", pushMsg?["function"]),
                ("msg.expand1", pushMsg?["expand1"]),
                ("msg.expand2", pushMsg?["expand2"])
            };
            // Candidates are tried in array order and the first match wins, so protocol fields
            // take priority over the push message's fields. For example, a protocol text of
            // "bs-300" is used even if msg.function says "bs".
            for (int i = 0; i < candidates.Length; i++)
            {
                // Null tokens and blank text are skipped, so an absent field never matches.
                var raw = candidates[i].Item2?.ToString();
                if (string.IsNullOrWhiteSpace(raw))
                {
                    continue;
                }
                var value = raw.TrimStart();
                // Text starting with '{' is only treated as a JSON object. If it does not parse,
                // or its fun_name is not a marker, the loop moves on without also testing the raw
                // text as a plain marker.
                if (value.StartsWith("{", StringComparison.Ordinal))
                {
                    try
                    {
                        var funJson = JObject.Parse(value);
                        var funName = funJson["fun_name"]?.ToString() ?? string.Empty;
                        if (IsBsTraceMarker(funName))
                        {
                            // fun_data wins over a duration inside fun_name. For example, fun_name
                            // "bs-600" with fun_data "120" gives 120, the same fun_name without
                            // fun_data gives 600, and fun_name "bs" alone gives 1800.
                            var funDataSeconds = ParseBsTraceSeconds(funJson["fun_data"]?.ToString());
                            funDataSeconds = funDataSeconds ?? ParseBsTraceMarkerDuration(funName);
                            return ((funDataSeconds.HasValue ? funDataSeconds.Value : BsTraceDefaultDurationSeconds), true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Info($"BS标记解析：function 字段非JSON，按普通标记处理（{raw}），{ex.Message}");
                    }
                    continue;
                }
                // Plain text is trimmed and lower-cased before matching, so " BS:300 " becomes
                // "bs:300".
                var marker = raw.Trim().ToLowerInvariant();
                if (IsBsTraceMarker(marker))
                {
                    // Only the bs- and bs: forms carry a duration after their three-character
                    // prefix. "bs-90" gives 90, "bs:30" is raised to 60, and "bs-abc", "bs" or
                    // "bslog" fall back to 1800. Every result this method returns has wantsTrace
                    // set to true.
                    var seconds = ParseBsTraceSeconds(marker.StartsWith("bs-", StringComparison.Ordinal) ||
                                                        marker.StartsWith("bs:", StringComparison.Ordinal) ?
                                                        marker.Substring(3) : null);
                    return ((seconds.HasValue ? seconds.Value : BsTraceDefaultDurationSeconds), true);
                }
            }
            // targetFile 兜底：路径含 bspointtrace 且无 ".." 时按 taskInfo 时间窗取时长
            var targets = GetTargetFileItems(protocol);
            // This fallback is reached only when no candidate field held a marker.
            if (targets.Count > 0)
            {
                // trapped is set when any entry names bspointtrace, and escape when any entry has
                // a ".." segment. One such entry disables the fallback for the whole list.
                bool trapped = false;
                bool escape = false;
                foreach (var t in targets)
                {
                    var pathValue = t?["filePath"]?.ToString();
                    if (string.IsNullOrWhiteSpace(pathValue)) continue;
                    // Lower-casing lets "BsPointTrace" and "BSPOINTTRACE" match the same
                    // substring.
                    var p = pathValue.ToLowerInvariant();
                    if (p.Contains("bspointtrace"))
                    {
                        trapped = true;
                    }
                    // Splitting on both separators catches "a/../b" and "..\\x" alike. A segment
                    // such as "..." or "a..b" is not equal to ".." and does not count.
                    var segments = p.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var segment in segments)
                    {
                        if (segment == "..")
                        {
                            escape = true;
                        }
                    }
                }
                if (trapped && !escape)
                {
                    // Only this fallback takes its duration from the taskInfo
                    // logStartTime/logEndTime window; the marker paths ignore that window.
                    var seconds = ResolveBsDurationFromTaskWindow(protocol);
                    return ((seconds.HasValue ? seconds.Value : BsTraceDefaultDurationSeconds), true);
                }
            }
            // A null result means no BS request was found, and LogHandleAsync then runs the
            // ordinary upload.
            return null;
        }

        /// <summary>
        /// Used only for a JSON fun_name. It returns null for "bs" and "bslog" so the caller uses
        /// the default. Otherwise it parses whatever follows the three-character prefix, so
        /// "BS-600" gives 600 and "bs:x" gives null.
        /// </summary>
        private static int? ParseBsTraceMarkerDuration(string marker)
        {
            if (!IsBsTraceMarker(marker))
            {
                return null;
            }
            var trimmed = marker.Trim();
            if (string.Equals(trimmed, "bs", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "bslog", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return ParseBsTraceSeconds(trimmed.Substring(3));
        }

        /// <summary>
        /// Matches "bs" or "bslog" exactly, or any text starting with "bs-" or "bs:", ignoring case
        /// after trimming. "bs-" alone still counts as a marker with no duration, while "bsx" does
        /// not match.
        /// </summary>
        private static bool IsBsTraceMarker(string value)
        {
            var trimmed = value?.Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                return false;
            }
            if (string.Equals(trimmed, "bs", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "bslog", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return trimmed.StartsWith("bs-", StringComparison.OrdinalIgnoreCase) ||
                   trimmed.StartsWith("bs:", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 从协议 taskInfo 本次采集时间窗解析时长
        /// </summary>
        private static int? ResolveBsDurationFromTaskWindow(JToken protocol)
        {
            try
            {
                // The catch below covers a taskInfo that is not an object, whose indexer throws;
                // TryParse itself reports failure by returning false.
                var startText = protocol?["taskInfo"]?[("logStartTime")]?.ToString();
                var endText = protocol?["taskInfo"]?[("logEndTime")]?.ToString();
                // Both times use the current culture's parsing. An end time that is not later than
                // the start gives null, so the caller uses 1800.
                if (DateTime.TryParse(startText, out var start) &&
                    DateTime.TryParse(endText, out var end) && end > start)
                {
                    // The cast truncates fractional seconds. For example, a 30.9 s window becomes
                    // 30 and is raised to 60, and a two-day window is cut to 86400.
                    var span = end - start;
                    // 下限 60 秒、上限 24 小时收口，防止误下发拉长门闸
                    return Math.Min(Math.Max((int)span.TotalSeconds, 60), 86400);
                }
            }
            catch (Exception ex)
            {
                Logger.Info("BS采集时间窗解析失败（按默认时长）：" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Accepts only a positive integer and clamps it to 60..86400. Null, "", "0", "-5" and
        /// values too large for int give null, "30" gives 60, and "100000" gives 86400.
        /// </summary>
        private static int? ParseBsTraceSeconds(string text)
        {
            if (int.TryParse(text, out var seconds) && seconds > 0)
            {
                return Math.Min(Math.Max(seconds, 60), 86400);
            }
            return null;
        }

        /// <summary>
        /// BS 诊断启动入口：持久化任务标记，按需打开 CopyData 开关并置位门闸，后台启动诊断任务；
        /// 启动失败时恢复门闸、开关与前一任务标记，不留半启动状态。
        /// </summary>
        private static bool TryStartBsDiagnosisTask(int durationSeconds, bool wantsTrace, LogNotificationModel model, string password, string userId, string specialInfo, JToken protocol)
        {
            var taskPath = string.Empty;
            BsDiagnosisTaskState state = null;
            bool switchTurnedOn = false;
            bool oldStatePresent = false;
            BsDiagnosisTaskState oldState = null;
            // Gate, owning task id and the in-memory switch are captured before anything changes,
            // so the catch can restore exactly these values.
            var prevTaskId = BsDiagnosisActiveTaskId;
            var prevGate = BsDiagnosisGateActive;
            var priorUserSwitch = Helpers.IsCopyDataXmlDumpEnabled;
            try
            {
                // The lock covers reading the old file and writing the new one, so another task's
                // start, finish or owner-checked save cannot run between them.
                lock (BsDiagnosisStateSync)
                {
                    // 1) 记录旧态，以便当前任务失败时可整体恢复
                    taskPath = GetBsDiagnosisTaskStatePath();
                    // oldStatePresent is kept apart from oldState because a file can exist yet
                    // fail to load. In that case oldState is null, and rollback deletes the file
                    // instead of restoring it.
                    oldStatePresent = File.Exists(taskPath);
                    // The old state is read so that a switch the previous unfinished task turned
                    // on is inherited. switchTurnedOn is true when wantsTrace is set and either
                    // the switch is off now or oldState.SwitchWasOff is true, so the new task's
                    // finish will turn it off.
                    oldState = LoadBsDiagnosisTaskState(taskPath);
                    // 2) 开关本身也是独立的状态，只有本次任务新打开的开关可以由本次任务结束后关闭
                    switchTurnedOn = wantsTrace && (!Helpers.IsCopyDataXmlDumpEnabled || (oldState != null && oldState.SwitchWasOff));
                    // WrittenAt anchors both the 48-hour limits in RunBsDiagnosisTaskAsync and the
                    // disk activity scan, which ignores session folders last written before it.
                    var writtenAt = DateTime.Now;
                    // Deadline stays MinValue until real activity is seen. That value tells
                    // RunBsDiagnosisTaskAsync, also after a restart, that the capture window has
                    // not yet begun. ProtocolJson keeps the whole push so a resumed task can
                    // rebuild targetFile and duration.
                    state = new BsDiagnosisTaskState
                    {
                        PushEntryId = model.PushEntryId,
                        UploadUrl = model.UploadUrl,
                        RsaExp = model.RsaExp,
                        RsaMod = model.RsaMod,
                        ProtocolJson = protocol?.ToString(Formatting.None),
                        Deadline = DateTime.MinValue,
                        DurationSeconds = durationSeconds,
                        WantsTrace = wantsTrace,
                        ClassifiedAsBs = true,
                        SwitchWasOff = switchTurnedOn,
                        WrittenAt = writtenAt
                    };
                    // Writing here overwrites any earlier task's file. From then on, that task's
                    // owner-checked saves and its finish find a different PushEntryId and do
                    // nothing.
                    SaveBsDiagnosisTaskState(state, taskPath);
                }
                // Turned on only when it is off now, first in memory and then in DataCenter.xml.
                // When it was already on, SwitchWasOff may still be true through an inherited old
                // state.
                if (wantsTrace && !Helpers.IsCopyDataXmlDumpEnabled)
                {
                    Helpers.IsCopyDataXmlDumpEnabled = true;
                    SetCopyDataXmlDumpConfigEnabled(true, null);
                }
                // Changing the active id makes any earlier task's waiting loop see a different id
                // and return on its next tick.
                BsDiagnosisActiveTaskId = model.PushEntryId;
                // The gate follows wantsTrace, and every marker result sets that to true, so a
                // fresh start from a push always opens the gate.
                BsDiagnosisGateActive = wantsTrace;
                BsPointTraceLogHelper.SetMemoryCaptureEnabled(true, $"log_push_task={model.PushEntryId};duration={durationSeconds}s");

                // Not awaited: returning true only means the start steps succeeded.
                // RunBsDiagnosisTaskAsync logs its own failures.
                _ = RunBsDiagnosisTaskAsync(model, password, userId, specialInfo, state, protocol);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"启动BS点诊断回捞失败：{ex}");
                // 回滚，不留半启动状态
                BsDiagnosisActiveTaskId = prevTaskId;
                BsDiagnosisGateActive = prevGate;
                // The switch is turned back off only when this start counted it as its own and it
                // was off before the call. A switch that was already on stays on.
                if (switchTurnedOn && !priorUserSwitch)
                {
                    try { Helpers.IsCopyDataXmlDumpEnabled = false; SetCopyDataXmlDumpConfigEnabled(false, null); }
                    catch (Exception rollbackEx) { Logger.Error($"回滚BS诊断开关失败：{rollbackEx}"); }
                }
                // A non-null state means this start may already have written its file. The
                // rollback changes the file only if it still names this PushEntryId.
                if (state != null && !string.IsNullOrEmpty(taskPath))
                {
                    try
                    {
                        lock (BsDiagnosisStateSync)
                        {
                            var existing = LoadBsDiagnosisTaskState(taskPath);
                            if (existing != null && string.Equals(existing.PushEntryId, state.PushEntryId, StringComparison.Ordinal))
                            {
                                // The earlier task's state is written back when one was read.
                                // Otherwise the file is removed, which also drops an unreadable
                                // file that existed before.
                                if (oldStatePresent && oldState != null)
                                {
                                    SaveBsDiagnosisTaskState(oldState, taskPath);
                                }
                                else
                                {
                                    Weldalio.Util.WeldalioFileHelper.Delete(taskPath);
                                }
                            }
                            else
                            {
                                // Another task wrote the file after this one, so it is left alone.
                                Logger.Info($"启动BS诊断回滚跳过：状态文件已归属任务 {(existing?.PushEntryId ?? "无")}");
                            }
                        }
                    }
                    catch (Exception restoreEx)
                    {
                        Logger.Error($"恢复BS诊断前一任务状态失败：{restoreEx}");
                    }
                }
                // False makes LogHandleAsync fall back to the ordinary upload for this push.
                return false;
            }
        }

        /// <summary>
        /// BS 诊断任务主流程：
        /// 1) 等待真实 BS 活动（最长自标记写入起 48 小时）；
        /// 2) 观察到活动后按时长采集，截止时间不超过标记写入后 48 小时；
        /// 3) 刷新缓冲、单包上传；成功则收口，失败则保留标记待重启恢复重试；
        /// 4) 任务仍为当前任务时关闭门闸。被新任务顶替时静默退出。
        /// </summary>
        private static async Task RunBsDiagnosisTaskAsync(LogNotificationModel model, string password, string userId, string specialInfo, BsDiagnosisTaskState state, JToken protocol)
        {
            // Activity may already be on disk, provided its session folder was written after
            // WrittenAt. On a restart, this lets a task that saw activity before shutdown go
            // straight to capture.
            bool activitySeen = TraceDiskHasRealActivity(state.WrittenAt);
            // The handler only sets the local flag. It is added inside the try and removed in
            // finally, so a finished task stops receiving the event.
            Action activityObserved = () => { activitySeen = true; };
            try
            {
                BsPointTraceLogHelper.RealBsActivityObserved += activityObserved;
                var registeredAt = state.WrittenAt;
                // 等待真实 BS 活动，最长 48 小时
                var hardCap = registeredAt.AddHours(48);
                // Waits in steps of at most one minute, so a replaced task or a missed event is
                // noticed within about a minute. With 30 s left to hardCap, the last delay is 30
                // s.
                while (!activitySeen && DateTime.Now < hardCap)
                {
                    var remain = hardCap - DateTime.Now;
                    await Task.Delay(remain < TimeSpan.FromMinutes(1) ? remain : TimeSpan.FromMinutes(1)).ConfigureAwait(false);
                    // Compared after each delay. Returning here still runs finally, which leaves
                    // the gate alone because the id no longer matches.
                    if (!string.Equals(BsDiagnosisActiveTaskId, state.PushEntryId, StringComparison.Ordinal))
                    {
                        return; // 任务已被更新的回捞顶替，静默退出
                    }
                    // 轮询兜底：漏接事件（外部进程写入等）时扫描磁盘活动标签补观察
                    if (!activitySeen)
                    {
                        activitySeen = TraceDiskHasRealActivity(state.WrittenAt);
                    }
                    // 由本任务打开的开关在等待期被外部重置时，重新置位
                    if (state.SwitchWasOff && !Helpers.IsCopyDataXmlDumpEnabled)
                    {
                        // Only the in-memory flag is set again; DataCenter.xml is not rewritten
                        // here.
                        Helpers.IsCopyDataXmlDumpEnabled = true;
                        Logger.Error("BS诊断等待期磁盘开关被外部重置，已重新置位");
                    }
                }
                // activitySeen is false only when the loop ended at hardCap, which leads to the
                // forced upload in the else branch.
                if (activitySeen)
                {
                    if (!string.Equals(BsDiagnosisActiveTaskId, state.PushEntryId, StringComparison.Ordinal)) { return; }
                    // 首次观察到活动：写入采集截止时间
                    if (state.Deadline == DateTime.MinValue)
                    {
                        // On first activity, the deadline becomes now plus DurationSeconds, or
                        // 1800 if that is not positive, and is saved with an owner check. A
                        // deadline saved before a restart is kept, so capture continues instead of
                        // starting over.
                        state.Deadline = DateTime.Now.AddSeconds(state.DurationSeconds > 0 ? state.DurationSeconds : BsTraceDefaultDurationSeconds);
                        SaveBsDiagnosisTaskStateIfOwner(state);
                    }
                    // 截止时间不超过标记写入后 48 小时
                    var captureDeadline = state.Deadline;
                    // For example, written at hour 0, with activity at hour 47:50 and a duration
                    // of 3600 s, the deadline of 48:50 is cut to 48:00 and saved.
                    var hardStop = state.WrittenAt.AddHours(48);
                    if (captureDeadline > hardStop)
                    {
                        captureDeadline = hardStop;
                        state.Deadline = hardStop;
                        SaveBsDiagnosisTaskStateIfOwner(state);
                    }
                    // Waits in one-second steps so a replacement is noticed quickly. A deadline
                    // already in the past, for example after a long shutdown, skips straight to
                    // the upload.
                    while (DateTime.Now < captureDeadline)
                    {
                        var remain = captureDeadline - DateTime.Now;
                        await Task.Delay(remain < TimeSpan.FromSeconds(1) ? remain : TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                        if (!string.Equals(BsDiagnosisActiveTaskId, state.PushEntryId, StringComparison.Ordinal)) { return; }
                    }
                }
                else
                {
                    Logger.Error("BS诊断48小时内无真实BS活动，按现有内容强制收口上传");
                }
                // Reached both after a full capture and after 48 hours without activity, so every
                // task that is not replaced uploads once.
                var uploadOk = await UploadBsDiagnosisOnceAsync(model, password, userId, specialInfo, "bs_diag_single", protocol).ConfigureAwait(false);
                // In-memory capture stops whether or not the upload succeeded.
                BsPointTraceLogHelper.SetMemoryCaptureEnabled(false, "log_push_task=" + state.PushEntryId + ";finished");
                // UploadBsDiagnosisOnceAsync also returns true when there was nothing to send or
                // the package failed its check, so those cases close the task too.
                if (uploadOk)
                {
                    // Passes SwitchWasOff so the switch is turned off only if this task owns it.
                    // The finish also does nothing if another task now owns the file.
                    FinishBsDiagnosisTask(state.PushEntryId, state.SwitchWasOff);
                }
                else
                {
                    // 上传失败：BS诊断磁盘开关 + 任务标记 原样保留，等待重启恢复阶段重发
                    Logger.Error("BS诊断上传失败：保留磁盘开关与任务标记，等待重启恢复后重试");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("BS点诊断回捞执行失败：" + ex.Message);
            }
            finally
            {
                // Always runs, including after an early return for a replaced task.
                BsPointTraceLogHelper.RealBsActivityObserved -= activityObserved;
                // 仍是当前任务时关闭门闸
                if (string.Equals(BsDiagnosisActiveTaskId, state.PushEntryId, StringComparison.Ordinal))
                {
                    // The active id stays set; only the gate closes, and only for the current
                    // owner.
                    BsDiagnosisGateActive = false;
                }
            }
        }

        /// <summary>
        /// 扫描 BsPointTraceLogHelper 日志目录各会话 index.log 的活动标签，判断是否有真实 BS 活动。
        /// 只统计 writtenAt（标记落地时间）之后写入的会话目录，
        /// 这样重启恢复阶段不会误采上一轮已经完成的旧日志。
        /// </summary>
        private static bool TraceDiskHasRealActivity(DateTime writtenAt)
        {
            try
            {
                var rootDir = BsPointTraceLogHelper.GetTraceRootPath();
                // A missing trace root means no activity yet, so the wait continues.
                if (!Directory.Exists(rootDir)) { return false; }
                // Only the immediate subfolders of the root are checked, one session per folder.
                foreach (var dir in Directory.GetDirectories(rootDir))
                {
                    // 跳过旧于 writtenAt 的会话目录
                    if (Directory.GetLastWriteTime(dir) < writtenAt) { continue; }
                    var indexFile = Path.Combine(dir, "index.log");
                    if (!File.Exists(indexFile)) { continue; }
                    foreach (var line in File.ReadAllLines(indexFile))
                    {
                        // Each line is split on '|'. The trimmed third field is compared, ignoring
                        // case, with two activity tags, and lines with fewer than three fields are
                        // skipped.
                        var fields = line.Split('|');
                        if (fields.Length < 3) { continue; }
                        var tag = fields[2].Trim();
                        if (string.Equals(tag, "copydata_request_extern_register_icon_logo_received", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(tag, "bs_trend_push_parsed", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O or access error counts as no activity, so the caller keeps waiting
                // instead of failing.
                Logger.Error("扫描BsPointTrace活动标签失败：" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// BS 诊断单次刷新缓冲、打包并上传。
        /// 返回 false 表示传输失败（或另一上传进行中），任务标记需保留待重试。
        /// </summary>
        private static async Task<bool> UploadBsDiagnosisOnceAsync(LogNotificationModel model, string password, string userId, string specialInfo, string stage, JToken protocol)
        {
            // Only one BS upload runs at a time. A second caller gets false at once, which
            // RunBsDiagnosisTaskAsync treats like a transfer failure, so the state file is kept.
            if (Interlocked.CompareExchange(ref _bsDiagnosisUploading, 1, 0) != 0)
            {
                Logger.Error("BS诊断上传互斥跳过（另一上传进行中），stage=" + stage + "");
                return false;
            }
            try
            {
                // The memory buffer is flushed to disk before zipping so the package contains it.
                // The returned session name is written into SpecialInfo.
                var flushedSession = await BsPointTraceLogHelper.FlushMemoryBufferAsync().ConfigureAwait(false);
                var package = BuildBsDiagnosisZip(userId, specialInfo, password, stage, flushedSession, protocol);
                // An empty path means either no files were found or the package failed its size
                // check; the reason is in package.error.
                if (string.IsNullOrEmpty(package.path))
                {
                    Logger.Error("BS诊断无数据可传或包校验失败，stage=" + stage + "，" + package.error);
                    return true; // 无数据/校验失败不算传输失败，收口任务防止无限重试
                }
                // Throws when the server answers with a non-success status, which leads to the
                // catch and a false result.
                await UploadBsZipAsync(model, package).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("BS点诊断回捞上传失败，stage=" + stage + "，" + ex.Message);
                return false;
            }
            finally
            {
                // Released in finally so that an exception cannot leave later uploads blocked.
                Interlocked.Exchange(ref _bsDiagnosisUploading, 0);
            }
        }

        /// <summary>
        /// BS诊断材料按预算收集文件
        /// </summary>
        private static int AddFilesWithBudget(List<KeyValuePair<string, string>> entries, string rootDir, string zipFolder, long budgetBytes)
        {
            // Adds pairs of (source path, folder inside zip) to entries and returns how many it
            // added.
            if (string.IsNullOrEmpty(rootDir) || !Directory.Exists(rootDir))
            {
                return 0;
            }
            IEnumerable<FileInfo> candidates;
            try
            {
                // The whole tree is listed up front. If listing fails, for example on an
                // inaccessible subfolder, this source adds nothing.
                candidates = new DirectoryInfo(rootDir).GetFiles("*", SearchOption.AllDirectories);
            }
            catch (Exception ex)
            {
                Logger.Error("枚举BS诊断源目录失败：" + rootDir + "，" + ex.Message);
                return 0;
            }
            long used = 0;
            int added = 0;
            // Newest files are taken first, so the budget favours recent data.
            foreach (var file in candidates.OrderByDescending(item => item.LastWriteTime))
            {
                // A file larger than the remaining budget is skipped, but the loop goes on. With a
                // 16 MiB budget and 15 MiB used, a 2 MiB file is passed over and a later 512 KiB
                // file still fits.
                if (file.Length > budgetBytes - used)
                {
                    continue;
                }
                var relativeDir = string.Empty;
                var fileDir = file.DirectoryName;
                // Keeps the folder structure below the root. A file in root\\s1 goes to
                // "BsPointTrace/s1", and a file directly in root goes to the zip folder itself.
                if (!string.IsNullOrEmpty(fileDir) && fileDir.Length > rootDir.Length &&
                    fileDir.StartsWith(rootDir, StringComparison.OrdinalIgnoreCase))
                {
                    relativeDir = fileDir.Substring(rootDir.Length).TrimStart('\\', '/');
                }
                var zipDir = string.IsNullOrEmpty(relativeDir) ? zipFolder : zipFolder + "/" + relativeDir;
                entries.Add(new KeyValuePair<string, string>(file.FullName, zipDir));
                used += file.Length;
                added++;
                // Stops once the budget is reached exactly, since nothing more can fit.
                if (used >= budgetBytes)
                {
                    break;
                }
            }
            return added;
        }

        /// <summary>
        /// 打包 BS 诊断材料
        /// </summary>
        private static (string path, string error, int fileCount) BuildBsDiagnosisZip(string userId, string specialInfo,
            string password, string stage, string flushedSession, JToken protocol)
        {
            // A new GUID folder per call keeps concurrent builds apart, and deleting the folder
            // cleans up everything made here.
            var tempDir = Path.Combine(Path.GetTempPath(), "Weldalio", "WeldalioB2C", AppHelpers.GetExeVersion(), "bstemp_" + Guid.NewGuid().ToString("N"));
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }
            var entries = new List<KeyValuePair<string, string>>();
            // 协议指定了 targetFile 时按 targetFile 收集
            var targetItems = GetTargetFileItems(protocol);
            // When the protocol lists targetFile entries, these replace the three default sources
            // entirely.
            if (targetItems.Count > 0)
            {
                // A null user name becomes empty so __USERNAME__ placeholders are still replaced.
                var curUser = Helpers.GetCurUserName() ?? string.Empty;
                long totalBytes;
                entries = CollectTargetFileEntries(targetItems, curUser, TargetFileBudgetBytes, out totalBytes);
            }
            else
            {
                // 否则收集 BsPointTrace、BSData、BSHistoryRepairState
                AddFilesWithBudget(entries, BsPointTraceLogHelper.GetTraceRootPath(), "BsPointTrace", 16777216);
                // Each default source has its own budget: 16 MiB for traces, 24 MiB for BSData and
                // 2 MiB for repair state. Raw input can therefore reach 42 MiB, and the 30 MiB
                // check after zipping decides whether it is sent.
                var bsDataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "BSData");
                AddFilesWithBudget(entries, bsDataDir, "BSData", TargetFileBudgetBytes);
                var bsRepairDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "BSHistoryRepairState");
                AddFilesWithBudget(entries, bsRepairDir, "BSHistoryRepairState", 2097152);
            }
            // Counts listed entries, including files that may have vanished or fail to add below.
            var fileCount = entries.Count;

            var specialInfoName = "SpecialInfo_" + userId + ".txt";
            var specialInfoPath = Path.Combine(tempDir, specialInfoName);
            // SpecialInfo is written before the empty check. When there are no entries it is
            // removed together with the folder.
            CreateSpecialInfo(specialInfo + "\r\nBsDiagnosisStage=" + stage + "\r\nBsTraceFlushedSession=" + (flushedSession ?? string.Empty) + "\r\n", specialInfoPath);
            // 无文件时删除临时目录，不上传空包
            if (entries.Count == 0)
            {
                try { Directory.Delete(tempDir, true); } catch { }
                return (string.Empty, "Fail:No Bs Trace Or BsData Files!", 0);
            }
            // A random five-digit suffix keeps names apart when several packages for one user
            // share a temp root.
            var filePathName = Path.Combine(tempDir, string.Format("BSLogFile_{0}_{1}.zip", userId, new Random().Next(10000, 99999)));
            // Each entry keeps the folder chosen when it was listed, and every entry is encrypted
            // with the retrieval password.
            using (ZipFile zip = new ZipFile(filePathName, Encoding.Default))
            {
                zip.Password = password;
                foreach (var entry in entries)
                {
                    // Files deleted since they were listed are skipped silently, and a file that
                    // fails to add is logged without stopping the package.
                    if (File.Exists(entry.Key))
                    {
                        try
                        {
                            zip.AddFile(entry.Key, entry.Value);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("添加BS诊断文件失败：" + entry.Key + "，" + ex.Message);
                        }
                    }
                }
                // SpecialInfo sits at the root of the zip, next to the source folders.
                zip.AddFile(specialInfoPath, "");
                zip.Save();
            }
            // A package over 30 MiB is deleted and returned with an empty path. Through
            // UploadBsDiagnosisOnceAsync, that counts as done and is not retried.
            var status = CheckFileStatus(filePathName);
            if (status != "Success!")
            {
                // 校验失败：不上传
                Logger.Error("BS包校验失败不上传，stage=" + stage + "，" + status);
                try
                {
                    Directory.Delete(tempDir, true);
                }
                catch (Exception ex)
                {
                    Logger.Error("删除BS诊断临时目录失败：" + ex.Message);
                }
                return (string.Empty, status, 0);
            }
            // The error text carries a success summary such as
            // "Success:stage=bs_diag_single;files=12", which is sent as the msg field.
            return (filePathName, "Success:stage=" + stage + ";files=" + fileCount, fileCount);
        }

        /// <summary>
        /// 上传 BS 诊断文件包并清理临时目录
        /// </summary>
        private static async Task UploadBsZipAsync(LogNotificationModel model, (string path, string error, int fileCount) package)
        {
            try
            {
                // The boundary comes from the current tick count in hex, so it differs on each
                // call.
                var boundaryString = "---Boundary" + DateTime.Now.Ticks.ToString("x");
                using (var client = new HttpClient(new HttpClientHandler { UseCookies = false }))
                using (var content = new MultipartFormDataContent(boundaryString))
                using (var fStream = File.Open(package.path, FileMode.Open, FileAccess.Read))
                {
                    // The generated Content-Type is replaced by a written-out one with the
                    // boundary unquoted.
                    content.Headers.Remove("Content-Type");
                    content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data;boundary=" + boundaryString);
                    // "Cookie", "secretKey=xxxxxx"密钥key
                    content.Headers.TryAddWithoutValidation("Cookie", "secretKey=" + model.Password);
                    // The file part is named "\"file\"" with the quotes included, and carries the
                    // local zip's own file name.
                    content.Add(new StreamContent(fStream, (int)fStream.Length), "\"file\"", Path.GetFileName(package.path));
                    content.Add(new StringContent(model.PushEntryId), "pushEntryId");
                    content.Add(new StringContent(package.error), "msg");
                    // The stream is opened read-only and disposed by the using blocks once the
                    // response is read.
                    using (var result = await client.PostAsyncWithLog(model.UploadUrl, content))
                    {
                        var responseBody = await result.Content.ReadAsStringAsync();
                        // Status code and body are logged at error level whatever the result,
                        // before the status is checked.
                        Logger.Error($"BS包上传HTTP回执 code={(int)result.StatusCode} body={responseBody}");
                        // Throws on a non-success status, so the caller returns false and the
                        // task's state file is kept.
                        result.EnsureSuccessStatusCode();
                    }
                }
            }
            finally
            {
                // The zip and its whole temp folder are deleted whether the post succeeded or not.
                // A retry therefore rebuilds the package from the source files.
                try
                {
                    var tempDir = Path.GetDirectoryName(package.path);
                    Weldalio.Util.WeldalioFileHelper.Delete(package.path);
                    if (!string.IsNullOrEmpty(tempDir) && Directory.Exists(tempDir))
                    {
                        Directory.Delete(tempDir, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("删除BS诊断临时文件失败：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// BS 诊断任务收口：仅删除归属本任务的标记，并还原由本任务打开的开关
        /// </summary>
        private static void FinishBsDiagnosisTask(string pushEntryId, bool switchWasOff)
        {
            try
            {
                lock (BsDiagnosisStateSync)
                {
                    // The path depends on the current user, so only that user's file is checked.
                    var taskPath = GetBsDiagnosisTaskStatePath();
                    var state = LoadBsDiagnosisTaskState(taskPath);
                    // 只删除归属本任务的标记
                    if (state == null || !string.Equals(state.PushEntryId, pushEntryId, StringComparison.Ordinal))
                    {
                        // Another task's file means this task no longer owns the switch either, so
                        // nothing is changed.
                        return;
                    }
                    // 开关由本任务打开时才还原
                    if (switchWasOff)
                    {
                        // Turned off both in memory and in DataCenter.xml, the reverse of what the
                        // start did.
                        Helpers.IsCopyDataXmlDumpEnabled = false;
                        SetCopyDataXmlDumpConfigEnabled(false, null);
                        Logger.Error("BS诊断上传成功：磁盘开关已还原（内存+配置=false）");
                    }
                    Weldalio.Util.WeldalioFileHelper.Delete(taskPath);
                }
                // Logged only after the file was deleted; the early return above skips it.
                Logger.Error($"BS诊断任务完成，标记已删除 pushEntryId={pushEntryId}");
            }
            catch (Exception ex)
            {
                Logger.Error("BS诊断任务收口失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 重启恢复：检查上一进程残留的未完成诊断任务，有则继续采集、上传并收口
        /// </summary>
        internal static async Task TryResumePendingBsDiagnosisTaskAsync()
        {
            // Only one resume runs at a time. A second call while one is still running, including
            // its whole capture wait, returns at once.
            if (Interlocked.CompareExchange(ref _bsDiagnosisResumeRunning, 1, 0) != 0)
            {
                return;
            }
            try
            {
                // 先等待账号就绪（最多 5 分钟）
                for (int waitedSeconds = 0; string.IsNullOrEmpty(Helpers.GetCurUserName()) && waitedSeconds < 300; waitedSeconds += 5)
                {
                    // Checks every 5 s for up to 300 s, at most 60 checks, because the state file
                    // path needs a user name.
                    await Task.Delay(TimeSpan.FromSeconds(5)).ConfigureAwait(false);
                }
                if (string.IsNullOrEmpty(Helpers.GetCurUserName()))
                {
                    Logger.Error("BS诊断重启恢复：等待账号超时（5分钟无登录），本轮放弃（下个 NotificationClient 启动再试）");
                    return;
                }
                // The state file is looked up for whichever user is logged in now.
                var taskPath = GetBsDiagnosisTaskStatePath();
                var state = LoadBsDiagnosisTaskState(taskPath);
                if (state == null)
                {
                    return; // 无残留任务
                }
                Logger.Error($"BS诊断重启恢复：发现未完成任务 pushEntryId={state.PushEntryId} deadline={state.Deadline:yyyy-MM-dd HH:mm:ss} 开关由任务翻开={state.SwitchWasOff}");
                // 开关由任务打开但未随配置加载时，内存置位
                if (state.SwitchWasOff && !Helpers.IsCopyDataXmlDumpEnabled)
                {
                    // Set in memory only, because the config may not have been reloaded with the
                    // enabled value.
                    Helpers.IsCopyDataXmlDumpEnabled = true;
                    Logger.Error("BS诊断重启恢复：磁盘开关未随配置加载，已内存置位");
                }
                // The push url is not saved, so a resumed task never sends the acknowledgement
                // again.
                var model = new LogNotificationModel
                {
                    PushEntryId = state.PushEntryId,
                    UploadUrl = state.UploadUrl,
                    RsaExp = state.RsaExp,
                    RsaMod = state.RsaMod
                };
                // A new password is made and encrypted with the saved RSA key, so each resume
                // builds its package from scratch.
                var password = GenerateRetrievalPassword();
                model.Password = EncryptPassword(model, password);
                // An empty ProtocolJson gives a null protocol, which means no targetFile entries
                // and no task window.
                var protocol = string.IsNullOrEmpty(state.ProtocolJson) ? null : JToken.Parse(state.ProtocolJson);
                // The user id comes from the current login token, not from the original push.
                var userId = NewProtocol.CurrentToken?.Info?.UserID ?? string.Empty;
                var specialInfo = AppHelpers.GetFeedbackSpecialInfo() + "Version=" + WeldalioHelper.GetExeVersion();
                // Re-resolved from the saved protocol alone, because the push message itself is
                // not stored.
                var bsTraceParams = TryResolveBsDiagnosisParams(null, protocol);
                // A saved ClassifiedAsBs decides. Only an older file without that field, where it
                // is null, uses the re-resolved markers: true continues as BS and false falls back
                // to an ordinary upload.
                if (!(state.ClassifiedAsBs ?? bsTraceParams.HasValue))
                {
                    // 非 BS 任务：按普通回捞上传并收口
                    Logger.Error("BS诊断重启恢复：任务按普通回捞收口，立即上传常规包并并入全部配置文件");
                    // The active id is set so that an owner check during the ordinary upload still
                    // sees this task, while the closed gate keeps BsPointTrace files in the
                    // ordinary package.
                    BsDiagnosisActiveTaskId = state.PushEntryId;
                    BsDiagnosisGateActive = false;
                    // After the ordinary upload, FinishBsDiagnosisTask deletes the file and turns
                    // off the switch if this task owned it.
                    await UploadLogsAsync(model, password, userId, specialInfo, protocol).ConfigureAwait(false);
                    FinishBsDiagnosisTask(state.PushEntryId, state.SwitchWasOff);
                    return;
                }
                // Fills a missing duration from the protocol, or 1800, before capture begins.
                if (state.DurationSeconds <= 0)
                {
                    state.DurationSeconds = bsTraceParams.HasValue ? bsTraceParams.Value.durationSeconds : BsTraceDefaultDurationSeconds;
                }
                // The classification is written once for older files. If another task took the
                // file meanwhile, this resume stops.
                if (state.ClassifiedAsBs == null)
                {
                    state.ClassifiedAsBs = true;
                    if (!SaveBsDiagnosisTaskStateIfOwner(state))
                    {
                        Logger.Info("BS诊断重启恢复：状态已被新任务接管，跳过兼容性补写");
                        return;
                    }
                }
                Logger.Error("BS诊断重启恢复续跑：继续等待真实BS活动→缓冲→单包上传→收口");
                // Ownership is claimed before the run, so the run's owner checks pass and a new
                // push can still replace it.
                BsDiagnosisActiveTaskId = state.PushEntryId;
                BsDiagnosisGateActive = state.WantsTrace;
                // Awaited, unlike a fresh start, so the resume flag stays set until the task
                // finishes or is replaced.
                await RunBsDiagnosisTaskAsync(model, password, userId, specialInfo, state, protocol).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error("BS诊断任务重启恢复失败：" + ex.Message);
            }
            finally
            {
                Interlocked.Exchange(ref _bsDiagnosisResumeRunning, 0);
            }
        }

        /// <summary>
        /// BS 诊断任务标记文件路径（按账户隔离）
        /// </summary>
        internal static string GetBsDiagnosisTaskStatePath()
        {
            // The file sits in the current user's folder under the program folder, so each account
            // has its own pending task.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "BsDiagnosisTask.json");
        }

        /// <summary>
        /// 加密BS诊断状态
        /// </summary>
        private static byte[] EncryptBsDiagnosisState(string json)
        {
            // The key is the full 32-byte SHA-256 of the key seed, so AES-256 is used. The IV is
            // the first 16 bytes of the IV seed's hash, with the default CBC mode and PKCS7
            // padding.
            using (var sha = System.Security.Cryptography.SHA256.Create())
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(BsDiagnosisStateKeySeed));
                aes.IV = sha.ComputeHash(Encoding.UTF8.GetBytes(BsDiagnosisStateIvSeed)).AsSpan(0, 16).ToArray();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var source = Encoding.UTF8.GetBytes(json);
                    return encryptor.TransformFinalBlock(source, 0, source.Length);
                }
            }
        }

        /// <summary>
        /// 解密BS诊断状态
        /// </summary>
        private static string DecryptBsDiagnosisState(byte[] cipher)
        {
            // Must derive the same key and IV as the encrypt side. Wrong input throws, and
            // LoadBsDiagnosisTaskState turns that into "no task".
            using (var sha = System.Security.Cryptography.SHA256.Create())
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(BsDiagnosisStateKeySeed));
                aes.IV = sha.ComputeHash(Encoding.UTF8.GetBytes(BsDiagnosisStateIvSeed)).AsSpan(0, 16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// 在同一把锁内确认当前磁盘标记仍归本任务，成功才允许兼容性补写。
        /// </summary>
        internal static bool SaveBsDiagnosisTaskStateIfOwner(BsDiagnosisTaskState state)
        {
            // The load and the save happen under one lock, so no other task can take the file
            // between the check and the write.
            lock (BsDiagnosisStateSync)
            {
                var taskPath = GetBsDiagnosisTaskStatePath();
                var stored = LoadBsDiagnosisTaskState(taskPath);
                // A missing file or another task's PushEntryId gives false, and the caller treats
                // that as losing ownership.
                if (stored == null || !string.Equals(stored.PushEntryId, state.PushEntryId, StringComparison.Ordinal))
                {
                    return false;
                }
                SaveBsDiagnosisTaskState(state, taskPath);
                return true;
            }
        }

        /// <summary>
        /// 持久化BS诊断任务状态
        /// </summary>
        public static void SaveBsDiagnosisTaskState(BsDiagnosisTaskState state, string path)
        {
            // Takes no lock itself. Every caller in this class holds BsDiagnosisStateSync while
            // calling it.
            var json = JsonConvert.SerializeObject(state, Formatting.None);
            // Stored as the "BSDIAG1:" prefix followed by base64 ciphertext. The prefix lets the
            // loader reject any other content in the file.
            var content = BsDiagnosisStateFilePrefix + Convert.ToBase64String(EncryptBsDiagnosisState(json));
            // Written to a .tmp file first, so a crash during the write leaves the existing file
            // whole.
            var tempPath = path + ".tmp";
            // The encoding writes no byte-order mark, so the file text starts directly with the
            // prefix.
            File.WriteAllText(tempPath, content, new UTF8Encoding(false));
            if (File.Exists(path))
            {
                // 已存在时原子替换，避免标记短暂缺失
                File.Replace(tempPath, path, null);
            }
            else
            {
                // Used only when there is no file to replace. If the user folder does not exist,
                // the write above throws.
                File.Move(tempPath, path);
            }
        }

        /// <summary>
        /// 加载磁盘中保存的BS诊断状态
        /// </summary>
        public static BsDiagnosisTaskState LoadBsDiagnosisTaskState(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                var content = File.ReadAllText(path);
                // Empty content or a missing prefix counts as no task, so an unrecognised file
                // never runs as a task.
                if (string.IsNullOrWhiteSpace(content) || !content.StartsWith(BsDiagnosisStateFilePrefix, StringComparison.Ordinal))
                {
                    Logger.Error("BS诊断任务标记格式无法识别（按无任务处理）");
                    return null;
                }
                // Bad base64, a failed decrypt or bad JSON each throw here and are caught below as
                // "no task".
                var cipher = Convert.FromBase64String(content.Substring(BsDiagnosisStateFilePrefix.Length));
                var json = DecryptBsDiagnosisState(cipher);
                return JsonConvert.DeserializeObject<BsDiagnosisTaskState>(json);
            }
            catch (Exception ex)
            {
                Logger.Error("读取/解密BS诊断任务标记失败（按无任务处理）：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// BS诊断任务状态（持久化在账户目录，强制终止/断电/断网后重启续接）
        /// </summary>
        public sealed class BsDiagnosisTaskState
        {
            public string PushEntryId { get; set; }
            public string UploadUrl { get; set; }
            public string RsaExp { get; set; }
            public string RsaMod { get; set; }
            /// <summary>
            /// The push protocol as compact JSON, parsed again on resume for targetFile entries and
            /// the time window.
            /// </summary>
            public string ProtocolJson { get; set; }
            /// <summary>
            /// 是否按 BS 诊断任务处理（旧标记无此字段时为 null）
            /// </summary>
            public bool? ClassifiedAsBs { get; set; }
            /// <summary>
            /// Capture length in seconds, always set to a value between 60 and 86400 on a fresh
            /// start. A value of zero or less is filled in on resume.
            /// </summary>
            public int DurationSeconds { get; set; }
            public bool WantsTrace { get; set; }
            /// <summary>
            /// DateTime.MinValue means capture has not begun. Once set, it is never later than
            /// WrittenAt plus 48 hours.
            /// </summary>
            public DateTime Deadline { get; set; }
            /// <summary>
            /// True when this task owns the CopyData switch and must turn it off when it finishes.
            /// </summary>
            public bool SwitchWasOff { get; set; }
            /// <summary>
            /// Local time at which the file was first written for this task. It is never changed
            /// afterwards.
            /// </summary>
            public DateTime WrittenAt { get; set; }
        }

        /// <summary>
        /// 修改 DataCenter.xml 中 Debug.CopyDataXmlDump 的 enable 并落盘（enabled=true 开 / false 关）。
        /// 配置文件不存在时仅内存生效。
        /// </summary>
        public static void SetCopyDataXmlDumpConfigEnabled(bool enabled, string configPath = null)
        {
            try
            {
                // Without a path, the file is workspace\\DataCenter.xml under the program folder.
                string path = configPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "DataCenter.xml");
                if (!File.Exists(path))
                {
                    Logger.Error("DataCenter.xml 不存在，磁盘开关未持久化（仅内存生效）：" + path);
                    return;
                }
                var doc = XDocument.Load(path);
                // Missing Debug or CopyDataXmlDump elements are created, so the attribute can
                // always be written to an existing file.
                var debug = doc.Root?.Element("Debug");
                if (debug == null)
                {
                    debug = new XElement("Debug");
                    doc.Root.Add(debug);
                }
                var dump = debug.Element("CopyDataXmlDump");
                if (dump == null)
                {
                    dump = new XElement("CopyDataXmlDump");
                    debug.Add(dump);
                }
                // Written as lower-case "true" or "false" on the enable attribute.
                dump.SetAttributeValue("enable", enabled ? "true" : "false");
                // Saved to a .tmp file and swapped in with File.Replace, so the config is never
                // left half-written. Any failure is only logged, and callers keep the in-memory
                // value they set.
                var tempPath = path + ".tmp";
                doc.Save(tempPath);
                File.Replace(tempPath, path, null);
                Logger.Error($"DataCenter.xml 磁盘开关已写入 enable={enabled} path={path}");
            }
            catch (Exception ex)
            {
                Logger.Error($"DataCenter.xml 磁盘开关写入失败（enabled={enabled}）：{ex.Message}");
            }
        }

        /// <summary>
        /// 将协议指定的 targetFile 文件并入常规上传包（受常规包剩余预算限制）
        /// </summary>
        private static void AddTargetFilesIntoUploadZip(string zipPath, string password, JToken protocol)
        {
            // An empty list, either no targetFile or one that is not an array or object, leaves
            // the package unchanged.
            var targets = GetTargetFileItems(protocol);
            if (targets.Count == 0)
            {
                return;
            }
            if (!File.Exists(zipPath))
            {
                Logger.Error("targetFile 跳过：常规上传包不存在 " + zipPath);
                return;
            }
            try
            {
                var collectedCurUser = Helpers.GetCurUserName() ?? string.Empty;
                long collectedBytes;
                // Collects up to 24 MiB before the package size is known. The real limit is
                // checked below.
                var collectedFiles = CollectTargetFileEntries(targets, collectedCurUser, TargetFileBudgetBytes, out collectedBytes);
                // While a diagnosis gate is open, BsPointTrace files are left out because the
                // diagnosis task sends them itself.
                if (BsDiagnosisGateActive)
                {
                    // BS 诊断进行中：BsPointTrace 由诊断任务单独上传，常规包排除
                    int before = collectedFiles.Count;
                    collectedFiles = collectedFiles.Where(e => !IsBsPointTracePath(e.Key)).ToList();
                    if (collectedFiles.Count < before)
                    {
                        // Recalculated only when something was removed, since the bytes from the
                        // collection are still right otherwise.
                        collectedBytes = 0;
                        foreach (var kv in collectedFiles)
                        {
                            collectedBytes += new FileInfo(kv.Key).Length;
                        }
                    }
                }
                if (collectedFiles.Count == 0)
                {
                    return;
                }
                var zipBytes = new FileInfo(zipPath).Length;
                // For example, an 8 MiB package leaves min(24, 29 − 8) = 21 MiB. A package of 29
                // MiB or more leaves nothing.
                var remainBudget = Math.Min(TargetFileBudgetBytes, TargetFileUploadZipCeilingBytes - zipBytes);
                if (remainBudget <= 0)
                {
                    Logger.Error($"targetFile 收集跳过：常规包已达 {zipBytes / 1024}KB，无预算空间");
                    return;
                }
                // All or nothing: if the collected files exceed the space left, none are added.
                if (collectedBytes > remainBudget)
                {
                    Logger.Error($"targetFile 收集体积 {collectedBytes / 1024}KB 超常规包剩余预算 {remainBudget / 1024}KB，放弃并入");
                    return;
                }
                var tempZipPath = zipPath + ".targetfile.tmp";
                // Works on a copy, so a failure while adding leaves the original package as it
                // was.
                File.Copy(zipPath, tempZipPath, true);
                try
                {
                    using (ZipFile zip = new ZipFile(tempZipPath, Encoding.Default))
                    {
                        zip.Password = password;
                        foreach (var kv in collectedFiles)
                        {
                            try
                            {
                                zip.AddFile(kv.Key, kv.Value);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error("targetFile 添加失败：" + kv.Key + "，" + ex.Message);
                            }
                        }
                        zip.Save();
                    }
                    // Replaces the package only after the copy was saved. The temp file no longer
                    // exists afterwards, so the delete below does nothing on success.
                    File.Replace(tempZipPath, zipPath, null);
                }
                finally
                {
                    try
                    {
                        Weldalio.Util.WeldalioFileHelper.Delete(tempZipPath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("targetFile 临时包清理失败：" + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("targetFile 收集失败（不影响常规上传）：" + ex.Message);
            }
        }

        private static bool IsBsPointTracePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // Lower-cases the path and uses backslashes throughout, then looks for a whole
            // bspointtrace folder segment. "C:/App/BsPointTrace/s1/a.log" matches, while a file
            // named "bspointtrace.log" does not.
            var normalized = path.ToLowerInvariant().Replace('/', '\\');
            return normalized.Contains("\\" + "bspointtrace" + "\\") ||
                   normalized.EndsWith("\\" + "bspointtrace", StringComparison.Ordinal);
        }

        /// <summary>
        /// 获取协议中的指定 targetFile 列表（支持 taskInfo 下的数组或单个对象）
        /// </summary>
        private static JArray GetTargetFileItems(JToken protocol)
        {
            // Accepts an array or a single object under taskInfo.targetFile. Anything else,
            // including a missing taskInfo, gives an empty array.
            var node = protocol?["taskInfo"]?["targetFile"];
            if (node is JArray array)
            {
                return array;
            }
            if (node is JObject obj)
            {
                return new JArray(obj);
            }
            return new JArray();
        }

        /// <summary>
        /// 采集协议下发目标文件（带硬预算与流式枚举）
        /// </summary>
        private static List<KeyValuePair<string, string>> CollectTargetFileEntries(JArray targets, string curUser, long budgetBytes, out long usedBytes)
        {
            // A ".." segment in any raw entry empties the whole result, not just that entry.
            usedBytes = 0;
            foreach (var target in targets)
            {
                var raw = target?["filePath"]?.ToString();
                if (!string.IsNullOrWhiteSpace(raw))
                {
                    var trapped = raw.ToLowerInvariant().Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Contains("..");
                    if (trapped)
                    {
                        return new List<KeyValuePair<string, string>>();
                    }
                }
            }
            // Relative patterns start from the program folder with its trailing separator removed.
            var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            // 收集候选文件
            var candidates = new List<string>();
            var collected = new List<FileInfo>();
            // Compares full paths ignoring case, so a file matched by several patterns is
            // collected once.
            var addedSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var target in targets)
            {
                // Placeholders are replaced before the checks below, so the checks see the final
                // path.
                var pattern = NormalizeTargetFilePattern(target?["filePath"]?.ToString(), curUser);
                if (string.IsNullOrEmpty(pattern))
                {
                    continue;
                }
                var patternSegments = pattern.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                var ruleUnboundedAll = patternSegments.All(segmentText => segmentText == "**");
                if (ruleUnboundedAll)
                {
                    Logger.Error("targetFile 拒绝整包 ** 配置（体积过大），跳过该条");
                    continue;
                }
                // Checked again after placeholder replacement, because the replaced text can add
                // segments.
                var escapesRoot = patternSegments.Any(segmentText => segmentText == "..");
                if (escapesRoot)
                {
                    continue;
                }
                candidates.Add(pattern);
                // Each pattern adds to the shared list until the 5000-candidate cap is reached.
                CollectTargetFilePattern(pattern, baseDir, budgetBytes, collected, addedSet);
            }
            // 按最新优先在预算内选取
            var entries = new List<KeyValuePair<string, string>>();
            // Candidates from all patterns are merged and taken newest first, up to 2000 files.
            foreach (var file in collected.OrderByDescending(f => f.LastWriteTime))
            {
                if (entries.Count >= TargetFileMaxFileCount)
                {
                    break;
                }
                // As in AddFilesWithBudget, a file that does not fit is skipped and the loop goes
                // on, so smaller files can still fill the budget.
                if (file.Length > budgetBytes - usedBytes)
                {
                    continue;
                }
                // The zip folder is taken relative to the program folder or the install root.
                entries.Add(new KeyValuePair<string, string>(file.FullName, GetZipRelativeDirectory(file.FullName, baseDir)));
                usedBytes += file.Length;
            }
            return entries;
        }

        /// <summary>
        /// 计算文件在压缩包内的相对目录
        /// </summary>
        private static string GetZipRelativeDirectory(string fullPath, string baseDir)
        {
            var dirName = Path.GetDirectoryName(fullPath);
            if (string.IsNullOrEmpty(dirName))
            {
                return string.Empty;
            }
            // The program folder is tried before the install root. A file in C:\\P\\App\\logs gets
            // "logs", one in C:\\P\\Other gets "Other", and one directly in C:\\P\\App gets "App"
            // from the install root.
            foreach (var root in new[] { baseDir, GetInstallRootDirectory() })
            {
                if (!string.IsNullOrEmpty(root) && dirName.Length > root.Length &&
                    dirName.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    // Backslashes become '/' for the zip entry folder.
                    return dirName.Substring(root.Length).TrimStart('\\', '/').Replace('\\', '/');
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 规范化 targetFile 路径
        /// </summary>
        private static string NormalizeTargetFilePattern(string pattern, string curUser)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return string.Empty;
            }
            // __USERNAME__ is replaced with exact case, and __INSTALLROOT__ ignoring case. The
            // evaluator inserts the root as written, so characters such as '$' in it are not read
            // as substitution syntax.
            var installRoot = GetInstallRootDirectory();
            // net48's string.Replace has no comparison argument: the case-blind replace is a regex one.
            var text = System.Text.RegularExpressions.Regex.Replace(pattern.Trim().Replace("__USERNAME__", curUser),
                "__INSTALLROOT__", _ => installRoot, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Leading "..." runs are removed repeatedly, so "......x" becomes "x".
            while (text.StartsWith("...", StringComparison.Ordinal)) { text = text.Substring(3); }
            // Trailing separators are trimmed so the last segment is a name or a wildcard, not
            // empty.
            return text.TrimEnd('\\', '/');
        }

        /// <summary>
        /// 安装根目录（程序目录的上一级）
        /// </summary>
        private static string GetInstallRootDirectory()
        {
            // The parent of the program folder is the install root, so the program folder is one
            // subtree of it.
            var instDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            return Path.GetDirectoryName(instDir) ?? string.Empty;
        }

        /// <summary>
        /// targetFile 路径解析
        /// </summary>
        private static void CollectTargetFilePattern(string pattern, string baseDir, long budgetBytes, List<FileInfo> collected, HashSet<string> addedSet)
        {
            // "." and ".." segments are dropped, so walking never climbs above the starting
            // folder.
            var segments = pattern.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(segmentText => segmentText != "." && segmentText != "..").ToArray();
            if (segments.Length == 0)
            {
                return;
            }
            var startDir = baseDir;
            // A rooted pattern must start with a drive such as "D:". "D:\\Logs\\*.txt" starts at
            // "D:\\" with segments ["Logs", "*.txt"]. Other rooted forms are ignored.
            if (Path.IsPathRooted(pattern))
            {
                var drive = segments[0];
                if (drive.Length != 2 || drive[1] != ':')
                {
                    return;
                }
                startDir = drive + "\\";
                segments = segments.Skip(1).ToArray();
                if (segments.Length == 0)
                {
                    return;
                }
            }
            // Files found anywhere are still checked against the allowed roots in TryCollectFile.
            WalkTargetSegments(startDir, segments, 0, budgetBytes, collected, addedSet);
        }

        /// <summary>
        /// targetFile 路径遍历（流式枚举）
        /// </summary>
        private static void WalkTargetSegments(string dir, string[] segments, int index, long budgetBytes, List<FileInfo> collected, HashSet<string> addedSet)
        {
            // Every level returns once the shared 5000-candidate cap is reached.
            if (collected.Count >= TargetFileMaxCandidateCount)
            {
                return;
            }
            var segment = segments[index];
            var isLast = index == segments.Length - 1;
            try
            {
                if (segment == "**")
                {
                    if (isLast)
                    {
                        AddDirectoryRecursive(dir, budgetBytes, collected, addedSet);
                        return;
                    }
                    WalkTargetSegments(dir, segments, index + 1, budgetBytes, collected, addedSet);
                    if (collected.Count >= TargetFileMaxCandidateCount)
                    {
                        return;
                    }
                    try
                    {
                        // All descendant folders are listed at once. A failure here is logged, but
                        // matches already made at this folder are kept.
                        foreach (var sub in new DirectoryInfo(dir).GetDirectories("*", SearchOption.AllDirectories))
                        {
                            WalkTargetSegments(sub.FullName, segments, index + 1, budgetBytes, collected, addedSet);
                            if (collected.Count >= TargetFileMaxCandidateCount)
                            {
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("targetFile 递归枚举失败：" + dir + "，" + ex.Message);
                    }
                    return;
                }
                // A wildcard segment matches files when it is last and folders otherwise, both in
                // this folder only.
                if (segment.IndexOfAny(new[] { '*', '?' }) >= 0)
                {
                    if (isLast)
                    {
                        foreach (var f in new DirectoryInfo(dir).GetFiles(segment))
                        {
                            TryCollectFile(f, budgetBytes, collected, addedSet);
                        }
                    }
                    else
                    {
                        foreach (var sub in new DirectoryInfo(dir).GetDirectories(segment))
                        {
                            WalkTargetSegments(sub.FullName, segments, index + 1, budgetBytes, collected, addedSet);
                        }
                    }
                    return;
                }
                // A literal last segment may name a file or a folder. A folder is collected with
                // everything below it.
                if (isLast)
                {
                    var filePath = Path.Combine(dir, segment);
                    if (File.Exists(filePath))
                    {
                        TryCollectFile(new FileInfo(filePath), budgetBytes, collected, addedSet);
                    }
                    else if (Directory.Exists(filePath))
                    {
                        AddDirectoryRecursive(filePath, budgetBytes, collected, addedSet);
                    }
                    return;
                }
                // A literal middle segment is followed only if that folder exists. Otherwise the
                // pattern yields nothing.
                var nextDir = Path.Combine(dir, segment);
                if (Directory.Exists(nextDir))
                {
                    WalkTargetSegments(nextDir, segments, index + 1, budgetBytes, collected, addedSet);
                }
            }
            catch (Exception ex)
            {
                // Errors are caught at each level, so a failure in one branch does not stop its
                // sibling branches.
                Logger.Error("targetFile 枚举失败：" + dir + "\\" + segment + "，" + ex.Message);
            }
        }

        /// <summary>
        /// targetFile 递归收集文件
        /// </summary>
        private static void AddDirectoryRecursive(string directory, long budgetBytes, List<FileInfo> collected, HashSet<string> addedSet)
        {
            try
            {
                // The whole tree is listed first, and the cap is checked before each file is
                // added.
                foreach (var file in new DirectoryInfo(directory).GetFiles("*", SearchOption.AllDirectories))
                {
                    if (collected.Count >= TargetFileMaxCandidateCount)
                    {
                        return;
                    }
                    TryCollectFile(file, budgetBytes, collected, addedSet);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("targetFile 递归枚举失败：" + directory + "，" + ex.Message);
            }
        }

        /// <summary>
        /// targetFile 收集单个文件（去重）
        /// </summary>
        private static void TryCollectFile(FileInfo file, long budgetBytes, List<FileInfo> collected, HashSet<string> addedSet)
        {
            // Files over 10 MiB, or larger than the whole budget, are never candidates.
            if (collected.Count >= TargetFileMaxCandidateCount || file.Length > TargetFileMaxSingleFileBytes || file.Length > budgetBytes)
            {
                return;
            }
            // Matches reached through a drive-rooted pattern outside both roots are dropped here.
            if (!IsPathWithinAllowedTargetRoots(file.FullName))
            {
                return;
            }
            // HashSet.Add returns false for a path already present, so duplicates are not added.
            if (addedSet.Add(file.FullName))
            {
                collected.Add(file);
            }
        }

        /// <summary>
        /// 判断目标文件路径是否在安装根或程序根目录树下
        /// </summary>
        private static bool IsPathWithinAllowedTargetRoots(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                return false;
            }
            // GetFullPath resolves the path, and a separator is appended so "C:\\P\\AppX" is not
            // counted as inside "C:\\P\\App".
            var target = Path.GetFullPath(fullPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            // The program folder lies inside the install root, so in practice the install root
            // tree decides.
            foreach (var root in new[] { AppDomain.CurrentDomain.BaseDirectory, GetInstallRootDirectory() })
            {
                if (string.IsNullOrWhiteSpace(root))
                {
                    continue;
                }
                var rootFull = Path.GetFullPath(root).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                if (target.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 常规回捞上传串行化
        /// </summary>
        private static readonly SemaphoreSlim _ordinaryUploadSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Ordinary uploads run one after another. A second caller waits, while a second BS upload
        /// gives up at once.
        /// </summary>
        private static async Task UploadLogsAsync(LogNotificationModel model, string password, string userId, string specialInfo, JToken protocol)
        {
            await _ordinaryUploadSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                await UploadLogsCoreAsync(model, password, userId, specialInfo, protocol).ConfigureAwait(false);
            }
            finally
            {
                _ordinaryUploadSemaphore.Release();
            }
        }

        private static async Task UploadLogsCoreAsync(LogNotificationModel model, string password, string userId, string specialInfo, JToken protocol)
        {
            var curUserName = Helpers.GetCurUserName();
            var tempPath = Path.GetTempPath();
            // The same temp folder for this exe version is used by every ordinary upload, which is
            // why these uploads must not overlap.
            var filePath = tempPath + "\\Weldalio\\WeldalioB2C\\" + AppHelpers.GetExeVersion()+ "\\temp\\";
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            // zippath is the intermediate archive of collected logs. filePathName is the
            // password-protected package that gets posted.
            var zippath = filePath + curUserName + "_" + userId + ".zip";
            var filePathName = filePath + curUserName + string.Format("_{0}_{1}", userId, new Random().Next(10000, 99999)) + ".zip";

            // Watchers are set up before the four debugger commands run, so the wait loop below
            // can follow the files they write.
            var sessionPath =   Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempPath,"SessionState*.txt");
            var passPortPath =  Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempPath,"PassPort*.txt");
            var pushJobPath =   Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempPath,"PushJob*.txt");
            var hardPath =      Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempPath,"Hard*.txt");
            var softPath =      Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempPath,"Soft*.txt");
            WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE2", true);
            WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE4", true);
            WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE7", true);
            WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE10", true);

            // 等待文件监视结束，最长 2 秒
            var startTime = DateTime.Now;
            // Polls every 20 ms until all five watchers stop raising events, for at most 2 s.
            while (sessionPath.EnableRaisingEvents || passPortPath.EnableRaisingEvents ||
                   pushJobPath.EnableRaisingEvents || hardPath.EnableRaisingEvents ||
                   softPath.EnableRaisingEvents)
            {
                await Task.Delay(20);
                if ((DateTime.Now - startTime).TotalSeconds >= 2)
                {
                    break;
                }
            }

            var allFiles = Weldalio.Sdk.Util.WeldalioFileHelper.GetFiles();
            // With 8 or more files, only names containing one of the priority words are kept, plus
            // the first three of the others after sorting by FileCompareCreationTime. Fewer than 8
            // files are all kept. Name matching is case-sensitive.
            if (allFiles.Count >= 8)
            {
                var priorityFiles = new List<FileInfo>();
                var recentFiles = new List<FileInfo>();

                foreach (var file in allFiles)
                {
                    var name = file.Name;
                    if (name.Contains("PassPort") || name.Contains("SessionState")
                        || name.Contains("PushJob") || name.Contains("Hard")
                        || name.Contains("Soft") || name.Contains("BRATENOR"))
                    {
                        priorityFiles.Add(file);
                    }
                    else
                    {
                        recentFiles.Add(file);
                    }
                }

                FileCompareCreationTime fileCompareCreationTime = new FileCompareCreationTime();
                recentFiles.Sort(fileCompareCreationTime);
                for (int i = 0; i < 3 && i < recentFiles.Count; i++)
                {
                    priorityFiles.Add(recentFiles[i]);
                }
                allFiles = priorityFiles;
            }
            var files = new List<FileInfo>();
            foreach (var file in allFiles)
            {
                // 超过58MB的文件不要
                var size = file.Length / 1024 / 1024;
                if (size <= 58)
                {
                    files.Add(file);
                }
            }
            // Entries use the bare file name, so the archive has no folder structure.
            using (FileStream zipStream = new FileStream(zippath, FileMode.Create))
            {
                using ( ZipArchive zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    foreach (FileInfo file in files)
                    {
                        // 添加压缩文件 到压缩包
                        if (file != null && File.Exists(file.FullName))
                        {
                            string fullpath = file.FullName;
                            string name = file.Name;
                            zipArchive.CreateEntryFromFile(fullpath, name);
                            // 删除刚刚复制的文件 因为这文件被锁住的情况下 无法创建压缩包
                            if (name.Contains("copy"))
                            {
                                // Files whose name contains "copy" are deleted once they are in
                                // the archive.
                                Weldalio.Util.WeldalioFileHelper.Delete(fullpath);
                            }
                        }
                    }
                }
            }
            var zipDir = filePath;
            var zipName = zippath;
            var specialInfoPathName = "SpecialInfo_" + userId + ".txt";
            var boundaryString = "---Boundary" + DateTime.Now.Ticks.ToString("x");
            // Ordinary uploads use a fresh client with cookies off, so the secretKey header is the
            // only Cookie sent.
            using (HttpClient uploadClient = new HttpClient(new HttpClientHandler { UseCookies = false }))
            using (MultipartFormDataContent content = new MultipartFormDataContent(boundaryString))
            {
                content.Headers.Remove("Content-Type");
                content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data;boundary=" + boundaryString);
                //"Cookie", "secretKey=xxxxxx"密钥key
                content.Headers.TryAddWithoutValidation("Cookie", "secretKey=" + model.Password);
                // 压缩包加入lumi目录日志
                var lumiZipFiles = CreateLumiZipFiles(filePath, userId);
                // Does nothing if filePathName already exists. The archive built above is in
                // zipDir and is picked up by CompressFile.
                CompressFile(password, zipDir, filePathName, specialInfo, specialInfoPathName, lumiZipFiles);
                // 并入协议指定的 targetFile 文件
                AddTargetFilesIntoUploadZip(filePathName, password, protocol);
                // The 30 MiB check runs after the targetFile merge, so it applies to the final
                // package.
                var status = CheckFileStatus(filePathName);
                // On a compression failure, only the status is sent, and the response is not
                // checked.
                if (status == "Fail:Compress File Fail!")
                {
                    // 压缩失败：只上报状态，不附文件
                    content.Add(new StringContent(model.PushEntryId), "pushEntryId");
                    content.Add(new StringContent(status), "msg");
                    var result = await uploadClient.PostAsyncWithLog(model.UploadUrl, content);
                    result?.Dispose();
                    return;
                }
                else
                {
                    var fStream = File.Open(filePathName, FileMode.Open, FileAccess.Read);
                    // A package over 30 MiB is opened but not attached, and the msg field tells
                    // the server why.
                    if (status == "Success!")
                    {
                        // The uploaded name differs from the local name: "LogFile_" plus userId
                        // and a new random suffix.
                        content.Add(
                            new StreamContent(fStream, (int)fStream.Length),
                            "\"file\"",
                            "LogFile_" + userId + string.Format("_{0}.zip", new Random().Next(10000, 99999)));
                    }
                    content.Add(new StringContent(model.PushEntryId), "pushEntryId");
                    content.Add(new StringContent(status), "msg");

                    // The response is read but its status is not checked, so an ordinary upload is
                    // never retried.
                    using (var result = await uploadClient.PostAsyncWithLog(model.UploadUrl, content))
                    {
                        var responseBody = await result.Content.ReadAsStringAsync();
                        fStream.Close();
                    }
                }
            }
            // Removes the working files one by one. The final folder delete does not recurse, so
            // it fails and is logged if anything else is left.
            try
            {
                Weldalio.Util.WeldalioFileHelper.Delete(zippath);
                Weldalio.Util.WeldalioFileHelper.Delete(Path.Combine(zipDir, specialInfoPathName));
                Weldalio.Util.WeldalioFileHelper.Delete(filePathName);
                Weldalio.Util.WeldalioFileHelper.Delete(Path.Combine(zipDir, "lumi-logs.zip"));
                Weldalio.Util.WeldalioFileHelper.Delete(Path.Combine(zipDir, "lumi-" + userId + "-logs.zip"));
                if (Directory.Exists(filePath))
                {
                    Directory.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("删除文件错误" + ex.Message);
            }
        }

        private static List<string> CreateLumiZipFiles(string zipPath, string userId)
        {
            var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var zipFiles = new List<string>();
            // Shared lumi logs are limited to files written in the last three days. The per-user
            // folder below takes all files.
            zipFiles.Add(CreateSingleLumiZip(Path.Combine(userProfile, "lumi", "logs"), Path.Combine(zipPath, "lumi-logs.zip"), true));
            zipFiles.Add(CreateSingleLumiZip(
                Path.Combine(userProfile, "lumi", "users", "user_" + userId, "logs"),
                Path.Combine(zipPath, "lumi-" + userId + "-logs.zip"),
                false));
            // Both slots are always present, with an empty string where no zip was made.
            return zipFiles;
        }

        private static string CreateSingleLumiZip(string sourceDir, string zipFullName, bool recentDaysOnly)
        {
            try
            {
                if (!Directory.Exists(sourceDir))
                {
                    Logger.Info("LogNotification: lumi源目录不存在，跳过 sourceDir=[" + sourceDir + "]");
                    return string.Empty;
                }
                // Computed once, so every file is compared with the same cut-off three days before
                // now.
                var minTime = DateTime.Now.AddDays(-3);
                // These inner zips have no password. They are later stored inside the protected
                // package.
                using (ZipFile zip = new ZipFile(zipFullName, Encoding.Default))
                {
                    int added = 0;
                    // Only top-level files are taken; subfolders are ignored.
                    foreach (var file in new DirectoryInfo(sourceDir).GetFiles())
                    {
                        if (recentDaysOnly && file.LastWriteTime < minTime)
                        {
                            continue;
                        }
                        zip.AddFile(file.FullName, "");
                        added++;
                    }
                    zip.Save();
                }
                // Returns the path only if a file was written, so callers can add it without
                // checking again.
                return File.Exists(zipFullName) ? zipFullName : string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error("创建lumi压缩包失败，源目录：" + sourceDir + "，错误：" + ex.Message);
                return string.Empty;
            }
        }
        private static string CheckFileStatus(string filePathName)
        {
            // Returns one of three fixed strings. Callers compare them exactly, so the texts must
            // not change.
            if (!File.Exists(filePathName))
            {
                return "Fail:Compress File Fail!";
            }
            var file = new FileInfo(filePathName);
            // The limit is 30 MiB, inclusive: exactly 31457280 bytes still passes.
            if (file.Length <= 31457280)
            {
                return "Success!";
            }
            return "Fail:Compress File Larger Than 30MB!";
        }

        private static void CompressFile(string password, string filePath, string filePathName, string specialInfo, string specialInfoName, List<string> lumiZipFiles)
        {
            // An existing package is left as is, and SpecialInfo is not rewritten either.
            if (File.Exists(filePathName))
            {
                return;
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(filePath);
            // Lists the temp folder's top-level files before SpecialInfo is written, so the first
            // listing does not include it.
            var files = directoryInfo.GetFiles();
            List<string> fileNames = new List<string>();
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file.FullName);
                var skip = false;
                // The lumi zips are left out here because they are added below as whole entries by
                // name.
                foreach (var lumiZipFile in lumiZipFiles)
                {
                    if (Path.GetFileName(lumiZipFile) == fileName)
                    {
                        skip = true;
                        break;
                    }
                }
                if (!skip)
                {
                    fileNames.Add(file.Name);
                }
            }
            CreateSpecialInfo(specialInfo, Path.Combine(filePath, specialInfoName));
            using (ZipFile zip = new ZipFile(filePathName, Encoding.Default))
            {
                zip.Password = password;
                // AddFiles gets bare names, so the process working folder is switched to the temp
                // folder and switched back after.
                var path = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(filePath);
                // Fewer than four names are all added. Otherwise only the last three in listing
                // order are kept, so five names keep indices 2, 3 and 4.
                if (fileNames.Count < 4)
                {
                    zip.AddFiles(fileNames);
                }
                else
                {
                    List<string> nameList = new List<string>();
                    nameList.Add(fileNames[fileNames.Count - 3]);
                    nameList.Add(fileNames[fileNames.Count - 2]);
                    nameList.Add(fileNames[fileNames.Count - 1]);
                    zip.AddFiles(nameList);
                }
                // SpecialInfo is added by bare name while the working folder is still the temp
                // folder.
                zip.AddFile(specialInfoName);
                Directory.SetCurrentDirectory(path);
                foreach (var lumiZipFile in lumiZipFiles)
                {
                    if (!string.IsNullOrEmpty(lumiZipFile) && File.Exists(lumiZipFile))
                    {
                        try
                        {
                            // Each lumi zip is read into memory and stored under its own file name
                            // at the zip root.
                            zip.AddEntry(Path.GetFileName(lumiZipFile), File.ReadAllBytes(lumiZipFile));
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("添加lumi压缩包失败：" + lumiZipFile + "，" + ex.Message);
                        }
                    }
                }
                // Saves only if no file has appeared at that path meanwhile.
                if (!File.Exists(filePathName))
                {
                    zip.Save();
                }
            }
        }
        private static void CreateSpecialInfo(string specialInfo, string specialInfoPathName)
        {
            // Creates or overwrites the file, and writes the text in Encoding.Default with no
            // byte-order mark.
            var fileS = new System.IO.FileStream(specialInfoPathName, System.IO.FileMode.Create);
            var array = Encoding.Default.GetBytes(specialInfo);
            fileS.Write(array, 0, array.Length);
            fileS.Flush();
            fileS.Close();
        }

        private static string GenerateRetrievalPassword()
        {
            // Sixteen random bytes become 32 lower-case hex characters. For example, byte 0x0A
            // becomes "0a".
            var bytes = new byte[16];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }

        private static string EncryptPassword(LogNotificationModel model, string password)
        {
            // Exponent and modulus arrive as hex strings from the push or from the saved task
            // state.
            RSAParameters paraPublic = new RSAParameters
            {
                Exponent = FromHex(model.RsaExp),
                Modulus = FromHex(model.RsaMod)
            };
            using (RSACryptoServiceProvider pubRsa = new RSACryptoServiceProvider())
            {
                pubRsa.ImportParameters(paraPublic);
                // false selects PKCS#1 v1.5 padding. The result is base64 of the ciphertext, as
                // long as the modulus.
                return Convert.ToBase64String(pubRsa.Encrypt(Encoding.UTF8.GetBytes(password), false));
            }
        }

        private static byte[] FromHex(string hex)
        {
            // Null or empty gives an empty array, so a missing key makes ImportParameters or
            // Encrypt fail, which the callers catch.
            if (string.IsNullOrEmpty(hex))
                return new byte[0];

            // An odd length gets a leading "0": "10001" becomes "010001" and then bytes 01 00 01.
            if (hex.Length % 2 != 0)
            {
                hex = hex.Insert(0, "0");
            }

            var result = new List<byte>();

            for (var i = 0; i < hex.Length; i += 2)
            {
                // Reads two characters per byte. A non-hex character makes Convert.ToByte throw a
                // FormatException.
                result.Add(Convert.ToByte(hex.Substring(i, 2), 16));
            }

            return result.ToArray();
        }
    }
}
