/*
 * Two-state switch where Off is zero, the default, and On is one.
 */
namespace DataProtocolHandlers
{
    internal enum Toggle
    {
        Off = 0,
        On = 1,
    }
}
