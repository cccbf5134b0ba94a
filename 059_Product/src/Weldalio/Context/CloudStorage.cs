/*
 * Converts a core CloudFileTask into the SDK's CoundFileTask and queues it on
 * NewProtocol.FileCloud. The returned files are converted back into core CloudFile objects before
 * the caller's ResultHandler is invoked.
 */
using Weldalio.Core.Interfaces;
using System.Linq;
using WeldalioSdk = Weldalio.Sdk;

namespace Weldalio.Context
{
    public class CloudStorage : ICloudStorage
    {
        public void AddTask(CloudFileTask task)
        {
            var cloudTask = new WeldalioSdk.CoundFileTask(task.Version)
            {
                StorePaht = task.StorePath,
                files = task.Files.Select(file =>
                {
                    return new WeldalioSdk.CloudFile()
                    {
                        file_name = file.FileName,
                        file_content = file.FileContent
                    };
                }).ToList(),
                isUpload = task.IsUpload,
                result_handler = (files, isConflict, isUpload,version) =>
                {
                    var _files = files.Select(file =>
                    {
                        return new Core.Interfaces.CloudFile()
                        {
                            FileName = file.file_name,
                            FileContent = file.file_content
                        };
                    }).ToList();
                    // A null ResultHandler means the converted files are simply discarded.
                    task.ResultHandler?.Invoke(_files, isConflict, isUpload, version);
                },
            };

            WeldalioSdk.NewProtocol.FileCloud.AddTask(cloudTask);
        }
    }
}
