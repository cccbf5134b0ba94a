using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Plugins
{
    // Launcher configuration. Defaults: local feed on :8080, manifest latest.yml, product "TClaw".
    // The launcher exe name is always <ProductName>.exe ("TClaw.exe").
    // TClawLauncher.config.json (ReadCommentHandling=Skip) next to the app can switch the feed
    // to a Nextcloud Public Share and override the defaults.
    public static class LauncherConfig
    {
        public static FeedKind FeedKind = FeedKind.Direct;
        // Direct: the feed base URL (with trailing slash) + manifest + installer file names.
        public static string FeedBaseUrl = "http://127.0.0.1:8080/";
        public static string ManifestFile = "latest.yml";
        // NextcloudShare: Public Share WebDAV; the share token is a URL path segment.
        public static string NextcloudBaseUrl = "https://nextcloud.example.com";
        public static string NextcloudShareToken = "";
        public static string ProductName = "TClaw";
        public static int HostApiPort = 13210;
        public static double InstallSizeFactor = 2.4;
        public static bool ForceReinstall = false;

        public static string InstallDir =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs", ProductName);
        public static string ExeName => ProductName + ".exe";
        public static string FrontendUrl => $"http://127.0.0.1:{HostApiPort}/";
        public static string DownloadCachePath =>
            Path.Combine(Path.GetTempPath(), "tclaw-launcher");
        public static string InstallProgressFile =>
            Path.Combine(Path.GetTempPath(), "tclaw-install-progress.txt");

        // Full artifact/manifest URL for a remote file, per the configured feed.
        public static string BuildFileUrl(string fileName)
        {
            if (FeedKind == FeedKind.NextcloudShare)
            {
                // Public Share WebDAV: the share token is the path segment before the file name.
                return NextcloudBaseUrl.TrimEnd('/') + "/public.php/dav/files/"
                       + NextcloudShareToken + "/" + Uri.EscapeDataString(fileName);
            }
            return FeedBaseUrl + fileName;
        }

        // Load the packaged config if present; bad/missing → keep the defaults.
        public static void Load()
        {
            try
            {
                string path = Path.Combine(AppContext.BaseDirectory, "TClawLauncher.config.json");
                if (!File.Exists(path)) return;
                var opt = new System.Text.Json.JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    ReadCommentHandling = System.Text.Json.JsonCommentHandling.Skip,
                    AllowTrailingCommas = true,
                };
                var cfg = System.Text.Json.JsonSerializer.Deserialize<FileConfig>(File.ReadAllText(path), opt);
                if (cfg == null) return;

                if (Enum.TryParse(cfg.FeedKind, true, out FeedKind kind)) FeedKind = kind;
                if (!string.IsNullOrWhiteSpace(cfg.FeedBaseUrl)) FeedBaseUrl = EnsureTrailingSlash(cfg.FeedBaseUrl!);
                if (!string.IsNullOrWhiteSpace(cfg.ManifestFile)) ManifestFile = cfg.ManifestFile!;
                if (!string.IsNullOrWhiteSpace(cfg.Nextcloud?.BaseUrl)) NextcloudBaseUrl = cfg.Nextcloud!.BaseUrl!;
                if (cfg.Nextcloud?.ShareToken != null) NextcloudShareToken = cfg.Nextcloud.ShareToken!;
                if (!string.IsNullOrWhiteSpace(cfg.ProductName)) ProductName = cfg.ProductName!;
                if (cfg.HostApiPort is > 0) HostApiPort = cfg.HostApiPort.Value;
                if (cfg.InstallSizeFactor is > 0) InstallSizeFactor = cfg.InstallSizeFactor.Value;
                if (cfg.ForceReinstall is { } fr) ForceReinstall = fr;
            }
            catch { /* keep defaults */ }
        }

        private static string EnsureTrailingSlash(string s) => s.EndsWith("/") ? s : s + "/";

        private class FileConfig
        {
            public string? FeedKind { get; set; }
            public string? FeedBaseUrl { get; set; }
            public string? ManifestFile { get; set; }
            public NextcloudConfig? Nextcloud { get; set; }
            public string? ProductName { get; set; }
            public int? HostApiPort { get; set; }
            public double? InstallSizeFactor { get; set; }
            public bool? ForceReinstall { get; set; }
        }

        private class NextcloudConfig
        {
            public string? BaseUrl { get; set; }
            public string? ShareToken { get; set; }
        }
    }
}
