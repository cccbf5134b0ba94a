/*
 * Pairs a time with a btntype; the copy constructor copies both fields into a new instance.
 */
using btntype = Module.Charting.btntype;
using System;

namespace Weldalio.Widgets
{
    public class time_data
    {
        public DateTime time;
        public btntype type;

        public time_data(DateTime time, btntype type) { this.time = time; this.type = type; }
        public time_data(time_data item) { this.time = item.time; this.type = item.type; }
    }
}
