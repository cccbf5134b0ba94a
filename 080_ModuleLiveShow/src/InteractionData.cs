/*
 * Holds one user interaction as plain auto-properties: the post's own id, content, author, avatar
 * and time fields, a second group prefixed with At describing the post or user it refers to, and
 * warning and anchor flags.
 */
using System;

namespace Module.LiveShow
{
    /// <summary>
    /// 用户互动类
    /// </summary>
    public class InteractionData
    {
        public string Pid
        {
            get;
            set;
        }
        public string Content
        {
            get;
            set;
        }
        public string UserID
        {
            get;
            set;
        }
        public string NickName
        {
            get;
            set;
        }
        public string Img
        {
            get;
            set;
        }
        public string AtImg
        {
            get;
            set;
        }
        public string Time
        {
            get;
            set;
        }
        public string Avatar
        {
            get;
            set;
        }
        public string Ftime
        {
            get;
            set;
        }
        /// <summary>
        /// TotalTime is the only DateTime here, while Time and Ftime are kept as strings.
        /// </summary>
        public DateTime TotalTime
        {
            get;
            set;
        }
        public string UserUrl
        {
            get;
            set;
        }
        public string AtNickname
        {
            get;
            set;
        }
        public string AtUserId
        {
            get;
            set;
        }
        public string AtRole
        {
            get;
            set;
        }
        public string AtPid
        {
            get;
            set;
        }
        public string AtContent
        {
            get;
            set;
        }
        /// <summary>
        /// IsCommit and IsWaringMessage hold their flags as strings, unlike IsAnchor below.
        /// </summary>
        public string IsCommit
        {
            get;
            set;
        }
        public string IsWaringMessage
        {
            get;
            set;
        }
        /// <summary>
        /// Warning category of the message, using the WaringType enum.
        /// </summary>
        public WaringType WaringMessageType
        {
            get;
            set;
        }

        public bool IsAnchor { get; set; }
    }
}
