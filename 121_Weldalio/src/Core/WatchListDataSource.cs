/*
 * Synchronises a user's watch list and per-security price/date attributes with a remote HTTP
 * service. The watch list is uploaded as a "codes,markets" string, and its server version stamp is
 * queried separately. The attribute download reads an XML reply holding base64-encoded JSON, fills
 * DicSelfStockAttributes and records the server version. The attribute upload sends that version
 * plus one, so it returns false until a download has stored a non-negative version. Errors go to
 * HttpHandler or Logger, and the methods return false or a default value instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using Weldalio.Core.Interfaces;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    class WatchListDataSource : IWatchListDataSource
        {
        /// <summary>
        /// 把 Security 列表转为字符串，用于上传到服务器
        /// </summary>
        private string GetFullString(IEnumerable<Security> new_full_selfstocks)
        {
            // A null input yields an empty string, which UploadWatchListsAsync replaces with ",".
            if (new_full_selfstocks != null)
            {
                // Both lists apply the same null-code filter so that codes and markets line up
                // position by position; for example, two securities give "A|B,1|2".
                string codes = string.Join("|", new_full_selfstocks.Where(security => security?.Code != null)
                    .Select(security => security.Code.ToString()));
                string markets = string.Join("|", new_full_selfstocks.Where(security => security?.Code != null)
                    .Select(security =>
                    {
                        // A security that passes the code filter but is bad or lacks market info
                        // still adds an empty market slot, keeping both lists the same length, as
                        // in "A|B,1|".
                        if (!Security.IsNullOrBad(security) && security.Market.Info != null)
                        {
                            // A non-zero OldID is preferred; a zero OldID falls back to the
                            // market's string form.
                            if (security.Market.Info.OldID != 0)
                            {
                                return security.Market.Info.OldID.ToString();
                            }
                            else
                            {
                                return security.Market.ToString();
                            }
                        }
                        return "";
                    }));
                return codes + "," + markets;
            }
            return string.Empty;
        }

        /// <summary>
        /// 上传新的自选列表到服务器
        /// </summary>
        public async Task<bool> UploadWatchListsAsync(string userId, string cookie, string currentVersion,
            IEnumerable<Security> newFullSelfstocks)
        {
            var stringSelfstock = GetFullString(newFullSelfstocks);
            // An empty or null list is sent as "," so the server receives a list with no codes and
            // no markets.
            if (string.IsNullOrEmpty(stringSelfstock))
            {
                stringSelfstock = ",";
            }

            try
            {
                string uri = "http://ugc.stockdata.example/optdata/selfstock/open/api/v1/modify";
                var headers = new Dictionary<string, string>
                {
                    { "userid", userId }
                };
                int num = 0;
                if (newFullSelfstocks != null)
                {
                    // num counts every security passed in, including any dropped from the string
                    // for having a null code, and enumerates the sequence a second time.
                    num = newFullSelfstocks.Count();
                }

                var content = new FormUrlEncodedContent(
                    new Dictionary<string, string>
                    {
                        { "selfstock", stringSelfstock },
                        {"from","thspc_weldalio"},
                        { "version", currentVersion },
                        { "num", num.ToString() }
                    });
                // The using declaration disposes the response when the method returns.
                using var responseBody = await Globals.HttpPostStringAsync(uri, content, cookie, headers);
                // A null response counts as failure, the same as a non-success status.
                if (responseBody?.IsSuccessStatusCode ?? false)
                {
                    string str  = await responseBody.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(str))
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(uri, "1002", "Data Empty");
                        return false;
                    }

                    // JSON 反序列化
                    var process = JsonHelper.NewDeserializeObjectByString<SelfStockVersionRevertErrorHttpResponse>(str);
                    if (process != null)
                    {
                        // Status code 0 is the only reply treated as a successful upload.
                        if (process.StatusCode == 0)
                        {
                            return true;
                        }
                        else
                        {
                            HttpClientLogExtension.HttpHandler?.OnRequestError(
                                uri,
                                process.StatusCode.ToString(),
                                "UploadWatchListsAsync",
                                process.StatusMsg
                            );
                        }
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(uri, "1031", "Serialization failed");
                    }
                    return false;
                }

                // Non-success HTTP statuses are reported with their status code, and the method
                // then falls through to return false.
                HttpClientLogExtension.HttpHandler?.OnRequestError(uri,
                    responseBody.StatusCode.ToString() , "");
            }
            catch (Exception ex)
            {
                // Any exception, including one from the network call, is logged and turns into a
                // false result.
                Logger.Error(
                    $@"UploadWatchListsAsync Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}"
                );
            }

            return false;
        }

        /// <summary>
        /// 查询服务器上自选列表版本
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="cookie">Cookie</param>
        /// <param name="currentVersion">本地当前版本，0为首次请求服务器版本</param>
        public async Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie,
            long currentVersion = 0)
        {
            // This empty stamp is returned unchanged on every failure path, so callers get an
            // object rather than null.
            SelfStockStamp @default = new SelfStockStamp();
            try
            {

                var url = "http://ugc.stockdata.example/optdata/selfstock/open/api/v1/query";

                var headers = new Dictionary<string, string>
                {
                    { "userid", userId }
                };
                // currentVersion is not sent to the server; it is used only when parsing the
                // reply.
                NameValueCollection queryParameters = new()
                {
                    { "support_all", "0" },
                    { "from", "thspc_weldalio" }
                };

                // 构建 Uri
                var builder = new UriBuilder(url);
                // Each value is URI-escaped and keys are joined as written, giving a query such as
                // "support_all=0&from=...".
                builder.Query = string.Join("&", Array.ConvertAll(queryParameters.AllKeys, key =>
                    $"{key}={Uri.EscapeDataString(queryParameters[key])}"));

                // The 8-second timeout is passed to the GET helper.
                int timeSeconds = 8;
                string jsonResponse = await Globals.HttpGetStringAsync(builder.Uri.ToString(), cookie, timeSeconds, headers);
                if (string.IsNullOrEmpty(jsonResponse))
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", "Data Empty");
                    return @default;
                }

                var queryResult = JsonHelper.NewDeserializeObjectByString<SelfStockQueryResult>(jsonResponse);
                if (queryResult != null)
                {
                    if (queryResult.StatusCode == 0)
                    {
                        // The stamp is filled only when the status code is 0, using currentVersion
                        // when reading the securities.
                        await @default.ParseSecurities(queryResult, currentVersion);
                    }
                    else
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(
                            url,
                            queryResult.StatusCode.ToString(),
                            "QuerySelfStockStampAsync",
                            queryResult.StatusMsg
                        );
                    }
                }
                else
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031",
                        "Serialization failed");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"GetSelfStockVersionList Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}");
            }

            return @default;
        }
        
        /// <summary>
        /// Keyed by Security, so entries match by that type's equality; the download below only
        /// adds keys that are not already present.
        /// </summary>
        public ConcurrentDictionary<Security, SelfStockAttribute> DicSelfStockAttributes { get; set; } = new ConcurrentDictionary<Security, SelfStockAttribute>();
        /// <summary>
        /// -1 means no attribute version has been downloaded yet, and UploadSelfStockAttributeAsync
        /// refuses to run while it is negative.
        /// </summary>
        private int SelfStockAttributesVersion { get; set; } = -1;
        public async Task QuerySelfStockAttributeAsync(string userId,string cookie)
        {
            var url = "http://ugc.stockdata.example/selfstock_detail";
            try
            {
                var headers = new Dictionary<string, string>
                {
                    { "userid", userId },{ "User-Agent", "weldalio" }
                };
                NameValueCollection queryParameters = new()
                {
                    { "reqtype", "download" },
                    { "app_flag", "0E" },
                    { "userid", userId }
                };

                // 构建 Uri
                var builder = new UriBuilder(url);
                builder.Query = string.Join("&", Array.ConvertAll(queryParameters.AllKeys, key =>
                    $"{key}={Uri.EscapeDataString(queryParameters[key])}"));

                int timeSeconds = 8;
                string jsonResponse = await Globals.HttpGetStringAsync(builder.Uri.ToString(), cookie,timeSeconds, headers);
                if (string.IsNullOrEmpty(jsonResponse))
                {
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", "Data Empty");
                    return;
                }
                // Despite its variable name, the reply is parsed as XML, and malformed XML throws
                // into the catch, which reports a serialization failure.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(jsonResponse);
                XmlNode root = xmlDoc.DocumentElement;
                XmlNode nodeRet = root.SelectSingleNode("ret");
                
                // 处理特定的状态码
                if (nodeRet != null && nodeRet.Attributes["code"]?.Value == "0")
                {
                    XmlNode itemNode = root.SelectSingleNode("item");
                    // A reply without item or selfstock_detail returns silently and leaves the
                    // stored version unchanged.
                    if (itemNode == null || itemNode.Attributes["selfstock_detail"] == null)
                    {
                        return;
                    }
                    string base64Detail = itemNode.Attributes["selfstock_detail"].Value;
                    
                    // The version is stored before the detail is decoded, so it is updated even
                    // when the list turns out to be empty or unparseable.
                    SelfStockAttributesVersion = Convert.ToInt32(itemNode.Attributes["version"].Value);

                    // A negative server version is reported and left in place, which keeps uploads
                    // disabled.
                    if (SelfStockAttributesVersion < 0)
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031",
                            "Version error");
                        return;
                    }

                    // Invalid base64 throws FormatException, which is caught and reported as a
                    // serialization failure.
                    byte[] jsonBytes = Convert.FromBase64String(base64Detail);
                    if (jsonBytes.Length == 0)
                    {
                        return;
                    }
                    var json = Encoding.UTF8.GetString(jsonBytes);
                    
                    var list = JsonHelper.NewDeserializeObjectByString<List<SelfStockAttributeItem>>(json);
                    if (list == null)
                    {
                        return ;
                    }

                    foreach (var item in list)
                    {
                        // All four fields must be non-empty, or the item is skipped.
                        if (!string.IsNullOrEmpty(item.Price) && !string.IsNullOrEmpty(item.Date) &&
                            !string.IsNullOrEmpty(item.Market) && !string.IsNullOrEmpty(item.Code) )
                        {
                            // The price must parse as a double other than NaN, but the original
                            // string is what gets stored.
                            bool isDouble = double.TryParse(item.Price, out double tmpPrice);
                            if (isDouble && !double.IsNaN(tmpPrice))
                            {
                                // The market text from the reply is read as an old market ID.
                                var Market = Weldalio.Core.Market.ParseFromOldID(item.Market);
                                Security security = new Security(Market, item.Code);
                                // Existing keys are kept, so entries already in the dictionary
                                // take precedence over downloaded ones, and bad markets are
                                // dropped.
                                if (!Market.IsNullOrBad(Market) && !DicSelfStockAttributes.ContainsKey(security))
                                {
                                    DicSelfStockAttributes[security] = new SelfStockAttribute()
                                    {
                                        Price = item.Price,
                                        Date = item.Date
                                    };
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The reported code is the ret code when present, otherwise "1031".
                    HttpClientLogExtension.HttpHandler?.OnRequestError(
                        url,
                        nodeRet?.Attributes?["code"]?.Value ?? "1031",
                        "QuerySelfStockStampAsync",
                        "");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"GetSelfStockVersionList Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}");
                HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", "Serialization failed");
            }
        }

        public async Task<bool> UploadSelfStockAttributeAsync(string userId,string cookie)
        {
            // Upload requires a prior download that stored a non-negative version.
            if (SelfStockAttributesVersion < 0)
            {
                return false;
            }
            try
            {
                var url = "http://ugc.stockdata.example/selfstock_detail";
                NameValueCollection queryParameters = new()
                {
                    { "reqtype", "upload" },
                    { "app_flag", "0E" },
                    { "userid", userId },
                };
                var headers = new Dictionary<string, string>
                {
                    { "userid", userId },{ "User-Agent", "weldalio" }
                };
                
                List<SelfStockAttributeItem> list = new List<SelfStockAttributeItem>();
                foreach (var item in DicSelfStockAttributes)
                {
                    // Entries with an empty price are left out of the upload.
                    if (!string.IsNullOrEmpty(item.Value.Price))
                    {
                        list.Add(new SelfStockAttributeItem()
                        {
                            Market = item.Key.Market.OldIdOrNewMarket.ToString(),
                            Code = item.Key.Code.ToString(),
                            Price = item.Value.Price,
                            Date = item.Value.Date
                        });
                    }
                }
                
                var json = JsonHelper.SerializeObjectByModel(list);
                // UTF-8 JSON encoded as base64 reverses the decoding done in
                // QuerySelfStockAttributeAsync.
                string base64Detail = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
                var requestData = new Dictionary<string, string>
                {
                    { "selfstock_detail", base64Detail }, { "ver", (SelfStockAttributesVersion+1).ToString() }
                };
                
                var builder = new UriBuilder(url);
                builder.Query = string.Join("&", Array.ConvertAll(queryParameters.AllKeys, key =>
                    $"{key}={Uri.EscapeDataString(queryParameters[key])}"));
                // The request type and user ID travel in the URL query, while the detail and
                // version go in the form body.
                var content = new FormUrlEncodedContent(requestData);

                 using var responseBody = await Globals.HttpPostStringAsync(builder.Uri.ToString(), content, cookie, headers);
                if (responseBody?.IsSuccessStatusCode ?? false)
                {
                    string xmlResponse = await responseBody.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(xmlResponse))
                    {
                        HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", "Data Empty");
                        return false;
                    }
                    
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xmlResponse);
                    var root = xmlDoc.DocumentElement;
                    // Success requires ret code "0" and an item node; the version the server
                    // returns then replaces the stored one, so the next upload increments from it.
                    if (root.SelectSingleNode("ret").Attributes["code"]?.Value == "0")
                    {
                        XmlNode itemNode = root.SelectSingleNode("item");
                        if (itemNode != null)
                        {
                            SelfStockAttributesVersion = Convert.ToInt32(itemNode.Attributes["version"].Value);
                            return true;
                        }
                    }
                    // A non-zero code or a missing item is reported as a serialization failure and
                    // gives false.
                    HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", "Serialization failed");
                    return false;
                }

                // Non-success HTTP statuses are reported with their status code, and the method
                // then returns false below.
                HttpClientLogExtension.HttpHandler?.OnRequestError(url,
                    responseBody.StatusCode.ToString() , "");
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $@"UploadWatchListsAsync Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}"
                );
            }

            return false;
        }
    }
}
