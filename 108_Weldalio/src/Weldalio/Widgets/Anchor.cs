/*
 * Holds circle and anchor details as plain string properties plus a list of AnchorMessage entries;
 * with no logic here, conversion and checks fall to the code using it.
 */
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class Anchor
    {
        public string CircleName { get; set; }
        public string AvatarUrl { get; set; }
        public string Nickname { get; set; }
        public string Introduction { get; set; }
        public string KeyTags { get; set; }
        public string CertificatedTitle { get; set; }
        public string Fid { get; set; }
        /// <summary>
        /// Counts and flags are strings, so callers must parse them and handle null or non-numeric
        /// text.
        /// </summary>
        public string CircleMemberNum { get; set; }
        public string CircleTopic { get; set; }
        public string Live { get; set; }
        public string AnChorUserID { get; set; }
        public string GetPopularityKey { get; set; }
        public string Popularity { get; set; }
        public string AnchorAvatarUrl { get; set; }
        public string JoinAccess { get; set; }
        public string BrowserAcess { get; set; }
        public string IsMember { get; set; }
        public string IsApplyed { get; set; }
        public string IsMutiLive { get; set; }
        public string TeamCount { get; set; }
        public string TeamAvatarUrlList { get; set; }
        /// <summary>
        /// Stays null until assigned, since nothing initializes it.
        /// </summary>
        public List<AnchorMessage> ListAnchorMsg { get; set; }
    }
}
