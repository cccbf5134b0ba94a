/*
 * Holds a pair of counters, one 16-bit and one 64-bit, as a value type.
 */
namespace App.Parsing
{
    internal struct PackCounters
    {
        public short ShortValue { get; set; }

        public long LongValue { get; set; }
    }
}
