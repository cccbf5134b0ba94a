/*
 * Builds an Image showing the current account's avatar. It tries three sources in order: a bitmap
 * cached in a static field, a file under the account's folder in the application directory, and a
 * download from the account's avatar URL. DownloadImageAsync decodes the fetched bytes and also
 * writes them to that file, so later calls find the file. If the download returns nothing or any
 * step throws, the result is a vector user icon with the requested height, and the cached bitmap
 * and file are dropped.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Core.Auth.V1;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.CompositeControl
{
    public partial class Level2SettinHome : UserControl
    {
        /// <summary>
        /// This one static bitmap is shared by every call. The file and download paths set it, and
        /// the catch block clears it.
        /// </summary>
        static BitmapImage _userBitMap;

        public static async Task<Image> MakeCurrentUserAvatarImage(double height)
        {
            string acount = CurrentToken.Info.Account;

            // The folder is created before anything else so that the download path can write
            // UserIcon.gif into it.
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "/users/" + acount + "/Image";
            if (!Directory.Exists(imagePath))
            {
                Directory.CreateDirectory(imagePath);
            }

            string iconFile = imagePath + "/UserIcon.gif";
            string iconUrl = CurrentToken.Info.GetUserAvatarUrl();

            Image userImage = null;
            try
            {
                // Each caller gets its own Clone of the cached bitmap rather than the shared
                // instance.
                if (_userBitMap != null)
                {
                    userImage = new Image();
                    userImage.Source = _userBitMap.Clone();
                    return userImage;
                }

                if (File.Exists(iconFile))
                {
                    userImage = new Image();
                    using (FileStream fs = File.Open(iconFile, FileMode.Open, FileAccess.Read))
                    {
                        _userBitMap = new BitmapImage();
                        _userBitMap.BeginInit();
                        _userBitMap.StreamSource = fs;
                        // OnLoad decodes fully in EndInit, which is why the stream can be closed
                        // right after.
                        _userBitMap.CacheOption = BitmapCacheOption.OnLoad;
                        _userBitMap.EndInit();
                        // Freezing makes the shared bitmap read-only, so it can be cloned and used
                        // from any thread.
                        _userBitMap.Freeze();
                    }

                    userImage.Source = _userBitMap.Clone();
                }
                else
                {
                    var newBitMap = await DownloadImageAsync(iconUrl, iconFile);
                    if (newBitMap == null)
                    {

                        // When the download gives null, nothing is cached. The height argument is
                        // applied only to this fallback icon and the one in the catch block.
                        userImage = new WeldalioIconConst("DrawingGroup.User")
                        {
                            Height = height
                        };
                    }
                    else
                    {
                        userImage = new Image();
                        _userBitMap = newBitMap;
                        userImage.Source = newBitMap;
                    }

                }
            }
            catch (Exception)
            {
                // A cached file that cannot be decoded is removed, so the next call downloads the
                // avatar again.
                _userBitMap = null;
                try
                {
                    File.Delete(iconFile);
                }
                catch (Exception)
                {
                }
                userImage = new WeldalioIconConst("DrawingGroup.User")
                {
                    Height = height
                };
            }

            return userImage;
        }

        /// <summary>
        /// 图片异步下载
        /// </summary>
        /// <param name="url">图片url</param>
        /// <param name="fileFullName">图片存储路径</param>
        /// <returns>BitmapImage</returns>
        public static async Task<BitmapImage> DownloadImageAsync(string url, string fileFullName)
        {
            BitmapImage bitmapImage = new BitmapImage();

            // A null byte array returns null before any file is written.
            var bytearray = await HttpHelper.HttpByteArrayAsync(url, null, "application/x-www-form-urlencoded", 4000, 1);
            if (bytearray == null)
            {
                return null;
            }
            // The bytes are decoded before the file is written. Bytes that fail to decode
            // therefore throw before the file is created, and the caller's catch falls back to the
            // vector icon.
            using (var stream = new MemoryStream(bytearray))
            {
                bitmapImage.BeginInit();
                // OnLoad makes EndInit read the whole stream, which is why the MemoryStream can be
                // disposed right after.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            //保存图片到用户目录下图片
            using (FileStream fs = new FileStream(fileFullName, FileMode.Create))
            {
                fs.Write(bytearray, 0, bytearray.Length);
            }


            return bitmapImage;
        }
    }
}
