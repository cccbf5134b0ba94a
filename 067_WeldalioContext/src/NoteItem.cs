/*
 * One timestamped text entry inside a stock note; each instance gets a fresh identifier, and only
 * Content raises change notification.
 */
using System;
using System.Text.Json.Serialization;

namespace Weldalio.Context
{
    public class NoteItem : ViewModeBase
    {
        /// <summary>
        /// Format N gives 32 hex digits without hyphens.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");

        [JsonPropertyName("id")]
        public string Id
        {
            get
            {
                return _id;
            }
            // Setting Id raises no PropertyChanged, so bound views do not see identifier changes.
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
            }
        }

        [JsonPropertyName("timeStamp")]
        public string TimeStamp { get; set; }

        private string _content { get; set; }

        [JsonPropertyName("content")]
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content == value)
                {
                    return;
                }

                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        /// <summary>
        /// The stamp uses local time on a 24-hour clock with Chinese year, month and day markers.
        /// StockNote uses the same format when it stamps entries.
        /// </summary>
        public static NoteItem CreateDraftNode(string content)
        {
            return new NoteItem()
            {
                TimeStamp = DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss"),
                Content = content
            };
        }
    }
}
