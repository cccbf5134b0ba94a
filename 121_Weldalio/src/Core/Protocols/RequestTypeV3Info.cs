/*
 * Descriptor for one V3 request method; DataSessionDispatcherV3 reads its ServerTag to choose the
 * session that carries the request.
 */
using Weldalio.Core.Protocols.V3;


namespace Weldalio.Core.Protocols
{
    public class RequestTypeV3Info
    {
        
        public string Associatioin { get; set; }
        public string ServerTag { get; set; }
        public string Key { get; set; }
        public string Remarks { get; set; }
        public string DetailFormat { get; set; }
        public string ParamKey { get; set; }

        public bool IsSubscription { get; set; }
    }
}
