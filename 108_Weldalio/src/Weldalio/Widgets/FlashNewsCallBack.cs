/*
 * Shapes a flash-news response: an envelope with code, message and time, plus a data payload whose
 * List, Filter and Total carry items, filter tags and a total kept as text.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Weldalio.Widgets
{
    public class FlashNewsCallBack
    {
        public string code { get; set; }
        public string msg { get; set; }
        public string time { get; set; }
        public FlashNewsData data { get; set; }
    }

    public class FlashNewsData
    {
        public List<FlashNewsDataItem> List { get; set; }

        public List<FlashNewsFilter> Filter { get; set; }

        public string Total { get; set; }
    }
}
