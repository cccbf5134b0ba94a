using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Weldalio.Core.Protocols;
using Weldalio.Util;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// What the page adapter does: the addresses whose navigations it intercepts, the marker it adds
    /// to the user agent and the scripts it injects into an intercepted page one after another.
    /// </summary>
    public class AdapterModel
    {
        [JsonPropertyName("InterceptionRegexs")]
        public List<string> InterceptionPatterns { get; set; } = new List<string>();

        public string ExtraUa { get; set; }

        /// <summary>File names under the adapter folder, in the order they are injected.</summary>
        public List<string> InjectJsFiles { get; set; } = new List<string>();

        [JsonIgnore]
        public List<Regex> InterceptionRegexs { get; internal set; } = new List<Regex>();
    }

    /// <summary>
    /// The page adapter's configuration, read once from Adapter\AdapterConfig.json beside the program;
    /// a missing or unreadable file leaves the adapter off (nothing is intercepted).
    /// </summary>
    public class AdapterConfig : Singleton<AdapterConfig>
    {
        public static string AdapterDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Adapter");

        public AdapterModel AdapterModel { get; }

        private AdapterConfig() : this(Path.Combine(AdapterDirectory, "AdapterConfig.json"))
        {
        }

        internal AdapterConfig(string path)
        {
            AdapterModel = Read(path);
            AdapterModel.InterceptionRegexs = AdapterModel.InterceptionPatterns
                .Where(p => !string.IsNullOrEmpty(p))
                .Select(p => new Regex(p, RegexOptions.IgnoreCase))
                .ToList();
        }

        private static AdapterModel Read(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonSerializer.Deserialize<AdapterModel>(File.ReadAllText(path)) ?? new AdapterModel();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("AdapterConfig " + path + ": " + ex.Message);
            }
            return new AdapterModel();
        }

        public bool ShouldBeInterCept(string url)
        {
            return !string.IsNullOrEmpty(url) && AdapterModel.InterceptionRegexs.Any(r => r.IsMatch(url));
        }

        public void ReportWebException(JsonElement report)
        {
            Logger.Error("adapted page exception: " + report.GetRawText());
        }

        public void ReportUnsupportedJs(JsonElement report)
        {
            Logger.Warning("adapted page unsupported script: " + report.GetRawText());
        }
    }
}
