/*
 * Holds one interaction record: the message, its author, the message it replies to in the At
 * fields, and flags marking commit or monitoring-warning messages; all values except TotalTime and
 * IsAnchor are strings.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using System.Text.Json;
using Weldalio.Sdk;

using WaringType = Module.LiveShow.WaringType;

namespace Weldalio.Widgets
{
    public class InteractionData
    {
        public String Pid { get; set; }
        public String Content { get; set; }
        public String UserID { get; set; }
        public String NickName { get; set; }
        public String Img { get; set; }
        public String AtImg { get; set; }
        public String Time { get; set; }
        public String Avatar { get; set; }//头像
        public String Ftime { get; set; }//2020-03-13 22:07:13  
        /// <summary>
        /// Same moment as Ftime held as a DateTime, so it can be compared directly.
        /// </summary>
        public DateTime TotalTime { get; set; }//2020-03-13 22:07:1
        public String UserUrl { get; set; }//url
        public String AtNickname { get; set; }
        public String AtUserId { get; set; }
        public String AtRole { get; set; }
        public String AtPid { get; set; }
        public String AtContent { get; set; }
        public String IsCommit { get; set; }
        public String IsWaringMessage { get; set; }//是否是盯盘消息
        /// <summary>
        /// Kind of monitoring warning, read together with the IsWaringMessage string flag.
        /// </summary>
        public WaringType WaringMessageType { get; set; }//盯盘消息类型
        public bool IsAnchor { get; set; }
    }
}
