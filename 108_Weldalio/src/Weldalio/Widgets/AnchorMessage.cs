/*
 * Holds one message entry as string properties; Anchor.ListAnchorMsg holds these, and the class
 * carries no logic.
 */
namespace Weldalio.Widgets
{
    public class AnchorMessage
    {
        public string Fid { get; set; }
        public string userId { get; set; }
        public string AvatarUrl { get; set; }
        public string position { get; set; }
        public string certNo { get; set; }
        /// <summary>
        /// Flag kept as text; no default is set.
        /// </summary>
        public string isAce { get; set; }
        public string departname { get; set; }
        public string brokeragename { get; set; }
        public string location { get; set; }
        public string desc { get; set; }
    }
}
