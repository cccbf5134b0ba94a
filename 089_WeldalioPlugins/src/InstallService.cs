/*
 * Runs a cached installer silently and turns its run into a stream of InstallProgress.
 * InstallAsync starts the process with the install directory. Every 250 ms, Compose blends the
 * last parsable sentinel line (percent and stage key) with the bytes already in the install
 * directory over an estimated installed size. Progress stays at or below 0.99 until the process
 * exits with code 0 and the product exe exists. Then a Completed report at 1.0 is sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Stage holds display text already mapped by StageLabel, not the raw sentinel key.
    /// </summary>
    public class InstallProgress
    {
        public double Fraction { get; init; }
        public string Stage { get; init; } = "安装中";
        public bool Completed { get; init; }
    }

    // Silent local install. Runs the cached installer with `/S /D=<installDir>`, polls the
    // installer's sentinel file for phase progress, with a byte-based estimate as fallback.
    public class InstallService
    {
        public async Task InstallAsync(string installerPath, long compressedSize,
            IProgress<InstallProgress> progress, CancellationToken ct = default)
        {
            string installDir = LauncherConfig.InstallDir;
            Directory.CreateDirectory(installDir);
            // Clear any stale sentinel before starting.
            TryDelete(LauncherConfig.InstallProgressFile);

            // Uses the larger of the manifest size and the actual file length, so a size of 0
            // still yields an estimate.
            long archive = Math.Max(compressedSize, new FileInfo(installerPath).Length);
            // Example: a 100 MB archive with factor 2.4 gives an estimated 240 MB installed.
            long estTotal = (long)(archive * LauncherConfig.InstallSizeFactor);

            var psi = new ProcessStartInfo
            {
                FileName = installerPath,
                Arguments = "/S /D=" + installDir,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using var proc = Process.Start(psi)
                ?? throw new InvalidOperationException("无法启动安装程序进程。");
            while (!proc.HasExited)
            {
                progress.Report(Compose(installDir, estTotal));
                // Cancellation only leaves the polling loop here. The kill and the rethrow happen
                // below, so the process is not left running unobserved.
                try { await Task.Delay(250, ct); }
                catch (OperationCanceledException) { break; }
            }
            if (ct.IsCancellationRequested)
            {
                try { if (!proc.HasExited) proc.Kill(); } catch { /* already ended */ }
                ct.ThrowIfCancellationRequested();
            }
            // After the loop, HasExited is true on the normal path. WaitForExit makes sure
            // ExitCode can be read.
            proc.WaitForExit();
            if (proc.ExitCode != 0)
                throw new InvalidOperationException($"安装程序退出码 {proc.ExitCode}。");
            // Exit code 0 alone is not accepted. The product exe must also be present in the
            // install directory.
            if (!File.Exists(Path.Combine(installDir, LauncherConfig.ExeName)))
                throw new FileNotFoundException($"安装完成但未在 {installDir} 找到 {LauncherConfig.ExeName}。");
            progress.Report(new InstallProgress { Fraction = 1.0, Stage = "完成", Completed = true });
            TryDelete(LauncherConfig.InstallProgressFile);
        }

        /// <summary>
        /// Unknown keys and the empty key returned when no sentinel is readable both map to the
        /// generic label.
        /// </summary>
        private static string StageLabel(string key) => key switch
        {
            "preparing"  => "准备安装，检查运行中的进程",
            "extracting" => "解压应用文件…",
            "integrating" => "集成系统配置",
            "path"       => "更新 PATH 与系统集成",
            "done"       => "完成",
            _            => "安装中",
        };

        /// <summary>
        /// Example: sentinel 40% with 120 of 240 MB written gives max(0.40, 0.50) = 0.50. The byte
        /// estimate is capped at 0.85, so it cannot run ahead. At 92% the sentinel alone gives
        /// 0.92. Either way the result is capped at 0.99 until completion.
        /// </summary>
        private static InstallProgress Compose(string installDir, long estTotal)
        {
            var (pct, stage) = ReadSentinel();
            // Sentinel progress wins from 88% on; below that the byte-based estimate is the fallback.
            double f = pct >= 88
                ? pct / 100.0
                : Math.Min(0.85, Math.Max(pct / 100.0,
                    estTotal > 0 ? (double)DirSize(installDir) / estTotal : 0.0));
            return new InstallProgress { Fraction = Math.Min(0.99, f), Stage = StageLabel(stage) };
        }

        /// <summary>
        /// Scans from the end, so the newest non-empty line of the form "percent|key" wins. Lines
        /// that do not parse are skipped. FileShare.ReadWrite lets the installer keep writing while
        /// this reads.
        /// </summary>
        private static (int pct, string stage) ReadSentinel()
        {
            try
            {
                using var fs = new FileStream(LauncherConfig.InstallProgressFile, FileMode.Open,
                    FileAccess.Read, FileShare.ReadWrite);
                using var sr = new StreamReader(fs);
                var lines = sr.ReadToEnd().Split('\n');
                for (int i = lines.Length - 1; i >= 0; i--)
                {
                    var line = lines[i].Trim();
                    if (line.Length == 0) continue;
                    var parts = line.Split('|');
                    if (parts.Length >= 2 && int.TryParse(parts[0].Trim(), out int pct))
                        return (pct, parts[1].Trim());
                }
            }
            catch { /* missing/locked → not ready yet */ }
            return (0, "");
        }

        private static void TryDelete(string path)
        {
            try { if (File.Exists(path)) File.Delete(path); } catch { /* best-effort */ }
        }

        /// <summary>
        /// Files whose length cannot be read count as 0, and any enumeration failure yields 0. The
        /// estimate therefore lags rather than throws.
        /// </summary>
        private static long DirSize(string dir)
        {
            if (!Directory.Exists(dir)) return 0;
            try
            {
                return new DirectoryInfo(dir).EnumerateFiles("*", SearchOption.AllDirectories)
                    .Sum(f => { try { return f.Length; } catch { return (long)0; } });
            }
            catch { return 0; }
        }
    }
}
