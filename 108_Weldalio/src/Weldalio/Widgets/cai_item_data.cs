/*
 * Holds one titled, timed link entry; the second constructor copies all three fields into a new
 * instance.
 */
using System;

namespace Weldalio.Widgets
{
    public class cai_item_data
    {
        public String title;
        public DateTime time;
        public String url;

        public cai_item_data(String title, DateTime time, String url) { this.title = title; this.time = time; this.url = url; }
        public cai_item_data(cai_item_data item) { this.title = item.title; this.time = item.time; this.url = item.url;  }
    }
}
