/*
 * Downloads an update artifact named by a manifest and can check its hash. DownloadAsync maps the
 * manifest path to a URL through LauncherConfig. It streams the body in 1 MiB chunks into a file
 * of the same name in the cache directory, reporting DownloadProgress about every 150 ms and once
 * more at the end. VerifySha512Async reads the finished file, so it belongs after DownloadAsync
 * has returned that path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A snapshot passed to IProgress. TotalBytes is null when neither the response nor the
    /// manifest gave a size, and in that case Fraction stays 0.
    /// </summary>
    public class DownloadProgress
    {
        public long BytesReceived { get; init; }
        public long? TotalBytes { get; init; }
        public double BytesPerSecond { get; init; }
        // 0..1 fraction (null-safe).
        public double Fraction =>
            (TotalBytes is { } total && total > 0) ? (double)BytesReceived / total : 0.0;
    }

    // Builds the feed URL, streams to a local temp file with progress, reads Content-Length
    // (or the manifest size) as TotalBytes, optionally verifies the byte-exact SHA-512.
    // On success the file is left in the temp cache dir for install.
    public class DownloadService
    {
        private readonly HttpClient _http;
        public DownloadService(HttpClient http) => _http = http;

        // Stream the manifest's file into the temp cache dir.
        public async Task<string> DownloadAsync(UpdateManifest manifest,
            IProgress<DownloadProgress>? progress, CancellationToken ct = default)
        {
            Directory.CreateDirectory(LauncherConfig.DownloadCachePath);
            // Only the last segment of manifest.Path is kept. A manifest path like "sub/app.exe"
            // is therefore saved as "app.exe" in the cache directory.
            string dest = Path.Combine(LauncherConfig.DownloadCachePath, Path.GetFileName(manifest.Path));
            string url = LauncherConfig.BuildFileUrl(manifest.Path);

            // ResponseHeadersRead returns once the headers arrive, so the body is streamed rather
            // than buffered and Content-Length is available before reading.
            using var resp = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
            resp.EnsureSuccessStatusCode();
            long? total = resp.Content.Headers.ContentLength;
            // A manifest Size of 0 or less is treated as unknown.
            total ??= manifest.Size > 0 ? (long?)manifest.Size : null;

            try
            {
                using var src = await resp.Content.ReadAsStreamAsync();
                // FileMode.Create truncates any file left by an earlier attempt.
                using var fs = new FileStream(dest, FileMode.Create, FileAccess.Write, FileShare.None,
                                                    bufferSize: 1 << 20, useAsync: true);
                var buffer = new byte[1 << 20];
                long received = 0, lastReceived = 0;
                var clock = Stopwatch.StartNew();
                TimeSpan lastReport = TimeSpan.Zero;

                while (true)
                {
                    int read = await src.ReadAsync(buffer, 0, buffer.Length, ct);
                    if (read <= 0) break;
                    await fs.WriteAsync(buffer, 0, read, ct);
                    received += read;

                    var now = clock.Elapsed;
                    if ((now - lastReport).TotalMilliseconds >= 150)
                    {
                        // The rate covers only bytes since the last report. For example, 3 MiB
                        // over 0.15 s gives about 20 MiB/s. The 0.001 s floor keeps the divisor
                        // non-zero.
                        double bps = (received - lastReceived) / Math.Max(0.001, (now - lastReport).TotalSeconds);
                        progress?.Report(new DownloadProgress { BytesReceived = received, TotalBytes = total, BytesPerSecond = bps });
                        lastReceived = received;
                        lastReport = now;
                    }
                }
                // When no size was known, received is reported as the total, so the final Fraction
                // is 1.0 whenever at least one byte arrived.
                progress?.Report(new DownloadProgress { BytesReceived = received, TotalBytes = total ?? received, BytesPerSecond = 0 });

                return dest;
            }
            catch (OperationCanceledException)
            {
                // Only cancellation removes the partial file. The exception is then rethrown to
                // the caller.
                try { if (File.Exists(dest)) File.Delete(dest); } catch { /* best-effort */ }
                throw;
            }
        }

        // SHA-512 over the whole file; null/empty expectedBase64 → true (caller decides skip-verify).
        public async Task<bool> VerifySha512Async(string file, string? expectedBase64, CancellationToken ct = default)
        {
            // The file is not even opened when no hash is expected.
            if (string.IsNullOrWhiteSpace(expectedBase64)) return true;
            using var fs = File.OpenRead(file);
            using var sha = SHA512.Create();
            byte[] actual = await Task.Run(() => sha.ComputeHash(fs), ct);
            // Compares Base64 text with an ordinal comparison, so the expected value must use the
            // same standard Base64 alphabet and padding.
            return string.Equals(Convert.ToBase64String(actual), expectedBase64, StringComparison.Ordinal);
        }
    }
}
