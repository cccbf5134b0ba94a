/*
 * Pairs a time with a text; the copy constructor copies both fields into a new instance.
 */
using System;

namespace Weldalio.Widgets
{
    public class qxzl_item_data
    {
        public DateTime time;
        public String text;

        public qxzl_item_data(DateTime time, String text) { this.time = time; this.text = text; }
        public qxzl_item_data(qxzl_item_data item) { this.time = item.time; this.text = item.text; }

    }
}
