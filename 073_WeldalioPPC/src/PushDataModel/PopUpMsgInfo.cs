/*
 * Plain data holders in the PushDataModel namespace: PopUpMsgInfo keeps a pop-up's texts and
 * pictures with its protocol as a string dictionary, and ProtocolData lists fields a protocol can
 * carry. Neither declares JSON names.
 */
using System.Collections.Generic;

namespace Weldalio.PPC.PushDataModel
{
    public class PopUpMsgInfo
    {
        public string Title { get; set; }
        public string Alert { get; set; }
        public string NotifyID { get; set; }
        public string SmallPicture { get; set; }
        public string BigPicture { get; set; }
        public Dictionary<string, string> Protocol { get; set; }
    }

    public class ProtocolData
    {
        public string ActType { get; set; }
        public string UrlLink { get; set; }
        public string HqCode { get; set; }
        public string StockID { get; set; }
        public string MarketID { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }

}
