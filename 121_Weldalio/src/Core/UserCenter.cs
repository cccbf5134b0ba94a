/*
 * Edits a user's watch list ("self stock") and provides account helpers. Each edit method first
 * asks WatchListDataSource for the newest list with version 0 and changes the returned securities
 * in memory. It then uploads the whole list along with the version it just read, so every edit is
 * a full read-modify-write, not a delta. WatchListDataSource is a static settable property, so
 * replacing it redirects all of these calls. The other methods call HTTP endpoints directly for
 * guest registration and for listing or reverting watch-list and custom-block history, and report
 * failures through HttpClientLogExtension.HttpHandler when one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Data;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Operations;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;

namespace Weldalio.Core
{
    public static class UserCenter
    {
        /// <summary>
        /// One HttpClient shared by every call in this class; only guest registration uses it.
        /// </summary>
        private static HttpClient http_client { get; set; } = new HttpClient();

        public static IWatchListDataSource WatchListDataSource { get; set; } = new WatchListDataSource();

        /// <summary>
        /// 查询selfstock中上次修改时间
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="cookie"></param>
        /// <param name="currentVersion">传入0则从server获取最新的版本，或传入最近已知版更新返回对应的最后修改时间</param>
        /// <returns></returns>
        public static Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie, long currentVersion = 0)
        {
            return WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, currentVersion);
        }

        /// <summary>
        /// The caller's list is sent as the full list with the caller's version; no query is made
        /// first.
        /// </summary>
        public static Task<bool> UploadSelfStockAsync(string userId, string cookie, string currentVersion, IEnumerable<Security> newFullSelfstocks)
        {
            return WatchListDataSource.UploadWatchListsAsync(userId, cookie, currentVersion, newFullSelfstocks);
        }


        public static async Task<bool> AddSelfStockAsync(string userId, string cookie, IEnumerable<Security> toBeAddedSelfstocks, bool addToBegin = true)
        {
            var new_setlstocks_stamp = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, 0);   //Query the newest version
            var fullSelfStocksList = new List<Security>();

            if (addToBegin)
            {
                fullSelfStocksList.AddRange(toBeAddedSelfstocks);
                fullSelfStocksList.AddRange(new_setlstocks_stamp.Securities);
            }
            else
            {
                fullSelfStocksList.AddRange(new_setlstocks_stamp.Securities);
                fullSelfStocksList.AddRange(toBeAddedSelfstocks);
            }

            // Distinct keeps the first occurrence of each equal Security, so the side placed first
            // keeps its positions. With an existing list [A, B] and [B, C] added to the beginning,
            // [B, C, A, B] becomes [B, C, A]; added to the end, it becomes [A, B, C].
            var full_selfstocks = fullSelfStocksList.Distinct();

            var success = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, new_setlstocks_stamp.Version, full_selfstocks);
            return success;
        }

        /// <summary>
        /// Takes the moved items out of the list and reinserts them as one group before or after
        /// PositionSecurity. Example: [A, B, C, D], moving [D] after B. Removal gives [A, B, C], B
        /// is at index 1, insertAfter makes it 2, and the result is [A, B, D, C]. If
        /// PositionSecurity is itself among toBeMoved, it survives the removal. It is then taken
        /// out at its own index, and the group takes its place.
        /// </summary>
        public static async Task<bool> MoveSelfStockAsync(string userId, string cookie, IEnumerable<Security> toBeMoved, Security PositionSecurity, bool insertAfter = true)
        {
            var new_setlstocks_stamp = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, 0);   //Query the newest version
            var full_selfstocks = new_setlstocks_stamp.Securities;
            full_selfstocks.RemoveAll(s => !Equals(s, PositionSecurity) && toBeMoved.Contains(s));
            // If PositionSecurity is not in the list, IndexOf gives -1. With insertAfter the group
            // then goes to the front; otherwise InsertRange throws ArgumentOutOfRangeException.
            // RemoveAt(-1) throws the same when PositionSecurity is also in toBeMoved.
            var index = full_selfstocks.IndexOf(PositionSecurity);
            if (toBeMoved.Contains(PositionSecurity))
            {
                full_selfstocks.RemoveAt(index);
            }
            else if (insertAfter)
            {
                index++;
            }
            full_selfstocks.InsertRange(index, toBeMoved);

            var success = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, new_setlstocks_stamp.Version, full_selfstocks);
            return success;
        }

        public static async Task<bool> MoveSelfStockToBeginAsync(string userId, string cookie, IEnumerable<Security> to_be_moved)
        {
            var new_setlstocks_stamp = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, 0);   //Query the newest version
            var full_selfstocks = new_setlstocks_stamp.Securities;
            // Equal entries are removed wherever they sit, then the group is inserted at index 0
            // in to_be_moved's order. Items not already in the list are added as well.
            full_selfstocks.RemoveAll(s => to_be_moved.Contains(s));
            full_selfstocks.InsertRange(0, to_be_moved);

            var success = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, new_setlstocks_stamp.Version, full_selfstocks);
            return success;
        }

        public static async Task<bool> MoveSelfStockToEndAsync(string userId, string cookie, IEnumerable<Security> to_be_moved)
        {
            var new_setlstocks_stamp = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, 0);   //Query the newest version
            var full_selfstocks = new_setlstocks_stamp.Securities;
            // As in MoveSelfStockToBeginAsync, except the group is appended after the remaining
            // items.
            full_selfstocks.RemoveAll(s => to_be_moved.Contains(s));
            full_selfstocks.AddRange(to_be_moved);

            var success = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, new_setlstocks_stamp.Version, full_selfstocks);
            return success;
        }

        public static async Task<bool> RemoveSelfStockAsync(string userId, string cookie, IEnumerable<Security> to_be_removed_selfstocks)
        {
            var new_setlstocks_stamp = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, 0);   //Query the newest version
            var fullSelfStocksList = new List<Security>();
            // The securities are copied into a new list, so the stamp's own list is left
            // unchanged.
            fullSelfStocksList.AddRange(new_setlstocks_stamp.Securities);

            foreach (var selfStock in to_be_removed_selfstocks)
            {
                // List.Remove drops only the first equal entry, so a security listed twice keeps
                // one copy; securities not in the list are ignored.
                fullSelfStocksList.Remove(selfStock);
            }

            var success = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, new_setlstocks_stamp.Version, fullSelfStocksList);
            return success;
        }


        public static async Task<bool> ClearSelfStockAsync(string userId, string cookie)
        {
            var new_setlstocks_stamp = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, 0);   //Query the newest version

            // null goes in place of the list; only the freshly read version is taken from the
            // query.
            var success = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, new_setlstocks_stamp.Version, null);
            return success;
        }

        /// <summary>
        /// Returns ("", "") when anything fails, such as a network error or a reply missing the
        /// item element or its account and passwd attributes. Each of these throws inside the try.
        /// </summary>
        public static async Task<Tuple<string/*userName*/, string/*password*/>> RegisterNewGuestUserAsync()
        {
            var guest_user_info = new Tuple<string, string>("", "");
            try
            {
                var qsid = "800";
                if (!string.IsNullOrEmpty(Qsid.Current))
                {
                    qsid = Qsid.Current;
                }

                var url = $"http://auth.quotes.example/verify?imei={AuthCenter.GetImeiForAuth()}&qsid={qsid}&reqtype=auto_register";

                var data = await http_client.GetStringAsync("auth.quotes.example", url);
                // The reply is XML; its first child element named item carries the account and
                // passwd attributes read below.
                var xe = XElement.Parse(data).XPathSelectElement("item");
                var userName = xe.Attribute("account").Value;
                var password = xe.Attribute("passwd").Value;

                guest_user_info = new Tuple<string, string>(userName, password);
            }
            catch (Exception)
            {
                return guest_user_info;
            }

            return guest_user_info;
        }

        /// <summary>
        /// 获取自选股历史版本列表
        /// </summary>
        /// <param name="cookie"></param>
        public static async Task<Tuple<bool, List<SelfStockVersionItemData>>> GetSelfStockVersionList(string cookie)
        {
            // Success returns (true, Data.Values). Every other path returns (false, empty list):
            // an empty body, a nonzero StatusCode, missing Data or Values, or an exception.
            List<SelfStockVersionItemData> result = new List<SelfStockVersionItemData>();
            try
            {
                string url = "http://ugc.quotes.example/optdata/selfstock/open/api/history/v1/version_list";
                var responseBody = await Globals.HttpGetStringAsync(url, cookie);

                if (string.IsNullOrEmpty(responseBody))
                {
                    return new Tuple<bool, List<SelfStockVersionItemData>>(false, result);
                }

                var convertedModel = JsonHelper.NewDeserializeObjectByString<SelfStockVersionData>(responseBody);
                if (convertedModel != null)
                {
                    // A nonzero StatusCode is reported with the server's own code and message; the
                    // two local failures below use the fixed code "1031".
                    if (convertedModel.StatusCode != 0)
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(url, convertedModel.StatusCode.ToString(), nameof(GetSelfStockVersionList), convertedModel.StatusMsg);
                    }
                    else if (convertedModel.Data != null && convertedModel.Data.Values != null)
                    {
                        return new Tuple<bool, List<SelfStockVersionItemData>>(true, convertedModel.Data.Values);
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", nameof(GetSelfStockVersionList), "convertedModel.Data=null");
                    }
                }
                else
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", nameof(GetSelfStockVersionList), "convertedModel=null");
                }

            }
            catch (Exception ex)
            {
                Logger.Error($"GetSelfStockVersionList Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}");
            }

            return new Tuple<bool, List<SelfStockVersionItemData>>(false, result);
        }

        /// <summary>
        /// 还原自选股历史版本
        /// </summary>
        /// <param name="version"></param>
        /// <param name="cookie"></param>
        public static async Task<bool> RevertSelfStockVersion(string version, string timestamp, string cookie)
        {
            // Returns true only when the HTTP status is successful and the JSON body has
            // StatusCode 0; every other outcome returns false. A non-success HTTP status is not
            // reported through HttpHandler, and exceptions are only logged.
            string url = "http://ugc.quotes.example/optdata/selfstock/open/api/history/v1/revert";
            try
            {
                // The form sends timestamp as "time", the version as "version", and a fixed "from"
                // value.
                var formData = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    {"time", timestamp},
                    { "version", version },
                    {"from", "pc_weldalio"}
                });

                using var responseBody = await Globals.HttpPostStringAsync(url, formData, cookie);
                if (responseBody?.IsSuccessStatusCode ?? false)
                {
                    var body = await responseBody.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(body))
                    {
                        var convertedModel = JsonHelper.NewDeserializeObjectByString<SelfStockVersionRevertErrorHttpResponse>(body);

                        if (convertedModel != null)
                        {
                            if (convertedModel.StatusCode == 0)
                            {
                                return true;
                            }
                            else
                            {
                                HttpClientLogExtension.HttpHandler?.OnRequestError(url, convertedModel.StatusCode.ToString(), nameof(RevertSelfStockVersion), convertedModel.StatusMsg);
                            }

                        }
                        else
                        {
                            HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", nameof(RevertSelfStockVersion), "DeserializeFailed");
                        }
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", nameof(RevertSelfStockVersion), "IsNullOrEmpty");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"RevertSelfStockVersion Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}");
            }

            return false;
        }

        /// <summary>
        /// 获取sdg历史版本列表
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="sessionId">不一定和cookie里的session_id一样，需要从bd.quote.quote_login回包里读取</param>
        /// <param name="expires"></param>
        /// <param name="thirdSign"></param>
        /// <param name="cookie"></param>
        public static async Task<Tuple<bool, List<CustomItemsListData>>> GetCustomBlockVersionList(string userId, string sessionId, string expires, string thirdSign, string cookie)
        {
            // On failure Item2 is null, unlike GetSelfStockVersionList, which returns an empty
            // list, so Item1 should be checked first.
            List<CustomItemsListData> result = null;

            string url = "http://ugc.quotes.example/multiStorage?";

            var requestPara = WeldalioHelper.MakeQueryString(new Dictionary<string, string>
            {
                {"userid",userId },
                {"sessionid",sessionId },
                {"expires",expires },
                {"token",thirdSign },
                {"reqtype","queryHistory" },
                {"storepath","/" },
                {"version","-1" },
                {"appname","blockstock" },
                {"clienttype","weldalio_pc" }
            });

            // This method has no try/catch, so exceptions from the request or from deserialization
            // reach the caller.
            var responseBody = await Globals.HttpGetStringAsync(url + requestPara, cookie);

            if (string.IsNullOrEmpty(responseBody))
            {
                return new Tuple<bool, List<CustomItemsListData>>(false, result);
            }


            var convertedModel = JsonHelper.NewDeserializeObjectByString<CustomBlockVersion>(responseBody);
            if (convertedModel != null)
            {
                var list = new List<CustomItemsListData>();

                // StatusCode -1 counts as success and returns an empty list instead of reporting
                // an error.
                if (convertedModel.StatusCode == -1)
                {
                    return new Tuple<bool, List<CustomItemsListData>>(true, list);
                }

                if (convertedModel.StatusCode != 0)
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, convertedModel.StatusCode.ToString(), nameof(GetCustomBlockVersionList), "");
                }
                else if (convertedModel.Values != null)
                {
                    foreach (var versionItem in convertedModel.Values)
                    {
                        var v = versionItem.Version;
                        var count = versionItem.Num;
                        var deadline = versionItem.DeadlineTimestamp;
                        DateTime dt;

                        // 截止日期必须可解析为DateTime类型
                        if (DateTime.TryParseExact(deadline, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
                        {
                            list.Add(new CustomItemsListData()
                            {
                                TimeStamp = deadline,
                                VersionID = v,
                                Count = count,
                                DeadTime = dt
                            });
                        }
                    }
                    return new Tuple<bool, List<CustomItemsListData>>(true, list);
                }
                else
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", nameof(GetCustomBlockVersionList), "convertedModel.Data=null");
                }
            }
            else
            {
                HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", nameof(GetCustomBlockVersionList), "convertedModel=null");
            }

            return new Tuple<bool, List<CustomItemsListData>>(false, result);
        }

        /// <summary>
        /// Forwards to the data source; the Task carries no result.
        /// </summary>
        public static Task QuerySelfStockAttributeAsync(string userId, string cookie) => WatchListDataSource.QuerySelfStockAttributeAsync(userId, cookie);
    }
}
