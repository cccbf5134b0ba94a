/*
 * Message categories numbered 0 to 4, with General as the zero default.
 */
namespace DataProtocolHandlers
{
    internal enum Category2
    {
        General = 0,
        Market = 1,
        Account = 2,
        Trading = 3,
        Error = 4,
    }
}
