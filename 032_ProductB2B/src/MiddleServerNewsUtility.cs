/*
 * Stateless helpers for news requests: they map info types to short codes, read Unix-timestamp
 * strings as dates, join query pairs with '&', build an underscore-separated append string, find a
 * security's industry through the data center, and rebuild reply items with URLs filled in from
 * the info tree template.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System.Collections.Generic;


namespace Product.B2B
{
    public static class MiddleServerNewsUtility
    {
        /// <summary>
        /// Only the three types below get a code, and any other type yields an empty string.
        /// </summary>
        public static string GetOptionNewsType(InfoType type)
        {

            var ret = String.Empty;
            switch (type)
            {
                case InfoType.HS83CyExchange:
                    ret = "sc";
                    break;
                case InfoType.HS83NewsClose:
                    ret = "sn";
                    break;
                case InfoType.ErSiCxFxpk:
                    ret = "sr";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Blank input, text that is not a valid Int64, or any failure while converting all fall
        /// back to DateTime.Now instead of throwing.
        /// </summary>
        public static DateTime GetItemDate(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                return DateTime.Now;
            }
            try
            {
                var ts = Convert.ToInt64(time);

                return WeldalioHelper.UnixTimeStampToDateTime(ts);
            }
            catch { }

            return DateTime.Now;
        }

        public static string JoinKeyValues(params string[] kvs)
        {
            return string.Join("&", kvs);
        }

        /// <summary>
        /// The digest flag is inverted, so the defaults give "0_-1_0_1" and gzip true, digest
        /// false, page 3 gives "1_-1_1_3"; the middle field is always -1.
        /// </summary>
        public static string MakeAppend(bool gzip = false, bool digest = true, int page = 1)
        {
            var zip = gzip ? 1 : 0;
            var cls = -1;
            var digest1 = digest ? 0 : 1;
            return $"{zip}_{cls}_{digest1}_{page}";
        }

        public static async Task<Weldalio.Core.Security> GetIndustrySecurity(Weldalio.Core.Security security)
        {
            var result = await DataCenterExtension.RequestIndustryNameV2(NewProtocol.DataCenter, new[] { security });
            // Newlines are removed before splitting on commas; the third field holds the industry
            // security, and a reply with fewer than three fields gives BadSecurity.
            var block = (result.AsString().Replace("\n", "")).Split(',');
            if (block.Length > 2)
                return Weldalio.Core.Security.FromString(block[2]);
            else
                return Weldalio.Core.Security.BadSecurity;
        }

        public static List<InfoReplyDataItem> ChangeInfoRepltDataUrl(InfoType type, List<InfoReplyDataItem> reply_data_list)
        {
            var result = new List<InfoReplyDataItem>();

            int info_type = (int)type;
            var treeNode = Weldalio.Core.DataCenterExtension.info_tree.GetTreeNode(info_type);

            foreach (var item in reply_data_list)
            {
                // The type must have a tree node, because its template is read for every item;
                // '%3' becomes ctime as yyyyMMdd and '{guid}' becomes the id, set on a new copy of
                // each item.
                var url = treeNode.Url.Replace("%3", item.ctime.ToString("yyyyMMdd")).Replace("{guid}", item.id);
                InfoReplyDataItem tmp = new InfoReplyDataItem()
                {
                    id = item.id,
                    time = item.time,
                    title = item.title,
                    security = item.security,
                    url = url,
                    properties = item.properties,
                    summary = item.summary,
                    ctime = item.ctime,
                    sctime = item.sctime
                };
                result.Add(tmp);
            }

            return result;
        }

    }

}
