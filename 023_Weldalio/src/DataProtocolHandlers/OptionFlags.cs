/*
 * Option flag with a single Enabled value of 16; None is zero.
 */
namespace DataProtocolHandlers
{
    internal enum OptionFlags
    {
        None = 0,
        Enabled = 16,
    }
}
