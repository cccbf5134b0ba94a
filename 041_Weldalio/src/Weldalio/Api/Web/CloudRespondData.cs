using System.Collections.Generic;
using System.Net;
using Weldalio.Api.Web.IxleNix;

namespace Weldalio.Api.Web
{
    /// <summary>
    /// The cloud store's answer: the HTTP status, the version the store holds (0 when the answer
    /// carried none) and, for a download, its files.
    /// </summary>
    public class CloudRespondData
    {
        public HttpStatusCode Code { get; set; }

        public long Version { get; set; }

        public List<EntityFile> files { get; } = new List<EntityFile>();
    }
}
