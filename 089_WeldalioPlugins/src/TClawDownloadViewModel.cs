/*
 * Drives the setup screen through a fixed order of stages: read the update manifest, download the
 * installer, check its SHA-512, install silently, launch the process, then poll the local frontend
 * until it answers. Each stage publishes a title, a detail line and progress through
 * change-notifying properties, and the view binds to them. A single HttpClient is shared by the
 * feed, download and lifecycle helpers. The CancellationTokenSource is used once per run: Cancel
 * trips it and Restart swaps in a new one. When the frontend is ready, the setup panel is hidden
 * and the browser is pointed at it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Plugins
{
    public class TClawDownloadViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The 30-minute timeout applies to every request made through this shared client, so a
        /// large installer download is not cut off. The frontend probes set their own 3-second
        /// limit.
        /// </summary>
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
        private readonly UpdateFeedClient _feed;
        private readonly DownloadService _download;
        private readonly InstallService _install;
        private readonly TclawLifecycle _lifecycle;
        /// <summary>
        /// Reassigned only by Restart, because a source that has been cancelled stays cancelled.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public TClawDownloadViewModel()
        {
            _http.DefaultRequestHeaders.UserAgent.ParseAdd("TClawLauncher/1.0");
            _feed = new UpdateFeedClient(_http);
            _download = new DownloadService(_http);
            _install = new InstallService();
            _lifecycle = new TclawLifecycle(_http);
        }

        public async Task RunAsync()
        {
            try
            {
                HasError = false;
                IsCancelled = false;
                IsWorking = true;
                var ct = _cts.Token;

                // ForceReinstall skips the installed check, so download and install happen again
                // even when the exe exists.
                if (LauncherConfig.ForceReinstall || !_lifecycle.IsInstalled)
                {
                    SetStage("获取版本信息", "读取 " + LauncherConfig.BuildFileUrl(LauncherConfig.ManifestFile), indeterminate: true);
                    UpdateManifest manifest = await _feed.FetchAsync(ct);
                    if (string.IsNullOrEmpty(manifest.Path))
                        throw new InvalidOperationException("latest.yml 未解析出安装包文件名 (path)。");

                    SetStage("获取版本信息", "最新版本 " + manifest.Version + " · " + manifest.Path, indeterminate: true);

                    // Progress<T> is built here, on the UI thread it was started from, so its
                    // callbacks post back to that thread and can set the bound properties. When
                    // TotalBytes is null or 0 the bar switches to indeterminate and ProgressValue
                    // keeps its last value. For example, Fraction 0.25 gives 25.
                    var dlProgress = new Progress<DownloadProgress>(p =>
                    {
                        IsIndeterminate = p.TotalBytes == null || p.TotalBytes <= 0;
                        if (p.TotalBytes != null && p.TotalBytes > 0) ProgressValue = p.Fraction * 100.0;
                        // With an unknown total, the detail reads "… / 0 B", because Fmt receives
                        // 0.
                        StatusDetail = "下载中  " + Fmt(p.BytesReceived) + " / " + Fmt(p.TotalBytes ?? 0)
                                     + "  ·  " + Fmt((long)p.BytesPerSecond) + "/s";
                    });
                    SetStage("下载 TClaw", "连接中…", indeterminate: true);
                    string installer = await _download.DownloadAsync(manifest, dlProgress, ct);

                    if (string.IsNullOrEmpty(manifest.Sha512))
                        throw new InvalidOperationException("latest.yml 未提供安装包的 sha512，无法校验完整性。");

                    // The hash is checked only after the download has completed, against the value
                    // taken from the manifest.
                    SetStage("校验完整性", "SHA-512 校验…", indeterminate: true);
                    bool ok = await _download.VerifySha512Async(installer, manifest.Sha512, ct);
                    if (!ok) throw new InvalidOperationException("SHA-512 校验失败，安装包可能损坏。");

                    var installProgress = new Progress<InstallProgress>(p =>
                    {
                        IsIndeterminate = false;
                        ProgressValue = p.Fraction * 100.0;
                        // For example, Stage "x" at Fraction 0.426 is shown as "x  ·  43 %".
                        StatusDetail = p.Completed ? "安装完成" : string.Format("{0}  ·  {1:0} %", p.Stage, p.Fraction * 100.0);
                    });
                    SetStage("安装 TClaw", "静默安装到 " + LauncherConfig.InstallDir, indeterminate: false);
                    await _install.InstallAsync(installer, manifest.Size, installProgress, ct);
                }
                else
                {
                    SetStage("已安装", "检测到 " + LauncherConfig.ExeName + "，跳过下载安装", indeterminate: false);
                    ProgressValue = 100;
                }

                SetStage("启动 TClaw", "拉起主进程…", indeterminate: true);
                // Launch returns without waiting for the processes to start, so readiness is only
                // ever established by the polling below.
                _lifecycle.Launch();

                var info = new Progress<string>(s => StatusDetail = s);
                SetStage("连接前端服务", "等待 Host API 就绪…", indeterminate: true);
                bool ready = await _lifecycle.WaitForFrontendAsync(info, TimeSpan.FromSeconds(120), ct);
                // WaitForFrontendAsync reports cancellation by returning false instead of
                // throwing. This line turns that into an exception, so a user cancel shows the
                // cancelled state rather than the timeout error.
                ct.ThrowIfCancellationRequested();
                if (!ready) throw new TimeoutException("等待 " + LauncherConfig.FrontendUrl + " 超时。TClaw 可能未启用本地 Web 服务，或仍在启动。");

                BrowserAddress = LauncherConfig.FrontendUrl;
                IsSetupVisible = false;
                IsBrowserVisible = true;
            }
            catch (OperationCanceledException) when (_cts.IsCancellationRequested)
            {
                // The filter lets only cancellations that came from Cancel() reach this branch.
                // Any other OperationCanceledException, such as an HttpClient timeout, falls
                // through to the general catch and is shown as an error.
                IsCancelled = true;
                StageTitle = "已取消";
                StatusDetail = "已取消下载 / 安装。可重新开始。";
                IsIndeterminate = false;
                ProgressValue = 0;
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorText = ex.Message;
                StageTitle = "出错了";
                IsIndeterminate = false;
            }
            finally
            {
                // IsWorking is cleared on every exit path, and it is what lets Cancel and Restart
                // act again.
                IsWorking = false;
            }
        }

        public void Cancel()
        {
            // Cancel does nothing when no run is active, so a click after the run ends leaves the
            // token untouched.
            if (!IsWorking) return;
            StatusDetail = "正在取消…";
            _cts.Cancel();
        }

        public void Restart()
        {
            // Restart is ignored while a run is active. It needs a fresh token source because the
            // old one may already be cancelled.
            if (IsWorking) return;
            _cts.Dispose();
            _cts = new CancellationTokenSource();
            HasError = false;
            IsCancelled = false;
            ProgressValue = 0;
            IsIndeterminate = true;
            // RunAsync catches its own exceptions, so the run continues without anything awaiting
            // it here.
            RunAsync();
        }

        private void SetStage(string title, string detail, bool indeterminate)
        {
            StageTitle = title;
            StatusDetail = detail;
            IsIndeterminate = indeterminate;
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024 or reaches the GB unit. For example,
        /// 1536 gives "1.5 KB", 0 gives "0 B", and 5 TB gives "5120 GB".
        /// </summary>
        private static string Fmt(long bytes)
        {
            string[] u = { "B", "KB", "MB", "GB" };
            double v = bytes;
            int i = 0;
            while (v >= 1024 && i < u.Length - 1) { v /= 1024; i++; }
            return string.Format("{0:0.#} {1}", v, u[i]);
        }

        private string _stageTitle = "准备中…";
        public string StageTitle { get => _stageTitle; set { if (Set(ref _stageTitle, value)) { } } }

        private string _statusDetail = "";
        public string StatusDetail { get => _statusDetail; set { if (Set(ref _statusDetail, value)) { } } }

        private double _progressValue;
        public double ProgressValue { get => _progressValue; set { if (Set(ref _progressValue, value)) { } } }

        private bool _isIndeterminate = true;
        public bool IsIndeterminate { get => _isIndeterminate; set { if (Set(ref _isIndeterminate, value)) { } } }

        private bool _isSetupVisible = true;
        public bool IsSetupVisible { get => _isSetupVisible; set { if (Set(ref _isSetupVisible, value)) { } } }

        private bool _isBrowserVisible;
        public bool IsBrowserVisible { get => _isBrowserVisible; set { if (Set(ref _isBrowserVisible, value)) { } } }

        private string _browserAddress = "about:blank";
        public string BrowserAddress { get => _browserAddress; set { if (Set(ref _browserAddress, value)) { } } }

        private bool _isWorking;
        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                if (Set(ref _isWorking, value)) { }
            }
        }

        private bool _hasError;
        /// <summary>
        /// CanRestart has no field of its own, so its change is announced whenever either of its
        /// two inputs actually changes.
        /// </summary>
        public bool HasError { get => _hasError; set { if (Set(ref _hasError, value)) { Raise(nameof(CanRestart)); } } }

        private bool _isCancelled;
        public bool IsCancelled { get => _isCancelled; set { if (Set(ref _isCancelled, value)) { Raise(nameof(CanRestart)); } } }

        public bool CanRestart { get { return HasError || IsCancelled; } }

        private string _errorText = "";
        public string ErrorText { get => _errorText; set { if (Set(ref _errorText, value)) { } } }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Compares with object.Equals and raises PropertyChanged only on a real change. The return
        /// value tells the setter whether any dependent notification is needed. The property name
        /// is supplied by CallerMemberName.
        /// </summary>
        private bool Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            return true;
        }

        private void Raise(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
