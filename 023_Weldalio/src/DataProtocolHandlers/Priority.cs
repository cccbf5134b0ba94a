/*
 * Public priority levels running from Low at zero up to Urgent at three.
 */
namespace DataProtocolHandlers
{
    public enum Priority
    {
        Low = 0,
        Normal = 1,
        High = 2,
        Urgent = 3,
    }
}
