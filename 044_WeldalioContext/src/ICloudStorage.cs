/*
 * Queues cloud file tasks and paths of files to upload.
 */
namespace Weldalio.Context
{
    public interface ICloudStorage : IWeldalioInterface
    {
        void AddTask(CloudFileTask task);

        void AddUploadfiles(string path);
    }
}
