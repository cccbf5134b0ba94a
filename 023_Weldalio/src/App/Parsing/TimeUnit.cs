/*
 * Time units with fixed, non-consecutive codes; Unset is zero, the default of any uninitialized
 * field.
 */
namespace App.Parsing
{
    internal enum TimeUnit
    {
        Unset = 0,
        Tick = 2,
        Second = 3,
        Minute = 4,
        Hour = 5,
        Day = 7,
        Week = 8,
        Month = 14,
        Year = 16,
    }
}
