/*
 * Holds one flash news item and derives its display date and time from a Unix-seconds timestamp.
 * Setting TimeSpanTime fills CreateDate and CreateTime. Only IsVisible and IsHasAlreadySeen raise
 * PropertyChanged, so bound views follow just those two. The comparer orders items newest first.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 财经新快讯新闻
    /// </summary>
    public class ExpressNew : INotifyPropertyChanged, IComparable<ExpressNew>
    {
        private string id;
        private long timespanTime;
        private string createDate;
        private string createTime;
        private string title;
        private string digest;
        private string url;
        private bool isEmergency;
        /// <summary>
        /// Items start visible, and SingleExpressNews may hide non-emergency items right after they
        /// are built.
        /// </summary>
        private bool isVisible = true;
        private bool isHasAlreadySeen;
        public event PropertyChangedEventHandler? PropertyChanged;
        public string Id { get => id; set => id = value; }
        public long TimeSpanTime
        {
            get => timespanTime;
            set
            {
                timespanTime = value;
                // new DateTime(1970, 1, 1) has unspecified kind, which ToLocalTime treats as UTC,
                // so dtStart is the epoch in local time; in a UTC+8 zone, 3600 seconds gives
                // CreateTime "09:00".
                var dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); //当地时区
                DateTime dt = dtStart.AddSeconds(timespanTime);
                CreateDate = dt.ToString("yyyy-MM-dd");
                CreateTime = dt.ToString("HH:mm");
            }
        }
        public string CreateDate { get => createDate; set => createDate = value; }
        public string CreateTime { get => createTime; set => createTime = value; }
        public string Title { get => title; set => title = value; }
        public string Digest { get => digest; set => digest = value; }
        public string Url { get => url; set => url = value; }
        public bool IsEmergency { get => isEmergency; set => isEmergency = value; }

        /// <summary>
        /// Notifies on every set, even an unchanged value, and this drives the Visibility binding
        /// in SingleExpressNews.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible; set
            {
                isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }
        public bool IsHasAlreadySeen
        {
            get => isHasAlreadySeen;
            set
            {
                isHasAlreadySeen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHasAlreadySeen)));
            }
        }

        /// <summary>
        /// 由大到小排
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        int IComparable<ExpressNew>.CompareTo(ExpressNew? other)
        {
            // The result is negated so larger timestamps sort first: 200 against 100 gives 1,
            // which is returned as -1. This is reached only through IComparable<ExpressNew>, and
            // other must not be null.
            return -TimeSpanTime.CompareTo(other!.TimeSpanTime);
        }
    }
}
