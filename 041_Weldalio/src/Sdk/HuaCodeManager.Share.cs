using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The sharing side of the share codes (070's super-funds share button and its other windows): a
    /// function's data is uploaded to the share server's file storage as one HuaCode document (the
    /// header that HandleHuaCode reads, holding the function's own document) under a new id, and the
    /// text a user copies names that id under its title.
    /// </summary>
    public partial class HuaCodeManager
    {
        /// <summary>The share server's upload address, as the core's cloud storage names it.</summary>
        public static string ShareUploadUrl { get; set; } = "http://cs.quotes.example/fileStorage/upload";

        private static readonly HttpClient _share_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string CreateGUid()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Stores the function's document under the id; 0 when the server took it, -1 when it could not
        /// be reached or refused it.
        /// </summary>
        public int UploadHuaCodeText(string guid, string function, string content)
        {
            try
            {
                using (var form = new MultipartFormDataContent())
                {
                    form.Add(new StringContent(guid), "storepath");
                    form.Add(new StringContent("txt"), "storetype");
                    form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(MakeHuaCodeDocument(Helpers.GetCurUserName(), function, content))), "file", "HuaCodeFile");
                    var response = _share_client.PostAsync(ShareUploadUrl, form).GetAwaiter().GetResult();
                    return response.StatusCode == HttpStatusCode.OK ? 0 : -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>The text a user copies to share the code: its title, then its id.</summary>
        public string CreateHuaCodeWithTitile(string guid, string title)
        {
            return title + Environment.NewLine + guid;
        }

        /// <summary>
        /// The HuaCode document: the header HuaCodeHead reads (version 0, the user, the function, this
        /// product, no compression or encoding) holding the root of the function's own document.
        /// </summary>
        internal static string MakeHuaCodeDocument(string user, string function, string content)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = doc.CreateElement("HuaCode");
            root.SetAttribute("Version", "0");
            root.SetAttribute("User", user ?? string.Empty);
            root.SetAttribute("Function", function);
            root.SetAttribute("Product", "Weldalio");
            root.SetAttribute("ContentType", "Xml");
            root.SetAttribute("Compress", "None");
            root.SetAttribute("Encode", "None");
            root.SetAttribute("Time", "0");
            doc.AppendChild(root);
            var body = new XmlDocument();
            body.LoadXml(content);
            root.AppendChild(doc.ImportNode(body.DocumentElement, true));
            return doc.OuterXml;
        }
    }
}
