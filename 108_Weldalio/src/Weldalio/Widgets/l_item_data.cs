/*
 * Holds a time, a changed count and a lasttime; the copy constructor duplicates all three
 * value-type fields into an independent instance.
 */
using System;

namespace Weldalio.Widgets
{
    public class l_item_data
    {
        public DateTime time;
        public long changed;
        public DateTime lasttime;

        public l_item_data(DateTime time, long changed, DateTime lasttime) { this.time = time; this.changed = changed; this.lasttime = lasttime; }
        public l_item_data(l_item_data item) { this.time = item.time; this.changed = item.changed; this.lasttime = item.lasttime; }
    }
}
