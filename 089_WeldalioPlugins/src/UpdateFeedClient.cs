/*
 * Fetches the update manifest over HTTP and parses it with a simple line scan instead of a YAML
 * parser. The result is the version, the installer file name, its SHA-512 and its size. A field
 * that is never found keeps its empty default, or 0 for the size.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Plugins
{
    public class UpdateFeedClient
    {
        private readonly HttpClient _http;

        public UpdateFeedClient(HttpClient http)
        {
            _http = http;
        }

        public async Task<UpdateManifest> FetchAsync(CancellationToken ct = default(CancellationToken))
        {
            string url = LauncherConfig.BuildFileUrl(LauncherConfig.ManifestFile);
            using var resp = await _http.GetAsync(url, ct);
            // A non-success status throws here, so Parse only ever sees a body from a successful
            // response.
            resp.EnsureSuccessStatusCode();
            string yaml = await resp.Content.ReadAsStringAsync();
            return Parse(yaml);
        }

        /// <summary>
        /// Every line is trimmed, so indentation is ignored: a "sha512:" nested under a list entry
        /// counts the same as a top-level one. A line such as "- url: x" is not matched. For each
        /// key, the first match wins.
        /// </summary>
        internal static UpdateManifest Parse(string yaml)
        {
            var m = new UpdateManifest();
            string[] lines = yaml.Replace("\r\n", "\n").Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (m.Version.Length == 0 && line.StartsWith("version:"))
                {
                    m.Version = Val(line);
                    continue;
                }
                if (m.Path.Length == 0 && line.StartsWith("path:"))
                {
                    m.Path = Val(line);
                    continue;
                }
                // "url:" fills Path only when no "path:" line came first. Whichever of the two
                // appears first is kept.
                if (m.Path.Length == 0 && line.StartsWith("url:"))
                {
                    m.Path = Val(line);
                    continue;
                }
                if (m.Sha512.Length == 0 && line.StartsWith("sha512:"))
                {
                    m.Sha512 = Val(line);
                    continue;
                }
                long sz;
                // A size that does not parse as a long leaves Size at 0, so a later valid "size:"
                // line can still set it.
                if (m.Size == 0 && line.StartsWith("size:") && long.TryParse(Val(line), out sz))
                    m.Size = sz;
            }
            return m;
        }

        private static string Val(string line)
        {
            // Splits at the first colon, so a URL value keeps its own colons. One matching pair of
            // surrounding quotes is removed: "path: 'Setup.exe'" gives Setup.exe.
            string v = line.Substring(line.IndexOf(':') + 1).Trim();
            if (v.Length >= 2 && (v[0] == '\'' || v[0] == '"') && v[v.Length - 1] == v[0])
                v = v.Substring(1, v.Length - 2);
            return v;
        }
    }

    public class UpdateManifest
    {
        public string Version { get; set; } = "";
        public string Path { get; set; } = "";
        public string Sha512 { get; set; } = "";
        public long Size { get; set; }
    }
}
