/*
 * Keeps a user's security list and a per-security attribute table (price and date strings) in step
 * with remote HTTP services. UploadWatchListsAsync posts the full list as a form, and
 * QuerySelfStockStampAsync fetches the remote list into a SelfStockStamp. The two attribute
 * methods download and upload a Base64-wrapped JSON array carried inside an XML reply. Those two
 * share DicSelfStockAttributes and maxConfigVersion, so QuerySelfStockAttributeAsync must succeed
 * on the same instance first, because UploadSelfStockAttributeAsync refuses to send while the
 * version is still negative. The network work in each public method sits in a try block whose
 * catch logs the exception instead of rethrowing it.
 */
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;
using Weldalio.Infrastructure.HttpClients;
using Weldalio.Serialization;
using App.Text;
using Newtonsoft.Json;
using Syleren.Identity.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;
using static Weldalio.Core.Globals;

namespace SelfStockSync
{
    /// <summary>
    /// An instance holds state between calls, so the attribute download and the later upload must
    /// run on the same object.
    /// </summary>
    class SelfStockDataSource : IWatchListDataSource
    {
        /// <summary>
        /// Attribute table keyed by Security. QuerySelfStockAttributeAsync fills it and
        /// UploadSelfStockAttributeAsync reads all of it, and the concurrent dictionary allows
        /// edits while an upload enumerates it.
        /// </summary>
        public ConcurrentDictionary<Security, SelfStockAttribute> DicSelfStockAttributes { get; set; } = new ConcurrentDictionary<Security, SelfStockAttribute>();
        /// <summary>
        /// Last attribute version the server reported; -1 means none has been loaded, and any
        /// negative value blocks UploadSelfStockAttributeAsync.
        /// </summary>
        private int maxConfigVersion = -1;
        /// <summary>
        /// Encodes securities as two comma lists separated by one space, codes first and markets
        /// second. Securities with a null or bad code are dropped from both lists by the same
        /// filter, so the n-th market lines up with the n-th code.
        /// </summary>
        private string ConvertListToString(IEnumerable<Security> securities)
        {
            if (securities != null)
            {
                var codeString = string.Join(",", securities.Where(s => !Code.IsNullOrBad(s?.Code)).Select(s => s.Code.ToString()));
                // Each market is written as its OldID, or as the Market's own ToString when OldID
                // is 0; a bad security or missing market info leaves an empty slot so positions
                // stay aligned. Example: codes A (OldID 1) and B (OldID 0) give "A,B 1," followed
                // by B's Market.ToString().
                var marketString = string.Join(",", securities.Where(s => !Code.IsNullOrBad(s?.Code)).Select(s => (!Security.IsNullOrBad(s) && s.Market.Info != null) ? (s.Market.Info.OldID == 0 ? s.Market.ToString() : s.Market.Info.OldID.ToString()) : string.Empty));

                // A non-null but empty or fully filtered input still yields a single space here,
                // not an empty string.
                var securitiesString = codeString + " " + marketString;
                return securitiesString;
            }
            else
            { return string.Empty; }
        }

        /// <summary>
        /// Posts the complete list as a form and returns true only when the HTTP call succeeds, the
        /// body is non-empty, it deserializes, and its StatusCode is 0; every other path logs and
        /// returns false.
        /// </summary>
        public async Task<bool> UploadWatchListsAsync(string userId, string cookie, string currentVersion, IEnumerable<Security> newFullSelfstocks)
        {
            var selfstocksString = ConvertListToString(newFullSelfstocks);

            // Only a null input arrives here as an empty string; both null and empty input end up
            // sending a single space, so the field is never empty.
            if (string.IsNullOrEmpty(selfstocksString))
            {
                selfstocksString = " ";
            }

            string strURL = null;
            try
            {
                strURL = StringTable.Ms();

                // The count covers the whole sequence, including entries the filter dropped from
                // the string, and enumerates the input once more.
                var count = 0;
                if (newFullSelfstocks != null)
                {
                    count = newFullSelfstocks.Count();
                }

                // The form carries the encoded list, a fixed guid, the caller's version string and
                // the count.
                var dictParameter = new Dictionary<string, string> { { "selfstock_new", selfstocksString }, { "guid", "36887867-51db-41ff-b573-74511d4f4b8c" }, { "ver", currentVersion }, { StringTable.Mt(), count.ToString() } };
                var content = new FormUrlEncodedContent(dictParameter);
                // Null is passed as the last argument here, whereas UploadSelfStockAttributeAsync
                // passes its header dictionary in that position.
                using (var result = await Globals.HttpPostStringAsync(strURL, content, cookie, null))
                {
                    if (result != null && result.IsSuccessStatusCode)
                    {
                        var body = await result.Content.ReadAsStringAsync();
                        if (string.IsNullOrEmpty(body))
                        {
                            HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, WeldalioHttpErrorMsg.ContentEmpty, StringTable.Mn());
                        }
                        else
                        {
                            var response = JsonHelper.NewDeserializeObjectByString<SelfStockVersionRevertErrorHttpResponse>(body);
                            if (response != null)
                            {
                                if (response.StatusCode == 0)
                                {
                                    return true;
                                }

                                // A parsed reply with a nonzero StatusCode is reported together
                                // with the server's own message.
                                HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, response.StatusCode.ToString(), StringTable.MU(), response.StatusMsg);
                                return false;
                            }

                            // Reached when the body does not deserialize; execution then falls
                            // through to return false.
                            HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, StringTable.CachedString905(), StringTable.Mp());
                        }
                    }
                    else
                    {
                        // result may be null here, in which case the reported status is null.
                        HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, result?.StatusCode.ToString(), WeldalioHttpErrorMsg.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the request or from parsing are logged and the method returns
                // false.
                string log = WeldalioHttpErrorMsg.UploadSelfStock_Exception + ex.Message + WeldalioHttpErrorMsg.UploadSelfStock_StackTrain + ex.StackTrace;
                Logger.Error(log, true);
            }
            return false;

        }

        /// <summary>
        /// Fetches the remote list into a SelfStockStamp. The stamp is filled only when the reply's
        /// StatusCode is 0, via ParseSecurities with currentVersion; every other outcome returns it
        /// as constructed. nocookieDelegate, if supplied, is invoked on an unauthorized answer.
        /// </summary>
        public async Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie, long currentVersion = 0, SelfStockNoCookieDelegate nocookieDelegate = null)
        {
            var stamp = new SelfStockStamp();
            try
            {
                var strURL = StringTable.MQ();
                // userid travels in this dictionary handed to HttpGetResultAsync, not in the query
                // string.
                var dictParameter = new Dictionary<string, string> { { "userid", userId }};

                var nvcParam = new NameValueCollection
                            {
                                { StringTable.Mq(), StringTable.Text62() },
                                { "guid", "36887867-51db-41ff-b573-74511d4f4b8c" }
                            };
                // Builds the query as key=value pairs joined by "&"; only values are escaped, so
                // keys must already be URL-safe.
                var builder = new UriBuilder(strURL)
                {
                    Query = string.Join("&", Array.ConvertAll(nvcParam.AllKeys, key => key + "=" + Uri.EscapeDataString(nvcParam[key])))
                };

                // Same timeout value as QuerySelfStockAttributeAsync uses.
                const int timeOut = 8;

                var httpResult = await HttpGetResultAsync(builder.Uri.ToString(),cookie,timeOut, dictParameter);

                // Unauthorized is detected in two places: here as the transport status text, and
                // below as 401 in the parsed body's StatusCode. Both invoke nocookieDelegate and
                // return the unfilled stamp.
                if(httpResult.StatusCode == HttpStatusCode.Unauthorized.ToString())
                {
                    nocookieDelegate?.Invoke();
                    HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, httpResult.StatusCode, WeldalioHttpErrorMsg.HttpCodeNotAllow);
                    return stamp;
                }

                var body = httpResult.Content;

                if (string.IsNullOrEmpty(body))
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, WeldalioHttpErrorMsg.ContentEmpty, StringTable.Mn());
                    return stamp;
                }

                var result = JsonHelper.NewDeserializeObjectByString<SelfStockQueryResult>(body);
                if (result != null)
                {
                    if (result.StatusCode == 0)
                    {
                        // The only path that fills the stamp; it is awaited so the stamp is
                        // complete before it is returned.
                        await stamp.ParseSecurities(result, currentVersion);
                    }
                    else if (result.StatusCode == (int)HttpStatusCode.Unauthorized)
                    {
                        nocookieDelegate?.Invoke();
                        HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, result.StatusCode.ToString(), WeldalioHttpErrorMsg.HttpCodeNotAllow);
                        return stamp;
                    }
                    else
                    {
                        // Any other nonzero code is logged, and the unfilled stamp is still
                        // returned at the end.
                        HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, result.StatusCode.ToString(), StringTable.MP(), result.StatusMsg);
                    }
                }
                else
                {
                    // Reached when the body does not deserialize.
                    HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, StringTable.CachedString905(), StringTable.Mp());
                }
            }
            catch (Exception ex)
            {
                string log = StringTable.CachedString910() + ex.Message + WeldalioHttpErrorMsg.UploadSelfStock_StackTrain + ex.StackTrace;
                Logger.Error(log, true);
            }
            return stamp;
        }

        /// <summary>
        /// Downloads the attribute table. The XML reply needs a status element whose type is "ok"
        /// and a selfstock_attribute element whose ver becomes maxConfigVersion and whose new_ver
        /// holds Base64 of UTF-8 JSON, an array of SelfStockAttributeItem. Results merge into
        /// DicSelfStockAttributes; nothing is returned, so callers see the outcome only through
        /// that dictionary and maxConfigVersion.
        /// </summary>
        public async Task QuerySelfStockAttributeAsync(string userId, string cookie)
        {
            // Read before the try so the catch block can report against the same URL.
            var strURL = StringTable.Ml();

            try
            {
                var dicHttpHeader = new Dictionary<string, string> { { "userid", userId }, { "Content-Type", "text/html;charset=utf-8" } };
                var dicParam = new NameValueCollection
                {
                    { StringTable.GetString834(), StringTable.MM() },
                    { StringTable.Mm(), StringTable.MN() },
                    { "userid", userId },
                };

                var builder = new UriBuilder(strURL)
                {
                    Query = string.Join("&", Array.ConvertAll(dicParam.AllKeys, key => key + "=" + Uri.EscapeDataString(dicParam[key])))
                };

                const int timeOut = 8;

                var body = await HttpGetStringAsync(builder.Uri.ToString(), cookie, timeOut, dicHttpHeader);

                if (string.IsNullOrEmpty(body))
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, WeldalioHttpErrorMsg.ContentEmpty, StringTable.Mn());
                    return;
                }


                var xmlDoc = new XmlDocument();
                // Malformed XML throws here and is handled by the catch block, which both logs and
                // reports a request error.
                xmlDoc.LoadXml(body);
                var root = xmlDoc.DocumentElement;
                var statusNode = root.SelectSingleNode("status");
                if (statusNode?.Attributes["type"]?.Value == "ok")
                {

                    var selfStockAttributeNode = root.SelectSingleNode("selfstock_attribute");

                    // Without new_ver nothing is parsed and maxConfigVersion keeps its previous
                    // value.
                    if (selfStockAttributeNode != null && selfStockAttributeNode.Attributes["new_ver"] != null)
                    {
                        var encodeText = selfStockAttributeNode.Attributes["new_ver"].Value;
                        // Stored before the range check, so a negative ver still lands in the
                        // field and keeps uploads blocked. A missing or non-numeric ver throws and
                        // goes to the catch block.
                        this.maxConfigVersion = Convert.ToInt32(selfStockAttributeNode.Attributes["ver"].Value);
                        if (this.maxConfigVersion < 0)
                        {
                            HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, StringTable.CachedString905(), StringTable.Mo());
                            return;
                        }

                        // Invalid Base64 throws here; an empty attribute decodes to zero bytes and
                        // leaves the table unchanged, with the version already updated.
                        var base64data = Convert.FromBase64String(encodeText);

                        if (base64data.Length > 0)
                        {
                            var jsonData = Encoding.UTF8.GetString(base64data);

                            var list = JsonHelper.NewDeserializeObjectByString<List<SelfStockAttributeItem>>(jsonData);
                            if (list != null)
                            {
                                foreach (var item in list)
                                {
                                    // An item counts only if all four fields are non-empty and
                                    // Price parses as a double; Price and Date are stored as the
                                    // original strings, not the parsed value.
                                    if (!string.IsNullOrEmpty(item.Price)
                                     && !string.IsNullOrEmpty(item.Date)
                                     && !string.IsNullOrEmpty(item.Market)
                                     && !string.IsNullOrEmpty(item.Code)
                                     && double.TryParse(item.Price,out double price))
                                    {
                                        // A Price that parses to NaN passes TryParse, so it needs
                                        // this explicit skip.
                                        if (double.IsNaN(price))
                                        {
                                            continue;
                                        }
                                        var market = Market.ParseFromOldID(item.Market);
                                        var security = Security.FromString(market, item.Code);
                                        // Existing keys are never overwritten, so entries already
                                        // in the dictionary win over downloaded ones, and a
                                        // security repeated in the list keeps its first
                                        // occurrence. Items whose market id does not resolve are
                                        // dropped.
                                        if (!Market.IsNullOrBad(market) && !DicSelfStockAttributes.ContainsKey(security))
                                        {
                                            DicSelfStockAttributes[security] = new SelfStockAttribute { Price = item.Price, Date = item.Date };
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, statusNode.Attributes["type"].Value, StringTable.MP(), WeldalioHttpErrorMsg.Empty);
                }
            }
            catch (Exception ex)
            {

                // This catch also reports a request error, unlike the other methods, whose catch
                // only logs.
                string log = StringTable.CachedString910() + ex.Message + WeldalioHttpErrorMsg.UploadSelfStock_StackTrain + ex.StackTrace;
                Logger.Error(log, true);
                HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, StringTable.CachedString905(), StringTable.Mp());
            }
        }


        /// <summary>
        /// Uploads the whole table and returns true when the server answers with status "ok" and a
        /// selfstock_attribute element, whose ver then replaces maxConfigVersion.
        /// </summary>
        public async Task<bool> UploadSelfStockAttributeAsync(string userId, string cookie)
        {
            // No version has been loaded yet, so there is nothing to base cur_ver on.
            if (this.maxConfigVersion < 0)
            {
                return false;
            }

            try
            {
                var strURL = StringTable.Ml();
                var dicHttpHeader = new Dictionary<string, string> { { "userid", userId }, { "Content-Type", "text/html;charset=utf-8" } };
                // Same URL and query keys as the download; only the value of the first parameter
                // differs.
                var nvcParam = new NameValueCollection
                            {
                                 { StringTable.GetString834(), StringTable.Mr() },
                                 { StringTable.Mm(), StringTable.MN() },
                                 { "userid", userId }
                            };
                var builder = new UriBuilder(strURL)
                {
                    Query = string.Join("&", Array.ConvertAll(nvcParam.AllKeys, key => key + "=" + Uri.EscapeDataString(nvcParam[key])))
                };

                // Entries with an empty Price are left out; Date is sent as stored, even if empty.
                var itemList = new List<SelfStockAttributeItem>();
                foreach (var kv in DicSelfStockAttributes)
                {
                    if (!String.IsNullOrEmpty(kv.Value.Price))
                    {
                        itemList.Add(new SelfStockAttributeItem
                        {
                            Market = kv.Key.Market.OldIdOrNewMarket.ToString(),
                            Code = kv.Key.Code.ToString(),
                            Price = kv.Value.Price,
                            Date = kv.Value.Date
                        });
                    }
                }

                // Reverses the download decoding: JSON, then UTF-8 bytes, then Base64, sent as
                // new_ver.
                var jsonString = JsonHelper.SerializeObjectByModel(itemList);
                var uploadByte = Encoding.UTF8.GetBytes(jsonString);
                var uploadBase64data = Convert.ToBase64String(uploadByte);


                // cur_ver is one past the stored version; with maxConfigVersion 5 the form sends
                // cur_ver "6".
                var dictParameter = new Dictionary<string, string> { { "new_ver", uploadBase64data }, { "cur_ver", (this.maxConfigVersion + 1).ToString() } };

                var content = new FormUrlEncodedContent(dictParameter);
                using (var result = await Globals.HttpPostStringAsync(builder.Uri.ToString(), content, cookie, dicHttpHeader))
                {
                    if (result != null && result.IsSuccessStatusCode)
                    {
                        var body = await result.Content.ReadAsStringAsync();
                        if (string.IsNullOrEmpty(body))
                        {
                            HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, WeldalioHttpErrorMsg.ContentEmpty, StringTable.Mn());
                        }
                        else
                        {

                            var xmlDoc = new XmlDocument();
                            xmlDoc.LoadXml(body);
                            var root = xmlDoc.DocumentElement;
                            var statusNode = root.SelectSingleNode("status");
                            // A reply with no status element throws here and lands in the catch
                            // block.
                            if (statusNode.Attributes["type"]?.Value == "ok")
                            {
                                var selfStockAttributeNode = root.SelectSingleNode("selfstock_attribute");
                                if (selfStockAttributeNode != null)
                                {
                                    // The server's ver, not the cur_ver that was sent, becomes the
                                    // base for the next upload.
                                    this.maxConfigVersion = Convert.ToInt32(selfStockAttributeNode.Attributes["ver"].Value);
                                    return true;
                                }
                            }

                            // Reached when status is not "ok" or the selfstock_attribute element
                            // is missing.
                            HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, StringTable.CachedString905(), StringTable.Mp());
                        }
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(strURL, result?.StatusCode.ToString(), WeldalioHttpErrorMsg.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                var log = WeldalioHttpErrorMsg.UploadSelfStock_Exception + ex.Message + WeldalioHttpErrorMsg.UploadSelfStock_StackTrain + ex.StackTrace;
                Logger.Error(log, true);
            }

            // Every failure path, including caught exceptions, ends here with false and
            // maxConfigVersion unchanged.
            return false;
        }


    }
}
