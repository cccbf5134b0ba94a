/*
 * Plain column description whose fields, width included, are all strings; it raises no change
 * notifications.
 */
namespace Weldalio.Widgets
{
    public class DataHeader
    {

        public string name { get; set; }

        public string key { get; set; }

        public string width { get; set; }

        public string color { get; set; }

        public string level { get; set; }

        public string align { get; set; }

    }
}
