/*
 * Bundles files with a store path and a direction flag that defaults to upload; the constructor
 * needs the version, and ResultHandler stays null until set.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class CloudFileTask
    {
        public List<CloudFile> Files { get; set; } = new List<CloudFile>();

        public string StorePath { get; set; } = string.Empty;

        public bool IsUpload { get; set; } = true;

        public CloudFileTask(int ver)
        {
            Version = ver;
        }

        /// <summary>
        /// 版本
        /// </summary>
        public int Version { get; set; }

        public CloudFileTaskResultHandler ResultHandler { get; set; }
    }
}
