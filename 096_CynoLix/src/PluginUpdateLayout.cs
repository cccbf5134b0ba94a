/*
 * Updates optional plugins that sit beside a program's bin directory, then ends the process with
 * an exit code. The constructor reads command-line options and runs StartAsync synchronously.
 * StartAsync reads the local addon_installed.json and fetches the server's addon list.
 * GetNeedUpdateAddons picks what to replace, UpdateAddonAsync downloads, checks MD5 and extracts
 * each pick, and SaveInstalledAddonsConfig records the successes. Ordinary plugins go straight
 * into their target folder after the old one is backed up. Lumi is only staged in a temporary
 * folder with a ready marker. One shared LumiUpdateReport collects Lumi's stage and error details
 * for the whole run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;

namespace CynoLix
{
    /// <summary>
    /// 可选插件更新处理器
    /// 根据后台配置和本地 addon_installed.json 对比，自动更新 Lumi(录屏) 等可选插件
    /// 
    /// 安装目录布局:
    ///   安装根目录\
    ///     ├── bin\              ← 主程序（addon_installed.json 所在目录）
    ///     └── 插件目录\          ← 与 bin 平级，按插件 TargetFolder 独立存放
    /// 
    /// Lumi 仅做解压 + 更新标记文件写入，切换由 Lumi 端完成。
    /// </summary>
    public class PluginUpdateLayout
    {
        /// <summary>
        /// 用户安装目录下的bin路径
        /// </summary>
        private readonly string _userBinDir;
        /// <summary>
        /// HTTP客户端
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Exit code handed to Environment.Exit: 0 when every picked update succeeds or nothing
        /// applies, 1 when an update fails or a forced repair finds nothing to install, 2 when
        /// StartAsync throws.
        /// </summary>
        private int _exitCode;

        /// <summary>是否跳过生成 lumi_upgrade.txt（来自命令行参数 SkipLumiUpgradeDescription）</summary>
        private bool _skipLumiUpgradeDescription;

        /// <summary>是否强制修复安装 Lumi。</summary>
        private readonly bool _forceLumiRepair;
        private readonly string _clientVersion;
        /// <summary>
        /// Single report object for the whole run; only the config callback, the top-level outcomes
        /// and Lumi's own update steps write to it, so ordinary plugins leave it untouched inside
        /// UpdateAddonAsync and DownloadAsync.
        /// </summary>
        private readonly LumiUpdateReport _report = new LumiUpdateReport();

        public PluginUpdateLayout(string[] args)
        {
            // Logging is set up before any argument is checked, in a temp subfolder per product id
            // and executable version, so a bad argument is still logged.
            Helps.InitLoger(Path.Combine(Path.GetTempPath(), ProductInfo.Current.ProductId, Helps.GetExeVersion()), "PluginUpdateLogger.txt");
            Helps.OutPut("******** PluginUpdateLayout ********", Array.Empty<object>());

            var commandLineArgs = new CommandLineArgs(args);
            foreach (var key in commandLineArgs.Keys)
            {
                Helps.OutPut("args:" + key + "=" + commandLineArgs[key], Array.Empty<object>());
            }

            // Without an existing bin directory nothing can be located, so the process exits with
            // code 0 here and no update or report runs.
            if (!commandLineArgs.ContainsKey("UserBinDir") || !Directory.Exists(commandLineArgs["UserBinDir"]))
            {
                Helps.OutPut("缺少UserBinDir参数或目录不存在", Array.Empty<object>());
                Environment.Exit(0);
                return;
            }

            // Trailing backslashes are trimmed so Directory.GetParent yields the install root:
            // D:\App\bin\ becomes D:\App\bin, whose parent is D:\App, while the untrimmed path
            // would give D:\App\bin.
            _userBinDir = commandLineArgs["UserBinDir"].TrimEnd('\\');
            // The key's presence alone turns skipping on; its value is never read.
            _skipLumiUpgradeDescription = commandLineArgs.ContainsKey("SkipLumiUpgradeDescription");
            // Repair is on only when the value parses as boolean true, such as "true" or "True"; a
            // missing, unparsable or false value leaves it off.
            _forceLumiRepair = (commandLineArgs.ContainsKey("ForceLumiRepair")
                && bool.TryParse(commandLineArgs["ForceLumiRepair"], out bool forceRepair)) && forceRepair;
            Helps.OutPut($"是否跳过生成升级说明：{_skipLumiUpgradeDescription}", Array.Empty<object>());
            // A missing ClientVersion stays null and is passed to the config request as null.
            _clientVersion = commandLineArgs.ContainsKey("ClientVersion")
                ? commandLineArgs["ClientVersion"] : null;
            Helps.OutPut("客户端版本号：" + (string.IsNullOrWhiteSpace(_clientVersion)
                    ? "未传，使用升级程序自身版本" : _clientVersion), Array.Empty<object>());
            if (commandLineArgs.ContainsKey("UserId"))
            {
                Helps.CurrentUserId = commandLineArgs["UserId"];
            }
            // Forced repair overrides any LumiUpdateSource value; with neither present, the source
            // is "plugin_update".
            _report.Source = _forceLumiRepair ? "repair"
                : (commandLineArgs.ContainsKey("LumiUpdateSource")
                    ? commandLineArgs["LumiUpdateSource"] : "plugin_update");
            if (commandLineArgs.ContainsKey("LumiUpdateId"))
            {
                _report.UpdateId = commandLineArgs["LumiUpdateId"];
            }
            _report.ClientVersion = _clientVersion;
            _report.UserId = Helps.CurrentUserId;
            // The pre-update Lumi version is read from lumi\Lumi.exe under the install root, a
            // fixed path that does not depend on any TargetFolder from the server.
            _report.OldVersion = LumiUpdateReport.FileVersion(Path.Combine(
                Directory.GetParent(_userBinDir)!.FullName, "lumi", "Lumi.exe"));

            _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            // The whole update runs inside the constructor; StartAsync's finally block calls
            // Environment.Exit, so this call never returns to the caller.
            StartAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// 启动更新流程
        /// </summary>
        private async Task StartAsync()
        {
            try
            {
                // A missing or unreadable local file yields an empty list, which makes every
                // server addon a candidate further down.
                var localInstalled = ReadLocalInstalledAddons();
                Helps.OutPut($"本地已安装 {localInstalled.Count} 个插件", Array.Empty<object>());

                // A Skip install mode is honoured only on ordinary runs; a forced repair ignores
                // it.
                if (!_forceLumiRepair && AddonConfigService.GetInstallMode() == "Skip")
                {
                    _report.ErrorType = "ConfigSkip";
                    _report.Report("skipped");
                    Helps.OutPut("config.ini中installMode=Skip，跳过", Array.Empty<object>());
                    return;
                }

                var configService = new AddonConfigService();
                var userInstallDir = Directory.GetParent(_userBinDir)!.FullName;

                // The callback reports the config stage: completed on success, skipped when the
                // error type is SystemNotSupported, failed otherwise.
                var availableAddons = await configService.GetAddonResourcesAsync(result =>
                {
                    _report.Stage = "config";
                    _report.ErrorType = result.ErrorType.ToString();
                    _report.ErrorMessage = result.ErrorMessage;
                    _report.Report(result.IsSuccess
                        ? "completed" : result.ErrorType == AddonConfigErrorType.SystemNotSupported
                            ? "skipped" : "failed");
                    return Task.CompletedTask;
                }, _clientVersion, false, null);
                // An empty server list counts as a failure (exit 1) only for a forced repair,
                // since that run then has no Lumi to install.
                if (availableAddons.Count == 0)
                {
                    if (_forceLumiRepair)
                    {
                        _exitCode = 1;
                    }
                    _report.ErrorType = "NoAvailableAddons";
                    _report.Report("skipped");
                    Helps.OutPut("后台配置为空，跳过", Array.Empty<object>());
                    return;
                }

                var needUpdateAddons = GetNeedUpdateAddons(localInstalled, availableAddons);
                // For a forced repair, an empty result means the server list held no lumi entry.
                if (needUpdateAddons.Count == 0)
                {
                    if (_forceLumiRepair)
                    {
                        _exitCode = 1;
                    }
                    _report.Stage = "check";
                    _report.ErrorType = "NoUpdateRequired";
                    _report.Report("skipped");
                    Helps.OutPut("所有插件已是最新，无需更新", Array.Empty<object>());
                    return;
                }

                int successCount = 0;
                var successfulAddons = new List<AddonResource>();
                // Addons are installed one after another in the returned order, and a failed one
                // does not stop the rest.
                foreach (var addon in needUpdateAddons)
                {
                    bool success = await UpdateAddonAsync(addon, userInstallDir);
                    if (success)
                    {
                        successCount++;
                        successfulAddons.Add(addon);
                    }
                }

                // Only successful addons are written back, so failed ones keep their old entries
                // and are picked again on the next run.
                if (successCount > 0)
                {
                    SaveInstalledAddonsConfig(successfulAddons);
                }

                // Any failure among the picked updates sets exit code 1, even when others
                // succeeded.
                if (successCount < needUpdateAddons.Count)
                {
                    _exitCode = 1;
                }

                Helps.OutPut($"插件更新完成: 成功 {successCount}, 失败 {needUpdateAddons.Count - successCount}，将在下次重启时生效", Array.Empty<object>());
            }
            catch (Exception ex)
            {
                // Only unexpected exceptions reach here; a failure inside one addon's update is
                // caught in UpdateAddonAsync and returned as false.
                _report.ErrorType = ex.GetType().Name;
                _report.ErrorMessage = ex.Message;
                _report.Report("failed");
                Helps.OutPut("PluginUpdateLayout 异常: " + ex.Message, Array.Empty<object>());
                _exitCode = 2;
            }
            finally
            {
                Helps.OutPut($"插件静默更新结束，关闭程序，ExitCode={_exitCode}", Array.Empty<object>());
                // FlushAsync is awaited before Environment.Exit because exiting ends the process
                // at once and nothing after it runs.
                await LumiUpdateReport.FlushAsync();
                Environment.Exit(_exitCode);
            }
        }

        /// <summary>
        /// 读取本地 addon_installed.json
        /// </summary>
        private List<InstalledAddon> ReadLocalInstalledAddons()
        {
            // The file sits inside the bin directory, not in the install root.
            var configPath = Path.Combine(_userBinDir, "addon_installed.json");
            if (!File.Exists(configPath))
            {
                Helps.OutPut("本地插件配置不存在: " + configPath, Array.Empty<object>());
                return new List<InstalledAddon>();
            }

            try
            {
                var content = File.ReadAllText(configPath);
                // A JSON null or a missing InstalledAddons property also becomes an empty list;
                // parse errors are logged and treated the same way.
                var config = JsonSerializer.Deserialize<InstalledAddonsConfig>(content);
                return config?.InstalledAddons ?? new List<InstalledAddon>();
            }
            catch (Exception ex)
            {
                Helps.OutPut("读取本地插件配置异常: " + ex.Message, Array.Empty<object>());
                return new List<InstalledAddon>();
            }
        }

        /// <summary>
        /// 解析版本号字符串（去掉前缀v/V，补齐 Major.Minor.Build.Revision）
        /// </summary>
        private static Version? ParseLumiVersion(string? versionText)
        {
            if (string.IsNullOrWhiteSpace(versionText)) return null;
            string normalized = versionText.Trim().TrimStart('v', 'V');
            if (!Version.TryParse(normalized, out var parsed)) return null;
            return new Version(parsed.Major, parsed.Minor, Math.Max(0, parsed.Build), Math.Max(0, parsed.Revision));
        }

        /// <summary>
        /// 对比找出需要更新的插件
        /// 版本或 MD5 不同即视为需要更新；
        /// Lumi 按版本号比较，仅新版本或版本相同但 MD5 不同时覆盖。
        /// </summary>
        internal List<AddonResource> GetNeedUpdateAddons(List<InstalledAddon> localInstalled, List<AddonResource> availableAddons)
        {
            // 修复安装模式：强制重装 Lumi，跳过所有版本/MD5 对比，直接把后台返回的 Lumi 资源视为待更新。
            if (_forceLumiRepair)
            {
                // Only entries whose Key is lumi, ignoring case, are kept; if the server lists
                // none, the caller gets an empty list and exits with code 1.
                var repairList = availableAddons
                    .Where(a => string.Equals(a.Key, "lumi", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                return repairList;
            }
            var needUpdate = new List<AddonResource>();
            // With nothing recorded locally, every server addon is returned as is, in server order
            // and without the priority sort below.
            if (!localInstalled.Any())
            {
                return availableAddons;
            }

            // Only addons already recorded locally are checked here; server addons absent from the
            // local list are not added on this path.
            foreach (var local in localInstalled)
            {
                // Keys match ignoring case; a local addon the server no longer lists is left
                // alone.
                var remote = availableAddons.FirstOrDefault(a => a.Key.Equals(local.Key, StringComparison.OrdinalIgnoreCase));
                if (remote == null)
                {
                    continue;
                }

                bool versionEqual = string.Equals(remote.Version, local.Version, StringComparison.OrdinalIgnoreCase);
                bool md5Equal = string.Equals(remote.MD5, local.MD5, StringComparison.OrdinalIgnoreCase);
                // For ordinary plugins any text difference in version or MD5 triggers a reinstall,
                // including a lower server version.
                bool needReplace = !versionEqual || !md5Equal;

                if (remote.Key.Equals("lumi", StringComparison.OrdinalIgnoreCase))
                {
                    // 版本号无法解析时跳过本轮自动更新。
                    var localLumi = ParseLumiVersion(local.Version);
                    var remoteLumi = ParseLumiVersion(remote.Version);
                    if (localLumi == null || remoteLumi == null)
                    {
                        Helps.OutPut($"无法解析 Lumi 版本，跳过自动更新: 本地={local.Version}, 后台={remote.Version}", Array.Empty<object>());
                        continue;
                    }
                    int lumiVersionCompare = remoteLumi.CompareTo(localLumi);
                    versionEqual = lumiVersionCompare == 0;
                    // A rebuild at the same version is accepted only when both sides carry a
                    // non-empty MD5 and they differ; a missing MD5 on either side means no update
                    // at equal versions.
                    bool lumiBuildChanged = !string.IsNullOrEmpty(local.MD5)
                        && !string.IsNullOrEmpty(remote.MD5)
                        && !md5Equal;
                    needReplace = lumiVersionCompare > 0 || (versionEqual && lumiBuildChanged);
                }

                if (needReplace)
                {
                    var reasons = new List<string>();
                    if (!versionEqual) reasons.Add($"版本 {local.Version}->{remote.Version}");
                    if (!md5Equal) reasons.Add($"MD5 {local.MD5}->{remote.MD5}");
                    Helps.OutPut($"需要更新: {remote.Key} ({remote.Name}), {string.Join(", ", reasons)}", Array.Empty<object>());
                    needUpdate.Add(remote);
                }
            }

            // Lower Priority values are installed first.
            needUpdate.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            return needUpdate;
        }

        /// <summary>
        /// 更新单个插件
        /// </summary>
        private async Task<bool> UpdateAddonAsync(AddonResource addon, string userInstallDir)
        {
            // Lumi is matched ignoring case and gets the shared report; other addons get null, and
            // every report step below is skipped for them.
            bool isLumi = string.Equals(addon.Key, "lumi", StringComparison.OrdinalIgnoreCase);
            LumiUpdateReport? report = isLumi ? _report : null;

            if (report != null)
            {
                report.NewVersion = addon.Version;
                report.Stage = "download";
                report.ErrorType = null;
                report.ErrorMessage = null;
                report.Report("started");
            }

            // 临时目录放在安装根目录下（userInstallDir = bin 的父目录 = 安装根目录）
            var getNow = DateTime.Now;
            // The staging folder sits in the install root and is named by addon key and local time
            // to the second; if that name exists, the loop moves on one second at a time until a
            // free name is found.
            var tempPath = Path.Combine(userInstallDir, $"WeldalioPluginUpdate_{addon.Key}_{getNow:yyyyMMddHHmmss}");
            while (Directory.Exists(tempPath))
            {
                getNow = getNow.AddSeconds(1d);
                tempPath = Path.Combine(userInstallDir, $"WeldalioPluginUpdate_{addon.Key}_{getNow:yyyyMMddHHmmss}");
            }
            // The download lands inside the staging folder. The finally block deletes only this
            // archive and keeps the folder, which Lumi needs because its ready marker points at
            // the folder.
            var zipPath = Path.Combine(tempPath, "addon.zip");

            try
            {
                Directory.CreateDirectory(tempPath);

                // 1. 下载（带重试）
                var downloadSuccess = await DownloadAsync(addon, zipPath);
                // False means every download attempt failed; for Lumi, DownloadAsync has already
                // stored the last exception message.
                if (!downloadSuccess)
                {
                    if (report != null)
                    {
                        report.ErrorType = "DownloadFailed";
                        report.Report("failed");
                    }
                    return false;
                }
                if (report != null)
                {
                    // A message left by a failed earlier attempt is cleared once a later attempt
                    // succeeds.
                    report.ErrorMessage = null;
                    report.Report("completed");
                }

                // 2. MD5校验（强制校验，不符合则丢弃）
                if (report != null) report.Stage = "verify";
                // The expected MD5 comes from the server entry; a mismatch, ignoring case, drops
                // the package before anything is extracted.
                var actualMd5 = Helps.GetMD5FromFile(zipPath);
                if (!string.Equals(actualMd5, addon.MD5, StringComparison.OrdinalIgnoreCase))
                {
                    if (report != null)
                    {
                        report.ErrorType = "Md5Mismatch";
                        report.Report("failed");
                    }
                    Helps.OutPut($"MD5校验失败: {addon.Name}, 期望={addon.MD5}, 实际={actualMd5}", Array.Empty<object>());
                    return false;
                }
                report?.Report("completed");
                if (report != null) report.Stage = "extract";

                // 3. 解压到临时目录
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    // Each entry is resolved to a full path that must start with the staging
                    // folder plus a separator; the separator keeps a sibling such as ..._x2 from
                    // matching ..._x. An entry like ../a.dll resolves to the install root and
                    // throws, which fails this addon.
                    var extractRoot = Path.GetFullPath(tempPath);
                    var extractRootPrefix = extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString())
                        ? extractRoot
                        : extractRoot + Path.DirectorySeparatorChar;
                    foreach (var entry in archive.Entries)
                    {
                        var entryPath = Path.GetFullPath(Path.Combine(extractRoot, entry.FullName));
                        if (!entryPath.StartsWith(extractRootPrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidDataException("安装包中的条目路径超出解压目录: " + entry.FullName);
                        }
                        var dir = Path.GetDirectoryName(entryPath);
                        if (!string.IsNullOrEmpty(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        // Folders are created for every entry, but only entries with a non-empty
                        // Name are written as files, so directory entries yield empty folders.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            // Files already at the target path are overwritten.
                            entry.ExtractToFile(entryPath, true);
                        }
                    }

                    string extractedDir = tempPath;
                    // If either <Key>.exe or Lumi.exe is already at the top of the staging folder,
                    // the package is treated as flat and no subfolder is promoted.
                    string lumiExe = Path.Combine(tempPath, addon.Key + ".exe");
                    string corrLumiExe = Path.Combine(tempPath, "Lumi.exe");

                    // 某些发布包会压入顶层包裹目录（如 /Lumi/Lumi.exe），此时把包裹目录下的内容提升到 tempPath 首层。
                    if (!File.Exists(lumiExe)
                        && !File.Exists(corrLumiExe))
                    {
                        // The first subfolder holding Lumi.exe, or <Key>.exe when the key is not
                        // exactly "lumi", has its subfolders and files moved up one level and is
                        // then deleted; other subfolders stay put. This key compare is
                        // case-sensitive, unlike the others.
                        foreach (var extractedSubDir in Directory.GetDirectories(tempPath))
                        {
                            var lumiInSubDir = Path.Combine(extractedSubDir, "Lumi.exe");
                            var addonExeInSubDir = Path.Combine(extractedSubDir, addon.Key + ".exe");
                            if (File.Exists(lumiInSubDir) ||
                                (addon.Key != "lumi" &&
                                 File.Exists(addonExeInSubDir)))
                            {
                                foreach (var dir in Directory.GetDirectories(extractedSubDir))
                                {
                                    var destDir = Path.Combine(tempPath, Path.GetFileName(dir));
                                    Directory.Move(dir, destDir);
                                }
                                foreach (var file in Directory.GetFiles(extractedSubDir))
                                {
                                    var destFile = Path.Combine(tempPath, Path.GetFileName(file));
                                    File.Move(file, destFile);
                                }
                                try
                                {
                                    // A failed delete is ignored, because the contents have
                                    // already been moved up.
                                    Directory.Delete(extractedSubDir, true);
                                }
                                catch
                                {
                                }
                                break;
                            }
                        }
                    }

                    // Lumi 特殊处理：解压到临时目录后写入更新标记文件 lumi_update_ready.json，由 Lumi 端完成切换。
                    if (addon.Key.Equals("lumi", StringComparison.OrdinalIgnoreCase))
                    {
                        // 检查解压结果是否符合预期（目录里应当直接有 Lumi.exe）
                        if (!File.Exists(Path.Combine(tempPath, "Lumi.exe")))
                        {
                            throw new InvalidDataException("Lumi 安装包中缺少 Lumi.exe");
                        }

                        if (report != null) report.Stage = "write_ready";
                        // 写入更新标记文件
                        var readyMarker = new
                        {
                            version = addon.Version,
                            sourceDir = tempPath,
                            md5 = addon.MD5,
                            forceRepair = _forceLumiRepair,
                            updateId = _report.UpdateId,
                            updateSource = _report.Source,
                            oldVersion = _report.OldVersion,
                            startedUtcTicks = _report.StartedUtcTicks
                        };
                        // The marker is written to the install root, replacing any earlier one.
                        // Its sourceDir points at this run's staging folder, and it carries the
                        // report's update id, source, old version and start ticks.
                        var readyPath = Path.Combine(userInstallDir, "lumi_update_ready.json");
                        var readyJsonOpts = new JsonSerializerOptions { WriteIndented = true };
                        var readyJson = JsonSerializer.Serialize(readyMarker, readyJsonOpts);
                        File.WriteAllText(readyPath, readyJson);

                        // 解压成功后写升级说明（失败不影响主流程）。
                        if (!_skipLumiUpgradeDescription
                            && !string.IsNullOrWhiteSpace(addon.UpgradeDescription))
                        {
                            try
                            {
                                var descPath = Path.Combine(tempPath, "lumi_upgrade.txt");
                                // The first line holds the version and the rest the server's
                                // description text; the file sits in the staging folder next to
                                // Lumi.exe.
                                File.WriteAllText(descPath, addon.Version + Environment.NewLine + addon.UpgradeDescription);
                                Helps.OutPut("已生成升级说明文件: " + descPath, Array.Empty<object>());
                            }
                            catch (Exception ex)
                            {
                                Helps.OutPut("生成升级说明文件失败(不影响主流程): " + ex.Message, Array.Empty<object>());
                            }
                        }

                        // 同步更新 lumi_config.json（失败不影响主流程）
                        try
                        {
                            // updateTime uses local time with no zone offset.
                            var lumiConfig = new
                            {
                                version = addon.Version,
                                md5 = addon.MD5,
                                updateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                            };
                            // Written to the install root while Lumi's new files are still only
                            // staged.
                            var configPath = Path.Combine(userInstallDir, "lumi_config.json");
                            var lumiConfigOptions = new JsonSerializerOptions { WriteIndented = true };
                            var configJson = JsonSerializer.Serialize(lumiConfig, lumiConfigOptions);
                            File.WriteAllText(configPath, configJson);
                            Helps.OutPut("已同步更新 lumi_config.json: version=" + addon.Version, Array.Empty<object>());
                        }
                        catch (Exception ex)
                        {
                            Helps.OutPut("更新 lumi_config.json 失败(不影响主流程): " + ex.Message, Array.Empty<object>());
                        }

                        Helps.OutPut("Lumi 更新已就绪: " + addon.Version + "，将在下次重启时切换", Array.Empty<object>());
                    }
                    else
                    {
                        // 找到/创建目标目录
                        var finalTargetPath = Path.Combine(userInstallDir, addon.TargetFolder);

                        // 旧的目标目录备份到安装根目录下的 <TargetFolder>.bak_<时间>
                        if (Directory.Exists(finalTargetPath))
                        {
                            // The backup name uses the current second; an existing backup of
                            // exactly that name is deleted first, ignoring failures, so the move
                            // below does not meet an existing destination.
                            var backupTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                            var backupPath = Path.Combine(userInstallDir, addon.TargetFolder + ".bak_" + backupTime);
                            if (Directory.Exists(backupPath))
                            {
                                try { Directory.Delete(backupPath, true); } catch { }
                            }
                            // If this move throws, the catch below fails the addon before anything
                            // has been moved into the target.
                            Directory.Move(finalTargetPath, backupPath);
                            Helps.OutPut("旧 " + addon.Key + " 已备份到: " + backupPath, Array.Empty<object>());
                        }

                        // 创建新目标目录并移动文件
                        Directory.CreateDirectory(finalTargetPath);
                        // Staged contents are moved, not copied, into the fresh target folder;
                        // addon.zip is skipped because the finally block deletes it.
                        foreach (var dir in Directory.GetDirectories(extractedDir))
                        {
                            var destDir = Path.Combine(finalTargetPath, Path.GetFileName(dir));
                            Directory.Move(dir, destDir);
                        }
                        foreach (var file in Directory.GetFiles(extractedDir))
                        {
                            if (string.Equals(file, zipPath, StringComparison.OrdinalIgnoreCase))
                                continue;
                            var destFile = Path.Combine(finalTargetPath, Path.GetFileName(file));
                            // The file is deleted first because File.Move with two arguments
                            // throws when the destination exists.
                            if (File.Exists(destFile))
                                File.Delete(destFile);
                            File.Move(file, destFile);
                        }

                        Helps.OutPut(addon.Key + " 已直接更新到: " + finalTargetPath, Array.Empty<object>());
                    }

                    if (report != null)
                    {
                        // Both branches end in the prepare stage with status ready; for Lumi this
                        // means staged, not yet switched.
                        report.Stage = "prepare";
                        report.ErrorType = null;
                        report.ErrorMessage = null;
                        report.Report("ready");
                    }
                    Helps.OutPut("插件更新成功: " + addon.Key + " (" + addon.Name + ") v" + addon.Version, Array.Empty<object>());
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every exception ends here as false, including a path outside the staging folder
                // and a missing Lumi.exe, so StartAsync moves on to the next addon.
                if (report != null)
                {
                    report.ErrorType = ex.GetType().Name;
                    report.ErrorMessage = ex.Message;
                    report.Report("failed");
                }
                Helps.OutPut("更新插件失败: " + addon.Key + ", " + ex.Message, Array.Empty<object>());
                return false;
            }
            finally
            {
                // 4. 清理临时压缩包（临时目录保留）
                try
                {
                    // Only the archive is removed; the staging folder and anything left in it
                    // remain.
                    if (File.Exists(zipPath))
                    {
                        File.Delete(zipPath);
                        Helps.OutPut("已清理临时压缩包: " + zipPath, Array.Empty<object>());
                    }
                }
                catch (Exception ex)
                {
                    Helps.OutPut("清理临时压缩包失败: " + zipPath + ", " + ex.Message, Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// 下载文件（带重试，最多3次）
        /// </summary>
        private async Task<bool> DownloadAsync(AddonResource resource, string savePath)
        {
            // Up to three attempts, one second apart; after the last failure it returns false
            // without another wait.
            const int maxRetry = 3;
            for (int attempt = 1; attempt <= maxRetry; attempt++)
            {
                try
                {
                    Helps.OutPut($"下载 [第{attempt}/{maxRetry}次]: {resource.Name}", Array.Empty<object>());
                    // ResponseHeadersRead lets the body stream straight into the file instead of
                    // being buffered whole; a non-success status throws and counts as a failed
                    // attempt.
                    using var response = await _httpClient.GetAsync(resource.DownloadUrl, HttpCompletionOption.ResponseHeadersRead);
                    response.EnsureSuccessStatusCode();

                    using var contentStream = await response.Content.ReadAsStreamAsync();
                    // FileMode.Create truncates any file left by an earlier attempt.
                    using var fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);
                    await contentStream.CopyToAsync(fileStream);

                    Helps.OutPut($"下载完成: {resource.Name}, {new FileInfo(savePath).Length} bytes", Array.Empty<object>());
                    return true;
                }
                catch (Exception ex)
                {
                    // Only Lumi downloads write to the shared report; each failed attempt
                    // overwrites the message, so the last one remains.
                    if (string.Equals(resource.Key, "lumi", StringComparison.OrdinalIgnoreCase))
                    {
                        _report.ErrorMessage = ex.Message;
                    }
                    Helps.OutPut($"下载失败 [第{attempt}/{maxRetry}次]: {ex.Message}", Array.Empty<object>());
                    // Before another attempt the partial file is deleted and the loop waits one
                    // second; after the final attempt the file is left for UpdateAddonAsync's
                    // finally block to remove.
                    if (attempt < maxRetry)
                    {
                        // 清理残留文件后重试
                        if (File.Exists(savePath)) 
                        { 
                            try { File.Delete(savePath); } catch { } 
                        }
                        await Task.Delay(1000);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 保存更新后的 addon_installed.json
        /// </summary>
        private void SaveInstalledAddonsConfig(List<AddonResource> updatedAddons)
        {
            try
            {
                // The file is read again rather than reusing the earlier list, so entries for
                // addons not updated in this run are kept.
                var configPath = Path.Combine(_userBinDir, "addon_installed.json");
                var installedAddons = new InstalledAddonsConfig();
                var userInstallDir = Directory.GetParent(_userBinDir)!.FullName;

                if (File.Exists(configPath))
                {
                    try
                    {
                        var content = File.ReadAllText(configPath);
                        var existing = JsonSerializer.Deserialize<InstalledAddonsConfig>(content);
                        if (existing?.InstalledAddons != null)
                        {
                            // Content that fails to parse or lacks InstalledAddons is dropped, and
                            // the file is rewritten with only this run's updates.
                            installedAddons = existing;
                        }
                    }
                    catch { }
                }

                foreach (var addon in updatedAddons)
                {
                    // Entries merge by key, ignoring case: a match is updated in place, otherwise
                    // a new entry is appended.
                    var existing = installedAddons.InstalledAddons.FirstOrDefault(a =>
                        a.Key.Equals(addon.Key, StringComparison.OrdinalIgnoreCase));
                    if (existing != null)
                    {
                        existing.Version = addon.Version;
                        existing.Name = addon.Name;
                        existing.TargetFolder = addon.TargetFolder;
                        // For Lumi this stores the new version and MD5 while its files are only
                        // staged, so the next run finds matching values and does not download Lumi
                        // again.
                        existing.InstallPath = Path.Combine(userInstallDir, addon.TargetFolder);
                        existing.DownloadUrl = addon.DownloadUrl;
                        existing.MD5 = addon.MD5;
                        existing.InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    }
                    else
                    {
                        installedAddons.InstalledAddons.Add(new InstalledAddon
                        {
                            Key = addon.Key,
                            Name = addon.Name,
                            Version = addon.Version,
                            TargetFolder = addon.TargetFolder,
                            InstallPath = Path.Combine(userInstallDir, addon.TargetFolder),
                            DownloadUrl = addon.DownloadUrl,
                            MD5 = addon.MD5,
                            InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                        });
                    }
                }

                var jsonOptions = new JsonSerializerOptions { WriteIndented = true };
                var json = JsonSerializer.Serialize(installedAddons, jsonOptions);
                // The whole file is overwritten; a failure anywhere in this method is only logged
                // and leaves the exit code as it is.
                File.WriteAllText(configPath, json);
                Helps.OutPut("已保存插件配置到: " + configPath, Array.Empty<object>());
            }
            catch (Exception ex)
            {
                Helps.OutPut("保存插件配置异常: " + ex.Message, Array.Empty<object>());
            }
        }
    }
}
