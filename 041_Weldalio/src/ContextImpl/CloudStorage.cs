using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Linq;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// Adapts interface cloud tasks to the SDK task type and back, copying file names and contents
    /// in both directions.
    /// </summary>
    class CloudStorage : Singleton<CloudStorage>, ICloudStorage
    {
        public void AddTask(Context.CloudFileTask task)
        {
            Sdk.CloudFileTask sdkTask = new Sdk.CloudFileTask(task.Version)
            {
                StorePath = task.StorePath,
                CloudFiles = task.Files.Select(file =>
                {
                    return new Sdk.CloudFile()
                    {
                        FileName = file.FileName,
                        FileContent = file.FileContent,
                    };
                }).ToList(),
                IsUpload = task.IsUpload,
                ResultHandler = (files, isConflict, isUpload, version, storePath) =>
                {
                    // A failed download reports no files (null), which the task's handler is given as is.
                    var interfaceFiles  = files?.Select(file =>
                    {
                        return new Context.CloudFile()
                        {
                            FileName = file.FileName,
                            FileContent = file.FileContent,
                        };
                    }).ToList();
                    task.ResultHandler?.Invoke(interfaceFiles, isConflict, isUpload, version);
                }
            };

            // Queued on the SDK's cloud store; completion is reported only through ResultHandler,
            // not through this method's return.
            FileCloudStorage.GetInstance().AddTask(sdkTask);
        }

        /// <summary>
        /// 上传的文件夹增加到UsersDirectoryManager中
        /// </summary>
        /// <param name="path"></param>
        public void AddUploadfiles(string path)
        {
            UsersDirectoryManager.instance.add_uploadfiles(path);
        }
    }
}
