/*
 * Plain property bag pairing a tab's geometry key, command, header key and name with a numeric
 * BratenorID.
 */
namespace Product.Voyager
{
    class ClawTabConfig
    {
        public string GeometryKey { get; set; }
        public string Command { get; set; }
        public string TabHeaderKey { get; set; }
        public string TabName { get; set; }
        public int BratenorID { get; set; }
    }
}
