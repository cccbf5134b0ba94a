/*
 * Fetches the list of add-on resources to offer, either from a bundled Lumi manifest in the client
 * package root or from an HTTP config API, and reports the outcome through an optional async
 * callback. GetAddonResourcesAsync drives the flow: it checks the OS, optionally tries
 * ReadBundledLumiConfig, then builds a request URL from GetConfigUrl (the config.ini [addon] url=
 * value or a built-in default) and retries the GET up to three times. Responses are deserialized
 * into raw JSON elements and passed through ValidateAndConvertAddons, which drops entries with
 * missing or mistyped fields and sorts the rest by priority. GetInstallMode reads the same [addon]
 * section independently and needs no instance.
 */
using System.Net.Http;
using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CynoLix
{
    /// <summary>
    /// 附加资源配置 API 结果。
    /// </summary>
    public class AddonConfigResult
    {
        /// <summary>
        /// Callers should branch on this or on ErrorType, because ErrorMessage is only filled by
        /// Failure.
        /// </summary>
        public bool IsSuccess { get; set; }

        public AddonConfigErrorType ErrorType { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Leaves ErrorMessage null, so code that logs the message on success must handle null.
        /// </summary>
        public static AddonConfigResult Success()
        {
            return new AddonConfigResult
            {
                IsSuccess = true,
                ErrorType = AddonConfigErrorType.None,
            };
        }

        /// <summary>
        /// Used by GetAddonResourcesAsync with a distinct ErrorType per failure path, so callers
        /// can tell an unsupported OS from an empty config, exhausted retries or an unexpected
        /// exception.
        /// </summary>
        public static AddonConfigResult Failure(AddonConfigErrorType errorType, string message)
        {
            return new AddonConfigResult
            {
                IsSuccess = false,
                ErrorType = errorType,
                ErrorMessage = message,
            };
        }
    }

    /// <summary>
    /// 附加资源配置服务
    /// 负责通过 API 获取各组件资源配置列表
    /// </summary>
    public class AddonConfigService
    {
        /// <summary>
        /// Awaited through NotifyResultAsync, so a callback that throws or returns a null Task
        /// cannot break or retry the fetch.
        /// </summary>
        public delegate Task ConfigResultCallback(AddonConfigResult result);

        // 附加资源配置 API 固定使用 HTTP。
        private const string DefaultConfigUrl = "http://apigate.config-service.example/d/client/auto_renewal/external/v1/get_common_config";
        /// <summary>
        /// Sent unescaped as the app_code query parameter of every config request.
        /// </summary>
        private const string AppCode = "yhb";
        /// <summary>
        /// Resolved against the application base directory, not the current working directory, by
        /// both GetConfigUrl and GetInstallMode.
        /// </summary>
        private const string ConfigFileName = "config.ini";

        /// <summary>
        /// One client per service instance, reused for all three retry attempts.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// A null callback is skipped, and any exception from the callback, including awaiting a
        /// null Task, is swallowed so the fetch result is still returned.
        /// </summary>
        private static async Task NotifyResultAsync(ConfigResultCallback callback, AddonConfigResult result)
        {
            try
            {
                if (callback != null)
                {
                    await callback(result);
                }
            }
            catch
            {
                /* 回调异常不影响主流程 */
            }
        }

        public AddonConfigService()
        {
            // A timeout surfaces as an exception caught by the retry loop, so a fully unreachable
            // server costs up to three 15 s timeouts plus two 1 s delays, about 47 s.
            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(15),
            };
        }

        /// <summary>
        /// 从客戶端包根目录 lumi_package.json 读取内置 Lumi 包。
        /// </summary>
        internal static AddonResource ReadBundledLumiConfig(string packageRoot, string extractedDirectory = null)
        {
            // Every failure here, including a missing property or a wrong JSON type, is caught
            // below and turned into null, which makes the caller fall back to the remote config.
            try
            {
                // A null packageRoot becomes an empty string, so the manifest is then looked up as
                // a relative path in the current working directory.
                var manifestFile = System.IO.Path.Combine(packageRoot ?? string.Empty, "lumi_package.json");
                if (!System.IO.File.Exists(manifestFile))
                {
                    Helps.OutPut("未找到内置 Lumi 清单，使用后台配置: " + manifestFile);
                    return null;
                }

                using (var document = JsonDocument.Parse(System.IO.File.ReadAllText(manifestFile)))
                {
                    // GetProperty throws when "version" or "file" is absent, and GetString throws
                    // when the value is not a JSON string; both end in the catch block.
                    var installedVersion = document.RootElement.GetProperty("version").GetString()?.Trim();
                    var bundledFile = document.RootElement.GetProperty("file").GetString();
                    // 打包脚本离线构建的基础包（version=0）不是真实资源，必须回退后台配置。
                    if (string.IsNullOrEmpty(installedVersion)
                        || installedVersion == "0"
                        || !Version.TryParse(installedVersion, out _)
                        || !string.Equals(bundledFile, installedVersion + ".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: version "1.2.3" passes only with file "1.2.3.zip" (any case);
                        // "0", "", "1" (Version.TryParse needs at least major.minor) or a file
                        // named "pkg.zip" all reject the manifest.
                        throw new System.IO.InvalidDataException("清单版本号或 ZIP 文件名无效");
                    }
                    // Stays null when no extracted directory is given, so the returned resource
                    // then carries no checksum.
                    string md5 = null;
                    if (!string.IsNullOrEmpty(extractedDirectory))
                    {
                        var sourcePackageFile = System.IO.Path.Combine(extractedDirectory, bundledFile);
                        if (!System.IO.File.Exists(sourcePackageFile))
                        {
                            // Caught below like any other error, so a manifest whose ZIP is
                            // missing also yields null rather than a resource without its file.
                            throw new System.IO.FileNotFoundException("清单对应的内置 Lumi ZIP 不存在", sourcePackageFile);
                        }
                        md5 = Helps.GetMD5FromFile(sourcePackageFile);
                    }

                    Helps.OutPut("使用内置 Lumi 清单，不请求后台配置: " + manifestFile + ", 版本=" + installedVersion + ", ZIP=" + bundledFile);
                    // DownloadUrl is left unset; the package is identified by BundledFileName
                    // instead of being downloaded.
                    return new AddonResource
                    {
                        Key = "lumi",
                        Name = "Agent",
                        TargetFolder = "lumi",
                        Version = installedVersion,
                        BundledFileName = bundledFile,
                        MD5 = md5,
                        Visible = true,
                        DefaultInstall = true,
                    };
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut("ERROR: 读取内置 Lumi 清单失败，使用后台配置: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取配置URL，优先从config.ini读取。
        /// </summary>
        private string GetConfigUrl()
        {
            // Minimal INI scan: only a url= line inside the first [addon] section counts, and a
            // read error just logs and falls through to the default.
            string configFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
            if (System.IO.File.Exists(configFile))
            {
                try
                {
                    string[] lines = System.IO.File.ReadAllLines(configFile);
                    bool inAddonSection = false;

                    foreach (string line in lines)
                    {
                        string trimmedLine = line.Trim();
                        // StartsWith also matches headers like "[addon]extra"; the check runs
                        // before the section-end check so the header itself does not end the
                        // section.
                        if (trimmedLine.StartsWith("[addon]"))
                        {
                            inAddonSection = true;
                            continue;
                        }

                        // The key must be written exactly "url=" with no space before the equals
                        // sign; "url = x" is not recognised.
                        if (inAddonSection && trimmedLine.StartsWith("url="))
                        {
                            // Skips the four characters of "url=" and trims the rest; an empty
                            // value does not return, and scanning continues for a later url= line
                            // in the same section.
                            string url = trimmedLine.Substring(4).Trim();
                            if (!string.IsNullOrEmpty(url))
                            {
                                Helps.OutPut("从config.ini读取到URL: " + url);
                                return url;
                            }
                        }

                        // The next section header ends the search, so url= lines after [addon] in
                        // other sections are ignored.
                        if (trimmedLine.StartsWith("[") && inAddonSection)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex2)
                {
                    Helps.OutPut("读取config.ini异常: " + ex2.Message);
                }
            }

            // Reached when the file is missing, unreadable, has no [addon] section, or its url=
            // values are all empty.
            Helps.OutPut("使用默认URL: " + DefaultConfigUrl);
            return DefaultConfigUrl;
        }

        /// <summary>
        /// 获取安装模式，从config.ini读取 [addon] 节的 installMode 字段。
        /// 返回 "Auto" 或 "Skip"，默认 "Auto"。
        /// </summary>
        public static string GetInstallMode()
        {
            // Uses the same section scan as GetConfigUrl but is static, so it can be called
            // without creating the service.
            string configFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
            if (System.IO.File.Exists(configFile))
            {
                try
                {
                    string[] lines = System.IO.File.ReadAllLines(configFile);
                    bool inAddonSection = false;

                    foreach (string line in lines)
                    {
                        string trimmedLine = line.Trim();
                        if (trimmedLine.StartsWith("[addon]"))
                        {
                            inAddonSection = true;
                            continue;
                        }

                        if (inAddonSection && trimmedLine.StartsWith("installMode="))
                        {
                            // Skips the 12 characters of "installMode="; like url=, the key must
                            // be written without spaces around the equals sign.
                            string mode = trimmedLine.Substring(12).Trim();
                            if (!string.IsNullOrEmpty(mode))
                            {
                                Helps.OutPut("从config.ini读取到installMode: " + mode);
                                // Only "Skip", compared case-insensitively, selects skipping; any
                                // other non-empty value, e.g. "Manual", is treated as "Auto".
                                if (mode.Equals("Skip", StringComparison.OrdinalIgnoreCase))
                                {
                                    return "Skip";
                                }
                                return "Auto";
                            }
                        }

                        if (trimmedLine.StartsWith("[") && inAddonSection)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex2)
                {
                    Helps.OutPut("读取config.ini installMode异常: " + ex2.Message);
                }
            }

            Helps.OutPut("使用默认installMode: Auto");
            return "Auto";
        }

        /// <summary>
        /// 对获取到的附加资源做必填校验和类型转换，不符合的资源过滤掉。
        /// 校验不通过的资源写日志并跳过，不影响其它合规资源。
        /// </summary>
        /// <param name="rawAddons">API返回的原始附加资源列表</param>
        /// <returns>通过校验的附加资源列表</returns>
        private List<AddonResource> ValidateAndConvertAddons(List<RawAddonResource> rawAddons)
        {
            // Entries are checked independently, so one bad entry is logged and skipped without
            // failing the whole list.
            List<AddonResource> result = new List<AddonResource>();

            foreach (RawAddonResource raw in rawAddons)
            {
                // 必填校验：任一必填项为空则跳过该资源，写日志但不影响其它资源
                List<string> missingFields = new List<string>();
                List<string> invalidValueFields = new List<string>();

                // Any element whose kind is not String (null, number, boolean, object) reads as
                // null and is then reported as missing.
                string key = raw.Key.ValueKind == JsonValueKind.String ? raw.Key.GetString() : null;
                string name = raw.Name.ValueKind == JsonValueKind.String ? raw.Name.GetString() : null;
                string downloadUrl = raw.DownloadUrl.ValueKind == JsonValueKind.String ? raw.DownloadUrl.GetString() : null;
                string md5 = raw.MD5.ValueKind == JsonValueKind.String ? raw.MD5.GetString() : null;
                string targetFolder = raw.TargetFolder.ValueKind == JsonValueKind.String ? raw.TargetFolder.GetString() : null;
                string version = raw.Version.ValueKind == JsonValueKind.String ? raw.Version.GetString() : null;
                string defaultInstall = raw.DefaultInstall.ValueKind == JsonValueKind.String ? raw.DefaultInstall.GetString() : null;
                string visible = raw.Visible.ValueKind == JsonValueKind.String ? raw.Visible.GetString() : null;
                // Priority and Size also accept JSON numbers; GetRawText keeps their literal text,
                // so 3 becomes "3" and 1.5 becomes "1.5".
                string priority = raw.Priority.ValueKind == JsonValueKind.String ? raw.Priority.GetString()
                                : raw.Priority.ValueKind == JsonValueKind.Number ? raw.Priority.GetRawText()
                                : null;
                string depended = raw.Depended.ValueKind == JsonValueKind.String ? raw.Depended.GetString() : null;
                string size = raw.Size.ValueKind == JsonValueKind.String ? raw.Size.GetString()
                            : raw.Size.ValueKind == JsonValueKind.Number ? raw.Size.GetRawText()
                            : null;
                string upgradeDesc = raw.UpgradeDescription.ValueKind == JsonValueKind.String ? raw.UpgradeDescription.GetString() : null;

                // Whitespace-only strings count as missing, so "  " for key fails here rather than
                // becoming an empty key after Trim.
                if (string.IsNullOrWhiteSpace(key)) missingFields.Add("key");
                if (string.IsNullOrWhiteSpace(name)) missingFields.Add("name");
                if (string.IsNullOrWhiteSpace(downloadUrl)) missingFields.Add("downloadUrl");
                if (string.IsNullOrWhiteSpace(md5)) missingFields.Add("md5");
                if (string.IsNullOrWhiteSpace(targetFolder)) missingFields.Add("targetFolder");
                if (string.IsNullOrWhiteSpace(version)) missingFields.Add("version");
                if (string.IsNullOrWhiteSpace(defaultInstall)) missingFields.Add("defaultInstall");

                // The missing-field check runs first, so defaultInstall is never null when
                // IsValidBoolString is called below.
                if (missingFields.Count > 0)
                {
                    Helps.OutPut("插件 [" + (key ?? "(未知)") + "] 必填字段缺失或为空，已跳过: " + string.Join(", ", missingFields));
                    continue; // 跳过该资源，不影响其它资源
                }

                // 类型校验：布尔字段和数字字段必须为预期类型，否则跳过
                if (!IsValidBoolString(defaultInstall))
                    invalidValueFields.Add("defaultInstall(只接受true/false)");

                // Visible and priority are optional: absence is allowed, but a present value of
                // the wrong form rejects the whole entry.
                if (!string.IsNullOrWhiteSpace(visible) && !IsValidBoolString(visible))
                    invalidValueFields.Add("visible(只接受true/false)");

                // A numeric priority like 1.5 gives "1.5", which int.TryParse rejects, so a
                // fractional priority drops the entry.
                if (!string.IsNullOrWhiteSpace(priority) && !int.TryParse(priority, out _))
                    invalidValueFields.Add("priority(只接受数字)");

                if (invalidValueFields.Count > 0)
                {
                    Helps.OutPut("插件 [" + key + "] 字段值非法，已跳过: " + string.Join(", ", invalidValueFields));
                    continue;
                }

                // All required strings are known non-blank here, so the Trim calls cannot hit
                // null; the optional fields use ?. instead.
                AddonResource resource = new AddonResource
                {
                    Key = key.Trim(),
                    Name = name.Trim(),
                    DownloadUrl = downloadUrl.Trim(),
                    MD5 = md5.Trim(),
                    TargetFolder = targetFolder.Trim(),
                    Version = version.Trim(),
                    DefaultInstall = defaultInstall.Trim().Equals("true", StringComparison.OrdinalIgnoreCase),
                    Visible = string.IsNullOrWhiteSpace(visible) || visible.Trim().Equals("true", StringComparison.OrdinalIgnoreCase), // visible 不传时默认为 true
                    Priority = int.TryParse(priority, out int priorityVal) ? priorityVal : 0,
                    Depended = depended?.Trim(),
                    Size = double.TryParse(size, out double sizeVal) ? sizeVal : 0,
                    UpgradeDescription = upgradeDesc?.Trim(),
                };

                // Size is never validated: a missing or unparsable size, e.g. "12MB", silently
                // becomes 0; double.TryParse uses the current culture.
                result.Add(resource);
            }

            // 按 priority 排序
            result.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            // The list was sorted ascending by Priority (missing priority counts as 0) with
            // List.Sort, which is not stable, so entries with equal priority may not keep the
            // API's order.
            return result;
        }

        /// <summary>
        /// Accepts "true" or "false" in any case with surrounding whitespace; "1", "yes" or blank
        /// are rejected.
        /// </summary>
        private bool IsValidBoolString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            return value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)
                || value.Trim().Equals("false", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取附加资源列表，失败时按固定间隔重试。
        /// 获取失败时通过 resultCallback 通知完整错误信息，不弹窗，由调用方保底。
        /// </summary>
        /// <param name="appVersion">原安装包版本，用于请求参数；为空时读取当前安装包版本。</param>
        /// <param name="resultCallback">API 结果回调，用于传出错误码和错误信息。</param>
        /// <returns>附加资源配置列表</returns>
        public async Task<List<AddonResource>> GetAddonResourcesAsync(ConfigResultCallback resultCallback = null, string appVersion = null, bool preferBundledPackage = false, string bundledPackageDirectory = null)
        {
            // Keeps the last attempt's exception message for the final MaxRetriesExceeded report.
            string lastError = string.Empty;

            try
            {
                // 系统环境检查：仅支持 Windows 10 1809 及以上 64位系统
                if (!IsWindows10OrHigher())
                {
                    Helps.OutPut("系统版本低于Win10，跳过获取附加资源配置");
                    // The callback receives one result on each outcome path, and every path
                    // returns a non-null list, empty on failure.
                    await NotifyResultAsync(resultCallback, AddonConfigResult.Failure(
                        AddonConfigErrorType.SystemNotSupported, "系统环境检查不通过，不支持获取附加资源配置"));
                    return new List<AddonResource>();
                }

                // When the bundled manifest is unusable, ReadBundledLumiConfig returns null and
                // control falls through to the remote config below.
                if (preferBundledPackage)
                {
                    // Trailing separators are trimmed first because GetParent on "C:\App\bin\"
                    // returns "C:\App\bin" itself; after trimming it returns "C:\App", the package
                    // root.
                    var packageRoot = System.IO.Directory.GetParent(
                        System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd(
                            System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar))?.FullName;
                    // A usable bundled package replaces the entire remote list with this single
                    // Lumi entry.
                    var bundled = ReadBundledLumiConfig(packageRoot, bundledPackageDirectory);
                    if (bundled != null)
                    {
                        await NotifyResultAsync(resultCallback, AddonConfigResult.Success());
                        return new List<AddonResource> { bundled };
                    }
                }

                string configUrl = GetConfigUrl();
                // An explicit appVersion wins; otherwise the running executable's version is sent.
                string currentAppVersion = string.IsNullOrWhiteSpace(appVersion) ? Helps.GetExeVersion() : appVersion;
                // Both values are inserted as-is without URL escaping, e.g.
                // "...get_common_config?app_version=1.2.0&app_code=yhb".
                string requestUrl = $"{configUrl}?app_version={currentAppVersion}&app_code={AppCode}";

                // Only exceptions trigger another attempt; a response that parses but reports
                // failure or no config returns at once without retrying.
                for (int attempt = 1; attempt <= 3; attempt++)
                {
                    try
                    {
                        Helps.OutPut($"请求附加资源配置 [第{attempt}/{3}次]: {requestUrl}");

                        // Non-success HTTP status codes, timeouts and network errors throw here
                        // and are retried.
                        string rawJson = await _httpClient.GetStringAsync(requestUrl);

                        // 日志打印原始 JSON（仅供排查，校验表过滤在解析后执行）
                        string logJson = rawJson.Length > 1000 ? rawJson.Substring(0, 1000) + "..." : rawJson;
                        // Only the first 1000 characters are logged to keep the log bounded; the
                        // full text is still what gets parsed.
                        Helps.OutPut($"原始响应数据: {logJson}");

                        // 解析为原始 JSON 结构
                        RawAddonConfigResponse rawResponse = JsonSerializer.Deserialize<RawAddonConfigResponse>(rawJson);

                        // A JSON null body makes Deserialize return null, so this dereference
                        // throws and is handled as a retryable failure rather than ConfigEmpty.
                        if (!rawResponse.IsSuccess || rawResponse.Data?.Config == null)
                        {
                            Helps.OutPut("附加资源配置获取失败或为空");
                            await NotifyResultAsync(resultCallback, AddonConfigResult.Failure(
                                AddonConfigErrorType.ConfigEmpty, "后台返回配置为空或解析失败"));
                            return new List<AddonResource>();
                        }

                        // 对每个 AddonResource 做必填校验（key/name/downloadUrl/md5/targetFolder/version/defaultInstall）
                        // 不符合的写日志跳过，不影响其它资源
                        List<AddonResource> validResources = ValidateAndConvertAddons(rawResponse.Data.Config.Values.ToList());

                        // The first count includes entries rejected by validation, so the two
                        // numbers show how many were dropped.
                        Helps.OutPut($"获取到 {rawResponse.Data.Config.Count} 个附加资源，校验通过 {validResources.Count} 个");
                        await NotifyResultAsync(resultCallback, AddonConfigResult.Success());
                        return validResources;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from deserialization or validation are caught here too and
                        // retried like network errors.
                        lastError = ex.Message;
                        Helps.OutPut($"获取附加资源配置 [第{attempt}/{3}次] 失败: {ex.Message}");
                        // No delay after the final attempt, so failure is reported as soon as the
                        // third try fails.
                        if (attempt < 3)
                            await Task.Delay(1000);
                    }
                }

                // Reached only when all three attempts threw.
                Helps.OutPut($"获取附加资源配置失败，已重试{3}次，最后错误: {lastError}");
                await NotifyResultAsync(resultCallback, AddonConfigResult.Failure(
                    AddonConfigErrorType.MaxRetriesExceeded, "超过最大重试次数，最后错误: " + lastError));
                return new List<AddonResource>();
            }
            catch (Exception ex)
            {
                // Catches failures outside the retry loop, such as from the OS check or reading
                // the executable version.
                Helps.OutPut($"获取附加资源配置异常: {ex.Message}");
                await NotifyResultAsync(resultCallback, AddonConfigResult.Failure(
                    AddonConfigErrorType.UnknownError, "未知异常: " + ex.Message));
                return new List<AddonResource>();
            }
        }

        /// <summary>
        /// 检查是否为 Windows 10 1809 (Build 17763) 或更高版本
        /// 同时满足：Win10及以上系统(任意版本号) + 64位系统
        /// Windows Server 2019 = Build 17763 (1809)
        /// </summary>
        /// <returns>满足条件返回 true，否则返回 false</returns>
        private bool IsWindows10OrHigher()
        {
            // 检查 64 位系统
            bool is64Bit = System.Environment.Is64BitOperatingSystem;

            // 获取系统版本信息
            Version osVersion = System.Environment.OSVersion.Version;

            // 获取操作系统版本字符串
            string osVersionString = System.Environment.OSVersion.VersionString;

            // Logs the raw values before deciding, so a rejection can be traced to the exact
            // version and bitness.
            Helps.OutPut($"系统环境检测: 操作系统={osVersionString}, 版本={osVersion.Major}.{osVersion.Minor}.{osVersion.Build}, 64位={is64Bit}");

            // 1. 首先检查是否为 64 位系统
            if (!is64Bit)
            {
                Helps.OutPut($"系统环境不支持: 仅支持64位操作系统");
                return false;
            }

            // 2. 检查是否为服务器系统 (Windows Server 系列)
            bool isServer = osVersionString.Contains("Server");

            // The check is a case-sensitive substring match on the version string.
            if (isServer)
            {
                // Windows Server 2019 及以上版本
                // Build 17763+ = Server 2019 及以上
                // 判断逻辑: 先判断主版本号 >= 10，再判断 Build >= 17763
                if (osVersion.Major >= 10 && osVersion.Build >= 17763)
                {
                    Helps.OutPut($"系统环境检查通过: Windows Server 2019 (1809) 及以上");
                    return true;
                }
                Helps.OutPut($"系统环境不支持: 当前Server版本 {osVersion.Build} 低于最低要求 17763");
                return false;
            }

            // 3. 客户端系统: Windows 10 1809
            // Windows 10 1809 = Build 17763
            // Windows 10 2004 = Build 19041
            // Windows 11 = Build 22000+
            // 判断逻辑: 先判断主版本号 >= 10，再判断 Build >= 17763
            if (osVersion.Major >= 10 && osVersion.Build >= 17763)
            {
                Helps.OutPut($"系统环境检查通过: Windows 10 1809 及以上");
                return true;
            }

            // Also reached for versions whose major number is below 10, where the logged build
            // number alone does not show the reason.
            Helps.OutPut($"系统环境不支持: 当前Win10版本 {osVersion.Build} 低于最低要求 17763");
            return false;
        }
    }
}
