/*
 * Reports the current account to the behavior-analysis bind endpoint once per account change.
 * BindMacAsync skips guests and compares the token's user ID with the name cached in an XML file.
 * It uploads when they differ or no cache exists, and rewrites the cache only after a successful
 * upload, so a failed upload is retried on the next call. A cache file that fails to load is
 * deleted and treated as absent.
 */
using Product.B2B.BehaviorAnalysis;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using System;
using System.IO;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Product.B2B
{
   public class InstallInfo
    {
        public string InstallDay{ get; set; }
    }

    /// <summary>
    /// 上报用户上次登录的账号
    /// </summary>
    internal class UserProfileSender
    {
        /// <summary>
        /// Shared between BindMacAsync and ExportProfileBindInfo: the export writes whatever user
        /// name was last set here.
        /// </summary>
        private readonly LastLoginUser LastLogin = new LastLoginUser();
        public async Task BindMacAsync()
        {
            //游客不绑定
            if (NewProtocol.CurrentToken.IsGuest) return;
            var cache = LoadLocalCache();
            if (cache == null || cache.UserName != NewProtocol.CurrentToken.UserId)
            {
                LastLogin.UserName = NewProtocol.CurrentToken.UserId;
                var isUploadSucu = await UploadAsync(LastLogin);
                if (isUploadSucu)  //上报成功才导出，确保绑定的成功。
                {
                    ExportProfileBindInfo();
                }
            }
        }

        private async Task<bool> UploadAsync(LastLoginUser newProfile)
        {
            // Sends a single profile entry of type acct_bind carrying the account name. The result
            // is the transport's success flag.
            var postBindProfile = new UserProfile[] { new UserProfile() { account = newProfile.UserName, type = "acct_bind" } };
            return await BehaviorNetTransport.HttpPostForm<UserProfile>(BehaviorConstants.BindProfileUrl, postBindProfile);
        }

        /// <summary>
        /// 用户绑定缓存文件
        /// </summary>
        private string ProfileBindCacheFile
        {
            get
            {
                return Path.Combine(BehaviorConstants.BehaviorAnalysisCacheTempFolder, "UserLoginInfo.xml");
            }
        }

        private LastLoginUser LoadLocalCache()
        {
            if (!File.Exists(ProfileBindCacheFile)) return null;
            try
            {
                using (var stream = File.OpenRead(ProfileBindCacheFile))
                {
                    using (TextReader reader = new StreamReader(stream))
                    {
                        var serializer = WeldalioXmlHelper.CreateXmlSerializer(typeof(LastLoginUser));
                        return serializer.Deserialize(reader) as LastLoginUser;
                    }
                }
            }
            catch (Exception ex)
            {
                // Deleting a file that fails to load makes the next call start without a cache and
                // upload again.
                WeldalioFile.Delete(ProfileBindCacheFile);
                LogError("LoadLocalCache导入用户绑定出错。" + ex.ToString());
            }
            return null;
        }

        private void ExportProfileBindInfo()
        {
            try
            {
                // FileMode.Create truncates the previous cache. Failures here are only logged, so
                // the next call will upload again.
                using (var stream = File.Open(ProfileBindCacheFile, FileMode.Create))
                {
                    using (TextWriter writer = new StreamWriter(stream))
                    {
                        var serializer = WeldalioXmlHelper.CreateXmlSerializer(typeof(LastLoginUser));
                        serializer.Serialize(writer, LastLogin);
                    }
                }
            }
            catch (Exception Ex)
            {
                LogError("ExportProfileBindInfo导出用户绑定出错。" + Ex.ToString());
            }
        }

        private static void LogError(string content)
        {
            Logger.Error("[行为分析]" + content, true);
        }
    }

    /// <summary>
    /// Cache record. Only UserName is stored and compared.
    /// </summary>
    public class LastLoginUser
    {
        public string UserName { get; set; }

    }
}
