/*
 * Names the pieces of a push packet as constants: the "FFFF" flag, the BS and BE body markers, the
 * four packet type codes PM, RL, BT and RY, a flag length of 4 and a header length of 8. Each
 * member is a static get-only property returning a literal.
 */
namespace Product.B2B.Defines
{
    // 推送包的格式: | FFFF | Body Length | Packet Type | Packet Body...（注：body之间的长度不定，最少4位） |
    public class NotificationService
    {
        public static string PUSH_HEADER_FLAG {
            get {return "FFFF"; }
        }

         public static string PUSH_BODY_START {
           get {return "BS"; }
        } 

         public static string PUSH_BODY_END {
         get {return "BE"; }
        } 
        // 排名资讯
        public static string PUSH_BODY_TYPE_PM {
         get {return "PM"; }
        } 

        // 热榜资讯
        public static string PUSH_BODY_TYPE_RL {
         get {return "RL"; }
        } 

        // 播报资讯
         public static string PUSH_BODY_TYPE_BT {
         get {return "BT"; }
        } 

        // 弹屏资讯
          public static string PUSH_BODY_TYPE_RY {
       get {return "RY"; }
        } 

        public static int PacketHeaderLength {
         get {return 8; }
        } 

        /// <summary>
        /// Matches the four characters of PUSH_HEADER_FLAG.
        /// </summary>
        public static int PacketFlagLength {
        get {return 4; }
        } 
    }
}
