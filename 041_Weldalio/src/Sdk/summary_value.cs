using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One entry of a series' hover summary: the text, its brush key (or a colour of its own), the
    /// rise/fall mark, a display name, and whether it shows in the chart's title bar.
    /// </summary>
    public class summary_value
    {
        public string string_value;
        public string foreground_resource_key;
        public SeriesMark show_mark;
        public string diy_color_str;
        public string displayname;
        public bool show_in_title;
        /// <summary>The time the entry stands for (the "时间" entry of a summary), when it has one.</summary>
        public DateTime? date_time;

        public summary_value(string string_value, string foreground_resource_key = "", SeriesMark show_mark = default(SeriesMark),
            string diy_color_str = "", string text_key = "", bool show_in_title = false)
        {
            this.string_value = string_value;
            this.foreground_resource_key = foreground_resource_key;
            this.show_mark = show_mark;
            this.diy_color_str = diy_color_str;
            this.displayname = text_key;
            this.show_in_title = show_in_title;
        }

        /// <summary>The trend packs set the entry's time under this name.</summary>
        public DateTime date { set { date_time = value; } }
    }
}
