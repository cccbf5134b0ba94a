/*
 * Downloads and uploads the main watch list, which the server stores as group 1, over the V3
 * protocol. Initialize sets the base URL and the user; the cache folder paths read UserInfo. Query
 * always does a full download with version -1. On its first call only, it also passes the result
 * and the default securities to LocalStockToOnlineStockImporter along with the import status file.
 * Upload sends the whole list as ','/'|' text, with the last online version from
 * ILatestVersionGetable and the group version. The field-version config picks URLs and response
 * shapes, and both directions parse through HandleWatchListRespond.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Common;
using Weldalio.Sdk;
using System.Threading.Tasks;
using System.Text.Json;
using Weldalio.Core;

namespace Product.B2B
{
    class WatchListV3 : ProtocolV3, IWatchListOnlineProtocol
    {
        private ILatestVersionGetable LatestVersionGettable { get; }
        /// <summary>
        /// Throws at once on a null version source, because Upload cannot build its version
        /// parameter without it. The default list may be null and is only passed on to the
        /// importer.
        /// </summary>
        public WatchListV3(ILatestVersionGetable stockStampVersion, List<Security> defaultSecurities)
        {
            LatestVersionGettable = stockStampVersion ?? throw new ArgumentNullException(nameof(stockStampVersion));
            _defaultSecurities = defaultSecurities;
        }

        public void Initialize(string baseUrl, WatchListUserInfo userInfo)
        {
            ProtocolV3Urls.BaseUrl = baseUrl;
            UserInfo = userInfo;
        }

        const string WatchListFileName = @"securitys.bin";

        private readonly List<Security> _defaultSecurities;

        const string _WatchListBlockId = "1";

        /// <summary>
        /// A per-user folder under the executable's users directory; it needs UserInfo to be set by
        /// Initialize.
        /// </summary>
        public string WatchListCacheFolder
        {
            get { return Path.Combine(AppPath.ExeEntryFolder, "users", UserInfo.Accout, "SelfStock"); }
        }

        public string WatchListCacheFilePath
        {
            get { return Path.Combine(WatchListCacheFolder, WatchListFileName); }
        }

        /// <summary>
        /// Unlike the instance paths, this one is static, takes the user name from NewProtocol
        /// rather than UserInfo, and creates the folder when it is read.
        /// </summary>
        public static string ImportStatusConfigCacheFile => Path.Combine(AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.ExeEntryFolder, "users", NewProtocol.UserName, "SelfStock")), "ImportStatusConfig.xml");

        /// <summary>
        /// Cleared after the first Query, so the import runs once per instance, even if that first
        /// download failed and returned version -1.
        /// </summary>
        bool isFirstQuery = true;

        public async Task<SelfStockStamp> Query()
        {
            var ret = await QueryCore();
            if (isFirstQuery)
            {
                // 导入部分只在第一次下载时执行
                var localImportWatchList = new LocalStockToOnlineStockImporter(ImportStatusConfigCacheFile);
                localImportWatchList.ImportCacheWhenFirstUseOnlineStock(_defaultSecurities, ret);
                isFirstQuery = false;
            }
            return ret;
        }

        private async Task<SelfStockStamp> QueryCore()
        {
            // Version -1 marks a failed download and stays unless the response carries a version.
            var ret = new SelfStockStamp() { Version = (-1).ToString() };

            if (!await HasLatestTokenAsync())
            {
                return ret;
            }

            var headers = GetAppIdAndTokenDictionary();
            var queryParams = new SortedDictionary<string, string>() {
                { "groupId", _WatchListBlockId },
                { "version", (-1).ToString() }
            };

            var rspJson = await DoQueryRequest(headers, queryParams);

            if (!IsRespondAllRight(rspJson))
            {
                return ret;
            }

            var jsonoption = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            // A Flag other than 0 makes HandleWatchListRespond throw, and the error is caught
            // here. The caller then gets the stamp with -1 or with whatever was filled in before
            // the error.
            try
            {
                HandleWatchListRespond(rspJson, jsonoption, ret);
                return ret;
            }
            catch (Exception e)
            {
                ProtocolV3Helper.LogError("QueryCore请求异常：" + e.Message);
                return ret;
            }
        }

        /// <summary>
        /// Returns false for a missing token, a bad response or a server error flag. A missing
        /// lastOnlineVersion throws NotSupportedException to the caller, because it is read outside
        /// the try.
        /// </summary>
        public async Task<bool> Upload(IEnumerable<UserSecurity> fullWatchlist)
        {
            if (!await HasLatestTokenAsync())
            {
                return false;
            }

            var headers = GetAppIdAndTokenDictionary();
            // These values go in the request body rather than the query; GroupsVersion comes from
            // the base class.
            var bodyKVs = new SortedDictionary<string, string>()
            {
                {"stocks", ProtocolV3Helper.TransSecuritiesToString(fullWatchlist)},
                { "groupId", _WatchListBlockId},
                { "version",  LatestVersionGettable.lastOnlineVersion??throw new NotSupportedException("版本号未初始化, 无法上传lastOnlineVersion") },
                {"groupVersion",GroupsVersion}
            };

            var url = B2BProduct.Config.IsWatchListV3_FieldVersion ? ProtocolV3Urls.FieldVrsion.StockUpload : ProtocolV3Urls.StockUpload;
            var rspJson = await PostRequestAsync(url, headers, null, bodyKVs, B2BProduct.Config.IsWatchListV3_FieldVersion, "", 5000);
            if (!IsRespondAllRight(rspJson))
            {
                return false;
            }


            var jsonoption = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            try
            {
                // Called without a stamp, so only the Flag check runs and the returned list is not
                // parsed.
                HandleWatchListRespond(rspJson, jsonoption);
                return true;
            }
            catch (Exception e)
            {
                ProtocolV3Helper.LogErrorFlag("Upload异常", e.Message);
                return false;
            }
        }

        async Task<string> DoQueryRequest(Dictionary<string, string> headers, SortedDictionary<string, string> queryParams)
        {
            var url = B2BProduct.Config.IsWatchListV3_FieldVersion ? ProtocolV3Urls.FieldVrsion.StockDownload : ProtocolV3Urls.StockDownload;
            var retString = await PostRequestAsync(url, headers, queryParams, null, B2BProduct.Config.IsWatchListV3_FieldVersion, "", 5000);
            return retString;
        }

        /// <summary>
        /// Throws with the server message when Flag is not 0, and stops after that check when no
        /// stamp is given. In field mode, each entry's market and code build a UserSecurity, and a
        /// non-blank price and time become fields. These securities are appended to the stamp's
        /// list; in the other mode the server's list replaces it.
        /// </summary>
        void HandleWatchListRespond(string rspJson, JsonSerializerOptions jsonoption, SelfStockStamp ret = null)
        {
            if (B2BProduct.Config.IsWatchListV3_FieldVersion)
            {
                var rspObj = JsonSerializer.Deserialize<WatchListRespondWithField>(rspJson, jsonoption);
                if (rspObj.Flag != 0)
                {
                    ProtocolV3Helper.LogErrorFlag("Query失败", rspObj.Message);
                    throw new Exception(rspObj.Message);
                }

                if (ret == null)
                {
                    return;
                }

                if (rspObj.data?.version != null)
                {
                    // 数据本身判断为 null 所以这里要就行  version 用来防止数据格式可以匹配，但是实际是空值的错误情况
                    ret.Version = rspObj.data.version.ToString();
                }

                foreach (var stock in rspObj.data.stocks)
                {
                    // Entry fields follow the response model: mk is cast to Market and sc is the
                    // code, matching the market-then-code order of the UserSecurity constructor.
                    var security = new UserSecurity((Market)stock.mk, stock.sc);
                    // 导入自选股价格
                    if (!string.IsNullOrWhiteSpace(stock.p))
                    {
                        security.UserSecurityFields.Add(new UserSecurityAddPrice { FieldValue = stock.p });
                    }
                    // 导入自选股时间
                    if (!string.IsNullOrWhiteSpace(stock.t))
                    {
                        security.UserSecurityFields.Add(new UserSecurityAddTime { FieldValue = stock.t });
                    }
                    ret.Securities.Add(security);
                }
            }
            else
            {
                var rspObj = JsonSerializer.Deserialize<WatchListRespond>(rspJson, jsonoption);
                if (rspObj.Flag != 0)
                {
                    ProtocolV3Helper.LogErrorFlag("Query失败", rspObj.Message);
                    throw new Exception(rspObj.Message);
                }

                if (ret == null)
                {
                    return;
                }

                // This is assigned only when StockInfo is present; otherwise the list stays as
                // created.
                if (rspObj.StockInfo != null) ret.Securities = rspObj.StockInfo.Securities; //云端自选股
                if (rspObj.StockInfo?.Version != null)
                {
                    // 数据本身判断为 null 所以这里要就行  version 用来防止数据格式可以匹配，但是实际是空值的错误情况
                    ret.Version = rspObj.StockInfo.Version.ToString();
                }
            }
           
        }
    }
}
