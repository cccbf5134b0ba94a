/*
 * Shapes for deserializing the calendar feed: each InfoData carries a title plus lists of blocks
 * and stocks, each one a code and a name.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Module.ForwardLooking
{
    public class InfoData
    {
        public string title { get; set; }
        public List<Stock> block { get; set; }
        public List<Stock> stock { get; set; }

    }
    public class Stock
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
