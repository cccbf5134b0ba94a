/*
 * Holds one watch entry in public, writable fields; the constructor copies each argument into its
 * field, storing color as unusual_color.
 */
using System;

namespace Module.WatchAssist
{
    public class item_data
    {
        public DateTime time;
        public float number;
        public string name;
        public string unusual_name;
        public string fullcode;
        public int unusual_color;

        public item_data(DateTime time, float number, string name, string unusual_name, string fullcode, int color)
        {
            this.time = time;
            this.name = name;
            this.number = number;
            this.unusual_name = unusual_name;
            this.fullcode = fullcode;
            unusual_color = color;
        }
    }
}
