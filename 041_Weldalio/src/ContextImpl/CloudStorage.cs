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
            CoundFileTask coundFileTask = new CoundFileTask(task.Version)
            {
                StorePaht = task.StorePath,
                files = task.Files.Select(file =>
                {
                    return new Sdk.CloudFile()
                    {
                        file_name = file.FileName,
                        file_content = file.FileContent,
                    };
                }).ToList(),
                isUpload = task.IsUpload,
                result_handler = (files, isConflict, isUpload, version) =>
                {
                    var interfaceFiles  = files.Select(file =>
                    {
                        return new Context.CloudFile()
                        {
                            FileName = file.file_name,
                            FileContent = file.file_content,
                        };
                    }).ToList();
                    task.ResultHandler?.Invoke(interfaceFiles, isConflict, isUpload, version);
                }
            };

            // Queued on FileCloud; completion is reported only through result_handler, not through
            // this method's return.
            FileCloud.AddTask(coundFileTask);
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
