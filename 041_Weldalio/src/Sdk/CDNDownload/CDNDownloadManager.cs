/*
 * Downloads a keyed 7z archive from a CDN, shows its progress in a dialog and unpacks it under the
 * application folder. OpenCDNFileWindow registers a dialog per key, and the dialog's Loaded
 * handler starts a background task that runs GetFileInfo, DownloadFile, CheckFileMd5 and UnzipFile
 * in that order. Each step raises the key's entry in _dicFileStage, and UpdateDownloadProgress
 * pushes that value to the progress view. Closing the dialog cancels the key's token. On success
 * the dialog is closed, per-key entries are dropped and OnDownloadCompleted fires; on failure the
 * stage becomes Error and the entries are dropped while the dialog stays open.
 */
using Weldalio.Sdk.Setting;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using static System.Net.WebRequestMethods;
using File = System.IO.File;
using UserControl = System.Windows.Controls.UserControl;

namespace Weldalio.Sdk.CDNDownload;

public class CDNDownloadManager
{
    /// <summary>
    /// Created on the first read of Instance; the constructor also makes sure the temp folder
    /// exists.
    /// </summary>
    private static CDNDownloadManager _instance;

    /// <summary>
    /// Raised with the file key inside the Task.Run delegate from Window_Loaded, not through the
    /// dispatcher, and only when the whole pipeline returned true.
    /// </summary>
    public static event Action<string> OnDownloadCompleted;

    /// <summary>
    /// Progress views by file key; a key's presence makes OpenCDNFileWindow re-show the existing
    /// dialog instead of starting a second download.
    /// </summary>
    public Dictionary<string, CDNDownloadWindow> _dicFileWindow = new Dictionary<string, CDNDownloadWindow>();
    /// <summary>
    /// Hosting dialogs by file key; Window_Closed compares against this entry so that only the
    /// current dialog for a key can cancel it.
    /// </summary>
    public Dictionary<string, BusinessWindow> _dicBusinessWindow = new Dictionary<string, BusinessWindow>();
    /// <summary>
    /// Server metadata by file key, replaced as a whole by RequestFileInfo; RemoveFileCache leaves
    /// it alone, so a later download of a known key skips the request.
    /// </summary>
    public Dictionary<string, CDNDownloadFileInfo> _dicFileInfo = new Dictionary<string, CDNDownloadFileInfo>();
    /// <summary>
    /// Current stage per key; every step method returns false when the key is missing here and does
    /// its work only while the stage is at or below its own value.
    /// </summary>
    public Dictionary<string, CDNDownloadStage> _dicFileStage = new Dictionary<string, CDNDownloadStage>();
    private Dictionary<string, CancellationTokenSource> _dicFileToken = new Dictionary<string, CancellationTokenSource>();

    /// <summary>
    /// Shared folder for downloaded archives; every step rebuilds an archive path as this folder
    /// plus key plus _suffix.
    /// </summary>
    private string _tempDownloadDirectory = Path.Combine(Path.GetTempPath(), "WeldalioTempDownload");

    private const string _suffix = ".7z";

    public static CDNDownloadManager Instance
    {
        get
        {
            if (CDNDownloadManager._instance == null)
            {
                CDNDownloadManager._instance = new CDNDownloadManager();
            }
            return CDNDownloadManager._instance;
        }
    }

    public CDNDownloadManager()
    {
        CheckDownloadDir();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        if (sender is BusinessWindow window)
        {
            if (window.Tag is string fileKey && !string.IsNullOrEmpty(fileKey))
            {
                // The identity check matters after a failure: the old dialog stays open, and a new
                // one can be registered for the same key; closing the old dialog must not cancel
                // the new download.
                if (_dicFileToken.ContainsKey(fileKey) && _dicBusinessWindow.TryGetValue(fileKey, out var current) && current == window)
                {
                    // Cancel is only seen at the next step's ThrowIfCancellationRequested, so a
                    // step that is already running, such as the HTTP download, finishes first.
                    _dicFileToken[fileKey].Cancel();
                }
            }
        }
    }

    /// <summary>
    /// Starts the download when the dialog loads, with a fresh token source and stage Start (0), so
    /// every step's "at or below" check passes on the first pass.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is BusinessWindow window)
        {
            if (window.Tag is string fileKey && !string.IsNullOrEmpty(fileKey))
            {
                var cts = new CancellationTokenSource();
                _dicFileToken[fileKey] = cts;
                _dicFileStage[fileKey] = CDNDownloadStage.Start;
                // The UI thread is not blocked and the task is not awaited; exceptions inside
                // StartGetCDNFile are caught there.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    var res = await StartGetCDNFile(fileKey, cts);
                    if (res)
                    {
                        InvokeOnDownloadCompleted(fileKey);
                    }
                });
            }
        }
    }


    /// <summary>
    /// Returns true only when a new dialog is created and shown; for a key that already has a view
    /// it makes the existing dialog visible, focuses it and returns false.
    /// </summary>
    public bool OpenCDNFileWindow(string fileKey, string windowTitleText = "")
    {
        if (!_dicFileWindow.ContainsKey(fileKey))
        {
            var view = new CDNDownloadWindow();
            var dialog = new BusinessWindow(view);
            dialog.Title = windowTitleText;
            dialog.RightButtonText = "取消";
            dialog.LeftButtonText = string.Empty;
            // The key travels in Tag so the Loaded and Closed handlers can find this key's
            // dictionary entries.
            dialog.Tag = fileKey;
            _dicFileWindow[fileKey] = view;
            _dicBusinessWindow[fileKey] = dialog;
            // Handlers are attached before Show so Loaded is not missed; the download begins only
            // once the dialog has loaded.
            dialog.Loaded += Window_Loaded;
            dialog.Closed += Window_Closed;
            dialog.Show();
            return true;
        }
        else
        {
            if (_dicBusinessWindow.TryGetValue(fileKey, out var dealWindow))
            {
                if (dealWindow.Visibility != Visibility.Visible)
                {
                    dealWindow.Visibility = Visibility.Visible;
                }
                dealWindow.Focus();
            }

        }
        return false;
    }


    /// <summary>
    /// Any step returning false skips the rest and falls to the error tail below; a cancellation is
    /// logged as a user cancel and other exceptions are reported, and both also end in the error
    /// tail.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> StartGetCDNFile(string fileKey, CancellationTokenSource token)
    {
        if (!string.IsNullOrEmpty(fileKey))
        {
            try
            {
                var fileRes = await GetFileInfo(fileKey, token.Token);
                if (fileRes)
                {
                    fileRes = await DownloadFile(fileKey, token.Token);
                }
                if (fileRes)
                {
                    // Hashing and unpacking are synchronous and run on the background task's
                    // thread.
                    var md5Res = CheckFileMd5(fileKey, token.Token);
                    if (md5Res)
                    {
                        var unzipRes = UnzipFile(fileKey, token.Token);
                        if (unzipRes)
                        {
                            _dicFileStage[fileKey] = CDNDownloadStage.Completed;
                            DeleteTempFile(fileKey);
                            // The stage is already Completed, so the bar shows 100 before the
                            // dialog closes.
                            UpdateDownloadProgress(fileKey);
                            APMBussinessLog.CdnDownloadLog(fileKey);
                            // WPF windows must be touched on the dispatcher thread; Close raises
                            // Window_Closed while the token entry still exists, and
                            // RemoveFileCache runs after it.
                            Application.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (_dicBusinessWindow.ContainsKey(fileKey))
                                {
                                    _dicBusinessWindow[fileKey].Close();
                                }
                                RemoveFileCache(fileKey);
                            });
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException)
                {
                    LogHelper.Quote.LogError($"User canceled download task {fileKey}");
                }
                else
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, nameof(StartGetCDNFile) + '.' + nameof(CDNDownloadManager));
                }

            }
            // Error (-1) makes the view show its error text; progress is pushed before the
            // dispatcher removes the view entry, so the view still receives it.
            _dicFileStage[fileKey] = CDNDownloadStage.Error;
            UpdateDownloadProgress(fileKey);
            Application.Current.Dispatcher.BeginInvoke(() => RemoveFileCache(fileKey));
        }
        return false;
    }

    /// <summary>
    /// Drops every per-key entry except the file metadata, so the next OpenCDNFileWindow for the
    /// key creates a new dialog and restarts the download.
    /// </summary>
    private void RemoveFileCache(string fileKey)
    {
        if(_dicBusinessWindow.ContainsKey(fileKey))
        {
            _dicBusinessWindow.Remove(fileKey);
        }
        if (_dicFileWindow.ContainsKey(fileKey))
        {
            _dicFileWindow.Remove(fileKey);
        }
        if (_dicFileStage.ContainsKey(fileKey))
        {
            _dicFileStage.Remove(fileKey);
        }
        if (_dicFileToken.ContainsKey(fileKey))
        {
            _dicFileToken.Remove(fileKey);
        }
    }

    /// <summary>
    /// 创建临时文件夹
    /// </summary>
    private bool CheckDownloadDir()
    {
        // Returns false only when creating the folder throws, after logging the exception.
        if (!System.IO.Directory.Exists(_tempDownloadDirectory))
        {
            try
            {
                System.IO.Directory.CreateDirectory(_tempDownloadDirectory);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(CheckDownloadDir) + '.' + nameof(CDNDownloadManager));
                return false;
            }
        }
        return true;
    }



    /// <summary>
    /// One GET fetches metadata for all files; an empty response, a code other than "0" or null
    /// data returns false and keeps the previous map, and HTTP exceptions propagate to
    /// StartGetCDNFile's catch.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> RequestFileInfo()
    {
        var url = string.Format(HttpManager.GetReplaceUrl(UrlType.CDN_GET_FILE_INFO), Array.Empty<object>());
        string result = string.Empty;
      
        result = await HttpHelper.HttpGetStringAsync(url);
        if (string.IsNullOrEmpty(result))
        {
            LogHelper.Quote.LogError("GetCDNFileInfo request result is null");
            return false;
        }
        var fileInfoRes = JsonParser.Instanse.DeserializeToStr<CDNDownloadFileInfoResponse>(result);

        if (fileInfoRes.code != "0" || fileInfoRes.data == null)
        {
            LogHelper.Quote.LogError("GetCDNFileInfo request error,result " + fileInfoRes.code);
            return false;
        }
        // Entries without a FileKey are skipped and a repeated key keeps the later entry; for keys
        // "a", "b", "a" the map holds two keys and the second "a" wins.
        var dicFileInfo = new Dictionary<string, CDNDownloadFileInfo>();
        foreach (var fileInfo in fileInfoRes.data)
        {
            if (fileInfo.FileKey != null)
            {
                dicFileInfo[fileInfo.FileKey] = fileInfo;
            }
        }
        _dicFileInfo = dicFileInfo;

        return true;
    }

    /// <summary>
    /// - Error = -1,
    /// - Start = 0,
    /// - GetFileInfo = 10,
    /// - Downloading = 30,
    /// - ComputingMd5 = 60,
    /// - Unziping = 90,
    /// - Completed = 100,
    /// </summary>
    public enum CDNDownloadStage
    {
        /// <summary>
        /// Negative so CDNDownloadWindow switches to its error text; the other values feed the
        /// 0–100 bar as percentages.
        /// </summary>
        Error = -1,
        Start = 0,
        GetFileInfo = 10,
        Downloading = 30,
        ComputingMd5 = 60,
        Unziping = 90,
        Completed = 100,
    }



    /// <summary>
    /// Requests metadata only when the key is unknown, and judges success by whether the key is
    /// present afterwards; a stage already past this step skips the work but still reports progress
    /// and returns true.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> GetFileInfo(string fileKey, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        if (_dicFileStage.ContainsKey(fileKey))
        {
            if (_dicFileStage[fileKey] <= CDNDownloadStage.GetFileInfo)
            {
                _dicFileStage[fileKey] = CDNDownloadStage.GetFileInfo;
                if (!_dicFileInfo.ContainsKey(fileKey))
                {
                    await RequestFileInfo();
                    if (!_dicFileInfo.ContainsKey(fileKey))
                    {
                        return false;
                    }
                }
            }
            UpdateDownloadProgress(fileKey);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only reached after GetFileInfo succeeded, so indexing _dicFileInfo by the key finds an
    /// entry; the whole file is read into memory before it is written, and an empty FileUrl counts
    /// as a failed download.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> DownloadFile(string fileKey, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        if (_dicFileStage.ContainsKey(fileKey))
        {
            if (_dicFileStage[fileKey] <= CDNDownloadStage.Downloading)
            {
                _dicFileStage[fileKey] = CDNDownloadStage.Downloading;
                byte[]? fileResult = null;
                if (!string.IsNullOrEmpty(_dicFileInfo[fileKey].FileUrl))
                {
                    fileResult = await HttpHelper.HttpByteArrayAsync(_dicFileInfo[fileKey].FileUrl);
                }
                if (fileResult == null)
                {
                    LogHelper.Quote.LogError("File:" + fileKey + " Download failed");
                    return false;
                }
                else
                {
                    try
                    {
                        // For key "abc" this gives <temp>\WeldalioTempDownload\abc.7z. The MD5,
                        // unpack and delete steps rebuild the same path, and FileMode.Create
                        // overwrites a leftover archive.
                        var filePath = Path.Combine(_tempDownloadDirectory, fileKey + _suffix);
                        using (FileStream downFs = new FileStream(filePath, FileMode.Create))
                        {
                            downFs.Write(fileResult, 0, fileResult.Length);
                            downFs.Flush();
                            downFs.Close();
                        }

                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddQuoteExceptionAndLocal(ex, nameof(DownloadFile) + '.' + nameof(CDNDownloadManager));
                        return false;
                    }
                }

            }
            UpdateDownloadProgress(fileKey);
            return true;
        }
        return false;


    }

    /// <summary>
    /// The hex comparison ignores case, so "AB12…" matches "ab12…"; on a mismatch the archive stays
    /// in the temp folder until the next download of this key overwrites it.
    /// </summary>
    private bool CheckFileMd5(string fileKey, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        if (_dicFileStage.ContainsKey(fileKey))
        {
            if (_dicFileStage[fileKey] <= CDNDownloadStage.ComputingMd5)
            {
                _dicFileStage[fileKey] = CDNDownloadStage.ComputingMd5;

                var filePath = Path.Combine(_tempDownloadDirectory, fileKey + _suffix);
                var md5 = MD5CSharp.GetMD5HashFromFile(filePath);
                if (!string.Equals(md5, _dicFileInfo[fileKey].FileMd5, StringComparison.OrdinalIgnoreCase))
                {
                    LogHelper.Quote.LogError("File:" + fileKey + " MD5 failed，local md5 is " + md5);
                    return false;
                }
            }
            UpdateDownloadProgress(fileKey);
            return true;
        }
        return false;

    }

    private bool UnzipFile(string fileKey, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        if (_dicFileStage.ContainsKey(fileKey))
        {
            if (_dicFileStage[fileKey] <= CDNDownloadStage.Unziping)
            {
                _dicFileStage[fileKey] = CDNDownloadStage.Unziping;
                // GetFullPath collapses "..", so a FileDir such as "..\other" resolves outside the
                // base folder and is rejected; an empty FileDir unpacks straight into the base
                // folder.
                var fileFullPath = Path.Combine(_tempDownloadDirectory, fileKey + _suffix);
                string unZipPath;
                if (!string.IsNullOrEmpty(_dicFileInfo[fileKey].FileDir))
                {
                    var baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                    unZipPath = Path.GetFullPath(Path.Combine(baseDir, _dicFileInfo[fileKey].FileDir));
                    if (!IsInsideDirectory(unZipPath, baseDir))
                    {
                        LogHelper.Quote.LogError($"File:{fileKey} target directory {unZipPath} is outside the application folder");
                        return false;
                    }
                }
                else
                {
                    unZipPath = AppDomain.CurrentDomain.BaseDirectory;
                }

                // A missing archive fails without logging.
                if (!File.Exists(fileFullPath))
                {
                    return false;
                }
                var unZipRes = ZipHelper.Unzip7zFile(fileFullPath, unZipPath);
                if (!unZipRes)
                {
                    LogHelper.Quote.LogError($"File:{fileKey} Unzip From {fileFullPath} To {unZipPath} failed");
                    return false;
                }
            }
            UpdateDownloadProgress(fileKey);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Trailing separators are trimmed and the comparison ignores case; with root C:\App, C:\App\x
    /// passes and C:\App itself passes, but C:\AppData\x fails because "App" is not followed by a
    /// separator.
    /// </summary>
    private static bool IsInsideDirectory(string path, string baseDir)
    {
        var root = Path.TrimEndingDirectorySeparator(baseDir);
        var target = Path.TrimEndingDirectorySeparator(path);
        return string.Equals(target, root, StringComparison.OrdinalIgnoreCase)
            || target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A failed delete is only logged and does not change the download's result.
    /// </summary>
    private void DeleteTempFile(string fileKey)
    {
        if (Directory.Exists(_tempDownloadDirectory))
        {
            if (File.Exists(Path.Combine(_tempDownloadDirectory, fileKey + _suffix)))
            {
                try
                {
                    File.Delete(Path.Combine(_tempDownloadDirectory, fileKey + _suffix));
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, nameof(DeleteTempFile) + '.' + nameof(CDNDownloadManager));
                }
            }
        }

    }

    /// <summary>
    /// Does nothing once RemoveFileCache has dropped the key's view or stage; the view marshals to
    /// the dispatcher itself, so this can be called from the background task.
    /// </summary>
    private void UpdateDownloadProgress(string fileKey)
    {
        if ((!string.IsNullOrEmpty(fileKey)) && _dicFileWindow.ContainsKey(fileKey) && _dicFileStage.ContainsKey(fileKey))
        {
            _dicFileWindow[fileKey].SetProgressBarValue((int)_dicFileStage[fileKey]);
        }
    }

    private static void InvokeOnDownloadCompleted(string fileKey)
    {
        OnDownloadCompleted?.Invoke(fileKey);
    }
}
