/*
 * Plain data holders for a live-show anchor: circle details, popularity and access flags, and a
 * list of detail records for the people who present. Every value, including counts and flags, is a
 * string. AnchorMessagePopop reads these objects when its CurrentAnchor is set. IsMutiLive "0" or
 * "1" decides which ListAnchorMsg entry supplies the credential lines.
 */
using System.Collections.Generic;

namespace Module.LiveShow
{
    public class Anchor
    {

        public string CircleName { get; set; }
        public string AvatarUrl { get; set; }
        public string Nickname { get; set; }
        public string Introduction{ get; set; }
        /// <summary>
        /// Raw keyword text. The popup strips square brackets, double quotes and CRLF from it,
        /// writes the result back to this property, splits it on commas and shows at most the first
        /// three pieces.
        /// </summary>
        public string KeyTags { get; set; }    
        public string CertificatedTitle { get; set; }
        /// <summary>
        /// The value "-100" makes the popup show a bundled image in place of loading AvatarUrl.
        /// </summary>
        public string Fid { set; get; }
        public string CircleMemberNum { set; get; }
        public string CircleTopic { set; get; }
        public string Live { set; get; }
        public string AnChorUserID { set; get; }
        public string GetPopularityKey { set; get; }
        public string Popularity { set; get; }
        public string AnchorAvatarUrl { set; get; }
        public string JoinAccess { set; get; }
        public string BrowserAcess { set; get; }
        public string IsMember  { set; get; }
        public string IsApplyed { set; get; }
        public string IsMutiLive { set; get; }
        public string TeamCount { set; get; }
        public string TeamAvatarUrlList { set; get; }

        /// <summary>
        /// The popup reads either the first entry or the entries whose userId equals AnChorUserID.
        /// </summary>
        public List<AnchorMessage> ListAnchorMsg { set; get; }

    }

    public class AnchorMessage

    {
        public string Fid { get; set; }
        public string userId { get; set; }
        public string AvatarUrl { get; set; }
        public string position { get; set; }
        public string certNo { get; set; }

        public string isAce { get; set; }
       


        public string departname { get; set; }
        public string brokeragename { get; set; }
        public string location { get; set; }
        public string desc { get; set; }
    }
    
}
