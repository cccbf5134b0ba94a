/*
 * Models one flash-news entry with its text fields, linked securities, tags and locations. Two
 * computed properties derive a display date from Ctime and an importance flag from Color.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class FlashNewsDataItem
    {
        public string Id { get; set; }

        public string Seq { get; set; }

        public string Title { get; set; }

        public string Digest { get; set; }

        public string Url { get; set; }

        public string AppUrl { get; set; }

        public string ShareUrl { get; set; }

        public List<FlashNewsDataStock> Stock { get; set; }

        public List<FlashNewsDataStock> Field { get; set; }

        public string Color { get; set; }

        public string Tag { get; set; }

        public List<FlashNewsDataTagInfo> Tags { get; set; }

        public string Ctime { get; set; }

        public string Rtime { get; set; }

        public string Source { get; set; }

        public string Short { get; set; }

        public string Nature { get; set; }

        public string Import { get; set; }

        public List<FlashNewsDataTagInfo> TagInfo { get; set; }

        public List<FlashNewsDataLbsInfo> Lbs { get; set; }

        // 转换日期
        public DateTime Date
        {
            get
            {
                // Falls back to midnight of the server's current date when Ctime is blank or
                // cannot be converted.
                DateTime datetiem = NewProtocol.DataCenter.ServerTimeV2.Date;
                if (!string.IsNullOrWhiteSpace(Ctime))
                {
                    // Any exception from the conversion is swallowed and the fallback is kept, so
                    // a bad Ctime never reaches callers as an error.
                    try
                    {
                        datetiem = NotificationManager.TimeSpanToDateTime(Ctime);
                    }
                    catch
                    {

                    }
                }
                return datetiem;
            }
        }

        /// <summary>
        /// 是否重要消息
        /// </summary>
        public bool ColorMark
        {
            get
            {
                // Exact string match: only "2" gives true, while null, empty or any other code
                // gives false.
                return Color == "2";
            }
        }
    }
}
