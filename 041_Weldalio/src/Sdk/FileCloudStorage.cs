/*
 * Runs cloud file sync tasks one at a time from a timer, and also offers immediate download and
 * upload. The singleton starts a System.Timers.Timer in its constructor. Each tick stops the
 * timer, takes one queued CloudFileTask, handles it and restarts, so ticks never overlap. A
 * download hands decoded files to the task's ResultHandler only when the server version is newer
 * than the task's. An upload first tries a download and stops if newer data arrived. Otherwise it
 * pushes the task's files and reports the new version, or reports failure with null files.
 */
using Google.Protobuf;
using Weldalio.Api.Web;
using Weldalio.Api.Web.IxleNix;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class FileCloudStorage
    {
        /// <summary>
        /// Starting in the constructor means the first GetInstance call also begins polling.
        /// </summary>
        private FileCloudStorage()
        {
            Start();
        }

        private static FileCloudStorage _fileCloudStorage = null;
        private static object _lock = new object();


        public static FileCloudStorage GetInstance()
        {
            if (_fileCloudStorage == null)
            {
                lock (_lock)
                {
                    if (_fileCloudStorage == null)
                    {
                        _fileCloudStorage = new FileCloudStorage();
                    }
                }
            }
            return _fileCloudStorage;
        }

        /// <summary>
        /// ConcurrentBag does not keep insertion order, so queued tasks may be handled in any
        /// order.
        /// </summary>
        private ConcurrentBag<CloudFileTask> _tasks = new ConcurrentBag<CloudFileTask>();
        private System.Timers.Timer _timer;
        private bool _isStart = false;

        /// <summary>
        /// The timer is stopped first so a slow task cannot overlap the next tick. The local copy
        /// lets the final check tell whether Stop or Start replaced the timer during the await.
        /// </summary>
        private async void DoTask(object obj, EventArgs e)
        {
            var timer = _timer;
            timer.Stop();
            CloudFileTask task  = null;
            if (_tasks.TryTake(out task))
            {
                try
                {
                    await HandleTask(task);
                }
                catch (Exception ex)
                {
                    Weldalio.Util.LogHelper.Quote.LogError("处理云端文件任务出错：" + ex.ToString());
                }
                // Polls again after 200 ms while tasks are being found, and backs off to 2000 ms
                // when the bag is empty.
                timer.Interval = 200;
            }
            else
            {
                timer.Interval = 2000;
            }
            // The timer is restarted only if the service is still started and has not been
            // replaced, so a stopped or disposed timer is never restarted.
            if (_isStart && timer == _timer)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Reuses the existing timer if there is one; after Stop, a new timer is created and wired
        /// to DoTask.
        /// </summary>
        public void Start()
        {
            if (_timer == null)
            {
                _timer = new System.Timers.Timer();
                _timer.Interval = 200;
                _timer.Elapsed += new System.Timers.ElapsedEventHandler(DoTask);
            }
            _isStart = true;
            _timer.Start();
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _isStart = false;
                // Clearing _timer makes any DoTask still awaiting see a different timer, so it
                // does not restart the old one.
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// For downloads, success is reported inside DownloadFilesAsync, so only the false path
        /// reports here.
        /// </summary>
        private async Task HandleTask(CloudFileTask task)
        {
            if(task.IsUpload)
            {
                await UploadFileAsync(task, false);
            }
            else
            {
                if (!await DownloadFilesAsync(task))
                {
                    // False covers both errors and "no newer version on the server", so a download
                    // with nothing new also reaches the handler with null files.
                    task.ResultHandler.Invoke(null, false, false, task.Version, task.StorePath);
                    task.ResultHandler = null;

                }
            }
        }

        private async Task<bool> DownloadFilesAsync(CloudFileTask task)
        {
            try
            {
                string filePath;
                string storePath = task.StorePath;
                var encoding = AccountStorage.QueryEncoding.Normal;
                switch (task.StorageType)
                {
                    // The remote path is built the same way in UploadFileAsync, and the two must
                    // stay identical so uploads and downloads reach the same cloud entry.
                    case CloudStorageUtil.StorageType.Drawline://画线文件，因为期货app中有文件夹路径名一块，云端必须转码后上传
                        filePath = "futuresDrawline";
                        encoding = AccountStorage.QueryEncoding.F10;
                        storePath = GarvitiaCloud.GarviTiaBase64Encode(WeldalioHelper.GbkEncoding.GetBytes(task.StorePath));
                        break;
                    case CloudStorageUtil.StorageType.Normal:
                    default:
                        filePath = "weldalio_customize";
                        break;
                }
                CloudRespondData resp = await AccountStorage.PullCloundData(NewProtocol.CurrentToken.Info, filePath, storePath, task.Version, encoding);
                if (resp.Code != HttpStatusCode.OK)
                {
                    return false;
                }
                else
                {
                    // Downloads only when the server is ahead, e.g. task version 5 and server
                    // version 7; a server version of 5 or 0 returns false.
                    if (resp.Version > task.Version && resp.Version > 0)//服务器上数据需要下载更新
                    {
                        switch (task.StorageType)
                        {
                            case CloudStorageUtil.StorageType.Normal:
                                HandleLocalSyncFiles(task, resp.files, (int)resp.Version);
                                break;
                            case CloudStorageUtil.StorageType.Drawline:
                                HandleDrawlineSyncFiles(task, resp.files, (int)resp.Version);
                                break;
                            default:
                                break;
                        }
                        // The handler has already been called with the files (for Notes it is not
                        // called), and clearing it stops a second report.
                        task.ResultHandler = null;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// With jumpDownloadStep the version is forced to -1 and the pre-download is skipped.
        /// Otherwise newer server data ends the upload, because the handler already got the
        /// downloaded files and the local files are not pushed.
        /// </summary>
        private async Task UploadFileAsync(CloudFileTask task, bool jumpDownloadStep)
        {
            try
            {
                if (jumpDownloadStep)
                {
                    task.Version = -1;
                }
                else if (await DownloadFilesAsync(task))
                {
                    return;
                }

                UploadRequest req = GetUploadRequest(task);
                int localVersion = task.Version;
                string filePath;
                string storePath = task.StorePath;
                var encoding = AccountStorage.QueryEncoding.Normal;
                switch (task.StorageType)
                {
                    case CloudStorageUtil.StorageType.Drawline:
                        filePath = "futuresDrawline";
                        encoding = AccountStorage.QueryEncoding.F10;
                        storePath = GarvitiaCloud.GarviTiaBase64Encode(WeldalioHelper.GbkEncoding.GetBytes(task.StorePath));
                        break;
                    case CloudStorageUtil.StorageType.Normal:
                    default:
                        filePath = "weldalio_customize";
                        break;
                }
                CloudRespondData resp = await AccountStorage.PushCloundData(NewProtocol.CurrentToken.Info, filePath, storePath,
                    localVersion, "testFileList", req.ToByteArray(),encoding);

                // A non-positive version means the push was not accepted; a second download is
                // tried, and only if it brings nothing is failure reported.
                if (resp.Version <= 0)
                {
                    if (await DownloadFilesAsync(task))
                    {
                        return;
                    }
                    task.ResultHandler?.Invoke(null, false, false, task.Version, task.StorePath);
                    task.ResultHandler = null;
                }
                else
                {
                    localVersion = (int)resp.Version;
                    // On success the handler gets the task's own files with isUpload true and the
                    // version returned by the server.
                    task.ResultHandler.Invoke(task.CloudFiles, false, true, localVersion, task.StorePath);
                    task.ResultHandler = null;
                }
            }
            catch (Exception e)
            {
                // An exception here is only logged; the handler is not invoked.
                Weldalio.Util.LogHelper.Quote.LogError("上传文件到云端出错：" + e.ToString());
            }
        }

        /// <summary>
        /// Drawline files go through GetDralineUploadFile, and any that fail conversion are
        /// skipped. Other types send the name and text content as GBK bytes.
        /// </summary>
        private UploadRequest GetUploadRequest(CloudFileTask task)
        {
            UploadRequest req = new UploadRequest();
            switch (task.StorageType)
            {
                case CloudStorageUtil.StorageType.Drawline:
                    foreach (var file in task.CloudFiles)
                    {
                        EntityFile cfile = CloudStorageUtil.GetDralineUploadFile(file);
                        if (cfile != null)
                        {
                            req.File.Add(cfile);
                        }
                    }
                    break;
                case CloudStorageUtil.StorageType.Normal:
                default:
                    foreach (var file in task.CloudFiles)
                    {
                        EntityFile cfile = new EntityFile();
                        cfile.Id = ByteString.CopyFrom(file.FileName, WeldalioHelper.GbkEncoding);
                        cfile.Value = ByteString.CopyFrom(file.FileContent, WeldalioHelper.GbkEncoding);
                        req.File.Add(cfile);
                    }
                    break;
            }
            return req;
        }

        /// <summary>
        /// Decodes name and content as GBK text, the reverse of the Normal branch of
        /// GetUploadRequest.
        /// </summary>
        private void HandleLocalSyncFiles(CloudFileTask task, List<EntityFile> cloudFiles, int verison)
        {
            List<CloudFile> files = new List<CloudFile>();
            foreach (var file in cloudFiles)
            {
                CloudFile cFile = new CloudFile();
                cFile.FileName = WeldalioHelper.GbkEncoding.GetString(file.Id.ToByteArray());
                cFile.FileContent = WeldalioHelper.GbkEncoding.GetString(file.Value.ToByteArray());
                files.Add(cFile);
            }
            task.ResultHandler.Invoke(files, false, false, verison, task.StorePath);
        }

        /// <summary>
        /// Entries that fail to decode or have no name are dropped before the handler is called.
        /// </summary>
        private void HandleDrawlineSyncFiles(CloudFileTask task, List<EntityFile> cloudFiles, int verison)
        {
            List<CloudFile> files = new List<CloudFile>();
            foreach (var file in cloudFiles)
            {
                CloudFile cFile = CloudStorageUtil.GetDrawlineDownloadFile(file);
                if (cFile != null && !string.IsNullOrEmpty(cFile.FileName))
                {
                    files.Add(cFile);
                }
            }
            task.ResultHandler.Invoke(files, false, false, verison, task.StorePath);
        }
               
        /// <summary>
        /// Bypasses the queue and awaits the download directly; a task marked as upload is ignored.
        /// </summary>
        public async Task DownloadFilesImmediatelyAsync(CloudFileTask task)
        {
            if (!task.IsUpload)
            {
                if (!await DownloadFilesAsync(task))
                {
                    task.ResultHandler.Invoke(null, false, false, task.Version, task.StorePath);
                    task.ResultHandler = null;
                }
            }
        }

        /// <summary>
        /// Starts the upload without awaiting it, so this returns before the push finishes; errors
        /// are logged inside UploadFileAsync.
        /// </summary>
        public void UploadFilesImmediately(CloudFileTask task,bool jumpDownloadStep)
        {
            if (task.IsUpload)
            {
                UploadFileAsync(task, jumpDownloadStep);
            }
        }

        /// <summary>
        /// The task is picked up on a later tick, within about 2 seconds when the queue was idle.
        /// </summary>
        public void AddTask(CloudFileTask task)
        {
            _tasks.Add(task);
        }

    }
}
