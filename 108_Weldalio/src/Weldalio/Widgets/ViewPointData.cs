/*
 * Holds the fields of one viewpoint entry as plain string properties with no parsing or checks, so
 * every value, including times and IDs, stays text and is null until assigned.
 */
namespace Weldalio.Widgets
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

        public string Avatar { get; set; }

        public string Nickname { get; set; }

        public string Ftime { get; set; }

        public string AtNickname { get; set; }

        public string AtUserId { get; set; }

        public string AtRole { get; set; }

        public string AtPid { get; set; }

        public string AtContent { get; set; }

        //聚透内容

        public string iWenCaiComments { get; set; }

        public string iWenCaiSource { get; set; }
    }
}
