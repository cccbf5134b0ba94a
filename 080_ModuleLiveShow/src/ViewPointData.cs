/*
 * Holds one viewpoint record as plain string properties: content, ids, image, author, IP and
 * times, a group of At-prefixed fields, and two iWenCai fields. It has no logic, and every
 * property stays null until it is assigned.
 */
namespace Module.LiveShow
{

    public class ViewPointData
    {
        public string Content { get; set; }
        public string PID { get; set; }
        public string Img { get; set; }

        public string IP { get; set; }
        public string Mtime { get; set; }
        public string UserID { get; set; }
        public string Valid { get; set; }
        //头像
        public string Avatar { get; set; }
        //昵称
        public string Nickname { get; set; }
        public string Ftime { get; set; }

        public string AtNickname { get; set; }
        public string AtUserId { get; set; }
        public string AtRole { get; set; }
        public string AtPid { get; set; }
        public string AtContent { get; set; }

        public string iWenCaiComments { get; set; }

        public string iWenCaiSource { get; set; }
    }
}
