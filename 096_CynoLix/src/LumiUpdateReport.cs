using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace CynoLix
{
    /// <summary>
    /// Lumi 插件一次安装/更新的遥测：每次 Report 记下当前阶段和状态，
    /// 排队到 FlushAsync 时统一上报 ELK（同一个 UpdateId 串起一次更新的各阶段）。
    /// </summary>
    public class LumiUpdateReport
    {
        private static readonly List<string> Pending = new List<string>();

        /// <summary>来源：client_install / client_upgrade / plugin_update / repair</summary>
        public string Source { get; set; }
        public string UserId { get; set; }
        public string ClientVersion { get; set; }
        public string OldVersion { get; set; }
        public string NewVersion { get; set; }
        /// <summary>阶段：check / config / download / verify / extract / deploy / write_ready / prepare ...</summary>
        public string Stage { get; set; }
        public string UpdateId { get; set; } = Guid.NewGuid().ToString("N");
        public string ErrorType { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>安装包来源：download（下载）或 bundled（安装包内置）</summary>
        public string PackageSource { get; set; } = "download";
        public long StartedUtcTicks { get; } = DateTime.UtcNow.Ticks;

        /// <summary>
        /// 记录当前阶段的状态（started / completed / failed / skipped / cancelled / success / ready）
        /// </summary>
        public void Report(string status)
        {
            var record = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["updateId"] = UpdateId, ["source"] = Source, ["stage"] = Stage, ["status"] = status,
                ["userId"] = UserId, ["clientVersion"] = ClientVersion, ["oldVersion"] = OldVersion,
                ["newVersion"] = NewVersion, ["packageSource"] = PackageSource, ["errorType"] = ErrorType,
                ["errorMessage"] = ErrorMessage, ["elapsedMs"] = (DateTime.UtcNow.Ticks - StartedUtcTicks) / TimeSpan.TicksPerMillisecond
            });
            Helps.OutPut("[LumiUpdateReport] " + record);
            lock (Pending)
            {
                Pending.Add(record);
            }
        }

        /// <summary>
        /// 上报并清空排队的记录
        /// </summary>
        public static async Task FlushAsync()
        {
            string[] records;
            lock (Pending)
            {
                records = Pending.ToArray();
                Pending.Clear();
            }
            foreach (var record in records)
            {
                await Helps.PostToElk(ElkIds.WeldalioB2CRunUpdateId, "1", "LumiUpdate", "lumi", record, Helps.CurrentUserId);
            }
        }

        /// <summary>
        /// 程序文件的文件版本号，文件不存在时为 null
        /// </summary>
        public static string FileVersion(string path)
        {
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion : null;
        }
    }
}
