/*
 * Shared base for classes that fetch operation configuration. It downloads response text over HTTP
 * and gives each image item a fixed file name in the image cache folder. It writes the shared Info
 * object as XML to a cache file, downloads images concurrently and raises the helper's OnUpdated
 * event. Subclasses set Address and fill Info and DownLoadItems while parsing, then call SaveInfo,
 * DownloadImgs and StatusUpdatedInvoke in that order, because downloads rely on the LocalPath
 * values that SaveInfo assigns. Info lives on B2BProduct.OperationInfoHelper, so every instance
 * reads and writes that same object.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract class OperationBase
    {
        #region Fields
        /// <summary>
        /// Backing field for CacheFilePath; it stays null until the first read and is reused after
        /// that.
        /// </summary>
        private string _CacheFilePath;
        #endregion

        #region Properties
        protected string Address { get; set; } = string.Empty;

        /// <summary>
        /// Items to fetch in DownloadImgs. Subclasses clear and refill it on each parse with the
        /// same objects that Info holds, so paths set on Info are seen here.
        /// </summary>
        protected List<OperationInfoItem> DownLoadItems { get; } = new List<OperationInfoItem>();

        /// <summary>
        /// Not stored per instance; each read goes to the helper's current Info.
        /// </summary>
        protected QuerationInfo Info => B2BProduct.OperationInfoHelper.Info;

        protected string CacheFilePath
        {
            get
            {
                // The path is joined by plain concatenation, so Config.CachePath needs a trailing
                // separator. A folder value ending in "cache\" yields "cache\OperationInfo.bin",
                // while "cache" yields "cacheOperationInfo.bin" beside the folder.
                if (_CacheFilePath == null)
                {
                    string floder = B2BProduct.Config.CachePath;
                    if (!System.IO.Directory.Exists(floder))
                    {
                        System.IO.Directory.CreateDirectory(floder);
                    }
                    _CacheFilePath = floder + "OperationInfo.bin";
                }
                return _CacheFilePath;
            }
        }
        #endregion
        #region Methods

        protected OperationBase()
        {

        }

        public async Task<string> GetOperationInfo(string url)
        {
            // Logs and returns null instead of sending a request, so callers must handle a null
            // result.
            if (string.IsNullOrEmpty(url))
            {
                Weldalio.Core.Protocols.Logger.Error("链接出错", true);
                return null;
            }
            return await HttpUtilities.HttpGetStringAsync(url);
        }

        /// <summary>
        /// Runs from SaveInfo so the paths are serialized with Info. Sub images are named after
        /// their list position from IndexOf, so the third login sub image maps to
        /// logingSubImg2.png.
        /// </summary>
        protected virtual void SetOperationLoacalPath()
        {
            SetOperationLoacalPath(Info.LoginImage, "LoginImage.png");
            SetOperationLoacalPath(Info.ExitImage, "ExitImage.png");
            foreach (var logingItem in Info.LoginSubImage.Data)
            {
                var index = Info.LoginSubImage.Data.IndexOf(logingItem);
                logingItem.LocalPath = System.IO.Path.Combine(OperationInfoHelper.ImgCacheFloder, $"logingSubImg{index}.png");
            }
            foreach (var exitItem in Info.ExitSubImage.Data)
            {
                var index = Info.ExitSubImage.Data.IndexOf(exitItem);
                exitItem.LocalPath = System.IO.Path.Combine(OperationInfoHelper.ImgCacheFloder, $"exitSubImg{index}.png");
            }
        }
        private void SetOperationLoacalPath(OperationInfoItem item, string filename)
        {
            // An empty Content clears LocalPath, so no stale path is saved for an image the server
            // no longer sends.
            if (string.IsNullOrWhiteSpace(item.Content))
            {
                item.LocalPath = string.Empty;
                return;
            }

            item.LocalPath = System.IO.Path.Combine(OperationInfoHelper.ImgCacheFloder, filename);
        }

        /// <summary>
        /// Starts every check at once and waits for all of them. CheckAndDownload logs its own
        /// exceptions, so one failed image does not fault the whole wait.
        /// </summary>
        public async Task DownloadImgs()
        {
            if (!DownLoadItems.Any())
            {
                return;
            }

            var tskLst = new List<Task>();
            foreach (var item in DownLoadItems)
            {
                var tsk = CheckAndDownload(item);
                tskLst.Add(tsk);
            }
            await Task.WhenAll(tskLst);
        }

        protected async Task CheckAndDownload(OperationInfoItem item)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(item.Content))
                {
                    return;
                }

                // LocalPath must already be set by SaveInfo. The image is fetched only when the
                // file is missing or its MD5 differs from HashCode, so an unchanged cached image
                // is not downloaded again.
                string path = item.LocalPath;
                //文件不存在 或者 文件存在但是md5不匹配
                if (!System.IO.File.Exists(path) || Utility.Instance.GetMD5HashFromFile(path) != item.HashCode)
                {
                    await Utility.Instance.DownloadImgAsync(item.Content, path);
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("CheckAndDownload Error : " + e.ToString(), true);
            }
        }

        /// <summary>
        /// Paths are assigned before serializing so the cache file records where each image is
        /// stored.
        /// </summary>
        protected void SaveInfo()
        {
            SetOperationLoacalPath();
            Utility.Instance.SerializeWithXML(typeof(QuerationInfo), Info, CacheFilePath);
        }

        /// <summary>
        /// Handlers run on a thread-pool thread, not on the caller's thread, with this instance as
        /// sender.
        /// </summary>
        protected async Task StatusUpdatedInvoke()
        {
            await Task.Run(() =>
            {
                B2BProduct.OperationInfoHelper.OnUpdated?.Invoke(this, EventArgs.Empty);
            });
        }
        #endregion
    }
}
