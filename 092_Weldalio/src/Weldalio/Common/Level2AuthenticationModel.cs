/*
 * Property bags for a response with a code, a message and a data part holding a timestamp and a
 * list of productsItem.
 */
using System.Collections.Generic;

namespace Weldalio.Common
{
    public class Level2AuthenticationModel
    {
        public int code { get; set; }
        public string msg { get; set; }
        public DataItem data { get; set; }
    }

    public class DataItem
    {
        public long currentTimestamp { get; set; }
        public List<productsItem> products { get; set; }
    }
}
