/*
 * Describes one V2 request type. GeneratePushKey reads IsSharedPush, SharedParamName and
 * CountParamKeys, whose setters are internal. The server tag, key, format and remarks can be set
 * freely.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    public class RequestTypeV2Info
    {

        public IEnumerable<string> CountParamKeys { get; internal set; }
        public string SharedParamName { get; internal set; }
        public bool IsSharedPush { get; internal set; }
        public bool IsSubscription { get; internal set; }
        public string ServerTag { get; set; }
        public string Key { get; set; }
        public string DetailFormat { get; set; }
        public string Remarks { get; set; }

    }
}
