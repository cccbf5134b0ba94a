/*
 * Plain data shapes for side bar configuration: a list of items, each holding string keys, a page
 * name and an integer identifier.
 */
using System.Collections.Generic;

namespace Product.Voyager
{
    public class LeftSideBarConfigItem
    {
        public string ButtonKey { get; set; }
        public string ButtonSvgKey { get; set; }
        public string TabHeaderKey { get; set; }
        public string CustomPageName { get; set; }
        public int BratenorID { get; set; }
    }
    public class LeftSideBarConfig
    {
        public List<LeftSideBarConfigItem> Config { get; set; }
    }
}
