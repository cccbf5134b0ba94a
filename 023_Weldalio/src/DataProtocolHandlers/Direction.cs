/*
 * Sort direction where Ascending is zero and therefore the default value.
 */
namespace DataProtocolHandlers
{
    internal enum Direction
    {
        Ascending = 0,
        Descending = 1,
    }
}
