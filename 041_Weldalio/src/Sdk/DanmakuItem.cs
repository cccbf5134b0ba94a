using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One danmaku comment as the danmaku server's list gives it (type, id, uid, ctime, content, the
    /// font's colour index, animate, agree_num, agree_key), with the security it was asked for.
    /// DanmakuView fills and draws it, and the controller echoes a sent comment.
    /// </summary>
    public class DanmakuItem
    {
        public Security security;
        public string type;
        public string id;
        public string uid;
        /// <summary>yyyyMMddHHmmss</summary>
        public string ctime;
        public string content;
        public string agree_num;
        public string agree_key;
        public string font_obj;
        public string animate;
    }
}
