/*
 * Describes a web app entry by id, URL, name and app type; index starts at -1, thumbnail at empty
 * and IsDefault at true.
 */
using System;

namespace Weldalio.Context.Misc
{
    public class WebAppItem
    {
        public Guid id { get;set;}
        public string Url { get; set; }
        public string name { get; set; }
        public int index { get; set; } = -1;
        public string thumbnail { get; set; } = "";
        public int apptype { get; set; }

        public bool IsDefault { get; set; } = true;
    }
}
