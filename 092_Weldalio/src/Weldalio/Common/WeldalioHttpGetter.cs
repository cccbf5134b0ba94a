using Weldalio.Interface;

using System.Collections.Concurrent;
using Jalsavan.Sdk;
using Newtonsoft.Json.Linq;
using Weldalio.Util;
using Weldalio.Core;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Weldalio.Common
{
    /// <summary>
    /// The handler receives data that has already been resolved, typed as object.
    /// </summary>
    public delegate void HttpGetEventHandler(object resolvedData);

    public enum ParamName
    {
        URLTEXT,
        // The B2B status bar hands its ad link's text under this name.
        Title,
        // Voyager's status bar hands the same text under this name.
        text = Title
    }

    public enum AnalysisType
    {
        /// <summary>
        /// Unknow is 0, so it is also the default value.
        /// </summary>
        Unknow,
        TrendData,
        JObject,
        InfoReply,
        NodeXml,
        RegexMatch,
        Financial
    }
}
