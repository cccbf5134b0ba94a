/*
 * Static helpers shared by both notify clients. ToMap turns a request object's string properties
 * into a query map, and two methods reshape server HTML for display. NpmGetForumData flattens the
 * nested forum tree from a forum-list reply, and CombineMsgIds builds the comma-joined id list
 * sent when marking messages read. None of them keeps state between calls.
 */
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Product.B2B
{
    static class HttpClientUtility
    {
        /// <summary>
        /// Reads each public instance property through its public getter and stores the value under
        /// the property name. Every getter must return a string or null, because the cast throws
        /// for any other type.
        /// </summary>
        public static Dictionary<string, string> ToMap(object o)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();

            Type t = o.GetType();
            PropertyInfo[] pi = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo p in pi)
            {
                MethodInfo mi = p.GetGetMethod();
                if (mi != null && mi.IsPublic)
                {
                    map.Add(p.Name, (string)mi.Invoke(o, new object[] { }));
                }
            }
            return map;
        }

        /// <summary>
        /// 将HTML格式的消息整理成消息框里面显示的格式
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string ChangeHtmlDataMessage(string message)
        {
            // Keeps only the text between the first <strong> and the first </strong>. For example,
            // "a<strong>Error</strong>b" gives start 1, cstart 9 and end 14, and returns "Error".
            // Without both tags the message stays whole.
            var s_contentStartTag = "<strong>";
            var s_contentEndTag = "</strong>";
            int start = message.IndexOf(s_contentStartTag);
            int end = message.IndexOf(s_contentEndTag);
            if (start >= 0 && end >= start)
            {
                var cstart = start + s_contentStartTag.Length;
                message = message.Substring(cstart, end - cstart);
            }
            // A message that is still a full HTML page after trimming yields an empty string, so
            // no page markup is shown.
            if (message.Contains("<!DOCTYPE html>")) return "";
            return message;
        }


        /// <summary>
        /// 修复输出消息的内容，使之能正确加载ext里面的HTML内容
        /// </summary>
        /// <param name="data"></param>
        /// <param name="httpServerAddress"></param>
        /// <returns></returns>
        public static string ChangeHtmlContent(PushMessageReceiveContent data, string httpServerAddress)
        {
            // Entity-decoded first so the "utf-8" and "<head>" searches see real markup; null
            // content counts as empty.
            string outHtml = System.Web.HttpUtility.HtmlDecode(data.content ?? "");

            if (!outHtml.Contains("utf-8"))
            {
                //注入了html头后，问题解决
                //将<head>改为<head><meta http-equiv='Content-Type' content='text/html;charset=utf-8'>
                var s_contentStartTag = "<head>";
                var s_contentEndTag = "</head>";

                var s_contextHtml = "<head><meta http-equiv='Content-Type' content='text/html;charset=utf-8'><title>" + data.title + "</title></head>";

                int start = outHtml.IndexOf(s_contentStartTag);
                int end = outHtml.IndexOf(s_contentEndTag);

                // An existing head section, from the first <head> to the first </head>, is
                // replaced whole, dropping what it held. Pages without one get the generated head
                // prepended. The title goes in unencoded.
                if (start >= 0 && end >= start)
                {
                    outHtml = outHtml.Substring(0, start) + s_contextHtml + outHtml.Substring(end + s_contentEndTag.Length);
                }
                else
                {
                    outHtml = s_contextHtml + outHtml;
                }
            }

            // Only src attributes starting with "../" are pointed at the host and port derived
            // from the server address; other relative paths stay unchanged.
            if (outHtml.Contains("../"))
            {
                outHtml = outHtml.Replace("src=\"../", "src=\"" + Utility.Instance.GetIpPortByAddress(httpServerAddress));
            }

            return outHtml;
        }

        /// <summary>
        /// 处理服务器返回来的论坛类型数据
        /// </summary>
        /// <param name="items"></param>
        public static List<MessageTypeDataItem> NpmGetForumData(List<MessageTypeDataItem> items)
        {
            // Depth-first with parents before children, so A(B(C)), D becomes A, B, C, D. A null
            // or empty list, including a null Cforum, ends the recursion.
            List<MessageTypeDataItem> results = new List<MessageTypeDataItem>();
            if (items == null || items.Count == 0)
                return results;
            foreach (MessageTypeDataItem data in items)
            {
                results.Add(data);
                results.AddRange( NpmGetForumData(data.Cforum));
            }
            return results;
        }

        /// <summary>
        /// ["3","4"] gives "3,4", or "3,4," with needLastComma. A null or empty list gives "" even
        /// when the trailing comma is requested.
        /// </summary>
        public static string CombineMsgIds(List<string> msgIds, bool needLastComma = false)
        {
            if (msgIds == null || msgIds.Count == 0) return "";

            var v = string.Join(",", msgIds);

            if (needLastComma)
            {
                v += ",";
            }

            return v;
        }
    }
}
