/*
 * Defines the JSON shapes for add-on configuration and install records. The raw response types
 * keep every item field as a JsonElement, so a value can be read whether the API sends it as a
 * number or a string. AddonResource is the typed item that the install service reads, and
 * AddonConfigData holds a map of these items by key. InstalledAddonsConfig is the root of the
 * saved install record list, with one InstalledAddon per installed item.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CynoLix
{
    /// <summary>
    /// 附加资源配置数据
    /// </summary>
    public class AddonConfigData
    {
        /// <summary>
        /// 配置字典，key为附加资源标识
        /// </summary>
        [JsonPropertyName("config")]
        public Dictionary<string, AddonResource>? Config { get; set; }
    }

    /// <summary>
    /// API 原始插件数据（字段可能为数字或字符串，需灵活解析）
    /// </summary>
    public class RawAddonResource
    {
        /// <summary>
        /// Each field in this class is kept as a JsonElement instead of a concrete type, so the
        /// reading code can decide how to parse it whichever JSON kind arrives.
        /// </summary>
        [JsonPropertyName("key")]
        public System.Text.Json.JsonElement Key { get; set; }

        [JsonPropertyName("name")]
        public System.Text.Json.JsonElement Name { get; set; }

        [JsonPropertyName("downloadUrl")]
        public System.Text.Json.JsonElement DownloadUrl { get; set; }

        [JsonPropertyName("md5")]
        public System.Text.Json.JsonElement MD5 { get; set; }

        [JsonPropertyName("targetFolder")]
        public System.Text.Json.JsonElement TargetFolder { get; set; }

        /// <summary>
        /// The typed counterpart is a double, while this element may hold either a JSON number or a
        /// numeric string.
        /// </summary>
        [JsonPropertyName("size")]
        public System.Text.Json.JsonElement Size { get; set; }

        [JsonPropertyName("defaultInstall")]
        public System.Text.Json.JsonElement DefaultInstall { get; set; }

        [JsonPropertyName("version")]
        public System.Text.Json.JsonElement Version { get; set; }

        [JsonPropertyName("priority")]
        public System.Text.Json.JsonElement Priority { get; set; }

        [JsonPropertyName("depended")]
        public System.Text.Json.JsonElement Depended { get; set; }

        [JsonPropertyName("visible")]
        public System.Text.Json.JsonElement Visible { get; set; }

        [JsonPropertyName("update_description")]
        public System.Text.Json.JsonElement UpgradeDescription { get; set; }
    }

    /// <summary>
    /// API 原始响应结构
    /// </summary>
    public class RawAddonConfigResponse
    {
        [JsonPropertyName("data")]
        public RawAddonConfigData? Data { get; set; }

        /// <summary>
        /// Kept as a JsonElement like the item fields, and read as a 32-bit integer by IsSuccess.
        /// </summary>
        [JsonPropertyName("status_code")]
        public System.Text.Json.JsonElement StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string? StatusMsg { get; set; }

        /// <summary>
        /// Success needs both a status_code of 0 and a non-null config map, so a zero status with a
        /// missing data or config object still counts as failure.
        /// </summary>
        public bool IsSuccess => StatusCode.GetInt32() == 0 && Data?.Config != null;
    }

    public class RawAddonConfigData
    {
        /// <summary>
        /// Keys of this map are the add-on identifiers, matching the map in AddonConfigData.
        /// </summary>
        [JsonPropertyName("config")]
        public Dictionary<string, RawAddonResource>? Config { get; set; }
    }

    /// <summary>
    /// 安装记录配置
    /// </summary>
    public class InstalledAddonsConfig
    {
        /// <summary>
        /// Starts as an empty list, so a record file that omits the property still deserializes to
        /// a list that can be iterated.
        /// </summary>
        [JsonPropertyName("installedAddons")]
        public List<InstalledAddon> InstalledAddons { get; set; } = new();
    }
    /// <summary>
    /// 附加资源（插件）：后台配置校验后的一项，或内置 Lumi 清单
    /// </summary>
    public class AddonResource
    {
        /// <summary>
        /// A key equal to "lumi" in any case switches the install service to its bundled-package
        /// path and telemetry. Every key also names the temporary download folder.
        /// </summary>
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// The install service compares this value case-insensitively with the downloaded archive's
        /// hash. After a bundled Lumi install, it is overwritten with the bundled file's hash.
        /// </summary>
        [JsonPropertyName("md5")]
        public string MD5 { get; set; }

        /// <summary>安装根目录下的目标文件夹</summary>
        [JsonPropertyName("targetFolder")]
        public string TargetFolder { get; set; }

        [JsonPropertyName("size")]
        public double Size { get; set; }

        [JsonPropertyName("defaultInstall")]
        public bool DefaultInstall { get; set; }

        /// <summary>
        /// When a bundled Lumi zip is used, the install service replaces this value with the zip's
        /// file name without its extension.
        /// </summary>
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("priority")]
        public int Priority { get; set; }

        /// <summary>所依赖插件的 key</summary>
        [JsonPropertyName("depended")]
        public string Depended { get; set; }

        /// <summary>
        /// Defaults to true, so entries whose JSON omits visible are treated as visible.
        /// </summary>
        [JsonPropertyName("visible")]
        public bool Visible { get; set; } = true;

        [JsonPropertyName("update_description")]
        public string UpgradeDescription { get; set; }

        /// <summary>安装包内置的 Lumi ZIP 文件名（仅内置清单有值）</summary>
        [JsonPropertyName("bundledFile")]
        public string BundledFileName { get; set; }
    }

    /// <summary>
    /// addon_installed.json 中的一条安装记录
    /// </summary>
    public class InstalledAddon
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("targetFolder")]
        public string TargetFolder { get; set; }

        [JsonPropertyName("installPath")]
        public string InstallPath { get; set; }

        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonPropertyName("md5")]
        public string MD5 { get; set; }

        [JsonPropertyName("installedTime")]
        public string InstalledTime { get; set; }
    }
}
