/*
 * Syncs a user's watch list and per-security attributes with a remote self-stock service over
 * HTTP. UploadWatchListsAsync posts the whole list as one encoded string, and
 * QuerySelfStockStampAsync reads it back into a SelfStockStamp. QuerySelfStockAttributeAsync
 * unpacks Base64 JSON attributes from an XML reply into DicSelfStockAttributes and records the
 * server version. UploadSelfStockAttributeAsync sends the dictionary with that version plus one,
 * and it returns false until a download has stored a non-negative version. Failures go to
 * HttpClientLogExtension.HttpHandler or the logger, and exceptions during the requests are caught,
 * giving a default result.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core.Common.Extensions;
using System.Xml;

namespace Weldalio.Core
{
    class WatchListDataSource : IWatchListDataSource
    {
		/// <summary>
		/// Builds "codes,markets": the codes joined by "|", a comma, then the markets joined by "|"
		/// in the same order. A security with a null or bad code is dropped from both halves so
		/// positions line up. A market is written as its OldID when nonzero, otherwise as its own
		/// string. Example: codes A and B in markets with OldIDs 17 and 33 give "A|B,17|33". A null
		/// list gives an empty string.
		/// </summary>
		private string GetFullString(IEnumerable<Security> new_full_selfstocks)
		{
			if (new_full_selfstocks != null)
			{
				var first = string.Join("|", new_full_selfstocks.Where(security => !Code.IsNullOrBad(security?.Code)).Select(security => security.Code + ""));
				var second = string.Join("|", new_full_selfstocks.Where(security => !Code.IsNullOrBad(security?.Code)).Select(security => Security.IsNullOrBad(security) || security.Market.Info == null ? "" : (security.Market.Info.OldID == 0 ? security.Market + "" : security.Market.Info.OldID + "")));
				return first + "," + second;
			}
			else
				return string.Empty;
		}

		public async Task<bool> UploadWatchListsAsync(string userId, string cookie, string currentVersion, IEnumerable<Security> newFullSelfstocks)
		{
			// Only a null list yields an empty string here; it becomes "," so the service still
			// gets the two-part form, which an empty list already produces.
			string selfstock = GetFullString(newFullSelfstocks);
			// 长度可以为0
			if (string.IsNullOrEmpty(selfstock))
				selfstock = ",";
			try
			{
				string requestedUrl = "http://selfstock.example/optdata/selfstock/open/api/v1/modify";
				var headers = new Dictionary<string, string> { { "userid", userId } };
				var selfStockCount = 0;
				if (newFullSelfstocks != null)
				{
					// The count covers every security passed in, including any dropped from the
					// string for a bad code.
					selfStockCount = newFullSelfstocks.Count();
				}
				var formdata = new Dictionary<string, string>()
				{
					{"selfstock", selfstock},
					{"from", "thspc_weldalio" },
					{"version", currentVersion },
					{"num", selfStockCount.ToString() }
				};
				var content = new FormUrlEncodedContent(formdata);
				// The response message is disposed when this block ends, including on the early
				// returns.
				using (HttpResponseMessage responseBody = await Globals.HttpPostStringAsync(requestedUrl, content, cookie, headers))
				{
					if (responseBody != null && responseBody.IsSuccessStatusCode)
					{
						string strRet = await responseBody.Content.ReadAsStringAsync();
						if (string.IsNullOrEmpty(strRet))
						{
							HttpClientLogExtension.HttpHandler?.OnRequestError(requestedUrl, "1002", "Data Empty");
						}
						else
						{
							var httpRespons = JsonHelper.NewDeserializeObjectByString<SelfStockVersionRevertErrorHttpResponse>(strRet);
							if (httpRespons != null)
							{
								// A body status code of 0 is the only success; any other code is
								// reported with the server message and gives false.
								if (httpRespons.StatusCode == 0)
									return true;
								else
								{
									HttpClientLogExtension.HttpHandler?.OnRequestError(requestedUrl, httpRespons.StatusCode + "", "UploadWatchListsAsync", httpRespons.StatusMsg);
									return false;
								}

							}
							else
							{
								HttpClientLogExtension.HttpHandler?.OnRequestError(requestedUrl, "1031", "Serialization failed");
							}
						}
					}
					else
					{
						// With a null response the status text is empty.
						HttpClientLogExtension.HttpHandler?.OnRequestError(requestedUrl, responseBody?.StatusCode + "", "");
					}

				}
			}
			catch (Exception ex)
			{
				var msg = $"UploadWatchListsAsync Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}";
				Logger.Error(msg, true);
			}
			return false;
		}
		/// <summary>
		/// Securities map to their attribute price and date. Downloads only add securities not
		/// already present, so existing entries are never overwritten by a later download.
		/// </summary>
		public ConcurrentDictionary<Security, SelfStockAttribute> DicSelfStockAttributes { get; set; } = new ConcurrentDictionary<Security, SelfStockAttribute>();
		/// <summary>
		/// -1 means no valid attribute version has been downloaded yet, which blocks uploads.
		/// </summary>
		int SelfStockAttributesVersion { get; set; } = -1;
		public async Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie, long currentVersion = 0, SelfStockNoCookieDelegate nocookieDelegate = null)
		{
			var selfStockStamp = new SelfStockStamp();
			try
			{
				string url = "http://selfstock.example/optdata/selfstock/open/api/v1/query";
				var headers = new Dictionary<string, string> { { "userid", userId } };
				var queryParameters = new NameValueCollection
				{
					{ "support_all", "0" },
					{ "from", "thspc_weldalio" }
				};

				var uriBuilder = new UriBuilder(url);
				// Joins the pairs as key=value with "&"; values are escaped with
				// Uri.EscapeDataString, keys are used as written.
				uriBuilder.Query = string.Join("&", Array.ConvertAll(queryParameters.AllKeys, key => $"{key}={Uri.EscapeDataString(queryParameters[key])}"));
				int timeOut = 8;
				var httpResult = await Globals.HttpGetResultAsync(uriBuilder.Uri.ToString(), cookie, timeOut, headers);
				// Unauthorized is detected by comparing the status name as text; the no-cookie
				// delegate runs and an empty stamp is returned.
				if(httpResult.StatusCode == System.Net.HttpStatusCode.Unauthorized.ToString())
                {
					nocookieDelegate?.Invoke();
					HttpClientLogExtension.HttpHandler?.OnRequestError(url, httpResult.StatusCode, "Unauthorized");
					return selfStockStamp;
				}
				string responseBody = httpResult.Content;
                if (string.IsNullOrEmpty(responseBody))
                {
					HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", "Data Empty");
					return selfStockStamp;
                }
                var convertedModel = JsonHelper.NewDeserializeObjectByString<SelfStockQueryResult>(responseBody);

                if (convertedModel != null)
                {
					if (convertedModel.StatusCode == 0)
					{
						// Only a zero body status fills the stamp, which is given the caller's
						// current version.
						await selfStockStamp.ParseSecurities(convertedModel, currentVersion);
					}
					else if(convertedModel.StatusCode == 401)
                    {
                        // A 401 inside the body is handled like an HTTP Unauthorized reply.
                        nocookieDelegate?.Invoke();
						HttpClientLogExtension.HttpHandler?.OnRequestError(url, convertedModel.StatusCode+"", "Unauthorized");
						return selfStockStamp;
					}
					else
					{
						HttpClientLogExtension.HttpHandler?.OnRequestError(url, convertedModel.StatusCode+"", "QuerySelfStockStampAsync", convertedModel.StatusMsg);
					}
                }
                else
                {
					HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", "Serialization failed");
				}
			}
            catch (Exception ex)
            {
				var msg = $"GetSelfStockVersionList Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}";
				Logger.Error(msg, true);
            }
			return selfStockStamp;
		}
		public async Task QuerySelfStockAttributeAsync(string userId, string cookie)
		{
			string url = "http://selfstock.example/selfstock_detail";
			try
			{
				var headers = new Dictionary<string, string> { { "userid", userId }, { "User-Agent", "weldalio" } };
				var queryParameters = new NameValueCollection()
				{
					{ "reqtype", "download" },
					{ "app_flag", "0E" },
					{ "userid", userId }
				};

				var uriBuilder = new UriBuilder(url);
				uriBuilder.Query = string.Join("&", Array.ConvertAll(queryParameters.AllKeys, key => $"{key}={Uri.EscapeDataString(queryParameters[key])}"));
				int timeOut = 8;
				string responseBody = await Globals.HttpGetStringAsync(uriBuilder.Uri.ToString(), cookie, timeOut, headers);
				if (string.IsNullOrEmpty(responseBody))
				{
					HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", "Data Empty");
					return;
				}

				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(responseBody);
				XmlNode root = xmlDoc.DocumentElement;
				XmlNode retNode = root.SelectSingleNode("ret");
				// The reply must have a ret node whose code attribute is "0"; otherwise its code,
				// or "1031" if absent, is reported.
				if (retNode != null && retNode.Attributes["code"]?.Value == "0")
				{
					XmlNode itemNode = root.SelectSingleNode("item");
					if (itemNode != null && itemNode.Attributes["selfstock_detail"] != null)
					{
						var strSelfstockDetail = itemNode.Attributes["selfstock_detail"].Value;
						// The server version is stored before it is checked, so a negative value
						// stays stored and later uploads return false.
						SelfStockAttributesVersion = System.Convert.ToInt32(itemNode.Attributes["version"].Value);
						if (SelfStockAttributesVersion < 0)
						{
							HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", "Version error");
							return;
						}
						var stringBytes = System.Convert.FromBase64String(strSelfstockDetail);
						// An empty decoded payload ends the call with the dictionary unchanged.
						if (stringBytes.Length == 0)
							return;
						var infoString = System.Text.Encoding.UTF8.GetString(stringBytes);
						var convertedModel = JsonHelper.NewDeserializeObjectByString<List<SelfStockAttributeItem>>(infoString);
						if (convertedModel != null)
						{
							foreach (var item in convertedModel)
							{
								// Entries missing price, date, market or code, or whose price is
								// not a number or is NaN, are skipped; the price is kept as the
								// original string.
								if (string.IsNullOrEmpty(item.Price) || string.IsNullOrEmpty(item.Date) || string.IsNullOrEmpty(item.Market) || string.IsNullOrEmpty(item.Code))
									continue;
								if (double.TryParse(item.Price, out var price))
								{
									if (double.IsNaN(price))
										continue;
								}
								else
									continue;
								// The market is parsed from its old identifier; entries whose
								// market is null or bad are not stored.
								var market = Market.ParseFromOldID(item.Market);
								var sec = Security.FromString(market, item.Code);
								if (!Market.IsNullOrBad(market))
								{
									if (!DicSelfStockAttributes.ContainsKey(sec))
										DicSelfStockAttributes[sec] = new SelfStockAttribute { Price = item.Price, Date = item.Date };
								}
							}
						}
					}
				}
				else
				{
					HttpClientLogExtension.HttpHandler?.OnRequestError(url, retNode?.Attributes["code"]?.Value ?? "1031", "QuerySelfStockStampAsync", "");
				}
			}
			catch (Exception ex)
			{
				var msg = $"GetSelfStockVersionList Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}";
				Logger.Error(msg, true);
				// Any exception, including from XML, Base64 or version parsing, is both logged and
				// reported as a serialization failure.
				HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", "Serialization failed");
			}
		}
		public async Task<bool> UploadSelfStockAttributeAsync(string userId, string cookie)
		{
			// No upload until a download has set a non-negative version.
			if (SelfStockAttributesVersion < 0)
				return false;
			try
			{
				string url = "http://selfstock.example/selfstock_detail";
				var queryParameters = new NameValueCollection()
				{
					{ "reqtype", "upload" },
					{ "app_flag", "0E" },
					{ "userid", userId }
				};

				var headers = new Dictionary<string, string> { { "userid", userId }, { "User-Agent", "weldalio" } };
				var list = new List<SelfStockAttributeItem>();
				foreach (var pair in DicSelfStockAttributes)
				{
					if (string.IsNullOrEmpty(pair.Value.Price))
						continue;
					// The market is written with OldIdOrNewMarket, the counterpart of
					// ParseFromOldID used when downloading.
					list.Add(new SelfStockAttributeItem { Market = pair.Key.Market.OldIdOrNewMarket + "", Code = pair.Key.Code + "", Price = pair.Value.Price, Date = pair.Value.Date });
				}
				var jsonData = JsonHelper.SerializeObjectByModel(list);
				var bytes = Encoding.UTF8.GetBytes(jsonData);
				// JSON, then UTF-8 bytes, then Base64: the reverse of the download decoding.
				var strBase64 = Convert.ToBase64String(bytes);

				// The version sent is the stored one plus one, for example 5 after downloading
				// version 4.
				var formdata = new Dictionary<string, string>()
				{
					{"selfstock_detail", strBase64},
					{"ver", (SelfStockAttributesVersion + 1) + ""}
				};
				
				var uriBuilder = new UriBuilder(url);
				uriBuilder.Query = string.Join("&", Array.ConvertAll(queryParameters.AllKeys, key => $"{key}={Uri.EscapeDataString(queryParameters[key])}"));
				var content = new FormUrlEncodedContent(formdata);
				using (HttpResponseMessage responseBody = await Globals.HttpPostStringAsync(uriBuilder.Uri.ToString(), content, cookie, headers))
				{
					if (responseBody != null && responseBody.IsSuccessStatusCode)
					{
						string strRet = await responseBody.Content.ReadAsStringAsync();
						if (string.IsNullOrEmpty(strRet))
						{
							HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1002", "Data Empty");
						}
						else
						{
							XmlDocument xmlDoc = new XmlDocument();
							xmlDoc.LoadXml(strRet);
							XmlNode root = xmlDoc.DocumentElement;
							XmlNode retNode = root.SelectSingleNode("ret");
							// Success needs ret code "0" and an item node; the version the server
							// returns replaces the stored one, so the next upload sends that plus
							// one.
							if (retNode.Attributes["code"]?.Value == "0")
							{
								XmlNode itemNode = root.SelectSingleNode("item");
								if (itemNode != null)
								{
									SelfStockAttributesVersion = Convert.ToInt32(itemNode.Attributes["version"].Value);
									return true;
								}
							}
							// Any other XML reply is reported as a serialization failure and the
							// method returns false.
							HttpClientLogExtension.HttpHandler?.OnRequestError(url, "1031", "Serialization failed");
						}
					}
					else
					{
						HttpClientLogExtension.HttpHandler?.OnRequestError(url, responseBody?.StatusCode + "", "");
					}
				}
			}
			catch (Exception ex)
			{
				var msg = $"UploadWatchListsAsync Error！Msg:{ex.Message} StackTrace:{ex.StackTrace}";
				Logger.Error(msg, true);
			}
			return false;
		}
    }
}
