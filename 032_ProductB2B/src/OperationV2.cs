/*
 * Fetches the operation configuration with three concurrent GET requests, one per platform value
 * (login, exit and status bar). Each raw reply is kept by platform and later parsed with
 * System.Text.Json into the shared Info. Every reply carries a "content" array, and each entry's
 * "data" field is a JSON array encoded as a string, so it is parsed as a second document. Image
 * URLs are used as given. After parsing, Info is saved, image downloads are started without
 * waiting for them, and the update event is raised.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json;
    using System.Threading.Tasks;

    internal class OperationV2 : OperationBase, IOperation
    {
        private const string LOGIN_CONFIG_PARAMETER = "loginConfig";
        private const string EXIT_CONFIG_PARAMETER = "exitConfig";
        private const string STATUS_CONFIG_PARAMETER = "statusConfig";
        /// <summary>
        /// Raw replies keyed by platform constant. Each request that runs overwrites its key,
        /// storing null when the GET returned null. Keys are never removed.
        /// </summary>
        private Dictionary<string, string> ResponseDic = new Dictionary<string, string>();
        #region Methods

        public async void StartRequest()
        {
            var file = PassportParser.Current.MiddleServer;
            if (file == null)
            {
                return;
            }
            var urlstring = file.URL ?? string.Empty;
            // Used when the server entry gives no path of its own.
            var operation = file.OperationPositionUrl ?? "hexinifs/rs/cms/ad/adPosition";

            urlstring = await DomainNameParser.Instance.GetIpPortByUrl(urlstring);

            Address = urlstring + operation;

            if (Address.IsNullOrEmpty())
            {
                return;
            }

            // All three requests start before any is awaited, so they run concurrently. Parsing
            // begins only after all have finished.
            var requestTasks = new List<Task>
            {
                GetOperationRsponse(LOGIN_CONFIG_PARAMETER),
                GetOperationRsponse(EXIT_CONFIG_PARAMETER),
                GetOperationRsponse(STATUS_CONFIG_PARAMETER)
            };
            await Task.WhenAll(requestTasks);

            ParseResponse();
            SaveInfo();
            // The download task is not awaited, so the update event can be raised before the
            // images reach disk.
            DownloadImgs().ConfigureAwait(false);

            await StatusUpdatedInvoke().ConfigureAwait(false);
        }

        public async Task GetOperationRsponse(string platform)
        {
            if (string.IsNullOrEmpty(Address))
            {
                Weldalio.Core.Protocols.Logger.Error("链接出错", true);
                return;
            }

            // For example, the login request goes to Address with "?platform=loginConfig"
            // appended.
            string requestStr = Address + "?platform=" + platform;
            string rsp = await GetOperationInfo(requestStr);
            ResponseDic[platform] = rsp;
        }

        /// <summary>
        /// DownLoadItems is cleared first. The try wraps the whole loop, so an exception in one
        /// reply stops parsing of every reply after it. Replies are skipped if they are null or
        /// empty, lack "flag" or "content", or carry a flag other than "0".
        /// </summary>
        public void ParseResponse()
        {
            try
            {
                DownLoadItems.Clear();
                foreach (KeyValuePair<string, string> responeItem in ResponseDic)
                {
                    var responseType = responeItem.Key;
                    string response = responeItem.Value;
                    if (!string.IsNullOrEmpty(response))
                    {
                        // The document is disposed at the end of this iteration, so the content
                        // element is read only inside ParseContent, before disposal.
                        using var response_doc = JsonDocument.Parse(response);
                        var response_dic = response_doc.RootElement;
                        if (response_dic.TryGetProperty("flag", out var flag) && flag.ToString() == "0" && response_dic.TryGetProperty("content", out var content))
                        {
                            ParseContent(content, responseType);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error(e.ToString(), true);
            }
        }

        private void ParseContent(JsonElement content, string platform)
        {
            // Throws unless content is a JSON array; the exception reaches the catch in
            // ParseResponse.
            var contentArray = content.EnumerateArray();
            foreach (var dataItem in contentArray)
            {
                if (platform.Equals(LOGIN_CONFIG_PARAMETER))
                {
                    // The main image is queued even if the entry has no iconurl; its Content then
                    // keeps the previous value.
                    SetLoginExitMainInfo(Info.LoginImage, dataItem);
                    DownLoadItems.Add(Info.LoginImage);
                    SetContainerInfo(Info.LoginSubImage, dataItem);
                    if (dataItem.TryGetProperty("data", out var loginData))
                    {
                        // GetString throws unless "data" is a JSON string, and the text of that
                        // string must be a JSON array.
                        using var loginDoc = JsonDocument.Parse(loginData.GetString());
                        var loginSubArray = loginDoc.RootElement.EnumerateArray();
                        // The old list is replaced only when "data" is present. Sub items rejected
                        // by CreateLoginExitSubInfo are left out of both the list and the
                        // downloads.
                        Info.LoginSubImage.Data.Clear();
                        foreach (var subItem in loginSubArray)
                        {
                            var opItem = CreateLoginExitSubInfo(subItem);
                            if (opItem != null)
                            {
                                Info.LoginSubImage.Data.Add(opItem);
                                DownLoadItems.Add(opItem);
                            }
                        }
                    }
                }
                else if (platform.Equals(EXIT_CONFIG_PARAMETER))
                {
                    // Exit entries follow the same steps as login entries, writing to ExitImage
                    // and ExitSubImage.
                    SetLoginExitMainInfo(Info.ExitImage, dataItem);
                    DownLoadItems.Add(Info.ExitImage);
                    SetContainerInfo(Info.ExitSubImage, dataItem);
                    if (dataItem.TryGetProperty("data", out var exitData))
                    {
                        using var exitDoc = JsonDocument.Parse(exitData.GetString());
                        var exitSubArray = exitDoc.RootElement.EnumerateArray();
                        Info.ExitSubImage.Data.Clear();
                        foreach (var subItem in exitSubArray)
                        {
                            var opItem = CreateLoginExitSubInfo(subItem);
                            if (opItem != null)
                            {
                                Info.ExitSubImage.Data.Add(opItem);
                                DownLoadItems.Add(opItem);
                            }
                        }
                    }
                }
                else if (platform.Equals(STATUS_CONFIG_PARAMETER))
                {
                    // Status bar items are text and are not queued for download.
                    SetContainerInfo(Info.StatusBar, dataItem);
                    if (dataItem.TryGetProperty("data", out var statusData))
                    {
                        using var statusDoc = JsonDocument.Parse(statusData.GetString());
                        var statusArray = statusDoc.RootElement.EnumerateArray();
                        Info.StatusBar.Data.Clear();
                        foreach (var statusItem in statusArray)
                        {
                            // Any property the item lacks stays null on the new entry.
                            string title = null;
                            string jumpUrl = null;
                            string itemVersion = null;
                            string startTime = null;
                            string endTime = null;
                            if (statusItem.TryGetProperty("title", out var titleElement))
                            {
                                title = titleElement.GetString();
                            }
                            if (statusItem.TryGetProperty("jumpurl", out var jumpUrlElement))
                            {
                                jumpUrl = jumpUrlElement.GetString();
                            }
                            if (statusItem.TryGetProperty("version", out var versionElement))
                            {
                                itemVersion = versionElement.GetString();
                            }
                            if (statusItem.TryGetProperty("starttime", out var startTimeElement))
                            {
                                startTime = startTimeElement.GetString();
                            }
                            if (statusItem.TryGetProperty("endtime", out var endTimeElement))
                            {
                                endTime = endTimeElement.GetString();
                            }
                            Info.StatusBar.Data.Add(new OperationInfoItem
                            {
                                Content = title,
                                JumpUrl = jumpUrl,
                                Version = itemVersion,
                                StartTime = startTime,
                                EndTime = endTime
                            });
                        }
                    }
                }
                else
                {
                    // Entries of an unknown platform skip the version update below.
                    continue;
                }

                // Every handled entry that has a version overwrites Info.Version, so the last one
                // processed wins.
                if (dataItem.TryGetProperty("version", out var version))
                {
                    Info.Version = version.ToString();
                }
            }

            // Only properties present in the element are copied; absent ones leave the container's
            // earlier values.
            void SetContainerInfo(OperationInfoContainer container, JsonElement element)
            {
                if (element.TryGetProperty("starttime", out var containerStart))
                {
                    container.StartTime = containerStart.GetString();
                }
                if (element.TryGetProperty("endtime", out var containerEnd))
                {
                    container.EndTime = containerEnd.GetString();
                }
                if (element.TryGetProperty("version", out var containerVersion))
                {
                    container.Version = containerVersion.GetString();
                }
            }

            // iconurl and url are copied as given, with no prefix added.
            void SetLoginExitMainInfo(OperationInfoItem mainOperationInfoItem, JsonElement element)
            {
                if (element.TryGetProperty("iconurl", out var iconUrl))
                {
                    mainOperationInfoItem.Content = iconUrl.GetString();
                }
                if (element.TryGetProperty("url", out var mainUrl))
                {
                    mainOperationInfoItem.JumpUrl = mainUrl.GetString();
                }
            }

            // Returns null when imgurl is missing or fails CheckImageUrl, so the caller skips the
            // item. Other missing fields stay null.
            OperationInfoItem CreateLoginExitSubInfo(JsonElement element)
            {
                string imgUrl = null;
                string subJumpUrl = null;
                string subStartTime = null;
                string subEndTime = null;
                string subVersion = null;
                if (element.TryGetProperty("imgurl", out var imgUrlElement))
                {
                    imgUrl = imgUrlElement.GetString();
                }
                if (!CheckImageUrl(imgUrl))
                {
                    return null;
                }
                if (element.TryGetProperty("jumpurl", out var subJumpElement))
                {
                    subJumpUrl = subJumpElement.GetString();
                }
                if (element.TryGetProperty("starttime", out var subStartElement))
                {
                    subStartTime = subStartElement.GetString();
                }
                if (element.TryGetProperty("endtime", out var subEndElement))
                {
                    subEndTime = subEndElement.GetString();
                }
                if (element.TryGetProperty("version", out var subVersionElement))
                {
                    subVersion = subVersionElement.GetString();
                }
                return new OperationInfoItem
                {
                    Content = imgUrl,
                    JumpUrl = subJumpUrl,
                    StartTime = subStartTime,
                    EndTime = subEndTime,
                    Version = subVersion
                };
            }
        }
        /// <summary>
        /// True only when the URL is non-blank and its last path segment contains a dot.
        /// "img/a.png" gives "a.png" and passes; "img/banner" gives "banner" and fails.
        /// </summary>
        private bool CheckImageUrl(string url)
        {
            //不能没有
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            //必须要有文件后缀
            if (System.IO.Path.GetFileName(url).Contains("."))
            {
                return true;
            }
            return false;
        }
        #endregion

    }
}
