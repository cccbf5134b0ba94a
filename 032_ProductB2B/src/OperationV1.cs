/*
 * Fetches the operation configuration with one GET request keyed by the stored version. It parses
 * the Newtonsoft JSON reply into the shared Info: login and exit images, login sub images, status
 * bar texts and the new version. It then saves Info, downloads the images and raises the update
 * event. Relative image paths from the reply are made absolute using the scheme and authority of
 * the request address.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;

    internal class OperationV1 : OperationBase, IOperation
    {
        #region Methods

        public async void StartRequest()
        {
            // With no middle server configured, no request is made.
            var file = PassportParser.Current.MiddleServer;
            if (file == null)
            {
                return;
            }
            var urlstring = file.URL ?? string.Empty;
            // Used when the server entry gives no path of its own.
            var operation = file.OperationPositionUrl ?? "pc/configuration";

            // The host in the URL is swapped for a resolved ip and port before the path is
            // appended.
            urlstring = await DomainNameParser.Instance.GetIpPortByUrl(urlstring);

            Address = urlstring + operation;

            if (Address.IsNullOrEmpty())
            {
                return;
            }

            // Parsing, saving, downloading and notifying run strictly in sequence. SaveInfo still
            // runs when parsing failed and changed nothing, because ParseResponse catches its own
            // errors.
            ParseResponse(await GetOperationRsponse(Info.Version));
            SaveInfo();
            await DownloadImgs();

            await StatusUpdatedInvoke();
        }
        public async Task<string> GetOperationRsponse(string version)
        {
            if (string.IsNullOrEmpty(Address))
            {
                Weldalio.Core.Protocols.Logger.Error("链接出错", true);
                return null;
            }

            // The current Info.Version is sent as the guid query parameter.
            string requestStr = Address + "?guid=" + version;
            return await GetOperationInfo(requestStr);
        }
        public void ParseResponse(string rsp)
        {
            try
            {
                // Cleared before parsing so a rejected or unreadable reply leaves nothing queued
                // for download. Only a reply whose flag is "0" is applied.
                DownLoadItems.Clear();
                var jo = JObject.Parse(rsp);
                if (jo["flag"]?.ToString() == "0")
                {
                    ParseData(jo["data"]);
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error(e.ToString(), true);
            }
        }

        private void ParseData(JToken data)
        {
            if (!data.HasValues)
            {
                return;
            }
            // The prefix is scheme + "://" + authority + "/" of Address, and it is put in front of
            // each relative imageUrl.
            var typelist = new Uri(Address);
            var prefix = typelist.Scheme + "://" + typelist.Authority + "/";
            // Each of the four section keys must exist. Indexing a missing key yields null and
            // HasValues then throws. ParseResponse catches and logs that, and the later sections
            // and the version are left unapplied.
            if (data["login"].HasValues)
            {
                var login = data["login"]["main"];
                string logoImg = login["imageUrl"]?.ToString();
                if (!string.IsNullOrWhiteSpace(logoImg))
                {
                    Info.LoginImage.Content = prefix + logoImg;
                }
                else
                {
                    // A null Content makes SetOperationLoacalPath clear the path and
                    // CheckAndDownload skip the item.
                    Info.LoginImage.Content = null;
                }
                Info.LoginImage.JumpUrl = login["jumpUrl"]?.ToString();
                DownLoadItems.Add(Info.LoginImage);
            }
            if (data["logout"].HasValues)
            {
                var logout = data["logout"]["operation"];
                string exitImg = logout["imageUrl"]?.ToString();
                if (!string.IsNullOrWhiteSpace(exitImg))
                {
                    Info.ExitImage.Content = prefix + exitImg;
                }
                else
                {
                    Info.ExitImage.Content = null;
                }
                Info.ExitImage.JumpUrl = logout["jumpUrl"]?.ToString();
                DownLoadItems.Add(Info.ExitImage);
            }
            if (data["login.sub"].HasValues)
            {
                // "pic" may be a single object or an array; both become a list.
                var operas = ConversionJTokenToList(data["login.sub"]["pic"]);
                if (operas.Any())
                {
                    // The old list is kept when the reply holds no sub images.
                    Info.LoginSubImage.Data.Clear();
                }
                foreach (var item in operas)
                {
                    var opItem = new OperationInfoItem
                    {
                        Content = prefix + item["imageUrl"].ToString()

                    };
                    Info.LoginSubImage.Data.Add(opItem);
                    DownLoadItems.Add(opItem);
                }
            }
            if (data["status.bar"].HasValues)
            {
                var operas = ConversionJTokenToList(data["status.bar"]["operation"]);
                if (operas.Any())
                {
                    // Status bar entries are text, so they are not queued for download.
                    Info.StatusBar.Data.Clear();
                }

                string url = string.Empty;
                foreach (var item in operas)
                {
                    url = item["jumpUrl"] != null ? item["jumpUrl"]?.ToString() : string.Empty;
                    Info.StatusBar.Data.Add(new OperationInfoItem
                    {
                        Content = item["context"].ToString(),
                        JumpUrl = url
                    });
                }
            }
            // Stored as the version sent on the next request.
            Info.Version = data["guid"].ToString();
        }

        /// <summary>
        /// Returns an empty list for null, the elements for an array, or a one-item list for any
        /// other token.
        /// </summary>
        private List<JToken> ConversionJTokenToList(JToken token)
        {
            var ji = new List<JToken>();
            if (token == null)
            {
                return ji;
            }
            if (token is JArray)
            {
                ji.AddRange(token.ToArray());
            }
            else
            {
                ji.Add(token);
            }
            return ji;
        }
        #endregion
    }
}
