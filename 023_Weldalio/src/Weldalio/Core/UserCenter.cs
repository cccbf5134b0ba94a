/*
 * Static entry point for a user's cloud watch list of securities, for registering a guest user,
 * and for listing and restoring saved watch-list and custom-block versions. Each watch-list edit
 * reads, changes and writes back: it queries the current stamp through the replaceable
 * WatchListDataSource, rebuilds its Securities list locally, then uploads the whole list along
 * with the version it just read. Guest registration sends a request through the shared HttpClient,
 * parses an XML reply and returns a user id and session id pair. The version-history methods use
 * the Globals HTTP helpers, deserialize JSON, report failures to
 * HttpClientLogExtension.HttpHandler when one is set, and return a success flag paired with the
 * data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Myrtle;

namespace Weldalio.Core
{
    public static class UserCenter
    {
        /// <summary>
        /// Shared by every call for the lifetime of the process; in this class only
        /// RegisterNewGuestUserAsync uses it.
        /// </summary>
        private static HttpClient client = new HttpClient();

        /// <summary>
        /// Every watch-list method below goes through this property, so assigning another
        /// IWatchListDataSource redirects all of them.
        /// </summary>
        public static IWatchListDataSource WatchListDataSource { get; set; } = new SelfStockSync.SelfStockDataSource();

        public static Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie, long currentVersion = 0, SelfStockNoCookieDelegate nocookieDelegate = null)
        {
            return WatchListDataSource.QuerySelfStockStampAsync(userId, cookie, currentVersion, nocookieDelegate);
        }

        public static Task<bool> UploadSelfStockAsync(string userId, string cookie, string currentVersion, IEnumerable<Security> newFullSelfstocks)
        {
            return WatchListDataSource.UploadWatchListsAsync(userId, cookie, currentVersion, newFullSelfstocks);
        }

        public async static Task<bool> AddSelfStockAsync(string userId, string cookie, IEnumerable<Security> toBeAddedSelfstocks, bool addToBegin = true)
        {
            // The stamp is fetched fresh on each call, so the edit is built on the current cloud
            // list and uploaded with that same Version.
            var cloudData = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie);
            var toUploadSelfSecurities = new List<Security>();

            if (addToBegin)
            {
                toUploadSelfSecurities.AddRange(toBeAddedSelfstocks);
                toUploadSelfSecurities.AddRange(cloudData.Securities);
            }
            else {
                toUploadSelfSecurities.AddRange(cloudData.Securities);
                toUploadSelfSecurities.AddRange(toBeAddedSelfstocks);
            }

            // Distinct keeps the first occurrence under Security's equality. For cloud [A,B,C] and
            // added [C,D], addToBegin gives [C,D,A,B,C] and then [C,D,A,B]. Otherwise it gives
            // [A,B,C,C,D] and then [A,B,C,D].
            var toUploadUniqueItem = toUploadSelfSecurities.Distinct();
            var result = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, cloudData.Version, toUploadUniqueItem);

            return result;
        }

        public async static Task<bool> MoveSelfStockAsync(string userId, string cookie, IEnumerable<Security> toBeMoved, Security PositionSecurity, bool insertAfter = true)
        {
            var cloudData = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie);
            // The stamp's own list is changed in place, so Securities must be a List<Security> for
            // RemoveAll and InsertRange to apply.
            var toUploadSelfSecurities = cloudData.Securities;
            // toBeMoved is enumerated once per list item here and once more by InsertRange, so a
            // lazy sequence is evaluated several times.
            toUploadSelfSecurities.RemoveAll(g => toBeMoved.Contains(g));

            // Anything in toBeMoved that was not already in the list is inserted too. Moved items
            // land after PositionSecurity when insertAfter is set, otherwise before it. If
            // PositionSecurity is missing or is itself moved, IndexOf returns -1: InsertRange then
            // throws, or with insertAfter puts the items at the front.
            toUploadSelfSecurities.InsertRange(toUploadSelfSecurities.IndexOf(PositionSecurity) + (insertAfter ? 1 : 0),toBeMoved);
            // The upload carries the version read at the start of this call, not a newly computed
            // one.
            var result = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, cloudData.Version, toUploadSelfSecurities);

            return result;
        }

        public async static Task<bool> MoveSelfStockToBeginAsync(string userId, string cookie,IEnumerable<Security> to_be_moved)
        {
            var cloudData = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie);
            var toUploadSelfSecurities = cloudData.Securities;

            // Every occurrence of a moved item is removed first, so it cannot appear twice after
            // the insert; items not in the cloud list are still inserted.
            toUploadSelfSecurities.RemoveAll(g => to_be_moved.Contains(g));
            // For cloud [A,B,C,D] and to_be_moved [C,A], removal leaves [B,D] and the insert gives
            // [C,A,B,D], keeping the order of to_be_moved.
            toUploadSelfSecurities.InsertRange(0, to_be_moved);

            var result = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, cloudData.Version, toUploadSelfSecurities);
            return result;
        }

        public async static Task<bool> MoveSelfStockToEndAsync(string userId, string cookie, IEnumerable<Security> to_be_moved)
        {
            var cloudData = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie);
            var toUploadSelfSecurities = cloudData.Securities;

            toUploadSelfSecurities.RemoveAll(g => to_be_moved.Contains(g));
            // Same removal as the move-to-front case, but the items are appended. For [A,B,C,D]
            // and [A], the result is [B,C,D,A].
            toUploadSelfSecurities.AddRange(to_be_moved);

            var result = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, cloudData.Version, toUploadSelfSecurities);
            return result;
        }

        public async static Task<bool> RemoveSelfStockAsync(string userId, string cookie, IEnumerable<Security> to_be_removed_selfstocks)
        {
            var cloudData = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie);
            // The cloud list is copied here, unlike the move methods, so the stamp's own list
            // stays as fetched.
            var toUploadSelfSecurities = new List<Security>();
            toUploadSelfSecurities.AddRange(cloudData.Securities);
            foreach (var item in to_be_removed_selfstocks)
            {
                // List.Remove drops only the first matching entry and ignores items that are
                // absent, so a duplicate in the cloud list survives one removal.
                toUploadSelfSecurities.Remove(item);
            }

            var result = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, cloudData.Version, toUploadSelfSecurities);
            return result;
        }

        public async static Task<bool> ClearSelfStockAsync(string userId, string cookie)
        {
            var cloudData = await WatchListDataSource.QuerySelfStockStampAsync(userId, cookie);
            // Null is uploaded as the full list; what an empty upload means is left to the data
            // source.
            var result = await WatchListDataSource.UploadWatchListsAsync(userId, cookie, cloudData.Version, null);
            return result;
        }

        public static Task QuerySelfStockAttributeAsync(string userId, string cookie)
        {
            return WatchListDataSource.QuerySelfStockAttributeAsync(userId, cookie);
        }

        public async static Task<Tuple<string, string>> RegisterNewGuestUserAsync()
        {
            // This default pair is the result whenever any later step throws.
            Tuple<string, string> value = new Tuple<string, string>(StringTable.Text64(), StringTable.Text64());

            try
            {
                string qsid = StringTable.GetString505();
                // A non-empty current Qsid from Operations overrides the default from the string
                // table.
                if (!string.IsNullOrEmpty(Operations.Qsid.Current))
                {
                    qsid = Operations.Qsid.Current;
                }

                // The request string joins fixed pieces around the device identifier from
                // AuthCenter and the chosen qsid.
                var new_cookie = await HttpClientExtention.GetStringAsync(client, StringTable.GetString832(),
                                                            StringTable.CachedString912() + AuthCenter.GetImeiForAuth()
                                                            + StringTable.CachedString913() + qsid
                                                            + StringTable.CachedString914());

                var doc = XElement.Parse(new_cookie);
                // If the XPath finds no element, login is null and the attribute read throws. The
                // catch below then turns that into the default pair.
                var login = doc.XPathSelectElement(StringTable.GetString520());
                var userid = login.Attribute(StringTable.GetString538()).Value;
                var sessionid = login.Attribute(StringTable.GetString836()).Value;
                // Item1 is the user id and Item2 is the session id.
                value = new Tuple<string, string>(userid, sessionid);
            }
            catch (Exception)
            {
            }
            return value;
        }


        /// <summary>
        /// 获取自选股中心的回收站里的自选股列表
        /// </summary>
        public static async Task<Tuple<bool, List<SelfStockVersionItemData>>> GetSelfStockVersionList(string cookie)
        {
            // On every failure path the result is false paired with this empty list, never null.
            var cloudVersion = new List<SelfStockVersionItemData>();
            try
            {
                var requestUrl = StringTable.CachedString908();
                // An empty or null body skips every report and falls through to the false result.
                var responseString = await Globals.HttpGetStringAsync(requestUrl, cookie, 5, null);

                if (!string.IsNullOrEmpty(responseString))
                {
                    var cloudData = JsonHelper.NewDeserializeObjectByString<SelfStockVersionData>(responseString);
                    if (cloudData != null)
                    {
                        if (cloudData.StatusCode == 0)
                        {
                            // True is returned only when StatusCode is 0 and both Data and Values
                            // are present.
                            if (cloudData.Data != null && cloudData.Data.Values != null)
                                return Tuple.Create(true, cloudData.Data.Values);
                            else
                                HttpClientLogExtension.HttpHandler?.OnRequestError(requestUrl, StringTable.CachedString905(), StringTable.CachedString909(), StringTable.CachedString906());
                        }
                        else
                            HttpClientLogExtension.HttpHandler?.OnRequestError(requestUrl, cloudData.StatusCode.ToString(), StringTable.CachedString909(), cloudData.StatusMsg);
                    }
                    else
                        HttpClientLogExtension.HttpHandler?.OnRequestError(requestUrl, StringTable.CachedString905(), StringTable.CachedString909(), StringTable.CachedString907());

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with message and stack trace rather than rethrown, so
                // callers see only the false flag.
                string errMsg = StringTable.CachedString910() + ex.Message + StringTable.CachedString911() + ex.StackTrace;
                Logger.Error(errMsg, true);
            }

            return Tuple.Create(false, cloudVersion);
        }

        public static async Task<bool> RevertSelfStockVersion(string version, string timestamp, string cookie)
        {
            string requestUrl = StringTable.CachedString915();
            try
            {
                // The form carries the timestamp, the version and one fixed field, in that order.
                var dict = new Dictionary<string, string>()
                {
                    {StringTable.Text101(),timestamp},
                    {StringTable.CachedString848(),version},
                    {StringTable.CachedString916(),StringTable.CachedString917()}
                };
                var content = new FormUrlEncodedContent(dict);
                // The response is disposed when the block ends, including on the early returns
                // inside it.
                using (var httpRes = await Globals.HttpPostStringAsync(requestUrl, content, cookie, null))
                {
                    // A null response or a non-success HTTP status returns false without calling
                    // OnRequestError.
                    if (httpRes != null && httpRes.IsSuccessStatusCode)
                    {
                        var raw_string = await httpRes.Content.ReadAsStringAsync();

                        if (string.IsNullOrEmpty(raw_string))
                        {
                            HttpClientLogExtension.HttpHandler?.OnRequestError(requestUrl, StringTable.CachedString918(), StringTable.CachedString919(), StringTable.CachedString920());
                            return false;
                        }

                        // The body counts as success only when it deserializes and its StatusCode
                        // is 0; any other outcome is reported and falls through to false.
                        var data = JsonHelper.NewDeserializeObjectByString<SelfStockVersionRevertErrorHttpResponse>(raw_string);
                        if (data == null)
                            HttpClientLogExtension.HttpHandler?.OnRequestError(requestUrl, StringTable.CachedString905(), StringTable.CachedString919(), StringTable.CachedString921());
                        else if (data.StatusCode != 0)
                            HttpClientLogExtension.HttpHandler?.OnRequestError(requestUrl, data.StatusCode.ToString(), StringTable.CachedString919(), data.StatusMsg);
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errMsg = StringTable.CachedString922() + ex.Message + StringTable.CachedString911() + ex.StackTrace;
                Logger.Error(errMsg, true);
            }
            return false;
        }

        /// <summary>
        /// 获取区块回收站列表
        /// </summary>
        public static async Task<Tuple<bool, List<CustomItemsListData>>> GetCustomBlockVersionList(string userId, string sessionId, string expires, string thirdSign, string cookie)
        {
            // Unlike the watch-list history, failures here return null in place of a list, so
            // callers must check the flag before using Item2.
            List<CustomItemsListData> dataList;
            dataList = null;
            string remoteCloudCustomConceptHistory;
            remoteCloudCustomConceptHistory = StringTable.CachedString895();
            Dictionary<string, string> dictionary;
            // The query sends the caller's user id, session id, expiry and sign together with
            // fixed parameters. WeldalioHelper.MakeQueryString formats them, and the result is
            // appended to the base path.
            dictionary = new Dictionary<string, string>();
            dictionary.Add(StringTable.GetString537(), userId);
            dictionary.Add(StringTable.GetString539(), sessionId);
            dictionary.Add(StringTable.GetString540(), expires);
            dictionary.Add(StringTable.CachedString896(), thirdSign);
            dictionary.Add(StringTable.GetString834(), StringTable.CachedString897());
            dictionary.Add(StringTable.CachedString898(), StringTable.GetString534());
            dictionary.Add(StringTable.CachedString848(), StringTable.CachedString899());
            dictionary.Add(StringTable.CachedString900(), StringTable.CachedString901());
            dictionary.Add(StringTable.CachedString902(), StringTable.CachedString903());
            string query;
            query = WeldalioHelper.MakeQueryString(dictionary);
            string path = remoteCloudCustomConceptHistory + query;
            string raw_string;
            // This method has no try block, so network or parsing exceptions propagate to the
            // caller.
            raw_string = await Globals.HttpGetStringAsync(path, cookie, 5, null);
            if (string.IsNullOrEmpty(raw_string))
            {
                return Tuple.Create(false, dataList);
            }
            CustomBlockVersion cloudData;
            cloudData = JsonHelper.NewDeserializeObjectByString<CustomBlockVersion>(raw_string);
            if (cloudData != null)
            {
                var versionList = new List<CustomItemsListData>();
                // StatusCode -1 counts as success with an empty list, not as an error.
                if (cloudData.StatusCode == -1)
                {
                    return Tuple.Create(true, versionList);
                }
                if (cloudData.StatusCode != 0)
                {
                    // Errors are reported against the base path, without the query string built
                    // above.
                    HttpClientLogExtension.HttpHandler?.OnRequestError(remoteCloudCustomConceptHistory, cloudData.StatusCode.ToString(), StringTable.CachedString904(), StringTable.Text64());
                }
                else if (cloudData.Values == null)
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(remoteCloudCustomConceptHistory, StringTable.CachedString905(), StringTable.CachedString904(), StringTable.CachedString906());
                }
                else
                {
                    foreach (CustomBlockVersionItemData item in cloudData.Values)
                    {
                        int vID;
                        vID = item.Version;
                        int num;
                        num = item.Num;
                        DateTime dt;
                        // An entry whose DeadlineTimestamp does not match the exact format under
                        // the invariant culture is skipped without being reported, so Count may be
                        // below the number of server entries.
                        if (DateTime.TryParseExact(item.DeadlineTimestamp, StringTable.Text114(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                        {
                            versionList.Add(new CustomItemsListData
                            {
                                TimeStamp = item.DeadlineTimestamp,
                                VersionID = vID,
                                Count = num,
                                DeadTime = dt
                            });
                        }
                    }
                    // Success is returned even if every entry was skipped, giving true with an
                    // empty list.
                    return Tuple.Create(true, versionList);
                }
            }
            else
            {
                HttpClientLogExtension.HttpHandler?.OnRequestError(remoteCloudCustomConceptHistory, StringTable.CachedString905(), StringTable.CachedString904(), StringTable.CachedString907());
            }
            // Reached after a reported error, either a non-zero status or missing Values or an
            // undeserializable body, with a null list.
            return Tuple.Create(false, dataList);
        }
    }
}
