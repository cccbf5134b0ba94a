/*
 * Describes one cloud sync job for FileCloudStorage: storage type, store path, local version,
 * files to upload and the callback that receives the result.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class CloudFileTask
    {
        /// <summary>
        /// FileCloudStorage passes null files on failure, and it clears ResultHandler after
        /// invoking it on most paths.
        /// </summary>
        public delegate void CloudFileDataHandler(List<CloudFile> files, bool isConflict, bool isUpload, int version, string taskStorePath);

        public CloudFileDataHandler ResultHandler;

        public string StorePath { get; set; }

        public int Version { get; set; }

        public CloudStorageUtil.StorageType StorageType { get; set; }
        public List<CloudFile> CloudFiles { get; set; }

        public bool IsCloudConflict { get; set; }
        public bool IsUpload { get; set; }

        public CloudFileTask(int version, CloudStorageUtil.StorageType storageType = CloudStorageUtil.StorageType.Normal)
        {
            CloudFiles = new List<CloudFile>();
            // New tasks default to upload; set IsUpload to false to make the task a download.
            IsUpload = true;
            Version = version;
            StorageType = storageType;
        }
    }
}
