/*
 * Installs add-ons in sequence. For each resource, InstallSingleAddonAsync either extracts a
 * bundled Lumi zip or downloads the archive to a temp folder, checks its MD5 and then extracts it.
 * ExtractResourceAsync extracts straight into a missing target folder; when the folder already
 * exists, it extracts beside it, swaps the directories and rolls back on failure.
 * GetEntryDestinationPath checks that every zip entry lands inside the destination folder. For the
 * lumi key, a report held in the _report field collects stage and error details, which the
 * download and extract helpers also write to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace CynoLix
{
    /// <summary>
    /// 附加资源安装服务类
    /// </summary>
    public class AddonInstallService
    {
        private readonly HttpClient _httpClient;
        /// <summary>当前 Lumi 安装的遥测上报</summary>
        private LumiUpdateReport? _report;

        /// <summary>
        /// Exceptions from the callback are swallowed, so a failing listener cannot stop the loop
        /// or hide the cancellation that is rethrown after it.
        /// </summary>
        private static async Task NotifyResultAsync(AddonInstallResultCallback? callback, string key, AddonInstallPhase phase, bool success)
        {
            try
            {
                if (callback != null)
                    await callback(key, phase, success);
            }
            catch
            {
            }
        }

        public AddonInstallService()
        {
            // A single client serves every download made by this instance.
            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(10) // 10分钟超时
            };
        }

        /// <summary>
        /// 安装附加资源
        /// </summary>
        /// <param name="resources">附加资源列表</param>
        /// <param name="installPath">安装目录</param>
        /// <param name="progressCallback">进度回调</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>安装结果</returns>
        public async Task<AddonInstallResult> InstallAddonsAsync(List<AddonResource> resources, string installPath, AddonProgressCallback? progressCallback = null, AddonInstallResultCallback? resultCallback = null, CancellationToken cancellationToken = default, string? bundledPackageDirectory = null, string telemetrySource = "client_install", string? telemetryUpdateId = null)
        {
            var result = new AddonInstallResult();
            var totalCount = resources.Count;

            // Resources install strictly in list order, each awaited before the next starts. A
            // failure records the resource and moves on, while cancellation rethrows and abandons
            // the rest of the list.
            for (int i = 0; i < resources.Count; i++)
            {
                var resource = resources[i];
                var currentIndex = i + 1;
                // Both executable versions are read before anything is extracted, so OldVersion
                // reflects what was on disk before this install.
                _report = string.Equals(resource.Key, "lumi", StringComparison.OrdinalIgnoreCase)
                    ? new LumiUpdateReport
                    {
                        Source = telemetrySource,
                        UserId = Helps.CurrentUserId,
                        ClientVersion = LumiUpdateReport.FileVersion(Path.Combine(installPath, "bin", "app.exe")),
                        OldVersion = LumiUpdateReport.FileVersion(Path.Combine(installPath, "lumi", "Lumi.exe")),
                        NewVersion = resource.Version,
                        Stage = "start"
                    }
                    : null;
                if (_report != null && !string.IsNullOrEmpty(telemetryUpdateId)) _report.UpdateId = telemetryUpdateId;
                try
                {
                    // Checked before each resource, so a cancel that arrives between items stops
                    // the loop at the next one.
                    cancellationToken.ThrowIfCancellationRequested();

                    Helps.OutPut($"开始安装资源 [{currentIndex}/{totalCount}]: {resource.Name}");

                    // 通知当前资源进度，阶段从下载开始
                    progressCallback?.Invoke(currentIndex, totalCount, resource.Name, AddonInstallPhase.Download, 0);

                    // The lambda fixes the index, total and name, so the helpers only pass a phase
                    // and a percentage.
                    var (success, failedPhase) = await InstallSingleAddonAsync(resource, installPath,
                        (phase, p) => progressCallback?.Invoke(currentIndex, totalCount, resource.Name, phase, p),
                        cancellationToken,
                        bundledPackageDirectory);

                    if (success)
                    {
                        // NewVersion is assigned again because the bundled path replaces
                        // resource.Version with the zip's name stem during the install.
                        if (_report != null) { _report.NewVersion = resource.Version; _report.Stage = "deploy"; _report.Report("success"); }
                        result.SuccessResources.Add(resource);
                        Helps.OutPut($"附加资源安装成功: {resource.Name}");
                        await NotifyResultAsync(resultCallback, resource.Key, AddonInstallPhase.Install, true);
                    }
                    else
                    {
                        // The stage and error type were already filled in by the helper that
                        // failed.
                        _report?.Report("failed");
                        result.FailedResources.Add(resource);
                        Helps.OutPut($"附加资源安装失败: {resource.Name}");
                        // failedPhase is Download for download or MD5 failures and Install for
                        // extraction failures.
                        await NotifyResultAsync(resultCallback, resource.Key, failedPhase, false);
                    }
                }
                catch (OperationCanceledException)
                {
                    Helps.OutPut($"附加资源安装被取消: {resource.Name}");
                    if (_report != null) { _report.ErrorType = "Cancelled"; _report.Report("cancelled"); }
                    result.IsCancelled = true;
                    await NotifyResultAsync(resultCallback, resource.Key, AddonInstallPhase.Install, false);
                    // The rethrow means the caller receives the exception instead of the result
                    // object, and the flush after the loop does not run.
                    throw;
                }
                catch (Exception ex)
                {
                    Helps.OutPut($"附加资源安装异常: {resource.Name}, {ex.Message}");
                    if (_report != null) { _report.ErrorType = ex.GetType().Name; _report.ErrorMessage = ex.Message; _report.Report("failed"); }
                    result.FailedResources.Add(resource);
                    await NotifyResultAsync(resultCallback, resource.Key, AddonInstallPhase.Install, false);
                }
            }

            // Called once after all items, so reports gathered across the whole loop are sent
            // together.
            await LumiUpdateReport.FlushAsync();
            return result;
        }

        /// <summary>
        /// 安装单个附加资源
        /// </summary>
        /// <returns>success=true 表示成功；success=false 时 phase 表示失败发生在哪个阶段</returns>
        private async Task<(bool success, AddonInstallPhase phase)> InstallSingleAddonAsync(
            AddonResource resource,
            string installPath,
            Action<AddonInstallPhase, double>? progressCallback,
            CancellationToken cancellationToken,
            string? bundledPackageDirectory)
        {
            if (string.Equals(resource.Key, "lumi", StringComparison.OrdinalIgnoreCase))
            {
                // A non-null result is a versioned zip that contains Lumi.exe at its root. If
                // BundledFileName is set, only a zip with that exact name can match.
                var bundledPackage = FindBundledLumiPackage(bundledPackageDirectory, resource.BundledFileName);
                if (bundledPackage != null)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (_report != null) { _report.PackageSource = "bundled"; _report.Stage = "extract"; _report.Report("started"); }
                    // For example, a zip named 2.4.1.zip gives version 2.4.1. The name always
                    // parses, because only files whose name stem parses as a Version are returned.
                    var bundledVersion = Path.GetFileNameWithoutExtension(bundledPackage);
                    // 读取内置包的真实 MD5
                    var bundledMd5 = Helps.GetMD5FromFile(bundledPackage);
                    Helps.OutPut($"使用内置 Lumi 安装包: {bundledPackage}, 版本={bundledVersion}");
                    // The bundled path skips the download stage and its MD5 comparison, so
                    // progress jumps straight to 70.
                    progressCallback?.Invoke(AddonInstallPhase.Install, 70);
                    if (!await ExtractResourceAsync(bundledPackage, Path.Combine(installPath, resource.TargetFolder), progressCallback))
                        return (false, AddonInstallPhase.Install);
                    resource.Version = bundledVersion;
                    resource.MD5 = bundledMd5;
                    progressCallback?.Invoke(AddonInstallPhase.Install, 100);
                    return (true, AddonInstallPhase.Install);
                }
                else if (!string.IsNullOrEmpty(resource.BundledFileName))
                {
                    // 清单指定了内置包但本地并无可用副本，直接失败，不走下载
                    if (_report != null) { _report.PackageSource = "bundled"; _report.Stage = "package"; _report.ErrorType = "BundledPackageMissing"; }
                    // Returns failure without trying the download URL, because the manifest
                    // insisted on a specific local package.
                    Helps.OutPut($"ERROR: 清单指定的 Lumi ZIP 不可用: {resource.BundledFileName}，跳过插件安装");
                    return (false, AddonInstallPhase.Install);
                }
                else
                {
                    // Execution falls through to the normal download path below.
                    Helps.OutPut("本次安装包未携带可用 Lumi ZIP，使用原有下载安装流程");
                }
            }

            // The folder name depends only on the key, so repeated runs for the same key reuse one
            // folder. The finally block deletes it on every outcome.
            var tempPath = Path.Combine(Path.GetTempPath(), $"WeldalioAddon_{resource.Key}");
            var zipPath = Path.Combine(tempPath, "addon.zip");

            try
            {
                // 创建临时目录
                Directory.CreateDirectory(tempPath);

                progressCallback?.Invoke(AddonInstallPhase.Download, 10);
                if (_report != null) { _report.Stage = "download"; _report.Report("started"); }

                // 下载资源
                if (!await DownloadResourceAsync(resource, zipPath, progressCallback, cancellationToken))
                    return (false, AddonInstallPhase.Download);
                // Marks the download stage as completed before the report moves on to verify.
                _report?.Report("completed");

                // 校验MD5
                if (_report != null) _report.Stage = "verify";
                // The comparison ignores case, so upper-case and lower-case hex digests both
                // match.
                var fileMd5 = Helps.GetMD5FromFile(zipPath);
                if (!string.Equals(fileMd5, resource.MD5, StringComparison.OrdinalIgnoreCase))
                {
                    if (_report != null) _report.ErrorType = "Md5Mismatch";
                    Helps.OutPut($"MD5校验失败: {resource.Name}, 期望={resource.MD5}, 实际={fileMd5}");
                    // A hash mismatch is reported under the Download phase, not the Install phase.
                    return (false, AddonInstallPhase.Download);
                }
                _report?.Report("completed");

                progressCallback?.Invoke(AddonInstallPhase.Install, 70);
                if (_report != null) _report.Stage = "extract";

                // 解压资源
                var targetPath = Path.Combine(installPath, resource.TargetFolder);
                // Failure details from extraction are already written to the report by
                // ExtractResourceAsync.
                if (!await ExtractResourceAsync(zipPath, targetPath, progressCallback))
                    return (false, AddonInstallPhase.Install);

                progressCallback?.Invoke(AddonInstallPhase.Install, 100);
                return (true, AddonInstallPhase.Install);
            }
            finally
            {
                // 清理临时文件
                try
                {
                    // Cleanup errors are only logged and never change the returned result.
                    if (Directory.Exists(tempPath))
                    {
                        Directory.Delete(tempPath, true);
                    }
                }
                catch (Exception ex)
                {
                    Helps.OutPut($"清理临时文件失败: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns only top-level zips whose name stem parses as a System.Version, newest first.
        /// For example, 2.10.0.zip sorts before 2.9.1.zip because Version compares numerically, and
        /// lumi.zip is ignored. A null, empty or missing directory yields an empty list.
        /// </summary>
        private static List<string> GetBundledLumiZipFiles(string? directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return new List<string>();
            return Directory.GetFiles(directory, "*.zip", SearchOption.TopDirectoryOnly)
                .Where(path => Version.TryParse(Path.GetFileNameWithoutExtension(path), out _))
                .OrderByDescending(path => Version.Parse(Path.GetFileNameWithoutExtension(path)))
                .ToList();
        }

        /// <summary>
        /// Tries candidates newest first and returns the first one that opens and holds Lumi.exe.
        /// An unreadable zip is logged and skipped, and a directory error is logged and ends in
        /// null, which the caller treats as no bundled package.
        /// </summary>
        private static string? FindBundledLumiPackage(string? directory, string? expectedFile = null)
        {
            try
            {
                foreach (var path in GetBundledLumiZipFiles(directory))
                {
                    if (!string.IsNullOrEmpty(expectedFile) &&
                        !string.Equals(Path.GetFileName(path), expectedFile, StringComparison.OrdinalIgnoreCase))
                        continue;
                    try
                    {
                        using var archive = ZipFile.OpenRead(path);
                        // FullName must equal lumi.exe exactly, ignoring case, so a copy inside a
                        // subfolder of the zip does not count.
                        if (archive.Entries.Any(entry => string.Equals(entry.FullName, "lumi.exe", StringComparison.OrdinalIgnoreCase)))
                            return path;
                        Helps.OutPut($"内置 ZIP 不含根目录 Lumi.exe，跳过: {path}");
                    }
                    catch (Exception ex)
                    {
                        Helps.OutPut($"读取内置 Lumi ZIP 失败: {path}, {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut($"查找内置 Lumi ZIP 失败: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// 清理安装目录下所有内置的 Lumi ZIP（忽略任何失败，不得打断主流程）
        /// </summary>
        public static void CleanupBundledLumiPackages(string? directory)
        {
            try
            {
                foreach (var path in GetBundledLumiZipFiles(directory))
                {
                    try
                    {
                        File.Delete(path);
                        Helps.OutPut($"已清理内置 Lumi ZIP: {path}");
                    }
                    catch (Exception ex)
                    {
                        Helps.OutPut($"清理内置 Lumi ZIP 失败(不影响主流程): {path}, {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut($"查找待清理 Lumi ZIP 失败(不影响主流程): {ex.Message}");
            }
        }

        /// <summary>
        /// 下载资源文件
        /// </summary>
        private async Task<bool> DownloadResourceAsync(AddonResource resource, string savePath, Action<AddonInstallPhase, double>? progressCallback, CancellationToken cancellationToken)
        {
            const int maxRetries = 3;
            string lastError = string.Empty;

            // Up to 3 attempts with a 1-second pause between them. Every exception is retried,
            // HTTP error status included, except cancellation of the token, which propagates.
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    Helps.OutPut($"开始下载 [第{attempt}/{maxRetries}次]: {resource.Name}, URL: {resource.DownloadUrl}");

                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // to disk instead of being buffered in memory.
                    using var response = await _httpClient.GetAsync(resource.DownloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                    response.EnsureSuccessStatusCode();

                    // The length is -1 when the server sends no Content-Length; in that case no
                    // download progress is reported past the initial 10.
                    var totalBytes = response.Content.Headers.ContentLength ?? -1;
                    Helps.OutPut($"开始下载 {resource.Name}, 大小: {totalBytes} bytes");

                    using var contentStream = await response.Content.ReadAsStreamAsync(cancellationToken);
                    // FileMode.Create truncates any partial file left by an earlier attempt.
                    using var fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

                    var buffer = new byte[8192];
                    long totalBytesRead = 0;
                    int bytesRead;

                    while ((bytesRead = await contentStream.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken)) > 0)
                    {
                        await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken);
                        totalBytesRead += bytesRead;

                        // 下载阶段进度: 10-70%，阶段内百分比 = (10 + downloadPercent * 60 / 100)
                        if (totalBytes > 0)
                        {
                            // For example, with 4,000,000 bytes expected and 1,000,000 read, 10 +
                            // 1,000,000 * 60 / 4,000,000 = 25. Math.Min keeps the value at 70 if
                            // more bytes arrive than the header promised.
                            var downloadPercent = 10 + (totalBytesRead * 60.0 / totalBytes);
                            progressCallback?.Invoke(AddonInstallPhase.Download, Math.Min(downloadPercent, 70));
                        }
                    }

                    Helps.OutPut($"下载完成: {resource.Name}, 大小: {totalBytesRead} bytes");
                    return true;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
                {
                    lastError = ex.Message;
                    Helps.OutPut($"下载 [第{attempt}/{maxRetries}次] 失败: {resource.Name}, {ex.Message}");

                    // 删除可能产生的残留部分文件
                    if (attempt < maxRetries && File.Exists(savePath))
                    {
                        // The file is kept after the last attempt, and it is removed later when
                        // the caller's finally block deletes the temp folder.
                        try { File.Delete(savePath); } catch { }
                    }

                    // 重试之间等待，给网络恢复时间
                    if (attempt < maxRetries)
                    {
                        // The delay observes the token, so a cancel during the wait propagates at
                        // once.
                        await Task.Delay(1000, cancellationToken);
                    }
                }
            }

            if (_report != null) { _report.ErrorType = "DownloadFailed"; _report.ErrorMessage = lastError; }
            Helps.OutPut($"下载失败: {resource.Name}, 已重试{maxRetries}次，最后错误: {lastError}");
            return false;
        }

        /// <summary>
        /// 解压资源到临时目录（返回解压后的目录路径）
        /// </summary>
        public async Task<string?> ExtractResourceToTempAsync(string zipPath, string? tempDirName = null)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Without a folder name, a new GUID gives each call its own folder under the
                    // system temp path.
                    var extractPath = tempDirName ?? Path.Combine(Path.GetTempPath(), $"WeldalioAddon_{Guid.NewGuid():N}");

                    // 清理已有的临时目录
                    if (Directory.Exists(extractPath))
                        Directory.Delete(extractPath, true);

                    using var archive = ZipFile.OpenRead(zipPath);
                    foreach (var entry in archive.Entries)
                    {
                        var entryPath = GetEntryDestinationPath(extractPath, entry.FullName);
                        var dir = Path.GetDirectoryName(entryPath);
                        if (!string.IsNullOrEmpty(dir))
                            Directory.CreateDirectory(dir);

                        // An entry with an empty Name is a directory entry, whose folder was
                        // already created above.
                        if (!string.IsNullOrEmpty(entry.Name))
                            entry.ExtractToFile(entryPath, true);
                    }

                    return extractPath;
                }
                catch (Exception ex)
                {
                    Helps.OutPut($"解压到临时目录失败: {ex.Message}");
                    return null;
                }
            });
        }

        /// <summary>
        /// 解压资源到目标目录（使用临时目录 + 原子替换模式，防止损坏已有安装）
        /// </summary>
        private async Task<bool> ExtractResourceAsync(string zipPath, string targetPath, Action<AddonInstallPhase, double>? progressCallback = null)
        {
            // Runs on a thread-pool thread and converts every failure into false, recording the
            // exception type and message in the report when one exists.
            return await Task.Run(() =>
            {
                try
                {
                    // First-install path. If extraction throws, the newly created folder is
                    // removed, so a later run does not find a half-filled target.
                    if (!Directory.Exists(targetPath))
                    {
                        // 首次安装，直接解压
                        Directory.CreateDirectory(targetPath);
                        try
                        {
                            return ExtractZipToDirectory(zipPath, targetPath, progressCallback);
                        }
                        catch
                        {
                            try { Directory.Delete(targetPath, true); } catch { }
                            throw;
                        }
                    }

                    // 已有安装：原子替换策略
                    // 1. 解压到临时目录
                    var dirTimestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                    // Both side folders sit next to the target, so for target X they are
                    // X_extract_<timestamp> and X.bak_<timestamp>. Keeping them in the same parent
                    // keeps Directory.Move within one volume.
                    var parentDir = Path.GetDirectoryName(targetPath)!;
                    var tempExtractDir = Path.Combine(parentDir, $"{Path.GetFileName(targetPath)}_extract_{dirTimestamp}");
                    var backupDir = Path.Combine(parentDir, $"{Path.GetFileName(targetPath)}.bak_{dirTimestamp}");

                    try
                    {
                        Directory.CreateDirectory(tempExtractDir);
                        // Progress is passed as null here, so this path reports fixed steps of 85,
                        // 90, 95 and 100 instead of per-entry progress.
                        if (!ExtractZipToDirectory(zipPath, tempExtractDir, null))
                        {
                            Helps.OutPut($"解压到临时目录失败: {tempExtractDir}");
                            return false;
                        }

                        // 新文件已解压完成
                        progressCallback?.Invoke(AddonInstallPhase.Install, 85);

                        // The stage switches to deploy just before the directory swap begins.
                        if (_report != null) _report.Stage = "deploy";

                        // 2. 重命名旧目录 → 备份
                        Directory.Move(targetPath, backupDir);
                        // From this point until the next move finishes, the target path does not
                        // exist.
                        Helps.OutPut($"旧目录已备份: {targetPath} → {backupDir}");

                        // 3. 重命名临时目录 → 目标（原子提交）
                        progressCallback?.Invoke(AddonInstallPhase.Install, 90);
                        // If this move fails, the catch below moves the backup back into place.
                        Directory.Move(tempExtractDir, targetPath);
                        Helps.OutPut($"新版本已部署: {tempExtractDir} → {targetPath}");

                        progressCallback?.Invoke(AddonInstallPhase.Install, 95);

                        // 4. 清理旧目录
                        try
                        {
                            // A failed delete leaves the backup folder on disk, but the update
                            // still counts as successful.
                            Directory.Delete(backupDir, true);
                            Helps.OutPut($"已清理旧备份: {backupDir}");
                        }
                        catch (Exception ex)
                        {
                            Helps.OutPut($"清理旧备份失败(可手动删除): {backupDir}, {ex.Message}");
                        }

                        progressCallback?.Invoke(AddonInstallPhase.Install, 100);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // 回滚：如果已改名备份，恢复回去
                        if (Directory.Exists(backupDir) && !Directory.Exists(targetPath))
                        {
                            // Runs only when the backup exists and the target is gone, which means
                            // the failure happened after the first move and before the second one
                            // succeeded.
                            try
                            {
                                Directory.Move(backupDir, targetPath);
                                Helps.OutPut($"已回滚: {backupDir} → {targetPath}");
                            }
                            catch (Exception rollbackEx)
                            {
                                Helps.OutPut($"回滚失败: {rollbackEx.Message}");
                            }
                        }
                        // 清理临时目录
                        if (Directory.Exists(tempExtractDir))
                        {
                            try { Directory.Delete(tempExtractDir, true); } catch { }
                        }

                        // The operation returns false even when the rollback succeeded, so the
                        // caller sees the install as failed.
                        if (_report != null) { _report.ErrorType = ex.GetType().Name; _report.ErrorMessage = ex.Message; }
                        Helps.OutPut($"更新失败(已回滚): {ex.Message}");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors from the first-install branch, including the rethrow after
                    // its folder cleanup.
                    if (_report != null) { _report.ErrorType = ex.GetType().Name; _report.ErrorMessage = ex.Message; }
                    Helps.OutPut($"解压失败: {ex.Message}");
                    return false;
                }
            });
        }

        /// <summary>
        /// 解压ZIP文件到指定目录（覆盖已有文件）
        /// </summary>
        private bool ExtractZipToDirectory(string zipPath, string targetDir, Action<AddonInstallPhase, double>? progressCallback)
        {
            // Returns true when every entry is written; any error is thrown to the caller.
            // Progress runs from 70 to 100 by entry count: for example, 3 of 12 entries gives 70 +
            // 3 * 30 / 12 = 77.5. An empty archive skips the loop and reports no progress.
            using var archive = ZipFile.OpenRead(zipPath);
            var entries = archive.Entries.ToList();
            var totalEntries = entries.Count;
            var extractedEntries = 0;

            foreach (var entry in entries)
            {
                var entryPath = GetEntryDestinationPath(targetDir, entry.FullName);
                var directoryPath = Path.GetDirectoryName(entryPath);

                if (!string.IsNullOrEmpty(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // 跳过目录条目和空条目
                if (!string.IsNullOrEmpty(entry.Name))
                {
                    // Existing files with the same name are overwritten. On the swap path, the
                    // folder is always new.
                    entry.ExtractToFile(entryPath, true); // 覆盖同名文件
                }

                extractedEntries++;
                // 解压阶段占 70-100%，按条目比例渐进
                var extractPercent = 70 + (extractedEntries * 30.0 / totalEntries);
                if (progressCallback != null)
                    progressCallback(AddonInstallPhase.Install, extractPercent);
            }
            return true;
        }

        /// <summary>
        /// 计算 ZIP 条目的目标路径，并确保其位于目标目录内
        /// </summary>
        private static string GetEntryDestinationPath(string baseDir, string entryName)
        {
            // For example, base C:\App\lumi with entry ..\x.dll resolves to C:\App\x.dll, which
            // lacks the C:\App\lumi\ prefix, so it throws and aborts the extraction. The added
            // separator stops a sibling folder such as C:\App\lumi2 from passing the prefix test.
            var basePath = Path.GetFullPath(baseDir);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            var prefix = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new IOException($"ZIP 条目路径超出目标目录: {entryName}");
            return fullPath;
        }
    }

    /// <summary>
    /// 附加资源安装结果
    /// </summary>
    public class AddonInstallResult
    {
        /// <summary>是否被用户取消</summary>
        public bool IsCancelled { get; set; }
        /// <summary>成功的资源列表</summary>
        public List<AddonResource> SuccessResources { get; set; } = new();
        /// <summary>失败的资源列表</summary>
        public List<AddonResource> FailedResources { get; set; } = new();
        /// <summary>是否全部成功</summary>
        public bool IsAllSuccess => SuccessResources.Count > 0 && FailedResources.Count == 0;
    }
}
