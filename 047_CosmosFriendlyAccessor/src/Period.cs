/*
 * Time spans from Minute to Year in increasing length, numbered 0 to 6.
 */
namespace Cosmos.FriendlyAccessor
{
    public enum Period
    {
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Season,
        Year,
    }
}
